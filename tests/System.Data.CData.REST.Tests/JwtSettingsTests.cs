using System.Collections.Generic;
using System.Reflection;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The JWT app settings of the OAuth JWT flow (OAuthJwtSettingsReader): read from a JSON file (or given as text), each
// field taken from its path, a missing field named in the error.
public class JwtSettingsTests
{
    private const string Reglages = "{\"boxAppSettings\":{\"clientID\":\"id1\",\"clientSecret\":\"s\\\"ecret\",\"appAuth\":{\"publicKeyID\":\"k1\",\"privateKey\":\"-----BEGIN\\nKEY\",\"passphrase\":\"p\"}},\"enterpriseID\":\"42\"}";

    private static MIRORELContext Contexte(string isBlob)
    {
        MIRORELContext contexte = DispatchProxy.Create<MIRORELContext, FileWriteTests.Appels>();
        if (isBlob != null) { ((FileWriteTests.Appels)(object)contexte).Entrees["is_blob"] = isBlob; }
        return contexte;
    }

    [Fact]
    public void Les_reglages_se_lisent_d_un_fichier_json()
    {
        string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "rest-jwt-" + Guid.NewGuid().ToString("N") + ".json");
        IO.File.WriteAllText(fichier, Reglages);
        try
        {
            VariableDictionary<string, string> reglages = new OAuthJwtSettingsReader(Contexte(null), fichier).ReadSettings();
            Assert.Equal("id1", reglages.N("clientId"));
            Assert.Equal("s\"ecret", reglages.N("clientSecret"));
            Assert.Equal("-----BEGIN\nKEY", reglages.N("privateKey"));
            Assert.Equal("42", reglages.N("enterpriseId"));
        }
        finally
        {
            IO.File.Delete(fichier);
        }
    }

    [Fact]
    public void Un_champ_absent_est_nomme_dans_l_erreur()
    {
        MIRORELException erreur = Assert.ThrowsAny<MIRORELException>(() =>
            new OAuthJwtSettingsReader(Contexte("true"), "{\"boxAppSettings\":{\"clientID\":\"id1\"}}").ReadSettings());
        Assert.Contains("clientSecret", erreur.Message);
    }
}
