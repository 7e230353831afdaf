using System.Collections.Generic;
using System.Linq;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The JSON get operation (JsonGetOperation over RequestProcessor, src/JsonGetOperation.cs and src/RequestProcessor.cs):
// a local file read through the storages, one row per repeated element; no uri and no text is refused. The JSON tables
// parser (src/TablesParser.cs) reports a sibling table whose name begins like another table's.
public class JsonGetOperationTests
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
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
        contexte.SetObject("connection", new PooledConnection("json-get"));
        return contexte;
    }

    [Fact]
    public void Un_fichier_json_donne_une_ligne_par_element_repete()
    {
        string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "rest8c-json-" + Guid.NewGuid().ToString("N") + ".json");
        IO.File.WriteAllText(fichier, "{\"commandes\":[{\"id\":1,\"client\":\"A\"},{\"id\":2,\"client\":\"B\"}]}");
        try
        {
            Recueil recueil = new Recueil();
            ScriptContext contexte = Contexte(recueil);
            Item entree = contexte.GetExecution().x();
            entree.AssignAttribute("uri", fichier);
            entree.AssignAttribute("repeatelement", "/json/commandes/");

            new JsonGetOperation().Exec(contexte);

            // One row per element; the members of a row are JsonItemParserTests' (JsonRowsTests.cs).
            Assert.Equal(2, recueil.Items.Count);
        }
        finally
        {
            IO.File.Delete(fichier);
        }
    }

    [Fact]
    public void Une_table_soeur_dont_le_nom_commence_comme_une_autre_est_aussi_trouvee()
    {
        string fichier = IO.Path.Combine(IO.Path.GetTempPath(), "rest8c-tables-" + Guid.NewGuid().ToString("N") + ".json");
        IO.File.WriteAllText(fichier, "{\"commandes\":[{\"id\":1}],\"commandesAnnulees\":[{\"id\":2}]}");
        try
        {
            Recueil recueil = new Recueil();
            ScriptContext contexte = Contexte(recueil);
            contexte.GetExecution().x().AssignAttribute("uri", fichier);

            new TablesParser().Exec(contexte);

            Assert.Equal(new[] { "/json/commandes", "/json/commandesAnnulees" }, recueil.Items.Select(i => i["repeatelement"]));
        }
        finally
        {
            IO.File.Delete(fichier);
        }
    }

    [Fact]
    public void Sans_uri_ni_texte_l_operation_est_refusee()
    {
        ScriptContext contexte = Contexte(new Recueil());

        Assert.Contains("uri or text", Assert.ThrowsAny<Exception>(() => new JsonGetOperation().Exec(contexte)).Message);
    }
}
