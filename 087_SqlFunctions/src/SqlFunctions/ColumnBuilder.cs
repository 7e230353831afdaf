/*
 * Copies a column expression and can replace its alias, distinct flag and table. The With methods
 * set fields that Build reads, and those fields persist between Build calls.
 */
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
   internal sealed class ColumnBuilder {

		#region Variables

		private string alias;
		private bool distinct;
		private SqlExpression expression;
		private SqlTable table;

		#endregion

		#region Methods

		/// <summary>
		/// This also sets distinct to true; WithAliasAndDistinct lets the caller choose the flag.
		/// </summary>
		public ColumnBuilder WithAlias(string value) {
			alias = value;
			distinct = true;
			return this;
		}

		public ColumnBuilder WithAliasAndDistinct(string value, bool isDistinct) {
			alias = value;
			distinct = isDistinct;
			return this;
		}

		public ColumnBuilder WithExpression(SqlExpression value) {
			expression = value;
			return this;
		}

		public ColumnBuilder WithTable(SqlTable value) {
			table = value;
			return this;
		}

		public SqlExpression Build() {
			if(expression is SqlFormulaColumn) {
				SqlFormulaColumn formcol = (SqlFormulaColumn) expression;
				if(alias != null) {
					return new SqlFormulaColumn(formcol.GetColumnName(), alias, formcol.GetParameters(), distinct, formcol.GetOverClause());
				}
				// With no new alias, a formula column without an alias is returned as is. One with
				// an alias is rebuilt without it and without the distinct flag.
				if(!formcol.HasAlias()) {
					return expression;
				}
				return new SqlFormulaColumn(formcol.GetColumnName(), formcol.GetParameters(), formcol.GetOverClause());
			}
			if(expression is SqlWildcardColumn) {
				return new SqlWildcardColumn(table != null ? table : ((SqlWildcardColumn) expression).GetTable());
			}
			if(expression is SqlGeneralColumn) {
				SqlGeneralColumn general = (SqlGeneralColumn) expression;
				SqlTable columnTable = table != null ? table : general.GetTable();
				if(alias != null) {
					return new SqlGeneralColumn(columnTable, general.GetColumnName(), alias, (SqlExpression) null, distinct);
				}
				// Without a new alias the column is rebuilt from its table and name only, so any
				// existing alias is dropped.
				return new SqlGeneralColumn(columnTable, general.GetColumnName());
			}
			if(expression is SqlConstantColumn) {
				return new SqlConstantColumn(alias, (SqlValueExpression) ((SqlConstantColumn) expression).GetExpr());
			}
			return expression;
		}

		#endregion
	}
}
