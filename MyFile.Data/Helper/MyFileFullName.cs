namespace MyFile.Data.Helper
{
    /// <summary>
    /// Extensions of the files that the products exchange.
    /// </summary>
    public static class MyFileFullName
    {
        /// <summary>A project's export, which the import of sources reads.</summary>
        public const string ExtensionEtl = ".mh";
    }
}
