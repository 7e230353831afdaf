namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// No values are set explicitly, so the order of the members sets their numbers.
    /// </summary>
    public enum EnumProduitsOptions
    {
        AccesData,
        LancementETL,
        BuilderCreation,
        BuilderVisualisation,
        ViewerPlus,
        AccesMessenger,
        MessengerRun,
        AccesAdministrator,
        Center,
        CenterVisualisation,
        CenterCreation,
        CenterEmbedded,
        PaletteProjet,
        ExtensionManager
    }
}
