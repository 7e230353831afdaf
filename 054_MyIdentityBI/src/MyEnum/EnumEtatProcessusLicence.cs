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
        QuitterProduit,
        // the outcomes of the sign-in server's (093) licence check
        OperationOk,
        OperationPasOk,
        OperationPasOkAvecWarning,
        Indetermine,
        EnErreur,
        Aucun
    }
}
