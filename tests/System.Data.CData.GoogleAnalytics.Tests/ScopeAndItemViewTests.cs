using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>JsonXmlWriter's stack of nested JSON values (ScopeStack) and the script item view's namespace declarations (MirorelItemView).</summary>
	public class ScopeAndItemViewTests
	{
		[Fact]
		public void EachOpenScopeWritesTheObjectBuiltSinceItWasPushed()
		{
			ScopeStack scopes = new ScopeStack();
			scopes.Push("address");
			scopes.ApplyToAll("address");
			scopes.SetOnAll("city", "Oslo \"N\"");
			scopes.FinishAll();

			Assert.True(scopes.TopIsValid());
			Assert.Equal("address", scopes.TopName());
			Assert.Equal("{\"city\":\"Oslo \\\"N\\\"\"}", scopes.TopToString());
		}

		[Fact]
		public void AnEmptyObjectIsLeftOut()
		{
			ScopeStack scopes = new ScopeStack();
			scopes.Push("tags");
			scopes.AppendToAll("tags");
			scopes.FinishAll();

			Assert.Equal("", scopes.TopToString());
		}

		[Fact]
		public void ANamespacePrefixIsDeclaredInLowerCaseAndAnInvalidOneIsIgnored()
		{
			MirorelItemView item = new MirorelItemView(new DataItem(), true);
			item.SetDirect("Rss", "http://purl.org/rss/1.0/");
			item.SetDirect("a-b", "urn:x");

			Assert.Equal("http://purl.org/rss/1.0/", item.GetDisplayValue("RSS"));
			Assert.Null(item.GetDisplayValue("a-b"));
			Assert.Throws<ReadOnlyException>(() => new MirorelItemView(new DataItem()).SetDirect("rss", "urn:y"));
		}
	}
}
