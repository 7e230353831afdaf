/*
 * Code-behind that hands middle-clicks in a grid to the view model when DataContext is an
 * RSSManagerVM.
 */
#region Using Directives

using MyKernel.RUI.Commun;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace MyKernel.RUI.Vue.UserControls;

public sealed partial class UserControlRSS : UserControl
{
    private RSSManagerVM? GetVMDataContext => DataContext as RSSManagerVM;

    public UserControlRSS()
    {
        InitializeComponent();
    }

    private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Preview means this runs tunnelling, before child elements see the press; other
        // DataContexts are ignored.
        if (GetVMDataContext is not null && e.MiddleButton == MouseButtonState.Pressed)
            GetVMDataContext.ConstruireUrlFlux();
    }
}
