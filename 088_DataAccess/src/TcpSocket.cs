/*
 * Manages a single TCP connection built on System.Net.Sockets.Socket, including its endpoint
 * settings, socket options, name resolution, connecting, sending and receiving. Host and port
 * setters are refused while a socket exists; host names are resolved on a background thread while
 * the caller loops until an address or an error in Host.O appears. BeginConnect picks the
 * addresses, optionally through HappyEyeballsState, then either adopts a connected socket or
 * starts ConnectSocket on a thread, which binds, connects and hands off to OnSocketConnected to
 * apply the stored options. Receives complete in OnReceiveCompleted, and writes that cannot
 * proceed wait on a WritePoller thread. Shared state is guarded by syncRoot, and callbacks compare
 * tokens or socket identity so that work belonging to an older socket or lookup is dropped.
 */
using DataAccess;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
namespace DataAccess
{
	internal sealed partial class TcpSocket : BufferedSocketConnection, IConnection
	{
		/// <summary>
		/// Identity of the current remote lookup. ResolveRemoteHost writes its result only while
		/// this still matches the token it was given, and SetRemoteHost clears it in its finally
		/// block.
		/// </summary>
		private object remoteResolveToken;

		/// <summary>
		/// Set from a literal or a DNS lookup. While this is null, BeginConnect throws error 102.
		/// </summary>
		private IPAddress remoteAddress;

		private object localResolveToken;

		private IPAddress localAddress;

		/// <summary>
		/// Non-null only after SetIPVersion(3). BeginConnect and ConnectSocket dereference it
		/// whenever GetIPVersion() returns 3.
		/// </summary>
		private TcpSocket.HappyEyeballsState happyEyeballs;

		private int remotePort;

		private bool preferIPv6;

		/// <summary>
		/// Range 0 to 3, checked in SetIPVersion. Value 2 makes the address family follow the
		/// remote address, and value 3 enables HappyEyeballsState.
		/// </summary>
		private int ipVersion;

		private int localPort;

		private int lingerTime;

		private bool debugEnabled;

		private bool keepAliveEnabled;

		private int keepAliveTime;

		private int keepAliveInterval;

		/// <summary>
		/// True from the start of ConnectSocket until OnSocketConnected runs. OnReset skips the
		/// shutdown calls while a connect is pending on an unconnected socket.
		/// </summary>
		private bool connectPending;

		/// <summary>
		/// One reusable args object per socket, matched to its socket through UserToken (see
		/// EnsureReceiveArgs).
		/// </summary>
		private SocketAsyncEventArgs receiveArgs;

		private string remoteHost = "";

		private string localHost = "";

		/// <summary>
		/// The default size depends on whether ByteConstants.l() is below 6, and the same test
		/// applies to the send default.
		/// </summary>
		private int receiveBufferSize = (ByteConstants.l() < 6) ? 65536 : 1048576;

		private int sendBufferSize = (ByteConstants.l() < 6) ? 65536 : 262144;

		private bool lingerEnabled = true;

		/// <summary>
		/// Passed to Socket.Poll, so the unit is microseconds. Used between writability checks in
		/// WriteBytes.
		/// </summary>
		public int PollTimeout = 1000;

		/// <summary>
		/// When positive, WriteBytes waits through Host.rj with this value between failed polls;
		/// otherwise it calls Host.uA.
		/// </summary>
		public int BlockingYieldTime = -1;

		internal TcpSocket(ChannelBase owner, Socket socket, object state) : base(owner, socket, state)
		{
		}

		/// <summary>
		/// Releases the receive args before the base class disposes the rest, so no completion
		/// keeps the buffer alive.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			bool flag = this.receiveArgs != null;
			if (flag)
			{
				this.receiveArgs.Dispose();
				this.receiveArgs = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the live endpoint address when a socket has a remote endpoint, otherwise the
		/// configured string. A failing cast is rethrown as EdiException.
		/// </summary>
		public string GetRemoteHost()
		{
			object obj = this.syncRoot;
			string result;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.RemoteEndPoint != null;
				if (flag2)
				{
					try
					{
						result = ((IPEndPoint)this.CurrentSocket.RemoteEndPoint).Address.ToString();
						return result;
					}
					catch (Exception ex)
					{
						throw new EdiException(ex);
					}
				}
				result = this.remoteHost;
			}
			return result;
		}

		/// <summary>
		/// Null is stored as an empty string, which leaves remoteAddress null so that a later
		/// BeginConnect fails. A literal is parsed directly; a name is resolved on a new thread
		/// while this call loops.
		/// </summary>
		public void SetRemoteHost(string host)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null;
				if (flag2)
				{
					throw new EdiException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
				this.remoteHost = ((host != null) ? host : "");
				this.remoteAddress = null;
				bool flag3 = this.remoteHost.Length == 0;
				if (!flag3)
				{
					bool flag4 = IPAddress.TryParse(this.remoteHost, out this.remoteAddress);
					if (flag4)
					{
						// With IPVersion 2 the family preference follows the literal. A local
						// address of the other family is dropped so that BeginConnect substitutes
						// the matching wildcard.
						bool flag5 = this.ipVersion == 2;
						if (flag5)
						{
							this.preferIPv6 = (this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
							bool flag6 = this.localAddress != null && this.localAddress.AddressFamily != this.remoteAddress.AddressFamily;
							if (flag6)
							{
								this.localAddress = null;
							}
						}
					}
					else
					{
						this.remoteAddress = null;
						// A fresh token per lookup, so a resolver thread from an earlier call
						// finds a mismatch and writes nothing.
						this.remoteResolveToken = new object();
						try
						{
							this.Host.uG();
							new Thread(new ThreadStart(this.RunRemoteResolve)).Start();
							// The loop ends when ResolveRemoteHost stores an address, or when it
							// records a failure in Host.O.
							while (this.remoteAddress == null && this.Host.O == null)
							{
								this.Host.uA();
							}
						}
						finally
						{
							// Cleared even when the wait throws, so a resolver that finishes
							// afterwards is ignored.
							this.remoteResolveToken = null;
						}
					}
				}
			}
		}

		public int GetRemotePort()
		{
			object obj = this.syncRoot;
			int result;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.RemoteEndPoint != null;
				if (flag2)
				{
					try
					{
						result = ((IPEndPoint)this.CurrentSocket.RemoteEndPoint).Port;
						return result;
					}
					catch (Exception ex)
					{
						throw new EdiException(ex);
					}
				}
				result = this.remotePort;
			}
			return result;
		}

