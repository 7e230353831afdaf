using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

/// <summary> Log du pilote </summary>
[DataContract(Name = "LogETLCSV", Namespace = "TelbeZa.DataContract")]
public sealed class LogETLCSV
{
    #region Champs privés

    /// <summary>
    /// The private field names need not match the contract: DataContract serialization here reads
    /// and writes through the properties, whose DataMember names fix the wire format.
    /// </summary>
    private string mNomProjet;

    private string mModel;

    private string mModelType;

    private string mModeInsertion;

    private int mNbLigneAjouted;

    private int mNbLigneModified;

    private int mNbLigneSupprimed;

    private int mNbLigneErreur;

    private int mNbLigneWarning;

    private int mNbColonnes;

    private DateTime mStartETL;

    private DateTime mEndETL;

    private TimeSpan mDuration;

    private bool mIsError;

    private bool mIsWarning;

    private DateTime mETLStartDateTime;

    private string mNomProduit;

    private string mLauncherId;

    private string mLauncherName;

    private string mProgramId;

    private string mProgramName;

    private string mSchedulesId;

    private string mSchedulesName;

    private DateTime mSchedulesStartDateTime;

    private string mVersion;

    #endregion

    #region Constructeur

    /// <summary> Constructeur  LogETLCSV</summary>
    public LogETLCSV(string nomProjet, string modele, string typeModele, string modeInsertion, int nbLigneAjouted, int nbLigneModified, int nbLigneSupprimed, int nbLigneErreur, int nbLigneWarning, int nbColonnes, DateTime debutETL, DateTime finETL, TimeSpan duree, bool isErreur, bool isProbleme, DateTime etlStartDateTime, string nomProduit, string launcherId, string launcherName, string programId, string programName, string schedulesId, string schedulesName, DateTime schedulesStartDateTime, string versionClient)
    {
        // Every value goes through its property setter; no check is made, so null strings,
        // negative counts and default dates are stored as given.
        NomProjet              = nomProjet;
        Modele                 = modele;
        TypeModele             = typeModele;
        ModeInsertion          = modeInsertion;
        NbLigneAjouted         = nbLigneAjouted;
        NbLigneModified        = nbLigneModified;
        NbLigneSupprimed       = nbLigneSupprimed;
        NbLigneErreur          = nbLigneErreur;
        NbLigneWarning         = nbLigneWarning;
        NbColonnes             = nbColonnes;
        // DebutETL, FinETL and Duree are stored independently; nothing here requires Duree to
        // equal FinETL minus DebutETL, so a reader must not assume they agree.
        DebutETL               = debutETL;
        FinETL                 = finETL;
        Duree                  = duree;
        // IsErreur and IsProbleme are taken from the caller and are not derived from NbLigneErreur
        // or NbLigneWarning; a run with 3 error lines can still carry IsErreur false.
        IsErreur               = isErreur;
        IsProbleme             = isProbleme;
        ETLStartDateTime       = etlStartDateTime;
        NomProduit             = nomProduit;
        LauncherId             = launcherId;
        LauncherName           = launcherName;
        ProgramId              = programId;
        ProgramName            = programName;
        SchedulesId            = schedulesId;
        SchedulesName          = schedulesName;
        SchedulesStartDateTime = schedulesStartDateTime;
        VersionClient          = versionClient;
    }

    #endregion

    #region Propiétés

    /// <summary> Gets or sets le champ NomProjet.</summary>
    [DataMember(Name = "ProjectName")]
    public string NomProjet
    {
        // Renaming this property is safe for the wire format only while its DataMember Name stays
        // "ProjectName".
        get => mNomProjet;
        set => mNomProjet = value;
    }

    /// <summary> Gets or sets le nom du modèle du pilote.</summary>
    [DataMember(Name = "ModelName")]
    public string Modele
    {
        get => mModel;
        set => mModel = value;
    }

    /// <summary> Gets or sets le Type du modèle du pilote.</summary>
    [DataMember(Name = "ModelType")]
    public string TypeModele
    {
        get => mModelType;
        set => mModelType = value;
    }

    /// <summary> Gets or sets le nom du mode d'insertion.</summary>
    [DataMember(Name = "InsersionMode")]
    public string ModeInsertion
    {
        // The contract name "InsersionMode" is part of the serialized format; correcting its
        // spelling would stop older payloads from filling this property.
        get => mModeInsertion;
        set => mModeInsertion = value;
    }

    /// <summary> Gets or sets le Nb de ligne ajouté.</summary>
    [DataMember(Name = "AddedLines")]
    public int NbLigneAjouted
    {
        get => mNbLigneAjouted;
        set => mNbLigneAjouted = value;
    }

    /// <summary> Gets or sets le Nb de ligne modifiée.</summary>
    [DataMember(Name = "UpdateLines")]
    public int NbLigneModified
    {
        get => mNbLigneModified;
        set => mNbLigneModified = value;
    }

