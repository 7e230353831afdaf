using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>An absolute path of one step matched against a root element and its children.</summary>
	public class OneStepPathMatchTests
	{
		[Fact]
		public void APathOfOneStepAcceptsTheRootAndNotItsChild()
		{
			PathMatcher matcher = new PathMatcher();
			Assert.Equal(0, matcher.ParsePath("/a"));
			PrefixMap root = new PrefixMap();
			root.SetLabel("a");
			PrefixMap child = new PrefixMap();
			child.SetLabel("b");

			matcher.AdvanceState(null, root);
			Assert.True(matcher.Accepts(root));
			matcher.AdvanceState(root, child);
			Assert.False(matcher.Accepts(child));
		}
	}
}
