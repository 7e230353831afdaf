/*
 * Base provider whose Configure hook does nothing unless a subclass overrides it.
 */
namespace ODataProvider
{
	internal class ProviderBase
	{
		public virtual void Configure(ODataConnection2 connection)
		{
		}
	}
}
