using System.Collections.Generic;
using System.Linq;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The response readers of the CSV operations' cluster: the buffering XML reader (XmlStreamFlatten over its path tree)
// gives one item per repeated element, a child repeated inside it joined on one column, each repeat as its XML (as
// 088's FlattenedXmlWriter, its twin, joins them); the column type detector (TypeDetector) types a column of dates by its formats, and refuses a text that
// matches none of them when its parsing is strict; a text after an exponent number makes a text column, and a negative
// integer past Int32 a long one; the name/value table reader (XmlStreamTable) makes a row of each
// row element, the value after a name element going to the column of that name; the relational reader
// (RelationalXmlBuilder) numbers the rows in their id column.
public class CsvReadersTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();

        public void FireItem(MIRORELItem item)
        {
            Items.Add(item.ListAttrs().ToDictionary(n => n, n => item.GetAttr(n)));
        }
    }

    [Fact]
    public void Le_lecteur_xml_tamponne_joint_les_enfants_repetes_de_chaque_ligne()
    {
        Recueil recueil = new Recueil();
        XmlStreamFlatten lecteur = new XmlStreamFlatten((ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8));
        lecteur.Initialize("/commandes/commande");

        lecteur.WriteText("<commandes><commande id=\"1\"><client>A</client><article>x</article><article>y</article></commande>"
            + "<commande id=\"2\"><client>B</client><article>z</article></commande></commandes>");
        lecteur.FlushPending();

        List<Dictionary<string, string>> lignes = recueil.Items.Where(i => i.Keys.Any(k => k.EndsWith("client"))).ToList();
        Assert.Equal(2, lignes.Count);
        Assert.Equal(new[] { "A", "B" }, lignes.Select(l => l.First(p => p.Key.EndsWith("client")).Value));
        Assert.Equal("<article>x</article>\r\n<article>y</article>", lignes[0].First(p => p.Key.EndsWith("article")).Value);
    }

    [Fact]
    public void Le_detecteur_de_types_lit_les_dates_avec_les_formats_de_la_colonne()
    {
        TypeDetectionOptions options = new TypeDetectionOptions { DateFormats = new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm" } };
        TypeDetector dates = new TypeDetector("jour", options);
        dates.InferType("05/01/2024");
        dates.InferType("31/12/2023");
        TypeDetector horodatages = new TypeDetector("moment", options);
        horodatages.InferType("05/01/2024 10:30");

        Assert.Equal("date", dates.GetTypeName());
        Assert.Equal("datetime", horodatages.GetTypeName());
    }

    [Fact]
    public void Une_date_hors_des_formats_est_refusee_en_lecture_stricte()
    {
        TypeDetector stricte = new TypeDetector("jour", new TypeDetectionOptions { StrictParsing = true, DateFormats = new[] { "dd/MM/yyyy" } });
        stricte.InferType("2024-01-05");

        Assert.NotEqual("date", stricte.GetTypeName());
    }

    [Fact]
    public void Un_texte_apres_un_nombre_a_exposant_fait_de_la_colonne_du_texte()
    {
        TypeDetector colonne = new TypeDetector("mesure", new TypeDetectionOptions { AllowDecimal = true });
        colonne.InferType("1e5");
        colonne.InferType("inconnu");

        Assert.Equal("string", colonne.GetTypeName());
    }

    [Fact]
    public void Un_entier_negatif_hors_de_int32_fait_une_colonne_long()
    {
        TypeDetector colonne = new TypeDetector("solde");
        colonne.InferType("-2147483649");

        Assert.Equal("long", colonne.GetTypeName());
    }

    [Fact]
    public void La_table_xml_met_chaque_valeur_dans_la_colonne_de_son_nom()
    {
        Recueil recueil = new Recueil();
        XmlStreamTable lecteur = new XmlStreamTable((ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8));
        lecteur.SetRowPath("/lignes/ligne");
        lecteur.SetColumnNamePath("/lignes/ligne/champ/nom");
        lecteur.SetColumnValuePath("/lignes/ligne/champ/valeur");
        lecteur.Open();

        lecteur.ParseXml("<lignes><ligne><champ><nom>ville</nom><valeur>Lyon</valeur></champ><champ><nom>code</nom><valeur>69</valeur></champ></ligne>"
            + "<ligne><champ><nom>ville</nom><valeur>Nice</valeur></champ></ligne></lignes>");
        lecteur.CloseText();

        Assert.Equal(new[] { "Lyon", "Nice" }, recueil.Items.Where(i => i.ContainsKey("ville")).Select(i => i["ville"]));
        Assert.Equal("69", recueil.Items.First(i => i.ContainsKey("ville"))["code"]);
    }

    [Fact]
    public void Le_lecteur_relationnel_numerote_les_lignes()
    {
        Recueil recueil = new Recueil();
        RelationalXmlBuilder lecteur = new RelationalXmlBuilder((ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8));
        lecteur.SetOutputMode("RELATIONAL");
        lecteur.Initialize("/commandes/commande");
        lecteur.SetPredicates(new HeaderCollection());

        lecteur.WriteText("<commandes><commande><client>A</client></commande><commande><client>B</client></commande></commandes>");
        lecteur.FlushPending();

        Assert.Equal(new[] { "1", "2" }, recueil.Items.Select(i => i["_id"]));
        Assert.Equal(new[] { "A", "B" }, recueil.Items.Select(i => i["client"]));
    }
}
