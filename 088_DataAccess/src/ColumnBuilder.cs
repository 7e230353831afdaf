/*
 * Rebuilds a column expression with an alias or table that may be replaced. Callers set the parts
 * through the chained With methods and then call Build, which picks a branch by the expression's
 * runtime type.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class ColumnBuilder
    {
        private string alias;
        private bool quoted;
        private EvdeFen.Sql.SqlExpression expression;
        private EvdeFen.Sql.SqlTable table;

        /// <summary>
        /// Marks the alias as quoted; WithAliasFlag lets the caller choose the flag instead.
        /// </summary>
        public ColumnBuilder WithAlias(string alias)
        {
            this.alias = alias;
            this.quoted = true;
            return this;
        }

        public ColumnBuilder WithAliasFlag(string alias, bool quotation)
        {
            this.alias = alias;
            this.quoted = quotation;
            return this;
        }

        public ColumnBuilder WithExpression(EvdeFen.Sql.SqlExpression column)
        {
            this.expression = column;
            return this;
        }

        public ColumnBuilder WithTable(EvdeFen.Sql.SqlTable t)
        {
            table = t;
            return this;
        }

        public EvdeFen.Sql.SqlExpression Build()
        {

            if (expression is EvdeFen.Sql.SqlFormulaColumn)
            {
                // A given alias replaces the formula's own and is paired with the quoted flag and
                // the OVER clause. With no alias given, a formula that has an alias is rebuilt
                // without it, and a formula without one is returned as the same instance.
                if (alias != null)
                {
                    return new SqlFormulaColumn(((SqlFormulaColumn)expression).GetColumnName(), alias, ((SqlFormulaColumn)expression).GetParameters(), quoted, ((SqlFormulaColumn)expression).GetOverClause());
                }
                else if (((SqlFormulaColumn)expression).HasAlias())
                {
                    return new SqlFormulaColumn(((SqlFormulaColumn)expression).GetColumnName(), ((SqlFormulaColumn)expression).GetParameters(), ((SqlFormulaColumn)expression).GetOverClause());
                }
                else
                {
                    return expression;
                }
            }
            else if (expression is EvdeFen.Sql.SqlWildcardColumn)
            {
                // A table set through WithTable wins over the wildcard's own table; the alias is
                // not used for wildcards.
                return new SqlWildcardColumn(table != null ? table : ((SqlWildcardColumn)expression).GetTable());
            }
            else if (expression is EvdeFen.Sql.SqlGeneralColumn)
            {
                // The same table override applies; the alias and quoted flag are used only when an
                // alias was given.
                if (alias != null)
                {
                    return new SqlGeneralColumn(table != null ? table : ((SqlGeneralColumn)expression).GetTable(), ((SqlGeneralColumn)expression).GetColumnName(), alias, null, quoted);
                }
                else
                {
                    return new SqlGeneralColumn(table != null ? table : ((SqlGeneralColumn)expression).GetTable(), ((SqlGeneralColumn)expression).GetColumnName());
                }
            }
            else if (expression is EvdeFen.Sql.SqlConstantColumn)
            {
                // The constant is rebuilt with the builder's alias even when that alias is null.
                // The cast assumes the constant's expression is a SqlValueExpression.
                return new SqlConstantColumn(alias, (SqlValueExpression)((SqlConstantColumn)expression).GetExpr());
            }
            // Any other expression type comes back unchanged, and so does a null expression.
            return expression;
        }
    }
}
