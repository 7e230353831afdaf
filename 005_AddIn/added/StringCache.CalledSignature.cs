/// <summary>Hider of the add-in's texts: its called signature only.</summary>
internal static partial class StringCache
{
    internal static string am(int id) => string.Empty;

    private enum e
    {
    }
}
