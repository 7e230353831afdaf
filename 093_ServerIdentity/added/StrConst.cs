namespace ServerIdentity
{
    /// <summary>The news feed shown beside the sign-in form: its setting, address and the RSS names that it is read by.</summary>
    public static class StrConstWireUrl
    {
        /// <summary>Setting that turns the feed on (default) or off.</summary>
        public const string WireEnabled = nameof(WireEnabled);
        public const string WireApiUrl = "/wire";
        public const string WireFeedType = "application/rss+xml";
        public const string WireFeedItem = "item";
        public const string WireFeedItemTitle = "title";
        public const string WireFeedItemLink = "link";
        public const string WireFeedWeight = "weight";
        public const string WireFeedItemMedia = "enclosure";
        public const string WireFeedItemMediaUrl = "url";
    }

    public static class StrConstMyIdentity
    {
        /// <summary>The publisher's site, which serves the news feed (the domain that the feed's default item links to).</summary>
        public const string URL_IDENTITE_OFFICIE = "https://www.clinic.example";
    }

    public static class StrConstCache
    {
        /// <summary>The server's version, sent with the feed request so that a new version is not served a cached feed.</summary>
        public static string VersionIdentityServer => MyIdentity.BI.MyEditeur.Editeur.VersionComplete;
    }

    public static class StrConstImages
    {
        public const string ImageIdentite = nameof(ImageIdentite);
    }

    public static class ViewModelHelper
    {
        /// <summary>An absolute http(s) address as it is, anything else as no link.</summary>
        public static string GetUrl(string url)
            => Uri.TryCreate(url?.Trim(), UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? uri.ToString()
                : string.Empty;
    }
}
