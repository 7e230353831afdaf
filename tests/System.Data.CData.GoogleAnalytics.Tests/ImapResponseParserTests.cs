using System.Text;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ResponseParser: the items of an IMAP response line (a quoted string with its escapes undone, a literal, an atom).</summary>
	public class ImapResponseParserTests
	{
		[Fact]
		public void AQuotedStringALiteralAndAnAtomAreReadInTurn()
		{
			ResponseParser parser = new ResponseParser(Encoding.ASCII.GetBytes("\"say \\\"hi\\\"\" {5}\r\nhello NIL"));

			Assert.Equal("say \"hi\"", Encoding.ASCII.GetString(parser.ReadNext()));
			Assert.Equal("hello", Encoding.ASCII.GetString(parser.ReadNext()));
			Assert.Equal("NIL", Encoding.ASCII.GetString(parser.ReadNext()));
			Assert.False(parser.HasMore());
		}
	}
}
