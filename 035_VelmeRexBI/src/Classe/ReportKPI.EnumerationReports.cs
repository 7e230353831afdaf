using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Classe.Execution.Helper;
using MyBuilder.BI.Classe.Formule;
using MyBuilder.BI.Classe.Formule.Interface;
using MyBuilder.BI.Classe.Source;
using MyBuilder.BI.EventArgs.Banque;
using MyBuilder.BI.Interface;
using MyBuilder.BI.Interface.Persistance;
using MyBuilder.BI.MyEnum.OptimisationSpeed;
using MyBuilder.Engine.Interface;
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
    ///     Report de KPI
    /// </summary>
    public sealed partial class ReportKPI : ReportCenter, IReportKPI
    {
        /// <summary>
        /// Permet d'énumérer de manière récursive tous les reports du RD, de ses SD et de ses TD
        /// </summary>
        /// <param name="inclureReport">permet d'inclure le report d'exécution</param>
        /// <returns></returns>
        public new IEnumerable<ReportExecutableBase> EnumererReports(bool inclureReport)
        {
            // The order is principal, then secondary, then tertiary, and callers receive reports
            // in that order; the inclureReport argument is not read here, so the result is the
            // same for true and false.
            foreach (ReportExecutableBase report in ReportPrincipal.GetReportEtSousReports())
                yield return report;
            // Reports shared by several of the three trees are yielded once per tree, since no
            // duplicate filtering is applied.
            foreach (ReportExecutableBase report in ReportSecondaire.GetReportEtSousReports())
                yield return report;
            // Each of ReportPrincipal, ReportSecondaire and ReportTertiaire is dereferenced
            // lazily, only when enumeration reaches it.
            foreach (ReportExecutableBase report in ReportTertiaire.GetReportEtSousReports())
                yield return report;
        }

        /// <summary>
        /// Permet d'énumérer les conditions de tous les rapports du RD, du SD et de TD
        /// </summary>
        /// <returns></returns>
        public new IEnumerable<ReportCenter> EnumererConditions()
        {
            // Only ReportCenter instances of the three trees are yielded, in the same principal,
            // secondary, tertiary order as EnumererReports.
            foreach (ReportCenter report in ReportPrincipal.GetReportEtSousReports().OfType<ReportCenter>())
                yield return report;
            foreach (ReportCenter report in ReportSecondaire.GetReportEtSousReports().OfType<ReportCenter>())
                yield return report;
            foreach (ReportCenter report in ReportTertiaire.GetReportEtSousReports().OfType<ReportCenter>())
                yield return report;
        }
    }
}
