using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.Classe;

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Base Class for users
    /// </summary>
    [ClasseAutomatized(HasPostCharger = true, HasPostEnregistrer = true, InitialiserAuCharger = false)]
    public abstract partial class UtilisateurBase : IEnregistrable, IIdentifiableModifiable, ICopyable
    {
        #region Constructeur
        /// <summary>
        /// Constructor for persistance.
        /// </summary>
        protected UtilisateurBase()
        {
            // Initialiser runs first for every constructor path, so the lists, attributes and
            // filter exist before the chained constructors add to them.
            Initialiser();
        }

        /// <summary>
        /// Constructor from the end user.
        /// </summary>
        protected UtilisateurBase(IFournisseurModele generateurIdentifiantModele, IGenerateurIdentifiant<UtilisateurBase> generateurIdentifiantUtilisateur) : this()
        {
            this._GenerateurIdentifiantModele = generateurIdentifiantModele;
            this.userIdGenerator = generateurIdentifiantUtilisateur;

            // Only the end-user constructor generates a fresh identifier. The persistence
            // constructor leaves localIdentifiant null until Charger sets it or generates one.
            GenerateurIdentifiant.GenererEtModifierId(userIdGenerator, this, true, string.Empty);

            // Initialiser already created this list. This replaces it with a new empty one.
            this.Autorisations = new List<Autorisation<Modele>>();
            this.IsGray = false;
        }

        /// <summary>
        /// Constructeur utilisé lorsque l'on créer un utilisateur lorsqu'il provient de GRAY.
        /// </summary>
        /// <param name="utilisateurGray"></param>
        /// <param name="generateurIdentifiantModele"></param>
        /// <param name="generateurIdentifiantUtilisateur"></param>
        protected UtilisateurBase(UtilisateurGrayBase utilisateurGray, IFournisseurModele generateurIdentifiantModele, IGenerateurIdentifiant<UtilisateurBase> generateurIdentifiantUtilisateur) : this()
        {
            _UtilisateurGray = utilisateurGray;

            this._GenerateurIdentifiantModele = generateurIdentifiantModele;
            this.userIdGenerator = generateurIdentifiantUtilisateur;

            // This passes false and the GRAY name instead of an empty string, so the identifier is
            // derived from the GRAY user rather than freshly made.
            GenerateurIdentifiant.GenererEtModifierId(userIdGenerator, this, false, utilisateurGray.Nom);

            this.IsGray = true;
        }
        #endregion

        #region Migration
        /// <summary>
        /// The migration steps run in this order: models, then fields, then filters.
        /// </summary>
        internal void ModifierPourMigration()
        {
            MigrerAutorisationModele();
            MigrerAutorisationsChamps();
            MigrerAutorisationsFiltres();
        }
        #endregion

        #region Membres de Identifiant

        /// <summary>
        /// Renvoi l'identifiant qu'il soit AD ou non.
        /// </summary>
        public string Identifiant => IsAD ? Sid : localIdentifiant;

        /// <summary>
        /// True si utilisateur AD
        /// </summary>
        public bool IsAD => !string.IsNullOrEmpty(Sid);

        #endregion

        #region Membres de Utilisateur AD
        /// <summary>
        /// Sid de Active Directory, si vide c'est un utilisateur simple.
        /// </summary>
        [ProprieteAutomatized(Cle = "Sid", ValeurParDefaut = "")]
        public string Sid { get; set; }
        #endregion

        #region Membres de utilisateur ou groupe

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadCreationFlag()
        {
            // The action name passed here must be the same one the writer embeds. Otherwise every
            // stored value reads as false.
            return IsAccessAllowed(StringResources.arw(-2049178447), creationFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteCreationFlag(bool? value)
        {
            // Comparing through the reader first avoids re-encrypting when nothing changes. For an
            // admin user the reader always returns true, so writing true is a no-op. Writing false
            // or null still replaces the stored string.
            if (ReadCreationFlag() != value)
            {
                // Null removes the stored string, so the reader returns null again, and
                // Enregistrer will not write this key.
                if (value == null)
                    creationFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    creationFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049178447)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadModificationFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122066), modificationFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteModificationFlag(bool? value)
        {
            if (ReadModificationFlag() != value)
            {
                if (value == null)
                    modificationFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    modificationFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122066)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadDeletionFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122152), deletionFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteDeletionFlag(bool? value)
        {
            if (ReadDeletionFlag() != value)
            {
                if (value == null)
                    deletionFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    deletionFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122152)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadExportFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122162), exportFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteExportFlag(bool? value)
        {
            if (ReadExportFlag() != value)
            {
                if (value == null)
                    exportFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    exportFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122162)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadImportFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122120), importFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteImportFlag(bool? value)
        {
            if (ReadImportFlag() != value)
            {
                if (value == null)
                    importFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    importFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122120)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadPrintFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122133), printFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WritePrintFlag(bool? value)
        {
            if (ReadPrintFlag() != value)
            {
                if (value == null)
                    printFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    printFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122133)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadSharingFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122213), sharingFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteSharingFlag(bool? value)
        {
            if (ReadSharingFlag() != value)
            {
                if (value == null)
                    sharingFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    sharingFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122213)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadArchiveFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122232), archiveFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteArchiveFlag(bool? value)
        {
            if (ReadArchiveFlag() != value)
            {
                if (value == null)
                    archiveFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    archiveFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122232)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadRestoreFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122203), restoreFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteRestoreFlag(bool? value)
        {
            if (ReadRestoreFlag() != value)
            {
                if (value == null)
                    restoreFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    restoreFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122203)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadApprovalFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122286), approvalFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteApprovalFlag(bool? value)
        {
            if (ReadApprovalFlag() != value)
            {
                if (value == null)
                    approvalFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    approvalFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122286)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadPublishFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122275), publishFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WritePublishFlag(bool? value)
        {
            if (ReadPublishFlag() != value)
            {
                if (value == null)
                    publishFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    publishFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122275)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadViewFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122290), viewFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteViewFlag(bool? value)
        {
            if (ReadViewFlag() != value)
            {
                if (value == null)
                    viewFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    viewFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122290)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadEditFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049122270), editFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteEditFlag(bool? value)
        {
            if (ReadEditFlag() != value)
            {
                if (value == null)
                    editFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    editFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049122270)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadRunFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049121833), runFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteRunFlag(bool? value)
        {
            if (ReadRunFlag() != value)
            {
                if (value == null)
                    runFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    runFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049121833)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadScheduleFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049121842), scheduleFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteScheduleFlag(bool? value)
        {
            if (ReadScheduleFlag() != value)
            {
                if (value == null)
                    scheduleFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    scheduleFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049121842)).ToLower());
            }
        }

        /// <summary>
        /// Retourne l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal bool? ReadAdminFlag()
        {
            return IsAccessAllowed(StringResources.arw(-2049121800), adminFlagValue);
        }

        /// <summary>
        /// Modifie l'autorisation de l'utilisateur pour cette action
        /// </summary>
        internal void WriteAdminFlag(bool? value)
        {
            if (ReadAdminFlag() != value)
            {
                if (value == null)
                    adminFlagValue = null;
                else
                    // on ajoute le nom de l'utilisateur pour rendre la clé différente à chaque fois
                    adminFlagValue = VerrouHelperV5.CrypterVerrou(string.Concat(value.ToString(), GetLogin(), StringResources.arw(-2049121800)).ToLower());
            }
        }
        #endregion

        #region Membres non persistant
        /// <summary>
        /// Permet de savoir si l'utilisateur provient de LDAP et a été chargé au moins 1 fois.
        /// Permet de savoir si une requête LDAP pour récupérer les infos de l'utilisateur peut être faite ou si l'utilisateur vient d'être ajouté (en BD).
        /// Si l'utilisateur n'a pas été chargé besoin de modifier le mot de passe à la première connexion.
        /// </summary>
        [Helper.CompareIgnore]
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        public bool IsChargedFromLdap { get; protected set; }
        #endregion

        #region Membres invariant

        #region Membres des Autorisations
        /// <summary>
        /// Liste des autorisations de l'utilisateur ou du groupe.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "Authorizations", ValeurParDefaut = "$_ => new Autorisation<Modele>(_GenerateurIdentifiantModele)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<Autorisation<Modele>> Autorisations { get; private set; }


        /// <summary>
        /// Liste des autorisations associés aux modèles-champs.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "AuthorizationsField", ValeurParDefaut = "$_ => new AutorisationModeleChamp(_GenerateurIdentifiantModele)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<AutorisationModeleChamp> AutorisationsChamp { get; private set; }

        /// <summary>
        /// Liste des autorisations associées aux tâches programmées Etl.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "AuthorizationsEtl", ValeurParDefaut = "$_ => new AutorisationProgrammable()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<AutorisationProgrammable> AutorisationsEtl { get; private set; }

        /// <summary>
        /// Liste des autorisations associées aux tâches programmées de Distribution.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "AuthorizationsDistributions", ValeurParDefaut = "$_ => new AutorisationProgrammable()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<AutorisationProgrammable> AutorisationsDiffusions { get; private set; }
        #endregion

        #region Membres des Attributs utilisateur
        /// <summary>
        /// List des propriétés Utilisateurs
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new ListeAttributsValeurs()$")]
        public ListeAttributsValeurs Attributs { get; protected set; }


        /// <summary>
        /// This is the inheritance level compared against each item's Heritage when saving by
        /// level. It must be set before Enregistrer.
        /// </summary>
        public int NiveauHeritageAEnregistrer { get; private set; }


        /// <summary>
        /// Permet de définir le niveau d'enregistrement d'héritage.
        /// </summary>
        private void Set_NiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
        }

        /// <summary>
        /// Permet de définir le niveau d'enregistrement d'héritage.
        /// </summary>
        public void SetNiveauAEnregistrer(int niveau)
        {
            Set_NiveauAEnregistrer(niveau);
        }
        #endregion

        #region Methode
        /// <summary>
        /// Vérifie si la chaine string a permet l'accès, retourne null si rien. 
        /// Admin est toujours accepté
        /// </summary>
        private bool? IsAccessAllowed(string nomAction, string chaineAccess)
        {
            // Admin users skip the stored string, so every flag reads as true for them whatever
            // was written. The cast is guarded by the type test on the same line.
            if (this is Utilisateur && ((Utilisateur)this).IsUtilisateurAdmin) return true;

            // A flag that was never set, cleared with null, or not written on save comes back as
            // null, meaning "no decision". This is distinct from false.
            if (string.IsNullOrEmpty(chaineAccess)) return null;

            string donneeDecodee = VerrouHelperV5.DecrypterVerrou(chaineAccess);
            // The decrypted text must carry this user's cleaned name or login. A string copied
            // from another user whose name and login both differ reads as false here.
            if (!donneeDecodee.Contains(RegexHelper.NettoyerNom(GetNom()), StringComparison.OrdinalIgnoreCase) && !donneeDecodee.Contains(RegexHelper.NettoyerNom(GetLogin()), StringComparison.OrdinalIgnoreCase))
                return false;

            // The action name in the text keeps a string stored for one action from granting a
            // different action.
            if (!donneeDecodee.Contains(nomAction, StringComparison.OrdinalIgnoreCase)) return false;

            // Only the first four characters are parsed. The writer lowercases everything, so true
            // gives "true...", which parses as true. False gives "fals...", which fails to parse
            // and falls to the false branch. Both "failed to parse" and "parsed false" therefore
            // return false.
            if (bool.TryParse(donneeDecodee.Substring(0, 4), out bool resultat) && resultat)
                return true;
            else
                return false;
        }
        #endregion

        #region IFiltre

        /// <summary>
        /// Le filtre utilisateur ne sera s'appliquera que sur les éléments métiers qui n'ont pas d'autorisation.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new FiltreGroupe(Guid.NewGuid().ToString(), null) { Operateur = EnumOperateurLogique.And }$")]
        public FiltreGroupe FiltreWhere { get; set; }

        public bool IsGray { get; }
        #endregion

        #endregion

        #region Methode public
        #region Methode des autorisations
        /// <summary>
        /// A appeler après le chargement de toutes les autorisations.
        /// Permet de supprimer les autorisations qui ne sont pas correctement chargées.(éléments inexistant).
        /// </summary>
        /// <param name="generateur"></param>
        public void FinirChargementAutorisationsEtlEtSupprimerSiElementDisparu(IGenerateurIdentifiant<IProgrammable> generateur)
        {
            // Each authorization is finished before the sweep, because IsChargerCorrectement is
            // only meaningful once FinirChargement has run.
            foreach (AutorisationProgrammable autorisation in AutorisationsEtl)
            {
                autorisation.FinirChargement(generateur);
            }
            // Authorizations whose scheduled task no longer exists are dropped here, so they are
            // not saved again.
            AutorisationsEtl.RemoveAll(f => !f.IsChargerCorrectement);
        }

        /// <summary>
        /// A appeler après le chargement de toutes les autorisations.
        /// Permet de supprimer les autorisations qui ne sont pas correctement chargées.(éléments inexistant).
        /// </summary>
        /// <param name="generateur"></param>
        public void FinirChargementAutorisationsDiffusionsEtSupprimerSiElementDisparu(IGenerateurIdentifiant<IProgrammable> generateur)
        {
            // Each authorization is finished before the sweep, as for the Etl list above.
            foreach (AutorisationProgrammable autorisation in AutorisationsDiffusions)
            {
                autorisation.FinirChargement(generateur);
            }
            // Authorizations whose distribution task no longer exists are dropped.
            AutorisationsDiffusions.RemoveAll(f => !f.IsChargerCorrectement);
        }
        /// <summary>
        /// This is used by the identifier generator to assign the local identifier. It does not
        /// affect Identifiant when the user has a Sid.
        /// </summary>
        void IIdentifiableModifiable.SetIdentifiant(string idModifie)
        {
            localIdentifiant = idModifie;
        }
        #endregion

        /// <summary>
        /// The lookup walks every node of FiltreWhere and matches on each node's generated
        /// identifier. It returns the default when nothing matches.
        /// </summary>
        public MyKernel.BI.BI.Classe.FiltreBase GetByIdentifiant(string id, FiltreBase type)
        {
            return FiltreWhere.Enumerer().GetByNomOrDefault(id, f => f.Identifiant);
        }
        #endregion

        #region Methode Invariant

        #region Methode privé
        /// <summary>
        /// This writes one persisted list under nomGroupeAllLst, with one nomGroupeAll entry per
        /// authorization. When saving by inheritance level, only items at
        /// NiveauHeritageAEnregistrer are kept. Nothing is added when no item remains, so an empty
        /// list leaves no group at all.
        /// </summary>
        private void AjouterAutorisationSiPaschargement_Filtre<T>(IEnumerable<AutorisationBase<T>> autorisationsParametres, string nomGroupeAllLst, string nomGroupeAll, GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            //A l'enregistrement on charge uniquement les élements directement sur l'utilisateur source. Les autres sont supprimés.
            var autorisationsParametresATraiter = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? autorisationsParametres.Where(_ => _.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer)).ToList() : autorisationsParametres.ToList();

            if (autorisationsParametresATraiter.Count > 0)
            {
                // The list is created with its final count, so items are only added after the
                // filtering step.
                GroupePersistantList groupesAutorisations = new GroupePersistantList(nomGroupeAllLst, autorisationsParametresATraiter.Count);
                groupe.Add(groupesAutorisations);

                foreach (AutorisationBase<T> autorisation in autorisationsParametresATraiter)
                {
                    GroupePersistantDico dico = groupesAutorisations.AjouterGroupe(nomGroupeAll);
                    autorisation.Enregistrer(dico, args);
                }
            }
        }

        /// <summary>
        /// Charge les autorisations.
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="args"></param>
        /// <param name="isChargerDepuisGray"></param>
        /// <returns></returns>
        private RetourAvecListErreur Charger_InterneDonneePersistante(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            GroupePersistantList lstChampsAutorises, lstModelesAutorises, lstEtlAutorises, lstDiffusionActions;

            // A user loaded without a key gets a generated identifier, so Identifiant is never
            // left empty for a local user.
            if (string.IsNullOrEmpty(localIdentifiant))
                GenerateurIdentifiant.GenererEtModifierId(userIdGenerator, this, true, string.Empty);

            // Charger may be called on an instance whose filter was set to null, so the filter is
            // recreated before merging loaded conditions into it.
            if (FiltreWhere == null)
                FiltreWhere = new FiltreGroupe();

            //Chargement du filtre utilisateur
            if (groupe.GetGroupeListAndRemove(isChargerDepuisGray ? StringResources.arw(-2049162497) : GlobalRes.ProprieteFiltreCondition_Conditions) is IGroupePersistance lstFiltre)
                FiltreWhere = FiltreWhere.Charger(lstFiltre, _GenerateurIdentifiantModele, args, isChargerDepuisGray);

            //Chargement des attributs des propriété utilisateur
            if ((lstChampsAutorises = groupe.GetGroupeListAndRemove(GlobalRes.ProprieteAttributMetier)) != null && lstChampsAutorises.Any())
            {
                foreach (GroupePersistantDico grpModel in lstChampsAutorises.OfType<GroupePersistantDico>())
                {
                    // Attributes are keyed by this Attribut object. A name already present merges
                    // its values rather than adding a second entry.
                    MyKernel.BI.BI.Classe.Attribut att = new MyKernel.BI.BI.Classe.Attribut(grpModel.GetProprieteAndRemove(GlobalRes.ProprieteAttributNom));

                    var valeurs = grpModel.GetGroupeListAndRemove(GlobalRes.ProprieteAttributListeValeurs).OfType<ProprieteString>().Select(p => new ValeurAttribut(p.GetValeurString())).ToList();

                    // The lock info is only present for locked attributes. Unlocked attributes
                    // keep their default InfoExtension.
                    if (grpModel.Contains(GlobalRes.ProprieteAttributModeVerrou))
                        grpModel.ChargerIEnregistrable(false, args, att.InfoExtension, GlobalRes.ProprieteAttributModeVerrou);

                    if (Attributs.ContainsKey(att))
                    {
                        foreach (ValeurAttribut val in valeurs)
                        {
                            // Duplicate values are dropped by comparing GetValeur. For example,
                            // existing {A} plus loaded {A, B} gives {A, B}.
                            if (!Attributs[att].Any(_ => _.Valeur == val.Valeur))
                                Attributs[att].Add(val);
                        }
                    }
                    else
                        Attributs.Add(att, valeurs);
                }
            }


            //Chargement des autorisations Modèle
            if ((lstModelesAutorises = groupe.GetGroupeListAndRemove(GlobalRes.ProprieteAutorisationModele)) != null)
            {
                foreach (GroupePersistantDico grpModel in lstModelesAutorises.OfType<GroupePersistantDico>())
                {
                    Autorisation<Modele> Model = new Autorisation<Modele>(_GenerateurIdentifiantModele);
                    // A model authorization is kept only when it loads successfully and still
                    // points at an existing element. Failed entries are skipped silently, and the
                    // method still reports success.
                    if (Model.Charger(grpModel, args, isChargerDepuisGray).IsOperationReussie)
                    {
                        if (Model.ElementAutorised != null)
                            Autorisations.Add(Model);
                    }
                }
            }

            //Chargement des autorisations champ
            if ((lstChampsAutorises = groupe.GetGroupeListAndRemove(GlobalRes.ProprieteAutorisationModeleChamp)) != null)
            {
                foreach (GroupePersistantDico grpModelField in lstChampsAutorises.OfType<GroupePersistantDico>())
                {
                    AutorisationModeleChamp modelField = new AutorisationModeleChamp(_GenerateurIdentifiantModele);
                    // This applies the same rule as for models: skipped unless it loads
                    // successfully and has a target element.
                    if (modelField.Charger(grpModelField, args, isChargerDepuisGray).IsOperationReussie)
                    {
                        if (modelField.ElementAutorised != null)
                            AutorisationsChamp.Add(modelField);
                    }
                }
            }

            //Chargement des autorisations tâche programmées Etl
            if ((lstEtlAutorises = groupe.GetGroupeListAndRemove(GlobalRes.ProprieteAutorisationActionEtl)) != null)
            {
                foreach (GroupePersistantDico grpModelEtl in lstEtlAutorises.OfType<GroupePersistantDico>())
                {
                    AutorisationProgrammable etlModel = new AutorisationProgrammable();
                    // Scheduled-task authorizations must also pass their own validity check before
                    // being kept.
                    if (etlModel.Charger(grpModelEtl, args, isChargerDepuisGray).IsOperationReussie && etlModel.IsAutorisationProgrammableValide())
                        AutorisationsEtl.Add(etlModel);
                }
            }

            //Chargement des autorisations de diffusions
            if ((lstDiffusionActions = groupe.GetGroupeListAndRemove(GlobalRes.ProprieteAutorisationActionDistribution)) != null)
            {
                foreach (GroupePersistantDico grpDiffusion in lstDiffusionActions.OfType<GroupePersistantDico>())
                {
                    AutorisationProgrammable diffusionAction = new AutorisationProgrammable();
                    if (diffusionAction.Charger(grpDiffusion, args, isChargerDepuisGray).IsOperationReussie && diffusionAction.IsAutorisationProgrammableValide())
                        AutorisationsDiffusions.Add(diffusionAction);
                }
            }

            // After loading, any field or model authorization without extension info is removed.
            // Callers can rely on InfoExtension being non-null in both lists.
            foreach (AutorisationModeleChamp autorisationModeleChamp in AutorisationsChamp.Where(a => a.InfoExtension == null).ToList())
            {
                AutorisationsChamp.Remove(autorisationModeleChamp);
            }

            Autorisations.RemoveAll(a => a.InfoExtension == null);

            return new RetourAvecListErreur();
        }

        /// <summary>
        /// The save order is four authorization lists, then the filter, then the attributes.
        /// </summary>
        private void InterneEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            this.AjouterAutorisationSiPaschargement_Filtre(Autorisations, GlobalRes.ProprieteAutorisationModele, GlobalRes.ProprieteAutorisationModeleRoot, groupe, args);
            this.AjouterAutorisationSiPaschargement_Filtre(AutorisationsChamp, GlobalRes.ProprieteAutorisationModeleChamp, GlobalRes.ProprieteAutorisationModeleChampRoot, groupe, args);
            this.AjouterAutorisationSiPaschargement_Filtre(AutorisationsEtl, GlobalRes.ProprieteAutorisationActionEtl, GlobalRes.ProprieteAutorisationActionRoot, groupe, args);
            this.AjouterAutorisationSiPaschargement_Filtre(AutorisationsDiffusions, GlobalRes.ProprieteAutorisationActionDistribution, GlobalRes.ProprieteAutorisationActionRoot, groupe, args);

            //Enregistrement de FiltreWhere
            if (FiltreWhere != null)
            {
                // When saving by inheritance level, only filter nodes at this user's level are
                // written. Otherwise the whole tree is written.
                List<FiltreBase> filtres = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? FiltreWhere.Enumerer().Where(_ => _.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer)).ToList() : FiltreWhere.Enumerer().ToList();

                // Every saved Filtre is marked as a user filter. This changes the in-memory
                // filters too, not only the saved copy.
                filtres.OfType<Filtre>().ForEach(a => a.IsEstFiltreUtilisateur = true);

                GroupePersistantList groupeGroupeFiltre = new GroupePersistantList(GlobalRes.ProprieteFiltreCondition_Conditions, filtres.Count);
                // The filter group is attached only when it has conditions, so an empty filter
                // leaves no key and reloads as the default group.
                if (filtres.Count > 0)
                    groupe.Add(groupeGroupeFiltre);

                foreach (FiltreBase filtre in filtres)
                {
                    GroupePersistantDico grpDico = groupeGroupeFiltre.AjouterGroupe(GlobalRes.ProprieteFiltreCondition_Conditions);
                    filtre.Enregistrer(grpDico, args);
                }
            }

            //Enregistrement des attributs
            List<KeyValuePair<MyKernel.BI.BI.Classe.Attribut, List<ValeurAttribut>>> clesAEnregistrer = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? Attributs.Where(_ => this.Test(_)).ToList() : Attributs.ToList();

            if (clesAEnregistrer.Count > 0)
            {
                GroupePersistantList groupeClef = new GroupePersistantList(GlobalRes.ProprieteAttributMetier, clesAEnregistrer.Count);

                groupe.Add(groupeClef);

                foreach (KeyValuePair<MyKernel.BI.BI.Classe.Attribut, List<ValeurAttribut>> pair in clesAEnregistrer)
                {
                    // The visibility attribute is never persisted with the user's attributes.
                    if (pair.Key.Nom == GlobalRes.ProprieteAttributVisible)
                        continue;

                    GroupePersistantDico groupeDico = new GroupePersistantDico(StringResources.arw(-2049121979));

                    // Lock info is written in full only for locked attributes, mirroring the load
                    // side, which reads it only when present.
                    if (pair.Key.InfoExtension.IsVerrouilled)
                    {
                        //Si l'info extension est présente, c'est que c'est une colonne attribut ou modèle ou dossier ou tableur verrouillé. Donc la ligne n'est pas inhérente.
                        GroupePersistantDico groupeInfoExtension = new GroupePersistantDico(GlobalRes.ProprieteAttributModeVerrou);
                        groupeInfoExtension.AjouterIEnregistrable(args, pair.Key.InfoExtension);
                        groupeDico.Add(groupeInfoExtension);
                    }

                    groupeDico.AjouterValeur(pair.Key.Nom, GlobalRes.ProprieteAttributNom);


                    // The values are filtered by level again, so an attribute kept above still
                    // writes only its values from this level.
                    var valeurs = HeritageHelper.IsEnregistrerChargerSelonNiveauHeritage(args) ? pair.Value.Where(_ => _.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer)).ToList() : pair.Value;

                    // An attribute with no values left is not added, so it disappears on the next
                    // load.
                    if (valeurs.Count > 0)
                    {
                        GroupePersistantList groupeValeurs = groupeDico.AjouterGroupeList(GlobalRes.ProprieteAttributListeValeurs, valeurs.Count);

                        foreach (ValeurAttribut val in valeurs)
                            groupeValeurs.AjouterValeur(GlobalRes.ProprieteAttributValeur, val.GetValeurSelonEnumEnregistrerArgs(args));

                        groupeClef.Add(groupeDico);
                    }
                }
            }
        }

        /// <summary>
        /// Charge les autorisations.
        /// </summary>
        /// <returns></returns>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur listeErreur = new RetourAvecListErreur();

            // Each GetProprieteAndRemove consumes its key. Whatever remains in the group after
            // Charger is data this class did not read.
            localIdentifiant = groupe.GetProprieteAndRemove(GlobalRes.Element_Key);
            // A missing Sid loads as empty, which makes the user non-AD.
            Sid = groupe.GetProprieteAndRemove(GlobalRes.ProprieteUtilisateurSid, (string)null, string.Empty);

            // Flags are kept encrypted exactly as stored. They are only decrypted when read, and
            // checked against the current name and login.
            creationFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121931), StringResources.arw(-2049158799), (string)null);
            modificationFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121943), (string)null, (string)null);
            deletionFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049122046), (string)null, (string)null);
            exportFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121985), StringResources.arw(-2049158804), (string)null);
            importFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121584), StringResources.arw(-2049121590), (string)null);
            printFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121541), StringResources.arw(-2049158884), (string)null);
            sharingFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121646), StringResources.arw(-2049121650), (string)null);
            archiveFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121631), (string)null, (string)null);
            restoreFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121724), StringResources.arw(-2049158876), (string)null);
            approvalFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121672), StringResources.arw(-2049121774), (string)null);
            publishFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121789), (string)null, (string)null);
            viewFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121733), (string)null, (string)null);
            editFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121322), (string)null, (string)null);
            runFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121294), StringResources.arw(-2049121304), (string)null);
            scheduleFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121403), (string)null, (string)null);
            adminFlagValue = groupe.GetProprieteAndRemove(StringResources.arw(-2049121369), (string)null, (string)null);

            // Identifier, Sid and flags are set before the authorizations load, so identifier
            // generation there only runs when no key was found.
            RetourAvecListErreur result = this.Charger_InterneDonneePersistante(groupe, args, isChargerDepuisGray);
            if (!result.IsOperationReussie)
                listeErreur.AddRange(result);

            return listeErreur;
        }

        /// <summary>
        /// Enregistre les autorisations.
        /// </summary>
        /// <returns></returns>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The identifier and Sid are always written. The encrypted flags are written only when
            // set, so an unset flag stays absent and reloads as null.
            groupe.AjouterValeur(localIdentifiant, GlobalRes.Element_Key);
            groupe.AjouterValeur(Sid, GlobalRes.ProprieteUtilisateurSid, string.Empty);

            //Chaine de crypté
            if (!string.IsNullOrEmpty(creationFlagValue)) groupe.AjouterValeur(creationFlagValue, StringResources.arw(-2049121931), (string)null);
            if (!string.IsNullOrEmpty(modificationFlagValue)) groupe.AjouterValeur(modificationFlagValue, StringResources.arw(-2049121943), (string)null);
            if (!string.IsNullOrEmpty(deletionFlagValue)) groupe.AjouterValeur(deletionFlagValue, StringResources.arw(-2049122046), (string)null);
            if (!string.IsNullOrEmpty(exportFlagValue)) groupe.AjouterValeur(exportFlagValue, StringResources.arw(-2049121985), (string)null);
            if (!string.IsNullOrEmpty(importFlagValue)) groupe.AjouterValeur(importFlagValue, StringResources.arw(-2049121584), (string)null);
            if (!string.IsNullOrEmpty(printFlagValue)) groupe.AjouterValeur(printFlagValue, StringResources.arw(-2049121541), (string)null);
            if (!string.IsNullOrEmpty(sharingFlagValue)) groupe.AjouterValeur(sharingFlagValue, StringResources.arw(-2049121646), (string)null);
            if (!string.IsNullOrEmpty(archiveFlagValue)) groupe.AjouterValeur(archiveFlagValue, StringResources.arw(-2049121631), (string)null);
            if (!string.IsNullOrEmpty(restoreFlagValue)) groupe.AjouterValeur(restoreFlagValue, StringResources.arw(-2049121724), (string)null);
            if (!string.IsNullOrEmpty(approvalFlagValue)) groupe.AjouterValeur(approvalFlagValue, StringResources.arw(-2049121672), (string)null);
            if (!string.IsNullOrEmpty(publishFlagValue)) groupe.AjouterValeur(publishFlagValue, StringResources.arw(-2049121789), (string)null);
            if (!string.IsNullOrEmpty(viewFlagValue)) groupe.AjouterValeur(viewFlagValue, StringResources.arw(-2049121733), (string)null);
            if (!string.IsNullOrEmpty(editFlagValue)) groupe.AjouterValeur(editFlagValue, StringResources.arw(-2049121322), (string)null);
            if (!string.IsNullOrEmpty(runFlagValue)) groupe.AjouterValeur(runFlagValue, StringResources.arw(-2049121294), (string)null);
            if (!string.IsNullOrEmpty(scheduleFlagValue)) groupe.AjouterValeur(scheduleFlagValue, StringResources.arw(-2049121403), (string)null);
            if (!string.IsNullOrEmpty(adminFlagValue)) groupe.AjouterValeur(adminFlagValue, StringResources.arw(-2049121369), (string)null);

            this.InterneEnregistrer(groupe, args);
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="elementACopier"></param>
        /// <param name="copyArgs"></param>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is UtilisateurBase utilisateurBase))
                throw new InterneException("Impossible de copier un " + elementACopier.GetType() + " dans un " + GetType());

            localIdentifiant = utilisateurBase.localIdentifiant;
            Sid = utilisateurBase.Sid;
            // The encrypted strings are copied unchanged. They embed the source user's login, so
            // on a user whose name and login both differ they read as false.
            creationFlagValue = utilisateurBase.creationFlagValue;
            modificationFlagValue = utilisateurBase.modificationFlagValue;
            deletionFlagValue = utilisateurBase.deletionFlagValue;
            exportFlagValue = utilisateurBase.exportFlagValue;
            importFlagValue = utilisateurBase.importFlagValue;
            printFlagValue = utilisateurBase.printFlagValue;
            sharingFlagValue = utilisateurBase.sharingFlagValue;
            archiveFlagValue = utilisateurBase.archiveFlagValue;
            restoreFlagValue = utilisateurBase.restoreFlagValue;
            approvalFlagValue = utilisateurBase.approvalFlagValue;
            publishFlagValue = utilisateurBase.publishFlagValue;
            viewFlagValue = utilisateurBase.viewFlagValue;
            editFlagValue = utilisateurBase.editFlagValue;
            runFlagValue = utilisateurBase.runFlagValue;
            scheduleFlagValue = utilisateurBase.scheduleFlagValue;
            adminFlagValue = utilisateurBase.adminFlagValue;

            IsChargedFromLdap = utilisateurBase.IsChargedFromLdap;

            // The authorization lists are copied element by element through Cloneur, rather than
            // sharing the source's list instances.
            Cloneur.CopyList(this.Autorisations, utilisateurBase.Autorisations, copyArgs);

            Cloneur.CopyList(this.AutorisationsChamp, utilisateurBase.AutorisationsChamp, copyArgs);

            Cloneur.CopyList(this.AutorisationsEtl, utilisateurBase.AutorisationsEtl, copyArgs);

            Cloneur.CopyList(this.AutorisationsDiffusions, utilisateurBase.AutorisationsDiffusions, copyArgs);

            Attributs = new ListeAttributsValeurs();
            foreach (KeyValuePair<MyKernel.BI.BI.Classe.Attribut, List<ValeurAttribut>> pair in utilisateurBase.Attributs)
                Attributs.Add(pair.Key, new List<ValeurAttribut>(pair.Value));

            // This copies into the existing filter, which Initialiser guarantees is present for
            // any constructed instance.
            this.FiltreWhere.Copy(utilisateurBase.FiltreWhere, copyArgs);
        }

        /// <summary>
        /// Initiliser
        /// </summary>
        protected virtual void Initialiser()
        {
            localIdentifiant = null;

            Sid = string.Empty;
            creationFlagValue = null;
            modificationFlagValue = null;
            deletionFlagValue = null;
            exportFlagValue = null;
            importFlagValue = null;
            printFlagValue = null;
            sharingFlagValue = null;
            archiveFlagValue = null;
            restoreFlagValue = null;
            approvalFlagValue = null;
            publishFlagValue = null;
            viewFlagValue = null;
            editFlagValue = null;
            runFlagValue = null;
            scheduleFlagValue = null;
            adminFlagValue = null;

            IsChargedFromLdap = false;

            Autorisations = new List<Autorisation<Modele>>();
            AutorisationsChamp = new List<AutorisationModeleChamp>();
            AutorisationsEtl = new List<AutorisationProgrammable>();
            AutorisationsDiffusions = new List<AutorisationProgrammable>();

            Attributs = new ListeAttributsValeurs();

            // The root filter gets a fresh unique identifier and combines its conditions with And.
            FiltreWhere = new FiltreGroupe(Guid.NewGuid().ToString(), null) { Operateur = EnumOperateurLogique.And };
        }

        /// <summary>
        /// This is the level test shared by authorizations, filters and attribute values.
        /// </summary>
        private bool Test<T>(AutorisationBase<T> autorisation) => autorisation.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);

        private bool Test(FiltreBase valeur) => valeur.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);

        /// <summary>
        /// An attribute passes when it has values and at least one of them is at the level being
        /// saved.
        /// </summary>
        private bool Test(KeyValuePair<MyKernel.BI.BI.Classe.Attribut, List<ValeurAttribut>> paire) => paire.Value.Count > 0 && paire.Value.Any(Test);

        private bool Test(ValeurAttribut valeur) => valeur.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        private bool Test2(ValeurAttribut valeur) => valeur.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);


        #endregion
        #endregion
    }
}
