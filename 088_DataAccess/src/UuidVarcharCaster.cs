using System;
using System.Data.Common;
using System.Globalization;
using System.Resources;
using EvdeFen.Sql;
namespace DataAccess
{
	internal sealed class UuidVarcharCaster : IValueMapper
	{
		/* 
		 * Formats value for output with the culture of the settings
		 * and converts it to upper case.
		 * 
		 * Returns System.DBNull.Value if value is null.
		 */
		public Object MapValue(Object value, ConnectionSettings settings)
		{
			if (value == null)
				return DBNull.Value;
			try
			{
				lock (CoreTypeConverter.Default)
				{
					CoreTypeConverter.Default.SetCulture(new CultureInfo(settings.T));
					// Upper-casing is applied after culture formatting, so the output is the formatted
					// text in upper case.
					return CoreTypeConverter.Default.FormatForOutput(value).ToUpper();
				}
			}
			catch (Exception e)
			{
				// Failures are rethrown under the cast name used for this mapper, keeping only the
				// message.
				throw new ProviderException("UUID2VarcharCast", e.Message);
			}
		}
	}
}
