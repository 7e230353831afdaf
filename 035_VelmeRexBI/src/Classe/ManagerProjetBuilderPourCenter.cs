using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.BI.Interface;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using System;

#nullable disable
namespace VelmeRex.BI.Classe
{
  /// <summary>
  /// Serves a single fixed source whatever project or server name is asked for.
  /// </summary>
  public sealed class ManagerProjetBuilderPourCenter : IManagerReport, IManagerSource
  {
    private readonly SourceProjetServeur _Source;

    public ManagerProjetBuilderPourCenter(SourceProjetServeur source) => this._Source = source;

    public SourceBase GetSource(string nomProjet, string nomServeur, bool isUniquementMySystem) => (SourceBase) this._Source;

    public IRetourAvecErreur ChargerComplementModele(
      ComplementModele complement,
      SourceBase source)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// A KPI's and a text's keys give their own kinds; every other key, "PieChart" and "Heatmap" too,
    /// gives ReportCenter: the Center's charts are all Center reports.
    /// </summary>
    public EnumCategorieReport GetEnumCategorieReport(string cle)
    {
      // A KPI and a text keep their own kind; every other key is a Center report.
      if (cle == ReportKPI.CLE_REPORT_KPI)
        return EnumCategorieReport.ReportKPI;
      if (cle == UtilCenter.CLE_REPORT_TEXT)
        return EnumCategorieReport.ReportTexte;
      if (cle == "PieChart")
        return EnumCategorieReport.ReportCenter;
      return cle == "Heatmap" ? EnumCategorieReport.ReportCenter : EnumCategorieReport.ReportCenter;
    }
  }
}
