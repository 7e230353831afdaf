/*
 * Four public switches; IsFrozen and IsShared default to false, UseCache and UseIndex to true.
 */
namespace SqlFunctions
{
	internal sealed class CacheFlags
	{
		public bool IsFrozen;

		public bool IsShared;

		public bool UseCache = true;

		public bool UseIndex = true;

		public CacheFlags()
		{
		}
	}
}
