using System;


namespace SqlFunctions
{
	/// <summary>
	/// Caches fixed-offset time zones by their offset.
	/// </summary>
	internal sealed class TimeZoneCache
	{
		public System.TimeZoneInfo GetTimeZone(int offset) 
		{
			// This only needs to be synchronized on puts.
			System.TimeZoneInfo b = (System.TimeZoneInfo) cache.Get(offset);
			if (b != null)
				return b;
			lock (cache) {
				// If someone else beat us here, don't bother.
				b = (System.TimeZoneInfo) cache.Get(offset);
				if (b != null)
					return b;
				int hhmm = offset;
				// offset is hhmm: 530 gives 5*3600 + 30*60 = 19800 seconds, and -130 gives -5400.
				int seconds = hhmm / 100 * 3600 + hhmm % 100 * 60;
				// The name carries the raw hhmm value, for example "UTC 530".
				String name = "UTC " + hhmm;
				b = System.TimeZoneInfo.CreateCustomTimeZone(name, System.TimeSpan.FromSeconds(seconds), name, name);
				cache.Put(offset, b);
			}
			return b;
		}

		public TimeZoneCache() 
		{
            cache = new TypedHashtable<int, System.TimeZoneInfo>();
        }

        // UTC time zones.
		private TypedHashtable<int, System.TimeZoneInfo> cache;
	}
}
