using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>088's PostgreSQL dialect (Dialect2.cs) over the engine's parser.</summary>
	public class DialectTests
	{
		[Fact]
		public void ACopyStatementKeepsItsTableColumnsAndPath()
		{
			SqlParser parser = new SqlParser("COPY Ventes (Id, Region) FROM 'ventes.csv' WITH CSV HEADER", new PostgreSqlDialect());

			SqlCopyFromStatement copy = Assert.IsType<SqlCopyFromStatement>(parser.GetStatement());
			Assert.Equal("ventes.csv", copy.GetPath());
			Assert.Equal(2, copy.GetColumns().Count);
		}

		[Fact]
		public void ACopyWithoutATableIsMalformed()
		{
			Exception error = Assert.ThrowsAny<Exception>(() => new SqlParser("COPY", new PostgreSqlDialect()).GetStatement());
			Assert.Contains("Expected table name", error.Message);
		}
	}
}
