namespace MyIdentity.BI.MyEnum;

/// <summary>
/// 3.6.95 - Live Page
/// 3.6.112 - Ajouter Modèles à distance - MD-2668
/// </summary>
public enum EnumLicence
{
    /// <summary>
    /// Licence manager (et également les licences cyritia standard).
    /// </summary>
    Manager,

    /// <summary>
    /// Licence viewer.
    /// </summary>
    Viewer,

    /// <summary>
    /// Licence de type Center.
    /// </summary>
    Center,

    /// <summary>
    /// Licences pour les extensions QlikSense, Tableau, PowerBI, etc.
    /// </summary>
    Embedded,
    // kernel-k-bi: named by MyKernel.BI (063) GestionPermissionsByLicences, appended
    Administrator,
    ClientCreate,
    ClientSimpleCreate,
    DiffusionCollaborateur,
    ExtensionCAE,
    ExtensionVAR,
    HubAdministrator,
    InsideCreate,
    InsidePlusCreate,
    InstanteViewer,
    SiAdministrator,
    SiMaker,
    // The licence groups of an editor key (057 SQLiteLicenceHelper: one per environment, and the licence forms
    // that a group's name carries), appended
    Developpement,
    Test,
    Preproduction,
    Production,
    Clef,
    Computer,
    CloudNamed,
    CloudCompany,
    // The embedded licence of an editor (057 PersistanceLicence)
    EmbeddedEditeur,
    // named by MyKernel.BI (063) AuthLicenceHelper as the type of a licence record that names none, appended
    LicenceInside,
    // named by the command line (081) in its licence filters, appended
    AUCUN,
    NonCalculable,
    GPAO,
    Developpeur,
    DeveloppeurLocation,
    Utilisateur,
    // the creation licence that 057's Authentification checks at sign-in
    Creation,
    // the licence of an editor's extension that 093's token validator adds to a client's token
    Extension
}

/// <summary>
/// Options pour la licence Starter
/// </summary>
public enum EnumOptionExtension
{
    /// <summary>
    /// Ajouter des modèles à distance
    /// </summary>
    AjouterModele,

    /// <summary>
    /// Ajouter des modèles fichier à distance
    /// </summary>
    AjouterModeleFichier,
    // kernel-k-bi: named by MyKernel.BI (063) GestionPermissionsByLicences, appended
    ModeleCreate
}
