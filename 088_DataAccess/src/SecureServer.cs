/*
 * Runs a secure TCP server. Each accepted socket is checked against the blocked and allowed client
 * lists and the accepting callback, then wrapped in a SecureConnection that takes the server's
 * current settings, stored in the connections table under a generated key and processed on its own
 * task. Callers use that key to send data, disconnect a client or read and set per-connection
 * settings through ConfigureParameter. Connection lifecycle notices come back through
 * CloseConnection, RemoveConnection and the Notify and Log methods, which forward them to the
 * parent's callback interfaces. The connections table and pendingRemovals are shared with the
 * connection tasks and are changed under syncRoot.
 */
namespace DataAccess
{
	using System;
	
	/// <summary> Listens for client connections, admits or refuses them by the
	/// allowed and blocked client lists and runs each accepted connection
	/// on its own task.
	/// </summary>
	internal partial class SecureServer : TcpListenerBase
	{
		/// <summary>
		/// Upper bound on the size of the connections table. HasFreeSlot compares against it, and
		/// GetMaxConnections and SetMaxConnections take syncRoot.
		/// </summary>
		protected internal int maxConnections = 100000;
		protected internal IServerEvents eventSink;
		/// <summary>
		/// Set while CloseAllConnections runs, so a second call made during a shutdown returns at
		/// once instead of starting another drain.
		/// </summary>
		private bool shuttingDown;
		protected internal bool isPaused;
		protected internal ServerOptions options = new ServerOptions();
		
		private int preferredDHGroupBits = 2048;
		
		/// <summary>
		/// Maps each key built in HandleAccepted to its ChannelBase. Entries are added on accept
		/// and removed by CloseConnection (log level other than 0) or RemoveConnection.
		/// </summary>
		public System.Collections.Hashtable connections = new System.Collections.Hashtable();
		/// <summary>
		/// Ids of connections closed with log level 0, which CloseConnection leaves in the table.
		/// CloseAllConnections waits until this list is as long as the table, and RemoveConnection
		/// takes ids back out.
		/// </summary>
		public ObjectList3 pendingRemovals = new ObjectList3();
		private byte[] sessionKey = EmptyBytes.EMPTY_BYTE_ARRAY;
		private bool preservingState;
		private int throttleLevel;
		private int defaultConnectionTimeout;
		private int defaultIdleTimeout;
		private int defaultMaxLineLength = 2048;
		
		private string defaultAllowedClients = "*";
		private string defaultBlockedClients = "";

		/// <summary>
		/// Set only when the parent implements IServerCallbacks. While it is null, the On methods
		/// that raise log and lifecycle callbacks do nothing.
		/// </summary>
		private IServerCallbacks LogListeners;
		
		/// <summary>
		/// Both callback references come from the same parent object, cast to whichever interfaces
		/// it implements. setup runs between the two casts, so the defaults exist before SSL mode
		/// and log level are applied.
		/// </summary>
		public SecureServer(object serverParent, object parentLock):base(serverParent, parentLock)
		{
			if (serverParent is IServerCallbacks)
			{
				LogListeners = (IServerCallbacks) serverParent;
			}
			setup();
			if (serverParent is IServerEvents)
			{
				eventSink = (IServerEvents) serverParent;
				setSSLClientMode(false);
				try
				{
					// When the parent receives server events, the server side of the handshake is
					// selected and log level 3 is set. An EdiException from setting the level is
					// ignored, so construction still completes.
					setLogLevel(3);
				}
				catch (EdiException ex)
				{
				}
			}
		}

		public override void ResetState()
		{
			setup();
		}

		/// <summary>Sets server initial configuration to defaults </summary>
		private void setup()
		{
			// ResetState also comes through here. The allowed and blocked client lists and the
			// default idle timeout are not assigned in this method, so they keep their current
			// values across a reset.
			maxConnections = 100000;
			shuttingDown = false;
			isPaused = false;
			options = new ServerOptions();
			preferredDHGroupBits = 2048;
			connections = new System.Collections.Hashtable();
			pendingRemovals = new ObjectList3();
			sessionKey = EmptyBytes.EMPTY_BYTE_ARRAY;
			preservingState = false;
			throttleLevel = 0;
			defaultConnectionTimeout = 0;
			defaultMaxLineLength = 2048;
			setTimeout(0);
			// The receive and send buffer sizes are set only when getSSLType reports 6 or more;
			// otherwise the base class values stay.
			if (ByteConstants.getSSLType() >= 6)
			{
				setReceiveBufferSize(65536);
				setSendBufferSize(16384);
			}
			FallbackToHost = false;
			UseAnyAddress = true;
		}
		
