/*
 * Wraps an object that exposes refreshToken(IDictionary) through a MethodInvoker with one slot.
 * ReadRefreshToken invokes that method and wraps the returned dictionary in an
 * OAuthHandler.DictionaryTokenSource.
 */
using System;
using System.Runtime.CompilerServices;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient
{
  internal partial class RefreshTokenAccessor : TokenAccessorBase
  {
    private static Type dictionaryType = typeof(System.Collections.IDictionary);

    private MethodInvoker invoker = null;
    public RefreshTokenAccessor(object target)
    {
      invoker = new MethodInvoker(target, 1);
      invoker.BindMethod(0, "refreshToken", new Type[] { dictionaryType });
    }

    public OAuthHandler.ITokenSource ReadRefreshToken(System.Collections.IDictionary values)
    {
      // The result of the call is cast to IDictionary before being wrapped.
      return new OAuthHandler.DictionaryTokenSource((System.Collections.IDictionary)invoker.Invoke2(0, new object[] { values }));
    }
  }
}
