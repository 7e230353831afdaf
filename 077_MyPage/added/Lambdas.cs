/// <summary>The part's hider of its lambdas' parameter names: called members only, what they hide stays unreadable (README, Hidden strings).</summary>
internal static class Lambdas
{
    internal static readonly string Etbf0 = string.Empty;
    internal static readonly string Etbfm = string.Empty;
    internal static readonly string Etbfo = string.Empty;
    internal static readonly string Etbfq = string.Empty;
    internal static readonly string Etbfs = string.Empty;
}
