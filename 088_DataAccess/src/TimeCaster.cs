/*
 * Turns a time value into the form produced by DateTimeValue.V, using ibinput.arz as the pattern
 * when it is non-empty and "HH:mm:ss.fff" otherwise. Null becomes DBNull.Value.
 */
using System;
namespace DataAccess {
	internal sealed class TimeCaster : IValueMapper {
		
		public object MapValue(object value, ConnectionSettings ibinput) {
			if (value == null) {
				return DBNull.Value;
			} else {
				string timestampFormat = "HH:mm:ss.fff";
				if (!StringUtil.IsNullOrEmpty(ibinput.arz)) {
					timestampFormat = ibinput.arz;
				}
				
				// A TimeSpan's ticks become a DateTimeValue, a TimeValue uses its own ToString and
				// ignores the pattern, and any other type raises ProviderException.
				if (value is TimeSpan) {
						DateTimeValue sdt = new DateTimeValue(((TimeSpan)value).Ticks);
					return sdt.V(timestampFormat, ibinput.asa);
				} else if (value is DateTimeValue) {
					return ((DateTimeValue)value).V(timestampFormat, ibinput.asa);
				} else if (value is TimeValue) {
					return ((TimeValue)value).ToString();
				}
				
				throw new ProviderException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
			}
		}
	}
}
