/*
 * Holds a provider's name, version and location as plain strings.
 */
namespace DataAccess
{
	internal class ProviderInfo2
	{
		public string Name;

		public string Version;

		public string Location;
	}
}
