using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The array and text formatters given an empty or missing attribute.</summary>
	public class EmptyArgumentFormatterTests
	{
		[Fact]
		public void TheMedianOfAnEmptyOrMissingArrayIsZero()
		{
			Assert.Equal("0", new ArrayMedian().Invoke(new string[0], null));
			Assert.Equal("0", new ArrayMedian().Invoke(null, null));
		}

		[Fact]
		public void AMissingArrayHasNoMode()
		{
			Assert.Equal("", new ArrayMode().Invoke(null, null));
		}

		[Fact]
		public void TheCharacterCodeOfEmptyTextIsZero()
		{
			Assert.Equal("0", new AsciiFunction2().Evaluate(new[] { "" }));
			Assert.Equal("0", new Unicode2().Evaluate(new[] { "" }));
		}
	}
}
