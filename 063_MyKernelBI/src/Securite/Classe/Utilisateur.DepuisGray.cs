using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Securite.Helper;
using MyIdentity.BI.Securite.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Enum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyIdentityProvider.Abstraction.Classe;

namespace MyKernel.BI.Securite.Classe
{
	/// <summary>
	/// La représentation d'un Utilisateur dans le kernel
	/// </summary>
	[DebuggerDisplay("Nom = {Login}")]
	[ClasseAutomatized(Cle = "User", HasPostCharger = true)]
	public sealed partial class Utilisateur : UtilisateurBase, ICopyable
	{
		#region Contructeur

		private Utilisateur()
			: base()
		{

		}

		/// <summary>
		/// Créer une nouvelle instance de la classe <see cref="Utilisateur"/>
		/// </summary>
		/// <param name="generateurIdentifiantModele">Le fournisseur de modèle</param>
		/// <param name="gestionUtilisateurs">Le gestionnaire d'utilisateurs</param>
		public Utilisateur(IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs gestionUtilisateurs)
			: base(generateurIdentifiantModele, gestionUtilisateurs)
		{
			_GestionUtilisateurs = gestionUtilisateurs;
		}

		/// <summary>
		/// Créer une nouvelle instance de la classe <see cref="Utilisateur" /> en initialisant le nom
		/// </summary>
		/// <param name="generateurIdentifiantModele">Le fournisseur de modèle</param>
		/// <param name="gestionUtilisateurs">Le gestionnaire d'utilisateurs</param>
		/// <param name="login">Le login de l'utilisateur</param>
		public Utilisateur(IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs gestionUtilisateurs, string login)
			: this(generateurIdentifiantModele, gestionUtilisateurs)
		{
			Login = login;
		}

		/// <summary>
		/// Créer une nouvelle instance de la classe <see cref="Utilisateur"/> depuis un utilisateur Gray
		/// </summary>
		/// <param name="utilisateurGray">Les informations depuis gray</param>
		/// <param name="generateurIdentifiantModele">Le générateur d'identifiant pour les modèles</param>
		/// <param name="gestionUtilisateurs">Le gestionnaire d'utilisateurs</param>
		internal Utilisateur(UtilisateurGray utilisateurGray, IFournisseurModele generateurIdentifiantModele, GestionUtilisateurs gestionUtilisateurs)
			: base(utilisateurGray, generateurIdentifiantModele, gestionUtilisateurs)
		{
			_GestionUtilisateurs = gestionUtilisateurs;

			// Gray supplies only one name, so Login, NomUtilisateur and Prenom all get the same
			// value.
			Login = utilisateurGray.Nom;
			NomUtilisateur = utilisateurGray.Nom;
			Prenom = utilisateurGray.Nom;
			Email = utilisateurGray.Email;
			// Attributs is assigned from utilisateurGray.Attributs.
			Attributs = utilisateurGray.Attributs;
		}

		#endregion

		#region Liste des propriétés

        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        public string Login
		{
			get => _Login;
			set => _Login = value;
		}

        [ProprieteAutomatized(Cle = "LastName", ValeurParDefaut = "", ConditionEnregistrer = nameof(Origine) + " != EnumOrigineUtilisateur." + nameof(EnumOrigineUtilisateur.ActiveDirectory), OrdreEnregistrer = -6)]
        public string NomUtilisateur
		{
			get => _NomUtilisateur;
			set => _NomUtilisateur = value;
		}

        [ProprieteAutomatized(Cle = "FirstName", ValeurParDefaut = "", ConditionEnregistrer = nameof(Origine) + " != EnumOrigineUtilisateur." + nameof(EnumOrigineUtilisateur.ActiveDirectory), OrdreEnregistrer = -5)]
        public string Prenom
		{
			get => _Prenom;
			set => _Prenom = value;
		}

        [ProprieteAutomatized(Cle = "Email", ValeurParDefaut = "", ConditionEnregistrer = nameof(Origine) + " != EnumOrigineUtilisateur." + nameof(EnumOrigineUtilisateur.ActiveDirectory), OrdreEnregistrer = -4)]
        public string Email
		{
			get => _Email;
			set => _Email = value;
		}

		/// <summary>
		/// Licence takes precedence over AD: a user with IdUtilisateurLicence != -1 is Licence even
		/// when IsAD is true. This value decides whether names and e-mail are saved.
		/// </summary>
		internal EnumOrigineUtilisateur Origine => this switch
		{
			{ IsUserLicence: true } => EnumOrigineUtilisateur.Licence,
			{ IsAD: true } => EnumOrigineUtilisateur.ActiveDirectory,
			_ => EnumOrigineUtilisateur.Application
		};

