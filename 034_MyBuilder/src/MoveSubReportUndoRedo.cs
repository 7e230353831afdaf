/*
 * Undoable move of a sub-report within a multi-report's SousReports collection, with a sub-step
 * for each link that uses the moved report.
 */
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class MoveSubReportUndoRedo : UndoRedoBase
{
    private readonly MultiReportDC _MultiReportDC;
    private readonly ReportVM _ReportVM;
    private readonly int _NewIndex;
    private readonly int _OldIndex;

    public MoveSubReportUndoRedo(MultiReportDC multiReportDC, ReportVM reportVM, int newIndex)
    {
        _MultiReportDC = multiReportDC;
        _ReportVM = reportVM;
        _OldIndex = _MultiReportDC.SousReports.IndexOf(_ReportVM);
        _NewIndex = newIndex;

        // newIndex counts positions before removal, so moving down shifts it by one: old 1 and new
        // 4 give Move(1, 3).
        if (_OldIndex < _NewIndex)
        {
            _NewIndex--;
        }

        foreach (LiaisonVM liaisonVM in _MultiReportDC.Liaisons.Where(p => p.IsUtilisee(_ReportVM)))
        {
            AddSousAction(new LiaisonDetailMoveUndoRedo(liaisonVM, reportVM, _NewIndex));
        }
    }

    protected override void InternalDo()
    {
        _MultiReportDC.SousReports.Move(_OldIndex, _NewIndex);
    }

    protected override void InternalUnDo()
    {
        _MultiReportDC.SousReports.Move(_NewIndex, _OldIndex);
    }

    /// <summary>
    /// Dropping the report at its own place, or just after it (old 1, new 2 becomes 1), gives equal
    /// indexes, so the step has no effect.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return _OldIndex != _NewIndex;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_DeplacerSousReport, _ReportVM.Nom);
    }
}
