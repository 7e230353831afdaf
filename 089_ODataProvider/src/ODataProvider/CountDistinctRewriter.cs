/*
 * Replaces a select column of the form COUNT(DISTINCT(...)) with a COUNT_DISTINCT formula column.
 * The new column takes the inner call's parameters and the outer call's alias. Union branches are
 * handled recursively, and subqueries are visited through a SubQueryTraverser before the outer
 * columns.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// 「COUNT(DISTINCT)」を「COUNT_DISTINCT」というユーザ定義処理に置き換えるModifier。
    /// </summary>
    internal sealed class CountDistinctRewriter : SqlRewriterBase {
        public CountDistinctRewriter(SqlRewriterBase parent, IList<Exception> exceptions) : base(parent, exceptions) {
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
            SqlSelectStatement stmt = (SqlSelectStatement)o;
            SubQueryTraverser qc = new SubQueryTraverser(this, jiw, meta);
            stmt.Accept(qc);
            // The column loop runs only when CollectionUtils.j holds for the column list.
            if (CollectionUtils.j(stmt.GetColumns())) {
                for (int index = 0; index < stmt.GetColumns().Size(); index++) {
                    SqlColumn col = stmt.GetColumns().Get(index);
                    if (col is SqlFormulaColumn && StringUtil.TL("COUNT", col.GetColumnName())) {
                        SqlFormulaColumn fc = (SqlFormulaColumn)col;
                        // Only the first parameter is inspected, so COUNT(DISTINCT(x)) AS n
                        // becomes COUNT_DISTINCT(x) AS n, and the column is replaced in place at
                        // the same index.
                        SqlExpression exp = fc.GetParameters().Get(0);
                        if (exp is SqlFormulaColumn) {
                            SqlFormulaColumn nestfc = (SqlFormulaColumn)exp;
                            if (StringUtil.TL("DISTINCT", nestfc.GetColumnName())) {
                                SqlFormulaColumn newfc = new SqlFormulaColumn("COUNT_DISTINCT", fc.GetAlias(), nestfc.GetParameters());
                                stmt.GetColumns().Set(index, newfc);
                            }
                        }
                    }
                }
            }
        }
    }
}
