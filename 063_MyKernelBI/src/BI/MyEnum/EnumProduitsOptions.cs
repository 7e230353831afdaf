/*
 * Product options and modules, numbered implicitly upward from 0. New options are added at the
 * end, because inserting one in the middle would shift the value of every later option and change
 * what stored numbers mean.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumProduitsOptions
    {
        /// <summary>
        /// AccesData takes the value 0, which is also the default of an unset option.
        /// </summary>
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
        ActivePeriodExtension,
        // the product options that 082's sign-in service names when it refuses a product
        Administrator,
        Integrator,
        IntegratorModelisateur,
        Jobs,
        VisuOnly,
        OldJobs,
        ReportCreator,
        ReportViewer,
        Extension,
        WorkflowManagement,
        Builder,
        Administration,
        UniteDeProduction
    }
}