		/// <summary>
		/// L'identifiant utilisateur dans la base de données des licences
		/// </summary>
		[ProprieteAutomatized(Cle = "IdUserLicence", ValeurParDefaut = -1)]
		public int IdUtilisateurLicence
		{
			get => _IdUtilisateurLicence;
			set => _IdUtilisateurLicence = value;
		}

		/// <summary>
		/// -1 is the "no licence account" sentinel, matching the default of IdUtilisateurLicence
		/// and the load and reset values.
		/// </summary>
		public bool IsUserLicence => IdUtilisateurLicence != -1;

        [ProprieteAutomatized(Cle = "IsActive", ValeurParDefaut = true, OrdreEnregistrer = -3)]
        public bool IsActif
		{
			get => _IsActif;
			set => _IsActif = value;
		}

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        public bool IsDesactiveSurCompte
        {
            get => _IsDesactiveSurCompte;
            private set => _IsDesactiveSurCompte = value;
        }

        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        internal bool IsChargedFromLicence
        {
            get => _IsChargedFromLicence;
            private set => _IsChargedFromLicence = value;
        }

		/// <summary>
		/// Permet de savoir si l'utilisateur est admin
		/// </summary>
		[Obsolete("Utiliser la méthode de GestionUtilisateurs à la place")]
		public bool IsUtilisateurAdmin => _GestionUtilisateurs.IsUtilisateurAdmin(this);


		/// <summary>
		/// Permet de migrer les autorisations reçu depuis Gray
		/// </summary>
		protected override void MigrerAutorisationModele()
		{
			// Migration only runs for a user built from a Gray user. A user already loaded from
			// the kernel base keeps its stored authorisations.
			if (_UtilisateurGray == null)
			{
				//L'utilisateur existait déjà dans la base kernel.BI
				return;
			}

			// Administrators get no migrated restrictions.
			if (_GestionUtilisateurs.IsUtilisateurAdmin(this))
			{
				//Administrateur
				return;
			}

			//Récupérer le groupe
			UtilisateurGroupe groupe = _GestionUtilisateurs.Groupes.First(u => u.Utilisateurs.Contains(this));
			// A base group copies every Gray model authorisation as AutorisedModification. Entries
			// whose GetModele() returns null are skipped.
			if (groupe.IsGroupeBase)
			{
				//Récupérer les autorisations sur les modèles depuis gray
				foreach (UtilisateurAutorisationModele autorisation in _UtilisateurGray.Autorisations)
				{
					if (autorisation.GetModele() != null)
					{
						Autorisations.Add(new Autorisation<Modele>(autorisation.GetModele(), EnumAutorisation.AutorisedModification));
					}
				}
			}
			else
			{
				// Non-base group: add an explicit Interdit only for models absent from the Gray
				// authorisations and present in the group's own authorisations. Models the group
				// does not list get no entry here.
				foreach (Modele modele in _GenerateurIdentifiantModele.GetModeles().Where(modele => _UtilisateurGray.Autorisations.All(autorisation => autorisation.GetModele()?.Identifiant != modele.Identifiant)))
				{
					//On ajoute toujours des blocages sur les modèles si ils n'existent pas dans les groupes spécifiques (sinon ils auraient plus de restrictions)
					if (groupe.Autorisations.Any(autorisationGroupe => autorisationGroupe.Identifiant == modele.Identifiant))
					{
						Autorisations.Add(new Autorisation<Modele>(modele, EnumAutorisation.Interdit));
					}
				}
			}
		}

		/// <summary>
		/// Permet de migrer les autorisations sur les champs associés aux modèles reçu depuis Gray
		/// </summary>
		protected override void MigrerAutorisationsChamps()
		{
			if (_UtilisateurGray == null)
			{
				//L'utilisateur existait déjà dans la base kernel.BI
				return;
			}

			if (_GestionUtilisateurs.IsUtilisateurAdmin(this))
			{
				//Administrateur
				return;
			}

			// First throws when the user is in no group. A field ban is kept only for a base
			// group, or when the group's authorisations list an identifier equal to the field
			// name.
			UtilisateurGroupe groupe = _GestionUtilisateurs.Groupes.First(u => u.Utilisateurs.Contains(this));

			foreach (UtilisateurAutorisationModele autorisation in _UtilisateurGray.Autorisations)
			{
				foreach (string champ in autorisation.GetChampsInterdits().Where(champ => groupe.IsGroupeBase || groupe.Autorisations.Any(autorisationGroupe => autorisationGroupe.Identifiant == champ)))
				{
					AutorisationsChamp.Add(new AutorisationModeleChamp(autorisation.GetModele(), champ, EnumAutorisation.Interdit));
				}
			}
		}