		protected internal override void Shutdown(bool immediate)
		{
			// An immediate shutdown of a running server closes every connection first, before the
			// base class shuts the listener down.
			if (immediate && !serverStopped)
			{
				CloseAllConnections();
			}
			base.Shutdown(immediate);
		}
		
		public virtual void SendText(object connectionID, string message)
		{
			GetConnection(connectionID).sendString(message);
		}

		public void WriteBytes(object connectionID, byte[] data)
		{
			GetConnection(connectionID).sendData(data);
		}

		public void WriteRawBytes(object connectionID, byte[] data)
		{
			GetConnection(connectionID).sendResponse(data);
		}

		public virtual void SendEncodedText(object connectionID, string data)
		{
			this.WriteRawBytes(connectionID, StringUtil2.encode(data, getEncoding()));
		}
		public void SendLine(object connectionID, string data)
		{
			GetConnection(connectionID).sendData(TextEncoder.getBytes(data + "\r\n"));
		}

		public virtual void Disconnect(object connectionID)
		{
			GetConnection(connectionID).abort(false);
		}

		public void StopServer()
		{
			CloseAllConnections();
		}

		public virtual void CloseAllConnections()
		{
			object oLock = this.syncRoot;
			lock (oLock)
			{
				// Only the first caller goes on. A call made while shuttingDown is true returns
				// here without waiting for the drain to finish.
				if (shuttingDown)
				{
					return;
				}
				shuttingDown = true;
				try
				{
					// The listener is deactivated inside the lock so that no new clients are
					// accepted while the drain runs. An EdiException from deactivation is ignored,
					// and the drain goes ahead.
					SetActive(false);
				}
				catch (EdiException pie)
				{
				}
			}
			
			try
			{
				// Pumps events until every connection in the table has been recorded in
				// pendingRemovals, meaning each one has passed through CloseConnection with log
				// level 0.
				while (pendingRemovals.Count < DictionaryUtil.count(connections))
				{
					doEvents();
				}
				// Loops over a clone so that connection tasks can remove entries during the loop.
				// Each entry is read again under the lock and skipped if it has already gone.
				System.Collections.IEnumerator keyEnum = DictionaryUtil.iterator((System.Collections.Hashtable) connections.Clone());
				while (keyEnum.MoveNext())
				{
					object key = keyEnum.Current;
					object conn = null;
					lock (this.syncRoot)
					{
						conn = DictionaryUtil.get(connections, key);
					}
					if (conn != null && conn is ChannelBase)
					{
						((ChannelBase) conn).process(false, false);
					}
				}
				// Keeps pumping events until RemoveConnection has emptied the table, then clears
				// the pending list for the next shutdown.
				while (DictionaryUtil.count(connections) > 0)
				{
					doEvents();
				}
				pendingRemovals.Clear();
			}
			finally
			{
				// Reset in finally so that a shutdown which throws does not block later calls.
				shuttingDown = false;
			}
		}
		
		public override void setSuspended(bool inflag)
		{
			isPaused = inflag;
		}
		
		public override bool isSuspended()
		{
			return isPaused;
		}
		
