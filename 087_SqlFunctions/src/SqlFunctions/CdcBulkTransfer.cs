/*
 * Merges rows from a staging table into the destination as change data, choosing among the
 * session's merge calls by the parse options. The merge runs inside one session transaction when
 * enabled is set. When trimValues is set, it first finds the column that holds each row's
 * operation and passes that column to the merge calls.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class CdcBulkTransfer : TempTableBulkTransfer
    {
        public CdcBulkTransfer(RealDbDataAccessBase session, ILogger logger, int logLevel)
            : base(session, logger, logLevel)
        {
        }

        protected internal override void MergeIntoDestination(SqlTable source, SqlTable destination, ParseOptions parseOptions)
        {
            bool useTransaction = parseOptions.enabled;
            if (useTransaction)
                session.BeginTransaction();

            try
            {
                if (parseOptions.trimValues)
                {
                    ColumnInfo[] sourceColumns = session.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
                    string operationColumn = null;
                    foreach (ColumnInfo column in sourceColumns)
                    {
                        // Only key columns are searched unless session.Capabilities.Y is set; the
                        // first column that StringUtil2.ch matches against parseOptions.separator
                        // wins.
                        if (column.GetIsKey() || session.Capabilities.Y)
                        {
                            if (StringUtil2.ch(column.GetColumnName(), parseOptions.separator))
                            {
                                operationColumn = column.GetColumnName();
                                break;
                            }
                        }
                    }
                    if (operationColumn == null)
                        throw new ProviderException("[CDC Destination]", "Cannot find the column: " + parseOptions.separator);
                    // qualifyColumns runs a single update merge; otherwise inserts and updates are
                    // applied before deletes.
                    if (parseOptions.qualifyColumns)
                        session.MergeUpdatedRows(source, sourceColumns, operationColumn, destination, parseOptions);
                    else
                    {
                        session.MergeInsertedAndUpdatedRows(source, sourceColumns, operationColumn, destination, parseOptions);
                        session.MergeDeletedRows(source, sourceColumns, operationColumn, destination, parseOptions);
                    }
                }
                else if (parseOptions.qualifyColumns)
                    session.MergeRows(source, destination, parseOptions);
                else
                {
                    session.MergeInsertedAndUpdatedRowsFromSource(source, destination, parseOptions);
                    session.MergeDeletedRowsFromSource(source, destination, parseOptions);
                }

                if (useTransaction)
                    session.CommitTransaction();
            }
            catch (Exception)
            {
                // A failed rollback is logged, and the original exception is rethrown in either
                // case.
                if (useTransaction)
                    try
                    {
                        session.RollbackTransaction();
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                            logger.Log(RealDbDataAccessBase.ErrorLogLevel, "[" + session.Mt() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + StringUtil2.QA(ex), "SQL ", "Bulk  ");
                    }
                throw;
            }
        }
    }
}
