using VelmeRex.BI.Classe;

namespace MyPage.RUI.Vue.Fenetres;

/// <summary>
/// A dashboard block in the list of reports that use one published model: the block's report, with
/// the tab it stands in.
/// </summary>
public sealed class BlocLinkedReportVM : LinkedReportVM
{
   internal BlocLinkedReportVM(Bloc bloc, string nomOnglet) : base((ReportCenter)bloc.Report)
   {
      NomOnglet = nomOnglet;
   }

   public string NomOnglet { get; }

   internal ReportCenter ReportPrincipal => GetReportCenter();
}
