/*
 * Builds one custom TimeZoneInfo per UTC offset written as [-]hhmm and reuses it. The lookup is
 * double-checked, so an entry is created only under the lock on _cache.
 */
using System;

namespace OAuthClient
{
	internal sealed class TimeZoneCache
	{
		private VariableDictionary<int, TimeZoneInfo> _cache;

		public TimeZoneCache() {
			_cache = new VariableDictionary<int, TimeZoneInfo>();
		}

		// utcOffset [-]hhmm
		public TimeZoneInfo GetTimeZone(int utcOffset) {
			TimeZoneInfo timeZone = _cache.N(utcOffset);
			if (timeZone != null)
				return timeZone;

			lock (_cache)
			{
				timeZone = _cache.N(utcOffset);
				if (timeZone == null) {
					int timeOffset = utcOffset;
					// Example: -0530 gives -5*3600 + -30*60 = -19800 s. The C# remainder gives the
					// minutes the same sign as the hours.
					int offsetSeconds = (timeOffset/100)*60*60 + timeOffset%100*60;
					string tzName = "UTC " + timeOffset;
					timeZone = TimeZoneInfo.CreateCustomTimeZone(tzName, new TimeSpan(0, 0, offsetSeconds), tzName, tzName);
					_cache.S(utcOffset, timeZone);
				}
			}

			return timeZone;
		}
	}
}
