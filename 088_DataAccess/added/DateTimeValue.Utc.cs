using System;

namespace DataAccess
{
	internal partial class DateTimeValue
	{
		/// <summary>The current time in UTC (the current-date formatter of dao230b.cs always takes it so).</summary>
		public static DateTimeValue UtcNow() { return new DateTimeValue(DateTime.UtcNow); }

		/// <summary>The month, 1 to 12 (f).</summary>
		public int GetMonth() { return f(); }
	}
}
