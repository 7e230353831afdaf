using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// JSON_EXTRACT (JsonExtractFunction2): the JSON reader's events build its tree, which the JSONPath walks.
public class JsonExtractTests
{
    private static string Extract(string json, string path)
    {
        return new JsonExtractFunction2().Invoke(new[] { json, path });
    }

    [Fact]
    public void Json_extract_donne_la_valeur_du_chemin()
    {
        const string json = "{\"a\":{\"b\":[1,2],\"n\":\"x\\\"y\"},\"c\":[{\"d\":3},{\"d\":4}]}";
        Assert.Equal("x\"y", Extract(json, "$.a.n"));
        Assert.Equal("1,2", Extract(json, "$.a.b"));
        Assert.Equal("2", Extract(json, "$.a.b[1]"));
        Assert.Equal("3,4", Extract(json, "$.c.d"));
        Assert.Equal("{\"d\":4}", Extract(json, "$.c[last()]"));
    }

    [Fact]
    public void Json_extract_sans_noeud_ou_sans_json()
    {
        Assert.Null(Extract("{\"a\":1}", "$.b"));
        Assert.Null(new JsonExtractFunction2().Invoke(new string[] { null, "$.a" }));
        Assert.Throws<ProviderException>(() => new JsonExtractFunction2().Invoke(new[] { "{}" }));
    }

    [Fact]
    public void Json_extract_refuse_un_texte_qui_n_est_pas_du_json_et_ignore_un_index_invalide()
    {
        Assert.Throws<CngException>(() => Extract("{\"a\":", "$.a"));
        Assert.Null(Extract("{\"a\":[1,2]}", "$.a[5]"));
    }

    [Fact]
    public void Json_max_sur_un_navigateur_lit_les_nombres_et_saute_le_reste()
    {
        JsonNavigator navigator = new JsonNavigator();
        navigator.G("{\"a\":[{\"v\":1},{\"v\":\"x\"},{\"v\":-4.5},{\"v\":3}]}");
        Assert.Equal(3.0, new JsonMaxFunction().Evaluate(null, new object[] { navigator, "$.a[x].v" }));
    }
}
