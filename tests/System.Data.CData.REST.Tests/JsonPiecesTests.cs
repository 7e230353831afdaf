using System.Collections.Generic;
using System.Linq;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The JSONROWS reader fed a response in pieces (JsonStreamRow.ParseChars over the JSON reader, EvdeFen.Sql's JsonTree):
// the rows come once the pieces hold the whole document; a response that is no JSON is said to be so.
public class JsonPiecesTests
{
    private sealed class Recueil : MIRORELCallback
    {
        public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();

        public void FireItem(MIRORELItem item)
        {
            Items.Add(item.ListAttrs().Cast<string>().ToDictionary(nom => nom, nom => item.GetAttr(nom)));
        }
    }

    private static JsonStreamRow Lecteur(Recueil recueil)
    {
        JsonStreamRow lecteur = new JsonStreamRow((ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8));
        lecteur.SetRowElement("/json/columns");
        lecteur.SetColumnNameVector("/json/columns/name");
        lecteur.SetColumnRepeatElement("/json/rows/%");
        lecteur.SetValuePath("/json/rows");
        lecteur.Initialize();
        return lecteur;
    }

    [Fact]
    public void Une_reponse_en_morceaux_donne_ses_lignes_une_fois_entiere()
    {
        Recueil recueil = new Recueil();
        JsonStreamRow lecteur = Lecteur(recueil);
        string texte = "{\"columns\":[{\"name\":\"id\"},{\"name\":\"nom\"}],\"rows\":[[1,\"A]\"],[2,\"B \\\"}\\\"\"]]}";

        lecteur.ParseChars(texte.ToCharArray(), 0, 30);
        Assert.Empty(recueil.Items);
        lecteur.ParseChars(texte.ToCharArray(), 30, texte.Length - 30);

        List<Dictionary<string, string>> lignes = recueil.Items.Where(i => i.ContainsKey("id")).ToList();
        Assert.Equal(new[] { "1", "2" }, lignes.Select(l => l["id"]));
        Assert.Equal(new[] { "A]", "B \"}\"" }, lignes.Select(l => l["nom"]));
    }

    [Fact]
    public void Une_reponse_qui_n_est_pas_du_json_est_refusee()
    {
        MIRORELException e = Assert.Throws<MIRORELException>(() => Lecteur(new Recueil()).ParseText("{\"columns\": nul}"));

        Assert.Contains("Expected json", e.Message);
    }
}
