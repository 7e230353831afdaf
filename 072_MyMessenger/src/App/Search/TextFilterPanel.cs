/*
 * Defines a WPF user control that builds its content from its companion XAML markup when
 * constructed.
 */
namespace App.Search {
    internal sealed partial class TextFilterPanel : System.Windows.Controls.UserControl {
        public TextFilterPanel() {
            InitializeComponent();
        }
    }
}
