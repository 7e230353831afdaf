using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// A connection's properties as the scripts read them (src/ConnectionPropertyProvider.cs): a property by name, the
// connection's hash code, the default location (its Location, else the cache file's folder); only names starting
// with "_" are set, and "_hashcode" is not.
public class ConnectionPropertyProviderTests
{
    [Fact]
    public void Les_valeurs_speciales_de_la_connexion_se_lisent()
    {
        PooledConnection connexion = new PooledConnection("proprietes");
        connexion.SS("Catalog=CSV;Location=" + IO.Path.GetTempPath());
        ConnectionPropertyProvider proprietes = new ConnectionPropertyProvider(connexion);

        Assert.Equal("CSV", proprietes.GetPropertyValues("Catalog")[0]);
        Assert.Equal(connexion.GetHashCode().ToString(), proprietes.GetPropertyValues("_hashcode")[0]);
        Assert.Equal(IO.Path.GetTempPath(), proprietes.GetPropertyValues("_defaultlocation")[0]);
    }

    [Fact]
    public void Seuls_les_noms_soulignes_se_changent()
    {
        ConnectionPropertyProvider proprietes = new ConnectionPropertyProvider(new PooledConnection("proprietes"));

        Assert.Equal("v", proprietes.SetPropertyValue("_marque", "v"));
        Assert.Null(proprietes.SetPropertyValue("Catalog", "v"));
        Assert.Null(proprietes.SetPropertyValue("_hashcode", "1"));
    }

    // Une propriété soulignée changée se relit (IConnection.q(name, text) pose la propriété de la connexion).
    [Fact]
    public void Une_propriete_changee_se_relit()
    {
        ConnectionPropertyProvider proprietes = new ConnectionPropertyProvider(new PooledConnection("proprietes"));

        proprietes.SetPropertyValue("_marque", "v");

        Assert.Equal("v", proprietes.GetPropertyValues("_marque")[0]);
    }
}
