/*
 * Rewrites SELECT DISTINCT of a single constant column into a plain select limited to one row,
 * because every row of such a query holds the same value. Unions are split recursively and
 * subqueries are visited first. Statements with no table are left alone.
 */
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// ＳＱＬの形を整えるModifier
    /// </summary>
    internal sealed class DistinctConstantRewriter : SqlRewriterBase {
        /// <summary>
        /// Numeric literal 1, shared as the limit expression for every rewritten statement.
        /// </summary>
        private static readonly SqlValueExpression oneRow = new SqlValueExpression(new SqlValue(SqlValueType.NUMBER, "1"));

        public DistinctConstantRewriter(SqlRewriterBase parent, IList<System.Exception> exceptions) : base(parent, exceptions) {
        }
        public override void Rewrite(SqlStatement o, IDataMetadata meta) {
            if (o is SqlSelectUnionStatement) {
                Rewrite(((SqlSelectUnionStatement)o).GetLeft(), meta);
                Rewrite(((SqlSelectUnionStatement)o).GetRight(), meta);
                return;
            }
            SubQueryTraverser qc = new SubQueryTraverser(this, jiw, meta);
            o.Accept(qc);
            SqlSelectStatement stmt = (SqlSelectStatement)o;
            if (stmt.GetTable() == null) {
                return;
            }
            // For example, SELECT DISTINCT 1 FROM t becomes SELECT 1 FROM t with a limit of 1.
            if (stmt.IsDistinct() && (stmt.GetColumns().Size() == 1) && (stmt.GetColumns().Get(0) is SqlConstantColumn)) {
                stmt.SetDistinct(false);
                stmt.SetLimitExpr(oneRow);
            }
        }
    }
}
