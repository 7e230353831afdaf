namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Which fields a field filter lists and edits: the destination fields (alone, with the
    /// source fields, or with a filter), the source fields, a data filter (also when it is
    /// propagated) or the variable fields of a join.
    /// </summary>
    public enum EnumModeEdition
    {
        Dest,
        DestEtSource,
        DestAvecFiltre,
        Source,
        Filtre,
        FiltreDataPropagation,
        ChampVariable
    }
}
