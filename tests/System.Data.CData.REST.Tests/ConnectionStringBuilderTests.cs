using Xunit;

namespace System.Data.CData.REST.Tests;

// The REST connection string as 043's RestConnector builds it: keywords read through the builder's typed properties.
public class ConnectionStringBuilderTests
{
    [Fact]
    public void Les_mots_cles_de_la_chaine_se_lisent_par_les_proprietes()
    {
        var b = new RESTConnectionStringBuilder("URI=/tmp/ventes.json;Format=JSON;Row Scan Depth=50");

        Assert.Equal("/tmp/ventes.json", b.URI);
        Assert.Equal("JSON", b.Format);
        Assert.Equal("50", b.RowScanDepth);
        Assert.Contains("uri=/tmp/ventes.json", b.ConnectionString);
    }

    [Fact]
    public void Une_propriete_non_donnee_garde_sa_valeur_par_defaut()
    {
        var b = new RESTConnectionStringBuilder("URI=/tmp/ventes.json");

        Assert.Equal("Document", b.DataModel);
    }

    [Fact]
    public void Un_mot_cle_inconnu_est_refuse()
    {
        Assert.Throws<ArgumentException>(() => new RESTConnectionStringBuilder("NePasConnaitre=1"));
    }

    // The settings of a hub platform (CDataApp=cloudhub, as the builder reads it): the keywords the hub's store holds
    // (ConnectionSettings5) keep its defaults, the others go to the standard store. (The builder itself refuses a
    // CDataApp pair, as 088's does, so the test asks SettingsBase.H as the builder does.)
    [Fact]
    public void Une_plateforme_hub_lit_ses_propres_reglages_puis_les_reglages_standard()
    {
        OAuthClient.SettingsBase hub = OAuthClient.SettingsBase.H("cloudhub");

        Assert.Equal("PEMKEY_BLOB", hub.gX); // OAuth JWT Cert Type
        Assert.Equal("USER", OAuthClient.SettingsBase.H("ado").gX);
        Assert.True(hub.hX("logfile", "/tmp/journal.log"));
        Assert.Equal("/tmp/journal.log", hub.gf); // Logfile
        Assert.Equal("OAuth JWT Cert Type", hub.nwI("OAuthJWTCertType"));
    }
}
