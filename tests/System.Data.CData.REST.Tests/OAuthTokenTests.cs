using System.Net;
using System.Text;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// An OAuth 2.0 token request of the driver's sign-in code (OAuthSignatureBuilder over the OAuth client and the HTTP
// chain), answered by a loopback HttpListener that stands for the token endpoint.
public class OAuthTokenTests
{
    private static (HttpListener, string, Task<string>) Point(int statut, string reponse)
    {
        HttpListener ecoute = Ecoute.Ouvrir("/", out string url);
        var corps = Task.Run(() =>
        {
            var contexte = ecoute.GetContext();
            string recu;
            using (var lecteur = new IO.StreamReader(contexte.Request.InputStream)) recu = lecteur.ReadToEnd();
            byte[] octets = Encoding.UTF8.GetBytes(reponse);
            contexte.Response.StatusCode = statut;
            contexte.Response.ContentType = "application/json";
            contexte.Response.OutputStream.Write(octets, 0, octets.Length);
            contexte.Response.Close();
            return recu;
        });
        return (ecoute, url, corps);
    }

    private static OAuthSettings Reglages(string url)
    {
        var reglages = new OAuthSettings();
        reglages.Version("2.0");
        reglages.GrantType("CLIENT");
        reglages.ClientId("appli");
        reglages.ClientSecret("secret");
        reglages.AccessTokenUrl(url + "jeton");
        reglages.Transport(new HttpRequestSettings());
        return reglages;
    }

    [Fact]
    public void Les_identifiants_du_client_donnent_le_jeton_et_sa_duree()
    {
        var (ecoute, url, corps) = Point(200, "{\"access_token\":\"abc123\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
        using (ecoute)
        {
            var reglages = Reglages(url);

            OAuthSignatureBuilder.GetAccessToken(reglages, null, true);

            Assert.Equal("abc123", reglages.Token());
            Assert.Equal(3600, reglages.SelectedIndex());
            Assert.Equal("grant_type=client_credentials&client_id=appli&client_secret=secret", corps.Result);
            Assert.Equal("Bearer abc123", OAuthSignatureBuilder.W(reglages, "GET", url + "ressource"));
        }
    }

    [Fact]
    public void Un_refus_du_point_de_jeton_donne_son_erreur()
    {
        var (ecoute, url, corps) = Point(401, "{\"error\":\"invalid_client\",\"error_description\":\"Client inconnu\"}");
        using (ecoute)
        {
            var erreur = Assert.ThrowsAny<MIRORELException>(() => OAuthSignatureBuilder.GetAccessToken(Reglages(url), null, true));

            Assert.Contains("Client inconnu", erreur.Message);
        }
    }
}
