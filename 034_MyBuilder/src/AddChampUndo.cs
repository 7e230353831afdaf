/*
 * Records adding a field to a report for undo and redo. The Do and UnDo bodies are empty, so the
 * visible work runs in the post hooks after the base step. For a sub-report that is not a KPI
 * sub-report, redo inserts the field's complement entry into the complement group list and undo
 * removes it. Both paths then refresh the mapping.
 */
using System.Collections.ObjectModel;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed partial class AddChampUndo : UndoRedoBase
{
    #region Fields
    private readonly ChampReportVM _ChampReportVM;
    private readonly ReportVM _ReportVM;
    private readonly string _Libelle;
    private readonly ChampGroupeComplementVM _ChampGroupeComplementVM;
    private readonly ChampComplementVM _ChampComplementVM;

    #endregion

    #region Properties
    #region Calculated
    #endregion
    #endregion

    #region Methods

    #region Methods Services

    protected override void InternalDo()
    {
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        if (_ReportVM.IsSousReport && !_ReportVM.IsSousReportKPI)
        {
            // Complement fields are filtered out before the index is taken, so they don't shift
            // the insertion point; with fields A, C (complement), B, field B gets index 1.
            int champPosition = _ReportVM.GetChampsReport(true, false, true).Where(pChampReportVM => !pChampReportVM.IsChampComplement).MyIndexOf(_ChampReportVM);
            ((Collection<ChampBaseComplementBaseVM>)_ChampGroupeComplementVM.Liste).Insert(champPosition, _ChampComplementVM);
        }

        UpdateMapping();
    }

    protected override void InternalUnDo()
    {
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        if (_ReportVM.IsSousReport && !_ReportVM.IsSousReportKPI)
        {
            ((Collection<ChampBaseComplementBaseVM>)_ChampGroupeComplementVM.Liste).Remove(_ChampComplementVM);
        }
        UpdateMapping();
    }

    protected override bool InternalIsUtile()
    {
        // Always recorded, even when nothing else changed.
        return true;
    }

    public override string GetLibelle()
    {
        // A stored non-empty label wins; otherwise the translated add-field text is formatted with
        // the field name.
        if (!string.IsNullOrEmpty(_Libelle)) return _Libelle;
        return string.Format(Traduction.rs_AjouterChamp, _ChampReportVM.Nom);
    }

    #endregion

    #region Methods Calculated
    #endregion

    #region Methods Interface
    #endregion

    #region Methods Static
    #endregion

    #endregion
}
