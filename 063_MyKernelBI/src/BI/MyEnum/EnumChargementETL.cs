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
        Report
    }
}