		/// <summary>
		/// In each branch, fetchValue true reads the setting and returns it as a string. Otherwise
		/// the branch writes the setting and falls through to return an empty string. Keys not
		/// handled here are passed to the base class.
		/// </summary>
		protected internal override System.String ConfigureParameter(SettingRequest setting)
		{
			if (setting.containsKey("MaxConnections"))
			{
				if (setting.fetchValue())
				{
					return "" + GetMaxConnections();
				}
				else
				{
					SetMaxConnections(setting.fetchInt());
				}
			}
			else if (setting.containsKey("MaxLineLength") || setting.containsKey("DefaultMaxLineLength"))
			{
				if (setting.fetchValue())
				{
					return "" + GetMaxLineLength();
				}
				else
				{
					// SetBoundPort stores its argument as the default maximum line length.
					// GetMaxLineLength returns that value, and HandleAccepted passes it to each
					// new connection.
					SetBoundPort(setting.fetchInt());
				}
			}
			else if (setting.containsKey("PreferredDHGroupBits"))
			{
				if (setting.fetchValue())
				{
					return "" + preferredDHGroupBits;
				}
				else
				{
					preferredDHGroupBits = setting.fetchInt();
				}
			}
			else if (setting.containsKey("SSLProvider"))
			{
				if (setting.fetchValue())
				{
					return getSSLProvider() == null ? "" : getSSLProvider();
				}
				else
				{
					setSSLProvider(setting.fetchString());
				}
			}
			else if (setting.containsKey("SSLCipherStrength"))
			{
				if (setting.fetchValue())
				{
					return "" + getSSLCipherStrength();
				}
				else
				{
					setSSLCipherStrength(setting.fetchInt());
				}
			}
			else if (setting.containsKey("SSLEnabledProtocols"))
			{
				if (setting.fetchValue())
				{
					return "" + getSSLEnabledProtocols();
				}
				else
				{
					setSSLEnabledProtocols(setting.fetchInt());
				}
			}
			else if (setting.containsKey("SSLEnabledCipherSuites") || setting.containsKey("DefaultSSLEnabledCipherSuites"))
			{
				// With an alias, the cipher suites of that one connection are read or set. Without
				// one, the server-wide value given to new connections applies. An unknown alias
				// makes GetConnection throw.
				if (!StringUtil2.isEmpty(setting.fetchAlias()))
				{
					SecureConnection conn = (SecureConnection) GetConnection(setting.fetchAlias());
					if (setting.fetchValue())
					{
						return conn.getCipherSuites();
					}
					else
					{
						conn.setCipherSuites(setting.fetchString());
					}
				}
				else
				{
					if (setting.fetchValue())
					{
						return getSSLEnabledCipherSuites();
					}
					else
					{
						setSSLEnabledCipherSuites(setting.fetchRawString());
					}
				}
			}
			else if (setting.containsKey("SSLSecurityFlags"))
			{
				if (setting.fetchValue())
				{
					return "" + getSSLSecurityFlags();
				}
				else
				{
					setSSLSecurityFlags(setting.fetchInt());
				}
			}
			else if (setting.containsKey("SSLClientMode"))
			{
				if (setting.fetchValue())
				{
					return getSSLClientMode() + "";
				}
				else
				{
					setSSLClientMode(setting.fetchBoolean());
				}
			}
			else if (setting.containsKey("KeepAlive"))
			{
				if (setting.fetchValue())
				{
					return getKeepAlive().ToString();
				}
				else
				{
					setKeepAlive(setting.fetchBoolean());
				}
			}
			else if (setting.containsKey("Linger"))
			{
				if (setting.fetchValue())
				{
					return getLinger().ToString();
				}
				else
				{
					setLinger(setting.fetchBoolean());
				}
			}
			else if (setting.containsKey("DefaultConnectionTimeout"))
			{
				if (setting.fetchValue())
				{
					return "" + GetConnectionTimeout();
				}
				else
				{
					SetConnectionTimeout(setting.fetchInt());
				}
			}
			else if (setting.containsKey("AllowedClients"))
			{
				if (setting.fetchValue())
				{
					return GetAllowedClients();
				}
				else
				{
					SetAllowedClients(setting.fetchString());
				}
			}
			else if (setting.containsKey("BlockedClients"))
			{
				if (setting.fetchValue())
				{
					return GetBlockedClients();
				}
				else
				{
					SetBlockedClients(setting.fetchString());
				}
			}
			else if (setting.containsKey("DefaultIdleTimeout"))
			{
				if (setting.fetchValue())
				{
					return "" + GetIdleTimeout();
				}
				else
				{
					SetIdleTimeout(setting.fetchInt());
				}
			}
			else if (setting.containsKey("IdleTimeout"))
			{
				// IdleTimeout works only with a connection alias. Without one, nothing is read or
				// set and the method returns an empty string.
				if (!StringUtil2.isEmpty(setting.fetchAlias()))
				{
					ChannelBase conn = GetConnection(setting.fetchAlias());
					if (setting.fetchValue())
					{
						return "" + conn.getIdleTimeout();
					}
					else
					{
						conn.setIdleTimeout(setting.fetchInt());
					}
				}
			}
			else if ((setting.containsKey("SSLNegotiatedVersion") || setting.containsKey("SSLNegotiatedCipherEncAlg") || setting.containsKey("SSLNegotiatedCipher") || setting.containsKey("SSLNegotiatedCipherSuite") || setting.containsKey("SSLNegotiatedKeySize") || setting.containsKey("SSLNegotiatedKeyExchange") || setting.containsKey("SSLNegotiatedKeyExchangeSize")) && setting.fetchValue())
			{
				// Negotiated values exist only per connection, so a read is forwarded, as a clone
				// of the request, to the named connection. A write of these keys fails the
				// fetchValue condition and reaches the base class instead.
				if (!StringUtil2.isEmpty(setting.fetchAlias()))
				{
					return GetConnection(setting.fetchAlias()).ConfigureParameter(setting.fetchClone());
				}
			}
			else
			{
				return base.ConfigureParameter(setting);
			}
			
			return "";
		}

