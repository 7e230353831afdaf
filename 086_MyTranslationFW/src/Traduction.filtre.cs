namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par l'éditeur de filtres de 066 (FiltreZoneVM, NommableCategorisedZoneVM) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ZoneTableurX => GetRessource("rs_ZoneTableurX", ResourceStrings.Cult());

        public static string rs_ZonesDuClasseur => GetRessource("rs_ZonesDuClasseur", ResourceStrings.Cult());
    }
}

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// The place of an item's name in an undo/redo label (Copier formats the label with the name when it holds it).
        /// </summary>
        public const string ks_Nom = "{0}";
    }
}
