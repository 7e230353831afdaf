/*
 * Handles presses on the report view: a press that lands outside every tree item, list item, list
 * box item and button tells the ReportVM held in DataContext to deselect everything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Helpers;

namespace Dialogs;

internal sealed partial class ReportView : UserControl
{
    public ReportView() => InitializeComponent();

    /// <summary>
    /// Reads DataContext on each call rather than caching it, so a replaced DataContext is picked
    /// up.
    /// </summary>
    private ReportVM VM() => DataContext as ReportVM;

    private void Vue_PreviewMouseDown(object s, MouseButtonEventArgs e)
    {
        // As a Preview event this runs before the pressed control handles it; OriginalSource is
        // the innermost element hit, from which the ancestor searches start.
        var vItemAction = e.OriginalSource as DependencyObject;

        var isTreeItem = ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(vItemAction) is not null;
        var isListItem = ControlHelper.FindAncestor<ListViewItem>(vItemAction) is not null;
        var isListBoxItem = ControlHelper.FindAncestor<ListBoxItem>(vItemAction) is not null;
        var isBouton = ControlHelper.FindAncestor<Button>(vItemAction) is not null;

        if (!isTreeItem && !isListItem && !isListBoxItem && !isBouton)
            VM().DeselectionnerTout(true);
    }
}
