using System.Collections.Generic;
using System.Linq;
using EvdeFen.Sql;
using Microsoft.AspNetCore.Builder;
using ODataProvider;
using ODataService;
using Xunit;

namespace System.Data.CData.OData.Tests;

// Statements run as ODataCommand runs them past the licence check (the open connection's statement, ExecuteQuery2),
// which stays in force: a SELECT runs sys_data's GET block (PagedSelectOperation, ODataTableReader's URL, the stand-in's
// JSON rows read by ODataReader, then the engine's WHERE, ORDER BY and GROUP BY over them); INSERT, UPDATE and DELETE
// run only the block of their method, whose operation writes the row at the service (POST, MERGE, DELETE). A table the
// service does not list ends at the table lookup (HashUtil.K) in the driver's ConnectorException.
public class ODataSelectTests : IDisposable
{
    private readonly ODataStore magasin = new ODataStore();
    private readonly WebApplication service;
    private readonly ODataConnection connexion;

    public ODataSelectTests()
    {
        magasin.Produits.Add(new Produit { Id = 1, Nom = "b", Prix = 3, CategorieId = 1 });
        magasin.Produits.Add(new Produit { Id = 2, Nom = "a", Prix = 5, CategorieId = 1 });
        magasin.Produits.Add(new Produit { Id = 3, Nom = "c", Prix = 1, CategorieId = 2 });
        service = ODataStandIn.StartAsync("http://127.0.0.1:0", magasin).GetAwaiter().GetResult();
        connexion = new ODataConnection("URL=" + service.Urls.First() + "/odata");
        connexion.Open();
    }

    public void Dispose()
    {
        connexion.Dispose();
        service.StopAsync().GetAwaiter().GetResult();
    }

    private IResultSet Executer(string sql) => connexion.CreateCommandContext(1, sql).ExecuteQuery2(new QueryParameterCollection());

    private List<object[]> Lignes(string sql)
    {
        IResultSet resultat = Executer(sql);
        List<object[]> lignes = new List<object[]>();
        while (resultat.Next())
        {
            lignes.Add(Enumerable.Range(0, resultat.GetColumnCount()).Select(i => resultat.GetValue(i)).ToArray());
        }
        return lignes;
    }

    private IEnumerable<string> Produits() => magasin.Produits.Select(p => p.Id + " " + p.Nom + " " + p.Prix + " " + p.CategorieId);

    [Fact]
    public void Un_SELECT_avec_WHERE_et_ORDER_BY_rend_les_lignes_filtrees_et_triees()
    {
        List<object[]> lignes = Lignes("SELECT Id, Nom FROM Produits WHERE Prix > 2 ORDER BY Nom");

        Assert.Equal(new[] { "2 a", "1 b" }, lignes.Select(l => l[0] + " " + l[1]));
    }

    [Fact]
    public void Un_nom_nul_ne_touche_pas_les_lignes_suivantes()
    {
        magasin.Produits[0].Nom = null;

        List<object[]> lignes = Lignes("SELECT Id, Nom FROM Produits ORDER BY Id");

        Assert.Equal(new[] { "1 ", "2 a", "3 c" }, lignes.Select(l => l[0] + " " + l[1]));
    }

    [Fact]
    public void Un_GROUP_BY_rend_les_sommes_par_groupe()
    {
        List<object[]> lignes = Lignes("SELECT CategorieId, SUM(Prix) FROM Produits GROUP BY CategorieId");

        Assert.Equal(new[] { "1 8", "2 1" }, lignes.Select(l => l[0] + " " + Convert.ToDecimal(l[1])).OrderBy(t => t));
    }

    [Fact]
    public void Un_INSERT_ajoute_la_ligne_au_service()
    {
        Assert.Equal(1, Executer("INSERT INTO Produits (Id, Nom, Prix, CategorieId) VALUES (4, 'd', 7.5, 2)").GetRowsAffected());

        Assert.Equal("4 d 7.5 2", Produits().Last());
    }

    [Fact]
    public void Un_UPDATE_ne_change_que_les_colonnes_donnees_de_la_ligne()
    {
        Assert.Equal(1, Executer("UPDATE Produits SET Nom = 'z', Prix = 9 WHERE Id = 2").GetRowsAffected());

        Assert.Equal(new[] { "1 b 3 1", "2 z 9 1", "3 c 1 2" }, Produits());
    }

    [Fact]
    public void Un_DELETE_ne_lance_que_le_bloc_DELETE_de_sys_data()
    {
        Executer("DELETE FROM Produits WHERE Id = 1");

        Assert.Equal(new[] { 2, 3 }, magasin.Produits.Select(p => p.Id));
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
