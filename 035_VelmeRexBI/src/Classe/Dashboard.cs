using KellermanSoftware.CompareNetObjects;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Helper;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Interface;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
// using static VelmeRex.BI.Helper.AssociationReportCenter; (in no part: its association kinds are read only by members of another version, under #if AUTRE_VERSION_DASHBOARD)
using StringHelper = MyCore.FW.Helper.StringHelper;

namespace VelmeRex.BI.Classe
{
	[ClasseAutomatizedAttribute(Cle = "Dashboard", HasPreCharger = true, HasPostCharger = true, HasPostCopy = true)]
	[DebuggerDisplay("Dashboard : Nom {Nom}, IdVersion {IdVersion}")]
	public sealed partial class Dashboard : DashboardBase, IMyFeuille<DashboardBase, DashboardGroupe, List<DashboardBase>>, IMyComposite<DashboardBase, DashboardGroupe, List<DashboardBase>>, IMyComposite, IMyFeuille, IGenerateurIdentifiant<ReportBase>, IGenerateurIdentifiant<Onglet>, IObjetComparable, IEnregistrable, ICopyable
	{
		public const string CLE_CONDITION_TAB = "ConditionTab";

		public const string CLE_GLOSSAIRE = "GlossaryTab";

		public const string CLE_TABS = "Tabs";

		public readonly IManagerReport Manager;

		private readonly PalettesManager _PalettesManagerParent;
		private readonly ThemeProjet _ThemeProjet;
		private bool _IsThemePresent;
		private bool _IsCharged;

		private IdVersion _IdVersion;

		private string _Description;

		private DateTime? _DebutPublication;

		private DateTime? _FinPublication;

		private string _EmbeddedDashboardGuid;

		private List<Onglet> _Onglets;

		private EnumPositionConditions _PositionConditions;

		private List<ReportCenter> _Conditions;

		private List<ItemGlossaire> _Glossaire;

		private bool _IsExportAutorised;

		private bool _IsConditionValider;

		private readonly PalettesManager _PalettesManager;
		private readonly ThemeDashboard _Theme;

		public Dashboard()
		{
		}

		/// <summary>
		/// Used only by CreerInstance: name and parent are null, while the manager, the parent
		/// palettes and the project theme are shared with the source.
		/// </summary>
		private Dashboard(IManagerReport manager, PalettesManager palettesManagerParent, ThemeProjet themeProjet) : this(null, null, manager, palettesManagerParent, themeProjet)
		{
		}

		public Dashboard(string nom, DashboardGroupe parent, IManagerReport manager, PalettesManager palettesManagerParent, ThemeProjet themeProjet) : base(nom, parent)
		{
			this.Manager = manager;
			this._PalettesManagerParent = palettesManagerParent;
			// Each dashboard gets its own palette manager and theme, built on the parent's
			// palettes and the project theme.
			this._PalettesManager = new PalettesManager(this._PalettesManagerParent);
			this._ThemeProjet = themeProjet;
			this._Theme = new ThemeDashboard(this._ThemeProjet);
		}

		public override ICopyable CreerInstance()
		{
			return new Dashboard(this.Manager, this._PalettesManagerParent, this._ThemeProjet);
		}

