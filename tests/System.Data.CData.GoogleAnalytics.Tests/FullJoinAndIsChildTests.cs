using System.Collections.Generic;
using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>FULL JOIN paging and ISCHILD's direction.</summary>
	public class FullJoinAndIsChildTests
	{
		[Fact]
		public void ALimitedFullJoinLimitsTheUnion()
		{
			SqlSelectStatement select = (SqlSelectStatement)new SqlParser("SELECT a.x FROM a FULL OUTER JOIN b ON a.k = b.k LIMIT 10").GetStatement();
			new EquiJoinRule(null, new List<Exception>()).Process(select);

			Assert.Equal("SELECT * FROM (SELECT \"a\".\"x\" FROM \"a\" LEFT OUTER JOIN \"b\" ON \"a\".\"k\" = \"b\".\"k\" UNION "
				+ "SELECT \"a\".\"x\" FROM \"a\" RIGHT OUTER JOIN \"b\" ON \"a\".\"k\" = \"b\".\"k\") AS \"q0\" LIMIT 10", SqlBuilder.CreateBuilder().Build(select));
		}

		[Theory]
		[InlineData("/data", "/data/x", "true")]
		[InlineData("/data/x", "/data", "false")]
		[InlineData("/data", "/database", "false")]
		public void IsChildTestsTheParameterPathUnderTheAttributePath(string attribute, string path, string expected)
		{
			Assert.Equal(expected, new IsChildPathFormatter().Format(attribute, new[] { path }));
		}
	}
}
