using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.VueModele
{
    public partial class FiltreValeurVM
    {
        /// <summary>
        /// The filter whose values are chosen: the one that the filter's properties edit.
        /// </summary>
        protected Filtre _Donnee => Parent.Element.ObjetBinded;

        /// <summary>
        /// Adds a previous filter to the group that restricts the values; with recursion an AND group adds its own filters one by one.
        /// </summary>
        protected static void AddFiltreRecurse(FiltreGroupe groupe, FiltreBase filtre, bool isRecursif)
        {
            if (isRecursif && filtre is FiltreGroupe sousGroupe && sousGroupe.Operateur == EnumOperateurLogique.And)
            {
                foreach (FiltreBase enfant in sousGroupe.Liste)
                {
                    AddFiltreRecurse(groupe, enfant, true);
                }
            }
            else
            {
                groupe.Liste.Add(filtre);
            }
        }
    }
}
