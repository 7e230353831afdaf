/*
 * Adds a selected report as a sub-report of the active one, either consolidated or crossed, as one
 * undoable step. The constructor marks and renames the selected report from a proposed name, and
 * stops with IsAborted set when the user cancels; otherwise it registers an AddReportUndoRedo
 * sub-action. InternalDo activates the sub-report view model bound to the selection, and
 * InternalUnDo redisplays the report that was active before.
 */
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// UndoRedo de l'action de 'Consolider' ou 'Croiser' l'onglet actif avec un sous rapport
/// </summary>
internal sealed class SubReportAddUndoRedo : UndoRedoBase
{
    #region Fields

    /// <summary>
    /// Fallback title proposed when the selected report has no title of its own.
    /// </summary>
    private readonly string m_Name = $"{Traduction.rs_SousReport.ToUpper()}{Traduction.rs_TitreReport}Par défaut";

    private readonly ReportExecutableBase m_ReportActifBad;
    private readonly ReportExecutableBase m_ReportActifGood;
    private readonly IReportAffichable m_DialogueDeReportRuiDlg;
    private readonly BuilderBaseDC m_BuilderDc;
    private readonly bool m_IsConsolidation;
    #endregion

    #region Constructeur

    public SubReportAddUndoRedo(ReportExecutableBase active,
        ReportExecutableBase selection,
        IReportAffichable panelDesignerReportRuiDlg,
        BuilderBaseDC builderDc,
        bool isConsolidation)
    {
        m_DialogueDeReportRuiDlg = panelDesignerReportRuiDlg;
        m_IsConsolidation = isConsolidation;
        m_ReportActifBad = active;
        m_ReportActifGood = selection;
        // The sub-report flag and the proposed name are set on the selection here, before the
        // cancel check, whether or not the action goes on.
        selection.IsSousReport = true;
        m_BuilderDc = builderDc;

        // nouveau nom
        var resultVerif = MultiReportUndoRedoHelper.ProposerNomPourReport(
            m_BuilderDc.MultiReport.ReportFinalVM.ObjetBinded,
            Traduction.rs_TitreReport,
            selection.HasTitre()
                ? selection.ProprieteGenerale.TitreReport.TexteOrigine
                : m_Name
            , isConsolidation);

        var newTitrereport = resultVerif.newNom;
        var isAborted = resultVerif.isUserCancel;

        selection.Nom = newTitrereport;

        // The assignment records the cancel on the action itself; returning early leaves out the
        // AddReportUndoRedo sub-action.
        if(IsAborted = isAborted)
        {
            return;
        }
        AddSousAction(new AddReportUndoRedo(m_BuilderDc.MultiReport, m_BuilderDc, selection));
    }

    #endregion

    #region Méthodes redéfinies

    protected override void InternalDo()
    {
        // Looks up the sub-report view model wrapping the selected report and makes it the active
        // sub-report.
        m_BuilderDc.MultiReport.ActiverSousReport(m_BuilderDc.MultiReport.SousReports!.FirstOrDefault(_ => _.ObjetBinded == m_ReportActifGood));
    }

    protected override void InternalUnDo() => m_DialogueDeReportRuiDlg.AfficherReport(m_ReportActifBad, false, null);

    protected override bool InternalIsUtile() => true;

    #endregion

    public override string GetLibelle()
    {
        if(!m_IsConsolidation) return Traduction.rs_CroiserAvecReportActif;
        return Traduction.rs_ConsoliderAvecReportActif;
    }
}
