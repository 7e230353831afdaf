/*
 * Runs an FTP session over a control connection and a separate data channel object, with plain,
 * explicit TLS and implicit TLS logins, passive and active data connections, transfers, listings
 * and single-command operations. Setters and ApplySetting store options in fields, and most remote
 * work goes through PerformAction. PerformAction takes a numeric action code, runs action 2 first
 * when Wd() is false, sends commands with SendCommand and waits in ReadResponse and
 * HandleResponseCode for the reply. Transfers and listings first prepare the channel in
 * OpenDataChannel, then send the command and poll until the channel phase returns to 0. Listing
 * lines pass through ParseListing into AddEntry, and event callbacks made off the J context are
 * queued on pendingAction and replayed from ProcessEvents.
 */
namespace DataAccess
{
	/// <summary>
	/// An implementation of FTP.
	/// </summary>
	internal sealed partial class FtpClient : StreamConnection
	{
		/// <summary>
		/// When true, action 2 sends CCC after login and then calls LZ(); setting it to true also
		/// passes the text GracefullyShutDownSSL=true to Qj.
		/// </summary>
		private bool gracefulSslShutdown;
		/// <summary>
		/// When true, action 2 sends PBSZ 0 and PROT C, the explicit TLS path in
		/// InitializeControlConnection skips PBSZ 0 and PROT P, and OpenDataChannel gives the
		/// channel nP(3) without copying the control connection's settings.
		/// </summary>
		private bool clearDataChannel;
		/// <summary>
		/// Selects AUTH SSL instead of AUTH TLS in InitializeControlConnection and keeps that
		/// method from sending HOST or logging in early; login then happens in action 2.
		/// </summary>
		private bool implicitSsl;
		/// <summary>
		/// Read by action 3 after QUIT: when true and clx is 3, LZ() runs before the connection is
		/// closed.
		/// </summary>
		private bool stopSslBeforeDisconnecting;
		private bool disconnectDiAfterSsl;
		/// <summary>
		/// Command line sent by action 17; when it is empty, that action only reads one pending
		/// reply.
		/// </summary>
		private string customCommand = "";
		/// <summary>
		/// Restart offset kept as text; PerformAction parses it as a long for the data channel
		/// offset and sends REST only when it is non-empty and not "0".
		/// </summary>
		private string startByte = "0";
		private bool reuseSslSession = true;
		private bool reusePiSslSession = true;
		/// <summary>
		/// Prefixes compared case-insensitively; a listing line starting with any of them is
		/// dropped before parsing.
		/// </summary>
		private string[] ignoreEntries = new string[0];
		/// <summary>
		/// Three-character reply codes for which HandleResponseCode does not throw; PerformAction
		/// empties the list when each action ends, so a list set before an action covers only that
		/// action.
		/// </summary>
		private string[] ignorableErrors = new string[0];
		/// <summary>
		/// During login, makes the first-reply loop also skip lines whose first character is not a
		/// digit.
		/// </summary>
		private bool multilineBanner;
		private bool passiveMode;
		private string proxyUser = "";
		private string userName = "";
		/// <summary>
		/// Value 1 makes Login send a second USER, and PASS when proxyPassword is set, with the
		/// proxy credentials.
		/// </summary>
		private int proxyType;
		private string password = "";
		private string proxyPassword = "";
		private string account = "";
		private string remoteDirectory = "";
		private string remoteFile = "";
		private string renameTarget = "";
		/// <summary>
		/// Set at the end of Login; action 2 clears it before connecting so it can tell whether
		/// InitializeControlConnection already logged in on the explicit TLS path.
		/// </summary>
		private bool loggedIn;
		/// <summary>
		/// Passed to SendCommand as the flag that lets a preliminary 1xx reply end the wait, in
		/// action 17 only.
		/// </summary>
		private bool singleLineResponse;
		/// <summary>
		/// Cleared by SendCommand before each command and set when ReadResponse finishes a reply;
		/// PerformAction reads one more reply at its end when it is still false and Wd() holds.
		/// </summary>
		private bool responseComplete = false;
		private bool appendToLocalFile;
		/// <summary>
		/// When false, a download into an existing local file fails with code 148 unless
		/// appendToLocalFile is set.
		/// </summary>
		private bool overwrite = true;
		private bool useEpsv;
		private bool useEprt;
		/// <summary>
		/// When true, passive setup polls uA() until the data channel's Wd() holds before
		/// returning.
		/// </summary>
		private bool blockConnectOnPasv;
		private bool useRemoteHostForPassive;
		/// <summary>
		/// For PASV replies, hands the reply address to SelectDataAddress; it takes precedence over
		/// useRemoteHostForPassive.
		/// </summary>
		private bool autoSelectDataIp = true;
		/// <summary>
		/// Returned as text through StringUtil2.xd when the RawDirListData setting is read.
		/// </summary>
		public byte[] RawDirListData = EmptyBytes.hmj;
		/// <summary>
		/// When non-empty, sent unchanged as the PORT or EPRT argument instead of one built from
		/// the local address and port.
		/// </summary>
		private string activeModePortAddress = "";
		/// <summary>
		/// -1 keeps every listing entry, 0 keeps none and a positive value keeps that many; listing
		/// events are raised in every case.
		/// </summary>
		private int maxDirEntries = -1;
		private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
		private string activeModeIp = "";
		/// <summary>
		/// Set through the DirEntryFormat setting; used for listing lines only when no custom
		/// pattern is set or it does not match.
		/// </summary>
		private FileListingParser entryFormatParser = null;
		/// <summary>
		/// Built by SetDirEntryPattern from the text after '|'; tried first for full listing lines.
		/// </summary>
		private PatternMatcher entryPatternMatcher = null;
		/// <summary>
		/// Format to parse directory listing entries in.
		/// </summary>
		private string dirEntryPattern = "";
		/// <summary>
		/// Capture group indexes for the custom pattern; -1 means ParseListing leaves that field at
		/// its default.
		/// </summary>
		private int sizeGroup = -1;
		private int timeGroup = -1;
		private int nameGroup = -1;
		private int typeGroup = -1;
		/// <summary>
		/// Text the type group must equal exactly for an entry to count as a directory.
		/// </summary>
		private string dirTypeValue = "";
		/// <summary>
		/// Groups: 1 is the type character, 2 the size, 3 the date and time text, 4 the name;
		/// ResetSettings rebuilds it from the same text.
		/// </summary>
		private PatternMatcher unixListPattern = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
		/// <summary>
		/// Groups: 1 is the date and time, 2 is either &lt;DIR&gt; or a size, 3 is the name.
		/// </summary>
		private PatternMatcher windowsListPattern = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
		/// <summary>
		/// Groups: 1 is the size, 2 the date and time, 3 the name; entries matched by it are never
		/// marked as directories.
		/// </summary>
		private PatternMatcher alternateListPattern = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
		private bool calculatePercentDone = true;
		/// <summary>
		/// Entries stored by AddEntry; cleared before each listing and on every directory change.
		/// </summary>
		private ObjectList3 entries = new ObjectList3();
		/// <summary>
		/// Lets action 2 send PBSZ 0 and PROT P when LP() is 1, or when LP() is 0 on a port other
		/// than 21.
		/// </summary>
		private bool useProtWhenImplicit = true;
		/// <summary>
		/// ModeZ compression level.
		/// </summary>
		private int modeZLevel = 7;
		/// <summary>
		/// When true, listing and transfer callbacks made off the J context are queued on
		/// pendingAction and the caller blocks until they have run.
		/// </summary>
		private bool synchronizeEvents = true;
		/// <summary>
		/// When true, listing lines starting with "total" in any case are skipped.
		/// </summary>
		private bool checkTotalEntry = true;
		/// <summary>
		/// Body lines of the last multi-line reply, each followed by CRLF; actions 8 and 9 parse
		/// MLST output from it.
		/// </summary>
		private string responseText = "";
		private string virtualHostName = "";
		/// <summary>
		/// Parent EventListener.
		/// </summary>
		private ClientEventSink eventSink;
		/// <summary>
		/// Controller for events synchronization.
		/// </summary>
		private PendingAction pendingAction;
		/// <summary>
		/// Controller for the data subchannel.
		/// </summary>
		private LocalFileUpload dataChannel;
		private bool preserveFileTime = false;
		private bool modeZ = false;
		/// <summary>
		/// Number to be used in ActiveMode Socket.Bind.
		/// </summary>
		private int dataLocalPort = 0;
		/// <summary>
		/// Makes actions 8 and 9 send MLSD with data phase 6 instead of NLST or LIST, and takes
		/// precedence over useMlst.
		/// </summary>
		private bool useMlsd = false;
		/// <summary>
		/// Code of the action PerformAction is running; 0 means idle and is restored in
		/// PerformAction's final cleanup.
		/// </summary>
		private int currentAction;
		/// <summary>
		/// With useMlsd false, makes actions 8 and 9 send MLST on the control connection and parse
		/// its reply body instead of opening a data channel.
		/// </summary>
		private bool useMlst;
		/// <summary>
		/// 1 makes action 2 send TYPE A and 2 makes it send TYPE I; any other value sends no TYPE.
		/// </summary>
		internal int TransferType;
		/// <summary>
		/// When true, listing commands go out without the remote file name and ParseListing keeps
		/// only names that match remoteFile as a wildcard.
		/// </summary>
		private bool applyFileMaskLocally = false;
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public FtpClient(object aa, object ab)
			: base(aa, ab)
		{
			// The sink is attached before Initialize builds the pending-action and data-channel
			// helpers and resets every option.
			this.AttachEventSink(aa);
			this.Initialize();
		}

		/// <summary>
		/// Set a component to receive events from this object.
		/// </summary>
		/// <param name="aa">An object that implements ClientEventSink.</param>
		public override void AttachEventSink(object aa)
		{
			// Only a ClientEventSink is kept for the FTP callbacks; the base class receives the
			// object in every case.
			if (aa is ClientEventSink)
			{
				this.eventSink = ((ClientEventSink)aa);
			}
			base.AttachEventSink(aa);
		}

		private void Initialize()
		{
			// Initialize also serves the reset action 24, so an existing data channel is disposed
			// before a new one replaces it.
			this.pendingAction = new PendingAction(this, this.syncRoot);
			if (this.dataChannel != null)
			{
				this.dataChannel.Dispose(true);
				this.dataChannel = null;
			}
			this.dataChannel = new LocalFileUpload(this, this.syncRoot);
			this.WW(21);
			this.WK(EmptyBytes.hml);
			this.nA(true);
			// These defaults are what a reset returns to; ResetSettings restores the remaining
			// options.
			this.currentAction = 0;
			this.TransferType = 0;
			this.passiveMode = false;
			this.overwrite = true;
			this.implicitSsl = false;
			this.useProtWhenImplicit = true;
			this.useEpsv = this.useEprt = false;
			this.blockConnectOnPasv = false;
			this.autoSelectDataIp = true;
			this.useRemoteHostForPassive = false;
			this.loggedIn = false;
			this.singleLineResponse = false;
			this.ResetSettings();
			// An empty URL fails the scheme check in ParseUrl, so only base.SetUrl receives it.
			this.SetUrl("");
		}

		/// <summary>
		/// Close connection to server immediately.
		/// </summary>
		public override void CloseConnection(bool aa)
		{
			// The data channel is disposed before the base class closes the control connection.
			if (this.dataChannel != null)
			{
				this.dataChannel.Dispose();
			}
			base.CloseConnection(aa);
		}

