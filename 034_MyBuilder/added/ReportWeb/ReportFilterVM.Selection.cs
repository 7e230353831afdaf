internal sealed partial class ReportFilterVM
{
    /// <summary>
    /// The list under choice takes several values when its report says so.
    /// </summary>
    private bool IsSelectionMultiple() => Valeur.ProprieteListe.IsSelectionMultiple;
}
