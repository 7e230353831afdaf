/// <summary>
/// Traitements sur les indicateurs
/// </summary>
internal static class IndicatorCaches
{
}
