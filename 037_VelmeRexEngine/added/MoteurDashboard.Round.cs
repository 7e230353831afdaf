using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.Engine.Result;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyTranslation.FW;

namespace VelmeRex.Engine.Moteur
{
	/// <summary>
	/// A round of the Center's calculation API (024's EngineController): the reports of one tab of the dashboard, by its
	/// name (the first tab when none is named), or one report, each computed by its kind.
	/// </summary>
	public sealed partial class MoteurDashboard
	{
		/// <summary>
		/// Computes the round. Every condition of the dashboard (conditionsParDefaut), or the one named, takes its default
		/// value first. A report that fails is named among the reports in error; with telecharger, the values of the
		/// others are given: one value per KPI (its main value) and text, one table per listing, cross table, chart and
		/// map. The round is the last when no tab follows its own. A tab that the dashboard lacks fails the round.
		/// </summary>
		public RetourAvecErreur<ResultatRound> ExecuterRound(string onglet, string reportId, string conditionId, bool conditionsParDefaut, bool telecharger)
		{
			var conditions = conditionsParDefaut ? _dashboard.Conditions.Select(c => c.Identifiant) : string.IsNullOrEmpty(conditionId) ? [] : [conditionId];
			foreach (var id in conditions)
			{
				var defaut = GetValeurParDefautCondition(id);
				if (!defaut.IsOperationReussie)
				{
					return defaut.ToRetour<ResultatRound>();
				}
				if (defaut.Retour.Item2 != null)
				{
					SetValeurCondition(id, [defaut.Retour.Item2]);
				}
			}

			var resultat = new ResultatRound { CalculationFinished = true };
			List<ReportBase> reports;
			if (!string.IsNullOrEmpty(reportId))
			{
				reports = [_dashboard.GetByIdentifiant(reportId, (ReportBase)null)];
			}
			else
			{
				var tab = string.IsNullOrEmpty(onglet) ? _dashboard.Onglets.FirstOrDefault() : _dashboard.Onglets.Find(o => o.Nom == onglet);
				if (tab == null)
				{
					return new RetourAvecErreur<ResultatRound>(Traduction.rs_OngletTableauDeBordIntrouvable, onglet);
				}
				resultat.CalculationFinished = tab == _dashboard.Onglets[^1];
				reports = tab.Blocs.Where(b => b.HasReport && !_dashboard.Conditions.Contains(b.Report as ReportCenter)).Select(b => b.Report).ToList();
			}

			foreach (var report in reports)
			{
				if (!CalculerReportDuRound(report, resultat, telecharger))
				{
					resultat.ReportsNameInError.Add(report?.Identifiant ?? reportId);
				}
			}
			return resultat;
		}

		/// <summary>Computes one report of a round by its kind; false when it is missing or fails.</summary>
		private bool CalculerReportDuRound(ReportBase report, ResultatRound resultat, bool telecharger)
		{
			switch (report)
			{
				case null:
					return false;
				case ReportTexte:
					var texte = GetValeurTexte(report.Identifiant);
					if (texte.IsOperationReussie && telecharger)
					{
						resultat.RoundOutputs.Add(new RoundOutputValueDTO { ControlValue = report.Identifiant, Value = texte.Retour.Item1.Titre, ValueType = nameof(MyKernel.BI.BI.MyEnum.EnumChamp.Texte) });
					}
					return texte.IsOperationReussie;
				case ReportKPI:
					var kpi = GetValeurKPI(report.Identifiant, false);
					var valeur = kpi.Retour.Item1?.ValeurPrincipale;
					if (kpi.IsOperationReussie && telecharger && valeur != null)
					{
						resultat.RoundOutputs.Add(new RoundOutputValueDTO { ControlValue = report.Identifiant, Value = Convert.ToString(valeur.Valeur, CultureInfo.InvariantCulture), ValueType = valeur.Type.ToString(), MaskInput = valeur.Masque });
					}
					return kpi.IsOperationReussie;
			}

			var tableaux = new List<(string, List<ChampReport>, List<Enregistrement>)>();
			switch (report.TypeReport)
			{
				case EnumTypeReport.Carte:
					var carte = GetValeurCarto(report.Identifiant, false);
					if (!carte.IsOperationReussie)
						return false;
					tableaux.AddRange(carte.Retour.Item1.ResultMapData.Select(d => (carte.Retour.Item1.Titre, d.Champs, d.Enregistrements)));
					break;
				default:
					var r = report.TypeReport switch
					{
						EnumTypeReport.Graphique or EnumTypeReport.Camembert or EnumTypeReport.Jauge or EnumTypeReport.Waterfall => GetValeurChart(report.Identifiant, false),
						EnumTypeReport.TableauCroise or EnumTypeReport.TableauCroiseTcd => GetValeurTableauCroise(report.Identifiant, false),
						_ => GetValeurListing(report.Identifiant, false)
					};
					if (!r.IsOperationReussie)
						return false;
					tableaux.AddRange(r.Retour.Item1.ResultChart.Select(d => (r.Retour.Item1.Titre, d.Champs, d.Enregistrements)));
					break;
			}

			if (telecharger)
			{
				resultat.RoundTabulations.AddRange(tableaux.Select(t => new RoundTabulationDTO
				{
					MasterCategoryId = report.Identifiant,
					LabelPourValeur = t.Item1,
					ColumnCount = t.Item2.Count,
					RowCount = t.Item3.Count,
					TabCell = t.Item3.Select(e => new TabCellOutputDTO { Values = e.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToList() }).ToList()
				}));
			}
			return true;
		}
	}
}