    /// <summary> Gets or sets le Nb de ligne supprimée.</summary>
    [DataMember(Name = "DeleteedLines")]
    public int NbLigneSupprimed
    {
        // The contract name "DeleteedLines" must stay as written for the same reason: readers and
        // writers match members by this exact string.
        get => mNbLigneSupprimed;
        set => mNbLigneSupprimed = value;
    }

    /// <summary> Gets or sets le Nb de ligne en erreur.</summary>
    [DataMember(Name = "ErrorLines")]
    public int NbLigneErreur
    {
        get => mNbLigneErreur;
        set => mNbLigneErreur = value;
    }

    /// <summary> Gets or sets le Nb de ligne en warning.</summary>
    [DataMember(Name = "WarningLines")]
    public int NbLigneWarning
    {
        get => mNbLigneWarning;
        set => mNbLigneWarning = value;
    }

    /// <summary> Gets or sets le Nb de colonnes obtenues.</summary>
    [DataMember(Name = "CountColumns")]
    public int NbColonnes
    {
        get => mNbColonnes;
        set => mNbColonnes = value;
    }

    /// <summary> Gets or sets la date de début de l'ETL.</summary>
    [DataMember(Name = "StartETL")]
    public DateTime DebutETL
    {
        // DebutETL is a different value from ETLStartDateTime; both are serialized, under
        // "StartETL" and "ETLStartDateTime".
        get => mStartETL;
        set => mStartETL = value;
    }

    /// <summary> Gets or sets la date de fin de l'ETL.</summary>
    [DataMember(Name = "EndETL")]
    public DateTime FinETL
    {
        get => mEndETL;
        set => mEndETL = value;
    }

    /// <summary> Gets or sets la durée de l'ETL.</summary>
    [DataMember(Name = "Duration")]
    public TimeSpan Duree
    {
        get => mDuration;
        set => mDuration = value;
    }

    /// <summary> Gets or sets a value indicating whether [is error].</summary>
    /// <value><c>true</c> if [is error]; otherwise, <c>false</c>.</value>
    [DataMember(Name = "IsError")]
    public bool IsErreur
    {
        get => mIsError;
        set => mIsError = value;
    }

    /// <summary> Gets or sets a value indicating whether [is warning].</summary>
    /// <value><c>true</c> if [is warning]; otherwise, <c>false</c>.</value>
    [DataMember(Name = "IsWarning")]
    public bool IsProbleme
    {
        get => mIsWarning;
        set => mIsWarning = value;
    }

    /// <summary> Gets or sets la date de lancement de l'ETL.</summary>
    [DataMember(Name = "ETLStartDateTime")]
    public DateTime ETLStartDateTime
    {
        get => mETLStartDateTime;
        set => mETLStartDateTime = value;
    }

    /// <summary> Gets or sets le champ NomProduit.</summary>
    [DataMember(Name = "ProductName")]
    public string NomProduit
    {
        get => mNomProduit;
        set => mNomProduit = value;
    }

    /// <summary> Gets or sets le champ LauncherId.</summary>
    [DataMember(Name = "LauncherId")]
    public string LauncherId
    {
        get => mLauncherId;
        set => mLauncherId = value;
    }

    /// <summary> Gets or sets le champ LauncherName.</summary>
    [DataMember(Name = "LauncherName")]
    public string LauncherName
    {
        get => mLauncherName;
        set => mLauncherName = value;
    }

    /// <summary> Gets or sets le champ ProgramId.</summary>
    [DataMember(Name = "ProgramId")]
    public string ProgramId
    {
        get => mProgramId;
        set => mProgramId = value;
    }

    /// <summary> Gets or sets le champ ProgramName.</summary>
    [DataMember(Name = "ProgramName")]
    public string ProgramName
    {
        get => mProgramName;
        set => mProgramName = value;
    }

    /// <summary> Gets or sets le champ SchedulesId.</summary>
    [DataMember(Name = "SchedulesId")]
    public string SchedulesId
    {
        get => mSchedulesId;
        set => mSchedulesId = value;
    }

    /// <summary> Gets or sets le champ SchedulesName.</summary>
    [DataMember(Name = "SchedulesName")]
    public string SchedulesName
    {
        get => mSchedulesName;
        set => mSchedulesName = value;
    }

    /// <summary> Gets or sets le champ SchedulesStartDateTime.</summary>
    [DataMember(Name = "SchedulesStartDateTime")]
    public DateTime SchedulesStartDateTime
    {
        get => mSchedulesStartDateTime;
        set => mSchedulesStartDateTime = value;
    }

    /// <summary> Gets or sets le champ Version.</summary>
    [DataMember(Name = "Version")]
    public string VersionClient
    {
        // The property is VersionClient, but its contract name is "Version", unlike
        // LogExpeditionCSV, which uses "ClientVersion" for the same kind of value.
        get => mVersion;
        set => mVersion = value;
    }

    #endregion
}
