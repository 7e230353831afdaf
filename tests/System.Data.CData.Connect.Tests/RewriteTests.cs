using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The engine's rewrite rules and matchers of the Connect driver, through 087's own classes.
public class RewriteTests
{
    [Fact]
    public void Coalesce_devient_un_CASE_WHEN_IS_NOT_NULL()
    {
        var a = new SqlGeneralColumn("a");
        var b = new SqlGeneralColumn("b");
        var coalesce = new SqlFormulaColumn("COALESCE", "c", new SqlCollection<SqlExpression> { a, b });
        var rule = new CoalesceRewriteRule();

        Assert.True(rule.CanRewrite(coalesce));
        var cas = Assert.IsType<SqlFormulaColumn>(rule.Rewrite(coalesce));

        Assert.Equal("CASE", cas.GetColumnName());
        Assert.Equal("c", cas.GetAlias());
        var p = cas.GetParameters();
        Assert.Null(p[0]);
        var when = Assert.IsType<SqlCriteria>(p[1]);
        Assert.Same(a, when.GetLeft());
        Assert.Equal(ComparisonType.IS_NOT, when.GetOperator());
        Assert.Same(a, p[2]);
        Assert.Same(b, p[3]);
    }

    [Fact]
    public void Coalesce_a_un_seul_parametre_ne_se_reecrit_pas()
    {
        var coalesce = new SqlFormulaColumn("COALESCE", new SqlCollection<SqlExpression> { new SqlGeneralColumn("a") });
        Assert.False(new CoalesceRewriteRule().CanRewrite(coalesce));
    }

    [Fact]
    public void Deux_colonnes_se_rejoignent_par_nom_et_alias_pas_par_nom_seul()
    {
        var named = new SqlGeneralColumn("Total");
        var aliased = new SqlGeneralColumn("Amount", "Total");
        var matcher = new ColumnMatcher();

        Assert.True(matcher.ColumnsMatch(named, aliased));
        Assert.False(matcher.ColumnsMatch(named, new SqlGeneralColumn("Total")));
    }

    [Fact]
    public void Deux_tables_se_rejoignent_quand_l_une_nomme_l_alias_de_l_autre()
    {
        var matcher = new TableMatcher2();
        Assert.True(matcher.TablesMatch(new SqlTable("o"), new SqlTable("Orders", "o")));
        Assert.False(matcher.TablesMatch(new SqlTable("Orders"), new SqlTable("Orders")));
    }
}
