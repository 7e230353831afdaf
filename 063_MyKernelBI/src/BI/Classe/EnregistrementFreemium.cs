using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Enregistrement Freemium serialized in preference.
    /// </summary>
    [ClasseAutomatized(Cle = "FreemiumAuth")]
    public sealed class EnregistrementFreemium : ICopyable
    {
        // The restricted features that the Builder names when it warns of the limits of its free edition.
        public const string FREEMIUM_DIFFUSION = "Diffusion";
        public const string FREEMIUM_COPIER_POWERPOINT = "CopierPowerPoint";
        public const string FREEMIUM_COPIER_WORD = "CopierWord";
        public const string FREEMIUM_ACTUALISER_SOURCE = "ActualiserSource";
        public const string FREEMIUM_SOURCE_PROJET = Constante.FREEMIUM_MYSYSTEM;
        public const string FREEMIUM_SOURCE_WEBSERVICE = Constante.FREEMIUM_WEBSERVICES;

        #region Propriétés
        /// <summary>
        /// Gets or sets the code freemium.
        /// </summary>
        /// <value>The code freemium.</value>
        [ProprieteAutomatized(Cle = "CodeFreemium", ValeurParDefaut = null)]
        public string CodeFreemium { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        [ProprieteAutomatized(Cle = "Version", ValeurParDefaut = null)]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the machine.
        /// </summary>
        /// <value>The machine.</value>
        [ProprieteAutomatized(Cle = "Machine", ValeurParDefaut = null)]
        public string Machine { get; set; }

        /// <summary>
        /// Gets or sets the session.
        /// </summary>
        /// <value>The session.</value>
        [ProprieteAutomatized(Cle = "Session", ValeurParDefaut = null)]
        public string Session { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsFormulaireEnvoyed.
        /// Les informations nécessaires ont été envoyées vers le serveur Freemium.
        /// </summary>
        /// <value><c>true</c> if this instance is formulaire envoyed; otherwise, <c>false</c>.</value>
        [ProprieteAutomatized(Cle = "FormSent", ValeurParDefaut = false)]
        public bool IsFormulaireEnvoyed { get; set; }

        /// <summary>
        /// Gets or sets the prenom.
        /// </summary>
        /// <value>The prenom.</value>
        [ProprieteAutomatized(Cle = "FirstName", ValeurParDefaut = null)]
        public string Prenom { get; set; }

        /// <summary>
        /// Gets or sets the nom.
        /// </summary>
        /// <value>The nom.</value>
        [ProprieteAutomatized(Cle = "LastName", ValeurParDefaut = null)]
        public string Nom { get; set; }

        /// <summary>
        /// Gets or sets the civilite.
        /// </summary>
        /// <value>The civilite.</value>
        [ProprieteAutomatized(Cle = "Gender", ValeurParDefaut = EnumCivilite.Monsieur)]
        public EnumCivilite Civilite { get; set; }

        /// <summary>
        /// Gets or sets the tel.
        /// </summary>
        /// <value>The tel.</value>
        [ProprieteAutomatized(Cle = "Tel", ValeurParDefaut = null)]
        public string Tel { get; set; }

        /// <summary>
        /// Gets or sets the mail.
        /// </summary>
        /// <value>The mail.</value>
        [ProprieteAutomatized(Cle = "Mail", ValeurParDefaut = null)]
        public string Mail { get; set; }

        /// <summary>
        /// Gets or sets the name of the nom societe.
        /// </summary>
        /// <value>The name of the nom societe.</value>
        [ProprieteAutomatized(Cle = "Society", ValeurParDefaut = null)]
        public string NomSociete { get; set; }

        /// <summary>
        /// Gets or sets the distributeur.
        /// </summary>
        /// <value>The distributeur.</value>
        [ProprieteAutomatized(Cle = "Distributor", ValeurParDefaut = null)]
        public string Distributeur { get; set; }

        /// <summary>
        /// Gets or sets the identifier distributeur.
        /// </summary>
        /// <value>The identifier distributeur.</value>
        [ProprieteAutomatized(Cle = "DistributorId", ValeurParDefaut = null)]
        public string IdDistributeur { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EnregistrementFreemium"/> class.
        /// </summary>
        public EnregistrementFreemium() => Init();

        /// <summary>
        /// Vérifiy if version, machine, and user is granted.
        /// Return false if needed.
        /// </summary>
        /// <returns>False if not granted.</returns>
        public bool IsCodeOK()
        {
            // An empty or missing code means no registration, before any environment comparison is
            // made.
            if (string.IsNullOrEmpty(CodeFreemium))
                return false;
            // The registration is bound to this machine; the name comparison ignores case, so
            // "PC01" and "pc01" match.
            if (!string.Equals(Machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return false;
            // The stored session must equal the current Windows user name, again compared without
            // regard to case.
            if (!string.Equals(Session, Environment.UserName, StringComparison.OrdinalIgnoreCase))
                return false;
            // Only the major version is compared, so a code saved under version 5 stays valid for
            // 5.2 but not for 6.0.
            if (!string.Equals(Version, Editeur.Version.Major.ToString(), StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }

        /// <inheritdoc cref="ICopyable.CreerInstance"/>
        public ICopyable CreerInstance() => new EnregistrementFreemium();

        /// <inheritdoc cref="IEnregistrable.Charger"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first means any key absent from the stored group keeps its null or false
            // default.
            Init();
            RetourAvecListErreur retour = new();

            // String fields default to null here, unlike EmailInformation which uses empty
            // strings; IsCodeOK treats null and empty alike for the code.
            CodeFreemium = groupe.GetProprieteAndRemove("CodeFreemium", defaut: (string)null);
            Version = groupe.GetProprieteAndRemove("Version", defaut: (string)null);
            Machine = groupe.GetProprieteAndRemove("Machine", defaut: (string)null);
            Session = groupe.GetProprieteAndRemove("Session", defaut: (string)null);
            IsFormulaireEnvoyed = groupe.GetProprieteAndRemove("FormSent", defaut: false);
            Prenom = groupe.GetProprieteAndRemove("FirstName", defaut: (string)null);
            Nom = groupe.GetProprieteAndRemove("LastName", defaut: (string)null);
            // Civilite falls back to Monsieur when the Gender key is missing, matching Init and
            // the attribute.
            Civilite = groupe.GetProprieteAndRemove("Gender", defaut: EnumCivilite.Monsieur);
            Tel = groupe.GetProprieteAndRemove("Tel", defaut: (string)null);
            Mail = groupe.GetProprieteAndRemove("Mail", defaut: (string)null);
            NomSociete = groupe.GetProprieteAndRemove("Society", defaut: (string)null);
            Distributeur = groupe.GetProprieteAndRemove("Distributor", defaut: (string)null);
            IdDistributeur = groupe.GetProprieteAndRemove("DistributorId", defaut: (string)null);

            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Cle"/>
        public string Cle => "FreemiumAuth";

        /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Key names and defaults must match Charger exactly, since both sides read and write
            // the same group.
            groupe.AjouterValeur(CodeFreemium, "CodeFreemium", defaut: (string)null);
            groupe.AjouterValeur(Version, "Version", defaut: (string)null);
            groupe.AjouterValeur(Machine, "Machine", defaut: (string)null);
            groupe.AjouterValeur(Session, "Session", defaut: (string)null);
            groupe.AjouterValeur(IsFormulaireEnvoyed, "FormSent", defaut: false);
            groupe.AjouterValeur(Prenom, "FirstName", defaut: (string)null);
            groupe.AjouterValeur(Nom, "LastName", defaut: (string)null);
            groupe.AjouterValeur(Civilite, "Gender", defaut: EnumCivilite.Monsieur);
            groupe.AjouterValeur(Tel, "Tel", defaut: (string)null);
            groupe.AjouterValeur(Mail, "Mail", defaut: (string)null);
            groupe.AjouterValeur(NomSociete, "Society", defaut: (string)null);
            groupe.AjouterValeur(Distributeur, "Distributor", defaut: (string)null);
            groupe.AjouterValeur(IdDistributeur, "DistributorId", defaut: (string)null);
        }

        /// <inheritdoc cref="ICopyable.Copy(ICopyable, CopyArgs)"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Copy requires a source of the same type; anything else raises an InterneException.
            EnregistrementFreemium source = elementACopier as EnregistrementFreemium ?? throw new InterneException("Impossible de copier le type " + elementACopier.GetType() + " car il n'est pas compatible avec le type " + GetType());

            CodeFreemium = source.CodeFreemium;
            Version = source.Version;
            Machine = source.Machine;
            Session = source.Session;
            IsFormulaireEnvoyed = source.IsFormulaireEnvoyed;
            Prenom = source.Prenom;
            Nom = source.Nom;
            Civilite = source.Civilite;
            Tel = source.Tel;
            Mail = source.Mail;
            NomSociete = source.NomSociete;
            Distributeur = source.Distributeur;
            IdDistributeur = source.IdDistributeur;
        }

        /// <summary>
        /// Defaults here must agree with each ValeurParDefaut and with the defaults passed in
        /// Charger and Enregistrer.
        /// </summary>
        private void Init()
        {
            CodeFreemium = null;
            Version = null;
            Machine = null;
            Session = null;
            IsFormulaireEnvoyed = false;
            Prenom = null;
            Nom = null;
            Civilite = EnumCivilite.Monsieur;
            Tel = null;
            Mail = null;
            NomSociete = null;
            Distributeur = null;
            IdDistributeur = null;
        }
    }
}
