/*
 * Removes columns from WHERE criteria that the table metadata doesn't allow there. Inside the
 * criteria clause, a general column stays only if its ColumnInfo is a key or passes the
 * IsValidInWhere check. Otherwise, when dropInvalidColumns is set, it is visited to null. The
 * condition and criteria visits then repair the tree: a criteria missing either side disappears,
 * and a logical condition collapses to its surviving side or vanishes.
 */
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;

namespace ODataProvider {
	internal class WhereColumnFilter : EvdeFen.Sql.SqlModifier {
		private readonly KeyValueMap<string, ColumnSet> tables;
		private readonly bool dropInvalidColumns;
		private readonly EvdeFen.Sql.SqlTable table;

		public WhereColumnFilter(KeyValueMap<string, ColumnSet> tables, EvdeFen.Sql.SqlTable table, bool dropInvalidColumns) {
			this.tables = tables;
			this.dropInvalidColumns = dropInvalidColumns;
			this.table = table;
		}

		/// <summary>Visits a column.</summary>
		/// <param name="column">The column.</param>
		protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
			if (EvdeFen.Sql.CLAUSE_TYPE.CRITERIA == _clause && column is EvdeFen.Sql.SqlGeneralColumn) {
				string tableName = StringUtil.Nq(table.GetName());
				// Tables absent from the map are not filtered at all.
				if (tables.ContainsKey(tableName)) {
					EvdeFen.Sql.ColumnInfo info = tables.N(tableName).u(column.GetColumnName());
					bool valid = false;
					// A column with no metadata counts as invalid.
					if (info != null) {
						if (info.GetIsKey() || StringUtil.Tx(info.GetExtraInfo("IsValidInWhere"),false)) {
							valid = true;
						}
					}
					if (!valid && dropInvalidColumns) {
						// With dropInvalidColumns false, an invalid column is kept, and nothing is
						// removed.
						return null;
					}
				}
			}
			return base.Visit(column);
		}

		/// <summary>Visits a rule Or modifies a node depending on its type.</summary>
		/// <param name="rule">The rule.</param>
		protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode rule) {
			if (rule is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)rule;
				EvdeFen.Sql.SqlExpression left = Visit(condition.GetLeft());
				EvdeFen.Sql.SqlExpression right = Visit(condition.GetRight());

				// Children are compared by reference, so an unchanged subtree returns the original
				// node without rebuilding.
				if (left != condition.GetLeft() || right != condition.GetRight()) {
					if (left != null && right != null) {
						return new SqlCondition(left, condition.GetLogicOp(), right);
					} else if (left != null) {
						// The surviving side is cast to a condition node, since both sides of a
						// logical condition are themselves conditions.
						return (EvdeFen.Sql.SqlConditionNode)left;
					} else if (right != null) {
						return (EvdeFen.Sql.SqlConditionNode)right;
					}
					return null;
				}
				return condition;
			} else if (rule is EvdeFen.Sql.SqlCriteria) {
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)rule;
				EvdeFen.Sql.SqlExpression left = Visit(criteria.GetLeft());
				EvdeFen.Sql.SqlExpression right = Visit(criteria.GetRight());

				if (left != criteria.GetLeft() || right != criteria.GetRight()) {
					if (left != null && right != null) {
						return new SqlCriteria(left, criteria.GetOperator(), right);
					}
					// The whole criteria is dropped when either side was removed. For example,
					// Amount > 5 with Amount invalid becomes null, and its parent condition then
					// keeps only its other side.
					return null;
				}
				return criteria;
			} else {
				// Any other node type is handled by the base visitor.
				return base.Visit(rule);
			}
		}
	}
}
