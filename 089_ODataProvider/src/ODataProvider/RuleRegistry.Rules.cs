using EvdeFen.Sql;

// RuleRegistry's rules, like its twin 087's NormalizationRegistry (4A48C65F-....cs), which lists NullIf, Coalesce,
// SystemVariable, Iif and If rewrite rules in the same order (ConstantColumnChecker stands third, as SystemVariableRewriteRule, whose
// rewrite it gets here):
// each rewrites a formula column to the CASE form the engine evaluates (a leading null slot marks a searched CASE,
// condition and result pairs follow, the last entry is ELSE).
namespace ODataProvider {
    // 087's NullIfRewriteRule: NULLIF(a, b) --> CASE WHEN a = b THEN NULL ELSE a END
    internal sealed class AliasRule : ColumnRule {
        public override SqlExpression Substitute(SqlColumn column) {
            if (!StringHelper.SQ("NULLIF", column.GetColumnName())) return column;
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(null);
            parameters.Add(new SqlCriteria(formula.GetParameters().Get(0), ComparisonType.EQUAL, formula.GetParameters().Get(1)));
            parameters.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));
            parameters.Add(formula.GetParameters().Get(0));
            return column.HasAlias() ? new SqlFormulaColumn("CASE", formula.GetAlias(), parameters) : new SqlFormulaColumn("CASE", parameters);
        }

        public override bool CanSubstitute(SqlColumn column) {
            SqlFormulaColumn formula = column as SqlFormulaColumn;
            return formula != null && StringHelper.SQ("NULLIF", formula.GetColumnName()) && 2 == formula.GetParameters().Size();
        }
    }

    // 087's CoalesceRewriteRule: COALESCE(a, b, c) --> CASE WHEN a IS NOT NULL THEN a WHEN b IS NOT NULL THEN b ELSE c END
    internal sealed class FormulaRule : ColumnRule {
        public override SqlExpression Substitute(SqlColumn column) {
            if (!StringHelper.SQ("COALESCE", column.GetColumnName())) return column;
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(null);
            for (int i = 0; i < formula.GetParameters().Size() - 1; i++) {
                SqlExpression candidate = formula.GetParameters().Get(i);
                parameters.Add(new SqlCriteria(candidate, ComparisonType.IS_NOT, new SqlValueExpression(SqlValue.GetNullValueInstance())));
                parameters.Add(candidate);
            }
            parameters.Add(formula.GetParameters().Get(formula.GetParameters().Size() - 1));
            return formula.HasAlias() ? new SqlFormulaColumn("CASE", formula.GetAlias(), parameters) : new SqlFormulaColumn("CASE", parameters);
        }

        public override bool CanSubstitute(SqlColumn column) {
            SqlFormulaColumn formula = column as SqlFormulaColumn;
            return formula != null && StringHelper.SQ("COALESCE", formula.GetColumnName()) && formula.GetParameters().Size() > 1;
        }
    }

    // 087's IifRewriteRule: IIF(c, a, b) --> CASE WHEN c THEN a ELSE b END
    internal sealed class GroupRule : ColumnRule {
        public override SqlExpression Substitute(SqlColumn column) {
            if (!StringHelper.SQ("IIF", column.GetColumnName())) return column;
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(null);
            parameters.Add(formula.GetParameters().Get(0));
            parameters.Add(formula.GetParameters().Get(1));
            parameters.Add(formula.GetParameters().Get(2));
            return column.HasAlias() ? new SqlFormulaColumn("CASE", formula.GetAlias(), parameters) : new SqlFormulaColumn("CASE", parameters);
        }

        public override bool CanSubstitute(SqlColumn column) {
            SqlFormulaColumn formula = column as SqlFormulaColumn;
            return formula != null && StringHelper.SQ("IIF", formula.GetColumnName()) && 3 == formula.GetParameters().Size();
        }
    }

    // 087's IfRewriteRule: IF(c1, a1, ...) --> CASE WHEN c1 THEN a1 ... END, the parameters copied after the null slot
    internal sealed class NestedRule : ColumnRule {
        public override SqlExpression Substitute(SqlColumn column) {
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(null);
            foreach (SqlExpression parameter in formula.GetParameters()) {
                parameters.Add(parameter);
            }
            return new SqlFormulaColumn("CASE", formula.GetAlias(), parameters);
        }

        public override bool CanSubstitute(SqlColumn column) {
            return column is SqlFormulaColumn && StringHelper.SQ("IF", column.GetColumnName());
        }
    }
    internal sealed partial class ConstantColumnChecker {
        // 087's SystemVariableRewriteRule.Rewrite: a constant @@name --> SYSTEM_VARIABLE('@@name')
        public override SqlExpression Substitute(SqlColumn column) {
            SqlValueExpression value = (SqlValueExpression)column.GetExpr();
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlValueExpression(SqlValueType.STRING, value.GetParameterName()));
            return column.HasAlias() ? new SqlFormulaColumn("SYSTEM_VARIABLE", column.GetAlias(), parameters) : new SqlFormulaColumn("SYSTEM_VARIABLE", parameters);
        }

        // 087's SystemVariableRewriteRule.CanRewrite: a constant column whose value is a parameter named @@...
        public override bool CanSubstitute(SqlColumn column) {
            if (!(column is SqlConstantColumn) || !SqlFunctions.AliasHelper.j(column.GetExpr())) return false;
            string name = ((SqlValueExpression)column.GetExpr()).GetParameterName();
            return name != null && name.StartsWith("@@", System.StringComparison.Ordinal);
        }
    }
}
