/*
 * Keeps named string tables shared statically, plus one string map per instance.
 */
namespace DataAccess
{
	internal partial class LookupCache
	{
		private static KeyValueMap<string, KeyValueMap<string, string>> sharedTables;

		private KeyValueMap<string, string> entries = new KeyValueMap<string, string>();

		/// <summary>
		/// Private, so only code inside this class can create instances.
		/// </summary>
		private LookupCache()
		{
		}
	}
}
