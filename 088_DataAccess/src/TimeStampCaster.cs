/*
 * Follows the same flow as the date caster but with the default pattern
 * "yyyy-MM-dd'T'HH:mm:ss.fffzzz". Null becomes DBNull.Value, a non-empty ibinput.arz replaces the
 * pattern, DateTime and DateTimeValue are formatted through DateTimeValue.V, and any other type
 * raises ProviderException.
 */
using System;
namespace DataAccess {
	internal sealed class TimeStampCaster : IValueMapper {
		public object MapValue(object value, ConnectionSettings ibinput) {
			if (value == null) {
				return DBNull.Value;
			} else {
				string timestampFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
				if (!StringUtil.IsNullOrEmpty(ibinput.arz)) {
					timestampFormat = ibinput.arz;
				}
				
				
				if (value is DateTime) {
						DateTimeValue sdt = new DateTimeValue(((DateTime)value).Ticks);
					return sdt.V(timestampFormat, ibinput.asa);
				} else if (value is DateTimeValue) {
					return ((DateTimeValue)value).V(timestampFormat, ibinput.asa);
				}
				
				throw new ProviderException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
			}
		}
	}
}
