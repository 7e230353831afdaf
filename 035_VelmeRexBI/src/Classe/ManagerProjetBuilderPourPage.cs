using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;

#nullable disable
namespace VelmeRex.BI.Classe
{
  /// <summary>
  /// Page-side manager built around at most one client source; server loading is not offered here.
  /// </summary>
  public sealed class ManagerProjetBuilderPourPage : ManagerProjetBuilderBase
  {
    private readonly SourceProjetClient _Source;

    public ManagerProjetBuilderPourPage(
      EnumProduit produit,
      SourceProjetClient source,
      bool isChargerPreference)
      : base(false, produit, isChargerPreference)
    {
      this._Source = source;
      // A null source leaves ServeursProjets empty, and GetSource then returns null.
      if (source == null)
        return;
      ServeurProjet serveurProjet = new ServeurProjet(source.Configuration);
      serveurProjet.Sources.Add(source);
      this.ServeursProjets.Add(serveurProjet);
    }

    public override SourceBase GetSource(string nomProjet, string nomServeur, bool isUniquementMySystem) => (SourceBase) this._Source;

    /// <summary>
    /// Always throws, because the only server is the one built from the source in the constructor.
    /// </summary>
    public override IRetourAvecErreur ChargerServeurs() => throw new InterneException(Langue.ManagerProjetBuilderPourAjaxText_ChargerServeurMethodNotAvailable);

    /// <summary>
    /// Same mapping as the Center manager: a KPI and a text keep their kinds, every other key gives ReportCenter.
    /// </summary>
    public override EnumCategorieReport GetEnumCategorieReport(string cle)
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
