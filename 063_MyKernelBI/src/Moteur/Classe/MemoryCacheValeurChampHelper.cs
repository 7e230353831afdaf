using Microsoft.Extensions.Caching.Memory;
using MyKernel.BI.BI.Classe;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Moteur.Classe;

public sealed class MemoryCacheValeurChampHelper : MemoryCacheHelperTBase<CleMemoryCacheValeurChamp, List<KeyValuePair<string, int>>>
{
    // Créée le singleton à ce moment là pour avoir la possibilité de s'Abonner
    // à son évènement ulterieurement
    static readonly MemoryCacheValeurChampHelper _Singleton = new();

    protected override CacheItemPriority Priorite => CacheItemPriority.Normal;

    /// <summary>
    /// Field value lists live for one hour at normal priority, outlasting cached spreadsheets.
    /// </summary>
    protected override TimeSpan? Expiration => new TimeSpan(1, 0, 0);

    /// <summary>
    /// Each entry is charged 128 units per pair, so 10 pairs count as 1280; an empty list costs
    /// nothing, and the figure is a floor rather than a measured size.
    /// </summary>
    protected override long GetTaille(List<KeyValuePair<string, int>> datas) => datas.Count == 0 ? 0 : datas.Count * 2 * 64; // Minimum

    public static MemoryCacheValeurChampHelper Singleton => _Singleton;

    public static void Activer() => Singleton._IsActif = true;

    internal static void Deactivate() => Singleton._IsActif = false;
}
