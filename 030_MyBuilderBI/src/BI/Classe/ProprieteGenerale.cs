namespace MyBuilder.BI.BI.Classe
{
	using System;
	using System.Collections.Generic;
	using MyBuilder.BI.BI.MyEnum;
	using System.Linq;
	using MyBuilder.Engine.MyEnum;
	using MyCore.FW.Classe;
	using MyCore.FW.Metier.Classe;
	using MyException.FW.Classe;
	using GalroVik.FW.MyEnum;
	using MyKernel.BI.Attribut;
	using MyKernel.BI.Attribut.metier;
	using MyKernel.BI.BI.Classe;
	using MyKernel.BI.BI.Interface;
	using MyPersistance.FW.Persistance.Classe;
	using MyPersistance.FW.Persistance.Interface;
	using MyTranslation.FW.Metier.Parameter;
	using MyTranslation.FW.Metier.Parameter.MyEnum;
	using MyTranslation.FW.Metier.Process;

	[ClasseAutomatizedAttribute(
		Cle = "GeneralProperty",
		HasPreCharger = true,
		HasPostCharger = true,
		HasPostCopy = true)]
	public sealed partial class ProprieteGenerale : ICopyable, IEnregistrable
	{
		#region Constructeurs

		private ProprieteGenerale()
		{
			this.Init();
		}

		/// <summary>
		/// Création d'une Propriété Générale
		/// </summary>
		/// <param name="report">le rapport lié à cette propriété générale</param>
		internal ProprieteGenerale(ReportExecutableBase report)
			: this()
		{
			this.report = report;

			// The title formula needs the report. Without one, FormuleTitreReport stays null.
			if (this.report != null)
			{
				this.SetLibelleFormule(new LibelleFormule(this.report, this.TitreReport));
			}
		}

		#endregion

		#region Membres

		#region IsTcd

		/// <summary>
		/// Flag valeur de Tcd de l'état
		/// </summary>
		private bool isTcd;

		/// <summary>
		/// Obtient ou défini la valeur du Flag valeur de Tcd de l'état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsTcd",
			CleGray = "HasTcd",
			ValeurParDefaut = false)]
		public bool IsTcd
		{
			get { return this.isTcd; }
			set { this.isTcd = value; }
		}

		#endregion

		#region IsHorodated

		/// <summary>
		/// Flag valeur de IsHorodate de l'état
		/// </summary>
		private bool isHorodate;

		/// <summary>
		/// Obtient ou défini la valeur du Flag valeur de IsHorodate de l'état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsHorodated",
			CleGray = "IsHorodate",
			ValeurParDefaut = false)]
		public bool IsHorodate
		{
			get { return this.isHorodate; }
			set { this.isHorodate = value; }
		}

		#endregion

		#region IsSauvegarde

		/// <summary>
		/// Flag sauvegarde de l'état
		/// </summary>
		private bool isSauvegarde;

		/// <summary>
		/// Obtient ou défini la valeur du Flag valeur de IsSave de l'état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsSaved",
			CleGray = "IsSaved",
			ValeurParDefaut = true)]
		public bool IsSauvegarde
		{
			get { return this.isSauvegarde; }
			set { this.isSauvegarde = value; }
		}

		#endregion

		#region IsHorodateMax

		/// <summary>
		/// Flag valeur de IsHorodateMax de l'état
		/// </summary>
		private bool isHorodateMax;

		/// <summary>
		/// Obtient ou défini la valeur du Flag valeur de IsHorodateMax de l'état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsMaxHorodated",
			CleGray = "IsHorodateMax",
			ValeurParDefaut = false)]
		public bool IsHorodateMax
		{
			get { return this.isHorodateMax; }
			set { this.isHorodateMax = value; }
		}

		#endregion

		#region IsAjoutSupprLigne

		/// <summary>
		/// Variable qui contient la valeur de Flag valeur de IsAjoutSupprLigne
		/// </summary>
		private bool isAjoutSupprLigne;

		/// <summary>
		/// Procédure IsAjoutSupprLigne
		/// Flag valeur de IsAjoutSupprLigne
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsAddDeleteRow",
			CleGray = "IsAjoutSupprLigne",
			ValeurParDefaut = false)]
		public bool IsAjoutSupprLigne
		{
			get { return this.isAjoutSupprLigne; }
			set { this.isAjoutSupprLigne = value; }
		}

		#endregion

		#region IsAjoutSupprColonne

		/// <summary>
		/// Variable qui contient la valeur de Flag valeur de IsAjoutSupprColonne
		/// </summary>
		private bool isAjoutSupprColonne;

		/// <summary>
		/// Procédure IsAjoutSupprColonne
		/// Flag valeur de IsAjoutSupprColonne
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsAddDeleteColumn",
			CleGray = "IsAjoutSupprColonne",
			ValeurParDefaut = false)]
		public bool IsAjoutSupprColonne
		{
			get { return this.isAjoutSupprColonne; }
			set { this.isAjoutSupprColonne = value; }
		}

		#endregion

		#region IsAutoFit

		/// <summary>
		/// Variable qui contient la valeur de Flag valeur de IsAutoFit
		/// </summary>
		private bool isAutoFit;

		/// <summary>
		/// Procédure IsAutoFit
		/// Flag valeur de IsAutoFit
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsAutoFit",
			CleGray = "IsAutoFit",
			ValeurParDefaut = true)]
		public bool IsAutoFit
		{
			get { return this.isAutoFit; }
			set { this.isAutoFit = value; }
		}

		#endregion

		#region ReserverEspaceRuptureVide

		/// <summary>
		/// Variable qui contient la valeur de Flag valeur de ReserverEspaceRuptureVide
		/// </summary>
		private bool reserverEspaceRuptureVide;

		/// <summary>
		/// Procédure ReserverEspaceRuptureVide
		/// Flag valeur de ReserverEspaceRuptureVide
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "StoreEmptyRuptureSpace",
			ValeurParDefaut = false)]
		public bool ReserverEspaceRuptureVide
		{
			get { return this.reserverEspaceRuptureVide; }
			set { this.reserverEspaceRuptureVide = value; }
		}

		#endregion

		#region IsAfficherNomInvite

		/// <summary>
		/// Variable qui contient la valeur de Flag valeur de IsAfficherNomInvite
		/// </summary>
		private bool isAfficherNomInvite;

		/// <summary>
		/// Procédure IsAfficherNomInvite
		/// Flag valeur de IsAfficherNomInvite
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsShowInviteName",
			ValeurParDefaut = true)]
		public bool IsAfficherNomInvite
		{
			get { return this.isAfficherNomInvite; }
			set { this.isAfficherNomInvite = value; }
		}

		#endregion

		#region IsMaitre

		/// <summary>
		/// Flag valeur de IsMaitre de l'état
		/// </summary>
		private bool isMaitre;

		/// <summary>
		/// Obtient ou défini la valeur du Flag valeur de IsMaitre de l'état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsMaster",
			CleGray = "IsMaitre",
			ValeurParDefaut = false)]
		public bool IsMaitre
		{
			get { return this.isMaitre; }
			set { this.isMaitre = value; }
		}

		#endregion

		#region IsDetail

		/// <summary>
		/// Flag valeur de IsDetail de l'état
		/// </summary>
		private bool isDetail;

		/// <summary>
		/// Obtient ou défini la valeur du Flag valeur de IsDetail de l'état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsDetail",
			ValeurParDefaut = false)]
		public bool IsDetail
		{
			get { return this.isDetail; }
			set { this.isDetail = value; }
		}

		#endregion

		#region FeuillesDetail

		/// <summary>
		/// Représente la liste des noms des feuilles de détail
		/// </summary>
		private List<string> feuillesDetail;

		/// <summary>
		/// Obtient ou défini la valeur de la liste des noms des feuilles de détail
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "LeafDetail",
			CleGray = "FeuilleDetail",
			ValeurParDefaut = "",
			TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
		public List<string> FeuillesDetail
		{
			get { return this.feuillesDetail; }
			set { this.feuillesDetail = value; }
		}

		#endregion

		#region IsForcerCalcul

		/// <summary>
		/// Flag représentant la force du calcul lors de l'exécution d'un état
		/// </summary>
		private bool isForcerCalcul;

		/// <summary>
		/// Flag représentant la force du calcul lors de l'exécution d'un état
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsForceCalcul",
			CleGray = "IsForcerCalcul",
			ValeurParDefaut = false)]
		public bool IsForcerCalcul
		{
			get { return this.isForcerCalcul; }
			set { this.isForcerCalcul = value; }
		}

		#endregion

		#region DistanceLargeurRupture

		/// <summary>
		/// Variable qui contient la valeur de distance largeur rupture
		/// </summary>
		private int distanceLargeurRupture;

		/// <summary>
		/// Procédure DistanceLargeurRupture
		/// valeur de DistanceLargeurRupture
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "DistanceBreakingWidth",
			CleGray = "DistanceLargeurRupture",
			ValeurParDefaut = 1)]
		public int DistanceLargeurRupture
		{
			get { return this.distanceLargeurRupture; }
			set { this.distanceLargeurRupture = value; }
		}

		#endregion

		#region DistanceHauteurRupture

		/// <summary>
		/// Variable qui contient la valeur de distance hauteur rupture
		/// </summary>
		private int distanceHauteurRupture;

		/// <summary>
		/// Procédure DistanceHauteurRupture
		/// valeur de DistanceHauteurRupture
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "DistanceBreakingHeight",
			CleGray = "DistanceHauteurRupture",
			ValeurParDefaut = 1)]
		public int DistanceHauteurRupture
		{
			get { return this.distanceHauteurRupture; }
			set { this.distanceHauteurRupture = value; }
		}

		#endregion

		#region AffectationFormat

		/// <summary>
		/// définit la manière dont les formats vont être affectés au rapport d'envoi
		/// </summary>
		private EnumAffectationFormat affectationFormat;

		/// <summary>
		/// Affectation format pris en compte lors de l'export en différé
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "AffectFormat",
			ValeurParDefaut = EnumAffectationFormat.Affecter)]
		public EnumAffectationFormat AffectationFormat
		{
			get { return this.affectationFormat; }
			internal set { this.affectationFormat = value; }
		}

		/// <summary>
		/// Savoir si le rapport sera formaté ou non
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsAFormater",
			ConditionEnregistrer = "false",
			ValeurParDefaut = true,
			IsChargerSiPropExiste = true,
			IsCopyable = false,
			IsInitialiser = false)]
		private bool aFormater
		{
			set
			{
				// This property is write-only and is never saved, because its attribute sets
				// ConditionEnregistrer to false. It exists only to translate the legacy boolean
				// into AffectationFormat while loading.
				this.AffectationFormat = value ? EnumAffectationFormat.Affecter : EnumAffectationFormat.NePasAffecter;
			}
		}

		#endregion

		#region IsLangueUtilisateur

		/// <summary>
		/// Variable représentant si la langue formule est celle de la session ou si elle
		/// possède sa propre langue
		/// </summary>
		private bool isLangueUtilisateur;

		/// <summary>
		/// Le languageID représente soit celui de l'utilisateur, soit celui de MyBuilder
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsUserLangage",
			CleGray = "IsLangueUtilisateur",
			ValeurParDefaut = true)]
		public bool IsLangueUtilisateur
		{
			get { return this.isLangueUtilisateur; }
			set { this.isLangueUtilisateur = value; }
		}

		#endregion

		#region HasZoneReport

		/// <summary>
		/// Variable représentant si une zone est associée au rapport
		/// </summary>
		private bool hasZoneReport;

		/// <summary>
		/// Obtient ou défini si une zone est associée au rapport
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "HasReportZone",
			IsPersistant = false,
			ValeurParDefaut = false)]
		public bool HasZoneReport
		{
			get { return this.hasZoneReport; }
			set { this.hasZoneReport = value; }
		}

		#endregion

		#region NameZoneReport

		/// <summary>
		/// Variable qui contient la valeur de nom de la zone associée au rapport
		/// </summary>
		private string nomZoneReport;

		/// <summary>
		/// Obtient ou défini la valeur du nom de la zone associée au rapport
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "NameReportZone",
			ConditionEnregistrer = "false",
			ValeurParDefaut = "")]
		public string NomZoneReport
		{
			get { return this.nomZoneReport; }
			set { this.nomZoneReport = value; }
		}

		#endregion

		#region TitreReport

		/// <summary>
		/// Texte formule représentant le titre interne du rapport
		/// </summary>
		private TexteFormule titreReport;

		/// <summary>
		/// Texte formule représentant le titre interne du rapport
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "ReportTitle",
			ConditionCharger = "false",
			ValeurParDefaut = "",
			TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public TexteFormule TitreReport
		{
			get { return this.titreReport; }
			private set { this.titreReport = value; }
		}

		#endregion

		#region FormuleTitreReport

		/// <summary>
		/// Formule de titre du report
		/// </summary>
		private LibelleFormule libelleFormuleTitreReport;

		/// <summary>
		/// Formule de titre du report
		/// </summary>
		public LibelleFormule FormuleTitreReport
		{
			get { return this.libelleFormuleTitreReport; }
		}

		private void SetLibelleFormule(LibelleFormule valeur)
		{
			this.libelleFormuleTitreReport = valeur;
		}

		#endregion

		#region PositionTcd

		/// <summary>
		/// Variable qui contient la valeur de la position des données du TCD
		/// </summary>
		private EnumPositionTcd positionTcd;

		/// <summary>
		/// Obtient ou défini la position du TCD Rapport
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "StatusTCD",
			ConditionEnregistrer = "IsTcd",
			ValeurParDefaut = EnumPositionTcd.AZalralin)]
		public EnumPositionTcd PositionTcd
		{
			get { return this.positionTcd; }
			set { this.positionTcd = value; }
		}

		#endregion

		#region FeuillePositionTcd

		/// <summary>
		/// Variable qui contient la valeur de la feuille où
		/// se trouver les TCD
		/// </summary>
		private string feuillePositionTcd;

		/// <summary>
		/// Obtient ou défini la valeur de la feuille où
		/// se trouver les TCD
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "PageStatusTCD",
			ConditionEnregistrer = "IsTcd",
			ValeurParDefaut = "")]
		public string FeuillePositionTcd
		{
			get { return this.feuillePositionTcd; }
			set { this.feuillePositionTcd = value; }
		}

		#endregion

		#region PositionSegment

		/// <summary>
		/// Variable qui contient la valeur de la position des segments du TCD
		/// </summary>
		private EnumPositionSegment positionSegment;

		/// <summary>
		/// Obtient ou défini la position des segments du TCD Rapport
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "SlicerPlacement",
			ConditionEnregistrer = "IsTcd",
			ValeurParDefaut = EnumPositionSegment.EnHaut)]
		public EnumPositionSegment PositionSegment
		{
			get { return this.positionSegment; }
			set { this.positionSegment = value; }
		}

		#endregion

		#region HauteurSegment

		/// <summary>
		/// Variable qui contient la valeur de la hauteur des segments du TCD
		/// </summary>
		private int hauteurSegment;

		/// <summary>
		/// Obtient ou défini la hauteur des segments du TCD
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "SlicerHeight",
			ConditionEnregistrer = "IsTcd",
			ValeurParDefaut = 200)]
		public int HauteurSegment
		{
			get { return this.hauteurSegment; }
			set { this.hauteurSegment = value; }
		}

		#endregion

		#region LargeurSegment

		/// <summary>
		/// Variable qui contient la valeur de la largeur des segments du TCD
		/// </summary>
		private int largeurSegment;

		/// <summary>
		/// Obtient ou défini la largeur des segments du TCD
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "SlicerWidth",
			ConditionEnregistrer = "IsTcd",
			ValeurParDefaut = 150)]
		public int LargeurSegment
		{
			get { return this.largeurSegment; }
			set { this.largeurSegment = value; }
		}

		#endregion

		#region IsAgregerDonneesListingTCD

		/// <summary>
		/// Flag représentant si l'agrégat des données du listing
		/// doit être activé (valeur par défaut)
		/// </summary>
		private bool isAgregerDonneesListingTCD;

		/// <summary>
		/// Obtient ou défini si l'agrégat des données du listing
		/// doit être activé (valeur par défaut)
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "IsAgregatePivotTableListingDatas",
			ValeurParDefaut = true)]
		public bool IsAgregerDonneesListingTCD
		{
			get { return this.isAgregerDonneesListingTCD; }
			set { this.isAgregerDonneesListingTCD = value; }
		}

		#endregion

		#region IsGenererSansDonnees

		/// <summary>
		/// Flag représentant si l'on génère les données ou non dans la table
		/// </summary>
		private bool isGenererSansDonnees;

		/// <summary>
		/// Obtient ou défini si l'on génère les données du rapport
		/// </summary>
		[ProprieteAutomatizedAttribute(
			IsPersistant = false,
			ValeurParDefaut = false)]
		public bool IsGenererSansDonnees
		{
			get { return this.isGenererSansDonnees; }
			set { this.isGenererSansDonnees = value; }
		}

		#endregion

		#region AlignementIndicateur

		/// <summary>
		/// Flag représentant le alignementIndicateur du report
		/// </summary>
		private EnumAlignementIndicateur alignementIndicateur;

		/// <summary>
		/// Parse une chaîne de caractere pour obtenir un alignementIndicateur
		/// </summary>
		/// <param name="valeur">valeur à parser</param>
		/// <returns>le alignementIndicataur</returns>
		private static EnumAlignementIndicateur ParseAvecTableauEnPlus(string valeur)
		{
			EnumAlignementIndicateur alignementIndicateur;

			// The first two characters are compared with "Cl" and, on a match, dropped before
			// parsing, so "ClLeft" and "Left" both give Left. When that parse fails, the whole
			// string is tried instead. When both fail, the result is the enum's default value. A
			// value shorter than two characters makes Substring throw.
			if (!Enum.TryParse(valeur.Substring(0, 2) == "Cl" ? valeur.Substring(2) : valeur, out alignementIndicateur))
			{
				Enum.TryParse(valeur, out alignementIndicateur);
			}

			return alignementIndicateur;
		}

		/// <summary>
		/// Flag représentant le alignementIndicateur du report
		/// </summary>
		[ProprieteAutomatizedAttribute(
			Cle = "AlignTableIndicator",
			CleGray = "AlignIndicateurTableau",
			NomFonctionConvertionGrayPink = "ConvertEnumAlignementIndicateurGrey",
			ValeurParDefaut = EnumAlignementIndicateur.Ligne)]
		[ProprieteAutomatizedAttribute(
			Cle = "AlignTableIndicator",
			CleGray = "AlignIndicateurCellule",
			NomFonctionConvertionGrayPink = "ConvertEnumAlignementIndicateurGrey",
			ConditionEnregistrer = "false",
			IsCopyable = false,
			IsChargerSiPropExiste = true,
			IsInitialiser = false)]
		public EnumAlignementIndicateur AlignementIndicateur
		{
			get
			{
				return this.alignementIndicateur;
			}

			set
			{
				this.alignementIndicateur = value;
			}
		}

		#endregion

		#region Cle

		/// <summary>
		/// Clé de la propriété générale
		/// </summary>
		public string Cle
		{
			// The key is constant and matches the Cle of the class attribute.
			get { return "GeneralProperty"; }
		}

		#endregion

		#endregion Membres

		#region Méthodes de chargement

		/// <summary>
		/// Méthode de chargement intermédiaire pour le TitreReport
		/// </summary>
		/// <param name="groupe">Le groupe dico</param>
		/// <param name="args">Les arguments d'enregistrement</param>
		/// <param name="isChargerDepuisGray">
		/// Indique si le chargement provient de la version grise.
		/// </param>
		/// <returns>Le résultat du traitement</returns>
		private RetourAvecErreur ChargerIntermediaire(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			if (groupe.Contains("TitreReport"))
			{
				DonneePersistanteBase donneeTitre = groupe.GetDonnee("TitreReport");

				// The title can be stored either as a nested group or as a plain string. A plain
				// string is set as the original text in the title's current language. Any other
				// data type passes null as the text.
				if (donneeTitre is GroupePersistantDico)
				{
					groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.TitreReport, "TitreReport");
				}
				else
				{
					this.TitreReport.SetTexteOrigine(
						(donneeTitre as ProprieteString)?.GetValeurString(),
						TitreReport.Langue);
				}

				// The title formula is rebuilt after the title changes so that it reflects the
				// loaded text. This happens only when the title key exists.
				this.SetLibelleFormule(new LibelleFormule(this.report, this.TitreReport));
			}

			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Charge le NomZoneReport
		/// </summary>
		/// <param name="groupe">le groupe dico</param>
		/// <param name="isChargerDepuisGray">si on charge depuis une version grise ou non</param>
		/// <returns>Le résultat du traitement</returns>
		private RetourAvecListErreur ChargerSpecifique(GroupePersistantDico groupe, bool isChargerDepuisGray)
		{
			RetourAvecListErreur retour = new RetourAvecListErreur();

			// Older saved formats store the zone name under a different key, which is read here
			// and replaces the value set earlier in Charger.
			if (isChargerDepuisGray)
			{
				this.NomZoneReport = groupe.GetProprieteAndRemove("hasReportZone", "NameReportZone", string.Empty);
			}

			// HasZoneReport is derived from the name rather than loaded, since it is not
			// persisted. An empty or null name therefore always gives false.
			this.HasZoneReport = !string.IsNullOrEmpty(this.NomZoneReport);

			return retour;
		}

		#endregion

		#region Autres méthodes

		/// <summary>
		/// Mise à jour des paramètres formule
		/// </summary>
		private void SetParametresFormule()
		{
			if (this.report != null)
			{
				this.SetLibelleFormule(new LibelleFormule(this.report, this.TitreReport));
			}
		}

		#endregion

		#region IICopyable Members

		/// <summary>
		/// Procédure CreerInstance
		/// Création d'un instance de la classe ProprieteGenerale
		/// </summary>
		/// <returns>ProprieteGenerale</returns>
		public ICopyable CreerInstance()
		{
			// The new instance has no report, so its title formula stays unset until a load or
			// copy rebuilds it with a report available.
			return new ProprieteGenerale();
		}

		#endregion

		#region "IEnregistrable Membres"

		/// <summary>
		/// Procédure Charger
		/// Cette procédure charge l'état à partir du groupe
		/// </summary>
		/// <param name="groupe">Le groupe</param>
		/// <param name="args">Les paramètres pour enregistrer</param>
		/// <param name="isChargerDepuisGray">Charger la version grise</param>
		/// <returns>Retour avec erreur</returns>
		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			// All fields are reset first, so keys missing from the group keep their defaults
			// rather than values from an earlier load. The reset also replaces TitreReport with a
			// new, empty instance.
			this.Init();

			RetourAvecListErreur retour = new RetourAvecListErreur();
			// The title is loaded before any other value. If that step fails, the method returns
			// right away and no other property is read.
			RetourAvecErreur retourIntermediaire = this.ChargerIntermediaire(groupe, args, isChargerDepuisGray);

			if (!retourIntermediaire.IsOperationReussie)
			{
				retour.Add(retourIntermediaire);
				return retour;
			}

			// Each read pairs the current key with an older-format key where one exists, and falls
			// back to the same default that Init uses. Loaded keys are removed from the group.
			this.IsTcd = groupe.GetProprieteAndRemove("IsTcd", "HasTcd", false);
			this.IsHorodate = groupe.GetProprieteAndRemove("IsHorodated", "IsHorodate", false);
			this.IsSauvegarde = groupe.GetProprieteAndRemove("IsSaved", "IsSaved", true);
			this.IsHorodateMax = groupe.GetProprieteAndRemove("IsMaxHorodated", "IsHorodateMax", false);
			this.IsAjoutSupprLigne = groupe.GetProprieteAndRemove("IsAddDeleteRow", "IsAjoutSupprLigne", false);
			this.IsAjoutSupprColonne = groupe.GetProprieteAndRemove("IsAddDeleteColumn", "IsAjoutSupprColonne", false);
			this.IsAutoFit = groupe.GetProprieteAndRemove("IsAutoFit", "IsAutoFit", true);
			this.ReserverEspaceRuptureVide = groupe.GetProprieteAndRemove<bool>(
				"StoreEmptyRuptureSpace",
				null,
				false);

			this.IsAfficherNomInvite = groupe.GetProprieteAndRemove<bool>(
				"IsShowInviteName",
				null,
				true);

			this.IsMaitre = groupe.GetProprieteAndRemove("IsMaster", "IsMaitre", false);
			this.IsDetail = groupe.GetProprieteAndRemove("IsDetail", null, false);
			// The sheet names are appended to the list that Init has just created empty.
			groupe.FillIListAndRemove(this.FeuillesDetail, "LeafDetail", "FeuilleDetail");
			this.IsForcerCalcul = groupe.GetProprieteAndRemove("IsForceCalcul", "IsForcerCalcul", false);
			this.DistanceLargeurRupture = groupe.GetProprieteAndRemove("DistanceBreakingWidth", "DistanceLargeurRupture", 1);
			this.DistanceHauteurRupture = groupe.GetProprieteAndRemove("DistanceBreakingHeight", "DistanceHauteurRupture", 1);

			this.AffectationFormat = groupe.GetProprieteAndRemove(
				"AffectFormat",
				null,
				EnumAffectationFormat.Affecter);

			if (groupe.Contains("IsAFormater"))
			{
				// The legacy IsAFormater flag is applied only when present, after AffectFormat has
				// been read, so an old boolean overrides the enum: true gives Affecter and false
				// gives PasDeMiseEnForme.
				this.aFormater = groupe.GetProprieteAndRemove<bool>("IsAFormater", null, (Func<string, bool>)null);
			}

			this.IsLangueUtilisateur = groupe.GetProprieteAndRemove("IsUserLangage", "IsLangueUtilisateur", true);

			this.NomZoneReport = groupe.GetProprieteAndRemove("NameReportZone", null, string.Empty);
			this.PositionTcd = groupe.GetProprieteAndRemove("StatusTCD", null, EnumPositionTcd.AZalralin);
			this.FeuillePositionTcd = groupe.GetProprieteAndRemove("PageStatusTCD", null, string.Empty);
			this.PositionSegment = groupe.GetProprieteAndRemove("SlicerPlacement", null, EnumPositionSegment.EnHaut);
			this.HauteurSegment = groupe.GetProprieteAndRemove("SlicerHeight", null, 200);
			this.LargeurSegment = groupe.GetProprieteAndRemove("SlicerWidth", null, 150);
			this.IsAgregerDonneesListingTCD = groupe.GetProprieteAndRemove("IsAgregatePivotTableListingDatas", null, true);
			// The table-level alignment is read first, using the lenient parser so that prefixed
			// values are accepted.
			this.AlignementIndicateur = groupe.GetProprieteAndRemove(
				"AlignTableIndicator",
				"AlignIndicateurTableau",
				EnumAlignementIndicateur.Ligne,
				x => ParseAvecTableauEnPlus(x));

			// The older cell-level key, when present, is read after the table-level key and
			// overrides it. Swapping these two reads would let the table value win instead.
			if (groupe.Contains("AlignTableIndicator", "AlignIndicateurCellule"))
			{
				this.AlignementIndicateur = groupe.GetProprieteAndRemove(
					"AlignTableIndicator",
					"AlignIndicateurCellule",
					x => ParseAvecTableauEnPlus(x));
			}

			// Errors from this step are added to the result but do not stop the load.
			RetourAvecListErreur retourSpecifique = this.ChargerSpecifique(groupe, isChargerDepuisGray);

			if (!retourSpecifique.IsOperationReussie)
			{
				retour.AddRange(retourSpecifique);
			}

			return retour;
		}

		/// <summary>
		/// Procédure Enregistrer
		/// Cette procédure enregistre l'état dans le groupe
		/// </summary>
		/// <param name="groupe">Le groupe</param>
		/// <param name="args">Les paramètres d'enregistrement</param>
		public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			// Each value is written with its default, which matches the default used for that key
			// in Charger and Init.
			groupe.AjouterValeur(this.IsTcd, "IsTcd", false);
			groupe.AjouterValeur(this.IsHorodate, "IsHorodated", false);
			groupe.AjouterValeur(this.IsSauvegarde, "IsSaved", true);
			groupe.AjouterValeur(this.IsHorodateMax, "IsMaxHorodated", false);
			groupe.AjouterValeur(this.IsAjoutSupprLigne, "IsAddDeleteRow", false);
			groupe.AjouterValeur(this.IsAjoutSupprColonne, "IsAddDeleteColumn", false);
			groupe.AjouterValeur(this.IsAutoFit, "IsAutoFit", true);
			groupe.AjouterValeur<bool>(
				this.ReserverEspaceRuptureVide,
				"StoreEmptyRuptureSpace",
				false);
			groupe.AjouterValeur<bool>(
				this.IsAfficherNomInvite,
				"IsShowInviteName",
				true);
			groupe.AjouterValeur(this.IsMaitre, "IsMaster", false);
			groupe.AjouterValeur(this.IsDetail, "IsDetail", false);
			groupe.AjouterFromIList(this.FeuillesDetail, "LeafDetail");
			groupe.AjouterValeur(this.IsForcerCalcul, "IsForceCalcul", false);
			groupe.AjouterValeur(this.DistanceLargeurRupture, "DistanceBreakingWidth", 1);
			groupe.AjouterValeur(this.DistanceHauteurRupture, "DistanceBreakingHeight", 1);
			groupe.AjouterValeur(this.AffectationFormat, "AffectFormat", EnumAffectationFormat.Affecter);
			groupe.AjouterValeur(this.IsLangueUtilisateur, "IsUserLangage", true);
			// The title is always written as a nested group, so a plain-string title from an older
			// format is saved back in the current shape.
			groupe.AjouterIEnregistrable(args, this.TitreReport, false, "TitreReport");

			// The pivot-table placement and slicer settings are written only when IsTcd is true.
			// When it is false, these keys are absent and loading falls back to the defaults.
			if (this.IsTcd)
			{
				groupe.AjouterValeur(this.PositionTcd, "StatusTCD", EnumPositionTcd.AZalralin);
			}

			if (this.IsTcd)
			{
				groupe.AjouterValeur(this.FeuillePositionTcd, "PageStatusTCD", string.Empty);
			}

			if (this.IsTcd)
			{
				groupe.AjouterValeur(this.PositionSegment, "SlicerPlacement", EnumPositionSegment.EnHaut);
			}

			if (this.IsTcd)
			{
				groupe.AjouterValeur(this.HauteurSegment, "SlicerHeight", 200);
			}

			if (this.IsTcd)
			{
				groupe.AjouterValeur(this.LargeurSegment, "SlicerWidth", 150);
			}

			// NomZoneReport, HasZoneReport and IsGenererSansDonnees are not written, so after a
			// save and reload they come back as an empty name, false and false.
			groupe.AjouterValeur(this.IsAgregerDonneesListingTCD, "IsAgregatePivotTableListingDatas", true);
			groupe.AjouterValeur(this.AlignementIndicateur, "AlignTableIndicator", EnumAlignementIndicateur.Ligne);
		}

		#endregion

		#region Méthodes

		#region ICopyable Members

		/// <summary>
		/// Procédure Copy
		/// Copie l'instance actuelle dans une autre
		/// </summary>
		/// <param name="elementACopier">l'élément à copier</param>
		/// <param name="copyArgs">les arguments de copie</param>
		public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			ProprieteGenerale elementACopierCasted = elementACopier as ProprieteGenerale;

			if (elementACopierCasted == null)
			{
				// Copying from another type is an internal error. A null source throws
				// NullReferenceException here when GetType is called.
				throw new InterneException("Impossible de cast le type " + elementACopier.GetType() + " vers le type " + this.GetType());
			}

			this.IsTcd = elementACopierCasted.IsTcd;
			this.IsHorodate = elementACopierCasted.IsHorodate;
			this.IsSauvegarde = elementACopierCasted.IsSauvegarde;
			this.IsHorodateMax = elementACopierCasted.IsHorodateMax;
			this.IsAjoutSupprLigne = elementACopierCasted.IsAjoutSupprLigne;
			this.IsAjoutSupprColonne = elementACopierCasted.IsAjoutSupprColonne;
			this.IsAutoFit = elementACopierCasted.IsAutoFit;
			this.ReserverEspaceRuptureVide = elementACopierCasted.ReserverEspaceRuptureVide;
			this.IsAfficherNomInvite = elementACopierCasted.IsAfficherNomInvite;
			this.IsMaitre = elementACopierCasted.IsMaitre;
			this.IsDetail = elementACopierCasted.IsDetail;
			// The list is copied into a new instance, so later changes to either object's sheet
			// list do not affect the other.
			this.FeuillesDetail = new List<string>(elementACopierCasted.FeuillesDetail);
			this.IsForcerCalcul = elementACopierCasted.IsForcerCalcul;
			this.DistanceLargeurRupture = elementACopierCasted.DistanceLargeurRupture;
			this.DistanceHauteurRupture = elementACopierCasted.DistanceHauteurRupture;
			this.AffectationFormat = elementACopierCasted.AffectationFormat;
			this.IsLangueUtilisateur = elementACopierCasted.IsLangueUtilisateur;
			this.HasZoneReport = elementACopierCasted.HasZoneReport;
			this.NomZoneReport = elementACopierCasted.NomZoneReport;
			// The title is copied into this object's existing TitreReport instance rather than
			// sharing the source's reference.
			this.TitreReport.Copy(
				elementACopierCasted.TitreReport,
				copyArgs);

			this.PositionTcd = elementACopierCasted.PositionTcd;
			this.FeuillePositionTcd = elementACopierCasted.FeuillePositionTcd;
			this.PositionSegment = elementACopierCasted.PositionSegment;
			this.HauteurSegment = elementACopierCasted.HauteurSegment;
			this.LargeurSegment = elementACopierCasted.LargeurSegment;
			this.IsAgregerDonneesListingTCD = elementACopierCasted.IsAgregerDonneesListingTCD;
			this.IsGenererSansDonnees = elementACopierCasted.IsGenererSansDonnees;
			this.AlignementIndicateur = elementACopierCasted.AlignementIndicateur;

			// The title formula is rebuilt after the copy so that it points at the copied title.
			// It is rebuilt only when this instance has a report.
			this.SetParametresFormule();
		}
		#endregion

		/// <summary>
		/// Initialisation
		/// </summary>
		private void Init()
		{
			this.IsTcd = false;
			this.IsHorodate = false;
			this.IsSauvegarde = true;
			this.IsHorodateMax = false;
			this.IsAjoutSupprLigne = false;
			this.IsAjoutSupprColonne = false;
			this.IsAutoFit = true;
			this.ReserverEspaceRuptureVide = false;
			this.IsAfficherNomInvite = true;
			this.IsMaitre = false;
			this.IsDetail = false;
			this.FeuillesDetail = new List<string>();
			this.IsForcerCalcul = false;
			this.DistanceLargeurRupture = 1;
			this.DistanceHauteurRupture = 1;
			this.AffectationFormat = EnumAffectationFormat.Affecter;
			this.IsLangueUtilisateur = true;
			this.HasZoneReport = false;
			this.NomZoneReport = string.Empty;
			// A new title instance is created on every reset, so any reference held to the
			// previous title stops being updated by this object.
			this.TitreReport = new TexteFormule();
			this.PositionTcd = EnumPositionTcd.AZalralin;
			this.FeuillePositionTcd = string.Empty;
			this.PositionSegment = EnumPositionSegment.EnHaut;
			this.HauteurSegment = 200;
			this.LargeurSegment = 150;
			this.IsAgregerDonneesListingTCD = true;
			this.IsGenererSansDonnees = false;
			this.AlignementIndicateur = EnumAlignementIndicateur.Ligne;
		}

		#endregion
	}
}
