/*
 * Holds one private static object created once when the class loads.
 */
namespace ODataProvider
{
	internal class SyncLockHolder
	{
		private static object syncRoot = new object();
	}
}
