using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The key index of a metadata collection (SearchableCollection) after the list changes.</summary>
	public class SearchableCollectionIndexTests
	{
		private sealed class Names : SearchableCollection<string>
		{
			public Names(params string[] names) : base(names) { }
			public override int Compare(string left, string right) { return string.CompareOrdinal(left, right); }
			protected internal override string GetKey(string item) { return item; }
			public string Find(string key) { return GetByKey(key); }
		}

		[Fact]
		public void AKeyLookupAfterSortingFindsTheItemOfThatKey()
		{
			Names names = new Names("b", "a");
			Assert.True(names.ContainsKey("b"));

			names.Sort();

			Assert.Equal("b", names.Find("b"));
		}
	}
}
