using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The first stage of ExpandAsteriskRule and the semi-join rules (src/ExpandAsteriskRule.cs, SemiAntiJoinInRule.cs, NormalizationPipeline.cs),
	/// which no part of 088 holds: a column qualified by a table alias (not by a schema or catalog) gets the table object
	/// of the FROM list of that alias, in the select list, join conditions, WHERE, HAVING, GROUP BY and ORDER BY (in the
	/// last three not a name that a select alias masks), inside EXISTS sub-queries and nested joins too. It follows 087's
	/// readable twin SubQueryJoinNormalizer (087_SqlFunctions/src/SqlFunctions/SubQueryJoinNormalizer.cs) under 088's names
	/// (NormalizationStage, TableAliasVisitor, TableSourceFilter for 087's TableMatcher, ExpressionVisitorBase with
	/// CriteriaChecks.a and C for 087's RewriteExpression and ReplaceJoin).
	/// </summary>
	internal sealed class SubqueryRewriter : NormalizationStage
	{
		private static readonly ITableMatch TableFilter = new TableSourceFilter(true);

		public SubqueryRewriter(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		private sealed class QualifierContext : ExpressionVisitorBase
		{
			private readonly SqlCollection<SqlTable> tables;
			private readonly SqlCollection<SqlColumn> columns;
			private readonly SubqueryRewriter owner;
			private readonly IDataMetadata metadata;
			private CLAUSE_TYPE clause;

			public QualifierContext(SqlCollection<SqlTable> tables, SqlCollection<SqlColumn> columns, SubqueryRewriter owner, IDataMetadata metadata)
			{
				this.tables = tables;
				this.columns = columns;
				this.owner = owner;
				this.metadata = metadata;
			}

			public QualifierContext ForClause(CLAUSE_TYPE clause)
			{
				this.clause = clause;
				return this;
			}

			public override bool Matches(SqlExpression expression, SqlExpression parent)
			{
				if (expression is SqlConditionExists)
				{
					return true;
				}
				if (!(expression is SqlGeneralColumn) || ((SqlGeneralColumn)expression).GetTable() == null)
				{
					return false;
				}
				SqlTable table = ((SqlGeneralColumn)expression).GetTable();
				if (table.GetSchema() != null || table.GetCatalog() != null)
				{
					return false;
				}
				if (clause == CLAUSE_TYPE.ORDERBY || clause == CLAUSE_TYPE.GROUPBY || clause == CLAUSE_TYPE.HAVING)
				{
					foreach (SqlColumn column in columns)
					{
						if (column.HasAlias() && SqlNames.NamesEqual(column.GetAlias(), ((SqlGeneralColumn)expression).GetColumnName()))
						{
							return false;
						}
					}
				}
				return true;
			}

			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent)
			{
				if (expression is SqlConditionExists)
				{
					owner.NormalizeSelect((SqlSelectStatement)((SqlConditionExists)expression).GetSubQuery(), this, metadata);
					return expression;
				}
				SqlGeneralColumn column = (SqlGeneralColumn)expression;
				SqlTable target = FindByAlias(tables, column.GetTable().GetAlias());
				if (target == null)
				{
					return column;
				}
				if (column.HasAlias())
				{
					return new ColumnBuilder().WithExpression(column).WithTable(target).WithAlias(column.GetAlias()).Build();
				}
				return new ColumnBuilder().WithExpression(column).WithTable(target).Build();
			}
		}

		/// <summary>The first table of the list with this alias, or null.</summary>
		internal static SqlTable FindByAlias(SqlCollection<SqlTable> tables, string alias)
		{
			foreach (SqlTable table in tables)
			{
				if (SqlNames.NamesEqual(alias, table.GetAlias()))
				{
					return table;
				}
			}
			return null;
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
			SqlSelectStatement select = (SqlSelectStatement)statement;
			statement.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			if (select.GetTable() == null)
			{
				return;
			}
			NormalizeSelect(select, new QualifierContext(SqlUtilities.GetTables(select, TableFilter), select.GetColumns(), this, metadata), metadata);
		}

		private void NormalizeSelect(SqlSelectStatement select, QualifierContext context, IDataMetadata metadata)
		{
			SqlCollection<SqlColumn> columns = select.GetColumns();
			SqlCollection<SqlColumn> newColumns = new SqlCollection<SqlColumn>();
			for (int i = 0; i < columns.Size(); i++)
			{
				SqlColumn column = columns.Get(i);
				if (column is SqlSubQueryColumn)
				{
					NormalizeSelect((SqlSelectStatement)((SqlSubQueryExpression)column.GetExpr()).GetQuery(), context, metadata);
					newColumns.Add(column);
				}
				else
				{
					newColumns.Add((SqlColumn)CriteriaChecks.a(column, null, context));
				}
			}
			select.SetColumns(newColumns);

			SqlTable table = select.GetTable();
			SqlJoin join = table.GetJoin();
			while (join != null)
			{
				SqlConditionNode joinCondition = join.GetCondition();
				SqlTable joined = join.GetTable();
				if (joined.IsNestedJoinTable())
				{
					SqlSelectStatement nested = new SqlSelectStatement((Dialect)null);
					nested.SetColumns(new SqlCollection<SqlColumn>());
					nested.SetTable(joined.GetNestedJoin());
					try
					{
						ExecuteStatement(nested, metadata);
					}
					catch (Exception e)
					{
						Errors.Add(e);
					}
					if (joined.GetNestedJoin() != nested.GetTable())
					{
						joined = new SqlTable(null, null, joined.GetName(), joined.GetAlias(), joined.GetJoin(), nested.GetTable(), null, null, null, null);
					}
				}
				if (joined != join.GetTable())
				{
					SqlJoin newJoin = new SqlJoin(join.GetJoinType(), joined, join.GetCondition(), join.IsEach(), join.HasOuter());
					table = CriteriaChecks.C(table, join, newJoin);
					join = newJoin;
				}
				SqlConditionNode newCondition = (SqlConditionNode)CriteriaChecks.a(joinCondition, null, context);
				if (joinCondition != newCondition)
				{
					table = CriteriaChecks.C(table, join, new SqlJoin(join.GetJoinType(), join.GetTable(), newCondition, join.IsEach(), join.HasOuter()));
				}
				join = joined.GetJoin();
			}
			select.SetTable(table);

			if (select.GetCriteria() != null)
			{
				select.SetCriteria((SqlConditionNode)CriteriaChecks.a(select.GetCriteria(), null, context));
			}
			if (select.GetHavingClause() != null)
			{
				select.SetHavingClause((SqlConditionNode)CriteriaChecks.a(select.GetHavingClause(), null, context.ForClause(CLAUSE_TYPE.HAVING)));
			}
			SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
			for (int i = 0; i < groupBy.Size(); i++)
			{
				SqlExpression expression = groupBy.Get(i);
				SqlExpression rewritten = CriteriaChecks.a(expression, null, context.ForClause(CLAUSE_TYPE.GROUPBY));
				if (rewritten != expression)
				{
					groupBy.Set(i, rewritten);
				}
			}
			select.SetGroupByClause(groupBy, select.GetEachGroupBy());
			SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
			for (int i = 0; i < orderBy.Size(); i++)
			{
				SqlOrderSpec order = orderBy.Get(i);
				SqlExpression rewritten = CriteriaChecks.a(order.GetExpr(), null, context.ForClause(CLAUSE_TYPE.ORDERBY));
				if (rewritten != order.GetExpr())
				{
					orderBy.Set(i, new SqlOrderSpec(rewritten, order.GetOrder(), order.IsNullsFirst(), order.HasNulls()));
				}
			}
			select.SetOrderBy(orderBy);
		}
	}

	/// <summary>
	/// The stage after SubqueryRewriter in ExpandAsteriskRule and the semi-join and DISTINCT chains (src/ExpandAsteriskRule.cs,
	/// NormalizationPipeline.cs), which no part of 088 holds: * and t.* in a select list become the columns they stand for, those of a
	/// derived table's select list (two of the same alias are ambiguous) or, when asked (the third argument), the source
	/// table's columns from the metadata without its pseudo columns; a * over no table, and one that cannot be expanded,
	/// stay. It follows 087's readable twin WildcardExpander (087_SqlFunctions/src/SqlFunctions/WildcardExpander.cs).
	/// </summary>
	internal sealed class ConditionWrapper : NormalizationStage
	{
		private static readonly ITableMatch TableFilter = new TableSourceFilter(false);

		private readonly bool expandSourceColumns;

		public ConditionWrapper(NormalizationStage nextStage, IList<Exception> errors) : this(nextStage, errors, false)
		{
		}

		public ConditionWrapper(NormalizationStage nextStage, IList<Exception> errors, bool expandSourceColumns) : base(nextStage, errors)
		{
			this.expandSourceColumns = expandSourceColumns;
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (statement is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			statement.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			SqlSelectStatement select = (SqlSelectStatement)statement;
			if ((statement.GetTable() != null && statement.GetTable().GetPivot() != null) || !select.IsAsteriskQuery())
			{
				return;
			}
			SqlCollection<SqlTable> tables = expandSourceColumns ? SqlUtilities.GetTables(statement, TableFilter) : null;
			SqlCollection<SqlColumn> expanded = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in statement.GetColumns())
			{
				if (!(column is SqlWildcardColumn))
				{
					expanded.Add(column);
				}
				else if (column.GetTable() == null)
				{
					if (tables == null)
					{
						tables = SqlUtilities.GetTables(statement, TableFilter);
					}
					if (tables.Size() == 0)
					{
						expanded.Add(column);
					}
					for (int i = 0; i < tables.Size(); i++)
					{
						ExpandWildcard(new SqlWildcardColumn(tables.Get(i)), expanded, metadata, null);
					}
				}
				else
				{
					ExpandWildcard((SqlWildcardColumn)column, expanded, metadata, tables);
				}
			}
			select.SetColumns(expanded);
		}

		private void ExpandWildcard(SqlWildcardColumn wildcard, SqlCollection<SqlColumn> expanded, IDataMetadata metadata, SqlCollection<SqlTable> tables)
		{
			SqlTable table = wildcard.GetTable();
			if (table == null)
			{
				return;
			}
			if (table.IsNestedQueryTable() && !table.GetQuery().IsAsteriskQuery())
			{
				SqlCollection<SqlColumn> columns = table.GetQuery().GetColumns();
				SqlCollection<SqlColumn> duplicates = new SqlCollection<SqlColumn>();
				SqlUtilities.FetchElement<SqlColumn>(columns, duplicates, new DuplicateAliasComparer());
				if (duplicates.Size() > 0)
				{
					throw ErrorFactory.Y("Column Ambiguous Exception", "Column '{0}' is ambiguous.", duplicates.Get(0).GetAlias());
				}
				for (int i = 0; i < columns.Size(); i++)
				{
					expanded.Add(new SqlGeneralColumn(table, columns.Get(i).GetAlias()));
				}
				return;
			}
			if (table.IsSourceTable() && metadata != null && expandSourceColumns)
			{
				SqlTable source = (tables == null ? null : SubqueryRewriter.FindByAlias(tables, table.GetAlias())) ?? table;
				foreach (ColumnInfo info in metadata.GetColumnMetadata(source.GetCatalog(), source.GetSchema(), source.GetName()))
				{
					if (!StringUtil.Id(info.GetExtraInfo("IsPseudoColumn"), false))
					{
						expanded.Add(new SqlGeneralColumn(table, info.GetColumnName()));
					}
				}
				return;
			}
			expanded.Add(wildcard);
		}

		/// <summary>0 for a column whose alias was seen before (one instance per pass).</summary>
		private sealed class DuplicateAliasComparer : ISqlElementComparable<SqlColumn>
		{
			private readonly HashSet<string> seenAliases = new HashSet<string>();

			public int CompareTo(SqlColumn column)
			{
				if (column == null || column.GetAlias() == null)
				{
					return -1;
				}
				return seenAliases.Add(column.GetAlias()) ? -1 : 0;
			}
		}
	}
}
