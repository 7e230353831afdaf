using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The Azure sign-in operations of the driver: a managed identity token of App Service (ManagedIdentityTokenOperation over
// the HTTP chain, its endpoint named by MSI_ENDPOINT and answered here by a loopback HttpListener) and the x5t thumbprint
// of a JWT certificate (AzureAuthBase.BuildJwtCertificate over RsaSigner); the shared key of a storage request
// (AzureStorageRequest.CreateRequest).
[Collection("Variables d'environnement")]
public class AzureTokenTests
{
    private sealed class Sortie : ICompilable
    {
        public readonly List<Item> Lignes = new();

        public void fz(ExecutionContext2 contexte, Item ligne) { Lignes.Add(Item.Duplicate(ligne, true)); }
    }

    [Fact]
    public void L_identite_geree_d_App_Service_rend_le_jeton_et_le_garde_sur_la_connexion()
    {
        HttpListener ecoute = Ecoute.Ouvrir("/", out string url);
        string secretRecu = null, requeteRecue = null;
        var reponse = Task.Run(() =>
        {
            var contexte = ecoute.GetContext();
            secretRecu = contexte.Request.Headers["Secret"];
            requeteRecue = contexte.Request.Url.Query;
            byte[] octets = Encoding.UTF8.GetBytes("{\"access_token\":\"jeton-42\",\"expires_on\":\"12/14/30 10:00:00 +00:00\",\"token_type\":\"Bearer\"}");
            contexte.Response.ContentType = "application/json";
            contexte.Response.OutputStream.Write(octets, 0, octets.Length);
            contexte.Response.Close();
        });
        Environment.SetEnvironmentVariable("MSI_ENDPOINT", url + "msi/token");
        Environment.SetEnvironmentVariable("MSI_SECRET", "s3cret");
        try
        {
            using RESTConnection connexion = new RESTConnection("URI=/tmp/rest-azure.json;Format=JSON");
            connexion.DataConnection.SetConnectionProperty("oauthclientid", "appli");
            var entree = new Item("_input");
            entree.SetAttribute("Resource", "https://vault.azure.net");
            var sortie = new Sortie();
            var contexte = new ScriptContext(new ExecutionContext2(sortie, entree));
            contexte.SetObject("connection", connexion.DataConnection);

            new ManagedIdentityTokenOperation().Exec(contexte);
            reponse.Wait(5000);

            Assert.Equal("s3cret", secretRecu);
            Assert.Contains("api-version=2017-09-01", requeteRecue);
            Assert.Contains("clientid=appli", requeteRecue);
            Assert.Equal("jeton-42", Assert.Single(sortie.Lignes).GetValue("OAuthAccessToken"));
            Assert.Equal("jeton-42", connexion.DataConnection.GetConnectionProperty("_persist_oauthaccesstoken"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("MSI_ENDPOINT", null);
            Environment.SetEnvironmentVariable("MSI_SECRET", null);
            ecoute.Close();
        }
    }

    [Fact]
    public void Le_certificat_JWT_donne_l_empreinte_x5t()
    {
        using var cle = Security.Cryptography.RSA.Create(2048);
        var demande = new Security.Cryptography.X509Certificates.CertificateRequest("CN=appli", cle, Security.Cryptography.HashAlgorithmName.SHA256, Security.Cryptography.RSASignaturePadding.Pkcs1);
        using var certificat = demande.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        string pem = certificat.ExportCertificatePem();
        using RESTConnection connexion = new RESTConnection("URI=/tmp/rest-azure.json;Format=JSON");
        connexion.DataConnection.SetConnectionProperty("OAuthJWTCertType", "7");
        connexion.DataConnection.SetConnectionProperty("oauthjwtcert", pem);

        string x5t = AzureAuthBase.BuildJwtCertificate(connexion.DataConnection);

        Assert.Equal(Convert.ToBase64String(certificat.GetCertHash()).TrimEnd('=').Replace('+', '-').Replace('/', '_'), x5t);
    }

    [Fact]
    public void Une_requete_a_cle_d_acces_sans_corps_signe_une_longueur_vide()
    {
        using RESTConnection connexion = new RESTConnection("URI=/tmp/rest-azure.json;Format=JSON");
        connexion.DataConnection.SetConnectionProperty("authscheme", "AccessKey");
        MIRORELItem item = ItemFactory.CreateEmptyItem();
        item.SetAttr("AccessKey", Convert.ToBase64String(new byte[32]));
        HeaderCollection entetes = new HeaderCollection();
        entetes.t("x-ms-date", "Mon, 05 Mar 2018 10:00:00 GMT");
        string url = "https://compte.dfs.core.windows.net/fs/dossier?resource=directory";

        HttpRequestSettings requete = AzureStorageRequest.CreateRequest(connexion.DataConnection, item, url, "compte", "PUT", entetes, 0);

        Assert.Equal(AzureStorageRequest.ComputeSharedKey(item.GetAttr("AccessKey"), "compte", url, "PUT", "", "", entetes), requete.GetAuthorization());
    }
}
