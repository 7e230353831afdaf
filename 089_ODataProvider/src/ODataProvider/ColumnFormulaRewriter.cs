/*
 * Rewrites select columns built from chains of PLUS operations into one CONCAT formula column, so
 * A + B + C becomes CONCAT(A, B, C). ColumnFormulaRewriter splits unions into their two branches
 * and hands each column to ExpressionRewriter.H with a ConcatExpressionRewriter. That rewriter
 * matches only when every nested operation is PLUS, gathers the leaf operands from left to right,
 * and wraps them as CONCAT, keeping the source column's alias. Statements that are not queries are
 * left unchanged.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// A + B => CONCAT(A, B) という式を作成するModifier。
    /// </summary>
    internal sealed class ColumnFormulaRewriter : SqlRewriterBase {

        /// <summary>
        /// ConcatExpressionRewriter declares no fields, so this one instance serves every column
        /// and both branches of a union.
        /// </summary>
        private readonly ConcatExpressionRewriter concatRewriter = new ConcatExpressionRewriter();

        public ColumnFormulaRewriter(SqlRewriterBase parent, IList<Exception> exceptions) : base(parent, exceptions) {
        }

        public override void Rewrite(SqlStatement o, IDataMetadata meta) {
            if (o is SqlQueryStatement == false) {
                return;
            }
            if (o is SqlSelectUnionStatement) {
                Rewrite(((SqlSelectUnionStatement)o).GetLeft(), meta);
                Rewrite(((SqlSelectUnionStatement)o).GetRight(), meta);
                return;
            }
            SqlCollection<SqlColumn> cols = o.GetColumns();
            // Columns are replaced by index in the same collection, and only when
            // ExpressionRewriter.H returns a different object; the collection is then set back on
            // the statement.
            for (int i = 0; i < cols.Size(); i++) {
                SqlColumn c = o.GetColumns().Get(i);
                SqlColumn nc = (SqlColumn)ExpressionRewriter.H(c, null, this.concatRewriter);
                if (c != nc) {
                    cols.Set(i, nc);
                }
            }
            o.SetColumns(cols);
        }
    }

    /// <summary>
    /// A + B => CONCAT(A, B)　式を変形させるモジュファイア。
    /// </summary>
    internal sealed class ConcatExpressionRewriter : ExpressionMatcherBase {

        public override bool Matches(SqlExpression e, SqlExpression p) { return IsConcatOperation(e, p); }
        public override SqlExpression Rewrite(SqlExpression e, SqlExpression p) { return RewriteExpression(e, p); }
        /// <summary>
        /// The context argument is not used, so the match depends only on the operator tree: (A +
        /// B) + C matches, but a PLUS with an operand that is an operation using another operator
        /// does not.
        /// </summary>
        public bool IsConcatOperation(SqlExpression expr, SqlExpression ctx) {
            return CollectOperands(expr, null);
        }

        /**
         * operandsは演算記号付き項目（オブジェクト）を收集する場合に指定する。
         */
        private bool CollectOperands(SqlExpression expr, SqlCollection<SqlExpression> operands) {
            SqlOperationExpression f = null;
            if (expr is SqlOperationColumn) {
                f = (SqlOperationExpression)((SqlOperationColumn)expr).GetExpr();
            } else if (expr is SqlOperationExpression) {
                f = (SqlOperationExpression)expr;
            } else {
                return false;
            }
            // A non-PLUS operator at any depth fails the whole chain, because each recursive
            // result is combined with &&.
            if (f.GetOperator() != SqlOperationType.PLUS) {
                return false;
            }
            // Only operands that are operations themselves are descended into; anything else is a
            // leaf and is appended when a collection is given, so (A + B) + C yields [A, B, C].
            bool b1;
            if (f.GetLeft() is SqlOperationExpression) {
                b1 = CollectOperands(f.GetLeft(), operands);
            } else {
                if (operands != null) {
                    operands.Add(f.GetLeft());
                }
                b1 = true;
            }
            bool b2;
            if (f.GetRight() is SqlOperationExpression) {
                b2 = CollectOperands(f.GetRight(), operands);
            } else {
                if (operands != null) {
                    operands.Add(f.GetRight());
                }
                b2 = true;
            }
            return (b1 && b2);
        }

        public SqlExpression RewriteExpression(SqlExpression expr, SqlExpression ctx0) {
            // For a column, the inner operation is rewritten with the column as context; an
            // unchanged result returns the original column, so the caller's identity check sees no
            // change.
            if (expr is SqlOperationColumn) {
                SqlColumn col = (SqlColumn)expr;
                SqlOperationExpression expr2 = (SqlOperationExpression)col.GetExpr();
                SqlExpression newExpr2 = RewriteExpression(expr2, col);
                if (expr2 == newExpr2) {
                    return col;
                }
                // A formula result is rebuilt with the column's alias, because the CONCAT column
                // below is built without one.
                if (col.HasAlias() && (newExpr2 is SqlFormulaColumn)) {
                    return new SqlFormulaColumn(((SqlFormulaColumn)newExpr2).GetColumnName(), col.GetAlias(), ((SqlFormulaColumn)newExpr2).GetParameters());
                }
                return newExpr2;
            }
            SqlCollection<SqlExpression> ces = new SqlCollection<SqlExpression>();
            if (CollectOperands(expr, ces)) {
                for (int i = 0; i < ces.Size(); i++) {
                    SqlExpression ce = ces.Get(i);
                    // Each leaf goes back through ExpressionRewriter.H with this rewriter and the
                    // operation as context, and is replaced by index only when a different object
                    // comes back.
                    SqlExpression nce = ExpressionRewriter.H(ce, expr, this);
                    if (ce != nce) {
                        ces.Set(i, nce);
                    }
                }
                return new SqlFormulaColumn("CONCAT", ces);
            }
            return expr;
        }
    }
}
