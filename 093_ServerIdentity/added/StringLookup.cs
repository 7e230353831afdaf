// Hider of the server's own texts (routes, attribute names and markup of the compiled views, messages, the Graph
// scope). It is not in any part and is not rebuilt: it has the called signature only, and what it hides stays
// unreadable (README, "Hidden strings").
internal static class StringLookup
{
    internal static string ResolveString(int id) => string.Empty;
}
