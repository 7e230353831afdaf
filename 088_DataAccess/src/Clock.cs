/*
 * Gives the current UTC time as whole milliseconds since the Unix epoch and forwards array copies
 * to Array.Copy.
 */
namespace DataAccess
{

internal sealed partial class Clock
{

	internal static long UnixTimeMillis()
	{
		return (System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
	}

	internal static void CopyArray(System.Array a, int b, System.Array d, int e, int f)
	{
		System.Array.Copy(a, b, d, e, f);
	}
}

}
