namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Clé du paramètre de connexion qui regroupe les paramètres additionnels (liste "cle=valeur" séparée par des virgules).
    /// </summary>
    public static partial class DbTypeExpressConstantes
    {
        public const string ADDITIONAL_PARAM = "AdditionalParams";
    }

    /// <summary>
    ///     Clé du paramètre de connexion qui porte les options SqlDependency.
    /// </summary>
    public static partial class UseSqlDependencyGlobalConstantes
    {
        public const string PROPERTY_NAME = "UseSqlDependency";
    }
}
