/*
 * Extension methods that pair elements with an enumeration index, unpack those pairs, and look an
 * element's index up again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroVik.FW.Interface
{
    /// <summary>
    /// Facilite l'écriture
    /// </summary>
    public static class MyIndexHelper
    {
        /// <summary>
        /// Permet de déconstruire un MyIndex
        /// </summary>
        /// <typeparam name="T">Type de l'objet</typeparam>
        /// <param name="myIndex">Objet à déconstruire</param>
        /// <param name="element">l'objet T</param>
        /// <param name="index">index d'énumération</param>
        public static void Deconstruct<T>(
            this IMyIndex<T> myIndex, out T element, out int index)
        {
            // Allows writing var (element, index) = item, for example in a foreach over
            // EnumererAvecIndex.
            element = myIndex.Element;
            index = myIndex.Index;
        }

        /// <summary>
        /// Takes the first match by reference, not by Equals, and returns -1 when nothing matches.
        /// </summary>
        public static int GetIndexOf<T>(this IEnumerable<IMyIndex<T>> collection, T element)
            where T : class => collection.FirstOrDefault(x => ReferenceEquals(x.Element, element))?.Index ?? -1;

        /// <summary>
        /// Deferred like Select; decallage shifts the numbering, so 1 gives 1, 2, 3 for three
        /// elements.
        /// </summary>
        public static IEnumerable<IMyIndex<T>> EnumererAvecIndex<T>(this IEnumerable<T> enumeration, int decallage = 0) => enumeration.Select((a, m) => a.ToMyIndex(m + decallage));

        public static IMyIndex<T> ToMyIndex<T>(this T objet, int index) => new MyIndexItem<T>(objet, index);

        /// <summary>
        /// Projects the element and keeps its original index.
        /// </summary>
        public static IMyIndex<U> ToMyIndex<T, U>(this IMyIndex<T> objet, Func<T, U> select) => select(objet.Element).ToMyIndex(objet.Index);
    }
}
