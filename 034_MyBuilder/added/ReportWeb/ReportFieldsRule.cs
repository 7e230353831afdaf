using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Placement rule of a report: a report with a pivot table needs the name of the sheet that holds its pivot
/// tables. It is checked again when the pivot flag, the pivot sheets or the zones change, and the report does
/// not run while it fails.
/// </summary>
internal sealed class ReportFieldsRule : RegleBase
{
    private readonly ReportVM _report;

    internal ReportFieldsRule(ReportVM report)
    {
        _report = report;
    }

    protected override void InternalVerifier()
    {
        var proprieteGenerale = _report.ObjetBinded.ProprieteGenerale;
        IsRespected = !proprieteGenerale.IsTcd || !string.IsNullOrEmpty(proprieteGenerale.FeuillePositionTcd);
        Description = IsRespected ? string.Empty : Traduction.rs_NomFeuilleNecessairePourTCD;
    }
}
