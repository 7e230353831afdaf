using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;

internal sealed partial class ChampFiltreVM
{
    /// <summary>
    /// The published model whose tree holds the field chosen to be filtered; null while no field is chosen.
    /// </summary>
    private Modele ConstruireModele()
    {
        return ListeModelesPublied.SelectMany(dossier => dossier.Liste)
            .FirstOrDefault(modele => modele.Liste.EnumererArbre().OfType<SelectedChampVM>().Any(champ => champ.ObjetBinded == SelectedChamp))?.ObjetBinded;
    }
}
