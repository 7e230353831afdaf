/*
 * Turns a constant column whose parameter name starts with "@@" into a SYSTEM_VARIABLE formula
 * column and keeps any alias. That full name becomes the formula's single string argument.
 */
using System;
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal sealed class SystemVariableRewriteRule: RewriteRule {
		
		#region Methods
		
		public SqlExpression Rewrite(SqlColumn column) {
			SqlValueExpression sve = (SqlValueExpression) column.GetExpr();

			SqlCollection<SqlExpression> @params = new SqlCollection<SqlExpression>();
			@params.Add(new SqlValueExpression(SqlValueType.STRING, sve.GetParameterName()));
			
			if(column.HasAlias()) {
				return new SqlFormulaColumn("SYSTEM_VARIABLE", column.GetAlias(), @params);
			}else {
				return new SqlFormulaColumn("SYSTEM_VARIABLE", @params);
			}
		}

		public bool CanRewrite(SqlColumn column) {
			if(!(column is SqlConstantColumn)) return false;

			SqlConstantColumn temp = (SqlConstantColumn) column;

			// AliasHelper.j must accept the expression before it is cast to a value expression.
			if(!AliasHelper.j(temp.GetExpr())) return false;

			string value = ((SqlValueExpression) temp.GetExpr()).GetParameterName();

			// A name such as "@@X" passes, while null or a name such as "@X" does not.
			if(value != null && value.StartsWith("@@")) {
				return true;
			}
			
			return false;
		}
		
		#endregion
	}
}
