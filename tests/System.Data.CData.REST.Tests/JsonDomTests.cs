using System.Collections.Generic;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The JSON document of the json DOM operations (JsonHandles of src/Dev.cs over JsonSource): a value by its path, the items of an array and
// the members of an object as nodes, a missing path giving nothing.
public class JsonDomTests
{
    private static JsonSource Document()
    {
        JsonSource document = new JsonSource(null);
        document.u(true);
        document.E("{\"client\":{\"nom\":\"Dupont\",\"age\":42},\"commandes\":[{\"id\":1},{\"id\":2},{\"id\":3}]}");
        document.x();
        document.P();
        return document;
    }

    [Fact]
    public void Une_valeur_se_lit_par_son_chemin_et_la_selection_est_gardee()
    {
        JsonSource document = Document();
        Assert.Equal("Dupont", JsonHandles.ReadValue(document, "/json/client/nom"));
        Assert.Equal("1", JsonHandles.ReadValue(document, "/json/commandes/[1]/id"));
        Assert.Null(JsonHandles.ReadValue(document, "/json/client/ville"));
        Assert.Equal("/json", document.dC());
    }

    [Fact]
    public void Les_elements_d_un_tableau_et_les_membres_d_un_objet_se_listent()
    {
        JsonSource document = Document();

        ItemQueue<JsonElement> commandes = JsonHandles.ReadNodes(document, "/json/commandes/");
        ItemQueue<JsonElement> client = JsonHandles.ReadNodes(document, "/json/client/");

        Assert.Equal(3, commandes.Size());
        Assert.Equal("[2]", commandes.P(1).GetName());
        Assert.Equal(new[] { "nom", "age" }, new[] { client.P(0).GetName(), client.P(1).GetName() });
        Assert.Equal("/json/client/age", client.P(1).GetPath());
    }

    [Fact]
    public void Un_texte_qui_n_est_pas_du_json_est_refuse()
    {
        JsonSource document = new JsonSource(null);
        document.u(true);
        document.E("{\"a\":1,}");
        Assert.ThrowsAny<MelmeTro.MIRORELException>(() => document.x());
    }
}
