/*
 * Caches row lists with their header info in one shared instance, with normal priority and a
 * one-hour expiration.
 */
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Caching.Memory;
using MyException.FW.Classe;

namespace MyKernel.BI.Moteur.Classe;

public sealed partial class MemoryCacheListListObjectHelper : MemoryCacheHelperTBase<CleMemoryCacheListListObject, (List<List<object>>, List<InfoEntete>)>
{
    public MemoryCacheListListObjectHelper() { }
    static readonly MemoryCacheListListObjectHelper _Singleton = new();

    protected override CacheItemPriority Priorite => CacheItemPriority.Normal;
    protected override TimeSpan? Expiration => new TimeSpan(1, 0, 0);

    /// <summary>
    /// Size is estimated as rows times the first row's column count times 64, ignoring headers: 100
    /// rows of 5 columns give 32000, and no rows give 0 without reading a first row.
    /// </summary>
    protected override long GetTaille((List<List<object>>, List<InfoEntete>) valeurs) => valeurs.Item1.Count == 0 ? 0: valeurs.Item1.Count * valeurs.Item1[0].Count * 64; 

    public static MemoryCacheListListObjectHelper Singleton => _Singleton;

    public static void Activer() => Singleton._IsActif = true;
    internal static void Desactiver() => Singleton._IsActif = false;

    internal static Func<bool, bool, bool, RetourAvecErreur<(List<List<object>>, List<InfoEntete>)>> CreateCachedGetter(Func<bool, bool, bool, RetourAvecErreur<(List<List<object>>, List<InfoEntete>)>> getDonnees, string nomSource)
    {
        return GetDonnees;

        RetourAvecErreur<(List<List<object>>, List<InfoEntete>)> GetDonnees(bool @try, bool isLimiteTaille, bool isDesactiverCache)
        {
            CleMemoryCacheListListObject cle = new CleMemoryCacheListListObject(nomSource, isLimiteTaille);
            // When isDesactiverCache is true the loader is called directly and the shared instance
            // is bypassed; unlike the table-data helper, the size flag in the key comes from each
            // call.
            return isDesactiverCache ? getDonnees(@try, isLimiteTaille, isDesactiverCache) : _Singleton.GetDonnees(@try, getDonnees, cle);
        }
    }
}
