using System;

namespace DataAccess
{
	/// <summary>
	/// Date and time values of the engine; U() is the current local time.
	/// </summary>
	internal partial class DateTimeValue
	{
		public static DateTime U() { return DateTime.Now; }
	}
}
