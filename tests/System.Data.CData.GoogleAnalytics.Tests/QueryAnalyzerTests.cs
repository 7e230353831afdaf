using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The statement checks of QueryAnalyzer: join conditions and window functions.</summary>
	public class QueryAnalyzerTests
	{
		private static SqlSelectStatement Parse(string sql)
		{
			return (SqlSelectStatement)new SqlParser(sql).GetStatement();
		}

		[Fact]
		public void AJoinIsValidOnlyWhenItsConditionComparesTwoColumns()
		{
			SqlSelectStatement columns = Parse("SELECT a.x FROM a INNER JOIN b ON a.x = b.y");
			SqlSelectStatement constant = Parse("SELECT a.x FROM a INNER JOIN b ON a.x = 1");

			Assert.True(QueryAnalyzer.AreJoinConditionsValid(columns.GetTable().GetJoin()));
			Assert.False(QueryAnalyzer.AreJoinConditionsValid(constant.GetTable().GetJoin()));
		}

		[Fact]
		public void AWindowFunctionIsFoundByItsName()
		{
			Assert.True(QueryAnalyzer.HasWindowColumn(Parse("SELECT _ROW_NUMBER_() FROM t").GetColumns()));
			Assert.False(QueryAnalyzer.HasWindowColumn(Parse("SELECT UPPER(a) FROM t").GetColumns()));
		}
	}
}
