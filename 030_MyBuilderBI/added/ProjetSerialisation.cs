namespace MyBuilder.BI.BI.Classe.Chargement
{
    /// <summary>
    /// Keys of a source saved in a report's group and of the older local sources (used by
    /// ManagerProjetBuilder's source check and migration), each key its own name.
    /// </summary>
    internal static class ProjetSerialisation
    {
        internal const string ListSourceDependance = nameof(ListSourceDependance);
        internal const string ProjetNomBaseDonnees = nameof(ProjetNomBaseDonnees);
        internal const string ProjetConnexionConnexion = nameof(ProjetConnexionConnexion);
        internal const string TypeClient = nameof(TypeClient);
        internal const string PropertyClasse = nameof(PropertyClasse);
        internal const string ProjetNomConnexion = nameof(ProjetNomConnexion);
    }
}
