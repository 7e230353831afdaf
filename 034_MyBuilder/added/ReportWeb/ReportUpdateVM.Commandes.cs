using GalroVik.RUI.Vue;

internal partial class ReportUpdateVM
{
    /// <summary>
    /// The update runs once nothing else is working and at least one report of the workbook is ticked.
    /// </summary>
    private bool CanMiseAJour() => !IsWorking && !IsMaJEnCours && Classeur.IsChecked != false;

    /// <summary>
    /// The window closes without updating anything.
    /// </summary>
    private void EnregistrerCommandAnnuler() => WindowManager.CloseWindow(this, false);

    /// <summary>
    /// Ticking the workbook ticks every report under it.
    /// </summary>
    private void EnregistrerCommandToutCocher() => Classeur.IsChecked = true;

    private bool CanEnregistrerCommandToutCocher() => !IsWorking && Classeur.IsChecked != true;

    private void EnregistrerCommandToutDecocher() => Classeur.IsChecked = false;

    private bool CanEnregistrerCommandToutDecocher() => !IsWorking && Classeur.IsChecked != false;

    /// <summary>
    /// Saying that there is no report to update is for the window; the command line says nothing.
    /// </summary>
    private bool IsRapportAvecZero() => !_isUtiliseDansContexteCli;
}
