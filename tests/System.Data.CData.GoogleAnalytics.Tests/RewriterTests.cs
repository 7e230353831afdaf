using System.Collections.Generic;
using System.Data;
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

		[Fact]
		public void ALiteralOfTheCriteriaBecomesANumberedParameterButIsNullStays()
		{
			SqlParser parser = new SqlParser("SELECT a FROM t WHERE a = 5 AND b IS NULL");

			Assert.True(new LiteralParameterizer().Modify(parser));

			SqlStatement statement = parser.GetStatement();
			SqlValueExpression parameter = (SqlValueExpression)statement.GetParameterList().Get(0);
			Assert.Equal(1, statement.GetParameterList().Size());
			Assert.Equal("@1", parameter.GetParameterName());
			Assert.Equal("5", parameter.Evaluate().GetValueAsString(null));
		}

		[Fact]
		public void IfBecomesACaseThatTheEngineEvaluatesOnEachRowAndWritesBack()
		{
			DataTable t = new DataTable("t");
			t.Columns.Add("n", typeof(long));
			t.Rows.Add(9L);
			t.Rows.Add(2L);
			SqlParser parser = new SqlParser("SELECT IF(n > 5, 'big', 'small') FROM t");
			SqlFormulaColumn f = (SqlFormulaColumn)parser.GetSelect().GetColumns()[0];

			SqlColumn rewritten = (SqlColumn)new IfRewriter().Rewrite(f);
			parser.GetSelect().GetColumns()[0] = rewritten;
			DataTable result = new SqlExecutor(x => t, null).ExecuteQuery(parser);

			// Unaliased, the result column is named by the IF's text.
			Assert.Equal(new object[] { "big", "small" }, new[] { result.Rows[0]["IF(n > 5, 'big', 'small')"], result.Rows[1]["IF(n > 5, 'big', 'small')"] });
			Assert.Equal("CASE WHEN \"n\" > 5 THEN 'big' ELSE 'small' END", SqlBuilder.CreateBuilder().Build(rewritten));
		}

		[Fact]
		public void AnUnaliasedIfIsWrittenAsItsTextWithItsQuotesDoubled()
		{
			SqlParser parser = new SqlParser("SELECT IF(n IN (SELECT n FROM t), 1, 0) FROM t");

			parser.GetSelect().GetColumns()[0] = (SqlColumn)new IfRewriter().Rewrite(parser.GetSelect().GetColumns()[0]);

			Assert.Equal("SELECT CASE WHEN \"n\" IN (SELECT \"n\" FROM \"t\") THEN 1 ELSE 0 END AS \"IF(n IN (SELECT n FROM \"\"t\"\"), 1, 0)\" FROM \"t\"", SqlBuilder.CreateBuilder().Build(parser.GetStatement()));
		}

		[Fact]
		public void AFormulaWhoseNameOccursOnceIsAliasedByIt()
		{
			SqlParser parser = new SqlParser("SELECT COUNT(a), COUNT(b), SUM(c) FROM t");

			new ColumnOrderingModifier().Modify(parser);

			SqlCollection<SqlColumn> columns = ((SqlSelectStatement)parser.GetStatement()).GetColumns();
			Assert.False(columns.Get(0).HasAlias());
			Assert.False(columns.Get(1).HasAlias());
			Assert.Equal("SUM", columns.Get(2).GetAlias());
		}
	}
}
