/*
 * Serves one dashboard to a caller that asks for report results by identifier: KPI values, listing
 * and cross-table data, map results, condition lists and text blocks. It also stores condition and
 * master-detail selections, and exports a report as a workbook or as a comment text. The
 * constructor works on a clone of the dashboard. It wraps every report's where filter with user
 * filter groups bound to zones named after the conditions, then generates the field and filter
 * formulas into RecuperateurValeurs. Each getter finds the report, checks its type and the
 * licence, clones it and runs the engine with a clone of that shared value store.
 * SetValeurCondition writes zones into that store under the lock, so later executions and exports
 * filter on the selected values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Classe.Moteurs;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.Persistance.Helper;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Execution;
using MyBuilder.Engine.Execution.Comparateur;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Formules;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Processus;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.Engine.MyEnum;
using VelmeRex.Engine.Result;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyIdentity.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.Engine.Moteur.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace VelmeRex.Engine.Moteur
{
	public sealed partial class MoteurDashboard
	{
		#region ================ CONSTRUCTEUR ================
		
		/// <summary>
		/// Setup order matters: AppliquerFiltresUtilisateur must run before GenererFormulesFiltres,
		/// because the formula pass works over the user filter groups that the first step inserts
		/// into each report's where filter.
		/// </summary>
		public MoteurDashboard(Dashboard dashboard
		,GestionUtilisateurs gestionUtilisateurs
		,Utilisateur utilisateur
		,bool isEmbedded
		,PersistanceMySystemClientLecture persistance
		,IReadOnlyList<IAuthLicencePermissions> authLicence
		,int maxAllowedMemory)
		{
			// Every later step mutates reports (filter groups, types, detail flags), so the work
			// is done on this clone and the caller's dashboard object is left as passed in.
			this._dashboard = Cloneur.Cloner(dashboard);
			this._gestionUtilisateurs = gestionUtilisateurs;
			this._utilisateur = utilisateur;
			this._recuperateurValeurs = new RecuperateurValeurs();
			this._audit = new Audit(EnumExecutionTypeAudit.Center);
			// The audit parameters are built once from the dashboard identifier and name. Each
			// getter then derives a per-tab parameter from them through GetTabName.
			this._auditParametres = new AuditParametresDashBoard(dashboard.Identifiant, dashboard.Nom, isEmbedded);
			this._audit.SetDestinataire(utilisateur);
			this._audit.SetPersistanceMySystem(persistance);
			// Permissions come from the user's licence entries for this product. VerifierLicence
			// queries them for each model a report uses.
			this._permissions = new GestionPermissionsByLicences(utilisateur.IdUtilisateurLicence
				, -1
				, utilisateur.Sid
				, authLicence
				, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Center
				, null);
			this._maxAllowedMemory = maxAllowedMemory;
			// Both calls operate on _dashboard and RecuperateurValeurs, so those fields must
			// already be assigned above.
			AppliquerFiltresUtilisateur();
			GenererFormulesFiltres();
		}
		
		#endregion
		#region ================ REGION INTERNE / PRIVEE ================
		
		#region ================ CHAMPS INTERNES/PRIVEES ================
		
		/// <summary>
		/// Clone of the dashboard passed to the constructor. It holds every report, condition and
		/// tab that the identifier lookups search.
		/// </summary>
		private readonly Dashboard _dashboard;
		private readonly GestionUtilisateurs _gestionUtilisateurs;
		/// <summary>
		/// Taken around writes to and reads of RecuperateurValeurs zones in SetValeurCondition and
		/// SupprimerFormuleFiltreDynamique.
		/// </summary>
		private readonly object _verrou = new object();
		private readonly Audit _audit;
		private readonly AuditParametresDashBoard _auditParametres;
		private readonly GestionPermissionsByLicences _permissions;
		/// <summary>
		/// Memory cap passed to every ProcessusTableau and CenterTableProcess run. ExporterReport
		/// takes its own cap as a parameter instead.
		/// </summary>
		private readonly int _maxAllowedMemory;
		/// <summary>
		/// Shared store of zone and attribute values. It is filled with formulas at construction
		/// and with condition selections by SetValeurCondition, and executions receive the result
		/// of Cloneur.Cloner on it.
		/// </summary>
		private readonly RecuperateurValeurs _recuperateurValeurs;
		private readonly Utilisateur _utilisateur;
		
		#endregion
		#region ================ METHODES INTERNES/PRIVEES ================
		
		/// <summary>
		/// Walks the report and all its sub-reports and stops at the first Modele the licence does
		/// not allow. That model produces a failed result whose message names the model, plus the
		/// extension name when it has one. Sources that are not a Modele are not checked. When
		/// every model is allowed, the result is OperationReussie.
		/// </summary>
		private RetourAvecErreur VerifierLicence(ReportExecutableBase report)
		{
			foreach (var r in report.GetReportEtSousReports())
			{
				if (r.Modele is Modele modele && !_permissions.IsAutoriserAfficherElement(modele))
				{
					string m;
					if (string.IsNullOrEmpty(modele.InfoExtension.NomExtension))
					{
						m = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleX, modele.NomComplet);
					}
					else
					{
						m = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleXDeLExtensionY
							, modele.NomComplet
							, modele.InfoExtension.NomExtension);
					}
					return new RetourAvecErreur(false, m, null, false);
				}
			}
			return RetourAvecErreur.OperationReussie;
		}
	    
		#endregion

		#endregion
		#region ================ PLUGIN EXCEL ================
		
		public RecuperateurValeurs RecuperateurValeurs => _recuperateurValeurs;
		
		public Utilisateur Utilisateur => _utilisateur;

		/// <summary>
		/// The tuple's second flag is set when no KPI has this identifier, and the third when a
		/// licence check fails. Each of the three sub-reports is licence-checked first, and then
		/// each gets its file manager generated, stopping at the first failure. Only then is the
		/// KPI result computed, with a clone of the value store and the audit parameter of the tab
		/// that holds the report.
		/// </summary>
		public RetourAvecErreur<(ResultEngineKPI, bool, bool)> GetValeurKPI(string reportId, bool isEmpty)
		{
			// The type pattern also rejects an identifier that resolves to a report that is not a
			// ReportKPI. Such a report is treated the same as a missing one.
			if (!(_dashboard.GetByIdentifiant(reportId, (ReportBase)null) is ReportKPI report))
			{
				return new RetourAvecErreur<(ResultEngineKPI, bool, bool)>((null, true, false), false, Traduction.rs_KPIXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeKPICorrect1);
			}
			if (report.TypeReport != EnumTypeReport.KPI)
			{
				return new RetourAvecErreur<(ResultEngineKPI, bool, bool)>(Traduction.rs_LeReportXnEstPasUnKPI + TypeReportHelper.GetLibelle(report.TypeReport) + Traduction.rs_Retourner);
			}
			var r1 = VerifierLicence(report.ReportPrincipal);
			if (!r1.IsOperationReussie)
			{
				return r1.ToRetour<(ResultEngineKPI, bool, bool)>((null, false, true));
			}
			var r2 = VerifierLicence(report.ReportSecondaire);
			if (!r2.IsOperationReussie)
			{
				return r2.ToRetour<(ResultEngineKPI, bool, bool)>((null, false, true));
			}
			var r3 = VerifierLicence(report.ReportTertiaire);
			if (!r3.IsOperationReussie)
			{
				return r3.ToRetour<(ResultEngineKPI, bool, bool)>((null, false, true));
			}
			var r4 = report.ReportPrincipal.GenererGestionnaireFichier();
			if (!r4.IsOperationReussie)
			{
				return r4.ToRetour<(ResultEngineKPI, bool, bool)>();
			}
			var r5 = report.ReportSecondaire.GenererGestionnaireFichier();
			if (!r5.IsOperationReussie)
			{
				return r5.ToRetour<(ResultEngineKPI, bool, bool)>();
			}
			var r6 = report.ReportTertiaire.GenererGestionnaireFichier();
			if (!r6.IsOperationReussie)
			{
				return r6.ToRetour<(ResultEngineKPI, bool, bool)>();
			}
			var auditParametre = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, GetTabName(report) ?? string.Empty);
			var r7 = ExportContextHolder.CreerResultatPourKPI(report
				, _gestionUtilisateurs
				, Utilisateur
				, Cloneur.Cloner(RecuperateurValeurs)
				, isEmpty
				, _audit
				, auditParametre);
			if (!r7.IsOperationReussie)
			{
				return r7.ToRetour<(ResultEngineKPI, bool, bool)>();
			}

			return (r7.Retour, false, false);
		}
		
		/// <summary>
		/// Builds a ResultEngine with one chart block per totals/subtotals level, followed by a
		/// final block of detail cells. The second flag means not found and the third means refused
		/// by licence. The execution runs on a clone, so the removal of inactive fields and the
		/// relabelling of totals never reach the dashboard's report.
		/// </summary>
		public RetourAvecErreur<(ResultEngine, bool, bool)> GetValeurListing(string reportId, bool isEmpty)
		{
			// The direct cast throws InvalidCastException if the identifier names a report that is
			// not a ReportCenter. Only a missing identifier reaches the null branch.
			var report = (ReportCenter)_dashboard.GetByIdentifiant(reportId, (ReportBase)null);
			if (report == null)
			{
				return new RetourAvecErreur<(ResultEngine, bool, bool)>((null, true, false), false, Traduction.rs_ReportListingXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportListingCorrect);
			}
			if (report.TypeReport != EnumTypeReport.Listing)
			{
				return new RetourAvecErreur<(ResultEngine, bool, bool)>(Traduction.rs_LeReportXnEstPasUnReportListing + TypeReportHelper.GetLibelle(report.TypeReport) + Traduction.rs_Retourner1);
			}
			var r1 = VerifierLicence(report);
			if (!r1.IsOperationReussie)
			{
				return r1.ToRetour<(ResultEngine, bool, bool)>((null, false, true));
			}
			var rep = Cloneur.Cloner(report);
			// Inactive listing fields are removed before the file manager is generated, so the
			// execution never selects them.
			rep.ChampListings.RemoveAll(d => !d.IsActif);
			rep.GenererGestionnaireFichier();
			foreach (var cr2 in rep.GetChampsReport(true, false, true))
			{
				foreach (var t in cr2.SousTotal.Totaux)
				{
					// Every subtotal total gets the "SUPPR" marker label. The same token is turned
					// into the translated empty text when the title is prepared below.
					t.Libelle = "SUPPR";
				}
			}
			var auditParametre = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, GetTabName(report) ?? string.Empty);
			// The call asks for a single sub-table. Only element 0 of the result list is read
			// below.
			var r2 = new ProcessusTableau(rep, Utilisateur, _gestionUtilisateurs, new IdentifiantConnexion(), _maxAllowedMemory, _audit, auditParametre).CreerSousTableau(isEmpty, Cloneur.Cloner(RecuperateurValeurs), false, false, true, true);
			if (!r2.IsOperationReussie)
			{
				return r2.ToRetour<(ResultEngine, bool, bool)>();
			}
			var retourListingValeur = r2.Retour[0];
			var titre = report.ProprieteGenerale.TitreReport.TexteOrigine;
			if (rep.ProprieteGenerale.FormuleTitreReport.FormuleTelbeZa != null)
			{
				// A title formula, when present, overrides the plain title text. A null evaluation
				// keeps the original text.
				var libelleFormule = rep.ProprieteGenerale.FormuleTitreReport.CalculerValeur(rep.Nom)?.ToString();
				if (libelleFormule != null)
				{
					titre = libelleFormule;
				}
			}
			titre = StringHelper.Remplacer(titre, "SUPPR", Traduction.rs_Vide, StringComparison.OrdinalIgnoreCase);
			titre = StringHelper.Remplacer(titre, "%tout%", Traduction.rs_Tout, StringComparison.OrdinalIgnoreCase);
			var resultat = new ResultEngine(titre);
			// The data set is the grand total cell followed by each line cell flattened with its
			// children, so the totals blocks and the detail block all filter from one list.
			var celluleDatas = new List<Cellule>{retourListingValeur.CelluleTotale};
			if (retourListingValeur.CelluleTotale.CelluleLigne != null)
			{
				foreach (var cLigne in retourListingValeur.CelluleTotale.CelluleLigne)
				{
					celluleDatas.AddRange(cLigne.MiseAPlat(true));
				}
			}
			// One chart block is built per totals level returned for the report. Each block's
			// field descriptors then take the aggregation of the matching report field, and
			// identifiers with no ChampReport match are left untouched.
			foreach (var tuple in MoteurCalculTotal.GetReportsTotauxSsTotaux(rep))
			{
				// Cells whose field is unchecked (inactive) are dropped; cells with no field are kept.
				var cellulesFinal = celluleDatas.Where(c => c.ChampReport == null || c.ChampReport.IsActif);
				var nEntete = TotalHelpers.PreparerResultEngineData(tuple.Item2, cellulesFinal, ThemeDashboard, tuple.Item1.TotalDemanded, false);
				foreach (var cd in nEntete.Champs)
				{
					var cr = rep.GetByIdentifiant(cd.Identifiant, cd) as ChampReport;
					if (cr != null)
					{
						cd.SetAgregation(cr.Agregation);
					}
				}
				resultat.ResultChart.Add(nEntete);
			}
			// Fields of type Vide are permanent columns. Only those with an aggregation other than
			// Aucune take part in the depth computation, together with every non-empty field.
			var nonVidesListing = rep.ChampListings.GetActifs().Where(c => c.Type != EnumChamp.Vide).ToList();
			var permanentsListing = rep.ChampListings.GetActifs().Where(c => c.Type == EnumChamp.Vide).ToList();
			var profondeur = 1;
			if (nonVidesListing.Any())
			{
				var unionV = nonVidesListing.Union(permanentsListing.Where(c => c.Agregation != EnumAgregation.Aucune)).ToList();
				// Item1 is the grouping depth whose cells form the detail rows. With no non-empty
				// listing fields the depth stays at 1.
				profondeur = CelluleHelper.CalculerNiveauRegroupementAvecProfondeurMaxAvecSparadrap(retourListingValeur.IsSparadrapProfondeurTableauCroisePrendTotal, new OperationIndicateur(() => EnumOperation.Aucune), unionV, new List<IIdentifiable>()).Item1;
			}
			// A cell is kept when its field is active or it has no field, and when it either sits
			// at the detail depth or its field aggregates with Aucune or Synthese. Such cells are
			// kept at every depth.
			var celluleListing = celluleDatas.Where(c =>
				(c.ChampReport?.IsActif != false) &&
				(c.ProfondeurLigne == profondeur || (c.ChampReport?.Agregation.IsIn(EnumAgregation.Aucune, EnumAgregation.Synthese) == true))
			);
			var resultatListing = TotalHelpers.PreparerResultEngineData(rep, celluleListing, ThemeDashboard, null, false);
			resultat.ResultChart.Add(resultatListing);
			return (resultat, false, false);
		}

		/// <summary>
		/// Mirrors GetValeurListing for cross tables: same lookup, licence check, clone, "SUPPR"
		/// labelling and title handling. The data, however, is flattened along two axes before the
		/// totals and data blocks are built.
		/// </summary>
		public RetourAvecErreur<(ResultEngine, bool, bool)> GetValeurTableauCroise(string reportId, in bool isEmpty)
		{
			var report = (ReportCenter)_dashboard.GetByIdentifiant(reportId, (ReportBase)null);
			if (report == null)
			{
				return new RetourAvecErreur<(ResultEngine, bool, bool)>((null, true, false), false, Traduction.rs_ReportTableauCroiseXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportTableauCroiseCorrect);
			}
			if (report.TypeReport != EnumTypeReport.TableauCroise)
			{
				return new RetourAvecErreur<(ResultEngine, bool, bool)>(Traduction.rs_LeReportXnEstPasUnReportTableauCroise + TypeReportHelper.GetLibelle(report.TypeReport) + Traduction.rs_Retourner2);
			}
			var r1 = VerifierLicence(report);
			if (!r1.IsOperationReussie)
			{
				return r1.ToRetour<(ResultEngine, bool, bool)>((null, false, true));
			}
			var rep = Cloneur.Cloner(report);
			// Inactive line, column and indicator fields are all removed from the clone before
			// execution, so none of them produce cells.
			rep.ChampLignes.RemoveAll(d => !d.IsActif);
			rep.ChampColonnes.RemoveAll(d => !d.IsActif);
			rep.ChampIndicateurs.RemoveAll(d => !d.IsActif);
			rep.GenererGestionnaireFichier();
			
			foreach (var cr2 in rep.GetChampsReport(true, false, true))
			{
				foreach (var t in cr2.SousTotal.Totaux)
				{
					t.Libelle = "SUPPR";
				}
			}
			var auditParametre = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, GetTabName(report) ?? string.Empty);
			var r2 = new ProcessusTableau(rep, Utilisateur, _gestionUtilisateurs, new IdentifiantConnexion(), _maxAllowedMemory, _audit, auditParametre).CreerSousTableau(isEmpty, Cloneur.Cloner(RecuperateurValeurs), false, false, true, true);
			if (!r2.IsOperationReussie)
			{
				return r2.ToRetour<(ResultEngine, bool, bool)>();
			}
			var retourTableauValeur = r2.Retour[0];
			var titre = report.ProprieteGenerale.TitreReport.TexteOrigine;
			if (rep.ProprieteGenerale.FormuleTitreReport.FormuleTelbeZa != null)
			{
				var libelleFormule = rep.ProprieteGenerale.FormuleTitreReport.CalculerValeur(report.Nom)?.ToString();
				if (libelleFormule != null)
				{
					titre = libelleFormule;
				}
			}
			titre = StringHelper.Remplacer(titre, "SUPPR", Traduction.rs_Vide, StringComparison.OrdinalIgnoreCase);
			titre = StringHelper.Remplacer(titre, "%tout%", Traduction.rs_Tout, StringComparison.OrdinalIgnoreCase);
			var resultat = new ResultEngine(titre);
			// ReportMiseEnForme supplies the line, column and indicator fields and the indicator
			// alignment used by both flattening passes.
			var reportMiseEnForme = new ReportMiseEnForme(report, FormatFusionDisposition);
			var lignes = new List<List<Cellule>>();
			// SetPremiersElements marks the leading elements of the total cell tree before
			// flattening. The flattening passes below walk that same tree.
			MoteurMiseEnForme<Cellule>.SetPremiersElements(retourTableauValeur.CelluleTotale
				, retourTableauValeur.IsSparadrapProfondeurTableauCroisePrendTotal
				, reportMiseEnForme.ChampsIndicateur
				, reportMiseEnForme.ChampsLigne
				, reportMiseEnForme.ChampsColonne);
			var avecIndicateurs = reportMiseEnForme.ChampsIndicateur.Any();
			// When indicators are aligned as lines, the outer pass walks the column fields and
			// each inner pass flattens along the line fields. Otherwise the two axes swap roles.
			var napFz = reportMiseEnForme.AlignementIndicateur == EnumAlignementIndicateur.Ligne;
			foreach (var listEnfants in MoteurMiseEnForme<Cellule>.MiseAPlat(retourTableauValeur.CelluleTotale
				         , !napFz
				         , reportMiseEnForme
				         , napFz ? reportMiseEnForme.ChampsColonne : reportMiseEnForme.ChampsLigne
				         , -1
				         , false
				         , avecIndicateurs))
			{
				lignes.Add(MoteurMiseEnForme<Cellule>.MiseAPlat(listEnfants
					, napFz
					, reportMiseEnForme
					, napFz ? reportMiseEnForme.ChampsLigne : reportMiseEnForme.ChampsColonne
					, -1
					, false
					, avecIndicateurs));
			}
			// All rows are concatenated into one flat cell list, from which every block below
			// filters.
			var celluleDatas = lignes.SelectMany(l => l).ToList();
			var res = MoteurCalculTotal.GetReportsTotauxSsTotaux(rep);
			// On recupere les champReport utilisé
			var listeChampReport = rep.GetChampsReport(true, true, true);
			foreach (var res2 in res)
			{
				var mDifference = res2.Item1;
				var r = res2.Item2;
				// IsCelluleDansAgregation selects the cells that belong to this totals level, and
				// the block is prepared with its cross-table flag set.
				var cellulesFinal = celluleDatas.Where(c => IsCelluleDansAgregation(c, mDifference));
				var nEntete = TotalHelpers.PreparerResultEngineData(r, cellulesFinal, ThemeDashboard, mDifference.TotalDemanded, true);
				foreach (var cd in nEntete.Champs)
				{
					// Every descriptor identifier must match one of the report's fields, or First
					// throws InvalidOperationException.
					cd.Agregation = listeChampReport.First(cr => cr.Identifiant == cd.Identifiant).Agregation;
				}
				resultat.ResultChart.Add(nEntete);
			}
			// A cross table without indicators uses a neutral operation, as the listing path does.
			var (profondeurMaxAvecSparadrap, maximum, _, _) = CelluleHelper.CalculerNiveauRegroupementAvecProfondeurMaxAvecSparadrap(retourTableauValeur.IsSparadrapProfondeurTableauCroisePrendTotal
				, reportMiseEnForme.ChampsIndicateur.FirstOrDefault()?.VariationDifference ?? new OperationIndicateur(() => EnumOperation.Aucune)
				, reportMiseEnForme.ChampsLigne
				, reportMiseEnForme.ChampsColonne);
			// A cell is kept when it is active or has no field, and either sits at the maximum
			// depth with a field that shows its value as label (or has no field), or shows its own
			// value as label, or has a field aggregating with Defaut, Aucune or Synthese.
			var celluleDataFiltre = celluleDatas.Where(c =>
				(c.ChampReport?.IsActif != false) &&
				(((c.ChampReport == null || c.ChampReport.ExibitionLibelleEqualsValeur) && c.ProfondeurLigne == profondeurMaxAvecSparadrap) || 
				 (c.ExibitionLibelleEqualsValeur || (c.ChampReport?.Agregation.IsIn(EnumAgregation.Defaut, EnumAgregation.Aucune, EnumAgregation.Synthese) == true)))
			);
			// For a report flagged IsTcd the depth filter is dropped and every flattened cell goes
			// into the data block.
			if (report.IsTcd)
			{
				celluleDataFiltre = celluleDatas.AsEnumerable();
			}
	
			var resultatDonnees = TotalHelpers.PreparerResultEngineData(rep, celluleDataFiltre, ThemeDashboard, null, true);
			resultat.ResultChart.Add(resultatDonnees);
			return (resultat, false, false);
		}

		/// <summary>
		/// The flags follow the same pattern as the other getters: not found, then licence refused.
		/// The map result is computed from a clone with a clone of the value store and the tab's
		/// audit parameter.
		/// </summary>
		public RetourAvecErreur<(ResultMap, bool, bool)> GetValeurCarto(string reportId, bool isEmpty)
		{
			var report = (ReportCenter)_dashboard.GetByIdentifiant(reportId, (ReportBase)null);
			if (report == null)
			{
				return new RetourAvecErreur<(ResultMap, bool, bool)>((null, true, false), false, Traduction.rs_ReportCartoX + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportCarteCorrect);
			}
			if (!report.TypeReport.IsIn(EnumTypeReport.Carte))
			{
				return new RetourAvecErreur<(ResultMap, bool, bool)>(Traduction.rs_LeReportXnEstPasUnReportCarte + TypeReportHelper.GetLibelle(report.TypeReport) + Traduction.rs_Retourner3);
			}
			var rVerifLicence = VerifierLicence(report);
			if (!rVerifLicence.IsOperationReussie)
			{
				return rVerifLicence.ToRetour<(ResultMap, bool, bool)>((null, false, true));
			}

			var rep = Cloneur.Cloner(report);
			rep.GenererGestionnaireFichier();
			var auditParametre = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, GetTabName(report) ?? string.Empty);
			var retour = DelegateCache.CreerResultatCarto(rep
				, Utilisateur
				, _gestionUtilisateurs
				, Cloneur.Cloner(RecuperateurValeurs)
				, isEmpty
				, _audit
				, auditParametre);
			if (!retour.IsOperationReussie)
			{
				return retour.ToRetour<(ResultMap, bool, bool)>();
			}
			return (retour.Retour, false, false);
		}

		/// <summary>
		/// Only drop-down and list condition reports are accepted. The search text is applied to
		/// the process before execution, and the records of every returned sub-table are
		/// concatenated. The cloned report is returned with the records so the caller can read its
		/// fields.
		/// </summary>
		public RetourAvecErreur<(ReportCenter, IEnumerable<Enregistrement>, bool, bool)> GetValeurCondition(string conditionId, string recherche)
		{
			// Récupération de la table principale du Condition Report
			if (_dashboard.GetByIdentifiant(conditionId, (ReportBase)null) is not ReportCenter condition)
			{
				return new RetourAvecErreur<(ReportCenter, IEnumerable<Enregistrement>, bool, bool)>((null, null, true, false), false, Traduction.rs_ConditionMaitreXNonTrouveedDashboardY + conditionId + Traduction.rs_VeuillezRecommencerAvecUnNomConditionMaitreCorrect);
			}
			if (!condition.TypeReport.IsIn(EnumTypeReport.ListeDeroulante, EnumTypeReport.Liste))
			{
				return new RetourAvecErreur<(ReportCenter, IEnumerable<Enregistrement>, bool, bool)>(Traduction.rs_LeConditionReportXnEstPasUnReportTableauCroiseOuUneConditionReportListing + TypeReportHelper.GetLibelle(condition.TypeReport) + Traduction.rs_Retourner4);
			}
			
			var rVerifLicence = VerifierLicence(condition);
			if (!rVerifLicence.IsOperationReussie)
			{
				return rVerifLicence.ToRetour<(ReportCenter, IEnumerable<Enregistrement>, bool, bool)>((null, null, false, true));
			}
			
			var rep = Cloneur.Cloner(condition);
			rep.GenererGestionnaireFichier();

			// Conditions are not looked up by tab, so an empty tab name is used for the audit
			// parameter.
			var auditParametre = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, string.Empty);
			var processus = new CenterTableProcess(rep, Utilisateur, _gestionUtilisateurs, new IdentifiantConnexion(), _maxAllowedMemory, _audit, auditParametre);
			processus.AppliquerRecherche(recherche);
			// On fait la demande d'exécution
			var retour = processus.CreerSousTableau(false, Cloneur.Cloner(RecuperateurValeurs), false, false, true, false);
			if (!retour.IsOperationReussie)
			{
				return new RetourAvecErreur<(ReportCenter, IEnumerable<Enregistrement>, bool, bool)>(retour);
			}
			
			var enregistrements = new List<Enregistrement>();
			foreach (var ret in retour.Retour)
			{
				enregistrements.AddRange(ret.GetTousLesEnregistrements());
			}

			return (rep, enregistrements, false, false);
		}

		/// <summary>
		/// Vérifie que la formule est bien calculable.
		/// Affecte les valeurs dans les zones dynamiques.
		/// Affecte les zones dynamiques dans les attributs.
		/// </summary>
		/// <param name="report">Report concerné par la formule,</param>
		/// <param name="recuperateurValeurs">RecupérateurValeurs de l'utilisateur pour la partie fournisseur de valeurs externes.</param>
		/// <param name="utilisateur">Utilisateur utilisé pour l'attribut.</param>
		private static RetourAvecErreur<(object,bool)> CalculerValeurFormule(TexteFormule valeur, ReportCenter report, RecuperateurValeurs recuperateurValeurs, Utilisateur utilisateur)
		{
			// The raw text is the fallback. It is returned with isDynamique false when
			// interpretation fails or yields no formula, and the interpretation error is not
			// reported.
			object r = valeur.TexteOrigine;
			var isDynamique = false;
			var resulFormuleBase = Interpreteur.Interpreter(valeur, false, new ContainerGenerateurIdentifiantChamp(report), report, recuperateurValeurs, null, null, EnumAgregation.Aucune);
			if (resulFormuleBase.IsOperationReussie)
			{
				var formuleBase = resulFormuleBase.Retour;
				if (formuleBase != null)
				{
					// A report with no condition field gives a null type, and that is rejected
					// with the same wrong-type error as an incompatible return type.
					var typeEnum = report.GetChampCondition()?.Type;
					if (typeEnum == null || !EnumChampHelper.IsTypesCompatibleCondition(formuleBase.TypeRetour, typeEnum.Value))
					{
						return new RetourAvecErreur<(object, bool)>(string.Format(Traduction.rs_FormuleMauvaisType, typeEnum), null);
					}

					// The flag reports whether the parsed formula contains any dynamic part. It is
					// returned alongside the value so callers can tell a fixed value from a
					// zone-driven one.
					isDynamique = formuleBase.EnumererFormuleDynamique().Any();

					// On remplit les zones par defaut Ex: [ZoneUtilisateur]
					if (recuperateurValeurs != null)
					{
						RecuperateurValeursAttributsInitialisationHelper.InterneRemplirRecuperateurValeursZonesFromFormuleAttribut(recuperateurValeurs, utilisateur, formuleBase);
					}
					// On affecte les valeurs de zones créer a partir du recupérateurs de valeurs
					// Affectation uniquement des Zones existantes car sinon le remplirchampRecuperateurvaleur avec vider les zones existantes.
					if (recuperateurValeurs != null)
					{
						RecuperateurValeursZoneKernelUtilisationHelper.AffecterValeursZonesToFormuleZone(recuperateurValeurs, formuleBase, true, true);
					}
					// On affecte les valeurs des attributs à partir des zones
					if (recuperateurValeurs != null)
					{
						RecuperateurValeursAttributsUtilisationHelper.InterneAffecterValeursAttributsToFormuleAttribut(recuperateurValeurs, formuleBase);
					}

					// The formula is evaluated through a LibelleFormule built from its own text
					// and attached to the parsed formula, so the zone and attribute values
					// assigned above are used.
					var valeurFormule = new LibelleFormule(report, new TexteFormule(formuleBase.ToString()!, valeur.Langue))
					                                         { FormuleTelbeZa = formuleBase }.CalculerValeur(string.Empty);
					if (valeurFormule != null)
					{
						r = valeurFormule;
					}
				}
			}

			return (r, isDynamique);
		}
		
		/// <summary>
		/// Text blocks are formula titles. When interpretation fails, the raw title text is
		/// returned with the flag set. Otherwise the formula is evaluated and the "SUPPR" and
		/// "%tout%" tokens are replaced by their translations.
		/// </summary>
		public RetourAvecErreur<(ResultText, bool)> GetValeurTexte(string reportId)
		{
			if (!(_dashboard.GetByIdentifiant(reportId, (ReportBase)null) is ReportTexte report))
			{
				return new RetourAvecErreur<(ResultText, bool)>((null, true), false, Traduction.rs_ReportTexteXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportTexteCorrect);
			}
			if (!report.TypeReport.IsIn(EnumTypeReport.Titre))
			{
				return new RetourAvecErreur<(ResultText, bool)>(Traduction.rs_LeReportXnEstPasUnReportTexte + TypeReportHelper.GetLibelle(report.TypeReport) + Traduction.rs_Retourner5);
			}

			var rep = Cloneur.Cloner(report);
			var r = report.TitreReport.TexteOrigine;
			var resultFormuleBase = Interpreteur.Interpreter(rep.TitreReport, false, null, null, RecuperateurValeurs, null, null, EnumAgregation.Aucune);
			if (!resultFormuleBase.IsOperationReussie)
				return (new ResultText(r, rep.HTML), true);
			
			var formuleBase = resultFormuleBase.Retour;
			if (formuleBase != null)
			{
#pragma warning disable CA1416 // Valider la compatibilité de la plate-forme
				// The formula is evaluated against a freshly built empty ReportCenter, because a
				// text block is not a ReportCenter that could own it.
				var libelleFormule3 = new LibelleFormule(MyBuilder.BI.BI.Classe.FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, null), new TexteFormule(formuleBase.ToString()!)) { FormuleTelbeZa = formuleBase };
#pragma warning restore CA1416 // Valider la compatibilité de la plate-forme
				// Zones are filled from the formula's attributes, then the zone values are written
				// into the formula, then attribute values. This is the same three-step order as
				// the static CalculerValeurFormule.
				RecuperateurValeursAttributsInitialisationHelper.InterneRemplirRecuperateurValeursZonesFromFormuleAttribut(RecuperateurValeurs, Utilisateur, formuleBase);
				RecuperateurValeursZoneKernelUtilisationHelper.AffecterValeursZonesToFormuleZone(RecuperateurValeurs, formuleBase, true, true);
				RecuperateurValeursAttributsUtilisationHelper.InterneAffecterValeursAttributsToFormuleAttribut(RecuperateurValeurs, formuleBase);
				var valeurFormule3 = libelleFormule3.CalculerValeur(string.Empty)?.ToString();
				if (valeurFormule3 != null)
				{
					r = valeurFormule3;
				}
			}
					
			r = StringHelper.Remplacer(r, "SUPPR", Traduction.rs_Vide, StringComparison.OrdinalIgnoreCase);
			r = StringHelper.Remplacer(r, "%tout%", Traduction.rs_Tout, StringComparison.OrdinalIgnoreCase);
			var resultat = new ResultText(r, rep.HTML);
			return (resultat, false);
		}

		/// <summary>
		/// The zone is named after the condition. That is the Zone1 name given to the user filters
		/// in AppliquerFiltresUtilisateur, so this selection is what those filters compare against
		/// on later executions and exports.
		/// </summary>
		public RetourAvecErreur SetValeurCondition(string conditionId, IReadOnlyList<object> valeurs)
		{
			// Récupération de la table principale du Condition Report
			var condition = _dashboard.Conditions.GetByIdentifiant(conditionId);
			if (condition == null)
				return new RetourAvecErreur(false, string.Format(Traduction.rs_ConditionXNonTrouvedDansDashboardY, conditionId, _dashboard.Nom));
			// Récupération du champ principale
			var type = condition.GetChampsReport(false, true, true).First(c => c.TypeZone.IsPermanentAScreenDashboard()).Type;

			// The formatter is chosen from the type of the condition's first field whose zone type
			// is permanent on a dashboard screen. First throws if the condition has no such field.
			var formater = GetFormatter(type); 
				
			var elements = valeurs.Select(item => formater(item)).ToList();
			
			// The zone is replaced under _verrou so that it cannot change while
			// SupprimerFormuleFiltreDynamique is reading zones under the same lock.
			lock (_verrou)
			{
				// On drop la zone existante et on affecte la nouvelle zone
				RecuperateurValeurs.AjouterZone(condition.Nom, elements);
			}
			
			return RetourAvecErreur.OperationReussie;
		}
		
		/// <summary>
		/// Selects rows of a master report for detail filtering. The reports it updates are the
		/// master's reports and sub-reports, plus each ReportCenter's own reports and sub-reports.
		/// With reinitialiser set, nothing is built from valeurs, and the master links and every
		/// value list of the zoom filters are emptied before the filters are reapplied.
		/// </summary>
		public RetourAvecErreur SetValeurMaitreDetail(string reportId, bool reinitialiser, List<(string, string)> valeurs)
		{
			// Récupération du ReportCible
			var reportMaitre = _dashboard.EnumererReportsEtConditions().GetByIdentifiant(reportId);
			if (reportMaitre == null)
				return new RetourAvecErreur(false, string.Format(Traduction.rs_ReportMaitreXNonTrouvedDansDashboardY, reportId, _dashboard.Nom));
			var filtresEndo = reportMaitre.GetFiltreWherePourZoom();
			var filtresExo = reportMaitre.GetFiltreHavingPourZoom();
			if (!reinitialiser)
			{
				var enregistrement = GenererMaitreDetailEnregistrement(reportMaitre.GetChampsReport(false, true, true), valeurs);
				// The new record is merged into the where-side zoom filters only. The having-side
				// filters are applied as they stand.
				MaitreDetailHelper.GenererFiltresMaitreDetail(reportMaitre, filtresEndo, [enregistrement]);
			}
			// Récupération des tables détails
			var tables = reportMaitre
				.GetReportEtSousReports()
				.OfType<ReportCenter>()
				.SelectMany(r => r.GetReportEtSousReports())
				;
			// on ajoute les filtres	
			foreach (var table in tables)
			{
				// The same filter dictionaries are cleared on each pass of the loop. After the
				// first table they are already empty, so the tables all receive empty filters.
				if (reinitialiser)
				{
					table.ChampMaitre.Clear();
					foreach (var d in filtresEndo)
					{
						d.Value.Liste.Clear();
					}
					foreach (var d in filtresExo)
					{
						d.Value.Liste.Clear();
					}
				}
				// Every table reached, the master included when it appears in its own enumeration,
				// is flagged as a detail before the filters are applied.
				table.ProprieteGenerale.IsDetail = true;
				MaitreDetailHelper.AppliquerFiltresMaitreDetail(reportMaitre, table, filtresEndo, filtresExo);
			}
			return RetourAvecErreur.OperationReussie;
		}
	
		/// <summary>
		/// Builds one record with a value entry per master field, in field order. For fields A and
		/// B and pairs ("A","x"), ("A",""), ("C","y"), A gets ["x", empty text] and B gets the
		/// single "Tout" value. C is ignored because no field has that identifier.
		/// </summary>
		private static MaitreDetailEnregistremet GenererMaitreDetailEnregistrement(IReadOnlyList<IChampMaitreDetail> champMaitreDetails, IReadOnlyCollection<(string, string)> valeurs)
		{
			var champMaitres = champMaitreDetails
				.EnumererAvecIndex()
				.ToList();
			// Pairs are grouped by field identifier, so several values for one field become one
			// multi-value entry.
			var groupement = valeurs.GroupBy(v => v.Item1).ToList();
			var maitreValeurs = new List<MaitreDetailValeur>();
			foreach (var cm in champMaitres)
			{
				var data = groupement.FirstOrDefault(g => g.Key == cm.Element.Identifiant);
				if (data == null)
				{
					// Si la donnée n'existe pas pour cette colonne là
					maitreValeurs.Add(new MaitreDetailValeur(Traduction.rs_Tout));
				}
				else
				{
					var f = GetFormatter(cm.Element.Type);
					var values = new List<object?>();
					foreach (var (_, b) in data)
					{
						// An empty string maps to the translated empty text rather than being
						// passed to the formatter.
						var o = string.IsNullOrEmpty(b) ? Traduction.rs_Vide : f(b);
						values.Add(o);
					}
					maitreValeurs.Add(new MaitreDetailValeur(values.ToArray()));
				}
			}
			return new MaitreDetailEnregistremet(maitreValeurs);
		}

		#region ================ REGION PAGE ================

		public IThemeDashboard ThemeDashboard => _dashboard.Theme;


		
		private static Func<object, object?> GetFormatter(EnumChamp type1)
		{
			switch (type1)
			{
				case EnumChamp.Decimal:
				case EnumChamp.Heure:
					return c => c;
				case EnumChamp.Date:
					return c => c;
				default:
					return c => c;
			}
		}
		
		
		/// <summary>
		/// For every report and each of its conditions, a user filter group is built only when the
		/// where filter holds no element with the user-filters identifier yet. The group holds an
		/// "equals zone" filter per condition that has a source field, with the zone named after
		/// the condition. The original where filter is inserted first, as a clone with a randomised
		/// identifier.
		/// </summary>
		private void AppliquerFiltresUtilisateur()
		{
			var reports = _dashboard.EnumererReportsEtConditions();
			foreach (var report in reports)
			{
				foreach (var (rep, indexs) in report.EnumererReportsEtSesConditions())
				{
					if (rep.FiltreWhere.Liste.GetByIdentifiant(Traduction.rs_FiltresUtilisateursGR) == null)
					{
						// Si on n'a pas encore généré le groupe pour cette donnée, on le génère
						var filtreUtilisateurGroupe = new FiltreGroupe(Traduction.rs_FiltresUtilisateursGR, null);
						foreach (var cond in indexs)
						{
							// Conditions without a condition field or without a source field add
							// no filter, so such a report gets a group holding only its original
							// filters.
							var champSource = cond.GetChampCondition()?.ChampSource;
							if (champSource != null)
							{
								var filtreReport = new FiltreReport(rep, cond.Identifiant, filtreUtilisateurGroupe)
								{
									Champ = champSource,
									Operateur = EnumOperateur.EgalA,
									FiltreType = EnumFiltre.Zone,
									Zone1 = cond.Nom,
								};
								// The filter's formula text is generated before it joins the
								// group, so the later formula generation finds it ready.
								GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtreReport, false);
								filtreUtilisateurGroupe.Liste.Add(filtreReport);
							}
						}
						var groupeOrigine = Cloneur.Cloner(rep.FiltreWhere);
						filtreUtilisateurGroupe.Liste.Insert(0, groupeOrigine);
						// The copied original group takes the user-filters identifier plus four
						// random characters. This keeps it distinct from the new group and from
						// the copies in other reports.
						GenerateurIdentifiant.ModifierId<FiltreBase>(rep, groupeOrigine, Traduction.rs_FiltresUtilisateursGR + StringHelper.GenererChaineAleatoire(4), false);
						// On remplace le contenu du filtre du report avec la copie du groupe des filtres de la condition
						rep.FiltreWhere.Copy(filtreUtilisateurGroupe, new CopyArgs());
					}
				}
			}
		}

		/// <summary>
		/// All model field formulas are generated into RecuperateurValeurs first. Then each
		/// ReportCenter has its filters' formulas generated; a KPI is never processed itself, only
		/// its three sub-reports are.
		/// </summary>
		private void GenererFormulesFiltres()
		{
			// Récupération des reports et des conditions
			var reports = _dashboard.EnumererReportsEtConditions().OfType<ReportExecutableBase>().ToArray();
			// Mettre tous les champs dans le recuperateurvaleur
			GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(RecuperateurValeurs, true, reports);
			foreach (var report in reports.OfType<ReportCenter>())
			{
				if(report is ReportKPI reportKPI)
				{
					//Pour les KPI, il faut générer les filtres de chacuns de leurs sous reports....

					VerifierValeurPossibleDansZoneDynamique(reportKPI.ReportPrincipal);
					VerifierValeurPossibleDansZoneDynamique(reportKPI.ReportSecondaire);
					VerifierValeurPossibleDansZoneDynamique(reportKPI.ReportTertiaire);
					continue;
				}
				VerifierValeurPossibleDansZoneDynamique(report);
			}
		}

		/// <summary>
		/// Zone-bound filters are turned into fixed values taken from the current zones, and
		/// condition groups are dropped on a clone. The clone is then converted to builder reports.
		/// GenererLibelle throws for any format other than Excel or Mrex, so the final error is
		/// reached only for Excel with no converted report, or for Mrex with other than exactly
		/// one.
		/// </summary>
		public RetourAvecErreur<(byte[], string?, string?, bool)> ExporterReport(string reportId, EnumTypeExport format, int maxAllowedMemory)
		{
			var reportRecupere = (ReportCenter)_dashboard.GetByIdentifiant(reportId, (ReportBase)null);
			if (reportRecupere == null)
			{
				return new RetourAvecErreur<(byte[], string?, string?, bool)>((null, null, null, true), false, Traduction.rs_ReportCenterXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportCenterCorrect);
			}
			var report = Cloneur.Cloner(reportRecupere);
			
			// Both filter passes run on every report and sub-report of the clone, so exported
			// filters no longer depend on dashboard zones.
			foreach (var r in report.GetReportEtSousReports())
			{
				SupprimerFormuleFiltreDynamique(r.FiltreWhere);
				SupprimerFormuleFiltreDynamique(r.FiltreHaving);
					
				SupprimerPasParleSecondaire(r.FiltreWhere);
				SupprimerPasParleSecondaire(r.FiltreHaving);
			}
			

			// Secondary reports are kept only for Excel, so an exported KPI carries its secondary
			// and tertiary sub-reports in the workbook, while other formats see only the
			// principal.
			var reports = ConvertirReportEnReportBuilder(report, format == EnumTypeExport.Excel);
			var libelle = GenererLibelle(report, format);
			#region ================ Tableur ================
			if (format == EnumTypeExport.Excel)
			{
				if (reports.Count > 0)
				{
					var reportPrincipal = reports.First();
					using var classeur = FabriqueTableur.CreerClasseur(EnumTableur.MyGrid, "", true);
					// Formulas are regenerated against the dashboard's own report rather than the
					// clone, because the clone's filters have already lost their zone references.
					GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(RecuperateurValeurs, true, new[] { reportRecupere });
					GenerateurFormuleReportHelper.GenererToutesLesFormules_AvecRemplirRecuperateur(reportRecupere, RecuperateurValeurs, _gestionUtilisateurs, Utilisateur, null, null, false, classeur);
					// The export is anchored at the workbook's active cell, with the first
					// converted report as the principal one.
					var celInfoff = new ReportExecutionCellule(reportPrincipal, classeur.GetCelluleActiveAvanced())
					                { IsChecked = true };
					var onglet = _dashboard.Onglets.Find(tab => tab.Blocs.Exists(o => o.Report?.Identifiant == reportRecupere.Identifiant));
					// The export uses the caller's memory cap rather than the one given to the
					// constructor, and the audit parameter of the tab holding the report, or an
					// empty tab name.
					var export = new ExportCenter(classeur, celInfoff, reportPrincipal.ManagerReport, _gestionUtilisateurs, Utilisateur, RecuperateurValeurs, _audit, AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, onglet?.Nom ?? string.Empty), maxAllowedMemory);
					var retourExport = export.Execute();
					if (!retourExport.IsOperationReussie)
					{
						return retourExport.ToRetour<(byte[], string?, string?, bool)>();
					}
					// The workbook is saved to memory and returned as bytes with the listing MIME
					// type and the generated label.
					using var memoryStream = new MemoryStream();
					classeur.EnregistrerStream(memoryStream);
					return new RetourAvecErreur<(byte[], string?, string?, bool)>((memoryStream.ToArray(), ApplicationTelbeZa.MainDataListingMIME, libelle, false));
				}
			}
				#endregion
			#region ================ Word ================ 
			else if (format == EnumTypeExport.Mrex && reports.Count == 1)
			{
				// Un seul tableau
				var rept = reports.First();
				var s = PersistanceReportHelper.CommentaireReport(new StructureTableau(), rept);
				return (EncodingHelper.GetUTF8(true).GetBytes(s), ApplicationTelbeZa.Text, libelle, false);
			}
			#endregion
			
			return new RetourAvecErreur<(byte[], string?, string?, bool)>((null, null, null, false), false, Traduction.rs_FormatDExportInconnu);
		}

		/// <summary>
		/// Follows the same preparation as ExporterReport without secondary reports. A comment text
		/// is produced only when conversion yields exactly one builder report, and any other count
		/// returns the complexity error.
		/// </summary>
		public RetourAvecErreur<(string, bool)> GenererCommentairePourBuilder(string reportId)
		{
			var reportRecupere = (ReportCenter)_dashboard.GetByIdentifiant(reportId, (ReportBase)null);
			if (reportRecupere == null)
			{
				return RetourAvecErreurHelper.CreateAvecErreur<(string, bool)>((null, true), Traduction.rs_ReportCenterXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportCenterCorrect);
			}
			var report = Cloneur.Cloner(reportRecupere);
			
			foreach (var r in report.GetReportEtSousReports())
			{
				SupprimerFormuleFiltreDynamique(r.FiltreWhere);
				SupprimerFormuleFiltreDynamique(r.FiltreHaving);
					
				SupprimerPasParleSecondaire(r.FiltreWhere);
				SupprimerPasParleSecondaire(r.FiltreHaving);
			}
			
			var reports = ConvertirReportEnReportBuilder(report, false);
			if (reports.Count == 1)
			{
				return (PersistanceReportHelper.CommentaireReport(new StructureTableau(), reports.First()), false);
			}
			return RetourAvecErreurHelper.CreateAvecErreur<(string, bool)>((null, false), Traduction.rs_LeCenterEstTropComplexePourIstanceLesCommentairesBuilder);
		}
		
		/// <summary>
		/// On retire toutes les formules du filtre (qui font références à un champCondition)
		/// </summary>
		private void SupprimerFormuleFiltreDynamique(FiltreGroupe fg)
		{
			// The filters are listed into a copy first, because matching filters are removed from
			// their parent lists inside the loop.
			var listeFiltreATraiter = fg.Enumerer().OfType<Filtre>().ToList();
			foreach (var f in listeFiltreATraiter)
			{
				if (f.Champ != null && f.FiltreType == EnumFiltre.Zone)
				{
					f.FiltreType = EnumFiltre.Valeur;
					f.Valeur1.Clear();
					f.Valeur2 = string.Empty;
					if (!f.Operateur.IsOperateurSansValeur())
					{
						// Sinon il faut remplir les valeurs		
						lock (_verrou)
						{
							bool hasValues;
							// Si la zone existe
							if (RecuperateurValeurs.HasZone(f.Zone1))
							{
								// Si il y a des valeurs
								var values = RecuperateurValeurs.GetZoneString(f.Zone1).Where(s => !string.IsNullOrEmpty(s)).ToList();
								// hasValues ends up true when the filter must be removed: the zone
								// has no non-empty value, or it does not exist. Otherwise every
								// non-empty zone string, formatted for the field, becomes a first
								// value.
								hasValues = values.Count == 0;
								if (!hasValues)
								{
									// On rempli les valeurs de la zone Valeur1
									f.Valeur1.AddRange(values.Select(str => MaitreDetailHelper.FormaterValeurFiltre(str, f.Champ)));
								}
							}
							else
							{
								// On ne garde pas le filtre
							  	hasValues = true;
							}
							// si il faut les 2 valeurs
							if (!hasValues && f.Operateur.IsOperateur2Valeurs())
							{
								
								// Si la zone existe
								if (RecuperateurValeurs.HasZone(f.Zone2))
								{
									// Si il y a des valeurs
									var values2 = RecuperateurValeurs.GetZoneString(f.Zone2).Where(s => !string.IsNullOrEmpty(s)).ToList();
									// Only the first non-empty string of the second zone is used.
									// A zone holding only the translated empty text counts as
									// having no value.
									hasValues = values2.Count == 0 || (values2.Count == 1 && values2[0] == Traduction.rs_Vide);
									if (!hasValues)
									{
										// On rempli les valeurs de la zone Valeur2
										f.Valeur2 = MaitreDetailHelper.FormaterValeurFiltre(values2.First(), f.Champ);
									}
								}
								else
								{
									// On ne garde pas le filtre
								  	hasValues = true;
								}
							}
							if (hasValues)
							{
								// on supprime le filtre
								f.Parent?.Liste.Remove(f);
								continue;
							}
							// A first value equal to "Tout" means no restriction, so the filter is
							// removed instead of being kept as a literal comparison.
							if (f.Valeur1.Contains(Traduction.rs_Tout))
							{
								// si on demande la zone tout /seule valeur.
								// on le supprime du report
								f.Parent?.Liste.Remove(f);
								continue;
							}
						}
					}
					// On efface les infos
					f.Zone1 = string.Empty;
					f.Zone2 = string.Empty;
					if (f.IsEnteteValeurDynamique)
					{
						f.EnteteValeur = f.CalculeValeurAffichage();
					}

					if (f.IsEnteteLibelleDynamique)
					{
						f.EnteteLibelle = f.CalculerEnteteLibelle();
					}
				}
			}
		}
		/// <summary>
		/// Removes every filter group carrying a condition. The list is copied before removal so
		/// that the enumeration is not modified while looping.
		/// </summary>
		private static void SupprimerPasParleSecondaire(FiltreGroupe fg)
		{
			var listeFiltreATraiter = fg.Enumerer().OfType<FiltreGroupe>().Where(g => g.AvecCondition).ToList();
			foreach (var f in listeFiltreATraiter)
			{
				f.Parent?.Liste.Remove(f);
			}
		}

		/// <summary>
		/// KPIs become tables: the principal alone, or all three sub-reports when secondary reports
		/// are wanted. Cross tables and listings are copied as they are. Chart, curve and map
		/// reports are flattened into a listing whose fields are the former line, column and
		/// indicator fields. Then, for each output whose where formulas generate, the master-field
		/// formulas are resolved, the master and detail flags are cleared and the alerts are baked.
		/// </summary>
		private List<ReportBuilder> ConvertirReportEnReportBuilder(ReportCenter report, bool avecReportsSecondaires)
		{
			var output = new List<ReportBuilder>();
			if (report.TypeReport == EnumTypeReport.KPI && report is ReportKPI rKPI)
			{
				rKPI.ReportPrincipal.TypeReport = EnumTypeReport.Tableau;
				output.Add(ConvertirBlocEnReportBuilder(rKPI.ReportPrincipal));
				if (avecReportsSecondaires)
				{
					rKPI.ReportSecondaire.TypeReport = EnumTypeReport.Tableau;
					output.Add(ConvertirBlocEnReportBuilder(rKPI.ReportSecondaire));
					rKPI.ReportTertiaire.TypeReport = EnumTypeReport.Tableau;
					output.Add(ConvertirBlocEnReportBuilder(rKPI.ReportTertiaire));
				}
			}
			else if (report.TypeReport.IsIn(EnumTypeReport.TableauCroise, EnumTypeReport.TableauCroiseTcd))
			{
				output.Add(ConvertirBlocEnReportBuilder(report));
			}
			else if (report.TypeReport != EnumTypeReport.Listing)
			{
				var listeChampReports = new List<ChampReport>();
				var rep = ConvertirBlocEnReportBuilder(report);
				switch (rep.TypeReport)
				{
					case EnumTypeReport.Graphique:
					{
						listeChampReports.AddRange(rep.ChampLignes);
						// Alerts set on columns are moved to lines, because chart columns become
						// listing rows after the conversion.
						rep.ChampColonnes.ForEach(AppliquerFormatColonnesToLignes);
						listeChampReports.AddRange(rep.ChampColonnes);
						foreach (var i in rep.ChampIndicateurs.OfType<ChampReportCenter>())
						{
							AppliquerReferencesColonnesToLignes(i);
							// Indicators are positioned as table columns so they appear as values
							// in the listing.
							i.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.Tableau;
						}
						listeChampReports.AddRange(rep.ChampIndicateurs);
						rep.ChampLignes.Clear();
						rep.ChampColonnes.Clear();
						rep.ChampIndicateurs.Clear();
						output.Add(rep);
						goto default;
					}
					case EnumTypeReport.ReportAGraphique_Courbe:
					{
						listeChampReports.AddRange(rep.ChampLignes);
						foreach (var i in rep.ChampIndicateurs.OfType<ChampReportCenter>())
						{
							AppliquerReferencesColonnesToLignes(i);
						}
						listeChampReports.AddRange(rep.ChampIndicateurs);
						rep.ChampLignes.Clear();
						rep.ChampIndicateurs.Clear();
						output.Add(rep);
						goto default;
					}
					case EnumTypeReport.Carte:
					{
						listeChampReports.AddRange(rep.ChampLignes);
						foreach (var i in rep.ChampIndicateurs.OfType<ChampReportCenter>())
						{
							AppliquerReferencesColonnesToLignes(i);
							// Map indicators take the focus representation for the listing form.
							i.ProprieteChampCarte.RepresentationCarte = EnumRepresentationCarte.Focus;
						}
						listeChampReports.AddRange(rep.ChampIndicateurs);
						rep.ChampLignes.Clear();
						rep.ChampIndicateurs.Clear();
						output.Add(rep);
						goto default;
					}
					case EnumTypeReport.TableauCroise:
					case EnumTypeReport.TableauCroiseTcd:
						throw new ArgumentOutOfRangeException();
					default:
						listeChampReports.ForEach(RaffraichirChampListing);
						// Sortable fields are numbered from 1 in listing order. For fields [a, b,
						// c] where only a and c are sortable, a gets IndexTri 1 and c gets 2.
						var indexTri = 0;
						foreach (var cr in listeChampReports.Where(ChampRangTriable))
						{
							indexTri++;
							cr.IndexTri = indexTri;
						}
						rep.ChampListings.Clear();
						rep.ChampListings.AddRange(listeChampReports);
						rep.TypeReport = EnumTypeReport.Listing;
						break;
				}
			}
			else
			{
				output.Add(ConvertirBlocEnReportBuilder(report));
			}
			foreach (var ro in output)
			{
				// The master-field handling below runs only when the where group's formulas
				// generate. A failure leaves that report unchanged, with its flags still set.
				if (ExecutionHelper.GenererFormuleFiltreGroupe(ro.FiltreWhere, new ContainerGenerateurIdentifiantChamp(ro), ro, RecuperateurValeurs, true, true, EnumTypeExecution.Report).IsOperationReussie)
				{
					// Si on est plus dans le cadre du detail d'un report on supprime les filtres vers les parents
					foreach (var chr in ro.ChampMaitre)
					{
						// On est dans le cadre d'un detail pour l'export : on doit remplacer les valeurs dynamiques par leur valeurs réelles
						if (RetourAvecErreurHelper.TryGetRetour(CalculerValeurFormule(Cloneur.Cloner(chr.TexteFormule), chr.Owner)
							, out var formule))
						{
							// For filters on that master field, the SQL is rewritten from the
							// original text, renumbered, and the text rewritten from the numbered
							// SQL, so text and SQL agree.
							ro.FiltreWhere.Enumerer().OfType<FiltreReport>().Where(fg => fg.Champ.Identifiant.IsEquals(chr.Identifiant)).ForEach(
								fr =>
								{
									fr.Champ.TexteFormule.ReEcrireLeSqlDepuisLeTextOrigine();
									fr.Champ.TexteFormule.ReNumeroterSqlDepuisLeSql();
									fr.Champ.TexteFormule.ReEcrireLeTextOrigineDepuisLeSqlNumerotee();
								});
						}
					}
					ro.ProprieteGenerale.IsDetail = false;
					ro.ProprieteGenerale.IsMaitre = false;
					foreach (var ok in ro.GetChamps().OfType<ChampReportCenter>())
					{
						SupprimerAlertesCI(ok);
					}
				}
			}
			return output;
		}

		/// <summary>
		/// Interprets the text, then replaces each field reference that is not a child with that
		/// field's own formula text and starts again. The recursion stops once no such field
		/// remains, and an interpretation failure at any level is returned as the error.
		/// </summary>
		private RetourAvecErreur<TexteFormule> CalculerValeurFormule(TexteFormule txt, IChampOwner owner)
		{
			var resultFormuleBase = Interpreteur.Interpreter(txt, true, new ContainerGenerateurIdentifiantChamp(owner), owner, RecuperateurValeurs, null, null, null);
			if (!resultFormuleBase.TryGetRetour(out var formuleBase))
			{
				return resultFormuleBase.ToRetour<TexteFormule>();
			}

			var baseEnfants = formuleBase!.EnumererFormulesChamp().Where(f => !f.IsEnfant).ToList();
			if (!baseEnfants.Any()) return txt;
			
			baseEnfants.ForEach(fc => txt.RemplacerChampParTexteFormule(fc.Champ, fc.Champ.TexteFormule));
			return CalculerValeurFormule(txt, owner);
		}
		
		private ReportBuilder ConvertirBlocEnReportBuilder(ReportCenter report)
		{
			// The builder report is created with the source's manager and current project
			// language. Its formats are set by name before Copy, so Copy runs on a report with
			// resolved formats.
			var rbl = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, report.ManagerReport, report.IdentifiantLangueProjetEnCours);
			rbl.SetFormatTableauCroise(FormatReports.GetFormatTableauCroise(rbl.FormatTableauCroise.NomModeleFormat));
			rbl.SetFormatListing(FormatReports.GetFormatListing(rbl.FormatListing.NomModeleFormat));
			rbl.Copy(report, new CopyArgs());
			// The distinct flag is copied separately from report.IsDistinct into the builder's
			// listing properties.
			rbl.ProprieteListing.IsDistinct = report.IsDistinct;
			return rbl;
		}

		private void AppliquerFormatColonnesToLignes(ChampReport op) => AppliquerFormatColonnesAToB(op, true);

		/// <summary>
		/// Moves each alert that applies to columns so it applies to lines when versLignes is true,
		/// and the reverse when it is false. A field without alerts is left untouched.
		/// </summary>
		private void AppliquerFormatColonnesAToB(ChampReport op, bool versLignes)
		{
			if (op.Alertes.Any())
			{
				var appliqueA = versLignes ? EnumAlerteAppliqueA.Colonnes : EnumAlerteAppliqueA.Lignes;
				var nouvelleApplication = versLignes ? EnumAlerteAppliqueA.Lignes : EnumAlerteAppliqueA.Colonnes;
				foreach (var alerte in op.Alertes.Where(a => a.AppliqueA == appliqueA))
				{
					alerte.AppliqueA = nouvelleApplication;
				}
			}
		}

		/// <summary>
		/// For each of the percentage, cumulative, rank and variation operations, a reference set
		/// on either columns or lines becomes a line reference, and the column reference is
		/// cleared. For example, column true and line false becomes column false and line true.
		/// </summary>
		private void AppliquerReferencesColonnesToLignes(ChampReport op)
		{
			var estReferenceLigneP = op.Pourcentage.IsReferenceColonne || op.Pourcentage.IsReferenceLigne;
			var estReferenceLigneC = op.Cumul.IsReferenceColonne || op.Cumul.IsReferenceLigne;
			var estReferenceLigneR = op.Rang.IsReferenceColonne || op.Rang.IsReferenceLigne;
			var estReferenceLigneV = op.VariationDifference.IsReferenceColonne || op.VariationDifference.IsReferenceLigne;
			op.Pourcentage.IsReferenceColonne = false;
			op.Pourcentage.IsReferenceLigne = estReferenceLigneP;
			op.Cumul.IsReferenceColonne = false;
			op.Cumul.IsReferenceLigne = estReferenceLigneC;
			op.Rang.IsReferenceColonne = false;
			op.Rang.IsReferenceLigne = estReferenceLigneR;
			op.VariationDifference.IsReferenceColonne = false;
			op.VariationDifference.IsReferenceLigne = estReferenceLigneV;
		}

		/// <summary>
		/// The label is the report title, or the default dashboard text when there is none,
		/// followed by the date text, the current local time formatted with the translated pattern,
		/// and the file kind in lower case. Any format other than Excel or Mrex throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private string GenererLibelle(ReportCenter reportCenter, EnumTypeExport format)
		{
			var now = DateTime.Now;
			string fichier;
			switch (format)
			{
				case EnumTypeExport.Excel:
					fichier = Traduction.rs_ClasseurExcel;
					break;
				case EnumTypeExport.Mrex:
					fichier = Traduction.rs_DocumentWord;
					break;
				case EnumTypeExport.Png:
					throw new ArgumentOutOfRangeException(nameof(format), format, null);
				default:
					throw new ArgumentOutOfRangeException(nameof(format), format, null);
			}
			string output;
			if (reportCenter.HasTitre())
			{
				output = reportCenter.ProprieteGenerale.TitreReport.TexteOrigine;
			}
			else
			{
				output = Traduction.rs_RendreDassboard;
			}
			output += Traduction.rs__de;
			output += now.ToString(Traduction.rs_M);
			output = output + Traduction.rs__fichier + fichier.ToLower();
			return output;
		}

		/// <summary>
		/// Alert colours are resolved now from the dashboard theme, background from one palette and
		/// text from the other, and stored as fixed colours. The advanced format is set to a fixed
		/// code for every center alert.
		/// </summary>
		private void SupprimerAlertesCI(ChampReportCenter cC)
		{
			//on recupere les nuanciers
			var nuancierValeurBase = new NuancierAlerte(ThemeDashboard, NuancierAlerte.EnumTypeNuancierAlerte.Fond);
			var nuancierFonce = new NuancierAlerte(ThemeDashboard, NuancierAlerte.EnumTypeNuancierAlerte.Texte);

			// on supprime les alertes et on applique les couleurs d'alertes pour les afficher dans le rapport
			foreach (var alerte in cC.Alertes.OfType<AlerteCenter>())
			{
				alerte.FormatAvanced = 6;
				alerte.FormatAlerte.BackColor = alerte.GetCouleurFond(nuancierValeurBase);
				alerte.FormatAlerte.ForeColor = alerte.GetCouleurTexte(nuancierFonce);
			}
		}

		#region ================ REGION Context ================
		/// <summary>
		/// Builds the dashboard and login lines. When an identifier resolves to an executable
		/// report, a line with its title, or its type label when it has none, is added. An unknown
		/// identifier adds nothing.
		/// </summary>
		public string GetInfosDiagnostic(string reportId = null)
		{
			var name = Traduction.rs_StrBufDashboard + _dashboard.Nom + Environment.NewLine + Traduction.rs_StrBufAccount + Utilisateur.Login + Environment.NewLine;
			if (!string.IsNullOrEmpty(reportId))
			{
				if (_dashboard.GetByIdentifiant(reportId, (ReportBase)null) is ReportExecutableBase report)
				{
					var r = report.HasTitre() ? report.ProprieteGenerale.TitreReport.TexteOrigine : TypeReportHelper.GetLibelle(report.TypeReport);
					name += Traduction.rs_R + r + Environment.NewLine;
				}
			}
			return name;
		}

		/// <summary>
		/// Any condition makes the dashboard modifiable. Otherwise the answer is true when at least
		/// one report or condition passes ReportModifiable.
		/// </summary>
		public bool IsDashbaordModifiable()
		{
			if (_dashboard.Conditions.Any())
			{
				return true;
			}
			return _dashboard.EnumererReportsEtConditions().Any(ReportModifiable);
		}

		/// <summary>
		/// With no reports or conditions, the size is 2 plus 17 per text report, so three text
		/// reports give 53. Otherwise it is 2 plus the sum of each report's size, and text reports
		/// are not counted. The emptiness check is what keeps Aggregate, which throws on an empty
		/// sequence, from being reached with nothing to sum.
		/// </summary>
		public long GetTaille()
		{
			Func<ReportExecutableBase, long> selecteur = ExecutionHelper.GetTaille;
			if (!_dashboard.EnumererReportsEtConditions().Any())
			{
				return 2 + (_dashboard.EnumererReportsTexte().Count() * 17);
			}

			var sommeTaille = 2 + _dashboard.EnumererReportsEtConditions().Select(selecteur).Aggregate((d, d1) => d + d1);
			return sommeTaille;
		}

		public RetourAvecErreur EnregistrerAuditDashboard(string tabName)
		{			
			var param  = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, tabName);
			return _audit.EnregistrerAuditDashboard(param);
		}

		/// <summary>
		/// Returns the name of the first tab with a block showing this report, or null. Callers
		/// substitute an empty name.
		/// </summary>
		private string? GetTabName(ReportCenter report) => _dashboard.Onglets.FirstOrDefault(tab => tab.Blocs.Exists(o => o.Report?.Identifiant == report.Identifiant))?.Nom;
		#endregion
		#endregion

		/// <summary>
		/// Reports with a model error are skipped. For the others, where and having groups for
		/// execution are filled from the report with the user's context. Formulas are then
		/// generated for them, which also fills RecuperateurValeurs with what those filters need.
		/// </summary>
		private void VerifierValeurPossibleDansZoneDynamique(VelmeRex.BI.Classe.ReportCenter rep)
		{
			if (rep.IsEnErreurModele)
				return;

			//1-----Génération des filtres  du where de l'historique
			var filtreWhere = new FiltreGroupe(Traduction.rs_GroupeFiltreWhere, null);
			rep.RemplirFiltreWherePourExecution(filtreWhere, true, _gestionUtilisateurs, Utilisateur);
			
			//2-----Génération des filtres du having de l'historique
			var filtreHaving = new FiltreGroupe(Traduction.rs_GroupeFiltreWhere, null);
			rep.RemplirFiltreHavingPourExecution(filtreHaving, true);

			//3-----Génération des formules pour les filtres
			GenerateurFormuleReportHelper.GenererToutesLesFormules_AvecRemplirRecuperateur(rep, RecuperateurValeurs, _gestionUtilisateurs, Utilisateur, filtreWhere, filtreHaving, false);
		}
		#endregion
	}
}
