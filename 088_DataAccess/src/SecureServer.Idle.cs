namespace DataAccess
{
	internal partial class SecureServer
	{
		// The server's idle check each timer cycle (FtpServer disconnects the sessions idle longer than its IdleTimeout,
		// then calls the base): the base has no server-wide limit, as each connection's own idle timeout is checked by
		// CheckReceiveTimeouts.
		public virtual void DisconnectIdle() { }

		// The timer cycle's tick runs the idle check.
		internal override void OnIdleTick(int elapsed)
		{
			base.OnIdleTick(elapsed);
			DisconnectIdle();
		}
	}
}
