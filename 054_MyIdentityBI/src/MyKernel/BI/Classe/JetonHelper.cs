/*
 * Holds three predicates over a pair of tokens, plus the session name source that the Jeton
 * constructors call. Every comparison of project, user, machine or session in the predicates
 * ignores case, except one project test in the launch-by-project rule. The predicates read both
 * tokens' properties without null checks.
 */
using MyKernel.BI.Classe;
using System;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyCore.FW.Helper;

namespace MyKernel.BI.Classe
{
    public static class JetonHelper
    {
        /// <summary>
        /// True only when user, machine and session all match ignoring case. Product and project
        /// are not looked at, so the same user on the same host and session matches across
        /// products.
        /// </summary>
        public static bool IsAutoriseJetonPourLancementProduitVuParLicence(Jeton jetonATester, Jeton jetonDeComparaison)
        {
            if (
                    String.Equals(jetonATester.NomUtilisateur, jetonDeComparaison.NomUtilisateur, StringComparison.OrdinalIgnoreCase) &&
                    String.Equals(jetonATester.Machine, jetonDeComparaison.Machine, StringComparison.OrdinalIgnoreCase) &&
                    String.Equals(jetonATester.Session, jetonDeComparaison.Session, StringComparison.OrdinalIgnoreCase)
                )
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns false only in two cases: both tokens are Administrator for the same project, or
        /// both are identical in product, project, user, machine and session with a product other
        /// than Builder or Viewer. Example: two identical Viewer tokens give true, while two
        /// identical Server tokens give false.
        /// </summary>
        public static bool IsAutoriseJetonPourLancementProduitVuParProjet(Jeton jetonATester, Jeton jetonDeComparaison)
        {
            // This project test uses ==, which is case-sensitive. Two Administrator tokens whose
            // project names differ only in case skip this branch and are judged by the tests
            // below.
            if (jetonATester.NomProjet == jetonDeComparaison.NomProjet &&
                jetonATester.Produit == EnumProduit.Administrator && 
                jetonDeComparaison.Produit == EnumProduit.Administrator)
            {
                return false;
            }

            // From here on, any difference in product, project, user, machine or session allows
            // the launch.
            if (jetonATester.Produit != jetonDeComparaison.Produit)
            {
                return true;
            }

            if (!String.Equals(jetonATester.NomProjet, jetonDeComparaison.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!String.Equals(jetonATester.NomUtilisateur, jetonDeComparaison.NomUtilisateur, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!String.Equals(jetonATester.Machine, jetonDeComparaison.Machine, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!String.Equals(jetonATester.Session, jetonDeComparaison.Session, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Reached only with fully matching tokens, where a Builder or Viewer product still
            // gives true.
            if (jetonATester.Produit.IsIn(EnumProduit.Builder, EnumProduit.Viewer))
            {
                return true;
            }

            if (jetonDeComparaison.Produit.IsIn(EnumProduit.Builder, EnumProduit.Viewer))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when two distinct tokens have the same project ignoring case and differ in product,
        /// user, machine or session. The same object, an identical token, or a different project
        /// gives false.
        /// </summary>
        public static bool IsDiffuseMessageCallback(Jeton jetonATester, Jeton jetonDeComparaison)
        {
            if (ReferenceEquals(jetonATester, jetonDeComparaison))
            {
                return false;
            }

            if (!String.Equals(jetonATester.NomProjet, jetonDeComparaison.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (jetonATester.Produit == jetonDeComparaison.Produit &&
                String.Equals(jetonATester.NomUtilisateur, jetonDeComparaison.NomUtilisateur, StringComparison.OrdinalIgnoreCase) &&
                String.Equals(jetonATester.Machine, jetonDeComparaison.Machine, StringComparison.OrdinalIgnoreCase) &&
                String.Equals(jetonATester.Session, jetonDeComparaison.Session, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Uses the OS user name of the current process as the session name.
        /// </summary>
        public static string GetSessionName()
        {
            return Environment.UserName;
        }

    }
}
