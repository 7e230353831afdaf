/*
 * Adapts token-store objects through MethodInvoker slots. TokenStoreFactory calls getStore(name)
 * on its target and wraps the result in a TokenStoreProxy. The proxy binds readToken, writeToken,
 * acquireLock and releaseLock to slots 0 to 3 and forwards each call by slot index.
 */
using System;
using System.Runtime.CompilerServices;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient
{
  internal partial class TokenStoreProxy : IDataValueProvider
  {
    private MethodInvoker invoker = null;
    public TokenStoreProxy(object store)
    {
      if (store == null)
      {
        // A null store from the factory fails here, at construction, instead of on the first token
        // call.
        throw new ArgumentException(ErrorFactory.c("ITokenStore implementation cannot return null token store"));
      }
      invoker = new MethodInvoker(store, 4);
      invoker.BindMethod(0, "readToken", new Type[] { MethodInvoker.StringType });
      invoker.BindMethod(1, "writeToken", new Type[] { MethodInvoker.StringType, MethodInvoker.StringType });
      invoker.BindMethod(2, "acquireLock", new Type[] { MethodInvoker.StringType, MethodInvoker.IntType });
      invoker.BindMethod(3, "releaseLock", new Type[] { MethodInvoker.StringType });
    }

    /// <summary>
    /// Always true, without calling the store.
    /// </summary>
    public bool IsTokenValid(string key)
    {
      return true;
    }

    public string ReadToken(string key)
    {
      // Slot indices must match the BindMethod order in the constructor; the result is cast to
      // string.
      return (string)invoker.Invoke2(0, new object[] { key });
    }

    public void WriteToken(string key, string token)
    {
      invoker.Invoke2(1, new object[] { key, token });
    }

    public void AcquireLock(string key, int timeout)
    {
      invoker.Invoke2(2, new object[] { key, timeout });
    }

    public void ReleaseLock(string key)
    {
      invoker.Invoke2(3, new object[] { key });
    }
  }
  internal class TokenStoreFactory
  {
    private MethodInvoker invoker = null;
    public TokenStoreFactory(object factory)
    {
      this.invoker = new MethodInvoker(factory, 1);
      this.invoker.BindMethod(0, "getStore", new Type[] { MethodInvoker.StringType });
    }

    public IDataValueProvider GetTokenStore(string name)
    {
      // Every call asks the factory for a store again and wraps it in a new proxy.
      return new TokenStoreProxy(this.invoker.Invoke2(0, new object[] { name }));
    }
  }
}
