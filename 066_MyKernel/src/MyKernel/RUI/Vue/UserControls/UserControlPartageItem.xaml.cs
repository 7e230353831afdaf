/*
 * Code-behind whose only logic is loading its XAML markup through InitializeComponent in the
 * constructor.
 */
#region Using Directives

using GalroVik.RUI.Vue.Mvvm.Views.UserControls;
using System.Windows.Controls;

#endregion

namespace MyKernel.RUI.Vue.UserControls;

public sealed partial class UserControlPartageItem : UserControl
{
    public UserControlPartageItem()
    {
        InitializeComponent();
    }
}
