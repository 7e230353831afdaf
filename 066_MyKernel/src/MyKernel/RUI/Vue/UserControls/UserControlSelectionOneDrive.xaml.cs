/*
 * Code-behind for a selection view whose Connexion button is sized, spaced and styled through
 * three dependency properties the markup binds to; the code itself only loads the markup. The
 * registrations follow the constructor in the file but, as static fields, are initialised before
 * any instance is built.
 */
using MyCore.FW.Helper;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace MyKernel.RUI.Vue.UserControls;

public partial class UserControlSelectionOneDrive : UserControl
{
    public UserControlSelectionOneDrive()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Default width is 26 device-independent units.
    /// </summary>
    public static readonly DependencyProperty ConnexionButtonWidthProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlSelectionOneDrive>.GetNomMembreSansAjout(w => w.ConnexionButtonWidth),
            typeof(double), typeof(UserControlSelectionOneDrive), new UIPropertyMetadata(26D));

    public double ConnexionButtonWidth
    {
        get => (double)GetValue(ConnexionButtonWidthProperty);
        set => SetValue(ConnexionButtonWidthProperty, value);
    }

    /// <summary>
    /// Default margin is 10 units on every side.
    /// </summary>
    public static readonly DependencyProperty ConnexionButtonMarginProperty =
        DependencyProperty.Register(
            ReflexionHelper<UserControlSelectionOneDrive>.GetNomMembreSansAjout(w => w.ConnexionButtonMargin),
            typeof(Thickness), typeof(UserControlSelectionOneDrive), new UIPropertyMetadata(new Thickness(10)));

    public Thickness ConnexionButtonMargin
    {
        get => (Thickness)GetValue(ConnexionButtonMarginProperty);
        set => SetValue(ConnexionButtonMarginProperty, value);
    }

    public static readonly DependencyProperty ConnexionButtonStyleProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlSelectionOneDrive>.GetNomMembreSansAjout(w => w.ConnexionButtonStyle),
            typeof(Style), typeof(UserControlSelectionOneDrive), new UIPropertyMetadata(null));

    /// <summary>
    /// Defaults to null, so no explicit style is supplied unless a caller sets one; the getter's
    /// cast passes null through unchanged.
    /// </summary>
    public Style? ConnexionButtonStyle
    {
        get => (Style)GetValue(ConnexionButtonStyleProperty);
        set => SetValue(ConnexionButtonStyleProperty, value);
    }
}
