using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;

namespace VelmeRex.BI.Classe
{
    /// <summary>The reports that a report reads when it is run on its own: its sub-reports.</summary>
    public static class ReportExecution
    {
        public static IEnumerable<ReportExecutableBase> GetSousReports(ReportExecutableBase report)
        {
            return report.SousReportList;
        }
    }

    /// <summary>
    /// A dashboard reduced to one report (a condition) and the sub-reports it reads, on which the condition is
    /// evaluated: for a list of fields it tells the report of this dashboard that holds each of them.
    /// </summary>
    public sealed class DashboardSimplifie
    {
        private readonly List<ReportCenter> _Reports;

        public DashboardSimplifie(IEnumerable<ReportExecutableBase> sousReports, ReportCenter report)
        {
            _Reports = new[] { report }.Concat(sousReports.OfType<ReportCenter>()).ToList();
        }

        /// <summary>
        /// One row, whose cell for each field is the report holding it (the field itself, else a field with its
        /// identifier); no row when a field is held by none of the reports.
        /// </summary>
        public Data5 GetData5(List<Champ> champs)
        {
            ReportCenter[] ligne = champs.Select(GetReportDuChamp).ToArray();
            return new Data5(champs, ligne.Contains(null) ? new List<ReportCenter[]>() : new List<ReportCenter[]> { ligne });
        }

        private ReportCenter GetReportDuChamp(Champ champ)
        {
            return _Reports.FirstOrDefault(r => r.GetChamps().Concat(r.GetChampsReportCacher(false)).Contains(champ))
                ?? _Reports.FirstOrDefault(r => r.GetChamps().Concat(r.GetChampsReportCacher(false)).Any(x => x.Identifiant == champ.Identifiant));
        }
    }

    /// <summary>A table of reports: one column per field, read by the field or a field with its identifier.</summary>
    public sealed class Data5
    {
        private readonly List<Champ> _Colonnes;
        private readonly List<ReportCenter[]> _Lignes;

        public Data5(List<Champ> colonnes, List<ReportCenter[]> lignes)
        {
            _Colonnes = colonnes;
            _Lignes = lignes;
        }

        public int NombreLigne => _Lignes.Count;

        public ReportCenter GetValue(Champ champ, int ligne)
        {
            int colonne = _Colonnes.IndexOf(champ);
            return _Lignes[ligne][colonne >= 0 ? colonne : _Colonnes.FindIndex(x => x.Identifiant == champ.Identifiant)];
        }
    }
}
