/*
 * Undoable step run after sub-report links are set up. When a refresh is not already pending and
 * at least one sub-report exists, the constructor copies the first sub-report's visible fields
 * into the final report. Each field is added as a sub-action. A field that belongs to a link is
 * replaced by that link's shared field. Do and UnDo both re-run the final report's validation
 * rules. Do marks the links as needing a refresh, and UnDo restores the flag captured at
 * construction.
 */
using MyBuilder.RPC.Client.Service;
using MyBuilder.RUI.MyPreference.Vue;
using MyBuilder.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyBuilder.Engine.Interface.Moteur;
using System;
using System.Linq;
using MyBuilder.Engine.Moteur.Helpers;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Requete.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyBuilder.BI.MyPreference.Classe;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI;
using MyKernel.BI.KernelPurge.Interface;
using MyBuilder.RUI.VueModele.Executable;
using MyKernel.BI.BI.Interface;
using MyException.FW.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.BI.Requete;
using MyOffice.FW;
using MyTableur.FW.FW.Struct;
using MyKernel.BI.BI;
using GalroVik.FW.Helper;
using GalroVik.FW.FW.Interface;
using MyBuilder.Engine.Moteur;
using MyKernel.Engine.Interface.Moteur;
using MyKernel.Engine.Moteur;
using MyBuilder.RUI.VueModele.TelbeZaCouper;
using MyKernel.BI.BI.Interface.Helper;
using MyBuilder.RUI.VueModele.MyTable;
using MyBuilder.BI.TimeStorage.Interface;
using MyFile.Data.Interface;
using MyKernel.BI.BI.Interface.Requete;

internal sealed partial class SubReportFieldsAction : UndoRedoBase
{

    #region Membres de formulaire

    private readonly MultiReportDC _multiReport;

    /// <summary>
    /// Snapshot of the refresh flag before this action, restored by UnDo.
    /// </summary>
    private readonly bool _isParametrageInitial;

    #endregion


    internal SubReportFieldsAction(MultiReportDC multiReport, List<LiaisonVM> liaisons)
    {

        _multiReport = multiReport;
        _isParametrageInitial = multiReport.GetNeedsLiaisonRefresh();

        // Fields are copied only once, when no refresh is pending; otherwise the action just
        // re-verifies rules and toggles the flag.
        if (!_isParametrageInitial && multiReport.SousReports.Count > 0)
        {
            var champsReportDecisionVM = multiReport.SousReports.First().GetChampsReport(true, true, true)
                .Where(ch => ch.IsVisible)
                .Select(ch => ch.ChampReport);

            foreach (var champ in champsReportDecisionVM)
            {
                // Finds the first link whose details include this field.
                var liaison = liaisons.FirstOrDefault(li => li.ObjetBinded.LiaisonDetails.Select(l => l.Champ).Contains(champ));

                // Example: a field used in a link is replaced by the link's common field; a field
                // in no link is used as itself.
                var champSource = liaison?.ObjetBinded.GetChamp() ?? champ;

                var champReport = FabriqueChampReport.Fabriquer<ChampReport>(champSource, multiReport.ReportFinalVM.ObjetBinded);

                champReport.Nom = champSource.Nom;
                // Aggregation comes from the source field, while function and mask come from the
                // sub-report's field.
                champReport.Agregation = GetFistAgregationFromChampSource(champSource);
                champReport.Fonction = champ.Fonction;
                champReport.Masque = champ.Masque;
                // Each copied field gets an ascending sort that is not editable.
                champReport.Tri = champReport.InstancierTri(MyKernel.BI.BI.MyEnum.EnumTri.TCroissantNonEditable);

                // Adding through AjouterChamp as a sub-action lets the additions be undone and
                // redone with this action.
                this.AddSousAction(multiReport.ReportFinalVM.AjouterChamp(champReport, champ.Fonction,
                    multiReport.ReportFinalVM.GetListeChamps(champReport), false));
            }
        }
    }


    protected override void InternalDo()
    {
        // The formula rules are re-verified for every field, including those just added or removed
        // by sub-actions.
        foreach (var ch in _multiReport.ReportFinalVM.GetChampsReport(true, true, true))
        {
            ch.GetRegleFormule().Verifier();
            ch.GetRegleFormuleUtilisee().Verifier();
        }
       _multiReport.ReportFinalVM.GetReportKiRules().Verifier();
        _multiReport.ReportFinalVM.RegleVM.Verifier();
        // After Do the links always need a refresh, whatever the state was before.
        _multiReport.SetNeedsLiaisonRefresh(true);
    }

    protected override void InternalUnDo()
    {
        foreach (var ch in _multiReport.ReportFinalVM.GetChampsReport(true, true, true))
        {
            ch.GetRegleFormule().Verifier();
            ch.GetRegleFormuleUtilisee().Verifier();
        }
        _multiReport.ReportFinalVM.GetReportKiRules().Verifier();
        _multiReport.ReportFinalVM.RegleVM.Verifier();
        _multiReport.SetNeedsLiaisonRefresh(_isParametrageInitial);
    }

    /// <summary>
    /// Always reported as useful, even when no field was copied.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Empty;
}