		/// <summary>
		/// Permet de migrer les filtres personnalisés
		/// </summary>
		protected override void MigrerAutorisationsFiltres()
		{
			if (_UtilisateurGray == null)
			{
				//L'utilisateur existait déjà dans la base kernel.BI
				return;
			}

			if (_GestionUtilisateurs.IsUtilisateurAdmin(this))
			{
				//Administrateur
				return;
			}

			// The group filter is cloned so that later edits to FiltreWhere do not touch the Gray
			// object. The filter is copied only when it has an active filter, otherwise
			// FiltreWhere is left as it is.
			if (_UtilisateurGray.GetFiltreGroupe().HasFiltreActif())
			{
				//Le filtre
				FiltreWhere = _UtilisateurGray.GetFiltreGroupe().Cloner();
			}
		}
		#endregion

		#region Liste des méthodes

		internal override string Identification => Login;

		protected override string GetNom()
		{
			return NomUtilisateur;
		}

		#endregion

		#region Visible

		/// <summary>
		/// Permet de charger un utilisateur à partir d'un DTO distant
		/// </summary>
		/// <param name="info">Le DTO distant</param>
		public void ChargerFromLicence(UserLicenceDTO info)
		{
			Login = info.Login;
			NomUtilisateur = info.Nom;
			Prenom = info.Prenom;
			Sid = info.Sid;
			Email = info.Email;
			// An inactive remote account forces IsActif to false and marks IsDesactiveSurCompte.
			// An active remote account never switches IsActif back on.
			if(!info.IsActive)
			{
				IsDesactiveSurCompte = true;
				IsActif = false;
			}
			IdUtilisateurLicence = info.Id;
			IsChargedFromLicence = true;
			// The LOGIN_UTILISATEUR attribute is replaced with a single value holding the current
			// Login.
			Attributs[new Attribut(Kernel.Attribut.LOGIN_UTILISATEUR)] = [new(Login)];
		}

		/// <summary>
		/// Permet de charger les informations d'un utilisateur Ldap
		/// </summary>
		/// <param name="info">Les informations Ldap</param>
		/// <param name="chargerLogin">Si true charge systématiquement le login depuis les informations Ldap</param>
		public void ChargerFromLdap(InfoUtilisateurIdentityProvider info, bool chargerLogin = false)
		{
			// Login is taken from LDAP only for licence users or when chargerLogin is set.
			// Otherwise it is cleared to an empty string, and the LOGIN_UTILISATEUR attribute
			// below is then set to an empty string too.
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
			IsChargedFromLdap = true;
			Attributs[new Attribut(Kernel.Attribut.LOGIN_UTILISATEUR)] = [new(Login)];
		}

		/// <summary>
		/// Permet de récupérer les attributs de cet utilisateur
		/// </summary>
		/// <param name="cle">La clé de recherche</param>
		/// <returns>La liste des attributs</returns>
		public List<AttributExecution> GetAttributsUtilisateur(string cle)
		{
			List<AttributExecution> result = [];
			Attribut attribut = new(cle);

			// The user's own values come first with the flag false and no group name, followed by
			// one entry per group that defines the key. The result is empty when no one defines
			// it.
			if (Attributs.TryGetValue(attribut, out List<ValeurAttribut>? valeur))
			{
				result.Add(new(valeur, false, string.Empty));
			}

			//Les attributs du groupe
			foreach (UtilisateurGroupe groupe in _GestionUtilisateurs.GetGroupesDeUtilisateur(this))
			{
				if (groupe.Attributs.TryGetValue(attribut, out List<ValeurAttribut>? valeurGroupe))
				{
					result.Add(new(valeurGroupe, true, groupe.Nom));
				}
			}

			return result;
		}

		/// <summary>
		/// Permet d'obtenir le prénom plus le nom de cet utilisateur
		/// </summary>
		internal string PrenomEtNom => Prenom + " " + NomUtilisateur;

		/// <summary>
		/// Permet d'obtenir le préfix a utilise pour le login
		/// </summary>
		/// <param name="type">Le type du filtre a utilise</param>
		/// <returns>Le préfix</returns>
		public override string GetPrefixeIdentifiant(FiltreBase type)
		{
			return "u";
		}

		/// <summary>
		/// permet de dissocier un utilisateur du serveur active directory
		/// </summary>
		internal void DissocierAD()
		{
			// Both load flags are cleared. Origine does not change, because it depends on
			// IdUtilisateurLicence and IsAD.
			IsChargedFromLicence = false;
			IsChargedFromLdap = false;
		}

		/// <summary>
		/// Méthode permettant de recharger simplement le login de l'utilisateur
		/// </summary>
		/// <returns>Un objet retour</returns>
		private RetourAvecListErreur RechargeSpecifique()
		{

			Attributs[new Attribut(Kernel.Attribut.LOGIN_UTILISATEUR)] = [new(Login)];

			return new RetourAvecListErreur();
		}
		#endregion

		#region ICopyable

