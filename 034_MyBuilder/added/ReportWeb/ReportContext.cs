using System.Threading.Tasks;
using MyBuilder.RUI.VueModele;

/// <summary>
/// What a report's screens share while they work on it: the report whose rules are checked again when the
/// spreadsheet's elements change, and the filter that the value entry window adds values to.
/// </summary>
internal sealed class ReportContext
{
    public ReportVM Report { get; set; }

    /// <summary>
    /// The filter whose values the value entry window edits.
    /// </summary>
    public ReportFilterVM SelectedReport { get; set; }

    /// <summary>
    /// Set while the report's rules are being checked again.
    /// </summary>
    public bool IsFlag { get; set; }

    /// <summary>
    /// Checks the report's zone name against the spreadsheet's elements.
    /// </summary>
    internal void Demarrer() => Report.RegleNomZone.Verifier();

    /// <summary>
    /// Runs once every field and filter has been checked.
    /// </summary>
    internal void Terminer(Task taches) => IsFlag = false;
}
