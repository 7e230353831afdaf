/*
 * Holds eight 16-bit date and time parts, 16 bytes with no padding. wDayOfWeek sits between wMonth
 * and wDay.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SYSTEMTIME
	{
		public short wYear;

		public short wMonth;

		public short wDayOfWeek;

		public short wDay;

		public short wHour;

		public short wMinute;

		public short wSecond;

		public short wMilliseconds;
	}
}