		/// <summary>
		/// Equality is by Identifiant only. Two Utilisateur instances with a null Identifiant
		/// compare equal, and a non-Utilisateur object compares equal only if Identifiant is null.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Identifiant == (obj as Utilisateur)?.Identifiant;
		}

		public override ICopyable CreerInstance()
		{
			// The parameterless constructor leaves _GestionUtilisateurs unset. The instance must
			// be filled by Copy or Charger before any member that uses the manager is called.
			return new Utilisateur();
		}

		public override RetourAvecListErreur Charger(GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			RetourAvecListErreur retour = new();

			RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourBase.IsOperationReussie)
				return retourBase;

			// Each value is removed from the group once read. Defaults match Initialiser: empty
			// strings, licence id -1, active true.
			Login = groupe.GetProprieteAndRemove(Kernel.Attribut.LOGIN_UTILISATEUR_DB, ProprieteValeurParDefaut: string.Empty);
			NomUtilisateur = groupe.GetProprieteAndRemove(Kernel.Attribut.NOM_UTILISATEUR, ProprieteValeurParDefaut: string.Empty);
			Prenom = groupe.GetProprieteAndRemove(Kernel.Attribut.PRENOM_UTILISATEUR, ProprieteValeurParDefaut: string.Empty);
			Email = groupe.GetProprieteAndRemove(Kernel.Attribut.EMAIL_UTILISATEUR, ProprieteValeurParDefaut: string.Empty);
			IdUtilisateurLicence = groupe.GetProprieteAndRemove<int>(Kernel.Attribut.IDUTILISATEUR_LICENCE, ProprieteValeurParDefaut: -1);
			IsActif = groupe.GetProprieteAndRemove<bool>(Kernel.Attribut.IS_ACTIF_UTILISATEUR, ProprieteValeurParDefaut: true);

			// After loading, the LOGIN_UTILISATEUR attribute is rebuilt from the loaded Login so
			// the attribute and the property stay in step.
			RetourAvecListErreur retourChargement = RechargeSpecifique();
			if (!retourChargement.IsOperationReussie)
			{
				retour.AddRange(retourChargement);
			}

			return retour;

		}

		public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Names and e-mail are not written for Active Directory users, matching
			// ConditionEnregistrer on the properties. On load they then fall back to empty
			// strings.
			if (Origine != EnumOrigineUtilisateur.ActiveDirectory)
			{
				groupe.AjouterValeur(NomUtilisateur, Kernel.Attribut.NOM_UTILISATEUR, string.Empty);
			}

			if (Origine != EnumOrigineUtilisateur.ActiveDirectory)
			{
				groupe.AjouterValeur(Prenom, Kernel.Attribut.PRENOM_UTILISATEUR, string.Empty);
			}

			if (Origine != EnumOrigineUtilisateur.ActiveDirectory)
			{
				groupe.AjouterValeur(Email, Kernel.Attribut.EMAIL_UTILISATEUR, string.Empty);
			}

			groupe.AjouterValeur(IsActif, Kernel.Attribut.IS_ACTIF_UTILISATEUR, true);
			base.Enregistrer(groupe, args);
			// Login and the licence id are written after base.Enregistrer, unlike the other
			// fields. Keep this order if the store is order-sensitive.
			groupe.AjouterValeur(Login, Kernel.Attribut.LOGIN_UTILISATEUR_DB, string.Empty);
			groupe.AjouterValeur(IdUtilisateurLicence, Kernel.Attribut.IDUTILISATEUR_LICENCE, -1);
		}

		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);

			// The base copy runs before this type check, so a wrong type throws after the base
			// state has already been copied.
			if ((elementACopier as Utilisateur) is not Utilisateur utilisateur)
			{
				throw new InterneException($"Impossible de copier {elementACopier.GetType()} dans {GetType()}");
			}

			Login = utilisateur.Login;
			NomUtilisateur = utilisateur.NomUtilisateur;
			Prenom = utilisateur.Prenom;
			Email = utilisateur.Email;
			IdUtilisateurLicence = utilisateur.IdUtilisateurLicence;
			IsActif = utilisateur.IsActif;
			IsDesactiveSurCompte = utilisateur.IsDesactiveSurCompte;
			// IsChargedFromLdap is not copied here; the copy keeps its own value.
			IsChargedFromLicence = utilisateur.IsChargedFromLicence;
		}

		protected override void Initialiser()
		{
			base.Initialiser();

			Login = string.Empty;
			NomUtilisateur = string.Empty;
			Prenom = string.Empty;
			Email = string.Empty;
			// Resets the licence id to the -1 sentinel so the user reads as not from the licence.
			IdUtilisateurLicence = -1;
			IsActif = true;
			IsDesactiveSurCompte = false;
			IsChargedFromLicence = false;
		}

		public override string Cle => Kernel.Attribut.UTLILSATEUR;
		#endregion
	}
}
