/*
 * Overrides only the target-16 case of DateTimeConverter. It returns the raw text when
 * KeepRawStrings is set, and otherwise formats with "HH:mm:ss", adding ".fff" only when
 * milliseconds are positive. A TimeValue of 10:15:30 with 250 ms gives "10:15:30.250", and with 0
 * ms gives "10:15:30".
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class TimeConverter : DateTimeConverter {
		public override Object ReadValue(String value, Int32 targetType, Int32 scale) {
			if (targetType != 16) {
				return base.ReadValue(value, targetType, scale);
			}
			else if (KeepRawStrings) {
				return value;
			}
			else {
				Object obj = Reader.x(value, Column.GetDataType(), scale);
				String str = "HH:mm:ss";
				if (obj is DateParser && ((DateParser)obj).Eq() > 0 || obj is TimeValue && ((TimeValue)obj).GetMilliseconds() > 0) {
					str = "HH:mm:ss.fff";
				}
				return Writer.Y(obj, str);
			}
		}
	}
}
