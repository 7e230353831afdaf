// QuicConnectionBase (QuicConnection, SyslogClient) is the same UDP component base: both are made with (owner, context) and
// call the same short names (sB/WG, uA, uj, Kg/KM, iq/iV, dzx, vQ, syncRoot) as the DNS client does on DnsClientBase.
global using QuicConnectionBase = DataAccess.DnsClientBase;

using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DataAccess
{
	/// <summary>
	/// DnsClientBase (held by no part): the UDP component base of the DNS clients (DnsMxQuery, DnsClient), QUIC
	/// (QuicConnection) and syslog (SyslogClient), following its readable twin, 087's UdpSocketChannel, under the names the
	/// subclasses call: DnsMxQuery's readable ones (SetActive, IsActive, Send, SetRemoteHost, Timeout, WaitSignal, ...) and the
	/// short ones of the others (sB/WG the active state, J/b a send, Kg/KM the remote host and port, iq/iV their setters,
	/// Kf/KV the local host and port, iY/iU theirs, uj/rc the timeout in seconds, dzx/uL the log level). The socket is bound
	/// when the component is made active and receives on its own; each datagram is the data event under the subclasses'
	/// three names in turn (ProcessResponse, ParseMessage, ProcessDatagram) with the sender's address and port, raised under
	/// the component's lock. Sends do not block: a send that would block throws 135 and OnReadyToSend tells when it may be
	/// tried again. uA is one wait cycle, as ChannelBase's: the wait hook under its three names (CheckIdleTimeout, SetTcpPort,
	/// SetTimeout: the DNS and syslog clients also wait on their TCP transport there, QUIC checks its idle timeout), then the
	/// interrupting error (301) or, after the timeout without traffic, 201 "Timeout.".
	/// </summary>
	internal class DnsClientBase : ConnectionBase
	{
		protected object owner;
		private Socket socket;
		private SocketAsyncEventArgs receiveArgs;
		private string remoteHost = "";
		private int remotePort;
		private IPAddress remoteAddress;
		private EndPoint remoteEndPoint;
		private string localHost = "";
		private int localPort;
		private bool active;
		private bool readyToSend;
		private bool connectOnBind;
		private int maxPacketSize = 4096;
		private long lastActivity;
		private EdiException interrupting;

		/// <summary>The timeout in seconds (the DNS client reads base.u; 0: no timeout).</summary>
		protected internal int u;

		/// <summary>Milliseconds per second (DnsMxQuery: Timeout * TimeoutScale).</summary>
		protected internal const int TimeoutScale = 1000;

		/// <summary>Whether the component's own threads are background threads (QUIC's sender thread); its receives run on
		/// pool threads, which are.</summary>
		protected internal bool bvg = true;

		public DnsClientBase(object owner, object context) : base(context)
		{
			this.owner = owner;
		}

		public virtual void Reset() { ResetState(); }

		private void ResetState()
		{
			lock (syncRoot)
			{
				if (active) CloseSocket();
				active = false;
			}
			remoteHost = "";
			remotePort = 0;
			remoteAddress = null;
			remoteEndPoint = null;
			localHost = "";
			localPort = 0;
			connectOnBind = false;
			maxPacketSize = 4096;
			u = 0;
		}

		// ---- the active state ----

		public virtual bool IsActive() { lock (syncRoot) { return active; } }

		public bool sB() { return IsActive(); }

		public void WG(bool value) { SetActive(value); }

		/// <summary>Makes the component active (binds its socket and starts receiving) or not, under SyslogClient's name
		/// SetTcpOption in turn (it hands the state to its TCP session when it uses TCP).</summary>
		public virtual void SetActive(bool value) { SetTcpOption(value); }

		public virtual void SetTcpOption(bool value)
		{
			lock (syncRoot)
			{
				if (value)
				{
					if (active)
					{
						throw new EdiException(104, "Control is already Active.");
					}
					OpenSocket();
				}
				else if (active)
				{
					CloseSocket();
				}
				active = value;
			}
		}

		/// <summary>V: whether the socket is connected to the remote address when bound (the DNS client sets it; so the
		/// remote host and port may not change while active, and the DNS client deactivates before it changes its server).</summary>
		public void V(bool value)
		{
			lock (syncRoot)
			{
				if (active)
				{
					throw new EdiException(117, "Cannot change the property while control is Active.");
				}
				connectOnBind = value;
			}
		}


		private void OpenSocket()
		{
			try
			{
				AddressFamily family = remoteAddress != null ? remoteAddress.AddressFamily : Family;
				socket = new Socket(family, SocketType.Dgram, ProtocolType.Udp);
				IPAddress local = family == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
				if (localHost.Length > 0 && !IPAddress.TryParse(localHost, out local))
				{
					local = Resolve(localHost, family);
				}
				socket.Bind(new IPEndPoint(local, localPort));
				if (remoteAddress != null && remoteAddress.Equals(IPAddress.Broadcast))
				{
					socket.EnableBroadcast = true;
				}
				if (connectOnBind)
				{
					ResolveRemoteEndPoint();
					socket.Connect(remoteEndPoint);
				}
				socket.Blocking = false;
				lastActivity = ArrayUtil.o();
				StartReceive(socket);
				readyToSend = true;
			}
			catch (Exception e)
			{
				CloseSocket();
				throw e as EdiException ?? new EdiException(e);
			}
		}

		private void CloseSocket()
		{
			Socket closing = socket;
			socket = null;
			readyToSend = false;
			if (closing != null)
			{
				try { closing.Close(); } catch (Exception) { }
			}
		}

		// ---- addresses ----

		public string GetRemoteHost() { return remoteHost; }

		public string Kg() { return GetRemoteHost(); }

		/// <summary>The remote address as resolved, in the form a received datagram's sender has (QUIC re-reads its queued
		/// packets as coming from KD():KM()).</summary>
		public string KD() { return remoteAddress != null ? remoteAddress.ToString() : remoteHost; }

		public void iq(string host) { SetRemoteHost(host); }

		public virtual void SetRemoteHost(string host)
		{
			lock (syncRoot)
			{
				if (active && connectOnBind)
				{
					throw new EdiException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
				remoteHost = host ?? "";
				remoteAddress = null;
				remoteEndPoint = null;
				if (remoteHost.Length == 0)
				{
					return;
				}
				if (remoteHost == "255.255.255.255")
				{
					remoteAddress = IPAddress.Broadcast;
					if (socket != null) socket.EnableBroadcast = true;
				}
				else if (!IPAddress.TryParse(remoteHost, out remoteAddress))
				{
					remoteAddress = Resolve(remoteHost, Family);
				}
			}
		}

		private static IPAddress Resolve(string host, AddressFamily family)
		{
			IPAddress[] addresses;
			try
			{
				addresses = Dns.GetHostAddresses(host);
			}
			catch (Exception e)
			{
				throw new EdiException(e, 102, "Address not found for specified host.");
			}
			foreach (IPAddress address in addresses)
			{
				if (address.AddressFamily == family) return address;
			}
			if (addresses.Length == 0)
			{
				throw new EdiException(102, "Address not found for specified host.");
			}
			return addresses[0];
		}

		public int GetRemotePort() { return remotePort; }

		public int KM() { return GetRemotePort(); }

		public void iV(int port) { SetRemotePort(port); }

		public void SetRemotePort(int port)
		{
			lock (syncRoot)
			{
				if (active && connectOnBind)
				{
					throw new EdiException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
				remoteEndPoint = null;
				remotePort = port;
			}
		}

		/// <summary>The local host: the bound address while active, else the one set.</summary>
		public string Kf()
		{
			lock (syncRoot)
			{
				return active && socket != null ? ((IPEndPoint)socket.LocalEndPoint).Address.ToString() : localHost;
			}
		}

		public void iY(string host)
		{
			lock (syncRoot)
			{
				if (active)
				{
					throw new EdiException(107, "Cannot change the LocalHost while control is Active.");
				}
				localHost = host ?? "";
			}
		}

		/// <summary>The local port: the bound one while active (SyslogClient's TCP session takes it when it was 0).</summary>
		public int KV()
		{
			lock (syncRoot)
			{
				return active && socket != null ? ((IPEndPoint)socket.LocalEndPoint).Port : localPort;
			}
		}

		public void iU(int port)
		{
			lock (syncRoot)
			{
				if (active)
				{
					throw new EdiException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
				localPort = port;
			}
		}

		private void ResolveRemoteEndPoint()
		{
			if (remoteEndPoint != null) return;
			if (remoteAddress == null)
			{
				throw new EdiException(102, "The RemoteHost address is invalid.");
			}
			if (remotePort == 0)
			{
				throw new EdiException(116, "RemotePort can't be zero. Please specify a valid service port number.");
			}
			remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
		}

		// ---- sending ----

		public void Send(byte[] data) { J(data); }

		public void J(byte[] data)
		{
			if (data == null || data.Length == 0) return;
			b(data, 0, data.Length);
		}

		/// <summary>Throws the error kept by vQ (ConnectionBase's thread field J hides EmptyBytes' J()).</summary>
		public new void J() { ((EmptyBytes)this).J(); }

		/// <summary>Sends one datagram to the remote host and port; 135 "Operation would block." when the socket cannot take
		/// it now (OnReadyToSend follows once it can).</summary>
		public void b(byte[] data, int offset, int length)
		{
			if (data == null || length == 0) return;
			lock (syncRoot)
			{
				if (!readyToSend)
				{
					throw new EdiException(135, "Operation would block.");
				}
				if (!active)
				{
					throw new EdiException(109, "Control must be Active for this operation.");
				}
				try
				{
					readyToSend = false;
					ResolveRemoteEndPoint();
					socket.SendTo(data, offset, length, SocketFlags.None, remoteEndPoint);
					lastActivity = ArrayUtil.o();
					readyToSend = true;
				}
				catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock)
				{
					Socket current = socket;
					Task.Run(() => WaitForWritable(current));
					throw new EdiException(135, "Operation would block.");
				}
				catch (Exception e)
				{
					readyToSend = true;
					throw e as EdiException ?? new EdiException(e);
				}
			}
		}

		private void WaitForWritable(Socket current)
		{
			while (true)
			{
				try
				{
					if (current != socket || current.Poll(10000, SelectMode.SelectWrite)) break;
				}
				catch (Exception)
				{
					return;
				}
			}
			lock (syncRoot)
			{
				if (current != socket) return;
				readyToSend = true;
				try { OnReadyToSend(); } catch (Exception) { }
				LockHelper.f(syncRoot);
			}
		}

		public virtual void OnReadyToSend() { }

		// ---- receiving ----

		private void StartReceive(Socket current)
		{
			while (current == socket)
			{
				try
				{
					if (receiveArgs == null || receiveArgs.UserToken != current)
					{
						receiveArgs = new SocketAsyncEventArgs { UserToken = current };
						receiveArgs.Completed += OnReceiveCompleted;
					}
					receiveArgs.SetBuffer(new byte[maxPacketSize], 0, maxPacketSize);
					receiveArgs.RemoteEndPoint = new IPEndPoint(current.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
					if (!current.ReceiveFromAsync(receiveArgs))
					{
						Task.Run(() => OnReceiveCompleted(current, receiveArgs));
					}
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (Exception e)
				{
					EdiException error = e as EdiException ?? new EdiException(e);
					OnError(error.n(), error.Message);
					return;
				}
			}
		}

		/// <summary>A datagram received: told to the subclass under the component's lock with the sender's address and port.</summary>
		private void OnReceiveCompleted(object sender, SocketAsyncEventArgs args)
		{
			Socket current = (Socket)args.UserToken;
			lock (syncRoot)
			{
				if (current != socket) return;
				if (args.SocketError != SocketError.Success)
				{
					if (args.SocketError == SocketError.ConnectionReset)
					{
						OnError(10054, "Destination unreachable (service unavailable?).");
					}
					else if (args.SocketError != SocketError.WouldBlock && args.SocketError != SocketError.OperationAborted)
					{
						OnError((int)args.SocketError, "Winsock error in recv()");
					}
				}
				else
				{
					try
					{
						byte[] data = new byte[args.BytesTransferred];
						Array.Copy(args.Buffer, args.Offset, data, 0, data.Length);
						lastActivity = ArrayUtil.o();
						IPEndPoint from = (IPEndPoint)args.RemoteEndPoint;
						ProcessResponse(data, from.Address.ToString(), from.Port);
					}
					catch (Exception e)
					{
						vQ(e as EdiException ?? new EdiException(e, 0, "DatagramSocket error in HandleReceive()"));
					}
					LockHelper.f(syncRoot);
				}
			}
			StartReceive(current);
		}

		/// <summary>The data event under each subclass's name in turn (the DNS clients, SyslogClient, QuicConnection).</summary>
		public virtual void ProcessResponse(byte[] data, string host, int port) { ParseMessage(data, host, port); }

		public virtual void ParseMessage(byte[] data, string host, int port) { ProcessDatagram(data, host, port); }

		public virtual void ProcessDatagram(byte[] data, string host, int port) { }

		// ---- settings ----

		/// <summary>The settings under the subclasses' names in turn (DnsClient HandleSetting, SyslogClient AccessProperty,
		/// QuicConnection GetTransportParameter), the rest to ConnectionBase's chain.</summary>
		protected internal override string ApplySetting(SettingRequest request) { return HandleSetting(request); }

		protected internal virtual string HandleSetting(SettingRequest request) { return AccessProperty(request); }

		protected internal virtual string AccessProperty(SettingRequest request) { return GetTransportParameter(request); }

		/// <summary>The base's own setting: UseIPv6 (SyslogClient hands it here after its TCP session; "2" takes the family of
		/// the address given, as 087's twin).</summary>
		protected internal virtual string GetTransportParameter(SettingRequest request)
		{
			if (request.a("UseIPv6"))
			{
				if (request.S())
				{
					return "" + useIPv6;
				}
				useIPv6 = request.p().Trim() == "2" || request.b();
				return "";
			}
			return base.ApplySetting(request);
		}

		private bool useIPv6;

		private AddressFamily Family { get { return useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork; } }

		// ---- timeout, waiting, log level ----

		public int Timeout { get { return u; } }

		public int uj() { return u; }

		public void rc(int seconds) { u = seconds; }

		/// <summary>The log level (the DNS client and QUIC log their verbose lines from 2 or 3).</summary>
		protected internal int dzx { get { return GetLogLevel(); } }

		public int uL() { return GetLogLevel(); }

		/// <summary>Waits on the component's lock (which the caller holds) up to the given milliseconds or a signal.</summary>
		protected void WaitSignal(int milliseconds) { LockHelper.f(syncRoot, milliseconds); }

		/// <summary>The start of an action: the last one's errors are forgotten and its time starts (QUIC's actions, and
		/// ConnectionBase's E(), which the DNS client calls before a query).</summary>
		public void uG()
		{
			interrupting = null;
			vQ(null);
			lastActivity = ArrayUtil.o();
		}

		public override void E() { uG(); }

		/// <summary>One wait cycle: the wait hook, then the interrupting error or the timeout.</summary>
		public void uA()
		{
			CheckIdleTimeout(20);
			if (interrupting != null)
			{
				EdiException error = interrupting;
				interrupting = null;
				throw error;
			}
			if (u > 0 && ArrayUtil.o() - lastActivity > (long)u * TimeoutScale)
			{
				lastActivity = ArrayUtil.o();
				throw new EdiException(201, "Timeout.");
			}
		}

		internal virtual void CheckIdleTimeout(int milliseconds) { SetTcpPort(milliseconds); }

		internal virtual void SetTcpPort(int milliseconds) { SetTimeout(milliseconds); }

		internal virtual void SetTimeout(int milliseconds) { WaitSignal(milliseconds); }

		/// <summary>Interrupts the current action (the DNS client also drops its TCP connection there): CancelQuery, which
		/// DnsMxQuery takes to cancel its query, else the wait ends with 301.</summary>
		public virtual void Connect() { CancelQuery(); }

		internal virtual void CancelQuery()
		{
			interrupting = new EdiException(301, "Interrupted.");
			LockHelper.f(syncRoot);
		}

		/// <summary>Dispose under SyslogClient's name SetLocalTime (it disposes its TCP session there, as LogSession.Release
		/// disposes its two TCP parts): the socket is closed.</summary>
		public override void ReleaseResources(bool disposing) { SetLocalTime(disposing); }

		public virtual void SetLocalTime(bool disposing)
		{
			lock (syncRoot)
			{
				if (active) CloseSocket();
				active = false;
			}
			base.ReleaseResources(disposing);
		}
	}

	/// <summary>The owner of a DnsMxQuery: each MX record found, and the errors.</summary>
	internal interface IMxListener
	{
		void OnMxResult(int id, string queriedDomain, string server, int preference, int ttl, int code, string message, bool flag);

		void OnError(int code, string message);
	}
}

namespace DataAccess
{
	/// <summary>The dispatcher a client QuicConnection hands the packets it sends to when it has one (its one call:
	/// ProcessInboundPacket(the bytes, the host and port they are from)); no file makes a QuicConnection here.</summary>
	internal interface ConnectionDispatcher
	{
		void ProcessInboundPacket(byte[] data, string host, int port);
	}
}
