// The engine's statement normalizer as 089 gives it (087's NormalizerInstaller installs its
// Normalizer over NormalizationPipeline). 089's statements reach it through SqlParser.Normalize (StatementBase.NormalizeParser,
// NormalizeWith, Pdn.RewriteQuery); 089 holds no NormalizationPipeline, so a statement asked no normalization (the default
// options, DEFAULT_NORMALIZATIONS, e.g. the sys_tables query of GetSchema) stays as it is; FixUniqueAlias (Pdn's) renames
// repeated select-list aliases as 087's UniqueAliasFixer does; another asked one is refused by name.
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class NormalizerInstaller {
        [ModuleInitializer]
        internal static void Install() {
            SqlParser.Normalizer ??= (options, statement, metadata) => {
                foreach (NormalizationOptions option in Enum.GetValues(typeof(NormalizationOptions))) {
                    if (options.Has(option) && option != NormalizationOptions.FixUniqueAlias) {
                        return new NotSupportedException("The OData data provider holds no " + option + " normalization.");
                    }
                }
                try {
                    if (options.NormalizeFixUniqueAlias() && statement is SqlSelectStatement && statement.GetColumns().Size() != 0 && statement.GetTable() != null) {
                        RenameDuplicateAliases(statement.GetColumns(), statement.GetTable());
                    }
                } catch (Exception ex) {
                    return ex;
                }
                return null;
            };
        }

        /// <summary>From last to first, a plain or formula column whose alias another column of the same table holds gets the
        /// count of those as a suffix (three "x" of one table: x, x1, x2); a column naming no table is of the FROM table.</summary>
        private static void RenameDuplicateAliases(SqlCollection<SqlColumn> columns, SqlTable table) {
            for (int i = columns.Size() - 1; i >= 0; i--) {
                SqlColumn column = columns.Get(i);
                string alias = column.GetAlias();
                if (alias == null || column is SqlWildcardColumn || !(column is SqlGeneralColumn || column is SqlFormulaColumn)) {
                    continue;
                }
                int count = 0;
                for (int j = 0; j < columns.Size(); j++) {
                    SqlColumn other = columns.Get(j);
                    if (j != i && alias.Equals(other.GetAlias())
                        && string.Equals((other.GetTable() ?? table).GetAlias(), (column.GetTable() ?? table).GetAlias(), StringComparison.Ordinal)) {
                        count++;
                    }
                }
                if (count > 0) {
                    columns.Set(i, column is SqlGeneralColumn
                        ? new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias + count, column.GetValueExpr())
                        : new SqlFormulaColumn(column.GetColumnName(), alias + count, ((SqlFormulaColumn)column).GetParameters(), ((SqlFormulaColumn)column).GetOverClause()));
                }
            }
        }
    }
}
