/*
 * Wraps a result set, appends change-tracking columns to its metadata, and answers those columns
 * with generated values while reading the rest from the wrapped set. GetMetadata fixes the layout
 * once from the three mode flags and records where each extra column sits; GetValue compares the
 * requested index against those positions. The positions, the translate array and the column count
 * are only set by GetMetadata, so it must be called before GetValue or GetColumnCount give
 * anything useful. In post mode, the start column carries the value of the primary key column
 * found in the constructor.
 */
using System;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// This class returns the ResultSet with metadata that information is added for CDC.
    /// </summary>
    internal sealed class SyncMetadataResultSet : IResultSet {
        private IResultSet resultSet;
        private ColumnInfo[] metadataCache;
        /// <summary>
        /// Positions of the generated columns. Each stays -1 when the chosen layout has no such
        /// column, so it never matches a requested index.
        /// </summary>
        private int activeIndex;
        private int startIndex;
        private int endIndex;
        private int operationIndex;
        private int versionIndex;
        private int keyIndex;
        /// <summary>
        /// Maps an output index to a wrapped index; filled in GetMetadata.
        /// </summary>
        private int[] translate;
        private bool includeDeleteInfo;
        private bool usePost;
        private bool cdc;
        /// <summary>
        /// The value of the version column, which is null until SetVersionValue is called.
        /// </summary>
        private String version;
        /// <summary>
        /// Creates ResultSetWatcher object.The initial values are settled on this object.
        /// </summary>
        /// <param name="resultSet">the result set which has the values in terms of rows.</param>
        /// <param name="includeDeleteInfo">include delete information or not.</param>
        /// <param name="primaryKey">initial specific primary key name.</param>
        /// <param name="exactMatch">compares the key name exactly.</param>
        /// <param name="postMode">the post mode.</param>
        /// <param name="cdcMode">the cdc mode.</param>
        public SyncMetadataResultSet(IResultSet resultSet, bool includeDeleteInfo, String primaryKey, bool exactMatch, bool postMode, bool cdcMode) {
            this.resultSet = resultSet;
            activeIndex = -1;
            this.startIndex = -1;
            this.endIndex = -1;
            operationIndex = -1;
            versionIndex = -1;
            this.keyIndex = -1;
            this.includeDeleteInfo = includeDeleteInfo;
            this.usePost = postMode;
            this.cdc = cdcMode;
            // The key is looked up in the wrapped metadata and is -1 when no column matches. Only
            // post mode reads it.
            this.keyIndex = FindColumnIndex(resultSet.GetMetadata(), primaryKey, exactMatch);
        }

        /// <summary>
        /// Sets the value returned for the version column.
        /// </summary>
        /// <param name="url">the version value.</param>
        public void SetVersionValue(String url) {
            version = url;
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
            if (metadataCache == null) {
                ColumnInfo[] info = resultSet.GetMetadata();
                int length;
                // Every layout adds three extra columns, and five are added when deleted info is
                // requested outside cdc and post modes.
                if (!includeDeleteInfo) length = info.Length + 3;
                else if (!this.cdc && !this.usePost) length = info.Length + 5;
                else length = info.Length + 3;
                ColumnInfo[] meta = new ColumnInfo[length];
                translate = new int[length];
                // tl advances once per column, so each wrapped column keeps its position and
                // translate maps it to itself.
                int tl = 0;
                for (int i = 0; i < info.Length; i++) {
                    ColumnInfo aInfo = info[i];
                    if (aInfo.GetIsKey()) {
                        // Key columns are rebuilt without catalog, schema or table names and with
                        // every flag false, the key flag included. Other columns are reused as
                        // they are.
                        meta[i] = new MetaInfo(tl, "", "", "", "", aInfo.GetColumnName(), aInfo.GetColumnName(), aInfo.GetDataType(),
                                                    aInfo.GetBinaryDataType(), aInfo.GetColumnSize(),
                                                    aInfo.GetPrecision(), aInfo.GetScale(), false, false,
                                                    false, false, false, false, false,
                                                    null, null, null);
                        translate[i] = tl;
                        tl++;
                    }
                    else {
                        meta[tl] = info[tl];
                        translate[i] = tl;
                        tl++;
                    }
                }
                int s = tl;
                // Outside cdc mode, or in post mode, the extras are active (type 3) plus start and
                // end (type 6). In cdc mode without post, they are operation and version (type 16,
                // size 100) plus start.
                if (!cdc || this.usePost) {
                    ColumnInfo deletedBoolean = new MetaInfo(s, "", "", "", "",
                                                        "_cdatasync_active", "_cdatasync_active",
                                                        3, 0, 2, 0, 0, false,
                                                        false, false, true, false, false,
                                                        false, null, null, null);
                    ColumnInfo startDate = new MetaInfo(s + 1, "", "", "", "",
                                                        "_cdatasync_start", "_cdatasync_start",
                                                        6, 0, 20, 0, 0, false,
                                                        false, false, true, false, false,
                                                        false, null, null, null);
                    ColumnInfo endDate = new MetaInfo(s + 2, "", "", "", "",
                                                        "_cdatasync_end", "_cdatasync_end",
                                                        6, 0, 20, 0, 0, false,
                                                        false, false, true, false, false,
                                                        false, null, null, null);
                    meta[s] = deletedBoolean;
                    activeIndex = s;
                    translate[activeIndex] = s;
                    meta[s + 1] = startDate;
                    startIndex = s + 1;
                    translate[startIndex] = s + 1;
                    meta[s + 2] = endDate;
                    endIndex = s + 2;
                    translate[endIndex] = s + 2;
                    metadataCache = meta;
                }
                else {
                    ColumnInfo operationColumn = new MetaInfo(s, "", "", "", "",
                                                        "_cdatasync_operation", "_cdatasync_operation",
                                                        16, 0, 100, 0, 0, false,
                                                        false, false, true, false, false,
                                                        false, null, null, null);
                    ColumnInfo versionColumn = new MetaInfo(s + 1, "", "", "", "",
                                                        "_cdatasync_version", "_cdatasync_version",
                                                        16, 0, 100, 0, 0, false,
                                                        false, false, true, false, false,
                                                        false, null, null, null);
                    ColumnInfo startDate = new MetaInfo(s + 2, "", "", "", "",
                                                        "_cdatasync_start", "_cdatasync_start",
                                                        6, 0, 20, 0, 0, false,
                                                        false, false, true, false, false,
                                                        false, null, null, null);
                    meta[s] = operationColumn;
                    operationIndex = s;
                    translate[operationIndex] = s;
                    meta[s + 1] = versionColumn;
                    versionIndex = s + 1;
                    translate[versionIndex] = s + 1;
                    meta[s + 2] = startDate;
                    startIndex = s + 2;
                    translate[startIndex] = s + 2;
                    metadataCache = meta;
                }

                // This case adds operation and version after end. Example: 4 wrapped columns with
                // includeDeleteInfo true and both modes off give 9 columns: 0-3 wrapped, 4 active,
                // 5 start, 6 end, 7 operation and 8 version.
                if (includeDeleteInfo != false && this.usePost == false && this.cdc == false) {
                    ColumnInfo operationColumn = new MetaInfo(s + 3, "", "", "", "",
                                                    "_cdatasync_operation", "_cdatasync_operation",
                                                    16, 0, 100, 0, 0, false,
                                                    false, false, true, false, false,
                                                    false, null, null, null);
                    ColumnInfo versionColumn = new MetaInfo(s + 4, "", "", "", "",
                                                    "_cdatasync_version", "_cdatasync_version",
                                                    16, 0, 100, 0, 0, false,
                                                    false, false, true, false, false,
                                                    false, null, null, null);
                    meta[s + 3] = operationColumn;
                    operationIndex = s + 3;
                    translate[operationIndex] = s + 3;
                    meta[s + 4] = versionColumn;
                    versionIndex = s + 4;
                    translate[versionIndex] = s + 4;
                    metadataCache = meta;
                }
            }
            return metadataCache;
        }

        /// <inheritdoc />
        public Object GetValue(int index) {
            // Uses the cached metadata type, so GetMetadata must have run first.
            return GetValue(index, metadataCache[index].GetDataType());
        }

        /// <inheritdoc />
        public Object GetValue(int index, int dataType) {

            // In post mode, active is true, start repeats the primary key column's value read with
            // the requested type, end is null, and every other index goes through translate.
            if (usePost) {
                if (index == activeIndex) {
                    return true;
                }
                else if (index == this.startIndex) {
                    return resultSet.GetValue(keyIndex, dataType);
                }
                else if (index == endIndex) {
                    return null;
                }
                else {
                    return resultSet.GetValue(translate[index], dataType);
                }
            }
            else {
                // Otherwise, active is true, start is DateTimeParts.i(), end is null, operation is
                // "I" for every row, and version is the value given to SetVersionValue.
                if (index == activeIndex) {
                    return true;
                }
                else if (index == this.startIndex) {
                    return DateTimeParts.i();
                }
                else if (index == endIndex) {
                    return null;
                }
                else if (index == operationIndex) {
                    return "I";
                }
                else if (index == versionIndex) {
                    return this.version;
                }
                else {
                    return resultSet.GetValue(translate[index], dataType);
                }
            }
        }

        /// <inheritdoc />
        public int GetColumnCount() {
            // Reports 0 until GetMetadata builds the layout.
            if (metadataCache != null) {
                return metadataCache.Length;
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

        /// <summary>
        /// Checks the match.
        /// </summary>
        /// <param name="a">a string.</param>
        /// <param name="b">a string.</param>
        /// <param name="exactMatch">compares the strings exactly.</param>
        /// <returns>match or not.</returns>
        public static bool NamesEqual(string a, string b, bool exactMatch) {
            // Exact mode compares ordinally and treats two nulls as equal. Otherwise StringUtil.TL
            // decides.
            if (exactMatch) {
                return a == null ? b == null : a.Equals(b);
            }
            else {
                return StringUtil.TL(a, b);
            }
        }

        /// <summary>
        /// Gets the key index.
        /// </summary>
        /// <param name="info">the metadata.</param>
        /// <param name="pk">the primary key name.</param>
        /// <param name="exactMatch">compares the names exactly.</param>
        /// <returns>the key index value.</returns>
        public static int FindColumnIndex(ColumnInfo[] info, string pk, bool exactMatch) {
            int i = 0;
            foreach (ColumnInfo c in info) {
                // A non-null alias is the only name checked for that column, and the column name
                // is used only when the alias is null. The first match wins, and -1 means no
                // match.
                if (c.GetColumnAlias() != null) {
                    if (NamesEqual(pk, c.GetColumnAlias(), exactMatch)) {
                        return i;
                    }
                }
                else if (NamesEqual(pk, c.GetColumnName(), exactMatch)) {
                    return i;
                }
                i++;
            }
            return -1;
        }
    }
}
