using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The driver's own rewriters and type rules, run over statements that the engine parses.
public class ODataSqlRewriteTests
{
    private sealed class Appliquer<T> where T : SqlModifier, new()
    {
        public static SqlSelectStatement Sur(string sql)
        {
            var parser = new SqlParser(sql);
            new T().Modify(parser);
            return parser.GetSelect();
        }
    }

    [Fact]
    public void UnTriSurUneConstanteTexteEstRetire()
    {
        var select = Appliquer<RedundantOrderByRemover>.Sur("SELECT Nom, Prix FROM Produits WHERE Prix > 2 ORDER BY 'x', Prix DESC");

        var tri = Assert.Single(select.GetOrderBy());
        Assert.False(tri.IsAscending());
        Assert.Equal("Prix", ((SqlColumn)tri.GetExpr()).GetName());
    }

    [Fact]
    public void LesColonnesCalculeesSansAliasSontNommeesDansLOrdre()
    {
        var select = Appliquer<UnnamedColumnNamer>.Sur("SELECT Nom, Prix * 2, Prix + 1 AS Plus, Prix - 1 FROM Produits");

        var colonnes = select.GetColumns();
        Assert.Equal("Nom", colonnes[0].GetName());
        Assert.Equal("Column0", colonnes[1].GetAlias());
        Assert.Equal("Plus", colonnes[2].GetAlias());
        Assert.Equal("Column1", colonnes[3].GetAlias());
    }

    [Fact]
    public void UneComparaisonValeurColonneEstRetourneeColonneEnTete()
    {
        var select = Appliquer<CriteriaNormalizer>.Sur("SELECT Nom FROM Produits WHERE 5 < Prix AND Nom = 'x'");

        var et = Assert.IsType<SqlCondition>(select.GetCriteria());
        var prix = Assert.IsType<SqlCriteria>(et.GetLeft());
        Assert.Equal("Prix", ((SqlColumn)prix.GetLeft()).GetName());
        Assert.Equal(ComparisonType.BIGGER, prix.GetOperator());
        Assert.IsType<SqlValueExpression>(prix.GetRight());
        var nom = Assert.IsType<SqlCriteria>(et.GetRight());
        Assert.Equal("Nom", ((SqlColumn)nom.GetLeft()).GetName());
    }

    [Theory]
    [InlineData("Edm.Int32", true, 11)]
    [InlineData("Edm.DateTimeOffset", true, 6)]
    [InlineData("Edm.Guid", true, 9)]
    [InlineData("Edm.Guid", false, 16)]
    [InlineData("Collection(Edm.Int32)", true, 16)]
    public void LesTypesEdmDonnentLeurCode(string edm, bool guid, int code)
    {
        Assert.Equal(code, EdmTypeMapper2.GetTypeCode(edm, guid));
    }

    [Fact]
    public void UnCritereDeJointureDuWhereRejointLeOnDeSaJointure()
    {
        var parser = new SqlParser("SELECT p.Nom FROM Produits p INNER JOIN Categories c ON p.Actif = 1 WHERE p.CatId = c.Id AND p.Prix > 2");
        new InnerJoinFlattener(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);
        var select = parser.GetSelect();

        var jointure = select.GetTable().GetJoin();
        Assert.Equal(JoinType.INNER, jointure.GetJoinType());
        Assert.Equal("c", jointure.GetTable().GetAlias());
        var on = Assert.IsType<SqlCondition>(jointure.GetCondition());
        var lien = Assert.IsType<SqlCriteria>(on.GetRight());
        Assert.Equal("CatId", ((SqlColumn)lien.GetLeft()).GetName());
        var reste = Assert.IsType<SqlCriteria>(select.GetCriteria());
        Assert.Equal("Prix", ((SqlColumn)reste.GetLeft()).GetName());
    }

    [Fact]
    public void UnExistsCorreleDevientUneSemiJointureEtUnExistsSansLienEstRefuse()
    {
        var parser = new SqlParser("SELECT p.Nom FROM Produits p WHERE EXISTS (SELECT c.Id FROM Categories c WHERE c.Id = p.CatId)");
        new SemiJoinNormalizer(NormalizationOptions.SemiAntiJoinEXISTS, null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);
        var select = parser.GetSelect();

        var jointure = select.GetTable().GetJoin();
        Assert.Equal(JoinType.LEFT_SEMI, jointure.GetJoinType());
        Assert.Equal("Categories", jointure.GetTable().GetName());
        Assert.IsType<SqlCriteria>(jointure.GetCondition());
        Assert.Null(select.GetCriteria());

        var sansLien = new SqlParser("SELECT p.Nom FROM Produits p WHERE EXISTS (SELECT c.Id FROM Categories c WHERE c.Actif = 1)");
        var ex = Assert.ThrowsAny<ConnectorException>(() => new SemiJoinNormalizer(NormalizationOptions.SemiAntiJoinEXISTS, null, new Collections.Generic.List<Exception>()).Rewrite(sansLien.GetStatement(), null));
        Assert.Contains("Normalization is not supported", ex.Message);
    }

