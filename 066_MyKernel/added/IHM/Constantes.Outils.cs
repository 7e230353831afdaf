namespace MyKernel.RUI.IHM.Resources;

/// <summary>
/// Constants of the screens' tools.
/// </summary>
public static class Constantes
{
    public static class Outils
    {
        /// <summary>A non-breaking space as the HTML editors write it.</summary>
        public const string EspaceInsecableHtml = "&nbsp;";

        /// <summary>A plain space, what a non-breaking space is read as when two HTML texts are compared.</summary>
        public const string EspaceNonInsecableHtml = " ";
    }
}
