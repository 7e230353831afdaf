/*
 * Renames select-list columns whose alias is shared with another column, so the result never shows
 * two columns under one alias. Union statements are split and each side is handled recursively,
 * and statements that are not queries are skipped. A SubQueryTraverser built from this rewriter
 * runs over the statement first. The list is then scanned from the last column to the first, and
 * each general or formula column with a repeated alias is rebuilt under a numbered alias.
 */
using EvdeFen.Sql;
using System.Collections.Generic;
namespace ODataProvider {
    internal sealed class DuplicateAliasRenamer : SqlRewriterBase {
        public DuplicateAliasRenamer(SqlRewriterBase parent, IList<System.Exception> errors) : base(parent, errors) {
        }
        public override void Rewrite(EvdeFen.Sql.SqlStatement s, EvdeFen.Sql.IDataMetadata m) { DeduplicateAliases(s, m); }
        public void DeduplicateAliases (SqlStatement statement, IDataMetadata metadata) {
            if (!(statement is SqlQueryStatement)) { return; }
            if (statement is SqlSelectUnionStatement) {
                DeduplicateAliases(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
                DeduplicateAliases(((SqlSelectUnionStatement)statement).GetRight(), metadata);
                return;
            }
            SubQueryTraverser binder = new SubQueryTraverser(this, this.jiw, metadata);
            statement.Accept(binder);
            SqlSelectStatement select = (SqlSelectStatement)statement;
            SqlCollection<SqlColumn> columns = select.GetColumns();
            // The suffix is the number of other columns that currently share the alias, using a
            // case-sensitive Equals. Renames made at higher indexes are already visible when lower
            // indexes are checked. Example with three columns aliased X: index 2 sees two others
            // and becomes X2. Index 1 then sees only column 0, so it becomes X1. Index 0 sees X1
            // and X2, finds no duplicates and stays X.
            for (int i = columns.Size() - 1; i >= 0; i--) {
                SqlColumn column = columns.Get(i);
                if (!(column is SqlWildcardColumn))
                    if (column is SqlGeneralColumn || column is SqlFormulaColumn) {
                        string alias = column.GetAlias();
                        int duplicates = 0;
                        if (alias != null) {
                            for (int j = 0; j < columns.Size(); j++) {
                                SqlColumn other = columns.Get(j);
                                if (j != i && other.GetAlias() != null && alias.Equals(other.GetAlias())) { duplicates++; }
                            }
                        }
                        if (duplicates > 0) {
                            string newAlias = alias + duplicates;
                            // The rebuilt column keeps everything but the alias: table, name and
                            // value expression for a general column, or name, parameters and OVER
                            // clause for a formula column.
                            if (column is SqlGeneralColumn)
                                column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), newAlias, column.GetValueExpr());
                            else if (column is SqlFormulaColumn)
                                column = new SqlFormulaColumn(column.GetColumnName(), newAlias, ((SqlFormulaColumn)column).GetParameters(), ((SqlFormulaColumn)column).GetOverClause());
                            columns.Set(i, column);
                        }
                    }
            }
            select.SetColumns(columns);
        }
    }
}
