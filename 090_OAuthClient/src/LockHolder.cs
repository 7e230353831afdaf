/*
 * Holds one static lock object, created once by the static constructor; nothing in this class uses
 * it.
 */
namespace OAuthClient
{
	internal class LockHolder
	{
		private static object syncObject;

		static LockHolder()
		{
			LockHolder.syncObject = new object();
		    return;
		}

		public LockHolder() : base()
		{
		}
	}
}
