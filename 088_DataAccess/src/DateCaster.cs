/*
 * Turns a date value into the form produced by DateTimeValue.V. It uses options.arz as the pattern
 * when that is non-empty and "yyyy-MM-dd" otherwise, and null becomes DBNull.Value.
 */
using System;
namespace DataAccess {
	/// <summary>
	/// Object Cast utility.
	/// </summary>
	internal sealed class DateCaster : IValueMapper {
		public object MapValue(object value, ConnectionSettings options) {
			if (value == null) {
				return DBNull.Value;
			} else {
				string timestampFormat = "yyyy-MM-dd";
				if (!StringUtil.IsNullOrEmpty(options.arz)) {
					timestampFormat = options.arz;
				}
				
				// A DateTime is wrapped through its Ticks, and any type other than DateTime or
				// DateTimeValue raises ProviderException.
				if (value is DateTime) {
						DateTimeValue sdt = new DateTimeValue(((DateTime)value).Ticks);
					return sdt.V(timestampFormat, options.asa);
				} else if (value is DateTimeValue) {
					return ((DateTimeValue)value).V(timestampFormat, options.asa);
				}
				
				throw new ProviderException("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
			}
		}
	}
}
