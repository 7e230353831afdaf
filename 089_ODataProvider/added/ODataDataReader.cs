// The OData driver's public reader, in the role that ADO.NET gives it over the engine's
// result (EvdeFen.Sql.IResultSet; ODataCommand.ExecuteReader creates it): forward only, null
// values as DBNull, columns found by name ignoring case, the
// .NET type of each column from its engine data type; its schema table (the description that
// 043's connectors read with CommandBehavior.KeyInfo) from the engine's column metadata.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace System.Data.CData.OData {
    public sealed class ODataDataReader : DbDataReader {
        private IResultSet resultSet;
        private ColumnInfo[] columns;
        private readonly Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private bool onRow;
        private bool prefetched;
        private bool endOfData;

        internal ODataDataReader(IResultSet resultSet) {
            this.resultSet = resultSet;
            this.columns = resultSet.GetMetadata() ?? new ColumnInfo[0];
            for (int i = 0; i < columns.Length; i++) {
                string name = columns[i].GetColumnAlias();
                if (name != null && !ordinals.ContainsKey(name)) ordinals[name] = i;
            }
        }

        public override int FieldCount { get { return columns.Length; } }
        public override int Depth { get { return 0; } }
        public override bool IsClosed { get { return resultSet == null; } }
        public override int RecordsAffected { get { return resultSet == null ? -1 : resultSet.GetRowsAffected(); } }
        /// <summary>Whether there is a row to read; the first row is read ahead and the next Read returns it.</summary>
        public override bool HasRows {
            get {
                if (onRow || prefetched) return true;
                if (endOfData || resultSet == null) return false;
                prefetched = resultSet.Next();
                endOfData = !prefetched;
                return prefetched;
            }
        }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read() {
            if (resultSet == null) throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
            if (prefetched) {
                prefetched = false;
                onRow = true;
                return true;
            }
            if (endOfData) return false;
            onRow = resultSet.Next();
            endOfData = !onRow;
            return onRow;
        }

        public override bool NextResult() { return false; }

        public override void Close() {
            if (resultSet == null) return;
            try {
                resultSet.Close();
            } finally {
                resultSet = null;
                onRow = false;
            }
        }

        public override string GetName(int ordinal) { return columns[ordinal].GetColumnAlias(); }

        public override int GetOrdinal(string name) {
            int ordinal;
            if (name != null && ordinals.TryGetValue(name, out ordinal)) return ordinal;
            throw new IndexOutOfRangeException("The column [" + name + "] does not exist.");
        }

        public override object GetValue(int ordinal) {
            if (!onRow) throw new InvalidOperationException("Invalid attempt to read when no data is present.");
            return resultSet.GetValue(ordinal) ?? DBNull.Value;
        }

        public override int GetValues(object[] values) {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }

        public override Type GetFieldType(int ordinal) {
            switch (columns[ordinal].GetDataType()) {
                case ColumnInfo.DATA_TYPE_BINARY: return typeof(byte[]);
                case ColumnInfo.DATA_TYPE_TINYINT: return typeof(byte);
                case ColumnInfo.DATA_TYPE_BOOLEAN: return typeof(bool);
                case ColumnInfo.DATA_TYPE_DATE:
                case ColumnInfo.DATA_TYPE_TIMESTAMP: return typeof(DateTime);
                case ColumnInfo.DATA_TYPE_DECIMAL:
                case ColumnInfo.DATA_TYPE_NUMERIC: return typeof(decimal);
                case ColumnInfo.DATA_TYPE_DOUBLE: return typeof(double);
                case ColumnInfo.DATA_TYPE_UUID: return typeof(Guid);
                case ColumnInfo.DATA_TYPE_SMALLINT: return typeof(short);
                case ColumnInfo.DATA_TYPE_INTEGER: return typeof(int);
                case ColumnInfo.DATA_TYPE_BIGINT: return typeof(long);
                case ColumnInfo.DATA_TYPE_FLOAT: return typeof(float);
                case ColumnInfo.DATA_TYPE_TIME: return typeof(TimeSpan);
                case ColumnInfo.DATA_TYPE_VARCHAR: return typeof(string);
                default: return typeof(object);
            }
        }

        public override string GetDataTypeName(int ordinal) { return GetFieldType(ordinal).Name; }

        /// <summary>
        /// The columns' description as ADO.NET gives it (SchemaTableColumn's names): name, ordinal,
        /// size, precision, scale, .NET type, nullability, key, read-only, auto-increment and the
        /// table and column they come from.
        /// </summary>
        public override DataTable GetSchemaTable() {
            DataTable table = new DataTable("SchemaTable");
            table.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
            table.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
            table.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
            table.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(int));
            table.Columns.Add(SchemaTableColumn.NumericScale, typeof(int));
            table.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
            table.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
            table.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
            table.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
            table.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
            table.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
            table.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
            table.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
            for (int i = 0; i < columns.Length; i++) {
                ColumnInfo column = columns[i];
                DataRow row = table.NewRow();
                row[SchemaTableColumn.ColumnName] = GetName(i);
                row[SchemaTableColumn.ColumnOrdinal] = i;
                row[SchemaTableColumn.ColumnSize] = column.GetColumnSize();
                row[SchemaTableColumn.NumericPrecision] = column.GetPrecision();
                row[SchemaTableColumn.NumericScale] = column.GetScale();
                row[SchemaTableColumn.DataType] = GetFieldType(i);
                row[SchemaTableColumn.AllowDBNull] = column.GetIsNullable();
                row[SchemaTableColumn.IsKey] = column.GetIsKey();
                row[SchemaTableOptionalColumn.IsReadOnly] = column.GetIsReadonly();
                row[SchemaTableOptionalColumn.IsAutoIncrement] = column.GetIsAutoIncrement();
                row[SchemaTableColumn.BaseSchemaName] = (object)column.GetSchemaName() ?? DBNull.Value;
                row[SchemaTableColumn.BaseTableName] = (object)column.GetTableName() ?? DBNull.Value;
                row[SchemaTableColumn.BaseColumnName] = (object)column.GetColumnName() ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }

        private T Get<T>(int ordinal) {
            object value = GetValue(ordinal);
            if (value is T) return (T)value;
            if (typeof(T) == typeof(Guid)) return (T)(object)new Guid(value.ToString());
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public override bool GetBoolean(int ordinal) { return Get<bool>(ordinal); }
        public override byte GetByte(int ordinal) { return Get<byte>(ordinal); }
        public override char GetChar(int ordinal) { return Get<char>(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return Get<DateTime>(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Get<decimal>(ordinal); }
        public override double GetDouble(int ordinal) { return Get<double>(ordinal); }
        public override float GetFloat(int ordinal) { return Get<float>(ordinal); }
        public override Guid GetGuid(int ordinal) { return Get<Guid>(ordinal); }
        public override short GetInt16(int ordinal) { return Get<short>(ordinal); }
        public override int GetInt32(int ordinal) { return Get<int>(ordinal); }
        public override long GetInt64(int ordinal) { return Get<long>(ordinal); }
        public override string GetString(int ordinal) { return Get<string>(ordinal); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
            byte[] data = Get<byte[]>(ordinal);
            if (buffer == null) return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
            string data = GetString(ordinal);
            if (buffer == null) return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    }
}
