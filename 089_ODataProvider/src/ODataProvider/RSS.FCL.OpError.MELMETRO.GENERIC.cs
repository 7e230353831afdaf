/*
 * ConnectorException subtype with its category fixed to "Internal"; PagedResultProvider checks for
 * it.
 */
namespace ODataProvider
{
	internal class InternalException : ConnectorException
	{
		public InternalException(string message) : base("Internal", message)
		{
		}
	}
}
