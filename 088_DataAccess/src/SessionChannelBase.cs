namespace DataAccess
{
	internal partial class SessionChannelBase
	{
		// the session the channel is open on: Open sets it, the reset clears it, the channels report through it
		protected internal MultiplexedChannel gyp;
	}
}
