using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Replaces references to select column aliases in the grouping or ordering clause with the aliased column.
	/// </summary>
	internal sealed class ClauseAliasResolver : ChainedNormalizer
	{
		private readonly CLAUSE_TYPE type;
		private readonly AliasExpressionResolver EVALUATOR;

		public ClauseAliasResolver(ChainedNormalizer link, IList<Exception> errors, CLAUSE_TYPE type) : base(link, errors)
		{
			this.type = type;
			EVALUATOR = new AliasExpressionResolver(this.type);
		}

		public override void Apply(SqlStatement stmt, IDataMetadata dmd)
		{
			if (!(stmt is SqlQueryStatement))
			{
				return;
			}

			if (stmt is SqlSelectUnionStatement)
			{
				Apply(((SqlSelectUnionStatement) stmt).GetLeft(), dmd);
				Apply(((SqlSelectUnionStatement) stmt).GetRight(), dmd);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement) stmt;

			// 0) Check for the existence of table. If there is no table then we
			// don't have to proceed with further steps.
			if (select.GetTable() == null)
			{
				return;
			}
			NestedQueryVisitor checker = new NestedQueryVisitor(this, this.Errors, dmd);
			stmt.Accept(checker);

			// 1) If grouping or ordering clause doesn't exist then return to caller
			if (type == CLAUSE_TYPE.GROUPBY && select.GetGroupBy().Size() == 0)
			{
				return;
			}
			if (type == CLAUSE_TYPE.ORDERBY && select.GetOrderBy().Size() == 0)
			{
				return;
			}

			// 2) Get the column with alias
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in select.GetColumns())
			{
				// Only columns with an alias can be referred to by name from the clause.
				if (column.HasAlias())
				{
					columns.Add(column);
				}
			}

			// 3) Send the column with alias to visitor
			EVALUATOR.SetSelectColumns(columns);

			// 4) Query the group by or order by clause with appropriate setter & return modified statement if any.
			if (type == CLAUSE_TYPE.GROUPBY)
			{
				SqlCollection<SqlExpression> expressionList = select.GetGroupBy();
				for (int i = 0; i < expressionList.Size(); i++)
				{
					SqlExpression expr = SqlRewriteHelpers.RewriteExpression(expressionList.Get(i), null, EVALUATOR);
					// The rewriter returns the same instance when nothing changed, so a reference
					// comparison detects a rewrite.
					if (expr != expressionList.Get(i))
					{
						expressionList.Set(i, expr);
					}
				}
				select.SetGroupByClause(expressionList, select.GetEachGroupBy());
			}
			if (type == CLAUSE_TYPE.ORDERBY)
			{
				SqlCollection<SqlOrderSpec> orderByList = select.GetOrderBy();
				for (int i = 0; i < orderByList.Size(); i++)
				{
					SqlOrderSpec orderBy = orderByList.Get(i);
					SqlExpression expr = orderBy.GetExpr();
					SqlExpression newExpr = SqlRewriteHelpers.RewriteExpression(expr, null, EVALUATOR);
					if (newExpr != expr)
					{
						// A rewritten ordering entry is rebuilt with the same direction and
						// null-ordering settings.
						orderByList.Set(i, new SqlOrderSpec(newExpr, orderBy.GetOrder(), orderBy.IsNullsFirst(), orderBy.HasNulls()));
					}
				}
				select.SetOrderBy(orderByList);
			}
		}

		/// <summary>
		/// Visitor which replaces an alias reference with the aliased column without its alias.
		/// </summary>
		internal sealed class AliasExpressionResolver : ExpressionRewriter2
		{
			bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return MatchesAlias(expression, parent); }
			EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return ResolveAlias(expression, parent); }
			private SqlCollection<SqlColumn> allColumnWithAlias;
			private readonly CLAUSE_TYPE CLAUSE_TYPE;

			public void SetSelectColumns(SqlCollection<SqlColumn> allColumnWithAlias)
			{
				this.allColumnWithAlias = allColumnWithAlias;
			}

			public AliasExpressionResolver(CLAUSE_TYPE type)
			{
				CLAUSE_TYPE = type;
			}

			public bool MatchesAlias(SqlExpression expr, SqlExpression parent)
			{
				if (expr is SqlGeneralColumn)
				{
					// This reads as (parent == null && GROUPBY) || ORDERBY: in grouping only a
					// top-level column reference is replaced, while in ordering a reference nested
					// at any depth is.
					if (parent == null && CLAUSE_TYPE == CLAUSE_TYPE.GROUPBY || CLAUSE_TYPE == CLAUSE_TYPE.ORDERBY)
					{
						string alias = ((SqlGeneralColumn) expr).GetAlias();
						// Alias comparison ignores case; with duplicate aliases the first matching
						// select column wins, and ResolveAlias follows the same order.
						foreach(SqlColumn column in allColumnWithAlias)
						{
							if (StringUtil2.EqualsIgnoreCase(column.GetAlias(), alias))
							{
								return true;
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Called only for expressions MatchesAlias accepted, so the cast to SqlGeneralColumn
			/// holds; without a match the expression is returned unchanged.
			/// </summary>
			public SqlExpression ResolveAlias(SqlExpression expr, SqlExpression parent)
			{
				string alias = ((SqlGeneralColumn) expr).GetAlias();
				foreach(SqlColumn column in allColumnWithAlias)
				{
					if (StringUtil2.EqualsIgnoreCase(column.GetAlias(), alias))
					{
						ColumnBuilder builder = new ColumnBuilder();
						// The replacement carries the aliased column's expression with its alias
						// cleared, so the clause holds the expression itself rather than a new
						// alias.
						return builder.WithExpression(column).WithAlias(null).Build();
					}
				}
				return expr;
			}
		}
	}
}
