using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Classe.Execution.Helper;
using MyBuilder.BI.Classe.Formule;
using MyBuilder.BI.Classe.Formule.Interface;
using MyBuilder.BI.Classe.HighCharts;
using MyBuilder.BI.Classe.Source;
using MyBuilder.BI.Classe.Utilisation;
using MyBuilder.BI.DTE.Data;
using MyBuilder.BI.Interface;
using MyBuilder.BI.Interface.Persistance;
using MyBuilder.BI.MyEnum.OptimisationSpeed;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.DataRi.Interface;
using VelmeRex.BI.Interface;
using VelmeRex.BI.Interface.BI;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.Interface;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Linq;
using BIConstante = VelmeRex.BI.MyEnum.BIConstante;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    ///     Report supportant pour le moment l'exécution dans les objets métiers
    /// </summary>
    public partial class ReportCenter
        : ReportExecutableBase, IGenerateurIdentifiant<ReportCenter>, ISousReportKPI
    {
        /// <summary>
        /// Permet d'énumérer de manière récursive tous les reports ainsi que leurs conditions du dashboard
        /// uniquement s'il ne s'agit pas du dashboard de KPI ou de Drilldown KPI
        /// </summary>
        /// <returns></returns>
        public IEnumerable<(ReportCenter report, IReadOnlyList<ReportCenter> conditions)> EnumererReportsEtSesConditions()
        {
            // Each pair takes ConditionsDuReport, not Conditions, and copies it into a list at the
            // moment the pair is yielded; reports of other types in the tree are skipped.
            foreach (ReportCenter report in GetReportEtSousReports().OfType<ReportCenter>())
                yield return (report, report.ConditionsDuReport.ToList());
        }
    }
}
