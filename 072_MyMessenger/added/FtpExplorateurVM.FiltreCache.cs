internal sealed partial class FtpExplorateurVM
{
    private sealed partial class FiltreCache
    {
        /// <summary>
        /// The listing's entries for the current and the parent folder are not shown.
        /// </summary>
        internal bool EstAffichable(string nom) => nom is not ("." or "..") && !string.IsNullOrWhiteSpace(nom);
    }
}
