// ChangeCaptureAccess's value hooks, like 087's RealDbDataAccessBase, which the cache data accesses override and call the
// base of: ConvertValue (087's ConvertValue: a parameter value for the cache database; a date-time given for a time column
// (17) becomes its time of day in UTC, whole seconds; 089 holds no TimeBase, 087's other case), ReadValue (087's
// ReadDataValue: a column's value as the reader gives it; 087 parses a time column's text into its TimeBase, which 089
// does not hold, so the reader's own value stands) and the type code of a type name, a hook the subclasses name
// GetDataTypeCode, GetTypeCode, MapDataType (Oracle) or MapDataTypeCode (Vertica) (087's GetTypeCodeByName, which its column readers call, as GetColumns does here).
using System;
using System.Data;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public virtual object ConvertValue(object value, int dataType, int length) {
            if (dataType == 17 && value is DateTimeParts) {
                DateTime time = ((DateTimeParts)value).ToUniversalTime().ToDateTime();
                return new TimeSpan(time.Hour, time.Minute, time.Second);
            }
            return value;
        }

        protected internal virtual object ReadValue(IDataReader reader, int index, int dataType) {
            return reader.GetValue(index);
        }

        protected internal virtual int GetDataTypeCode(string typeName) { return GetTypeCode(typeName); }

        protected internal virtual int GetTypeCode(string typeName) { return MapDataType(typeName); }

        protected internal virtual int MapDataType(string typeName) { return MapDataTypeCode(typeName); }

        protected internal virtual int MapDataTypeCode(string typeName) { return GetDataType(typeName); }
    }
}
