/*
 * Listens for TCP connections on a chosen address and port and hands each accepted socket to a
 * subclass. SetActive(true) resolves the local address, creates and configures the server socket,
 * and binds it, walking a port range on failure. It then starts AcceptLoop on a new thread and
 * waits until that thread sets Listening. AcceptLoop accepts sockets under syncRoot and closes
 * those refused by HasFreeSlot or HandleAccepted. Shutdown clears Listening and closes the server
 * socket so the blocked Accept ends, and it can wait for AcceptLoop to clear ListenerThread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DataAccess
{
	internal abstract partial class TcpListenerBase : ChannelBase
	{
		public Thread ListenerThread;

		private Socket serverSocket;

		protected internal int Backlog;

		protected internal bool Listening;

		protected internal bool FallbackToHost;

		protected internal bool UseAnyAddress;

		private bool useBackgroundThread;

		protected internal abstract bool HasFreeSlot();

		protected internal abstract bool HandleAccepted(Socket socket);

		protected internal bool ExclusiveBinding = true;

		private string portRange = "";

		private int boundPort = -1;

		internal TcpListenerBase(object owner, object context)
			: base(owner, context)
		{
		}

		internal TcpListenerBase(object context)
			: this(null, context)
		{
		}

		/// <summary>
		/// Handles three named settings and passes any other to the base class. For each one, a
		/// true request.S() returns the current value as text; otherwise request.b() is stored and
		/// "" is returned. ShareLocalPort is the inverse view of ExclusiveBinding.
		/// </summary>
		protected internal override string ConfigureParameter(SettingRequest request)
		{
			if (request.a("BindExclusively"))
			{
				if (request.S())
				{
					return GetBindExclusively().ToString() ?? "";
				}
				SetBindExclusively(request.b());
			}
			else if (request.a("ShareLocalPort"))
			{
				if (request.S())
				{
					if (!GetBindExclusively())
					{
						return "true";
					}
					return "false";
				}
				SetBindExclusively(!request.b());
			}
			else if (request.a("UseBackgroundThread"))
			{
				if (request.S())
				{
					return useBackgroundThread.ToString() ?? "";
				}
				useBackgroundThread = request.b();
			}
			else
			{
				return base.ConfigureParameter(request);
			}
			return "";
		}

		public override void em(int port)
		{
			lock (syncRoot)
			{
				if (Listening)
				{
					throw new EdiException(106, "Cannot change LocalPort when Listening is true.");
				}
				base.em(port);
			}
		}

		public override void eI(string host)
		{
			lock (syncRoot)
			{
				if (Listening)
				{
					throw new EdiException(107, "Cannot change LocalHost when Listening is true.");
				}
				cjz = host;
				TraceSwitch.Le(StringUtil2.T(host));
			}
		}

		/// <summary>
		/// While listening, the value is read from the live server socket; otherwise the base value
		/// applies. SetActive uses this result as the port to bind.
		/// </summary>
		public override int GetIdleTimeout()
		{
			lock (syncRoot)
			{
				return (!Listening) ? base.GetIdleTimeout() : DictionaryUtil.T(serverSocket);
			}
		}

		/// <summary>
		/// SetActive treats this as the host to bind. The order is: the live socket while
		/// listening, then the host set through eI, then GetDefaultHost when FallbackToHost is set,
		/// else "" for a wildcard address.
		/// </summary>
		public override string GetConnectionTimeout()
		{
			lock (syncRoot)
			{
				if (Listening)
				{
					return DictionaryUtil.D(serverSocket);
				}
				if (cjz != null && cjz.Length > 0)
				{
					return cjz;
				}
				if (FallbackToHost)
				{
					return GetDefaultHost();
				}
				return "";
			}
		}

		protected internal virtual string GetDefaultHost()
		{
			return DictionaryUtil.R();
		}

		public void SetBacklog(int backlog)
		{
			// Zero or negative values store 0, which makes SetActive listen with a backlog of 50.
			Backlog = ((backlog > 0) ? backlog : 0);
		}

		public int GetBacklog()
		{
			return Backlog;
		}

		public void SetBindExclusively(bool value)
		{
			ExclusiveBinding = value;
		}

		public bool GetBindExclusively()
		{
			return ExclusiveBinding;
		}

		public string GetPortRange()
		{
			return portRange;
		}

		public void SetPortRange(string range)
		{
			// Resetting to -1 makes the next ResolvePort call start from the range's first port.
			boundPort = -1;
			portRange = ((range != null) ? range : "");
		}

		public int GetBoundPort()
		{
			return boundPort;
		}

		public void SetBoundPort(int port)
		{
			boundPort = port;
		}

		public bool IsListening()
		{
			return Listening;
		}

		public virtual void SetActive(bool active)
		{
			if (active)
			{
				if (Listening)
				{
					Stop();
				}
				SetConnectionModeState();
				// Modes 0 and 1 from LP() need a certificate from KY(); without one, activation
				// stops with error 282 before any socket exists.
				if (LP() == 1 || LP() == 0)
				{
					if (KY() == null)
					{
						string message = "A valid certificate is required before the server can be activated.";
						throw new EdiException(282, message);
					}
					ChannelBase.b(((EmptyBytes)this).V(), Ki());
				}
				IPAddress iPAddress = null;
				string text = GetConnectionTimeout();
				int port = GetIdleTimeout();
				Exception ex = null;
				try
				{
					// The wildcard address follows LY(). A literal host replaces it directly;
					// otherwise a DNS lookup runs, and the first address whose family matches LY()
					// wins, falling back to the first one listed.
					iPAddress = ((!LY()) ? IPAddress.Any : IPAddress.IPv6Any);
					if (text.Length > 0)
					{
						IPHostEntry iPHostEntry = ((!IPAddress.TryParse(text.Trim(), out iPAddress)) ? Dns.GetHostEntry(text) : null);
						if (iPHostEntry != null && iPHostEntry.AddressList.Length != 0)
						{
							iPAddress = iPHostEntry.AddressList[0];
							for (int i = 0; i < iPHostEntry.AddressList.Length; i++)
							{
								if (iPHostEntry.AddressList[i].AddressFamily == (LY() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
								{
									iPAddress = iPHostEntry.AddressList[i];
									break;
								}
							}
						}
					}
					serverSocket = new Socket(iPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}
				catch (Exception ex2)
				{
					serverSocket = null;
					ex = ex2;
				}
				try
				{
					// A second attempt runs only when creation failed, no host was given and
					// UseAnyAddress is set, using the address from gSF.w().
					if (serverSocket == null && (text == null || text.Length == 0) && UseAnyAddress)
					{
						iPAddress = gSF.w();
						serverSocket = new Socket(iPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					}
				}
				catch (Exception ex3)
				{
					serverSocket = null;
					ex = ex3;
				}
				if (serverSocket == null)
				{
					string text2 = "Could not create server socket";
					if (ex != null)
					{
						text2 = text2 + ": " + EdiException.J(ex);
					}
					else
					{
						text2 += ".";
					}
					throw new EdiException((ex is SocketException) ? EdiException.E(ex) : 0, text2);
				}
				try
				{
					// ReuseAddress is switched on for shared binding and off for exclusive
					// binding, and it is written only when the current value differs.
					if ((int)serverSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) != 1 != ExclusiveBinding)
					{
						int optionValue = ((!ExclusiveBinding) ? 1 : 0);
						serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, optionValue);
					}
				}
				catch (Exception ex4)
				{
					serverSocket = null;
					string message2 = "Could not configure server socket: " + EdiException.J(ex4);
					throw new EdiException((ex4 is SocketException) ? EdiException.E(ex4) : 0, message2);
				}
				// With a range, the start port comes from ResolvePort instead of GetIdleTimeout,
				// and firstPort records it so that a full cycle can be detected.
				if (portRange != null && portRange.Length > 0)
				{
					boundPort = ResolvePort(portRange, boundPort);
					port = boundPort;
				}
				int firstPort = boundPort;
				while (true)
				{
					try
					{
						serverSocket.Bind(new IPEndPoint(iPAddress, port));
						serverSocket.Listen((Backlog == 0) ? 50 : Backlog);
						boundPort = port;
					}
					catch (Exception ex5)
					{
						int errorCode = EdiException.E(ex5);
						string text3 = "Could not bind server socket: " + EdiException.J(ex5);
						// On a failed bind, the next port in the range is tried and the failure is
						// reported through OnStatusMessage. Example "5000-5002": it tries 5000,
						// 5001 and 5002, then ResolvePort wraps to 5000, which equals firstPort,
						// so the last error is thrown. Without a range, the first failure is
						// thrown.
						if (portRange == null || portRange.Length == 0 || (boundPort = ResolvePort(portRange, boundPort)) == -1)
						{
							serverSocket = null;
							throw new EdiException(errorCode, text3);
						}
						if (boundPort == firstPort)
						{
							serverSocket = null;
							throw new EdiException(errorCode, text3);
						}
						port = boundPort;
						OnStatusMessage(errorCode, text3);
						continue;
					}
					break;
				}
				try
				{
					ListenerThread = new Thread(new ThreadStart(AcceptLoop));
					ListenerThread.IsBackground = useBackgroundThread;
					ListenerThread.Start();
					// Waits for AcceptLoop to set Listening, so callers see IsListening true once
					// SetActive returns.
					while (!Listening)
					{
						rj(1);
					}
				}
				catch (EdiException)
				{
					Stop();
					throw;
				}
			}
			else if (Listening)
			{
				Stop();
			}
		}

		/// <summary>
		/// Returns the next port after current in a comma-separated list of ports and ranges, where
		/// a trailing "-" means up to 65535. Example "80,8000-8002": current -1 gives 80, 80 gives
		/// 8000, 8001 gives 8002, and 8002 wraps to 80. Entries that fail to parse are skipped; if
		/// none parses, -1 is returned.
		/// </summary>
		public static int ResolvePort(string range, int current)
		{
			string[] array = StringUtil2.M(range, ",", true);
			int first = -1;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Length == 0)
				{
					continue;
				}
				if (array[i].Trim().EndsWith("-", StringComparison.Ordinal))
				{
					array[i] += "65535";
				}
				string[] bounds = StringUtil2.M(array[i], "-", true);
				int low = 0;
				int high = 0;
				try
				{
					if (bounds.Length != 0)
					{
						low = int.Parse(bounds[0]);
						if (first < 0)
						{
							first = low;
						}
						if (low > current)
						{
							return low;
						}
					}
					if (bounds.Length > 1)
					{
						high = int.Parse(bounds[1]);
						if (current < high)
						{
							return current + 1;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return first;
		}

		protected internal void Stop()
		{
			Shutdown(true);
		}

		/// <summary>
		/// Returns at once when nothing is running. Closing the server socket makes the pending
		/// Accept in AcceptLoop fail, so the loop sees Listening false. With wait, it loops calling
		/// DictionaryUtil.V until AcceptLoop has set ListenerThread to null.
		/// </summary>
		protected internal virtual void Shutdown(bool wait)
		{
			lock (syncRoot)
			{
				if (!Listening && ListenerThread == null)
				{
					return;
				}
				Listening = false;
				if (serverSocket != null)
				{
					try
					{
						if (!EmptyBytes.x())
						{
							serverSocket.Shutdown(SocketShutdown.Both);
						}
						serverSocket.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
				DictionaryUtil.Y(syncRoot);
				if (!wait)
				{
					return;
				}
				while (ListenerThread != null)
				{
					DictionaryUtil.V(syncRoot, 20);
				}
			}
		}

		protected internal virtual void AcceptLoop()
		{
			// Set here rather than in SetActive, so SetActive's wait loop ends only once this
			// thread is running.
			Listening = true;
			while (Listening)
			{
				lock (syncRoot)
				{
					if (!Listening)
					{
						break;
					}
				}
				// Socket and IO errors from Accept, such as those raised when Shutdown closes the
				// socket, are ignored so the loop can recheck Listening.
				try
				{
					Socket socket = serverSocket.Accept();
					lock (syncRoot)
					{
						// The slot check and HandleAccepted run while holding syncRoot, the same
						// lock Shutdown takes.
						if (!HasFreeSlot())
						{
							OnStatusMessage(0, "Out of connection slots.");
							try
							{
								socket.Shutdown(SocketShutdown.Both);
							}
							catch (Exception)
							{
							}
							try
							{
								socket.Close();
							}
							catch (Exception)
							{
							}
						}
						else
						{
							try
							{
								if (!HandleAccepted(socket))
								{
									try
									{
										socket.Shutdown(SocketShutdown.Both);
									}
									catch (Exception)
									{
									}
									try
									{
										socket.Close();
									}
									catch (Exception)
									{
									}
								}
								// If handling the socket ended listening, the thread clears its
								// own state and exits at once.
								if (!Listening)
								{
									serverSocket = null;
									ListenerThread = null;
									DictionaryUtil.Y(syncRoot);
									return;
								}
							}
							catch (Exception ex2)
							{
								// When the handler throws, the socket is closed, a status message
								// is sent and the exception is passed to vQ; the loop keeps
								// accepting.
								try
								{
									socket.Shutdown(SocketShutdown.Both);
								}
								catch (Exception)
								{
								}
								try
								{
									socket.Close();
								}
								catch (Exception)
								{
								}
								string message = "Listening error: " + EdiException.J(ex2);
								OnStatusMessage(0, message);
								vQ(ex2);
							}
						}
					}
				}
				catch (SocketException)
				{
				}
				catch (System.IO.IOException)
				{
				}
				catch (Exception ex4)
				{
					OnStatusMessage(0, EdiException.J(ex4));
				}
			}
			// On exit the socket and ListenerThread are cleared, which releases a Shutdown that is
			// waiting with wait set.
			lock (syncRoot)
			{
				serverSocket = null;
				DictionaryUtil.Y(syncRoot);
			}
			ListenerThread = null;
		}
	}
}
