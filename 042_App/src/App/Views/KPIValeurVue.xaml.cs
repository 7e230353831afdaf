/*
 * Code-behind for a user control whose only work is loading its XAML.
 */
using MyData.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for KPIValeurVue.xaml
    /// </summary>
    internal sealed partial class HostedUserControl : UserControl
    {
        public HostedUserControl() => InitializeComponent();
    }
}
