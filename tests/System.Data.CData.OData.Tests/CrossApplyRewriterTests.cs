using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The CROSS APPLY reader's rewrite of a query to the one its source runs (SQLToResult.cs); the engine's
// parser reads no CROSS APPLY, so the test puts it on the parsed table in code.
public class CrossApplyRewriterTests
{
    [Fact]
    public void LaRequeteSimplifieeLitLaColonneDeLaFonctionSansSesColonnesDeclarees()
    {
        var parser = new SqlParser("SELECT Id, Etiquette FROM Produits WHERE Etiquette = 'a' AND Id > 2");
        var arguments = new SqlCollection<SqlExpression>();
        arguments.Add(new SqlGeneralColumn((SqlTable)null, "Etiquettes"));
        arguments.Add(new SqlValueExpression(SqlValueType.STRING, "/"));
        var colonnes = new SqlCollection<SqlColumnDefinition>();
        colonnes.Add(new SqlColumnDefinition("Etiquette"));
        parser.GetSelect().GetTable().SetCrossApply(new SqlCrossApply(SqlTable.CreatePseudoTable("ca"), new SqlFormulaColumn("STRING_SPLIT", arguments), colonnes));
        var nombre = new int[1];

        var simplifiee = CrossApplyRewriter.SimplifyQuery(new SQLQuery(parser, 0), nombre);

        var select = simplifiee.GetQuery().GetSelect();
        Assert.Equal(1, nombre[0]);
        Assert.Equal(new[] { "Id", "Etiquettes" }, select.GetColumns().Select(c => c.GetColumnName()).ToArray());
        Assert.Equal("__ca__1", select.GetColumns().Get(1).GetAlias());
        Assert.False(select.GetTable().HasCrossApply());
        Assert.Equal("/", CrossApplyRewriter.GetPathArgument(parser.GetSelect().GetTable().GetCrossApply()));
        var reste = Assert.IsType<SqlCriteria>(select.GetCriteria());
        Assert.Equal("Id", ((SqlColumn)reste.GetLeft()).GetColumnName());
    }
}
