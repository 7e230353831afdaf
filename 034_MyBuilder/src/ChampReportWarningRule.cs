/*
 * Implements a report-field check that passes only while the field's warning message is empty.
 * When a warning is present, the check's Description is the warning, a line break, then a
 * translated question. The message handler asks that question in a Yes/No dialog; on Yes it clears
 * the warning and runs the check again.
 */
using MyKernel.RUI.VueModele;
using System;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;

// *************** RUI-OK ***************
internal sealed class ChampReportWarningRule : RegleBase
{
    #region Champs privés
    private readonly ChampReport ChampReport;
    #endregion

    #region Constructeur
    internal ChampReportWarningRule(ChampReport champReport)
    {
        ChampReport = champReport;
        // This runs only after ChampReport is assigned, because the check reads that field.
        Verifier();
    }
    #endregion

    #region Méthodes privées

    /// <summary>
    /// <see cref="RegleBase.InternalVerifier"/>
    /// </summary>
    protected override void InternalVerifier()
    {
        IsRespected = String.IsNullOrEmpty(ChampReport.MessageAvertissement);
        // Description is empty when the check passes. A message "X" gives "X", then
        // SYSTM.SautDeLigne(), then the translated prompt.
        Description = IsRespected ? String.Empty : ChampReport.MessageAvertissement + SYSTM.SautDeLigne() + Traduction.rs_VoulezVousSupprimerAvertissement;
    }

    /// <summary>
    /// AfficherMessageExecute
    /// </summary>
    protected override void AfficherMessageExecute()
    {
        if (Prompt.ShowMessage(
            message: Description,
            boutons: EnumBoutonsDialog.YesNo,
            icon: EnumCustomDialogIcons.Help,
            caption: Traduction.rs_Description) == EnumDialogResult.Yes)
        {
            // The warning is cleared before Verifier so that the re-run check passes. Answering No
            // leaves both the message and the rule state unchanged.
            ChampReport.MessageAvertissement = String.Empty;
            Verifier();
        }
    }
    #endregion
}
