using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The EDI schema tree: loop tags and documents, occurrence errors.</summary>
	public class EdiSchemaTests
	{
		[Fact]
		public void LoopTakesTheTagOfItsFirstSegmentAndWritesItselfAsALoopElement()
		{
			EdiSegmentDefinition segment = new EdiSegmentDefinition();
			segment.SetTag("N1");
			LoopNode inner = new LoopNode();
			inner.AddChild(segment);
			LoopNode loop = new LoopNode();
			loop.SetName("Party");
			loop.SetMaxOccurs(200);
			loop.AddChild(inner);

			Assert.Equal("N1", loop.GetTag());
			Assert.Equal("{ N1[1,200] }", loop.ToString());

			EdiDocumentNode document = loop.ToDocument();
			Assert.Equal("loop", document.GetName());
			Assert.Equal("Party", document.GetAttribute("name"));
			Assert.Equal("200", document.GetAttribute("maxOccurs"));
			Assert.Equal(1, document.ChildCount());
			Assert.Equal("loop", document.GetChild(0).GetName());
		}

		[Fact]
		public void TooManyOccurrencesAreReportedOnceAndTooFewAlways()
		{
			EdiSegmentDefinition segment = new EdiSegmentDefinition();
			segment.SetTag("N1");
			LoopNode loop = new LoopNode();
			loop.AddChild(segment);
			loop.SetMinOccurs(2);
			loop.SetMaxOccurs(3);
			ErrorCounter counter = new ErrorCounter();

			loop.ReportCount(counter, 4, 0, "", 1, 1);
			loop.ReportCount(counter, 5, 0, "", 1, 1);
			Assert.Equal(1, counter.GetCount());

			loop.ReportCount(counter, 1, 0, "", 1, 1);
			loop.ReportCount(counter, 2, 0, "", 1, 1);
			Assert.Equal(2, counter.GetCount());

			loop.ReportMissing(counter, 0, "", 1, 1);
			Assert.Equal(3, counter.GetCount());
		}
	}
}
