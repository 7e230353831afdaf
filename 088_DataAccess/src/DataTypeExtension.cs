/*
 * Describes the data types available on a connection and reports every conversion as unsupported.
 * The connection and platform are only stored. GetSupportedDataTypes is the one method that reads
 * stored state: it checks the platform to choose between null and a fixed type table, so
 * SetPlatform has to be called before it for the platform to count. Name lookup and conversion
 * ignore their arguments and return null or false.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
internal class DataTypeExtension : IDataTypeExtension, ISupportConnection
{
    /// <summary>
    /// connection
    /// </summary>
    private IDataConnection connection;
    /// <summary>
    /// Set only by SetPlatform, and read only by GetSupportedDataTypes.
    /// </summary>
    private string platform;

    /// <summary>
    /// The stored connection is handed back by GetConnection but is not used by any other method
    /// here.
    /// </summary>
    public void SetConnection(IDataConnection connection)
    {
        this.connection = connection;
    }

    public IDataConnection GetConnection()
    {
        return this.connection;
    }

    public virtual void SetPlatform(string platform)
    {
        this.platform = platform;
    }

    /// <summary>
    /// Obtains the list of supported data types.
    /// </summary>
    /// <returns> Array of data types, or null for odbc. </returns>
    public virtual DataTypeInfo[] GetSupportedDataTypes()
    {
        // StringUtil.Iq gets "odbc" first and the stored platform second; the platform is null if
        // SetPlatform was never called.
        if (StringUtil.Iq("odbc", this.platform))
        {
            return null;
        }
        // A new array of sixteen entries is built on each call, so a caller that changes it does
        // not affect later calls. The date, time and character entries pass a single quote as the
        // fourth and fifth arguments, while the numeric, bit and binary entries pass null there.
        // The uuid entry gives "binary" as its thirteenth argument, the slot where every other
        // entry repeats its own name.
        return new DataTypeInfo[]
        {
            new DataTypeInfo("tinyint", 2, 3, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "tinyint", new int?(0), new int?(0), default(int?), new int?(10)),
            new DataTypeInfo("smallint", 10, 5, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "smallint", new int?(0), new int?(0), default(int?), new int?(10)),
            new DataTypeInfo("int", 11, 10, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "int", new int?(0), new int?(0), default(int?), new int?(10)),
            new DataTypeInfo("bigint", 12, 19, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "bigint", new int?(0), new int?(0), default(int?), new int?(10)),
            new DataTypeInfo("float", 15, 7, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "float", default(int?), default(int?), default(int?), new int?(2)),
            new DataTypeInfo("double", 8, 15, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "double", default(int?), default(int?), default(int?), new int?(10)),
            new DataTypeInfo("numeric", 21, 38, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "numeric", new int?(0), new int?(38), default(int?), new int?(10)),
            new DataTypeInfo("decimal", 7, 38, null, null, null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), "decimal", new int?(0), new int?(38), default(int?), new int?(10)),
            new DataTypeInfo("bit", 3, 1, null, null, null, 1, new bool?(false), 2, default(bool?), new bool?(false), default(bool?), "bit", new int?(0), new int?(0), default(int?), default(int?)),
            new DataTypeInfo("date", 5, 10, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "date", default(int?), new int?(0), new int?(1), default(int?)),
            new DataTypeInfo("datetime", 6, 27, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "datetime", new int?(0), new int?(7), new int?(3), default(int?)),
            new DataTypeInfo("time", 17, 16, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "time", new int?(0), new int?(7), new int?(0), default(int?)),
            new DataTypeInfo("varchar", 16, 2000, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "varchar", default(int?), default(int?), default(int?), default(int?)),
            new DataTypeInfo("char", 23, 2000, "'", "'", null, 1, new bool?(false), 3, default(bool?), new bool?(false), default(bool?), "char", default(int?), default(int?), default(int?), default(int?)),
            new DataTypeInfo("binary", 1, 2000, null, null, null, 1, new bool?(false), 2, default(bool?), new bool?(false), default(bool?), "binary", default(int?), default(int?), default(int?), default(int?)),
            new DataTypeInfo("uuid", 9, 2000, null, null, null, 1, new bool?(false), 2, default(bool?), new bool?(false), default(bool?), "binary", default(int?), default(int?), default(int?), default(int?))
        };
    }

    /// <summary>
    /// Obtains the name of the data type. </summary>
    /// <returns> Nothing is returned. </returns>
    public virtual string GetDataTypeName(ColumnInfo column)
    {
        // The column argument is never read, so every column, including null, yields null.
        return null;
    }

    /// <summary>
    /// Checks whether the data type can do the specified conversion. </summary>
    /// <returns> Always false. </returns>
    public virtual bool CanConvertTo(ColumnInfo column, int targetType)
    {
        // Neither argument is read, so no conversion is reported as possible for any column or
        // target type.
        return false;
    }

    /// <summary>
    /// Converts the data value to the specified type information.
    /// </summary>
    /// <returns> Nothing is returned. </returns>
    public virtual object ConvertTo(object value, ColumnInfo column, int targetType)
    {
        // In line with CanConvertTo, the incoming value is dropped and null comes back for every
        // input; the original value is never passed through.
        return null;
    }
}
}
