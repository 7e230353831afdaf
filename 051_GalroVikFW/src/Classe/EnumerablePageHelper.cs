using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// Splits a sequence into pages and flattens pages back; both methods are lazy, so nothing is
    /// read until the result is enumerated.
    /// </summary>
    public static class EnumerablePageHelper
    {
        /// <summary>
        /// enumere les records contenu dans chacune des pagess
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumere"></param>
        /// <returns></returns>
        public static IEnumerable<T> EnumererPage<T>(this IEnumerable<Page<T>> enumere)
        {
            //faire un foreach sur toute les pages
            foreach (Page<T> itempage in enumere) {
                { 
                    //puis faire un foreach sur les records de la page courante
                    foreach (T item in itempage)
                        yield return item;
                }
            }
        }

        /// <summary>
        ///  permet de transformer un select en select paginé
        /// </summary>
        /// <param name="enumere"></param>
        /// <param name="maxElementParPage">Limite le nombre d’enregistrement par page</param>
        /// <returns></returns>
        public static IEnumerable<Page<T>> AsEnumerablePage<T>(this IEnumerable<T> enumere, int? maxElementParPage = null)
        {
            // A fresh page is created after each yield, so a page already handed to the caller is
            // never added to again.
            Page<T> datasPaging = new Page<T>();

            //pour chaque item du IEnumerable
            foreach (T item in enumere)
            {
                //on ajoute l'item sur la page
                datasPaging.Elements.Add(item);

                //si la page a atteint le nombre maximum d'éléments
                if (datasPaging.Elements.Count == (maxElementParPage ?? 200))
                {
                    // With the default size of 200, 450 records give pages of 200, 200 and 50; a
                    // size of zero or less never matches the count, so everything lands in one
                    // page.
                    yield return datasPaging;
                    datasPaging = new Page<T>();
                }
            }

            //s'il y a encore des enregistrement sur la page ont l'affiche
            if (datasPaging.Elements.Count > 0)
            {
                // An empty source yields no page at all rather than one empty page.
                yield return datasPaging;
            }
        }

    }
}
