/*
 * Models one user account: login, last name, first name, email, licence id and active flag, filled
 * from a persisted group, a licence DTO or an identity-provider record. Charger reads these values
 * with the same defaults that Enregistrer writes. Enregistrer writes the name fields only when
 * GetOrigineUtilisateur is not ActiveDirectory. Three migration overrides turn the Gray user held
 * in _UtilisateurGray into model authorizations, forbidden fields and a row filter, and skip
 * admins and users with no Gray record. The stored GestionUtilisateurs answers admin checks and
 * group lookups, and Copy hands that reference on to clones made by CreerInstance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using KellermanSoftware.CompareNetObjects;
using Microsoft.Identity.Client;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Securite.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Enum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Securite.Classe
{
    [DebuggerDisplay("Nom = {Login}")]
    [ClasseAutomatized(Cle = "User", HasPostCharger = true)]
    public sealed partial class Utilisateur : UtilisateurBase, ICopyable, IEnregistrable
    {
        /// <summary>
        /// IsUtilisateurAdmin, the three migration methods and GetAttributsUtilisateur all
        /// dereference it, so an instance must come from a constructor that receives it or be
        /// filled by Copy before those members run.
        /// </summary>
        private GestionUtilisateurs _GestionUtilisateurs;

        #region Constructeur

        /// <summary>
        /// Parameterless instance used only by CreerInstance; its fields, _GestionUtilisateurs
        /// included, are then filled through Copy.
        /// </summary>
        private Utilisateur() { }
        /// <summary>
        /// The base receives the same GestionUtilisateurs, and this class keeps its own reference
        /// for the lookups below.
        /// </summary>
        public Utilisateur(IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs gestionUtilisateurs) : base(generateurIdentifiantModele, gestionUtilisateurs)
        {
            _GestionUtilisateurs = gestionUtilisateurs;
        }
        /// <summary>
        /// Chains to the two-argument constructor, so _GestionUtilisateurs is already set when
        /// Login is assigned.
        /// </summary>
        public Utilisateur(IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs gestionUtilisateurs, string login) : this(generateurIdentifiantModele, gestionUtilisateurs)
        {
            Login = login;
        }

        /// <summary>
        /// The single Nom of the source fills Login, NomUtilisateur and Prenom, so all three start
        /// out equal; Attributs is assigned the source's Attributs value.
        /// </summary>
        internal Utilisateur(GardaniaUserPreferences originale,
                             IFournisseurModele generateurIdentifiantModele,
                             GestionUtilisateurs gestionUtilisateurs) : base(originale, generateurIdentifiantModele, gestionUtilisateurs)
        {
            _GestionUtilisateurs = gestionUtilisateurs;
            Login = originale.Nom;
            NomUtilisateur = originale.Nom;
            Prenom = originale.Nom;
            Email = originale.Email;
            Attributs = originale.Attributs;
        }
        #endregion


        #region Propriétés
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        public string Login { get; set; }

        /// <summary>
        /// The condition string names Origine, matching Enregistrer, which writes this value only
        /// for non-ActiveDirectory users; the order values -6, -5, -4 and -3 on this and the next
        /// properties follow the order in which Enregistrer writes them.
        /// </summary>
        [ProprieteAutomatized(Cle = "LastName", ValeurParDefaut = "", ConditionEnregistrer = "Origine != EnumOrigineUtilisateur.ActiveDirectory", OrdreEnregistrer = -6)]
        public string NomUtilisateur { get; set; }

        [ProprieteAutomatized(Cle = "FirstName", ValeurParDefaut = "", ConditionEnregistrer = "Origine != EnumOrigineUtilisateur.ActiveDirectory", OrdreEnregistrer = -5)]
        public string Prenom { get; set; }

        [ProprieteAutomatized(Cle = "Email", ValeurParDefaut = "", ConditionEnregistrer = "Origine != EnumOrigineUtilisateur.ActiveDirectory", OrdreEnregistrer = -4)]
        public string Email { get; set; }

        /// <summary>
        /// A licence takes precedence over Active Directory. For example, IdUtilisateurLicence = 12
        /// with IsAD true yields Licence, so Enregistrer still writes the name fields.
        /// </summary>
        internal EnumOrigineUtilisateur GetOrigineUtilisateur()
        {
            if (IsUserLicence)
                return EnumOrigineUtilisateur.Licence;

            if (IsAD)
                return EnumOrigineUtilisateur.ActiveDirectory;

            return EnumOrigineUtilisateur.TelbeZa;
        }

        /// <summary>
        /// -1 means no licence user. Charger falls back to -1 when the key is absent, and
        /// ChargerDepuisLicence replaces it with the DTO's Id.
        /// </summary>
        [ProprieteAutomatized(Cle = "IdUserLicence", ValeurParDefaut = -1)]
        public int IdUtilisateurLicence { get; set; }

        /// <summary>
        /// Derived only from the id: any value other than -1, including 0, counts as a licence
        /// user.
        /// </summary>
        public bool IsUserLicence => IdUtilisateurLicence != -1;


        [ProprieteAutomatized(Cle = "IsActive", ValeurParDefaut = true, OrdreEnregistrer = -3)]
        public bool IsActif { get; set; }

        /// <summary>
        /// Set to true only when a licence or provider source reports the account inactive,
        /// together with forcing IsActif to false; neither loader clears it when the source is
        /// active.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        public bool IsDesactiveSurCompte { get; private set; }

        /// <summary>
        /// Set by ChargerDepuisLicence, cleared by ResetLdapState and Initialiser, and carried over
        /// by Copy.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        internal bool IsChargedFromLicence { get; private set; }

        /// <summary>
        /// Forwards to the manager with this instance, so it needs _GestionUtilisateurs to be set.
        /// </summary>
        [Obsolete("Utiliser la méthode de GestionUtilisateurs à la place")]
        public bool IsUtilisateurAdmin => _GestionUtilisateurs.IsUtilisateurAdmin(this);

        /// <summary>
        /// ChargerDepuisLicence appends to this list without clearing it, and Copy makes the copy
        /// share the source's list object.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new List<CategorieLicence>()$")]
        public List<CategorieLicence> CategoriesLicence { get; private set; }

        #endregion

        #region IUtilisateurMigrable

        /// <summary>
        /// Returns early without a Gray user or for an admin. First throws
        /// InvalidOperationException when no group contains this user, and Contains uses the Equals
        /// override, which compares by Identifiant.
        /// </summary>
        protected override void MigrerAutorisationModele()
        {
            if (_UtilisateurGray == null)
                return;

            if (_GestionUtilisateurs.IsUtilisateurAdmin(this))
                return;

            //Les utilisateur ne doivent pas être dans la liste "Utilisateurs de _GestionUtilisateurs.Groupes"
            //Cela donne de bon résultat à la user apps mais pas pour le desktop
            var groupe = _GestionUtilisateurs.Groupes.First(a => a.Utilisateurs.Contains(this));

            //Si l'utilisateur était dans le groupe de base alors le premier, on donne toutes les droits sur les modèles
            if (groupe.IsGroupeBase)
            {
                //Il n'autorisait pas de champs sinon il ne serait pas dans la liste des groupes
                foreach (var autorisationModele in _UtilisateurGray.ModeleAutoriseList)
                {
                    // Entries whose model does not resolve are skipped; only resolved models get
                    // AutorisedModification.
                    if (autorisationModele.GetModele() != null)
                        Autorisations.Add(new Autorisation<Modele>(autorisationModele.GetModele()!, EnumAutorisation.AutorisedModification));
                }
            }
            else
            {
                //Déjà les modeles pas dans l'utilisateur
                var modelesAInterdire = _GenerateurIdentifiantModele.GetModeles()
                                                                    .Where(modele => _UtilisateurGray.ModeleAutoriseList.All(autorisationModele => autorisationModele.IdentifiantModeleGray != modele.Identifiant));

                // Example: provider models A, B and C, Gray list holding only A, and a group with
                // some authorization on C. B and C are candidates, B is skipped, and C gets
                // Interdit, whatever level the group's authorization has.
                foreach (var modele in modelesAInterdire)
                {
                    //Si le groupe est interdit du modele
                    if (groupe.Autorisations.Any(autorisation => autorisation.Objet == modele))
                        Autorisations.Add(new Autorisation<Modele>(modele, EnumAutorisation.Interdit));
                }
            }
        }

        /// <summary>
        /// For each Gray entry whose model resolves, every field name returned by GetObjetWs
        /// becomes an Interdit field authorization on that model.
        /// </summary>
        protected override void MigrerAutorisationsChamps()
        {
            if (_UtilisateurGray == null)
                return;

            if (_GestionUtilisateurs.IsUtilisateurAdmin(this))
                return;

            //Les utilisateur ne doivent pas être dans la liste "Utilisateurs de _GestionUtilisateurs.Groupes"
            //Cela donne de bon résultat à la user apps mais pas pour le desktop
            var groupe = _GestionUtilisateurs.Groupes.First(a => a.Utilisateurs.Contains(this));

            foreach (var champ in _UtilisateurGray.ModeleAutoriseList)
            {
                if (champ.GetModele() == null)
                    continue;
                var champsAInterdire = champ.GetObjetWs();

                // Null and empty names are dropped before the authorizations are built.
                foreach (var champAInterdire in champsAInterdire.Where(a => !string.IsNullOrEmpty(a)))
                    AutorisationsChamp.Add(new AutorisationModeleChamp(champ.GetModele()!, champAInterdire, EnumAutorisation.Interdit));
            }
        }

        /// <summary>
        /// Copies the Gray group filter only when HasFiltreActif is true, otherwise FiltreWhere
        /// keeps its current value; the assigned value is the result of Cloner, not the Gray filter
        /// object.
        /// </summary>
        protected override void MigrerAutorisationsFiltres()
        {
            if (_UtilisateurGray == null)
                return;

            if (_GestionUtilisateurs.IsUtilisateurAdmin(this))
                return;

            if (_UtilisateurGray.GetFiltreGroupe().HasFiltreActif())
                FiltreWhere = _UtilisateurGray.GetFiltreGroupe().Cloner();
        }
        #endregion
        
        #region Méthodes

        internal override string GetLogin() => Login;

        /// <summary>
        /// Returns only the last name; GetNomComplet builds "Prenom NomUtilisateur" instead.
        /// </summary>
        protected override string GetNom() => NomUtilisateur;
        /// <summary>
        /// Overwrites the identity fields from the DTO and stores its Id. IsUserLicence therefore
        /// becomes true unless that Id is -1.
        /// </summary>
        internal void ChargerDepuisLicence(UserLicenceDTO user)
        {
            Login = user.Login;
            NomUtilisateur = user.Nom;
            Prenom = user.Prenom;
            Sid = user.Sid;
            Email = user.Email;
            if (!user.IsActive)
            {
                IsDesactiveSurCompte = true;
                IsActif = false;
            }
            IdUtilisateurLicence = user.Id;
            IsChargedFromLicence = true;
            // Replaces the Login attribute with a single value equal to the Login just set, so
            // attribute lookups by the identity login key return the current login.
            Attributs[new BI.Classe.Attribut(Cles.Identity.Valeurs.Login)] = new List<ValeurAttribut>(new[] { new ValeurAttribut(Login) });
            foreach (var userLicenceDto in user.Categories)
                CategoriesLicence.Add(new CategorieLicence(userLicenceDto));
        }

        /// <summary>
        /// Charger les propriétés de l'utilisateur depuis son <paramref name="info"/>.
        /// </summary>
        /// <param name="info">Info mise à jour de l'utilisateur.</param>
        public void ChargerFromLdap(InfoUtilisateurIdentityProvider info, bool chargerLogin = false)
        {
            // Takes the provider login only for licence users or when chargerLogin is true,
            // otherwise clears it. Example: IdUtilisateurLicence -1 with chargerLogin false gives
            // Login "", and the attribute set at the end holds "".
            Login = IsUserLicence || chargerLogin ? info.Login : string.Empty;
            NomUtilisateur = info.Nom;
            Prenom = info.Prenom;
            Sid = info.Sid;
            Email = info.Email;
            if (!info.IsActif)
            {
                IsDesactiveSurCompte = true;
                IsActif = false;
            }
            // ResetLdapState is the member that clears this flag again.
            IsChargedFromLdap = true;
            Attributs[new BI.Classe.Attribut(Cles.Identity.Valeurs.Login)] = new List<ValeurAttribut>(new[] { new ValeurAttribut(Login) });
        }

        /// <summary>
        /// Charger la liste des valeurs d'attribut dans l'ordre des propriétés et groupes de l'utilisateur.
        /// </summary>
        /// <param name="cle">Clé de l'attribut.</param>
        public List<AttributExecution> GetAttributsUtilisateur(string cle)
        {
            // Empty when neither the user nor any group has the key. Otherwise the user's own
            // values come first, with false and an empty name, then one entry per group holding
            // the key, with true and the group's Nom, in the order GetGroupesDeUtilisateur
            // returns.
            List<AttributExecution> attributExecution = new List<AttributExecution>();
            var attribut = new BI.Classe.Attribut(cle);
            if (Attributs.TryGetValue(attribut, out var valeurs))
                attributExecution.Add(new AttributExecution(valeurs, false, string.Empty));

            foreach (var groupe in _GestionUtilisateurs.GetGroupesDeUtilisateur(this))
                if (groupe.Attributs.TryGetValue(attribut, out var valeursGroupe))
                    attributExecution.Add(new AttributExecution(valeursGroupe, true, groupe.Nom));

            return attributExecution;
        }

        /// <summary>
        /// Désigne le nom complet de l'utilisateur.
        /// </summary>
        internal string GetNomComplet() => Prenom + " " + NomUtilisateur;
        
        /// <summary>
        /// The prefix is empty whatever filter is passed.
        /// </summary>
        public override string GetPrefixeIdentifiant(FiltreBase type) => "";
        
        /// <summary>
        /// Only the two load flags change; IsActif and IsDesactiveSurCompte keep the values a
        /// loader may have forced.
        /// </summary>
        internal void ResetLdapState()
        {
            IsChargedFromLicence = false;
            IsChargedFromLdap = false;
        }
        
        /// <summary>
        /// Spécial pour charger les valeurs non persistante après les avoir recherché depuis leurs sources.
        /// </summary>
        private RetourAvecListErreur Post_Charger()
        {
            // Runs after Charger has read Login, so the Login attribute reflects the persisted
            // login.
            Attributs[new BI.Classe.Attribut(Cles.Identity.Valeurs.Login)] = new List<ValeurAttribut>(new[] { new ValeurAttribut(Login) });
            // A new result to which no error is added.
            var retour = new RetourAvecListErreur();
            return retour;
        }

        #endregion

        #region override

        public override bool Equals(object? obj)
        {
            // Users are equal when their Identifiant values match; for null or a non-Utilisateur
            // the right-hand side is null.
            return Identifiant == (obj as Utilisateur)?.Identifiant;
        }

        #region ICopyable

        /// <summary>
        /// Uses the private constructor; the returned instance is empty until Copy fills it.
        /// </summary>
        public override ICopyable CreerInstance() => new Utilisateur();

        #endregion
        #region IEnregistrable
        /// <summary>
        /// Charge les données depuis le groupe de premier niveau
        /// </summary>
        /// <param name="groupe">Le groupe source</param>
        /// <param name="args">Arguments de chargement</param>
        /// <param name="isChargerDepuisGray">Charger depuis Gray.</param>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();
            // Base state loads first, and on failure the base result is returned before any user
            // field is read.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourBase.IsOperationReussie)
                return retourBase;

            // Each default matches the one Enregistrer passes for the same key: empty strings, -1
            // for the licence id and true for IsActif.
            Login = groupe.GetProprieteAndRemove(Cles.Securite.Utilisateur.Login, null, string.Empty, null)!;
            NomUtilisateur = groupe.GetProprieteAndRemove(Cles.Securite.Utilisateur.Nom, null, string.Empty, null);
            Prenom = groupe.GetProprieteAndRemove(Cles.Securite.Utilisateur.Prenom, null, string.Empty, null);
            Email = groupe.GetProprieteAndRemove(Cles.Securite.Utilisateur.Email, null, string.Empty, null);
            // A missing key yields -1, so the loaded user is not a licence user.
            IdUtilisateurLicence = groupe.GetProprieteAndRemove<int>(Cles.Securite.Utilisateur.IdentifiantUtilisateurLicence, null, -1, null);
            IsActif = groupe.GetProprieteAndRemove<bool>(Cles.Securite.Utilisateur.IsActif, null, true, null);

            // Must follow the Login read, because Post_Charger builds the Login attribute from it.
            var retourPostCharger = Post_Charger();
            if (!retourPostCharger.IsOperationReussie)
                retour.AddRange(retourPostCharger);
            return retour;
        }

        /// <summary>
        /// Enregistre l'objet que l'on veut persistant
        /// </summary>
        /// <param name="groupe">Le groupe racine ou l'objet insèrera ses informations</param>
        /// <param name="args">Arguments d'enregistrement</param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Origin is recomputed for each field. A licence user is never ActiveDirectory here,
            // so its names are written even when IsAD is true.
            if (GetOrigineUtilisateur() != EnumOrigineUtilisateur.ActiveDirectory)
                groupe.AjouterValeur(NomUtilisateur, Cles.Securite.Utilisateur.Nom, string.Empty);
            if (GetOrigineUtilisateur() != EnumOrigineUtilisateur.ActiveDirectory)
                groupe.AjouterValeur(Prenom, Cles.Securite.Utilisateur.Prenom, string.Empty);
            if (GetOrigineUtilisateur() != EnumOrigineUtilisateur.ActiveDirectory)
                groupe.AjouterValeur(Email, Cles.Securite.Utilisateur.Email, string.Empty);
            // Written for every origin, unlike the three name fields above.
            groupe.AjouterValeur(IsActif, Cles.Securite.Utilisateur.IsActif, true);

            //à la fin pour bien être à la fin
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(Login, Cles.Securite.Utilisateur.Login, string.Empty);
            // Charger reads these two values after base.Charger too.
            groupe.AjouterValeur(IdUtilisateurLicence, Cles.Securite.Utilisateur.IdentifiantUtilisateurLicence, -1);
        }
        #endregion
        #region IComparable, ICopyable et IClone
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Base state is copied before the type check, which then throws InterneException for
            // any element that is not a Utilisateur.
            base.Copy(elementACopier, copyArgs);

            if ((elementACopier as Utilisateur) == null)
                throw new InterneException($"Impossible de copier {elementACopier.GetType()} sur {GetType()}");

            var utilisateurACopier = (Utilisateur)elementACopier;
            // Passing the manager reference on lets a clone from CreerInstance run admin checks
            // and group lookups.
            _GestionUtilisateurs = utilisateurACopier._GestionUtilisateurs;
            Login = utilisateurACopier.Login;
            NomUtilisateur = utilisateurACopier.NomUtilisateur;
            Prenom = utilisateurACopier.Prenom;
            Email = utilisateurACopier.Email;
            IdUtilisateurLicence = utilisateurACopier.IdUtilisateurLicence;
            IsActif = utilisateurACopier.IsActif;
            IsDesactiveSurCompte = utilisateurACopier.IsDesactiveSurCompte;
            IsChargedFromLicence = utilisateurACopier.IsChargedFromLicence;
            // Assigns the same list object, so appending to one user's categories also changes the
            // copy's.
            CategoriesLicence = utilisateurACopier.CategoriesLicence;
        }
        protected override void Initialiser()
        {
            // Each reset value equals the ValeurParDefaut declared on the matching property and
            // the default Charger uses.
            base.Initialiser();
            Login = string.Empty;
            NomUtilisateur = string.Empty;
            Prenom = string.Empty;
            Email = string.Empty;
            IdUtilisateurLicence = -1;
            IsActif = true;
            IsDesactiveSurCompte = false;
            IsChargedFromLicence = false;
            // A new list, so an instance reset here no longer shares a list assigned by Copy.
            CategoriesLicence = new List<CategorieLicence>();
        }

        // Spécialisation C#
        public override string Cle => Cles.Securite.Utilisateur.CleClasse;

        #endregion
        #endregion
    }
}
