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
        ExtensionManager,
        // the options that 057's Authentification reads
        OptionControleUAC,
        OptionLicenceNetwork,
        OptionCreoNote,
        OptionCreoNoteEnvoiMail,
        OptionNomProduit,
        OptionProfilUtilisateur,
        BiDirection,
        OptionLiveDB,
        ActivePeriodExtension
    }
}