		/// <summary>
		/// Returns "" for input that StringUtil2.TQ accepts; other text goes through a ByteBuffer2
		/// (M, then C, then f) and that result is returned. ParseUrl passes every URL part through
		/// it before storing.
		/// </summary>
		private string CleanValue(string aa)
		{
			if (StringUtil2.TQ(aa))
			{
				return "";
			}
			ByteBuffer2 ab = new ByteBuffer2();
			ab.M(aa);
			ab.C();
			return ab.f();
		}

		private bool ParseUrl(string aa)
		{
			bool ab = false;
			bool ac = false;
			string ad = "";
			string ae = "";
			string af = "";
			int ag = 21;
			string ah = "";
			string ai = "";
			string aj = "";
			int ak = 0;
			int al = 0;
			try
			{
				aa = aa.Trim();
				// Text without one of these two schemes returns false and leaves every field
				// unchanged.
				if (aa.StartsWith("ftp://", System.StringComparison.Ordinal))
				{
					aa = StringUtil2.GO(aa, "ftp://".Length);
					ag = 21;
				}
				else if (aa.StartsWith("ftps://", System.StringComparison.Ordinal))
				{
					aa = StringUtil2.GO(aa, "ftps://".Length);
					ab = true;
					ag = 990;
				}
				else
				{
					return false;
				}
				// User info ends at the first '@'; if the pieces Gx returns for ':' number more
				// than two, the URL is rejected.
				if (aa.Contains("@"))
				{
					ak = aa.IndexOf("@", System.StringComparison.Ordinal);
					string am = StringUtil2.o(aa, 0, ak);
					aa = StringUtil2.GO(aa, ak + 1).Trim();
					string[] ao = StringUtil2.Gx(am, ":");
					if (ao.Length != 2 && ao.Length != 1)
					{
						return false;
					}
					ad = ao[0];
					if (ao.Length > 1)
					{
						ae = ao[1];
					}
					else
					{
						ae = "";
					}
				}
				// The host part runs up to the first '/', or to the end when there is no path.
				ak = aa.IndexOf("/", System.StringComparison.Ordinal);
				if (ak < 0)
				{
					ak = aa.Length;
				}
				string ap = StringUtil2.o(aa, 0, ak);
				aa = StringUtil2.GO(aa, ak);
				ak = ap.LastIndexOf(":", System.StringComparison.Ordinal);
				al = ap.LastIndexOf("]", System.StringComparison.Ordinal);
				// A ':' starts a port only when it comes after the last ']', so "[a:b]" keeps its
				// colons while "[a:b]:2121" yields port 2121.
				if (ak > 0 && ak > al)
				{
					string ar = StringUtil2.GO(ap, ak + 1);
					ap = StringUtil2.o(ap, 0, ak);
					ag = int.Parse(ar);
				}
				ap = ap.Trim();
				// Brackets are stripped from the host, and ac records that they were present so nK
				// gets true later.
				if (ap.StartsWith("[", System.StringComparison.Ordinal) && ap.EndsWith("]", System.StringComparison.Ordinal))
				{
					af = StringUtil2.o(ap, 1, ap.Length - 1);
					ac = true;
				}
				else
				{
					af = ap;
				}
				// Only a ";type=" suffix is accepted; any other text after the last ';', or a
				// missing '=', rejects the URL. A '+' and what follows is dropped and the rest
				// lowercased, so ";type=I" becomes "i".
				if (aa.Contains(";"))
				{
					ak = aa.LastIndexOf(";", System.StringComparison.Ordinal);
					aj = StringUtil2.GO(aa, ak + 1).Trim();
					aa = StringUtil2.o(aa, 0, ak).Trim();
					if (aj.StartsWith("type", System.StringComparison.Ordinal))
					{
						aj = StringUtil2.GO(aj, 4).Trim();
					}
					else
					{
						return false;
					}
					if (aj.StartsWith("=", System.StringComparison.Ordinal))
					{
						aj = StringUtil2.GO(aj, 1).Trim();
					}
					else
					{
						return false;
					}
					ak = aj.IndexOf("+", System.StringComparison.Ordinal);
					if (ak >= 0)
					{
						aj = StringUtil2.o(aj, 0, ak);
					}
					aj = aj.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				// The path splits at its last '/': "/pub/f.txt" gives directory "/pub" and file
				// "f.txt", "/f.txt" gives "/" and "f.txt", and a path without '/' leaves both
				// empty.
				ak = aa.LastIndexOf("/", System.StringComparison.Ordinal);
				if (ak == 0)
				{
					ah = "/";
					ai = StringUtil2.GO(aa, 1);
				}
				else if (ak > 0)
				{
					ah = StringUtil2.o(aa, 0, ak);
					ai = StringUtil2.GO(aa, ak + 1);
				}
			}
			catch (System.Exception)
			{
				// Any exception, such as a non-numeric port in int.Parse, returns false before any
				// setting is changed.
				return false;
			}
			// Settings are applied only after the whole URL parsed; an empty user name or password
			// leaves the stored one in place.
			this.nK(ac);
			this.nD(ab);
			if (!StringUtil2.TQ(this.CleanValue(ad)))
			{
				this.SetUserName(this.CleanValue(ad));
			}
			if (!StringUtil2.TQ(this.CleanValue(ae)))
			{
				this.SetPassword(this.CleanValue(ae));
			}
			base.SetUrl(this.CleanValue(af));
			this.WW(ag);
			// SetRemoteDirectory throws while an action runs and runs action 16 when Wd() holds,
			// so applying a URL can send CWD or CDUP.
			this.SetRemoteDirectory(this.CleanValue(ah));
			this.SetRemoteFile(this.CleanValue(ai));
			// Only type "i" changes the transfer type, to 2; "a" or no type leaves TransferType
			// unchanged.
			if (aj.Equals("i"))
			{
				this.SetTransferType(2);
			}
			return true;
		}

		/// <summary>
		/// Server-host name or IP address.
		/// </summary>
		/// <remarks>
		/// This value is supplied in the uri query in the format of an FTP URI.
		/// </remarks>
		/// <param name="aa">An System.String that contains the value for the property.</param>
		public override void SetUrl(string aa)
		{
			// The raw text reaches base.SetUrl first; when ParseUrl succeeds it replaces it with
			// the bare host, otherwise the raw text stays.
			base.SetUrl(aa);
			this.ParseUrl(aa);
		}

		/// <summary>
		/// Should the protection channel be shutdown after authentication.
		/// </summary>
		public void SetGracefulSslShutdown(bool aa)
		{
			// Only true is forwarded to Qj; setting false later changes the field but passes
			// nothing to Qj.
			this.gracefulSslShutdown = aa;
			if (aa)
			{
				this.Qj("GracefullyShutDownSSL=true");
			}
		}

		/// <summary>
		/// Determines whether the previously set value is used.
		/// </summary>
		/// <returns>True if the previously set value
		/// is used, false otherwise.</returns>
		public bool GetGracefulSslShutdown()
		{
			return this.gracefulSslShutdown;
		}

		/// <summary>
		/// Whether the data channel is left unencrypted.
		/// </summary>
		public void SetClearDataChannel(bool aa)
		{
			this.clearDataChannel = aa;
		}

		/// <summary>
		/// Determines whether the previously set value is used.
		/// </summary>
		/// <returns>True if the previously set value
		/// is used, false otherwise.</returns>
		public bool GetClearDataChannel()
		{
			return this.clearDataChannel;
		}

		/// <summary>
		/// Uses Implicit FTPS communication.
		/// </summary>
		public void SetImplicitSsl(bool aa)
		{
			this.implicitSsl = aa;
		}

		/// <summary>
		/// Determines if this connection uses Implicit FTPS mode.
		/// </summary>
		/// <returns>True if the previously set value
		/// is used, false otherwise.</returns>
		public bool GetSourceLength()
		{
			// Returns implicitSsl; ApplySetting uses it as the getter that matches SetImplicitSsl.
			return this.implicitSsl;
		}

		/// <summary>
		/// Determines whether the data channel is disconnected once the SSL handshake
		/// is complete.
		/// </summary>
		/// <returns>True if the data channel is disconnected once the SSL handshake
		/// is complete.</returns>
		public bool GetDisconnectDiAfterSsl()
		{
			return this.disconnectDiAfterSsl;
		}

		/// <summary>
		/// Disconnects the data channel once the SSL handshake is complete.
		/// </summary>
		public void SetDisconnectDiAfterSsl(bool aa)
		{
			this.disconnectDiAfterSsl = aa;
		}

		/// <summary>
		/// True if the previously established SSL session can be used to create
		/// the data SSL channel.
		/// </summary>
		/// <returns>True if the previously established SSL session can be used to create
		/// the data SSL channel.</returns>
		public bool GetReuseSslSession()
		{
			return this.reuseSslSession;
		}

		/// <summary>
		/// Sets whether the previously established SSL session can be used to create
		/// the data SSL channel.
		/// </summary>
		public void SetReuseSslSession(bool aa)
		{
			this.reuseSslSession = aa;
		}

		/// <summary>
		/// Determines whether the previously established command SSL session can be
		/// reused to create the data SSL channel.
		/// </summary>
		/// <returns>True if the previously established command SSL session can be used to create the data SSL channel.</returns>
		public bool GetReusePiSslSession()
		{
			return this.reusePiSslSession;
		}

		/// <summary>
		/// Sets whether the previously established command SSL session can be reused
		/// to create the data SSL channel.
		/// </summary>
		public void SetReusePiSslSession(bool aa)
		{
			this.reusePiSslSession = aa;
		}

		/// <summary>
		/// Resets the client to its initial state.
		/// </summary>
		public override void ResetConnection()
		{
			// Action 24 throws code 143 when Wd() holds and otherwise reruns Initialize under
			// syncRoot.
			this.PerformAction(24);
		}

		/// <summary>
		/// Stops the current action.
		/// </summary>
		public override void StopAll()
		{
			// Goes through StopTransfer to PerformAction(0), which does nothing when no action is
			// running.
			this.StopTransfer();
		}

		/// <summary>
		/// Connect to the currently configured FTP server.
		/// </summary>
		public override void Connect()
		{
			// When Wd() already holds nothing happens; otherwise these are the same steps
			// SetConnected(true) runs.
			if (!this.Wd())
			{
				OnStatus(2, "Connecting to FTP server at " + cm() + ":" +
					this.VX().ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
				vF(true);
				this.InitializeControlConnection();
			}
		}

		/// <summary>
		/// Gets and sets protocol properties.
		/// </summary>
		/// <param name="aa">A SettingRequest that contains the protocol properties to define.</param>
		/// <returns>A System.String that contains the value set or queried.</returns>
		protected internal override string ApplySetting(SettingRequest aa)
		{
			// Each branch matches a setting name through a(); when S() holds it returns the
			// current value as text, otherwise it stores the new value and the method returns "".
			// Booleans are turned into text with + "", giving "True" or "False".
			// BlockConnectOnPASV and ConnectDIFirst are two names for one flag.
			if (aa.a("BlockConnectOnPASV") || aa.a("ConnectDIFirst"))
			{
				if (aa.S())
				{
					return this.GetBlockConnectOnPasv() + "";
				}
				this.SetBlockConnectOnPasv(aa.b());
			}
			else if (aa.a("MultilineBanner"))
			{
				if (aa.S())
				{
					return this.multilineBanner + "";
				}
				this.multilineBanner = aa.b();
			}
			else if (aa.a("FTPProxyType"))
			{
				if (aa.S())
				{
					return this.proxyType.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.proxyType = aa.J();
			}
			else if (aa.a("FTPProxyUser"))
			{
				if (aa.S())
				{
					return this.proxyUser;
				}
				this.proxyUser = aa.p();
			}
			else if (aa.a("FTPProxyPassword"))
			{
				if (aa.S())
				{
					return this.proxyPassword;
				}
				this.proxyPassword = aa.p();
			}
			else if (aa.a("PortRange"))
			{
				// PortRange, PortRangeLastPort and the DI settings below are stored on the data
				// channel object rather than in fields here.
				if (aa.S())
				{
					return this.dataChannel.V() ?? "";
				}
				this.dataChannel.Y(aa.p());
			}
			else if (aa.a("PortRangeLastPort"))
			{
				if (aa.S())
				{
					return this.dataChannel.U().ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.dataChannel.g(aa.J());
			}
			else if (aa.a("UseRemoteHostAddressForPassive"))
			{
				if (aa.S())
				{
					return this.useRemoteHostForPassive + "";
				}
				this.useRemoteHostForPassive = aa.b();
			}
			else if (aa.a("ActiveModePORTAddress"))
			{
				if (aa.S())
				{
					return this.activeModePortAddress ?? "";
				}
				this.activeModePortAddress = aa.T();
			}
			else if (aa.a("MaxDirEntries"))
			{
				if (aa.S())
				{
					return this.maxDirEntries.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.maxDirEntries = aa.J();
			}
			else if (aa.a("UseClearChannel") || aa.a("UseClearCommandChannel"))
			{
				// UseClearChannel and UseClearCommandChannel both read and write
				// gracefulSslShutdown through its getter and setter.
				if (aa.S())
				{
					return this.GetGracefulSslShutdown() + "";
				}
				this.SetGracefulSslShutdown(aa.b());
			}
			else if (aa.a("UseClearDataChannel"))
			{
				if (aa.S())
				{
					return this.GetClearDataChannel() + "";
				}
				this.SetClearDataChannel(aa.b());
			}
			else if (aa.a("IgnorableErrors"))
			{
				if (aa.S())
				{
					return StringUtil2.GT(this.ignorableErrors, ",");
				}
				// The new list replaces the old one, and PerformAction clears it again when the
				// next action ends.
				string[] ab = StringUtil2.Gx(aa.T(), ",");
				this.ignorableErrors = ab;
			}
			else if (aa.a("IgnoreDISSLHandshakeErrors"))
			{
				// Reads always report False; a write is accepted and stores nothing.
				if (aa.S())
				{
					return false + "";
				}
			}
			else if (aa.a("StopSSLBeforeDisconnecting"))
			{
				if (aa.S())
				{
					return this.stopSslBeforeDisconnecting + "";
				}
				this.stopSslBeforeDisconnecting = aa.b();
			}
			else if (aa.a(""))
			{
				if (aa.S())
				{
					return this.GetSourceLength() + "";
				}
				this.SetImplicitSsl(aa.b());
			}
			else if (aa.a("DisconnectDIWhenSSLComplete"))
			{
				if (aa.S())
				{
					return this.GetDisconnectDiAfterSsl() + "";
				}
				this.SetDisconnectDiAfterSsl(aa.b());
			}
			else if (aa.a("ReuseSSLSessionInDI"))
			{
				if (aa.S())
				{
					return this.GetReuseSslSession() + "";
				}
				this.SetReuseSslSession(aa.b());
			}
			else if (aa.a("ReusePISSLSessionInDI"))
			{
				if (aa.S())
				{
					return this.GetReusePiSslSession() + "";
				}
				this.SetReusePiSslSession(aa.b());
			}
			else if (aa.a("UseProtWhenImplicit"))
			{
				if (aa.S())
				{
					return this.useProtWhenImplicit + "";
				}
				this.useProtWhenImplicit = aa.b();
			}
			else if (aa.a("UseEPSV"))
			{
				if (aa.S())
				{
					return this.useEpsv + "";
				}
				this.useEpsv = aa.b();
			}
			else if (aa.a("UseEPRT"))
			{
				if (aa.S())
				{
					return this.useEprt + "";
				}
				this.useEprt = aa.b();
			}
			else if (aa.a("SingleLineCommandResponse"))
			{
				if (aa.S())
				{
					return this.singleLineResponse + "";
				}
				this.singleLineResponse = aa.b();
			}
			else if (aa.a("DirEntryFormat"))
			{
				// A write builds a new FileListingParser from the text; a read returns its
				// GetListing value, or "" when none has been set.
				if (aa.S())
				{
					if (this.entryFormatParser == null)
					{
						return "";
					}
					return this.entryFormatParser.GetListing();
				}
				this.entryFormatParser = new FileListingParser(aa.T());
			}
			else if (aa.a("DirEntryPattern"))
			{
				// The read goes through CloseStreams, which returns dirEntryPattern.
				if (aa.S())
				{
					return this.CloseStreams();
				}
				this.SetDirEntryPattern(aa.T());
			}
			else if (aa.a("IgnoreEntries"))
			{
				if (aa.S())
				{
					return StringUtil2.GT(this.ignoreEntries, ",");
				}
				string[] ad = StringUtil2.E(aa.T(), ",", true, false);
				this.ignoreEntries = ad;
			}
			else if (aa.a("CheckTotalEntry"))
			{
				if (aa.S())
				{
					if (!this.checkTotalEntry)
					{
						return "False";
					}
					return "True";
				}
				this.checkTotalEntry = aa.b();
			}
			else if (aa.a("SynchronizeDIEvents"))
			{
				if (aa.S())
				{
					return this.synchronizeEvents + "";
				}
				this.synchronizeEvents = aa.b();
			}
			else if (aa.a("CalculatePercentDone"))
			{
				if (aa.S())
				{
					return this.GetCalculatePercentDone() + "";
				}
				this.SetCalculatePercentDone(aa.b());
			}
			else if (aa.a("PreserveFileTime"))
			{
				// ReceiveResponseLocked returns preserveFileTime, so the read matches the value
				// SetPreserveFileTime stored.
				if (aa.S())
				{
					return this.ReceiveResponseLocked() + "";
				}
				this.SetPreserveFileTime(aa.b());
			}
			else if (aa.a("FileTimeFormat"))
			{
				if (aa.S())
				{
					return this.fileTimeFormat;
				}
				this.fileTimeFormat = aa.T();
			}
			else if (aa.a("UseModeZ"))
			{
				if (aa.S())
				{
					return this.GetUseModeZ() + "";
				}
				this.SetModeZ(aa.b());
			}
			else if (aa.a("ModeZCompressionLevel"))
			{
				// GetLocalStream returns modeZLevel.
				if (aa.S())
				{
					return this.GetLocalStream().ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.SetModeZLevel(aa.J());
			}
			else if (aa.a("DILinger"))
			{
				if (aa.S())
				{
					return this.dataChannel.VP() + "";
				}
				this.dataChannel.WA(aa.b());
			}
			else if (aa.a("DILingerTime"))
			{
				if (aa.S())
				{
					return this.dataChannel.Vc().ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.dataChannel.Wo(aa.J());
			}
			else if (aa.a("DIMaxLineLength"))
			{
				if (aa.S())
				{
					return this.dataChannel.Vt().ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.dataChannel.Wt(aa.J());
			}
			else if (aa.a("RealTimeUpload"))
			{
				// RealTimeUpload and RealTimeUploadAgeLimit are read and written through the data
				// channel's IsAborted/SetAborted and GetMode/SetMode.
				if (aa.S())
				{
					return this.dataChannel.IsAborted() + "";
				}
				this.dataChannel.SetAborted(aa.b());
			}
			else if (aa.a("RealTimeUploadAgeLimit"))
			{
				if (aa.S())
				{
					return this.dataChannel.GetMode().ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.dataChannel.SetMode(aa.J());
			}
			else if (aa.a("MaxTransferRate"))
			{
				if (aa.S())
				{
					return this.dataChannel.Vi().ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.dataChannel.WS(aa.R());
			}
			else if (aa.a("AppendToLocalFile"))
			{
				if (aa.S())
				{
					if (!this.appendToLocalFile)
					{
						return "False";
					}
					return "True";
				}
				this.appendToLocalFile = aa.b();
			}
			else if (aa.a("UseMLSD"))
			{
				if (aa.S())
				{
					if (!this.useMlsd)
					{
						return "False";
					}
					return "True";
				}
				this.useMlsd = aa.b();
			}
			else if (aa.a("UseMLST"))
			{
				if (aa.S())
				{
					if (!this.useMlst)
					{
						return "False";
					}
					return "True";
				}
				this.useMlst = aa.b();
			}
			else if (aa.a("ActiveModeIP"))
			{
				if (aa.S())
				{
					return this.activeModeIp ?? "";
				}
				this.activeModeIp = aa.T();
			}
			else if (aa.a("DILocalPort"))
			{
				if (aa.S())
				{
					return this.dataLocalPort.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				this.dataLocalPort = aa.J();
			}
			else if (aa.a("VirtualHostName"))
			{
				if (aa.S())
				{
					return this.virtualHostName;
				}
				this.virtualHostName = aa.T();
			}
			else if (aa.a("AutoSelectDataIP"))
			{
				if (aa.S())
				{
					if (!this.autoSelectDataIp)
					{
						return "False";
					}
					return "True";
				}
				this.autoSelectDataIp = aa.b();
			}
			else if (aa.a("RawDirListData") && aa.S())
			{
				// Only reads are handled here; a write with this name matches no later branch and
				// reaches base.ApplySetting.
				return StringUtil2.xd(this.RawDirListData);
			}
			else if (aa.a("ApplyFileMaskLocally"))
			{
				if (aa.S())
				{
					if (!this.applyFileMaskLocally)
					{
						return "False";
					}
					return "True";
				}
				this.applyFileMaskLocally = aa.b();
			}
			else
			{
				// Names that no branch matches are handled by the base class.
				return base.ApplySetting(aa);
			}
			return "";
		}

		/// <summary>
		/// Sets the local file path; a non-empty path clears the source stream.
		/// </summary>
		public override void SetTargetPath(string aa)
		{
			base.SetTargetPath(aa);
			// A non-empty target path drops any source stream, so an upload then reads from the
			// file and a download writes to it.
			if (this.targetPath.Length != 0)
			{
				this.sourceStream = null;
			}
		}

		/// <summary>
		/// Whether the percent done property of an EventSource object is updated automatically.
		/// Getter
		/// </summary>
		/// <returns>If true the transfer percent done is automatically calculated.</returns>
		public bool GetCalculatePercentDone()
		{
			return this.calculatePercentDone;
		}

		/// <summary>
		/// Whether the percent done property of an EventSource object is updated automatically.
		/// Setter
		/// </summary>
		/// <param name="aa">If true the transfer percent done is automatically calculated.</param>
		public void SetCalculatePercentDone(bool aa)
		{
			this.calculatePercentDone = aa;
		}

		/// <summary>
		/// Gets a value indicating whether file times are preserved on transfer.
		/// Getter
		/// </summary>
		/// <returns>If true the file time is preserved after a download or an upload.</returns>
		public bool ReceiveResponseLocked()
		{
			return this.preserveFileTime;
		}

		/// <summary>
		/// Sets a value indicating whether file times are preserved on transfer.
		/// Setter
		/// </summary>
		/// <param name="aa">If true the file time is preserved after a download or an upload.</param>
		public void SetPreserveFileTime(bool aa)
		{
			this.preserveFileTime = aa;
		}

		private bool GetBlockConnectOnPasv()
		{
			return this.blockConnectOnPasv;
		}

		private void SetBlockConnectOnPasv(bool aa)
		{
			this.blockConnectOnPasv = aa;
		}

		public override void SetTimeout(int aa)
		{
			// Timeout, buffer size and progress interval are each applied to the data channel as
			// well, under syncRoot.
			lock (this.syncRoot)
			{
				if (this.dataChannel != null)
				{
					this.dataChannel.OnStatus(aa);
				}
				base.SetTimeout(aa);
			}
		}

		public override void SetBufferSize(int aa)
		{
			lock (this.syncRoot)
			{
				base.SetBufferSize(aa);
				this.dataChannel.vy(aa);
			}
		}

		public override void SetProgressInterval(int aa)
		{
			lock (this.syncRoot)
			{
				base.SetProgressInterval(aa);
				this.dataChannel.vt(aa);
			}
		}

		// Reset object properties.
		private void ResetSettings()
		{
			// Credentials, paths, listing options, patterns and stored entries all return to their
			// defaults; passive mode, overwrite and the TLS selection are reset by Initialize
			// instead.
			this.userName = this.password = this.account = this.targetPath = this.remoteDirectory = this.remoteFile = "";
			this.calculatePercentDone = true;
			this.preserveFileTime = false;
			this.gracefulSslShutdown = false;
			this.clearDataChannel = false;
			this.stopSslBeforeDisconnecting = false;
			this.disconnectDiAfterSsl = false;
			this.reuseSslSession = true;
			this.reusePiSslSession = true;
			this.customCommand = "";
			this.startByte = "0";
			this.ignoreEntries = new string[0];
			this.ignorableErrors = new string[0];
			this.multilineBanner = false;
			this.proxyUser = "";
			this.proxyPassword = "";
			this.proxyType = 0;
			this.renameTarget = "";
			this.responseComplete = false;
			this.appendToLocalFile = false;
			this.activeModePortAddress = "";
			this.maxDirEntries = -1;
			this.fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
			this.activeModeIp = "";
			this.entryFormatParser = null;
			this.entryPatternMatcher = null;
			this.dirEntryPattern = "";
			this.sizeGroup = -1;
			this.timeGroup = -1;
			this.nameGroup = -1;
			this.typeGroup = -1;
			this.dirTypeValue = "";

			// The list patterns are rebuilt from the same text as the field initializers.
			this.unixListPattern = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
			this.windowsListPattern = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
			this.alternateListPattern = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
			this.synchronizeEvents = true;
			this.entries = new ObjectList3();
			this.modeZ = false;
			this.modeZLevel = 7;
			this.useMlsd = false;
			this.useMlst = false;
			this.checkTotalEntry = true;
			this.responseText = "";
			this.virtualHostName = "";
			this.dataLocalPort = 0;
			this.applyFileMaskLocally = false;
		}

		/// <summary>
		/// If true will overwrite destination files.
		/// </summary>
		public void SetOverwriteLocalFile(bool aa)
		{
			this.overwrite = aa;
		}

		/// <summary>
		/// Format to parse directory listing entries in.
		/// </summary>
		public string CloseStreams()
		{
			return this.dirEntryPattern;
		}

		/// <summary>
		/// Format to parse directory listing entries in.
		/// </summary>
		public void SetDirEntryPattern(string aa)
		{
			// Expects "name,size,time,type[=dirvalue]|regex": for "3,2,1,0=D|regex" the name comes
			// from group 3, the size from 2, the time from 1, and an entry is a directory when
			// group 0 equals "D". Each group number must parse as an integer, and -1 leaves that
			// field unread. Null or empty text removes the custom matcher but keeps the old group
			// indexes.
			if (aa == null || aa.Length == 0)
			{
				this.entryPatternMatcher = null;
			}
			else
			{
				int ab = aa.IndexOf("|", System.StringComparison.Ordinal);
				string[] ac = StringUtil2.M(StringUtil2.o(aa, 0, ab), ",", true);
				this.nameGroup = int.Parse(ac[0]);
				this.sizeGroup = int.Parse(ac[1]);
				this.timeGroup = int.Parse(ac[2]);
				string[] ad = StringUtil2.M(ac[3], "=", true);
				this.typeGroup = int.Parse(ad[0]);
				this.dirTypeValue = "";
				if (ad.Length > 1)
				{
					this.dirTypeValue = ad[1];
				}
				this.entryPatternMatcher = new PatternMatcher(StringUtil2.GO(aa, ab + 1), 5);
			}
			this.dirEntryPattern = aa;
		}

		/// <summary>
		/// These shorthand overloads send the command and read its reply with errors thrown; the
		/// three-argument form also passes the single-line flag.
		/// </summary>
		private void SendCommand(string aa)
		{
			this.SendCommand(aa, null, false, true);
		}

		private void SendCommand(string aa, string ab)
		{
			this.SendCommand(aa, ab, false, true);
		}

		private void SendCommand(string aa, string ab, bool ac)
		{
			this.SendCommand(aa, ab, ac, true);
		}

		private void SendCommand(string aa, string ab, bool ac, bool ad)
		{
			// The argument is appended after one space only when it is non-empty.
			string ae = aa;
			if (ab != null && ab.Length > 0)
			{
				ae = ae + " " + ab;
			}

			string af = ae;
			// The logged copy hides a PASS argument behind one '*' per character, so "PASS secret"
			// is logged as "PASS ******"; the real text is what SendText sends.
			if (aa.Equals("PASS") && ab != null)
			{
				af = aa + " ";
				for (int ag = 0; ag < ab.Length; ag++)
				{
					af = af + "*";
				}
			}
			this.OnStatus(0, af);
			// Cleared before sending so that a reply still owed is visible to PerformAction; with
			// ad false the caller must read the reply itself, as Login and the ABOR path do.
			this.responseComplete = false;
			this.SendText(ae + "\r\n");
			if (ad)
			{
				this.ReadResponse(ac);
			}
		}

		protected internal override string DecodeLine(byte[] aa, int ab, int ac)
		{
			// Control lines are decoded with TextEncoder.x over the given byte range.
			return TextEncoder.x(aa, ab, ac);
		}

		// Helper for FTP command processing.
		private void ReadResponse(bool aa)
		{
			// In this form reply errors are thrown to the caller.
			this.ReadResponse(aa, true);
		}

		// Helper to wait for 1 or more commands to be processed.
		private void ReadResponse(bool aa, bool ab)
		{
			// ac holds the prefix expected to end a multi-line reply and is unused while ac[0] is
			// '\0'. For a first line "230-Hello" it becomes "230 " and responseText is cleared;
			// later lines are appended to responseText until one starts with "230 ", or has '\0'
			// at index 3, which resets ac and goes to HandleResponseCode. A single-line reply goes
			// straight to HandleResponseCode, and the loop ends only when that returns true or
			// throws.
			char[] ac = new char[5];
			bool ad = false;
			EdiException ae = null;
			while (true)
			{
				this.WaitForResponse();
				this.OnStatus(1, this.pendingLine);
				// Blank lines are logged and then skipped.
				if (this.pendingLine.Length == 0)
				{
					continue;
				}
				if (ac[0] == '\0')
				{
					if (this.pendingLine.Length > 3 && this.pendingLine[3] == '-')
					{
						ac[0] = this.pendingLine[0];
						ac[1] = this.pendingLine[1];
						ac[2] = this.pendingLine[2];
						ac[3] = ' ';
						ac[4] = '\0';
						this.responseText = "";
						continue;
					}
				}
				else
				{
					if (ac[0] != this.pendingLine[0] || ac[1] != this.pendingLine[1] || ac[2] != this.pendingLine[2] ||
						(this.pendingLine[3] != '\0' && ac[3] != this.pendingLine[3]))
					{
						this.responseText = this.responseText + this.pendingLine + "\r\n";
						continue;
					}
					else
					{
						ac[0] = '\0';
					}
				}

				// An EdiException still ends the wait so the reply is consumed; it is rethrown
				// only when ab is true.
				try
				{
					ad = this.HandleResponseCode(aa, ab);
				}
				catch (EdiException aj)
				{
					ae = aj;
					ad = true;
				}
				if (!ad)
				{
					continue;
				}
				this.responseComplete = true;
				if (ab && ae != null)
				{
					throw ae;
				}
				return;
			}
		}

		/// <summary>
		/// Decides from the first digit whether the current line ends the reply. 1xx clears
		/// auto-resume and ends the wait only when aa is true; 2xx and 3xx always end it. 4xx and
		/// 5xx drain and reset the data channel, then throw code 141 unless ab is false or the code
		/// is in ignorableErrors. Any other first character throws when ab is true and otherwise
		/// ends the wait.
		/// </summary>
		public bool HandleResponseCode(bool aa, bool ab)
		{
			char ac = this.pendingLine[0];
			switch (ac)
			{
				case '1':
					this.dataChannel.ClearAutoResume();
					if (aa)
					{
						return true;
					}
					return false;

				case '2':
				case '3':
					return true;

				case '4':
				case '5':
					while (this.dataChannel.VN())
					{
						this.dataChannel.uA();
					}
					this.dataChannel.U(false, false);
					if (!this.dataChannel.Wd())
					{
						this.dataChannel.SetPhase(0);
					}
					// For "550 No such file" the code is "550"; with IgnorableErrors set to 550
					// the reply ends the wait without an exception.
					string ad = StringUtil2.o(this.pendingLine, 0, 3);
					object[] ae = this.ignorableErrors;
					if (StringUtil2.Gw(ae, ad))
					{
						ab = false;
					}
					if (ab)
					{
						throw new EdiException(141, "FTP protocol error: " + this.pendingLine);
					}
					return true;

				default:
					if (ab)
					{
						throw new EdiException(141, "Unexpected server response: " + this.pendingLine);
					}
					return true;
			}
		}

		/// <summary>
		/// The username with which to login to the FTP site.
		/// </summary>
		/// <param name="aa">A System.String that contains the username.</param>
		public void SetUserName(string aa)
		{
			this.userName = (aa != null) ? aa : "";
		}

		/// <summary>
		/// The password with which to login to the FTP site.
		/// </summary>
		/// <param name="aa">A System.String that contains the password.</param>
		public void SetPassword(string aa)
		{
			this.password = (aa != null) ? aa : "";
		}

		/// <summary>
		/// The account with which to login to the FTP site.
		/// </summary>
		/// <param name="aa">A System.String that contains the account name.</param>
		public void SetAccount(string aa)
		{
			this.account = (aa != null) ? aa : "";
		}

		/// <summary>
		/// Current remote directory.
		/// </summary>
		/// <param name="aa">A System.String that contains the remote directory.</param>
		public void SetRemoteDirectory(string aa)
		{
			// A directory change is refused while an action runs; when Wd() holds, CWD or CDUP is
			// sent at once, otherwise action 2 sends it after login.
			if (this.currentAction != 0)
				throw new EdiException(143, "Busy performing current action.");
			if (aa == null)
				aa = "";
			this.remoteDirectory = aa;
			if (this.Wd())
				this.PerformAction(16);
		}

		/// <summary>
		/// Current remote file.
		/// </summary>
		/// <param name="aa">A System.String that contains the remote file.</param>
		public void SetRemoteFile(string aa)
		{
			this.remoteFile = (aa != null) ? aa : "";
		}

		/// <summary>
		/// Sets whether data connections are opened in passive mode.
		/// </summary>
		/// <param name="aa">True to use passive mode.</param>
		public void SetPassiveMode(bool aa)
		{
			this.passiveMode = aa;
		}

		/// <summary>
		/// Sets the transfer type (1 for ASCII, 2 for binary).
		/// </summary>
		/// <param name="aa">The transfer type.</param>
		public void SetTransferType(int aa)
		{
			// Only 1 and 2 are sent to the server, through actions 14 and 15 when Wd() holds; the
			// value is stored in every case and used by action 2.
			if (this.Wd())
			{
				if (aa == 1)
				{
					this.PerformAction(14);
				}
				else if (aa == 2)
				{
					this.PerformAction(15);
				}
			}
			this.TransferType = aa;
		}

		/// <summary>
		/// This sets new modeZ values.
		/// </summary>
		public void SetModeZ(bool aa)
		{
			// When Wd() holds, MODE Z or MODE S is sent through action 20 or 21 before the flag
			// changes.
			if (this.Wd())
			{
				this.PerformAction(aa ? 20 : 21);
			}
			this.modeZ = aa;
		}

		/// <summary>
		/// Gets the mode. ModeZ or Stream
		/// </summary>
		public bool GetUseModeZ()
		{
			return this.modeZ;
		}

		/// <summary>
		/// Set ModeZ compression level 0-9.
		/// </summary>
		public void SetModeZLevel(int aa)
		{
			// The level is stored before action 22 runs, so the OPTS command carries the new
			// value; the 0-9 range is not checked here.
			this.modeZLevel = aa;
			if (this.Wd())
			{
				this.PerformAction(22);
			}
		}

		/// <summary>
		/// Get ModeZ compression level 0-9.
		/// </summary>
		public int GetLocalStream()
		{
			return this.modeZLevel;
		}

		// Used for processing EPRT and PORT commands.
		private void ConfigureDataLogFile(int aa, string ab, bool ac)
		{
			// Derives a log name for the data channel from p(); nothing changes when p() is empty.
			// With ac true, ab is an EPRT argument and its field 3 is the port; with ac false, ab
			// is a PORT argument and the port is field4*256+field5, so "h1,h2,h3,h4,19,137" gives
			// 5001. With no ab, aa is used as is. The port and ArrayUtil.o() are inserted before
			// the last '.', so "ftp.log" becomes "ftp_5001_" + o() + ".log".
			if (this.p().Length <= 0)
			{
				return;
			}

			if (!StringUtil2.TQ(ab))
			{
				if (ac)
				{
					string[] ad = StringUtil2.E(ab, "|", true, true);
					if (ad.Length < 4)
					{
						return;
					}
					try
					{
						aa = int.Parse(ad[3]);
					}
					catch (System.FormatException)
					{
						return;
					}
				}
				else
				{
					string[] af = StringUtil2.M(ab, ",", true);
					if (af.Length < 6)
					{
						return;
					}
					try
					{
						for (int ag = 0; ag < 2; ag++)
						{
							aa *= 256;
							aa += int.Parse(af[4 + ag]);
						}
					}
					catch (System.FormatException)
					{
						return;
					}
				}
			}
			int ae = p().LastIndexOf(".", System.StringComparison.Ordinal);
			if (ae > 0)
			{
				((ConnectionBase)this.dataChannel).E(string.Concat(new object[] { StringUtil2.o(p(), 0, ae), "_", aa, "_", ArrayUtil.o(), StringUtil2.GO(p(), ae) }));
			}
			else
			{
				((ConnectionBase)this.dataChannel).E(string.Concat(new object[] { p(), "_", aa, "_", ArrayUtil.o() }));
			}
		}

		// Helper to accept EPSV, PASV, EPRT, or PORT command responses.
		private void OpenDataChannel()
		{
			// Prepares the data channel and sends EPSV, PASV, EPRT or PORT. It polls until VY()
			// holds, then gives the channel nP(3) when LP() is 3 or clearDataChannel is set, or
			// otherwise nP(2) plus the control connection's values copied below. Passive mode
			// parses the reply and calls Begin; active mode calls Complete(true) and sends the
			// local address. Any failure sets the channel phase to 0 and is rethrown wrapped in
			// EdiException.
			this.dataChannel.Wy("");
			this.dataChannel.U(false, false);
			while (!this.dataChannel.VY())
			{
				this.uA();
				this.dataChannel.rj(20);
			}
			this.dataChannel.uG();
			if (this.LP() == 3 || this.clearDataChannel)
			{
				this.dataChannel.nP(3);
			}
			else
			{
				this.dataChannel.nP(2);
				this.dataChannel.yl(this.Kw());
				this.dataChannel.yo(this.Ka());
				this.dataChannel.yE(this.Vf());
				this.dataChannel.es(this.KS());
				this.dataChannel.yV(this.KM());
				this.dataChannel.nZ(this.KY());
				this.dataChannel.nC(this);
				// SSLSecurityFlags and SSLAlgorithmList are copied as name=value text read back
				// through this connection's Qj.
				this.dataChannel.Qj("SSLSecurityFlags=" + this.Qj("SSLSecurityFlags"));
				this.dataChannel.Qj("SSLAlgorithmList=" + this.Qj("SSLAlgorithmList"));
				this.dataChannel.C(base.S());
				this.dataChannel.S(base.a());
				this.dataChannel.nn(this.LV());
				this.dataChannel.ny(this.Le());
				this.dataChannel.nW(this.Lr());
				((ChannelBase)this.dataChannel).V(((ChannelBase)this).Y());
				this.dataChannel.nH(this.Lg());
				this.dataChannel.nt(this.Lw());
			}
			this.dataChannel.nj(true);
			((ChannelBase)this.dataChannel).f(base.D());
			bool aa = this.useEpsv;
			bool ab = this.useEprt;
			// When LY() holds, EPSV and EPRT are both used whatever useEpsv and useEprt say.
			if (this.LY())
			{
				aa = (ab = true);
				this.dataChannel.nK(true);
			}
			if (!StringUtil2.TQ(this.cjz))
			{
				this.dataChannel.eI(this.cG());
			}
			this.dataChannel.StartProgress(this.modeZ, this.modeZLevel);
			this.dataChannel.em(this.dataLocalPort);
			this.dataChannel.OnStatus(this.uj());
			try
			{
				if (this.passiveMode)
				{
					if (aa)
					{
						this.SendCommand("EPSV");
					}
					else
					{
						this.SendCommand("PASV");
					}
					// A reply not starting with "22" is only reported through OnStatusMessage; no
					// data connection is opened and no exception is thrown.
					if (this.pendingLine[0] != '2' || this.pendingLine[1] != '2')
					{
						this.OnStatusMessage(141, "Unexpected server reply.");
					}
					else
					{
						// The data channel gets its own clone of cki, or null when cki is null; if
						// cloning throws, Wl is not called.
						if (cki == null)
						{
							this.dataChannel.Wl(null);
						}
						else
						{
							try
							{
								ProxyConfig2 aq = (ProxyConfig2)cki.Clone();
								this.dataChannel.Wl(aq);
							}
							catch (System.Exception)
							{
							}

						}
						// The address text is taken between '(' and ')'; for PASV a reply without
						// '(' starts at index 4, and the range is then trimmed to start and end on
						// digits.
						int ac = this.pendingLine.IndexOf("(", System.StringComparison.Ordinal) + 1;
						int ad = this.pendingLine.IndexOf(")", ac, System.StringComparison.Ordinal);
						if (!aa)
						{
							if (ac == 0)
							{
								ac = 4;
							}
							if (ad == -1)
							{
								ad = this.pendingLine.Length;
							}
							while (ac < this.pendingLine.Length && !char.IsDigit(this.pendingLine[ac]))
							{
								ac++;
							}
							while (ad > ac && !char.IsDigit(this.pendingLine[ad - 1]))
							{
								ad--;
							}
						}
						string ae = StringUtil2.o(this.pendingLine, ac, ad);
						int af = 0;
						string ag = "";
						if (aa)
						{
							// EPSV text such as "|||6446|" must yield at least four fields; when
							// field 1 is empty the control host cm() is used, otherwise field 2,
							// and field 3 is parsed as the port.
							string[] ah = StringUtil2.E(ae, "|", true, true);
							if (ah.Length < 4)
							{
								string ai = "FTP protocol error: invalid server response to EPSV command.";
								throw new EdiException(141, ai);
							}
							if (ah[1].Length > 0)
							{
								ag = ah[2];
							}
							else
							{
								ag = this.cm();
							}
							try
							{
								af = int.Parse(ah[3]);
							}
							catch (System.FormatException aj)
							{
								string ak = "FTP protocol error: cannot parse port (" + EdiException.J(aj) + ").";
								throw new EdiException(141, ak);
							}
						}
						else
						{
							// PASV needs six comma fields; the port is field4*256+field5, so
							// (h1,h2,h3,h4,19,137) means 19*256+137 = 5001, and the first four
							// fields joined with dots form the address.
							string[] al = StringUtil2.M(ae, ",", true);
							if (al.Length < 6)
							{
								string am = "FTP protocol error: invalid server response to PASV command.";
								throw new EdiException(141, am);
							}
							try
							{
								for (int an = 0; an < 2; an++)
								{
									af *= 256;
									af += int.Parse(al[4 + an]);
								}
							}
							catch (System.FormatException ao)
							{
								string ap = "FTP protocol error: cannot parse port (" + EdiException.J(ao) + ").";
								throw new EdiException(141, ap);
							}
							// With autoSelectDataIp, a reply address in 10.x, 172.16 to 172.31.x
							// or 192.168.x is replaced by cm(); otherwise useRemoteHostForPassive
							// picks cm(), and by default the reply address is used.
							if (this.autoSelectDataIp)
							{
								ag = this.SelectDataAddress(this.cm(), StringUtil2.U(".", al, 0, 4));
							}
							else if (this.useRemoteHostForPassive)
							{
								ag = this.cm();
							}
							else
							{
								ag = StringUtil2.U(".", al, 0, 4);
							}
						}
						if (this.dataChannel.Lc() && this.GetReusePiSslSession() && ag.Equals(this.Vr()) && !this.cm().Equals(this.Vr()))
						{
							this.dataChannel.Wy(this.cm());
						}

						this.dataChannel.vX(ag);
						this.dataChannel.WW(af);
						// The parsed port is used directly because ab is null.
						this.ConfigureDataLogFile(af, null, false);
						// If Begin throws, eI("") is applied and Begin is tried once more; a
						// second failure propagates.
						try
						{
							this.dataChannel.Begin();
						}
						catch (EdiException aq2)
						{
							this.OnStatusMessage(aq2.n(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
							this.dataChannel.eI("");
							this.dataChannel.Begin();
						}
						// Without blockConnectOnPasv the method returns before the data connection
						// is up, and the caller's transfer command goes out next.
						if (!this.blockConnectOnPasv)
						{
							return;
						}
						while (!this.dataChannel.Wd())
						{
							this.uA();
						}
					}
				}
				else
				{
					// A non-empty activeModePortAddress is sent unchanged; otherwise the argument
					// is built from cI() and from activeModeIp, or cG() when activeModeIp is
					// empty.
					this.dataChannel.Complete(true);
					string str = this.activeModePortAddress;
					if (str == null || str.Length == 0)
					{
						int port = this.dataChannel.cI();
						string text = (StringUtil2.TQ(this.activeModeIp) ? this.dataChannel.cG() : this.activeModeIp);
						// The EPRT argument has the form |proto|address|port|; proto is 1, or 2
						// when LY() holds, in which case the address is also cut at its first '%'.
						if (ab)
						{
							int num = 1;
							if (this.LY())
							{
								num = 2;
								int num2 = text.IndexOf("%", System.StringComparison.Ordinal);
								if (num2 > -1)
								{
									text = StringUtil2.o(text, 0, num2);
								}
							}
							str = string.Concat(new object[]
							{
								"|",
								num,
								"|",
								text,
								"|",
								port,
								"|"
							});
						}
						else
						{
							// PORT argument: the dotted address fields joined by commas, then
							// port/256 and port%256, so port 5001 ends with ",19,137".
							string[] array = StringUtil2.M(text, ".", true);
							str = string.Concat(new object[]
							{
								StringUtil2.Gk(",", array),
								",",
								port / 256,
								",",
								port % 256
							});
						}
					}
					this.ConfigureDataLogFile(0, str, ab);
					if (ab)
					{
						this.SendCommand("EPRT", str);
					}
					else
					{
						this.SendCommand("PORT", str);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Every failure, EdiException included, resets the phase and is rewrapped in a new
				// EdiException.
				this.dataChannel.SetPhase(0);
				throw new EdiException(ex);
			}
		}

		/// <summary>
		/// Synchronizes DI events triggered on a thread other than the one Update is called on.
		/// </summary>
		internal override void ProcessEvents(int aa)
		{
			// After the base processing, queued work on pendingAction runs here when
			// DictionaryUtil.n() equals J; the finally block runs it even when the base call
			// throws.
			try
			{
				base.ProcessEvents(aa);
			}
			finally
			{
				if (DictionaryUtil.n() == ((ConnectionBase)this).J && !this.pendingAction.IsIdle())
				{
					this.pendingAction.Execute();
				}
			}
		}

		// Helper for FTP command processing.
		private void WaitForPendingActions()
		{
			// Blocks the caller until pendingAction reports idle, calling DictionaryUtil.Y before
			// and after and DictionaryUtil.V with 20 between checks.
			lock (this.syncRoot)
			{
				DictionaryUtil.Y(this.syncRoot);
				while (!this.pendingAction.IsIdle())
				{
					DictionaryUtil.V(this.syncRoot, 20);
				}
				DictionaryUtil.Y(this.syncRoot);
			}
		}

		// Helper to choose between two IP addresses.
		// Returns the first address if the second one is private, otherwise the second.
		private string SelectDataAddress(string aa, string ab)
		{
			// Identical addresses return as they are. Only the first two dot fields of ab are
			// read: 10.x, 172.16 to 172.31 and 192.168 return aa, so a reply of 192.168.x.y yields
			// the control host; any other ab is returned.
			if (aa.Equals(ab))
			{
				return aa;
			}
			string[] ae = StringUtil2.M(ab, ".", true);
			int ac = StringUtil2.xQ(ae[0]);
			int ad = StringUtil2.xQ(ae[1]);
			if (ac == 10 || (ac == 172 && ad > 15 && ad < 32) || (ac == 192 && ad == 168))
			{
				return aa;
			}
			return ab;
		}

		internal override void SetConnectionModeState()
		{
			this.clz = 3;
		}

		/// <summary>
		/// Initializes and starts FTP control connection.
		/// </summary>
		private void InitializeControlConnection()
		{
			// Brings up the control session. With LP() 2, or LP() 0 on port 21, the banner is
			// read, AUTH TLS (AUTH SSL with implicitSsl) is sent and Kf() runs; without
			// implicitSsl it then sends HOST, logs in and, unless clearDataChannel, sends PBSZ 0
			// and PROT P. With LP() 1, or LP() 0 on another port, Kf() runs before the banner is
			// read. aa records that the banner was read and ab that HOST went out, so neither
			// happens twice.
			this.FinishTransfer();
			bool aa = false;
			bool ab = false;
			int ac = this.LP();
			if (ac == 2 || (ac == 0 && this.VX() == 21))
			{
				this.ReadResponse(false);
				aa = true;
				this.SendCommand("AUTH", this.implicitSsl ? "SSL" : "TLS");
				this.Kf();
				if (!this.implicitSsl)
				{
					if (!StringUtil2.TQ(this.virtualHostName))
					{
						this.SendCommand("HOST", this.virtualHostName);
						ab = true;
					}
					this.Login();
					if (!this.clearDataChannel)
					{
						this.SendCommand("PBSZ 0");
						this.SendCommand("PROT P");
					}
				}
			}
			else if (ac == 0 || ac == 1)
			{
				this.Kf();
			}
			if (!aa)
			{
				this.ReadResponse(false);
			}
			if (!ab && !StringUtil2.TQ(this.virtualHostName))
			{
				this.SendCommand("HOST", this.virtualHostName);
			}
		}

		// Helper for FTP command processing.
		private void Login()
		{
			// USER is sent without reading so the first reply can be inspected here; with an empty
			// userName no USER is sent. Blank lines, and with multilineBanner lines not starting
			// with a digit, are skipped. A "220-" reply triggers a second USER with proxyUser or,
			// when that is empty, the part of userName before '@'. A reply with '-' at index 3 has
			// its remaining lines read by ReadResponse; a single-line reply goes to
			// HandleResponseCode, which throws on 4xx or 5xx.
			if (this.userName.Length > 0)
			{
				this.SendCommand("USER", this.userName, false, false);
				do
				{
					this.WaitForResponse();
					this.eF(false);
					this.OnStatus(1, this.pendingLine);
				}
				while (this.pendingLine.Length == 0 || (this.multilineBanner && !char.IsDigit(this.pendingLine[0])));
				if (this.pendingLine.StartsWith("220-", System.StringComparison.Ordinal))
				{
					string aa = this.proxyUser;
					if (aa.Length == 0)
					{
						int ab = this.userName.IndexOf("@", System.StringComparison.Ordinal);
						if (ab > -1)
						{
							aa = StringUtil2.o(this.userName, 0, ab);
						}
						else
						{
							aa = this.userName;
						}
					}
					this.SendCommand("USER", aa, false, true);
				}
				else
				{
					if (this.pendingLine[3] == '-')
					{
						this.ReadResponse(false);
					}
					else
					{
						this.responseComplete = true;
						this.HandleResponseCode(true, true);
					}
				}
			}
			// PASS goes out when a password is set or the last reply began with 331, then the
			// proxy credentials for proxyType 1 and ACCT when an account is set.
			if (this.password.Length > 0 || this.pendingLine.StartsWith("331", System.StringComparison.Ordinal))
			{
				this.SendCommand("PASS", this.password);
			}
			if (this.proxyType == 1 && this.proxyUser.Length > 0)
			{
				this.SendCommand("USER", this.proxyUser, false, true);
				if (this.proxyPassword.Length > 0)
				{
					this.SendCommand("PASS", this.proxyPassword);
				}
			}
			if (this.account.Length > 0)
			{
				this.SendCommand("ACCT", this.account);
			}
			this.loggedIn = true;
		}

		/// <summary>
		/// Connects or disconnects control connection.
		/// </summary>
		/// <param name="aa">True to connect, false to disconnect.</param>
		public override void SetConnected(bool aa)
		{
			// Connecting when Wd() holds does nothing; disconnecting lets the base class close the
			// connection and then calls U(false, false) on the data channel.
			if (aa)
			{
				if (this.Wd())
				{
					return;
				}
				this.OnStatus(2, "Connecting to FTP server at " + this.cm() + ":" +
					this.VX().ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
				this.vF(true);
				this.InitializeControlConnection();
				return;
			}
			base.SetConnected(aa);
			this.dataChannel.U(false, false);
		}

		/// <summary>
		/// Aborts the current action.
		/// </summary>
		internal override void StopTransfer()
		{
			this.PerformAction(0);
		}

		/// <summary>
		/// Performs the given action.
		/// </summary>
		private void PerformAction(int aa)
		{
			// Runs one numbered action: 0 stop, 1 abort, 2 connect and log in, 3 quit, 4 download,
			// 5 STOR, 12 APPE, 13 STOU, 6 DELE, 7 rename, 8 name list, 9 full list, 10 MKD, 11
			// RMD, 14 and 15 TYPE A and I, 16 CWD or CDUP, 17 custom command, 18 SIZE, 19 MDTM, 20
			// and 21 MODE Z and S, 22 compression level, 24 reset. Errors raised inside the action
			// are gathered into one EdiException and handed to vQ at the end.
			lock (this.syncRoot)
			{
				// While another action runs, only 0 and 1 are accepted; every other code throws
				// 143.
				if (this.currentAction != 0)
				{
					if (aa != 1 && aa != 0)
					{
						throw new EdiException(143, "Busy performing current action.");
					}
					bool flag = aa == 1;
					bool flag2 = false;
					// Abort calls Wf(true), writes the values array through WV, then sends ABOR
					// without reading its reply; if that fails, the abort falls back to a plain
					// stop.
					if (aa == 1)
					{
						try
						{
							byte[] values = new byte[]
							{
								255,
								244,
								255,
								242
							};
							this.Wf(true);
							this.WV(values);
							this.SendCommand("ABOR", null, false, false);
							flag2 = true;
						}
						catch (EdiException ex)
						{
							this.OnStatusMessage(141, "Failed to send ABOR command: " + EdiException.J(ex));
							aa = 0;
						}
					}
					if (aa == 0)
					{
						base.StopTransfer();
						this.dataChannel.U(false, false);
					}
					// The aborting caller waits for the running action to reset currentAction,
					// with a deadline of 10000 when base.u is not positive and base.u * bvh
					// otherwise, throwing 201 once deadline.J(DateFormatter.U()) turns negative;
					// only then is the ABOR reply read.
					if (flag)
					{
						DictionaryUtil.Y(this.syncRoot);
						DateFormatter deadline = new DateFormatter().h((base.u <= 0) ? 10000 : (base.u * bvh));
						while (this.currentAction != 0)
						{
							if (deadline.J(DateFormatter.U()) < 0)
							{
								throw new EdiException(201, "Timeout.");
							}
							DictionaryUtil.V(this.syncRoot, 20);
						}
					}
					if (flag2)
					{
						this.ReadResponse(false);
					}
					return;
				}
				// With nothing running, stop and abort do nothing.
				if (aa == 0 || aa == 1)
				{
					return;
				}
				// Reset is refused while Wd() holds.
				if (aa == 24)
				{
					if (this.Wd())
					{
						throw new EdiException(143, "Busy performing current action.");
					}
					this.Initialize();
					return;
				}
				this.EnsureIdle();
			}
			// Every action except connect and quit connects first through a nested
			// PerformAction(2); currentAction is set only after that call, because its cleanup
			// resets currentAction to 0.
			if (!this.Wd() && aa != 2 && aa != 3)
			{
				this.PerformAction(2);
			}
			this.currentAction = aa;
			DataStream ab = null;
			DataStream ac = null;
			TempFile ad = null;
			// A TempFile is made only for a non-empty targetPath; otherwise transfers use
			// localStream or sourceStream.
			if (this.targetPath.Length > 0)
			{
				ad = new TempFile(this.targetPath);
			}
			// ae marks whether the streams are closed at the end; it starts from N and becomes
			// true whenever this method opens a file stream itself.
			bool ae = this.N;
			long af = 0L;
			try
			{
				// StartByte "100" gives offset 100 for the data channel; text that is not a number
				// throws 202 before any command is sent.
				if (this.startByte != null && this.startByte.Length > 0)
				{
					af = long.Parse(this.startByte);
				}
			}
			catch (System.FormatException ex1)
			{
				string text = "Invalid StartByte: " + EdiException.J(ex1);
				throw new EdiException(202, text);
			}
			this.dataChannel.SetOffset(af);
			EdiException error = null;
			try
			{
				lock (this.syncRoot)
				{
					switch (aa)
					{
						// loggedIn is cleared so Login runs here unless
						// InitializeControlConnection already logged in; data protection, CCC,
						// TYPE, MODE Z with its level and the initial CWD or CDUP follow in that
						// order.
						case 2:
							this.loggedIn = false;
							this.SetConnected(true);
							if (!this.loggedIn)
							{
								this.Login();
							}
							if (this.clearDataChannel)
							{
								this.SendCommand("PBSZ 0");
								this.SendCommand("PROT C");
							}
							else if (this.useProtWhenImplicit && (this.LP() == 1 || (this.LP() == 0 && this.VX() != 21)))
							{
								// PROT P is sent here for LP() 1, or LP() 0 on a port other than
								// 21.
								this.SendCommand("PBSZ 0");
								this.SendCommand("PROT P");
							}
							if (this.gracefulSslShutdown)
							{
								this.SendCommand("CCC");
								this.LZ();
							}
							if (this.TransferType == 1)
							{
								this.SendCommand("TYPE", "A");
							}
							else if (this.TransferType == 2)
							{
								this.SendCommand("TYPE", "I");
							}
							if (this.modeZ)
							{
								this.SendCommand("MODE", "Z");
								this.SendCommand("OPTS MODE Z LEVEL", this.modeZLevel.ToString(System.Globalization.CultureInfo.InvariantCulture));
							}
							if (this.remoteDirectory.Length > 0)
							{
								if (this.remoteDirectory.Equals(".."))
								{
									this.SendCommand("CDUP");
								}
								else
								{
									this.SendCommand("CWD", this.remoteDirectory);
								}
								this.entries.Clear();
							}
							break;
						// QUIT errors are passed to vQ instead of thrown, and the finally block
						// closes the connection in every case, after LZ() when
						// stopSslBeforeDisconnecting is set and clx is 3.
						case 3:
							if (!this.Wd())
							{
								break;
							}
							try
							{
								try
								{
									this.SendCommand("QUIT");
								}
								catch (EdiException ex2)
								{
									if (ex2.n() == 301)
									{
										this.OnStatus(2, "Forcing disconnection from FTP server.");
									}
									this.vQ(ex2);
								}
							}
							finally
							{
								if (this.stopSslBeforeDisconnecting && this.clx == 3)
								{
									this.LZ();
								}
								this.SetConnected(false);
							}
							break;
						case 4:
							// All checks come before any command: no overwriting an existing file
							// unless appending, a remote file is required, and StartByte > 0 or
							// AppendToLocalFile require an existing local file.
							if (!this.overwrite && ad != null && ad.w() && !this.appendToLocalFile)
							{
								throw new EdiException(148, "LocalFile already exists and Overwrite is False.");
							}
							if (this.remoteFile == null || this.remoteFile.Length == 0)
							{
								throw new EdiException(146, "Please specify a remote file for download.");
							}
							if (ad != null)
							{
								if (af > 0L && !ad.w())
								{
									throw new EdiException(145, "Local file does not exist and StartByte > 0");
								}
								if (this.appendToLocalFile && !ad.w())
								{
									throw new EdiException(145, "Local file does not exist and AppendToLocalFile=True");
								}
								// FileByteStream gets true as its second argument when resuming or
								// appending, and ae is set because this method opened the stream.
								ac = new BufferedStream(new FileByteStream(ad, af > 0L || this.appendToLocalFile));
								ae = true;
							}
							else
							{
								ac = this.localStream;
							}
							this.progressTrackers[1].l = 0L;
							// SIZE fills the download total from the reply text after the code, so
							// "213 1048576" gives 1048576; an EdiException from SIZE leaves the
							// total at 0.
							if (this.calculatePercentDone)
							{
								try
								{
									this.SendCommand("SIZE", this.remoteFile);
									this.progressTrackers[1].l = long.Parse(StringUtil2.GO(this.pendingLine, 4));
								}
								catch (EdiException)
								{
								}
							}
							// Phase 3 is used when there is a sink stream and 1 otherwise; the
							// data channel is prepared before REST and RETR are sent.
							this.dataChannel.SetPhase((ac != null) ? 3 : 1);
							this.OpenDataChannel();
							this.dataChannel.SetSink(ac);
							if (this.startByte.Length > 0 && !this.startByte.Equals("0"))
							{
								this.SendCommand("REST", this.startByte);
							}
							this.SendCommand("RETR", this.remoteFile);
							// Waits by polling uA() until the data channel returns to phase 0.
							while (this.dataChannel.GetPhase() != 0)
							{
								this.uA();
							}
							break;
						case 5:
						case 12:
						case 13:
							// STOR and APPE need a remote file name; STOU may be sent without one.
							// A caller-set sourceStream takes precedence over the local file, and
							// its uP() length sets the upload total when it can be read.
							if ((aa == 5 || aa == 12) && (this.remoteFile == null || this.remoteFile.Length == 0))
							{
								throw new EdiException(146, "Please specify a remote file for upload.");
							}
							if (ad == null && this.sourceStream == null)
							{
								throw new EdiException(145, "Please specify a local file for upload.");
							}
							ab = this.sourceStream;
							this.progressTrackers[1].l = 0L;
							if (ab == null)
							{
								ab = new BufferedWriter(new FileReadStream2(ad));
								ae = true;
								if (this.calculatePercentDone)
								{
									this.progressTrackers[0].l = ad.a();
								}
							}
							else if (this.calculatePercentDone)
							{
								try
								{
									this.progressTrackers[0].l = this.sourceStream.uP();
								}
								catch (System.IO.IOException)
								{
								}
							}
							// A non-zero offset is applied to the source through uy before the
							// data connection is prepared.
							if (af != 0L)
							{
								ab.uy(af);
							}
							this.dataChannel.SetPhase(2);
							this.OpenDataChannel();
							this.dataChannel.SetSource(ab);
							if (this.startByte.Length > 0 && !this.startByte.Equals("0"))
							{
								this.SendCommand("REST", this.startByte);
							}
							switch (aa)
							{
								case 5:
									this.SendCommand("STOR", this.remoteFile);
									break;
								case 12:
									this.SendCommand("APPE", this.remoteFile);
									break;
								case 13:
									this.SendCommand("STOU", this.remoteFile);
									break;
							}
							while (this.dataChannel.GetPhase() != 0)
							{
								this.uA();
							}
							break;
						case 6:
							this.SendCommand("DELE", this.remoteFile);
							break;
						case 7:
							this.SendCommand("RNFR", this.remoteFile);
							this.SendCommand("RNTO", this.renameTarget);
							break;
						// With useMlst and not useMlsd, MLST needs no data channel: a reply body
						// starting with a space is parsed, without that space and the trailing
						// CRLF, as one format-6 entry. Otherwise phase 6 is used with MLSD, and 4
						// with NLST or 5 with LIST in action 9.
						case 8:
							this.entries.Clear();
							if (this.useMlst && !this.useMlsd)
							{
								this.SendCommand("MLST", this.applyFileMaskLocally ? "" : this.remoteFile);
								if (this.responseText.Length > 3 && this.responseText[0] == ' ')
								{
									string text2 = StringUtil2.o(this.responseText, 1, this.responseText.Length - "\r\n".Length);
									this.ParseListing(text2, 6);
								}
								break;
							}
							this.dataChannel.SetPhase(this.useMlsd ? 6 : 4);
							this.OpenDataChannel();
							this.SendCommand(this.useMlsd ? "MLSD" : "NLST", this.applyFileMaskLocally ? "" : this.remoteFile);
							while (this.dataChannel.GetPhase() != 0)
							{
								this.uA();
							}
							break;
						case 9:
							this.entries.Clear();
							if (this.useMlst && !this.useMlsd)
							{
								this.SendCommand("MLST", this.applyFileMaskLocally ? "" : this.remoteFile);
								if (this.responseText.Length > 3 && this.responseText[0] == ' ')
								{
									string text3 = StringUtil2.o(this.responseText, 1, this.responseText.Length - "\r\n".Length);
									this.ParseListing(text3, 6);
								}
								break;
							}
							this.dataChannel.SetPhase(this.useMlsd ? 6 : 5);
							this.OpenDataChannel();
							this.SendCommand(this.useMlsd ? "MLSD" : "LIST", this.applyFileMaskLocally ? "" : this.remoteFile);
							while (this.dataChannel.GetPhase() != 0)
							{
								this.uA();
							}
							break;
						case 10:
							this.SendCommand("MKD", this.remoteFile);
							break;
						case 11:
							this.SendCommand("RMD", this.remoteFile);
							break;
						case 14:
							this.SendCommand("TYPE", "A");
							this.TransferType = 1;
							break;
						case 15:
							this.SendCommand("TYPE", "I");
							this.TransferType = 2;
							break;
						case 16:
							if (this.remoteDirectory.Equals(".."))
							{
								this.SendCommand("CDUP");
							}
							else
							{
								this.SendCommand("CWD", this.remoteDirectory);
							}
							this.entries.Clear();
							break;
						// A custom command is sent with singleLineResponse as the flag that lets a
						// 1xx reply end the wait; with no command set, one pending reply is read.
						case 17:
							if (this.customCommand != null && this.customCommand.Length > 0)
							{
								this.SendCommand(this.customCommand, null, this.singleLineResponse);
							}
							else
							{
								this.ReadResponse(this.singleLineResponse);
							}
							break;
						case 18:
							this.SendCommand("SIZE", this.remoteFile);
							break;
						case 19:
							this.SendCommand("MDTM", this.remoteFile);
							break;
						case 20:
							this.SendCommand("MODE", "Z");
							break;
						case 21:
							this.SendCommand("MODE", "S");
							break;
						case 22:
							this.SendCommand("OPTS MODE Z LEVEL", this.modeZLevel.ToString(System.Globalization.CultureInfo.InvariantCulture));
							break;
					}
				}
			}
			catch (System.IO.IOException ex3)
			{
				// IOException becomes code 303, EdiException is rewrapped and anything else is
				// wrapped as an unknown error; cleanup below runs in every case.
				string text4 = "Could not open LocalFile: " + EdiException.J(ex3);
				error = new EdiException(303, text4);
			}
			catch (EdiException ex4)
			{
				error = new EdiException((System.Exception)ex4);
			}
			catch (System.Exception ex5)
			{
				string text5 = "Unknown error: " + EdiException.J(ex5);
				error = new EdiException(ex5, 0, text5);
			}
			// When nothing was caught, M() on the EmptyBytes view supplies the error, and vQ is
			// then given null.
			if (error == null)
			{
				error = ((EmptyBytes)this).M();
			}
			this.vQ(null);
			try
			{
				lock (this.syncRoot)
				{
					// Cleanup drains and stops the data channel and waits for phase 0 under
					// syncRoot; a failure here becomes the error only when none is set yet.
					while (this.dataChannel.VN())
					{
						this.uA();
					}
					this.dataChannel.U(false, false);
					this.dataChannel.q();
					while (this.dataChannel.GetPhase() != 0)
					{
						this.uA();
					}
				}
			}
			catch (System.Exception ex6)
			{
				if (error == null)
				{
					error = new EdiException(ex6);
				}
			}
			finally
			{
				// Streams are closed only when ae says this call owns them; close errors are
				// ignored.
				if (ac != null & ae)
				{
					try
					{
						ac.uZ();
					}
					catch (System.IO.IOException)
					{
					}
					ac = null;
				}
				try
				{
					if (ab != null & ae)
					{
						ab.uZ();
					}
					ab = null;
				}
				catch (System.Exception)
				{
				}
				try
				{
					// After a download, the MDTM reply text after the code is read as
					// yyyyMMddHHmmss; a fraction after '.' is parsed as an integer and added as
					// milliseconds (".5" adds 5), and the milliseconds since the Unix epoch go to
					// ad.M. Text of any other length is ignored.
					if (aa == 4 && ad != null && this.preserveFileTime)
					{
						this.SendCommand("MDTM", this.remoteFile);
						string text6 = StringUtil2.GO(this.pendingLine, 4);
						int num2 = text6.IndexOf(".", System.StringComparison.Ordinal);
						int num3 = 0;
						if (num2 > 0)
						{
							num3 = int.Parse(StringUtil2.GO(text6, num2 + 1));
							text6 = StringUtil2.o(text6, 0, num2);
						}
						if (text6.Length == 14)
						{
							System.DateTime dateTime = System.DateTime.ParseExact(text6, "yyyyMMddHHmmss", null);
							ad.M((long)(dateTime.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + (double)num3));
						}
					}
					// After an upload, MFMT carries the local file time formatted by
					// DateFormatter.a("") followed by the remote file name.
					if (aa == 5 && ad != null && this.preserveFileTime)
					{
						DateFormatter formatter = new DateFormatter(ad.E());
						string text7 = formatter.a("");
						this.SendCommand("MFMT", text7 + " " + this.remoteFile, true, true);
					}
				}
				catch (System.Exception ex7)
				{
					// Failures while preserving file times are reported with code 142 and never
					// fail the action.
					this.OnStatusMessage(142, "Failed to preserve file time. Error: " + EdiException.J(ex7));
				}
			}
			if (error != null)
			{
				// When a download failed and the local file is empty, ad.M() is called on it.
				if (aa == 4 && ad != null && ad.a() == 0L)
				{
					ad.M();
				}
				// Code 301 gets the text "Interrupted." while Wd() still holds and "Timeout."
				// otherwise.
				if (error.n() == 301)
				{
					string text8 = (this.Wd() ? "Interrupted." : "Timeout.");
					error = new EdiException((System.Exception)error, error.n(), text8);
				}
			}
			if (error == null)
			{
				error = ((EmptyBytes)this).M();
			}
			this.vQ(null);
			try
			{
				// A reply still owed to the last command is read now; it may throw only when no
				// earlier error exists.
				if (!this.responseComplete && this.Wd())
				{
					this.ReadResponse(false, error == null);
				}
			}
			catch (System.Exception ex8)
			{
				if (error == null)
				{
					error = new EdiException(ex8);
				}
			}
			finally
			{
				// Always clears ignorableErrors, the data phase and currentAction, so the next
				// action starts unblocked and without this action's ignore list.
				this.us();
				this.ignorableErrors = new string[0];
				this.dataChannel.SetPhase(0);
				this.currentAction = 0;
			}
			// A failed connect does not leave a half-open session: the control connection is
			// closed.
			if (error != null && aa == 2 && this.Wd())
			{
				this.SetConnected(false);
			}
			// The error, or null, goes to vQ before base.J() runs.
			this.vQ(error);
			base.J();
		}

		/// <summary>
		/// Fill file info structure from dir listing entry.
		/// </summary>
		public void ParseListing(string aa, int ab)
		{
			// ab selects the line format: 4 is a bare name, 6 is MLSD or MLST facts, and other
			// values try, in order, the custom pattern, entryFormatParser, then the Unix, Windows
			// and alternate patterns. Any exception while parsing adds the raw line as the name of
			// a non-directory with size 0 and empty time.
			for (int ac = 0; ac < this.ignoreEntries.Length; ac++)
			{
				if (aa.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(this.ignoreEntries[ac].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal))
				{
					return;
				}
			}
			try
			{
				// With checkTotalEntry, lines starting with "total" in any case are dropped.
				if (aa.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal) && this.checkTotalEntry)
				{
					return;
				}
				string ad = "";
				string ae = "";
				long af = 0L;
				bool ag = false;
				EntryInfo ah = null;
				if (ab == 4)
				{
					ad = aa;
				}
				else if (ab == 6)
				{
					// Facts are split at ';' until no ';' is left or the remainder starts with a
					// space, and the name is that remainder without its first character, so
					// "type=dir;size=1024; docs" gives directory "docs" of size 1024. Keys and
					// values are lowercased, so the modify time is lowercased too and only type
					// "dir" marks a directory.
					string ai = aa;
					int aj = -1;
					do
					{
						aj = ai.IndexOf(";", System.StringComparison.Ordinal);
						if (aj < 0 || ai[0] == ' ')
						{
							ad = StringUtil2.GO(ai, 1);
							break;
						}
						string ak = StringUtil2.o(ai, 0, aj);
						ai = StringUtil2.GO(ai, aj + 1);
						int al = ak.IndexOf("=", System.StringComparison.Ordinal);
						if (al > 0)
						{
							string am = StringUtil2.o(ak, 0, al);
							string an = StringUtil2.GO(ak, al + 1);
							am = am.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							an = an.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							if (am.Equals("type"))
							{
								ag = an.Equals("dir");
							}
							else if (am.Equals("modify"))
							{
								ae = an;
							}
							else if (am.Equals("size"))
							{
								af = long.Parse(an);
							}
						}
					}
					while (aj >= 0);
				}
				else
				{
					// A custom pattern match reads only the groups that are not -1; commas are
					// removed from the size text before parsing, so "1,024" becomes 1024.
					if (this.entryPatternMatcher != null && (ah = this.entryPatternMatcher.FindMatches(aa)).f())
					{
						if (this.typeGroup != -1)
						{
							ag = ah.V(this.typeGroup).Equals(this.dirTypeValue);
						}
						if (this.sizeGroup != -1)
						{
							string ao = ah.V(this.sizeGroup);
							if (ao != null && ao.Length > 0)
							{
								af = long.Parse(PatternMatcher.ReplaceMatches(ao, ",", ""));
							}
						}
						if (this.timeGroup != -1)
						{
							ae = ah.V(this.timeGroup);
						}
						if (this.nameGroup != -1)
						{
							ad = ah.V(this.nameGroup);
						}
					}
					else if (this.entryFormatParser != null)
					{
						// The format parser's IsValid result is used as the directory flag.
						this.entryFormatParser.ParseLine(aa);
						ag = this.entryFormatParser.IsValid();
						af = this.entryFormatParser.GetFileSize();
						ae = this.entryFormatParser.GetFileTime();
						ad = this.entryFormatParser.GetFileName();
					}
					else if ((ah = this.unixListPattern.FindMatches(aa)).f())
					{
						// The entry is a directory when Gd accepts group 1 with "d"; group 2 must
						// parse as a long.
						ag = StringUtil2.Gd(ah.V(1), "d");
						af = long.Parse(ah.V(2));
						ae = ah.V(3);
						ad = ah.V(4);
					}
					else if ((ah = this.windowsListPattern.FindMatches(aa)).f())
					{
						ae = ah.V(1);
						ag = StringUtil2.Gd(ah.V(2), "<DIR>");
						if (!ag)
						{
							af = long.Parse(PatternMatcher.ReplaceMatches(ah.V(2), ",", ""));
						}
						ad = ah.V(3);
					}
					else if ((ah = this.alternateListPattern.FindMatches(aa)).f())
					{
						ad = ah.V(3);
						string ap = ah.V(1);
						if (ap != null && ap.Length > 0)
						{
							af = long.Parse(PatternMatcher.ReplaceMatches(ap, ",", ""));
						}
						ae = ah.V(2);
						ag = false;
					}
				}
				// With applyFileMaskLocally, names that do not match remoteFile as a wildcard are
				// dropped; a line that matched no pattern reaches this point with an empty name
				// and size 0.
				if (this.applyFileMaskLocally && !WildcardMatcher2.a(ad, this.remoteFile, true))
				{
					return;
				}
				this.AddEntry(aa, ad, ag, af, ae);
			}
			catch (System.Exception)
			{
				// The raw line becomes the name, so a malformed line still produces an entry and
				// an event.
				this.AddEntry(aa, aa, false, 0L, "");
			}
		}

		/// <summary>
		/// Called by framework to forward an error to the event listener.
		/// </summary>
		public override void ForwardError(string aa, int ab, string ac, string ad)
		{
			// Only the first three arguments reach the sink; ad is not passed on.
			if (this.eventSink != null)
			{
				this.eventSink.yv(aa, ab, ac);
			}
		}

		/// <summary>
		/// Called by framework whenever file transfer progresses.
		/// </summary>
		public override void OnStarted(int aa)
		{
			// When synchronizeEvents is on and DictionaryUtil.n() differs from a non-null J, the
			// code is queued and the caller waits until ProcessEvents has run it; otherwise the
			// sink is called at once.
			if (this.synchronizeEvents && ((ConnectionBase)this).J != null && DictionaryUtil.n() != ((ConnectionBase)this).J)
			{
				this.pendingAction.QueueCode(aa);
				this.WaitForPendingActions();
				return;
			}
			if (this.eventSink != null)
			{
				this.eventSink.QZ(aa);
			}
		}

		/// <summary>
		/// Called by framework to supply downloaded data.
		/// </summary>
		public override void OnChunkReceived(int aa, long ab, byte[] ac)
		{
			if (this.synchronizeEvents && ((ConnectionBase)this).J != null && DictionaryUtil.n() != ((ConnectionBase)this).J)
			{
				this.pendingAction.QueueWrite(aa, ab, ac);
				this.WaitForPendingActions();
				return;
			}
			if (this.eventSink != null)
			{
				// Percent done is 0 when calculatePercentDone is off and otherwise
				// progressTrackers[aa].V(ab), using the total set from SIZE or the upload length.
				this.eventSink.Xt(aa, ab, ((!this.calculatePercentDone) ? 0 : this.progressTrackers[aa].V(ab)), ac);
			}
		}

		/// <summary>
		/// Called by framework whenever file transfer progresses.
		/// </summary>
		public override void OnFinished(int aa)
		{
			if (this.synchronizeEvents && ((ConnectionBase)this).J != null && DictionaryUtil.n() != ((ConnectionBase)this).J)
			{
				this.pendingAction.QueueAbort(aa);
				this.WaitForPendingActions();
				return;
			}
			if (this.eventSink != null)
			{
				this.eventSink.QP(aa);
			}
		}

		/// <summary>
		/// Called by framework when exceptional condition occurs.
		/// </summary>
		public override void OnStatusMessage(int aa, string ab)
		{
			if (this.eventSink != null)
			{
				this.eventSink.yv(aa, ab);
			}
		}

		/// <summary>
		///  Called by framework to send log information.
		/// </summary>
		public override void OnStatus(int aa, string ab)
		{
			if (this.eventSink != null)
			{
				this.eventSink.tN(aa, ab);
			}
		}

		/// <summary>
		/// Called by framework to supply line of file listing data. Do not call directly!
		/// </summary>
		public void AddEntry(string aa, string ab, bool ac, long ad, string ae)
		{
			// Queued and waited on like the other events when called off the J context.
			if (this.synchronizeEvents && ((ConnectionBase)this).J != null && DictionaryUtil.n() != ((ConnectionBase)this).J)
			{
				this.pendingAction.QueueLogin(aa, ab, ac, ad, ae);
				this.WaitForPendingActions();
				return;
			}
			// Storage follows maxDirEntries: -1 keeps all, 0 none, and n keeps the first n
			// entries; the sink still receives every entry. Stored entries are DnsRecord objects
			// with false as the fourth argument.
			if (this.maxDirEntries == -1 || (this.maxDirEntries > 0 && this.entries.Count < (long)this.maxDirEntries))
			{
				DnsRecord entry = new DnsRecord(aa, ab, ac, false, ad, ae);
				this.entries.Add(entry);
			}
			if (this.eventSink != null)
			{
				this.eventSink.Xy(aa, ab, ac, ad, ae);
			}
		}
	}
}
