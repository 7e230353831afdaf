/*
 * Turns IF(cond, a, b) into a CASE formula column by prepending a null slot, giving [null, cond,
 * a, b]. CanRewrite checks only the function name.
 */
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
   internal sealed class IfRewriteRule: RewriteRule {
		
		#region Methods
		
		public  SqlExpression Rewrite(SqlColumn column) {
			SqlFormulaColumn formcol = (SqlFormulaColumn) column;
			SqlCollection<SqlExpression> params2 = new SqlCollection<SqlExpression>();
			
			params2.Add(null);

			foreach(SqlExpression param in formcol.GetParameters()) {
				params2.Add(param);
			}
			
			return new SqlFormulaColumn("CASE", formcol.GetAlias(), params2);
		}

		public bool CanRewrite(SqlColumn column) {
			return column is SqlFormulaColumn && StringUtil2.ch("IF", column.GetColumnName());
		}
		
		#endregion
	}
}
