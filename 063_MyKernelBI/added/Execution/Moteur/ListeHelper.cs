using System;
using System.Collections.Generic;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Position d'un élément dans une liste selon une égalité donnée.
    /// </summary>
    public static class ListeHelper
    {
        /// <summary>
        /// Position du premier élément égal selon le comparateur, -1 si aucun.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> elements, T element, IEqualityComparer<T> comparateur)
        {
            return IndexOf(elements, element, comparateur.Equals);
        }

        /// <summary>
        /// Position du premier élément égal selon la fonction, -1 si aucun.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> elements, T element, Func<T, T, bool> egalite)
        {
            int index = 0;
            foreach (var item in elements)
            {
                if (egalite(item, element))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }
}
