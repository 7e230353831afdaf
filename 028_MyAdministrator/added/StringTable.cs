/// <summary>
/// The string hider that the running-jobs list calls (its table is not in the snapshot): called
/// signature only, it returns an empty string, so the text it hides stays unreadable.
/// </summary>
internal static class StringTable
{
    internal static string Get(int id) => string.Empty;

    internal static string adi(int id) => string.Empty;
}
