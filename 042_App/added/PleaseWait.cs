using System.Windows.Threading;
using GalroVik.RUI.Helper;

namespace MyData.RUI.VueModele;

/// <summary>
/// The project's wait banner around a piece of work run on the interface thread: shown with its text at once, hidden
/// when the dispatcher is idle again, that is once the work that follows has run.
/// </summary>
internal static class PleaseWait
{
    internal static void WithOnOff(ProjetDataDC projet, string libelle)
    {
        var manager = projet.DataDC.ManagerConfigurationDataVM;
        manager.LibelleChargementEnCours = libelle;
        manager.IsChargementEnCours = true;
        MyAppDispatcherHelper.BeginInvoquer(() => manager.IsChargementEnCours = false, DispatcherPriority.ApplicationIdle);
    }
}
