using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// STR's last fraction digit, and the builder's "_persist_" keys read more than once.
public class StrRoundingAndPersistKeyTests
{
    [Fact]
    public void Str_arrondit_le_dernier_chiffre_de_la_fraction()
    {
        Assert.Equal("1.15", new StrFormatter().Format(new string[0], new[] { "1.15", "10", "2" }));
    }

    [Fact]
    public void Str_reporte_une_fraction_arrondie_a_un_dans_la_partie_entiere()
    {
        Assert.Equal("1.00", new StrFormatter().Format(new string[0], new[] { "0.999", "10", "2" }));
    }

    [Fact]
    public void Une_cle_persist_se_relit_sans_erreur()
    {
        var b = new RESTConnectionStringBuilder("URI=/tmp/ventes.json");

        Assert.Null(b["_persist_oauthaccesstoken"]);
        Assert.Null(b["_persist_oauthaccesstoken"]);
    }
}
