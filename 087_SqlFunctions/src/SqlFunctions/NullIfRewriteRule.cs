/*
 * Turns a two-argument NULLIF into a CASE formula column that compares the arguments and keeps any
 * alias. CanRewrite checks both the name and the argument count.
 */
using System;
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal sealed class NullIfRewriteRule: RewriteRule {
		
		#region Methods

		/*
		 * Convert from:
		 * NULLIF(a, b) --> CASE WHEN a = b THEN NULL ELSE a END
		 */ 
		public SqlExpression Rewrite(SqlColumn column) {
			// Columns with other names are returned unchanged.
			if(!StringUtil2.ch("NULLIF", column.GetColumnName())) return column;
			
			SqlFormulaColumn formcol = (SqlFormulaColumn) column;
			
			SqlCollection<SqlExpression> @params = new SqlCollection<SqlExpression>();
			@params.Add(null);
			// The first argument object appears both in the equality test and as the ELSE value,
			// giving [null, a = b, NULL, a].
			SqlCriteria c = new SqlCriteria(formcol.GetParameters().Get(0), ComparisonType.EQUAL, formcol.GetParameters().Get(1));
			@params.Add(c);
			@params.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));
			@params.Add(formcol.GetParameters().Get(0));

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
			return StringUtil2.ch("NULLIF", temp.GetColumnName()) && 2 == temp.GetParameters().Size();
		}
		
		#endregion
	}
}
