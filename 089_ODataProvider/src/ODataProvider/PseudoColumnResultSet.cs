/*
 * Wraps a result set and appends one extra nullable column, _cdatasync_deleted of type 3, after
 * all wrapped columns. Its value is false for every row, and the column count is one more than the
 * wrapped set's.
 */
using System;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// This class returns the ResultSet info after adding the deleted column in the metadata.
    /// </summary>
    internal class PseudoColumnResultSet : IResultSet {
        private IResultSet resultSet;
        /// <summary>
        /// Built on the first GetMetadata call and cleared by Close, so a later call builds it
        /// again.
        /// </summary>
        private ColumnInfo[] metadataCache;

        /// <inheritdoc />
        public PseudoColumnResultSet(IResultSet resultSet) {
            this.resultSet = resultSet;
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
            metadataCache = null;
        }

        /// <inheritdoc />
        public ColumnInfo[] GetMetadata() {
            if (this.metadataCache == null) {
                ColumnInfo[] info = resultSet.GetMetadata();
                int length = info.Length;
                ColumnInfo[] meta = new ColumnInfo[length + 1];
                for (int k = 0; k < length; k++) {
                    meta[k] = info[k];
                }
                // The extra column's ordinal equals the wrapped column count, so it is 5 for a set
                // with columns 0 to 4. Of its flags, only nullable is set.
                ColumnInfo moreInfo = new MetaInfo(length, "", "", "",
                                                    "", "_cdatasync_deleted", "_cdatasync_deleted",
                                                    3, 0, 0, 0, 0, false, false,
                                                    false, true, false, false, false,
                                                    null, null, null);
                meta[length] = moreInfo;
                this.metadataCache = meta;
            }
            return metadataCache;
        }

        /// <inheritdoc />
        public Object GetValue(int index) {
            // The index one past the wrapped columns is the appended column. With 5 wrapped
            // columns, GetValue(5) returns false and lower indices read through.
            if (index == resultSet.GetColumnCount()) {
                return false;
            }
            else {
                return resultSet.GetValue(index);
            }
        }

        /// <inheritdoc />
        public Object GetValue(int index, int dataType) {
            if (index == resultSet.GetColumnCount()) {
                return false;
            }
            else {
                return resultSet.GetValue(index, dataType);
            }
        }

        /// <inheritdoc />
        public int GetColumnCount() {
            return resultSet.GetColumnCount() + 1;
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
