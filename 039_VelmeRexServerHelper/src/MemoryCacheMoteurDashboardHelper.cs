using System;
using VelmeRex.Engine.Moteur;
using GalroVik.FW.Helper;
using Microsoft.Extensions.Caching.Memory;

namespace VelmeRex.Server.Helper;
/// <summary>
/// Record struct gives value equality, so there is one cache entry per calculation id.
/// </summary>
public readonly record struct CleMemoryCacheMoteurDashboard(long CalculId) : ICle;

public sealed class MemoryCacheMoteurDashboardHelper :
    MemoryCacheHelperTBase<CleMemoryCacheMoteurDashboard, MoteurDashboard>
{
    private static readonly MemoryCacheMoteurDashboardHelper s_memoryCacheMoteurDashboardHelper = new MemoryCacheMoteurDashboardHelper();
    protected override CacheItemPriority Priorite => CacheItemPriority.Normal;

    /// <summary>
    /// Null until the first add. It is a single field on the shared instance, set by each add from
    /// its dashboard just before the entry is stored.
    /// </summary>
    private TimeSpan? _expiration = null;
    protected override TimeSpan? Expiration => _expiration;

    protected override long GetTaille(MoteurDashboard datas) => datas.GetTaille();

    internal static MemoryCacheMoteurDashboardHelper GetInstance() => s_memoryCacheMoteurDashboardHelper;
    
    internal static void AddToMemoryCache(CleMemoryCacheMoteurDashboard cle, MoteurDashboard moteur)
    {
        // Editable dashboards get two hours; read-only ones get five minutes.
        if (moteur.IsDashbaordModifiable())
            GetInstance()._expiration = new TimeSpan(hours: 2, minutes: 0, seconds: 0);
        else
            GetInstance()._expiration = new TimeSpan(hours: 0, minutes: 5, seconds: 0);

        GetInstance().Ajouter(cle ,moteur);
    }

    /// <summary>
    /// Nothing shown here switches the cache back off.
    /// </summary>
    public static void Activer() => GetInstance()._IsActif = true;
}
