using System.Collections.Generic;
using System.Linq;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The JSONROWS reader (JsonStreamRow over the JSON reader's events): the names of a column vector name the values of
// each row vector; a reader without a row element or column names is refused.
public class JsonRowsTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();

        public void FireItem(MIRORELItem item)
        {
            Dictionary<string, string> valeurs = new Dictionary<string, string>();
            foreach (string nom in item.ListAttrs())
            {
                valeurs[nom] = item.GetAttr(nom);
            }
            Items.Add(valeurs);
        }
    }

    private static ScriptContext Contexte(Recueil recueil)
    {
        return (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
    }

    [Fact]
    public void Les_noms_des_colonnes_nomment_les_valeurs_de_chaque_ligne()
    {
        Recueil recueil = new Recueil();
        JsonStreamRow lecteur = new JsonStreamRow(Contexte(recueil));
        lecteur.SetRowElement("/json/columns");
        lecteur.SetColumnNameVector("/json/columns/name");
        lecteur.SetColumnRepeatElement("/json/rows/%");
        lecteur.SetValuePath("/json/rows");
        lecteur.Initialize();

        lecteur.ParseText("{\"columns\":[{\"name\":\"id\"},{\"name\":\"nom\"}],\"rows\":[[1,\"A\"],[2,\"B \\\"b\\\"\"]]}");

        List<Dictionary<string, string>> lignes = recueil.Items.Where(i => i.ContainsKey("id")).ToList();
        Assert.Equal(new[] { "1", "2" }, lignes.Select(l => l["id"]));
        Assert.Equal(new[] { "A", "B \"b\"" }, lignes.Select(l => l["nom"]));
    }

    [Fact]
    public void Un_lecteur_sans_colonnes_est_refuse()
    {
        JsonStreamRow lecteur = new JsonStreamRow(Contexte(new Recueil()));

        Assert.Throws<MIRORELException>(() => lecteur.Initialize());
    }
}

// The JSON stream reader (JsonStream, src/JsonStream.cs, over the JSON reader's events): one item per element of the
// repeated path, with its members as attributes, a string's escapes undone, an array member as several values.
public class JsonStreamTests
{
    private sealed class Recueil : IContextReceiver
    {
        public readonly List<Dictionary<string, List<string>>> Items = new List<Dictionary<string, List<string>>>();

        public void SinkContext(MIRORELContext contexte)
        {
            MIRORELItem sortie = contexte.GetOutputItem();
            Dictionary<string, List<string>> valeurs = new Dictionary<string, List<string>>();
            foreach (string nom in sortie.ListAttrs())
            {
                valeurs[nom] = Enumerable.Range(0, sortie.GetAttrCount(nom)).Select(i => sortie.GetAttr(nom, i)).ToList();
            }
            Items.Add(valeurs);
        }
    }

    [Fact]
    public void Chaque_element_repete_donne_un_item()
    {
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(null), null, null, null, 8);
        JsonStream lecteur = new JsonStream(contexte);
        Recueil recueil = new Recueil();
        lecteur.SetItemSink(recueil);

        lecteur.ParseWithPath("{\"meta\":{\"n\":2},\"items\":[{\"id\":1,\"nom\":\"A\",\"tags\":[\"x\",\"y\"]},{\"id\":2,\"nom\":\"B \\\"b\\\"\"}]}", "/json/items");

        Assert.Equal(new[] { "1", "2" }, recueil.Items.Select(i => i["id"][0]));
        Assert.Equal(new[] { "A", "B \"b\"" }, recueil.Items.Select(i => i["nom"][0]));
        Assert.Equal(new[] { "x", "y" }, recueil.Items[0]["tags"]);
    }

    [Fact]
    public void Une_carte_des_noms_sans_carte_des_valeurs_nomme_les_membres_sous_un_chemin_joker()
    {
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(null), null, null, null, 8);
        JsonStream lecteur = new JsonStream(contexte);
        Recueil recueil = new Recueil();
        lecteur.SetItemSink(recueil);
        HeaderCollection noms = new HeaderCollection();
        noms.Put("/json/data/%/%", "cle");
        lecteur.SetElementNameMap(noms);

        lecteur.ParseWithPath("{\"data\":{\"a\":{\"prix\":1},\"b\":{\"poids\":2}}}", "/json/data/%");

        Assert.Equal(new[] { "prix", "poids" }, recueil.Items.Select(i => i["cle"][0]));
    }

    [Fact]
    public void Le_lecteur_aplati_donne_une_colonne_par_membre_d_un_objet_imbrique()
    {
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(null), null, null, null, 8);
        JsonStreamFlatten lecteur = new JsonStreamFlatten(contexte);
        Recueil recueil = new Recueil();
        lecteur.SetItemSink(recueil);

        lecteur.ParseWithPath("{\"items\":[{\"id\":1,\"adresse\":{\"ville\":\"Lyon\",\"cp\":\"69001\"}},{\"id\":2}]}", "/json/items");

        Assert.Equal(new[] { "1", "2" }, recueil.Items.Select(i => i["id"][0]));
        Assert.Equal(new[] { "Lyon" }, recueil.Items[0]["adresse.ville"]);
        Assert.Equal(new[] { "69001" }, recueil.Items[0]["adresse.cp"]);
    }

    [Fact]
    public void Deux_tables_parentes_de_meme_nom_prennent_le_nom_de_leur_parent()
    {
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(null), null, null, null, 8);
        DocumentFlattener lecteur = new DocumentFlattener(contexte);
        lecteur.SetItemSink(new Recueil());
        lecteur.SetStructure("FLATTENEDDOCUMENTS");
        lecteur.SetPageMarker("PARENTTABLES");
        ItemList<string> chemins = new ItemList<string>();
        chemins.Add("/json/a/b");
        chemins.Add("/json/c/b");

        lecteur.ParseWithPaths("{\"a\":{\"b\":[{\"v\":1}]},\"c\":{\"b\":[{\"v\":2}]}}", chemins);

        // ResolveUniqueKey's comment: the old holder "b:" is renamed with one more parent step, "a:b:".
        Assert.Equal("a:b:", lecteur.GetPathMap().N("b:"));
    }
}

