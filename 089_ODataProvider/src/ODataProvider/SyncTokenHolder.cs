/*
 * A reference-counted entry holding two plain objects created with it. CreateValue returns the
 * primary object and CreateValueAlt the secondary, both ignoring all four arguments, so every
 * caller for one key gets the same pair.
 */
using System.Data.CData.OData;
namespace ODataProvider
{
	internal sealed class SyncTokenHolder : RefCountedLock
	{
		private object secondaryToken;

		private object primaryToken;

		public SyncTokenHolder()
		{
			secondaryToken = new object();
			primaryToken = new object();
		}

		public override object CreateValue(string first, string second, string third, string fourth)
		{
			return primaryToken;
		}

		public override object CreateValueAlt(string first, string second, string third, string fourth)
		{
			return secondaryToken;
		}
	}
}
