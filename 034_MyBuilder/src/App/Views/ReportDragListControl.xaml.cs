/*
 * Wires drag and drop of segment fields onto a list box for whichever ReportVM is the control's
 * data context.
 */
using System.Windows;
using System.Windows.Controls;

using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.DragAndDrop;

using MyKernel.RUI.Vue.DragAndDropManager;

namespace App.Views;

sealed partial class ReportDragListControl : UserControl
{
    /// <summary>
    /// These two fields are created together on the first ReportVM and then retargeted, never
    /// rebuilt.
    /// </summary>
    private DropOnListe? _dropOnListe;
    private DragManager<ChampReportVM>? _dragManager;

    public ReportDragListControl()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private ReportVM? GetReport() => DataContext as ReportVM;

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var report = GetReport();
        // A non-report data context is ignored, so the handlers stay tied to the previous report.
        if (report == null)
        {
            return;
        }

        if (_dropOnListe == null)
        {
            _dropOnListe = new DropOnListe(report, EnumFonction.Segment, report.ListeChampsSegments);
            _ = new DropItemsControlManager<ListViewItem>(ChampsListBox, _dropOnListe);
            _dragManager = FabriqueDragManager.Create<ChampReportVM>(ChampsListBox, report, EnumComposant.ListBox);
            return;
        }

        // Later report changes reuse the existing handlers and point them at the new report's
        // segment fields.
        _dropOnListe.SetReport(report);
        _dropOnListe.SetListeChamps(report.ListeChampsSegments);
        _dragManager!.Draggable = report;
    }
}
