// The result sets of the Oracle LogMiner change capture (LogMinerSourceBase.ReadChanges, ActiveFlagQueryBuilder.ReadChanges),
// whose readable twins stand at the same places of 088's LogMinerReaderBase and LogMinerSyncReader:
// ChangeResultSet, 088's ColumnMappedResultSet: the query's columns under the replicated table's names, a column of the
// table of the same name (without case) taking that column's metadata, _cdatasync_deleted read as a boolean (type 3), a
// decimal of no precision as DECIMAL(38, 0); forward only. OperationResultSet, 088's SyncResultSet: the sync columns added
// or retyped (_cdatasync_active, _cdatasync_start, _cdatasync_end (always null), _cdatasync_operation, _cdatasync_version
// read from the SCN or "version" column) as the history and operation flags ask.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class ChangeResultSet : IResultSet {
        private const int DefaultPrecision = 38;
        private const int DefaultScale = 0;
        private readonly IResultSet results;
        private readonly MetaInfo[] metadata;

        /// <summary>columns holds at least one entry: the catalog, schema, table and alias of every column come from columns[0].</summary>
        public ChangeResultSet(IResultSet results, ColumnInfo[] columns) {
            this.results = results;
            ColumnInfo[] cols = results.GetMetadata();
            metadata = new MetaInfo[cols.Length];
            for (int i = 0; i < cols.Length; i++) {
                metadata[i] = CreateMetaInfo(cols[i], columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableAlias());
                for (int j = 0; j < columns.Length; j++) {
                    if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), columns[j].GetColumnName())) {
                        metadata[i] = CreateOverrideMetaInfo(columns[j]);
                        break;
                    }
                }
            }
        }

        public bool Previous() { return false; }
        public bool Next() { return results.Next(); }
        public bool Absolute(int row) { return false; }

        public void Close() {
            if (results != null) {
                results.Close();
            }
        }

        public ColumnInfo[] GetMetadata() { return metadata; }

        /// <summary>The value read as the type of the mapped column, not the type the query returned.</summary>
        public object GetValue(int columnIndex) { return results.GetValue(columnIndex, metadata[columnIndex].GetDataType()); }
        public object GetValue(int columnIndex, int targetSqlType) { return results.GetValue(columnIndex, targetSqlType); }

        /// <summary>0 whatever the metadata holds, as the twin's: callers count GetMetadata().</summary>
        public int GetColumnCount() { return 0; }
        public int GetRowsAffected() { return 0; }
        public void AddNextPageWatcher(INextPageWatcher watcher) { }

        /// <summary>The replicated column's own metadata, its table name also as its alias.</summary>
        internal MetaInfo CreateOverrideMetaInfo(ColumnInfo column) {
            return Create(column, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableName(), column.GetDataType(), column.GetBinaryDataType());
        }

        /// <summary>The column under the given table's names; _cdatasync_deleted is a boolean (type 3).</summary>
        internal MetaInfo CreateMetaInfo(ColumnInfo column, string catalog, string schema, string table, string tableAlias) {
            bool deleted = StringUtil.EqualsIgnoreCase(column.GetColumnName(), "_cdatasync_deleted");
            return Create(column, catalog, schema, table, tableAlias, deleted ? 3 : column.GetDataType(), deleted ? 3 : column.GetBinaryDataType());
        }

        private static MetaInfo Create(ColumnInfo column, string catalog, string schema, string table, string tableAlias, int dataType, int binaryType) {
            // A decimal (type 7) of no precision takes DefaultPrecision for its size and precision, DefaultScale for its scale.
            bool own = !(column.GetDataType() == 7 && column.GetPrecision() <= 0);
            return new MetaInfo(column.GetOrdinal(), catalog, schema, table, tableAlias, column.GetColumnName(), column.GetColumnName(), dataType, binaryType,
                own ? column.GetColumnSize() : DefaultPrecision, own ? column.GetPrecision() : DefaultPrecision, own ? column.GetScale() : DefaultScale,
                false, false, false, true, false, false, false, column.GetDescription(), column.GetReference(), InfoUtilities.GetExtraInfo(column));
        }
    }

    internal sealed class OperationResultSet : IResultSet {
        private readonly ChangeResultSet results;
        private MetaInfo[] metadata;
        /// <summary>An output column's index in the wrapped result; the end column maps to -1 and is never read.</summary>
        private int[] columnMap;
        private readonly bool includeOperation;
        private readonly bool keepHistory;
        /// <summary>-1 until GetMetadata finds the column; a mode whose columns the query lacks then indexes with -1, as the twin.</summary>
        internal int activeOrdinal = -1, startOrdinal = -1, endOrdinal = -1, operationOrdinal = -1, versionOrdinal = -1;

        public OperationResultSet(ChangeResultSet results, bool includeOperation, bool keepHistory) {
            this.results = results;
            this.includeOperation = includeOperation;
            this.keepHistory = keepHistory;
        }

        public bool Previous() { return results.Previous(); }
        public bool Next() { return results.Next(); }
        public bool Absolute(int row) { return results.Absolute(row); }

        public void Close() {
            if (results != null) {
                results.Close();
            }
        }

        /// <summary>Built on first use (GetValue(int, int) reads columnMap, so GetMetadata runs first). With history no end
        /// column is added, only _cdatasync_version; with the operation flag _cdatasync_end and _cdatasync_version; else
        /// _cdatasync_end.</summary>
        public ColumnInfo[] GetMetadata() {
            if (metadata != null) {
                return metadata;
            }
            ColumnInfo[] columns = results.GetMetadata();
            string catalog = columns[0].GetCatalogName(), schema = columns[0].GetSchemaName(), table = columns[0].GetTableName(), alias = columns[0].GetTableAlias();
            int count = columns.Length + (keepHistory || !includeOperation ? 1 : 2);
            metadata = new MetaInfo[count];
            columnMap = new int[count];
            if (keepHistory) {
                versionOrdinal = count - 1;
            } else {
                endOrdinal = columns.Length;
                if (includeOperation) {
                    versionOrdinal = columns.Length + 1;
                }
            }
            for (int i = 0; i < columns.Length; i++) {
                metadata[i] = results.CreateMetaInfo(columns[i], catalog, schema, table, alias);
                string name = metadata[i].GetColumnName();
                if (StringUtil.EqualsIgnoreCase(name, "_cdatasync_start")) {
                    startOrdinal = i;
                } else if (!keepHistory && StringUtil.EqualsIgnoreCase(name, "_cdatasync_active")) {
                    activeOrdinal = i;
                } else if ((keepHistory || includeOperation) && StringUtil.EqualsIgnoreCase(name, "_cdatasync_operation")) {
                    operationOrdinal = i;
                } else if ((keepHistory || includeOperation) && (StringUtil.EqualsIgnoreCase(name, LogMinerSourceBase.ScnColumn) || StringUtil.EqualsIgnoreCase(name, "version"))) {
                    columnMap[versionOrdinal] = i;
                }
                // A column maps to the first of its name (without case), normally itself.
                for (int j = 0; j < columns.Length; j++) {
                    if (StringUtil.EqualsIgnoreCase(name, columns[j].GetColumnName())) {
                        columnMap[i] = j;
                        metadata[i] = results.CreateOverrideMetaInfo(columns[j]);
                        break;
                    }
                }
            }
            if (!keepHistory) {
                columnMap[endOrdinal] = -1;
                metadata[activeOrdinal] = Sync(activeOrdinal, catalog, schema, table, alias, "_cdatasync_active", 3, 5);
            }
            metadata[startOrdinal] = Sync(startOrdinal, catalog, schema, table, alias, "_cdatasync_start", 6, 2);
            if (!keepHistory) {
                metadata[endOrdinal] = Sync(endOrdinal, catalog, schema, table, alias, "_cdatasync_end", 6, 2);
            }
            if (keepHistory || includeOperation) {
                metadata[operationOrdinal] = Sync(operationOrdinal, catalog, schema, table, alias, "_cdatasync_operation", 16, 100);
                // The version column takes the ordinal of the source column it is read from.
                metadata[versionOrdinal] = Sync(columnMap[versionOrdinal], catalog, schema, table, alias, "_cdatasync_version", 16, 100);
            }
            return metadata;
        }

        private static MetaInfo Sync(int ordinal, string catalog, string schema, string table, string alias, string name, int dataType, int size) {
            return new MetaInfo(ordinal, catalog, schema, table, alias, name, name, dataType, 0, size, 0, 0, false, false, false, true, false, false, false, null, null, null);
        }

        /// <summary>The untyped read passes the index through, without columnMap or the end column's null.</summary>
        public object GetValue(int columnIndex) { return results.GetValue(columnIndex); }

        /// <summary>_cdatasync_end is always null: only current and deleted versions are selected.</summary>
        public object GetValue(int columnIndex, int targetSqlType) {
            return columnIndex == endOrdinal ? null : results.GetValue(columnMap[columnIndex], targetSqlType);
        }

        public int GetColumnCount() { return metadata != null ? metadata.Length : 0; }
        public int GetRowsAffected() { return results.GetRowsAffected(); }
        public void AddNextPageWatcher(INextPageWatcher watcher) { results.AddNextPageWatcher(watcher); }
    }
}
