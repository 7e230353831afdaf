/*
 * User control with a tree menu. It passes mouse-wheel events from its ScrollViewer to
 * ScrollViewerHelper and opens a button's context menu on a normal click.
 */
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Helper;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.VueModele;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour MenuTreeView.xaml
    /// </summary>
    internal sealed partial class MenuTreeView : UserControl
    {
        public MenuTreeView()
        {
            this.InitializeComponent();
        }
        
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewerHelper.PropagerPreviewMouseWheel(sender, e);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var b = (Button)sender;
            // The context menu gets the button's data context so its bindings resolve against the
            // same item as the button.
            if (b?.ContextMenu != null)
            {
                b.ContextMenu.DataContext = b.DataContext;
                b.ContextMenu.IsOpen = true;
            }
        }
    }
}
