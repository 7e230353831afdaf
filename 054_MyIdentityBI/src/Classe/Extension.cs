/*
 * Holds one licensed extension: its identity and keys, descriptive fields, inside-publisher data,
 * rental dates, options and three computed flags. Only same-assembly code can set the identity and
 * keys, through internal setters that ExtensionHelper.FabriquerFromDTO calls; everything else goes
 * through public setters. The computed flags are evaluated on each read. IsActif depends on
 * ProLicenseId, and the two rental flags compare DateFinLocation with today's date.
 */
using MyIdentity.BI.DTO;
using System;
using System.Collections.Generic;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.Classe
{
    public sealed class Extension
    {
        private int _vid;
        private string _cleProduit;
        private string _cleLicence;
        private string _commentaire;
        private string _version;
        private string _nom;
        private string _nomServeur;
        private string _nomProjet;
        private string _proLicenseId;
        private bool _isInside;
        private string _cleEditeurInside;
        private string _nomEditeurInside;
        private bool _isLocatif;
        /// <summary>
        /// Null means no end date; the rental flags then evaluate to false, because a lifted
        /// comparison with a null DateTime? is false.
        /// </summary>
        private DateTime? _dateFinLocation;
        private DateTime? _dateDerniereConnexionOK;
        private DateTime? _dateDebutOffline;
        /// <summary>
        /// No initializer, so Options is null until it is assigned.
        /// </summary>
        private List<EnumOptionExtension> _options;

        public int Id
        {
            get { return _vid; }
        }

        /// <summary>
        /// Internal, so only this assembly (for example ExtensionHelper.FabriquerFromDTO) can
        /// assign the identity; outside callers can only read Id.
        /// </summary>
        internal void SetId(int id)
        {
            _vid = id;
        }

        public string CleProduit
        {
            get { return _cleProduit; }
        }

        internal void SetProductKey(string cleProduit)
        {
            _cleProduit = cleProduit;
        }

        public string CleLicence
        {
            get { return _cleLicence; }
        }

        internal void SetLicenceKey(string cleLicence)
        {
            _cleLicence = cleLicence;
        }

        public string Commentaire
        {
            get { return _commentaire; }
            set { _commentaire = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        public string NomServeur
        {
            get { return _nomServeur; }
            set { _nomServeur = value; }
        }

        public string NomProjet
        {
            get { return _nomProjet; }
            set { _nomProjet = value; }
        }

        public string ProLicenseId
        {
            get { return _proLicenseId; }
            set { _proLicenseId = value; }
        }

        public bool IsInside
        {
            get { return _isInside; }
            set { _isInside = value; }
        }

        public string CleEditeurInside
        {
            get { return _cleEditeurInside; }
            set { _cleEditeurInside = value; }
        }

        public string NomEditeurInside
        {
            get { return _nomEditeurInside; }
            set { _nomEditeurInside = value; }
        }

        public bool IsLocatif
        {
            get { return _isLocatif; }
            set { _isLocatif = value; }
        }

        public DateTime? DateFinLocation
        {
            get { return _dateFinLocation; }
            set { _dateFinLocation = value; }
        }

        public DateTime? DateDerniereConnexionOK
        {
            get { return _dateDerniereConnexionOK; }
            set { _dateDerniereConnexionOK = value; }
        }

        public DateTime? DateDebutOffline
        {
            get { return _dateDebutOffline; }
            set { _dateDebutOffline = value; }
        }

        public List<EnumOptionExtension> Options
        {
            get { return _options; }
            set { _options = value; }
        }

        /// <summary>
        /// True as soon as ProLicenseId is non-null and non-empty; rental state plays no part, so
        /// an expired rental can still report active.
        /// </summary>
        public bool IsActif
        {
            // <summary>
            // Indique si le serveur de propriétés est actif (i.e. a réellement l'extension)
            // </summary>
            get { return !string.IsNullOrEmpty(ProLicenseId); }
        }

        /// <summary>
        /// Both bounds are strict and measured from midnight today. With today the 10th, an end on
        /// the 12th gives true, while an end at midnight on the 10th or on the 17th (today + 7)
        /// gives false. A null date gives false, and IsLocatif is not checked.
        /// </summary>
        public Boolean IsLocationMoins7Jours
        {
            get { return DateFinLocation > DateTime.Today && DateFinLocation < DateTime.Today.AddDays(7); }
        }

        public Boolean IsLocationExpired
        {
            get
            {
                // A non-rental extension never counts as expired, whatever its end date.
                if (IsLocatif)
                {
                    // Strictly before midnight today: an end date of today is not yet expired, and
                    // a null date gives false.
                    return DateFinLocation < DateTime.Today;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
