using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The statement rewrites, the cache's column name filter and the date comparisons.
public class StatementRewriteRuleTests
{
    private static string Reecrire(ChainedNormalizer regle, string sql)
    {
        SqlStatement instruction = new SqlParser(sql).GetStatement();
        regle.Run(instruction, null);
        return SqlBuilder.CreateBuilder().Build(instruction);
    }

    [Fact]
    public void Une_chaine_de_quatre_jointures_internes_garde_chaque_jointure()
    {
        string sql = Reecrire(new InnerJoinFlattener(null, null),
            "SELECT a.x FROM a INNER JOIN b ON a.k = b.k AND b.v = 1 INNER JOIN c ON b.k = c.k AND c.v = 2 INNER JOIN d ON c.k = d.k AND d.v = 3");

        Assert.Equal("SELECT \"a\".\"x\" FROM \"a\" INNER JOIN \"b\" INNER JOIN \"c\" INNER JOIN \"d\" ON \"c\".\"k\" = \"d\".\"k\" ON \"b\".\"k\" = \"c\".\"k\" ON \"a\".\"k\" = \"b\".\"k\""
            + " WHERE ((\"b\".\"v\" = 1 AND \"c\".\"v\" = 2) AND \"d\".\"v\" = 3)", sql);
    }

    [Fact]
    public void Un_distinct_a_agregats_pagine_et_filtre_une_seule_fois()
    {
        string sql = Reecrire(new DistinctToGroupByRewriter(null, null),
            "SELECT DISTINCT g AS g, COUNT(*) AS c FROM t GROUP BY g HAVING COUNT(*) > 1 ORDER BY c LIMIT 10 OFFSET 5");

        Assert.Equal("SELECT \"g\", \"c\" FROM (SELECT \"g\", COUNT(*) AS \"c\" FROM \"t\" GROUP BY \"g\" HAVING COUNT(*) > 1) GROUP BY \"g\", \"c\" ORDER BY \"c\" LIMIT 10 OFFSET 5", sql);
    }

    [Fact]
    public void Une_jointure_complete_limitee_limite_l_union()
    {
        string sql = Reecrire(new FullJoinRewriter(null, null), "SELECT a.x FROM a FULL OUTER JOIN b ON a.k = b.k LIMIT 10");

        Assert.Equal("SELECT * FROM (SELECT \"a\".\"x\" FROM \"a\" LEFT OUTER JOIN \"b\" ON \"a\".\"k\" = \"b\".\"k\" UNION "
            + "SELECT \"a\".\"x\" FROM \"a\" RIGHT OUTER JOIN \"b\" ON \"a\".\"k\" = \"b\".\"k\") AS \"q0\" LIMIT 10", sql);
    }

    [Fact]
    public void Un_motif_sans_longueur_maximale_garde_tout_le_nom()
    {
        Assert.Equal("montant_total", new ColumnNameFilter("[a-z_]").Filter("montant_total"));
        Assert.Equal("mont", new ColumnNameFilter("[a-z_]{,4}").Filter("montant_total"));
    }

    [Fact]
    public void Une_valeur_nulle_comparee_a_une_date_est_fausse()
    {
        ComparisonEvaluator comparaison = new ComparisonEvaluator();
        DateValue date = DateValue.Now();

        Assert.False(comparaison.Evaluate(null, date, ComparisonType.EQUAL));
        Assert.False(comparaison.Evaluate(null, date, ComparisonType.BIGGER));
        Assert.False(comparaison.Evaluate(null, date, ComparisonType.SMALLER_EQUAL));
    }
}
