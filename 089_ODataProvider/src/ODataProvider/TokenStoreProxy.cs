/*
 * Adapts an arbitrary token store object to IPropertyStore by passing each call to one of four
 * ProxyBase slots, set in the constructor as readToken, writeToken, acquireLock and releaseLock.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal class TokenStoreProxy : IPropertyStore
	{
		private ProxyBase proxy;
		public TokenStoreProxy(object store)
		{
			// A null store from the factory fails here, before any slot is set up.
			if(store == null)
				throw new System.ArgumentException(ErrorFactory.m("ITokenStore implementation cannot return null token store"));
			proxy = new ProxyBase(store, 4);
			proxy.N(0, "readToken", new System.Type[]{ProxyBase.s});
			proxy.N(1, "writeToken", new System.Type[]{ProxyBase.s, ProxyBase.s});
			proxy.N(2, "acquireLock", new System.Type[]{ProxyBase.s, ProxyBase.Y});
			proxy.N(3, "releaseLock", new System.Type[]{ProxyBase.s});
		}

		/// <summary>
		/// Reports every name as present without asking the store.
		/// </summary>
		public bool HasProperty(string name)
		{
			return true;
		}

		public string GetProperty(string name)
		{
			return (string)proxy.N(0, new object[]{name});
		}

		public void SetProperty(string name, string value)
		{
			proxy.N(1, new object[]{name, value});
		}

		/// <summary>
		/// Passes the name and int value to slot 2, the one given acquireLock, just as
		/// RemoveProperty below uses slot 3, the one given releaseLock.
		/// </summary>
		public void SetIntProperty(string name, int value)
		{
			proxy.N(2, new object[]{name, value});
		}

		public void RemoveProperty(string name)
		{
			proxy.N(3, new object[]{name});
		}
	}
}
