/*
 * Holds three shared equality comparers, each built once by FabriqueEqualityComparer from a string
 * key function on the single ComparerHolder. Two of them compare INom and IIdentifiable by
 * GetCleIdentifiantOuNom, and the third compares INom by GetCleNom alone.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Helper;

internal static partial class ComparerCache
{
    internal static readonly IEqualityComparer<MyKernel.BI.BI.Interface.INom> NomKeyComparer = FabriqueEqualityComparer<MyKernel.BI.BI.Interface.INom>.Fabriquer<string>(ComparerHolder.Instance.GetCleIdentifiantOuNom);
    internal static readonly IEqualityComparer<GalroVik.FW.Interface.IIdentifiable> IdentifiableKeyComparer = FabriqueEqualityComparer<GalroVik.FW.Interface.IIdentifiable>.Fabriquer<string>(ComparerHolder.Instance.GetCleIdentifiantOuNom);
    internal static readonly IEqualityComparer<MyKernel.BI.BI.Interface.INom> NomNameComparer = FabriqueEqualityComparer<MyKernel.BI.BI.Interface.INom>.Fabriquer<string>(ComparerHolder.Instance.GetCleNom);
    [Serializable]
    private sealed partial class ComparerHolder
    {
        /// <summary>
        /// The holder's static initialiser runs on first access, so the comparer fields above
        /// always receive a built instance.
        /// </summary>
        public static readonly ComparerCache.ComparerHolder Instance = new ComparerCache.ComparerHolder();

        public ComparerHolder()
        {
        }
    }
}
