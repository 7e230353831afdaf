using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

/// <summary> Log de l'expedition  </summary>
[DataContract(Name = "LogExpeditionCSV", Namespace = "TelbeZa.DataContract")]
public sealed class LogExpeditionCSV
{
    #region Champs privés

    /// <summary> Le champ nomProjet</summary>
    [DataMember(Name = "ProjectName")]
    private readonly string mNomProjet;

    /// <summary> Le champ diffusion</summary>
    [DataMember(Name = "DistributionName")]
    private readonly string mDiffusion;

    /// <summary> Le champ type de diffusion</summary>
    [DataMember(Name = "DistributionType")]
    private readonly string mTypeDiffusion;

    /// <summary> Le champ DebutExpedition</summary>
    [DataMember(Name = "StartExpedition")]
    private readonly DateTime mDebutExpedition;

    /// <summary> Le champ FinExpedition</summary>
    [DataMember(Name = "EndExpedition")]
    private readonly DateTime mFinExpedition;

    /// <summary> Le champ IsErreur</summary>
    [DataMember(Name = "IsIssue")]
    private readonly bool mIsErreur;

    /// <summary> Le champ IsProbleme</summary>
    [DataMember(Name = "IsProblem")]
    private readonly bool mIsProbleme;

    /// <summary> Le champ Expedition Start DateTime</summary>
    [DataMember(Name = "ExpeditionStartDateTime")]
    private readonly DateTime mExpeditionStartDateTime;

    /// <summary> Le champ Produit</summary>
    [DataMember(Name = "Product")]
    private readonly string mNomProduit;

    /// <summary> Le champ Launcher Id</summary>
    [DataMember(Name = "LauncherId")]
    private readonly string mLauncherId;

    /// <summary> Le champ Launcher Name</summary>
    [DataMember(Name = "LauncherName")]
    private readonly string mLauncherName;

    /// <summary> Le champ Program Id</summary>
    [DataMember(Name = "ProgramId")]
    private readonly string mProgramId;

    /// <summary> Le champ Program Name</summary>
    [DataMember(Name = "ProgramName")]
    private readonly string mProgramName;

    /// <summary> Le champ Schedules Id</summary>
    [DataMember(Name = "SchedulesId")]
    private readonly string mSchedulesId;

    /// <summary> Le champ Schedules Name</summary>
    [DataMember(Name = "SchedulesName")]
    private readonly string mSchedulesName;

    /// <summary> Le champ Schedules Start DateTime</summary>
    [DataMember(Name = "SchedulesStartDateTime")]
    private readonly DateTime mSchedulesStartDateTime;

    /// <summary> Le champ Client Version</summary>
    [DataMember(Name = "ClientVersion")]
    private readonly string mVersionClient;

    /// <summary> le champ destinataires</summary>
    [DataMember(Name = "Recipients")]
    private readonly string mDestinataires;

    #endregion

    #region Constructeur

    /// <summary> Constructeur LogExpeditionCSV</summary>
    public LogExpeditionCSV(string nomProjet, string diffusion, string typeDiffusion, DateTime debutExpedition, DateTime finExpedition, bool isErreur, bool isProbleme, DateTime expeditionStartDateTime, string nomProduit, string launcherId, string launcherName, string programId, string programName, string schedulesId, string schedulesName, DateTime schedulesStartDateTime, string versionClient, string destinataires)
    {
        // The fields are readonly and carry the DataMember attributes themselves, so the data
        // contract serializer fills them directly on deserialization; this constructor is not
        // called then.
        mNomProjet                 = nomProjet;
        mDiffusion                 = diffusion;
        mTypeDiffusion             = typeDiffusion;
        // No ordering is enforced between DebutExpedition and FinExpedition; an end before the
        // start is kept as is.
        mDebutExpedition           = debutExpedition;
        mFinExpedition             = finExpedition;
        // The contract names for these flags are "IsIssue" and "IsProblem", not the
        // "IsError"/"IsWarning" used by LogETLCSV, so the two records cannot share a reader keyed
        // on names.
        mIsErreur                  = isErreur;
        mIsProbleme                = isProbleme;
        mExpeditionStartDateTime   = expeditionStartDateTime;
        mNomProduit                = nomProduit;
        mLauncherId                = launcherId;
        mLauncherName              = launcherName;
        mProgramId                 = programId;
        mProgramName               = programName;
        mSchedulesId               = schedulesId;
        mSchedulesName             = schedulesName;
        mSchedulesStartDateTime    = schedulesStartDateTime;
        // Stored under "ClientVersion"; keep that name when editing, since it differs from the
        // "Version" used in LogETLCSV.
        mVersionClient             = versionClient;
        // Recipients travel as one string; this type does not split or validate the list.
        mDestinataires             = destinataires;
    }

    #endregion

    #region Gestion des propriétés

    /// <summary> Gets the NomProjet.</summary>
    /// <value>Le NomProjet.</value>
    public string NomProjet => mNomProjet;

    /// <summary> Gets the Diffusion.</summary>
    /// <value>La Diffusion.</value>
    public string Diffusion => mDiffusion;

    /// <summary> Gets the TypeDiffusion.</summary>
    /// <value>La TypeDiffusion.</value>
    public string TypeDiffusion => mTypeDiffusion;

    /// <summary> Gets the debutExpedition.</summary>
    /// <value>Le DebutExpedition.</value>
    public DateTime DebutExpedition => mDebutExpedition;

    /// <summary> Gets the FinExpedition.</summary>
    /// <value>Le FinExpedition.</value>
    public DateTime FinExpedition => mFinExpedition;

    /// <summary> Gets the isErreur.</summary>
    /// <value>Le IsErreur.</value>
    public bool IsErreur => mIsErreur;

    /// <summary> Gets the isProbleme.</summary>
    /// <value>Le IsProbleme.</value>
    public bool IsProbleme => mIsProbleme;

    /// <summary> Gets the ExpeditionStartDateTime.</summary>
    /// <value>Le ExpeditionStartDateTime.</value>
    public DateTime ExpeditionStartDateTime => mExpeditionStartDateTime;

    /// <summary> Gets the NomProduit.</summary>
    public string NomProduit => mNomProduit;

    /// <summary> Gets the LauncherId.</summary>
    public string LauncherId => mLauncherId;

    /// <summary> Gets the LauncherName.</summary>
    public string LauncherName => mLauncherName;

    /// <summary> Gets the ProgramId.</summary>
    public string ProgramId => mProgramId;

    /// <summary> Gets the ProgramName.</summary>
    public string ProgramName => mProgramName;

    /// <summary> Gets the SchedulesId.</summary>
    public string SchedulesId => mSchedulesId;

    /// <summary> Gets the SchedulesName.</summary>
    public string SchedulesName => mSchedulesName;

    /// <summary> Gets the SchedulesStartDateTime.</summary>
    public DateTime SchedulesStartDateTime => mSchedulesStartDateTime;

    /// <summary> Gets the VersionClient.</summary>
    public string VersionClient => mVersionClient;

    /// <summary> Gets les Destinataires.</summary>
    public string Destinataires => mDestinataires;

    #endregion
}
