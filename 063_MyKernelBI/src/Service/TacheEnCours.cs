/*
 * Describes a running task that DataContractSerializer reads and writes under the contract name
 * RunningTask, with English member names, so the wire names stay fixed while the French field
 * names stay in code. The constructor sets all values once, and read-only properties expose them.
 * ExceptionNotifier is the only value that can change later; it has no DataMember, so it is not
 * serialised. ToDebugString builds a one-line summary that leaves out empty or unset values, then
 * adds the token's own debug text on a new line.
 */
using System;
using System.Runtime.Serialization;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Service
{
    /// <summary>
    /// Changing the contract name or namespace changes the serialised form, so both ends of an
    /// exchange must agree on them.
    /// </summary>
    [DataContract(Name = "RunningTask", Namespace = "TelbeZa.DataContract")]
    public sealed class TacheEnCours
    {
        #region ChampsPrive

        [DataMember(Name = "Token")]
        private readonly Jeton _jeton;

        [DataMember(Name = "ScheduleId")]
        private readonly string _idProgrammation;

        [DataMember(Name = "TaskName")]
        private readonly string _nomTache;

        [DataMember(Name = "LaunchDate")]
        private readonly DateTime _dateLancement;

        [DataMember(Name = "TaskType")]
        private readonly EnumTypeTache _typeTache;

        [DataMember(Name = "Progress")]
        private readonly EnumEtatProgression _etatProgression;

        [DataMember(Name = "TaskId")]
        private readonly int _idTache;

        [DataMember(Name = "ItemId")]
        private readonly string _idItem;

        [DataMember(Name = "ProgramId")]
        private readonly string _programId;

        #endregion

        #region Constructeur

        public TacheEnCours(Jeton jeton, string idProgrammation, string nomTache, DateTime dateLancement,
            EnumTypeTache typeTache, EnumEtatProgression etatProgression, int idTache, string idItem, string programId)
        {
            _jeton = jeton;
            _idProgrammation = idProgrammation;
            _nomTache = nomTache;
            _dateLancement = dateLancement;
            _typeTache = typeTache;
            _etatProgression = etatProgression;
            _idTache = idTache;
            _idItem = idItem;
            _programId = programId;
        }
        #endregion

        #region Propriétés
        public Exception ExceptionNotifier { get; set; }

        public Jeton Jeton
        {
            get { return _jeton; }
        }

        public string IdProgrammation
        {
            get { return _idProgrammation; }
        }

        public string NomTache
        {
            get { return _nomTache; }
        }

        public DateTime DateLancement
        {
            get { return _dateLancement; }
        }

        public EnumTypeTache TypeTache
        {
            get { return _typeTache; }
        }

        public EnumEtatProgression EtatProgression
        {
            get { return _etatProgression; }
        }

        public int IdTache
        {
            get { return _idTache; }
        }

        public string IdItem
        {
            get { return _idItem; }
        }

        public string ProgramId
        {
            get { return _programId; }
        }
        #endregion

        #region Méthodes public

        public string ToDebugString()
        {
            // Each optional part adds a space, a translated label, "=" and the value. The output
            // therefore follows the order of these checks.
            string retour = ST.rs_Type + "=" + TypeTache;

            if (!string.IsNullOrEmpty(NomTache))
                retour += " " + ST.rs_NomTache + "=" + NomTache;

            // A task id of zero or below counts as unset and is left out.
            if (IdTache > 0)
                retour += " " + ST.rs_IdTache + "=" + IdTache;

            if (!string.IsNullOrEmpty(IdProgrammation))
                retour += " " + ST.rs_Programmation + "=" + IdProgrammation;

            // DateTime.MinValue, the default for the field, marks a launch date that was never
            // given. Any other date is printed in the current culture's short date and short time
            // formats.
            if (DateLancement != DateTime.MinValue)
                retour += " " + ST.rs_Lancement + "=" + DateLancement.ToShortDateString() + @" " +
                          DateLancement.ToShortTimeString();

            // The state is always printed, like the type, unlike the optional parts.
            retour += " " + ST.rs_Etat + "=" + EtatProgression;

            if (!string.IsNullOrEmpty(IdItem))
                retour += " " + ST.rs_IdItem + "=" + IdItem;

            if (!string.IsNullOrEmpty(ProgramId))
                retour += " " + ST.rs_IdProgram + "=" + ProgramId;

            // Jeton must not be null here, because its ToDebugString is called without a check.
            retour += Environment.NewLine + Jeton.ToDebugString();

            return retour;
        }
        #endregion
    }
}
