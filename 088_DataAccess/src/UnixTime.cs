/*
 * Converts DateTime ticks into milliseconds since the Unix epoch, using an epoch offset computed
 * once in the static constructor.
 */
namespace DataAccess
{

internal sealed class UnixTime
{

	private static long epochMillis;

	static UnixTime()
	{
System.DateTime d = new System.DateTime(1970, 1, 1);
System.DateTime a= new System.DateTime(1, 1, 1);
		epochMillis = (d - a).Ticks / 10000L;
	}

	public static long ToUnixMilliseconds(long a)
	{
		System.DateTime b = new System.DateTime(a);
		// The ticks give a DateTime of unspecified kind, which ToUniversalTime treats as local
		// time.
		b = b.ToUniversalTime();
		return b.Ticks / 10000L - epochMillis;
	}
}

}
