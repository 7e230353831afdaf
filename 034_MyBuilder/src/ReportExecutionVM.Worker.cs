using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Events;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

/// <summary>
/// The run's worker half: the check before the run, the worker that updates the reports in the workbook
/// through the reporting process, its progress and its end.
/// </summary>
internal sealed partial class ReportExecutionVM
{
    private List<ReportExecutionCellule> reportsAExecuter;
    private bool isViderReport;
    private bool isZoom;
    private bool isSupprimerCommentairesTelbeZa;
    private Action<string, int> fonctionMiseAJour;
    private RetourAvecListErreurEtWarnings retourExecution;
    private TaskCompletionSource<bool> executionTerminee;

    /// <summary>
    /// The run starts from its first step: nothing launched, no error, no progress.
    /// </summary>
    private void Initialiser()
    {
        isExecutionLancee = false;
        isExecutionTerminee = false;
        isErreur = false;
        isFermetureDemandee = false;
        isRequeteTerminee = false;
        nbEtapes = 0;
        Progression = 0;
        LibelleEtape = Traduction.rs_LancementGenerationReport;
    }

    /// <summary>
    /// Before a run changes a saved workbook, the user may save it first; cancelling stops the run.
    /// </summary>
    internal static bool PeutExecuter(TableurBase tableur, ManagerProjetClient manager, Action<string, int> progression)
    {
        if (string.IsNullOrEmpty(tableur.CheminClasseur))
            return true;
        switch (Prompt.ShowMessage(Traduction.rs_RaisonSauvegardeFichierXL, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel, Traduction.rs_ChoixSauvegarde))
        {
            case EnumDialogResult.Cancel:
                return false;
            case EnumDialogResult.Yes:
                progression(Traduction.rs_SauvegardeExcel, 0);
                tableur.Enregistrer();
                break;
        }
        return true;
    }

    /// <summary>
    /// The step's label and progress are shown, and handed to the update window when it follows the run.
    /// </summary>
    private void MettreAJourProgression(string libelle, int progressionEtape)
    {
        LibelleEtape = libelle;
        Progression = progressionEtape;
        fonctionMiseAJour?.Invoke(libelle, progressionEtape);
    }

    /// <summary>
    /// The update window follows each step of the run.
    /// </summary>
    internal void SetFonctionMiseAJour(Action<string, int> fonction) => fonctionMiseAJour = fonction;

    /// <summary>
    /// Runs the report of the update element in the workbook: a zoom run, emptied or not, with the report comments
    /// kept or removed.
    /// </summary>
    internal void Executer(bool isZoomExecution, bool isViderReportExecution, bool isSupprimerCommentaires)
    {
        isZoom = isZoomExecution;
        isViderReport = isViderReportExecution;
        isSupprimerCommentairesTelbeZa = isSupprimerCommentaires;
        _ = Lancer(new List<ReportExecutionCellule> { miseAJourReportElementVM.ObjetBinded }, null);
    }

    /// <summary>
    /// Writes the report of the update element with the values already read (a zoom's export).
    /// </summary>
    internal void Executer(RecuperateurValeurs recuperateur)
    {
        isZoom = true;
        _ = Lancer(new List<ReportExecutionCellule> { miseAJourReportElementVM.ObjetBinded }, recuperateur);
    }

    /// <summary>
    /// Updates the reports that the update window ticked; the task ends with the run.
    /// </summary>
    internal Task<bool> ExecuterAsync(IEnumerable<ReportExecutionCellule> reports, bool isViderReportExecution)
    {
        isZoom = false;
        isViderReport = isViderReportExecution;
        isSupprimerCommentairesTelbeZa = false;
        return Lancer(reports.ToList(), null);
    }

    private Task<bool> Lancer(List<ReportExecutionCellule> reports, RecuperateurValeurs recuperateur)
    {
        reportsAExecuter = reports;
        reportExecution = reports.FirstOrDefault();
        valeurRecuperees = recuperateur;
        executionTerminee = new TaskCompletionSource<bool>();
        processusReporting.OnProgression += OnProgressionMoteur;
        isExecutionLancee = true;
        worker.RunWorkerAsync();
        // The cancellation window is modal: the caller goes on once the run has ended and closed it.
        cancellationWindow?.ShowDialog();
        return executionTerminee.Task;
    }

    /// <summary>
    /// The engine's progress goes to the window through the worker.
    /// </summary>
    private void OnProgressionMoteur(object sender, ProgressionExecutionEventArgs e)
    {
        if (e.JetonAnnulation == null)
            worker.ReportProgress(e.Progression, e.IsRequeteEnCours);
    }

    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
        e.Result = processusReporting.MAJ_Classeur(tableur, reportsAExecuter, isViderReport, isZoom, isSupprimerCommentairesTelbeZa,
            null, null, valeurRecuperees, true, null);
        e.Cancel = worker.CancellationPending;
    }

    private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        nbEtapes++;
        IsRequeteEnCours = e.UserState is true;
        isRequeteTerminee = !IsRequeteEnCours;
        MettreAJourProgression(libelleEtape, e.ProgressPercentage);
    }

    /// <summary>
    /// The run ended: the cancellation window closes, the errors and warnings are shown, and a cancelled update
    /// closes its window.
    /// </summary>
    private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        processusReporting.OnProgression -= OnProgressionMoteur;
        isExecutionTerminee = true;
        cancellationWindow?.ForceClose();
        if (e.Error != null)
        {
            isErreur = true;
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(e.Error));
        }
        else if (!e.Cancelled && e.Result is RetourAvecListErreurEtWarnings retour)
        {
            retourExecution = retour;
            isErreur = !retour.IsOperationReussie;
            if (isErreur)
                Prompt.ShowRetourAvecErreur(retour);
            else if (retour.Warnings.Any())
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, retour.MessageWarnings, retour.DetailWarnings));
        }
        if (e.Cancelled && reportUpdateVM != null)
            GalroVik.RUI.Vue.WindowManager.CloseWindow(reportUpdateVM, true, true);
        MettreAJourProgression(string.Empty, 100);
        executionTermineeHandler?.Invoke(this, EventArgs.Empty);
        executionTerminee.TrySetResult(!isErreur && !e.Cancelled);
    }

    /// <summary>
    /// After an export: the report comments are removed when asked, the workbook is saved when asked, and the sheet
    /// of the written report is shown when asked. Nothing is done after a failed or cancelled run.
    /// </summary>
    internal void FinaliserGenerationExport(bool isSupprimerCommentaires, bool isSauvegarder, bool isActiverFeuille)
    {
        if (isErreur || isAnnulationDemanded || !isExecutionTerminee)
            return;
        if (isSupprimerCommentaires)
        {
            var retour = ProcessusReporting.SupprimerCommentairesTelbeZa(tableur);
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour);
        }
        if (isSauvegarder && !string.IsNullOrEmpty(tableur.CheminClasseur))
            tableur.Enregistrer();
        if (isActiverFeuille && reportExecution?.Cellule?.Parent != null)
            tableur.ActiverFeuille(reportExecution.Cellule.Parent);
    }
}
