using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The JSON value that a flattened JSON reader rebuilds for one level of its node stack (NodeFrame).
public class JsonFrameTests
{
    [Fact]
    public void Un_objet_garde_ses_paires_et_ses_tableaux()
    {
        var cadre = new NodeFrame("commande", true, true);
        cadre.OpenObject("commande");
        cadre.AddPair("id", "7");
        cadre.OpenArray("lignes");
        cadre.StepBack();
        cadre.AddPair("client", "Dupont \"fils\"");

        Assert.Equal("{\"id\":\"7\",\"lignes\":[],\"client\":\"Dupont \\\"fils\\\"\"}", cadre.ToString());
    }

    [Fact]
    public void Un_objet_vide_est_omis_quand_on_le_demande()
    {
        var omis = new NodeFrame("vide", true, true);
        omis.OpenObject("vide");
        var garde = new NodeFrame("vide", true, false);
        garde.OpenObject("vide");

        Assert.Equal("", omis.ToString());
        Assert.Equal("{}", garde.ToString());
    }
}
