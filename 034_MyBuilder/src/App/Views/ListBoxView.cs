using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ListBoxView.xaml
    /// </summary>
    internal sealed partial class ListBoxView : UserControl
    {
        /// <summary>
        /// Shows a single list box; items and selection come from the data context.
        /// </summary>
        public ListBoxView()
        {
            this.InitializeComponent();
        }
    }
}
