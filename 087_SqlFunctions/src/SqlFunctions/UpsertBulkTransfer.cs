/*
 * Writes rows straight into the destination with an upsert command prepared by the session,
 * without a staging table. It reuses TransferRows for reading and converting rows. AddRow hands
 * each values array to the session instead of to the DataTable. BuildInsertSql is never reached
 * because CreateInsertCommand is overridden.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class UpsertBulkTransfer : BulkTransferBase
    {
        public UpsertBulkTransfer(RealDbDataAccessBase session, ILogger logger, int logLevel)
            : base(session, logger, logLevel)
        {
        }

        public override ValidationResult Transfer(IResultSet results, SqlTable destination, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions)
        {
            ValidationResult result;
            DbCommand command = null;
            try
            {
                lock (session.GetDbConnection())
                {
                    System.Data.DataTable dataTable;
                    command = CreateInsertCommand(destination, columns, mapping, out dataTable, parseOptions);
                    ParseOptions transferOptions = parseOptions.Clone();
                    // A negative timeout becomes 0, which turns off interval commits in
                    // TransferRows.
                    if (transferOptions.timeout < 0)
                        transferOptions.timeout = 0;

                    try
                    {
                        session.PreWrite(destination);
                        result = TransferRows(command, dataTable, results, columns, mapping, transferOptions);
                    }
                    finally
                    {
                        session.PostWrite(destination);
                    }
                }
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
            if (result == null)
                result = new ValidationResult();
            return result;
        }

        protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] columns, int[] mapping, ParseOptions parseOptions)
        {
            return null;
        }

        protected internal override DbCommand CreateInsertCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out System.Data.DataTable dataTable, ParseOptions parseOptions)
        {
            if (logger != null)
                logger.Log(4, "[" + session.Mt() + "|Q-Id]\t[SQL |Transc] ", "Preparing upsert statement.", "SQL ", "Transc");
            // The session supplies both the command and the DataTable paired with it.
            return session.PrepareUpsertCommand(table, columns, mapping, out dataTable);
        }

        protected internal override void AddRow(System.Data.DataTable table, object[] values)
        {
            // Replaces adding rows to the table; the session receives the table together with the
            // row values.
            session.SetUpsertParameters(table, values);
        }
    }
}
