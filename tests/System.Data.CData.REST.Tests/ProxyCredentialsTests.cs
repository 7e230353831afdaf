using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A proxy's settings (src/ProxyCredentials.cs): a host matching an entry of the bypass list (with its wildcards) goes
// direct, without credentials no Basic header is sent, and automatic proxy detection is refused.
public class ProxyCredentialsTests
{
    [Fact]
    public void Un_hote_de_la_liste_d_exclusion_passe_en_direct()
    {
        string liste = "www.exemple.com; *.interne.org; 192.168.1.*";

        Assert.True(ProxyCredentials.IsBypassed(liste, "app.interne.org", 443, "https"));
        Assert.True(ProxyCredentials.IsBypassed(liste, "192.168.1.20", 80, "http"));
        Assert.False(ProxyCredentials.IsBypassed(liste, "10.0.0.1", 80, "http"));
    }

    [Fact]
    public void Sans_identifiants_aucun_en_tete_Basic_n_est_envoye()
    {
        Assert.Equal("", new ProxyCredentials("proxy.local", 3128).GetAuthorizationHeader());
    }

    [Fact]
    public void La_detection_automatique_est_refusee()
    {
        Assert.Contains("Automatic proxy detection", Assert.ThrowsAny<Exception>(() => new ProxyCredentials("proxy.local", 3128, "", "", 0, true)).Message);
    }
}
