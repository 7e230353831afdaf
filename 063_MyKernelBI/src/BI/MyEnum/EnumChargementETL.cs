namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Automatique is 0, so it is the default loading mode.
    /// </summary>
    public enum EnumChargementETL
    {
        Automatique,
        AvecETL,
        SansETL,
        Differentiel,
        TableauComplet,
        DejaPresentMaisIsModifiePourMaj,
        DejaPresentSiModifieIlFautRecommencerCalcul,
        Report,
        // The loading modes that the data editor's ETL screens offer and test.
        Avec,
        Seul,
        Complet,
        Incremental,
        Integral,
        Calcul,
        Interne,
        NonCharge,
        ADesactive,
        AuPrealableIndex,
        ChargementCache,
        ChargementVoir,
        ModeAdvanced,
        ModelePoubelle,
    }
}
