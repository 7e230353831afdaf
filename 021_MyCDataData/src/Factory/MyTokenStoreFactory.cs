/*
 * Builds a new token store for each request and takes the connection name from the context string
 * the provider passes. Every store shares this factory's delegate.
 */
using System;

namespace MyCData.Data.Factory;

public sealed class MyTokenStoreFactory :
    System.Data.CData.REST.ITokenStoreFactory,
    System.Data.CData.OData.ITokenStoreFactory,
    System.Data.CData.Connect.ITokenStoreFactory
{
    private readonly Func<string, MyDatabase.Interface.Classe.ITokenWebService> _fonctionToken;

    public MyTokenStoreFactory(Func<string, MyDatabase.Interface.Classe.ITokenWebService> manager)
    {
        _fonctionToken = manager;
    }

    public Classe.MyTokenStore GetStore(string context)
    {
        if (context.StartsWith("profile://", StringComparison.Ordinal))
        {
            context = context.Substring(10);
        }

        return new Classe.MyTokenStore(context.Split("::")[0], _fonctionToken);
    }

    /// <summary>
    /// Calls made through these three provider interfaces skip the prefix handling and keep the
    /// text before the first ';', so "Ventes;a=b" gives "Ventes".
    /// </summary>
    System.Data.CData.REST.ITokenStore System.Data.CData.REST.ITokenStoreFactory.GetStore(string context) => new Classe.MyTokenStore(context.Split(';')[0], _fonctionToken);
    System.Data.CData.OData.ITokenStore System.Data.CData.OData.ITokenStoreFactory.GetStore(string context) => new Classe.MyTokenStore(context.Split(';')[0], _fonctionToken);
    System.Data.CData.Connect.ITokenStore System.Data.CData.Connect.ITokenStoreFactory.GetStore(string context) => new Classe.MyTokenStore(context.Split(';')[0], _fonctionToken);
}
