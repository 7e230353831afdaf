/// <summary>
/// The report viewer's hyperlink: the slot where a cell's value takes its place in a field's link.
/// </summary>
internal static class ViewerVM
{
    internal const string SeparateurIntituleValeur = "{0}";
}
