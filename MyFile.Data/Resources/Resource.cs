namespace MyFile.Data.Resources
{
    /// <summary>
    ///     Extensions des fichiers du produit.
    /// </summary>
    public static class Resource
    {
        /// <summary>Extension, point compris, des anciens fichiers de format de report.</summary>
        public const string ExtensionMrf = ".mrf";
    }
}
