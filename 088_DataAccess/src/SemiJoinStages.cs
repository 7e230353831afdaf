using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The stage of TableExprQueryStage and the semi-join rules (src/NormalizationPipeline.cs, SemiAntiJoinInRule.cs, SemiAntiJoinExistsRule.cs)
	/// after ConditionWrapper, which no part of 088 holds: a sub-query in FROM, and a sub-query joined without joins of its
	/// own, is folded into the outer SELECT when it can be (one table, no DISTINCT, window function or UNION, limits and
	/// ORDER BY on one side only, ...), its select items put for the outer references to them, its WHERE, HAVING, GROUP BY,
	/// ORDER BY and limits joined to the outer ones; a FROM sub-query that cannot be folded throws, a joined one is
	/// skipped with its error kept. It follows 087's readable twin QueryNormalizer (087_SqlFunctions/src/SqlFunctions/
	/// QueryNormalizer.cs) with its SubQueryColumnRewriter and OuterColumnRewriter, under 088's names (NormalizationStage,
	/// TableAliasVisitor, CriteriaChecks a/C/p for RewriteExpression/ReplaceJoin/AddJoin, SqlNames.NamesEqual).
	/// </summary>
	internal sealed class SemiJoinRewriter : NormalizationStage
	{
		public SemiJoinRewriter(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			SqlQueryStatement query = (SqlQueryStatement)statement;
			query.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			SqlTable table = query.GetTable();
			if (table == null || table.GetPivot() != null)
			{
				return;
			}
			Clauses clauses = Clauses.Of((SqlSelectStatement)query);
			if (table.IsNestedQueryTable())
			{
				EnsureMergeable(query, table.GetQuery());
				if (table.GetQuery().GetTable() == null)
				{
					table.GetQuery().SetTable(new SqlTable("NO_TABLE_QUERY_TABLE"));
				}
				SqlTable merged = Merge(clauses, table.GetQuery(), table.GetAlias());
				if (table.HasJoin())
				{
					SubqueryColumns columns = new SubqueryColumns(new SqlTable(table.GetQuery(), table.GetAlias()));
					table = CriteriaChecks.p(merged, table.GetJoin().GetTable(), table.GetJoin().GetJoinType(), table.GetJoin().HasOuter(), table.GetJoin().IsEach(), table.GetJoin().GetCondition());
					SqlTable current = table;
					while (current.HasJoin())
					{
						SqlJoin join = current.GetJoin();
						SqlConditionNode condition = (SqlConditionNode)CriteriaChecks.a(join.GetCondition(), null, columns);
						table = CriteriaChecks.C(table, join, new SqlJoin(join.GetJoinType(), join.GetTable(), condition, join.IsEach(), join.HasOuter()));
						current = join.GetTable();
					}
				}
				else
				{
					table = merged;
				}
			}
			SqlTable joined = table;
			while (joined.HasJoin())
			{
				SqlJoin join = joined.GetJoin();
				joined = join.GetTable();
				if (joined.IsNestedQueryTable() && !join.GetTable().GetQuery().IsJoinQuery())
				{
					try
					{
						EnsureMergeable(query, join.GetTable().GetQuery());
					}
					catch (Exception e)
					{
						this.Errors.Add(e);
						continue;
					}
					SqlTable merged = Merge(clauses, joined.GetQuery(), join.GetTable().GetAlias());
					if (joined.HasJoin())
					{
						merged = CriteriaChecks.p(merged, joined.GetJoin().GetTable(), joined.GetJoin().GetJoinType(), joined.GetJoin().HasOuter(), joined.GetJoin().IsEach(), joined.GetJoin().GetCondition());
					}
					SqlConditionNode condition = (SqlConditionNode)CriteriaChecks.a(join.GetCondition(), null, new SubqueryColumns(new SqlTable(joined.GetQuery(), joined.GetAlias())));
					table = CriteriaChecks.C(table, join, new SqlJoin(join.GetJoinType(), merged, condition, join.IsEach(), join.HasOuter()));
				}
			}
			query.SetTable(table);
			query.SetColumns(clauses.Columns);
			((SqlSelectStatement)query).SetHavingClause(clauses.Having);
			query.SetCriteria(clauses.Where);
			query.SetOrderBy(clauses.OrderBy);
			((SqlSelectStatement)query).SetGroupByClause(clauses.GroupBy, query.GetEachGroupBy());
			query.SetLimitExpr(clauses.Limit);
			query.SetOffsetExpr(clauses.Offset);
		}

		/// <summary>Folds the sub-query, seen under the alias, into the outer clauses (changed in place); gives the table that takes its place.</summary>
		private static SqlTable Merge(Clauses clauses, SqlQueryStatement subquery, string alias)
		{
			if (QueryAnalyzer.HasAggregateColumn(subquery.GetColumns()))
			{
				clauses.Having = (SqlConditionNode)ImplicitTableSource.CombineConditions(clauses.Having, clauses.Where);
				clauses.Where = null;
			}
			SubqueryColumns columns = new SubqueryColumns(new SqlTable(subquery, alias));
			for (int i = 0; i < clauses.Columns.Size(); i++)
			{
				SqlColumn column = clauses.Columns.Get(i);
				if (!(column is SqlWildcardColumn) && (column.GetTable() == null || SqlNames.NamesEqual(column.GetTable().GetAlias(), alias)))
				{
					clauses.Columns.Set(i, (SqlColumn)CriteriaChecks.a(column, null, columns));
				}
			}
			OuterColumns outer = new OuterColumns(new SqlTable(subquery, alias));
			clauses.Where = (SqlConditionNode)CriteriaChecks.a(clauses.Where, null, columns);
			clauses.Where = (SqlConditionNode)ImplicitTableSource.CombineConditions(clauses.Where, CriteriaChecks.a(subquery.GetCriteria(), null, outer));
			clauses.Having = (SqlConditionNode)CriteriaChecks.a(clauses.Having, null, columns);
			clauses.Having = (SqlConditionNode)ImplicitTableSource.CombineConditions(clauses.Having, ((SqlSelectStatement)subquery).GetHavingClause());
			for (int i = 0; i < clauses.OrderBy.Size(); i++)
			{
				SqlOrderSpec order = clauses.OrderBy.Get(i);
				SqlExpression expression = order.GetExpr();
				if (expression is SqlGeneralColumn)
				{
					SqlColumn rewritten = (SqlColumn)CriteriaChecks.a(expression, null, columns);
					if (rewritten != expression)
					{
						if (rewritten.HasAlias())
						{
							rewritten = (SqlColumn)new ColumnBuilder().WithExpression(rewritten).WithAliasFlag(rewritten.GetAlias(), false).Build();
						}
						clauses.OrderBy.Set(i, new SqlOrderSpec(rewritten, order.GetOrder(), order.IsNullsFirst(), order.HasNulls()));
					}
				}
			}
			for (int i = 0; i < subquery.GetOrderBy().Size(); i++)
			{
				SqlOrderSpec order = subquery.GetOrderBy().Get(i);
				SqlExpression expression = CriteriaChecks.a(order.GetExpr(), null, outer);
				if (expression != order.GetExpr())
				{
					order = new SqlOrderSpec(expression, order.GetOrder(), order.IsNullsFirst(), order.HasNulls());
				}
				clauses.OrderBy.Add(order);
			}
			for (int i = 0; i < clauses.GroupBy.Size(); i++)
			{
				SqlExpression expression = clauses.GroupBy.Get(i);
				SqlExpression rewritten = CriteriaChecks.a(expression, null, columns);
				if (rewritten != expression)
				{
					clauses.GroupBy.Set(i, rewritten is SqlColumn && ((SqlColumn)rewritten).HasAlias() ? new ColumnBuilder().WithExpression(rewritten).WithAliasFlag(((SqlColumn)rewritten).GetAlias(), false).Build() : rewritten);
				}
			}
			foreach (SqlExpression expression in subquery.GetGroupBy())
			{
				clauses.GroupBy.Add(CriteriaChecks.a(expression, null, outer));
			}
			if (subquery.GetLimitExpr() != null)
			{
				clauses.Limit = subquery.GetLimitExpr();
			}
			if (subquery.GetOffsetExpr() != null)
			{
				clauses.Offset = subquery.GetOffsetExpr();
			}
			if (subquery.GetJoins().Size() > 0)
			{
				return subquery.GetTable();
			}
			SqlTable source = subquery.GetTable();
			return new SqlTable(source.GetCatalog(), source.GetSchema(), source.GetName(), alias, null, source.GetNestedJoin(), source.GetQuery(), source.GetTableValueFunction(), source.GetCrossApply(), source.GetPivot());
		}

		private static bool CanMergeClauses(SqlQueryStatement outer, SqlQueryStatement subquery)
		{
			if (subquery is SqlSelectUnionStatement)
			{
				return false;
			}
			SqlSelectStatement select = (SqlSelectStatement)subquery;
			bool subqueryColumn = false;
			foreach (SqlColumn column in select.GetColumns())
			{
				if (column is SqlSubQueryColumn)
				{
					subqueryColumn = true;
					break;
				}
			}
			bool aliasInGroupedQuery = ReferencesSelectAlias(subquery.GetColumns()) && outer.GetGroupBy().Size() > 0;
			return (outer.GetJoins().Size() <= 0 || (select.GetCriteria() == null && select.GetHavingClause() == null)) && !subqueryColumn && !aliasInGroupedQuery;
		}

		/// <summary>Throws "Normalization No Support Exception" when the sub-query cannot be folded into the outer query.</summary>
		private static void EnsureMergeable(SqlQueryStatement outer, SqlQueryStatement subquery)
		{
			bool isSelect = subquery is SqlSelectStatement;
			bool outerFilterAllowed = outer.GetCriteria() == null || outer.GetCriteria() is SqlConditionExists;
			bool outerWithoutJoin = !outer.GetTable().HasJoin();
			bool joinsAllowed = subquery.GetJoins().Size() == 0 || outerWithoutJoin;
			bool outerPlain = !QueryAnalyzer.HasAggregateColumn(outer.GetColumns()) && outer.GetGroupBy().Size() == 0;
			bool subqueryPlain = !QueryAnalyzer.HasAggregateColumn(subquery.GetColumns()) && subquery.GetGroupBy().Size() == 0;
			bool noWindow = !HasWindowFunction(subquery.GetColumns());
			bool wildcardAllowed = !subquery.IsAsteriskQuery() || (!subquery.IsJoinQuery() && subquery.GetColumns().Size() == 1);
			bool subqueryLimited = subquery.GetLimitExpr() != null || subquery.GetOffsetExpr() != null;
			bool bothLimited = (outer.GetOffsetExpr() != null || outer.GetLimitExpr() != null) && subqueryLimited;
			bool limitBlocked = subqueryLimited && (outer.IsJoinQuery() || !outerPlain);
			bool tableAllowed = subquery.GetTable() != null || (outerWithoutJoin && outerPlain && outerFilterAllowed);
			bool oneTable = !(subquery is SqlSelectStatement) || ((SqlSelectStatement)subquery).GetTables().Size() <= 1;
			bool aggregationAllowed = (outerPlain && subqueryPlain) || (outerPlain ? outerWithoutJoin && outerFilterAllowed : subqueryPlain);
			bool oneOrderBy = outer.GetOrderBy() == null || outer.GetOrderBy().Size() == 0 || subquery.GetOrderBy() == null || subquery.GetOrderBy().Size() == 0;
			if (!CanMergeClauses(outer, subquery) || !isSelect || !joinsAllowed || !aggregationAllowed || bothLimited || !oneTable || limitBlocked || subquery.IsDistinct() || !wildcardAllowed || !noWindow || !tableAllowed || !oneOrderBy)
			{
				throw ErrorFactory.Y("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { outer.ToString() });
			}
		}

		/// <summary>A select item that is a function with an OVER clause.</summary>
		private static bool HasWindowFunction(SqlCollection<SqlColumn> columns)
		{
			foreach (SqlColumn column in columns)
			{
				if (column is SqlFormulaColumn && ((SqlFormulaColumn)column).GetOverClause() != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>True when a select item uses the alias of another inside a formula or condition.</summary>
		private static bool ReferencesSelectAlias(SqlCollection<SqlColumn> columns)
		{
			List<string> aliases = new List<string>();
			foreach (SqlColumn column in columns)
			{
				if (column.HasAlias())
				{
					aliases.Add(column.GetAlias());
				}
			}
			foreach (SqlColumn column in columns)
			{
				if (ReferencesAlias(aliases, column))
				{
					return true;
				}
			}
			return false;
		}

		private static bool ReferencesAlias(List<string> aliases, SqlExpression expression)
		{
			if (expression is SqlFormulaColumn)
			{
				foreach (SqlExpression parameter in ((SqlFormulaColumn)expression).GetParameters())
				{
					if (ReferencesAlias(aliases, parameter))
					{
						return true;
					}
				}
			}
			else if (expression is SqlCondition)
			{
				return ReferencesAlias(aliases, ((SqlCondition)expression).GetLeft()) || ReferencesAlias(aliases, ((SqlCondition)expression).GetRight());
			}
			else if (expression is SqlCriteria)
			{
				return ReferencesAlias(aliases, ((SqlCriteria)expression).GetLeft()) || ReferencesAlias(aliases, ((SqlCriteria)expression).GetRight());
			}
			else if (expression is SqlGeneralColumn && !((SqlGeneralColumn)expression).HasAlias())
			{
				foreach (string alias in aliases)
				{
					if (SqlNames.NamesEqual(alias, ((SqlGeneralColumn)expression).GetAlias()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>The outer query's clauses; the collections are the statement's own.</summary>
		private sealed class Clauses
		{
			public SqlCollection<SqlColumn> Columns;
			public SqlConditionNode Where;
			public SqlConditionNode Having;
			public SqlCollection<SqlExpression> GroupBy;
			public SqlCollection<SqlOrderSpec> OrderBy;
			public SqlExpression Limit;
			public SqlExpression Offset;

			public static Clauses Of(SqlSelectStatement select)
			{
				return new Clauses { Columns = select.GetColumns(), GroupBy = select.GetGroupBy(), OrderBy = select.GetOrderBy(), Where = select.GetCriteria(), Having = select.GetHavingClause(), Limit = select.GetLimitExpr(), Offset = select.GetOffsetExpr() };
			}
		}

		/// <summary>A reference to a sub-query's output column (by the sub-query's alias or none) becomes the item that defines it (087's SubQueryColumnRewriter).</summary>
		internal sealed class SubqueryColumns : ExpressionVisitorBase
		{
			private readonly SqlTable table;

			public SubqueryColumns(SqlTable table)
			{
				this.table = table;
			}

			public override bool Matches(SqlExpression expression, SqlExpression parent)
			{
				if (!(expression is SqlGeneralColumn))
				{
					return false;
				}
				SqlGeneralColumn column = (SqlGeneralColumn)expression;
				if (column.GetTable() != null && !SqlNames.NamesEqual(column.GetTable().GetAlias(), table.GetAlias()))
				{
					return false;
				}
				return Definition(column) != null;
			}

			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent)
			{
				if (!(expression is SqlGeneralColumn))
				{
					return expression;
				}
				SqlGeneralColumn column = (SqlGeneralColumn)expression;
				SqlColumn definition = Definition(column);
				if (definition == null)
				{
					return expression;
				}
				SqlColumn rewritten = (SqlColumn)CriteriaChecks.a(definition, null, new OuterColumns(table));
				SqlTable owner = table.GetQuery().GetJoins().Size() > 0 ? definition.GetTable() : column.GetTable();
				return new ColumnBuilder().WithExpression(rewritten).WithTable(owner).WithAlias(parent != null ? null : column.GetAlias()).Build();
			}

			private SqlColumn Definition(SqlGeneralColumn column)
			{
				foreach (SqlColumn item in table.GetQuery().GetColumns())
				{
					if (SqlNames.NamesEqual(column.GetColumnName(), item.GetAlias()))
					{
						return item;
					}
				}
				return null;
			}
		}

		/// <summary>A column of a sub-query's clause, moved out, is qualified with the sub-query's alias (COUNT(*)'s * stays); an aliased formula is put in full (087's OuterColumnRewriter).</summary>
		private sealed class OuterColumns : ExpressionVisitorBase
		{
			private readonly SqlTable table;
			private SubqueryColumns subqueryColumns;

			public OuterColumns(SqlTable table)
			{
				this.table = table;
			}

			public override bool Matches(SqlExpression expression, SqlExpression parent)
			{
				return (!(expression is SqlWildcardColumn) || !(parent is SqlFormulaColumn) || !SqlNames.NamesEqual("COUNT", ((SqlFormulaColumn)parent).GetColumnName())) && expression is SqlGeneralColumn;
			}

			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent)
			{
				if (table.GetQuery().GetJoins().Size() > 0)
				{
					return expression;
				}
				if (parent == null)
				{
					foreach (SqlColumn item in table.GetQuery().GetColumns())
					{
						if (SqlNames.NamesEqual(((SqlGeneralColumn)expression).GetAlias(), item.GetAlias()))
						{
							if (item is SqlFormulaColumn)
							{
								if (subqueryColumns == null)
								{
									subqueryColumns = new SubqueryColumns(table);
								}
								return CriteriaChecks.a(expression, parent, subqueryColumns);
							}
							return new ColumnBuilder().WithExpression(item).WithTable(new SqlTable(table.GetAlias())).Build();
						}
					}
				}
				return new ColumnBuilder().WithExpression(expression).WithTable(new SqlTable(table.GetAlias())).Build();
			}
		}
	}

	/// <summary>
	/// The last stage of the semi-join rules and of CriteriaSubQueryStage (src/SemiAntiJoinInRule.cs,
	/// SemiAntiJoinExistsRule.cs, NormalizationPipeline.cs), which no part of 088 holds: a WHERE made of `column IN (SELECT column ...)` or
	/// EXISTS (SELECT ...) conditions, under AND and a NOT of one, becomes joins of the main table with the sub-query's table
	/// (LEFT SEMI for the semi/anti-join options, LEFT ANTI under NOT, INNER when both compared columns are the only key
	/// of their tables or for CriteriaWithSubQuery), the sub-query's WHERE and limits taken over; a sub-query that
	/// aggregates, groups or reads no source table throws. It follows 087's readable twin SemiJoinNormalizer
	/// (087_SqlFunctions/src/SqlFunctions/SemiJoinNormalizer.cs) with its ColumnTableQualifier and SqlRewriteHelpers'
	/// CanJoinAll, under 088's names.
	/// </summary>
	internal sealed class CriteriaSubQueryRewriter : NormalizationStage
	{
		private readonly JoinType defaultJoinType;
		private readonly NormalizationOptions option;
		private readonly TableQualifier qualifier = new TableQualifier();

		public CriteriaSubQueryRewriter(NormalizationOptions option, NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
			this.option = option;
			this.defaultJoinType = option == NormalizationOptions.SemiAntiJoinIN || option == NormalizationOptions.SemiAntiJoinEXISTS ? JoinType.LEFT_SEMI : JoinType.INNER;
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			statement.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			SqlSelectStatement select = (SqlSelectStatement)statement;
			SqlCollection<SqlTable> tables = select.GetTables();
			SqlTable[] mainTable = new SqlTable[] { select.GetTable() };
			SqlConditionNode[] criteria = new SqlConditionNode[] { select.GetCriteria() };
			SqlExpression[] limits = new SqlExpression[2];
			Normalize(select.GetColumns(), mainTable, criteria, defaultJoinType, limits, metadata);
			if (criteria[0] != select.GetCriteria())
			{
				criteria[0] = (SqlConditionNode)CriteriaChecks.a(criteria[0], null, qualifier.ForTable(new SqlTable(mainTable[0].GetAlias())));
			}
			tables.Set(0, mainTable[0]);
			select.SetTables(tables);
			select.SetCriteria(criteria[0]);
			if (select.GetLimitExpr() == null)
			{
				select.SetLimitExpr(limits[0]);
			}
			if (select.GetOffsetExpr() == null)
			{
				select.SetOffsetExpr(limits[1]);
			}
		}

		private void Normalize(SqlCollection<SqlColumn> columns, SqlTable[] mainTable, SqlConditionNode[] criteria, JoinType joinType, SqlExpression[] limits, IDataMetadata metadata)
		{
			SqlConditionNode node = criteria[0];
			if (node is SqlConditionInSelect || node is SqlCriteria)
			{
				SqlTable table = mainTable[0];
				// The engine holds `x IN (SELECT ...)` as a SqlConditionInSelect beside SqlCriteria (087's twin casts it to
				// SqlCriteria and reads its right side as the sub-query): its left side and query are read, for IN and = only.
				SqlConditionInSelect inSelect = node as SqlConditionInSelect;
				SqlCriteria condition = node as SqlCriteria;
				SqlExpression compared = inSelect != null ? inSelect.GetLeft() : condition.GetLeft();
				SqlQueryStatement subquery = inSelect != null ? (inSelect.GetOperator() == ComparisonType.IN ? inSelect.GetRightQuery() : null) : condition.GetOperator() == ComparisonType.EQUAL && condition.GetRight() is SqlSubQueryExpression ? ((SqlSubQueryExpression)condition.GetRight()).GetQuery() : null;
				if (subquery != null && (option == NormalizationOptions.SemiAntiJoinIN || option == NormalizationOptions.CriteriaWithSubQuery))
				{
					if (QueryAnalyzer.HasAggregateColumn(subquery.GetColumns()) || subquery.GetGroupBy().Size() != 0 || !subquery.GetTable().IsSourceTable() || !table.IsSourceTable() || !(compared is SqlGeneralColumn) || !(subquery.GetColumns().Get(0) is SqlGeneralColumn))
					{
						throw ErrorFactory.Y("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() });
					}
					string mainAlias = table.GetAlias();
					string subqueryAlias = subquery.GetTable().GetAlias();
					if (mainAlias.Equals(subqueryAlias))
					{
						mainAlias += "1";
						subqueryAlias += "2";
					}
					SqlTable subqueryTable = new SqlTable(subquery.GetTable().GetCatalog(), subquery.GetTable().GetSchema(), subquery.GetTable().GetName(), subqueryAlias);
					SqlTable mainQualifier = new SqlTable(table.GetCatalog(), table.GetSchema(), mainAlias, mainAlias);
					SqlTable subqueryQualifier = new SqlTable(subqueryTable.GetCatalog(), table.GetSchema(), subqueryAlias, subqueryAlias);
					SqlCriteria joinCondition = new SqlCriteria(CriteriaChecks.a(compared, node, qualifier.ForTable(mainQualifier)), ComparisonType.EQUAL, condition != null ? condition.GetCustomOp() : null, CriteriaChecks.a(subquery.GetColumns().Get(0), null, qualifier.ForTable(subqueryQualifier)));
					joinType = KeyJoinType(table, (SqlGeneralColumn)compared, subquery.GetTable(), (SqlGeneralColumn)subquery.GetColumns().Get(0), metadata, joinType);
					mainTable[0] = CriteriaChecks.p(new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), mainAlias, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot()), subqueryTable, joinType, false, false, joinCondition);
					criteria[0] = (SqlConditionNode)CriteriaChecks.a(subquery.GetCriteria(), null, qualifier.ForTable(subqueryQualifier));
					limits[0] = subquery.GetLimitExpr();
					limits[1] = subquery.GetOffsetExpr();
					for (int i = 0; i < columns.Size(); i++)
					{
						SqlColumn column = columns.Get(i);
						SqlColumn qualified = (SqlColumn)CriteriaChecks.a(column, null, qualifier.ForTable(mainQualifier));
						if (qualified != column)
						{
							columns.Set(i, qualified);
						}
					}
				}
				return;
			}
			if (node is SqlConditionExists && (option == NormalizationOptions.SemiAntiJoinEXISTS || option == NormalizationOptions.CriteriaWithSubQuery))
			{
				SqlQueryStatement subquery = ((SqlConditionExists)node).GetSubQuery();
				SqlTable table = mainTable[0];
				SqlCollection<SqlTable> pair = new SqlCollection<SqlTable>();
				pair.Add(new SqlTable(table.GetName(), table.GetAlias()));
				pair.Add(new SqlTable(subquery.GetTable().GetName(), subquery.GetTable().GetAlias()));
				if (QueryAnalyzer.HasAggregateColumn(subquery.GetColumns()) || subquery.GetGroupBy().Size() != 0 || !subquery.GetTable().IsSourceTable() || !CanJoinAll(subquery.GetCriteria(), pair))
				{
					throw ErrorFactory.Y("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() });
				}
				joinType = KeyJoinType(subquery.GetCriteria(), metadata, table, subquery.GetTable(), joinType);
				mainTable[0] = CriteriaChecks.p(table, subquery.GetTable(), joinType, false, false, subquery.GetCriteria());
				criteria[0] = null;
				return;
			}
			if (node is SqlCondition && ((SqlCondition)node).GetLogicOp() == SqlLogicalOperator.And)
			{
				SqlCondition and = (SqlCondition)node;
				SqlExpression left = and.GetLeft();
				SqlExpression right = and.GetRight();
				SqlConditionNode[] newLeft = new SqlConditionNode[] { (SqlConditionNode)left };
				SqlConditionNode[] newRight = new SqlConditionNode[] { (SqlConditionNode)right };
				Normalize(columns, mainTable, newLeft, joinType, limits, metadata);
				Normalize(columns, mainTable, newRight, joinType, limits, metadata);
				if (newLeft[0] == null || newRight[0] == null)
				{
					criteria[0] = newLeft[0] ?? newRight[0];
				}
				else if (newLeft[0] != left || newRight[0] != right)
				{
					criteria[0] = new SqlCondition(newLeft[0], and.GetLogicOp(), newRight[0]);
				}
			}
			else if (node is SqlConditionNot && joinType == JoinType.LEFT_SEMI)
			{
				SqlExpression inner = ((SqlConditionNot)node).GetCondition();
				if (inner is SqlConditionNode && !(inner is SqlCondition))
				{
					SqlConditionNode[] newInner = new SqlConditionNode[] { (SqlConditionNode)inner };
					Normalize(columns, mainTable, newInner, JoinType.LEFT_ANTI, limits, metadata);
					if (newInner[0] != inner)
					{
						criteria[0] = newInner[0];
					}
				}
			}
		}

		/// <summary>A semi join becomes INNER when both compared columns are the one key column of their tables (each row matches once).</summary>
		private static JoinType KeyJoinType(SqlTable table, SqlGeneralColumn column, SqlTable subqueryTable, SqlGeneralColumn subqueryColumn, IDataMetadata metadata, JoinType joinType)
		{
			if (metadata == null || joinType != JoinType.LEFT_SEMI)
			{
				return joinType;
			}
			IList<ColumnInfo> keys = KeyColumns(metadata, table);
			if (keys == null || keys.Count != 1)
			{
				return joinType;
			}
			IList<ColumnInfo> subqueryKeys = KeyColumns(metadata, subqueryTable);
			if (subqueryKeys == null || subqueryKeys.Count != 1)
			{
				return joinType;
			}
			return SqlNames.NamesEqual(column.GetColumnName(), keys[0].GetColumnName()) && SqlNames.NamesEqual(subqueryColumn.GetColumnName(), subqueryKeys[0].GetColumnName()) ? JoinType.INNER : joinType;
		}

		/// <summary>Over the AND/OR tree of an EXISTS condition: INNER when one equality of two columns qualifies.</summary>
		private static JoinType KeyJoinType(SqlExpression expression, IDataMetadata metadata, SqlTable table, SqlTable subqueryTable, JoinType joinType)
		{
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				if (!(criteria.GetLeft() is SqlGeneralColumn) || !(criteria.GetRight() is SqlGeneralColumn))
				{
					return joinType;
				}
				SqlGeneralColumn left = (SqlGeneralColumn)criteria.GetLeft();
				SqlGeneralColumn right = (SqlGeneralColumn)criteria.GetRight();
				if (left.GetTable() != null && SqlNames.NamesEqual(left.GetTable().GetAlias(), subqueryTable.GetAlias()))
				{
					return KeyJoinType(table, right, subqueryTable, left, metadata, joinType);
				}
				return KeyJoinType(table, left, subqueryTable, right, metadata, joinType);
			}
			if (expression is SqlCondition)
			{
				if (KeyJoinType(((SqlCondition)expression).GetLeft(), metadata, table, subqueryTable, joinType) == JoinType.INNER || KeyJoinType(((SqlCondition)expression).GetRight(), metadata, table, subqueryTable, joinType) == JoinType.INNER)
				{
					return JoinType.INNER;
				}
			}
			return joinType;
		}

		/// <summary>The key columns of the table by the metadata, null when the lookup fails.</summary>
		private static IList<ColumnInfo> KeyColumns(IDataMetadata metadata, SqlTable table)
		{
			try
			{
				List<ColumnInfo> keys = new List<ColumnInfo>();
				foreach (ColumnInfo column in metadata.GetColumnMetadata(null, table.GetSchema(), table.GetName()))
				{
					if (column.GetIsKey())
					{
						keys.Add(column);
					}
				}
				return keys;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>Each neighbouring pair of the tables is linked by a column-to-column criteria of the condition.</summary>
		private static bool CanJoinAll(SqlConditionNode condition, SqlCollection<SqlTable> tables)
		{
			bool linked = true;
			for (int i = 0; i + 1 < tables.Size() && linked; i++)
			{
				linked = CanJoinPair(condition, tables.Get(i), tables.Get(i + 1));
			}
			return linked;
		}

		/// <summary>Under AND one side that links the tables is enough; OR never links; two plain tables must be linked by their aliases.</summary>
		private static bool CanJoinPair(SqlConditionNode condition, SqlTable left, SqlTable right)
		{
			if (condition is SqlCondition)
			{
				SqlCondition and = (SqlCondition)condition;
				if (and.GetLogicOp() != SqlLogicalOperator.And)
				{
					return false;
				}
				bool linked = and.GetLeft() is SqlConditionNode && IsColumnOnly((SqlConditionNode)and.GetLeft()) && CanJoinPair((SqlConditionNode)and.GetLeft(), left, right);
				return linked || (and.GetRight() is SqlConditionNode && IsColumnOnly((SqlConditionNode)and.GetRight()) && CanJoinPair((SqlConditionNode)and.GetRight(), left, right));
			}
			if (condition is SqlCriteria && IsColumnOnly(condition))
			{
				if (SqlUtilities.IsSimpleTable(left) && SqlUtilities.IsSimpleTable(right))
				{
					return AliasesMatch((SqlCriteria)condition, left.GetAlias(), right.GetAlias());
				}
				if (SqlUtilities.IsSimpleTable(left))
				{
					return right.IsNestedQueryTable();
				}
				if (SqlUtilities.IsSimpleTable(right))
				{
					return left.IsNestedQueryTable();
				}
				return left.IsNestedQueryTable() && right.IsNestedQueryTable();
			}
			return false;
		}

		private static bool AliasesMatch(SqlCriteria criteria, string leftAlias, string rightAlias)
		{
			SqlColumn left = (SqlColumn)criteria.GetLeft();
			SqlColumn right = (SqlColumn)criteria.GetRight();
			if (left.GetTable() == null || right.GetTable() == null)
			{
				return false;
			}
			return (SqlNames.NamesEqual(leftAlias, left.GetTable().GetAlias()) && SqlNames.NamesEqual(rightAlias, right.GetTable().GetAlias()))
				|| (SqlNames.NamesEqual(leftAlias, right.GetTable().GetAlias()) && SqlNames.NamesEqual(rightAlias, left.GetTable().GetAlias()));
		}

		/// <summary>A criteria compares two columns; an OR passes; an AND needs both sides so.</summary>
		private static bool IsColumnOnly(SqlConditionNode condition)
		{
			if (condition is SqlCriteria)
			{
				return ((SqlCriteria)condition).GetLeft() is SqlGeneralColumn && ((SqlCriteria)condition).GetRight() is SqlGeneralColumn;
			}
			if (condition is SqlCondition && ((SqlCondition)condition).GetLogicOp() != SqlLogicalOperator.Or)
			{
				return IsColumnOnly((SqlConditionNode)((SqlCondition)condition).GetLeft()) && IsColumnOnly((SqlConditionNode)((SqlCondition)condition).GetRight());
			}
			return true;
		}

		/// <summary>A column without a table gets the table set by ForTable, its alias kept (087's ColumnTableQualifier).</summary>
		private sealed class TableQualifier : ExpressionVisitorBase
		{
			private SqlTable table;

			public TableQualifier ForTable(SqlTable table)
			{
				this.table = table;
				return this;
			}

			public override bool Matches(SqlExpression expression, SqlExpression parent)
			{
				return expression is SqlGeneralColumn && ((SqlGeneralColumn)expression).GetTable() == null;
			}

			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent)
			{
				SqlGeneralColumn column = (SqlGeneralColumn)expression;
				return column.HasAlias() ? new ColumnBuilder().WithExpression(column).WithTable(table).WithAlias(column.GetAlias()).Build() : new ColumnBuilder().WithExpression(column).WithTable(table).Build();
			}
		}
	}
}
