using System.Linq;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;

internal sealed partial class FiltreChampModeleVM
{
    /// <summary>
    /// The filtered field can't be its own operand: it is deselected and disabled in both operands' field lists, and the field disabled before is enabled again.
    /// </summary>
    public override void DisableChamp(IIdentifiable champ)
    {
        foreach (var liste in new[] { ListeChampsDest, ListeChampsDest2 }.Where(liste => liste != null))
        {
            foreach (SelectedChampVM selectedChamp in liste.EnumererArbre().OfType<SelectedChampVM>())
            {
                bool isChampFiltre = selectedChamp.Identifiant == champ.Identifiant;
                if (isChampFiltre)
                {
                    selectedChamp.IsSelected = false;
                }
                selectedChamp.IsEnabled = !isChampFiltre;
            }
        }
    }
}
