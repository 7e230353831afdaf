using System.Collections.Generic;
using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>An IN list ORed with a nested OR that compares the same column for equality.</summary>
	public class InListOrMergeTests
	{
		[Fact]
		public void TheNestedEqualityJoinsTheInList()
		{
			SqlSelectStatement select = (SqlSelectStatement)new SqlParser("SELECT a FROM t WHERE a IN (1, 2) OR (a = 3 OR b = 4)").GetStatement();
			List<Exception> errors = new List<Exception>();

			new OrToInClauseRule(null, errors).Process(select);

			Assert.Empty(errors);
			Assert.Contains("a IN (1, 2, 3)", select.GetCriteria().ToString());
		}
	}
}
