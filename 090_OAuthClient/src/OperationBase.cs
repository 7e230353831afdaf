/*
 * Base operation whose Process does nothing unless a subclass overrides it.
 */
namespace OAuthClient
{
	internal class OperationBase
	{
		public virtual void Process(IConnection connection)
		{
		    return;
		}
	}
}
