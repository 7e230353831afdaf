/*
 * Holds one launch-history entry, keeping the raw strings read from the log (object name, start
 * text, duration, date, start and end times, program, schedule and launcher identifiers) next to
 * two parsed DateTime values. The public constructor derives those DateTimes itself: it parses the
 * start text through the nested DateParser, then builds the end moment from the date and end-time
 * strings and moves it one day forward when it falls before the start. The private constructor
 * takes both DateTimes already computed and is reachable only through
 * GetLogHistoriqueLancementPourProto. GetLogHistoriqueLancementPourErreur goes through the public
 * constructor with the translated invalid-journal-version message in every string argument and an
 * Error result. Every field is readonly and marked DataMember, so an entry is fixed once built and
 * is serialized under the contract names given in the attributes.
 */
using GalroVik.FW;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using System.Globalization;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe;

/// <summary> Classe de gestion de log de lancement </summary>
[DataContract(Name = "LaunchHistoryLog", Namespace = "TelbeZa.DataContract")]
public readonly partial struct LogHistoriqueLancement
{
    #region Constructeurs

    /// <summary>
    /// Copies every argument as given, including both converted DateTimes, so no parsing and no
    /// midnight rollover happen here; the caller must supply start and end values that already
    /// agree with the date, start time and end time strings.
    /// </summary>
    private LogHistoriqueLancement(string date, string startTime, string endTime, string nomObjet, EnumTypeLog type, string programId, string programName, string schedulesId, string schedulesName, string startDateTime, DateTime startDateTimeConverted, string duree, EnumResultatLog result, string launcherId, string launcherName, string schedulesStartDateTime, DateTime endDateTimeConverted)
    {
        // The three public fields are set first here, but last in the public constructor, where
        // their order matters because the end computation reads them.
        Date                         = date;
        StartTime                    = startTime;
        EndTime                      = endTime;
        mNomObjet                    = nomObjet;
        mType                        = type;
        mProgramId                   = programId;
        mProgramName                 = programName;
        mSchedulesId                 = schedulesId;
        mSchedulesName               = schedulesName;
        // The raw start string and its converted DateTime are stored side by side and nothing here
        // checks that one matches the other.
        mStartDateTime               = startDateTime;
        mStartDateTimeConverted      = startDateTimeConverted;
        mDuree                       = duree;
        mResult                      = result;
        mLauncherId                  = launcherId;
        mLauncherName                = launcherName;
        mSchedulesStartDateTime      = schedulesStartDateTime;
        // The end is stored as received, so an end earlier than the start stays that way on this
        // path.
        mEndDateTimeConverted        = endDateTimeConverted;
    }

    /// <summary> constructeur</summary>
    public LogHistoriqueLancement(string nomObjet, EnumTypeLog type, string startDateTime, string duree, EnumResultatLog result, string launcherId, string launcherName, string programId, string programName, string schedulesId, string schedulesName, string schedulesStartDateTime, string date, string startTime, string endTime)
    {
        // Field assignments run in a fixed order: the converted start must exist and Date and
        // EndTime must be set before the end moment is computed.
        mNomObjet                    = nomObjet;
        mType                        = type;
        mProgramId                   = programId;
        mProgramName                 = programName;
        mSchedulesId                 = schedulesId;
        mSchedulesName               = schedulesName;
        mStartDateTime               = startDateTime;
        // Only startDateTime is passed, with null as the time part, whereas the end below is built
        // from the separate date and end-time strings.
        mStartDateTimeConverted      = DateParser.GetDateTime(startDateTime, null);
        mDuree                       = duree;
        mResult                      = result;
        mLauncherId                  = launcherId;
        mLauncherName                = launcherName;
        mSchedulesStartDateTime      = schedulesStartDateTime;
        // Date, StartTime and EndTime are assigned before the end computation because
        // GetEndDateTime receives the Date and EndTime fields, not the constructor parameters.
        Date                         = date;
        StartTime                    = startTime;
        EndTime                      = endTime;
        // Reads StartDateTimeConverted, which returns the value set from startDateTime earlier in
        // this constructor. For example, a start at 23:30 with an end time of 00:45 on the same
        // date gives an end of 00:45 on the next day, 1 h 15 after the start.
        mEndDateTimeConverted        = GetEndDateTime(Date, EndTime, StartDateTimeConverted);
    }

    /// <summary> constructeur sans typeMachine Pour Proto</summary>
    public static LogHistoriqueLancement GetLogHistoriqueLancementPourProto(string date, string startTime, string endTime, string nomObjet, EnumTypeLog type, string programId, string programName, string schedulesId, string schedulesName, string startDateTime, DateTime startDateTimeConverted, string duree, EnumResultatLog result, string launcherId, string launcherName, string schedulesStartDateTime, DateTime endDateTimeConverted)
        => new(date, startTime, endTime, nomObjet, type, programId, programName, schedulesId, schedulesName, startDateTime, startDateTimeConverted, duree, result, launcherId, launcherName, schedulesStartDateTime, endDateTimeConverted);

    /// <summary> constructeur s'il a un erreur</summary>
    public static LogHistoriqueLancement GetLogHistoriqueLancementPourErreur(EnumTypeLog typeLog) => new
        (nomObjet: Traduction.rs_VersionJournalInvalide
       , type: typeLog
       , startDateTime: Traduction.rs_VersionJournalInvalide
       , duree: Traduction.rs_VersionJournalInvalide
       , result: EnumResultatLog.Error
       , launcherId: Traduction.rs_VersionJournalInvalide
       , launcherName: Traduction.rs_VersionJournalInvalide
       , programId: Traduction.rs_VersionJournalInvalide
       , programName: Traduction.rs_VersionJournalInvalide
       , schedulesId: Traduction.rs_VersionJournalInvalide
       , schedulesName: Traduction.rs_VersionJournalInvalide
       , schedulesStartDateTime: Traduction.rs_VersionJournalInvalide
       , date: Traduction.rs_VersionJournalInvalide
       , startTime: Traduction.rs_VersionJournalInvalide
       , endTime: Traduction.rs_VersionJournalInvalide
        );

    /// <summary> Renvoi le nom d'objet</summary>
    /// <returns>le nom d'objet</returns>
    internal string GetObjectName() => mNomObjet;

    /// <summary> Calcule la date de fin</summary>
    /// <param name="date">la date</param>
    /// <param name="endTime">L'heure de fin</param>
    /// <param name="startDateTimeConverted">La date de début</param>
    /// <returns>la date de fin</returns>
    private static DateTime GetEndDateTime(string date, string endTime, DateTime startDateTimeConverted)
    {
        // The end moment is first taken on the entry's own date, with no knowledge of whether the
        // run crossed midnight.
        var endDateTimeConverted = DateParser.GetDateTime(date, endTime);

        // The test is strict, so an end equal to the start keeps the same day; only an end
        // strictly earlier than the start is treated as having crossed midnight.
        if (startDateTimeConverted > endDateTimeConverted) //Bacth passe minuit.
        {
            // AddDays returns a new DateTime, hence the reassignment; a single day is added, so
            // the result is at most one day later than the parsed end.
            endDateTimeConverted = endDateTimeConverted.AddDays(1);
        }
        // Returns the parsed end on the entry's date, or that value one day later when the
        // rollover above applied.
        return endDateTimeConverted;
    }

    #endregion

    #region Gestion des propriétés

    /// <summary> Gets Type.</summary>
    public EnumTypeLog Type => mType;

    /// <summary> Gets ProgramId.</summary>
    public string ProgramId => mProgramId;

    /// <summary> Gets ProgramName.</summary>
    public string ProgramName => mProgramName;

    /// <summary> Gets SchedulesId.</summary>
    public string SchedulesId => mSchedulesId;

    /// <summary> Gets SchedulesName.</summary>
    public string SchedulesName => mSchedulesName;

    /// <summary> Gets StartDateTimeString.</summary>
    public string StartDateTime => mStartDateTime;

    /// <summary> Gets StartDateTime.</summary>
    public DateTime StartDateTimeConverted => mStartDateTimeConverted;

    /// <summary> Gets Duree.</summary>
    public string Duree => mDuree;

    /// <summary> Gets Result.</summary>
    public EnumResultatLog Result => mResult;

    /// <summary> Gets LauncherId.</summary>
    public string LauncherId => mLauncherId;

    /// <summary> Gets LauncherName.</summary>
    public string LauncherName => mLauncherName;

    /// <summary> Gets SchedulesStartDateTime.</summary>
    public string SchedulesStartDateTime => mSchedulesStartDateTime;

    /// <summary> Gets EndDateTime.</summary>
    public DateTime EndDateTimeConverted => mEndDateTimeConverted;

    #endregion

    #region Champs publics

    /// <summary> Date</summary>
    [DataMember(Name = "Date")]
    public readonly string Date;

    /// <summary> Start Time</summary>
    [DataMember(Name = "StartTime")]
    public readonly string StartTime;

    /// <summary> End Time</summary>
    [DataMember(Name = "EndTime")]
    public readonly string EndTime;

    #endregion

    #region Champs privés

    /// <summary> Renvoi le nom d'objet</summary>
    [DataMember(Name = "ObjectName")]
    private readonly string mNomObjet;

    /// <summary> le type de batch</summary>
    [DataMember(Name = "LogType")]
    private readonly EnumTypeLog mType;

    /// <summary> L'Id du ProgrammeScheduler</summary>
    [DataMember(Name = "ProgramId")]
    private readonly string mProgramId;

    /// <summary> Le nom du ProgrammeScheduler</summary>
    [DataMember(Name = "ProgramName")]
    private readonly string mProgramName;

    /// <summary> L'Id du ScheduleScheduler</summary>
    [DataMember(Name = "ScheduleId")]
    private readonly string mSchedulesId;

    /// <summary> Le nom du ScheduleScheduler</summary>
    [DataMember(Name = "ScheduleName")]
    private readonly string mSchedulesName;

    /// <summary> La StartDateTime</summary>
    [DataMember(Name = "StartDateTime")]
    private readonly string mStartDateTime;

    /// <summary> La StartDateTimeSimpleConverti</summary>
    [DataMember(Name = "StartDateTimeConverted")]
    private readonly DateTime mStartDateTimeConverted;

    /// <summary> La Duree</summary>
    [DataMember(Name = "Duration")]
    private readonly string mDuree;

    /// <summary> La ResultatLog</summary>
    [DataMember(Name = "Result")]
    private readonly EnumResultatLog mResult;

    /// <summary> Le lancheurObject</summary>
    [DataMember(Name = "LauncherId")]
    private readonly string mLauncherId;

    /// <summary> Le lancheurObjectName</summary>
    [DataMember(Name = "LauncherName")]
    private readonly string mLauncherName;

    /// <summary> La SchedulesStartDateTime</summary>
    [DataMember(Name = "ScheduleStartDateTime")]
    private readonly string mSchedulesStartDateTime;

    /// <summary> La EndDateTime</summary>
    [DataMember(Name = "EndDateTimeConverted")]
    private readonly DateTime mEndDateTimeConverted;

    #endregion

    #region Conversion des dates

    /// <summary> Conversion des dates du journal</summary>
    private static partial class DateParser
    {
        /// <summary> La culture de conversion</summary>
        private static readonly CultureInfo Culture = CultureInfo.CreateSpecificCulture(StringResources.arw(-2049163726));

        /// <summary> La conversion mémoïsée</summary>
        private static readonly Func<(string, string), DateTime> MemoizedParse = MemoiseurHelper.Memoiser<(string, string), DateTime>(ParseDateTime);

        /// <summary> Le verrou</summary>
        private static readonly object SyncRoot = new();
    }

    #endregion
}
