/*
 * Pluggable type layer: set a platform, list supported types, then name, test and convert column
 * values.
 */
using System;

namespace EvdeFen.Sql
{
    public interface IDataTypeExtension
    {
        void SetPlatform(string value);
        DataTypeInfo[] GetSupportedDataTypes();
        string GetDataTypeName(ColumnInfo info);
        bool CanConvertTo(ColumnInfo info, int type);
        Object ConvertTo(Object orgValue, ColumnInfo info, int dataType);
    }
}
