/// <summary>
/// The system's text conventions that the rules' messages use.
/// </summary>
internal static class SYSTM
{
    /// <summary>
    /// The line break between a message's parts.
    /// </summary>
    internal static string SautDeLigne() => System.Environment.NewLine;
}
