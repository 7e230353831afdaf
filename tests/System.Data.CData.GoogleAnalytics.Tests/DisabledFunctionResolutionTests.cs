using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>With source function resolution disabled, COUNT_BIG is an aggregate computed locally.</summary>
	public class DisabledFunctionResolutionTests
	{
		[Fact]
		public void CountBigGetsTheLocalAggregate()
		{
			SqlFormulaColumn column = new SqlFormulaColumn("COUNT_BIG", new SqlCollection<SqlExpression>());

			IFunction function = SqlFunctionResolver.ResolveColumnFunction(new SqlFunctionResolver(null), null, null, column, "Disable");

			Assert.IsType<CountBigFunction>(function);
		}
	}
}