		/// <summary>
		/// The session key and the preserving-state flag are copied into each connection that
		/// HandleAccepted creates.
		/// </summary>
		public byte[] GetSessionKey()
		{
			return sessionKey;
		}
		
		public void SetSessionKey(byte[] newKey)
		{
			sessionKey = newKey;
		}
		
		public bool IsPreservingState()
		{
			return preservingState;
		}
		
		public void SetPreservingState(bool flag)
		{
			preservingState = flag;
		}
		
		public string GetAllowedClients()
		{
			return defaultAllowedClients;
		}
		
		public void SetAllowedClients(string newhosts)
		{
			defaultAllowedClients = newhosts;
		}
		
		public string GetBlockedClients()
		{
			object oLock = this.syncRoot;
			lock (oLock)
			{
				return defaultBlockedClients;
			}
		}
		
		public void SetBlockedClients(string newhosts)
		{
			object oLock = this.syncRoot;
			lock (oLock)
			{
				defaultBlockedClients = newhosts;
			}
		}
		
		public int GetThrottleLevel()
		{
			return throttleLevel;
		}
		
		/// <summary>
		/// HandleAccepted passes the throttle level to each new connection as its timeout.
		/// TraceSwitch is enabled only for positive values.
		/// </summary>
		public virtual void SetThrottleLevel(int time)
		{
			throttleLevel = time;
			TraceSwitch.setEnabled(time > 0);
		}
		
		public int GetConnectionTimeout()
		{
			return defaultConnectionTimeout;
		}
		
		public void SetConnectionTimeout(int connectionTimeout)
		{
			defaultConnectionTimeout = connectionTimeout;
		}
		
		public virtual int GetIdleTimeout()
		{
			return defaultIdleTimeout;
		}
		
		public virtual void SetIdleTimeout(int newtimeout)
		{
			defaultIdleTimeout = newtimeout;
		}
		
		public int GetMaxLineLength()
		{
			return defaultMaxLineLength;
		}
		public void SetBoundPort(int maxLineLength)
		{
			defaultMaxLineLength = maxLineLength;
		}
		
		protected internal override bool HasFreeSlot()
		{
			return connections.Count < maxConnections;
		}
		
		public override void SetActive(bool flag)
		{
			// Activating an inactive server first requires a certificate, throwing EdiException
			// 282 otherwise, and then valid SSL settings, before the base class starts listening.
			// Deactivation skips both checks.
			if (flag && inactive())
			{
				if (getSSLCertificate() == null)
				{
					string msg = "A valid certificate is required before the server can be activated.";
					throw new EdiException(282, msg);
				}
				ChannelBase.checkSSLSettings(getSslContext(), getSSLEnabledCipherSuites());
			}
			base.SetActive(flag);
		}
	
