/// <summary>
/// One result (having) filter's check of its zone against the spreadsheet's elements.
/// </summary>
internal sealed class ChampCaptureContextB : ChampCaptureContext
{
}
