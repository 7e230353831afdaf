/*
 * View model for a wizard that re-authenticates a client project's server. The constructor fills
 * the login fields from the server configuration and starts at the authentication step. The Etape
 * property drives the button labels. EtapeSuivanteCommand runs EtapeSuivante. At the
 * authentication step, it gets an authentication service and hands it to the base Valider.
 * GetServiceAuthentification reuses a service already held by the project's persistence before
 * falling back to the base lookup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

internal sealed partial class AjoutServeurVM : AuthentificationProjetBaseVM
{
	private static readonly String TitrePropertyName = ReflexionHelper<AjoutServeurVM>.GetNomMembreAvecAjout(n => n.Titre);
	private static readonly String EtapePropertyName = ReflexionHelper<AjoutServeurVM>.GetNomMembreAvecAjout(n => n.Etape);
	private static readonly String LibelleBoutonPrecedentPropertyName = ReflexionHelper<AjoutServeurVM>.GetNomMembreAvecAjout(n => n.LibelleBoutonPrecedent);
	private static readonly String LibelleBoutonSuivantPropertyName = ReflexionHelper<AjoutServeurVM>.GetNomMembreAvecAjout(n => n.LibelleBoutonSuivant);

	readonly SourceProjetClient _SourceProjetClient = null;
	readonly Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> _GetCallbackPersistance = null;
	readonly Boolean _IsValiderAvecOption = false;

	String _Titre = null;
	EnumEtapeAjoutServeur _Etape;
	ICommand _EtapeSuivanteCommand = null;
	ICommand _EtapePrecedenteCommand = null;

	internal AjoutServeurVM(SourceProjetClient sourceProjetClient, String texteErreur, Boolean isDroitProduitCreation, Func<SourceProjetClient, Projet, IAuthentificationPersistanceMySystemCallback> getCallbackPersistance, Boolean isValiderAvecOption)
	{
		// Etape is set first, so its setter raises change notices for the step-dependent labels
		// before the other fields are filled.
		Etape = EnumEtapeAjoutServeur.EtapeAuthentification;
		_SourceProjetClient = sourceProjetClient;
		_GetCallbackPersistance = getCallbackPersistance;
		_IsDroitProduitCreation = isDroitProduitCreation;
		_NomProjet = sourceProjetClient.Nom;
		_IsValiderAvecOption = isValiderAvecOption;

		ConfigurationServeur configurationServeur = sourceProjetClient.Serveur.ConfigurationServeur;
		// The title is rs_Serveur, then the text returned by TextLookup.abt for that number, then
		// the configured server name.
		Titre = Traduction.rs_Serveur + TextLookup.abt(1998387192) + configurationServeur.Serveur;
		// The password starts as the result of MyDES.Crypter on an empty string with the
		// configured login, not as a stored password.
		PasswordCrypted = MyDES.Crypter(String.Empty, configurationServeur.Login);
		Login = configurationServeur.Login;
		Compte = sourceProjetClient.Serveur.Compte.Nom;
		IsResterConnected = configurationServeur.IsResterConnected;
		AllerEtapeAuthentification();
		TexteErreur = texteErreur;
	}

	public String Titre
	{
		get { return _Titre; }
		private set
		{
			_Titre = value;
			OnPropertyChanged(TitrePropertyName);
		}
	}

	public EnumEtapeAjoutServeur Etape
	{
		get { return _Etape; }
		// The button labels are computed from _Etape, so each step change must also notify
		// LibelleBoutonPrecedent, LibelleBoutonSuivant and the base's account-count description.
		private set
		{
			_Etape = value;
			OnPropertyChanged(EtapePropertyName);
			OnPropertyChanged(TitrePropertyName);
			OnPropertyChanged(LibelleBoutonPrecedentPropertyName);
			OnPropertyChanged(LibelleBoutonSuivantPropertyName);
			OnPropertyChanged(AuthentificationProjetBaseVM.LibelleDescriptionNbComptePropertyName);
		}
	}

	public String LibelleBoutonPrecedent
	{
		get
		{
			// Only the login step offers Cancel. Every other step offers Previous.
			if (_Etape != EnumEtapeAjoutServeur.EtapeLogin)
			{
				return Traduction.rs_Precedent;
			}
			return Traduction.rs_Annuler;
		}
	}

	public String LibelleBoutonSuivant
	{
		get
		{
			// Login shows "identify", authentication shows "validate", and any other step falls
			// back to "next".
			switch (_Etape)
			{
				case EnumEtapeAjoutServeur.EtapeLogin:
					return Traduction.rs_SIdentifier;
				case EnumEtapeAjoutServeur.EtapeAuthentification:
					return Traduction.rs_Valider;
				default:
					return Traduction.rs_Suivant;
			}
		}
	}

	public ICommand EtapeSuivanteCommand
	{
		// The command is built on first read and the same instance is returned after that.
		get { return _EtapeSuivanteCommand ?? (_EtapeSuivanteCommand = new DelegateCommand(EtapeSuivante)); }
	}

	public ICommand EtapePrecedenteCommand
	{
		get { return _EtapePrecedenteCommand ?? (_EtapePrecedenteCommand = new DelegateCommand(EtapePrecedente)); }
	}

	protected override (RetourAvecErreurEtWarning, ServiceAuthentificationClient) GetServiceAuthentification(ConfigurationServeur configurationServeur, CancellationToken? cancellationToken = null)
	{
		// A service the project already holds is returned with an empty success result, which
		// skips the base lookup for that configuration.
		ServiceAuthentificationClient serviceAuthentification = _SourceProjetClient.PersistanceProjet.GetAuthentification();
		if (serviceAuthentification != null)
		{
			return (new RetourAvecErreurEtWarning(EnumRetour.Succes, String.Empty, String.Empty), serviceAuthentification);
		}
		return base.GetServiceAuthentification(configurationServeur, cancellationToken);
	}

	protected override Task<IRetourAvecErreur> InnerValider(ServiceAuthentificationClient serviceAuthentification)
	{
		// Always reports success without doing any work, so Valider's outcome rests on the base's
		// own steps.
		return Task.FromResult<IRetourAvecErreur>(RetourAvecErreur.OperationReussie);
	}

	/// <summary>
	/// Async void, because a DelegateCommand calls it. Steps other than login and authentication do
	/// nothing.
	/// </summary>
	private async void EtapeSuivante()
	{
		switch (_Etape)
		{
			case EnumEtapeAjoutServeur.EtapeLogin:
				AllerEtapeAuthentification();
				break;
			case EnumEtapeAjoutServeur.EtapeAuthentification:
				(RetourAvecErreurEtWarning retour, ServiceAuthentificationClient serviceAuthentification) = GetServiceAuthentification(_SourceProjetClient.Configuration);
				// Only Erreur stops here. A result carrying warnings still goes on to Valider.
				if (retour.Resultat == EnumRetour.Erreur)
				{
					Prompt.ShowRetourAvecErreurEtWarning(retour);
					return;
				}
				// The project's configuration is passed with no cancellation token. The first two
				// flags are fixed at true, and the option flag comes from the constructor.
				await Valider(serviceAuthentification, true, true, _IsValiderAvecOption);
				break;
		}
	}
}
