using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The paging of a REST script (ResponsePager of ResponsePager.cs), the JSON body edits it rests on (JsonBodyEditor), through the first commit's code on items made here.
public class PagingBodyTests
{
    [Fact]
    public void Un_decalage_par_page_passe_son_parametre_et_annonce_la_page_suivante_apres_une_page_pleine()
    {
        MIRORELItem script = ItemFactory.CreateEmptyItem();
        script.SetAttr("pageoffsetparam", "decalage");
        script.SetAttr("pagesize", "2");
        var pager = new ResponsePager(script, 0, 0);

        MIRORELItem requete = ItemFactory.CreateEmptyItem();
        pager.ApplyNextPageInput(requete);
        Assert.Equal("decalage", requete.GetAttr("paramname"));
        Assert.Equal("0", requete.GetAttr("paramvalue"));

        MIRORELItem ligne = ItemFactory.CreateEmptyItem();
        pager.AdvanceOffset(ligne);
        Assert.True(string.IsNullOrEmpty(ligne.GetAttr("rows@next")));
        pager.AdvanceOffset(ligne);
        Assert.Equal("2", ligne.GetAttr("rows@next"));
        Assert.True(pager.HasNextPage(ligne));
    }

    [Fact]
    public void Un_decalage_sans_taille_de_page_est_refuse()
    {
        MIRORELItem script = ItemFactory.CreateEmptyItem();
        script.SetAttr("pageoffsetparam", "decalage");

        var erreur = Assert.Throws<MIRORELException>(() => new ResponsePager(script, 0, 0));

        Assert.Contains("pagesize must be set", erreur.Message);
    }

    [Fact]
    public void Un_jeton_de_page_dans_le_corps_json_s_ajoute_aux_membres_deja_la()
    {
        MIRORELItem requete = ItemFactory.CreateEmptyItem();
        requete.SetAttr("ContentType", "application/json");
        requete.SetAttr("data", "{\"filtre\":\"actif\"}");

        JsonBodyEditor.SetJsonValue(requete, "/json/jeton", "abc", JsonNodeKind<EmptyMarker>.F);

        var corps = Text.Json.Nodes.JsonNode.Parse(requete.GetAttr("data"));
        Assert.Equal("actif", (string)corps["filtre"]);
        Assert.Equal("abc", (string)corps["jeton"]);
    }

    [Fact]
    public void Un_element_de_tableau_change_garde_le_membre_voisin_dont_le_nom_commence_le_sien()
    {
        MIRORELItem requete = ItemFactory.CreateEmptyItem();
        requete.SetAttr("ContentType", "application/json");
        requete.SetAttr("data", "{\"page\":{\"id\":7,\"ids\":[1,2]}}");

        JsonBodyEditor.SetJsonValue(requete, "/json/page/ids[1]", "3", JsonNodeKind<EmptyMarker>.F);

        var page = Text.Json.Nodes.JsonNode.Parse(requete.GetAttr("data"))["page"];
        Assert.Equal(7, (int)page["id"]);
        Assert.Equal(1, (int)page["ids"][0]);
        Assert.Equal("3", (string)page["ids"][1]);
    }

    [Fact]
    public void Un_corps_qui_n_est_pas_json_ne_se_modifie_pas()
    {
        MIRORELItem requete = ItemFactory.CreateEmptyItem();
        requete.SetAttr("ContentType", "application/xml");
        requete.SetAttr("data", "<a/>");

        Assert.Throws<MIRORELException>(() => JsonBodyEditor.SetJsonValue(requete, "/json/jeton", "abc", JsonNodeKind<EmptyMarker>.F));
    }
}

// The JSON body that the Box operations build from paths (XPathTreeBuilder over JsonValueType).
public class JsonTreeBodyTests
{
    [Fact]
    public void Des_chemins_font_un_objet_json_avec_ses_objets_imbriques()
    {
        var corps = new XPathTreeBuilder();
        corps.AddPath("/json/parent/id", "42", JsonValueType.v);
        corps.AddPath("/json/name", "Copie \"2\"", JsonValueType.v);

        var json = Text.Json.Nodes.JsonNode.Parse(corps.ToString());

        Assert.Equal("42", (string)json["parent"]["id"]);
        Assert.Equal("Copie \"2\"", (string)json["name"]);
    }

    [Fact]
    public void Apres_un_chemin_refuse_le_chemin_suivant_repart_de_la_racine()
    {
        var corps = new XPathTreeBuilder();
        corps.AddPath("/json/a/x", "1", JsonValueType.v);
        Assert.Throws<TimeParseException>(() => corps.AddPath("/json/a[2]/y", "2", JsonValueType.v));
        corps.AddPath("/json/b", "3", JsonValueType.v);

        var json = Text.Json.Nodes.JsonNode.Parse(corps.ToString());

        Assert.Equal("3", (string)json["b"]);
    }
}
