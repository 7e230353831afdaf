using System.Collections.Generic;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The application's token store, as the driver reaches it: by the names of its methods.
public class TokenStoreTests
{
    public sealed class Magasin
    {
        public readonly Dictionary<string, string> Jetons = new Dictionary<string, string>();
        public string ReadToken(string cle) { return Jetons.TryGetValue(cle, out var v) ? v : null; }
        public void WriteToken(string cle, string valeur) { Jetons[cle] = valeur; }
        public void AcquireLock(string cle, int delai) { }
        public void ReleaseLock(string cle) { }
    }

    public sealed class Fabrique
    {
        public readonly Magasin Magasin = new Magasin();
        public object GetStore(string nom) { return nom == "oauth" ? Magasin : null; }
    }

    [Fact]
    public void LeJetonEcritSeRelitParLeMagasinDeLApplication()
    {
        var fabrique = new Fabrique();
        IPropertyStore store = new TokenStoreFactory(fabrique).GetTokenStore("oauth");

        store.SetProperty("refresh", "r-1");

        Assert.Equal("r-1", fabrique.Magasin.Jetons["refresh"]);
        Assert.Equal("r-1", store.GetProperty("refresh"));
    }

    [Fact]
    public void UnMagasinAbsentEstRefuse()
    {
        var ex = Assert.Throws<ArgumentException>(() => new TokenStoreFactory(new Fabrique()).GetTokenStore("autre"));
        Assert.Contains("cannot return null token store", ex.Message);
    }
}
