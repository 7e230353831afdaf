namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (les libellés des étiquettes d'axe d'un graphique de tableau de bord de MyPage : valeurs en
        /// ordonnée, valeurs absolues d'une pyramide).
        /// </summary>
        public static string rs_ValeursOrdonnees => GetRessource(nameof(rs_ValeursOrdonnees), ResourceStrings.Cult());
        public static string rs_ValeurAbsolue => GetRessource(nameof(rs_ValeurAbsolue), ResourceStrings.Cult());
    }
}
