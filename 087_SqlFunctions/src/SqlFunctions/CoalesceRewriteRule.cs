/*
 * Rewrites a COALESCE formula column into an equivalent CASE formula column and keeps its alias.
 * CanRewrite gates Rewrite by requiring at least two arguments.
 */
using System;
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal sealed class CoalesceRewriteRule: RewriteRule {
		
		#region Methods

		/*
		 * Convert from:
		 * COALESCE(a, ..., nullValue) --> CASE WHEN a IS NOT NULL THEN a ... ELSE nullValue END
		 */ 
		public SqlExpression Rewrite(SqlColumn column) {

			if(!StringUtil2.ch("COALESCE", column.GetColumnName()))
				return column;
				
			SqlCollection<SqlExpression> params2 = new SqlCollection<SqlExpression>();

			// The leading null fills the first CASE slot. Condition/result pairs follow, then a
			// final ELSE value.
			params2.Add(null);

			SqlFormulaColumn nextop = (SqlFormulaColumn) column;

			// Every argument but the last becomes a pair, so COALESCE(a, b, c) yields [null, a IS
			// NOT NULL, a, b IS NOT NULL, b, c].
			for(int i = 0;i < nextop.GetParameters().Size() - 1; i++) {
				SqlExpression cand = nextop.GetParameters().Get(i);
				SqlCriteria c = new SqlCriteria(cand, ComparisonType.IS_NOT, new SqlValueExpression(SqlValue.GetNullValueInstance()));
				params2.Add(c);
				params2.Add(cand);
			}
			
			params2.Add(nextop.GetParameters().Get(nextop.GetParameters().Size() - 1));

			if(nextop.HasAlias()) {
				return new SqlFormulaColumn("CASE", nextop.GetAlias(), params2);
			}else {
				return new SqlFormulaColumn("CASE", params2);
			}
		}

		public bool CanRewrite(SqlColumn column) {
			if (!(column is SqlFormulaColumn)) {
				return false;
			}
			
			SqlFormulaColumn temp = (SqlFormulaColumn) column;
			return StringUtil2.ch("COALESCE", temp.GetColumnName()) && temp.GetParameters().Size() > 1;
		}
		
		#endregion
	}
}
