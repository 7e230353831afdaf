// The conversions that the change-log readers (Log.cs, PostgresCdcBase.cs) call for a TIME and a GUID column beside the
// converter's GetValueAs* forms: K, the value as a time of day (a TimeSpan, which the engine's SqlValue writes as
// a time; a date's time of day; a text read as "hh:mm:ss[.fffffff]" or as a date and time), else the default;
// bU, the value as a Guid (a Guid, its 16 bytes or its text), null for none.
using System;
using System.Globalization;

namespace ODataProvider {
    internal partial class ValueConverter2 {
        public TimeSpan? K(object value, TimeSpan? defaultValue) {
            if (value == null || value is DBNull) return defaultValue;
            if (value is TimeSpan) return (TimeSpan)value;
            if (value is DateTime) return ((DateTime)value).TimeOfDay;
            if (value is DateTimeParts) return ((DateTimeParts)value).ToDateTime().TimeOfDay;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            TimeSpan time;
            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out time)) return time;
            DateTime date;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date.TimeOfDay;
            return defaultValue;
        }

        public Guid? bU(object value) {
            if (value == null || value is DBNull) return null;
            if (value is Guid) return (Guid)value;
            if (value is byte[]) return new Guid((byte[])value);
            return Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture).Trim());
        }
    }
}
