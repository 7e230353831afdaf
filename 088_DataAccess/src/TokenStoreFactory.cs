using System;

using EvdeFen.Sql;

namespace DataAccess {
internal sealed class TokenStoreFactory
{
	public IPropertyStore GetTokenStore(IDataConnection connection, string name, string location)
	{
		// True for OAuth connections unless ForceStoreOAuthTokens is set. When true, such
		// connections never reach the object-store or file branches.
		bool flag = OAuthTokenManager.IsOAuthConnection(connection) && !StringUtil.Id(connection.GetConnectionProperty("ForceStoreOAuthTokens"), false);
		location = StringUtil.II(location, string.Empty);
		// With no location and no OAuth in-memory case, no store is used and null is returned.
		if (!flag && location.Equals(string.Empty))
		{
			return null;
		}
		if (location.StartsWith("memory://"))
		{
			return SharedPropertyStore.GetInstance(location);
		}
		// The key joins the given name with the hash of OAuthSettingsLocation. Connections with
		// the same name and setting therefore share one store, and any non-memory location passed
		// in is ignored.
		if (flag)
		{
			return SharedPropertyStore.GetInstance("memory://" + name + "/" + connection.GetConnectionProperty("OAuthSettingsLocation").GetHashCode());
		}
		if (ObjectStoreConnector.IsSupportedUrl(location))
		{
			return ObjectStoreConnector.CreateConnector(connection, location);
		}
		if (location.StartsWith("externalToken://"))
		{
			throw ErrorFactory.Y("TokenStoreFactory", "externalToken:// indicates external token store, but none was configured", new object[0]);
		}
		// Any remaining location is passed through StringUtil.ie and opened as a file store.
		return new FileTokenStore(StringUtil.ie(location));
	}
}
}
