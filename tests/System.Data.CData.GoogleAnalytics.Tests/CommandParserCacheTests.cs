using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The command's parsed statements are cached by exact text.</summary>
	public class CommandParserCacheTests
	{
		[Fact]
		public void TextsDifferingInLiteralCaseGetTheirOwnParser()
		{
			using GoogleAnalyticsCommand command = new GoogleAnalyticsCommand();
			SqlParser lower = command.GetSqlParser("SELECT * FROM Accounts WHERE Name = 'a'");
			Assert.Same(lower, command.GetSqlParser("SELECT * FROM Accounts WHERE Name = 'a'"));
			Assert.NotSame(lower, command.GetSqlParser("SELECT * FROM Accounts WHERE Name = 'A'"));
		}
	}
}
