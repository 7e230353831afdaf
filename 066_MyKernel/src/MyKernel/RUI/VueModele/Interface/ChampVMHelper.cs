/*
 * Flattens a tree of view-model fields into one lazy, depth-first, pre-order sequence, yielding
 * each field before the contents of its group.
 */
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;

namespace MyKernel.RUI.VueModele.Interface
{
    public static class ChampVMHelper
    {
       
        public static IEnumerable<T> EnumererArbreChamp<T>(this IEnumerable<T> enumere) where T : IChampBaseVM
        {
            foreach (var champ in enumere)
            {
                yield return champ;

                if (champ is IChampGroupeVM champGroupe)
                {
                    // OfType keeps only children that are also T, so a child of another type is
                    // skipped together with its whole subtree.
                    foreach (var child in MyKernel.RUI.VueModele.Interface.ChampVMHelper.EnumererArbreChamp(champGroupe.Liste.OfType<T>()))
                        yield return child;
                }
            }
        }
    }
}
