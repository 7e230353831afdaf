namespace DataAccess
{
	/// <summary>
	/// A running feed of items that a script reads (its implementer is MirorelIteratorAdapter, over ListenerHost):
	/// ResourceHolder, the ticket of a started call, stops it by Pd when the call is cancelled, the implementer's one step without
	/// arguments and result (Stop: the feed ends without an error).
	/// </summary>
	internal partial interface IMirorelIterable
	{
		void Stop();

		void Pd() { Stop(); }
	}
}
