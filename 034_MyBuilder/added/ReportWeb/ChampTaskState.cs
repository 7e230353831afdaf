using MyBuilder.RUI.VueModele;

/// <summary>
/// One report field's check against the spreadsheet's elements, run on the thread pool.
/// </summary>
internal sealed class ChampTaskState
{
    public ReportContext ReportCapture { get; set; }

    public ChampReportVM ChampReportVm { get; set; }

    internal void Actualiser() => ChampReportVm.GetRegleZoneChampExiste().Verifier();
}
