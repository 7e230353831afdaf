using System.Linq;
using GalroVik.FW.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class FiltreDeuxChampsVM
{
    /// <summary>
    /// The filtered field cannot be its own threshold: it is deselected in the given list.
    /// </summary>
    private static void Dossier1_SelectedCommand(IIdentifiable element, ComplementModeleVM champs)
    {
        foreach (var champ in champs.ChampsDestinations.EnumererArbreChamp().Where(c => c.Identifiant == element.Identifiant && c.IsSelected))
        {
            champ.IsSelected = false;
        }
    }
}
