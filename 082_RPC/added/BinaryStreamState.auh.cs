/// <summary>
/// Hider of the query services' literals (the detail of the text requester's session error): called signature only,
/// returns an empty string.
/// </summary>
internal static partial class BinaryStreamState
{
    internal static string auh(int id) => string.Empty;
}
