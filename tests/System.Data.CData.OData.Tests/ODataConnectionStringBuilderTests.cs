using System;
using System.Data.CData.OData;
using Xunit;

namespace System.Data.CData.OData.Tests;

public class ODataConnectionStringBuilderTests
{
    [Fact]
    public void LitLesReglagesDeLaChaineDeConnexion()
    {
        var b = new ODataConnectionStringBuilder("URL='http://127.0.0.1:5000/odata';Auth Scheme=Basic;User=anne;Pool Wait Time=30");

        Assert.Equal("http://127.0.0.1:5000/odata", b.URL);
        Assert.Equal("Basic", b.AuthScheme);
        Assert.Equal("anne", b.User);
        Assert.Equal(30, b.PoolWaitTime);
    }

    [Fact]
    public void LesProprietesTypeesSontReecritesDansLaChaine()
    {
        var b = new ODataConnectionStringBuilder();
        b.URL = "http://127.0.0.1:5000/odata;x";
        b.ODataVersion = "4.0";

        var relu = new ODataConnectionStringBuilder(b.ConnectionString);

        Assert.Equal("http://127.0.0.1:5000/odata;x", relu.URL);
        Assert.Equal("4.0", relu.ODataVersion);
    }

    [Fact]
    public void UnMotCleInconnuEstRefuse()
    {
        Assert.Throws<ArgumentException>(() => new ODataConnectionStringBuilder("URL=http://127.0.0.1;Inconnu=1"));
    }
}
