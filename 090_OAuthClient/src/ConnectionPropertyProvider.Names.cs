namespace OAuthClient
{
	/// <summary>
	/// ConnectionPropertyProvider's special values of a connection: gu its "_hashcode" (the connection's hash code, as its
	/// name says, read-only), gX the default cache file, whose folder is its "_defaultlocation" when Location is empty
	/// (087's ProviderConnection2.GetDefaultLocation, the cache handler's ResolveCacheFilePath, is 090's
	/// CacheConnectionManager.GetCacheFilePath, the same body).
	/// </summary>
	internal static class ConnectionPropertyNames
	{
		public static string gu(this IConnection connection) { return connection.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture); }

		public static string gX(this IConnection connection) { return connection.Uh().GetCacheFilePath(); }
	}
}
