/*
 * Abstract view model for editing an SMTP server's sender identity, address and authentication.
 * The constructor merges the given server into a freshly created instance and builds a URL and
 * port sub-model over the authentication parameters. It also prepares one parameter object for
 * each authentication type. Selecting a type swaps in the matching authentication view model and
 * makes its bound parameters current. It then rebuilds Regles from the email rule and that view
 * model's rules, and re-verifies both rules and warnings. Avertissements, unlike Regles, is filled
 * once: the OAuth2 warning plus the URL sub-model's rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using App.Views;
using JetBrains.Annotations;
using MyCore.FW.Helper;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.VueModeleBinder;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

/// <summary>
/// Le V.M correspond à un serveur SMTP.
/// </summary>
abstract partial class SmtpServerEditor : ProprieteVueModeleDCBase, IServeurSMTP
{
	#region Fields

	/// <summary>
	/// Edits host, port and protocol on the current authentication parameters; its changes feed
	/// OnConfigurationChanged and CanTestConnection.
	/// </summary>
	private readonly ConfigurationUrlVM _configurationUrlVm;
	/// <summary>
	/// One parameter object per authentication type, each built on the parameters as loaded at
	/// construction. Switching the type back and forth reuses the same object, while a new view
	/// model is built each time.
	/// </summary>
	private readonly Dictionary<EnumTypeAuthentification, IAuthentificationParametres> _dicoServeurSmtp;
	private readonly RegleEmailValide _regleEmail;
	private readonly RegleBase _regleIsOAuth2;
	private IReglesHolder _authentificationVM;
	private IAuthentificationParametres _authentificationParametresServeurSmtp;
	/// <summary>
	/// The current authentication type; both SelectedTypeAuthentification and IsAfficherAideEnLigne
	/// are derived from it.
	/// </summary>
	private EnumTypeAuthentification _serveurSmtpTypeAuthentification;
	private readonly ObservableCollection<ItemListeVM<EnumTypeAuthentification>> _typeAuthentifications;

	#region Nom d'expéditeur

	/// <summary>
	/// Member names are computed once from the lambdas and used as PropertyChanged keys.
	/// </summary>
	private static readonly string NomExpediteurMember = ReflexionHelper<SmtpServerEditor>.GetNomMembreAvecAjout(e => e.NomExpediteur);
	private string _nomExpediteur;

	#endregion

	#region Adresse email d'expéditeur

	private static readonly string EmailExpediteurMember = ReflexionHelper<SmtpServerEditor>.GetNomMembreAvecAjout(e => e.EmailExpediteur);
	private string _emailExpediteur;

	#endregion

	#region TypeAuthentification

	private static readonly string AuthentificationThisMemberNom = ReflexionHelper<SmtpServerEditor>.GetNomMembreAvecAjout(e => e.AuthentificationVM);
	private static readonly string SelectedTypeAuthentificationMemberNom = ReflexionHelper<SmtpServerEditor>.GetNomMembreAvecAjout(e => e.SelectedTypeAuthentification);

	#endregion

	#region IsAfficherAideEnLigne

	private static readonly string IsAfficherAideEnLigneMember = ReflexionHelper<SmtpServerEditor>.GetNomMembreAvecAjout(e => e.IsAfficherAideEnLigne);

	#endregion

	private static readonly List<string> ListeChaines = [StringTable.Get(774022299), StringTable.Get(774022368)];

	#endregion

	protected SmtpServerEditor(ServeurSMTP serveurSmtp, [CanBeNull] UndoRedoManager undoRedoManager)
		: base(false, undoRedoManager, true)
	{
		#region Recherche du serveur, configuration par défaut et surcharge du serveur par celui par défaut

		ServeurSMTP serveurSmtpDefaut;
		{
			var groupePersistantDico = new GroupePersistantDico();

			// The given server is serialized into an empty group, and a new instance of the same
			// type is loaded from it. This gives a separate instance that the editor changes in
			// place of the one passed in.
			serveurSmtpDefaut = (ServeurSMTP)serveurSmtp.CreerInstance();
			serveurSmtp.Enregistrer(groupePersistantDico, EnumEnregistrerArgs.InsertOrIgnore);
			serveurSmtpDefaut.Charger(groupePersistantDico, EnumEnregistrerArgs.InsertOrIgnore, false);

			// Surcharge du Serveur SMTP
			if (StringHelper.IsStringNullOrEmpty(serveurSmtpDefaut.AuthentificationParametres.Serveur))
				serveurSmtpDefaut.AuthentificationParametres.Serveur = new String(serveurSmtp.AuthentificationParametres.Serveur);
			// An empty server name or a port of -1 in the copy is filled from the original server.
			// For example, a loaded port of -1 with the original at 587 ends as 587.
			if (serveurSmtpDefaut.AuthentificationParametres.Port == -1)
				serveurSmtpDefaut.AuthentificationParametres.Port = serveurSmtp.AuthentificationParametres.Port;

			// From here on the editor works on the copy's parameters. The sender fields are
			// written straight to their backing fields, so no notification fires yet.
			AuthentificationParametres = serveurSmtpDefaut.AuthentificationParametres;
			_emailExpediteur = serveurSmtpDefaut.EmailExpediteur;
			_nomExpediteur = serveurSmtpDefaut.NomExpediteur;
		}

		#endregion

		#region Configuration

		// The port is bounded to 1 to 65535 and the protocol starts locked. IsAfficherAideEnLigne
		// unlocks it later for any type other than ClientCredentials.
		_configurationUrlVm = new ConfigurationUrlVM(AuthentificationParametres, EnumProtocoleHelper.GetProtocoleSmtp(), 1, 65535) { IsProtocoleVerrouilled = true };
		_configurationUrlVm.PropertyChanged += OnConfigurationChanged;
		_configurationUrlVm.PropertyChanged += CanTestConnection;

		#endregion

		#region Dico authentification

		// Both credential-based entries also receive the sender address as it stood at this point;
		// later edits to EmailExpediteur are not passed to them here.
		_dicoServeurSmtp = new Dictionary<EnumTypeAuthentification, IAuthentificationParametres>()
		{
			{ EnumTypeAuthentification.Aucun, new AucuneAuthentificationParametres(AuthentificationParametres) },
			{ EnumTypeAuthentification.LoginMdp, new AuthentificationLoginMotDePasseParametresSMTP(AuthentificationParametres, _emailExpediteur) },
			{ EnumTypeAuthentification.ClientCredentials, new AuthentificationClientCredentialParametresSMTP(AuthentificationParametres, _emailExpediteur) }
		};

		// Only the types that ServeurSMTP reports are offered, and each label is resolved through
		// GetLibelle. A type listed here but missing from the dictionary makes the selection
		// setter throw KeyNotFoundException.
		_typeAuthentifications = new ObservableCollection<ItemListeVM<EnumTypeAuthentification>>([.. ServeurSMTP.GetTypeAuthentifications().Select(p => new ItemListeVM<EnumTypeAuthentification>(p, () => p.GetLibelle()))]);

		#endregion

		#region Règles

		// The email format is enforced only under login and password authentication; with no
		// authentication or with client credentials, a malformed address passes.
		_regleEmail = new RegleEmailValide(() => EmailExpediteur, () => SelectedTypeAuthentification.Item == EnumTypeAuthentification.LoginMdp);
		// Yields an error result while client credentials are selected and null otherwise. It goes
		// into Avertissements, not Regles, so the rebuild in the selection setter never removes
		// it.
		_regleIsOAuth2 = new RegleLambda(() =>
				!Equals(SelectedTypeAuthentification.Item, EnumTypeAuthentification.ClientCredentials)
				? null
				: new MyException.FW.Classe.RetourAvecErreur(MyTranslation.FW.Traduction.rs_ActuallySMTPServerNotManageOauth)
			);
		Avertissements.Add(RegleIsOAuth2);
		Avertissements.AddRange(_configurationUrlVm.Regles);

		#endregion

		#region Sélection du type d'authentification

		// Assigning through the setter instead of the field builds the first authentication view
		// model and fills Regles. First throws if the current type is not among
		// TypeAuthentifications.
		CheckConfiguration();
		SelectedTypeAuthentification = TypeAuthentifications.First(p => p.Item == _serveurSmtpTypeAuthentification); // Force le changement de notification pour les regles.

		#endregion
	}

	~SmtpServerEditor()
	{
		_configurationUrlVm.PropertyChanged -= OnConfigurationChanged;
		_configurationUrlVm.PropertyChanged -= CanTestConnection;
	}

	#region Properties

	public ConfigurationUrlVM ConfigurationUrlVM => _configurationUrlVm;

	public RegleEmailValide RegleEmail => _regleEmail;

	public RegleBase RegleIsOAuth2 => _regleIsOAuth2;

	[NotNull]
	public IReglesHolder AuthentificationVM
	{
		get => _authentificationVM;
		private set => _authentificationVM = value;
	}

	public IAuthentificationParametres AuthentificationParametres
	{
		get => _authentificationParametresServeurSmtp;
		private set => _authentificationParametresServeurSmtp = value;
	}

	public ObservableCollection<ItemListeVM<EnumTypeAuthentification>> TypeAuthentifications => _typeAuthentifications;
	
	public ItemListeVM<EnumTypeAuthentification> SelectedTypeAuthentification
	{
		// The item is looked up from the stored type on each read rather than cached, so it always
		// matches the last type assigned.
		get => TypeAuthentifications.First(p => p.Item == _serveurSmtpTypeAuthentification);
		set
		{
			// The type is stored before any view model is built. That way IsAfficherAideEnLigne,
			// read below for ClientCredentials, already sees the new type and switches the
			// protocol to SMTPS.
			_serveurSmtpTypeAuthentification = value.Item;
			var serveurSmtpAuthentification = _dicoServeurSmtp[_serveurSmtpTypeAuthentification];
			
			// Dispatches on the runtime type of the stored parameters. Each branch makes the new
			// view model's bound object the current AuthentificationParametres, so the editor
			// exposes the parameters of the selected type.
			switch (serveurSmtpAuthentification)
			{
				case AucuneAuthentificationParametres parametresSmtpAucuneAuthentification:
					{
						var authentificationVM = new NoAuthenticationVM(parametresSmtpAucuneAuthentification);
						AuthentificationVM = authentificationVM;
						AuthentificationParametres = authentificationVM.ObjetBinded;
						break;
					}

				case AuthentificationLoginMotDePasseParametresSMTP authentificationLoginPasswordParametresSmtp:
					{
						var authentificationVM = new LoginPasswordAdapter(authentificationLoginPasswordParametresSmtp);
						AuthentificationVM = authentificationVM;
						AuthentificationParametres = authentificationVM.ObjetBinded;
						break;
					}

				case AuthentificationClientCredentialParametresSMTP parametresOauthClientCredential:
					{
						var authentificationVM = new ClientCredentialsVM(parametresOauthClientCredential, IsAfficherAideEnLigne);
						AuthentificationVM = authentificationVM;
						AuthentificationParametres = authentificationVM.ObjetBinded;
						break;
					}

				// Reached only for a parameter type that none of the cases above handles.
				default: throw new ArgumentOutOfRangeException();
			}

			// Regles is rebuilt from scratch so the rules of the previously selected type do not
			// remain; Avertissements is left as the constructor built it.
			Regles.Clear();
			Regles.Add(RegleEmail);
			Regles.AddRange(AuthentificationVM.Regles);

			// Notifying IsAfficherAideEnLigne makes bindings re-read it, and reading it reapplies
			// the protocol lock for the new type.
			OnPropertyChanged(SelectedTypeAuthentificationMemberNom);
			OnPropertyChanged(AuthentificationThisMemberNom);
			OnPropertyChanged(IsAfficherAideEnLigneMember);
			

			// Verification runs only once the rule lists and notifications are in place, checking
			// warnings first and then the rebuilt rules.
			RegleHelper.Verifier(Avertissements);
			RegleHelper.Verifier(Regles);
		}
	}
	
	public string NomExpediteur
	{
		get => _nomExpediteur;
		set
		{
			_nomExpediteur = value;
			OnPropertyChanged(NomExpediteurMember);
		}
	}
	
	public string EmailExpediteur
	{
		get => _emailExpediteur;
		set
		{
			_emailExpediteur = value;
			OnPropertyChanged(EmailExpediteurMember);
			// Only the email rule is re-checked, and that check is started asynchronously after
			// the notification.
			RegleEmail.VerifierAsync();
		}
	}

	public bool IsAfficherAideEnLigne
	{
		get
		{
			// Reading this getter has side effects: for client credentials it locks the protocol
			// and forces SMTPS, and for any other type it unlocks the protocol.
			if (_serveurSmtpTypeAuthentification == EnumTypeAuthentification.ClientCredentials)
			{
				ConfigurationUrlVM.IsProtocoleVerrouilled = true;
				ConfigurationUrlVM.SelectedProtocol = ConfigurationUrlVM.ProtocoleSupportes.First(p => Equals(p.Valeur, EnumProtocole.SMTPS));
			}
			else
			{
				ConfigurationUrlVM.IsProtocoleVerrouilled = false;
			}

			// Returns true only when OnConfigurationChanged returns true and client credentials
			// are selected. The protocol change above happens even when the result is false.
			return (OnConfigurationChanged() && _serveurSmtpTypeAuthentification == EnumTypeAuthentification.ClientCredentials);
		}
	}
	
	#endregion

	#region Commands

	/// <summary>
	/// The command is created on first access and then reused; CanTestConnection decides whether it
	/// can run.
	/// </summary>
	public ICommand TesterConnexionCommand => _testerConnexionCommand ??= new DelegateCommand(TestConnection, CanTestConnection);
	private DelegateCommand _testerConnexionCommand;

	/// <summary>
	/// The command is created on first access and then reused, and it can always run.
	/// </summary>
	public ICommand AfficherAideCommande => _afficherAideCommande ??= new DelegateCommand(ShowOnlineHelp);
	private DelegateCommand _afficherAideCommande;

	#endregion

	/// <inheritdoc />
	protected override void OkExecute()
	{
		CheckConfiguration();
		base.OkExecute();
	}
}
