namespace DataAccess
{
	internal sealed partial class MultiplexedChannel
	{
		/// <summary>The (owner, lock) constructor of every ChannelSession subclass (SftpFileSystem, ScpTransferClient, SshTunnelSession, TerminalChannel).</summary>
		public MultiplexedChannel(object owner, object context) : base(owner, context)
		{
		}
	}
}
