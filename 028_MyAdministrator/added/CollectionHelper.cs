using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Walks of task trees.
    /// </summary>
    internal static class CollectionHelper
    {
        /// <summary>
        /// The items, then their children, then their grandchildren, level by level.
        /// </summary>
        internal static IEnumerable<T> Aplatir<T>(IEnumerable<T> items)
        {
            var file = new Queue<T>(items);
            while (file.Count > 0)
            {
                T item = file.Dequeue();
                yield return item;
                if (item is IMyGroupe groupe)
                {
                    foreach (T enfant in groupe.Liste.OfType<T>())
                        file.Enqueue(enfant);
                }
            }
        }
    }
}
