/*
 * Static helpers that each report whether a single bit (2, 4, 8 or 16) is set.
 */
namespace DataAccess {
	internal class FlagTests {
	  public static bool HasFlag2(int flags) {
		return (flags & 2) > 0;
	  }

	  public static bool HasFlag8(int flags) {
		return (flags & 8) > 0;
	  }

	  public static bool HasFlag4(int flags) {
		return (flags & 4) > 0;
	  }

	  public static bool HasFlag16(int flags) {
		return (flags & 16) > 0;
	  }
	}
}
