/*
 * Base for data type extensions that stores the connection and platform it is given and supplies
 * defaults: a fixed table of supported types unless the platform check against "odbc" succeeds, no
 * type names and no conversions. Subclasses override the virtual members to change any of these,
 * while the connection accessors are not virtual.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal abstract class DataTypeExtensionBase : IDataTypeExtension, ISupportConnection
    {
        private IDataConnection connection;
        /// <summary>
        /// Null until SetPlatform runs; GetSupportedDataTypes reads it on each call, so the
        /// returned list depends on the platform having been set first.
        /// </summary>
        private string platform;

        public void SetConnection(IDataConnection value)
        {
            connection = value;
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }

        public virtual void SetPlatform(string value)
        {
            platform = value;
        }

        public virtual DataTypeInfo[] GetSupportedDataTypes()
        {
            // When StringUtil2.ch holds for "odbc" and the platform, null is returned instead of
            // the type table.
            if (StringUtil2.ch("odbc", platform))
            {
                return null;
            }
            // A new array of fifteen entries is built on every call, so a caller may change it
            // without affecting later results. Date, datetime, time and varchar are the only
            // entries given single-quote strings, and the uuid entry carries binary rather than
            // uuid in the slot where the others repeat their own name.
            return new DataTypeInfo[]{new DataTypeInfo("tinyint", 2, 3, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "tinyint", new int?(0), new int?(0), null, new int?(10)), new DataTypeInfo("smallint", 10, 5, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "smallint", new int?(0), new int?(0), null, new int?(10)), new DataTypeInfo("int", 11, 10, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "int", new int?(0), new int?(0), null, new int?(10)), new DataTypeInfo("bigint", 12, 19, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "bigint", new int?(0), new int?(0), null, new int?(10)), new DataTypeInfo("float", 15, 7, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "float", null, null, null, new int?(2)), new DataTypeInfo("double", 8, 15, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "double", null, null, null, new int?(10)), new DataTypeInfo("numeric", 21, 38, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "numeric", new int?(0), new int?(38), null, new int?(10)), new DataTypeInfo("decimal", 7, 38, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "decimal", new int?(0), new int?(38), null, new int?(10)), new DataTypeInfo("bit", 3, 1, null, null, null, 1, new bool?(false), 2, null, new bool?(false), null, "bit", new int?(0), new int?(0), null, null), new DataTypeInfo("date", 5, 10, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "date", null, new int?(0), new int?(1), null), new DataTypeInfo("datetime", 6, 27, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "datetime", new int?(0), new int?(7), new int?(3), null), new DataTypeInfo("time", 17, 16, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "time", new int?(0), new int?(7), new int?(0), null), new DataTypeInfo("varchar", 16, 2000, "'", "'", null, 1, new bool?(false), 3, null, new bool?(false), null, "varchar", null, null, null, null), new DataTypeInfo("binary", 1, 2000, null, null, null, 1, new bool?(false), 2, null, new bool?(false), null, "binary", null, null, null, null), new DataTypeInfo("uuid", 9, 2000, null, null, null, 1, new bool?(false), 2, null, new bool?(false), null, "binary", null, null, null, null)};
        }

        /// <summary>
        /// The defaults give no type name, refuse every conversion and return null from ConvertTo;
        /// subclasses that add conversions override these.
        /// </summary>
        public virtual string GetDataTypeName(ColumnInfo column)
        {
            return null;
        }

        public virtual bool CanConvertTo(ColumnInfo column, int dataType)
        {
            return false;
        }

        public virtual object ConvertTo(object value, ColumnInfo column, int dataType)
        {
            return null;
        }

        protected DataTypeExtensionBase()
        {
        }
    }
}
