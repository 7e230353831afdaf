using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ParameterResolver: parameter values written into the SQL text in place of their markers.</summary>
	public class ParameterResolverTests
	{
		[Fact]
		public void PositionalMarkersTakeTheValuesInOrder()
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("1", 4, 5));
			parameters.Add(new QueryParameter("2", "O'Brien"));
			string sql = new ParameterResolver().ResolveParameters("SELECT * FROM t WHERE a = ? AND b = ?", parameters);
			Assert.Equal("SELECT * FROM t WHERE a = 5 AND b = 'O''Brien'", sql);
		}

		[Fact]
		public void NamedMarkersAreFoundByName()
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("@name", "x"));
			string sql = new ParameterResolver().ResolveParameters("SELECT * FROM t WHERE n = @name ORDER BY n", parameters);
			Assert.Equal("SELECT * FROM t WHERE n = 'x' ORDER BY n", sql);
		}

		[Fact]
		public void WithoutParametersTheTextIsUnchanged()
		{
			Assert.Equal("SELECT ?", new ParameterResolver().ResolveParameters("SELECT ?", new QueryParameterCollection()));
		}
	}
}
