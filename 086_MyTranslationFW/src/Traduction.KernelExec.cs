namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Information Zone x (lue par son nom dans les ressources de traduction)
        /// </summary>
        public static string rs_ZoneX => GetRessource(nameof(rs_ZoneX), string.Empty);

        /// <summary>
        /// Cas inattendu (lu par son nom dans les ressources de traduction)
        /// </summary>
        public static string rs_JeNeCrainsPasCasInattenduJeNeSurviraiPas => GetRessource(nameof(rs_JeNeCrainsPasCasInattenduJeNeSurviraiPas), string.Empty);
    }
}
