/*
 * Holds one licence as the authentication side sees it: its id, activation and rental dates,
 * rights type and Inside settings, plus a state and error slot that are filled in after
 * construction. The class is a data contract, so DataContractSerializer writes only the fields
 * marked DataMember. When reading, the serializer fills those fields directly without running the
 * constructor, and that includes the readonly ones. Options, IdUser, IdGroup, IsCheck and
 * EtatDevis have no DataMember, so they live in memory only and come back as null, 0 or false
 * after a round trip.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Interface;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "AuthLicenceDTO")]
    public sealed partial class AuthLicenceDTO : ILocatif, IAuthLicencePermissions
    {
        /// <summary>
        /// These public constants hold the serialized member names; the DataMember attributes below
        /// take their names from them, and since they are public, other code can use the same
        /// strings.
        /// </summary>
        public const string ID = "Id";
        public const string ID_LICENCE = "IdLicence";
        public const string ACTIVATE_DATE = "ActivateDate";
        public const string IS_RENT = "IsRent";
        public const string END_RENT_DATE = "EndRentDate";
        public const string LAST_CONNEXION_OK = "LastConnexionOK";
        public const string START_OFFLINE_DATE = "StartOfflineDate";
        public const string USER_RIGHTS = "UserRights";
        public const string INSIDE = "Inside";
        public const string INSIDE_EDITOR_KEY = "InsideEditorKey";
        public const string INSIDE_EDITOR_NAME = "InsideEditorName";

        [DataMember(Name = AuthLicenceDTO.ID)]
        private readonly int _Id;
        [DataMember(Name = AuthLicenceDTO.ID_LICENCE)]
        private readonly string _IdLicence;
        [DataMember(Name = AuthLicenceDTO.ACTIVATE_DATE)]
        private readonly DateTime? _DateActivation;
        [DataMember(Name = AuthLicenceDTO.IS_RENT)]
        private readonly bool _IsLocatif;
        [DataMember(Name = AuthLicenceDTO.END_RENT_DATE)]
        private DateTime? _DateFinLocation;
        [DataMember(Name = AuthLicenceDTO.LAST_CONNEXION_OK)]
        private DateTime? _DateDerniereConnexionOK;
        [DataMember(Name = AuthLicenceDTO.START_OFFLINE_DATE)]
        private DateTime? _DateDebutOffline;
        [DataMember(Name = AuthLicenceDTO.USER_RIGHTS)]
        private readonly EnumLicence _Type;
        [DataMember(Name = AuthLicenceDTO.INSIDE)]
        private readonly EnumInside _Inside;
        [DataMember(Name = AuthLicenceDTO.INSIDE_EDITOR_KEY)]
        private readonly string _CleEditeurInside;
        [DataMember(Name = AuthLicenceDTO.INSIDE_EDITOR_NAME)]
        private readonly string _NomEditeurInside;
        /// <summary>
        /// LicenceState and LicenceError use literal names rather than constants. The constructor
        /// sets neither one, so EtatLicence starts at the enum's zero value and ErreurLicence at
        /// null until a caller assigns them.
        /// </summary>
        [DataMember(Name = "LicenceState")]
        private EnumErreurLicenceLocatives _EtatLicence;
        [DataMember(Name = "LicenceError")]
        private string _ErreurLicence;
        /// <summary>
        /// This field has no DataMember, so it is never serialized; it stays null until the Options
        /// setter is called.
        /// </summary>
        private List<EnumOptionExtension> _Options;

        public AuthLicenceDTO(int id, string idLicence, DateTime? dateActivation, bool isLocatif, DateTime? dateFinLocation
            , DateTime? dateDerniereConnexionOK, DateTime? dateDebutOffline, EnumLicence type, EnumInside inside
            , string cleEditeurInside, string nomEditeurInside)
        {
            this._Id = id;
            this._IdLicence = idLicence;
            this._DateActivation = dateActivation;
            this._IsLocatif = isLocatif;
            // The three dates go through their setters, which only store the value, so the effect
            // is the same as assigning the fields. Unlike the readonly fields, these three can
            // still be changed after construction.
            this.DateFinLocation = dateFinLocation;
            this.DateDerniereConnexionOK = dateDerniereConnexionOK;
            this.DateDebutOffline = dateDebutOffline;
            this._Type = type;
            this._Inside = inside;
            this._CleEditeurInside = cleEditeurInside;
            this._NomEditeurInside = nomEditeurInside;
        }

        /// <summary>The user and the licence group that a licence activation links or unlinks (057 SQLiteLicenceHelper.ActivateLicenceAsync).</summary>
        public int IdUser { get; set; }
        public int IdGroup { get; set; }
        public bool IsCheck { get; set; }
        public int Id { get { return this._Id; } }
        public string IdLicence { get { return this._IdLicence; } }
        public DateTime? DateActivation { get { return this._DateActivation; } }
        public bool IsLocatif { get { return this._IsLocatif; } }
        public DateTime? DateFinLocation { get { return this._DateFinLocation; } set { this._DateFinLocation = value; } }
        public DateTime? DateDerniereConnexionOK { get { return this._DateDerniereConnexionOK; } set { this._DateDerniereConnexionOK = value; } }
        public DateTime? DateDebutOffline { get { return this._DateDebutOffline; } set { this._DateDebutOffline = value; } }
        public EnumLicence Type { get { return this._Type; } }
        public EnumInside Inside { get { return this._Inside; } }
        public string CleEditeurInside { get { return this._CleEditeurInside; } }
        public string NomEditeurInside { get { return this._NomEditeurInside; } }

        public EnumErreurLicenceLocatives EtatLicence { get { return this._EtatLicence; } set { this._EtatLicence = value; } }
        public string ErreurLicence { get { return this._ErreurLicence; } set { this._ErreurLicence = value; } }
        public List<EnumOptionExtension> Options { get { return this._Options; } set { this._Options = value; } }
        public EnumEtatDevis EtatDevis { get; set; }
        /// <summary>
        /// This is computed on each read from Inside: every value except EnumInside.Non counts as
        /// true, and it is not serialized.
        /// </summary>
        public bool IsRapportsInside => Inside != EnumInside.Non;

        /// <summary>
        /// Returns the same string as IdLicence, including when that is null.
        /// </summary>
        public string ProLicenseId => this.IdLicence;
    }
}
