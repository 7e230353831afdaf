/*
 * A query-tree modifier with two modes, chosen by the constructor. Given a criteria map, it
 * records each column comparison it visits as a ColumnFilter keyed by the lower-cased column name.
 * Given a column, a value and a batch size, it swaps IN conditions on that column for a condition
 * parsed from generated SQL. Nodes that are not swapped continue through the base visit.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal sealed class CriteriaRewriter : SqlModifier {

	private string columnName;
	private string value;
	private int batchSize;
	private KeyValueMap<string, ColumnFilter> criteria;

	public CriteriaRewriter(KeyValueMap<string, ColumnFilter> criteria) {
		this.criteria = criteria;
	}

	public CriteriaRewriter(string columnName, string value, int batchSize) {
		this.columnName = columnName;
		this.value = value;
		this.batchSize = batchSize;
	}

	protected override SqlConditionNode Visit(SqlConditionNode node) {
		if ((object) node is SqlCriteria) {
			SqlCriteria condition = (SqlCriteria)(object) node;
			ComparisonType comparison = condition.GetOperator();
			SqlExpression operand;
			string column = null, operandValue = null;

			// The column may sit on either side of the comparison. The operand's string value is
			// taken only when it can be evaluated; otherwise the value stays null.
			if ((object) condition.GetLeft() is SqlGeneralColumn && !((object) condition.GetRight() is SqlExpressionList)) {
				column = ((SqlGeneralColumn)(object) condition.GetLeft()).GetColumnName();
				operand = condition.GetRight();

				if (operand.IsEvaluatable()) {
					operandValue = operand.Evaluate().GetValueAsString((string) null);
				}
			} else if ((object) condition.GetRight() is SqlGeneralColumn && !((object) condition.GetLeft() is SqlExpressionList)) {
				column = ((SqlGeneralColumn)(object) condition.GetRight()).GetColumnName();
				operand = condition.GetLeft();

				if (operand.IsEvaluatable()) {
					operandValue = operand.Evaluate().GetValueAsString((string) null);
				}
			} else if ((object) condition.GetLeft() is SqlGeneralColumn && (object) condition.GetRight() is SqlExpressionList) {
				column = ((SqlGeneralColumn)(object) condition.GetLeft()).GetColumnName();

				ItemList2<string> values = new ItemList2<string>();
				// For an IN list, -1 is passed as the batch size, and a value is kept only when
				// exactly one item comes back. A longer list records the column with a null value.
				ProviderHelpers.CollectBatchedInValues((SqlExpression)(object) condition, values, column, -1);

				if (values.tG() == 1) {
					operandValue = values.yG(0);
				}
			}

			if (criteria != null) {
				if (column != null) {
					ColumnFilter filter = new ColumnFilter();
					filter.SetColumnName(column);
					filter.SetValue(operandValue);
					filter.SetComparisonType(comparison);

					criteria.x(column.ToLower(), filter);
				}
			} else if (comparison == ComparisonType.IN && StringUtil.Iq(column, columnName)) {
				if (batchSize > 0) {
					return SqlParser.Parse("select * from t where [" + columnName + "] IN (" + value + ")").GetSelect().GetCriteria();
				} else {
					return SqlParser.Parse("select * from t where [" + columnName + "]='" + (value ?? "").Replace("'", "''") + "'").GetSelect().GetCriteria();
				}
			}
		}

		return base.Visit(node);
	}
}

}
