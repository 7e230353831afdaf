/*
 * Gives a provider its token by reading and writing the Token property of the web service that the
 * delegate returns for the stored connection name. The delegate is called again on every read and
 * write, so nothing is cached, and the lock methods do nothing.
 */
using System;

namespace MyCData.Data.Classe;

public sealed class MyTokenStore :
    System.Data.CData.REST.ITokenStore,
    System.Data.CData.OData.ITokenStore,
    System.Data.CData.Connect.ITokenStore
{
    private readonly string _nomConnection;
    private readonly Func<string, MyDatabase.Interface.Classe.ITokenWebService> _tokenManager;

    internal MyTokenStore(string nomConnection, Func<string, MyDatabase.Interface.Classe.ITokenWebService> tokenManager)
    {
        _nomConnection = nomConnection;
        _tokenManager = tokenManager;
    }

    public void AcquireLock(string tokenName, int maxWaitMs)
    {
        /* rien */
    }

    public string ReadToken(string tokenName)
    {
        return _tokenManager(_nomConnection).Token;
    }

    public void ReleaseLock(string tokenName)
    {
        /* rien */
    }

    /// <summary>
    /// The tokenName argument is ignored. A plain Exception is thrown when the delegate returns no
    /// service for this connection name.
    /// </summary>
    public void WriteToken(string tokenName, string token)
    {
        var service = _tokenManager(_nomConnection);
        if (service != null)
        {
            service.Token = token;
        }
        else
        {
            throw new Exception("WriteToken");
        }
    }
}
