namespace MyTranslation.FW
{
    /// <summary>
    /// Textes de l'éditeur de modèles de données (042 MyData) : propriétés ETL et REST d'un modèle, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ParametrePaginationObligatoire => GetRessource("rs_ParametrePaginationObligatoire", ResourceStrings.Cult());
    }
}
