using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>OracleParameterParser: a data source descriptor as users write it.</summary>
	public class OracleParameterParseTests
	{
		[Fact]
		public void ADescriptorEndingInANewlineParses()
		{
			OracleParameterParser parser = new OracleParameterParser();

			parser.Parse("DESCRIPTION=(HOST=db1)(PORT=1521)\n");

			ParameterEntry description = parser.Find("DESCRIPTION");
			Assert.Equal(2, description.GetCount());
			Assert.Equal("1521", description.GetItem(1).GetText());
		}
	}
}
