/*
 * Lets the user create or edit one server account. The constructor copies the account's server
 * configuration into editable properties and registers two rules: one requiring a server name,
 * and, when a list of existing accounts is given, one requiring the name to be unique in that
 * list. Changing Serveur or Port re-runs those rules. OkExecute writes the properties back to the
 * same ServeurCompte only when validation passes. It then saves that configuration to a file-based
 * configuration store under the configuration's key and closes the window with true; cancelling
 * closes it with false and leaves the account as it was.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

/// <summary>
/// V.M permettant de créer ou d'éditer un serveur.
/// </summary>
sealed partial class ServerAccountEditor : ProprieteVueModeleDCBaseBase
{
	#region Fields

	/// <summary>
	/// The account passed in is modified only in OkExecute, so edits stay in the backing fields
	/// until they are confirmed.
	/// </summary>
	private readonly ServeurCompte _serveur;

	#region Serveur

	private string _serveurBDD;
	/// <summary>
	/// The property name is computed once from the lambda and reused for every PropertyChanged
	/// notification of Serveur.
	/// </summary>
	private static readonly string ServeurMember = ReflexionHelper<ServerAccountEditor>.GetNomMembreAvecAjout(e => e.Serveur);
	private readonly RegleBase _regleServeurNotEmpty;
	private readonly RegleBase _regleServeurNomUnique;

	#endregion

	#region Port

	private int _portBDD;
	private static readonly string PortMember = ReflexionHelper<ServerAccountEditor>.GetNomMembreAvecAjout(e => e.Port);
	
	#endregion

	#region Mot de passe

	private string _mdpBDD;
	private static readonly string PasswordMember = ReflexionHelper<ServerAccountEditor>.GetNomMembreAvecAjout(e => e.Password);
	
	#endregion

	#region Rester connecté

	private bool _isResterConnected;
	private static readonly string RemenberMeMamber = ReflexionHelper<ServerAccountEditor>.GetNomMembreAvecAjout(e => e.RemenberMe);

	#endregion
	
	#region SSL

	private bool _isSSL;
	
	private static readonly string IsSslMamber = ReflexionHelper<ServerAccountEditor>.GetNomMembreAvecAjout(e => e.IsSSL);

	#endregion

	#endregion

	public ServerAccountEditor(ServeurCompte serveurCompte, [CanBeNull] List<ServeurCompte> listeServeurs = null)
	{
		_serveur = serveurCompte;

		_serveurBDD = serveurCompte.ConfigurationServeur.Serveur;
		_portBDD = serveurCompte.ConfigurationServeur.Port;
		_isSSL = serveurCompte.ConfigurationServeur.IsSSL;
		// Password and RemenberMe are set through their properties rather than their fields, so
		// they raise PropertyChanged during construction. The password is kept in its stored
		// encrypted form and is written back as is unless it is edited.
		Password = serveurCompte.ConfigurationServeur.PasswordCrypted;
		
		RemenberMe = serveurCompte.ConfigurationServeur.IsResterConnected;

		#region Règles
		// The not-empty check applies only while IsEditionMode is true. It is verified at once so
		// its state is current before the view binds to it.
		_regleServeurNotEmpty = new RegleStringVide(() => Serveur, () => IsEditionMode, MyTranslation.FW.Traduction.rs_UnServeurDoitEtreRenseigne);
		GetServeurRule().Verifier();
		
		Regles.Add(GetServeurRule());

		// Without a list the uniqueness rule is never created; the null-conditional calls in the
		// setters allow for that case.
		if (listeServeurs != null)
		{
			// The name is compared against the server name of every account in the list. If the
			// list includes the account being edited, its current name is one of them.
			_regleServeurNomUnique = new NomUniqueDansListe(() => Serveur, listeServeurs.Select(p => p.ConfigurationServeur.Serveur), MyTranslation.FW.Traduction.rs_NomServeurDoitEtreUnique);
			GetNomUniqueRule().Verifier();

			Regles.Add(GetNomUniqueRule());
		}
		#endregion
	}

	#region Properties

	public string Serveur
	{
		get => _serveurBDD;
		set
		{
			_serveurBDD = value;
			// Both rules are re-run before the notification, so the view reads the updated
			// validation state together with the new value.
			GetServeurRule()?.Verifier();
			GetNomUniqueRule()?.Verifier();

			OnPropertyChanged(ServeurMember);
		}
	}

	public int Port
	{
		get => _portBDD;
		set
		{
			_portBDD = value;
			GetNomUniqueRule()?.Verifier();
			OnPropertyChanged(PortMember);
		}
	}

	public string Password
	{
		get => _mdpBDD;
		set
		{
			_mdpBDD = value;
			OnPropertyChanged(PasswordMember);
		}
	}
	
	public bool RemenberMe
	{
		get => _isResterConnected;
		set
		{
			_isResterConnected = value;
			OnPropertyChanged(RemenberMeMamber);
		}
	}

	public bool IsSSL
	{
		get => _isSSL;
		set
		{
			_isSSL = value;
			OnPropertyChanged(IsSslMamber);
		}
	}

	#endregion
	protected override void Appliquer()
	{
		
	}

	protected override void OkExecute()
	{
		// When any registered rule fails, the method stops here and leaves both the window and the
		// account unchanged.
		if (!ValidateBeforeSave())
			return; // Il faut corriger les regles

		_serveur.ConfigurationServeur.Serveur = Serveur;
		_serveur.ConfigurationServeur.Port = Port;
		_serveur.ConfigurationServeur.IsResterConnected = RemenberMe;
		_serveur.ConfigurationServeur.PasswordCrypted = Password;
		_serveur.ConfigurationServeur.IsSSL = IsSSL;

		var persistanceConfigurationFichier = new PersistanceConfigurationFichier(MyKernel.RUI.Commun.EditeurRUI.Produit);
		// Order matters here: the configuration is first serialized into this group keyed by its
		// Cle, and only then is the filled group passed to the file store.
		var groupePersistantDico = new GroupePersistantDico(_serveur.ConfigurationServeur.Cle);

		_serveur.ConfigurationServeur.Enregistrer(groupePersistantDico, EnumEnregistrerArgs.CreateOrUpdate);
		
		persistanceConfigurationFichier.EnregistrerServeursComptes(groupePersistantDico);

		// True tells whoever opened the window that the edit was confirmed.
		WindowManager.CloseWindow(this, true);
	}

	protected override void AnnulerExecute()
	{
		WindowManager.CloseWindow(this, false);
	}
}
