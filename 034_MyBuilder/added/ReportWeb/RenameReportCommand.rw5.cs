using System.Linq;

internal sealed partial class RenameReportCommand
{
    /// <summary>
    /// The multi-report's link details on the renamed report list its fields again, whose labels carry the report's name.
    /// </summary>
    private void dns()
    {
        foreach (var detail in report.MultiReportDC.Liaisons.SelectMany(liaison => liaison.LiaisonDetails).Where(detail => detail.Report == report.ObjetBinded))
            detail.RefreshChamps();
    }
}
