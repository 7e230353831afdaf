/*
 * Partial class whose shown part declares only an empty public constructor.
 */
namespace SqlFunctions
{
	internal partial class CacheSettings
	{
		public CacheSettings()
		{
		}
	}
}
