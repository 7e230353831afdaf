using GalroVik.RUI.Vue;

internal sealed partial class SessionLicencesViewModel
{
    /// <summary>
    /// Closes the workstation list; the deletions already went to the server one by one.
    /// </summary>
    private void Fermer()
    {
        WindowManager.CloseWindow(this, false);
    }
}
