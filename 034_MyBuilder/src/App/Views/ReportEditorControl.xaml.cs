/*
 * Wires drag and drop of drop-down list fields onto a list view for the ReportVM in the data
 * context. It keeps the selected item scrolled into view and clears the selection on a right mouse
 * press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;

using MyKernel.RUI.Vue.DragAndDropManager;

namespace App.Views;

sealed partial class ReportEditorControl : UserControl
{
    private DropOnListe? _dropOnListe;
    private DragManager<ChampReportVM>? _dragManager;

    public ReportEditorControl()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
        ChampsListView.SelectionChanged += OnChampsListViewSelectionChanged;
    }

    /// <summary>
    /// Scrolling on each selection change keeps a field selected from code, such as a newly added
    /// one, visible.
    /// </summary>
    private static void OnChampsListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var listView = (ListView)sender;
        listView.ScrollIntoView(listView.SelectedItem);
    }

    private ReportVM? GetReport() => DataContext as ReportVM;

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var report = GetReport();
        if (report == null)
        {
            return;
        }

        // The first ReportVM creates the drop handler and drag manager. Later reports only
        // retarget them, since both are set together here and the non-null assertion below depends
        // on that.
        if (_dropOnListe == null)
        {
            _dropOnListe = new DropOnListe(report, EnumFonction.ListeDeroulante, report.ListeChampsListeDeroulante);
            _ = new DropItemsControlManager<ListViewItem>(ChampsListView, _dropOnListe);
            _dragManager = FabriqueDragManager.Create<ChampReportVM>(ChampsListView, report, EnumComposant.ListView);
            return;
        }

        _dropOnListe.SetReport(report);
        _dropOnListe.SetListeChamps(report.ListeChampsListeDeroulante);
        _dragManager!.Draggable = report;
    }

    private void OnContainerPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Assumes the data context is a ReportVM. The true flag is passed through unchanged.
        GetReport()!.DeselectionnerTout(true);
    }
}
