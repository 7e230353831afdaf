/*
 * Holds one web service parameter: an identifier, a label, a formula-valued value, a method, and
 * password and required flags. The constructor and Charger both call Clear first, then set the
 * identifier or read stored properties, so anything not supplied falls back to the same defaults.
 * Enregistrer writes the same keys that Charger reads, and Copy carries the same fields from
 * another instance. ComputeSecureValue evaluates the value formula in a calculation context built
 * on this instance.
 */
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur;

namespace MyKernel.BI.BI.Classe
{
	[ClasseAutomatized(Cle = "WebServiceParameter")]
	public sealed class ParametreWebService : IFormuleBI, ICalculBI, ICopyable, IEnregistrable
	{
		#region Fields
		string m_id;
		string m_label;
		/// <summary>
		/// Clear replaces this with a new TexteFormule, so it is non-null from construction on and
		/// load and copy fill it in place.
		/// </summary>
		TexteFormule m_valeur;
		EnumMethodeWebService m_method;
		bool m_isPassword;
		bool m_isRequis = false;
		FormuleBase m_formuleTelbeZa;
		/// <summary>
		/// Readonly and set only here, so Calcul always reports Interne.
		/// </summary>
		private readonly EnumCalcul m_calcul = EnumCalcul.Interne;
		#endregion

		#region Constructeurs
		public ParametreWebService()
        {
			// Clear must run before the identifier is assigned, because it resets Identifiant to
			// an empty string.
			Clear();

			// The GUID suffix gives each new instance a distinct identifier, for example "PrmWS"
			// followed by a 36-character GUID.
			Identifiant = "PrmWS" + System.Guid.NewGuid().ToString();
		}
		#endregion
		#region Accesseurs
		[ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
		public string Identifiant
		{
			get { return m_id; }
			private set { m_id = value; }
		}

		[ProprieteAutomatized(Cle = "Label", ValeurParDefaut = "")]
		public string Libelle
		{
			get { return m_label; }
			set { m_label = value; }
		}


		[ProprieteAutomatized(Cle = "Value", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public TexteFormule Valeur
		{
			get { return m_valeur; }
			private set { m_valeur = value; }
		}

		[ProprieteAutomatized(Cle = "Method", ValeurParDefaut = "$EnumMethodeWebService.GET$")]
		public EnumMethodeWebService Methode
		{
			get { return m_method; }
			set { m_method = value; }
		}

		[ProprieteAutomatized(Cle = "IsPassword", ValeurParDefaut = false)]
		public bool IsPassword
        {
			get { return m_isPassword; }
			set { m_isPassword = value; }
		}

		[ProprieteAutomatized(Cle = "IsRequired", ValeurParDefaut = false)]
		public bool IsRequis
		{
			get { return m_isRequis; }
			set { m_isRequis = value; }
		}

		public FormuleBase FormuleTelbeZa
		{
			get
			{
				return m_formuleTelbeZa;
			}

			set
			{
				m_formuleTelbeZa = value;
			}
		}
		public EnumCalcul Calcul
		{
			get
			{
				return m_calcul;
			}
		}
		#endregion

		#region Methodes

		internal string ComputeSecureValue()
		{
			// The value formula is evaluated against a fixed workspace name, and its result is
			// passed with an empty string to StringHelper.ToSecureString.
			return StringHelper.ToSecureString(CalculateurHelper.CalculerValeur(new CalculationContext(this), "_amr_Workspace.Default_"), string.Empty);
		}

		#region IEnregistrable

		/// <summary>
		/// Permet de copier un objet
		/// </summary>
		public ICopyable CreerInstance()
		{
			// The new instance gets its own generated identifier, which Copy then overwrites with
			// the source's.
			return new ParametreWebService();
		}

		/// <summary>
		/// Permet de charger le paramétre depuis un PersistantGroup
		/// </summary>
		/// <param name="groupe">Element persistant à partir du quel les valeurs vont êtres chargées</param>
		/// <param name="args">Charge les .ini s'ils ne sont pas en cache</param>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// Clearing first means keys absent from the group leave default values, and Valeur is
			// a fresh object for ChargerIEnregistrable to fill.
			Clear();
			RetourAvecListErreur retour = new RetourAvecListErreur();

			// A stored identifier replaces the generated one, and a missing "ID" key leaves it
			// empty.
			Identifiant  = groupe.GetProprieteAndRemove("ID", defaultValue: string.Empty);
			Libelle		 = groupe.GetProprieteAndRemove("Label", defaultValue: string.Empty);
			// Valeur is loaded in place rather than reassigned, so it relies on the instance Clear
			// just created.
			groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Valeur, "Value");
			Methode		 = groupe.GetProprieteAndRemove("Method", defaultValue: EnumMethodeWebService.GET);
			IsPassword	 = groupe.GetProprieteAndRemove("IsPassword", defaultValue: false);
			IsRequis	 = groupe.GetProprieteAndRemove("IsRequired", defaultValue: false);

			return retour;
		}

		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// The keys and defaults here mirror those in Charger, so a saved parameter reloads
			// with the same values.
			groupe.AjouterValeur(Identifiant, "ID", string.Empty);
			groupe.AjouterValeur(Libelle, "Label", string.Empty);
			groupe.AjouterIEnregistrable(args, Valeur, false, "Value");
			groupe.AjouterValeur(Methode, "Method", defaut: EnumMethodeWebService.GET);
			groupe.AjouterValeur(IsPassword, "IsPassword", defaut: false);
			groupe.AjouterValeur(IsRequis, "IsRequired", defaut: false);
		}

		/// <summary>
		/// Copie les informations d'un autre élément
		/// </summary>
		/// <param name="elementACopier">Elément à copier</param>
		/// <param name="copyArgs">Argument de copie (definit le type de copie)</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			ParametreWebService l_elementACopier = elementACopier as ParametreWebService;
			// Any source that is not a ParametreWebService raises InterneException and leaves this
			// instance unchanged.
			if (l_elementACopier == null)
				throw new InterneException("Impossible de copier un element de type : " + elementACopier.GetType() + " vers element de type : " + GetType());

			Identifiant		= l_elementACopier.Identifiant;
			Libelle			= l_elementACopier.Libelle;
			// Valeur is copied through its own Copy with the same copyArgs, while the other fields
			// are assigned directly.
			Valeur.Copy(l_elementACopier.Valeur, copyArgs);
			Methode			= l_elementACopier.Methode;
			IsPassword		= l_elementACopier.IsPassword;
			IsRequis		= l_elementACopier.IsRequis;
		}

		private void Clear()
		{
			Identifiant = string.Empty;
			Libelle		= string.Empty;
			Valeur		= new TexteFormule();
			Methode		= EnumMethodeWebService.GET;
			IsPassword	= false;
			IsRequis	= false;
		}
		#endregion
		#endregion

		#region Interfaces
		/// <summary>
		/// Représente la clée à utiliser dans le .epr pour le stockage de type PersistantGroup
		/// </summary>
		public string Cle
		{
			// This matches the key given in the ClasseAutomatized attribute on the class.
			get { return "WebServiceParameter"; }
		}
		#endregion
	}
}
