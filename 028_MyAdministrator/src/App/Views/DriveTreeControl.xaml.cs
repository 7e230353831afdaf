/*
 * Code-behind for a drive tree view that hands its grid to the view model, toggles a node on a
 * double click in the first band, and opens a suggestion popup when the search box is clicked or
 * typed into.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour DriveTreeControl.xaml
    /// </summary>
    internal sealed partial class DriveTreeControl : UserControl
    {
        public DriveTreeControl()
        {
            InitializeComponent();
            // The grid is handed to the view model whenever the DataContext becomes a
            // ProjetAdministratorDC; other data contexts are ignored.
            DataContextChanged += DriveTreeControl_DataContextChanged;
            // Registered with handledEventsToo, so the popup opens even when the text box has
            // already handled the mouse-up itself.
            SearchBox.AddHandler(MouseUpEvent, new System.Windows.Input.MouseButtonEventHandler(SearchBox_MouseUp), true);
        }

        private void DriveTreeControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MyAdministrator.RUI.VueModele.ProjetAdministratorDC viewModel = DataContext as MyAdministrator.RUI.VueModele.ProjetAdministratorDC;

            if (viewModel != null)
            {
                viewModel.SetGrilleDrives(DriveGrid);
            }
        }

        private void DriveTreeList_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Ouvrir/fermer le niveau sur un double-click
            if (e.HitInfo.Band != null && e.HitInfo.Band.VisibleIndex == 0)
            {
                TreeListView view = sender as TreeListView;

                if (view != null)
                {
                    int rowHandle = e.HitInfo.RowHandle;
                    var node = view.GetNodeByRowHandle(rowHandle);
                    // Flips the node's current state: collapsed nodes expand, expanded nodes
                    // collapse.
                    view.ChangeNodeExpanded(rowHandle, !node.IsExpanded);
                }
            }
        }

        private void SearchBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SuggestionPopup.IsOpen = true;
        }

        private void SearchBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            SuggestionPopup.IsOpen = true;
        }

        private void ClosePopupButton_Click(object sender, RoutedEventArgs e)
        {
            // Only this button or a new click or key in the search box changes the popup state.
            SuggestionPopup.IsOpen = false;
        }
    }
}
