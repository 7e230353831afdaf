using System;
using Microsoft.Extensions.Caching.Memory;

namespace GalroVik.FW.Helper;

/// <summary>
/// Clé d'un cache mémoire (MemoryCacheHelperTBase) : une structure dont l'égalité est celle de ses champs.
/// </summary>
public interface ICle
{
}

/// <summary>
/// Cache mémoire d'un type de valeur (dérivé dans 063 et 039) : inactif tant que la
/// classe dérivée ne l'a pas activé (_IsActif) ; chaque entrée prend la priorité, la durée et la taille que la
/// classe dérivée donne.
/// </summary>
public abstract class MemoryCacheHelperTBase<TCle, T> : MemoryCacheHelperBase where TCle : ICle
{
    private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

    protected bool _IsActif;

    protected abstract CacheItemPriority Priorite { get; }

    /// <summary>
    /// Durée de vie d'une entrée depuis son ajout ; null : sans limite.
    /// </summary>
    protected abstract TimeSpan? Expiration { get; }

    protected abstract long GetTaille(T datas);

    public void Ajouter(TCle cle, T valeur)
    {
        if (!_IsActif)
            return;
        _cache.Set(cle, valeur, new MemoryCacheEntryOptions
        {
            Priority = Priorite,
            AbsoluteExpirationRelativeToNow = Expiration,
            Size = GetTaille(valeur)
        });
    }

    public bool TryGetValue(TCle cle, out T valeur)
    {
        if (_IsActif && _cache.TryGetValue(cle, out object? trouve) && trouve is T valeurTrouvee)
        {
            valeur = valeurTrouvee;
            return true;
        }
        valeur = default!;
        return false;
    }

    public void Supprimer(TCle cle) => _cache.Remove(cle);

    protected override void ViderCache() => _cache.Compact(1.0);
}
