using System.Windows;
using System.Windows.Controls;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour ConnecteVue.xaml.
    /// </summary>
    internal sealed partial class FilterPanel : UserControl
    {
        public FilterPanel()
        {
            // Named elements from the XAML stay null until this call.
            InitializeComponent();
        }
    }
}
