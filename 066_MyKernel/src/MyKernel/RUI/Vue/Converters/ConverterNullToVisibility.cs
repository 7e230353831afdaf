/*
 * Maps whether a bound value is null to a Visibility. Two flags choose which case is shown and
 * whether the hidden case still keeps its layout space. At design time the element is always
 * shown.
 */
namespace MyKernel.RUI.Vue.Converters;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GalroVik.RUI.Vue;

/// <summary>
/// Renvoi un visibilité en fonction de l'inexistence d'une valeur
/// </summary>
public sealed class ConverterNullToVisibility:IValueConverter
{

    #region Fields

    private bool _IsNullInvisible;
    private bool _InvisibleIsCollapse;


    #endregion
    #region Properties

    public bool IsNullInvisible { get => _IsNullInvisible; set => _IsNullInvisible = value; }
    public bool InvisibleIsCollapse { get => _InvisibleIsCollapse; set => _InvisibleIsCollapse = value; }


    #endregion

    #region Constructeurs

    /// <summary>
    /// By default a null value is shown and a non-null value is collapsed.
    /// </summary>
    public ConverterNullToVisibility()
    {
        IsNullInvisible = false;
        InvisibleIsCollapse = true;
    }


    #endregion
    #region Méthodes publiques

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The design-mode check comes first, so the element stays visible in the designer whatever
        // the bound value is.
        if (ResourceDictionaryDesign.IsInDesignMode)
            return Visibility.Visible;

        // Example: with IsNullInvisible true and InvisibleIsCollapse false, a null value gives
        // Hidden, which still takes up space, and a non-null value gives Visible.
        return IsNullInvisible
            ? (value != null ? Visibility.Visible :
                InvisibleIsCollapse ? Visibility.Collapsed : Visibility.Hidden)
            : (value == null ? Visibility.Visible :
                InvisibleIsCollapse ? Visibility.Collapsed : Visibility.Hidden);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }


    #endregion
}
