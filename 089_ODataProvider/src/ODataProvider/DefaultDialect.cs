// DefaultDialect, the SQL Anywhere dialect that SqlAnywhereInfo hands out, like 087's SqlAnywhereDialect: r, its rebuild
// options (identifiers in brackets, "?" parameters), ALTER/DROP/RENAME of one column and RENAME of a table as SQL Anywhere
// writes them, and the row limit as TOP n [START AT offset+1] after SELECT.
using System.Text;
using EvdeFen.Sql;
using SqlFunctions;

namespace ODataProvider {
    internal sealed class DefaultDialect : Dialect {
        public static RebuildOptions r = new RebuildOptions("[{0}]", "?", false, true, false, false, false);

        public override string BuildAlterAction(AlterAction action) {
            if (action is AlterTableAction) {
                AlterTableAction tableAction = (AlterTableAction)action;
                SqlAlterOptions option = tableAction.GetAlterOption();
                SqlCollection<SqlColumnDefinition> definitions = tableAction.GetColumnDefinitions();
                if (option == SqlAlterOptions.ALTER_COLUMN || option == SqlAlterOptions.DROP_COLUMN) {
                    if (definitions.Size() != 1) {
                        throw new ConnectorException("SQLAnywhere", (option == SqlAlterOptions.ALTER_COLUMN ? "Alter" : "Drop") + " column action must have one column definition.");
                    }
                    SqlColumnDefinition column = definitions.Get(0);
                    string name = r.QuoteIdentifierWithDot(QuoteHelper.j(column.ColumnName, r));
                    if (option == SqlAlterOptions.DROP_COLUMN) {
                        return " DROP " + name;
                    }
                    return " ALTER " + name + " " + DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale);
                } else if (option == SqlAlterOptions.RENAME_TABLE) {
                    SqlBuilder builder = SqlBuilder.CreateBuilder();
                    builder.SetBuildOptions(r);
                    return " RENAME " + builder.BuildTable(((ReNameTableAction)tableAction).GetNameToTable());
                } else if (option == SqlAlterOptions.RENAME_COLUMN) {
                    ReNameColumnAction rename = (ReNameColumnAction)tableAction;
                    return " RENAME " + r.QuoteIdentifierWithDot(QuoteHelper.j(rename.GetSrcColumn().GetColumnName(), r))
                        + " TO " + r.QuoteIdentifierWithDot(QuoteHelper.j(rename.GetNameToColumn().GetColumnName(), r));
                }
            }
            return base.BuildAlterAction(action);
        }

        /// <summary>TOP n, and START AT offset + 1 when the offset is a number above 0 (START AT counts from 1); nothing without a limit.</summary>
        public override string BuildLimitOffset(SqlExpression limit, SqlExpression offset) {
            StringBuilder sql = new StringBuilder();
            if (limit != null) {
                sql.Append("TOP ").Append(limit.Evaluate().GetValueAsString(""));
                int start;
                if (offset != null && int.TryParse(offset.Evaluate().GetValueAsString(""), out start) && start > 0) {
                    sql.Append(" START AT ").Append(start + 1).Append(' ');
                }
            }
            return sql.ToString();
        }
    }
}
