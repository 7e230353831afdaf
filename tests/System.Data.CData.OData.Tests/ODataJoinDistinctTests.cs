using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// NestedJoinNormalizer and DistinctRewriter over statements that the engine parses.
public class ODataJoinDistinctTests
{
    // The engine's parser reads no parenthesized join: A a <type> JOIN (B b INNER JOIN C c ON b.Id = c.BId) ON a.Id = b.AId is put together.
    private static SqlParser Imbriquee(string type)
    {
        var parser = new SqlParser("SELECT a.X FROM A a " + type + " JOIN B b ON a.Id = b.AId");
        var interne = new SqlParser("SELECT b.X FROM B b INNER JOIN C c ON b.Id = c.BId").GetSelect().GetTable();
        var select = parser.GetSelect();
        var jointure = select.GetTable().GetJoin();
        select.SetTable(SqlTable.CreateBuilder(null, null, "A").SetAlias("a").SetJoin(new SqlJoin(jointure.GetJoinType(), new SqlTable(interne, null), jointure.GetCondition())).Build());
        return parser;
    }

    [Fact]
    public void UneJointureImbriqueeDeMemeTypeDevientUneChaine()
    {
        var parser = Imbriquee("INNER");
        new NestedJoinNormalizer(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);
        var table = parser.GetSelect().GetTable();

        Assert.Equal("a", table.GetAlias());
        var premiere = table.GetJoin();
        Assert.False(premiere.GetTable().IsNestedJoinTable());
        Assert.Equal("b", premiere.GetTable().GetAlias());
        var seconde = premiere.GetTable().GetJoin();
        Assert.Equal("c", seconde.GetTable().GetAlias());
        Assert.Equal(JoinType.INNER, seconde.GetJoinType());
    }

    [Fact]
    public void UneJointureImbriqueeDeTypesMelesEstRefusee()
    {
        var parser = Imbriquee("LEFT");
        var ex = Assert.ThrowsAny<ConnectorException>(() => new NestedJoinNormalizer(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null));
        Assert.Contains("Normalization is not supported", ex.Message);
    }

    [Fact]
    public void UnDistinctSansAgregatDevientUnGroupBy()
    {
        var parser = new SqlParser("SELECT DISTINCT Nom, Prix FROM Produits");
        new DistinctRewriter(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);
        var select = parser.GetSelect();

        Assert.False(select.IsDistinct());
        Assert.Equal(2, select.GetGroupBy().Count);
    }

    [Fact]
    public void UnDistinctSurUnAgregatPasseDansUneRequeteImbriquee()
    {
        var parser = new SqlParser("SELECT DISTINCT COUNT(Nom) AS N FROM Produits WHERE Prix > 2");
        new DistinctRewriter(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);
        var select = parser.GetSelect();

        Assert.False(select.IsDistinct());
        Assert.Null(select.GetCriteria());
        Assert.True(select.GetTable().IsNestedQueryTable());
        var interne = Assert.IsType<SqlSelectStatement>(select.GetTable().GetQuery());
        Assert.NotNull(interne.GetCriteria());
        Assert.Equal("N", ((SqlColumn)Assert.Single(select.GetGroupBy())).GetName());
    }
}
