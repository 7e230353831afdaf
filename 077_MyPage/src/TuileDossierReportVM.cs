/*
 * Undo/redo steps that change the report blocs of a dashboard tab. DeleteBlocUndo removes a bloc
 * from the tab, can put ghost cells in its place, and cuts the condition and master-detail links
 * of the bloc's report. Its UnDo reverses each of those steps and selects the bloc again.
 * EditReportUndo swaps a bloc's report and moves condition and master-detail links from the old
 * report to the new one. Link work is skipped when the report involved is a drop-down list. Both
 * directions of EditReportUndo then refresh the sub-reports of the tab's blocs and the edited
 * bloc.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm;
using Dialogs;
using VelmeRex.BI;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Export;
using VelmeRex.BI.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UserInterface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.VueReport;
using MyTranslation.FW;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;

/// <summary>
/// Deletes a bloc from a tab. The links to cut are gathered once in the constructor, and Do and
/// UnDo replay them in opposite directions.
/// </summary>
internal class DeleteBlocUndo : UndoRedoBase
{
    private readonly IBlocVM _blocVM;
    private readonly List<GhostCellVM> _blocsASelectionner;
    private readonly OngletVM _ongletVM;
    /// <summary>
    /// Each entry pairs a report with the condition reports that list it as an associated report.
    /// Do cuts those links and UnDo restores them.
    /// </summary>
    private readonly List<(ReportCenter dashboard, IReadOnlyList<ReportCenter> listeConditionsInRapport)> _listeConditionsAverifier;
    /// <summary>
    /// Stays null unless the bloc is a BlocVM bound to a ReportCenter, which is why Do and UnDo use
    /// the null-conditional operator on it.
    /// </summary>
    private readonly List<(ReportCenter rapportAssocie, ReportCenter maitreDuRapport )> _maitreDetailAverifier;

    internal DeleteBlocUndo(IBlocVM blocVM, OngletVM ongletVM, SelecteurMultiple<IBlocVM> blocsASelectionner, bool ajouterLesSelecteurs)
    {
        _blocVM = blocVM;
        _ongletVM = ongletVM;
        _blocsASelectionner = new List<GhostCellVM>();
        // Ghost cells are gathered only when the caller asks for selectors. Otherwise the list
        // stays empty and Do and UnDo skip the ghost-cell steps.
        if (ajouterLesSelecteurs)
            _blocsASelectionner.AddRange(blocVM.GetCellulesFantomes(blocsASelectionner));

        // Starts as an empty list so that Any() in Do and UnDo works for blocs without a report.
        _listeConditionsAverifier = new List<(ReportCenter dashboard, IReadOnlyList<ReportCenter> listeConditionsInRapport)>();

        if (_blocVM.HasReport)
        {
            // Links are collected, and the tab's and dashboard's obsolescence rules are attached
            // to this step, only for a BlocVM whose report is a ReportCenter.
            if(_blocVM is BlocVM bloc)
            if (bloc.ObjetBinded.Report is ReportCenter report)
            {
                var dashboard = bloc.GetConstructionDashboard().ObjetBinded;
                _listeConditionsAverifier = dashboard.GetConditionsOfReport(report).ToList();

                 _maitreDetailAverifier = MaitreDetailHelper.GetMaitresDuReport(_ongletVM.ObjetBinded, report).ToList();

                AjouterRegle(ongletVM.RegleObsolescenceOngletVM);
                AjouterRegle(bloc.GetConstructionDashboard().DashboardVM.RegleObsolescenceDashboardVM);
            }
        }
    }

    protected override void InternalDo()
    {
        // The bloc is deselected before it leaves the tab, and the ghost cells then go into its
        // place.
        _blocVM.IsSelected = false;
        _ongletVM.Blocs.Remove(_blocVM);
        _ongletVM.Blocs.AddRange(_blocsASelectionner);

        // HasReport is checked again when Do runs, not only in the constructor.
        if (_listeConditionsAverifier.Any() && _blocVM.HasReport)
        {

           
            //on supprime les reports associés
            foreach (var condition in _listeConditionsAverifier)
            {                    
                foreach (var reportConditionUtilise in condition.listeConditionsInRapport)
                {
                    reportConditionUtilise.RetirerReportAssocie(condition.dashboard);
                }                  
            }
        }

        _maitreDetailAverifier?.ForEach(e => e.rapportAssocie.RetirerReportAssocie(e.maitreDuRapport));

        // Each ghost cell is forced to unselected and then toggled. UnDo toggles back and then
        // clears the flag before removing the cells.
        _blocsASelectionner.ForEach(e =>
        {
            e.IsSelected = false;
            e.SwitchSelection();
        });
    }

    protected override void InternalUnDo()
    {
      
        _blocsASelectionner.ForEach(e =>
        {
            e.SwitchSelection();
            e.IsSelected = false;
        });
        _ongletVM.Blocs.RemoveRange(_blocsASelectionner);
        _ongletVM.Blocs.Add(_blocVM);
        
        if (_listeConditionsAverifier.Any() && _blocVM.HasReport)
        {
            
            //on remet les reports associés
            foreach (var condition in _listeConditionsAverifier)
            {
                foreach (var reportConditionUtilise in condition.listeConditionsInRapport)
                {
                    reportConditionUtilise.AjouterReportAssocie(condition.dashboard);  
                }
            }
        }

        // Master-detail links are restored after the condition links, mirroring the order in Do.
        _maitreDetailAverifier?.ForEach(e => e.rapportAssocie.AjouterReportAssocie(e.maitreDuRapport));

        _blocVM.IsSelected = true;
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_SuppressionDUnBloc;
    }
}

/// <summary>
/// Replaces the report of a bloc. It records which condition and master-detail links belong to the
/// old report and which to the new one, so that Do and UnDo can swap them.
/// </summary>
internal class EditReportUndo : UndoRedoBase
{
    private readonly BlocVM _blocVM;
    private readonly ReportBase _ancienReport;
    private readonly ReportBase _nouveauReport;
    private readonly List<(ReportCenter dashboard, IReadOnlyList<ReportCenter> listeConditionsInRapport)>
        _listeConditionsAAjouter;

    private readonly List<(ReportCenter dashboard, IReadOnlyList<ReportCenter> listeConditionsInRapport)>
        _listeConditionsARetirer;

    private readonly List<(ReportCenter rapportAssocie, ReportCenter maitrise)> _maitreDetailAAjouter;
    private readonly List<(ReportCenter rapportAssocie, ReportCenter maitrise)> _maitreDetailARetirer;
    private readonly OngletVM _ongletVM;

    internal EditReportUndo(BlocVM blocVM, ReportBase nouveauReport, OngletVM ongletVM)
    {
        _blocVM = blocVM;

        // The old report is read at construction, so the step must be built before the bloc's
        // report is changed.
        _ancienReport = _blocVM.ObjetBinded.Report;
        _nouveauReport = nouveauReport;
        _ongletVM = ongletVM;

        // Only a report that is not a drop-down list is cast to ReportCenter and queried for
        // links. For a drop-down list these lists stay null, and Do and UnDo check for that.
        if (_ancienReport.TypeReport != EnumTypeReport.ListeDeroulante)
        {             
            _listeConditionsARetirer = _blocVM.GetConstructionDashboard().ObjetBinded
                .GetConditionsOfReport((ReportCenter) _ancienReport).ToList();

            // Master-detail links need the tab's model. Without a tab the list is null.
            _maitreDetailARetirer = (_ongletVM != null
                    ? MaitreDetailHelper.GetMaitresDuReport
                        (_ongletVM.ObjetBinded, (ReportCenter) _ancienReport).ToList()
                    : null);
        }

        if (_nouveauReport.TypeReport != EnumTypeReport.ListeDeroulante)
        {              

            _listeConditionsAAjouter = ((ReportCenter) _nouveauReport).GetConditionsChecked().ToList();
            // Only pairs whose associated report is a drop-down list and whose master is not a
            // drop-down list are kept for adding.
            _maitreDetailAAjouter = (_ongletVM != null
                ? MaitreDetailHelper.GetMaitresDuReport
                    (_ongletVM.ObjetBinded, (ReportCenter) _nouveauReport).Where(e =>
                        e.rapportAssocie.TypeReport == EnumTypeReport.ListeDeroulante &&
                        e.maitre.TypeReport != EnumTypeReport.ListeDeroulante)
                    .ToList()
                : null);

            //il faut retirer des détails déjà ajoutés se qui maintenant se trouve dans des sources communes ( table -> source commune = retour d'erreur)           
            foreach ((ReportCenter rapportAssocie, ReportCenter detail) detailAAjouter in MaitreDetailHelper.GetAllMaitreDetail((ReportCenter) _nouveauReport).ToList())
            {
                var retourDetail =
                    MaitreDetailHelper.EvaluerPossibilitesAssociation(detailAAjouter.detail, detailAAjouter.rapportAssocie);

                if (retourDetail.Any(e => e is RetourSourceCommune))
                {
                    detailAAjouter.rapportAssocie.RetirerReportAssocie(detailAAjouter.detail);
                }
            }
        }
    }

    protected override void InternalDo()
    {
        _blocVM.SetReport(_nouveauReport);

        // Do chooses whether to update links from the new report's type, and UnDo chooses from the
        // old report's type.
        if (_nouveauReport.TypeReport != EnumTypeReport.ListeDeroulante)
        {
            if (_listeConditionsARetirer != null)
            {
                // Old links are removed before new ones are added. A pair that is in both lists is
                // therefore present at the end.
                Dashboard.RetirerReportAssocies(_listeConditionsARetirer);
            }

            if (_listeConditionsAAjouter != null)
            {
                Dashboard.AjouterReportAssocies(_listeConditionsAAjouter);
            }

            _maitreDetailARetirer?.ForEach(e => e.rapportAssocie.RetirerReportAssocie(e.maitrise));
            _maitreDetailAAjouter?.ForEach(e => e.rapportAssocie.AjouterReportAssocie(e.maitrise));
        }

        // Every BlocVM in the tab refreshes its sub-reports, because changed links can affect
        // blocs other than the edited one.
        _ongletVM.Blocs.OfType<BlocVM>().ForEach(e => e.RafraichirSousReports());

        _blocVM.RafraichirTout();
    }

    protected override void InternalUnDo()
    {
        _blocVM.SetReport(_ancienReport);
        if (_ancienReport.TypeReport != EnumTypeReport.ListeDeroulante)
        {
            // UnDo reverses Do: it removes the links that Do added, then restores the links that
            // Do removed.
            if (_listeConditionsAAjouter != null)
            {
                Dashboard.RetirerReportAssocies(_listeConditionsAAjouter);
            }

            if (_listeConditionsARetirer != null)
            {
                Dashboard.AjouterReportAssocies(_listeConditionsARetirer);
            }

            _maitreDetailAAjouter?.ForEach(e => e.rapportAssocie.RetirerReportAssocie(e.maitrise));
            _maitreDetailARetirer?.ForEach(e => e.rapportAssocie.AjouterReportAssocie(e.maitrise));
        }

       _ongletVM.Blocs.OfType<BlocVM>().ForEach(e => e.RafraichirSousReports());

        _blocVM.RafraichirTout();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_EditionDUnRapport;
    }
}
