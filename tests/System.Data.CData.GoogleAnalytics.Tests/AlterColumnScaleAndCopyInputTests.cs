using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ALTER COLUMN types keep their scale, and COPY without quoted input is reported as malformed SQL.</summary>
	public class AlterColumnScaleAndCopyInputTests
	{
		private static string Rebuilt(Dialect dialect, string action)
		{
			return dialect.BuildAlterAction(dialect.ParseAlterAction(new SqlTokenizer(action)));
		}

		[Fact]
		public void APostgreSqlAlterColumnKeepsTheScale()
		{
			Assert.EndsWith("(10,2)", Rebuilt(new PostgreSqlDialect(), "ALTER COLUMN Prix TYPE numeric(10,2)"));
		}

		[Fact]
		public void ASqlServerAlterColumnKeepsTheScale()
		{
			Assert.EndsWith("(10,2)", Rebuilt(new SqlServerDialect(), "ALTER COLUMN Prix decimal(10,2)"));
		}

		[Fact]
		public void ACopyFromStdinIsMalformedSql()
		{
			Exception error = Assert.ThrowsAny<Exception>(() => new SqlParser("COPY Ventes FROM STDIN", new PostgreSqlDialect()).GetStatement());
			Assert.IsNotType<IndexOutOfRangeException>(error);
			Assert.Contains("Expected quoted data", error.Message);
		}
	}
}
