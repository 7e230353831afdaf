using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour LoaderView.xaml
    /// </summary>
    internal sealed partial class LoaderView : UserControl
    {
        /// <summary>
        /// Plain loading view; it carries no state or behaviour beyond its XAML.
        /// </summary>
        public LoaderView()
        {
            InitializeComponent();
        }
    }
}
