namespace DataAccess
{
	internal abstract partial class ChannelSession
	{
		// ExecChannel2's first constructor setting, where 089's RemoteCommandSession calls C(true) and 088's SCP and SFTP
		// clients M(true): the synchronous mode.
		protected internal void EnableExecMode(bool value) { M(value); }

		// ExecChannel2's second, where 089 calls ((ConnectionBase)this).N(true) and 088's SFTP client ((ConnectionBase)this).f(true): the client mode.
		protected internal void EnableConnectionOption(bool value) { f(value); }

		// The action's end (089's es() at the same places, as ScpTransferClient's PerformAction ends with us()).
		protected internal void SyncState() { us(); }

		// The end of a command call: wakes the threads waiting on the session's lock (the caller settles it).
		protected internal void FinishCall() { DictionaryUtil.PulseAll(syncRoot); }
	}

	internal static class SshChannelCalls
	{
		// Ends the input after the exec request and stdin (089's xC() at the same place): SSH_MSG_CHANNEL_EOF, message 96,
		// which SshChannel sends as SendClose.
		public static void Complete(this SshChannel channel) { channel.SendClose(); }

		// Closes the channel after the command exited (089's xt()): SSH_MSG_CHANNEL_CLOSE, message 97, which SshChannel sends
		// as SendEof.
		public static void Close(this SshChannel channel) { channel.SendEof(); }
	}
}
