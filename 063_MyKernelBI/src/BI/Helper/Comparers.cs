/*
 * Exposes a shared comparer that orders named entities by Nom, using string.Compare with the
 * current culture.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Helper
{
    public static class Comparers
    {
        #region Entitée
        public static readonly IComparer<INom> ComparateurNom = FabriqueComparer<INom>.Fabriquer((a, b) => string.Compare(a.Nom, b.Nom));
        #endregion

    }
}
