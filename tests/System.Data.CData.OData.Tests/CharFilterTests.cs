using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The identifier pattern that column names are filtered by.
public class CharFilterTests
{
    [Fact]
    public void UnMotifSansLongueurMaximaleGardeToutLeNom()
    {
        Assert.Equal("Prix_HT", new CharFilter("[A-Za-z_]").Filter("Prix HT"));
    }
}
