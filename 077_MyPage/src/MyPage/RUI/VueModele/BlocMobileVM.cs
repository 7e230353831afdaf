/*
 * Wraps a Bloc for selection and derives a display title and a report type from the bloc's report.
 * The title also serves as the INom name.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.MyEnum;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;

namespace MyPage.RUI.VueModele;

public sealed class BlocMobileVM(Bloc bloc, ISelecteur selecteur) : SelectedBaseVM<Bloc>(bloc, selecteur), INom
{
	public string? TitreReport
	{
		// A report with a title gives its original text. Otherwise a ReportCenter gives its VM
		// type's name and a ReportTexte gives its own TypeReport name. Any other report, including
		// null, matches no type pattern and gives null.
		get =>ObjetBinded.Report switch
        {
            ReportCenter reportCenter =>
                reportCenter.HasTitre()
                    ? reportCenter.ProprieteGenerale.TitreReport.TexteOrigine
                    : SuperTypeReportValues.GetTypeReportVM(reportCenter).ToString(),
            ReportTexte reportTexte =>
                reportTexte.HasTitre
                    ? reportTexte.TitreReport.TexteOrigine
                    : ObjetBinded.Report.TypeReport.ToString(),
            _ => null
        };
    }

    /// <summary>
    /// A ReportTexte always maps to Titre, whatever its own TypeReport is.
    /// </summary>
    public EnumTypeReportVM? TypeReport => ObjetBinded.Report switch
    {
        ReportCenter reportCenter =>
            SuperTypeReportValues.GetTypeReportVM(reportCenter),
        ReportTexte => EnumTypeReportVM.Titre,
        _ => null
    };
    public string? Nom => TitreReport;
    private static readonly string TitreReportPropertyName = ReflexionHelper<BlocMobileVM>.GetNomMembreAvecAjout(x => x.TitreReport);
    private static readonly string TypeReportPropertyName = ReflexionHelper<BlocMobileVM>.GetNomMembreAvecAjout(x => x.TypeReport);
}
