using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The JSON aggregate functions (JSON_SUM, JSON_COUNT) over a JSONPath, with or without an item range, and JSON_EXTRACT.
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
    public void JsonSum_sans_plage_additionne_les_elements_du_chemin()
    {
        Assert.Equal("16.5", Call(new JsonSumFormatter(), "{\"x\":[100],\"totaux\":[10,2.5,4]}", "$.totaux"));
    }

    [Fact]
    public void JsonCount_ne_compte_pas_les_elements_sans_valeur()
    {
        Assert.Equal("3", Call(new JsonCountFormatter(), Commandes, "$.commandes[x].total"));
    }

    [Fact]
    public void JsonExtract_donne_la_valeur_du_chemin()
    {
        // JSON_EXTRACT reads the document through the JSON reader's events (JsonParser).
        Assert.Equal("2.5", Call(new JsonExtractFormatter(), Commandes, "$.commandes[1].total"));
        Assert.Null(Call(new JsonExtractFormatter(), "{\"commandes\":", "$.commandes"));
    }

    [Fact]
    public void JsonSum_refuse_un_appel_sans_parametre()
    {
        var e = Assert.Throws<MIRORELException>(() => Call(new JsonSumFormatter()));
        Assert.Contains("at least one parameter", e.Message);
    }
}

// The extra information of a column or procedure kept as a JSON object (ExtraInfoParser): its name/value lines read
// back through the JSON reader's events, a malformed text refused.
public class ExtraInfoTests
{
    [Fact]
    public void Les_paires_nom_valeur_sont_relues_dans_l_ordre()
    {
        Assert.Equal(new[] { "format", "yyyy-MM-dd", "note", "a \"b\"" }, new ExtraInfoParser().ParseLines("{\"format\":\"yyyy-MM-dd\",\"note\":\"a \\\"b\\\"\"}"));
    }

    [Fact]
    public void Un_texte_mal_forme_est_refuse()
    {
        Assert.ThrowsAny<Exception>(() => new ExtraInfoParser().ParseLines("{\"format\":"));
    }
}

// The path keys of the JSON stream readers (JsonStreamCore): a user path in slash, dot or JSONPath form becomes one key.
public class JsonPathKeyTests
{
    [Fact]
    public void Un_chemin_jsonpath_devient_une_cle_sous_json()
    {
        Assert.Equal("/json/items[%]/id", JsonStreamCore.ToPathKey("$.items[*].id"));
        Assert.Equal(JsonStreamCore.ToPathKey("/json/items/id"), JsonStreamCore.ToPathKey("items.id"));
    }
}

// The JSON body writer of the requests (JsonPathWriter): values put at paths make one JSON text (strings escaped, a
// number's group separators dropped, booleans in lower case, missing array items as null); a path whose index is not
// a number is refused, and the next path starts again from the root.
public class JsonPathWriterTests
{
    [Fact]
    public void Les_valeurs_aux_chemins_font_un_texte_json()
    {
        JsonPathWriter ecrivain = new JsonPathWriter();
        ecrivain.SetKeepEmpty(false);
        ecrivain.AddPathWithType("/json/nom", "A \"b\"", JsonNodeKind<EmptyMarker>.F);
        ecrivain.AddPathWithType("/json/age", "1,234", JsonNodeKind<EmptyMarker>.iaj);
        ecrivain.AddPathWithType("/json/adresse/ville", "Lyon", JsonNodeKind<EmptyMarker>.F);
        ecrivain.AddPathWithType("/json/tags[1]", "y", JsonNodeKind<EmptyMarker>.F);
        ecrivain.AddPathWithType("/json/ok", "True", JsonNodeKind<EmptyMarker>.m);

        Assert.Equal("{\"nom\":\"A \\\"b\\\"\",\"age\":1234,\"adresse\":{\"ville\":\"Lyon\"},\"tags\":[null,\"y\"],\"ok\":true}", ecrivain.ToString());
    }

    [Fact]
    public void Un_index_qui_n_est_pas_un_nombre_est_refuse()
    {
        Assert.Throws<TimeParseException>(() => new JsonPathWriter().AddPathWithType("/json/tags[x]", "y", JsonNodeKind<EmptyMarker>.F));
    }

    [Fact]
    public void Le_chemin_qui_suit_un_chemin_refuse_part_de_la_racine()
    {
        JsonPathWriter ecrivain = new JsonPathWriter();
        Assert.Throws<TimeParseException>(() => ecrivain.AddPathWithType("/json/a/tags[x]", "y", JsonNodeKind<EmptyMarker>.F));
        ecrivain.AddPathWithType("/json/nom", "B", JsonNodeKind<EmptyMarker>.F);

        Assert.Equal("B", (string)Text.Json.Nodes.JsonNode.Parse(ecrivain.ToString())["nom"]);
    }
}
