/*
 * Undo-redo step for deleting a link from a list. The base class removes the link or puts it back.
 * After either direction, every report field's rules and warnings are checked again, then the
 * report-level rules, since each of these checks may depend on the link.
 */
using System.Collections.Generic;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed class RemoveLinkUndo : SupprimerElement<LiaisonVM>
{
    private readonly ReportVM _reportVM;

    public RemoveLinkUndo(ReportVM reportVM, IList<LiaisonVM> listSource, LiaisonVM item)
        : base(listSource, item, Traduction.rs_SuppressionLiaison)
    {
        this._reportVM = reportVM;
    }

    protected override void InternalDo()
    {
        base.InternalDo();
        // The field list is fetched again on each pass, so a check sees the fields as they are
        // after the removal or the restore.
        foreach (MyBuilder.RUI.VueModele.ChampReportVM champReportVM in _reportVM.GetChampsReport(true, true, false))
        {
            RegleHelper.Verifier(champReportVM.Regles);
            RegleHelper.Verifier(champReportVM.Avertissements);
        }
        _reportVM.RegleVM.Verifier();
    }

    protected override void InternalUnDo()
    {
        base.InternalUnDo();
        foreach (MyBuilder.RUI.VueModele.ChampReportVM champReportVM in _reportVM.GetChampsReport(true, true, false))
        {
            RegleHelper.Verifier(champReportVM.Regles);
            RegleHelper.Verifier(champReportVM.Avertissements);
        }
        _reportVM.RegleVM.Verifier();
    }
}
