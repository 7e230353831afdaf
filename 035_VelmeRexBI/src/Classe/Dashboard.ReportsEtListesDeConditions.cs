using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.EventArgs;
using VelmeRex.BI.Interface;
using GalroVik.FW.Enumeration;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using Task = System.Threading.Tasks.Task;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    ///     Classe représentant un Dashboard
    /// </summary>
    [ClasseAutomatized(Cle = "Dashboard", HasPreCharger = true, HasPostCharger = true, HasPostCopy = true)]
    [DebuggerDisplay("Dashboard : Nom {Nom}, IdVersion {IdVersion}")]
    public sealed class Dashboard : DashboardBase
    {
        /// <summary>
        /// Méthode retournant tous les reports de ce dashboard de manière récursive
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ReportCenter> EnumererReports()
        {
            // Conditions come first, before any report of the tree, so a caller that reads the
            // sequence in order sees every condition before the reports; the sequence is lazy and
            // reads Conditions only when enumerated.
            foreach (ReportCenter report in Conditions)
                yield return report;
            // Only ReportCenter entries of the report tree are kept; other report kinds returned
            // by GetReportEtSousReports are filtered out by OfType.
            foreach (ReportCenter report in GetReportEtSousReports().OfType<ReportCenter>())
                yield return report;
        }

        /// <summary>
        /// Méthode retournant tous les reports et leurs conditions de ce dashboard de manière récursive
        /// </summary>
        /// <returns></returns>
        public IEnumerable<(ReportCenter report, IReadOnlyList<ReportCenter> conditions)> EnumererReportsEtConditions()
        {
            // Each tuple holds a snapshot list of the report's conditions, so changing
            // report.Conditions after the tuple is yielded does not alter the list already handed
            // out.
            foreach (ReportCenter report in GetReportEtSousReports().OfType<ReportCenter>())
                yield return (report, report.Conditions.ToList());
        }
    }
}
