using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>A comparison written value first (5 &lt; a) reaches the caller turned round (a &gt; 5).</summary>
	public class ValueFirstComparisonTests
	{
		[Fact]
		public void TheOperatorIsReversed()
		{
			SqlCriteria criteria = (SqlCriteria)((SqlSelectStatement)new SqlParser("SELECT a FROM t WHERE 5 < a").GetStatement()).GetCriteria();
			ComparisonType op = criteria.GetOperator();
			ProviderHelpers.TryAddCriteria(criteria, new ColumnBinding(), new ColumnBinding(), new DataAccess.ColumnInfoCollection(), ref op, null);
			Assert.Equal(ComparisonType.BIGGER, op);
		}
	}
}
