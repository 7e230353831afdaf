/*
 * Qualifies unqualified column references in a SELECT with the alias of the one FROM table that
 * supplies them, checking derived tables, nested joins and source-table metadata. Apply first lets
 * a NestedQueryVisitor handle subqueries. It then walks the select list, splitting a bare * into
 * one wildcard per table, followed by join conditions, WHERE, GROUP BY, HAVING and ORDER BY. Each
 * part goes through SqlRewriteHelpers.RewriteExpression with a single ColumnResolveState whose
 * clause is switched before the part. The state keeps the first unknown-or-ambiguous error, which
 * Apply throws only for join queries.
 */
using EvdeFen.Sql;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class ColumnQualifier : ChainedNormalizer
	{
		/// <summary>
		/// Holds the resolution context for one statement. Tables, metadata and clause must be set
		/// before rewriting, and the output aliases are only consulted outside the COLUMNS and
		/// CRITERIA clauses.
		/// </summary>
		internal sealed class ColumnResolveState : ExpressionRewriter2
		{
			/// <summary>
			/// These explicit interface members route the rewriter's test and rewrite callbacks to
			/// ShouldResolve and ResolveColumn.
			/// </summary>
			bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return ShouldResolve(expression, parent); }
			EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return ResolveColumn(expression, parent); }
			private SqlCollection<SqlTable> tables;

			private SqlCollection<SqlColumn> outputColumns;

			private IDataMetadata metadata;

			/// <summary>
			/// Only the first error is kept. Once it is set, ResolveColumn returns every later
			/// column unchanged.
			/// </summary>
			private Exception error;

			private CLAUSE_TYPE clause = CLAUSE_TYPE.COLUMNS;

			public void SetClause(CLAUSE_TYPE clauseType)
			{
				clause = clauseType;
			}

			public void SetMetadata(IDataMetadata dataMetadata)
			{
				metadata = dataMetadata;
			}

			public void SetTables(SqlCollection<SqlTable> tableList)
			{
				tables = tableList;
			}

			public void SetOutputColumns(SqlCollection<SqlColumn> columns)
			{
				outputColumns = columns;
			}

			/// <summary>
			/// Only unqualified SqlGeneralColumn nodes are candidates, and a wildcard under a
			/// parent is skipped. In GROUP BY, HAVING and ORDER BY, a name for which StringUtil2.ch
			/// holds against an output column's alias is left alone, because it names a select-list
			/// entry. With no output aliases, every candidate is resolved.
			/// </summary>
			public bool ShouldResolve(SqlExpression expression, SqlExpression parent)
			{
				if (expression is SqlWildcardColumn && parent != null)
				{
					return false;
				}
				if (!(expression is SqlGeneralColumn))
				{
					return false;
				}
				SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
				if (sqlGeneralColumn.GetTable() != null)
				{
					return false;
				}
				if (clause == CLAUSE_TYPE.COLUMNS || clause == CLAUSE_TYPE.CRITERIA)
				{
					return true;
				}
				if (outputColumns == null || outputColumns.Size() == 0)
				{
					return true;
				}
				foreach (SqlColumn item in outputColumns)
				{
					if (StringUtil2.ch(item.GetAlias(), sqlGeneralColumn.GetColumnName()))
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Collects every table for which FindTable succeeds. More than one gives an ambiguity
			/// error, none gives an unknown-column error, and exactly one qualifies the column.
			/// With tables A and B both holding id, an unqualified id records the ambiguity error
			/// and is returned as is.
			/// </summary>
			public SqlExpression ResolveColumn(SqlExpression expression, SqlExpression parent)
			{
				SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
				SqlCollection<SqlTable> sqlCollection = new SqlCollection<SqlTable>();
				for (int i = 0; tables != null && i < tables.Size(); i++)
				{
					SqlTable src = tables.Get(i);
					SqlTable sqlTable = FindTable(src, sqlGeneralColumn, metadata);
					if (sqlTable != null)
					{
						sqlCollection.Add(sqlTable);
					}
				}
				if (sqlCollection.Size() > 1)
				{
					if (error == null)
					{
						error = ErrorFactory.a("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[1]
						{
							sqlGeneralColumn.GetColumnName()
						});
					}
				}
				else if (sqlCollection.Size() == 0 && error == null)
				{
					error = ErrorFactory.a("Column Ambiguous Exception", "Unknown column '{0}'.", new object[1]
					{
						sqlGeneralColumn.GetColumnName()
					});
				}
				// This tests the stored error, not just this column's, so one failure stops
				// qualification of all later columns in the statement.
				if (error != null)
				{
					return expression;
				}
				return QualifyColumn(sqlGeneralColumn, sqlCollection.Get(0));
			}

			/// <summary>
			/// Returns the given table if it can supply the column, else null. A derived table
			/// matches when its select list has a wildcard or an alias for which StringUtil2.ch
			/// holds. A nested join is wrapped in a temporary SELECT so SqlUtilities.GetTables can
			/// list its tables, and it matches if any of them does. A source table is checked
			/// against column metadata and matches nothing when metadata is null.
			/// </summary>
			private SqlTable FindTable(SqlTable table, SqlGeneralColumn column, IDataMetadata dataMetadata)
			{
				SqlTable result = null;
				if (table.IsNestedQueryTable())
				{
					foreach (SqlColumn sqlColumn in table.GetQuery().GetColumns())
					{
						if (sqlColumn is SqlWildcardColumn)
						{
							result = table;
							break;
						}
						if (StringUtil2.ch(sqlColumn.GetAlias(), column.GetColumnName()))
						{
							result = table;
							break;
						}
					}
					return result;
				}
				if (table.IsNestedJoinTable())
				{
					SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
					sqlSelectStatement.SetColumns(new SqlCollection<SqlColumn>());
					sqlSelectStatement.SetTable(table.GetNestedJoin());
					SqlCollection<SqlTable> tableList = null;
					try
					{
						tableList = SqlUtilities.GetTables(sqlSelectStatement, Matcher);
					}
					catch (Exception)
					{
						throw;
					}
					foreach (SqlTable nestedTable in tableList)
					{
						SqlTable sqlTable = FindTable(nestedTable, column, dataMetadata);
						if (sqlTable != null)
						{
							// The nested-join table itself is returned, not the inner match, so
							// the column is qualified with the nested join's alias.
							result = table;
							break;
						}
					}
					return result;
				}
				if (table.IsSourceTable() && dataMetadata != null)
				{
					ColumnInfo[] columnMetadata = null;
					try
					{
						columnMetadata = dataMetadata.GetColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
					}
					catch (Exception)
					{
						throw;
					}
					foreach (ColumnInfo columnInfo in columnMetadata)
					{
						if (StringUtil2.ch(columnInfo.GetColumnName(), column.GetColumnName()))
						{
							result = table;
							break;
						}
					}
				}
				return result;
			}

			/// <summary>
			/// Builds a new column whose table reference carries only the matched table's alias,
			/// keeping the column's own alias if it has one.
			/// </summary>
			private SqlGeneralColumn QualifyColumn(SqlGeneralColumn column, SqlTable table)
			{
				if (column.HasAlias())
				{
					return new SqlGeneralColumn(new SqlTable(table.GetAlias()), column.GetColumnName(), column.GetAlias());
				}
				return new SqlGeneralColumn(new SqlTable(table.GetAlias()), column.GetColumnName());
			}

			public Exception GetError()
			{
				return error;
			}
		}

		private static readonly TableMatcher Matcher = new TableMatcher(true);

		public ColumnQualifier(ChainedNormalizer next, IList<Exception> errors)
			: base(next, errors)
		{
		}

		/// <summary>
		/// Qualifies columns inside a nested join by wrapping it in a columnless temporary SELECT
		/// and running Apply on it. If Apply replaced the join tree, a new SqlTable keeps this
		/// table's name, alias and outer join around the new tree. Otherwise the original table is
		/// returned.
		/// </summary>
		private SqlTable QualifyNestedJoin(SqlTable table, IDataMetadata dataMetadata)
		{
			if (!table.IsNestedJoinTable())
			{
				return table;
			}
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
			sqlSelectStatement.SetColumns(new SqlCollection<SqlColumn>());
			sqlSelectStatement.SetTable(table.GetNestedJoin());
			this.Apply(sqlSelectStatement, dataMetadata);
			SqlTable nestedTable = sqlSelectStatement.GetTable();
			if (nestedTable != table.GetNestedJoin())
			{
				return new SqlTable(null, null, table.GetName(), table.GetAlias(), table.GetJoin(), nestedTable, null, null, null, null);
			}
			return table;
		}

		public override void Apply(SqlStatement statement, IDataMetadata dataMetadata)
		{
			// Non-query statements are left untouched, and a union is handled branch by branch.
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				this.Apply(((SqlSelectUnionStatement)statement).GetLeft(), dataMetadata);
				this.Apply(((SqlSelectUnionStatement)statement).GetRight(), dataMetadata);
				return;
			}
			// Subqueries are processed first by a NestedQueryVisitor that holds this normalizer
			// and the shared errors.
			NestedQueryVisitor nestedQueryVisitor = new NestedQueryVisitor(this, Errors, dataMetadata);
			statement.Accept((ISqlQueryVisitor)nestedQueryVisitor);
			SqlCollection<SqlTable> tables = SqlUtilities.GetTables(statement, Matcher);
			if (tables.Size() == 0)
			{
				return;
			}
			SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
			SqlCollection<SqlColumn> columns = sqlSelectStatement.GetColumns();
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			ColumnQualifier.ColumnResolveState state = new ColumnQualifier.ColumnResolveState();
			state.SetClause(CLAUSE_TYPE.COLUMNS);
			state.SetMetadata(dataMetadata);
			state.SetTables(tables);
			// num is the live column count, which grows as wildcards are split, so the loop bound
			// is adjusted by hand instead of using a foreach.
			int num = sqlSelectStatement.GetColumns().Size();
			int num2 = 0;
			while (num2 < num)
			{
				SqlColumn sqlColumn = columns.Get(num2);
				// Aliases are recorded before the qualified check, so an aliased column that is
				// already qualified still counts as an output alias.
				if (sqlColumn.HasAlias())
				{
					sqlCollection.Add(sqlColumn);
				}
				if (sqlColumn.GetTable() != null)
				{
					num2++;
					continue;
				}
				// A bare * becomes one T.* per table, in FROM order. For [a, *, b] with tables T1
				// and T2, the inserts give [a, T1.*, T2.*, *, b] and RemoveAt(3) drops the
				// original *. num then goes from 3 to 4 and num2 to 3, the index of b.
				if (sqlColumn is SqlWildcardColumn)
				{
					for (int i = 0; i < tables.Size(); i++)
					{
						SqlTable table = new SqlTable(tables.Get(i).GetAlias());
						columns.Add(num2 + i, new SqlWildcardColumn(table));
					}
					int num3 = tables.Size();
					columns.RemoveAt(num2 + num3);
					num--;
					num2 += num3;
					num += num3;
					continue;
				}
				SqlColumn sqlColumn2 = (SqlColumn)SqlRewriteHelpers.RewriteExpression(sqlColumn, null, state);
				if (sqlColumn != sqlColumn2)
				{
					columns.Set(num2, sqlColumn2);
				}
				num2++;
			}
			// Output aliases are set only after the select list is done, so they affect the later
			// clauses and not the columns themselves.
			state.SetOutputColumns(sqlCollection);
			sqlSelectStatement.SetColumns(columns);
			SqlTable sqlTable = sqlSelectStatement.GetTable();
			if (sqlTable.IsNestedJoinTable())
			{
				sqlTable = QualifyNestedJoin(sqlTable, dataMetadata);
			}
			// Walks the join chain. Each joined table is qualified if it is a nested join and its
			// ON condition is rewritten, and changed joins are spliced into sqlTable through
			// ReplaceJoin.
			SqlJoin sqlJoin = sqlTable.GetJoin();
			while (sqlJoin != null)
			{
				SqlTable table2 = sqlJoin.GetTable();
				if (table2.IsNestedJoinTable())
				{
					table2 = QualifyNestedJoin(table2, dataMetadata);
				}
				SqlConditionNode sqlConditionNode = (SqlConditionNode)SqlRewriteHelpers.RewriteExpression(sqlJoin.GetCondition(), null, state);
				if (sqlConditionNode != sqlJoin.GetCondition() || table2 != sqlJoin.GetTable())
				{
					SqlJoin join = new SqlJoin(sqlJoin.GetJoinType(), table2, sqlConditionNode, sqlJoin.IsEach(), sqlJoin.HasOuter());
					sqlTable = SqlRewriteHelpers.ReplaceJoin(sqlTable, sqlJoin, join);
				}
				// The walk continues from table2, which may be the rebuilt nested table.
				sqlJoin = table2.GetJoin();
			}
			if (sqlTable != sqlSelectStatement.GetTable())
			{
				sqlSelectStatement.SetTable(sqlTable);
			}
			if (sqlSelectStatement.GetCriteria() != null)
			{
				state.SetClause(CLAUSE_TYPE.CRITERIA);
				sqlSelectStatement.SetCriteria((SqlConditionNode)SqlRewriteHelpers.RewriteExpression(sqlSelectStatement.GetCriteria(), null, state));
			}
			SqlCollection<SqlExpression> sqlCollection2 = sqlSelectStatement.GetGroupBy();
			if (sqlCollection2 != null && sqlCollection2.Size() > 0)
			{
				state.SetClause(CLAUSE_TYPE.GROUPBY);
				for (int j = 0; j < sqlCollection2.Size(); j++)
				{
					SqlExpression sqlExpression = sqlCollection2.Get(j);
					SqlExpression sqlExpression2 = SqlRewriteHelpers.RewriteExpression(sqlExpression, null, state);
					if (sqlExpression != sqlExpression2)
					{
						sqlCollection2.Set(j, sqlExpression2);
					}
				}
				sqlSelectStatement.SetGroupByClause(sqlCollection2, sqlSelectStatement.GetEachGroupBy());
			}
			if (sqlSelectStatement.GetHavingClause() != null)
			{
				state.SetClause(CLAUSE_TYPE.HAVING);
				sqlSelectStatement.SetHavingClause((SqlConditionNode)SqlRewriteHelpers.RewriteExpression(sqlSelectStatement.GetHavingClause(), null, state));
			}
			SqlCollection<SqlOrderSpec> orderBy = sqlSelectStatement.GetOrderBy();
			if (orderBy != null && orderBy.Size() > 0)
			{
				state.SetClause(CLAUSE_TYPE.ORDERBY);
				for (int k = 0; k < orderBy.Size(); k++)
				{
					SqlOrderSpec sqlOrderSpec = orderBy.Get(k);
					SqlExpression expr = sqlOrderSpec.GetExpr();
					SqlExpression sqlExpression3 = SqlRewriteHelpers.RewriteExpression(expr, null, state);
					if (expr != sqlExpression3)
					{
						// The order spec is rebuilt to carry the new expression with the same
						// order and null settings.
						orderBy.Set(k, new SqlOrderSpec(sqlExpression3, sqlOrderSpec.GetOrder(), sqlOrderSpec.IsNullsFirst(), sqlOrderSpec.HasNulls()));
					}
				}
				sqlSelectStatement.SetOrderBy(orderBy);
			}
			// Only join queries raise the recorded error. Otherwise it is dropped with the state,
			// and the affected columns stay unqualified.
			if (sqlSelectStatement.IsJoinQuery() && state.GetError() != null)
			{
				throw state.GetError();
			}
		}
	}
}
