using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Replaces formulas in the grouping or ordering clause that duplicate an aliased select formula with a reference to its alias.
	/// </summary>
	internal sealed class FormulaAliasSubstituter : ChainedNormalizer
	{
		private readonly CLAUSE_TYPE CLAUSE_TYPE;
		private readonly FormulaAliasMatcher EVALUATOR = new FormulaAliasMatcher();

		public FormulaAliasSubstituter(ChainedNormalizer link, IList<Exception> errors, CLAUSE_TYPE type) : base(link, errors)
		{
			this.CLAUSE_TYPE = type;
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
			if (CLAUSE_TYPE == CLAUSE_TYPE.GROUPBY && select.GetGroupBy().Size() == 0)
			{
				return;
			}
			if (CLAUSE_TYPE == CLAUSE_TYPE.ORDERBY && select.GetOrderBy().Size() == 0)
			{
				return;
			}

			// 2) Get the column with alias
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in select.GetColumns())
			{
				if (column.HasAlias())
				{
					columns.Add(column);
				}
			}

			// 3) Send the column with alias to visitor
			EVALUATOR.CaptureFormulas(columns);

			// 4) Query the group by or order by clause with appropriate setter & return modified statement if any.
			if (CLAUSE_TYPE == CLAUSE_TYPE.GROUPBY)
			{
				SqlCollection<SqlExpression> expressionList = select.GetGroupBy();
				for (int i = 0; i < expressionList.Size(); i++)
				{
					SqlExpression expr = SqlRewriteHelpers.RewriteExpression(expressionList.Get(i), null, EVALUATOR);
					if (expr != expressionList.Get(i))
					{
						expressionList.Set(i, expr);
					}
				}
				select.SetGroupByClause(expressionList, select.GetEachGroupBy());
			}
			if (CLAUSE_TYPE == CLAUSE_TYPE.ORDERBY)
			{
				SqlCollection<SqlOrderSpec> orderByList = select.GetOrderBy();
				for (int i = 0; i < orderByList.Size(); i++)
				{
					SqlOrderSpec orderBy = orderByList.Get(i);
					SqlExpression expr = orderBy.GetExpr();
					SqlExpression newExpr = SqlRewriteHelpers.RewriteExpression(expr, null, EVALUATOR);
					if (newExpr != expr)
					{
						orderByList.Set(i, new SqlOrderSpec(newExpr, orderBy.GetOrder(), orderBy.IsNullsFirst(), orderBy.HasNulls()));
					}
				}
				select.SetOrderBy(orderByList);
			}
		}


		/// <summary>
		/// Visitor which replaces a formula matching an aliased select formula with a reference to its alias.
		/// </summary>
		internal sealed class FormulaAliasMatcher : ExpressionRewriter2
		{
			bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return MatchesFormula(expression, parent); }
			EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return ResolveFormula(expression, parent); }
			private SqlCollection<SqlColumn> allColumnWithAlias;
			private IList<string> allColumnStringList;
			private SqlBuilder sqlBuilder;

			public void CaptureFormulas(SqlCollection<SqlColumn> allColumnWithAlias)
			{
				this.allColumnWithAlias = allColumnWithAlias;
				this.allColumnStringList = new List<string>();
				foreach (SqlColumn column in allColumnWithAlias)
				{
					bool sqlBuilderSet = false;
					try
					{
						// Only formula columns get a text form; other aliased columns, and every
						// column when no builder exists, get null so that list positions stay
						// aligned with allColumnWithAlias.
						if (this.sqlBuilder != null && column is SqlFormulaColumn)
						{
							allColumnStringList.Add(this.sqlBuilder.BuildExpr(column));
							sqlBuilderSet = true;
						}
					} catch (Exception)
					{
						// ignore the error.
					}
					if (!sqlBuilderSet)
					{
						allColumnStringList.Add(null);
					}
				}
			}

			/// <summary>
			/// When the builder cannot be created, sqlBuilder stays null and this matcher never
			/// matches anything.
			/// </summary>
			public FormulaAliasMatcher()
			{
				try
				{
					// let's construct the SqlBuilder object so that it can be used later on
					this.sqlBuilder = SqlBuilder.CreateBuilder();
				} catch (Exception)
				{
					// no biggie, we'll just ignore it.
				}
			}

			public bool MatchesFormula(SqlExpression expr, SqlExpression parent)
			{
				// go through allColumnStringList and see if there is a matching thing
				if (this.sqlBuilder != null && expr is SqlFormulaColumn)
				{
					string formula;
					try
					{
						// Formulas are compared by their built SQL text, exactly and with case, so
						// two formulas match only when they render to the same string.
						formula = this.sqlBuilder.BuildExpr(expr);
					} catch (Exception)
					{
						// no biggie, ignore the error.
						return false;
					}
					// Index i walks both lists together; this relies on CaptureFormulas adding
					// exactly one entry per captured column.
					for (int i = 0; i < allColumnWithAlias.Size(); i++)
					{
						string listItem = allColumnStringList[i];
						// Null or empty entries stand for columns with no usable text and are
						// skipped.
						if (!StringUtil2.IsNullOrEmpty(listItem) && formula.Equals(listItem))
						{
							return true;
						}
					}
				}
				return false;
			}

			public SqlExpression ResolveFormula(SqlExpression expr, SqlExpression parent)
			{
				// go through allColumnStringList and see if there is a matching thing
				if (this.sqlBuilder != null && expr is SqlFormulaColumn)
				{
					string formula;
					try
					{
						formula = this.sqlBuilder.BuildExpr(expr);
					} catch (Exception)
					{
						// no biggie, ignore the error.
						return expr;
					}
					for (int i = 0; i < allColumnWithAlias.Size(); i++)
					{
						SqlColumn column = allColumnWithAlias.Get(i);
						string listItem = allColumnStringList[i];
						if (!StringUtil2.IsNullOrEmpty(listItem) && formula.Equals(listItem))
						{
							// The first aliased formula with the same text wins, and the clause
							// then refers to it by alias name.
							return new SqlGeneralColumn(column.GetAlias());
						}
					}
				}
				return expr;
			}
		}
	}
}
