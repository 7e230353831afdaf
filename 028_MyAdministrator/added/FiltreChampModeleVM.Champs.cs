using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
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

    /// <summary>
    /// Fills an operand's list with the model's source fields, bound to that operand's selector.
    /// </summary>
    private void ChargerSources(ObservableCollection<SelectedBaseVM<ChampBase>> liste, ISelecteur selecteur)
    {
        foreach (SelectedChampBaseVM champ in Modele.EnumererChampSource<ChampBase>(string.Empty).ConvertirToSelectedChampBaseVMCollection(selecteur))
        {
            liste.Add(champ);
        }
    }

    /// <summary>
    /// The field of the list, at any depth, that has the identifier; null when none has.
    /// </summary>
    private static SelectedChampBaseVM GetSelectedItem(string identifiant, IEnumerable<SelectedBaseVM<ChampBase>> liste)
    {
        return liste.OfType<SelectedChampBaseVM>().EnumererArbre().FirstOrDefault(champ => champ.ObjetBinded.Identifiant == identifiant);
    }
}
