// CacheResultSet, the one-row result of a CACHE statement (QueryNormalization: the last record's time, the affected rows,
// the last key, the error code and message), whose readable twin is 087's ValueResultSet, which 087's
// CacheStatementExecutor makes at the same place: rows of values under given columns, walked by Next and Previous; B
// sets the rows affected, d readies the columns' converters (087's Release: BuildConverters); a value is given as it
// stands, or converted to an asked type (decimals and floats at the column's scale), a conversion failure naming the
// column and both types (and the value, unless HideCustomerDataInExceptions), or a null for a type IgnoreTypeErrors lists.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class CacheResultSet : BatchResultSetBase {
        private ItemList<ObjectList> rows;
        private int rowIndex = -1;
        private int rowsAffected = -1;

        public CacheResultSet(IDataConnection2 context, ColumnInfo[] metadata, ItemList<ObjectList> data) : base(context, null) {
            K = metadata;
            rows = data;
        }

        public void d() { N(); }

        public void B(int affected) { rowsAffected = affected; }

        public override bool Previous() {
            if (rowIndex == 0) return false;
            --rowIndex;
            return true;
        }

        public override bool Next() {
            if (rows == null || rowIndex == rows.Count - 1) return false;
            ++rowIndex;
            return true;
        }

        public override bool Absolute(int position) {
            return position >= 0 && position < rowIndex;
        }

        public override void Close() {
            if (!U) {
                rowIndex = -1;
                rows = null;
                base.Close();
            }
        }

        public override object GetValue(int column) { return ConvertValue(column, -99, -1); }

        public override object GetValue(int column, int dataType) { return ConvertValue(column, dataType, -1); }

        public override int GetColumnCount() { return rows == null ? 0 : rows[rowIndex].Count; }

        public override int GetRowsAffected() { return rowsAffected; }

        public override void AddNextPageWatcher(INextPageWatcher watcher) { }

        public override int GetRow() { return rowIndex; }

        public override int GetRowCount() { return rows == null ? 0 : rows.Count; }

        private object ConvertValue(int column, int dataType, int scale) {
            if (rows == null) return null;
            object value = rows[rowIndex][column];
            if (value == null) return null;
            ColumnInfo info = K[column];
            if (dataType == -99 || dataType == info.GetDataType()) return value;
            if ((dataType == 7 || dataType == 8 || dataType == 15) && scale == -1) scale = info.GetScale();
            try {
                return p[column].JG(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), dataType, scale);
            } catch (Exception ex) {
                string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                string message = jek ? "Error obtaining value for column '" + info.GetColumnName() + "'. "
                    : "Error obtaining value '" + text + "' for column '" + info.GetColumnName() + "'. ";
                message += "Failed to convert  to datatype: '" + SqlTypeTable.CodeToTypeName(dataType) + "'. The original datatype of the column is: '" + SqlTypeTable.CodeToTypeName(info.GetDataType()) + "'.";
                if (!jek) message += " Original Exception: " + StringUtil.CJ(ex);
                // A type the connection lists in IgnoreTypeErrors reads as null, the failure logged.
                if (v(dataType)) {
                    if (A != null) A.Log(0, (ILogModule)null, message);
                    return null;
                }
                if (jek) throw new ConnectorException("CacheResultSet", message);
                throw new ConnectorException("CacheResultSet", message, ex);
            }
        }
    }
}
