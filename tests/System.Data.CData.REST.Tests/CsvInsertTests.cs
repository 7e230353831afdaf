using System.Collections.Generic;
using System.Data.CData.REST;
using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The CSV driver's INSERT (CsvFileWriteOperation, which writes through its batch's SqlWriteOperation and commits with
// TransactionOperation): a row inserted through the REST connection's data access chain is appended to the table's
// local CSV file.
public class CsvInsertTests : IDisposable
{
    private readonly string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "rest9-insert-" + Guid.NewGuid().ToString("N"));

    private readonly string fichier;

    public CsvInsertTests()
    {
        IO.Directory.CreateDirectory(dossier);
        fichier = IO.Path.Combine(dossier, "ventes.csv");
        IO.File.WriteAllText(fichier, "id,region\r\n1,Nord\r\n");
        IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
            "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
            + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
            + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" />\r\n"
            + "    <attr name=\"region\" xs:type=\"string\" />\r\n"
            + "  </api:info>\r\n"
            + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + fichier + "\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"HDR\" value=\"true\" />\r\n"
            + "  <api:set item=\"_input\" attr=\"InsertMode\" value=\"SingleFile\" />\r\n"
            + "  <api:script method=\"GET\">\r\n"
            + "    <api:call op=\"OAuthClient.CsvReadOperation\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "  <api:script method=\"POST\">\r\n"
            + "    <api:call op=\"OAuthClient.CsvFileWriteOperation\">\r\n"
            + "      <api:push/>\r\n"
            + "    </api:call>\r\n"
            + "  </api:script>\r\n"
            + "</api:script>\r\n");
    }

    public void Dispose()
    {
        IO.Directory.Delete(dossier, true);
    }

    // INSERT INTO ventes (id, region) VALUES (2, 'Sud'), parsed: each column carries the value it is given, as the
    // driver's write operation reads the statement.
    private static SqlParser Insertion()
    {
        return new SqlParser("INSERT INTO ventes (id, region) VALUES (2, 'Sud')");
    }

    [Fact]
    public void Derriere_la_licence_une_ligne_inseree_s_ajoute_au_fichier_csv()
    {
        using RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=CSV;Location=" + dossier);
        connexion.Open();
        IDataAccess chaine = connexion.B().Uf();
        IResultSet resultat = chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(Insertion(), 1)), new QueryParameterCollection(), 0);
        resultat.Close();

        Assert.Equal("id,region\r\n1,Nord\r\n\"2\",\"Sud\"\r\n", IO.File.ReadAllText(fichier));
    }

    [Fact]
    public void En_mode_fichiers_agreges_seul_un_select_est_accepte()
    {
        ScriptContext contexte = (ScriptContext)new FeedUrls(IO.Path.GetTempPath(), null).F(new ResultSink(null), null, null, null, 8);
        contexte.SetObject("connection", new PooledConnection("csv-insert"));
        contexte.SetObject("query", Insertion());
        contexte.SetObject("statestore", new StateStore());
        Item entree = contexte.GetExecution().x();
        entree.AssignAttribute("uri", dossier);
        entree.AssignAttribute("aggregatefiles", "true");

        Assert.Contains("only SELECT", Assert.ThrowsAny<MIRORELException>(() => new CsvDispatchOperation().Exec(contexte)).Message);
    }
}
