/*
 * User control that only loads its XAML layout; its data comes from whatever DataContext it
 * inherits.
 */
using MyBuilder.RUI.VueModele;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour PlaceholderView.xaml
    /// </summary>
    internal sealed partial class PlaceholderView : UserControl
    {
        public PlaceholderView()
        {
            this.InitializeComponent();
        }
    }
}
