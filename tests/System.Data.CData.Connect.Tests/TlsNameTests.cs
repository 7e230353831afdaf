using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The host name checked against a server certificate's names (TlsUtilities): its common name, or its DNS and IP alternative names.
public class TlsNameTests
{
    [Fact]
    public void Le_nom_d_hote_correspond_au_nom_commun_generique_sans_tenir_compte_de_la_casse()
    {
        Assert.True(TlsUtilities.MatchesCommonName("CN=*.Example.com, O=Exemple", "API.example.COM"));
        Assert.False(TlsUtilities.MatchesCommonName("CN=*.example.com, O=Exemple", "example.org"));
    }

    [Fact]
    public void Le_nom_d_hote_correspond_a_un_nom_alternatif_dns_ou_ip()
    {
        Assert.True(TlsUtilities.MatchesDnsOrIp("DNS:db.example.com, IP:127.0.0.1", "127.0.0.1"));
        Assert.True(TlsUtilities.MatchesDnsOrIp("DNS:db.example.com, IP:127.0.0.1", "DB.example.com"));
        Assert.False(TlsUtilities.MatchesDnsOrIp("DNS:db.example.com", "autre.example.com"));
        Assert.False(TlsUtilities.MatchesDnsOrIp("", "db.example.com"));
    }
}
