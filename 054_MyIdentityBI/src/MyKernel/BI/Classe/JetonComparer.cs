/*
 * Decides when two tokens count as the same, for hashed collections and lookups. The product must
 * match, and project, user, machine and session must match ignoring case. The NetBIOS name, the
 * versions and the TSE flag are not compared. A comparer built around one token also offers a
 * one-argument Equals that checks a candidate against that token.
 */
using System;
using System.Collections.Generic;

namespace MyKernel.BI.Classe
{
    public sealed class JetonComparer : IEqualityComparer<Jeton>
    {
        private readonly Jeton _jeton;
        public JetonComparer() { }
        /// <summary>Comparer bound to one token, which <see cref="Equals(Jeton)"/> matches others against.</summary>
        public JetonComparer(Jeton jeton) { _jeton = jeton; }
        /// <summary>
        /// With the parameterless constructor _jeton is null, so this returns false for every
        /// argument.
        /// </summary>
        public bool Equals(Jeton autre) => Equals(_jeton, autre);

        public bool Equals(Jeton x, Jeton y)
        {
            // Either side being null gives false, including when both are null.
            if (x == null || y == null)
            {
                return false;
            }

            if (x.Produit != y.Produit)
            {
                return false;
            }

            if (!String.Equals(x.NomProjet, y.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!String.Equals(x.NomUtilisateur, y.NomUtilisateur, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!String.Equals(x.Machine, y.Machine, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!String.Equals(x.Session, y.Session, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash ignores the case of the strings, as Equals does, so equal tokens that
        /// differ only in case hash alike.
        /// </summary>
        public int GetHashCode(Jeton obj)
        {
            // A null string contributes 0, and the product is passed as is. obj itself is
            // dereferenced directly, so it must not be null.
            return MyCore.FW.Helper.HashCodeHelper.GetHashCode(
                obj.NomProjet == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.NomProjet),
                obj.NomUtilisateur == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.NomUtilisateur),
                obj.Machine == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Machine),
                obj.Session == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Session),
                obj.Produit);
        }
    }
}
