namespace GalroVik.FW.Helper
{
    /// <summary>
    /// The separators that InsureSeparatorFinalHelper ends a path or an address with.
    /// </summary>
    public static class EnumSeparateurDossier
    {
        public const string UrlSeparator = "/";
    }
}
