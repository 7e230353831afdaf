namespace MyBuilder.RUI.VueModele.Helper
{
    /// <summary>
    /// The Builder's view-model constants: the separator between the lines of a message
    /// that lists several fields.
    /// </summary>
    internal static class Constante
    {
        internal static readonly string SEPARATION_LIGNE = System.Environment.NewLine;
    }
}
