/*
 * Walks a parsed query and hands every nested query it finds back to the owning normalizer's
 * Apply, along with the shared metadata. The nested queries it looks for are derived tables,
 * subquery columns, EXISTS and IN subqueries, and subqueries on either side of a criterion. Most
 * Apply failures are added to the shared error list rather than thrown, so one failing subquery
 * does not stop the rest of the walk.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class NestedQueryVisitor : ISqlQueryVisitor
	{
		/// <summary>
		/// The normalizer that created this visitor; passing each subquery back to it makes
		/// normalization recurse into nested levels.
		/// </summary>
		private readonly IStatementRewriter rewriter;

		/// <summary>
		/// The creating normalizer's own error list, so failures found here are reported with its
		/// own.
		/// </summary>
		private readonly IList<Exception> errors;

		private readonly IDataMetadata metadata;

		public NestedQueryVisitor(IStatementRewriter a, IList<Exception> b, IDataMetadata c)
		{
			this.rewriter = a;
			this.errors = b;
			this.metadata = c;
		}

		/// <summary>
		/// A nested join is visited as a separate table chain, and the tables after this one are
		/// reached through the recursive visit of the join's table.
		/// </summary>
		public void Visit(SqlTable a)
		{
			if (a.IsNestedQueryTable())
			{
				try
				{
					this.rewriter.Apply(a.GetQuery(), this.metadata);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
			if (a.IsNestedJoinTable())
			{
				try
				{
					Visit(a.GetNestedJoin());
				}
				catch (Exception ex2)
				{
					this.errors.Add(ex2);
				}
			}
			// Visits the next joined table; its own visit walks the rest of the chain.
			if (a.HasJoin())
			{
				SqlJoin SqlJoin = a.GetJoin();
				Visit(SqlJoin.GetTable());
			}
		}

		public void Visit(SqlStatement a)
		{
		}

		public void Visit(SqlColumn a)
		{
			// Only subquery columns are of interest; their expression is cast to
			// SqlSubQueryExpression to reach the inner query.
			if (a is SqlSubQueryColumn)
			{
				try
				{
					this.rewriter.Apply(((SqlSubQueryExpression)a.GetExpr()).GetQuery(), this.metadata);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
		}

		public void Visit(SqlConditionNode a)
		{
			if (a is SqlConditionExists)
			{
				try
				{
					this.rewriter.Apply(((SqlConditionExists)a).GetSubQuery(), this.metadata);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
				// Each condition kind is handled by exactly one branch, so the checks below are
				// skipped once one matches.
				return;
			}
			if (a is SqlConditionInSelect)
			{
				try
				{
					this.rewriter.Apply(((SqlConditionInSelect)a).GetRightQuery(), this.metadata);
				}
				catch (Exception ex2)
				{
					this.errors.Add(ex2);
				}
				return;
			}
			// For a plain criterion both sides are checked independently, so a comparison between
			// two subqueries rewrites both.
			if (a is SqlCriteria)
			{
				SqlCriteria SqlCriteria = (SqlCriteria)a;
				if (SqlCriteria.GetLeft() is SqlSubQueryExpression)
				{
					try
					{
						this.rewriter.Apply(((SqlSubQueryExpression)SqlCriteria.GetLeft()).GetQuery(), this.metadata);
					}
					catch (Exception)
					{
					}
				}
				if (SqlCriteria.GetRight() is SqlSubQueryExpression)
				{
					try
					{
						this.rewriter.Apply(((SqlSubQueryExpression)SqlCriteria.GetRight()).GetQuery(), this.metadata);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