		/// <summary>
		/// Without a socket or a configured value, this reports the machine name from
		/// Dns.GetHostName.
		/// </summary>
		public string GetLocalHost()
		{
			object obj = this.syncRoot;
			string result;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.LocalEndPoint != null;
				if (flag2)
				{
					try
					{
						result = ((IPEndPoint)this.CurrentSocket.LocalEndPoint).Address.ToString();
						return result;
					}
					catch (Exception ex)
					{
						throw new EdiException(ex);
					}
				}
				bool flag3 = this.localHost.Length > 0;
				if (flag3)
				{
					result = this.localHost;
				}
				else
				{
					result = Dns.GetHostName();
				}
			}
			return result;
		}

		/// <summary>
		/// Same flow as SetRemoteHost but without the family adjustment, and the lookup runs
		/// through Task.Run instead of a dedicated thread.
		/// </summary>
		public void SetLocalHost(string host)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null;
				if (flag2)
				{
					string text = "Cannot change the LocalHost at this time. A connection is in progress.";
					throw new EdiException(1119, text);
				}
				bool flag3 = host == null;
				if (flag3)
				{
					host = "";
				}
				this.localHost = host;
				this.localAddress = null;
				bool flag4 = this.localHost.Length == 0;
				if (!flag4)
				{
					bool flag5 = IPAddress.TryParse(this.localHost, out this.localAddress);
					if (!flag5)
					{
						// A new token lets ResolveLocalHost tell this lookup apart from older
						// ones. The finally block below clears it once the wait ends.
						this.localResolveToken = new object();
						try
						{
							this.Host.uG();
							Task.Run(new Action(this.RunLocalResolve));
							while (this.localAddress == null && this.Host.O == null)
							{
								this.Host.uA();
							}
						}
						finally
						{
							this.localResolveToken = null;
						}
					}
				}
			}
		}

		public int GetLocalPort()
		{
			object obj = this.syncRoot;
			int result;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.LocalEndPoint != null;
				if (flag2)
				{
					try
					{
						result = ((IPEndPoint)this.CurrentSocket.LocalEndPoint).Port;
						return result;
					}
					catch (Exception ex)
					{
						throw new EdiException(ex);
					}
				}
				result = this.localPort;
			}
			return result;
		}

		/// <summary>
		/// Only stores the value. It is used by ConnectSocket and TryConnect when the next
		/// connection is made.
		/// </summary>
		public void SetRemotePort(int port)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket == null;
				if (flag2)
				{
					this.remotePort = port;
				}
				else
				{
					string text = "Cannot change the RemotePort at this time. A connection is in progress.";
					throw new EdiException(100, text);
				}
			}
		}

		public void SetLocalPort(int port)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null;
				if (flag2)
				{
					string text = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new EdiException(106, text);
				}
				this.localPort = port;
			}
		}

		/// <summary>
		/// Maps true to IPVersion 1 and false to 0, but leaves any existing HappyEyeballsState in
		/// place.
		/// </summary>
		public void SetPreferIPv6(bool value)
		{
			this.preferIPv6 = value;
			this.ipVersion = (value ? 1 : 0);
		}

		public bool GetPreferIPv6()
		{
			return this.preferIPv6;
		}

		/// <summary>
		/// Accepts 0 to 3. Versions 1 and 2 start with IPv6 preferred, although for 2 the remote
		/// address later overrides that. Version 3 allocates a fresh HappyEyeballsState, and any
		/// other version discards it.
		/// </summary>
		public void SetIPVersion(int version)
		{
			bool flag = version != 0 && version != 1 && version != 2 && version != 2 && version != 3;
			if (flag)
			{
				throw new Exception("Invalid IPVersion value.");
			}
			this.ipVersion = version;
			this.preferIPv6 = (version == 1 || version == 2);
			this.happyEyeballs = ((this.ipVersion == 3) ? new TcpSocket.HappyEyeballsState() : null);
		}

		public int GetIPVersion()
		{
			return this.ipVersion;
		}

		/// <summary>
		/// Returns the length of the allocated ReceiveBuffer. This can differ from
		/// GetReceiveBufferSize after ApplyReceiveBufferSize, which never reallocates.
		/// </summary>
		public int GetReceiveBufferLength()
		{
			object obj = this.syncRoot;
			int length;
			lock (obj)
			{
				length = this.ReceiveBuffer.Length;
			}
			return length;
		}

		/// <summary>
		/// Refused once connected. An unconnected socket gets the OS option right away. Both
		/// buffers are reallocated, so any buffered bytes are discarded.
		/// </summary>
		public void SetReceiveBufferSize(int size)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool connected = this.CurrentSocket != null && this.CurrentSocket.Connected;
				if (connected)
				{
					throw new EdiException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
				}
				bool flag2 = this.CurrentSocket != null;
				if (flag2)
				{
					this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
				}
				this.receiveBufferSize = size;
				this.ReceiveBuffer = new byte[size];
				this.SinkBuffer = new byte[size];
			}
		}

		/// <summary>
		/// Records the size and, on a connected socket, pushes it only when it exceeds 2048 bytes.
		/// For example, 1024 is stored but never reaches the socket. Option errors are swallowed.
		/// </summary>
		public void ApplyReceiveBufferSize(int size)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.Connected;
				if (flag2)
				{
					try
					{
						bool flag3 = size > 2048;
						if (flag3)
						{
							this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
						}
					}
					catch
					{
					}
				}
				this.receiveBufferSize = size;
			}
		}

		public int GetReceiveBufferSize()
		{
			object obj = this.syncRoot;
			int size;
			lock (obj)
			{
				size = this.receiveBufferSize;
			}
			return size;
		}

		/// <summary>
		/// Same rule as ApplyReceiveBufferSize: the value is always stored, but is applied to a
		/// connected socket only when above 2048, and failures are ignored.
		/// </summary>
		public void SetSendBufferSize(int size)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.Connected;
				if (flag2)
				{
					try
					{
						bool flag3 = size > 2048;
						if (flag3)
						{
							this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, size);
						}
					}
					catch
					{
					}
				}
				this.sendBufferSize = size;
			}
		}

		public int GetSendBufferSize()
		{
			object obj = this.syncRoot;
			int num;
			lock (obj)
			{
				num = this.sendBufferSize;
			}
			return num;
		}

		/// <summary>
		/// Acts only on a connected socket, and the value is not stored. ApplySocketOptions does
		/// not set it either, so it must be called again after each connect.
		/// </summary>
		public void SetOutOfBandInline(bool value)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.IsConnected();
				if (flag2)
				{
					try
					{
						this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
					}
					catch (Exception ex)
					{
						string text = "Could not set OutOfBand: " + ex.Message;
						throw new EdiException(202, text);
					}
				}
			}
		}

		/// <summary>
		/// Reports false whenever not connected, whatever was set before.
		/// </summary>
		public bool GetOutOfBandInline()
		{
			object obj = this.syncRoot;
			bool result2;
			lock (obj)
			{
				bool flag2 = this.IsConnected();
				if (!flag2)
				{
					result2 = false;
				}
				else
				{
					int num = (int)this.CurrentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline);
					result2 = (num != 0);
				}
			}
			return result2;
		}

		/// <summary>
		/// Enabled with lingerTime 0 gives LingerOption(false, 0), the default close. Enabled with
		/// time t gives LingerOption(true, t). Disabled gives LingerOption(true, 0), which makes
		/// Close reset the connection rather than shut it down gracefully. ApplySocketOptions uses
		/// the same mapping at connect time.
		/// </summary>
		public void SetLingerEnabled(bool enabled)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.Connected;
				if (flag2)
				{
					try
					{
						LingerOption lingerOption = null;
						bool flag3 = enabled;
						if (flag3)
						{
							bool flag4 = this.lingerTime == 0;
							if (flag4)
							{
								lingerOption = new LingerOption(false, 0);
							}
							else
							{
								lingerOption = new LingerOption(true, this.lingerTime);
							}
						}
						else
						{
							lingerOption = new LingerOption(true, 0);
						}
						this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);
					}
					catch
					{
					}
				}
				this.lingerEnabled = enabled;
			}
		}

		public bool GetLingerEnabled()
		{
			object obj = this.syncRoot;
			bool enabled;
			lock (obj)
			{
				enabled = this.lingerEnabled;
			}
			return enabled;
		}

		/// <summary>
		/// Reapplies the current enabled flag, so the new time takes effect on a connected socket
		/// immediately.
		/// </summary>
		public void SetLingerTime(int time)
		{
			this.lingerTime = time;
			this.SetLingerEnabled(this.lingerEnabled);
		}

		public int GetLingerTime()
		{
			object obj = this.syncRoot;
			int time;
			lock (obj)
			{
				time = this.lingerTime;
			}
			return time;
		}

		/// <summary>
		/// The flag is stored even when the socket call fails, and ApplySocketOptions applies it
		/// again on the next connect.
		/// </summary>
		public void ApplyKeepAlive(bool enabled)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.Connected;
				if (flag2)
				{
					try
					{
						// The 12-byte KeepAliveValues block is three uints: on/off, time and
						// interval. Non-positive settings are replaced by 7200000 and 1000. For
						// example, time 0 and interval 500 give {1, 7200000, 500}.
						bool flag3 = EmptyBytes.x() && enabled && (this.keepAliveTime > 0 || this.keepAliveInterval > 0);
						if (flag3)
						{
							byte[] array = new byte[12];
							BitConverter.GetBytes((uint)(enabled ? 1 : 0)).CopyTo(array, 0);
							BitConverter.GetBytes((uint)((this.keepAliveTime > 0) ? this.keepAliveTime : 7200000)).CopyTo(array, 4);
							BitConverter.GetBytes((uint)((this.keepAliveInterval > 0) ? this.keepAliveInterval : 1000)).CopyTo(array, 8);
							this.CurrentSocket.IOControl(IOControlCode.KeepAliveValues, array, null);
						}
						else
						{
							this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, enabled ? 1 : 0);
						}
					}
					catch
					{
					}
				}
				this.keepAliveEnabled = enabled;
			}
		}

		public bool GetKeepAliveEnabled()
		{
			object obj = this.syncRoot;
			bool enabled;
			lock (obj)
			{
				enabled = this.keepAliveEnabled;
			}
			return enabled;
		}

		/// <summary>
		/// Any positive time or interval turns keep-alive on. Setting the time to 0 while the
		/// interval is 0 and keep-alive is off calls ApplyKeepAlive(false). The nested lock is
		/// re-entrant.
		/// </summary>
		public void SetKeepAliveTime(int time)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				this.keepAliveTime = time;
				this.ApplyKeepAlive(time > 0 || this.keepAliveInterval > 0 || this.keepAliveEnabled);
			}
		}

		public int GetKeepAliveTime()
		{
			object obj = this.syncRoot;
			int time;
			lock (obj)
			{
				time = this.keepAliveTime;
			}
			return time;
		}

		/// <summary>
		/// Mirrors SetKeepAliveTime: a positive interval alone is enough to enable keep-alive.
		/// </summary>
		public void SetKeepAliveInterval(int interval)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				this.keepAliveInterval = interval;
				this.ApplyKeepAlive(this.keepAliveTime > 0 || interval > 0 || this.keepAliveEnabled);
			}
		}

		public int GetKeepAliveInterval()
		{
			object obj = this.syncRoot;
			int interval;
			lock (obj)
			{
				interval = this.keepAliveInterval;
			}
			return interval;
		}

		/// <summary>
		/// Sets the TCP-level Debug option on a connected socket and stores the flag, which
		/// ApplySocketOptions pushes on the next connect.
		/// </summary>
		public void SetDebugEnabled(bool enabled)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null && this.CurrentSocket.Connected;
				if (flag2)
				{
					try
					{
						this.CurrentSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, enabled);
					}
					catch
					{
					}
				}
				this.debugEnabled = enabled;
			}
		}

		public bool GetDebugEnabled()
		{
			object obj = this.syncRoot;
			bool enabled;
			lock (obj)
			{
				enabled = this.debugEnabled;
			}
			return enabled;
		}

		/// <summary>
		/// BlockingWrites is always stored and becomes the socket's Blocking mode in
		/// ApplySocketOptions; a connected socket is switched immediately.
		/// </summary>
		public void SetBlocking(bool blocking)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = this.IsConnected();
				if (flag2)
				{
					this.CurrentSocket.Blocking = blocking;
				}
				this.BlockingWrites = blocking;
			}
		}

		/// <summary>
		/// Reports the live socket mode while any socket exists, including one still connecting.
		/// </summary>
		public bool GetBlocking()
		{
			object obj = this.syncRoot;
			bool result;
			lock (obj)
			{
				bool flag2 = this.CurrentSocket != null;
				if (flag2)
				{
					result = this.CurrentSocket.Blocking;
				}
				else
				{
					result = this.BlockingWrites;
				}
			}
			return result;
		}

		public bool IsOpen()
		{
			return this.HasData();
		}

		/// <summary>
		/// Runs only when the previous receive has finished (DataReceived) and the ring buffer has
		/// free space. Clearing DataReceived marks a receive as outstanding.
		/// </summary>
		public override void StartSinkReceive()
		{
			bool flag = !this.DataReceived;
			if (!flag)
			{
				int num = this.GetFreeSpace();
				bool flag2 = num > 0;
				if (flag2)
				{
					this.DataReceived = false;
					byte[] array = this.ReceiveBuffer;
					int num2 = this.WritePos;
					bool flag3 = this.DataSink != null;
					if (flag3)
					{
						// When DataSink.sO() is true, data is read synchronously into the ring
						// buffer at WritePos. WritePos then advances through WrapIndex and the
						// input is processed without touching the socket.
						bool flag4 = this.DataSink.sO();
						if (flag4)
						{
							int num3 = this.DataSink.yX(array, num2, num);
							this.Host.f(1, array, num2, num3);
							this.WritePos = this.WrapIndex(this.WritePos, num3);
							this.DataReceived = true;
							this.ProcessInput();
							return;
						}
						// When a sink exists but this path was not taken, the socket reads into
						// the whole SinkBuffer from offset 0 instead of into the ring buffer.
						array = this.SinkBuffer;
						num2 = 0;
						num = this.SinkBuffer.Length;
					}
					try
					{
						TcpSocket.ReceiveCompletion completion = new TcpSocket.ReceiveCompletion();
						completion.Owner = this;
						this.EnsureReceiveArgs(this.CurrentSocket);
						completion.ReceiveArgs = this.receiveArgs;
						completion.ReceiveArgs.SetBuffer(array, num2, num);
						// ReceiveAsync returns false when it finishes synchronously, and in that
						// case the Completed event is not raised. The completion is therefore run
						// on a new thread.
						bool flag5 = !this.CurrentSocket.ReceiveAsync(completion.ReceiveArgs);
						if (flag5)
						{
							new Thread(new ThreadStart(completion.Run)).Start();
						}
					}
					catch (Exception ex)
					{
						this.NotifyFailure(new EdiException(ex));
						try
						{
							// After a failure, a closed channel that still reports IsOpen is
							// marked for a deferred close; otherwise Connect(false, false) is
							// called. Errors from either path are swallowed.
							bool flag6 = this.IsClosed && this.IsOpen();
							if (flag6)
							{
								this.DeferredClose = true;
							}
							else
							{
								this.Connect(false, false);
							}
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Silently does nothing for null or empty data or when not connected. Otherwise sends the
		/// bytes as out-of-band data, and a send error becomes EdiException code 0.
		/// </summary>
		public void SendUrgentData(byte[] data)
		{
			bool flag = data != null && data.Length != 0 && this.IsConnected();
			if (flag)
			{
				try
				{
					this.CurrentSocket.Send(data, 0, data.Length, SocketFlags.OutOfBand);
				}
				catch (Exception ex)
				{
					string text = "Error sending TCP urgent data: " + ex.Message;
					throw new EdiException(0, text);
				}
			}
		}

		/// <summary>
		/// UserValue ends up holding the bytes sent by this call. Closing and WorkerThread tell
		/// OnReset that a write is in progress and on which thread. The startSocket snapshot makes
		/// the write fail with 1117 if the socket is replaced midway.
		/// </summary>
		public override void WriteBytes(byte[] buffer, int offset, int count, int mode, bool blocking)
		{
			this.UserValue = 0;
			try
			{
				this.Closing = true;
				this.WorkerThread = DictionaryUtil.n();
				Socket startSocket = this.CurrentSocket;
				while (count > 0)
				{
					object obj = this.syncRoot;
					lock (obj)
					{
						// In blocking mode this waits until the socket polls writable, a close
						// reason appears, or the socket changes. Between polls it yields through
						// Host.rj or Host.uA.
						while (this.CloseReason == null && blocking && this.CurrentSocket != null && object.ReferenceEquals(startSocket, this.CurrentSocket))
						{
							bool flag2 = this.CurrentSocket.Poll(this.PollTimeout, SelectMode.SelectWrite);
							if (flag2)
							{
								break;
							}
							bool flag3 = this.BlockingYieldTime > 0;
							if (flag3)
							{
								this.Host.rj(this.BlockingYieldTime);
							}
							else
							{
								this.Host.uA();
							}
						}
						bool flag4 = this.CloseReason != null;
						if (flag4)
						{
							throw this.CloseReason;
						}
						this.ThrottleReceive();
						bool flag5 = !object.ReferenceEquals(startSocket, this.CurrentSocket) || this.CurrentSocket == null;
						if (flag5)
						{
							throw new EdiException(1117, "Action impossible while not connected.");
						}
					}
					try
					{
						// Send may accept fewer bytes than asked. For example, count 10 with 4
						// accepted leaves offset+4 and count 6 for the next pass.
						int num = this.CurrentSocket.Send(buffer, offset, count, SocketFlags.None);
						this.Host.rs(num);
						bool flag6 = mode != 1;
						if (flag6)
						{
							this.NotifyOutput(num, (num < buffer.Length) ? StringUtil2.a(buffer, offset, num) : buffer);
						}
						this.UserValue += num;
						offset += num;
						count -= num;
						object obj2 = this.syncRoot;
						lock (obj2)
						{
							this.RateSampleStart = ArrayUtil.o();
							this.RateBytes += num;
						}
						// A non-blocking write stops after the first successful Send, so the
						// caller must check UserValue for a partial send.
						bool flag7 = !blocking;
						if (flag7)
						{
							break;
						}
					}
					catch (Exception ex)
					{
						// Any exception other than a SocketException for which EdiException.E
						// gives 10035 ends the connection: the socket is reset, closure is
						// reported if still connected, and the error is rethrown.
						bool flag9 = !(ex is SocketException) || EdiException.E(ex) != 10035;
						if (flag9)
						{
							EdiException error = new EdiException(ex);
							object obj3 = this.syncRoot;
							lock (obj3)
							{
								this.Closing = false;
								bool flag12 = this.CurrentSocket != null && this.CurrentSocket.Connected;
								if (flag12)
								{
									this.OnReset();
									this.NotifyClosed(error);
								}
							}
							throw error;
						}
						object obj2 = this.syncRoot;
						lock (obj2)
						{
							// Otherwise a WritePoller thread watches for writability. Non-blocking
							// callers get error 135 at once, while blocking callers wait until
							// PollWritable sets WriteReady, then clear it and retry.
							TcpSocket.WritePoller poller = new TcpSocket.WritePoller();
							poller.Owner = this;
							poller.State = new TcpSocket.PollState(this.CurrentSocket, blocking);
							new Thread(new ThreadStart(poller.Run)).Start();
							bool flag14 = !blocking;
							if (flag14)
							{
								base.NotifyWouldBlock();
								throw new EdiException(135, "Operation would block.");
							}
							while (!this.WriteReady)
							{
								try
								{
									this.Host.uA();
								}
								catch (Exception ex2)
								{
									// Tells the poller that nobody is waiting any more, so it
									// takes its non-blocking path when the socket becomes
									// writable.
									poller.State.IsBlocking = false;
									throw ex2;
								}
							}
							this.WriteReady = false;
						}
					}
				}
				// Everything was written, so the next write does not wait for a poller.
				this.WriteReady = true;
			}
			finally
			{
				this.Closing = false;
				this.WorkerThread = null;
			}
		}

		/// <summary>
		/// Resets the ring-buffer positions and Host.O before anything else. A missing remote
		/// address throws 102, with the message chosen by Host.VZ().
		/// </summary>
		protected override void BeginConnect()
		{
			this.Host.O = null;
			this.ReadPos = (this.ScanPos = (this.WritePos = 0));
			this.ConnectionState = 0;
			bool flag = this.remoteAddress == null;
			if (flag)
			{
				bool flag2 = this.Host.VZ();
				if (flag2)
				{
					throw new EdiException(102, "The FirewallHost address is invalid.");
				}
				throw new EdiException(102, "The RemoteHost address is invalid.");
			}
			else
			{
				bool flag3 = this.localAddress == null;
				if (flag3)
				{
					// IPAddress does not overload ==, so the checks below swap only the static
					// wildcard instances, never an explicit local address. For example, with IPv6
					// preferred, IPAddress.Any becomes IPAddress.IPv6Any.
					this.localAddress = (this.preferIPv6 ? IPAddress.IPv6Any : IPAddress.Any);
				}
				bool flag4 = this.localAddress == IPAddress.IPv6Any && !this.preferIPv6;
				if (flag4)
				{
					this.localAddress = IPAddress.Any;
				}
				else
				{
					bool flag6 = this.localAddress == IPAddress.Any && this.preferIPv6;
					if (flag6)
					{
						this.localAddress = IPAddress.IPv6Any;
					}
				}
				// A socket supplied to the constructor is adopted as is, with no address family
				// checks.
				bool flag8 = this.BaseSocket != null;
				if (flag8)
				{
					this.CurrentSocket = this.BaseSocket;
					this.BaseSocket = null;
				}
				else
				{
					bool flag9 = this.GetIPVersion() == 3;
					if (flag9)
					{
						this.Host.XA(3, "HappyEyeballs: Local Address: " + this.localHost + ", Remote Address: " + this.remoteHost, "Info");
						// A cached result reuses the addresses from an earlier success. Without
						// one, a single IPv6 attempt is made through TryConnect; if it fails, the
						// host names are resolved again through DictionaryUtil.b with false.
						this.happyEyeballs.Resolve(this.localHost, this.remoteHost);
						bool flag10 = this.happyEyeballs.HasResult();
						if (flag10)
						{
							bool flag11 = this.happyEyeballs.GetRemoteAddress() != null;
							if (flag11)
							{
								this.remoteAddress = this.happyEyeballs.GetRemoteAddress();
								this.localAddress = this.happyEyeballs.GetLocalAddress();
							}
							this.Host.XA(3, "HappyEyeballs: Connect to remote host with " + (this.happyEyeballs.GetUseIPv6() ? "IPv6" : "IPv4"), "Info");
						}
						else
						{
							this.CurrentSocket = this.happyEyeballs.TryConnect(this.localPort, this.remotePort, this.GetReconnecting());
							bool flag12 = this.CurrentSocket == null;
							if (flag12)
							{
								this.Host.XA(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");
								try
								{
									IPAddress localAddr = StringUtil2.TQ(this.localHost) ? IPAddress.Any : DictionaryUtil.b(this.localHost, false);
									IPAddress remoteAddr = DictionaryUtil.b(this.remoteHost, false);
									this.remoteAddress = remoteAddr;
									this.localAddress = localAddr;
								}
								catch (Exception)
								{
								}
							}
							else
							{
								this.Host.XA(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
							}
						}
					}
					// A new socket is created unless TryConnect returned a connected one. Its
					// family comes from remoteAddress.
					bool flag15 = this.CurrentSocket == null || !this.CurrentSocket.Connected;
					if (flag15)
					{
						this.CurrentSocket = new Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					}
					bool flag16 = this.GetReconnecting();
					if (flag16)
					{
						// Reconnection attempts set the socket's time-to-live to 1.
						this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, 1);
					}
				}
				// An unconnected socket is connected on a separate thread; a socket that is
				// already connected goes straight to OnSocketConnected.
				bool flag17 = !this.CurrentSocket.Connected;
				if (flag17)
				{
					new Thread(new ThreadStart(this.RunConnect)).Start();
				}
				else
				{
					this.OnSocketConnected(this.CurrentSocket);
				}
				return;
			}
		}

		/// <summary>
		/// Runs on the connect thread. It gives up if BeginConnect has since replaced the socket.
		/// Errors are stored in CloseReason rather than thrown, and OnSocketConnected then reports
		/// them.
		/// </summary>
		private void ConnectSocket(object socket)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = socket != this.CurrentSocket;
				if (flag2)
				{
					return;
				}
				this.connectPending = true;
			}
			bool connectFailed = true;
			try
			{
				bool flag4 = !this.CurrentSocket.Connected;
				if (flag4)
				{
					bool flag5 = this.localPort == 0 && this.GetReady();
					if (flag5)
					{
						bool flag6 = false;
						// With no local port set and GetReady() true, ports are tried upward from
						// 512 plus ArrayUtil.o() modulo 300, up to 999. For example, a remainder
						// of 123 tries 635 through 999, and if none binds the error is 5001.
						for (int i = 512 + (int)(ArrayUtil.o() % 300L); i < 1000; i++)
						{
							try
							{
								this.CurrentSocket.Bind(new IPEndPoint(this.localAddress, i));
								flag6 = true;
								break;
							}
							catch (SocketException)
							{
								this.Host.rs(0);
							}
						}
						bool flag7 = !flag6;
						if (flag7)
						{
							this.CloseReason = new EdiException(5001, "All addresses are in use at this moment.");
						}
					}
					else
					{
						try
						{
							this.CurrentSocket.Bind(new IPEndPoint(this.localAddress, this.localPort));
						}
						catch (Exception ex2)
						{
							// A failed bind on port 0 is ignored when EmptyBytes.k() is true, and
							// Connect then picks the local endpoint itself. Any other bind failure
							// becomes error 5001.
							bool flag8 = !EmptyBytes.k() || this.localPort != 0;
							if (flag8)
							{
								bool flag9 = this.localPort == 0;
								if (flag9)
								{
									this.CloseReason = new EdiException(ex2, 5001, string.Format("Could not bind to LocalAddress ({0}). Error: {1}", this.localAddress, ex2.Message));
								}
								else
								{
									this.CloseReason = new EdiException(ex2, 5001, string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", this.localAddress, this.localPort, ex2.Message));
								}
							}
						}
					}
					bool flag10 = this.CloseReason == null;
					if (flag10)
					{
						try
						{
							this.CurrentSocket.Connect(new IPEndPoint(this.remoteAddress, this.remotePort));
						}
						catch (Exception ex3)
						{
							this.CloseReason = new EdiException(ex3, 700, "Connection failed: " + ex3.Message);
						}
					}
				}
				// DirectBuffer matches the ReceiveBuffer length when Host.iV is set, and is null
				// otherwise.
				this.DirectBuffer = (this.Host.iV ? new byte[this.ReceiveBuffer.Length] : null);
				connectFailed = this.CloseReason != null;
				this.OnSocketConnected(this.CurrentSocket);
			}
			catch
			{
			}
			// For IPVersion 3, a success caches the family actually used for the next
			// BeginConnect. A failure resets the state so that the next attempt resolves again.
			bool flag11 = this.GetIPVersion() == 3;
			if (flag11)
			{
				bool flag12 = !connectFailed;
				if (flag12)
				{
					this.happyEyeballs.SetHasResult(true);
					this.happyEyeballs.SetUseIPv6(this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
					this.Host.XA(3, "HappyEyeballs: Connected to remote host with " + (this.happyEyeballs.GetUseIPv6() ? "IPv6" : "IPv4") + " successfully", "Info");
				}
				else
				{
					this.Host.XA(3, "Failed to connect to the remote host", "Info");
					this.happyEyeballs.Reset();
				}
			}
		}

		/// <summary>
		/// Pushes the stored options onto a newly connected socket. When one is rejected, the
		/// stored field is read back from the socket so the getters report what is really in
		/// effect. Buffer sizes of 2048 or less are left at the system value.
		/// </summary>
		private void ApplySocketOptions()
		{
			this.CurrentSocket.Blocking = this.BlockingWrites;
			try
			{
				this.CurrentSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this.debugEnabled ? 1 : 0);
			}
			catch
			{
				try
				{
					this.debugEnabled = ((int)this.CurrentSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1);
				}
				catch
				{
				}
			}
			try
			{
				this.ApplyKeepAlive(this.keepAliveEnabled);
			}
			catch
			{
				try
				{
					this.keepAliveEnabled = ((int)this.CurrentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1);
				}
				catch
				{
				}
			}
			try
			{
				bool flag = this.receiveBufferSize > 2048;
				if (flag)
				{
					this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);
				}
			}
			catch
			{
				try
				{
					this.receiveBufferSize = (int)this.CurrentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch
				{
				}
			}
			try
			{
				bool flag2 = this.sendBufferSize > 2048;
				if (flag2)
				{
					this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
				}
			}
			catch
			{
				try
				{
					this.sendBufferSize = (int)this.CurrentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch
				{
				}
			}
			LingerOption lingerOption = null;
			try
			{
				bool flag3 = this.lingerEnabled;
				if (flag3)
				{
					bool flag4 = this.lingerTime == 0;
					if (flag4)
					{
						lingerOption = new LingerOption(false, 0);
					}
					else
					{
						lingerOption = new LingerOption(true, this.lingerTime);
					}
				}
				else
				{
					lingerOption = new LingerOption(true, 0);
				}
				this.CurrentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, lingerOption);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Closes the socket in stages: receive is shut first, then it waits while a write is in
		/// progress and the state is neither 0 nor 2, then send is shut and the socket closed. Each
		/// failure is reported but does not stop the sequence.
		/// </summary>
		protected override void OnReset()
		{
			this.DataReceived = (this.AutoProcess = false);
			bool flag = this.CurrentSocket != null;
			if (flag)
			{
				bool flag2 = !this.connectPending || this.CurrentSocket.Connected;
				if (flag2)
				{
					try
					{
						this.CurrentSocket.Shutdown(SocketShutdown.Receive);
					}
					catch (Exception ex)
					{
						this.NotifyFailure(new EdiException(ex));
					}
					while (this.Closing && this.ConnectionState != 0 && this.ConnectionState != 2)
					{
						// Stops waiting when called from the writing thread itself, since that
						// thread could never finish the write it is blocked in.
						bool flag3 = this.WorkerThread == DictionaryUtil.n();
						if (flag3)
						{
							break;
						}
						this.Host.uA();
					}
					try
					{
						this.CurrentSocket.Shutdown(SocketShutdown.Send);
					}
					catch (Exception ex2)
					{
						this.NotifyFailure(new EdiException(ex2));
					}
				}
				try
				{
					this.CurrentSocket.Close();
				}
				catch (Exception ex3)
				{
					this.NotifyFailure(new EdiException(ex3));
				}
				this.CurrentSocket = null;
			}
			// Clears the buffer positions and disposes the receive args, so the next socket starts
			// with fresh args.
			this.ReadPos = (this.ScanPos = (this.WritePos = 0));
			this.ConnectionState = 0;
			bool flag5 = this.receiveArgs != null;
			if (flag5)
			{
				this.receiveArgs.Dispose();
				this.receiveArgs = null;
			}
		}

		/// <summary>
		/// Polls the asynchronous lookup with Host.rj(1). The first address is the default,
		/// replaced by the first one of the preferred family; for example, [IPv6, IPv4] with IPv4
		/// preferred gives the IPv4 entry. An empty list or a lookup error ends up in Host.O.
		/// </summary>
		private void ResolveLocalHost(object token)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = token != this.localResolveToken;
				if (!flag2)
				{
					try
					{
						Task<IPHostEntry> hostEntryAsync = Dns.GetHostEntryAsync(this.localHost);
						while (!hostEntryAsync.IsCompleted)
						{
							this.Host.rj(1);
						}
						IPHostEntry result = hostEntryAsync.Result;
						this.localAddress = result.AddressList[0];
						for (int i = 0; i < result.AddressList.Length; i++)
						{
							bool flag3 = result.AddressList[i].AddressFamily == (this.preferIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
							if (flag3)
							{
								this.localAddress = result.AddressList[i];
								break;
							}
						}
					}
					catch (Exception ex)
					{
						this.Host.O = new EdiException(ex);
					}
					this.localResolveToken = null;
					DictionaryUtil.Y(this.syncRoot);
				}
			}
		}

		/// <summary>
		/// Same selection as ResolveLocalHost but with a synchronous lookup. For IPVersion 2 the
		/// preferred family is then set to the resolved address's family, and a mismatched local
		/// address is dropped.
		/// </summary>
		private void ResolveRemoteHost(object token)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				bool flag2 = token != this.remoteResolveToken;
				if (!flag2)
				{
					try
					{
						IPHostEntry hostEntry = Dns.GetHostEntry(this.remoteHost);
						this.remoteAddress = hostEntry.AddressList[0];
						for (int i = 0; i < hostEntry.AddressList.Length; i++)
						{
							bool flag3 = hostEntry.AddressList[i].AddressFamily == (this.preferIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
							if (flag3)
							{
								this.remoteAddress = hostEntry.AddressList[i];
								break;
							}
						}
						bool flag4 = this.ipVersion == 2;
						if (flag4)
						{
							this.preferIPv6 = (this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
							bool flag5 = this.localAddress != null && this.localAddress.AddressFamily != this.remoteAddress.AddressFamily;
							if (flag5)
							{
								this.localAddress = null;
							}
						}
					}
					catch (Exception ex)
					{
						this.Host.O = new EdiException(ex);
					}
					DictionaryUtil.Y(this.syncRoot);
				}
			}
		}

		/// <summary>
		/// Reuses the args while they belong to the given socket. Otherwise the old handler is
		/// detached, the args are disposed, and new args are tagged with the socket through
		/// UserToken so completions can be matched later.
		/// </summary>
		private void EnsureReceiveArgs(object socket)
		{
			bool flag = this.receiveArgs != null && this.receiveArgs.UserToken == socket;
			if (!flag)
			{
				bool flag2 = this.receiveArgs != null;
				if (flag2)
				{
					this.receiveArgs.Completed -= this.OnReceiveCompleted;
					this.receiveArgs.Dispose();
					this.receiveArgs = null;
				}
				bool flag3 = socket != null;
				if (flag3)
				{
					this.receiveArgs = new SocketAsyncEventArgs();
					this.receiveArgs.SocketFlags = SocketFlags.None;
					this.receiveArgs.Completed += this.OnReceiveCompleted;
					this.receiveArgs.UserToken = socket;
				}
			}
		}

		private void OnReceiveCompleted(object sender, SocketAsyncEventArgs args)
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				try
				{
					bool flag2 = !StringUtil2.TQ(this.Host.k());
					if (flag2)
					{
						// Completions run on pool threads, so the culture names from Host.k() and
						// Host.q() are applied to the thread here. Invalid names are ignored.
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.Host.k());
					}
					bool flag3 = !StringUtil2.TQ(this.Host.q());
					if (flag3)
					{
						Thread.CurrentThread.CurrentCulture = new CultureInfo(this.Host.q());
					}
				}
				catch
				{
				}
				// Completions from a socket that has since been replaced are dropped without
				// touching the buffer.
				bool flag4 = args.UserToken != this.CurrentSocket;
				if (!flag4)
				{
					int bytesTransferred = args.BytesTransferred;
					SocketException ex = null;
					// Errors are considered only when GetAutoReceive() is true. Abort and reset
					// errors become the close reason only while a write is in progress, whereas
					// other errors always do. OnBytesReceived runs in every case.
					bool flag5 = args.SocketError != SocketError.Success && this.GetAutoReceive();
					if (flag5)
					{
						ex = new SocketException((int)args.SocketError);
						SocketError socketError = args.SocketError;
						bool flag6 = socketError == SocketError.OperationAborted || socketError == SocketError.NetworkReset || socketError == SocketError.ConnectionAborted || socketError == SocketError.ConnectionReset;
						if (flag6)
						{
							bool flag7 = !this.Closing;
							if (flag7)
							{
								ex = null;
							}
						}
						bool flag8 = ex != null;
						if (flag8)
						{
							this.CloseReason = new EdiException(ex);
						}
					}
					this.OnBytesReceived(bytesTransferred);
				}
			}
		}

		/// <summary>
		/// Runs on the poller thread and exits quietly if the socket changes. It polls every 1000
		/// microseconds and, for non-blocking writers, also waits through Host.rj(1) between tries.
		/// </summary>
		private void PollWritable(object state)
		{
			TcpSocket.PollState pollState = (TcpSocket.PollState)state;
			object socket = pollState.Socket;
			object obj = this.syncRoot;
			lock (obj)
			{
				while (!this.WriteReady)
				{
					bool flag2 = this.CurrentSocket == null || socket != this.CurrentSocket;
					if (flag2)
					{
						return;
					}
					try
					{
						this.WriteReady = this.CurrentSocket.Poll(1000, SelectMode.SelectWrite);
						DictionaryUtil.V(this.syncRoot, 10);
						bool flag4 = !pollState.IsBlocking;
						if (flag4)
						{
							this.Host.rj(1);
						}
					}
					catch (Exception)
					{
					}
				}
				// Marks the socket writable for the blocked writer. For non-blocking writers, who
				// already got error 135, it calls NotifyDisconnect.
				bool flag7 = socket != this.CurrentSocket;
				if (!flag7)
				{
					this.WriteReady = true;
					bool flag8 = !pollState.IsBlocking;
					if (flag8)
					{
						this.NotifyDisconnect();
					}
					DictionaryUtil.Y(this.syncRoot);
				}
			}
		}

		/// <summary>
		/// Reached after every connect attempt, successful or not. A connected socket gets its
		/// options, state 1, and WriteReady and DataReceived set so sending and StartSinkReceive
		/// can begin. Otherwise the state is reset and CloseReason is reported and cleared. Any
		/// exception escaping is swallowed because this runs on a worker thread.
		/// </summary>
		private void OnSocketConnected(object socket)
		{
			try
			{
				object obj = this.syncRoot;
				lock (obj)
				{
					this.connectPending = false;
					bool flag2 = this.CurrentSocket != null && this.CurrentSocket.Connected;
					if (flag2)
					{
						this.ApplySocketOptions();
						this.ConnectionState = 1;
						this.WriteReady = (this.DataReceived = true);
						try
						{
							this.CompleteClose();
						}
						catch (EdiException ex)
						{
							// Error 303, when Host.p() names a file that does not exist, is
							// reported through HandleError after a reset. Any other EdiException
							// propagates to the outer catch.
							bool flag3 = ex.n() == 303 && this.Host.p().Length > 0 && !File.Exists(this.Host.p());
							if (flag3)
							{
								try
								{
									this.ResetState();
								}
								catch
								{
								}
								this.HandleError(ex);
								return;
							}
							throw ex;
						}
						// The socket may have been replaced during CompleteClose; in that case,
						// input for the old socket is not processed.
						bool flag4 = socket != this.CurrentSocket;
						if (flag4)
						{
							return;
						}
						this.ProcessInput();
					}
					else
					{
						this.ResetState();
						this.HandleError(this.CloseReason);
						this.CloseReason = null;
					}
					DictionaryUtil.Y(this.syncRoot);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Thread entry point that passes the token as it stands when the thread starts.
		/// </summary>
		private void RunRemoteResolve()
		{
			this.ResolveRemoteHost(this.remoteResolveToken);
		}

		private void RunLocalResolve()
		{
			this.ResolveLocalHost(this.localResolveToken);
		}

		private void RunConnect()
		{
			this.ConnectSocket(this.CurrentSocket);
		}

		/// <summary>
		/// Snapshot handed to the poller thread. WriteBytes clears IsBlocking when its waiting
		/// writer gives up.
		/// </summary>
		private sealed class PollState
		{
			public object Socket;

			public bool IsBlocking;

			public PollState(object socket, bool isBlocking)
			{
				this.Socket = socket;
				this.IsBlocking = isBlocking;
			}
		}

		/// <summary>
		/// Caches, per pair of local and remote host strings, whether a connection method has been
		/// decided and whether it uses IPv6. ConnectSocket fills it in after each attempt.
		/// </summary>
		private sealed class HappyEyeballsState
		{
			private bool hasResult;

			private bool useIPv6;

			public IPAddress LocalAddress;

			public IPAddress RemoteAddress;

			private string localHost = "";

			private string remoteHost = "";

			private int fallbackDelay = 300;

			public bool HasResult()
			{
				return this.hasResult;
			}

			public void SetHasResult(bool value)
			{
				this.hasResult = value;
			}

			public bool GetUseIPv6()
			{
				return this.useIPv6;
			}

			public void SetUseIPv6(bool value)
			{
				this.useIPv6 = value;
			}

			public IPAddress GetLocalAddress()
			{
				return this.LocalAddress;
			}

			public IPAddress GetRemoteAddress()
			{
				return this.RemoteAddress;
			}

			public void Resolve(string local, string remote)
			{
				bool flag = !this.localHost.Equals(local) || !this.remoteHost.Equals(remote);
				if (flag)
				{
					this.localHost = local;
					this.remoteHost = remote;
					this.LocalAddress = null;
					this.RemoteAddress = null;
					bool flag2 = local.Length == 0;
					bool flag3 = this.IsIPv4Literal(local);
					bool flag4 = this.IsIPv6Literal(local);
					bool flag5 = this.IsIPv4Literal(remote);
					bool flag6 = this.IsIPv6Literal(remote);
					bool flag7 = flag2 && (flag5 | flag6);
					if (flag7)
					{
						this.hasResult = true;
						this.useIPv6 = flag6;
					}
					else
					{
						bool flag8 = !flag2 && (flag3 | flag4 | flag5 | flag6);
						if (flag8)
						{
							this.hasResult = true;
							this.useIPv6 = flag6;
						}
						else
						{
							this.hasResult = false;
							this.useIPv6 = true;
						}
					}
				}
			}

			/// <summary>
			/// Forgets the host pair, so the next Resolve call recomputes even for the same hosts.
			/// </summary>
			public void Reset()
			{
				this.hasResult = false;
				this.useIPv6 = false;
				this.localHost = "";
				this.remoteHost = "";
			}

			/// <summary>
			/// Makes one synchronous attempt using the addresses DictionaryUtil.b returns with
			/// true, binding to IPv6Any when no local host is set. Success records both addresses
			/// and the result; failure returns null with useIPv6 set to false.
			/// </summary>
			public Socket TryConnect(int localPort, int remotePort, bool setTimeToLive)
			{
				IPAddress ipaddress = IPAddress.IPv6Any;
				IPAddress ipaddress2 = null;
				try
				{
					bool flag = !StringUtil2.TQ(this.localHost);
					if (flag)
					{
						ipaddress = DictionaryUtil.b(this.localHost, true);
					}
					ipaddress2 = DictionaryUtil.b(this.remoteHost, true);
					Socket socket = new Socket(ipaddress2.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					bool v = setTimeToLive;
					if (v)
					{
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, 1);
					}
					socket.Bind(new IPEndPoint(ipaddress, localPort));
					socket.Connect(new IPEndPoint(ipaddress2, remotePort));
					this.useIPv6 = true;
					this.hasResult = true;
					this.LocalAddress = ipaddress;
					this.RemoteAddress = ipaddress2;
					return socket;
				}
				catch (Exception)
				{
					this.useIPv6 = false;
				}
				return null;
			}

			/// <summary>
			/// Empty and unparsable strings count as non-literals; only parsed IPv6 addresses
			/// return true.
			/// </summary>
			private bool IsIPv6Literal(string host)
			{
				bool result;
				bool flag = host.Length == 0;
				if (flag)
				{
					result = false;
				}
				else
				{
					IPAddress ipaddress = null;
					bool flag2 = !IPAddress.TryParse(host, out ipaddress);
					if (flag2)
					{
						result = false;
					}
					else
					{
						result = (ipaddress.AddressFamily == AddressFamily.InterNetworkV6);
					}
				}
				return result;
			}

			private bool IsIPv4Literal(string host)
			{
				bool result;
				bool flag = host.Length == 0;
				if (flag)
				{
					result = false;
				}
				else
				{
					IPAddress ipaddress = null;
					bool flag2 = !IPAddress.TryParse(host, out ipaddress);
					if (flag2)
					{
						result = false;
					}
					else
					{
						result = (ipaddress.AddressFamily == AddressFamily.InterNetwork);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Carries the args to a new thread when ReceiveAsync completes synchronously and the
		/// Completed event will not fire.
		/// </summary>
		private sealed class ReceiveCompletion
		{
			public SocketAsyncEventArgs ReceiveArgs;

			public TcpSocket Owner;

			internal void Run()
			{
				this.Owner.OnReceiveCompleted(this.Owner, this.ReceiveArgs);
			}
		}

		/// <summary>
		/// Thread entry that runs PollWritable with the state captured when a write would block.
		/// </summary>
		private sealed class WritePoller
		{
			public TcpSocket.PollState State;

			public TcpSocket Owner;

			internal void Run()
			{
				this.Owner.PollWritable(this.State);
			}
		}
	}
}
