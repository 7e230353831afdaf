using GalroVik.FW.Class;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.Commun.BIToFOM.Helper;
using MyKernel.RPC.Class;
using MyKernel.RUI.VueModele.Resource;

namespace MyKernel.RUI.VueModele.Helper
{
    /// <summary>
    /// Helper pour manipuler liste champ base
    /// </summary>
    public static class MyObservableChampBaseCollectionHelper
    {

        /// <summary>
        /// Enumere l'arbre du root servant de parametre
        /// </summary>
        /// <param name="racine"> Root servant a l'énumeration</param>
        /// <returns>Retourne l'énumérateur sur les SelectedChampBaseVM</returns>
        [NoScript]
        public static IEnumerable<SelectedChampBaseVM> EnumererArbre(this IEnumerable<SelectedChampBaseVM> racine)
        {
            // A null root gives an empty sequence instead of an exception.
            if (racine != null)
            {
                foreach (var item in racine)
                {
                    // Depth-first pre-order: a group is yielded before everything it contains, and
                    // its children before its next sibling.
                    yield return item;
                    if (item is SelectedChampGroupeVM group)
                    {
                        // Groups nested inside groups are walked through recursion, each level
                        // adding its own iterator.
                        foreach (var item2 in EnumererArbre(group.Liste))
                        {
                            yield return item2;
                        }
                    }
                }
            }
        }
    }
}
