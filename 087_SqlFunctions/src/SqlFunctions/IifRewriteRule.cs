/*
 * Turns IIF(cond, a, b) into a CASE formula column and keeps any alias. CanRewrite requires
 * exactly three arguments, and Rewrite reads them by index.
 */
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal sealed class IifRewriteRule: RewriteRule {
		
		#region Methods

		public SqlExpression Rewrite(SqlColumn column) {
			// A column not named IIF is returned unchanged.
			if(!StringUtil2.ch("IIF", column.GetColumnName())) return column;
			
			SqlFormulaColumn formcol = (SqlFormulaColumn) column;
			
			SqlCollection<SqlExpression> @params = new SqlCollection<SqlExpression>();
			// The null takes the first CASE slot, followed by the condition, the true value and
			// the false value, in that order.
			@params.Add(null);
			@params.Add(formcol.GetParameters().Get(0));
			@params.Add(formcol.GetParameters().Get(1));
			@params.Add(formcol.GetParameters().Get(2));

			if(column.HasAlias()) {
				return new SqlFormulaColumn("CASE", formcol.GetAlias(), @params);
			}else {
				return new SqlFormulaColumn("CASE", @params);
			}
		}

		public bool CanRewrite(SqlColumn column) {
			if(!(column is SqlFormulaColumn)) {
				return false;
			}
			
			SqlFormulaColumn temp = (SqlFormulaColumn) column;
			return StringUtil2.ch("IIF", temp.GetColumnName()) && 3 == temp.GetParameters().Size();
		}
		
		#endregion
	}
}
