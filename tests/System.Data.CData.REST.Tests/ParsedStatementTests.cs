using System.Data.CData.REST;
using EvdeFen.Sql;
using OAuthClient;
using Xunit;
using IO = System.IO;

namespace System.Data.CData.REST.Tests;

// The CSV driver reading statements as the engine's parser gives them: an UPDATE's columns carry their SET values
// (SqlWriteOperation reads each column's value expression), and an IN criteria's list is its right side, a
// SqlExpressionList (CsvProvider.cs's AggregateQueryValidator applies a _ResourceURI IN (...) filter itself).
public class ParsedStatementTests
{
    [Fact]
    public void Derriere_la_licence_une_mise_a_jour_en_sql_change_la_ligne_du_fichier_csv()
    {
        string dossier = IO.Path.Combine(IO.Path.GetTempPath(), "engine9-update-" + Guid.NewGuid().ToString("N"));
        IO.Directory.CreateDirectory(dossier);
        try
        {
            string fichier = IO.Path.Combine(dossier, "ventes.csv");
            IO.File.WriteAllText(fichier, "id,region\r\n1,Nord\r\n2,Sud\r\n");
            IO.File.WriteAllText(IO.Path.Combine(dossier, "ventes.rsd"),
                "<api:script xmlns:api=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:other=\"http://www.melmetro.com/ns?MirorelOps/v2/other\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n"
                + "  <api:info title=\"ventes\" desc=\"Les ventes du fichier.\" other:version=\"20\">\r\n"
                + "    <attr name=\"id\" xs:type=\"integer\" key=\"true\" />\r\n"
                + "    <attr name=\"region\" xs:type=\"string\" />\r\n"
                + "  </api:info>\r\n"
                + "  <api:set item=\"_input\" attr=\"uri\" value=\"" + fichier + "\" />\r\n"
                + "  <api:set item=\"_input\" attr=\"HDR\" value=\"true\" />\r\n"
                + "  <api:script method=\"GET\">\r\n"
                + "    <api:call op=\"OAuthClient.CsvReadOperation\">\r\n"
                + "      <api:push/>\r\n"
                + "    </api:call>\r\n"
                + "  </api:script>\r\n"
                + "  <api:script method=\"MERGE\">\r\n"
                + "    <api:call op=\"OAuthClient.UpdateOperation\">\r\n"
                + "      <api:push/>\r\n"
                + "    </api:call>\r\n"
                + "  </api:script>\r\n"
                + "</api:script>\r\n");
            using RESTConnection connexion = new RESTConnection("URI=" + fichier + ";Format=CSV;Location=" + dossier);
            connexion.Open();
            IDataAccess chaine = connexion.B().Uf();
            chaine.ExecuteQuery(chaine.CreateStatement(new SQLQuery(new SqlParser("UPDATE ventes SET region = 'Ouest' WHERE id = 1"), 1)), new QueryParameterCollection(), 0).Close();

            Assert.Equal("id,region\r\n\"1\",\"Ouest\"\r\n\"2\",\"Sud\"\r\n", IO.File.ReadAllText(fichier));
        }
        finally
        {
            IO.Directory.Delete(dossier, true);
        }
    }

    [Fact]
    public void Une_liste_de_fichiers_en_in_est_appliquee_par_le_pilote()
    {
        PooledConnection connexion = new PooledConnection("csv-aggregate-in");
        connexion.SS("AggregateFiles=true;IncludeResourceColumns=true");
        AggregateQueryValidator validation = new AggregateQueryValidator();
        validation.SetConnection(connexion);

        IQueryEvaluationResult resultat = validation.CanExecute(new SQLQuery(SqlParser.Parse("SELECT * FROM ventes WHERE _ResourceURI IN ('a.csv', 'b.csv')"), 1));

        Assert.Equal(ResultInfo.Complete, resultat.GetResultInfo());
        Assert.Empty(resultat.GetUnsupportedElements());
    }
}
