/*
 * Holds a user account whose feature permissions are stored as encrypted strings rather than
 * booleans, together with its authorised model loaders, a parent name and a group of filters, and
 * reads and writes them through a GroupePersistantDico. Each permission has a private string
 * property, a Get…Flag method that checks the string through EstPermis, and a Set… method that
 * re-encrypts a lowercased flag + name + key text with VerrouHelperV5. Initialiser resets the
 * persisted fields and is called both by the constructor and at the start of Charger, so loading
 * starts from a reset state. Charger reads back the keys Enregistrer writes, then PiedTmp1
 * rebuilds the filter group and gives each filter a fresh identifier. Parent and child links are
 * kept only in memory; only the parent's name is persisted.
 */
namespace MyKernel.BI.Securite.Classe
{
	#region using

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using MyException.FW.Classe;
	using GalroVik.FW.Cryptage;
	using GalroVik.FW.Helper;
	using MyKernel.BI.Attribut;
	using MyKernel.BI.BI.Classe;
	using MyKernel.BI.BI.Interface;
	using MyKernel.BI.Persistance.Interface;
	using MyKernel.BI.Persistance.MyEnum;
	using MyPersistance.FW.Persistance.Classe;
	using MyPersistance.FW.Persistance.Interface;

	#endregion

	#region

	#pragma warning disable 

	#endregion

	[ClasseAutomatized(IsCopyable = false, HasPostCharger = true, HasPostInitialiser = true)]
	public abstract partial class UtilisateurGrayBase : INom, IEnregistrable, IPersistableFichier
	{
		#region Private Fields

		/// <summary>
		/// Provider handed to each ModelLoader that PiedClone creates; when it is null, PiedClone,
		/// and so the list factory used in Charger, yields null items.
		/// </summary>
		private IFournisseurModele m_FournisseurDonneesUtilisateur;
		private string mNom;
		private bool mIsActiveDirectory;
		/// <summary>
		/// Each mIsCrypted…String field holds ciphertext, not a flag: its decrypted text must
		/// contain the cleaned user name and the permission's key, and begin with "true", for the
		/// permission to be granted.
		/// </summary>
		private string mIsCryptedDataString;
		private string mIsCryptedBuilderString;
		private string mIsCryptedViewerString;
		private string mIsCryptedMessengerString;
		private string mIsCryptedMessengerRunString;
		private string mIsCryptedPageString;
		private string mIsCryptedCenterString;
		private string mIsCryptedViewerBuildString;
		private List<ModelLoader> mModeleAutoriseList;
		private string mUtilisateurParent;
		/// <summary>
		/// In-memory hierarchy links, set through SetParent and GetChildren; Enregistrer writes
		/// neither, unlike the parent name kept in mUtilisateurParent.
		/// </summary>
		private UtilisateurGrayBase mParent;
		private List<UtilisateurGrayBase> mUtilisateurCollection;
		private FiltreGroupe mFiltreGroupe;

		#endregion

		/// <summary>
		/// Initialiser runs first, before the provider is stored, so it sees an empty name and a
		/// null provider; because it is virtual, an override runs before any derived constructor
		/// body. Nom is assigned last so the given name survives. The filter group starts empty,
		/// and the child list is created only here.
		/// </summary>
		protected UtilisateurGrayBase(IFournisseurModele fournisseurdonneesutilisateur, string nom)
		{
			this.Initialiser();
			this.mUtilisateurCollection = new List<UtilisateurGrayBase>();
			this.ModeleAutoriseList = new List<ModelLoader>();
			this.PiedWindow(new FiltreGroupe());
			this.m_FournisseurDonneesUtilisateur = fournisseurdonneesutilisateur;
			this.Nom = nom;
		}

		#region Public Properties

		[ProprieteAutomatized(Cle = "Nom", ValeurParDefaut = "")]
		public string Nom
		{
			get => mNom;
			set => this.mNom = value;
		}

		#endregion

		#region Internal Properties

