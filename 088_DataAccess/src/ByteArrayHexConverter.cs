using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Conversion implementation class that converts binary values to strings prefixed with 0x.
	/// </summary>
	internal sealed class ByteArrayHexConverter : IValueMapper
	{
		/// <summary>
		/// Conversion processing.
		/// </summary>
		/// <param name="value">Data before conversion</param>
		/// <param name="ocd">Connection setting.</param>
		/// <returns>Conversion data</returns>
		public object MapValue(object value, ConnectionSettings ocd)
		{
			if (value == null) {
				// A null source value becomes DBNull rather than null.
				return System.DBNull.Value;
			}
			object valueObj;
			if (value is byte[]) {
				try {
					// The "0x" prefix goes before the formatted bytes.
					valueObj = "0x" + CoreTypeConverter.Default.FormatForOutput(value);
				} catch (Exception e) {
					throw new ProviderException("NumberValueCast", e.Message);
				}
			} else {
				// Any value that is not a byte array is an error rather than being passed through.
				throw new ProviderException("NumberValueCast", "Could not cast the value to string with \"" + value.GetType().Name + "\".");
			}
			return valueObj;
		}
	}
}
