using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>expr() over expressions that open with a parenthesis.</summary>
	public class ExpressionParenthesesTests
	{
		private static string Evaluate(string expression)
		{
			return new MathExpression().Evaluate(null, new string[] { expression });
		}

		[Fact]
		public void AComparisonInParenthesesPrintsAsABoolean()
		{
			Assert.Equal("true", Evaluate("(2 > 1)"));
		}

		[Fact]
		public void AMinusAfterAnOpeningParenthesisNegates()
		{
			Assert.Equal("2", Evaluate("(-1 + 3)"));
		}
	}
}