		protected internal override bool HandleAccepted(System.Net.Sockets.Socket connection)
		{
			// Arrays are used so that the event handler can change the decision.
			bool[] retAccept = new bool[]{connections.Count < maxConnections};
			// A client is admitted when no blocked entry matches its address and an allowed entry
			// does. OnAccepting then receives the same array, so its handler has the final say.
			retAccept[0] = !IsBlockedClient(DictionaryUtil.getHostAddress(connection)) && IsAllowedClient(DictionaryUtil.getHostAddress(connection));
			OnAccepting(DictionaryUtil.getHostAddress(connection), DictionaryUtil.getPort(connection), retAccept);
			
			if (retAccept[0])
			{
				// process each connection in a separate task
				SecureServer.ConnectionStarter p = new SecureServer.ConnectionStarter();
				p.Server = this;
				// The key is the socket's hash code followed by the current milliseconds as text.
				// For example, hash 4711 at 123456 ms gives "4711123456".
				System.String cKey = connection.GetHashCode() + "" + ArrayUtil.currentTimeMillis();
				// The new connection reads each server setting once, at this point, including SSL,
				// logging, locale and timeout values. It is told it is the server side of both the
				// connection and the handshake.
				p.Connection = CreateConnection(connection, cKey);
				p.Connection.setClientMode(false);
				p.Connection.setTimeout(this.GetThrottleLevel());
				p.Connection.setConnectionTimeout(this.GetConnectionTimeout());
				p.Connection.setSessionKey(this.GetSessionKey());
				p.Connection.setPreservingState(this.IsPreservingState());
				p.Connection.setMaxLineLength(this.GetMaxLineLength());
				p.Connection.setLinger(this.getLinger());
				p.Connection.setConnectionLinger(this.getConnectionLinger());
				p.Connection.setTcpNoDelay(this.getTcpNoDelay());
				p.Connection.setKeepAlive(this.getKeepAlive());
				p.Connection.setSendBufferSize(this.getSendBufferSize());
				p.Connection.setReceiveBufferSize(this.getReceiveBufferSize());
				p.Connection.setAutoClose(base.getAutoClose());
				p.Connection.setLocalHost(this.getLocalHost());
				p.Connection.setUser(this.getUser());
				p.Connection.setEncoding(this.getEncoding());
				p.Connection.setLocales(this.getLocales());
				p.Connection.setLocale(this.getLocale());
				p.Connection.setPassword(this.getPassword());
				p.Connection.setAcceptTimeout(this.getAcceptTimeout());
				p.Connection.setDomain(this.domain);
				p.Connection.setSSLCertStore(getSSLCertStore());
				p.Connection.setSSLCipherStrength(getSSLCipherStrength());
				p.Connection.setSSLEnabledCipherSuites(getSSLEnabledCipherSuites());
				p.Connection.setSSLEnabledProtocols(getSSLEnabledProtocols());
				p.Connection.setSSLCipherList(getSSLCipherList());
				p.Connection.setSSLCertStoreType(getSSLCertStoreType());
				p.Connection.setSSLCertStorePassword(getSSLCertStorePassword());
				p.Connection.setSSLCertSubject(getSSLCertSubject());
				p.Connection.setSSLSecurityFlags(getSSLSecurityFlags());
				p.Connection.setLogFile(this.getLogFile());
				p.Connection.setLogLevel(this.getLogLevel());
				p.Connection.setSSLCertStore(getSSLCertStore());
				p.Connection.setSSLClientMode(false);
				p.Connection.setSSLCertificate(getSSLCertificate());
				p.Connection.setLogMode(this.getLogMode());
				p.Connection.setSuspended(this.isSuspended());
				p.Connection.setParent(this);
				p.Connection.setConcurrentAccess(this.getConcurrentAccess());
				p.Connection.dhGroupBits = this.preferredDHGroupBits;
				p.Connection.setIdleTimeout(this.GetIdleTimeout());
				p.Connection.setDateFormat(this.getDateFormat());
				p.Connection.setCapabilities(this.getCapabilities());
				p.Connection.setLongDateFormat(this.getLongDateFormat());
				p.Connection.setInfoPublic(this.getInfoPublic());
				p.Connection.setUseDiskCache(this.getUseDiskCache());
				p.Connection.setSSLExtensions(this.getSSLExtensions());
				
				// The connection is stored before its task starts, so lookups by key succeed as
				// soon as processing begins.
				DictionaryUtil.put(connections, cKey, p.Connection);
				System.Threading.Tasks.Task.Run(new System.Action(p.Run));
			}
			
			return retAccept[0];
		}
		
		/// <summary> Server Connection Thread</summary>
		
		protected internal virtual void  StartConnection(object connection)
		{
			// getLocale sets the task thread's UI culture and getLocales its formatting culture.
			// An invalid culture name is ignored and the connection still runs.
			try
			{
				if (!StringUtil2.isEmpty(this.getLocale()))
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(this.getLocale());
				if (!StringUtil2.isEmpty(this.getLocales()))
					System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(this.getLocales());
			}
			catch
			{
			}
			SecureConnection currConnection = (SecureConnection) connection;
			// The connection's sync object is held for the whole of process, so other code locking
			// it waits until processing returns.
			lock (currConnection.getSyncObject())
			{
				currConnection.process(true, false);
			}
		}

