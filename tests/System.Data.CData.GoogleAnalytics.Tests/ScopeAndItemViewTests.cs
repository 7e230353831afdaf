using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>JsonXmlWriter's stack of nested JSON values (ScopeStack) and the script item view's read-only guard (MirorelItemView).</summary>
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
		public void AReadOnlyItemViewRefusesANamespaceDeclaration()
		{
			Assert.Throws<ReadOnlyException>(() => new MirorelItemView(new DataItem()).SetDirect("rss", "urn:y"));
		}
	}
}
