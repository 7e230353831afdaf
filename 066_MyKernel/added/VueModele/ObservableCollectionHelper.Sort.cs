using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.VueModele
{
    public static partial class ObservableCollectionHelper
    {
        /// <summary>
        /// Trie une collection dans l'ordre de ses éléments (IComparable)
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection) => collection.Trier(Comparer<T>.Default);
    }
}
