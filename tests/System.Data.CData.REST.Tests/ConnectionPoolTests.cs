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

    [Fact]
    public void Sans_delai_d_attente_une_place_liberee_par_une_connexion_fermee_sert_a_qui_attend()
    {
        ConnectionPool2 pool = new ConnectionPool2("REST", "Location=/tmp/schemas;Format=JSON", "", new HeaderCollection(), new PoolOptions(0, 1, 60000, 0, 0, true, false), null);
        PooledConnection premiere = pool.AcquireConnection();
        Threading.Tasks.Task<PooledConnection> attente = Threading.Tasks.Task.Run(() => pool.AcquireConnection());
        Threading.Thread.Sleep(200);

        premiere.nQm();
        pool.ReleaseConnection(premiere);

        Assert.True(attente.Wait(TimeSpan.FromSeconds(10)));
        Assert.NotSame(premiere, attente.Result);
    }
}

// The driver's registry of pools (ConnectionPool): without UseConnectionPooling each acquire makes a connection of its
// own from the connection string (not from the pool key, which hashes the extra properties onto it); with it, a connection given back is handed out again until its pool is cleared.
public class ConnectionPoolRegistryTests
{
    [Fact]
    public void Sans_pool_chaque_connexion_est_neuve_et_ouverte()
    {
        string cs = "Location=/tmp/rest2-pool-a;Format=JSON";
        HeaderCollection proprietes = new HeaderCollection();
        proprietes.t("culture", "fr-FR");
        PooledConnection premiere = (PooledConnection)ConnectionPool.GetInstance().Acquire("REST", cs, proprietes);
        Assert.True(premiere.H());
        Assert.Equal("JSON", premiere.GetConnectionProperty("Format"));
        ConnectionPool.GetInstance().ReleaseConn(premiere);

        Assert.NotSame(premiere, ConnectionPool.GetInstance().Acquire("REST", cs));
        Assert.Null(ConnectionPool.GetInstance().FindPool(cs));
    }

    [Fact]
    public void Avec_pool_la_connexion_rendue_est_redonnee_jusqu_au_vidage()
    {
        string cs = "Location=/tmp/rest2-pool-b;UseConnectionPooling=true";
        ConnectionPool registre = ConnectionPool.GetInstance();
        PooledConnection premiere = (PooledConnection)registre.Acquire("REST", cs);
        registre.ReleaseConn(premiere);

        Assert.Same(premiere, registre.Acquire("REST", cs));
        Assert.NotNull(registre.FindPool(cs));

        registre.ClearPool(cs);
        Assert.Null(registre.FindPool(cs));
    }
}
