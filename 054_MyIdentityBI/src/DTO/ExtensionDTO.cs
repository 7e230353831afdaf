/*
 * Describes one extension bound to a licence: its product and licence keys, server and project
 * names, Inside publisher details, rental dates and state, version and options. The DataMember
 * attributes sit on the private fields, so the serializer reads and writes the fields directly and
 * never goes through the properties. The full constructor fills every field and derives
 * IdExtension once, through GetIdExtension, from the given id or from the product key and version.
 * The remaining properties are computed on each read: IsActif from ProLicenseId, IsLocationExpired
 * from the rental flag and licence state, EditeurValide from both, Inside from IsInside and
 * Produit from NomServeur.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyCore.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "Extension", Namespace = "TelbeZa.DataContract")]
    public sealed class ExtensionDTO : ILocatif
    {
        /// <summary>
        /// In code, only the constructor can set the readonly fields, while deserialization still
        /// fills them.
        /// </summary>
        [DataMember(Name = "id")]
        private readonly int _id;

        [DataMember(Name = "IdExtension")]
        private readonly string _idExtension;

        [DataMember(Name = "ProductKey")]
        private readonly string _cleProduit;

        [DataMember(Name = "LicenceKey")]
        private readonly string _cleLicence;

        [DataMember(Name = "Comment")]
        private readonly string _commentaire;

        [DataMember(Name = "Name")]
        private readonly string _nom;

        [DataMember(Name = "ServerName")]
        private readonly string _nomServeur;

        [DataMember(Name = "ProjectName")]
        private readonly string _nomProjet;

        [DataMember(Name = "LicenseId")]
        private readonly string _proLicenseId;

        [DataMember(Name = "IsInside")]
        private bool _isInside;

        [DataMember(Name = "InsideEditorKey")]
        private string _cleEditeurInside;

        [DataMember(Name = "InsideEditorName")]
        private readonly string _nomEditeurInside;

        [DataMember(Name = "IsRent")]
        private bool _isLocatif;

        [DataMember(Name = "EndRentDate")]
        private DateTime? _dateFinLocation;

        [DataMember(Name = "LastConnexionOK")]
        private DateTime? _dateDerniereConnexionOK;

        [DataMember(Name = "StartOfflineDate")]
        private DateTime? _dateDebutOffline;

        /// <summary>
        /// Read by IsLocationExpired; the full constructor sets it to Reussie unless a caller
        /// passes another state.
        /// </summary>
        [DataMember(Name = "LicenceState")]
        private EnumErreurLicenceLocatives _etatLicence;

        [DataMember(Name = "LicenceError")]
        private string _erreurLicence;

        [DataMember(Name = "Version")]
        private string _version;

        [DataMember(Name = "Options")]
        private List<EnumOptionExtension> _options;

        /// <summary>
        /// Leaves every field at its default: IdExtension, Options and the strings are null, so
        /// IsActif is false.
        /// </summary>
        public ExtensionDTO() { }

        public ExtensionDTO(int id, string idExtension, string cleProduit, string cleLicence, string commentaire
            , string nom, string nomServeur, string nomProjet, string proLicenseId
            , bool isInside, string cleEditeurInside, string nomEditeurInside, bool isLocatif
            , DateTime? dateFinLocation, DateTime? dateDerniereConnexionOK, DateTime? dateDebutOffline, string version
            , List<EnumOptionExtension> options
            , EnumErreurLicenceLocatives etatLicence = EnumErreurLicenceLocatives.Reussie)
        {
            _id = id;
            _cleProduit = cleProduit;
            _cleLicence = cleLicence;
            _commentaire = commentaire;
            Version = version;
            _nom = nom;
            _nomServeur = nomServeur;
            _nomProjet = nomProjet;
            _proLicenseId = proLicenseId;
            IsInside = isInside;
            CleEditeurInside = cleEditeurInside;
            _nomEditeurInside = nomEditeurInside;
            IsLocatif = isLocatif;
            DateFinLocation = dateFinLocation;
            DateDebutOffline = dateDebutOffline;
            DateDerniereConnexionOK = dateDerniereConnexionOK;
            EtatLicence = etatLicence;
            // ErreurLicence always starts as an empty string, not null, whatever etatLicence is.
            ErreurLicence = string.Empty;
            // The caller's list is stored by reference, so later changes to it show through
            // Options.
            Options = options;

            // Computed from the parameters, not the properties, so where it sits in the
            // constructor does not matter; a null idExtension falls back to the key and version.
            _idExtension = GetIdExtension(cleProduit, version, idExtension);
        }

        public int Id => _id;

        public string IdExtension => _idExtension;

        public string CleProduit => _cleProduit;

        public string CleLicence => _cleLicence;

        public string Commentaire => _commentaire;

        public string Nom => _nom;

        public string NomServeur => _nomServeur;

        public string NomProjet => _nomProjet;

        public string ProLicenseId => _proLicenseId;

        public bool IsInside { get => _isInside; set => _isInside = value; }

        /// <summary>
        /// Côté Inside de l'extension, comparé à celui des licences
        /// </summary>
        public EnumInside Inside => IsInside ? EnumInside.Inside : EnumInside.Non;

        public string CleEditeurInside { get => _cleEditeurInside; set => _cleEditeurInside = value; }

        public string NomEditeurInside => _nomEditeurInside;

        public bool IsLocatif { get => _isLocatif; set => _isLocatif = value; }

        public DateTime? DateFinLocation { get => _dateFinLocation; set => _dateFinLocation = value; }

        public DateTime? DateDerniereConnexionOK { get => _dateDerniereConnexionOK; set => _dateDerniereConnexionOK = value; }

        public DateTime? DateDebutOffline { get => _dateDebutOffline; set => _dateDebutOffline = value; }

        public EnumErreurLicenceLocatives EtatLicence { get => _etatLicence; set => _etatLicence = value; }

        public string ErreurLicence { get => _erreurLicence; set => _erreurLicence = value; }

        public string Version { get => _version; set => _version = value; }

        public List<EnumOptionExtension> Options { get => _options; set => _options = value; }

        /// <summary>
        /// True only when ProLicenseId holds at least one character; null and empty both count as
        /// inactive.
        /// </summary>
        public bool IsActif => !string.IsNullOrEmpty(ProLicenseId);

        /// <summary>The publisher's licence of the extension holds: active and not an expired rental.</summary>
        public bool EditeurValide => IsActif && !IsLocationExpired;

        /// <summary>The product that runs the extension: the server for an extension registered on a server (NomServeur).</summary>
        public MyIdentity.BI.MyEditeur.MyEnum.EnumProduit Produit => string.IsNullOrEmpty(NomServeur) ? default : MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server;

        /// <summary>
        /// A non-rental extension never counts as expired. A rental one does when IsIn matches its
        /// state against LocationTermined or OfflinePlus10Jours, and any other state leaves it
        /// unexpired.
        /// </summary>
        public bool IsLocationExpired => IsLocatif && _etatLicence.IsIn(EnumErreurLicenceLocatives.LocationTermined, EnumErreurLicenceLocatives.OfflinePlus10Jours);

        /// <summary>
        /// A non-null idExtension is returned as is, even when empty. A null cleProduit
        /// concatenates as nothing, so only the underscore and the version remain before the
        /// replacement.
        /// </summary>
        public static string GetIdExtension(string cleProduit, string version, string idExtension = null)
        {
            // Fallback joins key and version with an underscore, then shortens the prefix:
            // "Save_TelbeZa_X" with "2" gives "SR_X_2".
            return idExtension ?? (cleProduit + "_" + version).Remplacer("Save_TelbeZa_", "SR_");
        }
    }
}
