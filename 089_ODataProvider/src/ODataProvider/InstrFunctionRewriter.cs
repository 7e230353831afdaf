/*
 * Rewrites a parsed SQL tree before it is emitted: tables are swapped through
 * ChangeCaptureAccess.vd with the stored originalId, and INDEXOF calls become INSTR minus 1. The
 * rewriting happens in overrides of the base visitor for columns, tables and expressions. Each
 * override either handles the node itself or hands it to the base visit.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal class InstrFunctionRewriter : SqlNameNormalizer
    {
        public InstrFunctionRewriter(ChangeCaptureAccess s, int originalId, bool fixPredicates, bool horizontal) : base(s, fixPredicates, horizontal)
        {
            this.originalId = originalId;
        }

        /// <summary>
        /// Passed to ChangeCaptureAccess.vd on every table and column visit. It keeps -1 only if
        /// the field initializer's value is never replaced, but the constructor always sets it.
        /// </summary>
        private int originalId = -1;

        protected override SqlColumn Visit(SqlColumn column)
        {
            if (column is SqlGeneralColumn && (column.GetTable() != null))
            {
                SqlTable table = ChangeCaptureAccess.vd(column.GetTable(), originalId);
                // When vd returns a different table instance, a new column of the same shape
                // (wildcard, aliased or plain) is built on that table. The existing column object
                // is left unchanged.
                if ((object)table != (object)column.GetTable())
                { // Someone else kept a reference. Don't modify in place
                    if (column is SqlWildcardColumn)
                    {
                        column = new SqlWildcardColumn(table);
                    }
                    else if (column.HasAlias())
                    {
                        column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetAlias(), column.GetValueExpr());
                    }
                    else
                    {
                        column = new SqlGeneralColumn(table, column.GetColumnName(), column.GetValueExpr());
                    }
                }
            }
            else if (column is SqlFormulaColumn && StringUtil.TL(((SqlFormulaColumn)column).GetColumnName(), "INDEXOF"))
            {
                //Oracle does not support INDEXOF function. correct function name and subtract 1 because Oracle's INSTR starts counting from 1.
                SqlFormulaColumn formulaColumn = (SqlFormulaColumn)column;
                // Keeps the alias, parameters and over clause, so INDEXOF(a, b) AS p becomes
                // (INSTR(a, b) - 1). For example, a 1-based position of 3 yields 2.
                SqlFormulaColumn newFormulaColumn = new SqlFormulaColumn("INSTR", formulaColumn.GetAlias(), formulaColumn.GetParameters(), formulaColumn.HasAlias(), formulaColumn.GetOverClause());
                // Returned directly, so base.Visit never runs on the rewritten column.
                return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, newFormulaColumn, new SqlValueExpression(SqlValueType.NUMBER, "1")));
            }
            return base.Visit(column);
        }

        protected override SqlTable Visit(SqlTable table)
        {
            // The table is mapped first, so the base visitor sees the table returned by vd.
            return base.Visit(ChangeCaptureAccess.vd(table, originalId));
        }

        protected override SqlExpression Visit(SqlExpression expr)
        {
            if (expr is SqlFormulaColumn && StringUtil.TL(((SqlFormulaColumn)expr).GetColumnName(), "INDEXOF"))
            {
                //Oracle does not support INDEXOF function. correct function name and subtract 1 because Oracle's INSTR starts counting from 1.
                SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expr;
                SqlFormulaColumn newFormulaColumn = new SqlFormulaColumn("INSTR", formulaColumn.GetAlias(), formulaColumn.GetParameters(), formulaColumn.HasAlias(), formulaColumn.GetOverClause());
                // This is the same rewrite as for columns, but it yields a plain operation
                // expression so it fits where an expression is expected.
                return new SqlOperationExpression(SqlOperationType.MINUS, newFormulaColumn, new SqlValueExpression(SqlValueType.NUMBER, "1"));
            }
            return base.Visit(expr);
        }
    }
}
