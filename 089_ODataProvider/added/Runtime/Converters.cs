// Value conversion of the OData driver: ValueConverter2 reads a value
// as a given type (falling back to the default given when it cannot), the casts of the cache
// (IValueConverter2) turn a value into what the cache database takes, under the cache options,
// and ConverterEngine.CultureFormatter writes values as text in a culture.
using System;
using System.Globalization;

namespace ODataProvider {
    internal partial class ValueConverter2 {
        private static T Read<T>(object value, T defaultValue, Func<object, T> convert) {
            if (value == null || value is DBNull) return defaultValue;
            if (value is T) return (T)value;
            try {
                return convert(value is string ? ((string)value).Trim() : value);
            } catch (FormatException) {
                return defaultValue;
            } catch (InvalidCastException) {
                return defaultValue;
            } catch (OverflowException) {
                return defaultValue;
            }
        }

        public string GetValueAsString(object value, string defaultValue) {
            if (value == null || value is DBNull) return defaultValue;
            if (value is DateTimeParts) return value.ToString();
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int GetValueAsInt(object value, int defaultValue) { return Read(value, defaultValue, v => Convert.ToInt32(v, CultureInfo.InvariantCulture)); }
        public long GetValueAsLong(object value, long defaultValue) { return Read(value, defaultValue, v => Convert.ToInt64(v, CultureInfo.InvariantCulture)); }
        public short GetValueAsShort(object value, short defaultValue) { return Read(value, defaultValue, v => Convert.ToInt16(v, CultureInfo.InvariantCulture)); }
        public byte GetValueAsByte(object value, byte defaultValue) { return Read(value, defaultValue, v => Convert.ToByte(v, CultureInfo.InvariantCulture)); }
        public double GetValueAsDouble(object value, double defaultValue) { return Read(value, defaultValue, v => Convert.ToDouble(v, CultureInfo.InvariantCulture)); }
        public float GetValueAsFloat(object value, float defaultValue) { return Read(value, defaultValue, v => Convert.ToSingle(v, CultureInfo.InvariantCulture)); }
        public decimal GetValueAsDecimal(object value, decimal defaultValue) { return Read(value, defaultValue, v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)); }
        public object GetValueAsObject(object value, object defaultValue) { return value == null || value is DBNull ? defaultValue : value; }
        /// <summary>The value as one of ColumnInfo's data types (decimals rounded to scale); the format is not read.</summary>
        public object GetValueAsObject(object value, int dataType, int scale, object format) {
            return value == null || value is DBNull ? null : (engine ?? ConverterEngine.CultureFormatter).Convert(GetValueAsString(value, null), dataType, scale);
        }

        public bool GetValueAsBoolean(object value, bool defaultValue) {
            if (value is string) return StringUtil.Tx((string)value, defaultValue);
            return Read(value, defaultValue, v => Convert.ToBoolean(v, CultureInfo.InvariantCulture));
        }

        /// <summary>The value as a date and time: a DateTimeParts, a DateTime or a text that reads as one.</summary>
        public DateTimeParts GetValueAsMIRORELDateTime(object value, DateTimeParts defaultValue) {
            if (value is DateTimeParts) return (DateTimeParts)value;
            if (value is DateTime) return new DateTimeParts((DateTime)value);
            if (value is DateTimeOffset) return new DateTimeParts(((DateTimeOffset)value).DateTime);
            DateTime t;
            if (value is string && DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return new DateTimeParts(t);
            return defaultValue;
        }
    }

    /// <summary>A cast of a value for the cache database.</summary>
    internal interface IValueConverter2 {
        object Convert(object value, CacheOptions options);

        object re(object value, CacheOptions options) { return Convert(value, options); }
    }

    /// <summary>The options that the casts of the cache read.</summary>
    internal partial class CacheOptions {
        /// <summary>The pattern of dates written as text, and the culture they are written in.</summary>
        public string DateFormat;
        public CultureInfo DateCulture = CultureInfo.InvariantCulture;

        /// <summary>The culture of numbers written as text.</summary>
        public string CultureName = "";

        /// <summary>The pattern of timestamps written as text (empty: ISO 8601), and whether they are written in UTC.</summary>
        public string aqk;
        public bool aqm;
    }

