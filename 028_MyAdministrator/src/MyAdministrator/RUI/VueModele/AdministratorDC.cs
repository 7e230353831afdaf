/*
 * Holds the administrator window's state: the open project, the server-administration and licence
 * views, the chosen role and the role-choice assistant, exposed as notifying properties and
 * commands for the view. The constructor builds the undo/redo manager first, then the
 * configuration manager, then the role list, and finally selects the first role. Selecting a role
 * notifies the manager, and the project's rules decide whether saving or going home is allowed.
 * Going home clears the project, server and licence properties and disposes their connections on a
 * background task.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using IxbeRix.RUI.VueModele;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class AdministratorDC : DataFriendsDCBase
	{
		private readonly ManagerConfigurationAdministratorVM _managerConfigurationAdministratorVM;
		private readonly UndoRedoManager _undoRedoManager;
		private bool _isAssistantChoixRoleVisible = true;
		/// <summary>
		/// Computes each property-name string once for the type from a lambda, so the setters can
		/// raise change notifications without passing literal names.
		/// </summary>
		static AdministratorDC()
		{
			SelectedProjetPropertyName = ReflexionHelper<AdministratorDC>.GetNomMembreAvecAjout<ProjetAdministratorDC>(c => c.SelectedProjet);
			AdministrationServeurPropertyName = ReflexionHelper<AdministratorDC>.GetNomMembreAvecAjout<AdministrateurServeurDC>(c => c.AdministrationServeur);
			LicencesPropertyName = ReflexionHelper<AdministratorDC>.GetNomMembreAvecAjout<SerialisationDC>(c => c.Licences);
			IsAssistantChoixRoleVisiblePropertyName = ReflexionHelper<AdministratorDC>.GetNomMembreAvecAjout<bool>(c => c.IsAssistantChoixRoleVisible);
			SelectedRolePropertyName = ReflexionHelper<AdministratorDC>.GetNomMembreAvecAjout<NommableValeurVM<EnumRoleAdministrator>>(c => c.SelectedRole);
			IsAdministrateurSystemePropertyName = ReflexionHelper<AdministratorDC>.GetNomMembreAvecAjout<bool>(c => c.IsAdministrateurSysteme);
		}

		public AdministratorDC(ManagerProjetAdministrator manager) : base(manager)
		{
			// The factory reads _selectedProjet each time the manager calls it, so undo entries
			// attach to whichever project is selected at that moment, not at construction.
			_undoRedoManager = new UndoRedoManagerForIModifiable(CreerUndoRedoIModifiable);

			_managerConfigurationAdministratorVM = new ManagerConfigurationAdministratorVM(manager, this, UndoRedoManager);
			_ManagerConfigurationDataFriendsVM = ManagerConfigurationAdministratorVM;

			var roles = EnumRoleAdministratorHelper.GetRoles();

			_roles = new MyObservableNommableValeurCollection<EnumRoleAdministrator>(roles.ToList(), e => e.ToString());
            // Comes last because the SelectedRole setter calls
            // ManagerConfigurationAdministratorVM.OnRoleSelectionneChanged, so both the manager
            // and _roles must already exist.
            SelectedRole = Roles.First();
		}

		public ManagerConfigurationAdministratorVM ManagerConfigurationAdministratorVM => _managerConfigurationAdministratorVM;

		#region UndoRedoManager

		public UndoRedoManager UndoRedoManager => _undoRedoManager;

		#endregion UndoRedoManager

		#region Projet

		public static string VersionProduit => Traduction.rs_Version + ": " + MyIdentity.BI.MyEditeur.Editeur.VersionComplete;

		private ProjetAdministratorDC _selectedProjet;
		private static readonly string SelectedProjetPropertyName;
		public ProjetAdministratorDC SelectedProjet
		{
			get => _selectedProjet;
			// The setter has no equality check, so assigning the same project still raises the
			// notification.
			internal set
			{
				_selectedProjet = value;
				OnPropertyChanged(SelectedProjetPropertyName);
			}
		}

		#endregion Projet

		#region AdministrationServeur

		private AdministrateurServeurDC _administrationServeur;
		private static readonly string AdministrationServeurPropertyName;
		public AdministrateurServeurDC AdministrationServeur
		{
			get => _administrationServeur;
			internal set
			{
				_administrationServeur = value;
				OnPropertyChanged(AdministrationServeurPropertyName);
			}
		}

		#endregion AdministrationServeur

		#region Licences

		private SerialisationDC _licences;
		private static readonly string LicencesPropertyName;
		public SerialisationDC Licences
		{
			get => _licences;
			set
			{
				_licences = value;
				OnPropertyChanged(LicencesPropertyName);
			}
		}

		#endregion Licences

		#region IsAssistantChoixRoleVisible

		private static readonly string IsAssistantChoixRoleVisiblePropertyName;
		public bool IsAssistantChoixRoleVisible
		{
			get => _isAssistantChoixRoleVisible;
			set
			{
				_isAssistantChoixRoleVisible = value;
				OnPropertyChanged(IsAssistantChoixRoleVisiblePropertyName);
			}
		}

		#endregion IsAssistantChoixRoleVisible

		#region Roles

		private readonly MyObservableNommableValeurCollection<EnumRoleAdministrator> _roles;
		public MyObservableNommableValeurCollection<EnumRoleAdministrator> Roles => _roles;

		private NommableValeurVM<EnumRoleAdministrator> _selectedRole;
		private static readonly string SelectedRolePropertyName;
		/// <summary>
		/// Also raises IsAdministrateurSysteme, because that value is derived from this one and has
		/// no setter of its own to notify.
		/// </summary>
		public NommableValeurVM<EnumRoleAdministrator> SelectedRole
		{
			get => _selectedRole;
			set
			{
				_selectedRole = value;
				OnPropertyChanged(SelectedRolePropertyName);
				OnPropertyChanged(IsAdministrateurSystemePropertyName);
				ManagerConfigurationAdministratorVM.OnRoleSelectionneChanged();
			}
		}

		private static readonly string IsAdministrateurSystemePropertyName;
		/// <summary>
		/// Relies on the constructor having set _selectedRole before anything reads this.
		/// </summary>
		public bool IsAdministrateurSysteme => _selectedRole.Valeur == EnumRoleAdministrator.AdministrateurSysteme;

		#endregion Roles

		#region Undo/Redo

		public ICommand AnnulerCommand => UndoRedoManager.AnnulerCommand;

		public ICommand RetablirCommand => UndoRedoManager.RetablirCommand;
		#endregion Undo/Redo

		#region EnregistrerProjet

		private ICommand _enregistrerProjet;
		public ICommand EnregistrerProjet
		{
			get
			{
				return _enregistrerProjet ?? (_enregistrerProjet = new DelegateCommand(EnregistrerProjetExecute, EnregistrerProjetCanExecute));
			}
		}

		/// <summary>
		/// With no project, saving is disabled. Otherwise every rule must be respected; an empty
		/// Regles list passes, because All returns true on an empty sequence.
		/// </summary>
		private bool EnregistrerProjetCanExecute()
		{
			if (_selectedProjet != null)
			{
				return _selectedProjet.Regles.All(e => e.IsRespected);
			}

			return false;
		}

		private void EnregistrerProjetExecute()
		{
			SelectedProjet.SauvegarderProjet();
		}

		#endregion EnregistrerProjet

		#region AssistantChoixAdminSystemeCommand

		private ICommand _assistantChoixAdminSystemeCommand;
		public ICommand AssistantChoixAdminSystemeCommand
		{
			get
			{
				return _assistantChoixAdminSystemeCommand ?? (_assistantChoixAdminSystemeCommand = new DelegateCommand(AssistantChoixAdminSystemeExecute));
			}
		}

		/// <summary>
		/// Hides the role-choice assistant and selects the system-administrator entry, which in
		/// turn notifies the configuration manager through the SelectedRole setter.
		/// </summary>
		private void AssistantChoixAdminSystemeExecute()
		{
			IsAssistantChoixRoleVisible = false;
			SelectedRole = Roles.First(e => e.Valeur == EnumRoleAdministrator.AdministrateurSysteme);
		}

		#endregion AssistantChoixAdminSystemeCommand

		#region AssistantChoixAdminProjetCommand

		private ICommand _assistantChoixAdminProjetCommand;
		public ICommand AssistantChoixAdminProjetCommand
		{
			get
			{
				return _assistantChoixAdminProjetCommand ?? (_assistantChoixAdminProjetCommand = new DelegateCommand(AssistantChoixAdminProjetExecute));
			}
		}

		private void AssistantChoixAdminProjetExecute()
		{
			IsAssistantChoixRoleVisible = false;
			SelectedRole = Roles.First(e => e.Valeur == EnumRoleAdministrator.AdministrateurProjet);
		}

		#endregion AssistantChoixAdminProjetCommand

		#region ChangerMotDePasseCommand

		private ICommand _changerMotDePasseCommand;
		public ICommand ChangerMotDePasseCommand
		{
			get
			{
				return _changerMotDePasseCommand ?? (_changerMotDePasseCommand = new DelegateCommand(ChangerMotDePasseExecute, ChangerMotDePasseCanExecute));
			}
		}

		/// <summary>
		/// Runs the password change step by step. A modal form collects the new password.
		/// Authentication is then initialised, the password is changed for the logged account and
		/// login, the stored password is updated if the connection is remembered, and the server
		/// projects are saved. Any failing step shows its error and returns, so later steps do not
		/// run. For example, if ModifierMotDePasse fails, PasswordCrypted stays unchanged. The
		/// finally block resets the cursor on every path, including early returns and when no
		/// project is selected.
		/// </summary>
		private void ChangerMotDePasseExecute()
		{
			try
			{
				if (SelectedProjet != null)
				{
					MyKernel.BI.BI.Classe.ConfigurationServeur configuration = SelectedProjet.SourceProjet.Configuration;

					MyKernel.BI.Securite.Classe.Utilisateur utilisateur = SelectedProjet.SourceProjet.UtilisateurLogged;

					FormChangerMotDePasse form = new FormChangerMotDePasse(SelectedProjet.SourceProjet.IsUtilisateurLoggedAdmin, configuration);
					if (WindowManager.ShowWindow(form, form, true, true))
					{
						WindowHelper.SetCursorWait();

						MyKernel.BI.BI.Classe.SourceProjetClient source = SelectedProjet.SourceProjet;
						// Account id and login are read before authentication is reinitialised,
						// and they are the values passed to ModifierMotDePasse.
						int accountId = source.LicenceLogged.AccountId;

						string login = utilisateur.Login;

						MyException.FW.Classe.RetourAvecErreurEtWarning retour = source.PersistanceProjet.InitialiserAuthentification(source.Configuration, SelectedProjet, MyKernel.RUI.Commun.EditeurRUI.Produit, true);
						if (retour.Resultat == MyException.FW.Classe.EnumRetour.Erreur)
						{
							GalroVik.FW.Classe.Prompt.ShowRetourAvecErreurEtWarning(retour);
							return;
						}

						MyException.FW.Classe.RetourAvecErreur retour2 = source.PersistanceProjet.GetAuthentification().ModifierMotDePasse(accountId, login, form.NouveauMotDePasse);
						if (!retour2.IsOperationReussie)
						{
							GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour2, string.Empty);
							return;
						}

						MyKernel.BI.BI.Classe.ConfigurationServeur configuration2 = source.Configuration;
						// The new password is copied into the configuration only when the user
						// chose to stay connected. The save that follows writes it out together
						// with the server projects.
						if (configuration2.IsResterConnected)
						{
							configuration2.PasswordCrypted = form.NouveauMotDePasse;
						}

						MyException.FW.Classe.RetourAvecErreur retour3 = ManagerConfigurationAdministratorVM.ManagerConfigurationProjet.EnregistrerServeursProjets();
						if (!retour3.IsOperationReussie)
						{
							GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour3, string.Empty);
							return;
						}

						GalroVik.FW.Classe.Prompt.ShowInformation(Traduction.rs_PasswordModified);
					}
				}
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}

		/// <summary>
		/// Disabled when no project, source or logged user is available, and for users flagged
		/// IsAD.
		/// </summary>
		private bool ChangerMotDePasseCanExecute()
		{
			MyKernel.BI.Securite.Classe.Utilisateur utilisateur = SelectedProjet?.SourceProjet?.UtilisateurLogged;
			if (utilisateur == null)
			{
				return false;
			}
			if (utilisateur.IsAD)
			{
				return false;
			}

			return true;
		}

		#endregion ChangerMotDePasseCommand

		/// <summary>
		/// While a project is open, leaving it is blocked until all of its rules are respected.
		/// Without a project, the base rule decides.
		/// </summary>
		protected override bool RetourAccueilCanExecute()
		{
			if (_selectedProjet != null)
			{
				return _selectedProjet.Regles.All(e => e.IsRespected);
			}

			return base.RetourAccueilCanExecute();
		}

		/// <summary>
		/// Returns true when there is nothing to save: the base check passed, no project is open,
		/// or the project is unmodified. Otherwise it asks the user and saves on Oui.
		/// </summary>
		public override bool VerifierEnregistrement()
		{
			if (!base.VerifierEnregistrement())
			{
				return false;
			}

			if (SelectedProjet == null)
			{
				return true;
			}

			if (!SelectedProjet.IsModified)
			{
				return true;
			}

			GalroVik.FW.MyEnum.EnumDialogResult result = GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_LeProjetPasEnregistrerVoulezVousEnregistrer, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Question, GalroVik.FW.MyEnum.EnumBoutonsDialog.OuiNon);
			if (result == GalroVik.FW.MyEnum.EnumDialogResult.Oui)
			{
				EnregistrerProjetExecute();
			}

			// Oui after saving and Non both let the caller proceed; any other result is a cancel.
			return result == GalroVik.FW.MyEnum.EnumDialogResult.Oui || result == GalroVik.FW.MyEnum.EnumDialogResult.Non;
		}

		/// <summary>
		/// Switching to the provider-selection view drops the open project.
		/// </summary>
		protected override void PreviewEtatVisualisationChanged(EnumEtatVisualisationGeneral value)
		{
			if (value == EnumEtatVisualisationGeneral.VueAccueilSelectionProvider)
			{
				SelectedProjet = null;
			}
		}

		/// <summary>
		/// References are copied to locals before the properties are nulled, so the background task
		/// can still dispose them. Nulling first lets bindings let go of the objects right away.
		/// Disposal runs on Task.Run, so this method returns without waiting for it.
		/// </summary>
		protected override void PreviewRetourAccueil()
		{
			base.PreviewRetourAccueil();

			ProjetAdministratorDC projet = SelectedProjet;
			SelectedProjet = null;
			AdministrateurServeurDC administrateurServeur = AdministrationServeur;
			AdministrationServeur = null;
			SerialisationDC licences = Licences;
			Licences = null;

			Task.Run(() =>
			{
				if (projet != null)
				{
					projet.SourceProjet.Dispose();
				}

				if (administrateurServeur != null)
				{
					administrateurServeur.ClientSerialisation.Dispose();
				}

				if (licences != null)
				{
					licences.ClientSerialisation.Dispose();
				}
			});
		}

		protected override void AProposExecute()
		{
			// The About dialog receives only the language manager from the project configuration.
			// The other arguments are null or true.
			AProposDC formAPropos = new MyKernel.RUI.VueModele.AProposDC(null, ManagerConfigurationAdministratorVM.ManagerConfigurationProjet.ManagerLangue, null, true);
			WindowManager.ShowWindow(new FormAPropos(formAPropos), formAPropos, true, true);
		}

		private UndoRedoIModifiable CreerUndoRedoIModifiable(UndoRedoBase e)
		{
			return new UndoRedoIModifiable(e, true, _selectedProjet);
		}
	}
}
