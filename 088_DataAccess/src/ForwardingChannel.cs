using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	/// <summary>
	/// Acts as an intermediate between an SSH client and channel used for a
	/// reverse tunnel. It is essentially the carrier of any data that is being sent
	/// both to and from the client.
	/// </summary>
	internal sealed class ForwardingChannel : BufferedChannel
	{
		private SshChannel channel;
		private SshTunnelSession session;

		/// <summary>Initializes a new instance of the ForwardingChannel class.</summary>
		public ForwardingChannel(object owner, object lockObject, SshChannel channel, SshTunnelSession session) : base(owner, lockObject)
		{
			Attach(channel, session);
			rc(0);
		}

		public void Attach(SshChannel channel, SshTunnelSession session)
		{
			this.channel = channel;
			this.session = session;
		}

		/// <summary>Gets the channel associated with this reverse tunnel channel.</summary>
		/// <returns>Channel associated with this object.</returns>
		public SshChannel GetChannel()
		{
			return channel;
		}

		/// <summary>
		/// True only while key exchange is complete and no rekey is running. This hides the base
		/// IsClosed, so the same name means different things depending on the static type.
		/// </summary>
		protected internal bool IsClosed()
		{
			return session != null && session.IsKeyExchangeComplete() && !session.IsRekeyInProgress();
		}

		/// <summary>
		/// Turns the SSH channel on or off to match free space in the outgoing buffer. Once EOF has
		/// been sent the channel is no longer touched.
		/// </summary>
		protected internal override void OnBufferSpaceChanged(bool hasSpace)
		{
			if (channel != null && !channel.IsEofSent() && channel.IsActive() != hasSpace)
			{
				channel.SetActive(hasSpace);
			}
		}

		/// <summary>
		/// Method used to push data into the server and compensate for any flow
		/// control from the server.
		/// </summary>
		protected internal override void FlushIncoming()
		{
			// Skips this tick while the session is sending, and defers whenever the key exchange
			// state does not allow channel data.
			if (session != null && session.IsSendInProgress())
			{
				return;
			}
			if (channel != null && !channel.IsEofSent() && IsClosed())
			{
				base.FlushIncoming();
			}
		}

		protected internal override void SendData(byte[] data)
		{
			if (channel != null && !channel.IsEofSent())
			{
				try
				{
					channel.SendData(data);
				}
				catch (EdiException ex)
				{
					// On would-block, the channel's send window holds the bytes it took.
					if (ex.n() == 135)
					{
						rs(channel.GetSendWindow());
					}
					throw;
				}
			}
		}

		/// <summary>Method used to handle SSH cleanup.</summary>
		/// <param name="code">The exit code indicating the type of cleanup required.</param>
		/// <param name="message">Contains further information regarding the cleanup.</param>
		public override void NotifyDisconnected(int code, string message)
		{
			base.NotifyDisconnected(code, message);
			// Non-zero disconnect codes are forwarded to the session only once the relay is no
			// longer connected.
			if (code != 0 && !Wd())
			{
				session.NotifyError(code, message);
			}
		}
	}
}
