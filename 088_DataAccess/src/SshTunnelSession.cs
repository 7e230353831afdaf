/*
 * Runs the client side of SSH remote port forwarding. It asks the server to listen on a port,
 * accepts the forwarded-tcpip channels the server then opens, and pairs each one with a
 * ForwardingChannel connected to the recorded local target. Channel data is queued on that
 * ForwardingChannel, and each timer tick flushes every pairing and drops those that meet the
 * closing checks in ServiceForwardingChannels. Live tunnels are tracked in tables keyed by
 * forwarded port. When a session ends these are copied into the Previous tables, which
 * ReestablishTunnels replays using per-port states and retry counts.
 */
using System;
using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// Represents an SSH reverse tunnel session used by an SSH client to receive
	/// TCP/IP connections on remote hosts and tunnel them to a requested local
	/// host and port.
	/// </summary>
	internal sealed class SshTunnelSession : ChannelSession
	{
		/// <summary>
		/// Each entry is a ForwardingChannel paired by reference with one SshChannel;
		/// FindForwardingChannel searches it linearly.
		/// </summary>
		private ObjectList3 forwardingChannels = new ObjectList3();
		/// <summary>
		/// Set only when the owner is a TunnelHost. When it is null, every host callback below is
		/// skipped, so forward requests keep their initial accept value and TryReestablish never
		/// sets skip.
		/// </summary>
		private TunnelHost host;
		private string listenHost = "";

		/// <summary>Gets the host associated with this reverse tunnel connection.</summary>
		/// <returns>The host.</returns>
		public string GetListenHost()
		{
			return listenHost;
		}

		public void SetListenHost(string value)
		{
			listenHost = value;
		}
		private int listenPort;

		/// <summary>
		/// Gets the port associated with this forwarding connection. This is the port
		/// on which the reversed tunnel can be accessed from the local machine.
		/// </summary>
		/// <returns>Int containing the port.</returns>
		public int GetListenPort()
		{
			return listenPort;
		}

		public void SetListenPort(int value)
		{
			listenPort = value;
		}

		/// <summary>Holds the active port of the remote reverse bind.</summary>
		private int forwardedPort;

		/// <summary>
		/// Live tunnel tables keyed by the forwarded port, which is the server-assigned port when 0
		/// was requested, holding target host, target port and bind address. The Previous tables
		/// are copies taken in OnSessionEnded and replayed by ReestablishTunnels.
		/// </summary>
		protected internal Hashtable ForwardHosts = new Hashtable();
		protected internal Hashtable ForwardPorts = new Hashtable();
		protected internal Hashtable BindAddresses = new Hashtable();
		protected internal Hashtable PreviousForwardHosts = new Hashtable();
		protected internal Hashtable PreviousForwardPorts = new Hashtable();
		protected internal Hashtable PreviousBindAddresses = new Hashtable();
		private string localBindHost;
		/// <summary>
		/// Per-port reestablish state as set in ReestablishTunnels: 0 still to try, 1 forwarded
		/// again, 2 skipped by the host, 3 retry limit reached. RetryCounts holds the number of
		/// failed attempts for each port.
		/// </summary>
		protected internal Hashtable TunnelStates = new Hashtable();
		protected internal Hashtable RetryCounts = new Hashtable();
		/// <summary>
		/// When nonzero, a failed reestablish attempt that still has retries left also calls
		/// CloseZombieSessions for that port.
		/// </summary>
		private int zombieTrigger;
		protected internal bool ReestablishPending;
		private int connectionBufferSize = 262144;
		private int connectionTimeout = 60;
		/// <summary>
		/// Guards OnTimer so that a call made while a service pass is running skips the pass.
		/// </summary>
		private bool servicing;

		/// <summary>Initializes a new instance of the SshTunnelSession class.</summary>
		public SshTunnelSession(object owner, object lockObject) : base(owner, lockObject)
		{
			if (owner is TunnelHost)
			{
				host = (TunnelHost)owner;
			}
			ResetState();
		}

		/// <summary>
		/// Resets the live forwarding state and settings but leaves the Previous tables,
		/// TunnelStates, RetryCounts and ReestablishPending alone, so ResetSession does not cancel
		/// a pending reestablishment.
		/// </summary>
		private void ResetState()
		{
			forwardedPort = 0;
			forwardingChannels = new ObjectList3();
			listenHost = "";
			listenPort = 0;
			connectionBufferSize = 262144;
			connectionTimeout = 60;
			servicing = false;
			ForwardHosts = new Hashtable();
			ForwardPorts = new Hashtable();
			BindAddresses = new Hashtable();
			zombieTrigger = 0;
			l(1);
			base.SetKeepAliveInterval(30);
			localBindHost = "";
		}

		/// <summary>
		/// Replaces host only when the new owner is a TunnelHost; otherwise the earlier host stays.
		/// </summary>
		public override void BindHost(object owner)
		{
			if (owner is TunnelHost)
			{
				host = (TunnelHost)owner;
			}
			base.BindHost(owner);
		}

		public override void ResetSession()
		{
			base.ResetSession();
			ResetState();
		}

		/// <summary>
		/// When request.S() is true, a setting's value is returned as a string. Otherwise it is set
		/// from request.p() or request.J() and an empty string is returned. Names not matched here
		/// go to the base class.
		/// </summary>
		protected internal override string HandleChannelRequest(SettingRequest request)
		{
			// ForwardedPort can only be read here. When S() is false this test fails and the
			// request continues through the chain below.
			if (request.a("ForwardedPort") && request.S())
			{
				return forwardedPort.ToString();
			}
			if (request.a("ForwardingHost"))
			{
				if (request.S())
				{
					return GetListenHost();
				}
				SetListenHost(request.p());
			}
			else if (request.a("ForwardingPort"))
			{
				if (request.S())
				{
					return GetListenPort().ToString();
				}
				SetListenPort(request.J());
			}
			else if (request.a("ForwardingConnectionTimeout"))
			{
				if (request.S())
				{
					return connectionTimeout.ToString();
				}
				connectionTimeout = request.J();
			}
			else if (request.a("ForwardingConnectionBufferSize"))
			{
				if (request.S())
				{
					return GetConnectionBufferSize().ToString();
				}
				SetConnectionBufferSize(request.J());
			}
			else if (request.a("forwardingLocalHost"))
			{
				if (request.S())
				{
					return localBindHost ?? "";
				}
				localBindHost = request.p();
			}
			else if (request.a("zombieTrigger"))
			{
				if (request.S())
				{
					return zombieTrigger.ToString();
				}
				zombieTrigger = request.J();
			}
			else if (request.a("MaxChannelTransferRate"))
			{
				// Request.Y() names the SSH channel. When no ForwardingChannel is paired with it,
				// the request is ignored and an empty string is returned.
				string channelName = request.Y();
				ForwardingChannel connection = FindForwardingChannel(GetChannel(channelName));
				if (connection != null)
				{
					if (request.S())
					{
						return connection.Vi().ToString();
					}
					connection.WS(request.R());
				}
			}
			else
			{
				return base.HandleChannelRequest(request);
			}
			return "";
		}

		/// <summary>
		/// Sends an SSH global request (message 80: "tcpip-forward", want-reply true, bind address,
		/// port) and waits for success 81 or failure 82. A port that already has a string host in
		/// ForwardHosts is refused with error 1098 before anything is sent.
		/// </summary>
		private void RequestForwarding(string bindAddress, int port, string targetHost, int targetPort)
		{
			object existing = DictionaryUtil.Y(ForwardHosts, port);
			if (existing != null && existing is string)
			{
				throw new EdiException(1098, "The forwarding port already exists.");
			}
			// These fields take the new values before the reply arrives, so they keep them even
			// when the peer rejects the request.
			listenHost = targetHost;
			listenPort = targetPort;
			forwardedPort = port;
			PacketBuffer3 request = SshTransport.CreatePacket(80);
			request.WriteString("tcpip-forward");
			request.WriteBool(true);
			request.WriteString(bindAddress);
			request.WriteInt32(port);
			byte[] expected = {
				81,
				82
			};
			PacketBuffer3 reply = SendAndReadUntilBytes(request, expected);
			if (SshTransport.GetMessageType(reply) == 81)
			{
				// With port 0 the server chooses the port and returns it in the success reply;
				// that port becomes the key in all three tables.
				if (port == 0)
				{
					forwardedPort = reply.ReadInt32();
				}
				DictionaryUtil.h(ForwardHosts, forwardedPort, targetHost);
				DictionaryUtil.h(ForwardPorts, forwardedPort, targetPort);
				DictionaryUtil.h(BindAddresses, forwardedPort, bindAddress);
				NotifyStatus("TunnelConnected", 0, "SSH Reverse Tunnel on port " + forwardedPort + " established.", "");
				return;
			}
			throw new EdiException(1098, "Peer rejected tcpip-forward request.");
		}

		/// <summary>
		/// Handles a channel open sent by the server. Fields are read in the SSH channel-open
		/// order: type, sender channel, initial window and maximum packet size, then the fields
		/// specific to forwarded-tcpip.
		/// </summary>
		protected internal override void OpenForwardedChannel(PacketBuffer3 packet)
		{
			string channelType = packet.ReadString();
			int senderChannel = packet.ReadInt32();
			long initialWindow = packet.ReadInt32();
			int maxPacketSize = packet.ReadInt32();
			ForwardedChannel channel = null;
			try
			{
				channel = (ForwardedChannel)CreateChannel(channelType);
			}
			catch (EdiException ex)
			{
				NotifyError(ex.n(), ex.q());
			}
			try
			{
				// accept[0] starts false when CreateChannel failed above, so the open is refused
				// below.
				bool[] accept = {
					channel != null
				};
				if (channel != null && StringUtil2.Gd(channelType, "forwarded-tcpip"))
				{
					string connectedAddress = packet.ReadString();
					int connectedPort = packet.ReadInt32();
					string originatorAddress = packet.ReadString();
					int originatorPort = packet.ReadInt32();
					channel.SetConnectedAddress(connectedAddress);
					channel.SetConnectedPort(connectedPort);
					channel.SetOriginatorAddress(originatorAddress);
					channel.DecreaseWindowSize(originatorPort);
					// The connected port is looked up in ForwardHosts to give the channel its
					// local target. Without a match the bound host stays empty and ActivateChannel
					// creates no ForwardingChannel.
					object target = DictionaryUtil.Y(ForwardHosts, connectedPort);
					if (target != null && target.ToString().Length > 0)
					{
						channel.SetBoundHost(target.ToString());
						channel.Consume((int)DictionaryUtil.Y(ForwardPorts, connectedPort));
					}
					// The host may set accept[0] to false to refuse the channel.
					NotifyForwardRequest(channel.GetChannelName(), channelType, connectedAddress, connectedPort, originatorAddress, originatorPort, accept);
				}
				if (accept[0])
				{
					channel.SetChannelInfo(senderChannel, initialWindow, maxPacketSize);
					packet = SshTransport.CreatePacket(91);
					packet.WriteInt32(channel.GetChannelNumber());
					packet.WriteInt32(channel.GetLocalId());
					packet.WriteInt32(channel.GetRemoteWindow());
					packet.WriteInt32(channel.GetRemotePacketSize());
					// Activation runs before the confirmation (91) is sent, so the local
					// connection is attempted first.
					ActivateChannel(channel);
				}
				else
				{
					// Open failure message 92, addressed to the server's sender channel, carrying
					// reason code 2, a description and an empty language tag.
					packet = SshTransport.CreatePacket(92);
					packet.WriteInt32(senderChannel);
					packet.WriteInt32(2);
					packet.WriteString("Connection denied by software.");
					packet.WriteString("");
					if (channel != null)
					{
						CloseChannel(channel);
					}
				}
				SendPacket(packet);
			}
			catch (EdiException ex)
			{
				// Any error while replying closes the new channel before the exception is
				// rethrown.
				CloseChannel(channel);
				throw ex;
			}
		}

		protected internal override SshChannel CreateChannel(SshTransport transport, string name, string type)
		{
			return new ForwardedChannel(this, name, type ?? "");
		}

		/// <summary>
		/// Opens a throwaway ChannelBase to GetRemoteBanner() on the given port and then closes it.
		/// Every error is ignored so the retry loop in ReestablishTunnels carries on.
		/// </summary>
		private void CloseZombieSessions(int port)
		{
			LogInfo("Attempting to close remote zombie sessions.");
			try
			{
				ChannelBase connection = new ChannelBase(null, new object());
				connection.rc(5);
				connection.tc(GetRemoteBanner(), port);
				connection.cK();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Replays the Previous tables only when f() is true and ReestablishPending is set. A port
		/// counts as handled when it already has a nonzero state, has used up its retries, is
		/// skipped by the host, is forwarded again, or fails for the last time. When all ports are
		/// handled every table is cleared and ReestablishPending drops; otherwise a later call
		/// retries the ports still at state 0.
		/// </summary>
		protected internal override void ReestablishTunnels()
		{
			base.ReestablishTunnels();
			if (!f() || !ReestablishPending)
			{
				return;
			}
			lock (syncRoot)
			{
				IEnumerator ports = DictionaryUtil.h(PreviousBindAddresses);
				int handled = 0;
				while (ports.MoveNext())
				{
					int port = (int)ports.Current;
					object stateValue = DictionaryUtil.Y(TunnelStates, port);
					int state = 0;
					if (stateValue != null)
					{
						state = (int)stateValue;
					}
					if (state != 0)
					{
						handled++;
						continue;
					}
					int retries = 0;
					// When M() is zero or less the retry count is never checked, so attempts
					// continue without a limit.
					if (M() > 0)
					{
						object retryValue = DictionaryUtil.Y(RetryCounts, port);
						if (retryValue != null)
						{
							retries = (int)retryValue;
						}
						if (retries >= M())
						{
							handled++;
							continue;
						}
					}
					try
					{
						bool[] skip = new bool[1];
						// Worked example: with M() = 3 and one earlier failure, TryReestablish
						// gets attempt 2 and remaining 1. With M() <= 0, remaining is 0 and -1 is
						// passed.
						int remaining = ((M() <= 0) ? 0 : (M() - retries));
						TryReestablish(GetRemoteBanner(), GetReadTimeout(), retries + 1, remaining - 1, M(), a(), 1, port, skip);
						if (skip[0])
						{
							handled++;
							DictionaryUtil.h(TunnelStates, port, 2);
							continue;
						}
						// The saved port is reused, so a tunnel first requested on port 0 asks for
						// the port the server assigned last time.
						RequestForwarding(DictionaryUtil.Y(PreviousBindAddresses, port).ToString(), port, DictionaryUtil.Y(PreviousForwardHosts, port).ToString(), (int)DictionaryUtil.Y(PreviousForwardPorts, port));
						DictionaryUtil.h(RetryCounts, port, 0);
						DictionaryUtil.h(TunnelStates, port, 1);
						handled++;
					}
					catch (Exception ex)
					{
						retries++;
						DictionaryUtil.h(RetryCounts, port, retries);
						DictionaryUtil.h(TunnelStates, port, 0);
						NotifyError(EdiException.E(ex), EdiException.J(ex));
						LogInfo("Re-establishing SSH Reverse Tunnel on port " + port + " failed.");
						// Reaching the limit marks the port 3 and continues, which also skips uA()
						// below.
						if (M() > 0 && retries >= M())
						{
							DictionaryUtil.h(TunnelStates, port, 3);
							handled++;
							NotifyError(1057, "Retry count for port:" + port + " has exceeded.");
							continue;
						}
						else if (zombieTrigger != 0)
						{
							CloseZombieSessions(port);
						}
					}
					// Reached after a successful forward or after a failure that still has retries
					// left.
					uA();
				}
				if (handled == DictionaryUtil.k(PreviousBindAddresses))
				{
					PreviousForwardHosts.Clear();
					PreviousForwardPorts.Clear();
					PreviousBindAddresses.Clear();
					TunnelStates.Clear();
					RetryCounts.Clear();
					ReestablishPending = false;
					LogInfo("All the tunnels are re-established.");
				}
			}
		}

		/// <summary>
		/// Clears per-port progress and arms ReestablishPending for the next ReestablishTunnels
		/// call.
		/// </summary>
		protected internal override void MarkTunnelsForRetry()
		{
			TunnelStates = new Hashtable();
			RetryCounts = new Hashtable();
			ReestablishPending = true;
		}

		public override void NotifyDisconnected(int code, string message)
		{
			base.NotifyDisconnected(code, message);
			if (host != null)
			{
				host.uK(code, message);
			}
		}

		public override void NotifyStatus(string eventName, int code, string description, string detail)
		{
			base.NotifyStatus(eventName, code, description, detail);
			if (host != null)
			{
				host.QW(eventName, code, description);
			}
		}

		/// <summary>
		/// Only forwards to the host. With no host, skip[0] stays false and the forward is
		/// attempted.
		/// </summary>
		protected internal override void TryReestablish(string remoteHost, int remotePort, int attempt, int remaining, int maxRetries, int interval, int kind, int port, bool[] skip)
		{
			if (host != null)
			{
				host.e(remoteHost, remotePort, attempt, remaining, maxRetries, interval, kind, port, skip);
			}
		}

		public override void OnSessionEnded(int code, string message)
		{
			// The copies must be taken before the live tables are cleared below. Hashtable.Clone
			// makes a new table, so the clearing does not empty the copies. When n() is not
			// positive, the Previous tables keep their earlier content.
			base.OnSessionEnded(code, message);
			if (n() > 0)
			{
				PreviousForwardHosts = (Hashtable)ForwardHosts.Clone();
				PreviousForwardPorts = (Hashtable)ForwardPorts.Clone();
				PreviousBindAddresses = (Hashtable)BindAddresses.Clone();
			}
			TunnelStates = new Hashtable();
			ForwardHosts.Clear();
			ForwardPorts.Clear();
			BindAddresses.Clear();
			if (host != null)
			{
				host.uQ(code, message);
			}
		}

		/// <summary>
		/// Errors go only to the host; the base implementation is not called.
		/// </summary>
		public override void NotifyError(int code, string message)
		{
			if (host != null)
			{
				host.uH(code, message);
			}
		}

		public void NotifyForwardRequest(string channelName, string channelType, string connectedAddress, int connectedPort, string originatorAddress, int originatorPort, bool[] accept)
		{
			if (host != null)
			{
				host.d(channelName, channelType, connectedAddress, connectedPort, originatorAddress, originatorPort, accept);
			}
		}

		/// <summary>
		/// Only a channel with a bound host gets a ForwardingChannel. It connects to that host and
		/// port, calling eI with localBindHost first when TQ allows, is flagged with
		/// SetClosedState(true) and is added to the list. A failure is reported and leaves no
		/// entry. The host is told about the channel either way.
		/// </summary>
		protected internal override void ActivateChannel(SshChannel channel)
		{
			ForwardedChannel forwarded = (ForwardedChannel)channel;
			if (HasForwardTarget(forwarded))
			{
				ForwardingChannel connection = null;
				try
				{
					connection = CreateForwardingChannel(forwarded);
					if (!StringUtil2.TQ(localBindHost))
					{
						connection.eI(localBindHost);
					}
					connection.tc(forwarded.GetReceiveWindow(), forwarded.GetBoundPort());
					connection.SetClosedState(true);
				}
				catch (EdiException ex)
				{
					NotifyError(ex.n(), "Error when creating forwarding connection: " + EdiException.J(ex));
					connection = null;
				}
				if (connection != null)
				{
					AddForwardingChannel(connection);
				}
			}
			if (host != null)
			{
				host.FI(string.Concat(forwarded.GetLocalId()));
			}
		}

		private void AddForwardingChannel(ForwardingChannel connection)
		{
			forwardingChannels.Add(connection);
		}

		private void RemoveForwardingChannel(int index)
		{
			forwardingChannels.RemoveAt(index);
		}

		/// <summary>
		/// Clearing the flag lets a later ServiceForwardingChannels pass call cK() on the local
		/// side once its outgoing queue is empty.
		/// </summary>
		protected internal override void OnChannelClosing(SshChannel channel)
		{
			if (HasForwardTarget((ForwardedChannel)channel))
			{
				ForwardingChannel connection = FindForwardingChannel(channel);
				if (connection != null)
				{
					connection.SetClosedState(false);
				}
			}
			if (host != null)
			{
				host.FG(string.Concat(channel.GetLocalId()));
			}
		}

		protected internal override void OnChannelReady(SshChannel channel)
		{
			if (HasForwardTarget((ForwardedChannel)channel))
			{
				ForwardingChannel connection = FindForwardingChannel(channel);
				if (connection != null)
				{
					connection.SetReceiveEnabled(true);
				}
			}
			if (host != null)
			{
				host.FF(channel.GetChannelName());
			}
		}

		protected internal override void OnChannelRequest(SshChannel channel, string requestType, PacketBuffer3 data, bool[] reply)
		{
			base.OnChannelRequest(channel, requestType, data, reply);
			if (host != null)
			{
				host.BH(channel.GetChannelName(), requestType, data.ToArray(), reply);
			}
		}

		protected internal override void OnChannelMessage(SshChannel channel, string requestType, PacketBuffer3 data)
		{
			base.OnChannelMessage(channel, requestType, data);
			if (host != null)
			{
				host.Qc(channel.GetChannelName(), requestType, data.ToArray());
			}
		}

		protected internal override void OnChannelClose(SshChannel channel)
		{
			if (HasForwardTarget((ForwardedChannel)channel))
			{
				ForwardingChannel connection = FindForwardingChannel(channel);
				if (connection != null)
				{
					connection.SetClosedState(false);
				}
			}
			if (host != null)
			{
				host.Fm(string.Concat(channel.GetLocalId()));
			}
		}

		/// <summary>
		/// The data is queued on the paired ForwardingChannel and is also passed to the host.
		/// </summary>
		protected internal override void OnChannelData(SshChannel channel, PacketBuffer3 packet)
		{
			byte[] data = packet.ReadBlock();
			if (HasForwardTarget((ForwardedChannel)channel))
			{
				ForwardingChannel connection = FindForwardingChannel(channel);
				if (connection != null)
				{
					connection.QueueData(data);
				}
			}
			if (host != null)
			{
				host.ur(channel.GetChannelName(), data);
			}
		}

		public int GetConnectionBufferSize()
		{
			return connectionBufferSize;
		}

		public void SetConnectionBufferSize(int value)
		{
			connectionBufferSize = value;
		}

		/// <summary>
		/// servicing is reset in finally, so an exception during one pass does not block later
		/// passes.
		/// </summary>
		internal override void OnTimer(int tick)
		{
			base.OnTimer(tick);
			if (servicing)
			{
				return;
			}
			servicing = true;
			try
			{
				ServiceForwardingChannels();
			}
			finally
			{
				servicing = false;
			}
		}

		/// <summary>
		/// Compares by reference, casting to object so that no equality overload is used, and
		/// returns the first match or null.
		/// </summary>
		private ForwardingChannel FindForwardingChannel(SshChannel channel)
		{
			for (int index = 0; index < forwardingChannels.Count; index++)
			{
				ForwardingChannel connection = (ForwardingChannel)forwardingChannels[index];
				if (connection != null && (object)connection.GetChannel() == (object)channel)
				{
					return connection;
				}
			}
			return null;
		}

		/// <summary>
		/// GetReceiveWindow returns the bound host that OpenForwardedChannel copied from
		/// ForwardHosts.
		/// </summary>
		private bool HasForwardTarget(ForwardedChannel channel)
		{
			return !StringUtil2.TQ(channel.GetReceiveWindow());
		}

		private ForwardingChannel CreateForwardingChannel(SshChannel channel)
		{
			// The connection shares this session's lock and takes the session's timeout and
			// buffer-limit settings.
			ForwardingChannel connection = new ForwardingChannel(host, syncRoot, channel, this);
			connection.SetTimeout(connectionTimeout);
			connection.nA(false);
			connection.Wt(65536);
			connection.vt(131072);
			connection.vy(131072);
			connection.SetBufferLimit(connectionBufferSize);
			connection.Wt(Vt());
			return connection;
		}

		private void ServiceForwardingChannels()
		{
			lock (syncRoot)
			{
				// Walks backward so that RemoveForwardingChannel(index) cannot shift entries not
				// yet visited.
				for (int index = forwardingChannels.Count - 1; index >= 0; index--)
				{
					ForwardingChannel connection = (ForwardingChannel)forwardingChannels[index];
					try
					{
						connection.FlushAll();
						// The finally block below still runs after this continue, just as it does
						// after the catch.
						continue;
					}
					catch (Exception)
					{
						// A failed flush clears the flag and calls cK(), and each step ignores its
						// own errors.
						try
						{
							connection.SetClosedState(false);
						}
						catch (Exception)
						{
						}
						try
						{
							connection.cK();
						}
						catch (Exception)
						{
						}
						continue;
					}
					finally
					{
						if (!connection.VN())
						{
							// The cast selects BufferedChannel.IsClosed, the flag set by
							// SetClosedState. ForwardingChannel declares its own IsClosed, which
							// checks the session instead.
							if (!((BufferedChannel)connection).IsClosed())
							{
								try
								{
									if (connection.Wd() && connection.IsOutgoingEmpty())
									{
										connection.cK();
									}
								}
								catch (Exception)
								{
								}
							}
							if (!connection.Wd())
							{
								try
								{
									if (!connection.GetChannel().IsEofSent() && connection.IsIncomingEmpty())
									{
										CloseChannel(connection.GetChannel());
									}
								}
								catch (Exception)
								{
								}
							}
							if (!connection.Wd() && connection.GetChannel().IsEofSent())
							{
								// Removal happens only when Wd() is false and EOF has been sent on
								// the SSH channel; otherwise the pairing stays for a later pass.
								RemoveForwardingChannel(index);
							}
						}
					}
				}
			}
		}
	}
}
