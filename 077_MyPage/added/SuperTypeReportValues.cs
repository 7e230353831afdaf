using System;
using System.Collections.Generic;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using VelmeRex.BI.Classe;

namespace MyBuilder.RUI.VueModele.MyEnum;

/// <summary>
/// The designer's report kinds of a dashboard report: a chart or a pie takes the kind named by its chart
/// type, a combined column chart takes the combined kind, any other report the kind of the same name as its
/// report type.
/// </summary>
internal static class SuperTypeReportValues
{
    internal static EnumTypeReportVM GetTypeReportVM(ReportCenter report)
    {
        if (!report.TypeReport.IsIn(EnumTypeReport.Camembert, EnumTypeReport.Graphique))
        {
            return Enum.Parse<EnumTypeReportVM>(report.TypeReport.ToString());
        }

        ProprieteGraphiqueCenter graphique = report.ProprieteGraphiqueCenter;
        string nom = graphique.TypeGraphique.ToString();
        return Enum.Parse<EnumTypeReportVM>(graphique.IsGraphiqueCombined ? nom.Replace(nameof(EnumTypeGraphiqueCenter.Histogramme), nameof(EnumTypeReportVM.GraphiqueCombine)) : nom);
    }

    /// <summary>
    /// The kinds that a dashboard report's designer offers: a condition is a drop-down list or a free input;
    /// a report gets the tables and charts, and the KPI and the map unless it is a KPI's report or a
    /// multi-report's.
    /// </summary>
    internal static IEnumerable<EnumSuperTypeReportVM> GetTypeReportVM(bool isReportCondition, bool isSousReport, bool isMultiReport)
    {
        if (isReportCondition)
        {
            return [EnumSuperTypeReportVM.ListeDeroulante, EnumSuperTypeReportVM.SaisieLibre];
        }
        List<EnumSuperTypeReportVM> types = [EnumSuperTypeReportVM.TableauCroise, EnumSuperTypeReportVM.Listing, EnumSuperTypeReportVM.Histogrammes, EnumSuperTypeReportVM.AiresCourbes,
            EnumSuperTypeReportVM.GraphiquesCombines, EnumSuperTypeReportVM.Camemberts, EnumSuperTypeReportVM.Radars, EnumSuperTypeReportVM.Pyramides, EnumSuperTypeReportVM.Compartimentes,
            EnumSuperTypeReportVM.Points, EnumSuperTypeReportVM.Waterfall];
        if (!isSousReport && !isMultiReport)
        {
            types.Insert(0, EnumSuperTypeReportVM.KPI);
            types.Add(EnumSuperTypeReportVM.Carte);
        }
        return types;
    }

    /// <summary>
    /// Gives a dashboard report the designer's kind, the inverse of GetTypeReportVM(report): a chart or a pie
    /// keeps its kind in its chart properties (a combined chart as its column chart, flagged combined).
    /// </summary>
    internal static void GetTypeReportVM(EnumTypeReportVM type, ReportCenter report)
    {
        string nom = type.ToString().Replace(nameof(EnumTypeReportVM.GraphiqueCombine), nameof(EnumTypeGraphiqueCenter.Histogramme));
        if (type == EnumTypeReportVM.Waterfall || !Enum.TryParse(nom, out EnumTypeGraphiqueCenter graphique))
        {
            report.TypeReport = Enum.Parse<EnumTypeReport>(type.ToString());
            return;
        }
        report.TypeReport = IsSecteurAnneau(type) || type == EnumTypeReportVM.Compartimente ? EnumTypeReport.Camembert : EnumTypeReport.Graphique;
        report.ProprieteGraphiqueCenter.TypeGraphique = graphique;
        report.ProprieteGraphiqueCenter.IsGraphiqueCombined = IsGraphiqueCombined(type);
    }

    internal static bool IsTableau(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd, EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd);

    internal static bool IsCondition(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.ListeDeroulante, EnumTypeReportVM.Liste, EnumTypeReportVM.SaisieLibre);

    internal static bool IsGraphiqueSimple(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.Histogramme, EnumTypeReportVM.HistogrammeEmpile, EnumTypeReportVM.HistogrammeEmpile100,
        EnumTypeReportVM.Barre, EnumTypeReportVM.BarreEmpile, EnumTypeReportVM.BarreEmpile100, EnumTypeReportVM.Courbe, EnumTypeReportVM.CourbeEmpile, EnumTypeReportVM.CourbeEmpile100,
        EnumTypeReportVM.Aire, EnumTypeReportVM.AireEmpile, EnumTypeReportVM.AireEmpile100);

    internal static bool IsGraphiqueCombined(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.GraphiqueCombine, EnumTypeReportVM.GraphiqueCombineEmpile, EnumTypeReportVM.GraphiqueCombineEmpile100);

    /// <summary>The chart kinds of a dashboard report (columns, bars, lines, areas, combined, radar, pyramid).</summary>
    internal static bool IsGraphique(EnumTypeReportVM type) => IsGraphiqueSimple(type) || IsGraphiqueCombined(type) || type.IsIn(EnumTypeReportVM.Radar, EnumTypeReportVM.Pyramide);

    internal static bool IsGraphiqueEmpile(EnumTypeReportVM type) => type.ToString().Contains("Empile");

    /// <summary>The 100 % stacked kinds, whose target value is a share between 0 and 1.</summary>
    internal static bool aiu(EnumTypeReportVM type) => type.ToString().EndsWith("Empile100");

    internal static bool IsGraphiqueHorizontal(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.Barre, EnumTypeReportVM.BarreEmpile, EnumTypeReportVM.BarreEmpile100);

    internal static bool IsGraphiqueAvecAxes(EnumTypeReportVM type) => IsGraphiqueSimple(type) || IsGraphiqueCombined(type) || IsBullePoint(type);

    internal static bool IsSecteurAnneau(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.Camembert, EnumTypeReportVM.Anneau);

    internal static bool IsPie(EnumTypeReportVM type) => IsSecteurAnneau(type);

    internal static bool IsBullePoint(EnumTypeReportVM type) => type.IsIn(EnumTypeReportVM.Bulle, EnumTypeReportVM.Point);

    internal static bool IsScatter(EnumTypeReportVM type) => IsBullePoint(type);

    internal static bool IsBulle(EnumTypeReportVM type) => type == EnumTypeReportVM.Bulle;

    /// <summary>The kinds whose indicators also go on a second axis: the combined charts' lines, the points' ordinate.</summary>
    internal static bool IsSecondaryAxisGraph(EnumTypeReportVM type) => IsGraphiqueCombined(type) || IsBullePoint(type);

    /// <summary>The kind with a third indicator: the bubbles' size.</summary>
    internal static bool IsTertiaryAxisGraph(EnumTypeReportVM type) => IsBulle(type);

    internal static bool IsCarte(EnumTypeReportVM type) => type == EnumTypeReportVM.Carte;

    internal static bool IsGeo(EnumTypeReportVM type) => IsCarte(type);

    internal static bool IsWaterfall(EnumTypeReportVM type) => type == EnumTypeReportVM.Waterfall;

    /// <summary>The funnel: the pyramid chart.</summary>
    internal static bool IsFunnel(EnumTypeReportVM type) => type == EnumTypeReportVM.Pyramide;
}
