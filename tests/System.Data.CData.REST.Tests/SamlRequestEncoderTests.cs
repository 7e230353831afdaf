using System.IO;
using System.IO.Compression;
using System.Text;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// DataEncoder2 as CrowdAuthenticator uses it: a SAML AuthnRequest DEFLATE-compressed (HTTP-Redirect binding) before base64.
public class SamlRequestEncoderTests
{
    [Fact]
    public void La_requete_saml_se_decompresse_en_deflate_brut()
    {
        string requete = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" Version=\"2.0\">é</samlp:AuthnRequest>";
        var encodeur = new DataEncoder2();
        encodeur.SetBlockSize(0);
        encodeur.WriteText(requete);
        encodeur.Finish();
        byte[] octets = encodeur.GetBytes();

        using var entree = new DeflateStream(new MemoryStream(octets), CompressionMode.Decompress);
        using var lecteur = new StreamReader(entree, Encoding.UTF8);
        Assert.Equal(requete, lecteur.ReadToEnd());
    }
}
