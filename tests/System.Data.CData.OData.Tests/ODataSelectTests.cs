using System.Collections.Generic;
using System.Linq;
using EvdeFen.Sql;
using Microsoft.AspNetCore.Builder;
using ODataProvider;
using ODataService;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A SELECT through the driver's data access (its session taken from the pool, behind the licence check, as
// ODataScriptMethodTests does) runs sys_data's GET block: PagedSelectOperation, ODataTableReader's URL, the stand-in's
// JSON rows read by ODataReader, then the engine's WHERE, ORDER BY and GROUP BY over them. A table the service does not
// list ends at the table lookup (HashUtil.K) in the driver's ConnectorException.
public class ODataSelectTests
{
    private static List<object[]> Lignes(string sql)
    {
        ODataStore store = new ODataStore();
        store.Produits.Add(new Produit { Id = 1, Nom = "b", Prix = 3, CategorieId = 1 });
        store.Produits.Add(new Produit { Id = 2, Nom = "a", Prix = 5, CategorieId = 1 });
        store.Produits.Add(new Produit { Id = 3, Nom = "c", Prix = 1, CategorieId = 2 });
        WebApplication service = ODataStandIn.StartAsync("http://127.0.0.1:0", store).GetAwaiter().GetResult();
        try
        {
            using ODataConnection connexion = new ODataConnection("URL=" + service.Urls.First() + "/odata");
            _ = connexion.DataConnection;
            NativeConnectionSession session = (NativeConnectionSession)ConnectionPoolManager.t().R(ProviderInfo.kfi, connexion.ConnectionKey, connexion.Properties, connexion.ConnectionOptions);
            IResultSet resultat = session.GetDataAccess().ExecuteQuery(new TempTableLoader(session, new SQLQuery(SqlParser.Parse(sql), 1)), null, 0);
            List<object[]> lignes = new List<object[]>();
            while (resultat.Next())
            {
                lignes.Add(Enumerable.Range(0, resultat.GetColumnCount()).Select(i => resultat.GetValue(i)).ToArray());
            }
            return lignes;
        }
        finally
        {
            service.StopAsync().GetAwaiter().GetResult();
        }
    }

    [Fact]
    public void Un_SELECT_avec_WHERE_et_ORDER_BY_rend_les_lignes_filtrees_et_triees()
    {
        List<object[]> lignes = Lignes("SELECT Id, Nom FROM Produits WHERE Prix > 2 ORDER BY Nom");

        Assert.Equal(new[] { "2 a", "1 b" }, lignes.Select(l => l[0] + " " + l[1]));
    }

    [Fact]
    public void Un_GROUP_BY_rend_les_sommes_par_groupe()
    {
        List<object[]> lignes = Lignes("SELECT CategorieId, SUM(Prix) FROM Produits GROUP BY CategorieId");

        Assert.Equal(new[] { "1 8", "2 1" }, lignes.Select(l => l[0] + " " + Convert.ToDecimal(l[1])).OrderBy(t => t));
    }

    [Fact]
    public void Une_table_absente_finit_en_ConnectorException()
    {
        ConnectorException refus = Assert.Throws<ConnectorException>(() => Lignes("SELECT Id FROM Absente"));

        Assert.Contains("Absente", refus.Message);
    }

    [Fact]
    public void Des_lignes_JSON_malformees_finissent_en_ConnectorException()
    {
        JsonStreamFlatten lecteur = new JsonStreamFlatten(new SourceHost(new RequestContext(null)));
        lecteur.SetPaths(new ItemList2<string> { "/json/value" });
        lecteur.WriteString("{\"value\":[{\"Id\":1,}]}");

        ConnectorException refus = Assert.Throws<ConnectorException>(() => lecteur.FinishWriting());

        Assert.Contains("JSON", refus.Message);
    }
}
