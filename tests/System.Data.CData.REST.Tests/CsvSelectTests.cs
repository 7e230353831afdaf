using System.Data;
using System.Data.CData.REST;
using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The CSV SELECT: a local CSV file read through the REST connection's data access chain (IConnection.Uf, where
// RESTCommand runs a statement past the licence check): the .rsd's GET script calls the driver's CSV read operation
// (HDR: the file's first line names the columns), which opens the file through ConnectionContext and the storage
// ConnectionFactory makes for a local path.
public class CsvSelectTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest8-csv-" + Guid.NewGuid().ToString("N"));

    public CsvSelectTests()
    {
        IO.Directory.CreateDirectory(dossier);
        string fichier = IO.Path.Combine(dossier, "ventes.csv");
        IO.File.WriteAllText(fichier, "id,region,montant\r\n1,Nord,10.5\r\n2,Sud,4\r\n3,Nord,7.5\r\n4,Est,20\r\n");
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" />\r\n"
            + "    <attr name=\"region\" xs:type=\"string\" />\r\n"
            + "    <attr name=\"montant\" xs:type=\"double\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + fichier + "\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"HDR\" value=\"true\" />\r\n"
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient.CsvReadOperation\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    // A query run on the connection's data access chain, as RESTCommand runs it past the licence check.
    private List<string> Executer(string sql)
    {
        using RESTConnection connexion = new RESTConnection("URI=" + IO.Path.Combine(dossier, "ventes.csv") + ";Format=CSV;Location=" + dossier);
        connexion.Open();
        IDataAccess chaine = connexion.B().Uf();
        IResultSet lignes = chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1)), new QueryParameterCollection(), 0);
        List<string> vues = new List<string>();
        while (lignes.Next())
        {
            vues.Add(lignes.GetValue(0) + ":" + lignes.GetValue(1));
        }
        lignes.Close();
        return vues;
    }

    [Fact]
    public void Derriere_la_licence_un_select_filtre_les_lignes_d_un_fichier_csv()
    {
        Assert.Equal(new[] { "1:Nord", "3:Nord", "4:Est" }, Executer("SELECT id, region FROM ventes WHERE montant > 5 ORDER BY id"));
    }

    [Fact]
    public void Derriere_la_licence_un_fichier_csv_absent_est_une_erreur()
    {
        IO.File.Delete(IO.Path.Combine(dossier, "ventes.csv"));

        MIRORELException erreur = Assert.Throws<MIRORELException>(() => Executer("SELECT id, region FROM ventes"));

        Assert.Contains("ventes.csv", erreur.Message);
    }
}