// The JSON item parser (JsonItemParser over the JSON reader's events): one item per element of the repeated path, a
// nested object's members as "adresse_ville", an array of values as several values of one attribute.
public class JsonItemParserTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, List<string>>> Items = new List<Dictionary<string, List<string>>>();

        // The parser hands out one output item, cleared for each row: its values are copied as they come.
        public void FireItem(MIRORELItem item)
        {
            Items.Add(item.ListAttrs().ToDictionary(n => n, n => Enumerable.Range(0, item.GetAttrCount(n)).Select(i => item.GetAttr(n, i)).ToList()));
        }
    }

    [Fact]
    public void Chaque_element_repete_donne_un_item_avec_ses_membres()
    {
        Recueil recueil = new Recueil();
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);

        new JsonItemParser(contexte).ParseAtPath("{\"items\":[{\"id\":1,\"adresse\":{\"ville\":\"Lyon\"},\"tags\":[\"x\",\"y\"]},{\"id\":2,\"nom\":\"B \\\"b\\\"\"}]}", "/json/items");

        Assert.Equal(new[] { "1", "2" }, recueil.Items.Select(i => i["id"][0]));
        Assert.Equal(new[] { "Lyon" }, recueil.Items[0]["adresse_ville"]);
        Assert.Equal(new[] { "x", "y" }, recueil.Items[0]["tags"]);
        Assert.Equal(new[] { "B \"b\"" }, recueil.Items[1]["nom"]);
    }
}

// The XML stream reader (XmlStream over StreamClient): one item per element of the repeated path, with its attributes
// and its children's decoded text; a text that is not XML is refused.
public class XmlStreamTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();

        public void FireItem(MIRORELItem item)
        {
            Items.Add(item.ListAttrs().ToDictionary(n => n, n => item.GetAttr(n)));
        }
    }

    private static XmlStream Lecteur(Recueil recueil)
    {
        XmlStream lecteur = new XmlStream((ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8));
        lecteur.Initialize("/commandes/commande");
        return lecteur;
    }

    [Fact]
    public void Chaque_element_repete_donne_un_item()
    {
        Recueil recueil = new Recueil();
        XmlStream lecteur = Lecteur(recueil);

        lecteur.WriteText("<commandes><commande id=\"1\"><client>A &amp; B</client><total>10</total></commande><commande id=\"2\"><client>C</client></commande></commandes>");
        lecteur.FlushPending();

        Assert.Equal(new[] { "1", "2" }, recueil.Items.Select(i => i["id"]));
        Assert.Equal(new[] { "A & B", "C" }, recueil.Items.Select(i => i["client"]));
        Assert.Equal("10", recueil.Items[0]["total"]);
    }

    [Fact]
    public void Le_texte_d_un_parent_mixte_reste_au_parent_quand_un_petit_enfant_se_ferme()
    {
        Recueil recueil = new Recueil();
        XmlStream lecteur = Lecteur(recueil);

        lecteur.WriteText("<commandes><commande><note>urgent<detail><ligne>x</ligne></detail></note></commande></commandes>");
        lecteur.FlushPending();

        Assert.Equal("urgent", recueil.Items[0]["note"]);
        Assert.Equal("x", recueil.Items[0]["note.detail.ligne"]);
        Assert.False(recueil.Items[0].ContainsKey("note.detail"));
    }

    [Fact]
    public void L_ecrivain_d_items_xml_donne_les_enfants_de_chaque_element_repete()
    {
        Recueil recueil = new Recueil();
        IContentSink ecrivain = new IContentSink((ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8));

        ecrivain.Parse("<commandes><commande id=\"1\"><client>A &amp; B</client><total>10</total></commande><commande id=\"2\"><client>C</client></commande></commandes>", "/commandes/commande");

        Assert.Equal(new[] { "A & B", "C" }, recueil.Items.Select(i => i["client"]));
        Assert.Equal("10", recueil.Items[0]["total"]);
    }

    [Fact]
    public void Un_texte_qui_n_est_pas_du_xml_est_refuse()
    {
        Assert.Throws<MIRORELException>(() => Lecteur(new Recueil()).WriteText("<commandes><commande></client></commandes>"));
    }
}