    [Fact]
    public void UneRequeteImbriqueeSeFondDansLaRequeteQuiLaLit()
    {
        var parser = new SqlParser("SELECT q.Nom FROM (SELECT Nom, Prix FROM Produits WHERE Prix > 2) q WHERE q.Nom = 'x'");
        var erreurs = new Collections.Generic.List<Exception>();
        new NestedQueryNormalizer(null, erreurs).Rewrite(parser.GetStatement(), null);
        var select = parser.GetSelect();

        Assert.Empty(erreurs);
        Assert.Equal("Produits", select.GetTable().GetName());
        Assert.False(select.GetTable().IsNestedQueryTable());
        var et = Assert.IsType<SqlCondition>(select.GetCriteria());
        Assert.Equal(SqlLogicalOperator.And, et.GetLogicOp());
        var colonne = Assert.IsType<SqlGeneralColumn>(Assert.Single(select.GetColumns()));
        Assert.Equal("Nom", colonne.GetName());
        var sql = SqlBuilder.CreateBuilder().Build(parser.GetStatement());
        Assert.StartsWith("SELECT \"q\".\"Nom\" FROM \"Produits\" AS \"q\" WHERE ", sql);
        Assert.Contains("\"q\".\"Prix\" > 2", sql);
        Assert.Contains("\"q\".\"Nom\" = 'x'", sql);
    }

    // The columns of Produits: Prix a double (8), Le a date-time (6).
    private sealed class Colonnes : IDataMetadata
    {
        public ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table) => new ColumnInfo[]
        {
            new MetaInfo(1, "", "", "", "Produits", "Prix", "Prix", 8, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null),
            new MetaInfo(2, "", "", "", "Produits", "Le", "Le", 6, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null),
        };
        public TableInfo[] GetTableMetadata(string catalog, string schema, string table) => new TableInfo[0];
        public TableInfo[] GetViewMetadata(string catalog, string schema, string table) => new TableInfo[0];
        public SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure) => new SpParameterInfo[0];
        public string GetDefaultCatalog() => null;
        public string GetDefaultSchema() => null;
    }

    [Fact]
    public void DeuxBornesDUneColonneSousUnEtGardentLaPlusEtroite()
    {
        var parser = new SqlParser("SELECT Nom FROM Produits WHERE Prix > 3 AND Prix >= 5.5 AND Le < '2024-03-01' AND Le < '2024-02-01'");
        new RangeCriteriaCombiner(null, new Collections.Generic.List<Exception>(), parser.GetStatement()).Rewrite(parser.GetStatement(), new Colonnes());

        var sql = SqlBuilder.CreateBuilder().Build(parser.GetStatement());
        Assert.Contains("\"Prix\" >= 5.5", sql);
        Assert.DoesNotContain("> 3", sql);
        Assert.Contains("'2024-02-01'", sql);
        Assert.DoesNotContain("'2024-03-01'", sql);
    }

    [Fact]
    public void UnAliasRepeteDansLaListeEstNumerote()
    {
        var parser = new SqlParser("SELECT Nom AS x, Prix AS x, COUNT(*) AS n FROM Produits GROUP BY Nom, Prix");
        new DuplicateAliasRenamer(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);

        var colonnes = parser.GetSelect().GetColumns();
        Assert.Equal(new[] { "x", "x1", "n" }, new[] { colonnes[0].GetAlias(), colonnes[1].GetAlias(), colonnes[2].GetAlias() });
        Assert.Equal("Prix", colonnes[1].GetName());
    }

    [Fact]
    public void UneEtoileSeDevelopperEnColonnesDesTablesDuFrom()
    {
        var parser = new SqlParser("SELECT * FROM (SELECT Nom AS n, Prix AS p FROM Produits) q JOIN Produits r ON q.n = r.Nom");
        new WildcardExpander(null, new Collections.Generic.List<Exception>(), true).Rewrite(parser.GetStatement(), new Colonnes());

        var sql = SqlBuilder.CreateBuilder().Build(parser.GetStatement());
        Assert.StartsWith("SELECT \"q\".\"n\", \"q\".\"p\", \"r\".\"Prix\", \"r\".\"Le\" FROM ", sql);
    }

    [Fact]
    public void UneJointureADroiteDevientUneJointureAGaucheInversee()
    {
        var parser = new SqlParser("SELECT p.Nom, c.Nom FROM Produits p RIGHT JOIN Categories c ON p.CatId = c.Id");
        new RightJoinRewriter(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);

        var table = parser.GetSelect().GetTable();
        Assert.Equal("Categories", table.GetName());
        Assert.Equal(JoinType.LEFT, table.GetJoin().GetJoinType());
        Assert.Equal("Produits", table.GetJoin().GetTable().GetName());
    }

    [Fact]
    public void UnFiltreDuOnDUneJointureInternePasseAuWhere()
    {
        var parser = new SqlParser("SELECT Nom FROM Produits p INNER JOIN Categories c ON p.CatId = c.Id AND c.Actif = 1 WHERE p.Prix > 2");
        new InnerJoinFlattener2(null, new Collections.Generic.List<Exception>()).Rewrite(parser.GetStatement(), null);

        var sql = SqlBuilder.CreateBuilder().Build(parser.GetStatement());
        Assert.Equal("SELECT \"p\".\"Nom\" FROM \"Produits\" AS \"p\" INNER JOIN \"Categories\" AS \"c\" ON \"p\".\"CatId\" = \"c\".\"Id\" WHERE (\"p\".\"Prix\" > 2 AND \"c\".\"Actif\" = 1)", sql);
    }
}
