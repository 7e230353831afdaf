using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The XPath lookups of XmlTextParser's DOM.</summary>
	public class XmlPathTests
	{
		private static XmlTextParser Parse(string xml)
		{
			XmlTextParser parser = new XmlTextParser(null, null);
			parser.SetBuildDom(true);
			parser.FeedString(xml);
			parser.FinishDocument();
			return parser;
		}

		[Fact]
		public void SelectsByNameAndPositionAndResolvesThePath()
		{
			XmlTextParser parser = Parse("<s:Envelope xmlns:s=\"urn:s\"><s:Body><x>1</x><y>2</y><x>3</x></s:Body></s:Envelope>");

			Assert.True(parser.SelectPath("/Envelope/Body/[3]"));
			Assert.Equal("3", parser.GetDomText());
			Assert.Equal("/s:Envelope[1]/s:Body[1]/x[2]", parser.GetLastXPath());
			Assert.True(parser.SelectPath("/Envelope/Body/x[1]"));
			Assert.Equal("1", parser.GetDomText());
			Assert.Equal(3, parser.SelectPath("..") ? parser.GetSelectedNodes().Count : -1);
		}

		[Fact]
		public void TheSelectedElementsAttributesAreRead()
		{
			XmlTextParser parser = Parse("<a><b type=\"Segment\" id='7'/></a>");

			Assert.True(parser.SelectPath("/a/b"));
			Assert.Equal("Segment", parser.GetAttributeValue("type"));
			Assert.Equal("7", parser.GetAttributeValue("id"));
			Assert.Equal("", parser.GetAttributeValue("missing"));
		}

		[Fact]
		public void AnUnquotedValueKeepsTheTextAroundAnEntity()
		{
			XmlTextParser parser = Parse("<a><b id=x&amp;y></b></a>");

			Assert.True(parser.SelectPath("/a/b"));
			Assert.Equal("x&y", parser.GetAttributeValue("id"));
		}

		[Fact]
		public void AMissingStepFindsNothingAndValidatePathThrows()
		{
			XmlTextParser parser = Parse("<a><b/></a>");

			Assert.False(parser.HasPath("/a/c"));
			Assert.False(parser.HasPath("/b"));
			Assert.Throws<EdiException>(() => parser.ValidatePath("/a/b[2]"));
		}
	}
}
