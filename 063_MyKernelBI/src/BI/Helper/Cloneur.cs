/*
 * Clones and copies ICopyable objects: a clone is a fresh instance, made by a supplied factory or
 * by the original's CreerInstance, then filled by Copy. CopyList replaces a list's content with
 * clones, while SynchroniseList reconciles a list in place with a reference list, keeping the
 * instances that already match.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Helper
{
    public static class Cloneur
    {
        #region Modele Depot/Projet
        public static T Cloner<T>(this T original)
            where T : ICopyable
        {
            return Cloner(original, CopyArgs.Defaut);
        }

        public static T Cloner<T>(this T original, CopyArgs copyArgs, Func<T> constructeur = null)
             where T : ICopyable
        {
            // On clone l'élément via le constructeur attribué à l'élément. 
            // Ainsi il est possible de faire un clone d'extension.
            T clone = constructeur != null ? constructeur() : (T)original.CreerInstance();
            // Copy runs after construction, so a factory only has to produce an empty instance of
            // the right type; without one, the cast requires CreerInstance to return a T.
            clone.Copy(original, copyArgs);
            return clone;
        }
        #endregion

        #region Collections


        /// <summary> Copy une liste dans une autre. Les éléments de la liste sont clonés dans les mêmes types que celles de la liste de base. Si elles ont le même type, les éléments sont donc clonés. </summary>
        public static void CopyList<T>(this IList<T> list, IEnumerable<T> listDeBase, Func<T> constructeur = null)
            where T : ICopyable
        {
            CopyArgs copyArgs = CopyArgs.Defaut;
            // The reference check skips copying a list onto itself, which would clear the source
            // before reading it and leave the list empty.
            if (list != listDeBase)
            {
                list.Clear();
                list.AddRange(listDeBase.Select(a => a.Cloner(copyArgs, constructeur)));
            }
        }

        public static void CopyList<T>(this IList<T> list, IEnumerable<T> listDeBase, CopyArgs copyArgs, Func<T> constructeur = null)
            where T : ICopyable
        {
            if (list != listDeBase)
            {
                list.Clear();
                list.AddRange(listDeBase.Select(a => a.Cloner(copyArgs, constructeur)));
            }
        }

        internal static void SynchroniseList<T>(this IList<T> list, IList<T> listDeBase, IEqualityComparer<T> comparer, CopyArgs copyArgs, bool optionCopie)
            where T : class, ICopyable
        {
            if (list != listDeBase)
            {
                #region Retire les éléments supprimés
                // The ToList snapshot lets elements be removed from list without modifying it
                // while the query still enumerates it.
                foreach (T e in list.Where(item => listDeBase.All(based => !comparer.Equals(item, based))).ToList()) //Supprime les éléments manquants dans la liste Based. 
                {
                    list.Remove(e);
                }
                #endregion

                #region Synchronise les éléments
                foreach (T e in list) // Synchronise les éléments commun.
                {
                    T based = listDeBase.FirstOrDefault(item => comparer.Equals(item, e));
                    if (based != null)
                    {
                        // Elements implementing ISynchronisable reconcile their own contents from
                        // the match; the others are overwritten by Copy.
                        if (e is ISynchronisable<T> s)
                            s.Synchroniser(based, comparer, copyArgs, optionCopie);
                        else
                            e.Copy(based, copyArgs);
                    }
                }
                #endregion

                #region Ajoute les éléments manquants.
                foreach (T element in listDeBase.Where(based => list.All(item => !comparer.Equals(based, item))).ToList())
                {
                    // Added elements are new clones, not the reference instances themselves.
                    list.Add(element.Cloner(new CopyArgs(optionCopie, true, false), null));
                }
                #endregion
                #region Tri des éléments.
                // Reorders to follow listDeBase; after the additions every reference element has a
                // match, e.g. list [B,A] against base [A,B] moves A to index 0, after which B
                // already sits at 1.
                for (int index = 0; index < listDeBase.Count; index++)
                {
                    T e = list.First(item => comparer.Equals(item, listDeBase[index]));
                    if (list.IndexOf(e) != index)
                    {
                        list.Remove(e);
                        list.Insert(index, e);
                    }
                }
                #endregion
            }
        }
        #endregion
    }
}
