/*
 * Undo step for editing a report's conditions on a dashboard. The constructor captures the
 * report's current conditions, the new conditions, and the master-detail pairs tied to the tile's
 * report. Do and Undo share one two-argument InternalUnDo; they pass the executable and prototype
 * reports in opposite orders, so each direction applies the inverse of the other.
 */
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class EditConditionUndoRedo : UndoRedoBase
{
    private readonly TuileVM<ConditionVM, ReportCenter> _reportCenterTuile;
    private readonly ReportCenter _executableReportCenter;
    private readonly ReportCenter _prototypeReportCenter;
    private readonly Dashboard _dashboard;
    private readonly List<(ReportCenter reportA, IReadOnlyList<ReportCenter> reportB)> _newConditions;
    private readonly List<(ReportCenter reportA, IReadOnlyList<ReportCenter> reportB)> _oldConditions;
    private readonly List<(ReportCenter report, ReportCenter detail)> _removedDetailss;
    private readonly List<(ReportCenter report, ReportCenter detail)> _oldMaitreDetailss;

    internal EditConditionUndoRedo(TuileVM<ConditionVM, ReportCenter> reportCenterTuile, ReportCenter executableReportCenter, ReportCenter prototypeReportCenter, Dashboard dashboard, IEnumerable<(ReportCenter reportA, IReadOnlyList<ReportCenter> reportB)> newConditions)
    {
        _reportCenterTuile = reportCenterTuile;
        _executableReportCenter = executableReportCenter;
        _prototypeReportCenter = prototypeReportCenter;
        _dashboard = dashboard;
        // The snapshot is taken when the step is built, so it holds the conditions as they were
        // before the edit is applied.
        _oldConditions = _dashboard.GetConditionsOfReport(_executableReportCenter).ToList();
        // ToList evaluates the incoming sequence once, so a lazy source cannot yield different
        // pairs later.
        _newConditions = newConditions.ToList();
        // The tile's ItemVM is cast to VueModeleBase<ReportCenter> to reach its bound report; any
        // other type throws InvalidCastException.
        _removedDetailss = MaitreDetailHelper.GetAllMaitreDetail(((VueModeleBase<ReportCenter>)_reportCenterTuile.ItemVM).ObjetBinded).ToList();
        // Only pairs where the other member is the report's master (it holds the report among its
        // associated reports) are kept, with each tuple swapped around.
        _oldMaitreDetailss = _removedDetailss.Select(r => (r.detail, r.report)).Where(reportDetail => reportDetail.detail.IsReportAssocie(reportDetail.report)).ToList();
    }

    protected override void InternalDo()
    {
        // Do passes the executable report first and the prototype second.
        InternalUnDo(_executableReportCenter, _prototypeReportCenter);
    }

    protected override void InternalUnDo()
    {
        // Undo passes the two reports in the opposite order from Do.
        InternalUnDo(_prototypeReportCenter, _executableReportCenter);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label names the executable report, whichever direction is run.
        return string.Format(Traduction.rs_EditionConditionX, _executableReportCenter.Nom);
    }
}
