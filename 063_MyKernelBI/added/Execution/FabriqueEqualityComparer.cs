using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MyKernel.BI.Execution.Classe
{
    /// <summary>
    /// Comparateurs d'enregistrements pour les regroupements.
    /// </summary>
    internal static class FabriqueEqualityComparer
    {
        /// <summary>
        /// Chaque enregistrement n'est égal qu'à lui-même.
        /// </summary>
        internal static IEqualityComparer<Enregistrement> GetIdentityEqualityComparerEnregistrement() => ReferenceEqualityComparer.Instance as IEqualityComparer<Enregistrement> ?? new ComparateurIdentite();

        /// <summary>
        /// Deux enregistrements sont égaux quand leurs valeurs aux positions données le sont.
        /// </summary>
        internal static IEqualityComparer<Enregistrement> GetEqualityComparerEnregistrement(int[] index) => new ComparateurValeurs(index);

        private sealed class ComparateurIdentite : IEqualityComparer<Enregistrement>
        {
            public bool Equals(Enregistrement x, Enregistrement y) => ReferenceEquals(x, y);

            public int GetHashCode(Enregistrement obj) => RuntimeHelpers.GetHashCode(obj);
        }

        private sealed class ComparateurValeurs : IEqualityComparer<Enregistrement>
        {
            private readonly int[] index;

            internal ComparateurValeurs(int[] index)
            {
                this.index = index;
            }

            public bool Equals(Enregistrement x, Enregistrement y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                foreach (int i in index)
                {
                    if (!object.Equals(x[i], y[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            public int GetHashCode(Enregistrement obj)
            {
                var hash = new System.HashCode();
                foreach (int i in index)
                {
                    hash.Add(obj[i]);
                }

                return hash.ToHashCode();
            }
        }
    }
}
