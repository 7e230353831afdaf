using Microsoft.Extensions.Caching.Memory;
using MyKernel.BI.BI.Classe;
using MyTableur.FW.FW.Classe;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Moteur.Classe;

public sealed class MemoryCacheTableurHelper : MemoryCacheHelperTBase<CleMemoryCacheTableur, TableurBase>
{
    // Créée le singleton à ce moment là pour avoir la possibilité de s'Abonner
    // à son évènement ulterieurement
    static readonly MemoryCacheTableurHelper _Singleton = new();

    protected override CacheItemPriority Priorite => CacheItemPriority.Low;

    /// <summary>
    /// Spreadsheets stay cached for 15 minutes and, at low priority, are among the first entries
    /// evicted under memory pressure.
    /// </summary>
    protected override TimeSpan? Expiration => new TimeSpan(0, 15, 0);

    protected override long GetTaille(TableurBase datas) => datas.CalculerTaille();

    public static MemoryCacheTableurHelper Singleton => _Singleton;

    /// <summary>
    /// Activer and Deactivate only flip the flag on the shared singleton, so every caller sees the
    /// change at once.
    /// </summary>
    public static void Activer() => Singleton._IsActif = true;

    internal static void Deactivate() => Singleton._IsActif = false;
}
