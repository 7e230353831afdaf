using System;
namespace ODataProvider
{
    /// <summary>
    /// The class to insert rows in bulk to the target table via temporary table.
    /// </summary>
    internal sealed class TempTableInsertWriter
        : RowTransferBase
    {
        /// <summary>
        /// Constructs the object of the class.
        /// </summary>
        /// <param name="dataAccess">The DataAccess instance of source table of SELECT command.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="logCategory">The log category.</param>
        public TempTableInsertWriter(ChangeCaptureAccess dataAccess, EvdeFen.Sql.ILogger logger, int logCategory)
            : base(dataAccess, logger, logCategory)
        {
        }

        /// <summary>
        /// Insert all rows of the <code>resultSet</code> to the table <code>tableDest</code> via temporary table.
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
            ValueBuffer ret;
            System.Data.Common.DbCommand cmd = null;
            // The suffix comes from the options when it is set; when it is null or empty the
            // built-in suffix is used.
            string temporaryTableSuffix = options.i;
            if (StringUtil.Nm(temporaryTableSuffix))
            {
                temporaryTableSuffix = "evdefen_d_temp";
            }
            EvdeFen.Sql.SqlTable tableTemp = null;

            string temporaryTableName;
            // With no schema the name is table_suffix, and with a schema it is
            // schema_table_suffix. For example, schema dbo, table Orders and the default suffix
            // give dbo_Orders_evdefen_d_temp, created in the destination's own catalog and
            // schema.
            if (StringUtil.Nm(tableDest.GetSchema()))
            {
                temporaryTableName = tableDest.GetName() + "_" + temporaryTableSuffix;
            }
            else
            {
                temporaryTableName = tableDest.GetSchema() + "_" + tableDest.GetName() + "_" + temporaryTableSuffix;
            }
            tableTemp = EvdeFen.Sql.SqlTable.CreateBuilder(tableDest.GetCatalog(), tableDest.GetSchema(), temporaryTableName).Build();
            try
            {
                if (Logger != null)
                {
                    Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", new object[] { tableDest.GetFullName('[', ']') });
                }
                // The lock covers all three phases, creating the staging table, loading it and
                // moving its rows, so no other user of this provider can step in between them.
                lock (Provider.B())
                {
                    bool doTransResult = true;
                    try
                    {
                        // Creating the staging table gets its own scope and is committed before
                        // any rows are loaded.
                        SqlTableHelper2.BeginTransactionScope(Provider, true, options.u, Logger);
                        // The returned table replaces tableTemp because CreateTemporaryTable may
                        // hand back a different table object than the one passed in.
                        tableTemp = CreateTemporaryTable(tableDest, tableTemp, columns, false, options);
                        SqlTableHelper2.EndTransactionScope(Provider, true, options.u, Logger);
                    }
                    catch (System.Exception e)
                    {
                        SqlTableHelper2.RollbackTransactionScope(Provider, true, options.u, Logger, e);
                        throw;
                    }
                    finally
                    {
                        SqlTableHelper2.ReleaseConnection(Provider, doTransResult);
                    }

                    System.Data.DataTable table;
                    // The command, buffer and bulk writer all target the staging table here, never
                    // tableDest.
                    cmd = CreateCommand2(tableTemp, columns, columnMaps, out table, options);

                    CacheOptions opts = options.N();
                    if (opts.aqf < 0)
                    {
                        opts.aqf = 0;
                    }
                    BulkWriter = Provider.FO(options);
                    if (BulkWriter != null)
                    {
                        BulkWriter.FJ(tableTemp);
                        BulkWriter.Fq(SqlTableHelper2.SelectColumns(columns, columnMaps));
                        if (Logger != null)
                        {
                            Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", new object[] { BulkWriter.qa() });
                        }
                    }
                    doTransResult = true;
                    try
                    {
                        // The load phase opens its scope with false, the same as direct insert
                        // mode, and its rollback passes false too.
                        SqlTableHelper2.BeginTransactionScope(Provider, false, options.u, Logger);
                        try
                        {
                            Provider.rY(tableTemp, options);
                            ret = TransferRows(cmd, table, resultSet, columns, columnMaps, opts);
                        }
                        finally
                        {
                            // rY and rI apply to the staging table in this phase, and rI runs even
                            // when the load fails.
                            Provider.rI(tableTemp, options);
                        }
                        SqlTableHelper2.EndTransactionScope(Provider, false, options.u, Logger);
                    }
                    catch (System.Exception e)
                    {
                        SqlTableHelper2.RollbackTransactionScope(Provider, false, options.u, Logger, e);
                        throw;
                    }
                    finally
                    {
                        SqlTableHelper2.ReleaseConnection(Provider, doTransResult);
                    }

                    if (Logger != null)
                    {
                        // ret can be null here when TransferRows returned null, so the count is
                        // logged as "0" in that case.
                        Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", new object[] { ret == null ? "0" : "" + ret.Count, tableTemp.GetFullName('[', ']') });
                    }

                    doTransResult = true;
                    try
                    {
                        SqlTableHelper2.BeginTransactionScope(Provider, true, options.u, Logger);
                        // The move uses the source result set's metadata as its column list, not
                        // the destination columns, so any schema changes made in
                        // MoveTemporaryTableRows follow the source shape.
                        MoveTemporaryTableRows(tableTemp, tableDest, resultSet.GetMetadata(), options);
                        if (Logger != null)
                        {
                            Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "{0} row(s) is inserted into the table {1}.", new object[] { ret == null ? "0" : "" + ret.Count, tableDest.GetFullName('[', ']') });
                        }

                        // The staging table is dropped inside the same scope as the move, so
                        // rolling back the move also rolls back the drop where the database allows
                        // it.
                        if (tableTemp != null)
                        {
                            try
                            {
                                if (SqlTableHelper2.TableExists(Provider, tableTemp))
                                {
                                    SqlTableHelper2.DropTable(Provider, tableTemp);
                                }

                                if (Logger != null)
                                {
                                    Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "The temporary table {0} is deleted.", new object[] { tableTemp.GetFullName('[', ']') });
                                }
                            }
                            catch (System.Exception e)
                            {
                                if (Logger != null)
                                {
                                    Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", new object[] { tableTemp.GetFullName('[', ']'), StringUtil.CJ(e) });
                                }
                            }
                        }

                        SqlTableHelper2.EndTransactionScope(Provider, true, options.u, Logger);
                    }
                    catch (System.Exception e)
                    {
                        SqlTableHelper2.RollbackTransactionScope(Provider, true, options.u, Logger, e);
                        throw;
                    }
                    finally
                    {
                        SqlTableHelper2.ReleaseConnection(Provider, doTransResult);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (Logger != null)
                {
                    Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil.CJ(e));
                }
                throw;
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }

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
            // Same numbering rule as direct insert: @p(i+1) for destination position i, and
            // positions mapped to -1 are skipped.
            for (int i = 0; i < dataType.Length; i++)
            {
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
            // Without a bulk writer, batches fall back to the DataAdapter path in the base class.
            if (BulkWriter == null)
                return base.FlushBatch(adapter, transaction, srcTable);

            try
            {
                ValueBuffer ret = new ValueBuffer();
                BulkWriter.Fe(transaction);
                BulkWriter.Fc(srcTable);
                // Counted before the finally block clears the rows.
                ret.Count = srcTable.Rows.Count;
                return ret;
            }
            finally
            {
                // Cleared even when the write fails, so a batch that failed is never sent again.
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
            table.Rows.Add(items);
        }

        #region Internal/Private Methods

        /// <summary>
        /// Creates the temporary table for the destination table.
        /// </summary>
        /// <param name="tableSrc">The source table.</param>
        /// <param name="tableDest">The destination table.</param>
        /// <param name="columns">The metadata of the destination table.</param>
        /// <param name="ifDoesNotExistsOnly"><code>true</code> if the temporary table would not be replaced if exists.</param>
        /// <param name="options">The options for CopyTable.</param>
        /// <returns>The destination table may be changed if <code>ifDoesNotExistsOnly</code> is <code>false</code>.</returns>
        private EvdeFen.Sql.SqlTable CreateTemporaryTable(
            EvdeFen.Sql.SqlTable tableSrc,
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] columns,
            bool ifDoesNotExistsOnly,
            CacheOptions options)
        {
            // Passing false drops any staging table left by an earlier run, so rows from that run
            // never mix with this one. A failed drop is only logged.
            if (!ifDoesNotExistsOnly)
            {
                try
                {
                    if (SqlTableHelper2.TableExists(Provider, tableDest))
                    {
                        SqlTableHelper2.DropTable(Provider, tableDest);
                    }

                    if (Logger != null)
                    {
                        Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "The temporary table {0} was dropped.", new object[] { tableDest.GetFullName('[', ']') });
                    }
                }
                catch (System.Exception)
                {
                    if (Logger != null)
                    {
                        Logger.Log(ChangeCaptureAccess.ann, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Unable to drop the temporary table {0}.", new object[] { tableDest.GetFullName('[', ']') });
                    }
                }
            }

            // When the air.u setting is off, or both option flags N(1) and C(1) are set, the table
            // is built from the given column list; otherwise it is created from tableSrc's
            // definition under the name in tableDest.
            if (!Settings.air.u || (options.N(1) && options.C(1)))
            {
                Settings.C(tableDest, columns, options);
            }
            else
            {
                // Only this branch can change the returned table object, which is why the caller
                // keeps the return value.
                tableDest = Provider.e(tableSrc, tableDest, true, options);
            }

            if (Logger != null)
            {
                Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "The temporary table {0} was created.", new object[] { tableDest.GetFullName('[', ']') });
            }
            return tableDest;
        }

        /// <summary>
        /// Transfers the rows of the temporary table to the destination table.
        /// </summary>
        /// <param name="tableSrc">The source table.</param>
        /// <param name="tableDest">The destination table.</param>
        /// <param name="columns">The metadata of the destination table.</param>
        /// <param name="options">The options for CopyTable.</param>
        private void MoveTemporaryTableRows(
            EvdeFen.Sql.SqlTable tableSrc,
            EvdeFen.Sql.SqlTable tableDest,
            EvdeFen.Sql.ColumnInfo[] columns,
            CacheOptions options)
        {
            // Fetching metadata also checks whether the table exists: an exception or an empty
            // column list both count as the table not existing.
            EvdeFen.Sql.ColumnInfo[] metadataDest;
            try
            {
                metadataDest = Provider.GetColumns(tableDest.GetCatalog(), tableDest.GetSchema(), tableDest.GetName(), null);
            }
            catch (System.Exception)
            {
                metadataDest = null;
            }
            bool destTableExists = metadataDest != null && metadataDest.Length > 0;
            if (destTableExists)
            {
                // With both flags set, the existing destination is dropped, and the staging table
                // is renamed into its place below.
                if (options.N(1) && options.C(1))
                {
                    SqlTableHelper2.DropTable(Provider, tableDest);
                    destTableExists = false;
                    if (Logger != null)
                    {
                        Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Drop table {0}", new object[] { tableDest.GetFullName('[', ']') });
                    }
                }
                else if (options.N(2) && options.d(1))
                {
                    SqlTableHelper2.ClearTable(Provider, tableDest);
                    if (Logger != null)
                    {
                        Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Truncate table {0}", new object[] { tableDest.GetFullName('[', ']') });
                    }
                }
            }
            if (destTableExists)
            {
                // The destination schema is only adjusted to the incoming columns when N(1) is
                // set, and it happens before the copy so the copy sees the adjusted schema.
                if (options.N(1))
                {
                    Settings.T(tableDest, columns, metadataDest, options);
                }

                if (Logger != null)
                {
                    Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Ensure the schema for the table {0}", new object[] { tableDest.GetFullName('[', ']') });
                }

                // When the destination exists the rows are copied, and the staging table stays for
                // the caller to drop.
                SqlTableHelper2.CopyTableData(Provider, tableSrc, tableDest);
                if (Logger != null)
                {
                    Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Copy table rows from table {0} to {1}", new object[] { tableSrc.GetFullName('[', ']'), tableDest.GetFullName('[', ']') });
                }
            }
            else
            {
                // When there is no destination, the staging table is renamed to become it, which
                // moves the rows without copying them; the caller's later existence check then
                // finds no staging table to drop.
                SqlTableHelper2.RenameTable(Provider, tableSrc, tableDest);
                if (Logger != null)
                {
                    Logger.Log(ChangeCaptureAccess.ano, LogModules.w.H(Provider.MI()).C("[Insert Temporary Table Mode]"), "Rename table {0} to {1}", new object[] { tableSrc.GetFullName('[', ']'), tableDest.GetFullName('[', ']') });
                }
            }
        }
        #endregion
    }
}
