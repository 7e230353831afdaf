using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>088's DB2 dialect: column definitions and ALTER ... SET DATA TYPE.</summary>
	public class Db2ColumnDefinitionTests
	{
		[Fact]
		public void PrimaryKeyAfterNotNullMarksTheKey()
		{
			SqlColumnDefinition column = new Db2Dialect().ParseColumnDefinition(new SqlTokenizer("Id INT NOT NULL PRIMARY KEY"));
			Assert.True(column.IsKey);
			Assert.False(column.IsNullable);
		}

		[Fact]
		public void AlterDataTypeKeepsTheScale()
		{
			Db2Dialect dialect = new Db2Dialect();
			Assert.EndsWith("decimal(10,2)", dialect.BuildAlterAction(dialect.ParseAlterAction(new SqlTokenizer("ALTER c SET DATA TYPE decimal(10,2)"))));
		}
	}
}
