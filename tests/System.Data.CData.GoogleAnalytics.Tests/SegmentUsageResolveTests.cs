using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The elements of an EDI segment usage (SegmentUsage) that inherits its segment's elements.</summary>
	public class SegmentUsageResolveTests
	{
		[Fact]
		public void AnInheritingUsageHasItsSegmentsElementsAndItsOwnAddedOnes()
		{
			SegmentDefinition segment = new SegmentDefinition("N1");
			segment.AddElementName("N101");
			segment.AddElementName("N102");
			SegmentUsage usage = new SegmentUsage();
			segment.AddChild(usage);
			usage.SetInheritsParent(true);
			usage.AddElement("N103", true);

			Assert.Equal(new object[] { "N101", "N102", "N103" }, usage.GetResolvedElements().ToArray());
		}
	}
}
