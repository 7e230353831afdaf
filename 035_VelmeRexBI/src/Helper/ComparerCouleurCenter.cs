using System;
using System.Collections.Generic;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;

namespace VelmeRex.BI.Helper
{
    /// <summary>
    /// Comparer les couleurs selon la méthode <see cref="CouleurCenter.IndexCouleur"/> + <see cref="CouleurCenter.Nuance"/>
    /// </summary>
    public sealed class ComparerCouleurCenter
        : IEqualityComparer<CouleurCenter>
    {
        /// <summary>
        /// Méthode par défaut du comparareur
        /// </summary>
        public ComparerCouleurCenter()
        {
        }

        /// <summary>
        /// Comparaison des couleurs
        /// </summary>
        /// <param name="x">Couleur A</param>
        /// <param name="y">Couleur B</param>
        /// <returns>Vrai si identique sinon faux</returns>
        public bool Equals(CouleurCenter x, CouleurCenter y)
        {
            // Two null colours count as equal, and one null against a non-null as different.
            if (y == null && x == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Only index and shade are compared; other members of the colour play no part.
            if (x.IndexCouleur != y.IndexCouleur)
            {
                return false;
            }

            if (x.Nuance != y.Nuance)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// HashCode d'une couleur
        /// </summary>
        /// <param name="obj">Couleur</param>
        /// <returns>HashCode unique de l'objet</returns>
        public int GetHashCode(CouleurCenter obj)
        {
            return HashCodeHelper.GetHashCode(
                obj.IndexCouleur,
                obj.Nuance
            );
        }
    }
}
