/*
 * Filters extension items. FiltrerElementsExtension keeps only the items whose CleProduit equals
 * the given key, using an ordinal, case-sensitive comparison. IsProduitCompatible decides licence
 * compatibility and treats a group as compatible when any of its members is.
 */
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Helper
{
    public static class InfoExtensionHelper
    {
        private static bool IsProduitCompatible(this IInfoExtension a, bool isUtilisateurLicenceCommerciale)
        {
            if (a is IMyGroupe l)
                return l.Liste.Cast<IInfoExtension>().Any(x => x.IsProduitCompatible(isUtilisateurLicenceCommerciale));
            // For a single item, a commercial-licence user is refused locked items. After that,
            // project items also need a non-commercial licence, and other items need to be
            // unlocked.
            return (!isUtilisateurLicenceCommerciale || !a.InfoExtension.Heritage.IsItemVerrouilled)
                   && (a is ItemProjetBase ? !a.InfoExtension.IsLicenceCommerciale : !a.InfoExtension.Heritage.IsItemVerrouilled);
        }

        public static IEnumerable<T> FiltrerElementsExtension<T>(this IEnumerable<T> liste, string cleProduit) where T:class, IInfoExtension
        {
            return liste
                .Where(x =>  x.InfoExtension.CleProduit.Equals(cleProduit));
        }
    }
}
