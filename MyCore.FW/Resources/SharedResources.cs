namespace MyCore.FW.Resources
{
    /// <summary>
    /// Texts shared by every product.
    /// </summary>
    public static class SharedResources
    {
        /// <summary>Blank line between two paragraphs of a message.</summary>
        public static string ssf_Interligne => "\n\n";
    }
}
