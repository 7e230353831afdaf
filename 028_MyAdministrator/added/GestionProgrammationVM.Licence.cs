namespace MyAdministrator.RUI.VueModele;

public sealed partial class GestionProgrammationVM
{
    /// <summary>
    /// Called when the main window closes; the scheduling screen holds no licence subscription of its own.
    /// </summary>
    internal void UnsubscribeEventLicenceIsValid()
    {
    }
}
