namespace MyIdentity.BI.Service
{
    /// <summary>
    /// Énumeration des différents états des items.
    /// </summary>
    public enum EnumTypeItem
    {
        /// <summary>
        /// Repertory connection
        /// </summary>
        Connexion,

        /// <summary>
        /// Dossier
        /// </summary>
        Dossier,

        /// <summary>
        /// Les modèles du repertory
        /// </summary>
        Modele
    }
}
