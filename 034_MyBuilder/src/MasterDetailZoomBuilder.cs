/*
 * Builds a zoom from a selected master report cell. It loads the master report stored in that
 * cell's comment and turns the selected cells into filters. It then checks the detail elements on
 * the master's detail sheets that the zoom concerns, loads their sub-reports and reapplies the
 * master-detail filters to them. ExecuterZoomAsync drives this: it prepares and notifies
 * execution, then awaits GenererZoomAsync. On an error it stops the execution manager; otherwise
 * it finishes the update, after showing any warnings. recuperateurValeurs is created during
 * generation, filled by the filter step and handed to the execution manager afterwards.
 */
#nullable enable
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Enum.Export;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Client.Moteur;
using MyBuilder.Engine.Events;
using MyBuilder.RUI.VueModele.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.VueModele.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class MasterDetailZoomBuilder : ReportUpdateVM
{
    /// <summary>
    /// Its comment holds the master report to load, and its address marks the master element, which
    /// is never checked.
    /// </summary>
    private readonly IMyRange celluleSelectionne;
    /// <summary>
    /// Passed with the selected cell to filter generation.
    /// </summary>
    private readonly IMyRange celluleCommentaire;
    private readonly bool isVisible;
    private RecuperateurValeurs? recuperateurValeurs;

    internal MasterDetailZoomBuilder(TableurBase source,
                                     IMyRange cellulesSelectionnes,
                                     IMyRange cellulesSelectionnesAvecReport,
                                     ManagerProjetBuilder buo,
                                     ReportContext2 infoExecution,
                                     bool isVisible)
    : base(source, buo, false, infoExecution, true)
    {
        celluleSelectionne = cellulesSelectionnes;
        celluleCommentaire = cellulesSelectionnesAvecReport;
        this.isVisible = isVisible;
        isBusy = true;
        IsViderReports = false;
    }

    private async Task<RetourAvecErreurEtWarning> GenererZoomAsync()
    {
        var retourReport = ChargementReportHelper.ChargerReportDepuisCommentaire(celluleSelectionne.Commentaire, projectBuilderManager, projet);
        if (!retourReport.IsOperationReussie)
        {
            // A failed load that returned no object gets a generic translated message with an
            // empty detail; otherwise the load's own message and detail are kept.
            if (retourReport.Retour == null)
            {
                return new RetourAvecErreurEtWarning(EnumRetour.Erreur, Traduction.rs_ChargementReportMaitreEchoued, string.Empty);
            }
            return new RetourAvecErreurEtWarning(EnumRetour.Erreur, retourReport.MessageErreur, retourReport.DetailErreur);
        }

        // The cast throws InvalidCastException if the loaded object is not a ReportBuilder.
        var reportMaitre = (ReportBuilder)retourReport.Retour;
        var utilisateur = reportMaitre.Source.GetUtilisateurLogged();
        var gestionUtilisateurs = reportMaitre.Source.GetGestionUtilisateurs();
        var filtresWhere = reportMaitre.GetFiltreWherePourZoom();
        var filtresHaving = reportMaitre.GetFiltreHavingPourZoom();
        recuperateurValeurs = new RecuperateurValeurs();

        var retourFiltres = await MoteurZoomBuilder.GenererFiltreCelluleSelectionned(celluleSelectionne, celluleCommentaire, TableurGenerer, reportMaitre, projectBuilderManager, filtresWhere, utilisateur, gestionUtilisateurs, recuperateurValeurs);
        if (!retourFiltres.IsOperationReussie)
        {
            return new RetourAvecErreurEtWarning(EnumRetour.Erreur, retourFiltres.MessageErreur, retourFiltres.DetailErreur);
        }
        // Filter warnings are shown at once in a prompt but do not stop the zoom.
        if (retourFiltres.Warnings.Any())
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, retourFiltres.MessageWarnings, retourFiltres.DetailWarnings, false, null), string.Empty);
        }

        // Elements are built from the sheets listed as the master's detail sheets and added to the
        // workbook list before the scan below.
        var retourElements = CreerElementsMiseAJour(TableurGenerer.GetReportFeuille(reportMaitre.ProprieteGenerale.FeuillesDetail));
        if (!retourElements.IsOperationReussie)
        {
            return new RetourAvecErreurEtWarning(EnumRetour.Erreur, retourElements.MessageErreur, retourElements.DetailErreur);
        }
        Classeur.Liste.AddRange(retourElements.Retour);

        var persistance = FabriquePersistanceReport.Fabriquer();
        // One accumulator shared across all elements; each element is judged only on the errors
        // added during its own load.
        var retourChargement = new RetourAvecListErreur();
        string adresseMaitre = celluleSelectionne.AdresseAbsolue;
        foreach (var feuille in Classeur.Liste)
        {
            foreach (var element in feuille.Liste)
            {
                // Checked only when detail, not at the master cell's address, and matched by the
                // zoom filters; every other element is explicitly unchecked.
                bool isConcerne = element.ObjetBinded.IsDetail()
                                  && element.ObjetBinded.Cellule.AdresseAbsolue != adresseMaitre
                                  && EstConcerneParZoom(reportMaitre, element.ObjetBinded, retourFiltres.Retour, projectBuilderManager);
                element.IsChecked = isConcerne;
                if (isConcerne)
                {
                    // Example: 2 errors before loading and 3 after means this element's load
                    // failed, so it is unchecked and its filters are left alone.
                    int nbErreursAvant = retourChargement.Erreurs.Count();
                    element.ChargerSousReports(projectBuilderManager, persistance, retourChargement);
                    if (retourChargement.Erreurs.Count() > nbErreursAvant)
                    {
                        element.IsChecked = false;
                    }
                    else
                    {
                        foreach (var report in element.ObjetBinded.ReportCharged.GetReportEtSousReports())
                        {
                            // The loaded report's own where filter is emptied and detached before
                            // the master-detail filters are applied, so they replace rather than
                            // add to saved filters.
                            report.FiltreWhere.Liste.Clear();
                            report.FiltreWhere.Parent = null;
                            MaitreDetailHelper.AppliquerFiltresMaitreDetail(reportMaitre, report, filtresWhere, filtresHaving);
                        }
                    }
                }
            }
        }

        // Sub-report load errors are reported as warnings, not errors, so a failing element only
        // ends unchecked and the zoom still completes.
        retourElements.Warnings.AddRange(retourChargement.Erreurs);
        RetourAvecErreurEtWarning? retourWarning = null;
        if (retourElements.Warnings.Any())
        {
            retourWarning = new RetourAvecErreurEtWarning(EnumRetour.Warning, retourElements.MessageWarnings, retourElements.DetailWarnings);
        }
        // With no warnings the shared success result is returned.
        return retourWarning ?? RetourAvecErreurEtWarning.OperationReussie;
    }

    internal async Task ExecuterZoomAsync()
    {
        // A hidden zoom starts the execution manager itself; a visible one only prepares it.
        PreparerExecution(!isVisible);
        if (!isVisible)
        {
            gestionnaireExecution.Demarrer();
        }
        gestionnaireExecution.Notifier(this, new ProgressionExecutionEventArgs(new MessageRessource(EnumMessageRessource.GenerationZoom, null), -1, false));

        var retour = await GenererZoomAsync();
        gestionnaireExecution.Notifier(recuperateurValeurs);
        // A warning is shown but execution goes on to TerminerMiseAJour; only an error stops the
        // manager and returns early.
        if (retour.Resultat != EnumRetour.Succes)
        {
            Prompt.ShowRetourAvecErreurEtWarning(retour);
            if (retour.Resultat == EnumRetour.Erreur)
            {
                gestionnaireExecution.Arreter();
                return;
            }
        }
        TerminerMiseAJour();
    }
}
