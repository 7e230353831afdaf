using System.Collections.Generic;
using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The rewrite rules whose rewriters walk the statement (SqlModifier).</summary>
	public class RewriterTests
	{
		[Fact]
		public void AConstantTextOrderTermIsDropped()
		{
			SqlSelectStatement select = (SqlSelectStatement)new SqlParser("SELECT a FROM t ORDER BY 'x', a").GetStatement();
			List<Exception> errors = new List<Exception>();

			new StrExprOrderByRule(null, errors).Process(select);

			Assert.Empty(errors);
			Assert.Single(select.GetOrderBy());
		}

		[Fact]
		public void ADefinedColumnResolvesByItsNameAndAnUnknownOneThrows()
		{
			ColumnMetadataResolver resolver = new ColumnMetadataResolver(new[] { new ColumnDefinition2("Sessions", 10, 16) });

			ColumnInfo info = resolver.Resolve(null, new SqlGeneralColumn("sessions"));

			Assert.Equal("Sessions", info.GetColumnName());
			Assert.Equal(16, info.GetDataType());
			Assert.Throws<Exception>(() => resolver.Resolve(null, new SqlGeneralColumn("users")));
		}
	}
}
