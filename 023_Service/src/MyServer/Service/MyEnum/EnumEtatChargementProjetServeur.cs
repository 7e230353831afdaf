namespace MyServer.Service.MyEnum
{
    /// <summary>
    /// Enumération des etats de projets serveur
    /// </summary>
    public enum EnumEtatChargementProjetServeur
    {
        /// <summary>
        /// Values are explicit; keep them stable if they are stored or sent.
        /// </summary>
        NonCharge = 0,
        ChargementPlanifie = 1,
        EnCoursDeChargement = 2,
        Charge = 3,
        EnErreur = 4,
    }
}
