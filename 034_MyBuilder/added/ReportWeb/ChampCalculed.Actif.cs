using MyBuilder.BI.BI.Classe;

internal static class ChampCalculedActifHelper
{
    extension(ChampCalculed champ)
    {
        /// <summary>
        /// A calculated field of the complement is offered (in the zoom) unless it is obsolete.
        /// </summary>
        internal bool Actif => !champ.Obsolescence.IsObsolete;
    }
}
