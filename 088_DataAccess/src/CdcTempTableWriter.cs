/*
 * Runs the merge step that TempTableWriter.Transfer calls once rows are in the temporary table,
 * picking Database merge calls by settings.asf and settings.i. With settings.asf, a key column is
 * first resolved from the temporary table's columns and passed to the key-based merges. Without
 * it, the select-based merges work on the two tables alone. When settings.i is false, each branch
 * makes two calls in a fixed order, with the insert/update merge first.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class CdcTempTableWriter : TempTableWriter
    {
        public CdcTempTableWriter(RealDbDataAccess database, ILogger logger, int logLevel) : base(database, logger, logLevel) {}

        protected internal override void MergeTempTable(SqlTable tempTable, SqlTable table, ConnectionSettings settings) {
            if (settings.asf) {
                ColumnInfo[] tempColumns = Database.GetColumns(tempTable.GetCatalog(), tempTable.GetSchema(), tempTable.GetName(), null);
                string keyColumn = null;
                foreach (ColumnInfo column in tempColumns) {
                    // A column qualifies if it is a key, or any column when
                    // Database.capabilities.asm is set. The first qualifying name that
                    // StringUtil.Iq matches to settings.asg wins.
                    if (column.GetIsKey() || Database.capabilities.asm) {
                        if (StringUtil.Iq(column.GetColumnName(), settings.asg)) {
                            keyColumn = column.GetColumnName();
                            break;
                        }
                    }
                }

                if (keyColumn == null) {
                    // The exception reaches TempTableWriter.Transfer, which rolls back the merge
                    // and still drops the temporary table.
                    throw new ProviderException("[CDC Destination]", "Cannot find the column: " + settings.asg);
                } else {
                    if (settings.i) {
                        Database.MergeUpdatedRows(tempTable, tempColumns, keyColumn, table, settings);
                        return;
                    } else {
                        Database.MergeInsertUpdateRows(tempTable, tempColumns, keyColumn, table, settings);
                        Database.W(tempTable, tempColumns, keyColumn, table, settings);
                        return;
                    }
                }
            } else {
                if (settings.i) {
                    Database.MergeTables(tempTable, table, settings);
                    return;
                } else {
                    Database.MergeInsertUpdateBySelect(tempTable, table, settings);
                    Database.MergeDeletedRowsBySelect(tempTable, table, settings);
                    return;
                }
            }
        }
    }
}
