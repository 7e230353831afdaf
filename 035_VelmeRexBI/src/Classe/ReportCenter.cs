using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.ClasseWS;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.BI.Calque;
using VelmeRex.BI.BI.Classe.Theme;
using VelmeRex.BI.BI.Interface;
using VelmeRex.BI.Classe.Convertisseur;
using VelmeRex.BI.Classe.EventArg;
using VelmeRex.BI.Classe.File;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Helper;
using VelmeRex.BI.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Component.Event;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.TypeDossier.FileSystem;
using MyFile.Data.TypeDossier.WebApi;
using GalroVik.FW.Classe;
using GalroVik.FW.Test.TestAttribut;
using MyIdentity.BI.MyEnum;
using MyKernel.BI;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Condition;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using MyTranslation.FW.Interface;
using MyUpdater.FW.Helper;
using MyUpdater.FW.Interface;
using ChampCalcule = MyBuilder.BI.BI.Classe.ChampCalculed;

namespace VelmeRex.BI.Classe
{
	[ClasseAutomatizedAttribute(HasPreEnregistrer = true, HasPostCharger =true, HasPostInitialiser = true,
		HasPreCopy = true, CopyAccepteBase = typeof(ReportExecutableBase))]
	public partial class ReportCenter : ReportExecutableBase, IGenerateurIdentifiant<ReportCenter>, ISousReportKPI
	{
		public const bool IS_DISTINCT_PAR_DEFAUT = true; // N'est plus utilisé

		internal ReportCenter(IManagerReport managerReport, string identifiantLangueProjetEnCours) : base(managerReport, identifiantLangueProjetEnCours)
		{
		}

		public static void InitialiserFabriqueCenter()
		{
			FabriqueReportAndCo.Initialiser(EnumCategorieReport.ReportCenter,
				(managerReport, identifiantLangue) => new ReportCenter(managerReport, identifiantLangue));
		}

		public static void InitialiserFabriqueReportCenterEtDerivees()
		{
			InitialiserFabriqueCenter();
			ReportKPI.InitialiserFabriqueKPI();
			ReportTexte.InitialiserFabriqueTexte();
			ChampReportCenter.InitialiserFabriqueCenter();
			AlerteCenter.InitialiseFabriqueCenter();
		}

		public override ICopyable CreerInstance()
		{
			return new ReportCenter(ManagerReport, IdentifiantLangueProjetEnCours);
		}

