namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par MyBuilder.BI : l'échec du chargement du projet
        /// d'un report).
        /// </summary>
        public static string rs_ChargementProjetErreur => GetRessource(nameof(rs_ChargementProjetErreur), ResourceStrings.Cult());

        /// <summary>
        /// Lu par son nom (appelé par la persistance des reports de MyBuilder.BI : l'en-tête {0} d'un commentaire qu'elle ne lit pas).
        /// </summary>
        public static string rs_Erreur0 => GetRessource(nameof(rs_Erreur0), ResourceStrings.Cult());

        /// <summary>
        /// Lu par son nom (appelé par le zoom du moteur du Builder : une sélection qui ne désigne aucune ligne).
        /// </summary>
        public static string rs_ZoomSelectionInsuffisante => GetRessource(nameof(rs_ZoomSelectionInsuffisante), ResourceStrings.Cult());
    }
}
