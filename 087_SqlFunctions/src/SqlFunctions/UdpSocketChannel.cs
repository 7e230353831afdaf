/*
 * Wraps a .NET datagram Socket with stored settings, non-blocking sends and an asynchronous
 * receive loop that keeps re-arming itself. Properties are read or written by name through
 * ReadOrWriteProperty. Its setters mostly store values while inactive and push them to the live
 * socket when active. SetActive(true) runs OpenSocket, which creates and binds the socket, applies
 * the stored options, optionally connects and posts the first receive; SetActive(false) and Close
 * go through CloseSocket. Each finished receive lands in OnReceiveCompleted, which copies the
 * bytes to OnDataReceived and calls StartReceive again; callbacks compare the socket they were
 * started for with the current one and drop stale completions.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace SqlFunctions{
	/// <summary>
	/// Socket settings live in plain fields until a socket exists; derived classes can change the
	/// socket type, protocol and link-local choice and override the OnDataReceived, OnSendReady and
	/// OnError hooks.
	/// </summary>
	class UdpSocketChannel : JsonReaderBase {
		private String                            remoteHost                               = "";
		private String                            lastRemoteHost                           = "";
		private int                               remotePort                               = 0;
		private String                            localHost                                = "";
		private int                               localPort                                = 0;
		/// <summary>
		/// OpenSocket replaces this with a new array of maxPacketSize bytes, and StartReceive
		/// offers that many bytes to each receive.
		/// </summary>
		private byte[]                             receiveBuffer                            = new byte[4096];
		private bool                              active                                   = false;
		/// <summary>
		/// Starts at 65536 when PlatformInfo.n() is below 6 and 0 otherwise; ApplySocketOptions
		/// only pushes sizes above 2048, so 0 leaves the socket's own default in place.
		/// </summary>
		private int                               inBufferSize                             = PlatformInfo.n() < 6 ? 65536 : 0;
		private int                               outBufferSize                            = PlatformInfo.n() < 6 ? 65536 : 0;
		private bool                              receiveEnabled                           = true;
		/// <summary>
		/// Fixes the receive buffer size at open time; SetMaxPacketSize refuses changes while
		/// active, so the buffer and this value stay in step.
		/// </summary>
		private int                               maxPacketSize                            = 4096;
		/// <summary>
		/// When true, OpenSocket connects to the remote endpoint right after binding, and
		/// SetRemoteHost and SetRemotePort refuse changes while active.
		/// </summary>
		private bool                              connectOnBind                            = false;
		private bool                              dontRoute                                = false;
		protected bool                            useIPv6                                  = false;
		/// <summary>
		/// Holds 0, 1 or 2 from the UseIPv6 property; with 2, SetLocalHost and SetRemoteHost set
		/// useIPv6 from the family of a literal address they parse.
		/// </summary>
		protected int                             ipVersionSetting                         = 0;
		/// <summary>
		/// Gates SendBuffer: OpenSocket sets it, SendBuffer clears it for the length of each send,
		/// and it stays false after a would-block send until WaitForWritable sees the socket
		/// writable again.
		/// </summary>
		private bool                              readyToSend                              = false;
		protected int                             timeToLive                               = 0;
		private bool                              shareLocalPort                           = false;
		protected bool                            dontFragment                             = false;
		protected int                             typeOfService                            = 0;
		/// <summary>
		/// QOSTrafficType names map to 0 through 5 in the order ReadOrWriteProperty tests them; any
		/// other value is stored as a number.
		/// </summary>
		protected short                           trafficType                              = 0;
		protected nint                            nativeHandle                             = IntPtr.Zero;
		protected int                             sendCount                                = 0;
		internal UdpSocketChannel(Object aa)
		: base(aa) {
		}
		public virtual void Reset() {
			ResetState();
		}
		/// <summary>
		/// Returns the fields to their starting values; no socket method is called, so a socket
		/// that is open is not closed by this method.
		/// </summary>
		protected  internal virtual void ResetState() {
			this.maxPacketSize = 4096;
			this.receiveBuffer = new byte[4096];
			this.remoteHost = "";
			this.remotePort = 0;
			this.localHost = "";
			this.localPort = 0;
			this.active = false;
			this.inBufferSize = PlatformInfo.n() < 6 ? 65536 : 0;
			this.outBufferSize = PlatformInfo.n() < 6 ? 65536 : 0;
			this.receiveEnabled = true;
			this.connectOnBind = false;
			this.dontRoute = false;
			this.useIPv6 = false;
			this.readyToSend = false;
			this.timeToLive = 0;
			this.shareLocalPort = false;
			this.typeOfService = 0;
			this.trafficType = 0;
			this.priority = 0;
			this.nativeHandle = IntPtr.Zero;
			this.sendCount = 0;
			this.hostChangeCount = 0;
			this.socket = (Socket)( null );
			this.localAddress = (IPAddress)( null );
			this.localEndPoint = (EndPoint)( null );
			this.remoteAddress = (IPAddress)( null );
			this.remoteEndPoint = (EndPoint)( null );
			this.receiveEndPoint = (EndPoint)( null );
			this.destinationAddress = null;
			this.addressFamily = AddressFamily.Unknown;
			this.capturePacketInfo = false;
		}
		public override void OnActiveChanged(bool aa) {
			base.OnActiveChanged(aa);
		}
		/// <summary>
		/// Each branch is picked by aa.e with a property name; when aa.f() is false the value from
		/// aa is applied and "" returned, otherwise the current value is returned as text. Names
		/// that match nothing here go to the base class.
		/// </summary>
		protected  internal override String ReadOrWriteProperty(ConfigItem aa) {
			// MaxPacketSize and MaxMessageSize are two names for the same setting.
			if (aa.e("MaxPacketSize") || aa.e("MaxMessageSize")) {
				if (!aa.f()) {
					this.SetMaxPacketSize(aa.z());
					return "";
				}
				else {
					// Appending "" turns the number into decimal text, so the default gives
					// "4096".
					return ((String)( GetMaxPacketSize() + "" ));
				}
			}
			else {
				if (aa.e("InBufferSize")) {
					if (!aa.f()) {
						this.SetInBufferSize(aa.z());
						return "";
					}
					else {
						return ((String)( GetInBufferSize() + "" ));
					}
				}
				else {
					if (aa.e("OutBufferSize")) {
						if (!aa.f()) {
							this.SetOutBufferSize(aa.z());
							return "";
						}
						else {
							return ((String)( GetOutBufferSize() + "" ));
						}
					}
					else {
						if (aa.e("AbsoluteTimeout")) {
							if (!aa.f()) {
								this.P(aa.b());
								return "";
							}
							else {
								return ((String)( w() + "" ));
							}
						}
						else {
							if (aa.e("TimeToLive")) {
								// SetTimeToLive brings out-of-range values to 255; this branch has
								// no return of its own and ends at the final return "".
								if (!aa.f()) {
									this.SetTimeToLive(aa.z());
								}
								else {
									return ((String)( this.GetTimeToLive() + "" ));
								}
							}
							else {
								if (aa.e("QOSFlags")) {
									if (!aa.f()) {
										this.SetTypeOfService(aa.z());
										return "";
									}
									else {
										return ((String)( GetTypeOfService() + "" ));
									}
								}
								else {
									if (aa.e("ShareLocalPort")) {
										if (!aa.f()) {
											this.SetShareLocalPort(aa.b());
											return "";
										}
										else {
											// A bool appended to "" gives "True" or "False".
											return ((String)( GetShareLocalPort() + "" ));
										}
									}
									else {
										if (aa.e("SocketHandle")) {
											if (!aa.f()) {
												// AttachSocket casts what it is given to Socket, so
												// a value of any other type throws there.
												this.AttachSocket(aa.u());
												return "";
											}
											else {
												return ((String)( GetSocket() + "" ));
											}
										}
										else {
											if (aa.e("UseIPv6")) {
												if (!aa.f()) {
													// The text "2" selects automatic family choice
													// (ipVersionSetting 2) with IPv6 as the starting
													// default; any other value goes through aa.b() and
													// gives setting 1 or 0.
													if (( aa.u() ).Trim().Equals(((String)( 2 + "" )))) {
														this.useIPv6 = true;
														this.ipVersionSetting = 2;
													}
													else {
														this.useIPv6 = aa.b();
														this.ipVersionSetting = ( this.useIPv6 ? 1 : 0 );
													}
												}
												else {
													return ((String)( useIPv6 + "" ));
												}
											}
											else {
												if (aa.e("QOSTrafficType")) {
													if (!aa.f()) {
														// When ByteUtility.QK matches none of the six names,
														// the value is read numerically through aa.z() and
														// cut to a short.
														if (ByteUtility.QK(aa.u(), "BestEffort")) {
															this.trafficType = 0;
														}
														else {
															if (ByteUtility.QK(aa.u(), "Background")) {
																this.trafficType = 1;
															}
															else {
																if (ByteUtility.QK(aa.u(), "ExcellentEffort")) {
																	this.trafficType = 2;
																}
																else {
																	if (ByteUtility.QK(aa.u(), "AudioVideo")) {
																		this.trafficType = 3;
																	}
																	else {
																		if (ByteUtility.QK(aa.u(), "Voice")) {
																			this.trafficType = 4;
																		}
																		else {
																			if (ByteUtility.QK(aa.u(), "Control")) {
																				this.trafficType = 5;
																			}
																			else {
																				this.trafficType = ((short)( aa.z() ));
																			}
																		}
																	}
																}
															}
														}
													}
													else {
														return ((String)( this.trafficType + "" ));
													}
												}
												else {
													// When set, StartReceive posts
													// ReceiveMessageFromAsync instead of
													// ReceiveFromAsync, and each completion records the
													// packet's destination address for the
													// DestinationAddress property.
													if (aa.e("CaptureIPPacketInfo")) {
														if (!aa.f()) {
															this.capturePacketInfo = aa.b();
														}
														else {
															if (!this.capturePacketInfo) {
																return "False";
															}
															else {
																return "True";
															}
														}
													}
													else {
														if (aa.e("DestinationAddress")) {
															// Writes to DestinationAddress are ignored; the
															// value only comes from received packets.
															if (!aa.f()) {}
															else {
																if (this.destinationAddress != null) {
																	return this.destinationAddress.ToString();
																}
																else {
																	return "";
																}
															}
														}
														else {
															if (aa.e("")) {
																if (!aa.f()) {
																	this.priority = aa.z();
																}
																else {
																	return ((String)( this.priority + "" ));
																}
															}
															else {
																if (aa.e("LocalHost")) {
																	if (!aa.f()) {
																		this.SetLocalHost(aa.u());
																	}
																	else {
																		return this.GetLocalHost();
																	}
																}
																else {
																	if (aa.e("LocalPort")) {
																		if (!aa.f()) {
																			this.SetLocalPort(aa.z());
																		}
																		else {
																			return ((String)( GetLocalPort() + "" ));
																		}
																	}
																	else {
																		if (aa.e("LogLevel")) {
																			if (!aa.f()) {
																				this.SetLogLevel(aa.z());
																			}
																			else {
																				return ((String)( GetLogLevel() + "" ));
																			}
																		}
																		else {
																			if (aa.e("AddressFamily")) {
																				if (!aa.f()) {
																					// The integer is cast straight to AddressFamily;
																					// GetAddressFamily uses it whenever it is not
																					// negative.
																					this.addressFamily = (AddressFamily)( aa.z() );
																				}
																				else {
																					return ((String)( ( (int)( addressFamily ) ) + "" ));
																				}
																			}
																			else {
																				if (aa.e("DontFragment")) {
																					if (!aa.f()) {
																						this.dontFragment = aa.b();
																					}
																					else {
																						if (!this.dontFragment) {
																							return "False";
																						}
																						else {
																							return "True";
																						}
																					}
																				}
																				else {
																					// Names not handled in this class are passed on
																					// unchanged.
																					return base.ReadOrWriteProperty(aa);
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Reached by setter branches that do not return themselves.
			return "";
		}
		/// <summary>
		/// Sets the socket used by this instance.
		/// *Internal Use Only*
		/// </summary>
		///
		/// <param name="aa">
		/// The socket object.
		/// </param>
		///
		internal void AttachSocket(Object aa) {
			// An open socket is shut down before the reference is replaced; active is not changed
			// here.
			lock (B) {
				if (this.active) {
					CloseSocket();
				}
				socket = (Socket)aa;
			}
		}
		/// <summary>
		/// Returns the socket in use by this instance.
		/// *Internal Use Only*
		/// </summary>
		///
		/// <returns>
		/// The socket object.
		/// </returns>
		///
		internal Object GetSocket() {
			return socket;
		}
		/// <summary>
		/// Sends one datagram to the remote address and port.
		/// *Internal Use Only*
		/// </summary>
		///
		/// <param name="aa">
		/// Datagram data.
		/// </param>
		///
		internal  void SendBytes(byte[] aa) {
			// Sends the whole array; SendBuffer returns without sending when the length is zero.
			SendBuffer(aa,0,aa.Length);
		}
		/// <summary>
		/// Reads the live value when active, using the IPv6 or IP level to match the socket's
		/// family, and falls back to the cached field if the read fails.
		/// </summary>
		internal virtual int GetTimeToLive() {
			if (active) {
				try {
					this.timeToLive = ( (int)( ( (Socket)socket ).GetSocketOption(( (Socket)socket ).AddressFamily==AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive) ) );
				}
				catch {
				}
			}
			return this.timeToLive;
		}
		internal virtual void SetTimeToLive(int aa) {
			// Values outside 0 to 255 are cached as 255, so both 300 and -1 become 255.
			if (aa >= 0 && aa <= 255) {
				this.timeToLive = aa;
			}
			else {
				this.timeToLive = 255;
			}
			// A value of 0 is only cached, never pushed to the socket; a failing push becomes
			// CngException 700.
			if (active && aa != 0) {
				try {
					( (Socket)socket ).SetSocketOption(( (Socket)socket ).AddressFamily==AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, aa );
				}
				catch (Exception ab){
					String ac = ( "Could not set TimetoLive: " + CngException.v(ab) );
					throw new CngException(700,ac);
				}
			}
		}
		/// <summary>
		/// Same pattern as GetTimeToLive: live value when active, cached field when inactive or
		/// when the read fails.
		/// </summary>
		internal int GetTypeOfService() {
			if (active) {
				try {
					this.typeOfService = ( (int)( ( (Socket)socket ).GetSocketOption(( (Socket)socket ).AddressFamily==AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService) ) );
				}
				catch {
				}
			}
			return this.typeOfService;
		}
		internal void SetTypeOfService(int aa) {
			// No range check; the value is cached first and stays cached even if pushing it to the
			// socket throws 700.
			this.typeOfService = aa;
			if (active) {
				try {
					( (Socket)socket ).SetSocketOption(( (Socket)socket ).AddressFamily==AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, aa );
				}
				catch (Exception ab){
					String ac = ( "Could not set QOSFlags: " + CngException.v(ab) );
					throw new CngException(700,ac);
				}
			}
		}
		internal override void Close() {
			// Both steps run under the same lock as sends and receive completions, so a completion
			// cannot run halfway through the close.
			lock (B) {
				base.Close();
				CloseSocket();
			}
		}
		/// <summary>
		/// This method will set the active state of the component.
		/// *Internal Use Only*
		/// </summary>
		///
		/// <param name="aa">
		/// Pass true if you want to set the Active state to
		/// true; false will reset it.
		/// </param>
		///
		public virtual void SetActive(bool aa) {
			// Activating twice throws 104. If OpenSocket throws, active is never assigned, so the
			// component stays inactive.
			lock (B) {
				if (aa) {
					if (IsActive()) {
						throw new CngException(104,"Control is already Active.");
					}
					OpenSocket();
				}
				else {
					if (IsActive()) {
						CloseSocket();
					}
				}
				// This is assigned only after OpenSocket returns; that lets OpenSocket call
				// SetLocalHost, which refuses while active.
				active = aa;
			}
		}
		/// <summary>
		/// This method will return the active state of the component.
		/// *Internal Use Only*
		/// </summary>
		///
		public virtual bool IsActive() {
			lock (B) {
				return active;
			}
		}

		/// <summary>
		/// Each option is tried on its own. When setting one fails, the field is refreshed from the
		/// socket so its getter reports what is really in effect.
		/// </summary>
		protected virtual void ApplySocketOptions() {
			try {
				// Sizes of 2048 or less, including the 0 default, leave the socket's own buffer
				// size in place.
				if (inBufferSize > 2048) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize );
				}
			}
			catch {
				try {
					inBufferSize = ( (int)( socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer) ) );
				}
				catch {
				}
			}
			try {
				if (outBufferSize > 2048) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize );
				}
			}
			catch {
				try {
					outBufferSize = ( (int)( socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer) ) );
				}
				catch {
				}
			}
			try {
				// The option is only ever switched on here, never off.
				if (dontRoute) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute );
				}
			}
			catch {
				try {
					dontRoute = ( (bool)( socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute) ) );
				}
				catch {
				}
			}
			try {
				socket.SetSocketOption(( (Socket)socket ).AddressFamily==AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, typeOfService );
			}
			catch {
				try {
					typeOfService = ( (int)( socket.GetSocketOption( useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService) ) );
				}
				catch {
				}
			}
			try {
				// SetTimeToLive skips the socket when the value is 0; if it throws, the cached
				// value is replaced with what the socket reports.
				SetTimeToLive(timeToLive);
			}
			catch {
				timeToLive = GetTimeToLive();
			}
			// Broadcast is switched only when its current state differs from IsBroadcastAddress,
			// so a socket already in the right state is left alone.
			if (( (int)( socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) ) ) != 0 != IsBroadcastAddress()) {
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, ( ( IsBroadcastAddress() ) ? 1 : 0 ));
			}
		}

		protected virtual bool UseLinkLocalAddress() {
			return false;
		}
		/// <summary>
		/// If the remote address has a ScopeId above 0, returns the first address from
		/// NetworkAddressList.i(true) with that ScopeId (remote fe80::1%4 picks a local address
		/// with ScopeId 4). Otherwise returns the first address whose text starts with "f",
		/// excluding "::1" forms and "fe80::5efe" prefixes. Throws 118 when nothing qualifies.
		/// </summary>
		protected IPAddress FindLinkLocalAddress() {
			long aa = ( remoteAddress==null ? 0 : remoteAddress.ScopeId );
			ArrayList ab = NetworkAddressList.i(true);
			if (aa > 0) {
				for (int ad =0; ad < ab.Count; ad++){
					IPAddress ae = (IPAddress)( ab[ad] );
					if (aa == ae.ScopeId) {
						return ae;
					}
				}
			}
			else {
				for (int af =0; af < ab.Count; af++){
					IPAddress ag = (IPAddress)( ab[af] );
					String ah = ag.ToString();
					if (ah.StartsWith("f", StringComparison.Ordinal) && !ah.EndsWith("::1", StringComparison.Ordinal) && ah.IndexOf("::1%", StringComparison.Ordinal) <= -1 && !ah.StartsWith("fe80::5efe", StringComparison.Ordinal)) {
						return ag;
					}
				}
			}
			String ac = "Could not find a valid IPv6 link local address.";
			throw new CngException(118,ac);
		}
		protected virtual bool ShouldBindLocal() {
			return true;
		}

		protected bool IsBroadcastAddress() {
			return remoteAddress==IPAddress.Broadcast;
		}
		/// <summary>
		/// Builds the endpoint once and caches it; SetRemoteHost and SetRemotePort clear the cache
		/// so the next send or connect rebuilds it. Throws 102 without an address and 116 for port
		/// 0.
		/// </summary>
		protected virtual void ResolveRemoteEndPoint() {
			if (remoteEndPoint == null) {
				if ((remoteAddress == null)) {
					throw new CngException(102,"The RemoteHost address is invalid.");
				}
				if ((this.remotePort == 0)) {
					String aa = "RemotePort can't be zero. Please specify a valid service port number.";
					throw new CngException(116,aa);
				}
				remoteEndPoint = new IPEndPoint(remoteAddress,this.remotePort);
			}
		}
		/// <summary>
		/// For IPv6, "" makes SetLocalHost stop early with localAddress null, so OpenSocket falls
		/// back to IPv6Any or a link-local address; for IPv4 the machine name is resolved through
		/// DNS.
		/// </summary>
		protected virtual String GetLocalHostName() {
			if (useIPv6) {
				return "";
			}
			else {
				return Dns.GetHostName();
			}
		}
		protected virtual AddressFamily GetAddressFamily() {
			// AddressFamily.Unknown is -1, so the default fails this test and the family follows
			// useIPv6.
			if ((int)(addressFamily) >= 0)
				return addressFamily;
			if (useIPv6) {
				return AddressFamily.InterNetworkV6;
			}
			else {
				return AddressFamily.InterNetwork;
			}

		}
		protected virtual SocketType GetSocketType() {
			return SocketType.Dgram;
		}
		protected virtual ProtocolType GetProtocolType() {
			return ProtocolType.Udp;
		}
		/// <summary>
		/// Builds and binds a new socket, or takes the endpoints of one already given through
		/// AttachSocket. Either way it ends non-blocking, with a fresh receive buffer, a posted
		/// receive and readyToSend set. On any failure the socket is closed and the error rethrown
		/// as CngException.
		/// </summary>
		protected virtual void OpenSocket() {
			try {
				if (socket == null) {
					socket = new Socket(GetAddressFamily(),GetSocketType(),GetProtocolType());
					// An IcmpV6 socket over IPv6 is replaced with one using ProtocolType.IP when
					// acceptConnections is set.
					if (GetAddressFamily() == AddressFamily.InterNetworkV6 && GetProtocolType() == ProtocolType.IcmpV6) {
						if (acceptConnections) {
							socket = new Socket(GetAddressFamily(),GetSocketType(),ProtocolType.IP);
						}
					}
					if (shareLocalPort) {
						socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.IpTimeToLive,1);
					}
					if (dontFragment) {
						socket.SetSocketOption(SocketOptionLevel.IP,SocketOptionName.DontFragment,1);
					}
					if (acceptConnections) {
						socket.SetSocketOption(GetAddressFamily() == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,SocketOptionName.AcceptConnection,1);
					}
					if ((localAddress == null && localHost.Length == 0)) {
						if (remoteHost.Equals("127.0.0.1") || remoteHost.Equals("localhost")) {
							this.SetLocalHost("127.0.0.1");
						}
						else {
							if (useIPv6 && (remoteHost.Equals("::1") || remoteHost.Equals("0:0:0:0:0:0:0:1"))) {
								this.SetLocalHost("::1");
							}
							else {
								this.SetLocalHost(GetLocalHostName());
							}
						}
					}
					// Still unresolved (for example, IPv6 where GetLocalHostName gave ""), so bind
					// to the wildcard address or to a link-local address when UseLinkLocalAddress
					// says so.
					if (localAddress == null) {
						if (useIPv6) {
							if (UseLinkLocalAddress()) {
								this.localAddress = FindLinkLocalAddress();
							}
							else {
								this.localAddress = IPAddress.IPv6Any;
							}
						}
						else {
							localAddress = IPAddress.Any;
						}
					}
					// A localPort of 0 lets the system pick a port; GetLocalPort reports the one
					// picked while active.
					localEndPoint = new IPEndPoint(localAddress,localPort);
					socket.Bind(localEndPoint);
					// Options are applied after Bind so the socket already has its family and
					// local address.
					ApplySocketOptions();
					if (connectOnBind) {
						ResolveRemoteEndPoint();
						// On macOS the socket stays unconnected; SendBuffer still works because it
						// passes remoteEndPoint to SendTo on every send.
						if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
							socket.Connect(remoteEndPoint);
						}
					}
				}
				else {
					localEndPoint = socket.LocalEndPoint;
					remoteEndPoint = socket.RemoteEndPoint;
				}
				// Non-blocking mode is why SendBuffer must handle would-block errors instead of
				// waiting.
				socket.Blocking = false;
				receiveEndPoint = (EndPoint)( null );
				receiveBuffer = new byte[maxPacketSize];
				StartReceive();
				readyToSend = true;
			}
			catch (Exception ac){
				CloseSocket();
				throw new CngException(ac);
			}
		}
		/// <summary>
		/// Errors from Shutdown and Close are ignored so teardown always finishes. Nulling the
		/// socket makes pending receive completions and send waiters see a mismatch and return.
		/// </summary>
		protected virtual void CloseSocket() {
			if (socket != null) {
				try {
					socket.Shutdown(SocketShutdown.Both);
				}
				catch {
				}
				try {
					socket.Close();
				}
				catch {
				}
			}
			socket = (Socket)( null );
			// Clearing readyToSend makes a send after closing fail with 135 before the active
			// check is reached.
			readyToSend = false;
		}
		internal void SetConnectOnBind(bool aa) {
			lock (B) {
				if (this.active) {
					throw new CngException(117,"Cannot change the property while control is Active.");
				}
				this.connectOnBind = aa;
			}
		}
		internal bool ShouldConnectOnBind() {
			return connectOnBind;
		}
		internal void SetMaxPacketSize(int aa) {
			lock (B) {
				if (active) {
					throw new CngException(112,"Cannot change the MaxPacketSize while control is Active.");
				}
				maxPacketSize = aa;
			}
		}
		internal int GetMaxPacketSize() {
			return maxPacketSize;
		}
		/// <summary>
		/// A null array or zero count returns without sending. Not ready throws 135 and inactive
		/// throws 109. A would-block error (code 10035) starts a background wait for writability
		/// and throws 135; any other error restores readyToSend and is rethrown wrapped.
		/// </summary>
		internal virtual void SendBuffer(byte[] aa,int ab,int ac) {
			if ((aa == null) || (ac == 0)) {
				return;
			}
			lock (B) {
				if (!readyToSend) {
					throw new CngException(135,"Operation would block.");
				}
				else {
					if (!active) {
						throw new CngException(109,"Control must be Active for this operation.");
					}
					else {
						try {
							// Cleared first so overlapping callers get 135 while this send is in
							// progress.
							readyToSend = false;
							// The endpoint is resolved on every send, so a remote host or port
							// change after opening takes effect on the next send.
							ResolveRemoteEndPoint();
							socket.SendTo(aa,ab,ac,SocketFlags.None,remoteEndPoint);
							k(ac);
							readyToSend = true;
						}
						catch (Exception af){
							if ( af is SocketException && CngException.k(af) == 10035) {
								Task.Run(()=>WaitForSendReady());
								throw new CngException(135,"Operation would block.");
							}
							else {
								readyToSend = true;
								throw new CngException(af);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs only for the socket that was current when the wait began. It polls for writability
		/// every 10 ms outside the lock, then re-checks the socket under the lock before raising
		/// OnSendReady.
		/// </summary>
		private void WaitForWritable(Object aa) {
			if (socket == null || aa != socket) {return;}
			while (!readyToSend) {
				try {
					// Poll takes microseconds, so 10000 is a 10 ms wait per try.
					this.readyToSend = socket.Poll(10000,SelectMode.SelectWrite);
					MW(1);
				}
				catch (Exception) {
				}
			}
			lock (B) {
				if (aa != socket) {return;}
				readyToSend = true;
				try {
					this.OnSendReady();
				}
				catch {
				}
				ArrayUtility.n(B);
			}
		}
		internal virtual void SendData(byte[] aa) {
			// Unlike SendBytes, a null array is accepted and ignored here.
			if ((aa == null) || (aa.Length == 0)) {
				return;
			}
			SendBuffer(aa,0,aa.Length);
		}
		public bool GetShareLocalPort() {
			return shareLocalPort;
		}
		/// <summary>
		/// Only stored; OpenSocket reads it when it creates a new socket.
		/// </summary>
		public void SetShareLocalPort(bool aa) {
			shareLocalPort = aa;
		}

		protected int logLevel = 1;
		public override int GetLogLevel() {
			return logLevel;
		}

		public override void SetLogLevel(int aa) {
			logLevel = aa;
		}

		/// <summary>
		/// While active, values above 2048 go to the socket at once; a failure throws 700 before
		/// the field changes. While inactive the value is stored for ApplySocketOptions, so 1024 is
		/// kept but never applied.
		/// </summary>
		internal void SetInBufferSize(int aa) {
			lock (B) {
				if (this.active) {
					try {
						if (aa > 2048) {
							this.socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveBuffer,aa);
						}
					}
					catch (Exception ad){
						String ac = ( "Could not set InBufferSize: " + CngException.v(ad) );
						throw new CngException(700,ac);
					}
				}
				this.inBufferSize = aa;
			}
		}

		internal int GetInBufferSize() {
			return this.inBufferSize;
		}
		/// <summary>
		/// Same rules as SetInBufferSize, for the send buffer.
		/// </summary>
		internal void SetOutBufferSize(int aa) {
			lock (B) {
				if (this.active) {
					try {
						if (aa > 2048) {
							this.socket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.SendBuffer,aa);
						}
					}
					catch (Exception ad){
						String ac = ( "Could not set OutBufferSize: " + CngException.v(ad) );
						throw new CngException(700,ac);
					}
				}
				this.outBufferSize = aa;
			}
		}

		internal int GetOutBufferSize() {
			return this.outBufferSize;
		}
		/// <summary>
		/// Blocks the caller until the async DNS lookup completes, calling MW(1) between checks; a
		/// failed lookup surfaces from Result as an AggregateException.
		/// </summary>
		internal IPHostEntry ResolveHostEntry(String aa) {
			Task<IPHostEntry> ab = Dns.GetHostEntryAsync(aa);
			while (!ab.IsCompleted) {
				MW(1);
			}
			return ab.Result;
		}
		/// <summary>
		/// Throws 107 while active and clears the cached local address and endpoint. Null or "" is
		/// stored as "" and ends here; a literal IP is used directly, and with ipVersionSetting 2
		/// its family sets useIPv6.
		/// </summary>
		internal void SetLocalHost(string aa) {
			lock (B) {
				if (active) {
					throw new CngException(107,"Cannot change the LocalHost while control is Active.");
				}
				this.hostChangeCount = this.hostChangeCount + 1;
				this.localAddress = null;
				this.localEndPoint = null;
				this.localHost = ( ( ( aa ) != null) ? ((String)( aa )) : "" );
				if (localHost.Length == 0) {
					return;
				}
				else {
					if (IPAddress.TryParse(aa,out localAddress)) {
						if (this.ipVersionSetting == 2) {
							this.useIPv6 = localAddress.AddressFamily == AddressFamily.InterNetworkV6;
						}
						return;
					}
					else {
						this.DD();
						IPHostEntry ad = ResolveHostEntry(aa);
						localAddress = ad.AddressList[0];
						for (int ae=0; ae < ad.AddressList.Length; ae++) {
							if (( useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork ) == ( ad.AddressList[ae].AddressFamily )) {
								this.localAddress = ad.AddressList[ae];
								break;
							}
						}
						aa = localAddress.ToString();
						while (localAddress == null) {
							MW(100);
						}
					}
				}
			}
		}
		internal string GetLocalHost() {
			lock (B) {
				// While active, reports the address the socket is actually bound to; otherwise it
				// returns GetLocalHostName(), not the stored localHost text.
				if ((this.active) && (this.socket!=null)) {
					return ((IPEndPoint)( socket.LocalEndPoint )).Address.ToString();
				}
				return GetLocalHostName();
			}
		}
		/// <summary>
		/// Throws 106 while active and clears the cached local endpoint.
		/// </summary>
		internal void SetLocalPort(int aa) {
			lock (B) {
				if (active) {
					throw new CngException(106,"Cannot change the LocalPort at this time. A connection is in progress.");
				}
				this.localEndPoint = null;
				localPort = aa;
			}
		}
		/// <summary>
		/// While active, returns the bound port, which differs from localPort when 0 was asked for.
		/// </summary>
		internal int GetLocalPort() {
			lock (B) {
				if (active) {
					return ( (IPEndPoint)( socket.LocalEndPoint ) ).Port;
				}
				else {
					return localPort;
				}
			}
		}
		/// <summary>
		/// Only blocked when active with connectOnBind, since an unconnected socket can send to a
		/// new endpoint. Clears the cached remote address and endpoint, and switches broadcast off
		/// on a live socket before deciding again.
		/// </summary>
		public virtual void SetRemoteHost(string aa) {
			lock (B) {
				if (active && connectOnBind) {
					throw new CngException(101,"Cannot change the RemoteHost at this time. A connection is in progress.");
				}
				this.hostChangeCount = this.hostChangeCount + 1;
				this.remoteAddress = null;
				this.remoteEndPoint = null;
				this.remoteHost = ( ( ( aa ) != null) ? ((String)( aa )) : "" );
				this.lastRemoteHost = this.remoteHost;
				if (this.remoteHost.Length == 0) {
					return;
				}
				if (socket != null && ( (int)( socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) ) ) != 0) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);
				}
				// Only this exact text turns broadcast on and sets the IPAddress.Broadcast
				// instance that IsBroadcastAddress looks for.
				if (aa.Equals("255.255.255.255")) {
					this.remoteAddress = IPAddress.Broadcast;
					if (socket != null && ( (int)( socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) ) ) != 1) {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
					}
				}
				else {
					if (IPAddress.TryParse(remoteHost, out remoteAddress)) {
						if (this.ipVersionSetting == 2) {
							this.useIPv6 = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
							// A local address of the other family is dropped so OpenSocket chooses
							// one that matches the remote.
							if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
								this.localAddress = null;
							}
						}
					}
					else {
						this.coo = null;
						// Host names take the first resolved address of the family useIPv6 asks
						// for; with useIPv6 true and only IPv4 results, this throws 102 "IPv6
						// address not found for specified host."
						IPHostEntry ae = ResolveHostEntry(aa);
						for (int af=0; af < ae.AddressList.Length; af++) {
							if (( useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork ) == ( ae.AddressList[af].AddressFamily )) {
								this.remoteAddress = ae.AddressList[af];
								break;
							}
						}
						if (this.remoteAddress==null) {
							throw new CngException(102,(useIPv6?"IPv6 address":"Address") + " not found for specified host.");
						}
						aa = aa.ToString();

						while ((this.remoteAddress == null) && (this.coo == null)) {
							MW(100);
						}
					}


				}
			}
		}
		internal String GetRemoteHost() {
			return remoteHost;
		}
		/// <summary>
		/// Throws 100 only when active with connectOnBind; clears the cached endpoint so the next
		/// send rebuilds it.
		/// </summary>
		internal void SetRemotePort(int aa) {
			lock (B) {
				if (active && connectOnBind) {
					throw new CngException(100,"Cannot change the RemotePort at this time. A connection is in progress.");
				}
				this.remoteEndPoint = null;
				this.remotePort = aa;
			}
		}
		internal int GetRemotePort() {
			return this.remotePort;
		}
		/// <summary>
		/// While false, OnReceiveCompleted holds each received datagram and does not deliver it.
		/// </summary>
		public virtual void SetReceiveEnabled(bool aa) {
			lock (B) {
				this.receiveEnabled = aa;
				ArrayUtility.n(B);
			}
		}
		public virtual bool IsReceiveEnabled() {
			return receiveEnabled;
		}

		/// <summary>
		/// Loops until one receive is posted or the socket is gone, reporting each failure through
		/// OnError and trying again. Each attempt gets a fresh wildcard endpoint of the current
		/// family.
		/// </summary>
		internal void StartReceive() {
			bool aa = false;
			while ((socket != null) && (!aa)) {
				try {
					if (useIPv6) {
						this.receiveEndPoint = new IPEndPoint(IPAddress.IPv6Any,0);
					}
					else {
						this.receiveEndPoint = new IPEndPoint(IPAddress.Any,0);
					}
					PrepareReceiveArgs(socket);
					receiveArgs.SetBuffer(receiveBuffer,0,maxPacketSize);
					receiveArgs.RemoteEndPoint = receiveEndPoint;
					if (capturePacketInfo) {
						// A false return means the operation finished at once and the Completed
						// event will not fire, so the handler is called directly.
						if (!socket.ReceiveMessageFromAsync(receiveArgs)) {
							OnReceiveCompleted(socket,receiveArgs);
						}
					}
					else{
						if (!socket.ReceiveFromAsync(receiveArgs)) {
							OnReceiveCompleted(socket,receiveArgs);
						}
					}
					aa = true;
				}
				catch (Exception ac){
					CngException ab = new CngException(ac);
					OnError(ab.f(),ab.Q());
				}
			}
		}
		/// <summary>
		/// Reuses the current args when their UserToken is the same socket; otherwise unhooks and
		/// disposes them and builds new args tied to this socket. Passing null only disposes.
		/// </summary>
		private void PrepareReceiveArgs(Object aa) {
			if (receiveArgs != null && receiveArgs.UserToken == aa) {
				return;
			}
			if (receiveArgs != null) {
				receiveArgs.Completed -= new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
				receiveArgs.Dispose();
				receiveArgs = null;
			}
			if (aa != null) {
				receiveArgs = new System.Net.Sockets.SocketAsyncEventArgs();
				receiveArgs.SocketFlags = SocketFlags.None;
				receiveArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
				receiveArgs.UserToken = aa;
			}
		}
		/// <summary>
		/// Runs under the lock and ignores completions whose UserToken is not the current socket,
		/// such as ones left over from a closed socket.
		/// </summary>
		private void OnReceiveCompleted(Object aa, System.Net.Sockets.SocketAsyncEventArgs ab) {
			lock (B) {
				if (ab.UserToken != socket) {
					return;
				}
				SocketException ae = null;
				if ((int)( ab.SocketError ) != 0) {
					ae = new SocketException((int)( ab.SocketError ));
					if (ae != null) {
						int af = CngException.k(ae);
						switch (af) {
							// Codes 10035 and 10038 are passed over silently, 10054 is reported
							// with its own message and any other code with a general one;
							// processing continues after the report.
							case 10035 :
								break;
							case 10038 :
								break;
							case 10054 :
								ReportError(10054,"Destination unreachable (service unavailable?).");
								break;
							default :
								ReportError(af,"Winsock error in recv()");
								break;
						}
					}
				}
				try {
					if (capturePacketInfo) {
						destinationAddress = ab.ReceiveMessageFromPacketInfo.Address;
					}
					int ag = ab.BytesTransferred;
					byte[] an = ab.Buffer;
					// Copies only the received bytes: 37 bytes in a 4096-byte buffer give a
					// 37-byte array, so reusing the buffer cannot change data already delivered.
					byte[] ah = new byte[ag];
					Array.Copy(an,ah,ag);
					// Holds the datagram while receiving is disabled, stopping if the socket is
					// replaced during the wait.
					while (!receiveEnabled) {
						ArrayUtility.r(B,100);
						if ((aa != socket)) {
							return;
						}
					}
					k(ag);
					IPEndPoint ao = (IPEndPoint)( ab.RemoteEndPoint );
					String ai = ao.Address.ToString();
					int aj = ao.Port;
					// The sender's address goes as text and its port as an int to the overridable
					// hook.
					OnDataReceived(ah,ai,aj);
					if ((aa != socket)) {
						return;
					}
				}
				catch (Exception al){
					// Exceptions, including ones thrown by OnDataReceived, are wrapped and passed
					// to Fp so the receive loop keeps running.
					Fp(new CngException(al,"DatagramSocket error in HandleReceive()"));
				}
				// Re-arms receiving after both data and error completions; only the socket-changed
				// returns above skip it.
				StartReceive();
			}
		}
		/// <summary>
		/// Forwards to OnError, which does nothing in this class.
		/// </summary>
		public virtual void ReportError(int aa,String ab) {
			OnError(aa,ab);
		}
		public virtual void OnDataReceived(byte[] aa,String ab,int ac) {}
		public virtual void OnSendReady() {}
		public override void OnError(int aa, String ab) {}

		/// <summary>
		/// Reads socket when the task runs, so a socket closed in the meantime makes
		/// WaitForWritable return at once.
		/// </summary>
		private void WaitForSendReady() {
			WaitForWritable(socket);
		}

		/// <summary>
		/// Unknown (-1) makes GetAddressFamily follow useIPv6.
		/// </summary>
		private AddressFamily addressFamily                                      = AddressFamily.Unknown;
		/// <summary>
		/// Incremented by each SetLocalHost and SetRemoteHost call.
		/// </summary>
		private int hostChangeCount                                      = 0;
		protected Socket socket                                      = (Socket)( null );
		protected IPAddress localAddress                                      = (IPAddress)( null );
		protected EndPoint localEndPoint                                      = (EndPoint)( null );
		protected IPAddress remoteAddress                                      = (IPAddress)( null );
		protected EndPoint remoteEndPoint                                      = (EndPoint)( null );
		protected EndPoint receiveEndPoint                                      = (EndPoint)( null );
		protected int priority                                        = 0;
		/// <summary>
		/// Set from each received packet's info only while capturePacketInfo is true.
		/// </summary>
		private IPAddress destinationAddress                                      = (IPAddress)( null );
		private bool capturePacketInfo                                      = false;
		/// <summary>
		/// When true, OpenSocket sets the AcceptConnection option and, for IcmpV6 over IPv6,
		/// creates the socket with ProtocolType.IP.
		/// </summary>
		protected bool acceptConnections                                      = false;
		/// <summary>
		/// Bound to one socket through UserToken and replaced by PrepareReceiveArgs when the socket
		/// changes.
		/// </summary>
		private SocketAsyncEventArgs receiveArgs                                      = null;
		private nint extraHandle                                      = IntPtr.Zero;
	}
}
