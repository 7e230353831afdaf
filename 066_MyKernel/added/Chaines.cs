// Hider of the assembly's literals: called signature only, see README "Hidden strings".

/// <summary>Literal of the given key.</summary>
internal static class TextLookup
{
    internal static string abt(int cle) => "";

    internal static string Id(int cle) => "";
}
