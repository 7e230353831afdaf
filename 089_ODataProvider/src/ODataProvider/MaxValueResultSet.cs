/*
 * Wraps a result set and, as rows are read with Next, tracks the largest value seen in one column:
 * the one whose alias or name matches connProps.W. When connProps.e is set, deleted info is not
 * requested and key names are configured in connProps.aqt, it also builds a text of the current
 * row's key values. The constructor locates the tracked column and its data type, and resolves the
 * key names to column positions. When includeDeleted is true, the tracked column is hidden:
 * metadata omits it, and GetValue and GetColumnCount shift indices past it. GetMaxValue and
 * GetKeyText expose the results after reading.
 */
using System;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// This class keeps the largest value of the tracking column and the key values of the current row.
    /// </summary>
    internal class MaxValueResultSet : IResultSet {
        private CacheOptions connProps;
        private IResultSet resultSet;
        private ColumnInfo[] metadataCache;
        private Object maxValue;
        private string[] keys;
        private int[] translate;
        private bool includeDeleted;
        private SqlStringBuilder csvKeys;
        private bool haveKeys;
        /// <summary>
        /// Stays -1 until scanDeletedIndex finds the tracked column; while it is -1, Next records
        /// no maximum.
        /// </summary>
        private int deletedColumnIndex = -1;
        /// <summary>
        /// The type used to read and compare the tracked column. It is 6 unless scanDeletedDataType
        /// changes it.
        /// </summary>
        private int deletedColumnType = 6;

        /// <summary>
        /// Creates the object.
        /// </summary>
        /// <param name="resultSet">the input result set.</param>
        /// <param name="connProps">the option.</param>
        /// <param name="bonusCheck">the deleted information will be included or not.</param>
        public MaxValueResultSet(IResultSet resultSet, CacheOptions connProps, bool bonusCheck) {
            this.resultSet = resultSet;
            this.connProps = connProps;
            this.includeDeleted = bonusCheck;
            // Key text is built only under all three conditions. Otherwise csvKeys stays null and
            // GetKeyText returns null.
            if (connProps.e && !includeDeleted &&
                connProps.aqt != null && connProps.aqt.Length > 0) {
                keys = connProps.aqt;
                translate = new int[keys.Length];
                csvKeys = new SqlStringBuilder();
                scanKeyIndex();
                haveKeys = true;
            }

            // finds the deleted column and its data type.
            scanDeletedIndex();
            // Must follow scanDeletedIndex, because the type is taken from the column that scan
            // found. When connProps.e is set, the type is 16 regardless of the column.
            scanDeletedDataType();
        }

        /// <inheritdoc />
        public bool Previous() {
            return resultSet.Previous();
        }

        /// <inheritdoc />
        public bool Next() {
            bool b = resultSet.Next();
            // Each successful row feeds its tracked value into checkBiggerRow before the caller
            // sees the row.
            if (deletedColumnIndex > -1 & b) {
                Object temp = resultSet.GetValue(deletedColumnIndex, deletedColumnType);
                checkBiggerRow(temp);
            }
            if (haveKeys & b) {
                csvKeys.C(0);
                for (int i = 0; i < translate.Length; i++) {
                    // Keys are read with type 16 and separated by ",,". For example, key values 10
                    // and 20 give "10,,20".
                    csvKeys.OGI((String)resultSet.GetValue(translate[i], 16));
                    if (i < translate.Length - 1) csvKeys.OGI(",,");
                }
            }
            return b;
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
            if (metadataCache == null) {
                if (includeDeleted) {
                    ColumnInfo[] info = resultSet.GetMetadata();
                    // Example: four columns with the tracked one at index 2 give metadata made of
                    // columns 0, 1 and 3.
                    ColumnInfo[] infoNodeleted = new ColumnInfo[info.Length - 1];
                    int i = 0, ti = 0;
                    while (i < info.Length) {
                        if (i != deletedColumnIndex) {
                            infoNodeleted[ti++] = info[i];
                        }
                        i++;
                    }
                    metadataCache = infoNodeleted;
                }
                else {
                    metadataCache = resultSet.GetMetadata();
                }
            }
            return metadataCache;
        }

        /// <inheritdoc />
        public Object GetValue(int index) {
            if (includeDeleted) {
                // Indices at or past the hidden column move up by one, so in the example
                // GetValue(2) reads wrapped column 3.
                if (index >= deletedColumnIndex) {
                    index++;
                }
            }
            return resultSet.GetValue(index);
        }

        /// <inheritdoc />
        public Object GetValue(int index, int dataType) {
            if (includeDeleted) {
                if (index >= deletedColumnIndex) {
                    index++;
                }
            }

            return resultSet.GetValue(index, dataType);
        }

        /// <inheritdoc />
        public int GetColumnCount() {
            if (includeDeleted) {
                return resultSet.GetColumnCount() - 1;
            }
            return resultSet.GetColumnCount();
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
        /// Gets the largest value read from the tracking column.
        /// </summary>
        /// <returns>the largest value.</returns>
        public Object GetMaxValue() {
            return maxValue;
        }

        /// <summary>
        /// Gets the key values of the current row.
        /// </summary>
        /// <returns>the key values, or null.</returns>
        public String GetKeyText() {
            if (this.csvKeys == null) return null;
            return this.csvKeys.ToString();
        }

        /// <summary>
        /// Finds the data type of the deleted column.
        /// </summary>
        private void scanDeletedDataType() {
            if (connProps.e) {
                deletedColumnType = 16;
                return;
            }
            if (deletedColumnIndex > -1) {
                deletedColumnType = resultSet.GetMetadata()[deletedColumnIndex].GetDataType();
            }
        }

        /// <summary>
        /// Finds the deleted column position.
        /// </summary>
        private void scanDeletedIndex() {
            ColumnInfo[] info = resultSet.GetMetadata();
            for (int i = 0; i < info.Length; i++) {
                // The alias is checked first, and the name is tried only when the alias does not
                // match. The first matching column wins.
                if (info[i].GetColumnAlias() != null && StringUtil.TL(connProps.W, info[i].GetColumnAlias())) {
                    deletedColumnIndex = i;
                    return;
                }
                else if (StringUtil.TL(connProps.W, info[i].GetColumnName())) {
                    deletedColumnIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Saves the biggest row.
        /// </summary>
        /// <param name="val">the result.</param>
        private void checkBiggerRow(Object val) {
            // Null values never change the maximum, and the first non-null value is stored as it
            // is.
            if (val == null) {
                return;
            }
            // Type 5 values are turned into NumericValue, and otherwise DateTime values become
            // DateTimeParts, so the comparisons below see the converted form.
            if (deletedColumnType == 5) {
                val = NumericValue.Q(((DateTimeParts)val).WB());
            }
            else if (val is DateTime) {
                val = new DateTimeParts((DateTime)val);
            }
            if (maxValue == null) {
                maxValue = val;
            }
            else if (deletedColumnType == 6) {
                if (((DateTimeParts)val).Z((DateTimeParts)maxValue) > 0) {
                    maxValue = val;
                }
            }
            else if (deletedColumnType == 5) {
                if (((NumericValue)val).o((NumericValue)maxValue) > 0) {
                    maxValue = val;
                }
            }
            else if (deletedColumnType == 12) {
                if (((long)val) > ((long)maxValue)) {
                    maxValue = val;
                }
            }
            else if (deletedColumnType == 11) {
                if (((int)val) > ((int)maxValue)) {
                    maxValue = val;
                }
            }
            else if (deletedColumnType == 16) {
                String readVal = ((String)val);
                String oldVal = ((String)maxValue);
                // Hex text is replaced only by a hex text of the same length that compares
                // greater, so "0x0100" replaces "0x00FF". Hex texts of different lengths never
                // replace each other.
                if (readVal.StartsWith("0x") && oldVal.StartsWith("0x")) {
                    if (readVal.Length == oldVal.Length && readVal.CompareTo(oldVal) > 0) {
                        maxValue = val;
                    }
                }
                else if (readVal.StartsWith("mysql_cdc") && oldVal.StartsWith("mysql_cdc")) {
                    // Values starting with "mysql_cdc" are split by TokenSplitter.A. The second
                    // parts are compared as text, and only when they are equal are the third parts
                    // compared as integers.
                    String[] hval = TokenSplitter.A(oldVal);
                    String[] nval = TokenSplitter.A(readVal);
                    int afterCmp = nval[1].CompareTo(hval[1]);
                    if (afterCmp == 0) {
                        int oldDigit = StringUtil.Tk(hval[2], 0);
                        if (StringUtil.Tk(nval[2], 0) > oldDigit) {
                            maxValue = val;
                        }
                    }
                    else if (afterCmp > 0) {
                        maxValue = val;
                    }
                }
                else if (StringUtil.Cr(readVal) && StringUtil.Cr(oldVal)
                    && StringUtil.Td(readVal, long.MinValue) > StringUtil.Td(oldVal, long.MinValue)) {
                    maxValue = val;
                }
            }
        }

        /// <summary>
        /// Finds the column index.
        /// </summary>
        private void scanKeyIndex() {
            ColumnInfo[] keys = resultSet.GetMetadata();
            for (int i = 0; i < this.keys.Length; i++)
                for (int j = 0; j < keys.Length; j++) {
                    // A key name with no matching column leaves its entry at 0, the array's
                    // default value.
                    if (StringUtil.TL(this.keys[i], keys[j].GetColumnName())) {
                        this.translate[i] = j;
                        break;
                    }
                }
        }
    }
}
