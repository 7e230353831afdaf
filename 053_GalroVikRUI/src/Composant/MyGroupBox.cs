/*
 * Extends the standard GroupBox with three extra dependency properties, Illustration, HeaderPied
 * and IsActived, that styles and bindings can set. After the template is applied, it turns off hit
 * testing on one border of the template's root grid. Each property is registered under the name
 * the reflection helper returns for the matching CLR property, so that name must exist before its
 * registration runs.
 */
#region Imports

using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

#endregion

namespace GalroVik.RUI.Composant;

/// <summary>
///     La groupbox perso
/// </summary>
public sealed class MyGroupBox : GroupBox
{
    public MyGroupBox()
    {
    }

    // ************ ILLUSTRARION ******************
    private static readonly string nomIllustration =
        MyCore.FW.Helper.ReflexionHelper<MyGroupBox>.GetNomMembreSansAjout<UIElement>(x => x.Illustration);

    /// <summary>
    /// Registered after nomIllustration because static fields initialize in textual order; moved
    /// above it, Register would receive a null name and throw. The same ordering holds for the two
    /// properties below.
    /// </summary>
    public static readonly DependencyProperty IllustrationProperty =
        DependencyProperty.Register(nomIllustration, typeof(UIElement), typeof(MyGroupBox),
            new UIPropertyMetadata(null));

    public UIElement Illustration
    {
        get => (UIElement)GetValue(IllustrationProperty);
        set => SetValue(IllustrationProperty, value);
    }

    // ************ HEADER PIED ******************
    private static readonly string nomHeaderPied =
        MyCore.FW.Helper.ReflexionHelper<MyGroupBox>.GetNomMembreSansAjout<UIElement>(x => x.HeaderPied);

    public static readonly DependencyProperty HeaderPiedProperty = DependencyProperty.Register(nomHeaderPied,
        typeof(UIElement), typeof(MyGroupBox),
        new UIPropertyMetadata(null));

    public UIElement HeaderPied
    {
        get => (UIElement)GetValue(HeaderPiedProperty);
        set => SetValue(HeaderPiedProperty, value);
    }

    private static readonly string nomIsActived =
        MyCore.FW.Helper.ReflexionHelper<MyGroupBox>.GetNomMembreSansAjout<bool>(x => x.IsActived);

    public static readonly DependencyProperty IsActivedProperty = DependencyProperty.Register(nomIsActived,
        typeof(bool), typeof(MyGroupBox),
        new PropertyMetadata(false));

    public bool IsActived
    {
        get => (bool)GetValue(IsActivedProperty);
        set => SetValue(IsActivedProperty, value);
    }

    #region Overrides of FrameworkElement

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (VisualChildrenCount == 0)
        {
            return;
        }

        // The template's root must be a Grid, since any other root type makes this cast throw. The
        // fourth child, if it is a Border, stops receiving hit tests, so mouse input reaches what
        // lies under it.
        var grid = (Grid)GetVisualChild(0);
        if (grid != null && grid.Children.Count > 3 && grid.Children[3] is Border border)
        {
            border.IsHitTestVisible = false;
        }
    }

    #endregion
}
