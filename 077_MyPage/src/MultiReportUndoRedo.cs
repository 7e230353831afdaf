/*
 * Undo/redo step that turns a report into a multi-report, with its own path when the final report
 * type is a table. In that case the constructor keeps the displayed KPI, clones it, finds which of
 * the three KPI slots holds the report and turns the sub-report's cell fields into indicator
 * fields. The redo display puts the built multi-report into that slot of the clone, shows the
 * clone and selects its last sub-report, while the undo display shows the kept KPI again. For any
 * other final type both display overrides defer to the base class.
 */
using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using VelmeRex.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyPage.RUI.VueModele;

/// <summary>
/// Classe de gestion du ChangerGraphique pour le changement d'un ReportVM vers un graphique de KPI vers les autres types de graphique
/// </summary>
internal sealed class MultiReportUndoRedo : PasserEnMultiReport
{

	#region Fields

	/// <summary>
	/// KPI shown when the step is built, displayed again on undo; it stays null unless the final
	/// type is a table.
	/// </summary>
	private readonly ReportKPI _KPIAvant;
	/// <summary>
	/// Clone that receives the multi-report on redo, so the KPI in _KPIAvant is not changed by it.
	/// </summary>
	private readonly ReportKPI _KPIApres;
	/// <summary>
	/// Slot of the KPI that held the report, used by both switches of the redo display.
	/// </summary>
	private readonly ReportSlot _CheminVers;

	#endregion

	#region Constructeur

	internal MultiReportUndoRedo(ReportCenterVM reportAvant, BuilderPageDC builderPageDc, bool backupVariables)
		: base(reportAvant.ObjetBinded, MultiReportDC.GetMultiReport(reportAvant.ObjetBinded, builderPageDc.ManagerReport, builderPageDc, false), builderPageDc, reportAvant.SelectedTypeReportVM)
	{
		// Only a table final type takes the KPI path; otherwise the three fields stay unset and
		// nothing else happens here.
		if (SuperTypeReportValues.IsTableau(_TypeReportFinal))
		{
			_KPIAvant = builderPageDc.ReportKPIDC.ObjetBinded;
			_KPIApres = _KPIAvant.ClonerKPI(builderPageDc.GetConstructionDashboard());
			// Reports are compared by reference against each slot in turn; a report found in none
			// of them makes the constructor throw.
			if (reportAvant == builderPageDc.ReportKPIDC.GetReportPrincipal())
				_CheminVers = ReportSlot.ReportPrincipal;
			else if (reportAvant == builderPageDc.ReportKPIDC.ReportSecondaire)
				_CheminVers = ReportSlot.ReportSecondaire;
			else if (reportAvant == builderPageDc.ReportKPIDC.ReportTertiaire)
				_CheminVers = ReportSlot.ReportTertiaire;
			else
				throw new Exception("Le report est invalide. Il m'est impossible de determiner le chemin à trouver pour UnDo vers report");

			// On change tous les champs en indicateur
			_SousReport.Nom = null;
			_SousReport.TypeReport = MyBuilder.Engine.MyEnum.EnumTypeReport.Report;
			_SousReport.ChampIndicateurs.AddRange(_SousReport.ChampCellules.Select(p => p as ChampReport));
			// Fields that are not aggregated fall back to the default aggregation, and aggregated
			// fields keep their own.
			_SousReport.ChampIndicateurs.ForEach(ch => ch.Agregation = ch.IsAgrege ? ch.Agregation : MyKernel.BI.BI.MyEnum.EnumAgregation.Defaut);
			// Cleared after the copy so each field is held only as an indicator.
			_SousReport.ChampCellules.Clear();

			// Applique préférences Multi-Report
			_BuilderDC.Preference.AppliquerPreference(_SousReport, true, true);
		}
	}

	#endregion

	#region Protected

	protected override void AfficherMultiReportEtChangerTypeReportFinal()
	{
		if (SuperTypeReportValues.IsTableau(_TypeReportFinal))
		{
			var multiReport = MultiReportDC.GetMultiReport(_SousReport, _BuilderDC.ManagerReport, _BuilderDC, true);
			multiReport.TypeReport = MyBuilder.Engine.MyEnum.EnumTypeReport.KPI;
			// The sub-report's name was set to null in the constructor, so the multi-report takes
			// the name of the report it replaces.
			multiReport.Nom = _Report.Nom;
			switch (_CheminVers)
			{
				case ReportSlot.ReportPrincipal:
					_KPIApres.ReportPrincipal = (ReportCenter)multiReport;
					break;
				case ReportSlot.ReportSecondaire:
					_KPIApres.ReportSecondaire = (ReportCenter)multiReport;
					break;
				case ReportSlot.ReportTertiaire:
					_KPIApres.ReportTertiaire = (ReportCenter)multiReport;
					break;
				default:
					throw new NotImplementedException("switch(_CheminVers) non implémenté");
			}
			// Générer un nouveau Guid au multi-report
			_KPIApres.GenererEtModifierId(multiReport, true, string.Empty);
			var builderKpiDC = (BuilderPageDC)_BuilderDC;
			builderKpiDC.AfficherKPI(_KPIApres);
			// The slot is read back from ReportKPIDC after the clone is shown, and the last
			// sub-report of its multi-report is selected; Last() throws if that list is empty.
			switch (_CheminVers)
			{
				case ReportSlot.ReportPrincipal:
					builderKpiDC.ReportKPIDC.ApplySelectedReport(builderKpiDC.ReportKPIDC.GetReportPrincipal());
					_BuilderDC.MultiReport.SelectionnerReportEtRegenererLiaisons(builderKpiDC.ReportKPIDC.GetReportPrincipal().MultiReportDC.SousReports.Last());
					break;
				case ReportSlot.ReportSecondaire:
					builderKpiDC.ReportKPIDC.ApplySelectedReport(builderKpiDC.ReportKPIDC.ReportSecondaire);
					_BuilderDC.MultiReport.SelectionnerReportEtRegenererLiaisons(builderKpiDC.ReportKPIDC.ReportSecondaire.MultiReportDC.SousReports.Last());
					break;
				case ReportSlot.ReportTertiaire:
					builderKpiDC.ReportKPIDC.ApplySelectedReport(builderKpiDC.ReportKPIDC.ReportTertiaire);
					_BuilderDC.MultiReport.SelectionnerReportEtRegenererLiaisons(builderKpiDC.ReportKPIDC.ReportTertiaire.MultiReportDC.SousReports.Last());
					break;
			}
		}
		else
			base.AfficherMultiReportEtChangerTypeReportFinal();
	}

	/// <summary>
	/// Undo shows the KPI kept at construction.
	/// </summary>
	protected override void AfficherReportInitial()
	{
		if (SuperTypeReportValues.IsTableau(_TypeReportFinal))
		{
			var builder = (BuilderPageDC)_BuilderDC;
			builder.AfficherKPI(_KPIAvant);
		}
		else
			base.AfficherReportInitial();
	}
	#endregion

}
