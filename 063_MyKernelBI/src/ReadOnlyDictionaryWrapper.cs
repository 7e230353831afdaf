using System.Collections.Generic;

/// <summary>
/// Enveloppe en lecture seule d'un dictionnaire.
/// </summary>
internal sealed class ReadOnlyDictionaryWrapper<TKey, TValue>
{
    /// <summary>
    /// Holds the caller's dictionary itself, not a copy, so later changes to it show through this
    /// wrapper.
    /// </summary>
    private readonly IReadOnlyDictionary<TKey, TValue> _Items;

    public ReadOnlyDictionaryWrapper(IReadOnlyDictionary<TKey, TValue> parItems)
    {
        _Items = parItems;
    }

    #region Méthodes

    /// <summary>
    /// Retourne le nombre, pratique sans avoir à caster en dictionnaire
    /// </summary>
    /// <returns></returns>
    public int GetCount()
    {
        return _Items.Count;
    }

    /// <summary>
    /// la clé n'existe pas forcément
    /// </summary>
    public bool HasKey(TKey parCle)
    {
        return _Items.ContainsKey(parCle);
    }

    /// <summary>
    /// Gives false and the default TValue when the key is absent, instead of throwing.
    /// </summary>
    public bool TryGetItem(TKey parCle, out TValue data)
    {
        return _Items.TryGetValue(parCle, out data);
    }

    /// <summary>
    /// Indexer, this unique to avoid to cast as Dictionary.
    /// </summary>
    public TValue this[TKey parCle]
    {
        // Throws KeyNotFoundException for an absent key; use TryGetItem or HasKey when the key may
        // be missing.
        get => _Items[parCle];
    }

    #endregion
}
