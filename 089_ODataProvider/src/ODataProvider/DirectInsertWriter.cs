namespace ODataProvider
{
    /// <summary>
    /// The class to insert rows in bulk to target table.
    /// </summary>
    internal sealed class DirectInsertWriter
        : RowTransferBase
    {
        /// <summary>
        /// Constructs the object of the class.
        /// </summary>
        /// <param name="dataAccess">The DataAccess instance of source table of SELECT command.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="logCategory">The log category.</param>
        public DirectInsertWriter(ChangeCaptureAccess dataAccess, EvdeFen.Sql.ILogger logger, int logCategory)
            : base(dataAccess, logger, logCategory)
        {
        }

        /// <summary>
        /// Insert all rows of the <code>resultSet</code> to the table <code>tableDest</code>.
        /// </summary>
        /// <param name="resultSet">ResultSet of SELECT command.</param>
        /// <param name="tableDest">Destination table.</param>
        /// <param name="columns">Column list of table <code>tableDest</code> to insert.</param>
        /// <param name="columnMaps">Column index map between the <code>resultSet</code> columns and <code>tableDest</code> columns.</param>
        /// <param name="options">Options for bulk copy.</param>
        /// <returns>The insert count.</returns>
        public override ValueBuffer Transfer(
            EvdeFen.Sql.IResultSet resultSet,
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] columns,
            int[] columnMaps,
            CacheOptions options)
        {
            // Stays unassigned only if an exception escapes, so the null check at the end covers a
            // TransferRows call that returned null.
            ValueBuffer ret;
            System.Data.Common.DbCommand cmd = null;
            try
            {
                // Everything that follows runs under the provider's lock, so only one writer on
                // this provider can build the command, open the scope and send rows at a time.
                lock (Provider.B())
                {
                    System.Data.DataTable table;
                    // The command and the buffered DataTable are built for the destination table
                    // itself, so rows go straight into it with no staging table.
                    cmd = CreateCommand2(tableDest, columns, columnMaps, out table, options);
                    // The batch size is clamped on a copy of the options, so a negative aqf is
                    // never written back into the caller's options.
                    CacheOptions opts = options.N();
                    if (opts.aqf < 0)
                    {
                        opts.aqf = 0;
                    }
                    // When the provider returns a bulk writer, FlushBatch sends each buffered
                    // batch through it; when it returns null, the adapter path in the base class
                    // is used.
                    BulkWriter = Provider.FO(options);
                    if (BulkWriter != null)
                    {
                        BulkWriter.FJ(tableDest);
                        // Only the columns that have a mapping are handed to the bulk writer, so
                        // its column list lines up with the buffered DataTable.
                        BulkWriter.Fq(SqlTableHelper2.SelectColumns(columns, columnMaps));
                        if (Logger != null)
                        {
                            Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}", new object[] { BulkWriter.qa() });
                        }
                    }
                    bool doTransResult = true;
                    try
                    {
                        // This scope is opened with false and the rollback below passes false too;
                        // keep the two calls matched when changing either one.
                        SqlTableHelper2.BeginTransactionScope(Provider, false, options.u, Logger);
                        try
                        {
                            // rY and rI are paired in try/finally, so rI runs on tableDest even
                            // when TransferRows throws.
                            Provider.rY(tableDest, options);
                            ret = TransferRows(cmd, table, resultSet, columns, columnMaps, opts);
                        }
                        finally
                        {
                            Provider.rI(tableDest, options);
                        }
                        // The scope is ended only after rI has run, so whatever rI does is inside
                        // the same scope as the inserted rows.
                        SqlTableHelper2.EndTransactionScope(Provider, false, options.u, Logger);
                    }
                    catch (System.Exception e)
                    {
                        SqlTableHelper2.RollbackTransactionScope(Provider, false, options.u, Logger, e);
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure; doTransResult is never set to false
                        // here, so the connection is always released with true.
                        SqlTableHelper2.ReleaseConnection(Provider, doTransResult);
                    }
                }
            }
            finally
            {
                // The command is disposed outside the lock, and also when creating the bulk writer
                // or opening the scope throws.
                if (cmd != null)
                    cmd.Dispose();
            }

            // Callers always get a buffer back; with no rows transferred its count stays at the
            // default.
            if (ret == null)
                ret = new ValueBuffer();
            return ret;
        }

        /// <summary>
        /// Gets the INSERT query to insert a row to the destination table.
        /// </summary>
        /// <param name="tableDest">The destination table.</param>
        /// <param name="dataType">The data types of the destination columns.</param>
        /// <param name="columnMaps">The column index map between source result set and destination columns.</param>
        /// <param name="options">The options for CopyTable.</param>
        /// <returns>The INSERT query to insert a row to the destination table.</returns>
        protected internal override string BuildInsertSql(
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] dataType,
            int[] columnMaps,
            CacheOptions options)
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            // Parameters are numbered by destination position plus one, so @pN always points at
            // the Nth entry of dataType even when some columns are skipped.
            for (int i = 0; i < dataType.Length; i++)
            {
                // An entry of -1 means that column has no source and is left out of the INSERT.
                if (columnMaps[i] != -1)
                {
                    columns.Add(new EvdeFen.Sql.SqlGeneralColumn(dataType[columnMaps[i]].GetColumnName(), new EvdeFen.Sql.SqlValueExpression("@p" + (i + 1))));
                }
            }
            EvdeFen.Sql.SqlInsertStatement stmt = new EvdeFen.Sql.SqlInsertStatement();
            stmt.SetTable(tableDest);
            stmt.SetColumns(columns);
            return Provider.bq(stmt);
        }


        /// <summary>
        /// Insert all rows of the <code>tableSrc</code> to the table <code>tableDest</code> using BulkCopy Writer.
        /// </summary>
        /// <param name="adapter">The DataAdapter to insert.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="srcTable">The live table to be inserted.</param>
        /// <returns>The insert count.</returns>
        protected internal override ValueBuffer FlushBatch(
            System.Data.Common.DbDataAdapter adapter,
            System.Data.Common.DbTransaction transaction,
            System.Data.DataTable srcTable)
        {
            // Without a bulk writer, batches go through the DataAdapter in the base class.
            if (BulkWriter == null)
                return base.FlushBatch(adapter, transaction, srcTable);

            try
            {
                ValueBuffer ret = new ValueBuffer();
                // The writer must be bound to the open transaction before it writes, or the rows
                // would be sent outside the scope that is later ended or rolled back.
                BulkWriter.Fe(transaction);
                BulkWriter.Fc(srcTable);
                // The count is read before the finally block clears the rows; reading it
                // afterwards would always give 0.
                ret.Count = srcTable.Rows.Count;
                return ret;
            }
            finally
            {
                // The buffer is emptied even when the bulk write throws, so the same rows are
                // never sent twice in a later batch.
                srcTable.Rows.Clear();
            }
        }

        /// <summary>
        /// Adds a row to the table to be inserted.
        /// </summary>
        /// <param name="table">The table to be inserted.</param>
        /// <param name="items">The values of row to insert.</param>
        protected internal override void AddRow(System.Data.DataTable table, object[] items)
        {
            // The values are added in the order given, so items must follow the DataTable's column
            // order.
            table.Rows.Add(items);
        }
    }
}
