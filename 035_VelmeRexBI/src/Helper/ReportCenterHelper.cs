using System;
using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe;
using VelmeRex.BI.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Helpers;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyTableur.FW;
using MyTranslation.FW;

namespace VelmeRex.BI.Helper
{
    public static class ReportCenterHelper
    {
        /// <summary>
        /// Builds a KPI report from an ordinary report. For a multi-report, the first sub-report
        /// supplies source, folder and model, so an empty sub-report list makes First() throw.
        /// Fields, thresholds, links and filters are copied only when isRemplacerChamp is true.
        /// </summary>
        public static ReportKPI ConvertirReportEnKPI(IManagerReport managerReport, ReportExecutableBase report, bool isRemplacerChamp)
        {
            bool isMultiReport = report.IsMultiReport;
            ReportExecutableBase firstReport = isMultiReport ? report.SousReportList.First() : report;
            ReportKPI reportKpi = CreerReportKpi(managerReport, report.IdentifiantLangueProjetEnCours, firstReport.Source,
                firstReport.DossierPublied, firstReport.Modele);
            if (isMultiReport)
            {
                reportKpi.ReportPrincipal.IsMultiReport = true;
                reportKpi.ReportPrincipal.IsConsolidation = firstReport.IsConsolidation;
                // The main indicator reads through a multi-report source over cloned sub-reports,
                // while the two comparison indicators keep the first sub-report's plain source.
                reportKpi.ReportPrincipal.AffecterSource(new SourceMultiReport(reportKpi.ReportPrincipal));
                reportKpi.ReportPrincipal.SousReportList.AddRange(report.SousReportList.Select(x => x.Cloner()));
                reportKpi.ReportSecondaire.AffecterSource(firstReport.Source!);
                reportKpi.ReportSecondaire.DossierPublied = firstReport.DossierPublied;
                reportKpi.ReportSecondaire.Modele = firstReport.Modele;
                reportKpi.ReportTertiaire.AffecterSource(firstReport.Source!);
                reportKpi.ReportTertiaire.DossierPublied = firstReport.DossierPublied;
                reportKpi.ReportTertiaire.Modele = firstReport.Modele;
                if (isRemplacerChamp)
                {
                    reportKpi.ReportPrincipal.ProprieteMultiReport.Liaisons.AddRange(report.ProprieteMultiReport.Liaisons.Select(x => x.Cloner()));
                }
            }

            if (isRemplacerChamp)
            {
#if AUTRE_VERSION_CHAMP
                // Cell fields become row fields on the KPI; the former combination is kept as text
                // in Index before Combinaison is overwritten, so these three passes must stay in
                // this order.
                reportKpi.ReportPrincipal.ChampCellules.AddRange(report.GetChamps().Where(x => x.IsCellule).Select(x => x.Clone()));
                reportKpi.ReportPrincipal.ChampCellules.ForEach(x => x.IsCellule = false);
                reportKpi.ReportPrincipal.ChampCellules.ForEach(x => x.Index = x.Combinaison.ToString());
                reportKpi.ReportPrincipal.ChampCellules.ForEach(x => x.Combinaison = CombinaisonChamp.Ligne);
#else
                // The report's value fields, its cells and indicators, become the KPI's main cells.
                reportKpi.ReportPrincipal.ChampCellules.AddRange(report.ChampCellules.Concat(report.ChampIndicateurs).Select(x => x.Cloner()));
                reportKpi.ReportPrincipal.ChampCellules.ForEach(x => x.Fonction = EnumFonction.Cellule);
#endif
                // A low threshold is applied only when there is exactly one field and its original
                // formula text parses as a number; otherwise the threshold fields are still copied
                // but no formatting is switched on.
                if (report.ChampSeuilBas.Count == 1 && double.TryParse(report.ChampSeuilBas[0].TexteFormule.TexteOrigine, out var seuilBas))
                {
                    reportKpi.ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.IsActif = true;
                    reportKpi.ReportPrincipal.TendanceKPI.MiseEnFormeValeurNegative.IsActif = true;
                    reportKpi.ReportPrincipal.TendanceKPI.MiseEnFormeValeurNegative.Seuil = seuilBas;
                }

                // Same rule for the high threshold: one field holding a plain number, such as
                // "100", sets the positive formatting threshold to 100.
                if (report.ChampSeuilHaut.Count == 1 && double.TryParse(report.ChampSeuilHaut[0].TexteFormule.TexteOrigine, out var seuilHaut))
                {
                    reportKpi.ReportPrincipal.TendanceKPI.MiseEnFormeValeurPositive.IsActif = true;
                    reportKpi.ReportPrincipal.TendanceKPI.MiseEnFormeValeurPositive.Seuil = seuilHaut;
                }

                reportKpi.ReportPrincipal.ChampSeuilBas.AddRange(report.ChampSeuilBas.Select(x => x.Cloner()));
                reportKpi.ReportPrincipal.ChampSeuilHaut.AddRange(report.ChampSeuilHaut.Select(x => x.Cloner()));
                reportKpi.ReportPrincipal.SetFiltreWhere(report.FiltreWhere);
                reportKpi.ReportPrincipal.SetFiltreHaving(report.FiltreHaving);
            }

            return reportKpi;
        }

        /// <summary>
        /// Creates the KPI with its three translated parts, gives each a generated identifier, then
        /// attaches the source to the KPI itself.
        /// </summary>
        private static ReportKPI CreerReportKpi(IManagerReport managerReport, string identifiantLangue, SourceReportBase source, IDossierPublied dossier, IModeleSource modele)
        {
            ReportKPI reportKpi = FabriqueReportAndCo.Fabriquer<ReportKPI>(managerReport, identifiantLangue, "");
            reportKpi.TypeReport = EnumTypeReport.KPI;
            reportKpi.ReportPrincipal.Nom = Traduction.rs_IndicateurPrincipal;
            reportKpi.ReportSecondaire.Nom = Traduction.rs_IndicateurDeComparaison;
            reportKpi.ReportTertiaire.Nom = Traduction.rs_IndicateurDeComparaison2;
            InitReportKpiList(source, dossier, modele, reportKpi.ReportPrincipal, reportKpi.ReportSecondaire, reportKpi.ReportTertiaire);
            GenerateurIdentifiant.GenererEtModifierId<ReportCenter>(reportKpi, reportKpi.ReportPrincipal, true, string.Empty, true, null);
            GenerateurIdentifiant.GenererEtModifierId<ReportCenter>(reportKpi, reportKpi.ReportSecondaire, true, string.Empty, true, null);
            GenerateurIdentifiant.GenererEtModifierId<ReportCenter>(reportKpi, reportKpi.ReportTertiaire, true, string.Empty, true, null);
            reportKpi.AffecterSource(source);
            return reportKpi;
        }

        /// <summary>
        /// Marks every given report as a KPI and points it at the same source, folder and model;
        /// with no reports passed it does nothing.
        /// </summary>
        public static void InitReportKpiList(SourceReportBase source, IDossierPublied dossier, IModeleSource modele, params ReportCenter[] reports)
        {
            foreach (var report in reports)
            {
                report.TypeReport = EnumTypeReport.KPI;
                report.DossierPublied = dossier;
                report.Modele = modele;
                report.AffecterSource(source);
            }
        }
    }
}
