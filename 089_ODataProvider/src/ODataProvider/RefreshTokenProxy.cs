/*
 * Resolves a profile by delegating to an arbitrary target object through a ProxyBase. The
 * constructor passes refreshToken and a one-element IDictionary type array to proxy.N for slot 0.
 * ResolveProfile then passes the settings to slot 0, casts the result to IDictionary and wraps it
 * in a DictionarySource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql.SIS.Func.str.One;
using EvdeFen.Sql.SIS;
using EvdeFen.Sql.SIS.Oper;
using EvdeFen.Sql.SIS.Oper.mhNz;
using EvdeFen.Sql.SIS.Value;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal class RefreshTokenProxy : IProfileResolver
	{
		private ProxyBase proxy;
		public RefreshTokenProxy(object target)
		{
			proxy = new ProxyBase(target, 1);
			proxy.N(0, "refreshToken", new System.Type[]{DictionaryType});
		}

		public OAuthManager.IValueSource ResolveProfile(System.Collections.IDictionary settings)
		{
			return new OAuthManager.DictionarySource((IDictionary)proxy.N(0, new object[]{settings}));
		}

		private static System.Type DictionaryType = typeof(IDictionary);
	}
}
