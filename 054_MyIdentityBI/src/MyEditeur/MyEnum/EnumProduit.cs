using System.Runtime.Serialization;

namespace MyIdentity.BI.MyEditeur.MyEnum
{
    /// <summary>
    /// Énumération des différents produits
    /// </summary>
    [DataContract(Name = "Product", Namespace = "TelbeZa.DataContract")]
    public enum EnumProduit
    {
        /// <summary>
        /// Erreur
        /// </summary>
        [EnumMember(Value = "Error")]
        Erreur = 0,

        /// <summary>
        /// Data
        /// </summary>
        [EnumMember(Value = "Data")]
        Data = 1,

        /// <summary>
        /// Cyritia
        /// </summary>
        [EnumMember(Value = "Cyritia")]
        Cyritia = 2,

        /// <summary>
        /// Builder
        /// </summary>
        [EnumMember(Value = "Builder")]
        Builder = 3,

        /// <summary>
        /// Viewer
        /// </summary>
        [EnumMember(Value = "Viewer")]
        Viewer = 4,

        /// <summary>
        /// Messenger
        /// </summary>
        [EnumMember(Value = "Messenger")]
        Messenger = 5,

        /// <summary>
        /// Messenger Run
        /// </summary>
        [EnumMember(Value = "MessengerRun")]
        MessengerRun = 6,

        /// <summary>
        /// Server
        /// </summary>
        [EnumMember(Value = "Server")]
        Server = 7,

        /// <summary>
        /// Page
        /// </summary>
        [EnumMember(Value = "Page")]
        Page = 8,

        /// <summary>
        /// Center
        /// </summary>
        [EnumMember(Value = "Center")]
        Center = 9,

        /// <summary>
        /// Administrateur
        /// </summary>
        /// <remarks>pas utilisé en pratique mais utilisé dans le webservice repertory</remarks>
        [EnumMember(Value = "Administrator")]
        Administrator = 10,

        /// <summary>
        /// Serveur qui porte le Center
        /// </summary>
        [EnumMember(Value = "ServerCenter")]
        ServerCenter = 11,

        // Products that 063's configuration persistence (PersistanceConfigurationFichier) still names.
        MyRecord = 12,
        MyRecordAffichage = 13,
        MyRecordCli = 14,
        MyRecordWeb = 15,
        MyRecordServeur = 16,
        MyRecordService = 17,
        MyTable = 18,
        MyTableConception = 19,
        MyTableAffichage = 20,
        MyTableVisionneur = 21,
        MyTableBase = 22,
        // kernel-k-bi: named by MyKernel.BI (063) EnumProduitsOptionsHelper, GestionPermissionsByLicences, LogProjet; appended
        AccesAdministrator,
        AccesData,
        AccesMessenger,
        BuilderCreation,
        CenterCreation,
        CenterVisualisation,
        CommunicationInstantanee,
        CyriTiaOne,
        ETL,
        EditeurCreation,
        EditeurVisualisation,
        GestionCommercial,
        Inconnu,
        Kernel,
        MySystem_4_0,
        PilotageSIDocumentaire,
        ViewerPlus,
        // named by the command line (081): its own product, the local client's server list, and the desktop programs that "open" starts
        TelbeZa,
        ClientTelbeZa,
        MyStudioPlus,
        ReportingBureau,
        // the editions that 057's Authentification filters the licences by
        Creoview,
        Creation,
        CreationOption,
        DesignerExpress,
        DesignerDeveloper,
        DesignerPlatform,
        // the sign-in server's (093) authentication without a product
        GlobalAuthentification,
        // the editions whose servers MyKernel.RUI's project list filters by kind
        MyExcel,
        MyProjet,
        MyProjetAdmin,
        MyWord,
        MyVisio,
        MyOutlook,
        MyOutlookPlugin,
        MyDocsClients,
        // the ETL service that the Administrator's running ETL task (028) names in the token it cancels with
        MyETLService,
        // Cyritia's editions that its ETL screens (044) name
        CyriTiaStarter,
        CyriTiaStudio,
        // the products whose colour, loader and images 066's start helpers (InitialiseAppHelper, FournisseurImages) name
        MyDataDesigner, MyBuilderPage, MySharePointReporting, MyAuditeur, MyPortal, Uploader, Console, Updater, Edition, IdentityProvider, Telechargements,
        // the editions whose mask categories and field lists 066's field view models (ConversionMasqueAffichageHelper, CollectionProprieteChamp) name
        KeyUser, Gl2000, MyBI, MyTranslation, Studio,
        Identity = 78,
        MyBrowser = 79,
        MyBuilder = 80,
        Office = 81,
        MyLicences = 82,
        MyIdentity = Identity
    }
}
