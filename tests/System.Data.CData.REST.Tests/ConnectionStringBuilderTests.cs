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
}
