/// <summary>
/// Hider of the server's literals (the connection checker's request paths and methods, the performance counters' category and names): called signature only, returns an empty string.
/// </summary>
internal static class StringResolver
{
    public static string Resolve(int id) => string.Empty;
}
