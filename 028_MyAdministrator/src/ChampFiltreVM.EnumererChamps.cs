/*
 * Walks a field group depth first and lazily yields every entry in pre-order, so each field comes
 * before the contents of its subgroup. The starting group itself is not yielded.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;

internal sealed partial class ChampFiltreVM : ProprieteFiltreBaseVM
{
    private static IEnumerable<SelectedBaseVM<ChampBase>> EnumererChamps(SelectedChampGroupeVM groupe)
    {
        foreach (var champ in groupe.Liste)
        {
            yield return champ;

            // Recursion only goes into entries that are themselves groups. Example: G{a, S{b}, c}
            // yields a, S, b, c.
            if (champ is SelectedChampGroupeVM sousGroupe)
            {
                foreach (var enfant in EnumererChamps(sousGroupe))
                {
                    yield return enfant;
                }
            }
        }
    }
}
