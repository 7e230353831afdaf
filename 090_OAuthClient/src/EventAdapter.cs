/*
 * Hooks this adapter into a request processor by passing itself to l on attach and null on detach.
 */
namespace OAuthClient
{

	internal class EventAdapter : ProtocolHandler, IDataCommands
	{
		protected internal override void Attach(HttpRequestProcessor paramProcessor)
		{
			paramProcessor.l(this);
		}


		protected internal override void Detach(HttpRequestProcessor paramProcessor)
		{
			paramProcessor.l(null);
		}
	}

}
