using EvdeFen.Sql;

namespace System.Data.CData.REST
{
	/// <summary>RESTCommand's call on the engine's QueryParameter (087's file, which holds one date-time format).</summary>
	internal static class QueryParameterFormats
	{
		/// <summary>
		/// The format in which the parameter's date value is written, from the connection's source formats by the
		/// parameter's type: a date (5) its date format, a time (17) its time format, anything else its date-time
		/// format; no formats leave the parameter's default.
		/// </summary>
		internal static void SetSourceDateTimeFormats(this QueryParameter parameter, SourceDataTimeFormats formats)
		{
			if (formats == null)
			{
				return;
			}
			string format = parameter.GetDataType() == (int)DbType.Date ? formats.DateFormat
				: parameter.GetDataType() == (int)DbType.Time ? formats.TimeFormat : formats.DateTimeFormat;
			if (!string.IsNullOrEmpty(format))
			{
				parameter.SetDatetimeFormat(format);
			}
		}
	}
}
