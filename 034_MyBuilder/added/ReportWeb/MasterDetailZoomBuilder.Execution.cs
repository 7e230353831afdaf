#nullable enable
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.Engine.Events;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;

/// <summary>
/// The master-detail zoom's run: the detail sheets' reports listed under the workbook, the details that the master's
/// filters reach, and their update with the zoom's values.
/// </summary>
internal sealed partial class MasterDetailZoomBuilder
{
    private GestionnaireExecutionZoom gestionnaireExecution = null!;

    /// <summary>
    /// The run that updates the details; in the background it shows its own progress window, otherwise the update
    /// window follows it.
    /// </summary>
    private void PreparerExecution(bool isArrierePlan)
    {
        _updateExecutionReportVM = new ReportExecutionVM(TableurGenerer, isArrierePlan, Classeur, projectBuilderManager, this, new WorkerManager(), Titre, false);
        gestionnaireExecution = new GestionnaireExecutionZoom(this);
    }

    /// <summary>
    /// One element per detail sheet, holding an element per report cell of that sheet (read from its comment, not yet
    /// loaded); a comment that cannot be read is a warning.
    /// </summary>
    private RetourAvecListErreurEtWarnings<List<MiseAJourReportElementVM>> CreerElementsMiseAJour(List<FeuilleCellule> feuilles)
    {
        var retour = new RetourAvecListErreurEtWarnings<List<MiseAJourReportElementVM>>(new List<MiseAJourReportElementVM>());
        var lecteur = new CommentaireReader();
        foreach (var feuille in feuilles)
        {
            var elementFeuille = new MiseAJourReportElementVM(new ReportExecutionCellule(), Classeur, feuille.Worksheet.Nom, null, true);
            foreach (var cellule in feuille.Cellules.Where(c => PersistanceReport.IsCommentaireTelbeZa(c.Commentaire)))
            {
                var groupe = lecteur.CreerGroupeDicoDepuisCommentaire(cellule, true);
                if (!groupe.IsOperationReussie)
                {
                    retour.Warnings.Add(groupe.ToRetourAvecErreur());
                    continue;
                }
                var report = new ReportExecutionCellule(groupe.Retour, cellule);
                elementFeuille.Liste.Add(new MiseAJourReportElementVM(report, elementFeuille, report.GetNomReport(), cellule.Adresse, false));
            }
            if (elementFeuille.Liste.Any())
                retour.Retour.Add(elementFeuille);
        }
        return retour;
    }

    /// <summary>
    /// A detail is concerned by the zoom when its model is one of those that the master's filters reach.
    /// </summary>
    private static bool EstConcerneParZoom(ReportBuilder reportMaitre, ReportExecutionCellule detail, IEnumerable<IGestionnaireChamp> modelesFiltres, ManagerProjetBuilder manager)
    {
        var source = detail.GetModeleDossierSource(manager, false);
        if (!source.IsOperationReussie || source.Retour.Item1 == null)
            return false;
        var modele = source.Retour.Item1;
        return modelesFiltres.Any(m => ReferenceEquals(m, modele) || m is IModeleSource s && s.Identifiant == modele.Identifiant);
    }

    /// <summary>
    /// The ticked details are updated with the zoom's values, then the run ends.
    /// </summary>
    private async void TerminerMiseAJour()
    {
        var reports = ReportElementFlattener.Aplatir(Classeur.Liste).Where(e => e.IsReport && e.IsChecked == true).Select(e => e.ObjetBinded).ToList();
        if (reports.Any())
            await _updateExecutionReportVM.ExecuterAsync(reports, gestionnaireExecution.Valeurs);
        gestionnaireExecution.Arreter();
    }

    /// <summary>
    /// Follows the zoom before its run: the wait while the details are read, the steps handed to the run's progress,
    /// the values that the master's selected cell gives.
    /// </summary>
    private sealed class GestionnaireExecutionZoom
    {
        private readonly MasterDetailZoomBuilder zoom;

        internal GestionnaireExecutionZoom(MasterDetailZoomBuilder zoom) => this.zoom = zoom;

        internal RecuperateurValeurs? Valeurs { get; private set; }

        internal void Demarrer()
        {
            zoom.IsWorking = true;
            WindowHelper.SetCursorWait();
        }

        internal void Notifier(object sender, ProgressionExecutionEventArgs e) =>
            zoom._updateExecutionReportVM.NotifierEtape(e.LibelleEtape.Traduire(), System.Math.Max(e.Progression, 0));

        internal void Notifier(RecuperateurValeurs? valeurs) => Valeurs = valeurs;

        internal void Arreter()
        {
            zoom.IsWorking = false;
            WindowHelper.SetCursorNull();
        }
    }
}
