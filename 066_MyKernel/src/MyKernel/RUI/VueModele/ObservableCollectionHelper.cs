using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;

namespace MyKernel.RUI.VueModele
{
	public static partial class ObservableCollectionHelper
	{

        /// <summary>
        /// Trie une collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collectionGlobal"></param>
        /// <param name="comparer"></param>
        public static void Trier<T>(this ObservableCollection<T> collectionGlobal, IComparer<T> comparer)
        {
            // Sorting a copy and then moving items, rather than clearing and refilling, keeps
            // bindings and the selection; only items out of place raise Move. With duplicate equal
            // values, the search starts at the current position so placed copies are skipped.
            var liste = collectionGlobal.OrderBy(h => h, comparer).ToList();
            DeplacerSelonOrdre(collectionGlobal, liste);
        }

        /// <summary>
        /// Trié une collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="collection"></param>
        /// <param name="func"></param>
        /// <param name="isAscending"></param>
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> func, bool isAscending = true)
        {
            // Same move-based sort by key; OrderBy is stable, so equal keys keep their relative
            // order.
            List<T> sorted;
            if (isAscending == true)
            {
                sorted = collection.OrderBy(func).ToList();
            }
            else
            {
                sorted = collection.OrderByDescending(func).ToList();
            }

            DeplacerSelonOrdre(collection, sorted);
        }

        /// <summary>
        /// Déplace les éléments de la collection pour qu'ils suivent l'ordre de la liste triée
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="ordre"></param>
        private static void DeplacerSelonOrdre<T>(ObservableCollection<T> collection, List<T> ordre)
        {
            for (int i = 0; i < ordre.Count; i++)
            {
                int oldIndex = i;
                while (!EqualityComparer<T>.Default.Equals(collection[oldIndex], ordre[i])) oldIndex++;
                if (oldIndex != i)
                    collection.Move(oldIndex, i);
            }
        }

        /// <summary>
        /// Supprime des elements d'une collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="observable"></param>
        /// <param name="func"></param>
        public static void Remove<T>(this ObservableCollection<T> observable, Func<T, bool> func)
        {
            Remove(observable, observable.Where(func));
        }

        /// <summary>
        /// Supprime des elements d'une collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="observable"></param>
        /// <param name="values"></param>
        public static void Remove<T>(this ObservableCollection<T> observable, IEnumerable<T> values)
        {
            // Snapshotting the values first matters when they are a lazy query over this same
            // collection, as in the predicate overload; each removal raises its own event.
            foreach (var value in new List<T>(values))
            {
                observable.Remove(value);
            }
        }
    }
}
