using System.Collections.Generic;
using DataAccess;
using EvdeFen.Sql;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The statement checks of the driver's rewrite rules (NormalizationRule).</summary>
	public class NormalizationRuleTests
	{
		/// <summary>A rule that applies to queries with columns and a table, and records each statement it rewrites.</summary>
		private sealed class QueryRule : NormalizationRule
		{
			public readonly List<SqlStatement> Applied = new List<SqlStatement>();

			public QueryRule() : base(default(NormalizationOptions), null, new List<Exception>())
			{
			}

			protected internal override bool ShouldApply(SqlStatement statement) { return HasColumnsAndTable(statement); }

			protected internal override void ApplyRule(SqlStatement statement) { Applied.Add(statement); }
		}

		private static SqlStatement Parse(string sql)
		{
			return new SqlParser(sql).GetStatement();
		}

		[Fact]
		public void ProcessAppliesTheRuleOnlyToStatementsItAccepts()
		{
			QueryRule rule = new QueryRule();
			SqlStatement select = Parse("SELECT a, b FROM t");
			rule.Process(select);
			rule.Process(Parse("DELETE FROM t"));

			Assert.Single(rule.Applied);
			Assert.Same(select, rule.Applied[0]);
		}

		[Fact]
		public void DeleteNeedsOnlyATableWhileInsertAndUpdateNeedColumns()
		{
			Assert.True(QueryRule.IsDataModification(Parse("DELETE FROM t")));
			Assert.True(QueryRule.IsDataModification(Parse("UPDATE t SET a = 1")));
			Assert.True(QueryRule.IsDataModification(Parse("INSERT INTO t (a) VALUES (1)")));
			Assert.False(QueryRule.IsDataModification(Parse("SELECT a FROM t")));
			Assert.False(QueryRule.HasColumnsAndTable(Parse("DELETE FROM t")));
		}

		[Fact]
		public void ASelectWithoutATableReadsTheDummyTable()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT 1");
			SqlSelectStatement withTable = (SqlSelectStatement)Parse("SELECT a FROM t");
			DummyTableRule rule = new DummyTableRule(new List<Exception>());
			rule.Process(select);
			rule.Process(withTable);

			Assert.True(SqlUtilities.IsDummyTable(select.GetTable().GetName()));
			Assert.Equal("t", withTable.GetTable().GetName());
		}

		[Fact]
		public void AnEqualityOfTwoJoinedTablesMovesIntoTheJoin()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT p.x FROM a p INNER JOIN b q ON p.k = q.k WHERE p.id = q.id AND p.v = 2");
			new EquiInnerJoinRule(null, new List<Exception>()).Process(select);

			Assert.Equal("(p.k = q.k AND p.id = q.id)", select.GetTable().GetJoin().GetCondition().ToString());
			Assert.Equal("p.v = 2", select.GetCriteria().ToString());
		}

		[Fact]
		public void AFullJoinBecomesTheUnionOfItsLeftAndRightJoins()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT a.x FROM a FULL OUTER JOIN b ON a.k = b.k WHERE a.v = 2");
			new EquiJoinRule(null, new List<Exception>()).Process(select);

			Assert.Equal("SELECT q0.* FROM (SELECT \"a\".\"x\" FROM \"a\" LEFT OUTER JOIN \"b\" ON \"a\".\"k\" = \"b\".\"k\" WHERE \"a\".\"v\" = 2 UNION "
				+ "SELECT \"a\".\"x\" FROM \"a\" RIGHT OUTER JOIN \"b\" ON \"a\".\"k\" = \"b\".\"k\" WHERE \"a\".\"v\" = 2) AS q0", select.ToString());
		}

		[Fact]
		public void AChainOfConcatenationsBecomesOneConcat()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT a || b || c, a + b FROM t");
			SqlColumn sum = select.GetColumns().Get(1);
			new ConcatFlattenRule(null, new List<Exception>()).Process(select);

			SqlFormulaColumn concat = Assert.IsType<SqlFormulaColumn>(select.GetColumns().Get(0));
			Assert.Equal("CONCAT", concat.GetColumnName());
			Assert.Equal(3, concat.GetParameters().Size());
			Assert.Same(sum, select.GetColumns().Get(1));
		}

		[Fact]
		public void AFlattenedConcatKeepsItsAlias()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT a || b AS x FROM t");
			new ConcatFlattenRule(null, new List<Exception>()).Process(select);

			SqlFormulaColumn concat = Assert.IsType<SqlFormulaColumn>(select.GetColumns().Get(0));
			Assert.Equal("x", concat.GetAlias());
		}

		[Fact]
		public void EqualitiesOfOneColumnOredBecomeOneInList()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT a FROM t WHERE a = 1 OR b = 3 OR a = 2");
			new OrToInClauseRule(null, new List<Exception>()).Process(select);

			Assert.Equal("(b = 3 OR a IN (2, 1))", select.GetCriteria().ToString());
		}

		/// <summary>One table, t of GoogleAnalytics.Default, with columns a and b; u found twice.</summary>
		private sealed class Tables : IDataMetadata
		{
			public ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table) { return new[] { new ColumnInfo("a", "a"), new ColumnInfo("b", "b") }; }
			public TableInfo[] GetTableMetadata(string catalog, string schema, string table)
			{
				TableInfo info = new TableInfo("GoogleAnalytics", "Default", table, "TABLE", null, null, false, null);
				return table == "t" ? new[] { info } : table == "u" ? new[] { info, info } : new TableInfo[0];
			}
			public TableInfo[] GetViewMetadata(string catalog, string schema, string table) { return new TableInfo[0]; }
			public SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure) { return new SpParameterInfo[0]; }
			public string GetDefaultCatalog() { return "GoogleAnalytics"; }
			public string GetDefaultSchema() { return "Default"; }
		}

		[Fact]
		public void TablesWithoutCatalogOrSchemaTakeTheDefaults()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT a FROM s.t JOIN v ON t.k = v.k");
			new AnnotateTableNameRule(new Tables(), new List<Exception>()).Process(select);

			Assert.Equal(new[] { "GoogleAnalytics", "s" }, new[] { select.GetTable().GetCatalog(), select.GetTable().GetSchema() });
			Assert.Equal("Default", select.GetTable().GetJoin().GetTable().GetSchema());
		}

		[Fact]
		public void ATableGetsItsCatalogAndSchemaFromTheMetadata()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT a FROM t JOIN v ON t.k = v.k");
			List<Exception> errors = new List<Exception>();
			new ResolveObjectNamesRule(new Tables(), errors).Process(select);
			Assert.Equal("GoogleAnalytics", select.GetTable().GetCatalog());
			Assert.Equal("Default", select.GetTable().GetSchema());
			Assert.Null(select.GetTable().GetJoin().GetTable().GetSchema());

			new ResolveObjectNamesRule(new Tables(), errors).Process(Parse("SELECT a FROM u"));
			Assert.Contains("ambiguous", Assert.Single(errors).Message);
		}

		[Fact]
		public void AnUnaliasedFormulaKeepsItsShortGeneratedAlias()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT COUNT(a) FROM t");
			List<Exception> errors = new List<Exception>();
			new ReplaceAliasInProjectionRule(new Tables(), errors).Process(select);

			Assert.Empty(errors);
			Assert.Equal("COUNT(a)", select.GetColumns().Get(0).GetAlias());
			Assert.False(select.GetColumns().Get(0).HasAlias());
		}

		[Fact]
		public void AnUnaliasedFormulasLongGeneratedAliasIsCutTo128()
		{
			SqlSelectStatement select = (SqlSelectStatement)Parse("SELECT COUNT(" + new string('a', 140) + ") FROM t");
			new ReplaceAliasInProjectionRule(new Tables(), new List<Exception>()).Process(select);

			Assert.Equal("COUNT(" + new string('a', 122), select.GetColumns().Get(0).GetAlias());
			Assert.False(select.GetColumns().Get(0).HasAlias());
		}

		[Fact]
		public void AnAsteriskBecomesTheColumnsItStandsFor()
		{
			SqlSelectStatement derived = (SqlSelectStatement)Parse("SELECT * FROM (SELECT x AS w, y AS z FROM u) q");
			SqlSelectStatement source = (SqlSelectStatement)Parse("SELECT p.* FROM t p");
			new ExpandAsteriskRule(new Tables(), new List<Exception>()).Process(derived);
			new ExpandAsteriskRule(new Tables(), new List<Exception>()).Process(source);

			Assert.Equal(new[] { "w", "z" }, new[] { derived.GetColumns().Get(0).GetColumnName(), derived.GetColumns().Get(1).GetColumnName() });
			Assert.Equal(new[] { "a", "b" }, new[] { source.GetColumns().Get(0).GetColumnName(), source.GetColumns().Get(1).GetColumnName() });
			Assert.Equal("p", source.GetColumns().Get(1).GetTable().GetAlias());
		}
	}
}
