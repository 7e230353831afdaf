/*
 * Extension methods that build an IndexKeyedCollection from already paired items, from plain items
 * whose index a function computes, or from paired items projected by a selector.
 */
using GalroVik.FW.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroVik.FW.Classe
{
    public static class IndexKeyedCollectionHelper
    {

        public static IndexKeyedCollection<T> ToKeyedCollection<T>(this IEnumerable<IMyIndex<T>> liste)
        {
            return new IndexKeyedCollection<T>(liste);
        }

        public static IndexKeyedCollection<T> ToKeyedCollection<T>(this IEnumerable<T> liste, Func<T, int> getIndex)
        {
            return new IndexKeyedCollection<T>(liste.Select(element => element.ToMyIndex(getIndex(element))));
        }

        public static IndexKeyedCollection<U> ToKeyedCollection<T, U>(this IEnumerable<IMyIndex<T>> collection, Func<T, U> selecteur)
        {
            // The projection keeps each pair's index; for example, an element at index 3 mapped by
            // the selector is stored again with index 3.
            return new IndexKeyedCollection<U>(collection.Select(a => selecteur.Invoke(a.Element).ToMyIndex(a.Index)));
        }
    }
}