		protected internal virtual ChannelBase CreateConnection(System.Net.Sockets.Socket s, System.String cKey)
		{
			// The connection shares the server's syncRoot and receives the same ServerOptions
			// instance.
			SecureConnection c = new SecureConnection(this, s, syncRoot, cKey);
			c.setOptions(options);
			return c;
		}
		
		public void SetMaxConnections(int maxConnections)
		{
			object oLock = this.syncRoot;
			lock (oLock)
			{
				this.maxConnections = maxConnections;
			}
		}
		
		public int GetMaxConnections()
		{
			object oLock = this.syncRoot;
			lock (oLock)
			{
				return maxConnections;
			}
		}
		
		public System.Collections.Hashtable GetConnections()
		{
			return connections;
		}

		/// <summary>
		/// The lookup runs under syncRoot. An id that is unknown, or has already been removed,
		/// throws EdiException 126 instead of returning null.
		/// </summary>
		protected internal ChannelBase GetConnection(object connectionID)
		{
			object c = null;
			object oLock = this.syncRoot;
			lock (oLock)
			{
				c = DictionaryUtil.get(connections, connectionID);
			}
			if (c == null)
			{
				throw new EdiException(126, "Invalid connectionID.");
			}
			return (ChannelBase) c;
		}
		
		public bool IsHostName(string hostname)
		{
			if (hostname.Contains(":"))
			{
				return false;
			}
			for (int i = 0; i < hostname.Length; i += 1)
			{
				if (((hostname[i] >= 'a') && (hostname[i] <= 'z')) || ((hostname[i] >= 'A') && (hostname[i] <= 'Z')) || (hostname[i] == '-'))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A null, "*" or blank list allows everyone. Otherwise the list is split on commas and
		/// each trimmed entry is tried as a wildcard pattern against the address. Entries that look
		/// like host names are also resolved and compared address by address. If nothing matches,
		/// the client is rejected.
		/// </summary>
		public bool IsAllowedClient(string hostname)
		{
			if (defaultAllowedClients == null || defaultAllowedClients.Equals("*") || defaultAllowedClients.Trim().Equals(""))
			{
				return true; // default is all
			}
			
			System.String[] clients = StringUtil2.tokenize(defaultAllowedClients, ",");
			for (int i = 0; i < clients.Length; i++)
			{
				string client = clients[i].Trim();
				if (WildcardMatcher2.matches(hostname, client))
				{
					return true;
				}
				
				// compare host names by their resolved ip addresses
				if (IsHostName(client))
				{
					foreach (var ip in DictionaryUtil.getResolvedHostAddresses(client))
					{
						if (ip.ToString().Equals(hostname))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		
	
		/// <summary>
		/// Works the same way as IsAllowedClient, except that an empty list blocks nobody. Host
		/// name entries are resolved on every call, so each admission can trigger name lookups.
		/// </summary>
		public bool IsBlockedClient(string hostname)
		{
			string BlockedClients = this.GetBlockedClients();
			if (StringUtil2.isEmpty(BlockedClients))
			{
				return false;
			}
			
			System.String[] blocked = StringUtil2.tokenize(BlockedClients, ",");
			
			for (int i = 0; i < blocked.Length; i++)
			{
				string client = blocked[i].Trim();
				
				/* domain style blocking */
				if (WildcardMatcher2.matches(hostname, client))
				{
					return true;
				}

				// compare host names by their resolved ip addresses
				if (IsHostName(client))
				{
					foreach (var ip in DictionaryUtil.getResolvedHostAddresses(client))
					{
						if (ip.ToString().Equals(hostname))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		protected internal virtual void OnAccepting(string clientIpAddress, int clientPort, bool[] accept)
		{
			if (LogListeners != null)
			{
				LogListeners.onAccepting(clientIpAddress, clientPort, accept);
			}
		}

		/// <summary>
		/// Unknown ids are ignored. For log level 0 the id is only queued in pendingRemovals and
		/// the entry stays in the table. Any other level removes the entry after OnClosing has run.
		/// </summary>
		public void CloseConnection(object id, int logLevel, String events)
		{
			if (connections.ContainsKey(id))
			{
				if (logLevel == 0)
				{
					lock (this.syncRoot)
					{
						pendingRemovals.Add(id);
					}
				}

				OnClosing((string)id, logLevel, events);
				
				lock (this.syncRoot)
				{
					if (logLevel != 0 && connections.ContainsKey(id))
					{
						connections.Remove(id);
					}
				}
			}
		}

		protected internal virtual void OnClosing( string id, int logLevel, string events )
		{
			if (LogListeners != null)
			{
				LogListeners.onClosing( id, logLevel, events );
			}
		}

		public void SendData(object id, byte[] data, bool flag)
		{
			OnDataSent((string)id, data, flag);
		}

		protected internal virtual void OnDataSent(string id, byte[] data, bool flag)
		{
			if (LogListeners != null)
			{
				LogListeners.onDataSent(id, data, flag);
			}
		}

		/// <summary>
		/// OnDisconnected is raised while the entry still exists. The id is then dropped from both
		/// the pending list and the table under one lock.
		/// </summary>
		public void RemoveConnection(object id, int logLevel, string events)
		{
			if (connections.ContainsKey(id))
			{
				OnDisconnected((string)id, logLevel, events);
				lock (this.syncRoot)
				{
					if (pendingRemovals.Contains(id))
					{
						pendingRemovals.removeItem(id);
					}
					connections.Remove(id);
				}
			}
		}

		protected internal virtual void OnDisconnected(string id, int logLevel, string events)
		{
			if (LogListeners != null)
			{
				LogListeners.onDisconnected(id, logLevel, events);
			}
		}

		public void NotifyClosed(object id)
		{
			OnClosed((string)id);
		}

		public virtual void OnClosed(string id)
		{
			if (LogListeners != null)
			{
				LogListeners.onClosed(id);
			}
		}

		public void LogMessage(object id, int logLevel, string events)
		{
			OnLog((string)id, logLevel, events);
		}

		protected internal virtual void OnLog( string id, int logLevel, string events )
		{
			if (LogListeners != null)
			{
				// The connection id is prefixed to the text, e.g. id "42" and "ready" are logged
				// as "42: ready".
				LogListeners.onLog( id, logLevel, id + ": " + events );
			}
		}
		public override void OnStatusMessage(int logLevel, string events)
		{
			// Server-level status messages are logged under the id "0".
			OnLog("0", logLevel, events);
		}

		public virtual void NotifyMessage(object id, string events)
		{
			// The Notify methods forward to eventSink, which is set only when the parent
			// implements IServerEvents; otherwise the notice is dropped.
			if (eventSink != null)
			{
				eventSink.onMessage((string) id, events);
			}
		}

		public virtual void NotifyRequest(object connectionID, byte[] negotiatedCipherSuite, string negotiatedCipherEncAlg, string negotiatedKeyExchangeAlg, string negotiatedKeyAuthAlg, bool[] isExportable)
		{
			if (eventSink != null)
			{
				eventSink.onRequest((string)connectionID, negotiatedCipherSuite, negotiatedCipherEncAlg, negotiatedKeyExchangeAlg, negotiatedKeyAuthAlg, isExportable);
			}
		}

		public virtual void NotifyCommand(object connectionID, string negotiatedProtocol, string negotiatedCipherEncAlg, int[] param, string[] negotiatedCipherSuite, string[] negotiatedKeyExchangeAlg, string[] negotiatedKeyAuthAlg)
		{
			if (eventSink != null)
			{
				eventSink.onCommand((string)connectionID, negotiatedProtocol, negotiatedCipherEncAlg, param, negotiatedCipherSuite, negotiatedKeyExchangeAlg, negotiatedKeyAuthAlg);
			}
		}

		internal override void CheckReceiveTimeouts(int time)
		{
			base.CheckReceiveTimeouts(time);
			// Iterates a clone so that connections can be removed during the pass. Only
			// connections with a positive idle timeout are checked.
			System.Collections.Hashtable c = (System.Collections.Hashtable) connections.Clone();
			System.Collections.IEnumerator keyEnum = DictionaryUtil.iterator(c);
			while (keyEnum.MoveNext())
			{
				object key = keyEnum.Current;
				ChannelBase currConn = (ChannelBase) DictionaryUtil.get(c, key);
				if (currConn != null && currConn.getIdleTimeout() > 0)
				{
					currConn.CheckReceiveTimeouts(time);
				}
			}
		}

		/// <summary>
		/// Carries the server and the connection so that Task.Run can start StartConnection through
		/// a method that takes no arguments.
		/// </summary>
		private sealed class ConnectionStarter
		{
			public ChannelBase Connection;
			public SecureServer Server;

			internal void Run()
			{
				this.Server.StartConnection(this.Connection);
			}
		}
	}
}
