/*
 * Holds one condition taken from a query's WHERE clause: the column name, the comparison operator
 * and the operand as a string, plus optional column info. The parsing code fills it through the
 * setters, and readers fetch the value.
 */
using EvdeFen.Sql;

namespace DataAccess {
internal partial class ColumnFilter {

	private ColumnInfo columnInfo;
	private string columnName;
	private ComparisonType comparisonType;
	private string value;
	private ProviderHelpers.DataKind dataKind = ProviderHelpers.DataKind.UNSUPPORTED_IN_COND;

	public ColumnFilter() {
	}

	public ColumnFilter(string columnName, string value, ComparisonType comparisonType, ColumnInfo columnInfo) {
		this.columnName = columnName;
		this.comparisonType = comparisonType;
		this.value = value;
		this.columnInfo = columnInfo;
	}

	public void SetColumnName(string columnName) {
		this.columnName = columnName;
	}

	public void SetComparisonType(ComparisonType comparisonType) {
		this.comparisonType = comparisonType;
	}

	public string GetValue() {
		return value;
	}

	public void SetValue(string value) {
		this.value = value;
	}

}

}
