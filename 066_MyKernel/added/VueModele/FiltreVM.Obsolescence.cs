namespace MyKernel.RUI.VueModele
{
    public partial class FiltreVM
    {
        /// <summary>
        /// The filter reads an obsolete field, or a field that stands on one.
        /// </summary>
        public bool IsObsolete => ObjetBinded.Champ is { } champ && (champ.Obsolescence?.IsObsolete == true || ChampParenteEstObsolete);

        /// <summary>
        /// The filter's field stands on an obsolete field: that field's own obsolescence covers the filter.
        /// </summary>
        public bool ChampParenteEstObsolete => ObjetBinded.Champ?.ChampSource?.Obsolescence?.IsObsolete == true;
    }
}
