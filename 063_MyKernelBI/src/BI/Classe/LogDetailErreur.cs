/*
 * Carries one error report for a project element run as an immutable value, serialized by
 * DataContractSerializer under fixed member names. Eleven fields describe the failure itself:
 * versions, product, project and object names, date, time, row count, error texts and recipients.
 * Nine more describe the launch context: launcher, program and schedule details. One constructor
 * stores every value as given; the other takes all but date and time and stamps those two from the
 * local clock when it runs. Every field is a string and is only read back through its matching
 * getter.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Permet de décrire un log sur une erreur lors de l'exécution d'un élément du projet.
    /// </summary>
    [DataContract(Name = "ErrorLogDetail", Namespace = "TelbeZa.DataContract")]
    public readonly struct LogDetailErreur
    {
        #region Simple log

        /// <summary>
        /// Serialized output uses the DataMember names, not the field names, so renaming a field
        /// keeps the contract while editing a Name changes it.
        /// </summary>
        [DataMember(Name = "ServerVersion")]
        private readonly string _ServeurVersion;

        [DataMember(Name = "ClientVersion")]
        private readonly string _ClientVersion;

        [DataMember(Name = "Product")]
        private readonly string _Produit;

        [DataMember(Name = "ProjectName")]
        private readonly string _NomProjet;

        [DataMember(Name = "ObjectName")]
        private readonly string _NomObjet;

        [DataMember(Name = "Date")]
        private readonly string _Date;

        [DataMember(Name = "Time")]
        private readonly string _Time;

        /// <summary>
        /// Held as a string like every other field, so no numeric format is enforced for the row
        /// count.
        /// </summary>
        [DataMember(Name = "RecordCount")]
        private readonly string _NombreDeLigne;

        [DataMember(Name = "ErrorLabel")]
        private readonly string _LibelleErreur;

        [DataMember(Name = "Error")]
        private readonly string _Erreur;

        /// <summary>
        /// Declared after the error fields, yet both constructors take destinataires before erreur
        /// and libelleErreur.
        /// </summary>
        [DataMember(Name = "RecipientUsers")]
        private readonly string _Destinataires;
        #endregion

        #region Advanced log

        /// <summary>
        /// The launch context fields below are filled the same way by both constructors, straight
        /// from their arguments.
        /// </summary>
        [DataMember(Name = "StartDateTime")]
        private readonly string _StartDateTime;

        [DataMember(Name = "LauncherId")]
        private readonly string _LauncherId;

        [DataMember(Name = "LauncherName")]
        private readonly string _LauncherName;

        [DataMember(Name = "LauncherMachine")]
        private readonly string _LauncherMachine;

        [DataMember(Name = "ProgramId")]
        private readonly string _ProgramId;

        [DataMember(Name = "ProgramName")]
        private readonly string _ProgramName;

        [DataMember(Name = "SchedulesId")]
        private readonly string _SchedulesId;

        [DataMember(Name = "SchedulesName")]
        private readonly string _SchedulesName;

        [DataMember(Name = "Schedules_StartDateTime")]
        private readonly string _SchedulesStartDateTime;

        #endregion

        /// <summary>
        /// Constructeur complet.
        /// </summary>
        public LogDetailErreur(string serveurVersion,
            string clientVersion,
            string produit,
            string nomProjet,
            string nomObjet,
            string date,
            string time,
            string nombreDeLigne,
            string destinataires,
            string erreur,
            string libelleErreur,

            string startDateTime,
            string launcherId,
            string launcherName,
            string launcherMachine,
            string programId,
            string programName,
            string schedulesId,
            string schedulesName,
            string schedulesStartDateTime)
        {
            // All twenty parameters are strings, so arguments passed in the wrong order still
            // compile; callers must follow the parameter order, where destinataires, erreur and
            // libelleErreur precede the launch values.
            _ServeurVersion = serveurVersion;
            _ClientVersion = clientVersion;
            _Produit = produit;
            _NomProjet = nomProjet;
            _NomObjet = nomObjet;
            // Date and time are stored exactly as passed, with no format check.
            _Date = date;
            _Time = time;
            _NombreDeLigne = nombreDeLigne;
            _Destinataires = destinataires;
            _Erreur = erreur;
            _LibelleErreur = libelleErreur;

            _StartDateTime = startDateTime;
            _LauncherId = launcherId;
            _LauncherName = launcherName;
            _LauncherMachine = launcherMachine;
            _ProgramId = programId;
            _ProgramName = programName;
            _SchedulesId = schedulesId;
            _SchedulesName = schedulesName;
            _SchedulesStartDateTime = schedulesStartDateTime;
        }

        /// <summary>
        /// Constructeur qui génère le log pour avoir le temps du log.
        /// </summary>
        public LogDetailErreur(string serveurVersion,
            string clientVersion,
            string produit,
            string nomProjet,
            string nomObjet,
            string nombreDeLigne,
            string destinataires,
            string erreur,
            string libelleErreur,

            string startDateTime,
            string launcherId,
            string launcherName,
            string launcherMachine,
            string programId,
            string programName,
            string schedulesId,
            string schedulesName,
            string schedulesStartDateTime)
        {
            // With eighteen string parameters, this overload is chosen over the twenty-parameter
            // one by argument count alone.
            _ServeurVersion = serveurVersion;
            _ClientVersion = clientVersion;
            _Produit = produit;
            _NomProjet = nomProjet;
            _NomObjet = nomObjet;
            // The escaped slashes are written as a literal '/' rather than the culture's date
            // separator. For example, day 5 of month 3 gives "05/03/" followed by the four-digit
            // year.
            _Date = DateTime.Now.ToString(@"dd\/MM\/yyyy");
            // TimeOfDay is a TimeSpan, so hh is the hour from 00 to 23 and fractions of a second
            // are dropped; at 2:07:09.4 pm this yields "14:07:09".
            _Time = DateTime.Now.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
            _NombreDeLigne = nombreDeLigne;
            _Destinataires = destinataires;
            _Erreur = erreur;
            _LibelleErreur = libelleErreur;

            _StartDateTime = startDateTime;
            _LauncherId = launcherId;
            _LauncherName = launcherName;
            _LauncherMachine = launcherMachine;
            _ProgramId = programId;
            _ProgramName = programName;
            _SchedulesId = schedulesId;
            _SchedulesName = schedulesName;
            _SchedulesStartDateTime = schedulesStartDateTime;
        }

        #region Getters

        /// <summary>
        /// Each getter returns its field unchanged; on a default instance of the struct every one
        /// returns null.
        /// </summary>
        public string ServeurVersion => _ServeurVersion;

        public string ClientVersion => _ClientVersion;

        public string Produit => _Produit;

        public string NomProjet => _NomProjet;

        public string NomObjet => _NomObjet;

        public string Date => _Date;

        public string Time => _Time;

        public string NombreDeLigne => _NombreDeLigne;

        public string LibelleErreur => _LibelleErreur;

        public string Erreur => _Erreur;

        public string Destinataires => _Destinataires;

        /// <summary>
        /// The launch getters return the constructor arguments as given, with the same values under
        /// both overloads.
        /// </summary>
        public string StartDateTime => _StartDateTime;

        public string LauncherId => _LauncherId;

        public string LauncherName => _LauncherName;

        public string LauncherMachine => _LauncherMachine;

        public string ProgramId => _ProgramId;

        public string ProgramName => _ProgramName;

        public string SchedulesId => _SchedulesId;

        public string SchedulesName => _SchedulesName;

        public string SchedulesStartDateTime => _SchedulesStartDateTime;

        #endregion
    }
}