		//--------------------------------------------------------
		[ProprieteAutomatized( Cle = "", ValeurParDefaut = "$new ProprieteGraphiqueCenter()$", 
			ConditionCharger = "TypeReport.IsIn(EnumTypeReport.Camembert, EnumTypeReport.Graphique, EnumTypeReport.Waterfall)", 
			ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.Camembert, EnumTypeReport.Graphique, EnumTypeReport.Waterfall)",
			TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public ProprieteGraphiqueCenter ProprieteGraphiqueCenter { get; private set; }

		
		//--------------------------------------------------------
		[ProprieteAutomatized( Cle = "", ValeurParDefaut = "$new ProprieteListingCenter()$", 
			ConditionCharger = "TypeReport.IsIn(EnumTypeReport.Listing)", 
			ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.Listing)",
			TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public ProprieteListingCenter ProprieteListingCenter { get; private set; }

		//--------------------------------------------------------
		[ProprieteAutomatized( Cle = "", ValeurParDefaut = "$new ProprieteCarte()$", 
			ConditionCharger = "TypeReport.IsIn(EnumTypeReport.Carte)", 
			ConditionEnregistrer = "TypeReport.IsIn(EnumTypeReport.Carte)",
			TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public ProprieteCarte ProprieteCarte { get; private set; }

		//--------------------------------------------------------
		[ProprieteAutomatized(Cle = "IsDetailEmpty", ValeurParDefaut = true)] // A ne pas renommer car est publié en V5C12 comme nom en dur dans les dash
		public bool IsDetailVide { get; set; }

		public bool IsExecuterDetailVide()
		{
			// The empty-detail behaviour applies only when this report and all its sub-reports
			// allow it.
			return this.GetReportEtSousReports().OfType<ReportCenter>().All(x => x.IsDetailVide);
		}

		//--------------------------------------------------------
		[ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteConditionCenter()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public ProprieteConditionCenter ProprieteConditionCenter { get; private set; }


		//--------------------------------------------------------
		[ProprieteAutomatized(Cle = "TitleFormat", ValeurParDefaut = "$new FormatTitre()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public FormatTitre FormatTitre { get; set; } = new FormatTitre();

		//--------------------------------------------------------

		[ProprieteAutomatized(Cle = "IdRelatedReports", ValeurParDefaut = "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase, IsCopyable = false)]
		private List<string> IdRelatedReports;

		[ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new List<ReportCenter>()$", IsCopyable = false)]
		private List<ReportCenter> FillRelatedReports;

		//--------------------------------------------------------

		[ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new List<ReportCenter>()$", IsCopyable = false)]
		public List<ReportCenter> ConditionsDuReport { get; private set; }

		[ProprieteAutomatized(Cle = "Trend", ValeurParDefaut = "$new TendanceKPI()$", ConditionCharger = "EnumTypeReport.KPI == TypeReport",
			ConditionEnregistrer = "EnumTypeReport.KPI == TypeReport", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
		public TendanceKPI TendanceKPI { get; private set; }

		public ITendanceKPI Tendance
		{
			get
			{
				return TendanceKPI;
			}
		}

		//--------------------------------------------------------
		public override bool IsReportCenter
		{
			get
			{
				return true;
			}
		}

		public virtual bool IsReportKPI
		{
			get
			{
				return false;
			}
		}

		public ReportCenter GetByIdentifiant(string id, ReportCenter type)
		{
			return this.GetReportEtSousReports().OfType<ReportCenter>().GetByIdentifiant(id);
		}

		public string GetPrefixeIdentifiant(ReportCenter type)
		{
			return "REPORT_CENTER";
		}

		protected override bool IsAutoriseChampTableur => false;

		public virtual FiltreGroupe GetFiltreWherePage()
		{
			return this.FiltreWhere;
		}

		public virtual FiltreGroupe GetFiltreHavingPage()
		{
			return this.FiltreHaving;
		}

		public ReportCenter Cloner(Dashboard dashboard)
		{
			ReportCenter report = this.Cloner<ReportCenter>();
			
			// Every report and sub-report in the clone is rebound to the target dashboard.
			// GetConditionsChecked passes null here.
			report.GetReportEtSousReports().OfType<ReportCenter>().ForEach(x =>
			{
				MyStaticLogger.GetInstance().Log("Réinitialisation de l'id à " + x.Identifiant + " " + x.GetHashCode(),EnumDebCat.Debug);
				x.RepportBidirectionnelToPropriete(dashboard); 
			});
			
			return report;
		}

		internal void AddRelatedReport(string idReport)
		{
			IdRelatedReports.Add(idReport);
		}

		public void OwnerChargementFini(Dashboard dashboard)
		{
			// Identifiers saved with the report are resolved once the owning dashboard has
			// finished loading. Unknown identifiers are dropped silently, and the list is cleared
			// so the resolution never runs twice.
			if(IdRelatedReports.Any())
			{
				// The search covers every report and condition in the dashboard, including their
				// sub-reports, so a link can point to a nested report.
				List<ReportCenter> reportsCenter =  dashboard.EnumererReportsEtConditions().SelectMany(x => x.GetReportEtSousReports().OfType<ReportCenter>()).ToList();
				
				foreach (ReportCenter reportCenter in IdRelatedReports.Select(id => reportsCenter.GetByIdentifiant(id))
					         .Where(x => x != null))
				{
					// Links pass through AjouterReportAssocie, so a saved link that now fails the
					// master/detail checks is not restored.
					AjouterReportAssocie(reportCenter);
				}
				IdRelatedReports.Clear();
			}
		}

		/// <summary>
		/// Matches by reference first and then by identifier, so a clone that carries the same
		/// identifier also counts as associated.
		/// </summary>
		public bool IsReportAssocie(ReportCenter report)
		{
			if (FillRelatedReports.Contains(report))
			{
				return true;
			}
				
			return FillRelatedReports.GetByIdentifiant(report.Identifiant) != null;
		}

		public IEnumerable<ReportCenter> GetReportsAssocies()
		{
			return FillRelatedReports;
		}

		public void AjouterReportAssocie(ReportCenter report)
		{
			// A report is added only if every association check succeeds. Adding the same instance
			// twice is a no-op, but another instance with the same identifier can still be added.
			if (FillRelatedReports.Contains(report))
			{
				return;
			}
			
			bool isAssociable =
				MaitreDetailHelper.EvaluerPossibilitesAssociation(report, this).All(x => x.Success);
			
			if(isAssociable)
			{
				FillRelatedReports.Add(report);
			}
		}

		public void RetirerReportAssocie(ReportCenter report)
		{
			FillRelatedReports.Remove(report);
		}

		public void ViderReportsAssocies()
		{
			FillRelatedReports.Clear();
		}

		public void SetConditionsDuReport(Dashboard dashboard)
		{
			// Conditions are found from the condition's side: a condition report applies when this
			// report is in its associated list.
			ConditionsDuReport = dashboard.EnumererReportsEtConditions().Where(x => TypeReportHelper.IsCondition(x.TypeReport) && x.IsReportAssocie(this)).ToList();
		}

		public IEnumerable<(ReportCenter report, IReadOnlyList<ReportCenter> conditions)> GetConditionsChecked()
		{
			// on évalue une condition qu'une seule fois
			Dictionary<ReportCenter, ReportCenter> report2ReportCasheCondition =
				ConditionsDuReport.ToDictionary(x => x, x => x.Cloner(null));

			// à chaque champs de la condition on associe le clone du report de la condition avec lequel on va l'évaluer
			Dictionary<Champ, Champ> champConditionCasheCondition = report2ReportCasheCondition
				.SelectMany(x => x.Key.GetChamps().Concat(x.Key.GetChampsReportCacher(false))
					.Zip(x.Value.GetChamps().Concat(x.Value.GetChampsReportCacher(false)), (a, b) => (a, b))
				).ToDictionary(x => x.a, x => x.b);

			// The field map relies on the clone listing its fields in the same order as the
			// source. Zip pairs them by position, and Zip stops at the shorter list, so a field
			// with no partner would raise a missing-key error in the lookups below.
			foreach (ReportCenter reportCenter in ConditionsDuReport)
			{

				DashboardSimplifie dashCenter =
					new DashboardSimplifie(ReportExecution.GetSousReports(reportCenter), report2ReportCasheCondition[reportCenter]);
			
				Dictionary<Champ, Champ> valueToEvalCondition = reportCenter.GetChamps()
					.ToDictionary(x => champConditionCasheCondition[x], x => (Champ)x);
				// Hidden calculated fields are left out of the hidden-field list. Only the visible
				// fields and the hidden plain fields become evaluation keys.
				valueToEvalCondition.AddRange(reportCenter.GetChampsReportCacher(false).Where(x => !(x is ChampCalcule))
					.ToDictionary(x => champConditionCasheCondition[x], x => x));

				// on doit trouver tout les champs qu'on utilise dans la condition (les champs lié à des sous reports)
				foreach (ReportCenter x in reportCenter.GetReportEtSousReports().OfType<ReportCenter>())
				{
					// Only sub-report fields that a filter uses are added, and calculated or
					// constant fields are skipped. A field already added above keeps its entry.
					IEnumerable<Champ> champs = x.GetChamps().Concat(x.GetChampsReportCacher(false)).Where(y => y is not ChampCalcule && !y.IsConstant && (x.FiltreContientChamp(y)));
					foreach (Champ champ in champs)
					{
						valueToEvalCondition[champConditionCasheCondition[champ]] = champ;
					}
				}

				//Valeur rechercher dessus dans les actions
				Data5 d5 = dashCenter.GetData5(valueToEvalCondition.Keys.ToList());
				// Each data row yields one tuple, with the values in the dictionary's insertion
				// order. A condition that returns no rows yields nothing.
				for (int i = 0; i < d5.NombreLigne; i++)
				{
					yield return (reportCenter, valueToEvalCondition.Values.Select(x => d5.GetValue(x, i)).ToList());
				}
			}
		}

#if MASQUE_AUTRE_VERSION
		/// <summary>
		/// Reassigns masks after loading. A text mask on a date or hour field becomes a field mask
		/// for discrete values and a date or hour numeric mask otherwise. Most other kinds are
		/// recreated with IsAdaptatif set, and any kind not listed keeps its current mask.
		/// </summary>
		public static void AdapterMasqueAffichage(ChampReport champReport)
		{
			switch (champReport.Masque.TypeMasque)
			{
				case EnumMasqueAffichage.Texte:
				{
					switch(champReport.Type)
					{
						case EnumChamp.NumericDate:
							champReport.Masque = FabriqueMasqueAffichage.CreerMasque(champReport.Qualification == EnumQualification.ValeurDiscrete ? EnumMasqueAffichage.Champs : EnumMasqueAffichage.DateOuNumerique);
							break;
						case EnumChamp.NumericHour:
							champReport.Masque = FabriqueMasqueAffichage.CreerMasque(champReport.Qualification == EnumQualification.ValeurDiscrete ? EnumMasqueAffichage.Champs : EnumMasqueAffichage.HeureOuNumerique);
							break;
						default:
							champReport.Masque = FabriqueMasqueAffichage.ParDefaut(champReport.Type);
							break;
					}
					break;
				}	
				case EnumMasqueAffichage.Chronologique:
				case EnumMasqueAffichage.Reference:
				case EnumMasqueAffichage.Compare:
				case EnumMasqueAffichage.StatistiqueProbabilitesConditionnelles:
						champReport.Masque = FabriqueMasqueAffichage.ParDefaut(champReport.Type);
					break;
				case EnumMasqueAffichage.Planning:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.Planning);
						champReport.Masque.IsAdaptatif = true;
					break;
				case EnumMasqueAffichage.DateAbsolue:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.DateAbsolue);
						champReport.Masque.IsAdaptatif = true;
					break;
				case EnumMasqueAffichage.MesureStatistique:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MesureStatistique);
						champReport.Masque.IsAdaptatif = true;
					break;
				case EnumMasqueAffichage.StatistiqueUni:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.StatistiqueUni);
						champReport.Masque.IsAdaptatif = true;
					break;
				// StatistiqueEco is recreated as an AcfForecasting mask, not as a StatistiqueEco
				// mask.
				case EnumMasqueAffichage.StatistiqueEco:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.AcfForecasting);
						champReport.Masque.IsAdaptatif = true;
					break;
				case EnumMasqueAffichage.Econometrique:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.Econometrique);
						champReport.Masque.IsAdaptatif = true;
					break;
				case EnumMasqueAffichage.Generic:
					champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.Generic);
					champReport.Masque.IsAdaptatif = true;
					break;
				case EnumMasqueAffichage.Waterfall:
						champReport.Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.Waterfall);
						champReport.Masque.IsAdaptatif = true;
					break;
			}
		}
#endif

		public Champ? GetChampCondition()
		{
			return GetChampsReport(false, false, true).FirstOrDefault(x => TypeChampHelper.IsBoolRapportCondition(x.Type));
		}

		// ReSharper disable once InconsistentNaming
		public bool IsEnErreurModele
		{
			get
			{
				// With no source, no published folder and no model, the report counts as being in
				// error.
				if (Source == null && DossierPublied == null && Modele == null)
				{
					return true;
				}
				
				// This is an error when the project source no longer contains a model with the
				// report's model identifier.
				if (Source is SourceReportProjetBuilder && DossierPublied is DossierPublied && Modele != null &&
				    (((SourceReportProjetBuilder)Source).SourceProjet).Modeles
				    .All(x => x.Id.Id != Modele.Identifiant))
				{
					return true;
				}
				
				return !IsMultiReport && Source is SourceMultiReport && Modele is ModeleMultiReport;
			}
		}

		public override EnumCategorieChampReport GetCategorieChampReport()
		{
			return EnumCategorieChampReport.ChampReport;
		}

		private void PreEnregistrer(EnumEnregistrerArgs args)
		{
			// Associations are stored by identifier only, because the report objects are rebuilt
			// on load and relinked in OwnerChargementFini.
			IdRelatedReports = FillRelatedReports.Select(x => x.Identifiant).ToList();
		}

		private RetourAvecListErreur PostCharger()
		{
#if MASQUE_AUTRE_VERSION
			foreach (ChampReport champReport in GetChamps())
			{
				AdapterMasqueAffichage(champReport);
			}
#endif

			if (TypeReport.IsIn(EnumTypeReport.Liste, EnumTypeReport.ListeDeroulante))
			{
				ProprieteListe.IsAfficherValeurVide = true;
				if (!ProprieteListe.IsSelectionMultiple && !ProprieteListe.IsForcerUneValeur())
				{
					ProprieteListe.IsAfficherValeurTout = true;
				}
			}

			return new RetourAvecListErreur();
		}

		private void PostInitialiser()
		{
			// New reports default to distinct listings, whatever the constant above says.
			ProprieteListing.IsDistinct = true;
		}

		private void PreCopy(ReportCenter reportACopier)
		{
			// A copy carries the source's links as identifiers, since FillRelatedReports is not
			// copyable. They become references again through OwnerChargementFini.
			IdRelatedReports = reportACopier.FillRelatedReports.Select(x => x.Identifiant).ToList();
		}
	}
}
