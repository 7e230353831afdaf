using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The pool of data connections (ConnectionPool2 over PooledConnection): a connection takes the pool's connection
// string and context values, a released one is handed out again, and one found closed is replaced.
public class ConnectionPoolTests
{
    private static ConnectionPool2 Pool()
    {
        HeaderCollection valeurs = new HeaderCollection();
        valeurs.t("culture", "fr-FR");
        return new ConnectionPool2("REST", "Location=/tmp/schemas;Format=JSON", "", valeurs, new PoolOptions(0, 2, 60000, 0, 100, true, true), null);
    }

    [Fact]
    public void Une_connexion_rendue_au_pool_est_redonnee_avec_ses_proprietes()
    {
        ConnectionPool2 pool = Pool();
        PooledConnection premiere = pool.AcquireConnection();
        Assert.Equal("JSON", premiere.GetConnectionProperty("Format"));
        Assert.Equal("fr-FR", premiere.ContextValues.N("culture"));

        pool.ReleaseConnection(premiere);

        Assert.Same(premiere, pool.AcquireConnection());
    }

    [Fact]
    public void Une_connexion_fermee_pendant_son_attente_est_remplacee()
    {
        ConnectionPool2 pool = Pool();
        PooledConnection premiere = pool.AcquireConnection();
        pool.ReleaseConnection(premiere);
        premiere.nQm();

        PooledConnection seconde = pool.AcquireConnection();

        Assert.NotSame(premiere, seconde);
        Assert.True(seconde.H());
    }
}
