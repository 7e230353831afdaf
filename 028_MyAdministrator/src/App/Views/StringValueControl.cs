/*
 * Control that exposes one string dependency property, Value, registered under a name from the
 * string table with an empty-string default. The Value wrapper only reads and writes through
 * GetValue and SetValue, so bindings and styles can target the property directly.
 */
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;

namespace App.Views;

internal sealed class StringValueControl : Control
{
    #region Ctor
    public StringValueControl():base()
    {
    }

    public string Value
    {
        get => (string)this.GetValue(StringValueControl.ValueProperty);
        set => this.SetValue(StringValueControl.ValueProperty, value);
    }
    #endregion

    #region Membre/unregister
    private static readonly string nomPropriete;
    #endregion

    #region Dependency properties/unregister
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            StringTable.adi(774023003),
            typeof(string), typeof(StringValueControl),
            new FrameworkPropertyMetadata(string.Empty));
    #endregion
}
