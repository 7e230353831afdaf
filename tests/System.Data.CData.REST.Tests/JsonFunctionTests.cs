using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The JSON aggregate functions (JSON_SUM, JSON_COUNT) over a JSONPath with an item range.
public class JsonFunctionTests
{
    private const string Commandes = "{\"commandes\":[{\"total\":10},{\"total\":2.5},{\"remise\":1},{\"total\":4}]}";

    private static string Call(MIRORELFormatter f, params string[] args)
    {
        return f.Format(new string[0], args);
    }

    [Fact]
    public void JsonSum_additionne_les_elements_de_la_plage()
    {
        // Relative path: items are counted from 0, so [1..3] takes the second to the fourth.
        Assert.Equal("6.5", Call(new JsonSumFormatter(), Commandes, "$.commandes[1..3].total"));
    }

    [Fact]
    public void JsonCount_ne_compte_pas_les_elements_sans_valeur()
    {
        Assert.Equal("3", Call(new JsonCountFormatter(), Commandes, "$.commandes[x].total"));
    }

    [Fact]
    public void JsonSum_refuse_un_appel_sans_parametre()
    {
        var e = Assert.Throws<MIRORELException>(() => Call(new JsonSumFormatter()));
        Assert.Contains("at least one parameter", e.Message);
    }
}
