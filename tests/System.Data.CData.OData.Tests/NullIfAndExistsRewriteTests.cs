using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// NULLIF's CASE form and EXISTS joins.
public class NullIfAndExistsRewriteTests
{
    [Fact]
    public void NullIf_devient_CASE_WHEN_a_egal_b_THEN_NULL_ELSE_a()
    {
        var a = new SqlGeneralColumn("a");
        var p = Assert.IsType<SqlFormulaColumn>(new AliasRule().Substitute(new SqlFormulaColumn("NULLIF", new SqlCollection<SqlExpression> { a, new SqlGeneralColumn("b") }))).GetParameters();

        Assert.Equal(ComparisonType.EQUAL, Assert.IsType<SqlCriteria>(p[1]).GetOperator());
        Assert.True(Assert.IsType<SqlValueExpression>(p[2]).GetValue().IsNull());
        Assert.Same(a, p[3]);
    }

    [Theory]
    [InlineData("EXISTS (SELECT c.Id FROM Categories c WHERE c.Id = p.CatId) AND p.Prix > 10 AND p.Stock > 0", " WHERE (\"p\".\"Prix\" > 10 AND \"p\".\"Stock\" > 0)")]
    [InlineData("EXISTS (SELECT c.Id FROM Categories c WHERE c.Id = p.CatId) AND EXISTS (SELECT f.Id FROM F f WHERE f.Id = p.FId)", "ON \"c\".\"Id\" = \"p\".\"CatId\"")]
    public void Un_EXISTS_joint_ne_reste_pas_dans_le_WHERE(string where, string end)
    {
        var parser = new SqlParser("SELECT p.Nom FROM Produits p WHERE " + where);
        new SemiJoinNormalizer(NormalizationOptions.SemiAntiJoinEXISTS, null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);

        string sql = SqlBuilder.CreateBuilder().Build(parser.GetStatement());
        Assert.DoesNotContain("EXISTS", sql);
        Assert.EndsWith(end, sql);
    }
}
