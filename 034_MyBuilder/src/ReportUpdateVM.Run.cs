using System.Linq;
using GalroVik.RUI.Vue;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

/// <summary>
/// The workbook update's run: its execution view model, the progress it reports and the update of the ticked
/// reports.
/// </summary>
internal partial class ReportUpdateVM
{
    /// <summary>
    /// The workbook whose reports the window updates.
    /// </summary>
    internal TableurBase TableurGenerer => _tableurGenerer;

    /// <summary>
    /// The run that updates the workbook is made once, without its own cancellation window or question: this window
    /// shows its progress, and its save option, which starts from the preference when the caller allows saving, saves
    /// the workbook after the update.
    /// </summary>
    private void InitialisationGenerale()
    {
        IsSauvegarde = _isSauvegreExecution && _isSauvegardeExecution;
        _updateExecutionReportVM = new ReportExecutionVM(_tableurGenerer, false, Classeur, projectBuilderManager, this, _workerManager, Titre, false);
    }

    /// <summary>
    /// A step of the run: the current report's state and progress are shown.
    /// </summary>
    private void SurRessourceRafraichie(string libelle, int progression)
    {
        if (!string.IsNullOrEmpty(libelle))
            EtatReportEnCours = libelle;
        ProgressReport = progression;
    }

    /// <summary>
    /// The list is loaded: every report is ticked when asked, and the number of ticked reports is shown.
    /// </summary>
    private void CheckMiseAJour(bool isToutCocher)
    {
        if (isToutCocher)
            Classeur.IsChecked = true;
        NbReportsAMaj = ReportElementFlattener.Aplatir(Classeur.Liste).Count(e => e.IsReport && e.IsChecked == true);
    }

    /// <summary>
    /// Updates the ticked reports of the workbook, emptied first when asked, then saves the workbook when asked and
    /// closes the window.
    /// </summary>
    private async void EnregistrerAsync()
    {
        var reports = ReportElementFlattener.Aplatir(Classeur.Liste).Where(e => e.IsReport && e.IsChecked == true).Select(e => e.ObjetBinded).ToList();
        NbReportsAMaj = reports.Count;
        IsMaJEnCours = true;
        IsWorking = true;
        LibelleMajEnCours = Traduction.rs_LancementMiseAJour;
        bool isReussi = await _updateExecutionReportVM.ExecuterAsync(reports, IsViderReports);
        ProgressMajGloable = 100;
        IsMaJEnCours = false;
        IsWorking = false;
        if (isReussi && IsSauvegarde && !string.IsNullOrEmpty(_tableurGenerer.CheminClasseur))
            _tableurGenerer.Enregistrer();
        WindowManager.CloseWindow(this, isReussi, true);
    }
}
