using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using MyException.FW.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Vue.Fenetres;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;

/// <summary>
/// The choice of a range or a named zone in the workbook, as the alert dialogs take it for a threshold.
/// </summary>
internal static class PlageExcelHelper
{
    /// <summary>
    /// The reference chosen, written as a formula ("=A1:B3", "=Seuils"); null when the choice is cancelled or the
    /// workbook cannot be reached.
    /// </summary>
    internal static string ChoisirReference()
    {
        WindowHelper.SetCursorWait();
        try
        {
            using RetourAvecErreurDisposable<TableurBase> retour = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.Aucun, true, false);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return null;
            }
            retour.Retour.AfficherTableur();
            var formPlageExcel = new FormPlageExcel(retour.Retour, null, true);
            retour.Retour.SetFocus();
            if (!WindowManager.ShowWindow(formPlageExcel, null, true, true))
                return null;
            return "=" + (formPlageExcel.SelectedZone == null ? formPlageExcel.Plage : formPlageExcel.SelectedZone.Valeur.Nom);
        }
        finally
        {
            WindowHelper.SetCursorNull();
        }
    }
}
