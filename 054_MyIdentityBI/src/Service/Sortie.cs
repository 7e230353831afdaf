/*
 * Data contracts for licence-related results. Each type maps private fields to wire names through
 * DataMember, and the DataContract name and namespace, not the C# names, fix the serialized form.
 * The readonly structs take every value through a constructor, expose it read-only and copy
 * incoming lists into fresh ones. The sealed classes have a parameterless constructor and plain
 * get/set properties that are filled member by member. Most types carry an int error member next
 * to their data, and a member marked IsRequired = false may be absent from the input, which leaves
 * its field at the default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;

namespace MyIdentity.BI.Service
{
    /// <summary>
    /// Licence processing result: licence key, server serial number and name, an NFR flag, an
    /// edition number, assignment and liberation lists, an error code with details, and the
    /// secret_key member.
    /// </summary>
    [DataContract(Name = "SortieTraitementLicence", Namespace = "TelbeZa.DataContract")]
    public readonly struct SortieTraitementLicence
    {
        [DataMember(Name = "license_key")]
        private readonly string cleLicence;
        [DataMember(Name = "server_serial_number")]
        private readonly string numeroSeriesServeur;
        [DataMember(Name = "server_name")]
        private readonly string nomServeur;
        [DataMember(Name = "is_nfr")]
        private readonly bool isNFR;
        /// <summary>
        /// edition is a plain int here, whereas the account info types use int? for the same wire
        /// name.
        /// </summary>
        [DataMember(Name = "edition")]
        private readonly int edition;
        /// <summary>
        /// Assignments are SortieAttributionLicence items, and liberations are plain int ids.
        /// </summary>
        [DataMember(Name = "assignments", IsRequired = false)]
        private readonly List<SortieAttributionLicence> attributions;
        [DataMember(Name = "liberations", IsRequired = false)]
        private readonly List<int> liberations;
        /// <summary>
        /// error and detailsError are optional, so an absent error reads as 0.
        /// </summary>
        [DataMember(Name = "error", IsRequired = false)]
        private readonly int erreur;
        [DataMember(Name = "detailsError", IsRequired = false)]
        private readonly List<string> detailErreurs;
        [DataMember(Name = "secret_key")]
        private readonly string cleSecrete;

        /// <summary>
        /// Each list argument is copied into a new list, so the three lists are non-null when built
        /// here, and later changes to the caller's lists do not show. A null argument and an empty
        /// one both give an empty list.
        /// </summary>
        public SortieTraitementLicence(string cleLicence, string numeroSeriesServeur, string nomServeur, bool isNfr, int edition, List<SortieAttributionLicence> attributions, List<int> liberations, int erreur, List<string> detailErreurs, string cleSecrete)
        {
            this.cleLicence = cleLicence;
            this.numeroSeriesServeur = numeroSeriesServeur;
            this.nomServeur = nomServeur;
            isNFR = isNfr;
            this.edition = edition;
            this.attributions = new List<SortieAttributionLicence>();
            if (attributions != null && attributions.Count > 0)
            {
                this.attributions.AddRange(attributions);
            }
            this.liberations = new List<int>();
            if (liberations != null && liberations.Count > 0)
            {
                this.liberations.AddRange(liberations);
            }
            this.erreur = erreur;
            this.detailErreurs = new List<string>();
            if (detailErreurs != null && detailErreurs.Count > 0)
            {
                this.detailErreurs.AddRange(detailErreurs);
            }
            this.cleSecrete = cleSecrete;
        }

        public string CleLicence => cleLicence;
        public string NumeroSeriesServeur => numeroSeriesServeur;
        public string NomServeur => nomServeur;
        public bool IsNFR => isNFR;
        public int Edition => edition;
        /// <summary>
        /// These getters return the stored lists themselves, so adding to them changes this value
        /// even though the struct is readonly. In default(SortieTraitementLicence) all three lists
        /// are null.
        /// </summary>
        public List<SortieAttributionLicence> Attribution => attributions;
        public List<int> Liberation => liberations;
        public int Erreur => erreur;
        public List<string> DetailErreur => detailErreurs;
        public string CleSecrete => cleSecrete;
    }
    /// <summary>
    /// Serialized under the contract name SortieActivateConnectors, so the C# class name does not
    /// appear in the data. It holds one connector name and an error code.
    /// </summary>
    [DataContract(Name = "SortieActivateConnectors", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieVerifCleProduitExtensions
    {
        [DataMember(Name = "connector_name", IsRequired = false)]
        private string nomExtension;
        [DataMember(Name = "error", IsRequired = false)]
        private int erreur;

        /// <summary>
        /// Needed for building an instance empty and then filling it through the setters.
        /// </summary>
        public SortieVerifCleProduitExtensions() { }

        public string NomExtension
        {
            get { return nomExtension; }
            set { nomExtension = value; }
        }
        public int Erreur
        {
            get { return erreur; }
            set { erreur = value; }
        }
    }
    /// <summary>
    /// Contract name SortieDesactivateConnectors. The connectors member maps to LicencesId, a
    /// string list that stays null when the member is absent.
    /// </summary>
    [DataContract(Name = "SortieDesactivateConnectors", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieDesactivateExtensions
    {
        /// <summary>
        /// succes and error are both ints that this type only stores.
        /// </summary>
        [DataMember(Name = "succes", IsRequired = false)]
        private int succes;
        [DataMember(Name = "error", IsRequired = false)]
        private int erreur;
        [DataMember(Name = "connectors", IsRequired = false)]
        private List<string> licencesId;

        public SortieDesactivateExtensions() { }

        public int Succes
        {
            get { return succes; }
            set { succes = value; }
        }
        public int Erreur
        {
            get { return erreur; }
            set { erreur = value; }
        }
        public List<string> LicencesId
        {
            get { return licencesId; }
            set { licencesId = value; }
        }
    }
    /// <summary>
    /// One connector licence entry under the contract name SortieConnector, with every member
    /// optional. The wire names are English while the properties keep French names, for example
    /// is_locative feeds IsLocatif.
    /// </summary>
    [DataContract(Name = "SortieConnector", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieExtension
    {
        [DataMember(Name = "license_key", IsRequired = false)]
        private string cleLicence;
        [DataMember(Name = "product_key", IsRequired = false)]
        private string cleProduit;
        [DataMember(Name = "license_id", IsRequired = false)]
        private string licenceId;
        [DataMember(Name = "name", IsRequired = false)]
        private string nom;
        [DataMember(Name = "is_locative", IsRequired = false)]
        private bool isLocatif;
        /// <summary>
        /// The end date stays a string and nothing here parses it, so callers do any parsing and
        /// must allow for an empty or absent value.
        /// </summary>
        [DataMember(Name = "end_rent_date", IsRequired = false)]
        private string dateFinLocation;
        [DataMember(Name = "is_inside", IsRequired = false)]
        private bool isInside;
        [DataMember(Name = "inside_editor_key", IsRequired = false)]
        private string cleEditeurInside;
        [DataMember(Name = "inside_editor_name", IsRequired = false)]
        private string nomEditeurInside;
        /// <summary>
        /// Options are int codes kept as they arrive, and a missing member leaves the list null.
        /// </summary>
        [DataMember(Name = "options", IsRequired = false)]
        private List<int> options;

        public SortieExtension() { }

        public string CleLicence
        {
            get { return cleLicence; }
            set { cleLicence = value; }
        }
        public string CleProduit
        {
            get { return cleProduit; }
            set { cleProduit = value; }
        }
        public string LicenceId
        {
            get { return licenceId; }
            set { licenceId = value; }
        }
        public string Nom
        {
            get { return nom; }
            set { nom = value; }
        }
        public bool IsLocatif
        {
            get { return isLocatif; }
            set { isLocatif = value; }
        }
        public string DateFinLocation
        {
            get { return dateFinLocation; }
            set { dateFinLocation = value; }
        }
        public bool IsInside
        {
            get { return isInside; }
            set { isInside = value; }
        }
        public string CleEditeurInside
        {
            get { return cleEditeurInside; }
            set { cleEditeurInside = value; }
        }
        public string NomEditeurInside
        {
            get { return nomEditeurInside; }
            set { nomEditeurInside = value; }
        }
        public List<int> Options
        {
            get { return options; }
            set { options = value; }
        }

    }
    /// <summary>
    /// Holds an end date as a string and a connector options list, the same shapes as end_rent_date
    /// and options in SortieExtension.
    /// </summary>
    [DataContract(Name = "SortieGetEndRentDate", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieGetEndRentDate
    {
        [DataMember(Name = "end_rent_date", IsRequired = false)]
        private string date;
        [DataMember(Name = "connector_options", IsRequired = false)]
        private List<int> extensionOptions;

        public SortieGetEndRentDate() { }

        public string Date
        {
            get { return date; }
            set { date = value; }
        }
        public List<int> ExtensionOptions
        {
            get { return extensionOptions; }
            set { extensionOptions = value; }
        }
    }
    /// <summary>
    /// Read-only account result. edition is int?, so a missing or null value stays distinct from 0,
    /// while erreur reads 0 when absent.
    /// </summary>
    [DataContract(Name = "SortieGetAccountInfo", Namespace = "TelbeZa.DataContract")]
    public readonly struct SortieGetAccountInfo
    {
        [DataMember(Name = "license_key", IsRequired = false)]
        private readonly string cleLicence;
        [DataMember(Name = "account_name", IsRequired = false)]
        private readonly string nomCompte;
        [DataMember(Name = "edition", IsRequired = false)]
        private readonly int? edition;
        [DataMember(Name = "error", IsRequired = false)]
        private readonly int erreur;
        [DataMember(Name = "licenses", IsRequired = false)]
        private readonly List<LicenceInfo> licences;


        /// <summary>
        /// Copies licences into a new list, so Licences is non-null when built here, and a null or
        /// empty argument gives an empty list.
        /// </summary>
        public SortieGetAccountInfo(string cleLicence, string nomCompte, int? edition, int erreur, List<LicenceInfo> licences)
        {
            this.cleLicence = cleLicence;
            this.nomCompte = nomCompte;
            this.edition = edition;
            this.erreur = erreur;
            this.licences = new List<LicenceInfo>();
            if (licences != null && licences.Count > 0)
            {
                // Licences returns the field set two lines above, so this fills the new list and
                // never the caller's.
                Licences.AddRange(licences);
            }
        }

        public string CleLicence => cleLicence;
        public string NomCompte => nomCompte;
        public int? Edition => edition;
        public int Erreur => erreur;
        public List<LicenceInfo> Licences => licences;
    }
    /// <summary>
    /// Settable variant of the account info that carries an int count under count_licenses, exposed
    /// as NombreLicensesDispo, in place of the licenses list.
    /// </summary>
    [DataContract(Name = "SortieGetAccountInfoV2", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieGetAccountInfoV2
    {
        [DataMember(Name = "license_key", IsRequired = false)]
        private string cleLicence;
        [DataMember(Name = "account_name", IsRequired = false)]
        private string nomCompte;
        [DataMember(Name = "edition", IsRequired = false)]
        private int? edition;
        [DataMember(Name = "count_licenses", IsRequired = false)]
        private int nbLicensesDispo;
        [DataMember(Name = "error", IsRequired = false)]
        private int erreur;

        public SortieGetAccountInfoV2() { }

        public string CleLicence
        {
            get { return cleLicence; }
            set { cleLicence = value; }
        }
        public string NomCompte
        {
            get { return nomCompte; }
            set { nomCompte = value; }
        }
        public int? Edition
        {
            get { return edition; }
            set { edition = value; }
        }
        public int NombreLicensesDispo
        {
            get { return nbLicensesDispo; }
            set { nbLicensesDispo = value; }
        }
        public int Erreur
        {
            get { return erreur; }
            set { erreur = value; }
        }
    }

    /// <summary>
    /// Immutable record of one licence id with its is_locative flag and EnumLicence type, where no
    /// member sets IsRequired.
    /// </summary>
    [DataContract(Name = "SortieLiberationLicence", Namespace = "TelbeZa.DataContract")]
    public readonly struct SortieLiberationLicence
    {
        [DataMember(Name = "license_id")]
        private readonly int licenceId;
        [DataMember(Name = "is_locative")]
        private readonly bool isLocatif;
        /// <summary>
        /// The enum is written by member name, so renaming a member of EnumLicence changes the
        /// data.
        /// </summary>
        [DataMember(Name = "type")]
        private readonly EnumLicence type;

        public SortieLiberationLicence(int licenceId, bool isLocatif, EnumLicence type)
        {
            this.licenceId = licenceId;
            this.isLocatif = isLocatif;
            this.type = type;
        }

        public int LicenceId => licenceId;
        public bool IsLocatif => isLocatif;
        public EnumLicence Type => type;
    }
    /// <summary>
    /// Licence version update result, with the version as a string and error_licenses_ids as a
    /// string list exposed as ErreurLicensesId.
    /// </summary>
    [DataContract(Name = "SortieUpdateLicensesVersion", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieUpdateLicensesVersion
    {
        [DataMember(Name = "version", IsRequired = false)]
        private string version;
        /// <summary>
        /// The fields use English names, but the properties are NumeroSeriesServeur and NomServeur,
        /// matching SortieTraitementLicence for the same wire names.
        /// </summary>
        [DataMember(Name = "server_serial_number", IsRequired = false)]
        private string serverSerialNumber;
        [DataMember(Name = "server_name", IsRequired = false)]
        private string serverName;
        [DataMember(Name = "error", IsRequired = false)]
        private int erreur;
        [DataMember(Name = "error_licenses_ids", IsRequired = false)]
        private List<string> licensesId;

        public SortieUpdateLicensesVersion() { }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string NumeroSeriesServeur
        {
            get { return serverSerialNumber; }
            set { serverSerialNumber = value; }
        }

        public string NomServeur
        {
            get { return serverName; }
            set { serverName = value; }
        }
        public int Erreur
        {
            get { return erreur; }
            set { erreur = value; }
        }
        public List<string> ErreurLicensesId
        {
            get { return licensesId; }
            set { licensesId = value; }
        }

    }
}
