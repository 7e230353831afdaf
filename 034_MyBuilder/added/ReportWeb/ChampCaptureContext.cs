/// <summary>
/// One filter's check of its zone against the spreadsheet's elements, run on the thread pool.
/// </summary>
internal class ChampCaptureContext
{
    public ReportContext ReportCapture { get; set; }

    public FiltreReportVM ChampItem { get; set; }

    internal void Actualiser() => ChampItem.RegleFiltreReport.Verifier();
}
