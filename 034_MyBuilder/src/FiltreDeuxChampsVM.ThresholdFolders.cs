using System.Linq;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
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

    /// <summary>
    /// A folder chosen in a threshold's list shows or hides its fields.
    /// </summary>
    private void DossierValeurShow1() => BasculerDossier(SelecteurChamp1.SelectedItem);

    private void DossierValeurShow2() => BasculerDossier(SelecteurChamp2.SelectedItem);

    private static void BasculerDossier(object element)
    {
        if (element is ChampGroupeComplementVM dossier)
        {
            dossier.IsOuvert = !dossier.IsOuvert;
        }
    }
}