    /// <summary>Writes values as text in a culture.</summary>
    internal partial class ConverterEngine {
        public static readonly ConverterEngine CultureFormatter = new ConverterEngine();

        private CultureInfo culture = CultureInfo.InvariantCulture;

        public void SetCulture(CultureInfo culture) { this.culture = culture ?? CultureInfo.InvariantCulture; }

        public string Format(object value) {
            string text;
            if (FormatSetting(value, out text)) return text;
            if (value is IFormattable) return ((IFormattable)value).ToString(null, culture);
            return System.Convert.ToString(value, culture);
        }

        /// <summary>A value as text: bytes as hexadecimal, any other value as Format gives it (087's FormatObject; UpdateCommand, InsertCommand and the date functions pass any value).</summary>
        public string NG(object value) { return value is byte[] bytes ? System.Convert.ToHexString(bytes) : Format(value); }

        /// <summary>Text read back as a value of one of ColumnInfo's data types (decimals rounded to scale when it is given).</summary>
        public object Convert(string text, int dataType, int scale) {
            if (text == null) return null;
            object parsed;
            if (ParseSetting(text, dataType, scale, out parsed)) return parsed;
            return ConvertPlain(text, dataType, scale);
        }

        private object ConvertPlain(string text, int dataType, int scale) {
            switch (dataType) {
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BOOLEAN: return bool.Parse(text);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TINYINT: return byte.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_SMALLINT: return short.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER: return int.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BIGINT: return long.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_FLOAT: return float.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DOUBLE: return double.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DECIMAL:
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_NUMERIC:
                    decimal d = decimal.Parse(text, NumberStyles.Float, culture);
                    return scale > 0 ? Math.Round(d, scale) : d;
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DATE:
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP: return DateTime.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIME: return TimeSpan.Parse(text, culture);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_UUID: return Guid.Parse(text);
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BINARY: return System.Convert.FromBase64String(text);
                default: return text;
            }
        }
    }
}

namespace ODataProvider {
    /// <summary>A function argument bound at prepare time: its column description, or its value when it is known then.</summary>
    internal sealed class FunctionBinding : EvdeFen.Sql.IFunctionArg {
        private readonly EvdeFen.Sql.ColumnInfo dynamicBinding;
        private readonly EvdeFen.Sql.SqlValue staticBinding;

        public FunctionBinding(EvdeFen.Sql.ColumnInfo dynamicBinding, EvdeFen.Sql.SqlValue staticBinding) {
            this.dynamicBinding = dynamicBinding;
            this.staticBinding = staticBinding;
        }

        public EvdeFen.Sql.ColumnInfo GetDynamicBinding() { return dynamicBinding; }

        public EvdeFen.Sql.SqlValue GetStaticBinding() { return staticBinding; }
    }

    internal static partial class SqlUtilities {
        public static EvdeFen.Sql.SqlValue GetSqlValueFromObject(object value) { return EvdeFen.Sql.SqlValue.FromObject(value); }

        /// <summary>The value a SQL value holds (null for a SQL NULL).</summary>
        public static object GetObjectFromSqlValue(EvdeFen.Sql.SqlValue value) {
            return value == null || value.IsNull() ? null : value.GetValue();
        }

        /// <summary>Adds to found the elements of source that comparer matches (CompareTo gives 0).</summary>
        public static void FetchElement<T>(EvdeFen.Sql.SqlCollection<T> source, EvdeFen.Sql.SqlCollection<T> found, EvdeFen.Sql.ISqlElementComparable<T> comparer) where T : EvdeFen.Sql.ISqlElement {
            if (source == null) return;
            foreach (T element in source) {
                if (comparer.CompareTo(element) == 0) found.Add(element);
            }
        }

        /// <summary>Whether a statement's table name stands for no table (a SELECT without FROM).</summary>
        public static bool IsNoTable(string tableName) { return string.IsNullOrEmpty(tableName); }

        /// <summary>Whether a select column is a constant: a constant column, or one whose expression evaluates without rows.</summary>
        public static bool IsConstantColumn(EvdeFen.Sql.SqlColumn column) {
            if (column is EvdeFen.Sql.SqlConstantColumn) return true;
            EvdeFen.Sql.SqlExpression e = column.GetExpr();
            return e != null && e.IsEvaluatable();
        }
    }
}
