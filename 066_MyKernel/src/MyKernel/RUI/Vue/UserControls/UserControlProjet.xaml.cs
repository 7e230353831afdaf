/*
 * Code-behind adding one dependency property, TreeViewPadding, for the markup to bind; the code
 * itself only loads the markup.
 */
#region Using Directives

using MyCore.FW.Helper;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace MyKernel.RUI.Vue.UserControls;

public sealed partial class UserControlProjet : UserControl
{
    #region Public properties

    /// <summary>
    /// The default Thickness(10) is 10 units on all four sides; the name comes from ReflexionHelper
    /// applied to the property lambda.
    /// </summary>
    public static readonly DependencyProperty TreeViewPaddingProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlProjet>.GetNomMembreSansAjout(w => w.TreeViewPadding), typeof(Thickness),
            typeof(UserControlProjet), new UIPropertyMetadata(new Thickness(10)));

    public Thickness TreeViewPadding
    {
        get => (Thickness)GetValue(TreeViewPaddingProperty);
        set => SetValue(TreeViewPaddingProperty, value);
    }

    #endregion 

    public UserControlProjet()
    {
        InitializeComponent();
    }
}
