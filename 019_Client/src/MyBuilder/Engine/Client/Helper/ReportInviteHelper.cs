/*
 * Collects the invite reports that a set of executed reports depends on through their active
 * filters. An executed report that is itself an invite is added under its cell comment. The
 * filters of every executed report and its sub-reports are then scanned, and each filter zone may
 * name a workbook range whose comment names an invite report. That report is loaded, given the
 * selected values taken from the range text, and explored recursively, with nested invites placed
 * before the invite that referenced them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyTableur.FW.FW.Classe;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.Engine.Client.Helper;

using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Interface;

public static class ReportInviteHelper
{
    /// <summary>
    /// The name is what AjouterInvites checks against; for an executed invite it is the cell
    /// comment, which may be null.
    /// </summary>
    readonly struct ReportInviteEntry
    {
        public readonly ReportBuilder Report;
        public readonly string Nom;

        public ReportInviteEntry(ReportBuilder report, string nom)
        {
            Report = report;
            Nom = nom;
        }
    }

    /// <summary>
    /// Rapport d'invites utilisés dans filtres
    /// </summary>
    public static IEnumerable<ReportBuilder> InvitesUtilises(TableurBase tableur, IManagerReport manager, IEnumerable<ReportExecutionCellule> reports)
    {
        // The order of this list is the order of the returned reports.
        var inviteUtilises = new List<ReportInviteEntry>();
        // Defined-name lookups are memoised so that a name shared by many filters is read from the
        // workbook only once per call. The name points at the invite's cell: its comment holds the
        // report and its text the values selected.
        var filtresUtilises = MemoiseurHelper.Memoiser<string, System.Tuple<string, string>>(item => tableur.GetRangeByZone(item, null) is { } zone ? System.Tuple.Create(zone.Commentaire, zone.Texte) : null);
        foreach (var report in reports)
        {
            if (report.ReportCharged.TypeReport == EnumTypeReport.Invite)
            {
                inviteUtilises.Add(new(report.ReportCharged, report.Cellule?.Commentaire));
            }

            AjouterInvites(tableur, manager, report.ReportCharged, inviteUtilises, filtresUtilises);
        }

        return inviteUtilises.Select(i => i.Report);
    }

    static void AjouterInvites(TableurBase tableur, IManagerReport manager, ReportExecutableBase report, List<ReportInviteEntry> inviteUtilises, Func<string, System.Tuple<string, string>> filtresUtilises)
    {
        // The filters of sub-reports are explored before those of the report itself, at any depth.
        if (report.IsMultiReport)
        {
            foreach (var sous in report.SousReportList)
            {
                AjouterInvites(tableur, manager, sous, inviteUtilises, filtresUtilises);
            }
        }

        // List-value filters are processed before report-name filters. Both zones of each filter
        // are tried, since either may hold a defined name.
        foreach (var filtre in report.FiltreWhere.Enumerer().OfType<FiltreReport>().GetActifs().Where(i => i.IsCodeValeur) // List
                     .Concat(report.FiltreWhere.Enumerer().OfType<FiltreReport>().GetActifs().Where(i => i.IsNomReport))) // Report
        {
            AjouterInvites(tableur, manager, report.IdentifiantLangueProjetEnCours, filtre.Zone1, inviteUtilises, filtresUtilises);
            AjouterInvites(tableur, manager, report.IdentifiantLangueProjetEnCours, filtre.Zone2, inviteUtilises, filtresUtilises);
        }
    }

    static void AjouterInvites(TableurBase tableur, IManagerReport manager, string idLangue, string reportName, List<ReportInviteEntry> inviteUtilises, Func<string, System.Tuple<string, string>> filtresUtilises)
    {
        // An empty zone holds no reference, so nothing is looked up.
        if (string.IsNullOrEmpty(reportName))
        {
            return;
        }

        var filtre = filtresUtilises(reportName);
        // A null result means the name resolves to no range in the workbook.
        if (filtre is null)
        {
            return;
        }

        var nomReport = filtre.Item1;
        // The name check uses exact equality. It also keeps an invite reached through several
        // filters from being loaded more than once.
        if (inviteUtilises.Any(i => i.Nom == nomReport))
        {
            return;
        }

        var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, idLangue);
        // A report that fails to load, or one that is not an invite, is skipped without adding an
        // entry.
        if (!PersistanceReportHelper.ChargerReport(report, nomReport).IsOperationReussie)
        {
            return;
        }

        if (report.TypeReport != EnumTypeReport.Invite)
        {
            return;
        }

        report.ProprieteListe.SelectedValues = filtre.Item2;

        // The name is reserved while its filters are explored, so a cycle stops at the name check.
        var index = inviteUtilises.Count;
        inviteUtilises.Add(new(report, nomReport));

        AjouterInvites(tableur, manager, report, inviteUtilises, filtresUtilises);

        // The reserved entry is moved after the nested invites.
        var entree = inviteUtilises[index];
        // Example: A refers to B and B refers to C. The list grows [A], [A,B], [A,B,C]; moving C
        // gives [A,B,C], moving B gives [A,C,B], and moving A gives [C,B,A]. The index stays valid
        // because nested calls only move entries that come after it.
        inviteUtilises.RemoveAt(index);
        inviteUtilises.Add(entree);
    }
}
