namespace MyIdentity.BI.MyEnum
{
    /// <summary>
    /// Etats du processus
    /// </summary>
    public enum EnumEtatProcessusLicence
    {
        /// <summary>
        /// Demande de licence
        /// </summary>
        DemandeLicence,
        /// <summary>
        /// Licence valide
        /// </summary>
        LicenceValide,
        /// <summary>
        /// Sans license
        /// </summary>
        SansLicence,
        /// <summary>
        /// quitter le produit
        /// </summary>
        QuitterProduit
    }
}
