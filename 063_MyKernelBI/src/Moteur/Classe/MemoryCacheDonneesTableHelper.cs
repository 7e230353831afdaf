/*
 * Keeps loaded table data in one shared cache instance, with normal priority, a one-hour
 * expiration and sizes reported by the data itself.
 */
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using System;
using Microsoft.Extensions.Caching.Memory;
using MyException.FW.Classe;

namespace MyKernel.BI.Moteur.Classe;

public sealed partial class MemoryCacheDonneesTableHelper : MemoryCacheHelperTBase<CleMemoryCacheDonneesTable, DonneesTableList>
{
    public MemoryCacheDonneesTableHelper() { }
    static readonly MemoryCacheDonneesTableHelper _Singleton = new MemoryCacheDonneesTableHelper();

    protected override CacheItemPriority Priorite => CacheItemPriority.Normal;
    protected override TimeSpan? Expiration => new TimeSpan(1, 0, 0);
    public static MemoryCacheDonneesTableHelper Singleton => _Singleton;
    protected override long GetTaille(DonneesTableList datas) => datas.GetTaille();
    /// <summary>
    /// Activer and Desactiver switch the shared instance on or off for every caller at once.
    /// </summary>
    public static void Activer() => Singleton._IsActif = true;
    internal static void Desactiver() => Singleton._IsActif = false;

    internal static Func<bool, int, RetourAvecErreur<IDonneesTable>> CreateCachedGetter(Func<bool, int, RetourAvecErreur<DonneesTableEnumerable>> getDonnees, bool isLimiteTaille, string nomSource)
    {
        // The returned getter captures the loader, source name and size-limit flag once; each call
        // builds the same key from them and hands the loader and key to the shared instance.
        return GetDonnees;

        RetourAvecErreur<IDonneesTable> GetDonnees(bool @try, int nbLigne)
        {
            CleMemoryCacheDonneesTable cle = new CleMemoryCacheDonneesTable(nomSource, isLimiteTaille);
            return _Singleton.GetDonnees(@try, getDonnees, cle);
        }
    }
}
