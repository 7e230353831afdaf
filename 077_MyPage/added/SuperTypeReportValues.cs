using System;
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
}
