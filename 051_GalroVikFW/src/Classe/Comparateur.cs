/*
 * Orders items by their position in a reference list, caching each looked-up index so IndexOf runs
 * once per distinct item; items absent from the list get -1 and sort first.
 */
using System.Collections.Generic;

namespace GalroVik.FW.Classe
{
    public sealed class Comparateur<T> : IComparer<T>
    {
        private readonly List<T> _reference;
        private readonly Dictionary<T, int> _indexCache;

        public Comparateur(List<T> reference)
        {
            _reference = reference;
            _indexCache = new Dictionary<T, int>();
        }

        private int GetIndex(T item)
        {
            int index;
            if (_indexCache.TryGetValue(item, out var cached))
            {
                index = cached;
            }
            else
            {
                index = _reference.IndexOf(item);
                // Cached indexes are never refreshed, so later changes to the reference list are
                // not seen.
                _indexCache.Add(item, index);
            }

            return index;
        }

        public int Compare(T x, T y)
        {
            // Indexes 2 and 5 give -3, so x sorts before y.
            return GetIndex(x) - GetIndex(y);
        }
    }
}
