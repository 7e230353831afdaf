/*
 * Gets a named token store from an arbitrary factory object: GetTokenStore passes the name to the
 * getStore slot of a ProxyBase and wraps the result in a TokenStoreProxy.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal class TokenStoreFactory
	{
		private ProxyBase proxy;
		public TokenStoreFactory(object factory)
		{
			proxy = new ProxyBase(factory, 1);
			proxy.N(0, "getStore", new System.Type[]{ProxyBase.s});
		}

		public IPropertyStore GetTokenStore(string name)
		{
			return new TokenStoreProxy(proxy.N(0, new object[]{name}));
		}
	}
}
