using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;

internal sealed partial class ReportKpiRule : RegleBase
{
    private readonly ReportCenterVM _reportCenterVM;

    internal ReportKpiRule(ReportCenterVM reportCenterVM)
    {
        _reportCenterVM = reportCenterVM;
    }

    /// <summary>
    /// Starts as respected with an empty description on every check, so results from an earlier
    /// check never carry over.
    /// </summary>
    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;

        // Checking is skipped when the report is not of KPI type or there is no KPI
        // data context. Either condition is enough.
        if (_reportCenterVM.SelectedTypeReportVM != MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.KPI || _reportCenterVM.GetBuilderPageDC().ReportKPIDC == null)
        {
            return;
        }

        VerifierReport(_reportCenterVM.GetBuilderPageDC().ReportKPIDC.ObjetBinded.ReportSecondaire);
        VerifierReport(_reportCenterVM.GetBuilderPageDC().ReportKPIDC.ObjetBinded.ReportTertiaire);
    }
}
