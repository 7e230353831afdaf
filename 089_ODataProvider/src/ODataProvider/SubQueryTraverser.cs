/*
 * Visitor that hands each subquery it reaches to the owning rewriter's NormalizeStatement, so
 * inner queries are normalized before the caller works on the outer one. Subqueries are found in
 * nested-query tables, nested joins, join chains, subquery columns, EXISTS and IN conditions,
 * criteria with subquery operands, and common table expressions. Failures from tables, nested
 * joins, columns, EXISTS and IN are added to the shared error list, and the walk continues.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace ODataProvider {
	internal sealed class SubQueryTraverser : ISqlQueryVisitor {
		private readonly SqlRewriterBase rewriter;
		private readonly IList<Exception> errors;
		private readonly EvdeFen.Sql.IDataMetadata metadata;

		public SubQueryTraverser(SqlRewriterBase rewriter, IList<Exception> errors, EvdeFen.Sql.IDataMetadata metadata) {
			this.rewriter = rewriter;
			this.errors = errors;
			this.metadata = metadata;
		}

		public void Visit(SqlTable table) {
			if (table.IsNestedQueryTable()) {
				try {
					rewriter.NormalizeStatement(table.GetQuery(), metadata);
				} catch (Exception ex) {
					errors.Add(ex);
				}
			}

			if (table.IsNestedJoinTable()) {
				try {
					// Failures inside the nested join are recorded so the rest of the join chain
					// is still visited.
					Visit(table.GetNestedJoin());
				} catch (Exception ex2) {
					errors.Add(ex2);
				}
			}

			// Visits the next joined table; its own visit walks the rest of the chain.
			if (table.HasJoin()) {
				SqlJoin join = table.GetJoin();
				Visit(join.GetTable());
			}
		}

		/// <summary>
		/// Statements need no action here; their subqueries are reached through the other visits.
		/// </summary>
		public void Visit(SqlStatement statement) {
		}

		public void Visit(SqlColumn column) {
			if (column is SqlSubQueryColumn) {
				try {
					rewriter.NormalizeStatement(((SqlSubQueryExpression) column.GetExpr()).GetQuery(), metadata);
				} catch (Exception ex) {
					errors.Add(ex);
				}
			}
		}

		public void Visit(SqlConditionNode condition) {
			if (condition is SqlConditionExists) {
				try {
					rewriter.NormalizeStatement(((SqlConditionExists) condition).GetSubQuery(), metadata);
				} catch (Exception ex) {
					errors.Add(ex);
				}
			} else {
				if (condition is SqlConditionInSelect) {
					try {
						rewriter.NormalizeStatement(((SqlConditionInSelect) condition).GetRightQuery(), metadata);
					}
					catch (Exception ex) {
						errors.Add(ex);
					}
				} else {
					if (condition is SqlCriteria) {
						SqlCriteria sqlCriteria = (SqlCriteria) condition;
						if (sqlCriteria.GetLeft() is SqlSubQueryExpression) {
							try {
								rewriter.NormalizeStatement(((SqlSubQueryExpression) sqlCriteria.GetLeft()).GetQuery(), metadata);
							} catch (Exception) {
								// empty
							}
						}

						if (sqlCriteria.GetRight() is SqlSubQueryExpression) {
							try {
								rewriter.NormalizeStatement(((SqlSubQueryExpression) sqlCriteria.GetRight()).GetQuery(), metadata);
							}
							catch (Exception)
							{
								// empty
							}
						}
					}
				}
			}
		}

		public void Visit(SqlCommonTableExpression commonTableExpression)
		{
			// Wrapping the CTE as a nested-query table aliased by its name lets the table path
			// normalize it.
			Visit(SqlTable.CreateNestedQueryBuilder(commonTableExpression.GetQuery()).SetAlias(commonTableExpression.GetName()).Build());
		}
	}
}
