/*
 * Code-behind for a WPF user control that clears every selection in the report view model when a
 * mouse press lands outside any selectable item or button.
 */
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Helpers;

namespace Dialogs
{
    internal sealed partial class ReportKpiView : UserControl
    {
    	/// <summary>
    	/// Yields null when the DataContext is not a ReportKPIDC or its BuilderPageDC is null.
    	/// </summary>
    	private MyBuilder.RUI.VueModele.ReportVM GetReportVM() => (base.DataContext as MyPage.RUI.VueModele.ReportKPIDC)?.BuilderPageDC.ReportVM;

        private void OnPreviewMouseDown(object e, System.Windows.Input.MouseButtonEventArgs n)
        {
	        // Each lookup walks up from the pressed element, so a press on content nested inside
	        // an item still counts as a press on that item.
	        MultipleSelectionTreeViewItem item = ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(n.OriginalSource as DependencyObject);
	        ListViewItem listViewItem = ControlHelper.FindAncestor<ListViewItem>(n.OriginalSource as DependencyObject);
	        ListBoxItem listBoxItem = ControlHelper.FindAncestor<ListBoxItem>(n.OriginalSource as DependencyObject);
	        Button button = ControlHelper.FindAncestor<Button>(n.OriginalSource as DependencyObject);
	        
			// Only a press on empty space reaches the deselection.
			if (item == null && listViewItem == null && listBoxItem == null && button == null)
			{
				GetReportVM().DeselectionnerTout(true);
			}
        }
    	
    	public ReportKpiView()
    	{
    		InitializeComponent();
    	}
    }
}
