/*
 * Static checks over parsed queries: whether columns contain aggregates, whether a select spans
 * several tables, and whether it only aggregates constants. The join checks ask whether a join
 * chain is nested and whether its conditions link adjacent tables column to column. They walk the
 * chain recursively, following GetJoin to the next table and GetNestedJoin into a bracketed join.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
    internal sealed  class QueryAnalyzer {

		public static bool ContainsAggregate(SqlCollection<SqlColumn> requested_column) {
			bool hasAggOpColumn = false;
			foreach(SqlColumn col in requested_column) {
				if(IsAggregateExpression(col)) {
					hasAggOpColumn = true;
					break;
				}
			}
			
			return hasAggOpColumn;
		}
		
		/// <summary>
		/// Recurses into the parameters of non-aggregate functions, so UPPER(SUM(x)) counts.
		/// Anything other than a formula column is never an aggregate.
		/// </summary>
		public static bool IsAggregateExpression(SqlExpression expr) {
			bool hasAggOpColumn = false;
			if(expr is SqlFormulaColumn) {
				SqlFormulaColumn formcol = (SqlFormulaColumn) expr;
				SqlCollection<SqlExpression> @params = formcol.GetParameters();
				if(!SqlUtilities.IsKnownAggragation(formcol.GetColumnName())) {
					foreach(SqlExpression param in @params) {
						if(IsAggregateExpression(param)) {
							hasAggOpColumn = true;
							break;
						}
					}
				}else {
					hasAggOpColumn = true;
				}
			}
			return hasAggOpColumn;
		}
		
		protected internal static bool IsMultiTableSelect(SqlQueryStatement query) {
			bool isMultiTableStmt = false;
			if(query is SqlSelectStatement && ((SqlSelectStatement) query).GetTables().Size() > 1)
				isMultiTableStmt = true;
				
			return isMultiTableStmt;
		}
		
		/// <summary>
		/// True only when there is no GROUP BY and no SUM, COUNT or COUNT_BIG, and at least one
		/// column is a constant-argument aggregate or a table-less constant. Every other column
		/// must be a non-aggregate function over literals only, or a constant in a query with a
		/// table. Example: SELECT MAX(1) gives true, SELECT MAX(col) gives false, and an empty
		/// column list gives false.
		/// </summary>
		protected internal static bool IsConstantAggregateQuery(SqlQueryStatement query) {
			if(query.GetGroupBy().Size() > 0) return false;
			
			bool haveAggOp = false;
			bool haveNormalExprs = false;
			foreach(SqlColumn col in query.GetColumns()) {
				if(col is SqlFormulaColumn) {
					SqlFormulaColumn formcol = (SqlFormulaColumn) col;
					string opname = formcol.GetColumnName();
					if(StringUtil2.ch("SUM", StringUtil2.gs(opname)) || StringUtil2.ch("COUNT", StringUtil2.gs(opname)) || StringUtil2.ch("COUNT_BIG", StringUtil2.gs(opname)))
						return false;
						
					if(SqlUtilities.IsKnownAggragation(opname)) {
						// Only the first argument is inspected.
						if(formcol.GetParameters().Get(0) is SqlValueExpression) {
							haveAggOp = true;
						} else {
							haveNormalExprs = true;
						}
					} else {
						// Another function counts as a normal expression only when it reads more
						// than literals, so UPPER(col) does but UPPER('a') or NOW() does not.
						foreach(SqlExpression param in formcol.GetParameters()) {
							if(!(param is SqlValueExpression)) {
								haveNormalExprs = true;
								break;
							}
						}
					}
				} else if(col is SqlConstantColumn) {
					// A constant counts toward the aggregate result only in a query with no table;
					// with a table it sets neither flag.
					if(query.GetTable() == null || StringUtil2.ch("NO_TABLE_QUERY_TABLE", query.GetTableName())) {
						haveAggOp = true;
					}
				} else {
					haveNormalExprs = true;
				}
			}

			return !haveNormalExprs && haveAggOp;
		}

		protected internal static bool HasNestedJoin(SqlTable table) {
			bool containsNested = false;
			if(table.IsNestedJoinTable()) {
				containsNested = true;
				
			} else if(table.HasJoin()) {
				containsNested = HasNestedJoin(table.GetJoin().GetTable());
			}

			return containsNested;
		}


		/// <summary>
		/// Checks each link in turn. The left table is the last table of its nested chain when
		/// nested, and the right table is unwrapped through nested joins. They must be joined by a
		/// null condition or by one matching them by name or alias. The join type must equal the
		/// next link's. E.g. A JOIN B ON A.id = B.id JOIN C ON B.x = C.x passes when both joins
		/// share a type.
		/// </summary>
		protected internal static bool IsJoinChainSafe(SqlTable table) {
			bool isValidTerm = false;
			
			if(table.IsNestedJoinTable()) {
				isValidTerm = IsJoinChainSafe(table.GetNestedJoin());
			} else {
				isValidTerm = true;
			}

			if(isValidTerm) {
				if(table.HasJoin()) {
					SqlJoin j = table.GetJoin();
					SqlTable thisTable = table;
					
					if(table.IsNestedJoinTable()) {
						thisTable = GetInnerMostJoinTable(table.GetNestedJoin());
					}
						
					SqlTable targetTable = GetNestedJoinTargetTable(j.GetTable());

					bool valid_join_condition = IsJoinConditionMatch(j.GetCondition(), thisTable, targetTable) || j.GetCondition() == null;
					bool valid_join_type = targetTable.HasJoin() 
						? j.GetJoinType() == targetTable.GetJoin().GetJoinType() 
						: true;

					if(valid_join_condition && valid_join_type) {
						isValidTerm = true;
					}else {
						isValidTerm = false;
					}

					if(isValidTerm) {
						// Continues from the unwrapped target, so the chain is valid only if every
						// later link passes too.
						isValidTerm = IsJoinChainSafe(targetTable);
					}
				} else {
					isValidTerm = true;
				}
			}
			
			return isValidTerm;
		}

		/// <summary>
		/// Accepts only a criteria node that SqlRewriteHelpers.IsColumnOnly approves. It casts both
		/// sides to general columns and matches them to t1 and t2, in either order, by valid name
		/// or by alias. Any other node, null included, gives false.
		/// </summary>
		protected internal static bool IsJoinConditionMatch(SqlConditionNode node, SqlTable t1, SqlTable t2) {
			bool isValid = false;

			if(node is SqlCriteria && SqlRewriteHelpers.IsColumnOnly(node)) {
				SqlGeneralColumn lp = (SqlGeneralColumn)(((SqlCriteria) node).GetLeft());
				SqlGeneralColumn rp = (SqlGeneralColumn)(((SqlCriteria) node).GetRight());

				bool isCondValid1 = StringUtil2.ch(t1.GetValidName(),lp.GetTableName()) && StringUtil2.ch(t2.GetValidName(), rp.GetTableName());
				bool isCondValid2 = StringUtil2.ch(t1.GetValidName(),rp.GetTableName()) && StringUtil2.ch(t2.GetValidName(), lp.GetTableName());
				bool isCondValid3 = StringUtil2.ch(t1.GetAlias(),lp.GetTable().GetAlias()) && StringUtil2.ch(t2.GetAlias(), rp.GetTable().GetAlias());
				bool isCondValid4 = StringUtil2.ch(t1.GetAlias(),rp.GetTable().GetAlias()) && StringUtil2.ch(t2.GetAlias(), lp.GetTable().GetAlias());
				
				if(isCondValid1 || isCondValid2 || isCondValid3 || isCondValid4) {
					isValid = true;
				}
			}

			return isValid;
		}

		/// <summary>
		/// A null join ends the walk as valid; otherwise each condition along the chain must pass
		/// IsColumnOnly.
		/// </summary>
		protected internal static bool HasValidJoinConditions(SqlJoin join) {
			bool isValid = true;
			if(join != null) {
				isValid = SqlRewriteHelpers.IsColumnOnly(join.GetCondition());
				if(isValid) {
					isValid = HasValidJoinConditions(join.GetTable().GetJoin());
				}
			}
			return isValid;
		}

		private static  SqlTable GetInnerMostJoinTable(SqlTable table) {
			SqlTable res = table;
			
			if(table.HasJoin()) {
				res = GetInnerMostJoinTable(table.GetJoin().GetTable());
			}

			return res;
		}
		
		private static  SqlTable GetNestedJoinTargetTable(SqlTable table) {
			SqlTable res = table;
			
			if(table.IsNestedJoinTable()) {
				res = GetNestedJoinTargetTable(table.GetNestedJoin());
			}

			return res;
		}
    }
}
