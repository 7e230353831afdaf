/*
 * Keeps four lookup tables keyed by Champ, each created empty by the constructor. Each key maps to
 * one pair, a list of pairs, a list of fields or a ChampFilterLists value.
 */
using System.Collections.Generic;

using MyKernel.BI.BI.Classe;

internal sealed partial class FieldReferenceIndex
{
    /// <summary>
    /// Holds one (Modele, Champ) pair per key; a key can't be added twice.
    /// </summary>
    private readonly Dictionary<Champ, (Modele, Champ)> _Champ2DefaultChampDest;
    /// <summary>
    /// Holds several (Modele, Champ) candidates per key, so a key with one entry still needs a
    /// list.
    /// </summary>
    private readonly Dictionary<Champ, List<(Modele modelDest, Champ champDest)>> _Champ2PotentialDestModelChampForSynchro;
    private readonly Dictionary<Champ, List<Champ>> _ChampSource2CableSynchro;
    private readonly Dictionary<Champ, ChampFilterLists> _Champ2GeoPontPlatMultiEntite;

    internal FieldReferenceIndex()
    {
        _Champ2DefaultChampDest = new Dictionary<Champ, (Modele, Champ)>();
        _Champ2PotentialDestModelChampForSynchro = new Dictionary<Champ, List<(Modele, Champ)>>();
        _ChampSource2CableSynchro = new Dictionary<Champ, List<Champ>>();
        _Champ2GeoPontPlatMultiEntite = new Dictionary<Champ, ChampFilterLists>();
    }
}
