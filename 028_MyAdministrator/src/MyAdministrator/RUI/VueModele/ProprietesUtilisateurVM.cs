/*
 * Presents one bound user object for editing and display. The same bound object feeds the base
 * class, a filter-management data context and an attributes view-model. Edits to Nom, Prenom,
 * Email and IsActif are never written straight to the bound object. Each setter builds a
 * PropertyChangeUndo carrying the old value, the new value, a UtilisateurChamp key and a lambda
 * that applies a value, then hands it to the shared undo/redo manager. RaisePropertyChangedFor
 * maps those same keys to change notifications, and NotifyCoreProperties and NotifyAllProperties
 * refresh groups of properties at once. The class also resolves filters by identifier and tests
 * the user against a search string.
 */
#region Utilisation des namespaces

using MyCore.FW.Exceptions;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Linq;
using System.Windows;
using MyTranslation.FW;

#endregion

namespace MyAdministrator.RUI.VueModele
{
	/// <summary>
	/// Liste des proprietes d'un utilisateur de licences.
	/// </summary>
	public sealed class ProprietesUtilisateurVM :
		SelectedBaseVM<MyKernel.BI.Securite.Classe.Utilisateur>, Interface.IProprietesUtilisateurBaseVM, IFiltreGestionOwnerLight, MyKernel.BI.BI.Interface.IGenerateurIdentifiant<MyKernel.BI.BI.Classe.FiltreBase>, MyKernel.RUI.Commun.IDelivery, IRecherchable
	{
		#region Fields...
		/// <summary>
		/// Shared with the filter data context and the attributes view-model, so edits from all
		/// three go into one undo/redo history.
		/// </summary>
		private readonly MyKernel.RUI.UndoRedo.UndoRedoManager _undoRedoManager;
		private readonly UtilisateurVM _utilisateurVM;
		private readonly FiltreGestionAdministratorDC _filtreGestionDC;
		private readonly ProprieteAttributsVM _proprieteAttributs;

		/// <summary>
		/// Property names are taken from lambda expressions instead of string literals, so renaming
		/// a property also changes the name used in notifications.
		/// </summary>
		private static readonly string NomDeliveryName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<string>(p => p.NomDelivery);
		internal static readonly string LoginName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<string>(p => p.Login);
		internal static readonly string NomName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<string>(p => p.Nom);
		internal static readonly string PrenomName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<string>(p => p.Prenom);
		internal static readonly string EmailName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<string>(p => p.Email);
		private static readonly string IsUtilisateurExterneSansLicenceOrIsADSansLicenceName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<bool>(p => p.IsUtilisateurExterneSansLicenceOrIsADSansLicence);
		private static readonly string IsUtilisateurExterneSansLicenceName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<bool>(p => p.IsUtilisateurExterneSansLicence);
		internal static readonly string TypeUtilisateurName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<EnumTypeUtilisateurVM>(p => p.TypeUtilisateur);
		internal static readonly string IsUtilisateurAdminName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<bool>(p => p.IsUtilisateurAdmin);
		internal static readonly string IsActifName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<bool>(p => p.IsActif);
		internal static readonly string ToolTipDesactiveSurCompteName = ReflexionHelper<ProprietesUtilisateurVM>.GetNomMembreAvecAjout<string>(p => p.ToolTipDesactiveSurCompte);
		#endregion

		#region Constructeur...

		/// <summary>
		/// Constructeur avec parametres.
		/// </summary>
		internal ProprietesUtilisateurVM(UtilisateurVM p_utilisateurVM, MyKernel.BI.MyManager.Classe.ManagerProjetClient p_managerProjetClient, MyKernel.BI.BI.Classe.SourceProjetClient p_sourceProjetClient, WorkerManager p_workerManager, MyKernel.RUI.UndoRedo.UndoRedoManager p_undoRedoManager, ISelecteur p_selecteur)
			: base(p_utilisateurVM.ObjetBinded, p_selecteur)
		{
			_utilisateurVM = p_utilisateurVM;
			_undoRedoManager = p_undoRedoManager;
			// Relies on the base constructor having already set ObjetBinded from
			// p_utilisateurVM.ObjetBinded. The filter context gets its own SelecteurUnique,
			// separate from p_selecteur given to the base, and receives this instance as well.
			_filtreGestionDC = new FiltreGestionAdministratorDC(this.ObjetBinded, p_managerProjetClient, p_sourceProjetClient.PersistanceProjet.Projet.DossierPublies, this, p_sourceProjetClient, p_workerManager, p_undoRedoManager, new SelecteurUnique<IFiltreBaseVM>(string.Empty));
			_proprieteAttributs = new ProprieteAttributsVM(this.ObjetBinded, p_sourceProjetClient, _undoRedoManager);
		}
		#endregion

		#region Methodes internes...

		/// <summary>
		/// Retourne le vue-modele de l'utilisateur.
		/// </summary>
		internal UtilisateurVM GetUtilisateurVM()
		{
			return _utilisateurVM;
		}
		#endregion

		#region Proprietes...

		/// <summary>
		/// Retourne le filtre de gestion data context.
		/// </summary>
		public FiltreGestionAdministratorDC FiltreGestionDC { get { return _filtreGestionDC; } }

		/// <summary>
		/// Retourne les proprietes/attributs.
		/// </summary>
		public ProprieteAttributsVM ProprieteAttributs { get { return _proprieteAttributs; } }

		/// <summary>
		/// Retourne le nom a afficher pour le delivery.
		/// </summary>
		public string NomDelivery
		{
			get
			{
				// With Login "jdupont" this returns "jdupont". With a null or empty Login and Nom
				// "Martin", Prenom "Paul", it returns "Martin Paul".
				if (!string.IsNullOrEmpty(this.Login))
				{
					return this.Login;
				}
				return this.Nom + " " + this.Prenom;
			}
		}

		/// <summary>
		/// Retourne le login de l'utilisateur.
		/// </summary>
		public string Login { get { return this.ObjetBinded.Login; } }

		/// <summary>
		/// Retourne le nom.
		/// </summary>
		public string Nom
		{
			get
			{
				return this.ObjetBinded.NomUtilisateur;
			}
			set
			{
				// A blank name is refused and no undo entry is created. Raising PropertyChanged
				// makes the bound control read the unchanged name again, so the typed text is
				// discarded.
				if (string.IsNullOrWhiteSpace(value))
				{
					base.OnPropertyChanged(NomName);
					Prompt.ShowInformation(Traduction.rs_LeNomNePeutPasEtreVide);
					return;
				}
				// Stores the current name as the old value and the incoming value as the new one,
				// so the lambda can apply either one for undo or redo. The description is built
				// from _utilisateurVM.Nom at the moment of the edit.
				PropertyChangeUndo<string> undoRedo = new PropertyChangeUndo<string>(
					this,
					UtilisateurChamp.Nom,
					_utilisateurVM,
					(item, v) =>
					{
						item.ObjetBinded.NomUtilisateur = v;
					},
					this.ObjetBinded.NomUtilisateur,
					value,
					string.Format(Traduction.rs_ModifierNomUtilisateurX, _utilisateurVM.Nom));

				// The setter never assigns NomUtilisateur itself; the value only changes through
				// the lambda run via the manager.
				_undoRedoManager.AjouterEtDo(undoRedo);
			}
		}

		/// <summary>
		/// Retourne le prenom.
		/// </summary>
		public string Prenom
		{
			get { return this.ObjetBinded.Prenom; }
			set
			{
				// Same rule as Nom: a blank first name is refused, the control is refreshed and a
				// message is shown.
				if (string.IsNullOrWhiteSpace(value))
				{
					base.OnPropertyChanged(PrenomName);
					Prompt.ShowInformation(Traduction.rs_LePrenomNePeutPasEtreVide);
					return;
				}
				PropertyChangeUndo<string> undoRedo = new PropertyChangeUndo<string>(
					this,
					UtilisateurChamp.Prenom,
					_utilisateurVM,
					(item, v) =>
					{
						item.ObjetBinded.Prenom = v;
					},
					this.ObjetBinded.Prenom,
					value,
					string.Format(Traduction.rs_ModifierPrenomUtilisateurX, _utilisateurVM.Nom));

				_undoRedoManager.AjouterEtDo(undoRedo);
			}
		}

		/// <summary>
		/// Retourne l'email.
		/// </summary>
		public string Email
		{
			get { return this.ObjetBinded.Email; }
			set
			{
				// Unlike Nom and Prenom, there is no blank check, so an empty or null email is
				// recorded like any other value.
				PropertyChangeUndo<string> undoRedo = new PropertyChangeUndo<string>(
					this,
					UtilisateurChamp.Email,
					_utilisateurVM,
					(item, v) =>
					{
						item.ObjetBinded.Email = v;
					},
					this.ObjetBinded.Email,
					value,
					string.Format(Traduction.rs_ModifierEmailUtilisateurX, _utilisateurVM.Nom)
					);

				_undoRedoManager.AjouterEtDo(undoRedo);
			}
		}

		/// <summary>
		/// Retourne vrai si est un utilisateur externe sans licence ou AD sans licence, sinon faux.
		/// </summary>
		public bool IsUtilisateurExterneSansLicenceOrIsADSansLicence
		{
			// External users without a licence give true, and so do AD users without a licence.
			// Any licensed user gives false, because TypeUtilisateur returns AvecLicence first.
			get { return this.TypeUtilisateur == EnumTypeUtilisateurVM.ExterneSansLicence || (this.ObjetBinded.IsAD && this.TypeUtilisateur == EnumTypeUtilisateurVM.SansLicence); }
		}



		/// <summary>
		/// Retourne vrai si est un utilisateur externe sans licence, sinon faux.
		/// </summary>
		public bool IsUtilisateurExterneSansLicence
		{
			get { return this.TypeUtilisateur == EnumTypeUtilisateurVM.ExterneSansLicence; }
		}

		/// <summary>
		/// Retourne le type de l'utilisateur.
		/// </summary>
		public EnumTypeUtilisateurVM TypeUtilisateur
		{
			get
			{
				// The order of the checks matters: a licensed AD user is AvecLicence, not
				// SansLicence. Only a user that is neither licensed nor AD falls through to
				// ExterneSansLicence.
				if (this.ObjetBinded.IsUserLicence)
				{
					return EnumTypeUtilisateurVM.AvecLicence;
				}
				if (this.ObjetBinded.IsAD)
				{
					return EnumTypeUtilisateurVM.SansLicence;
				}
				return EnumTypeUtilisateurVM.ExterneSansLicence;
			}
		}

		/// <summary>
		/// Retourne vrai si l'utilisateur est administrateur.
		/// </summary>
		public bool IsUtilisateurAdmin { get { return this.ObjetBinded.IsUtilisateurAdmin; } }

		/// <summary>
		/// Notifier le changement IsUtilisateurAdmin
		/// </summary>
		internal void NotifyIsUtilisateurAdminChanged()
		{
			// IsUtilisateurAdmin has no setter here, so code that changes the admin flag elsewhere
			// must call this to refresh the binding.
			base.OnPropertyChanged(IsUtilisateurAdminName);
		}

		/// <summary>
		/// Retourne ou définit si le profil de l'utilisateur est actif.
		/// </summary>
		public bool IsActif
		{
			get { return this.ObjetBinded.IsActif; }
			set
			{
				// Built like the other setters, but it passes an extra false argument that they do
				// not.
				PropertyChangeUndo<bool> undoRedo = new PropertyChangeUndo<bool>(
					this,
					UtilisateurChamp.IsActif,
					_utilisateurVM,
					(item, v) =>
					{
						item.ObjetBinded.IsActif = v;
					},
					this.ObjetBinded.IsActif,
					value,
					string.Format(Traduction.rs_ModifierStatutUtilisateurX, _utilisateurVM.Nom),
					false);

				_undoRedoManager.AjouterEtDo(undoRedo);

				// The tooltip text depends on IsActif, so it is re-notified after the change goes
				// through the manager.
				base.OnPropertyChanged(ToolTipDesactiveSurCompteName);
			}
		}

		/// <summary>
		/// Retourne ou définit si l'utilisateur est désactivé sur un compte (a un compte plus important).
		/// </summary>
		public bool IsDesactiveSurCompte { get { return this.ObjetBinded.IsDesactiveSurCompte; } }

		/// <summary>
		/// Retourne le tooltip si désactivé sur compte.
		/// </summary>
		public string ToolTipDesactiveSurCompte
		{
			get
			{
				// Deactivation on the account wins over IsActif. With IsDesactiveSurCompte true,
				// the account message is returned even when IsActif is true.
				if (!this.IsDesactiveSurCompte)
				{
					if (!this.IsActif)
					{
						return Traduction.rs_Inactif;
					}
					else
					{
						return Traduction.rs_Actif;
					}
				}

				return Traduction.rs_UtilisateurDesactiveCompteIdPNePeutEtreActiveProjet;
			}
		}
		#endregion

		#region Methodes privees

		/// <summary>
		/// Notifier le changement de propriété.
		/// </summary>
		/// <param name="p_nomPropriete"></param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		internal void RaisePropertyChangedFor(UtilisateurChamp p_nomPropriete)
		{
			// Only Nom, Prenom, Email and IsActif are handled. Any other UtilisateurChamp throws
			// ArgumentOutOfRangeException, naming parameter 0 of this method (p_nomPropriete)
			// through reflection.
			switch (p_nomPropriete)
			{
				case UtilisateurChamp.Nom:
					base.OnPropertyChanged(NomName);
					break;

				case UtilisateurChamp.Prenom:
					base.OnPropertyChanged(PrenomName);
					break;

				case UtilisateurChamp.Email:
					base.OnPropertyChanged(EmailName);
					break;

				case UtilisateurChamp.IsActif:
					base.OnPropertyChanged(IsActifName);
					break;

				default:
					throw new ArgumentOutOfRangeException(ReflexionHelper<ProprietesUtilisateurVM>.GetNomParametreMethode(p => p.RaisePropertyChangedFor(UtilisateurChamp.Nom), 0));
			}
		}
       
		/// <summary>
		/// Notifier l'ensemble des propriétés.
		/// </summary>
		internal void NotifyCoreProperties()
		{
			this.RaisePropertyChangedFor(UtilisateurChamp.Nom);
			this.RaisePropertyChangedFor(UtilisateurChamp.Prenom);
			this.RaisePropertyChangedFor(UtilisateurChamp.Email);
			this.RaisePropertyChangedFor(UtilisateurChamp.IsActif);
			// NomDelivery is derived from Login, Nom and Prenom, so it must be refreshed with
			// them.
			base.OnPropertyChanged(NomDeliveryName);
		}

		/// <summary>
		/// Notifier l'ensemble des propriétés et informations sur la licence.
		/// </summary>
		internal void NotifyAllProperties()
		{
			// Adds the login-dependent and licence-dependent properties to the core set.
			// IsUtilisateurAdmin and ToolTipDesactiveSurCompte are not part of either group.
			this.NotifyCoreProperties();
			base.OnPropertyChanged(LoginName);
			base.OnPropertyChanged(TypeUtilisateurName);
			base.OnPropertyChanged(IsUtilisateurExterneSansLicenceName);
			base.OnPropertyChanged(IsUtilisateurExterneSansLicenceOrIsADSansLicenceName);
		}

		#endregion

		#region Methodes Publiques

		/// <summary>
		/// Mettre à jour les listes de filtres et verifier les valeurs.
		/// </summary>
		public void UpdateListesFiltres()
		{
			// Delegates entirely to the filter data context, which both refreshes its lists and
			// checks the values.
			this.FiltreGestionDC.UpdateListesFiltresEtVerifier();
		}

		/// <summary>
		/// Retourne l'objet associé à l'identifiant.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="type"></param>
		public MyKernel.BI.BI.Classe.FiltreBase GetByIdentifiant(string id, MyKernel.BI.BI.Classe.FiltreBase type)
		{
			// The type argument is not used. The lookup compares id with the Identifiant of each
			// filter in the bound user's FiltreWhere.
			return MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault<MyKernel.BI.BI.Classe.FiltreBase>(this.ObjetBinded.FiltreWhere.Enumerer(), id, filtre => filtre.Identifiant);
		}

		/// <summary>
		/// Retourne le prefixe pour le générateur d'identifiant.
		/// </summary>
		/// <param name="type"></param>
		public string GetPrefixeIdentifiant(MyKernel.BI.BI.Classe.FiltreBase type)
		{
			// Returns the same "@" prefix whatever filter type is passed.
			return @"@";
		}
		#endregion

		#region IFiltreAfficheVM
		/// <inheritdoc cref="IRecherchable.IsMatchRecherche(string, bool)"/>
		public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
		{


			// Fields are tried in order (Nom, Prenom, Login, Email) and the first match returns
			// true. Matching is a case-insensitive substring test in the current culture, so "dup"
			// matches "Dupont". Login and Email are checked for null before matching.
			if (this.Nom.Contains(recherche, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			if (this.Prenom.Contains(recherche, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			if (this.Login != null && this.Login.Contains(recherche, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
			if (this.Email != null && this.Email.Contains(recherche, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}


			// Reached only when none of the four fields contains the search text.
			return false;
		}
		#endregion
	}
}
