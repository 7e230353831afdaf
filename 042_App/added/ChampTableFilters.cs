using System.Collections.Generic;
using GalroVik.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Builds the view models of a table's fields and walks their tree.
    /// </summary>
    internal static class ChampTableFilters
    {
        /// <summary>
        /// The view model of one field of the table: a group builds its own children.
        /// </summary>
        internal static ChampBaseTableBaseVM CreateChampVM(Modele modele, ChampBase champ, ITableVM tableVM, ChampGroupeTableVM parent, ISelecteur selecteur)
        {
            return champ is ChampGroupe groupe
                ? new ChampGroupeTableVM(modele, groupe, tableVM, selecteur, parent)
                : new ChampTableVM(modele, (Champ)champ, tableVM, selecteur, parent);
        }

        /// <summary>
        /// The fields and groups of the tree, each group before its children; with isFeuillesSeulement, the fields
        /// alone.
        /// </summary>
        internal static IEnumerable<ChampBaseTableBaseVM> CreateChampVM(IEnumerable<ChampBaseTableBaseVM> champs, bool isFeuillesSeulement)
        {
            foreach (var champ in champs)
            {
                if (champ is ChampGroupeTableVM groupe)
                {
                    if (!isFeuillesSeulement)
                    {
                        yield return groupe;
                    }
                    foreach (var enfant in CreateChampVM(groupe.Liste, isFeuillesSeulement))
                    {
                        yield return enfant;
                    }
                }
                else
                {
                    yield return champ;
                }
            }
        }
    }
}
