namespace SqlFunctions
{
	internal partial class ConnectionTypeConverter
	{
		/// <summary>A date as the connection writes datetimes (its datetime, date or time format by the value's kind).</summary>
		public string FormatDateTime(DateValue value)
		{
			return FormatObject(value);
		}
	}
}
