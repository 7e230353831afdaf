namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par MyBuilder.BI : l'échec du chargement du projet
        /// d'un report).
        /// </summary>
        public static string rs_ChargementProjetErreur => GetRessource(nameof(rs_ChargementProjetErreur), ResourceStrings.Cult());
    }
}
