/*
 * Writes rows from a result set into a cache table, first reconciling the table's schema with the
 * incoming columns. Transfer keeps a TableState workspace in the state field and calls
 * PrepareColumns once per workspace to create, drop, back up, alter or merge the table columns. It
 * then maps the reader columns onto those columns and passes control to TransferRows when
 * parseFlags exceeds 1. TransferRows may empty the table, resolves a write mode from GetMode and
 * the options, runs the matching BulkTransferBase strategy, replays any pending rows through an
 * insert or update strategy, and commits when enabled. A failure in that step restores the backup
 * table, and Transfer then keeps or discards the workspace depending on whether a backed-up state
 * remains. SyncSchema, CompareColumns and MatchColumn decide which column-level ALTER statements
 * the AddColumn, ChangeColumnType, RenameColumn and DropColumn helpers build.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Writes the transferred rows into the cache database.
    /// </summary>
    internal class BulkCacheWriter : BulkTransfer
    {
        // Write modes.
        private const int DirectMode = 1;
        /// <summary>
        /// The write modes map one to one onto strategies in CreateStrategy. TemporaryMode also
        /// makes PrepareColumns merge columns without touching the table, and makes TransferRows
        /// skip the history-mode truncation.
        /// </summary>
        private const int OnDemandMode = 2;
        private const int InsertOnlyMode = 3;
        private const int TemporaryMode = 4;
        private const int UpdateMode = 5;
        private const int ReadThroughMode = 6;

        // Capabilities of the cache provider.
        private const int CanCreateTable = 1;
        /// <summary>
        /// Capability values are powers of two and are passed to cache.HasDdlCapability. Each one
        /// gates a single kind of DDL in PrepareColumns: dropping, altering or creating the table.
        /// </summary>
        private const int CanAlterSchema = 2;
        private const int CanDropTable = 4;

        // Replication actions.
        private const int TruncateExisting = 1;
        /// <summary>
        /// Replication action values are bit flags tested with HasValidationFlag. TruncateExisting
        /// clears or replaces the table, and the others gate adding, keeping, renaming, resizing
        /// and retyping columns in SyncSchema and MergeColumns.
        /// </summary>
        private const int RetainExtraColumnCache = 2;
        private const int RetainExtraColumnSchema = 4;
        private const int UseExistingColumnNameAgainstCache = 8;
        private const int UseExistingSizeAgainstCache = 16;
        private const int UseExistingDataTypeAgainstCache = 32;

        // Column mismatch options.
        private const int SizeMismatch = 1;
        /// <summary>
        /// Mismatch options are combined with bitwise OR in MatchColumn, so one mapping can carry
        /// several. For example, a name and a size mismatch together give 4 | 1 = 5, and HasOption
        /// then reports both.
        /// </summary>
        private const int TypeMismatch = 2;
        private const int NameMismatch = 4;

        // Column data types.
        private const int CharType = 2;
        /// <summary>
        /// These codes are compared with ColumnInfo.GetDataType(). The order in which
        /// GetTypeCompatibility adds them to its lists ranks their width within each family.
        /// </summary>
        private const int DecimalType = 7;
        private const int DoubleType = 8;
        private const int TextType = 10;
        private const int WideCharType = 11;
        private const int WideTextType = 12;
        private const int FloatType = 15;
        private const int StringType = 16;

        // Other settings.
        private const int HistoryModeFlag = 1;
        /// <summary>
        /// OverwriteAction and UpsertAction are compared with ParseOptions.level, NoBackup with
        /// retries, and PseudoKey with offset. HistoryModeFlag is tested with HasResolveFlag.
        /// </summary>
        private const int OverwriteAction = 0;
        private const int UpsertAction = 3;
        private const int NoBackup = 0;
        private const int PseudoKey = 1;

        /// <summary>
        /// The associated bulk engine.
        /// </summary>
        protected internal RealDbDataAccessBase cache;

        /// <summary>
        /// The message logger.
        /// </summary>
        protected internal ILogger logger;

        /// <summary>
        /// The id of the thread that associated with this worker.
        /// </summary>
        protected internal int transferId;

        /// <summary>
        /// The input information.
        /// </summary>
        protected internal TableState state;

        /// <summary>
        /// The mode given at construction; the shorter constructor passes 1, which is DirectMode.
        /// GetMode returns it while modeOverride is 0.
        /// </summary>
        private int defaultMode;

        /// <summary>
        /// Zero means no override. Any other value set through SetMode wins in GetMode, and
        /// SetMode(0) brings the default back.
        /// </summary>
        private int modeOverride;

        /// <summary>
        /// Handed to every strategy through SetBatchEnabled, both the main one and the one that
        /// replays pending rows. It starts as true.
        /// </summary>
        private bool deleteRows;

        /// <summary>
        /// Built on first use by GetTypeCompatibility and reused afterwards. The position of each
        /// code ranks its width for IsWider.
        /// </summary>
        private ItemList<int> stringTypes = null;

        /// <summary>
        /// Built on first use together with stringTypes. FloatType comes before DoubleType, so
        /// DoubleType counts as the wider of the two.
        /// </summary>
        private ItemList<int> floatTypes = null;

        /// <summary>
        /// Initialize the worker.
        /// </summary>
        /// <param name="d">The associated bulk engine.</param>
        /// <param name="g">The message logger.</param>
        /// <param name="j">The id of the thread that associated with this worker.</param>
        public BulkCacheWriter(RealDbDataAccessBase d, ILogger g, int j)
            : this(d, g, j, 1)
        {
        }

        /// <summary>
        /// Initialize the worker.
        /// </summary>
        /// <param name="d">The associated bulk engine.</param>
        /// <param name="g">The message logger.</param>
        /// <param name="j">The id of the thread that associated with this worker.</param>
        /// <param name="l">The current mode.</param>
        public BulkCacheWriter(RealDbDataAccessBase d, ILogger g, int j, int l)
        {
            cache = d;
            logger = g;
            transferId = j;
            // The default mode is kept apart from the override, so clearing the override later
            // falls back to this value.
            defaultMode = l;
            modeOverride = 0;
            // The workspace starts empty; Transfer creates one on its first call.
            state = null;
            deleteRows = true;
        }

        /// <summary>
        /// Sets the flag handed to the transfer strategies.
        /// </summary>
        /// <param name="d">The flag value.</param>
        public void SetDeleteRows(bool d)
        {
            // Read each time TransferRows sets up a strategy, so a change applies from the next
            // transfer onward.
            deleteRows = d;
        }

        /// <summary>
        /// Indicates what the cache level of optimization should be used for current transaction.
        /// </summary>
        /// <returns>the cache level optimization id.</returns>
        public int GetMode()
        {
            // Example: constructed with mode 2 and then SetMode(6), this returns 6; after
            // SetMode(0) it returns 2 again.
            if (modeOverride == 0)
            {
                return defaultMode;
            }

            return modeOverride;
        }

        /// <summary>
        /// Indicates what the cache level of optimization should be used for current transaction.
        /// </summary>
        /// <param name="d">the cache level optimization id.</param>
        public void SetMode(int d)
        {
            // The override stays in place across Transfer calls until it is set back to 0; nothing
            // in this writer clears it.
            modeOverride = d;
        }

        /// <summary>
        /// Notify the engine that the replication is starting.
        /// </summary>
        /// <param name="d">The cached table.</param>
        public virtual void OnBeforeTransfer(SqlTable d)
        {
        }

        /// <summary>
        /// Notify the engine that the replication is end.
        /// </summary>
        /// <param name="d">The cached table.</param>
        public virtual void OnAfterTransfer(SqlTable d)
        {
        }

        /// <summary>
        /// Transfer rows from the reader to the data cache engine.
        /// </summary>
        /// <param name="d">The reader contains the data will be cached.</param>
        /// <param name="g">The cached table information.</param>
        /// <param name="j">The configurations.</param>
        /// <returns>The transferring result.</returns>
        public virtual ValidationResult Transfer(IResultSet d, SqlTable g, ParseOptions j)
        {
            // A workspace survives between calls only when verbose is set, or when a failed call
            // left a backup in the StateBackedUp state. Otherwise a fresh one is made here.
            if (state == null)
            {
                state = new TableState();
            }

            // This empty result is what the method returns when parseFlags is 1 or lower and no
            // rows are copied.
            ValidationResult s = new ValidationResult();
            // Columns are prepared once per workspace. Parse flag 1 forces them to be prepared
            // again, even for a workspace kept from an earlier call.
            if (state.Columns == null || j.HasParseFlag(1))
            {
                ColumnInfo[] columns = d.GetMetadata();
                // When both quoted and trimValues are set, columns whose name passes
                // StringUtil2.ch against the separator are left out before the schema is prepared.
                if (j.quoted && j.trimValues)
                {
                    // The filtered array starts at the metadata length and is cut down to the
                    // number of columns kept.
                    ColumnInfo[] idminiCols = new ColumnInfo[columns.Length];
                    int index = 0;
                    int idminiIndex = 0;
                    // Example: with four columns where only the second passes the test,
                    // idminiIndex ends at 3, and the resize keeps the first, third and fourth
                    // columns in their original order.
                    while (index < columns.Length)
                    {
                        if (!StringUtil2.ch(columns[index].GetColumnName(), j.separator))
                        {
                            idminiCols[idminiIndex++] = columns[index];
                        }

                        index++;
                    }

                    Array.Resize(ref idminiCols, idminiIndex);
                    columns = idminiCols;
                }

                // PrepareColumns may create, drop, back up or alter the cache table. It records
                // TableExists, TableCreated and Backup on the workspace for TransferRows to read.
                state.Columns = PrepareColumns(state, g, columns, j);
            }

            // The index mapping is rebuilt on every call from the full reader metadata, not the
            // filtered list, even when the prepared columns are reused.
            state.ColumnIndexes = cache.CreateUpdateMapping(d.GetMetadata(), state.Columns, j);
            try
            {
                // With parseFlags at 1 or below, the call only prepares the schema and the
                // mapping, and copies no rows.
                if (j.parseFlags > 1)
                {
                    s = TransferRows(d, g, j);
                }
            }
            catch (Exception)
            {
                // A failed call discards the workspace too, unless it still holds a backup that
                // could not be restored, which the next call can then reach.
                if (!j.verbose && (state.Backup == null || !state.Backup.HasFlag(BackupStrategy.StateBackedUp)))
                {
                    state = null;
                }

                // The original exception is rethrown after the workspace decision, so callers see
                // the failure from the transfer itself.
                throw;
            }

            // After success, a call without verbose drops any backup table and then discards the
            // workspace, so the next call prepares its columns again.
            if (!j.verbose)
            {
                if (state.Backup != null)
                {
                    state.Backup.DropBackupTable(g);
                    state.Backup = null;
                }

                state = null;
            }

            return s;
        }

        /// <summary>
        /// Transfer rows from the reader to the data cache engine.
        /// </summary>
        /// <param name="d">The reader contains the data will be cached.</param>
        /// <param name="g">The cached table information.</param>
        /// <param name="j">The configurations.</param>
        /// <returns>The transferring result.</returns>
        protected internal virtual ValidationResult TransferRows(IResultSet d, SqlTable g, ParseOptions j)
        {
            // The mode starts from GetMode and may be replaced by ResolveWriteMode below before a
            // strategy is chosen.
            int s = GetMode();
            if (TemporaryMode != s)
            {
                // In any mode but TemporaryMode, a history-mode run against a table that already
                // existed, and was not created in this workspace, empties the table first.
                // TruncateTable may back it up before doing so.
                if (j.HasResolveFlag(HistoryModeFlag) && state.TableExists && !state.TableCreated)
                {
                    TruncateTable(state, g, j);
                }
            }

            // Only failures from here onward trigger RestoreTable. A failed truncation above
            // reaches Transfer's handler without a restore at this level.
            try
            {
                // The mode is resolved only for parse flag 2 at the overwrite level. Any other
                // level uses the raw GetMode value.
                if (j.HasParseFlag(2))
                {
                    if (j.level == OverwriteAction)
                    {
                        s = this.ResolveWriteMode(logger, g, state, s, j);
                    }
                }

                // CreateStrategy throws when neither parse flag 2 nor 4 is set, or when the mode
                // has no strategy, and the catch below then restores any backup.
                BulkTransferBase us = CreateStrategy(j, s);
                us.SetOptions(this);
                us.SetBatchEnabled(deleteRows);

                // This first transfer's result is what the method returns; the pending-row pass
                // below does not change it.
                ValidationResult r = us.Transfer(d, g, state.Columns, state.ColumnIndexes, j);

                // A null or empty pending table skips the second pass entirely. Otherwise its
                // values are replayed as rows.
                TypedHashtable<string, object> tt = us.GetPendingKeys();
                if (tt != null)
                {
                    if (tt.GetCount() > 0)
                    {
                        // The timing covers building the replay rows and the second transfer, and
                        // it is logged even when no row qualifies.
                        long tu = SystemHelpers.NowUnixMillis();

                        bool tw = false;
                        ItemList<ColumnInfo> tz = new ItemList<ColumnInfo>();
                        // Only mapped positions are kept, because an index of -1 marks a reader
                        // column with no cache column. Example: ColumnIndexes {2, -1, 0} gives tz
                        // = Columns[2], Columns[0].
                        for (int ta = 0; ta < state.ColumnIndexes.Length; ta++)
                        {
                            if (state.ColumnIndexes[ta] != -1)
                            {
                                tz.Add(state.Columns[state.ColumnIndexes[ta]]);
                            }
                        }

                        // The list is copied into an array because MetadataResultSet2 is built
                        // from a ColumnInfo array.
                        ColumnInfo[] tx = new ColumnInfo[tz.CM()];
                        for (int tb = 0; tb < tz.CM(); tb++)
                        {
                            tx[tb] = tz.hx(tb);
                        }

                        MetadataResultSet2 ty = new MetadataResultSet2(tx);
                        // Null values and values that are not object arrays are skipped. tw
                        // records whether at least one row was added, so a table holding no usable
                        // row runs no second transfer.
                        foreach (object tc in tt.Values)
                        {
                            if (tc != null)
                            {
                                if (tc is object[])
                                {
                                    ty.AddRow((object[])tc);
                                    tw = true;
                                }
                            }
                        }

                        if (tw)
                        {

                            if (logger != null)
                            {
                                logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[SQL |Bulk  ] ", "Begin updating duplicate rows.", "SQL ", "Bulk  ");
                            }

                            BulkTransferBase tv;
                            ProviderOptions tc = cache.ConfigureSettings();

                            // When the level is UpsertAction, or StringUtil2.cY of the provider's
                            // ExcludedColumns and "UPDATE" is false, the held rows are inserted.
                            // Otherwise UpdateMode applies them.
                            if (j.level == UpsertAction || !StringUtil2.cY(tc.ExcludedColumns, "UPDATE"))
                            {
                                tv = CreateStrategy(j, InsertOnlyMode);
                            }
                            else
                            {
                                tv = CreateStrategy(j, UpdateMode);
                            }

                            tv.SetOptions(this);
                            tv.SetBatchEnabled(deleteRows);
                            // The second pass reuses the prepared columns and the index mapping.
                            // Its result is discarded, and only an exception from it reaches the
                            // caller, through the restore handler below.
                            tv.Transfer(ty, g, state.Columns, state.ColumnIndexes, j);
                        }

                        // Example: a start stamp of 1000 and an end stamp of 1250 log an elapsed
                        // time of 250ms.
                        long ua = SystemHelpers.NowUnixMillis();
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[SQL |Bulk  ] ", "Completed updating Duplicate Rows. Elapsed time: " + (ua - tu) + "ms", "SQL ", "Bulk  ");
                        }
                    }
                }

                // With enabled set, the transaction is committed. A failed commit is only logged,
                // so the transfer result is still returned.
                if (j.enabled)
                {
                    try
                    {
                        cache.CommitTransaction();
                    }
                    catch (Exception e2)
                    {
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[SQL |Bulk  ] ", "Commit the cleanup actions is failed. Error:" + StringUtil2.QA(e2), "SQL ", "Bulk  ");
                        }
                    }
                }

                return r;
            }
            catch (Exception)
            {
                // undo the changes
                if (state.Backup != null)
                {
                    // The restore runs before the rethrow, so Transfer's handler sees the backup
                    // state after the restore attempt when it decides whether to keep the
                    // workspace.
                    state.Backup.RestoreTable(g);
                }

                throw;
            }
        }

        /// <summary>
        /// Retrieve the metadata for target cache table.
        /// </summary>
        /// <param name="d">The intermediate information.</param>
        /// <param name="g">The cached table.</param>
        /// <param name="j">The column metadata contains the to-be-cached data.</param>
        /// <param name="l">The configurations.</param>
        /// <returns>The metadata for target cache table.</returns>
        protected internal virtual ColumnInfo[] PrepareColumns(TableState d, SqlTable g, ColumnInfo[] j, ParseOptions l)
        {
            // Check the existing cache table information.
            ColumnInfo[] n;
            try
            {
                // Any failure while reading the existing columns is treated as no table. n is then
                // null, and the table is later created or the call fails.
                n = cache.GetColumns(g.GetCatalog(), g.GetSchema(), g.GetName());
            }
            catch (Exception)
            {
                n = null;
            }

            bool p;
            // r holds for a debug run without trace and without the history resolve flag. In the
            // debug branch it selects dropping and recreating the table.
            bool r = l.debug && !l.trace && !l.HasResolveFlag(HistoryModeFlag);
            bool t;
            bool u;
            ColumnInfo[] w;

            // MANIPULATE THE TABLE SCHEMA IF NECESSARY.
            try
            {
                // Check whether the procedure is calling to replicate changelog.
                if (l.debug)
                {
                    // This changes the options object itself: alias becomes the first input
                    // column's name, so j must hold at least one column here.
                    if (l.HasParseFlag(4))
                    {
                        l.alias = j[0].GetColumnName();
                    }

                    // Table exist and we need to compare the structure.
                    p = n != null && n.Length != 0;
                    // u marks an existing table that holds any of the history marker columns.
                    u = n != null && IsHistoryTable(n);
                    if (p)
                    {
                        // table is in the changelog format and the caller is also requesting changelog format: 
            // then we continue comparing the schema - otherwise, the request won't be fulfilled
            if (u && !r)
            {
              // A history-format table with r false keeps its existing columns, and no DDL runs.
              w = n;
            }
                        else if (!u && !r)
                        {
                            // A plain existing table with r false cannot continue in this branch
                            // and fails with this message.
                            throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
                        }
                        else
                        {
                            // Drop existing table and create new one
                            if (r)
                            {
                                // Reached only when r is true, so the table is dropped and then
                                // created again from the input columns.
                                DropTable(g);
                                CreateTable(g, j, l);
                            }

                            w = j;
                        }
                    }
                    else
                    {
                        // With no usable table, it is created from the input columns without the
                        // CanCreateTable check that the non-debug branch applies.
                        CreateTable(g, j, l);
                        w = j;
                    }
                }
                else
                {
                    // Table exist and we need to compare the structure.
                    p = n != null && n.Length != 0;
                    // t uses the formula of r with the debug test inverted. Because debug is false
                    // here, t holds unless trace or the history resolve flag is set, and an
                    // existing history-format table is rejected when t fails.
                    t = !l.debug && !l.trace && !l.HasResolveFlag(HistoryModeFlag);
                    if (p && IsHistoryTable(n) && !t)
                    {
                        throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
                    }

                    // TemporaryMode leaves the table alone. It records whether columns were found
                    // and returns a merge of the input and existing columns.
                    if (TemporaryMode == GetMode())
                    {
                        d.TableExists = p;
                        return MergeColumns(j, n, l);
                    }

                    // With TruncateExisting, an existing table is either dropped (NoBackup) or
                    // backed up by rename. Both set p to false, so the table is created again
                    // below.
                    if (p && l.HasValidationFlag(TruncateExisting))
                    {
                        // CLear or drop the existing table
                        if (l.retries == NoBackup)
                        {
                            // Without the drop capability, the table stays, p stays true, and the
                            // run goes on to schema syncing instead.
                            if (cache.HasDdlCapability(CanDropTable))
                            {
                                DropTable(g);
                                p = false;
                            }
                            else
                            {
                                Log(RealDbDataAccessBase.InfoLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ",
                                    "Skipped table dropping operation.", null);
                            }
                        }
                        else
                        {
                            if (state.Backup == null)
                            {
                                // The rename strategy moves the table aside, which leaves the name
                                // free for the create step below; TruncateTable uses a copy
                                // strategy instead.
                                d.Backup = new RenameBackupStrategy(cache, logger);
                            }

                            Log(4, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ", "Backup the table '{0}'",
                                new string[] { g.GetFullName() });
                            d.Backup.BackupTable2(g);
                            p = false;
                        }
                    }

                    // z records a schema change, and a change forces the columns to be read again
                    // after it.
                    bool z = false;
                    if (p)
                    {
                        // Modify/create the table structure as necessary.
                        if (cache.HasDdlCapability(CanAlterSchema))
                        {
                            // SyncSchema returns true once any column was added, renamed, retyped,
                            // resized or dropped.
                            if (SyncSchema(g, j, n, l))
                            {
                                z = true;
                            }
                        }
                        else
                        {
                            Log(RealDbDataAccessBase.InfoLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ", "Skipped table schema alteration operation.", null);
                        }
                    }
                    else
                    {
                        // Recreate the table with the latest schema if allowed.
                        if (cache.HasDdlCapability(CanCreateTable))
                        {
                            // The table is created from the input columns. CreateTable returns the
                            // same table object it received.
                            g = CreateTable(g, j, l);
                            z = true;
                            p = true;
                            // TableCreated later lets ResolveWriteMode choose InsertOnlyMode, and
                            // stops TransferRows from truncating for history mode.
                            d.TableCreated = true;
                        }
                        else
                        {
                            Log(RealDbDataAccessBase.InfoLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ", "Skipped table creation operation.", null);
                        }
                    }

                    // TableExists is recorded for TransferRows. After a successful create it is
                    // true, and after a skipped create it stays false.
                    d.TableExists = p;
                    if (z)
                    {
                        n = cache.GetColumns(g.GetCatalog(), g.GetSchema(), g.GetName());
                    }

                    // When no columns can be read and the provider cannot create tables, non-empty
                    // input columns are used after NormalizeColumns. Empty input, or a provider
                    // that can create tables, makes this an error.
                    if (n == null || n.Length == 0)
                    {
                        // Return the column of the data to-be-optimized.
                        if (!cache.HasDdlCapability(CanCreateTable))
                        {
                            if (j != null && j.Length != 0)
                            {
                                return NormalizeColumns(j);
                            }
                        }

                        throw new Exception(StringUtil2.QG("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[] { g.GetName(), cache.GetProviderName() }));
                    }

                    return n;
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Only the debug branch reaches here, because every path of the other branch returns
            // or throws.
            return w;
        }

        /// <summary>
        /// Backup and/or truncate the table.
        /// </summary>
        /// <param name="d">The intermediate data for current thread.</param>
        /// <param name="g">The associated cache table.</param>
        /// <param name="j">The configurations.</param>
        protected internal void TruncateTable(TableState d, SqlTable g, ParseOptions j)
        {
            // Backup cache database container under certain conditions.
            if (j.retries != NoBackup)
            {
                // Any retries value other than NoBackup makes a copy backup before rows are
                // deleted. A backup strategy already on the workspace is reused.
                if (d.Backup == null)
                {
                    d.Backup = new CopyBackupStrategy(cache, logger);
                }

                Log(4, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ", "Backup the table '{0}'",
                    new string[] { g.GetFullName() });
                d.Backup.BackupTable2(g);

                // The truncate message is logged only on the backup path; the deletion below runs
                // either way.
                Log(4, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ", "Truncate the table '{0}'.", new string[] { g.GetFullName() });
            }

            try
            {
                // Truncated is set only after the delete succeeds, and ResolveWriteMode reads it
                // later to choose InsertOnlyMode.
                TableOperations.DeleteAllRows(cache, g);
                d.Truncated = true;
            }
            catch (Exception)
            {
                // The failure is logged and rethrown, and Truncated stays false.
                Log(4, "[" + cache.Mt() + "|Q-Id]" + "\t[Bulk  |Cache ] ", "Unable to truncate the table '{0}'.", new string[] { g.GetFullName() });
                throw;
            }
        }

        /// <summary>
        /// Create new table base on the column data.
        /// </summary>
        /// <param name="d">The table information.</param>
        /// <param name="g">The column metadata to-be-created.</param>
        /// <param name="j">The configurations.</param>
        /// <returns>The created table.</returns>
        protected internal virtual SqlTable CreateTable(SqlTable d, ColumnInfo[] g, ParseOptions j)
        {
            // A null table, or a null or empty column list, is rejected before any statement is
            // built.
            if (d == null || g == null || g.Length < 1)
            {
                throw new Exception("Lack of table name or the column information for creating table.");
            }

            // Construct the definition of the column for creating table.
            SqlCollection<SqlColumnDefinition> tv = new SqlCollection<SqlColumnDefinition>();
            for (int l = 0; l < g.Length; l++)
            {
                ColumnInfo r = g[l];
                SqlColumnDefinition t = TableOperations2.ToColumnDefinition(r);
                // Every column is created nullable, whatever the source column allows.
                t.IsNullable = true;

                // String sizes are scaled by the options mode. Example: a size 50 column with mode
                // 4 becomes 200.
                if (g[l].GetDataType() == StringType)
                {
                    // Resize the column size.
                    t.ColumnSize = "" + ((g[l].GetColumnSize()) * j.mode);
                }

                // Columns flagged isUnsigned, read by StringUtil2.cS with a default of false, keep
                // an unsigned type name when the provider's UseTransactions is set. Otherwise they
                // are mapped through PromoteUnsignedType and GetSqlType, with the size cleared.
                if (StringUtil2.cS(r.GetExtraInfo("isUnsigned"), false))
                {
                    ProviderOptions u = cache.ConfigureSettings();
                    if (u.UseTransactions)
                    {
                        t.DataType = TableOperations.ToUnsignedTypeName(t.DataType);
                    }
                    else
                    {
                        int w = TableOperations.PromoteUnsignedType(r.GetDataType());
                        t.DataType = SqlUtilities.GetSqlType(w);
                        t.ColumnSize = "";
                    }
                }

                // A source data type name stored in the extra info replaces the type chosen above,
                // including any unsigned handling.
                if (r.GetExtraInfo("RealDbDataSourceDataType") != null)
                {
                    t.DataType = r.GetExtraInfo("RealDbDataSourceDataType");
                }

                // A size value of 1 clears the key flag on every column, so the created table has
                // no key.
                if (j.size == 1)
                {
                    t.IsKey = false;
                }

                tv.Add(t);
            }

            // Create the section create table action.
            SqlCreateTableStatement tu = new SqlCreateTableStatement(null);
            tu.SetTable(d);
            tu.SetColumnDefinition(tv);

            // Build the create section table query.
            SQLQuery n = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(tu)), 1);
            LogQuery(logger, 4, n.GetQuery(), null);

            IDataStatement p = null;
            IResultSet x = null;
            try
            {
                p = cache.CreateStatement(n);
                x = cache.ExecuteQuery(p, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (x != null)
                {
                    try
                    {
                        x.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (p != null)
                {
                    try
                    {
                        p.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The input table object is returned as it was passed in.
            return d;
        }

        /// <summary>
        /// Drop the cache table.
        /// </summary>
        /// <param name="d">The table information.</param>
        protected internal virtual void DropTable(SqlTable d)
        {
            // Build the drop table action.
            SqlDropStatement g = new SqlDropStatement(null);
            g.SetTable(d);

            // Build the drop table query.
            SqlBuilder l = SqlBuilder.CreateBuilder();
            l.SetStatement(g);

            SQLQuery n = new SQLQuery(SqlParser.Parse(l.Build()), 1);
            LogQuery(logger, 4, n.GetQuery(), null);

            IDataStatement p = null;
            IResultSet r = null;
            // execute the query
            try
            {
                p = cache.CreateStatement(n);
                // Errors from the drop propagate to the caller after the result and statement are
                // closed.
                r = cache.ExecuteQuery(p, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (r != null)
                {
                    try
                    {
                        r.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (p != null)
                {
                    try
                    {
                        p.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Compare the existing table structure with the to-be-cached columns, then make necessary modification to match the existing table structure.
        /// </summary>
        /// <param name="d">The table information.</param>
        /// <param name="g">The existing cached columns.</param>
        /// <param name="j">The input columns metadata.</param>
        /// <param name="l">The configurations.</param>
        /// <returns>True refer to the table structure has been changed. Otherwise, return false.</returns>
        protected internal virtual bool SyncSchema(SqlTable d, ColumnInfo[] g, ColumnInfo[] j, ParseOptions l)
        {
            // As called from PrepareColumns, g holds the input columns and j the columns read from
            // the cache. A null array means there is nothing to compare and reports no change.
            if (g == null || j == null)
            {
                return false;
            }

            // The three lists in n are processed in a fixed order: additions first, then
            // mismatches, then drops.
            ColumnMapping n = CompareColumns(g, j, l);
            bool p = false;

            foreach (ColumnInfo u in n.ColumnsToAdd)
            {
                if (logger != null)
                {
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "{1}|{2}] " + "Column [{0}] can't be found in the cache.", new string[] { u.GetColumnAlias(), "META", "Cache " }, "META", "Cache ");
                }

                // An input column that the cache lacks aborts the run unless
                // RetainExtraColumnCache is set; with the flag it is added.
                if (!l.HasValidationFlag(RetainExtraColumnCache))
                {
                    throw ErrorFactory2.d("", "Unable to cache data. The table schema has been modified.");
                }

                try
                {
                    // The options mode is passed as the size factor for string columns.
                    AddColumn(d, u, l.mode);
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "{1}|{2}] " + "The column [{0}] has been added to the schema.", new string[] { u.GetColumnAlias(), "META", "Schema" }, "META", "Schema");
                    }

                    p = true;
                }
                catch (Exception e)
                {
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.ErrorLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Unable to add the column [{0}] to the schema. {1}", new string[] { u.GetColumnAlias(), StringUtil2.QA(e), "META", "Schema" }, "META", "Schema");
                    }

                    throw;
                }
            }

            // A mapping can carry several options. The name is handled first, and skipping the
            // rename with continue also skips any type or size handling for that pair.
            foreach (SqlFunctions.ColumnMapping r in n.ColumnMismatches)
            {
                if (r.HasOption(NameMismatch))
                {
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Column name [{0}] does not match the name [{1}] found in the cache.", new string[] { r.SourceColumn.GetColumnAlias(), r.DestinationColumn.GetColumnName(), "META", "Cache " }, "META", "Cache ");
                    }

                    if (!l.HasValidationFlag(UseExistingColumnNameAgainstCache))
                    {
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "Skip the rename operation for column [{0}].", new string[] { r.DestinationColumn.GetColumnName(), "META", "Schema" }, "META", "Schema");
                        }

                        continue;
                    }

                    try
                    {
                        // The cache column is renamed to the input column's alias.
                        RenameColumn(d, r.DestinationColumn, r.SourceColumn);
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "The column [{0}] has been modify from the schema.", new string[] { r.SourceColumn.GetColumnAlias(), "META", "Schema" }, "META", "Schema");
                        }

                        p = true;
                    }
                    catch (Exception e)
                    {
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.ErrorLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Unable to modify the column [{0}] from the schema. {1}", new string[] { r.SourceColumn.GetColumnAlias(), StringUtil2.QA(e), "META", "Schema" }, "META", "Schema");
                        }

                        throw;
                    }
                }

                // Type handling takes precedence: size is considered only when no type mismatch is
                // present, and both paths rebuild the column through ChangeColumnType.
                if (r.HasOption(TypeMismatch))
                {
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", new string[] { r.SourceColumn.GetColumnAlias(), "" + r.SourceColumn.GetDataType(), "" + r.DestinationColumn.GetDataType(), "META", "Cache " }, "META", "Cache ");
                    }

                    if (!l.HasValidationFlag(UseExistingDataTypeAgainstCache))
                    {
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "Skip the data type alteration for column [{0}].", new string[] { r.DestinationColumn.GetColumnName(), "META", "Schema" }, "META", "Schema");
                        }
                    }
                    else
                    {
                        try
                        {
                            this.ChangeColumnType(d, r.DestinationColumn, r.SourceColumn, l.mode);
                            if (logger != null)
                            {
                                logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "The column [{0}] data type has been modified from the schema.", new string[] { r.SourceColumn.GetColumnAlias(), "META", "Schema" }, "META", "Schema");
                            }

                            p = true;
                        }
                        catch (Exception e)
                        {
                            if (logger != null)
                            {
                                logger.Log(RealDbDataAccessBase.ErrorLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Unable to modify the column [{0}] data type from the schema. {1}", new string[] { r.SourceColumn.GetColumnAlias(), StringUtil2.QA(e), "META", "Schema" }, "META", "Schema");
                            }

                            throw;
                        }
                    }
                }
                else
                {
                    if (r.HasOption(SizeMismatch))
                    {
                        if (logger != null)
                        {
                            logger.Log(RealDbDataAccessBase.InfoLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{3}|{4}] " + "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", new string[] { r.SourceColumn.GetColumnAlias(), "" + r.SourceColumn.GetColumnSize(), "" + r.DestinationColumn.GetColumnSize(), "META", "Cache " }, "META", "Cache ");
                        }

                        // Without UseExistingSizeAgainstCache, the size difference is only logged
                        // and the cache column keeps its size.
                        if (!l.HasValidationFlag(UseExistingSizeAgainstCache))
                        {
                            if (logger != null)
                            {
                                logger.Log(RealDbDataAccessBase.InfoLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "Skip the column size alteration for column [{0}].", new string[] { r.DestinationColumn.GetColumnName(), "META", "Schema" }, "META", "Schema");
                            }
                        }
                        else
                        {
                            try
                            {
                                this.ChangeColumnType(d, r.DestinationColumn, r.SourceColumn, l.mode);
                                if (logger != null)
                                {
                                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "The column [{0}] size has been modify from the schema.", new string[] { r.SourceColumn.GetColumnAlias(), "META", "Schema" }, "META", "Schema");
                                }

                                p = true;
                            }
                            catch (Exception e)
                            {
                                if (logger != null)
                                {
                                    logger.Log(RealDbDataAccessBase.ErrorLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Unable to modify the column [{0}] size from the schema. {1}", new string[] { r.SourceColumn.GetColumnAlias(), StringUtil2.QA(e), "META", "Schema" }, "META", "Schema");
                                }

                                throw;
                            }
                        }
                    }
                }
            }

            foreach (ColumnInfo t in n.ColumnsToDrop)
            {
                if (logger != null)
                {
                    logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "Column [{0}] in the cache can't be found from the schema.", new string[] { t.GetColumnName(), "META", "Schema" }, "META", "Schema");
                }

                // Cache columns with no input counterpart are dropped only when
                // RetainExtraColumnSchema is set; without it they stay in place.
                if (!l.HasValidationFlag(RetainExtraColumnSchema))
                {
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.InfoLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "Skip the drop column operation for column [{0}].", new string[] { t.GetColumnName(), "META", "Schema" }, "META", "Schema");
                    }

                    continue;
                }

                try
                {
                    // A drop sets the changed flag too, so the columns are read again after it.
                    DropColumn(d, t);
                    p = true;
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.DebugLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{1}|{2}] " + "The column [{0}] has been drop from the schema.", new string[] { t.GetColumnAlias(), "META", "Schema" }, "META", "Schema");
                    }
                }
                catch (Exception e)
                {
                    if (logger != null)
                    {
                        logger.Log(RealDbDataAccessBase.ErrorLogLevel, "", "[" + cache.Mt() + "|Q-Id]\t" + "[{2}|{3}] " + "Unable to drop the column [{0}] from the schema. {1}", new string[] { t.GetColumnAlias(), StringUtil2.QA(e), "META", "Schema" }, "META", "Schema");
                    }

                    throw;
                }
            }

            // True when any add, rename, type or size change, or drop ran. An exception from any
            // of them stops the loop at that point.
            return p;
        }

        /// <summary>
        /// Modify table structure by adding new column.
        /// </summary>
        /// <param name="d">The table information.</param>
        /// <param name="g">The column information.</param>
        /// <param name="j">The resizing factor to be applied to this column.</param>
        protected internal virtual void AddColumn(SqlTable d, ColumnInfo g, int j)
        {
            // A null table or column is rejected before any statement is built.
            if (d == null || g == null)
            {
                throw new Exception("Lack of table name or the column information for adding column.");
            }

            // Construct the definition of the column for add action.
            SqlCollection<SqlColumnDefinition> l = new SqlCollection<SqlColumnDefinition>();
            SqlColumnDefinition n = TableOperations2.ToColumnDefinition(g);
            n.IsNullable = true;
            if (g.GetDataType() == StringType)
            {
                // A string size of -1 becomes Int32.MaxValue instead of being scaled. Otherwise
                // size 20 with a factor of 3 becomes 60.
                if (g.GetColumnSize() == -1)
                {
                    n.ColumnSize = "" + Int32.MaxValue;
                }
                else
                {
                    // Resize the column size.
                    n.ColumnSize = "" + ((g.GetColumnSize()) * j);
                }
            }

            l.Add(n);

            // Create the alter table add column action.
            AddColumnAction p = new AddColumnAction(l, false, false);

            // Create the action to alter table
            SqlAlterTableStatement r = new SqlAlterTableStatement(false, p);
            r.SetTable(d);

            // Build the alter table query.
            SQLQuery t = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(r)), 1);
            LogQuery(logger, 4, t.GetQuery(), null);

            IDataStatement u = null;
            IResultSet w = null;
            try
            {
                u = cache.CreateStatement(t);
                w = cache.ExecuteQuery(u, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (w != null)
                {
                    try
                    {
                        w.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (u != null)
                {
                    try
                    {
                        u.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Modify table structure by change the column size.
        /// </summary>
        /// <param name="d">The table information.</param>
        /// <param name="g">The existing column.</param>
        /// <param name="j">The new column.</param>
        /// <param name="l">The resizing factor to be applied to this column.</param>
        protected internal virtual void ChangeColumnType(SqlTable d, ColumnInfo g, ColumnInfo j, int l)
        {
            if (d == null || g == null || j == null)
            {
                throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
            }

            // Construct the definition of the new column.
            SqlCollection<SqlColumnDefinition> z = new SqlCollection<SqlColumnDefinition>();
            SqlColumnDefinition n = TableOperations2.ToColumnDefinition(j);
            // The definition keeps the existing column name, so only the type, size and scale
            // change.
            n.ColumnName = g.GetColumnName();
            // String sizes are scaled by the factor. Example: 100 with a factor of 2 gives 200.
            if (j.GetDataType() == StringType)
            {
                // Resize the column size.
                n.ColumnSize = "" + ((j.GetColumnSize()) * l);
            }
            else if (j.GetDataType() == DecimalType)
            {
                // Existing decimal precision and scale win only where they are larger. Existing
                // 18,4 against new 10,6 sets the size to 18 and leaves the scale from the new
                // column's definition.
                if (g.GetPrecision() > j.GetPrecision())
                {
                    n.ColumnSize = "" + g.GetPrecision();
                }

                if (g.GetScale() > j.GetScale())
                {
                    n.Scale = "" + g.GetScale();
                }
            }

            z.Add(n);

            // Create the alter column action.
            AlterColumnAction p = new AlterColumnAction(z);

            // Create the action to alter table.
            SqlAlterTableStatement r = new SqlAlterTableStatement(null);
            r.SetTable(d);
            r.SetAlterTableAction(p);

            // Build the alter table query.
            SqlBuilder aa = SqlBuilder.CreateBuilder();
            aa.SetStatement(r);

            // The default builder is used here, as in DropTable and RenameColumn.
            SQLQuery t = new SQLQuery(SqlParser.Parse(aa.Build()), 1);
            LogQuery(logger, 4, t.GetQuery(), null);

            IDataStatement u = null;
            IResultSet w = null;
            try
            {
                u = cache.CreateStatement(t);
                w = cache.ExecuteQuery(u, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (w != null)
                {
                    try
                    {
                        w.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (u != null)
                {
                    try
                    {
                        u.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Modify the table structure by changing the column name.
        /// </summary>
        /// <param name="d">The table information.</param>
        /// <param name="g">The existing column.</param>
        /// <param name="j">The new column.</param>
        protected internal virtual void RenameColumn(SqlTable d, ColumnInfo g, ColumnInfo j)
        {
            if (d == null || g == null || j == null)
            {
                throw new Exception("Lack of the table name or the column information for changing column name.");
            }

            // The old name comes from the existing column's name, and the new name from the input
            // column's alias.
            SqlColumn w = new SqlGeneralColumn(g.GetColumnName());
            // Create the alter column change name action.

            SqlColumn l = new SqlGeneralColumn(j.GetColumnAlias());

            ReNameColumnAction n = new ReNameColumnAction(w, l);

            // Create the action to alter table.
            SqlAlterTableStatement p = new SqlAlterTableStatement(null);
            p.SetTable(d);
            p.SetAlterTableAction(n);

            // Build the alter table query.
            SqlBuilder z = SqlBuilder.CreateBuilder();
            z.SetStatement(p);
            // Unlike the other schema helpers, this query runs without being logged first.
            SQLQuery r = new SQLQuery(SqlParser.Parse(z.Build()), 1);

            IDataStatement t = null;
            IResultSet u = null;
            try
            {
                t = cache.CreateStatement(r);
                u = cache.ExecuteQuery(t, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (u != null)
                {
                    try
                    {
                        u.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (t != null)
                {
                    try
                    {
                        t.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Modify the table structure by dropping column.
        /// </summary>
        /// <param name="d">The table information.</param>
        /// <param name="g">The existing column.</param>
        protected internal virtual void DropColumn(SqlTable d, ColumnInfo g)
        {
            // Only the name is needed. A bare definition carrying it is enough for the drop
            // action, and StringUtil2.ge on it decides whether the name is rejected.
            string j = g.GetColumnName();
            if (d == null || StringUtil2.ge(j))
            {
                throw new Exception("Lack of the table name or the column name for dropping column.");
            }

            SqlColumnDefinition l = new SqlColumnDefinition();
            SqlCollection<SqlColumnDefinition> w = new SqlCollection<SqlColumnDefinition>();
            w.Add(l);

            l.ColumnName = j;

            // Construct the definition of the drop column action
            DropColumnAction n = new DropColumnAction(w, false);
            // Create the alter table action.
            SqlAlterTableStatement p = new SqlAlterTableStatement(false, n);
            p.SetTable(d);

            // Build the alter table query.
            SQLQuery r = new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(p)), 1);
            // Like AddColumn, the statement is built with the Sqlite builder and logged at level
            // 4.
            LogQuery(logger, 4, r.GetQuery(), null);

            IDataStatement t = null;
            IResultSet u = null;
            try
            {
                t = cache.CreateStatement(r);
                u = cache.ExecuteQuery(t, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (u != null)
                {
                    try
                    {
                        u.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (t != null)
                {
                    try
                    {
                        t.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Check whether the data type of two columns are compatible.
        /// </summary>
        /// <param name="d">The existing column.</param>
        /// <param name="g">The new column.</param>
        /// <returns>The type mismatch option when the existing data type is wider than the new data type. Otherwise, return 0.</returns>
        protected internal virtual int GetTypeCompatibility(ColumnInfo d, ColumnInfo g)
        {
            int j = d.GetDataType();
            int l = g.GetDataType();

            // The lists are built once per writer. Later entries count as wider, so within the
            // string family CharType ranks lowest and WideTextType highest.
            if (this.stringTypes == null)
            {
                this.stringTypes = new ItemList<int>();
                this.stringTypes.Add(CharType);
                this.stringTypes.Add(TextType);
                this.stringTypes.Add(WideCharType);
                this.stringTypes.Add(WideTextType);
            }

            if (this.floatTypes == null)
            {
                this.floatTypes = new ItemList<int>();
                this.floatTypes.Add(FloatType);
                this.floatTypes.Add(DoubleType);
            }

            // As reached through CompareColumns, j is the input type and l the cache type.
            // Example: an input WideTextType against a cache CharType gives TypeMismatch, while
            // the reverse, equal types, or types from different families give 0.
            if (j != l)
            {
                if ((this.stringTypes.Contains(j) && this.stringTypes.Contains(l) && IsWider(j, l, this.stringTypes)))
                {
                    return TypeMismatch;
                }
                else if ((this.floatTypes.Contains(j) && this.floatTypes.Contains(l) && IsWider(j, l, this.floatTypes)))
                {
                    return TypeMismatch;
                }
            }

            return 0;
        }

        /// <summary>
        /// Check whether the size of the column is compatible.
        /// </summary>
        /// <param name="d">The existing column.</param>
        /// <param name="g">The new column.</param>
        /// <param name="j">The resizing factor to be applied to the existing column.</param>
        /// <returns>The size mismatch option when the existing column is larger than the new column. Otherwise, return 0.</returns>
        protected internal virtual int GetSizeChange(ColumnInfo d, ColumnInfo g, int j)
        {
            int l = d.GetDataType();
            int n = g.GetDataType();
            // Only columns of the same type are compared; any type difference gives 0 here.
            if (l == n)
            {
                switch (l)
                {
                    case StringType:
                        // As reached through CompareColumns, d is the input column and g the cache
                        // column. The cache size is divided back by the factor with integer
                        // division: input 40 against cache 61 with a factor of 2 compares 40 > 30
                        // and reports SizeMismatch. An input size of -1 never mismatches.
                        if (d.GetColumnSize() != -1 && d.GetColumnSize() > ((g.GetColumnSize()) / j))
                        {
                            return SizeMismatch;
                        }

                        break;
                    case DecimalType:
                        // Either a larger input precision or a larger input scale is enough for a
                        // decimal mismatch.
                        if (d.GetPrecision() > g.GetPrecision() || d.GetScale() > g.GetScale())
                        {
                            return SizeMismatch;
                        }

                        break;
                    case DoubleType:
                    case FloatType:
                        // Floating types compare precision only.
                        if (d.GetPrecision() > g.GetPrecision())
                        {
                            return SizeMismatch;
                        }

                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Get the compatibility result of two columns.
        /// </summary>
        /// <param name="d">The existing column information.</param>
        /// <param name="g">The new column information.</param>
        /// <param name="j">The configurations.</param>
        /// <returns>The compatibility result.</returns>
        protected internal virtual SqlFunctions.ColumnMapping MatchColumn(ColumnInfo d, ColumnInfo g, ParseOptions j)
        {
            int l = 0;
            string n = d.GetColumnName();
            string r = d.GetColumnAlias();
            string p = g.GetColumnName();
            // A name mismatch is flagged when the first column's alias fails to match the second
            // column's name but its name matches, under isStrict. Example: name cust_id, alias
            // CustomerId and cache column cust_id give NameMismatch.
            if (!TableOperations.NamesMatch(r, p, j.isStrict) && TableOperations.NamesMatch(n, p, j.isStrict))
            {
                l |= NameMismatch;
            }

            l |= GetTypeCompatibility(d, g);
            l |= GetSizeChange(d, g, j.mode);
            // Options is the OR of all three checks. Zero means the pair needs no change, and
            // CompareColumns then leaves it out.
            return new SqlFunctions.ColumnMapping(d, g, l);
        }

        /// <summary>
        /// Write the log message.
        /// </summary>
        /// <param name="d">The level of the log.</param>
        /// <param name="g">The event code of the log.</param>
        /// <param name="j">The log message format.</param>
        /// <param name="l">The arguments of the log message.</param>
        protected internal void Log(int d, string g, string j, string[] l)
        {
            // Messages are dropped when no logger is set.
            if (logger != null)
            {
                logger.Log(d, g, j, l);
            }
        }

        /// <summary>
        /// Renders each parameter as name='value', naming an unnamed parameter p plus its position
        /// and printing a null value as NULL inside the quotes. A null collection yields an empty
        /// string.
        /// </summary>
        protected internal static string FormatParameters(EvdeFen.Sql.QueryParameterCollection d)
        {
            TextBuilder g = new TextBuilder();
            if (d != null)
            {
                // j counts every parameter, named or not, so an unnamed third parameter shows as
                // p3.
                int j = 1;
                foreach (EvdeFen.Sql.QueryParameter n in d)
                {
                    if (g.P() > 0)
                    {
                        g.oS(",");
                    }

                    string p = (n.GetName() == null) ? ("p" + j) : n.GetName();
                    string r = n.GetValueAsString();
                    if (r == null)
                    {
                        r = "NULL";
                    }

                    g.oS(p).oS("=").oS("'").oS(r).oS("'");
                    j++;
                }
            }

            return g.ToString();
        }

        /// <summary>
        /// Logs the parsed query's original text, and adds the arguments when FormatParameters
        /// gives text that StringUtil2.ge does not reject. Every call in this writer passes null
        /// parameters.
        /// </summary>
        protected internal void LogQuery(ILogger d, int g, SqlParser j, QueryParameterCollection l)
        {
            if (d != null && j != null)
            {
                TextBuilder n = new TextBuilder();
                n.oS(LocalizedMessages2.Format("Executing cache query: [{0}]", new object[] { j.GetOriginal() }));

                string p = FormatParameters(l);
                if (!StringUtil2.ge(p))
                {
                    n.oS(" ").oS(LocalizedMessages2.Format("Args: [{0}].", new object[] { p }));
                }

                // Nothing is logged when either the logger or the query is null.
                d.Log(g, "[" + cache.Mt() + "|Q-Id]" + "\t[META|Cache ] ", n.ToString(), "META", "Cache ");
            }
        }

        /// <summary>
        /// Narrows the write mode for overwrite runs. Debug forces DirectMode. For DirectMode or
        /// OnDemandMode, a table that was just created or truncated without useAlias becomes
        /// InsertOnlyMode, as does a keyless table when cache.Capabilities.Y is false and no pseudo
        /// key columns are given. Otherwise quoted switches to ReadThroughMode, and every other
        /// mode passes through unchanged.
        /// </summary>
        private int ResolveWriteMode(ILogger d, SqlTable g, TableState j, int l, ParseOptions n)
        {
            if (n.debug)
            {
                l = DirectMode;
                return l;
            }

            if (l == DirectMode || l == OnDemandMode)
            {
                // Set when a previously cached table has been re-created or truncated.
                if (j.TableCreated || j.Truncated)
                {
                    // With useAlias set, a fresh or emptied table does not force insert-only and
                    // goes on to the key checks below.
                    if (!n.useAlias)
                    {
                        return InsertOnlyMode;
                    }
                }

                bool p = false;

                // A single key column among the prepared columns is enough to skip the insert-only
                // fallback.
                foreach (ColumnInfo u in j.Columns)
                {
                    if (u.GetIsKey())
                    {
                        p = true;
                        break;
                    }
                }

                // Check whether there's any primary key exist in the cached table.
                if (!p && !cache.Capabilities.Y)
                {
                    // Check whether the pseudo primary key is set.
                    if (!(n.offset == PseudoKey && n.columnNames != null && n.columnNames.Length > 0))
                    {
                        if (d != null)
                        {
                            d.Log(RealDbDataAccessBase.DebugLogLevel, "[" + cache.Mt() + "|Q-Id]" + "\t[SQL |Transc] ", "Optimize the action to Insert Only since there's no primary key found in the table '" + g.GetFullName('[', ']') + "'", "SQL ", "Transc");
                        }

                        // Example: a keyless table with offset 0 becomes InsertOnlyMode whatever
                        // the incoming mode was.
                        return InsertOnlyMode;
                    }
                }

                // Reached only after the insert-only checks pass, so ReadThroughMode applies only
                // to tables that have a key, a pseudo key or the Y capability.
                if (n.quoted)
                {
                    l = ReadThroughMode;
                }
            }

            return l;
        }

        /// <summary>
        /// Pairs each column of d with one in g, looking up the alias first and then the name,
        /// under isStrict. Unmatched d columns become ColumnsToAdd, and matched pairs with non-zero
        /// options become ColumnMismatches. Each matched g column is passed to p.d before
        /// p.ToArray() supplies ColumnsToDrop.
        /// </summary>
        private ColumnMapping CompareColumns(ColumnInfo[] d, ColumnInfo[] g, ParseOptions j)
        {
            ItemList<ColumnInfo> l = new ItemList<ColumnInfo>();
            ItemList<SqlFunctions.ColumnMapping> n = new ItemList<SqlFunctions.ColumnMapping>();
            ColumnInfoCollection p = new ColumnInfoCollection(g);
            foreach (ColumnInfo u in d)
            {
                // A column found by its alias is never looked up by name, so the alias match wins
                // when the two would point to different columns.
                int w = TableOperations.FindColumnIndex(g, u.GetColumnAlias(), j.isStrict);
                if (w == -1)
                {
                    w = TableOperations.FindColumnIndex(g, u.GetColumnName(), j.isStrict);
                }

                if (w > -1)
                {
                    ColumnInfo z = g[w];
                    SqlFunctions.ColumnMapping aa = MatchColumn(u, z, j);
                    p.d(z);
                    // Matched pairs with no mismatch are not recorded.
                    if (aa.Options > 0)
                    {
                        n.Add(aa);
                    }
                }
                else
                {
                    l.Add(u);
                }
            }


            return new ColumnMapping() { ColumnsToAdd = l.n(), ColumnsToDrop = p.ToArray(), ColumnMismatches = n.n() };
        }

        /// <summary>
        /// Create the transfer strategy for the requested write mode.
        /// </summary>
        /// <param name="d">The configurations.</param>
        /// <param name="g">The write mode.</param>
        /// <returns>The transfer strategy.</returns>
        private BulkTransferBase CreateStrategy(ParseOptions d, int g)
        {
            // Parse flag 2 selects a strategy by mode, one for each mode constant, and an unknown
            // mode throws.
            if (d.HasParseFlag(2))
            {
                switch (g)
                {
                    case DirectMode:
                        return new TempTableBulkTransfer(cache, logger, transferId);
                    case ReadThroughMode:
                        return new CdcBulkTransfer(cache, logger, transferId);
                    case OnDemandMode:
                        return new UpsertBulkTransfer(cache, logger, transferId);
                    case InsertOnlyMode:
                        return new BulkInsertStrategy(cache, logger, transferId);
                    case TemporaryMode:
                        return new TempTableInsertStrategy(cache, logger, transferId);
                    case UpdateMode:
                        return new DuplicateUpdateStrategy(cache, logger, transferId);
                    default:
                        throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
                }
            }

            // Parse flag 4 is checked only when flag 2 is absent. It ignores the mode and uses the
            // delete strategy, or the temp-table transfer in debug runs.
            if (d.HasParseFlag(4))
            {
                return d.debug
                    ? (BulkTransferBase)new TempTableBulkTransfer(cache, logger, transferId)
                    : new DeleteStrategy(cache, logger, transferId);
            }

            throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
        }

        /// <summary>
        /// Merge the to-be-cached columns into the existing cached columns without touching the table.
        /// </summary>
        /// <param name="d">The to-be-cached columns.</param>
        /// <param name="g">The existing cached columns.</param>
        /// <param name="j">The configurations.</param>
        /// <returns>The merged columns.</returns>
        private ColumnInfo[] MergeColumns(ColumnInfo[] d, ColumnInfo[] g, ParseOptions j)
        {
            // With no existing columns, or with parse flag 1 together with TruncateExisting, the
            // input columns are normalized and used as they are.
            if (g == null || g.Length == 0)
            {
                return NormalizeColumns(d);
            }

            if (j.HasParseFlag(1) && j.HasValidationFlag(TruncateExisting))
            {
                return NormalizeColumns(d);
            }

            // Unlike SyncSchema, this only edits the column list n, which starts as the existing
            // columns; the table itself is never altered.
            ColumnMapping l = CompareColumns(d, g, j);
            ColumnInfoCollection n = new ColumnInfoCollection(g);

            foreach (ColumnInfo added in l.ColumnsToAdd)
            {
                // Missing columns throw unless RetainExtraColumnCache is set; with it they are
                // passed to n.Q.
                if (!j.HasValidationFlag(RetainExtraColumnCache))
                {
                    throw ErrorFactory2.d("", "Unable to cache data. The table schema has been modified.");
                }

                n.Q(added);
            }

            foreach (SqlFunctions.ColumnMapping mismatch in l.ColumnMismatches)
            {
                if (mismatch.HasOption(NameMismatch))
                {
                    // Without UseExistingColumnNameAgainstCache the whole pair is skipped,
                    // including its type and size. With it, the existing column is rebuilt from
                    // its own values and passed to n.n at the position n.w finds.
                    if (!j.HasValidationFlag(UseExistingColumnNameAgainstCache))
                    {
                        continue;
                    }

                    ColumnInfo existing = mismatch.DestinationColumn;
                    int position = n.w(existing);
                    if (position > -1)
                    {
                        n.n(position, ColumnInfo.CreateFrom(existing, existing.GetOrdinal(), existing.GetCatalogName(), existing.GetSchemaName(), existing.GetTableName(), existing.GetTableAlias(), existing.GetColumnName(), existing.GetColumnAlias(), existing.GetDataType(), existing.GetBinaryDataType(), existing.GetColumnSize(), existing.GetPrecision(), existing.GetScale(), existing.GetIsDbGenerated(), existing.GetIsOwnedByDB(), existing.GetIsHidden(), existing.GetIsNullable(), existing.GetIsReadonly(), existing.GetIsKey(), existing.GetIsAutoIncrement(), existing.GetDescription(), existing.GetReference()));
                    }
                }

                ColumnInfo source = mismatch.SourceColumn;
                // Only string sources are scaled. Example: 30 with mode 3 gives 90, while other
                // types keep their size.
                int size = source.GetDataType() == StringType ? source.GetColumnSize() * j.mode : source.GetColumnSize();

                if (mismatch.HasOption(TypeMismatch))
                {
                    // With a type mismatch and UseExistingDataTypeAgainstCache, the existing
                    // column takes the input type, precision, scale and scaled size. Size-only
                    // handling is not reached for that pair.
                    if (j.HasValidationFlag(UseExistingDataTypeAgainstCache))
                    {
                        ColumnInfo existing = mismatch.DestinationColumn;
                        int position = n.w(existing);
                        if (position > -1)
                        {
                            n.n(position, ColumnInfo.CreateFrom(existing, existing.GetOrdinal(), existing.GetCatalogName(), existing.GetSchemaName(), existing.GetTableName(), existing.GetTableAlias(), existing.GetColumnName(), existing.GetColumnAlias(), source.GetDataType(), source.GetBinaryDataType(), size, source.GetPrecision(), source.GetScale(), existing.GetIsDbGenerated(), existing.GetIsOwnedByDB(), existing.GetIsHidden(), existing.GetIsNullable(), existing.GetIsReadonly(), existing.GetIsKey(), existing.GetIsAutoIncrement(), existing.GetDescription(), existing.GetReference()));
                        }
                    }
                }
                else if (mismatch.HasOption(SizeMismatch) && j.HasValidationFlag(UseExistingSizeAgainstCache))
                {
                    // A size-only mismatch keeps the existing type, precision and scale, and takes
                    // the scaled input size.
                    ColumnInfo existing = mismatch.DestinationColumn;
                    int position = n.w(existing);
                    if (position > -1)
                    {
                        n.n(position, ColumnInfo.CreateFrom(existing, existing.GetOrdinal(), existing.GetCatalogName(), existing.GetSchemaName(), existing.GetTableName(), existing.GetTableAlias(), existing.GetColumnName(), existing.GetColumnAlias(), existing.GetDataType(), existing.GetBinaryDataType(), size, existing.GetPrecision(), existing.GetScale(), existing.GetIsDbGenerated(), existing.GetIsOwnedByDB(), existing.GetIsHidden(), existing.GetIsNullable(), existing.GetIsReadonly(), existing.GetIsKey(), existing.GetIsAutoIncrement(), existing.GetDescription(), existing.GetReference()));
                    }
                }
            }

            foreach (ColumnInfo dropped in l.ColumnsToDrop)
            {
                // Extra cache columns are passed to n.d only when RetainExtraColumnSchema is set.
                if (j.HasValidationFlag(RetainExtraColumnSchema))
                {
                    n.d(dropped);
                }
            }

            return n.ToArray();
        }

        /// <summary>
        /// Check whether the first data type comes after the second one in the given order.
        /// </summary>
        /// <param name="d">The existing data type.</param>
        /// <param name="g">The new data type.</param>
        /// <param name="j">The ordered data types.</param>
        /// <returns>True when the existing data type is the wider one.</returns>
        private bool IsWider(int d, int g, ItemList<int> j)
        {
            // The IndexOf order decides. With the string list, WideCharType at position 2 is wider
            // than CharType at position 0.
            return j.IndexOf(d) > j.IndexOf(g);
        }

        /// <summary>
        /// Copy the columns, using the aliases as the column and table names.
        /// </summary>
        /// <param name="d">The columns.</param>
        /// <returns>The copied columns.</returns>
        private ColumnInfo[] NormalizeColumns(ColumnInfo[] d)
        {
            // The copy keeps the order and length of the input, and a zero-length input gives an
            // empty array.
            ColumnInfo[] g = new ColumnInfo[d.Length];
            for (int j = 0; j < d.Length; j++)
            {
                ColumnInfo column = d[j];
                // A non-null alias wins, and the chosen value fills both the name and the alias so
                // that later lookups by either agree. The table name is handled the same way.
                string columnName = column.GetColumnAlias() ?? column.GetColumnName();
                string tableName = column.GetTableAlias() ?? column.GetTableName();
                g[j] = ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), tableName, tableName, columnName, columnName, column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
            }

            return g;
        }

        /// <summary>
        /// Check whether the table holds the history mode columns.
        /// </summary>
        /// <param name="d">The table columns.</param>
        /// <returns>True when any history mode column is present.</returns>
        private bool IsHistoryTable(ColumnInfo[] d)
        {
            // Any one of the three marker names passing StringUtil2.ch is enough, and an empty
            // array gives false.
            foreach (ColumnInfo column in d)
            {
                string name = column.GetColumnName();
                if (StringUtil2.ch(name, "_cdatasync_start") || StringUtil2.ch(name, "_cdatasync_end") || StringUtil2.ch(name, "_cdatasync_active"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The compatibility result for two columns.
        /// </summary>
        internal sealed class ColumnMapping
        {
            /// <summary>
            /// The array of the column that only exist in the to-be-cached columns.
            /// </summary>
            public ColumnInfo[] ColumnsToAdd;

            /// <summary>
            /// The array of the column that only exist in the existing cached columns.
            /// </summary>
            public ColumnInfo[] ColumnsToDrop;

            /// <summary>
            /// The array of the column that exist in both to-be-cached columns and existing cached columns.
            /// </summary>
            public SqlFunctions.ColumnMapping[] ColumnMismatches;
        }

        /// <summary>
        /// The workspace for this replication.
        /// </summary>
        internal sealed class TableState
        {
            /// <summary>
            /// The backup information.
            /// </summary>
            public BackupStrategy Backup = null;

            /// <summary>
            /// The column information
            /// </summary>
            public ColumnInfo[] Columns = null;

            /// <summary>
            /// The column index that need to replicate.
            /// </summary>
            public int[] ColumnIndexes = null;

            /// <summary>
            /// The table whether exists
            /// </summary>
            public bool TableExists = false;

            /// <summary>
            /// The Table is Re-Created.
            /// </summary>
            public bool TableCreated = false;

            /// <summary>
            /// The table is truncated.
            /// </summary>
            public bool Truncated = false;
        }
    }
}