		[ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = false)]
		public bool IsCharged
		{
			get
			{
				return this._IsCharged;
			}
			set
			{
				this._IsCharged = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "IdVersion", ConditionEnregistrer = "args != EnumEnregistrerArgs.Persistance", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new IdVersion()$")]
		public IdVersion IdVersion
		{
			get
			{
				return this._IdVersion;
			}
			private set
			{
				this._IdVersion = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Version", IsInitialiser = false, IsCopyable = false, ConditionCharger = "false")]
		private static string VersionEditeur
		{
			get
			{
				return Editeur.Version.ToString();
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Partial.Description", IsAvecRetourChariot = true)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				this._Description = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Partial.PublicationStart", ValeurParDefaut = "$DateTime.Today$", IsToujoursEnregistrer = true)]
		public DateTime? DebutPublication
		{
			get
			{
				return this._DebutPublication;
			}
			set
			{
				this._DebutPublication = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Partial.PublicationEnd", ValeurParDefaut = null)]
		public DateTime? FinPublication
		{
			get
			{
				return this._FinPublication;
			}
			set
			{
				this._FinPublication = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Partial.EmbeddedDashboardGuid", ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
		public string EmbeddedDashboardGuid
		{
			get
			{
				return this._EmbeddedDashboardGuid;
			}
			set
			{
				this._EmbeddedDashboardGuid = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Tabs", ValeurParDefaut = "$_ => new Onglet(Manager, this)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<Onglet> Onglets
		{
			get
			{
				return this._Onglets;
			}
			private set
			{
				this._Onglets = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "ConditionsPosition", ValeurParDefaut = EnumPositionConditions.Gauche, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
		public EnumPositionConditions PositionConditions
		{
			get
			{
				return this._PositionConditions;
			}
			set
			{
				this._PositionConditions = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "ConditionTab", ValeurParDefaut = "$_ => new ReportCenter(Manager, \"\")$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<ReportCenter> Conditions
		{
			get
			{
				return this._Conditions;
			}
			private set
			{
				this._Conditions = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "GlossaryTab", ValeurParDefaut = "$_ => new ItemGlossaire()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
		public List<ItemGlossaire> Glossaire
		{
			get
			{
				return this._Glossaire;
			}
			private set
			{
				this._Glossaire = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "IsAuthorizedExport", ValeurParDefaut = false)]
		public bool IsExportAutorised
		{
			get
			{
				return this._IsExportAutorised;
			}
			set
			{
				this._IsExportAutorised = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "IsConditionValider", ValeurParDefaut = false)]
		public bool IsConditionValider
		{
			get
			{
				return this._IsConditionValider;
			}
			set
			{
				this._IsConditionValider = value;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Partial.PalettesManager", ValeurParDefaut = "$new PalettesManager(_PalettesManagerParent)$", IsInitialiser = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public PalettesManager PalettesManager
		{
			get
			{
				return this._PalettesManager;
			}
		}

		[ProprieteAutomatizedAttribute(Cle = "Partial.ThemeDashboard", ValeurParDefaut = "$new ThemeDashboard(_ThemeProjet)$", IsInitialiser = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsToujoursEnregistrer = true)]
		public ThemeDashboard Theme
		{
			get
			{
				return this._Theme;
			}
		}

		/// <summary>
		/// Administrators may always open the dashboard. Other users need a read right, and the
		/// publication window must contain the current time; a null start or end leaves that side
		/// open. Example: start tomorrow, end null, reader gives false until tomorrow.
		/// </summary>
		public override bool IsPubliable(GestionUtilisateurs gestion, Utilisateur utilisateurLogged)
		{
			EnumDroit utilisateur = Droit.GetDroitUtilisateur(gestion, utilisateurLogged);
			bool result;
			if (utilisateur == EnumDroit.Proprietaire)
			{
				result = true;
			}
			else
			{
				if (EnumDroitHelper.IsDroitLecture(utilisateur))
				{
					// Both bounds are compared with DateTime.Now, so the exact time counts, not
					// just the day. A start of today at midnight has already passed.
					if (this.DebutPublication != null && this.DebutPublication.GetValueOrDefault() > DateTime.Now)
					{
						result = false;
						return result;
					}
					if (this.FinPublication != null && this.FinPublication.GetValueOrDefault() < DateTime.Now)
					{
						result = false;
						return result;
					}
				}
				// Users without a read right reach this line too and get false.
				result = EnumDroitHelper.IsDroitLecture(utilisateur);
			}
			return result;
		}

		/// <summary>
		/// Administrators can always edit; everyone else depends only on the modification right,
		/// with no check on the publication dates.
		/// </summary>
		public override bool IsModifiable(GestionUtilisateurs gestion, Utilisateur utilisateurLogged)
		{
			EnumDroit utilisateur = Droit.GetDroitUtilisateur(gestion, utilisateurLogged);
			bool result;
			if (utilisateur == EnumDroit.Proprietaire)
			{
				result = true;
			}
			else
			{
				result = EnumDroitHelper.IsDroitModification(utilisateur);
			}
			return result;
		}

		/// <summary>
		/// Dashboard conditions are searched before block reports, so a condition wins when both
		/// share an identifier.
		/// </summary>
		public ReportBase GetByIdentifiant(string id, ReportBase type)
		{
			ReportCenter byIdentifiant = this.Conditions.GetByIdentifiant(id);
			ReportBase result;
			if (byIdentifiant != null)
			{
				result = byIdentifiant;
			}
			else
			{
				result = (from y in this.Onglets.SelectMany((Onglet x) => x.Blocs).Where(y => y.HasReport)
				select y.Report).GetByIdentifiant(id);
			}
			return result;
		}

		public string GetPrefixeIdentifiant(ReportBase type)
		{
			return n.gb(-800130861);
		}

		public Onglet GetByIdentifiant(string id, Onglet onglet)
		{
			return this.Onglets.GetByIdentifiant(id);
		}

		public string GetPrefixeIdentifiant(Onglet type)
		{
			return n.gb(-800130852);
		}

#if AUTRE_VERSION_DASHBOARD
		/// <summary>
		/// This is a lazy iterator, so nothing is computed and no exception is thrown until the
		/// caller enumerates it. It yields one pair for each other report or condition of the
		/// dashboard. The pair holds that report and the reports it links to through reportCenter.
		/// The report passed in is never paired with itself.
		/// </summary>
		public IEnumerable<ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>>> GetConditionsOfReport(ReportCenter reportCenter)
		{
			foreach (ReportCenter it in from x in this.EnumererReportsEtConditions()
			where x != reportCenter
			select x)
			{
				List<AssociationReportBase> associations = (from y in it.ListAssociationReportBase.Conversion
				where y.ReportSource == reportCenter
				select y).ToList<AssociationReportBase>();
				if (reportCenter is RessourceReportNumerique)
				{
					List<ReportCenter> list = new List<ReportCenter>();
					foreach (AssociationReportBase current in associations)
					{
						if (!(current is AssociationReportLien))
						{
							throw new ToDoException(string.Concat(new string[]
							{
								n.gb(-800133109),
								current.GetType().ToString(),
								n.gb(-800133156),
								reportCenter.Identifiant,
								n.gb(-800133150),
								it.Identifiant,
								n.gb(-800133144)
							}));
						}
						string idColonne = ((RessourceReportBase)reportCenter).IdColonne;
						// A report is added only when the resource has a column identifier, so an
						// empty column yields an empty list for this pair.
						if (idColonne.IsNotNullNorEmpty())
						{
							// The linked column is looked up through the association's own manager
							// and dashboard, not through this instance, and the result is cast
							// without a null check.
							list.Add((ReportCenter)current.ManagerReport.GetDashboard().GetByIdentifiant(((AssociationReportLien)current).IdentifiantColonne, (ReportBase)null));
						}
					}
					yield return new ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>>(it, list);
				}
				else if (reportCenter is RessourceReportTexte)
				{
					ReportTexte reportTexte = (ReportTexte)reportCenter;
					// Text resources that are not tied to the conditional yield no pair at all for
					// this report.
					if (reportTexte.IsLierAuConditionnel)
					{
						// Each association is mapped to the dashboard condition with the same
						// execution identifier. Where none matches, FirstOrDefault puts a null
						// entry in the list.
						IReadOnlyList<ReportCenter> item = reportTexte.ListAssociationReportBase.Conversion.Select((AssociationReportBase x) => this.Conditions.Where((ReportCenter y) => y.IdentifiantPourExecution == x.ReportSource.IdentifiantPourExecution).FirstOrDefault<ReportCenter>()).ToList<ReportCenter>();
						yield return new ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>>(it, item);
					}
				}
				else
				{
					if (!this.EnumererReports().Contains(reportCenter))
					{
						throw new ToDoException(reportCenter.GetType().FullName);
					}
					// An expression counts as referring to a report when it contains "[" + its
					// execution identifier + "]". The block's own condition report is left out
					// here.
					IEnumerable<ReportCenter> conditionsExpression = from z in associations.OfType<AssociationReportExpression>().SelectMany((AssociationReportExpression association) => from condition in this.EnumererReportsEtConditions()
					where association.Condition.Contains("[" + condition.IdentifiantPourExecution + "]")
					select condition)
					where z != this.Onglets.GetBlocWithReport(reportCenter).ReportCondition
					select z;
					// Any other report referenced by an expression is rejected, so expressions may
					// only refer to the block's own condition.
					foreach (ReportCenter current2 in from y in conditionsExpression.Where((ReportCenter y) => y != reportCenter)
					where y != it
					select y)
					{
						if (this.Onglets.GetBlocWithReport(reportCenter).ReportCondition != current2)
						{
							throw new ToDoException(reportCenter.GetType().FullName);
						}
					}
					IEnumerable<ReportCenter> enumerable = associations.OfType<AssociationReportLien>().SelectMany((AssociationReportLien assoc) => from y in this.EnumererReportsEtConditions()
					where assoc.IsDansLien((ReportCenter)y, reportCenter)
					select y).Where((ReportCenter y) => y != reportCenter);
					// The block condition is filtered out by Identifiant, not by reference, so an
					// equal copy is also removed.
					if (this.Onglets.GetBlocWithReport(reportCenter).ReportCondition != null)
					{
						enumerable = enumerable.Where((ReportCenter e) => e.Identifiant != this.Onglets.GetBlocWithReport(reportCenter).ReportCondition.Identifiant);
					}
					IReadOnlyList<ReportCenter> result = enumerable.ToList<ReportCenter>();
					yield return new ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>>(it, result);
				}
			}
		}
#endif

		/// <summary>
		/// Registers each yielded report as associated on every report in its list.
		/// RetirerReportAssocies undoes exactly this, so both should be fed the same pairs.
		/// </summary>
		public static void AjouterReportAssocies(IEnumerable<ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>>> conditionsOfReport)
		{
			foreach (ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>> valueTuple in conditionsOfReport)
			{
				ReportCenter item = valueTuple.Item1;
				foreach (ReportCenter current in valueTuple.Item2)
				{
					current.AjouterReportAssocie(item);
				}
			}
		}

		public static void RetirerReportAssocies(IEnumerable<ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>>> conditionsOfReport)
		{
			foreach (ValueTuple<ReportCenter, IReadOnlyList<ReportCenter>> valueTuple in conditionsOfReport)
			{
				ReportCenter item = valueTuple.Item1;
				foreach (ReportCenter current in valueTuple.Item2)
				{
					current.RetirerReportAssocie(item);
				}
			}
		}

		public IEnumerable<ReportCenter> EnumererReports()
		{
			return this.Onglets.SelectMany((Onglet x) => x.Blocs).Where(y => y.HasReport)
			.Select(y => y.Report)
			.OfType<ReportCenter>();
		}

		/// <summary>
		/// Order matters to callers: for each block that is a datasource, its report comes first
		/// and then its condition report, and the dashboard-level conditions come last. Blocks that
		/// are not datasources are skipped.
		/// </summary>
		public IEnumerable<ReportCenter> EnumererReportsEtConditions()
		{
			foreach (Onglet it in this.Onglets)
			{
				foreach (Bloc it2 in it.Blocs)
				{
					if (it2.HasReport)
					{
						if (it2.Report is ReportCenter)
						{
							yield return it2.Report as ReportCenter;
						}
#if AUTRE_VERSION_DASHBOARD
						if (it2.ReportCondition is ReportCenter)
						{
							yield return it2.ReportCondition as ReportCenter;
						}
#endif
					}
				}
			}
			foreach (ReportCenter it3 in this.Conditions)
			{
				yield return it3;
			}
		}

		public IEnumerable<ReportTexte> EnumererReportsTexte()
		{
			return from x in this.Onglets.SelectMany((Onglet y) => y.Blocs).Where(x => x.HasReport)
			select x.Report into z
			where z is ReportTexte
			select z as ReportTexte;
		}

		public void NettoyerDroitExport(List<UtilisateurGroupe> groupesAConserver)
		{
			// An empty list removes every right. Otherwise a right is kept when its key matches
			// either the identifier or the name of a group to keep.
			if (groupesAConserver.Count == 0)
			{
				Droit.DroitUtilisateursBase.Clear();
			}
			else
			{
				// The keys to remove are collected into a separate list first, so the dictionary
				// is not modified while it is being enumerated.
				List<string> list = (from x in Droit.DroitUtilisateursBase
				select x.SidOuIdUtilisateurBase).ToList<string>();
				list.RemoveAll((string x) => groupesAConserver.Count((UtilisateurGroupe y) => y.Identifiant == x) != 0 || groupesAConserver.Count((UtilisateurGroupe y) => y.Nom == x) != 0);
				foreach (string key in list)
				{
					Droit.DroitUtilisateursBase.Remove(key);
				}
			}
		}

#if AUTRE_VERSION_DASHBOARD
		public bool IsEnErreurModele
		{
			get
			{
				// True as soon as any condition or datasource report has an association with a
				// source that is not a plain link.
				return this.Conditions.Any((ReportCenter c) => c.ListAssociationReportBase.Conversion.Any((AssociationReportBase l) => l.ReportSource != null && l.GetType() != typeof(AssociationReportLien))) || this.Onglets.SelectMany((Onglet o) => o.Blocs).Any((Bloc b) => b.EstUneDatasource() && b.ReportBase is ReportCenter && (b.ReportBase as ReportCenter).ListAssociationReportBase.Conversion.Any((AssociationReportBase l) => l.ReportSource != null && l.GetType() != typeof(AssociationReportLien)));
			}
		}

#endif

		internal RetourAvecErreur ChargerDepuisPersistance(IPersistanceMySystemSimple persistance)
		{
			RetourAvecErreur<GroupePersistantBinaire> retour = persistance.ChargerDashboard(this.Nom, this.GetPathDossierParent(), 0, this.Identifiant);
			GroupePersistantBinaire groupePersistantBinaire;
			RetourAvecErreur result;
			if (!RetourAvecErreurHelper.TryGetRetour<GroupePersistantBinaire>(retour, out groupePersistantBinaire))
			{
				result = RetourAvecErreurHelper.ToRetourAvecErreur(retour);
			}
			else
			{
				result = RetourAvecErreurHelper.ToRetourAvecErreur(this.Charger(groupePersistantBinaire.ToGroupePersistantDico(), EnumEnregistrerArgs.Gray, false));
			}
			return result;
		}

		/// <summary>
		/// Light header saved ahead of the full content: name, identifier, version, description,
		/// publication dates, palettes and theme. Rights are written with Gray arguments whatever
		/// the target.
		/// </summary>
		public override GroupePersistantDico EnregistrerPreChargement()
		{
			GroupePersistantDico result = new GroupePersistantDico(n.gb(-800136668));
			result.AjouterValeur(true, n.gb(-800130840));
			result.AjouterValeur(this.Nom, n.gb(-800130824));
			result.AjouterValeur(this.Identifiant, n.gb(-800130942));
			result.AjouterValeur(Dashboard.VersionEditeur, n.gb(-800130933));
			result.AjouterIEnregistrable(EnumEnregistrerArgs.Persistance, this.InfoExtension, false, n.gb(-800130919));
			GroupePersistantDico groupePersistantDico = new GroupePersistantDico(n.gb(-800130899));
			groupePersistantDico.AjouterValeur(StringHelper.AjouterDiese(this.Description), n.gb(-800136941));
			// Dates are written only when set, so a null end date stays null on reload.
			if (this.DebutPublication.HasValue)
			{
				groupePersistantDico.AjouterValeur(this.DebutPublication.Value, n.gb(-800130885));
			}
			if (this.FinPublication.HasValue)
			{
				groupePersistantDico.AjouterValeur(this.FinPublication.Value, n.gb(-800130990));
			}
			groupePersistantDico.AjouterValeur(this.EmbeddedDashboardGuid, n.gb(-800130969), null);
			groupePersistantDico.AjouterIEnregistrable(EnumEnregistrerArgs.Persistance, this.PalettesManager, false, n.gb(-800131069));
			groupePersistantDico.AjouterIEnregistrable(EnumEnregistrerArgs.Persistance, this.Theme, true, n.gb(-800136470));
			result.Add(groupePersistantDico);
			result.AjouterIEnregistrable(EnumEnregistrerArgs.Gray, this.Droit, true, n.gb(-800131047));
			return result;
		}

		/// <summary>
		/// The theme gets the level before the base class does.
		/// </summary>
		public override void SetNiveauAEnregistrer(int niveau)
		{
			this.Theme.SetNiveauAEnregistrer(niveau);
			base.SetNiveauAEnregistrer(niveau);
		}

#if AUTRE_VERSION_DASHBOARD
		/// <summary>
		/// Runs only when the saved group had no theme and IsCharged is true. It moves the older
		/// colour and format settings into the palette, the theme and the reports.
		/// </summary>
		private void ChargerAnciennesPreferences(GroupePersistantDico groupe)
		{
			if (!this._IsThemePresent)
			{
				if (this.IsCharged)
				{
					GroupePersistantDico preferences = (groupe.GetDonnee(n.gb(-800130684)) as GroupePersistantDico) ?? new GroupePersistantDico(n.gb(-800130684));
					// The legacy palette is created and selected only once; on a later call the
					// existing one is kept and the selection is left as it is.
					if (!this.PalettesManager.ContainsPaletteByNom(Traduction.rs_AnciennesCouleursV5))
					{
						Palette palette = this.CreerPaletteAnciennesCouleurs(preferences);
						this.PalettesManager.AddPalette(palette);
						this.Theme.SetPaletteSelectionned(palette);
					}
					this.Theme.apl(preferences);
					// The default index of 2 applies when the stored preferences lack this path.
					int paletteSelectionnedIndex = preferences.GetValeurParChemin<int>(2, new string[]
					{
						n.gb(-800131027),
						n.gb(-800133705)
					});
					Color couleurBoutonAction = z.gm(this.Theme, paletteSelectionnedIndex);
					this.Theme.CouleurBoutonAction = new CouleurTheme(EnumTypeCouleur.Independante, 0, couleurBoutonAction);
					// A format of 1 is the default for both the kilo format here and the
					// percentage format below. Each value is pushed to every datasource report and
					// also to text reports.
					int formatKilo = preferences.GetValeurParChemin<int>(1, new string[]
					{
						n.gb(-800131123),
						n.gb(-800133705)
					});
					this.EnumererReports().ToList<ReportCenter>().ForEach(delegate(ReportCenter x)
					{
						x.FormatKilo = formatKilo;
					});
					// The minimum percentage defaults to 0 and is applied to KPI reports only.
					int pourcentageMinimum = preferences.GetValeurParChemin<int>(0, new string[]
					{
						n.gb(-800131102),
						n.gb(-800133705)
					});
					int pourcentageMaximum = preferences.GetValeurParChemin<int>(100, new string[]
					{
						n.gb(-800131102),
						n.gb(-800133816)
					});
					List<ReportKPI> list = this.EnumererReports().OfType<ReportKPI>().ToList<ReportKPI>();
					list.ForEach(delegate(ReportKPI x)
					{
						x.PourcentageMinimum = pourcentageMinimum;
					});
					int formatPourcentage = preferences.GetValeurParChemin<int>(1, new string[]
					{
						n.gb(-800131074),
						n.gb(-800133705)
					});
					list.ForEach(delegate(ReportKPI x)
					{
						x.FormatPourcentage = formatPourcentage;
					});
					List<ReportTexte> list2 = this.EnumererReportsTexte().ToList<ReportTexte>();
					list2.ForEach(delegate(ReportTexte x)
					{
						x.FormatKilo = formatKilo;
					});
					list2.ForEach(delegate(ReportTexte x)
					{
						x.FormatPourcentage = formatPourcentage;
					});
				}
			}
		}

		/// <summary>
		/// Only conditions that have a chart click action take part, together with every datasource
		/// report and every text report.
		/// </summary>
		internal ValueTuple<EnumEtatHorodatageReport, DateTime?> GetEtatHorodatage()
		{
			IEnumerable<ReportCenter> conditions = from x in this.Conditions
			where x.ActionClickGraphique != null
			select x;
			IEnumerable<ReportTexte> reportsTexte = this.EnumererReportsTexte();
			return HorodatageDonnees.ate(this.EnumererReports().Concat<ReportBase>(conditions).Concat(reportsTexte));
		}

#endif

		/// <summary>
		/// Colour keys are numbered from 1 up to the default palette size, and each missing key
		/// falls back to the default colour at the same position. Example: with 8 defaults the keys
		/// run with suffixes 1 to 8.
		/// </summary>
		private Palette CreerPaletteAnciennesCouleurs(GroupePersistantDico groupe)
		{
			Palette palette = new Palette();
			palette.Nom = Traduction.rs_AnciennesCouleursV5;
			List<Color> list = PaletteTelbeZaV5.GetCouleurs().ToList<Color>();
			for (int i = 1; i <= list.Count; i++)
			{
				string cle = n.gb(-800131186) + i;
				Color couleur = groupe.GetPropriete<Color>(cle, string.Empty, list[i - 1], null);
				palette.AddCouleur(couleur);
			}
			// The default trend list needs at least three entries. The neutral colour takes its
			// default from position 2 and the negative colour from position 1, while their trend
			// indexes are 1 and 2.
			List<Color> list2 = PaletteTelbeZaV5.GetTendances().ToList<Color>();
			palette.TendancePositive = new CouleurTheme(EnumTypeCouleur.Tendance, 0, groupe.GetPropriete<Color>(n.gb(-800131174), string.Empty, list2[0], null));
			palette.TendanceNeutre = new CouleurTheme(EnumTypeCouleur.Tendance, 1, groupe.GetPropriete<Color>(n.gb(-800131156), string.Empty, list2[2], null));
			palette.TendanceNegative = new CouleurTheme(EnumTypeCouleur.Tendance, 2, groupe.GetPropriete<Color>(n.gb(-800131138), string.Empty, list2[1], null));
			return palette;
		}

		/// <summary>
		/// Tuning for Compare-NET-Objects: every string value is left out of the comparison, along
		/// with execution identifiers and field back-references such as Parent. This keeps the
		/// comparison off links that point back up the graph.
		/// </summary>
		public void SetConfiguration(ComparisonConfig configurationACompleter)
		{
			configurationACompleter.TypesToIgnore.Add(typeof(string));
			configurationACompleter.TypesToIgnore.Add(typeof(PreferenceBuilder));
			configurationACompleter.IgnoreProperty<IReadOnlyFormat>(x => x.IdentifiantPourExecution);
			configurationACompleter.IgnoreProperty<Champ>(x => x.Heritage);
			configurationACompleter.IgnoreProperty<Champ>(x => x.ChampSource);
			configurationACompleter.IgnoreProperty<ChampBase>(x => x.Parent);
		}

		/// <summary>
		/// IsCharged is the negation of the flag that EnregistrerPreChargement writes as true. So a
		/// group written by that method loads with IsCharged false. A group without the flag loads
		/// with IsCharged true.
		/// </summary>
		private RetourAvecErreur LireEtatChargement(GroupePersistantDico groupe)
		{
			this.IsCharged = !groupe.GetPropriete(n.gb(-800130840), null, false, null);
			// Theme presence is tested under the same key that Enregistrer uses for the theme. Its
			// absence is what allows the legacy preference migration.
			this._IsThemePresent = groupe.Contains(n.gb(-800131240));
			return RetourAvecErreur.OperationReussie;
		}

		public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
			// The base data must load first; if it fails, its errors are returned as they are and
			// nothing of this dashboard is read.
			RetourAvecListErreur retourAvecListErreur2 = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourAvecListErreur2.IsOperationReussie)
			{
				return retourAvecListErreur2;
			}
			RetourAvecErreur retourAvecErreur = this.LireEtatChargement(groupe);
			if (!retourAvecErreur.IsOperationReussie)
			{
				retourAvecListErreur.Add(retourAvecErreur);
				return retourAvecListErreur;
			}
			// When the version entry is missing, IdVersion keeps whatever the caller set, because
			// it is loaded into the existing instance.
			groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.IdVersion, n.gb(-800131276), null);
			this.Description = StringHelper.OterDiese(groupe.GetProprieteAndRemove(n.gb(-800131388), null, null));
			// A missing start date loads as today, while a missing end date stays null. This
			// matches Enregistrer, which writes each date only when it has a value.
			this.DebutPublication = new DateTime?(groupe.GetProprieteDateTimeAndRemove(n.gb(-800131362), null, DateTime.Today));
			this.FinPublication = groupe.GetProprieteDateTimeAndRemove(n.gb(-800131331), null, null);
			this.EmbeddedDashboardGuid = groupe.GetProprieteAndRemove<string>(n.gb(-800131430), null, null, null);
			// The lists are filled in place through the factories, so Onglets, Conditions and
			// Glossaire must already exist, as set up by Initialiser. Errors are gathered rather
			// than stopping the load.
			retourAvecListErreur.AddRange(groupe.GetListAndRemove<Onglet>(this.Onglets, isChargerDepuisGray, args, n.gb(-800136923), null, x => new Onglet(this.Manager, this)));
			this.PositionConditions = groupe.GetProprieteAndRemove(n.gb(-800131394), null, EnumPositionConditions.Gauche, null);
			retourAvecListErreur.AddRange(groupe.GetListAndRemove<ReportCenter>(this.Conditions, isChargerDepuisGray, args, n.gb(-800131497), null, x => new ReportCenter(this.Manager, string.Empty)));
			retourAvecListErreur.AddRange(groupe.GetListAndRemove<ItemGlossaire>(this.Glossaire, isChargerDepuisGray, args, n.gb(-800131478), null, (GroupePersistantDico x) => new ItemGlossaire()));
			this.IsExportAutorised = groupe.GetProprieteAndRemove(n.gb(-800131460), null, false, null);
			this.IsConditionValider = groupe.GetProprieteAndRemove(n.gb(-800131563), null, false, null);
			groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.PalettesManager, n.gb(-800131538), null);
			// The theme must be loaded before ApresChargement runs, which is the last step here.
			groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.Theme, n.gb(-800131240), null);
			RetourAvecListErreur retourAvecListErreur3 = this.ApresChargement(groupe);
			if (!retourAvecListErreur3.IsOperationReussie)
			{
				retourAvecListErreur.AddRange(retourAvecListErreur3);
			}
			return retourAvecListErreur;
		}

		public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
		{
			base.Enregistrer(groupe, args);
			// IdVersion is not written for Persistance, which matches its ConditionEnregistrer
			// attribute. It is reloaded only from the other kinds of saves.
			if (args != EnumEnregistrerArgs.Persistance)
			{
				groupe.AjouterIEnregistrable(args, this.IdVersion, false, n.gb(-800131276));
			}
			groupe.AjouterValeur(Dashboard.VersionEditeur, n.gb(-800130933));
			groupe.AjouterValeur(StringHelper.AjouterDiese(this.Description), n.gb(-800131388));
			if (this.DebutPublication.HasValue)
			{
				groupe.AjouterValeur(this.DebutPublication.Value, n.gb(-800131362));
			}
			if (this.FinPublication.HasValue)
			{
				groupe.AjouterValeur(this.FinPublication.Value, n.gb(-800131331));
			}
			groupe.AjouterValeur(this.EmbeddedDashboardGuid, n.gb(-800131430), null);
			groupe.AjouterFromList(args, Onglets, n.gb(-800136923));
			groupe.AjouterValeur(this.PositionConditions, n.gb(-800131394), EnumPositionConditions.Gauche);
			groupe.AjouterFromList(args, Conditions, n.gb(-800131497));
			groupe.AjouterFromList(args, Glossaire, n.gb(-800131478));
			groupe.AjouterValeur(this.IsExportAutorised, n.gb(-800131460), false);
			groupe.AjouterValeur(this.IsConditionValider, n.gb(-800131563), false);
			groupe.AjouterIEnregistrable(args, this.PalettesManager, false, n.gb(-800131538));
			groupe.AjouterIEnregistrable(args, this.Theme, true, n.gb(-800131240));
		}

		/// <summary>
		/// The base copy runs first. The source must be a Dashboard, or InterneException is thrown
		/// after the base copy has already run.
		/// </summary>
		public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);
			Dashboard dashboard = elementACopier as Dashboard;
			if (dashboard == null)
			{
				throw new InterneException(n.gb(-800133210) + elementACopier.GetType() + n.gb(-800133266) + base.GetType());
			}
			this.IsCharged = dashboard.IsCharged;
			// IdVersion, palettes and theme are copied into the existing instances, because this
			// dashboard never replaces them.
			this.IdVersion.Copy(dashboard.IdVersion, copyArgs);
			this.Description = dashboard.Description;
			this.DebutPublication = dashboard.DebutPublication;
			this.FinPublication = dashboard.FinPublication;
			this.EmbeddedDashboardGuid = dashboard.EmbeddedDashboardGuid;
			Cloneur.CopyList<Onglet>(this.Onglets, dashboard.Onglets, copyArgs, null);
			this.PositionConditions = dashboard.PositionConditions;
			Cloneur.CopyList<ReportCenter>(this.Conditions, dashboard.Conditions, copyArgs, null);
			Cloneur.CopyList<ItemGlossaire>(this.Glossaire, dashboard.Glossaire, copyArgs, null);
			this.IsExportAutorised = dashboard.IsExportAutorised;
			this.IsConditionValider = dashboard.IsConditionValider;
			this.PalettesManager.Copy(dashboard.PalettesManager, copyArgs);
			this.Theme.Copy(dashboard.Theme, copyArgs);
			// ApresCopie runs only after every field and list has been copied.
			this.ApresCopie();
		}

		/// <summary>
		/// Publication starts today by default, with no end, and the lists start empty rather than
		/// null.
		/// </summary>
		protected override void Initialiser()
		{
			base.Initialiser();
			this.IsCharged = false;
			this.IdVersion = new IdVersion();
			this.Description = null;
			this.DebutPublication = new DateTime?(DateTime.Today);
			this.FinPublication = null;
			this.EmbeddedDashboardGuid = null;
			this.Onglets = new List<Onglet>();
			this.PositionConditions = EnumPositionConditions.Gauche;
			this.Conditions = new List<ReportCenter>();
			this.Glossaire = new List<ItemGlossaire>();
			this.IsExportAutorised = false;
			this.IsConditionValider = false;
		}

		public override string Cle
		{
			get
			{
				return n.gb(-800136668);
			}
		}
	}
}
