using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.OData.Tests;

// UNION, as the driver's rewriters receive it from the engine's parser, run by the engine.
public class SqlUnionTests
{
    private static DataTable Table(string name, params string[] villes)
    {
        var t = new DataTable(name);
        t.Columns.Add("Ville", typeof(string));
        foreach (var v in villes)
        {
            t.Rows.Add(v);
        }
        return t;
    }

    [Fact]
    public void UneUnionGardeChaqueLigneUneFoisEtTrieLeTout()
    {
        var clients = Table("Clients", "Lyon", "Paris", "Lyon");
        var fournisseurs = Table("Fournisseurs", "Nantes", "Paris");
        var parser = new SqlParser("SELECT Ville FROM Clients UNION SELECT Ville FROM Fournisseurs ORDER BY Ville DESC LIMIT 2");

        var union = Assert.IsType<SqlSelectUnionStatement>(parser.GetStatement());
        Assert.Equal(UnionType.UNION, union.GetUnionType());
        Assert.Empty(((SqlSelectStatement)union.GetRight()).GetOrderBy());
        var result = new SqlExecutor(t => t.GetName() == "Clients" ? clients : fournisseurs, null).ExecuteQuery(parser);

        Assert.Equal(new object[] { "Paris", "Nantes" }, new object[] { result.Rows[0][0], result.Rows[1][0] });
        Assert.Equal(2, result.Rows.Count);

        // As FullJoinExpander leaves it: the union as a nested table of the outer query.
        var imbrique = new SqlExecutor(t => t.GetName() == "Clients" ? clients : fournisseurs, null)
            .ExecuteQuery(new SqlParser("SELECT q.Ville FROM (SELECT Ville FROM Clients UNION ALL SELECT Ville FROM Fournisseurs) q"));
        Assert.Equal(5, imbrique.Rows.Count);
    }

    [Fact]
    public void UneUnionDeDatesLesTrieParDateEtLeTopResteASaRequete()
    {
        var commandes = new DataTable("Commandes");
        commandes.Columns.Add("Le", typeof(DateTime));
        commandes.Rows.Add(new DateTime(2024, 3, 1));
        commandes.Rows.Add(new DateTime(2023, 12, 25));
        var livraisons = new DataTable("Livraisons");
        livraisons.Columns.Add("Le", typeof(DateTime));
        livraisons.Rows.Add(new DateTime(2024, 1, 15));
        livraisons.Rows.Add(new DateTime(2023, 12, 25));
        var parser = new SqlParser("SELECT Le FROM Commandes UNION SELECT TOP 1 Le FROM Livraisons ORDER BY Le");

        var union = Assert.IsType<SqlSelectUnionStatement>(parser.GetStatement());
        Assert.Null(union.GetLimitExpr());
        var result = new SqlExecutor(t => t.GetName() == "Commandes" ? commandes : livraisons, null).ExecuteQuery(parser);

        Assert.Equal(new object[] { new DateTime(2023, 12, 25), new DateTime(2024, 1, 15), new DateTime(2024, 3, 1) },
            new object[] { result.Rows[0][0], result.Rows[1][0], result.Rows[2][0] });
    }
}
