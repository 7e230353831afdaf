namespace MyMessenger.RUI.VueModele;

internal static class StringOrdinalExtensions
{
    /// <summary>
    /// Identifiers compare by their characters only.
    /// </summary>
    internal static bool OrdinalEquals(this string? texte, string? autre) => string.Equals(texte, autre, StringComparison.Ordinal);
}
