using System;
using System.Data.Common;
using System.Globalization;
using System.Resources;
using EvdeFen.Sql;
namespace DataAccess
{
	internal sealed class NumberValueCaster : IValueMapper
	{
		/* 
		 * Formats value for output with the culture of the settings.
		 * 
		 * Returns System.DBNull.Value if value is null.
		 */
		public Object MapValue(Object value, ConnectionSettings settings)
		{
			if (value == null)
				return DBNull.Value;
			try
			{
				// The converter is a shared default instance, so the culture is set on every call
				// and the formatting that follows depends on it; both run under one lock.
				lock (CoreTypeConverter.Default)
				{
					CoreTypeConverter.Default.SetCulture(new CultureInfo(settings.T));
					return CoreTypeConverter.Default.FormatForOutput(value);
				}
			}
			catch (Exception e)
			{
				// Any failure in culture lookup or formatting surfaces as a ProviderException
				// tagged with this cast name, with only the original message kept.
				throw new ProviderException("NumberValueCast", e.Message);
			}
		}
	}
}
