/*
 * Holds the settings of a connection to a web service (data URL, authentication type and
 * credentials, OAuth URLs and token, refresh recurrence) and moves them through loading, saving,
 * copying and reset. Charger runs the base load, marks the object as fully or pre-loaded, reads
 * each property by key with a default, then calls LoadUrlsFromGroup for the plain-string URL keys
 * that the earlier steps leave in the group. Enregistrer writes the same keys, and both it and
 * Charger handle the OAuth token only when args is ExecutionTCPIP. Copy and Charger write into the
 * existing nested URL and token objects, so these must already exist, which Initialiser provides.
 * ContainerGenerateurIdentifiantChamp asks a list of field owners in turn to build a Champ and
 * keeps the first non-null result.
 */
namespace MyKernel.BI.BI.Classe;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

/// <summary>
/// Cette classe représente une connexion à un service web
/// </summary>
[DebuggerDisplay("ConnexionWebService Nom = {Nom} - {IdInstance}")]
[ClasseAutomatized(Cle = "ConnectionWebService", HasPostCopy = true, HasPreCharger = true, HasPostCharger = true)]
public sealed partial class ConnexionWebService : ConnexionBase, ICopyable, IEnregistrable
   {

   private MyURL baseUrlData;
   private EnumTypeAuthentification typeAuthentification;
   private string login;
   private string passwordCrypted;
   private MyURL urlAuthentification;
   private MyURL urlToken;
   private string urlRetour;
   private EnumMethodeWebService methodeOAuth;
   private int recurrence;
   /// <summary>
   /// The setter is private. Copy gives this object a new list instead of sharing the source's.
   /// </summary>
   private List<System.DayOfWeek> recurrenceHebdomadaire;
   private TokenOAuth tokenOAuth;
   private string idTokenOAuth;
   private bool isOAuth2AuthNavDefaut;

	/// <summary>
	/// Passes a null name and a null parent. CreerInstance uses this constructor.
	/// </summary>
	public ConnexionWebService() : this(null, null){}
	/// <summary>
	/// Constructeur qui prend en paramètre le nom de la connexion
	/// </summary>
	public ConnexionWebService(string nom, Dossier parent) : base(parent)
        {
         Nom = nom;
        }

	[ProprieteAutomatized(Cle = "MyDataUrl", ValeurParDefaut = "$new MyURL()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
	public MyURL BaseURLDonnees
      {
		get { return baseUrlData; }
		set { baseUrlData = value; }
      }

	[ProprieteAutomatized(Cle = "AuthType", ValeurParDefaut = EnumTypeAuthentification.Aucun)]
	public EnumTypeAuthentification TypeAuthentification
      {
		get { return typeAuthentification; }
		set { typeAuthentification = value; }
      }

	[ProprieteAutomatized(Cle = "Login", ValeurParDefaut = "")]
	public string Login
      {
		get { return login; }
		set { login = value; }
      }

	[ProprieteAutomatized(Cle = "PasswordCrypted", ValeurParDefaut = "")]
	public string PasswordCrypted
      {
		get { return passwordCrypted; }
		set { passwordCrypted = value; }
      }

	[ProprieteAutomatized(Cle = "MyURLAuth", ValeurParDefaut = "$new MyURL()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
	public MyURL URLAuthentification
      {
		get { return urlAuthentification; }
		set { urlAuthentification = value; }
      }

	[ProprieteAutomatized(Cle = "MyURLToken", ValeurParDefaut = "$new MyURL()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
	public MyURL URLToken
      {
		get { return urlToken; }
		set { urlToken = value; }
      }

	[ProprieteAutomatized(Cle = "URLReturn", ValeurParDefaut = "")]
	public string URLRetour
      {
		get { return urlRetour; }
		set { urlRetour = value; }
      }

	[ProprieteAutomatized(Cle = "MethodOAuth", ValeurParDefaut = EnumMethodeWebService.GET)]
	public EnumMethodeWebService MethodeOAuth
      {
		get { return methodeOAuth; }
		set { methodeOAuth = value; }
      }

	[ProprieteAutomatized(Cle = "Recurrence", ValeurParDefaut = 1)]
	public int Recurrence
      {
		get { return recurrence; }
		set { recurrence = value; }
      }

	[ProprieteAutomatized(Cle = "RecurrenceWeekly", ValeurParDefaut = "$new List<DayOfWeek>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
	public List<DayOfWeek> RecurrenceHebdomadaire
		{
		get { return recurrenceHebdomadaire; }
		private set { recurrenceHebdomadaire = value; }
		}

	/// <summary>
	/// The load and save conditions match the explicit ExecutionTCPIP checks in Charger and
	/// Enregistrer, so the token is persisted only in that mode.
	/// </summary>
	[ProprieteAutomatized(Cle = "Token", ValeurParDefaut = "$new TokenOAuth()$", ConditionCharger = "args == EnumEnregistrerArgs.ExecutionTCPIP", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
	public TokenOAuth TokenOAuth
      {
		get { return tokenOAuth; }
		set { tokenOAuth = value;}
      }

	[ProprieteAutomatized(Cle = "TokenID", ValeurParDefaut = "")]
	public string IdTokenOAuth
      {
		get { return idTokenOAuth; }
		set { idTokenOAuth = value; }
      }

	[ProprieteAutomatized(Cle = "IsOAuth2AutBrowserDefault", ValeurParDefaut = false)]
   public bool IsOAuth2AuthNavDefaut
		{
		get { return isOAuth2AuthNavDefaut; }
		set { isOAuth2AuthNavDefaut = value; }
		}

	/// <summary>
	/// Saves the token alone, whatever args is, into a new group keyed by the token's own Cle.
	/// Enregistrer, by contrast, includes the token only under ExecutionTCPIP.
	/// </summary>
	public GroupePersistantDico EnregistrerTokenOAuth(EnumEnregistrerArgs args)
      {
		var g = new GroupePersistantDico(TokenOAuth.Cle);
		TokenOAuth.Enregistrer(g, args);
      return g;
   }

	public override bool IsDatawarehouse
		{
		get { return false; }
		}

	public override bool IsConnexionDatabase
		{
		get { return false; }
		}

	public TimeSpan GetTimeOut()
      {
      // A fixed timeout of two minutes.
      return new TimeSpan(0, 2, 0);
      }

   /// <summary>
   /// Steps the enum by one from Aucun to OAuth20 inclusive, so every integer value in that range
   /// is yielded.
   /// </summary>
   public static IEnumerable<EnumTypeAuthentification> GetTypeAuthentifications()
      {
      for (var i = EnumTypeAuthentification.Aucun; i <= EnumTypeAuthentification.OAuth20; i++)
         {
         yield return i;
         }
      }

	private RetourAvecErreur ApplyPreChargement(GroupePersistantDico groupe)
      {
      // IsCharged is false when the group is a pre-load group and true otherwise.
      IsCharged = !ItemProjetBase.IsPreChargement(groupe);
      return RetourAvecErreur.OperationReussie;
      }

	private void CopyChargeState(ConnexionWebService elementACopier)
		{
		IsCharged = elementACopier.IsCharged;
		}

	/// <summary>
	/// Reads the keys "MyURLData", "MyURLAuth" and "MyURLToken" as plain URL strings. These differ
	/// from the "MyDataUrl", "MyURLAuth" and "MyURLToken" objects loaded earlier in Charger.
	/// Because it runs after those loads, it sees only the keys they left in the group.
	/// </summary>
	private RetourAvecListErreur LoadUrlsFromGroup(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{

		//BaseURLDonnees
		if (groupe.Contains("MyURLData"))
			{
			var url = groupe.GetProprieteAndRemove<string>("MyURLData");
			BaseURLDonnees.URL = url;

			if (groupe.Contains("Params"))
				{
				// Each "Params" entry becomes a new ParametreWebService added to the existing
				// Parametres list.
				groupe.GetListAndRemove<ParametreWebService>(BaseURLDonnees.Parametres, isChargerDepuisGray, args, "Params", null, g => new ParametreWebService());
				}

			// Whenever "MyURLData" is present, the HTTP method is chosen from the current
			// parameters, even if "Params" was absent. For example, parameters a="" and b="x" give
			// POST, while no parameters or only empty values give GET.
			if (BaseURLDonnees.Parametres.Any(p => !p.Valeur.IsNullOrEmpty()))
				{
				BaseURLDonnees.MethodeHttp = EnumMethodeHttp.POST;
				}
			else
				{
				BaseURLDonnees.MethodeHttp = EnumMethodeHttp.GET;
				}
			}

		//URLAuth
		if (groupe.Contains("MyURLAuth"))
			{
			var url = groupe.GetProprieteAndRemove<string>("MyURLAuth");
			URLAuthentification.URL = url;
			}

		//URLToken
		if (groupe.Contains("MyURLToken"))
			{
			var url = groupe.GetProprieteAndRemove<string>("MyURLToken");
			URLToken.URL = url;
			}

		return new RetourAvecListErreur();
		}

	/// <summary>
	/// Permet de nettoyer un objet connexion pour l'exporter
	/// </summary>
	public void NettoyerPourExportSansParametresDeConnexion()
		{
		// The identifier is saved before Initialiser resets the properties and is set back
		// afterwards, so the exported object keeps its identity.
		var id = Id.Id;
		Initialiser();
		((IIdentifiableModifiable)this).SetIdentifiant(id);

		}

	/// <summary>
	/// Crée une instance de la même classe
	/// </summary>
	public override ICopyable CreerInstance()
		{
		return new ConnexionWebService();
		}
	/// <summary>
	/// Charge les données dans l'objet depuis le groupePersistant source
	/// </summary>
	/// <param name="groupe">Le groupe persistant source</param>
	/// <param name="args">Les paramètres d'enregistrement et de chargement</param>
	/// <param name="isChargerDepuisGray">det</param>
	public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
		var retour = new RetourAvecListErreur();
		// The base load runs first. If it fails, its result is returned unchanged and no property
		// of this class is read.
		var r = base.Charger(groupe, args, isChargerDepuisGray);
		if (!r.IsOperationReussie)
			{
			return r;
			}

		var chargerDepuis = ApplyPreChargement(groupe);
		if (!chargerDepuis.IsOperationReussie)
			{
			retour.Add(chargerDepuis);
			return retour;
			}

		// Loads the data URL object under "MyDataUrl" into the existing BaseURLDonnees instance.
		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, BaseURLDonnees, "MyDataUrl");

		// Each key is removed once read. When a key is absent, its default applies, and the
		// defaults match those used by Enregistrer and Initialiser.
		TypeAuthentification = groupe.GetProprieteAndRemove<EnumTypeAuthentification>("AuthType", null, EnumTypeAuthentification.Aucun);
		Login = groupe.GetProprieteAndRemove("Login", null, string.Empty);
		PasswordCrypted = groupe.GetProprieteAndRemove("PasswordCrypted", null, string.Empty);

		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, URLAuthentification, "MyURLAuth");
		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, URLToken, "MyURLToken");

		URLRetour = groupe.GetProprieteAndRemove("URLReturn", null, string.Empty);
		MethodeOAuth = groupe.GetProprieteAndRemove<EnumMethodeWebService>("MethodOAuth", null, EnumMethodeWebService.GET);

		Recurrence = groupe.GetProprieteAndRemove<int>("Recurrence", null, 1);
		groupe.FillIListAndRemove(RecurrenceHebdomadaire, "RecurrenceWeekly");

		// Outside ExecutionTCPIP the token is not read and keeps its current value.
		if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
			groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TokenOAuth, "Token");
			}
		IdTokenOAuth = groupe.GetProprieteAndRemove("TokenID", null, string.Empty);

		IsOAuth2AuthNavDefaut = groupe.GetProprieteAndRemove<bool>("IsOAuth2AutBrowserDefault", null, false);

		// Runs last so that it handles only the leftover keys. Its errors are added to the result
		// without stopping the load.
		var chargerDepuisAutresPropriétés = LoadUrlsFromGroup(groupe, args, isChargerDepuisGray);
		if (!chargerDepuisAutresPropriétés.IsOperationReussie)
			{
			retour.AddRange(chargerDepuisAutresPropriétés);
			}

		return retour;
		}

	public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
		// The base state is written first, mirroring the order in Charger.
		base.Enregistrer(groupe, args);

		groupe.AjouterIEnregistrable(args, BaseURLDonnees, false, "MyDataUrl");
		groupe.AjouterValeur(TypeAuthentification, "AuthType", EnumTypeAuthentification.Aucun);
		groupe.AjouterValeur(Login, "Login", "");
		groupe.AjouterValeur(PasswordCrypted, "PasswordCrypted", "");
		groupe.AjouterIEnregistrable(args, URLAuthentification, false, "MyURLAuth");
		groupe.AjouterIEnregistrable(args, URLToken, false, "MyURLToken");
		groupe.AjouterValeur(URLRetour, "URLReturn", "");
		groupe.AjouterValeur(MethodeOAuth, "MethodOAuth", EnumMethodeWebService.GET);
		groupe.AjouterValeur(Recurrence, "Recurrence", 1);
		groupe.AjouterFromIList(RecurrenceHebdomadaire, "RecurrenceWeekly");

		// The token is written only in ExecutionTCPIP mode, matching the condition in Charger.
		if (args == EnumEnregistrerArgs.ExecutionTCPIP)
			{
			groupe.AjouterIEnregistrable(args, TokenOAuth, false, "Token");
			}
		groupe.AjouterValeur(IdTokenOAuth, "TokenID", "");
		groupe.AjouterValeur(IsOAuth2AuthNavDefaut, "IsOAuth2AutBrowserDefault", false);
		}

	public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
		// The base copy runs before the type check, so a source of the wrong type throws after the
		// base state has already been copied.
		base.Copy(elementACopier, copyArgs);
		var pConnexionWebService = elementACopier as ConnexionWebService;
		if (pConnexionWebService == null)
			{
			throw new InterneException("Impossible de copier un objet de type " + elementACopier.GetType() + " dans un objet de type " + GetType());
			}

		// Nested URL and token objects are copied into the existing instances rather than
		// replaced.
		BaseURLDonnees.Copy(pConnexionWebService.BaseURLDonnees, copyArgs);
		TypeAuthentification = pConnexionWebService.TypeAuthentification;
		Login = pConnexionWebService.Login;
		PasswordCrypted = pConnexionWebService.PasswordCrypted;
		URLAuthentification.Copy(pConnexionWebService.URLAuthentification, copyArgs);
		URLToken.Copy(pConnexionWebService.URLToken, copyArgs);
		URLRetour = pConnexionWebService.URLRetour;
		MethodeOAuth = pConnexionWebService.MethodeOAuth;
		Recurrence = pConnexionWebService.Recurrence;
		RecurrenceHebdomadaire = new List<DayOfWeek>(pConnexionWebService.RecurrenceHebdomadaire);
		TokenOAuth.Copy(pConnexionWebService.TokenOAuth, copyArgs);
		IdTokenOAuth = pConnexionWebService.IdTokenOAuth;
		IsOAuth2AuthNavDefaut = pConnexionWebService.IsOAuth2AuthNavDefaut;

		// The loaded state is copied last, so the copy is flagged as fully or pre-loaded like its
		// source.
		CopyChargeState(pConnexionWebService);
		}

	protected override void Initialiser()
		{
		// After the base reset, every property gets the same default that Charger falls back to.
		base.Initialiser();

		BaseURLDonnees = new MyURL();
		TypeAuthentification = EnumTypeAuthentification.Aucun;
		Login = string.Empty;
		PasswordCrypted = string.Empty;
		URLAuthentification = new MyURL();
		URLToken = new MyURL();
		URLRetour = string.Empty;
		MethodeOAuth = EnumMethodeWebService.GET;
		Recurrence = 1;
		RecurrenceHebdomadaire = new List<DayOfWeek>();
		TokenOAuth = new TokenOAuth();
		IdTokenOAuth = string.Empty;
		IsOAuth2AuthNavDefaut = false;
		}

	/// <summary>
	/// Accesseur en lecture seule sur l'attribut Cle de l'instance.
   /// La clé permet de sauver / charger l'objet.
	/// </summary>
	public override string Cle
      {
      get { return "ConnexionWebService"; }
      }
   }

public sealed class ContainerGenerateurIdentifiantChamp
    {

    /// <summary>
    /// Lookups query the owners in list order and stop at the first one that returns a Champ.
    /// </summary>
    private readonly List<IChampOwner> mGenerateurs;

    public ContainerGenerateurIdentifiantChamp(IChampOwner generateur)
        {
        // Stores the given owner as is, even null. The params constructor drops null entries.
        mGenerateurs = new List<IChampOwner> {generateur};
        }

    public ContainerGenerateurIdentifiantChamp(params IChampOwner[] generateurs)
        {
        mGenerateurs = new System.Collections.Generic.List<IChampOwner>(generateurs.Where(g => g != null));
        }

    internal List<IChampOwner> GetGenerateurs()
        {
        // Returns the internal list itself, so changes made by a caller affect the container.
        return mGenerateurs;
        }

    internal bool AllGenerateursValid()
        {
        // True when every owner reports EstInititialiser, and also true when the list is empty.
        return GetGenerateurs().All(g => g.EstInititialiser);
        }

    internal Champ FindChampByName(string identifiant)
        {
        //On recherche les champs
        return GetGenerateurs().Select(g => g.CreerChampFromIdentifiant(identifiant)).FirstOrDefault(c => c != null);
        }

    /// <summary>
    /// Works in up to three passes. A precise search asks every owner with (true, false). A local
    /// search first asks only contextual-presentation owners with (false, true). Otherwise, or when
    /// that finds nothing, every owner is asked with (false, false). For example, with locale true
    /// and no contextual owner matching, the result comes from the final pass.
    /// </summary>
    internal Champ FindChamp(string libelle, string libelleTableur, bool locale, bool recherchePreciseOuNumeroColonne)
        {
        if (recherchePreciseOuNumeroColonne)
            {
            return GetGenerateurs().Select(g => g.CreerChampFromLibelle(libelle, libelleTableur, true, false)).FirstOrDefault(c => c != null);
            }

        if (locale)
            {
            //On recherche les champs en première approximation
            var champ = GetGenerateurs().Where(g => g.IsClassePresentationContextuelle).Select(g => g.CreerChampFromLibelle(libelle, libelleTableur, false, true)).FirstOrDefault(c => c != null);
            if (champ != null)
                {
                return champ;
                }
            }
        return GetGenerateurs().Select(g => g.CreerChampFromLibelle(libelle, libelleTableur, false, false)).FirstOrDefault(c => c != null);
        }

    }
