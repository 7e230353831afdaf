/*
 * Formats time values for output target 16. It returns the raw string when keepRawTime is set, and
 * otherwise writes milliseconds only when they are nonzero.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class TimeConverter : DateTimeConverter
	{
		public override object Convert(string value, int targetType, int scale)
		{
			if (targetType == 16)
			{
				if (keepRawTime)
				{
					return value;
				}
				object parsed = Formatter.ConvertTo(value, base.Column.GetDataType(), scale);
				string format = "HH:mm:ss";
				// For example, 08:15:30.000 gives "08:15:30" and 08:15:30.250 gives
				// "08:15:30.250".
				if (parsed is DateTimeValue && ((DateTimeValue)parsed).GetMillisecond() > 0 || parsed is TimeValue && ((TimeValue)parsed).GetMilliseconds() > 0)
				{
					format = "HH:mm:ss.fff";
				}
				return ValueFormatter.FormatWithPattern(parsed, format);
			}
			return base.Convert(value, targetType, scale);
		}
	}
}
