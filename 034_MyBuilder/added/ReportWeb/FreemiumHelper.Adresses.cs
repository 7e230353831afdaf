namespace MyBuilder.RUI
{
    public static partial class FreemiumHelper
    {
        /// <summary>
        /// The page of the new version (the product site's address is in no part).
        /// </summary>
        private const string URL = "https://profil.example/nouvelle-version";
    }

    /// <summary>
    /// The free user's mail and distributor key, sent as JSON in the new-version page's address.
    /// </summary>
    internal sealed class EmailDistribKey<TEmail, TKey>
    {
        public EmailDistribKey(TEmail email, TKey distribKey)
        {
            Email = email;
            DistribKey = distribKey;
        }

        public TEmail Email { get; }

        public TKey DistribKey { get; }
    }

    /// <summary>
    /// The Builder's site addresses (the product site's addresses are in no part).
    /// </summary>
    internal static class BuilderSettings
    {
        internal const string URL_VERS_SITE_BOUTIQUE = "https://profil.example/boutique";
    }
}
