/*
 * Declares a WPF user control whose constructor loads its XAML-defined content through the
 * generated InitializeComponent.
 */
namespace App.Search {
    internal sealed partial class TreeSelectionPanel : System.Windows.Controls.UserControl {
        public TreeSelectionPanel() {
            InitializeComponent();
        }
    }
}
