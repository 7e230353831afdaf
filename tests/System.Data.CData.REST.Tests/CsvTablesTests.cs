using System.Collections.Generic;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The CSV driver's table list (DmD.cs's ListFilesOperation, MELMETRO.CSVV3OPS.LISTTABLES): each CSV file of the folder
// that the URI names is a table, under its file name and (hidden) without its extension.
public class CsvTablesTests : IDisposable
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

    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest9-tables-" + Guid.NewGuid().ToString("N"));

    public CsvTablesTests()
    {
        IO.Directory.CreateDirectory(dossier);
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.csv"), "id,montant\r\n1,10\r\n");
        IO.File.WriteAllText(IO.Path.Combine(dossier, "clients.csv"), "id,nom\r\n1,Ana\r\n");
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    private List<Dictionary<string, string>> Lister(string uri)
    {
        Recueil recueil = new Recueil();
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(recueil), null, null, null, 8);
        contexte.SetObject("connection", new PooledConnection("csv-tables"));
        Item entree = contexte.GetExecution().x();
        entree.AssignAttribute("uri", uri);
        new ListFilesOperation().Exec(contexte);
        return recueil.Items;
    }

    [Fact]
    public void Chaque_fichier_csv_du_dossier_est_une_table()
    {
        List<Dictionary<string, string>> tables = Lister(dossier);

        List<string> visibles = tables.FindAll(t => t["ishidden"] == "false").ConvertAll(t => t["tablename"]);
        visibles.Sort();
        Assert.Equal(new[] { "clients.csv", "ventes.csv" }, visibles);
        Assert.Contains(tables, t => t["tablename"] == "ventes" && t["ishidden"] == "true");
        Assert.All(tables, t => Assert.Equal("TABLE", t["tabletype"]));
    }
}
