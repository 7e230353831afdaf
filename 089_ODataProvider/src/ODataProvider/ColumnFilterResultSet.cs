/*
 * Wraps another result set and, on the first GetMetadata call, builds a reduced column list
 * together with nameIndex, which maps each kept position back to its position in the wrapped set.
 * Key columns and names found in discardList pass through unchanged. Columns whose column-set
 * extra info IsPseudoColumn is true are removed, and read-only columns are copied with the
 * read-only flag cleared. GetValue reads through nameIndex, so GetMetadata must run before any
 * value is read. Cursor moves, Close and paging go straight to the wrapped set.
 */
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// Keeps the key and listed columns, drops the pseudo columns and makes the read-only columns writable.
    /// </summary>
    internal sealed class ColumnFilterResultSet : IResultSet {
        private readonly IResultSet resultSet;
        private readonly ColumnSet columnSet;
        private ILogger logger;
        /// <summary>
        /// Built once by GetMetadata and reused afterwards. nameIndex[k] is the wrapped-set index
        /// of metadata[k].
        /// </summary>
        private ColumnInfo[] metadata;
        private int[] nameIndex;

        private readonly string[] discardList;
        /// <inheritdoc />
        public ColumnFilterResultSet(IResultSet resultSet, ColumnSet descProvider, string[] discardList, ILogger logger) {
            this.resultSet = resultSet;
            this.columnSet = descProvider;
            this.discardList = discardList;
            this.logger = logger;
        }

        /// <inheritdoc />
        public bool Previous() {
            return resultSet.Previous();
        }

        /// <inheritdoc />
        public bool Next() {
            return resultSet.Next();
        }

        /// <inheritdoc />
        public bool Absolute(int row) {
            return resultSet.Absolute(row);
        }

        /// <inheritdoc />
        public void Close() {
            resultSet.Close();
        }

        /// <inheritdoc />
        public ColumnInfo[] GetMetadata() {
            if (metadata != null) {
                return metadata;
            }
            ColumnInfo[] metaInfo = resultSet.GetMetadata();
            ItemList2<ColumnInfo> metaList = new ItemList2<ColumnInfo>();
            ItemList2<int> indexList = new ItemList2<int>();
            for (int j = 0; j < metaInfo.Length; j++) {
                ColumnInfo info = metaInfo[j];
                // Keys and names listed in discardList skip the pseudo and read-only checks and
                // are kept as they are.
                if (info.GetIsKey() || StringUtil.TA(discardList, info.GetColumnName())) {
                    metaList.Add(info);
                    indexList.Add(j);
                }
                else {
                    bool pseudo = false;
                    // A ConnectorException from the lookup leaves pseudo false, so the column is
                    // kept.
                    try {
                        pseudo = StringUtil.Tx(columnSet.u(info.GetColumnName()).GetExtraInfo("IsPseudoColumn"), false);
                    }
                    catch (ConnectorException) {
                    }
                    if (pseudo) {
                        // logger may be null, in which case the pseudo column is dropped without a
                        // log entry.
                        if (logger != null) {
                            logger.Log(ChangeCaptureAccess.ano, "Discard the pseudo column: " + info.GetColumnName(), "");
                        }
                        continue;
                    }
                    else if (info.GetIsReadonly()) {
                        // The copy differs from the source only in the read-only argument, which
                        // is passed as false. The extra info is cloned rather than shared.
                        MetaInfo metaInfo2 = new MetaInfo(info.GetOrdinal(),
                            info.GetCatalogName(),
                            info.GetSchemaName(),
                            info.GetTableName(),
                            info.GetTableAlias(),
                            info.GetColumnName(),
                            info.GetColumnAlias(),
                            info.GetDataType(),
                            info.GetBinaryDataType(),
                            info.GetColumnSize(),
                            info.GetPrecision(),
                            info.GetScale(),
                            info.GetIsDbGenerated(),
                            info.GetIsOwnedByDB(),
                            info.GetIsHidden(),
                            info.GetIsNullable(),
                            false,
                            info.GetIsKey(),
                            info.GetIsAutoIncrement(),
                            info.GetDescription(),
                            info.GetReference(),
                            InfoUtilities.CloneExtraInfo(info));
                        metaList.Add(metaInfo2);
                        indexList.Add(j);
                    }
                    else {
                        metaList.Add(info);
                        indexList.Add(j);
                    }
                }
            }
            metadata = (ColumnInfo[])metaList.K(typeof(ColumnInfo));
            // Example: wrapped columns Id (key), Pseudo and Name give metadata Id, Name and
            // nameIndex {0, 2}, so GetValue(1) reads wrapped column 2.
            nameIndex = new int[indexList.Ux()];
            for (int j = 0; j < indexList.Ux(); j++) {
                nameIndex[j] = indexList.VI(j);
            }
            return metadata;
        }

        /// <inheritdoc />
        public object GetValue(int index) {
            int index2 = nameIndex[index];
            return resultSet.GetValue(index2);
        }

        /// <inheritdoc />
        public object GetValue(int index, int dataType) {
            int index2 = nameIndex[index];
            return resultSet.GetValue(index2, dataType);
        }

        /// <inheritdoc />
        public int GetColumnCount() {
            // Reports 0 until GetMetadata has built the filtered list.
            if (metadata != null) {
                return metadata.Length;
            }
            return 0;
        }

        /// <inheritdoc />
        public int GetRowsAffected() {
            return resultSet.GetRowsAffected();
        }

        /// <inheritdoc />
        public void AddNextPageWatcher(INextPageWatcher watcher) {
            resultSet.AddNextPageWatcher(watcher);
        }
    }
}
