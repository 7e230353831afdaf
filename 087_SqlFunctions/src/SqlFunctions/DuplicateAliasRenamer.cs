/*
 * Renames repeated aliases in a select list by appending a count, after NestedQueryVisitor has
 * handled the nested queries. Unions are split and each side is treated as its own select;
 * statements that are not queries pass through untouched.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class DuplicateAliasRenamer : ChainedNormalizer {

        public DuplicateAliasRenamer(ChainedNormalizer delegator, IList<Exception> warnings) : base(delegator, warnings) {
        }

        public override void Apply(SqlStatement statement, IDataMetadata metadata) {
            if (!(statement is SqlQueryStatement)) {
                return;
            }
            if (statement is SqlSelectUnionStatement) {
                Apply(((SqlSelectUnionStatement) statement).GetLeft(), metadata);
                Apply(((SqlSelectUnionStatement) statement).GetRight(), metadata);
                return;
            }
            NestedQueryVisitor performModifierInstance = new NestedQueryVisitor(this, Errors, metadata);
            statement.Accept(performModifierInstance);
            SqlSelectStatement select = (SqlSelectStatement) statement;
            SqlCollection<SqlColumn> columns = select.GetColumns();
            // Walking from the last column down means earlier columns are compared with the
            // already renamed later ones. Example: aliases a, a, a; index 2 finds two others and
            // becomes a2, index 1 then finds only index 0 and becomes a1, index 0 finds none and
            // stays a.
            for (int i = columns.Size() - 1; i >= 0; i--) {
                SqlColumn column = columns.Get(i);
                if (column is SqlWildcardColumn) {
                    continue;
                }
                // Only general and formula columns are renamed, though every aliased column counts
                // toward the duplicates.
                if (!(column is SqlGeneralColumn || column is SqlFormulaColumn)) {
                    continue;
                }
                string alias = column.GetAlias();
                int duplicates = 0;
                if (alias != null) {
                    for (int k = 0; k < columns.Size(); k++) {
                        SqlColumn other = columns.Get(k);
                        if (k != i && other.GetAlias() != null && alias.Equals(other.GetAlias())) {
                            duplicates++;
                        }
                    }
                }
                if (duplicates > 0) {
                    string newAlias = alias + duplicates;
                    if (column is SqlGeneralColumn) {
                        // A new column object is built with the new alias and the other parts
                        // carried over, then stored at the same index.
                        column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), newAlias, column.GetValueExpr());
                    } else if (column is SqlFormulaColumn) {
                        SqlFormulaColumn formula = (SqlFormulaColumn) column;
                        column = new SqlFormulaColumn(column.GetColumnName(), newAlias, formula.GetParameters(), formula.GetOverClause());
                    }
                    columns.Set(i, column);
                }
            }
            select.SetColumns(columns);
        }
    }
}
