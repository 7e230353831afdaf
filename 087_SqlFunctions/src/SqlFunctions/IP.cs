/*
 * Reads MySQL binary-log state for change data capture and opens result sets that replay row
 * changes from a given log position. GetBinlogState is the hub: on a cache miss it checks that
 * log_bin is ON and binlog_format is ROW (once per instance), then lists the binary logs and the
 * master status and caches them per table key in the shared states table. GetBinlogFile,
 * GetBinlogPosition and CompareBinlogPosition all read that cache, and RemoveBinlogState drops an
 * entry so the next call queries the server again. MetadataCdcSource wraps each opened
 * BinlogResultSet in CdcResultSet, which appends three sync columns to its metadata.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    internal partial class MySqlCdcSource : IReplicator
    {
        /// <summary>
        /// Runs every SHOW query and the table and column lookups, and is handed on to each
        /// BinlogResultSet.
        /// </summary>
        private MySqlDataAccess dataAccess;
        private EvdeFen.Sql.IDataConnection connection;
        /// <summary>
        /// Set only after both variable checks pass, so a failed check is repeated on the next
        /// cache miss. Neither RemoveBinlogState nor Reset clears it.
        /// </summary>
        private bool binlogChecked = false;

        /// <summary>
        /// Cache of BinlogState objects keyed by BuildStateKey. Entries stay until
        /// RemoveBinlogState removes them.
        /// </summary>
        private SynchronizedHashtable states = new SynchronizedHashtable();

        public MySqlCdcSource(MySqlDataAccess access, EvdeFen.Sql.IDataConnection conn)
            : base()
        {
            dataAccess = access;
            connection = conn;
        }

        /// <summary>
        /// Releases a cursor and a statement while swallowing any exception, so cleanup in a
        /// finally block cannot replace the ProviderException already being thrown. Either argument
        /// may be null.
        /// </summary>
        private void CloseQuietly(DataRowCursor cursor, EvdeFen.Sql.IDataStatement statement)
        {
            if (cursor != null)
            {
                try
                {
                    cursor.ResetCursor();
                }
                catch (Exception)
                {
                }
            }
            if (statement != null)
            {
                try
                {
                    statement.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds the case-insensitive cache key. Catalog and schema are each lowercased and
        /// followed by a dot unless StringUtil2.ge rejects them, and then the lowercased table is
        /// appended. For example "Shop", "Sales", "Orders" give "shop.sales.orders" when neither
        /// prefix is rejected. A null table throws on ToLower.
        /// </summary>
        private string BuildStateKey(string catalog, string schema, string table)
        {
            TextBuilder builder = new TextBuilder();
            if (!StringUtil2.ge(catalog))
            {
                builder.oS(catalog.ToLower()).oS(".");
            }
            if (!StringUtil2.ge(schema))
            {
                builder.oS(schema.ToLower()).oS(".");
            }
            builder.oS(table.ToLower());
            return builder.ToString();
        }

        /// <summary>
        /// Returns the cached state for the table, building it on a miss. The steps run in order:
        /// variable checks, then the log file list, then master status. Each step wraps its failure
        /// in a ProviderException tagged "[MySQL CDC]", and nothing is cached unless all of them
        /// succeed.
        /// </summary>
        public BinlogState GetBinlogState(string catalog, string schema, string table)
        {
            string key = this.BuildStateKey(catalog, schema, table);
            if (!this.states.ContainsKey(key))
            {
                BinlogState state = new BinlogState();
                state.database = schema;
                state.table = table;

                DataRowCursor cursor = null;
                if (!this.binlogChecked)
                {
                    try
                    {
                        string logBinQuery = "show variables like '%log_bin%'";
                        cursor = dataAccess.ExecuteSimpleQuery(logBinQuery, null);
                        while (cursor.ReadNext())
                        {
                            // The LIKE pattern also returns other variables that contain log_bin.
                            // Only the row whose name StringUtil2.ch matches to "log_bin" is
                            // tested, with column 1 as the name and column 2 as the value.
                            if (StringUtil2.ch(cursor.GetStringAt(1), "log_bin") && !StringUtil2.ch(cursor.GetStringAt(2), "ON"))
                            {
                                throw new Exception("The variable 'log_bin' is not enabled.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ProviderException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil2.QA(ex), ex);
                    }
                    finally
                    {
                        this.CloseQuietly(cursor, null);
                    }
                    try
                    {
                        string binlogQuery = "show variables like '%binlog%'";
                        cursor = dataAccess.ExecuteSimpleQuery(binlogQuery, null);
                        while (cursor.ReadNext())
                        {
                            string variableName = cursor.GetStringAt(1);
                            // Other binlog variables returned by the pattern are ignored. A
                            // binlog_format other than ROW is rejected, with its current value in
                            // the message.
                            if (StringUtil2.ch(variableName, "binlog_format"))
                            {
                                if (!StringUtil2.ch(cursor.GetStringAt(2), "ROW"))
                                {
                                    throw new Exception("Only support 'binlog_format=ROW', current value is: " + cursor.GetStringAt(2));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ProviderException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil2.QA(ex), ex);
                    }
                    finally
                    {
                        this.CloseQuietly(cursor, null);
                    }
                    this.binlogChecked = true;
                }

                try
                {
                    string logsQuery = "show binary logs";
                    cursor = dataAccess.ExecuteSimpleQuery(logsQuery, null);
                    while (cursor.ReadNext())
                    {
                        // The two lists are filled in parallel, so index i of fileSizes belongs to
                        // index i of fileNames, in the order the server lists the logs.
                        state.fileNames.Add(cursor.GetStringAt(1));
                        state.fileSizes.Add(cursor.GetStringAt(2));
                    }
                    // An empty list is turned into the same wrapped failure, so GetBinlogFile can
                    // rely on element 0 existing.
                    if (state.fileNames.CM() == 0)
                    {
                        throw new Exception("Binlog file list is empty.");
                    }
                }
                catch (Exception ex)
                {
                    throw new ProviderException("[MySQL CDC]", "Failed to get binlog file list, error: " + StringUtil2.QA(ex), ex);
                }
                finally
                {
                    this.CloseQuietly(cursor, null);
                }

                try
                {
                    string statusQuery = "show master status";
                    cursor = dataAccess.ExecuteSimpleQuery(statusQuery, null);
                    // If several rows come back, the last one wins. If none come back, currentFile
                    // and currentPosition stay null.
                    while (cursor.ReadNext())
                    {
                        state.currentFile = cursor.GetStringAt(1);
                        state.currentPosition = cursor.GetStringAt(2);
                    }
                }
                catch (Exception ex)
                {
                    throw new ProviderException("[MySQL CDC]", "Failed to get Master Status, error: " + StringUtil2.QA(ex), ex);
                }
                finally
                {
                    this.CloseQuietly(cursor, null);
                }

                // Stored only after every query has succeeded. A throw above leaves the key
                // absent, so the next call retries.
                this.states.Put(key, state);
            }
            return (BinlogState)this.states.GetValue(key);
        }

        public void OnSettingChanged(object sender, object value)
        {
        }

        /// <summary>
        /// Builds a key for the start of the first listed log: the first file name paired with
        /// position "0".
        /// </summary>
        public string GetBinlogFile(string catalog, string schema, string table)
        {
            BinlogState state = this.GetBinlogState(catalog, schema, table);
            return BinlogResultSet.BuildKey(state.fileNames.hx(0), "0");
        }

        /// <summary>
        /// Builds the key for the write position captured when the state was cached, not a fresh
        /// reading from the server.
        /// </summary>
        public string GetBinlogPosition(string catalog, string schema, string table)
        {
            BinlogState state = this.GetBinlogState(catalog, schema, table);
            return BinlogResultSet.BuildKey(state.currentFile, state.currentPosition);
        }

        /// <summary>
        /// Returns the same column name for every table; the arguments are ignored.
        /// </summary>
        public string GetPositionKey(string catalog, string schema, string table)
        {
            return "log_pos";
        }

        /// <summary>
        /// Classifies a stored position key against the cache. A null key gives akl, and a key
        /// equal to the current position key gives akm. A key whose file part (index 1 of SplitKey)
        /// is still among the listed logs gives akk. Anything else, including a file no longer
        /// listed, gives akl.
        /// </summary>
        public int CompareBinlogPosition(string catalog, string schema, string table, object position)
        {
            if (position == null)
            {
                return RealDbDataAccessBase.akl;
            }
            if (this.GetBinlogPosition(catalog, schema, table).Equals(position))
            {
                return RealDbDataAccessBase.akm;
            }
            bool found = false;
            // The cast expects position to be a string key; any other type throws
            // InvalidCastException.
            string fileName = BinlogResultSet.SplitKey((string)position)[1];
            using (ItemEnumerator2<string> enumerator = this.GetBinlogState(catalog, schema, table).fileNames.i())
            {
                while (enumerator.MoveNext())
                {
                    string name = enumerator.Current;
                    if (fileName.Equals(name))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                return RealDbDataAccessBase.akk;
            }
            return RealDbDataAccessBase.akl;
        }

        public virtual EvdeFen.Sql.IResultSet OpenCdcResultSet(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            // Only the table of the SELECT is used. It is resolved through GetTables so that the
            // result set gets the server's catalog, schema and name spelling.
            EvdeFen.Sql.SqlTable table = statement.GetQuery().GetQuery().GetSelect().GetTable();
            EvdeFen.Sql.TableInfo[] tables = dataAccess.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new string[] {
                "TABLE"
            });
            // Zero matches and several matches are both rejected, as is a null entry.
            if (tables == null || tables.Length != 1 || tables[0] == null)
            {
                throw new ProviderException("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + table.GetFullName());
            }
            table = new EvdeFen.Sql.SqlTable(tables[0].GetCatalogName(), tables[0].GetSchemaName(), tables[0].GetTableName());

            EvdeFen.Sql.ColumnInfo[] columns = null;
            EvdeFen.Sql.ColumnInfo[] allColumns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());

            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns = statement.GetQuery().GetQuery().GetSelect().GetColumns();
            // When the SELECT has no columns, columns stays null and only allColumns describes the
            // table.
            if (selectColumns != null && selectColumns.Size() > 0)
            {
                // A lone wildcard selects every column. A wildcard mixed with named columns is
                // rejected inside the loop.
                if (selectColumns.Size() == 1 && selectColumns.Get(0) is EvdeFen.Sql.SqlWildcardColumn)
                {
                    columns = allColumns;
                }
                else
                {
                    columns = new EvdeFen.Sql.ColumnInfo[selectColumns.Size()];
                    for (int index = 0; index < columns.Length; index++)
                    {
                        EvdeFen.Sql.SqlColumn column = selectColumns.Get(index);
                        if (column is EvdeFen.Sql.SqlWildcardColumn)
                        {
                            throw new ProviderException("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
                        }
                        string columnName = column.GetColumnName();
                        // Names are matched with StringUtil2.ch. A name with no match leaves a
                        // null slot at its index, which keeps positions aligned with the SELECT
                        // list.
                        foreach (EvdeFen.Sql.ColumnInfo info in allColumns)
                        {
                            if (StringUtil2.ch(info.GetColumnName(), columnName))
                            {
                                columns[index] = info;
                                break;
                            }
                        }
                    }
                }
            }

            string startKey = null;
            // The first parameter must carry the start key; a missing parameter, a null entry or a
            // value rejected by StringUtil2.ge stops here.
            if (parameters == null || parameters.Size() == 0 || parameters.Get(0) == null || StringUtil2.ge((string)parameters.Get(0).GetOriginalValue()))
            {
                throw new ProviderException("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
            }
            startKey = (string)parameters.Get(0).GetOriginalValue();
            // The key is read in the SplitKey layout that BuildKey produces, with the file name at
            // index 1 and the position at index 2.
            string[] parts = BinlogResultSet.SplitKey(startKey);
            string fileName = parts[1];
            string position = parts[2];

            BinlogResultSet resultSet = new BinlogResultSet(dataAccess, table, columns, allColumns);
            // Before reading starts, the position text is passed through StringUtil2.z with 4.
            resultSet.SetBinlogPosition(0, fileName, StringUtil2.z(position, 4));
            return resultSet;
        }

        /// <summary>
        /// Drops the cached state so the next GetBinlogState call queries the server again. The
        /// position argument is not used, and a missing key is ignored.
        /// </summary>
        public void RemoveBinlogState(string catalog, string schema, string table, object position)
        {
            string key = this.BuildStateKey(catalog, schema, table);
            if (this.states.ContainsKey(key))
            {
                this.states.Remove(key);
            }
        }

        public bool SupportsBinlogRead()
        {
            return true;
        }

        public bool SupportsRowSnapshot()
        {
            return true;
        }

        public bool SupportsIncrementalSync()
        {
            return true;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Behaves like its base, but each result set it opens is wrapped in CdcResultSet.
    /// </summary>
    internal sealed class MetadataCdcSource : MySqlCdcSource
    {
        public MetadataCdcSource(MySqlDataAccess access, EvdeFen.Sql.IDataConnection conn)
            : base(access, conn)
        {
        }

        public override EvdeFen.Sql.IResultSet OpenCdcResultSet(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            // The cast holds because the base method builds a BinlogResultSet.
            return new CdcResultSet((BinlogResultSet)base.OpenCdcResultSet(statement, parameters));
        }
    }

    /// <summary>
    /// Forwards cursor movement and values to a BinlogResultSet and adds three trailing sync
    /// columns.
    /// </summary>
    internal sealed class CdcResultSet : EvdeFen.Sql.IResultSet
    {
        /// <summary>
        /// Filled by the first GetMetadata call. GetValue and GetColumnCount read it directly, so
        /// GetMetadata must be called before them.
        /// </summary>
        private EvdeFen.Sql.MetaInfo[] metadata;
        private BinlogResultSet inner;

        public CdcResultSet(BinlogResultSet source)
        {
            this.inner = source;
        }

        public bool Previous()
        {
            return this.inner.Previous();
        }

        public bool Next()
        {
            return this.inner.Next();
        }

        public bool Absolute(int row)
        {
            return this.inner.Absolute(row);
        }

        public void Close()
        {
            this.inner.Close();
        }

        /// <summary>
        /// Builds the extended metadata once. The loop copies source indexes 0 to Length - 2, and
        /// the three sync columns follow. With 4 source columns, positions 0 to 2 are copied and
        /// the extras land at 3, 4 and 5 of a 6-slot array.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            if (this.metadata == null)
            {
                EvdeFen.Sql.ColumnInfo[] source = this.inner.GetMetadata();
                EvdeFen.Sql.MetaInfo[] result = new EvdeFen.Sql.MetaInfo[source.Length + 2];
                int position = 0;
                for (int index = 0; index < source.Length - 1; index++)
                {
                    result[position] = new EvdeFen.Sql.MetaInfo(position, source[index].GetCatalogName(), source[index].GetSchemaName(), source[index].GetTableName(), source[index].GetTableName(), source[index].GetColumnName(), source[index].GetColumnName(), source[index].GetDataType(), source[index].GetBinaryDataType(), source[index].GetColumnSize(), source[index].GetPrecision(), source[index].GetScale(), false, false, false, true, false, false, false, source[index].GetDescription(), source[index].GetReference(), EvdeFen.Sql.InfoUtilities.GetExtraInfo(source[index]));
                    position++;
                }
                // _cdatasync_active uses type code 3 and both timestamp columns use code 6; each
                // has size 2 and empty table names.
                result[position] = new EvdeFen.Sql.MetaInfo(position, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                result[position + 1] = new EvdeFen.Sql.MetaInfo(position + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                result[position + 2] = new EvdeFen.Sql.MetaInfo(position + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                this.metadata = result;
            }
            EvdeFen.Sql.ColumnInfo[] columns = this.metadata;
            return columns;
        }

        public object GetValue(int index)
        {
            return GetValue(index, this.metadata[index].GetDataType());
        }

        /// <summary>
        /// The first sync column returns the inverse of the inner boolean at the same index, and
        /// the second returns the inner row timestamp. Every other index, including the last sync
        /// column, goes to the inner set unchanged. With 6 metadata columns, index 3 is inverted
        /// and index 4 is the timestamp.
        /// </summary>
        public object GetValue(int index, int dataType)
        {
            if (index == this.metadata.Length - 3)
            {
                return !(bool)this.inner.GetValue(index, dataType);
            }
            if (index == this.metadata.Length - 2)
            {
                return this.inner.GetRowTimestamp();
            }
            return this.inner.GetValue(index, dataType);
        }

        public int GetColumnCount()
        {
            return this.metadata.Length;
        }

        public int GetRowsAffected()
        {
            return this.inner.GetRowsAffected();
        }

        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
        {
            this.inner.AddNextPageWatcher(watcher);
        }
    }

    /// <summary>
    /// Holds the server's binary-log list and master status for one table, as built and cached by
    /// GetBinlogState.
    /// </summary>
    internal class BinlogState
    {
        public string database;
        public string table;
        /// <summary>
        /// Raw strings from SHOW MASTER STATUS; both are null when that query returned no row.
        /// </summary>
        public string currentFile;
        public string currentPosition;
        public ItemList<string> fileNames = new ItemList<string>();
        public ItemList<string> fileSizes = new ItemList<string>();

        public BinlogState()
        {
        }
    }
}
