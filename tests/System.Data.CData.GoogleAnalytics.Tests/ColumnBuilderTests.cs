using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The column copies that the rewriters make through ColumnBuilder.</summary>
	public class ColumnBuilderTests
	{
		[Fact]
		public void AColumnTakesTheNewAliasAndTableAndKeepsItsName()
		{
			SqlGeneralColumn source = new SqlGeneralColumn(new SqlTable("Sessions"), "country", "c");

			SqlColumn built = (SqlColumn)new ColumnBuilder().WithExpression(source).WithAlias("land").WithTable(new SqlTable("t1")).Build();

			Assert.IsType<SqlGeneralColumn>(built);
			Assert.Equal("country", built.GetColumnName());
			Assert.Equal("land", built.GetAlias());
			Assert.Equal("t1", built.GetTable().GetName());
		}

		[Fact]
		public void AFormulaWithoutAliasIsReturnedItself()
		{
			SqlFormulaColumn formula = new SqlFormulaColumn("COUNT", new SqlCollection<SqlExpression>());

			Assert.Same(formula, new ColumnBuilder().WithExpression(formula).Build());
		}
	}
}
