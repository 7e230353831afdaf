using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.Engine.Result;

namespace VelmeRex.Engine.Moteur
{
    /// <summary>
    /// Runs the sub-reports of a dashboard KPI and gives their values and trends to the Center.
    /// </summary>
    internal static class ExportContextHolder
    {
        /// <summary>
        /// The main value is the first indicator of the main sub-report's total; the second and third sub-reports give the compared
        /// values, with the variation, gap and completion rate that their trend settings ask for. The KPI carries no symbol or formatting.
        /// </summary>
        internal static RetourAvecErreur<ResultEngineKPI> CreerResultatPourKPI(ReportKPI report, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, RecuperateurValeurs recuperateur, bool isEmpty, Audit audit, AuditParametres auditParametres)
        {
            var valeurs = new List<ResultValue>();
            foreach (var sousReport in new[] { report.ReportPrincipal, report.ReportSecondaire, report.ReportTertiaire })
            {
                if (sousReport == null || !sousReport.ChampIndicateurs.Any())
                {
                    valeurs.Add(null);
                    continue;
                }
                var retour = ExecutionCenter.Executer(sousReport, utilisateur, gestionUtilisateurs, recuperateur, isEmpty, audit, auditParametres);
                if (!retour.IsOperationReussie)
                    return retour.ToRetour<ResultEngineKPI>();
                var champs = sousReport.GetChampsReport(true, true, true);
                var indicateur = sousReport.ChampIndicateurs.First();
                var valeur = retour.Retour.FirstOrDefault()?.CelluleTotale.GetValeur(champs.IndexOf(indicateur));
                valeurs.Add(new ResultValue(valeur, indicateur.Type, indicateur.Masque?.MasqueNatif));
            }
            return new RetourAvecErreur<ResultEngineKPI>(new ResultEngineKPI(valeurs[0]
                , Comparer(valeurs[0], valeurs[1], report.ReportSecondaire?.TendanceKPI)
                , Comparer(valeurs[0], valeurs[2], report.ReportTertiaire?.TendanceKPI)
                , null, null, null, null
                , report.ProprieteGenerale.TitreReport.TexteOrigine));
        }

        private static ValeurEtTendanceKPI Comparer(ResultValue principale, ResultValue comparee, TendanceKPI tendance)
        {
            if (comparee == null)
                return null;
            var p = ToDecimal(principale?.Valeur);
            var c = ToDecimal(comparee.Valeur);
            var divisible = p.HasValue && c.HasValue && c.Value != 0;
            return new ValeurEtTendanceKPI(comparee
                , tendance?.IsVariation == true && divisible ? new ResultValue((p - c) / c, EnumChamp.Decimal, "0.00%") : null
                , tendance?.IsEcart == true && p.HasValue && c.HasValue ? new ResultValue(p - c, comparee.Type, comparee.Masque) : null
                , tendance?.IsTauxCompletion == true && divisible ? new ResultValue(p / c, EnumChamp.Decimal, "0.00%") : null);
        }

        private static decimal? ToDecimal(object valeur)
        {
            return valeur is null or DBNull ? null : Convert.ToDecimal(valeur);
        }
    }

    /// <summary>
    /// Runs a dashboard map and gives its located values to the Center.
    /// </summary>
    internal static class DelegateCache
    {
        /// <summary>
        /// One map layer per result table: the report's fields, the records of its detail cells, and its total as the grouping.
        /// </summary>
        internal static RetourAvecErreur<ResultMap> CreerResultatCarto(ReportCenter report, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, RecuperateurValeurs recuperateur, bool isEmpty, Audit audit, AuditParametres auditParametres)
        {
            var retour = ExecutionCenter.Executer(report, utilisateur, gestionUtilisateurs, recuperateur, isEmpty, audit, auditParametres);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<ResultMap>();
            var resultat = new ResultMap(report.ProprieteGenerale.TitreReport.TexteOrigine);
            foreach (var tableau in retour.Retour)
            {
                var cellules = (tableau.CelluleTotale.CelluleLigne ?? []).SelectMany(c => c.MiseAPlat(true)).ToList();
                resultat.ResultMapData.Add(new ResultMapData(report.GetChampsReport(true, true, true)
                    , cellules.Select(c => c.Enregistrement).Where(e => e != null).ToList()
                    , TotalHelpers.PreparerResultEngineData(report, [tableau.CelluleTotale], null, null, false)));
            }
            return resultat;
        }
    }

    internal static class ExecutionCenter
    {
        /// <summary>Computes a dashboard report's tables as the builder engine does, with the engine's default memory limit.</summary>
        internal static RetourAvecErreur<List<Tableau>> Executer(ReportCenter report, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, RecuperateurValeurs recuperateur, bool isEmpty, Audit audit, AuditParametres auditParametres)
        {
            return new ProcessusTableau(report, utilisateur, gestionUtilisateurs, new IdentifiantConnexion(), -1, audit, auditParametres).CreerSousTableau(isEmpty, recuperateur, false, false, true, true);
        }
    }
}
