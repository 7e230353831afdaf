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
	/// <summary>
	/// The Center's calls on the dashboard engine that its helpers (039) name and that no part holds; they work
	/// from the engine's other values.
	/// </summary>
	public sealed partial class MoteurDashboard
	{
		/// <summary>
		/// A chart's points: the report run as a cross table of its active row, column and indicator fields, every
		/// cell of both axes flattened, with its totals. The flags are (not found, licence refused).
		/// </summary>
		public RetourAvecErreur<(ResultEngine, bool, bool)> GetValeurChart(string reportId, bool isEmpty)
		{
			if (_dashboard.GetByIdentifiant(reportId, (ReportBase)null) is not ReportCenter report)
			{
				return new RetourAvecErreur<(ResultEngine, bool, bool)>((null, true, false), false, Traduction.rs_ReportCenterXNonTrouvedanssDashboards + reportId + Traduction.rs_VeuillezRecommencerAvecUnNomDeReportCenterCorrect);
			}
			var r1 = VerifierLicence(report);
			if (!r1.IsOperationReussie)
			{
				return r1.ToRetour<(ResultEngine, bool, bool)>((null, false, true));
			}
			var rep = Cloneur.Cloner(report);
			rep.ChampLignes.RemoveAll(d => !d.IsActif);
			rep.ChampColonnes.RemoveAll(d => !d.IsActif);
			rep.ChampIndicateurs.RemoveAll(d => !d.IsActif);
			rep.GenererGestionnaireFichier();
			var auditParametre = AuditParametres.GetAuditParametreDashBoardOnglet(_auditParametres, GetTabName(report) ?? string.Empty);
			var r2 = new ProcessusTableau(rep, Utilisateur, _gestionUtilisateurs, new IdentifiantConnexion(), _maxAllowedMemory, _audit, auditParametre).CreerSousTableau(isEmpty, Cloneur.Cloner(RecuperateurValeurs), false, false, true, true);
			if (!r2.IsOperationReussie)
			{
				return r2.ToRetour<(ResultEngine, bool, bool)>();
			}
			var resultat = new ResultEngine(report.ProprieteGenerale.TitreReport.TexteOrigine);
			var cellules = r2.Retour[0].CelluleTotale.MiseAPlat(true).SelectMany(c => c.MiseAPlat(false)).Distinct();
			resultat.ResultChart.Add(TotalHelpers.PreparerResultEngineData(rep, cellules, ThemeDashboard, null, true));
			return (resultat, false, false);
		}

		/// <summary>
		/// A list condition's default value: its default formula computed against the dashboard's zones, whether the
		/// condition may stay unselected (it shows the "all" value or has no default), and the flags (format error,
		/// licence refused).
		/// </summary>
		public RetourAvecErreur<(ReportCenter, object, bool, bool, bool)> GetValeurParDefautCondition(string conditionId)
		{
			if (_dashboard.GetByIdentifiant(conditionId, (ReportBase)null) is not ReportCenter condition)
			{
				return new RetourAvecErreur<(ReportCenter, object, bool, bool, bool)>((null, null, false, false, false), false, Traduction.rs_ConditionMaitreXNonTrouveedDashboardY + conditionId + Traduction.rs_VeuillezRecommencerAvecUnNomConditionMaitreCorrect);
			}
			var rVerifLicence = VerifierLicence(condition);
			if (!rVerifLicence.IsOperationReussie)
			{
				return rVerifLicence.ToRetour<(ReportCenter, object, bool, bool, bool)>((null, null, false, false, true));
			}
			var defaut = condition.ProprieteListe?.ValeurParDefaut;
			var isOptionnel = condition.ProprieteListe?.IsAfficherValeurTout != false || defaut == null || defaut.IsFormuleVide();
			if (defaut == null || defaut.IsFormuleVide())
			{
				return (condition, null, isOptionnel, false, false);
			}
			var valeur = CalculerValeurFormule(defaut, condition, RecuperateurValeurs, Utilisateur);
			if (!valeur.IsOperationReussie)
			{
				return valeur.ToRetour<(ReportCenter, object, bool, bool, bool)>((condition, null, isOptionnel, true, false));
			}
			return (condition, valeur.Retour.Item1, isOptionnel, false, false);
		}
	}
}
