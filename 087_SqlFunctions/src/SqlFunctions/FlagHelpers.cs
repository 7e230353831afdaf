/*
 * Static bit tests on an integer flags value; each returns true when its single bit, 2, 4, 8 or
 * 16, is set.
 */
using System.Resources;

namespace SqlFunctions
{
	internal class FlagHelpers
	{
		public static bool HasOption2(int flags)
		{
			return (flags & 2) > 0;
		}

		public static bool HasOption8(int flags)
		{
			return (flags & 8) > 0;
		}

		public static bool HasOption4(int flags)
		{
			return (flags & 4) > 0;
		}

		public static bool HasOption16(int flags)
		{
			return (flags & 16) > 0;
		}

		public FlagHelpers()
		{
		}
	}

}
