using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>CriteriaRewriter: the WHERE conditions of a query read into one filter per column.</summary>
	public class CriteriaRewriterTests
	{
		[Fact]
		public void EachColumnConditionIsRecordedUnderItsLowerCasedName()
		{
			KeyValueMap<string, ColumnFilter> criteria = new KeyValueMap<string, ColumnFilter>();

			new CriteriaRewriter(criteria).Modify(new SqlParser("SELECT * FROM Traffic WHERE Country = 'FR' AND 10 < Sessions"));

			Assert.Equal("FR", criteria.J("country").GetValue());
			Assert.Equal("10", criteria.J("sessions").GetValue());
		}

		[Fact]
		public void AnInListIsReplacedByTheOneValueOfItsQuery()
		{
			SqlParser parser = new SqlParser("SELECT * FROM Traffic WHERE Country IN ('FR', 'DE') AND Sessions > 10");

			new CriteriaRewriter("Country", "DE", 0).Modify(parser);

			SqlCriteria country = (SqlCriteria)((SqlCondition)parser.GetSelect().GetCriteria()).GetLeft();
			Assert.Equal(ComparisonType.EQUAL, country.GetOperator());
			Assert.Equal("DE", country.GetRight().Evaluate().GetValueAsString(null));
		}
	}
}