		[ProprieteAutomatized(Cle = "IsActiveDirectory", ConditionEnregistrer = "false", ValeurParDefaut = false)]
		internal bool IsActiveDirectory
		{
			get => this.mIsActiveDirectory;
			private set => this.mIsActiveDirectory = value;
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedData", CleGray = "IsData", ValeurParDefaut = "")]
		private string m_IsCryptedDataString
		{
			get => mIsCryptedDataString;
			set => mIsCryptedDataString = value;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Grants when EstPermis finds this permission's key and the current name in the decrypted
		/// data string and the text starts with "true".
		/// </summary>
		internal bool GetDataFlag() => this.EstPermis(StringResources.arw(-2049178447), this.m_IsCryptedDataString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Skips the write when the flag already reads as requested. Otherwise it encrypts, for
		/// true and name "u1", the lowercase text "true" + "u1" + key. A false value yields text
		/// starting with "fals", which EstPermis cannot parse, so the flag reads false. Because the
		/// name is embedded, renaming the user afterwards can make the flag read false.
		/// </summary>
		private void SetIsData(bool a)
		{
			if (a == this.GetDataFlag())
				return;
			this.m_IsCryptedDataString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049178447)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedBuilder", CleGray = "IsBuilder", ValeurParDefaut = "")]
		private string m_IsCryptedBuilderString
		{
			get => mIsCryptedBuilderString;
			set => mIsCryptedBuilderString = value;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Same scheme as the data flag, with the builder string and its own key.
		/// </summary>
		internal bool GetBuilderFlag() => this.EstPermis(StringResources.arw(-2049122162), this.m_IsCryptedBuilderString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Same as SetIsData, applied to the builder string and key.
		/// </summary>
		private void SetIsBuilder(bool a)
		{
			if (a == this.GetBuilderFlag())
				return;
			this.m_IsCryptedBuilderString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049122162)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedViewer", CleGray = "IsViewer", ValeurParDefaut = "")]
		private string m_IsCryptedViewerString
		{
			get => mIsCryptedViewerString;
			set => mIsCryptedViewerString = value;
		}

		#endregion

		#region Internal Methods

		internal bool GetViewerFlag() => this.EstPermis(StringResources.arw(-2049122120), this.m_IsCryptedViewerString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Same as SetIsData, applied to the viewer string and key.
		/// </summary>
		private void SetIsViewer(bool a)
		{
			if (a == this.GetViewerFlag())
				return;
			this.m_IsCryptedViewerString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049122120)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedMessenger", CleGray = "IsMessenger", ValeurParDefaut = "")]
		private string m_IsCryptedMessengerString
		{
			get => mIsCryptedMessengerString;
			set => mIsCryptedMessengerString = value;
		}

		#endregion

		#region Internal Methods

		internal bool GetMessengerFlag() => this.EstPermis(StringResources.arw(-2049122133), this.m_IsCryptedMessengerString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Same as SetIsData, applied to the messenger string and key.
		/// </summary>
		private void SetIsMessenger(bool a)
		{
			if (a == this.GetMessengerFlag())
				return;
			this.m_IsCryptedMessengerString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049122133)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedMessengerRun", CleGray = "IsMessengerRun", ValeurParDefaut = "")]
		private string m_IsCryptedMessengerRunString
		{
			get => mIsCryptedMessengerRunString;
			set => mIsCryptedMessengerRunString = value;
		}

		#endregion

		#region Internal Methods

		internal bool GetMessengerRunFlag() => this.EstPermis(StringResources.arw(-2049122213), this.m_IsCryptedMessengerRunString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Same as SetIsData, applied to the messenger-run string and key.
		/// </summary>
		private void SetIsMessengerRun(bool a)
		{
			if (a == this.GetMessengerRunFlag())
				return;
			this.m_IsCryptedMessengerRunString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049122213)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedPage", CleGray = "IsPage", ValeurParDefaut = "")]
		private string m_IsCryptedPageString
		{
			get => mIsCryptedPageString;
			set => mIsCryptedPageString = value;
		}

		#endregion

		#region Internal Methods

		internal bool GetPageFlag() => this.EstPermis(StringResources.arw(-2049122203), this.m_IsCryptedPageString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Same as SetIsData, applied to the page string and key.
		/// </summary>
		private void SetIsPage(bool a)
		{
			if (a == this.GetPageFlag())
				return;
			this.m_IsCryptedPageString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049122203)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedCenter", CleGray = "IsCenter", ValeurParDefaut = "")]
		private string m_IsCryptedCenterString
		{
			get => mIsCryptedCenterString;
			set => mIsCryptedCenterString = value;
		}

		#endregion

		#region Internal Methods

		internal bool GetCenterFlag() => this.EstPermis(StringResources.arw(-2049122286), this.m_IsCryptedCenterString);

		#endregion

		#region Private Methods

		/// <summary>
		/// Same as SetIsData, applied to the center string and key.
		/// </summary>
		private void SetIsCenter(bool a)
		{
			if (a == this.GetCenterFlag())
				return;
			this.m_IsCryptedCenterString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049122286)).ToLower());
		}

		#endregion

		#region Private Properties

		[ProprieteAutomatized(Cle = "IsCryptedViewerBuild", CleGray = "IsConstructionViewer", ValeurParDefaut = "")]
		private string m_IsCryptedViewerBuildString
		{
			get => mIsCryptedViewerBuildString;
			set => mIsCryptedViewerBuildString = value;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// EstPermis returns a plain bool, so this nullable result is never null.
		/// </summary>
		internal bool? GetViewerBuildFlag() => this.EstPermis(StringResources.arw(-2049121833), m_IsCryptedViewerBuildString);

		/// <summary>
		/// A null argument never equals the returned flag, so it always writes. Null concatenates
		/// as an empty string, so the encrypted text then starts with the name instead of "true" or
		/// "false".
		/// </summary>
		internal void SetViewerBuildFlag(bool? a)
		{
			if (a != this.GetViewerBuildFlag())
				m_IsCryptedViewerBuildString = VerrouHelperV5.CrypterVerrou((a + this.Nom + StringResources.arw(-2049121833)).ToLower());
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// Loaded in Charger through PiedTmp2, which makes one ModelLoader per stored entry, and
		/// written back by Enregistrer under the same key.
		/// </summary>
		[ProprieteAutomatized(Cle = "GardaniaModeleAutoriseList", ValeurParDefaut = "$d => CreerModeleAutorised()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		internal List<ModelLoader> ModeleAutoriseList
		{
			get => mModeleAutoriseList;
			private set => mModeleAutoriseList = value;
		}

		/// <summary>
		/// Only the parent's name is persisted; the object link in mParent is not set from it in
		/// this class.
		/// </summary>
		[ProprieteAutomatized(Cle = "UtilisateurParent", ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
		internal string UtilisateurParent
		{
			get => mUtilisateurParent;
			private set => mUtilisateurParent = value;
		}

		internal UtilisateurGrayBase GetParent() => this.mParent;

		internal void SetParent(UtilisateurGrayBase a) => this.mParent = a;

		/// <summary>
		/// Returns the live list, not a copy, so callers that add or remove items change this
		/// user's children.
		/// </summary>
		internal List<UtilisateurGrayBase> GetChildren() => this.mUtilisateurCollection;

		/// <summary>
		/// Each call builds a new ModelLoader over the shared provider, or returns null when no
		/// provider was given.
		/// </summary>
		private ModelLoader PiedClone()
		{
			return this.m_FournisseurDonneesUtilisateur != null
				? new ModelLoader(this.m_FournisseurDonneesUtilisateur)
				: null;
		}

		internal FiltreGroupe GetFiltreGroupe() => this.mFiltreGroupe;

		private void PiedWindow(FiltreGroupe a) => this.mFiltreGroupe = a;

		/// <summary>
		/// The type argument is not used: this returns the first filter in the group with a
		/// matching identifier, or null if none matches. Identifiers are regenerated by each
		/// Charger, so ids taken before a load no longer match after it.
		/// </summary>
		public FiltreBase GetByIdentifiant(string id, FiltreBase type) =>
			this.GetFiltreGroupe().Enumerer().FirstOrDefault(a => a.Identifiant == id);

		/// <summary>
		/// Returns the same fixed string for every type.
		/// </summary>
		public string GetPrefixeIdentifiant(FiltreBase type) => "4d43d83d-a6b4-49dc-ae1c-1fe59406284f";

		/// <summary>
		/// Order of checks: the exact, case-sensitive name "gray" grants everything without
		/// decrypting. Otherwise the decrypted text must contain the cleaned name and the key a,
		/// ignoring case, and its first four characters must parse as the boolean true. Example:
		/// "trueu1key" gives "true", so granted; "falseu1key" gives "fals", which does not parse,
		/// so denied.
		/// </summary>
		private bool EstPermis(string a, string b)
		{
			if (this.Nom == "gray")
				return true;
			string vUtilisateur = VerrouHelperV5.DecrypterVerrou(b);
			if (!vUtilisateur.Contains(RegexHelper.NettoyerNom(this.Nom), StringComparison.OrdinalIgnoreCase))
				return false;
			if (!vUtilisateur.Contains(a, StringComparison.OrdinalIgnoreCase))
				return false;
			return bool.TryParse(vUtilisateur.Substring(0, 4), out bool vEstPermis) && vEstPermis;
		}

		/// <summary>
		/// Unlike EstPermis, this comparison ignores case, so "Gray" counts as reserved here but
		/// does not bypass permission checks.
		/// </summary>
		internal bool HasReservedName() => string.Equals(this.Nom, "gray", StringComparison.OrdinalIgnoreCase);

		#region IPersistableFichier implementation

		/// <summary>
		/// Files for this type are stored as XML.
		/// </summary>
		EnumTypeStockageFichier IPersistableFichier.TypeStockageFichier => EnumTypeStockageFichier.XML;

		#endregion IPersistableFichier implementation

		internal IFournisseurModele GetFournisseurModele() => this.m_FournisseurDonneesUtilisateur;

		/// <summary>
		/// When the stored filter list is present, the group built from it replaces the current
		/// one; otherwise the existing group is kept. Either way every filter then gets a new GUID.
		/// The cast throws if a filter does not implement IIdentifiableModifiable. The returned
		/// result carries no errors.
		/// </summary>
		private RetourAvecListErreur PiedTmp1(GroupePersistantDico a, EnumEnregistrerArgs b)
		{
			IGroupePersistance tGroupeFiltre = a.GetGroupeListAndRemove(StringResources.arw(-2049162497));
			if (tGroupeFiltre != null)
			{
				this.PiedWindow(this.CreerModeleInternal((IEnumerable<DonneePersistanteBase>) tGroupeFiltre, b, true));
			}

			//Assigner un nouvelle identifiant a tout les filtre
			foreach (FiltreBase filtreBase in this.GetFiltreGroupe().Enumerer())
			{
				((IIdentifiableModifiable) filtreBase).SetIdentifiant(System.Guid.NewGuid().ToString());
			}

			return new RetourAvecListErreur();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Puts one shared DES ciphertext of "False", keyed by the current name, into all eight
		/// permission strings. It runs last in Initialiser, so these values replace the empty
		/// strings set there.
		/// </summary>
		private void Initialiser1()
		{
			string tValeur = MyDES.Crypter(false.ToString(), this.Nom);
			this.m_IsCryptedMessengerString = tValeur;
			m_IsCryptedMessengerRunString = tValeur;
			m_IsCryptedDataString = tValeur;
			m_IsCryptedBuilderString = tValeur;
			mIsCryptedPageString = tValeur;
			mIsCryptedCenterString = tValeur;
			m_IsCryptedViewerString = tValeur;
			mIsCryptedViewerBuildString = tValeur;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resets through Initialiser first, so every field starts from its reset value rather than
		/// from the previous load. Each permission string is read with two keys and an empty
		/// default; the first key matches the one Enregistrer writes. Model-loader errors are
		/// accumulated, and filter errors are added only when that step reports failure.
		/// </summary>
		public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
			bool isChargerDepuisGray)
		{
			this.Initialiser();
			RetourAvecListErreur vRetourAvecListErreur = new RetourAvecListErreur();
			this.Nom = groupe.GetProprieteAndRemove(StringResources.arw(-2049175298), null, string.Empty);
			this.IsActiveDirectory = groupe.GetProprieteAndRemove<bool>(StringResources.arw(-2049172504));
			this.m_IsCryptedDataString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121931), StringResources.arw(-2049158799), string.Empty);
			this.m_IsCryptedBuilderString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121985), StringResources.arw(-2049158804), string.Empty);
			this.m_IsCryptedViewerString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121584), StringResources.arw(-2049121590), string.Empty);
			this.m_IsCryptedMessengerString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121541), StringResources.arw(-2049158884), string.Empty);
			this.m_IsCryptedMessengerRunString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121646), StringResources.arw(-2049121650), string.Empty);
			this.mIsCryptedPageString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121724), StringResources.arw(-2049158876), string.Empty);
			this.mIsCryptedCenterString = groupe.GetProprieteAndRemove(StringResources.arw(-2049121672), StringResources.arw(-2049121774), string.Empty);
			this.mIsCryptedViewerBuildString = groupe.GetProprieteAndRemove(StringResources.arw(-2049119003), StringResources.arw(-2049121304), string.Empty);
			vRetourAvecListErreur.AddRange(groupe.GetListAndRemove<ModelLoader>(this.ModeleAutoriseList,
				isChargerDepuisGray, args, StringResources.arw(-2049119102), null, this.PiedTmp2));
			// Read with a null default, so a missing entry leaves no parent name.
			this.mUtilisateurParent = groupe.GetProprieteAndRemove(StringResources.arw(-2049119042), null, (string) null);
			RetourAvecListErreur vRetourAvecListErreurFiltre = this.PiedTmp1(groupe, args);
			if (!vRetourAvecListErreurFiltre.IsOperationReussie)
				vRetourAvecListErreur.AddRange((IEnumerable<RetourAvecErreur>) vRetourAvecListErreurFiltre);
			return vRetourAvecListErreur;
		}

		/// <summary>
		/// Writes the name, the eight ciphertexts as stored, the model loaders and the parent name;
		/// IsActiveDirectory and the filter group are not written here.
		/// </summary>
		public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			groupe.AjouterValeur(this.Nom, StringResources.arw(-2049175298), string.Empty);
			groupe.AjouterValeur(this.m_IsCryptedDataString, StringResources.arw(-2049121931), string.Empty);
			groupe.AjouterValeur(this.m_IsCryptedBuilderString, StringResources.arw(-2049121985), string.Empty);
			groupe.AjouterValeur(this.m_IsCryptedViewerString, StringResources.arw(-2049121584), string.Empty);
			groupe.AjouterValeur(this.m_IsCryptedMessengerString, StringResources.arw(-2049121541), string.Empty);
			groupe.AjouterValeur(this.m_IsCryptedMessengerRunString, StringResources.arw(-2049121646), string.Empty);
			groupe.AjouterValeur(this.mIsCryptedPageString, StringResources.arw(-2049121724), string.Empty);
			groupe.AjouterValeur(this.mIsCryptedCenterString, StringResources.arw(-2049121672), string.Empty);
			groupe.AjouterValeur(this.mIsCryptedViewerBuildString, StringResources.arw(-2049119003), string.Empty);
			groupe.AjouterFromList(args, this.ModeleAutoriseList, StringResources.arw(-2049119102));
			groupe.AjouterValeur(this.mUtilisateurParent, StringResources.arw(-2049119042), null);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Clears every persisted field and replaces the model loader list with a new empty one.
		/// Hierarchy links, the provider and the filter group are left as they are.
		/// </summary>
		protected virtual void Initialiser()
		{
			this.Nom = string.Empty;
			this.IsActiveDirectory = false;
			this.m_IsCryptedDataString = String.Empty;
			this.m_IsCryptedBuilderString = String.Empty;
			this.m_IsCryptedViewerString = string.Empty;
			this.m_IsCryptedMessengerString = String.Empty;
			this.m_IsCryptedMessengerRunString = String.Empty;
			this.mIsCryptedPageString = String.Empty;
			this.mIsCryptedCenterString = String.Empty;
			this.mIsCryptedViewerBuildString = String.Empty;
			this.ModeleAutoriseList = new List<ModelLoader>();
			this.mUtilisateurParent = null;
			this.Initialiser1();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Factory passed to GetListAndRemove in Charger. The dictionary argument is ignored, and
		/// each call returns PiedClone's result.
		/// </summary>
		private ModelLoader PiedTmp2(GroupePersistantDico dico) => this.PiedClone();

		#endregion
	}
}
