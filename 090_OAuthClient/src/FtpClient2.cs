/*
 * Runs an FTP or FTPS client session. The control channel inherited from FtpConnectionBase carries
 * commands and replies, and a DataConnection is set up for each transfer or listing. Public calls
 * such as DownloadFile, ListDirectory or MakeDirectory store their arguments in fields and then
 * call Execute with an action number. Execute runs one action at a time under the gwt lock,
 * connects and logs in when needed, sends the commands, waits for the data connection to go idle,
 * and then closes streams and settles the error. ReadResponse folds multiline replies and
 * classifies them through HandleResponseCode, and ParseListLine turns listing lines into DirEntry
 * objects. Events go to an FtpEventListener, or through FtpEventQueue when ArrayHelper.g() differs
 * from brh.
 */
using System;
using System.IO;
using System.Threading;

namespace OAuthClient {
	internal sealed class FtpClient2 : FtpConnectionBase {
		/// <summary>
		/// currentAction is 0 when idle and otherwise holds the Execute action in progress, which
		/// SetCurrentDirectory and Execute check before starting new work; transferMode is 0 when
		/// unset, 1 when the session uses TYPE A and 2 when it uses TYPE I.
		/// </summary>
		private bool clearCommandChannel, clearDataChannel, protectDataChannel, stopSslBeforeDisconnect, disconnectAfterSsl; private bool useProtWhenImplicit = true; private DataConnection dataConnection; private int currentAction; internal int transferMode;
		private bool reuseSslSession = true; private bool reusePiSslSession = true; private bool multilineBanner, passiveMode; private string rawCommand = ""; private string startByte = "0"; private int proxyType;
		/// <summary>
		/// ignoreEntries holds listing-line prefixes that ParseListLine drops, compared without
		/// regard to case; ignorableErrors holds three-digit reply codes that HandleResponseCode
		/// will not throw for, and Execute empties it after every action, so it only covers the
		/// next action.
		/// </summary>
		private bool loggedIn, singleLineResponse, responseRead, appendToLocalFile, useEpsv, useEprt; private string[] ignoreEntries = new string[0]; private string[] ignorableErrors = new string[0];
		private string userName = ""; private string proxyUser = ""; private string proxyPassword = ""; private string password = ""; private string account = ""; private string currentDirectory = "";
		/// <summary>
		/// maxDirEntries of -1 stores every parsed entry, 0 stores none, and a positive value caps
		/// how many AddDirEntry keeps; the listener is still told about entries past the cap.
		/// </summary>
		private string remoteFile = ""; private string renameTarget = ""; private bool overwrite = true, autoSelectDataIp = true, useRemoteHostForPassive, blockConnectOnPasv; private string activePortAddress = ""; private int maxDirEntries = -1;
		/// <summary>
		/// dirEntryPattern and the group indexes below are filled together by SetDirEntryPattern; a
		/// group index of -1 means that field is not taken from the custom regex.
		/// </summary>
		private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt"; private string activeModeIp = ""; private DirEntryFormatter dirEntryFormat = null; private RegexPattern dirEntryRegex = null; private string dirEntryPattern = ""; private int sizeGroup = -1;
		private int timeGroup = -1; private int nameGroup = -1; private int dirGroup = -1; private string dirGroupValue = "";
		/// <summary>
		/// Unix-style LIST lines: group 1 is the entry type letter (d, l or -), group 2 the size,
		/// group 3 the date and time or year, and group 4 the rest of the line as the name.
		/// </summary>
		private RegexPattern unixListPattern = new RegexPattern("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
		/// <summary>
		/// DOS-style lines: group 1 is the date and time, group 2 is either &lt;DIR&gt; or a size,
		/// and group 3 is the name.
		/// </summary>
		private RegexPattern dosListPattern = new RegexPattern("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
		/// <summary>
		/// Lines in this host format: group 1 is the size, group 2 the time stamp and group 3 the
		/// name; such entries are always treated as files.
		/// </summary>
		private RegexPattern hostListPattern = new RegexPattern("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
		public byte[] rawDirListData = ConfigBase.Q;
		private FtpEventListener eventListener; private FtpEventQueue eventQueue;
		private bool synchronizeEvents = true, calculatePercentDone = true;
		/// <summary>
		/// modeZLevel is sent with OPTS MODE Z LEVEL whenever Mode Z is turned on; checkTotalEntry
		/// makes ParseListLine skip lines beginning with "total".
		/// </summary>
		private DirEntryList dirEntries = new DirEntryList(); private bool preserveFileTime; private bool useModeZ; private int modeZLevel = 7; private bool useMlsd; private bool useMlst; private bool checkTotalEntry = true;
		/// <summary>
		/// multilineReply collects the body lines of the latest multiline reply, each ending in
		/// CRLF; the MLST handling in Execute reads the fact line from it.
		/// </summary>
		private string multilineReply = ""; private string virtualHostName = ""; private int dataLocalPort; private bool applyFileMaskLocally;
		/// <summary>
		/// The sink is registered before Initialize so that the event fields are set before state
		/// is reset and the host URL is cleared.
		/// </summary>
		public FtpClient2(object sink, object context) : base(sink, context) {
			SetEventSink(sink);
			Initialize();
		}
		/// <summary>
		/// Only a sink that implements FtpEventListener gets the Forward* callbacks; any other sink
		/// is still handed to the base class.
		/// </summary>
		public override void SetEventSink(object sink) {
			if (sink is FtpEventListener) {
				eventListener = (FtpEventListener)sink;
			}
			base.SetEventSink(sink);
		}
		private void Initialize() {
			eventQueue = new FtpEventQueue(this, gwt);
			if (dataConnection != null) {
				dataConnection.Close(true);
				dataConnection = null;
			}
			dataConnection = new DataConnection(this, gwt);
			nq(21);
			na(ConfigBase.b);
			Pl(true);
			currentAction = 0;
			transferMode = 0;
			passiveMode = false;
			overwrite = true;
			protectDataChannel = false;
			useProtWhenImplicit = true;
			useEpsv = useEprt = false;
			blockConnectOnPasv = false;
			autoSelectDataIp = true;
			useRemoteHostForPassive = false;
			loggedIn = false;
			singleLineResponse = false;
			ResetSettings();
			SetHostUrl("");
		}
		/// <summary>
		/// The data connection is disposed before the control side closes, so any listener or
		/// socket it holds is released as well.
		/// </summary>
		public override void Close(bool force) {
			if (dataConnection != null) {
				dataConnection.Dispose();
			}
			base.Close(force);
		}
		/// <summary>
		/// Returns an empty string when StringUtil.al reports the input. Otherwise the text goes
		/// through a ByteBuffer and comes back from buffer.P().
		/// </summary>
		private string UrlDecode(string value) {
			if (StringUtil.al(value)) {
				return "";
			}
			ByteBuffer buffer = new ByteBuffer();
			buffer.B(value);
			buffer.eP();
			return buffer.P();
		}
		private bool ParseUrl(string url) {
			bool secure = false;
			bool ipv6 = false;
			string user = "";
			string pass = "";
			string host = "";
			int port = 21;
			string directory = "";
			string file = "";
			string type = "";
			int index = 0;
			int bracket = 0;
			try {
				url = url.Trim();
				if (url.StartsWith("ftp://", StringComparison.Ordinal)) {
					url = StringUtil.hi(url, "ftp://".Length);
					port = 21;
				} else
				if (url.StartsWith("ftps://", StringComparison.Ordinal)) {
					url = StringUtil.hi(url, "ftps://".Length);
					secure = true;
					port = 990;
				} else {
					return false;
				}
				// The first '@' ends the credentials, so a raw '@' in the password would be split
				// there. The credential text must split on ':' into one or two parts, or the URL
				// is rejected.
				if (url.Contains("@")) {
					index = url.IndexOf("@", StringComparison.Ordinal);
					string credentials = StringUtil.c(url, 0, index); url = StringUtil.hi(url, index + 1).Trim();
					string[] parts = StringUtil.hc(credentials, ":");
					if (parts.Length != 2 && parts.Length != 1) {
						return false;
					}
					user = parts[0]; pass = parts.Length > 1 ? parts[1] : "";
				}
				index = url.IndexOf("/", StringComparison.Ordinal);
				if (index < 0) {
					index = url.Length;
				}
				string authority = StringUtil.c(url, 0, index);
				url = StringUtil.hi(url, index);
				// A ':' counts as a port separator only when it comes after the last ']'. In
				// "[::1]" the last colon is at index 3 and the bracket at index 4, so no port is
				// taken and the IPv6 literal stays whole.
				index = authority.LastIndexOf(":", StringComparison.Ordinal);
				bracket = authority.LastIndexOf("]", StringComparison.Ordinal);
				if (index > 0 && index > bracket) {
					string portText = StringUtil.hi(authority, index + 1);
					authority = StringUtil.c(authority, 0, index);
					port = int.Parse(portText);
				}
				authority = authority.Trim();
				if (authority.StartsWith("[", StringComparison.Ordinal) && authority.EndsWith("]", StringComparison.Ordinal)) {
					host = StringUtil.c(authority, 1, authority.Length - 1);
					ipv6 = true;
				}
				else {
					host = authority;
				}
				// The path may end with ";type=X". Any other parameter after the last ';' makes
				// the URL invalid, anything after a '+' in the type is dropped, and the type is
				// lowercased.
				if (url.Contains(";")) {
					index = url.LastIndexOf(";", StringComparison.Ordinal);
					type = StringUtil.hi(url, index + 1).Trim();
					url = StringUtil.c(url, 0, index).Trim();
					if (type.StartsWith("type", StringComparison.Ordinal)) {
						type = StringUtil.hi(type, 4).Trim();
					} else {
						return false;
					}
					if (type.StartsWith("=", StringComparison.Ordinal)) {
						type = StringUtil.hi(type, 1).Trim();
					} else {
						return false;
					}
					index = type.IndexOf("+", StringComparison.Ordinal);
					if (index >= 0) {
						type = StringUtil.c(type, 0, index);
					}
					type = type.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				// When there is no '/' at all (index -1), directory and file stay empty. A '/' at
				// index 0 gives the root directory "/" and the rest as the file.
				index = url.LastIndexOf("/", StringComparison.Ordinal);
				if (index == 0) {
					directory = "/"; file = StringUtil.hi(url, 1);
				}
				else
				if (index > 0) {
					directory = StringUtil.c(url, 0, index); file = StringUtil.hi(url, index + 1);
				}
			}
			catch (Exception) {
				return false;
			}
			// Settings are applied only after a full parse. User name and password overwrite the
			// current values only when the decoded text is not empty, so a URL without credentials
			// keeps earlier ones.
			Ps(ipv6);
			PV(secure);
			if (!StringUtil.al(UrlDecode(user))) {
				SetUserName(UrlDecode(user));
			}
			if (!StringUtil.al(UrlDecode(pass))) {
				SetPassword(UrlDecode(pass));
			}
			base.SetHostUrl(UrlDecode(host));
			nq(port);
			SetCurrentDirectory(UrlDecode(directory));
			SetRemoteFile(UrlDecode(file));
			// Only ";type=i" changes the mode (to binary); other types leave transferMode as it
			// is.
			if (type.Equals("i")) {
				SetTransferMode(2);
			}
			return true;
		}
		/// <summary>
		/// The raw URL is stored first. When ParseUrl succeeds, it stores the decoded host in its
		/// place through base.SetHostUrl; when it fails, the raw text stays as the host.
		/// </summary>
		public override void SetHostUrl(string url) {
			base.SetHostUrl(url);
			ParseUrl(url);
		}
		/// <summary>
		/// clearCommandChannel makes the connect step send CCC after login. The
		/// GracefullyShutDownSSL setting is pushed through Ls only when the value is true.
		/// </summary>
		public void SetGracefulShutdownSsl(bool value) {
			clearCommandChannel = value;
			if (value) {
				Ls("GracefullyShutDownSSL=true");
			}
		}
		public bool GetClearCommandChannel() {
			return clearCommandChannel;
		}
		public void SetClearDataChannel(bool value) {
			clearDataChannel = value;
		}
		public bool GetClearDataChannel() {
			return clearDataChannel;
		}
		public void SetProtectDataChannel(bool value) {
			protectDataChannel = value;
		}
		public bool GetProtectDataChannel() {
			return protectDataChannel;
		}
		public bool GetDisconnectAfterSsl() {
			return disconnectAfterSsl;
		}
		public void SetDisconnectAfterSsl(bool value) {
			disconnectAfterSsl = value;
		}
		public bool GetReuseSslSession() {
			return reuseSslSession;
		}
		public void SetReuseSslSession(bool value) {
			reuseSslSession = value;
		}
		public bool GetReusePiSslSession() {
			return reusePiSslSession;
		}
		public void SetReusePiSslSession(bool value) {
			reusePiSslSession = value;
		}
		/// <summary>
		/// Action 24 rebuilds the client through Initialize, but only while not connected;
		/// otherwise Execute throws the busy error.
		/// </summary>
		public override void ResetConnection() {
			Execute(24);
		}
		public void DeleteFile(string name) {
			SetRemoteFile(name);
			Execute(6);
		}
		public void DownloadFile() {
			Execute(4);
		}
		public override void Cancel() {
			CancelOperation();
		}
		public void ListNames() {
			Execute(8);
		}
		public void ListDirectory() {
			Execute(9);
		}
		public void MakeDirectory(string name) {
			SetRemoteFile(name);
			Execute(10);
		}
		public void RemoveDirectory(string name) {
			SetRemoteFile(name);
			Execute(11);
		}
		public void UploadFile() {
			Execute(5);
		}
		/// <summary>
		/// An output stream and a local file path exclude each other: a non-null stream clears
		/// base.C so downloads go to the stream.
		/// </summary>
		public void SetOutputStream(DataStream stream) {
			P(stream);
			if (stream != null) {
				base.C = "";
			}
		}
		/// <summary>
		/// Likewise, a non-null input stream clears the local file path so uploads read from the
		/// stream.
		/// </summary>
		public void SetInputStream(DataStream stream) {
			r(stream);
			if (stream != null) {
				base.C = "";
			}
		}
		/// <summary>
		/// Opens the control connection and runs the greeting and security steps in StartSession.
		/// Login only happens there in the negotiated mode; otherwise it waits for Execute(2).
		/// </summary>
		public override void EnsureConnected() {
			if (!sQ()) {
				ForwardLog(2, "Connecting to FTP server at " + se() + ":" + CD() + ".");
				KX(true);
				StartSession();
			}
		}
		/// <summary>
		/// Handles named settings. When option.P() is true, the call is a query and returns the
		/// current value as text; otherwise the value is set and the method returns "". Names not
		/// matched here go to base.ApplyOption.
		/// </summary>
		protected internal override string ApplyOption(SettingReader option) {
			if (option.a("BlockConnectOnPASV") || option.a("ConnectDIFirst")) {
				if (option.P()) {
					return GetBlockConnectOnPasv() + "";
				}
				SetBlockConnectOnPasv(option.l());
			}
			else
			if (option.a("MultilineBanner")) {
				if (option.P()) {
					return multilineBanner + "";
				}
				multilineBanner = option.l();
			}
			else
			if (option.a("FTPProxyType")) {
				if (option.P()) {
					return "" + proxyType;
				}
				proxyType = option.E();
			}
			else
			if (option.a("FTPProxyUser")) {
				if (option.P()) {
					return proxyUser;
				}
				proxyUser = option.H();
			}
			else
			if (option.a("FTPProxyPassword")) {
				if (option.P()) {
					return proxyPassword;
				}
				proxyPassword = option.H();
			}
			else
			if (option.a("PortRange")) {
				if (option.P()) {
					return dataConnection.l() + "";
				}
				dataConnection.j(option.H());
			}
			else
			if (option.a("PortRangeLastPort")) {
				if (option.P()) {
					return "" + ((ListeningWebServer) dataConnection).W();
				}
				dataConnection.N(option.E());
			}
			else
			if (option.a("UseRemoteHostAddressForPassive")) {
				if (option.P()) {
					return useRemoteHostForPassive + "";
				}
				useRemoteHostForPassive = option.l();
			}
			else
			if (option.a("ActiveModePORTAddress")) {
				if (option.P()) {
					return activePortAddress + "";
				}
				activePortAddress = option.x();
			}
			else
			if (option.a("MaxDirEntries")) {
				if (option.P()) {
					return "" + maxDirEntries;
				}
				maxDirEntries = option.E();
			}
			else
			if (option.a("UseClearChannel") || option.a("UseClearCommandChannel")) {
				if (option.P()) {
					return GetClearCommandChannel() + "";
				}
				SetGracefulShutdownSsl(option.l());
			}
			else
			if (option.a("UseClearDataChannel")) {
				if (option.P()) {
					return GetClearDataChannel() + "";
				}
				SetClearDataChannel(option.l());
			}
			else
			if (option.a("IgnorableErrors")) {
				if (option.P()) {
					return StringUtil.bt(ignorableErrors, ",");
				}
				ignorableErrors = StringUtil.hc(option.x(), ",");
			}
			else
			if (option.a("IgnoreDISSLHandshakeErrors")) {
				if (option.P()) {
					return false + "";
				}
			}
			else
			if (option.a("StopSSLBeforeDisconnecting")) {
				if (option.P()) {
					return stopSslBeforeDisconnect + "";
				}
				stopSslBeforeDisconnect = option.l();
			}
			else
			if (option.a("")) {
				if (option.P()) {
					return GetProtectDataChannel() + "";
				}
				SetProtectDataChannel(option.l());
			}
			else
			if (option.a("DisconnectDIWhenSSLComplete")) {
				if (option.P()) {
					return GetDisconnectAfterSsl() + "";
				}
				SetDisconnectAfterSsl(option.l());
			}
			else
			if (option.a("ReuseSSLSessionInDI")) {
				if (option.P()) {
					return GetReuseSslSession() + "";
				}
				SetReuseSslSession(option.l());
			}
			else
			if (option.a("ReusePISSLSessionInDI")) {
				if (option.P()) {
					return GetReusePiSslSession() + "";
				}
				SetReusePiSslSession(option.l());
			}
			else
			if (option.a("UseProtWhenImplicit")) {
				if (option.P()) {
					return useProtWhenImplicit + "";
				}
				useProtWhenImplicit = option.l();
			}
			else
			if (option.a("UseEPSV")) {
				if (option.P()) {
					return useEpsv + "";
				}
				useEpsv = option.l();
			}
			else
			if (option.a("UseEPRT")) {
				if (option.P()) {
					return useEprt + "";
				}
				useEprt = option.l();
			}
			else
			if (option.a("SingleLineCommandResponse")) {
				if (option.P()) {
					return singleLineResponse + "";
				}
				singleLineResponse = option.l();
			}
			else
			if (option.a("DirEntryFormat")) {
				if (option.P()) {
					if (dirEntryFormat == null) {
						return "";
					}
					return dirEntryFormat.x();
				}
				dirEntryFormat = new DirEntryFormatter(option.x());
			}
			else
			if (option.a("DirEntryPattern")) {
				if (option.P()) {
					return GetDirEntryPattern();
				}
				SetDirEntryPattern(option.x());
			}
			else
			if (option.a("IgnoreEntries")) {
				if (option.P()) {
					return StringUtil.bt(ignoreEntries, ",");
				}
				ignoreEntries = StringUtil.k(option.x(), ",", true, false);
			}
			else
			if (option.a("CheckTotalEntry")) {
				if (option.P()) {
					return (checkTotalEntry ? "True" : "False");
				}
				checkTotalEntry = option.l();
			}
			else
			if (option.a("SynchronizeDIEvents")) {
				if (option.P()) {
					return synchronizeEvents + "";
				}
				synchronizeEvents = option.l();
			}
			else
			if (option.a("CalculatePercentDone")) {
				if (option.P()) {
					return GetCalculatePercentDone() + "";
				}
				SetCalculatePercentDone(option.l());
			}
			else
			if (option.a("PreserveFileTime")) {
				if (option.P()) {
					return GetPreserveFileTime() + "";
				}
				SetPreserveFileTime(option.l());
			}
			else
			if (option.a("FileTimeFormat")) {
				if (option.P()) {
					return fileTimeFormat;
				}
				fileTimeFormat = option.x();
			}
			else
			if (option.a("UseModeZ")) {
				if (option.P()) {
					return GetUseModeZ() + "";
				}
				SetUseModeZ(option.l());
			}
			else
			if (option.a("ModeZCompressionLevel")) {
				if (option.P()) {
					return GetModeZLevel() + "";
				}
				SetModeZLevel(option.E());
			}
			else
			if (option.a("DILinger")) {
				if (option.P()) {
					return dataConnection.CI() + "";
				}
				dataConnection.tP(option.l());
			}
			else
			if (option.a("DILingerTime")) {
				if (option.P()) {
					return "" + dataConnection.CE();
				}
				dataConnection.tn(option.E());
			}
			else
			if (option.a("DIMaxLineLength")) {
				if (option.P()) {
					return "" + dataConnection.CL();
				}
				dataConnection.nx(option.E());
			}
			else
			if (option.a("RealTimeUpload")) {
				if (option.P()) {
					return dataConnection.B() + "";
				}
				dataConnection.E(option.l());
			}
			else
			if (option.a("RealTimeUploadAgeLimit")) {
				if (option.P()) {
					return "" + dataConnection.i();
				}
				dataConnection.M(option.E());
			}
			else
			if (option.a("MaxTransferRate")) {
				if (option.P()) {
					return "" + dataConnection.PC();
				}
				dataConnection.tl(option.g());
			}
			else
			if (option.a("AppendToLocalFile")) {
				if (option.P()) {
					return (appendToLocalFile ? "True" : "False");
				}
				appendToLocalFile = option.l();
			}
			else
			if (option.a("UseMLSD")) {
				if (option.P()) {
					return (useMlsd ? "True" : "False");
				}
				useMlsd = option.l();
			}
			else
			if (option.a("UseMLST")) {
				if (option.P()) {
					return (useMlst ? "True" : "False");
				}
				useMlst = option.l();
			}
			else
			if (option.a("ActiveModeIP")) {
				if (option.P()) {
					return activeModeIp + "";
				}
				activeModeIp = option.x();
			}
			else
			if (option.a("DILocalPort")) {
				if (option.P()) {
					return dataLocalPort + "";
				}
				dataLocalPort = option.E();
			}
			else
			if (option.a("VirtualHostName")) {
				if (option.P()) {
					return virtualHostName;
				}
				virtualHostName = option.x();
			}
			else
			if (option.a("AutoSelectDataIP")) {
				if (option.P()) {
					return (autoSelectDataIp ? "True" : "False");
				}
				autoSelectDataIp = option.l();
			}
			else
			if (option.a("RawDirListData") && option.P()) {
				return StringUtil.bx(rawDirListData);
			}
			else
			if (option.a("ApplyFileMaskLocally")) {
				if (option.P()) {
					return (applyFileMaskLocally ? "True" : "False");
				}
				applyFileMaskLocally = option.l();
			}
			else
			{
				return base.ApplyOption(option);
			}
			return "";
		}
		/// <summary>
		/// Setting a non-empty local file path clears cgh, so an upload reads the file rather than
		/// an earlier input stream.
		/// </summary>
		public override void SetInputText(string text) {
			base.SetInputText(text);
			if (base.C.Length != 0) {
				cgh = null;
			}
		}
		public bool GetCalculatePercentDone() {
			return calculatePercentDone;
		}
		public void SetCalculatePercentDone(bool value) {
			calculatePercentDone = value;
		}
		public bool GetPreserveFileTime() {
			return preserveFileTime;
		}
		public void SetPreserveFileTime(bool value) {
			preserveFileTime = value;
		}
		private bool GetBlockConnectOnPasv() {
			return blockConnectOnPasv;
		}
		private void SetBlockConnectOnPasv(bool value) {
			blockConnectOnPasv = value;
		}
		/// <summary>
		/// Block size and the timeouts are pushed to both the control connection and the data
		/// connection under gwt, so a transfer in progress does not see one side changed without
		/// the other.
		/// </summary>
		public override void SetBlockSize(int size) {
			lock (gwt) {
				if (dataConnection != null) {
					dataConnection.SetBlockSize(size);
				}
				base.SetBlockSize(size);
			}
		}
		public override void SetReceiveTimeout(int timeout) {
			lock (gwt) {
				base.SetReceiveTimeout(timeout);
				dataConnection.SetReceiveTimeout(timeout);
			}
		}
		public override void SetSendTimeout(int timeout) {
			lock (gwt) {
				base.SetSendTimeout(timeout);
				dataConnection.SetSendTimeout(timeout);
			}
		}
		/// <summary>
		/// Wipes per-user settings back to defaults, including credentials, paths, listing options
		/// and events. The listing regexes and the entry list are rebuilt here. Connection mode
		/// flags such as passiveMode are reset in Initialize instead.
		/// </summary>
		private void ResetSettings() {
			userName = password = account = base.C = currentDirectory = remoteFile = "";
			calculatePercentDone = true;
			preserveFileTime = false;
			clearCommandChannel = clearDataChannel = stopSslBeforeDisconnect = disconnectAfterSsl = false;
			reuseSslSession = reusePiSslSession = true;
			rawCommand = "";
			startByte = "0";
			ignoreEntries = new string[0];
			ignorableErrors = new string[0];
			multilineBanner = false;
			proxyUser = proxyPassword = "";
			proxyType = 0;
			renameTarget = "";
			responseRead = appendToLocalFile = false;
			activePortAddress = "";
			maxDirEntries = -1;
			fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
			activeModeIp = "";
			dirEntryFormat = null;
			dirEntryRegex = null;
			dirEntryPattern = "";
			sizeGroup = timeGroup = nameGroup = dirGroup = -1;
			dirGroupValue = "";
			unixListPattern = new RegexPattern("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
			dosListPattern = new RegexPattern("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
			hostListPattern = new RegexPattern("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
			synchronizeEvents = true;
			dirEntries = new DirEntryList();
			useModeZ = false;
			modeZLevel = 7;
			useMlsd = useMlst = false;
			checkTotalEntry = true;
			multilineReply = virtualHostName = "";
			dataLocalPort = 0;
			applyFileMaskLocally = false;
		}
		public void SetOverwrite(bool value) {
			overwrite = value;
		}
		public string GetDirEntryPattern() {
			return dirEntryPattern;
		}
		/// <summary>
		/// Format is "name,size,time,dir[=value]|regex". For "4,2,3,1=d|^(.)..." the name is group
		/// 4, the size group 2, the time group 3, and an entry counts as a directory when group 1
		/// equals "d". An empty or null pattern turns the custom regex off but leaves the old group
		/// numbers in place.
		/// </summary>
		public void SetDirEntryPattern(string pattern) {
			if (pattern == null || pattern.Length == 0) {
				dirEntryRegex = null;
			} else {
				int separator = pattern.IndexOf("|", StringComparison.Ordinal);
				string[] groups = StringUtil.q(StringUtil.c(pattern, 0, separator), ",", true);
				nameGroup = int.Parse(groups[0]);
				sizeGroup = int.Parse(groups[1]);
				timeGroup = int.Parse(groups[2]);
				string[] dirSpec = StringUtil.q(groups[3], "=", true);
				dirGroup = int.Parse(dirSpec[0]);
				dirGroupValue = "";
				if (dirSpec.Length > 1) {
					dirGroupValue = dirSpec[1];
				}
				dirEntryRegex = new RegexPattern(StringUtil.hi(pattern, separator + 1), 5);
			}
			dirEntryPattern = pattern;
		}
		private void SendCommand(string command) {
			SendCommand(command, null, false, true);
		}
		private void SendCommand(string command, string argument) {
			SendCommand(command, argument, false, true);
		}
		private void SendCommand(string command, string argument, bool acceptPreliminary) {
			SendCommand(command, argument, acceptPreliminary, true);
		}
		/// <summary>
		/// Joins the command and argument, logs it with a PASS argument masked as one '*' per
		/// character, and clears responseRead before writing the line with CRLF. When waitForReply
		/// is false, the reply is left for a later read; Execute's cleanup reads it if responseRead
		/// is still false.
		/// </summary>
		private void SendCommand(string command, string argument, bool acceptPreliminary, bool waitForReply) {
			string line = command;
			if (argument != null && argument.Length > 0) {
				line += " " + argument;
			}
			string logged = line;
			if (command.Equals("PASS") && argument != null) {
				logged = command + " ";
				for (int i = 0; i < argument.Length; i++) {
					logged += "*";
				}
			}
			ForwardLog(0, logged);
			responseRead = false;
			x(line + "\r\n");
			if (waitForReply) {
				ReadResponse(acceptPreliminary);
			}
		}
		/// <summary>
		/// Reply bytes are turned into text by the codec held in ConfigBase.j.
		/// </summary>
		protected internal override string DecodeBytes(byte[] data, int offset, int count) {
			return ((ConfigBase)this).j.x(data, offset, count);
		}
		private void ReadResponse(bool acceptPreliminary) {
			ReadResponse(acceptPreliminary, true);
		}
		/// <summary>
		/// Reads lines until one completes a reply. A first line like "230-Hello" stores "230 " as
		/// the code to wait for and resets multilineReply. Later lines that do not start with "230
		/// " are added to multilineReply. The closing "230 ..." line falls through to
		/// HandleResponseCode, which may return false (a 1xx reply without acceptPreliminary), and
		/// reading then goes on.
		/// </summary>
		private void ReadResponse(bool acceptPreliminary, bool throwOnError) {
			char[] code = new char[]{ '\0', '\0', '\0', '\0', '\0' };
			bool done = false;
			CryptoException error = null;
			do {
				sK();
				ForwardLog(1, base.w);
				// Blank lines are skipped without changing the multiline state.
				if (base.w.Length == 0) {
					continue;
				}
				if (code[0] == '\0') {
					if (base.w.Length > 3 && base.w[3] == '-') {
						code[0] = base.w[0]; code[1] = base.w[1]; code[2] = base.w[2]; code[3] = ' '; code[4] = '\0';
						multilineReply = "";
						continue;
					}
				}
				else
				if (code[0] != base.w[0] || code[1] != base.w[1] || code[2] != base.w[2] || base.w[3] != '\0' && code[3] != base.w[3]) {
					multilineReply = multilineReply + base.w + "\r\n";
					continue;
				}
				// Clearing code[0] lets the next reply, if reading continues, start a new
				// multiline check.
				code[0] = '\0';
				try {
					done = HandleResponseCode(acceptPreliminary, throwOnError);
				}
				catch (CryptoException e) {
					error = e; done = true;
				}
			} while (!done);
			responseRead = true;
			if (throwOnError && error != null) {
				throw error;
			}
		}
		/// <summary>
		/// Classifies the current reply line by its first digit. 1xx tells the data connection
		/// through P() and completes only when acceptPreliminary is set. 2xx and 3xx complete. 4xx
		/// and 5xx first drain and reset the data connection, then throw error 141 unless the code
		/// is in ignorableErrors. Any other first character throws unless throwOnError is false.
		/// </summary>
		public bool HandleResponseCode(bool acceptPreliminary, bool throwOnError) {
			char first = base.w[0];
			switch (first) {
				case '1':
					dataConnection.P();
					if (acceptPreliminary) {
						return true;
					}
					break;
				case '2':
				case '3':
					return true;
				case '4':
				case '5':
				{
					// Pending data-connection work is pumped until CV() is false, so the failing
					// transfer is stopped before the error is reported.
					while (dataConnection.CV()) {
						dataConnection.vO();
					}
					dataConnection.W(false, false);
					if (!dataConnection.sQ()) {
						dataConnection.t(0);
					}
					string replyCode = StringUtil.c(base.w, 0, 3);
					if (StringUtil.hr(ignorableErrors, replyCode)) {
						throwOnError = false;
					}
					if (throwOnError) {
						throw new CryptoException(141, "FTP protocol error: " + base.w);
					}
					return true;
				}

				default:
					if (throwOnError) {
						throw new CryptoException(141, "Unexpected server response: " + base.w);
					}
					return true;
			}
			return false;
		}
		public void SetUserName(string value) {
			userName = value != null ? value : "";
		}
		public void SetPassword(string value) {
			password = value != null ? value : "";
		}
		public void SetAccount(string value) {
			account = value != null ? value : "";
		}
		/// <summary>
		/// Throws while an action is running. When connected, it changes directory at once through
		/// action 16 (CDUP for "..", otherwise CWD); when not connected, the value is applied by
		/// the connect step.
		/// </summary>
		public void SetCurrentDirectory(string value) {
			if (currentAction != 0) {
				throw new CryptoException(143, "Busy performing current action.");
			}
			if (value == null) {
				value = "";
			}
			currentDirectory = value;
			if (sQ()) {
				Execute(16);
			}
		}
		/// <summary>
		/// Sends PWD and takes the text between the first two double quotes. For the reply 257
		/// "/pub" the scan stops after the quote at index 4, so start is 5, and end stops at the
		/// closing quote at index 9, which gives "/pub". The cached value is cleared first, so a
		/// reply without quotes gives the text that follows.
		/// </summary>
		public string GetWorkingDirectory() {
			if (sQ()) {
				currentDirectory = "";
				SendCommand("PWD");
				int start = 0;
				while (start < base.w.Length) {
					if (base.w[start++] == '"') {
						break;
					}
				}
				int end = start;
				for (; end < base.w.Length; end++) {
					if (base.w[end] == '"') {
						break;
					}
				}
				currentDirectory = StringUtil.c(base.w, start, end);
			}
			return currentDirectory;
		}
		public void SetRemoteFile(string value) {
			remoteFile = value != null ? value : "";
		}
		public string GetRemoteFile() {
			return remoteFile;
		}
		public void SetPassiveMode(bool value) {
			passiveMode = value;
		}
		public void SetTransferMode(int mode) {
			if (sQ()) {
				if (mode == 1) {
					Execute(14);
				}
				else
				if (mode == 2) {
					Execute(15);
				}
			}
			transferMode = mode;
		}
		/// <summary>
		/// When connected, MODE Z or MODE S is sent at once; otherwise the flag only takes effect
		/// at the next connect.
		/// </summary>
		public void SetUseModeZ(bool value) {
			if (sQ()) {
				Execute(value ? 20 : 21);
			}
			useModeZ = value;
		}
		public bool GetUseModeZ() {
			return useModeZ;
		}
		public void SetModeZLevel(int level) {
			modeZLevel = level;
			if (sQ()) {
				Execute(22);
			}
		}
		public int GetModeZLevel() {
			return modeZLevel;
		}
		/// <summary>
		/// When base.r() names a log file, the data connection gets a name with the data port and
		/// BufferCopier.Y() inserted before the extension. For example "ftp.log" and port 5001 give
		/// "ftp_5001_" + Y() + ".log". In active mode the port is read from the PORT text, where
		/// "a,b,c,d,19,137" gives 19*256+137 = 5001, or from field 3 of EPRT text.
		/// </summary>
		private void SetDataLogFile(int port, string address, bool extended) {
			if (base.r().Length > 0) {
				if (!StringUtil.al(address)) {
					if (extended) {
						string[] parts = StringUtil.k(address, "|", true, true);
						if (parts.Length < 4) {
							return;
						}
						try {
							port = int.Parse(parts[3]);
						}
						catch (FormatException) {
							return;
						}
					}
					else {
						string[] parts = StringUtil.q(address, ",", true);
						if (parts.Length < 6) {
							return;
						}
						try {
							for (int i = 0; i < 2; i++) {
								port *= 256;
								port += int.Parse(parts[4 + i]);
							}
						}
						catch (FormatException) {
							return;
						}
					}
				}
				int dot = base.r().LastIndexOf(".", StringComparison.Ordinal);
				if (dot > 0) {
					dataConnection.D(StringUtil.c(base.r(), 0, dot) + "_" + port + "_" + BufferCopier.Y() + StringUtil.hi(base.r(), dot));
				}
				else {
					dataConnection.D(base.r() + "_" + port + "_" + BufferCopier.Y());
				}
			}
		}
		/// <summary>
		/// Prepares the data connection for one transfer. It waits until the connection reports
		/// Co(), then picks either the plain or the secured setup; when secured, it copies the
		/// control channel's TLS settings across. Next it applies the compression, local port and
		/// block size, and opens the channel through PASV/EPSV or PORT/EPRT. Any failure resets the
		/// data connection with t(0) and is wrapped in a CryptoException.
		/// </summary>
		private void OpenDataConnection() {
			dataConnection.nV("");
			dataConnection.W(false, false);
			// Pumps control events (vO) and data events until the previous data connection has
			// wound down, so the reused object is not reconfigured while busy.
			while (!dataConnection.Co()) {
				vO();
				dataConnection.PumpEvents(20);
			}
			dataConnection.vp();
			// A security mode value of 3 or UseClearDataChannel leaves the data channel in plain
			// mode 3; every other case sets mode 2 and passes the TLS settings below.
			if (xo() == 3 || clearDataChannel) {
				dataConnection.Pi(3);
			}
			else {
				dataConnection.Pi(2);
				dataConnection.Pd(xF());
				dataConnection.Px(CC());
				dataConnection.nP(CT());
				dataConnection.RA(Cx());
				dataConnection.Pf(Cw());
				dataConnection.Pb(xI());
				dataConnection.Pk(this);
				dataConnection.Ls("SSLSecurityFlags=" + Ls("SSLSecurityFlags"));
				dataConnection.Ls("SSLAlgorithmList=" + Ls("SSLAlgorithmList"));
				dataConnection.E(base.o());
				dataConnection.i(base.V());
				dataConnection.o(base.F());
				dataConnection.c(base.Z());
				dataConnection.g(xw());
				dataConnection.W(j());
				dataConnection.Pt(xT());
				dataConnection.PU(xm());
			}
			dataConnection.Pq(true);
			((DataConnectionBase) dataConnection).M(D());
			// When xC() is true, both passive and active modes switch to the extended commands,
			// whatever UseEPSV or UseEPRT say.
			bool extendedPassive = useEpsv;
			bool extendedActive = useEprt;
			if (xC()) {
				extendedPassive = extendedActive = true;
				dataConnection.Ps(true);
			}
			if (!StringUtil.al(cgv)) {
				dataConnection.RG(sp());
			}
			dataConnection.j(useModeZ, modeZLevel);
			dataConnection.Rh(dataLocalPort);
			dataConnection.SetBlockSize(vC());
			try {
				if (passiveMode == true) {
					if (extendedPassive) {
						SendCommand("EPSV");
					}
					else {
						SendCommand("PASV");
					}
					// Only a 22x reply is parsed for an address; any other reply is reported
					// through ForwardError and no connection is opened.
					if (base.w[0] == '2' && base.w[1] == '2') {
						if (chb == null) {
							dataConnection.nE(null);
						}
						else {
							try {
								dataConnection.nE((FirewallSettings) chb.Clone());
							}
							catch (Exception) {
							}
						}
						// For PASV, digits are found even without parentheses: the scan starts at
						// index 4 and trims to the first and last digit. EPSV text is taken only
						// from inside the parentheses.
						int start = base.w.IndexOf("(", StringComparison.Ordinal) + 1;
						int end = base.w.IndexOf(")", start, StringComparison.Ordinal);
						if (!extendedPassive) {
							if (start == 0) {
								start = 4;
							}
							if (end == -1) {
								end = base.w.Length;
							}
							while (start < base.w.Length) {
								if (char.IsDigit(base.w[start])) {
									break;
								}
								start++;
							}
							while (end > start) {
								if (char.IsDigit(base.w[end - 1])) {
									break;
								}
								end--;
							}
						}
						string reply = StringUtil.c(base.w, start, end);
						int port = 0;
						string address = "";
						// EPSV text such as "|||6446|" is split on '|'. Field 3 holds the port,
						// and when field 1 is empty the control host se() is used as the address.
						// Fewer than four fields, or a port that is not numeric, raises protocol
						// error 141.
						if (extendedPassive) {
							string[] fields = StringUtil.k(reply, "|", true, true);
							if (fields.Length < 4) {
								const string message = "FTP protocol error: invalid server response to EPSV command.";
								throw new CryptoException(141, message);
							}
							if (fields[1].Length > 0) {
								address = fields[2];
							}
							else {
								address = se();
							}
							try {
								port = int.Parse(fields[3]);
							}
							catch (FormatException e) {
								string message = "FTP protocol error: cannot parse port (" + CryptoException.H(e) + ").";
								throw new CryptoException(141, message);
							}
						}
						else {
							// PASV gives six numbers h1..h4,p1,p2, and the port is p1*256+p2. For
							// example "192,168,1,5,19,137" gives port 19*256+137 = 5001.
							string[] numbers = StringUtil.q(reply, ",", true);
							if (numbers.Length < 6) {
								const string message = "FTP protocol error: invalid server response to PASV command.";
								throw new CryptoException(141, message);
							}
							try {
								for (int i = 0; i < 2; i++) {
									port *= 256;
									port += int.Parse(numbers[4 + i]);
								}
							}
							catch (FormatException e) {
								string message = "FTP protocol error: cannot parse port (" + CryptoException.H(e) + ").";
								throw new CryptoException(141, message);
							}
							// The address comes from SelectDataAddress when autoSelectDataIp is
							// set, otherwise from the control host when useRemoteHostForPassive is
							// set, otherwise from the four numbers joined with dots.
							if (autoSelectDataIp) {
								address = SelectDataAddress(se(), StringUtil.r(".", numbers, 0, 4));
							}
							else
							if (useRemoteHostForPassive) {
								address = se();
							}
							else {
								address = StringUtil.r(".", numbers, 0, 4);
							}
						}
						// When the data address equals Cu() while the control host se() differs,
						// and TLS session reuse for the data channel is on, nV is given se().
						if (dataConnection.xV() && GetReusePiSslSession() == true && address.Equals(Cu()) && !se().Equals(Cu())) {
							dataConnection.nV(se());
						}
						dataConnection.SetHostUrl(address);
						dataConnection.nq(port);
						SetDataLogFile(port, null, false);
						// If opening with a bound local address fails, the error is reported, the
						// bound address is cleared with RG("") and the open is tried once more; a
						// second failure propagates.
						try {
							dataConnection.W();
						}
						catch (CryptoException e) {
							ForwardError(e.H(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
							dataConnection.RG("");
							dataConnection.W();
						}
						// With blockConnectOnPasv, control events are pumped until the data socket
						// is connected, before the transfer command is sent.
						if (blockConnectOnPasv) {
							while (!dataConnection.sQ()) {
								vO();
							}
						}
					}
					else {
						ForwardError(141, "Unexpected server reply.");
					}
				}
				else {
					// In active mode the client listens, using dataConnection.sI() as the local
					// port and activeModeIp or the data connection's local address. An explicit
					// activePortAddress is sent as given.
					dataConnection.Kb(true);
					string portAddress = activePortAddress;
					if (portAddress == null || portAddress.Length == 0) {
						int localPort = dataConnection.sI();
						string localAddress = StringUtil.al(activeModeIp) ? dataConnection.sp() : activeModeIp;
						// EPRT text is "|family|address|port|", with family 2 when xC() is set and
						// any "%zone" suffix cut off the address. PORT text puts the port in two
						// bytes, so port 5001 adds ",19,137".
						if (extendedActive) {
							int family = 1;
							if (xC()) {
								family = 2;
								int zone = localAddress.IndexOf("%", StringComparison.Ordinal);
								if (zone > -1) {
									localAddress = StringUtil.c(localAddress, 0, zone);
								}
							}
							portAddress = "|" + family + "|" + localAddress + "|" + localPort + "|";
						}
						else {
							string[] octets = StringUtil.q(localAddress, ".", true);
							portAddress = StringUtil.hJ(",", octets) + "," + (localPort / 256) + "," + (localPort % 256);
						}
					}
					SetDataLogFile(0, portAddress, extendedActive);
					if (extendedActive) {
						SendCommand("EPRT", portAddress);
					}
					else {
						SendCommand("PORT", portAddress);
					}
				}
			}
			catch (Exception e) {
				dataConnection.t(0);
				throw new CryptoException(e);
			}
		}
		/// <summary>
		/// After each pump, if ArrayHelper.g() equals brh and the event queue has entries, they are
		/// delivered here; this is what releases callers blocked in WaitForEventQueue.
		/// </summary>
		internal override void PumpEvents(int timeout) {
			try {
				base.PumpEvents(timeout);
			}
			finally {
				if (ArrayHelper.g().Equals(brh)) {
					if (eventQueue.u() == false) {
						eventQueue.D();
					}
				}
			}
		}
		/// <summary>
		/// Blocks the caller under gwt, checking eventQueue.u() through ArrayHelper.H(gwt, 20),
		/// until every queued event has been delivered.
		/// </summary>
		private void WaitForEventQueue() {
			lock (gwt) {
				ArrayHelper.S(gwt);
				while (!eventQueue.u()) {
					ArrayHelper.H(gwt, 20);
				}
				ArrayHelper.S(gwt);
			}
		}
		private string SelectDataAddress(string current, string offered) {
			if (current.Equals(offered)) {
				return current;
			}
			string[] octets = StringUtil.q(offered, ".", true);
			int first = StringUtil.u(octets[0]);
			int second;
			return
				((first == 10) ||
				 (first == 172 && (second = StringUtil.u(octets[1])) > 15 && second < 32) ||
				 (first == 192 && StringUtil.u(octets[1]) == 168))
				? current : offered;
		}
		internal override void MarkDisconnected() {
			ciy = 3;
		}

		/// <summary>
		/// Runs the opening steps of a session. A security mode of 0 on port 21 is handled like
		/// mode 2, which reads the greeting, sends AUTH (SSL when protectDataChannel is set,
		/// otherwise TLS) and calls xL(). In that mode, unless protectDataChannel is set, it also
		/// sends HOST, logs in and sends PBSZ 0 with PROT P unless the data channel stays clear.
		/// Modes 0 and 1 call xL() before the greeting is read; mode 3 calls neither.
		/// </summary>
		private void StartSession() {
			sv();
			bool negotiated = false;
			bool hostSent = false;
			int securityMode = xo();
			if (securityMode == 0 && CD() == 21) {
				securityMode = 2;
			}
			switch (securityMode) {
				case 0:
					xL();
					break;
				case 2:
					ReadResponse(false);
					negotiated = true;
					SendCommand("AUTH", (protectDataChannel ? "SSL" : "TLS"));
					xL();
					if (!protectDataChannel) {
						if (!StringUtil.al(virtualHostName)) {
							SendCommand("HOST", virtualHostName);
							hostSent = true;
						}
						Login();
						if (!clearDataChannel) {
							SendCommand("PBSZ 0");
							SendCommand("PROT P");
						}
					}
					break;
				case 1:
					xL();
					break;
				case 3:
					break;
			}
			// Outside mode 2, the greeting has not been read yet, so it is read here.
			if (!negotiated) {
				ReadResponse(false);
			}
			// HOST is sent here only when the mode 2 branch did not already send it.
			if ((hostSent == false) && (!StringUtil.al(virtualHostName))) {
				SendCommand("HOST", virtualHostName);
			}
		}
		/// <summary>
		/// Sends USER without waiting and reads the reply itself, skipping blank lines and, with
		/// multilineBanner, lines that do not start with a digit. If that reply is a "220-"
		/// greeting, USER is sent again with proxyUser or the part of userName before '@'. A
		/// multiline reply is finished through ReadResponse, and a single-line reply is classified
		/// directly. PASS follows when a password is set or the reply was 331.
		/// </summary>
		private void Login() {
			if (userName.Length > 0) {
				SendCommand("USER", userName, false, false);
				do {
					sK();
					RX(false);
					ForwardLog(1, base.w);
				} while (base.w.Length == 0 || multilineBanner && !char.IsDigit(base.w[0]));
				if (base.w.StartsWith("220-", StringComparison.Ordinal)) {
					string user = proxyUser;
					if (user.Length == 0) {
						int at = userName.IndexOf("@", StringComparison.Ordinal);
						if (at > -1) {
							user = StringUtil.c(userName, 0, at);
						}
						else {
							user = userName;
						}
					}
					SendCommand("USER", user, false, true);
				}
				else
				if (base.w[3] == '-') {
					ReadResponse(false);
				}
				else {
					responseRead = true;
					HandleResponseCode(true, true);
				}
			}
			if (password.Length > 0 || base.w.StartsWith("331", StringComparison.Ordinal) == true) {
				SendCommand("PASS", password);
			}
			// With proxy type 1 and a proxy user, a second USER/PASS pair is sent after the main
			// login.
			if (proxyType == 1 && proxyUser.Length > 0) {
				SendCommand("USER", proxyUser, false, true);
				if (proxyPassword.Length > 0) {
					SendCommand("PASS", proxyPassword);
				}
			}
			if (account.Length > 0) {
				SendCommand("ACCT", account);
			}
			// loggedIn lets Execute(2) skip a second login when StartSession already logged in.
			loggedIn = true;
		}
		/// <summary>
		/// Connecting does nothing when already connected. Disconnecting closes the control side
		/// and then resets the data connection with W(false, false).
		/// </summary>
		public override void Connect(bool connect) {
			if (connect) {
				if (!sQ()) {
					ForwardLog(2, "Connecting to FTP server at " + se() + ":" + CD() + ".");
					KX(true);
					StartSession();
				}

			}
			else {
				base.Connect(connect);
				dataConnection.W(false, false);

			}
		}
		internal override void CancelOperation() {
			Execute(0);
		}
		/// <summary>
		/// Runs one numbered action. While an action is active, only 0 (cancel) and 1 (abort) are
		/// accepted. Otherwise it connects through action 2 when needed and sends the protocol
		/// commands for the action. Cleanup waits for the data connection, closes streams this call
		/// opened, optionally syncs file times, reads any reply still pending, and clears
		/// currentAction. Errors are gathered throughout and handed to Ky at the end.
		/// </summary>
		private void Execute(int action) {
			DataStream source = null;
			DataStream target = null;
			FileInfoPath localFile = null;
			bool ownsStreams = cho;
			long startOffset = 0L;
			CryptoException error = null;
			lock (gwt) {
				if (currentAction != 0) {
					if (action != 1 && action != 0) {
						throw new CryptoException(143, "Busy performing current action.");
					}
					bool waitForIdle = action == 1;
					bool aborted = false;
					// Abort calls tt(true), writes the interrupt bytes through nc and sends ABOR
					// without waiting. If sending fails, it falls back to a plain cancel (action
					// 0).
					if (action == 1) {
						try {
							byte[] interrupt = new byte[]{ 255, 244, 255, 242 };
							tt(true);
							nc(interrupt);
							SendCommand("ABOR", null, false, false);
							aborted = true;
						}
						catch (CryptoException e) {
							ForwardError(141, "Failed to send ABOR command: " + CryptoException.H(e));
							action = 0;
						}
					}
					if (action == 0) {
						base.CancelOperation();
						dataConnection.W(false, false);
					}
					if (waitForIdle) {
						ArrayHelper.S(gwt);
						// After an abort, it waits for the running action to finish, up to base.Q
						// scaled by brg, or 10000 when Q is not positive, and then throws error
						// 201.
						DateFormatter deadline = new DateFormatter().B(base.Q > 0 ? base.Q * brg : 10000);
						while (currentAction != 0) {
							if (deadline.l(DateFormatter.D()) < 0) {
								throw new CryptoException(201, "Timeout.");
							}
							ArrayHelper.H(gwt, 20);
						}
					}
					// The ABOR reply is read only after the running action has finished, so it
					// does not mix with that action's replies.
					if (aborted) {
						ReadResponse(false);
					}
					return;
				}
				if (action == 0 || action == 1) {
					return;
				}
				// Action 24 reinitializes only while disconnected; a connected client must
				// disconnect first.
				if (action == 24) {
					if (sQ()) {
						throw new CryptoException(143, "Busy performing current action.");
					}
					Initialize();
					return;
				}
				vp();
			}
			// Every action except connect (2) and disconnect (3) first connects and logs in on its
			// own.
			if (!sQ()) {
				if ((action != 2) && (action != 3)) {
					Execute(2);
				}
			}
			currentAction = action;
			source = null;
			target = null;
			localFile = null;
			// base.C is the local file path; when empty, transfers use streams (cgk for downloads,
			// cgh for uploads).
			if (base.C.Length > 0) {
				localFile = new FileInfoPath(base.C);
			}
			ownsStreams = cho;
			startOffset = 0L;
			try {
				// StartByte must parse as a long; for example "1024" makes downloads append to the
				// local file and seeks uploads. Text that is not numeric fails with error 202
				// before anything is sent.
				if (startByte != null && startByte.Length > 0) {
					startOffset = long.Parse(startByte);
				}
			}
			catch (FormatException e) {
				string message = "Invalid StartByte: " + CryptoException.H(e);
				throw new CryptoException(202, message);
			}
			dataConnection.P(startOffset);
			try {
				lock (gwt) {
					switch (action) {
						case 2:
							loggedIn = false;
							Connect(true);
							// Login runs here unless StartSession already did it.
							if (loggedIn == false) {
								Login();
							}
							// UseClearDataChannel sends PROT C. Otherwise PROT P is sent when
							// useProtWhenImplicit is set and the security mode is 1, or mode 0 on
							// a port other than 21.
							if (clearDataChannel == true) {
								SendCommand("PBSZ 0");
								SendCommand("PROT C");
							}
							else
							if (useProtWhenImplicit == true) {
								if (xo() == 1 || (xo() == 0 && CD() != 21)) {
									SendCommand("PBSZ 0");
									SendCommand("PROT P");
								}
							}
							// CCC drops TLS on the control channel after login, and xG() carries
							// that out locally.
							if (clearCommandChannel) {
								SendCommand("CCC");
								xG();
							}
							if (transferMode == 1) {
								SendCommand("TYPE", "A");
							}
							else
							if (transferMode == 2) {
								SendCommand("TYPE", "I");
							}
							if (useModeZ) {
								SendCommand("MODE", "Z");
								SendCommand("OPTS MODE Z LEVEL", "" + modeZLevel);
							}
							// A directory stored before connecting is applied now, and the cached
							// listing is cleared because it belongs to the old directory.
							if (currentDirectory.Length != 0) {
								if (currentDirectory.Equals("..")) {
									SendCommand("CDUP");
								}
								else {
									SendCommand("CWD", currentDirectory);
								}
								dirEntries.Clear();
							}
							break;
						case 16:
							if (currentDirectory.Equals("..")) {
								SendCommand("CDUP");
							}
							else {
								SendCommand("CWD", currentDirectory);
							}
							dirEntries.Clear();
							break;
						// QUIT failures are passed to Ky. The local disconnect happens in the
						// finally block whether QUIT succeeds or not; it is preceded by xG() when
						// stopSslBeforeDisconnect is set and base.b is 3.
						case 3:
							if (sQ() == true) {
								try {
									SendCommand("QUIT");
								}
								catch (CryptoException e) {
									if (e.H() == 301) {
										ForwardLog(2, "Forcing disconnection from FTP server.");
									}
									Ky(e);
								}
								finally {
									if (stopSslBeforeDisconnect == true && base.b == 3) {
										xG();
									}
									Connect(false);
								}
							}
							break;
						// Download: the local file must not exist when overwrite is false and
						// append is off, and must already exist when resuming (StartByte > 0) or
						// appending.
						case 4:
							if (overwrite == false && localFile != null && localFile.q() && appendToLocalFile == false) {
								throw new CryptoException(148, "LocalFile already exists and Overwrite is False.");
							}
							if (remoteFile == null || remoteFile.Length == 0) {
								throw new CryptoException(146, "Please specify a remote file for download.");
							}
							if (localFile != null) {
								if (startOffset > 0 && localFile.q() == false) {
									throw new CryptoException(145, "Local file does not exist and StartByte > 0");
								}
								if (appendToLocalFile == true && localFile.q() == false) {
									throw new CryptoException(145, "Local file does not exist and AppendToLocalFile=True");
								}
								// Streams created here are owned by this call (ownsStreams) and
								// closed in cleanup; caller-supplied streams are not.
								target = new DataStreamWrapper(new FileByteSink(localFile, startOffset > 0 || appendToLocalFile));
								ownsStreams = true;
							}
							else {
								target = cgk;
							}
							// base.h[1].h holds the download total that ForwardData uses for
							// percent done. It is filled from the SIZE reply text after "213 "; a
							// SIZE error is ignored and leaves it at 0.
							base.h[1].h = 0L;
							if (calculatePercentDone) {
								try {
									SendCommand("SIZE", remoteFile);
									base.h[1].h = long.Parse(StringUtil.hi(base.w, 4));
								}
								catch (CryptoException) {
								}
							}
							// The data connection gets mode 3 when bytes go to a target, or mode 1
							// when there is none, before it is opened.
							dataConnection.t(target != null ? 3 : 1);
							OpenDataConnection();
							dataConnection.x(target);
							// REST is sent after the data connection is set up and before RETR,
							// and only when StartByte is not "0".
							if (startByte.Length > 0 && !startByte.Equals("0")) {
								SendCommand("REST", startByte);
							}
							SendCommand("RETR", remoteFile);
							// Control events are pumped until the data connection goes back to
							// mode 0, which means the transfer is done.
							while (dataConnection.t() != 0) {
								vO();
							}
							break;
						// Uploads: 5 sends STOR, 12 APPE and 13 STOU. Only STOU may run without a
						// remote name, and every upload needs a local file or an input stream.
						case 5:
						case 12:
						case 13:
							if (action != 13 && (remoteFile == null || remoteFile.Length == 0)) {
								throw new CryptoException(146, "Please specify a remote file for upload.");
							}
							if ((localFile == null && cgh == null)) {
								throw new CryptoException(145, "Please specify a local file for upload.");
							}
							source = cgh;
							base.h[1].h = 0L;
							if (source == null) {
								source = new LocalFileWriter(new FileReaderStream(localFile));
								ownsStreams = true;
								if (calculatePercentDone) {
									// base.h[0].h holds the upload total for percent done; a
									// stream whose length can't be read leaves it unchanged.
									base.h[0].h = localFile.k();
								}
							}
							else if (calculatePercentDone) {
								try {
									base.h[0].h = cgh.vz();
								}
								catch (IOException) {
								}
							}
							// A resumed upload skips StartByte bytes of the source before any data
							// is sent.
							if (startOffset != 0L) {
								source.vQ(startOffset);
							}
							dataConnection.t(2);
							OpenDataConnection();
							dataConnection.Y(source);
							if (startByte.Length > 0 && !startByte.Equals("0")) {
								SendCommand("REST", startByte);
							}
							if (action == 5) {
								SendCommand("STOR", remoteFile);
							}
							else if (action == 12) {
								SendCommand("APPE", remoteFile);
							}
							else {
								SendCommand("STOU", remoteFile);
							}
							while (dataConnection.t() != 0) {
								vO();
							}
							break;
						case 6:
							SendCommand("DELE", remoteFile);
							break;
						case 7:
							SendCommand("RNFR", remoteFile);
							SendCommand("RNTO", renameTarget);
							break;
						// Name listing. With UseMLST and without UseMLSD, one MLST reply is read
						// over the control channel and its fact line (the multiline body line that
						// starts with a space) is parsed in mode 6; no data connection is used.
						// Otherwise MLSD (mode 6) or NLST (mode 4) runs over a data connection.
						case 8:
							dirEntries.Clear();
							if (useMlst == true && useMlsd == false) {
								SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
								if (multilineReply.Length > 3 && multilineReply[0] == ' ') {
									ParseListLine(StringUtil.c(multilineReply, 1, multilineReply.Length - "\r\n".Length), 6);
								}
								break;
							}
							else
							{
								dataConnection.t(useMlsd == true ? 6 : 4);
								OpenDataConnection();
								// With ApplyFileMaskLocally, the server is asked for everything
								// and ParseListLine filters names against remoteFile instead.
								SendCommand(useMlsd == true ? "MLSD" : "NLST", applyFileMaskLocally ? "" : remoteFile);
								while (dataConnection.t() != 0) {
									vO();
								}
							}
							break;
						case 9:
							dirEntries.Clear();
							if (useMlst == true && useMlsd == false) {
								SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
								if (multilineReply.Length > 3 && multilineReply[0] == ' ') {
									ParseListLine(StringUtil.c(multilineReply, 1, multilineReply.Length - "\r\n".Length), 6);
								}
								break;
							}
							else
							{
								// Full listings use mode 5 for LIST, whose lines go through the
								// Unix, DOS, host or custom formats.
								dataConnection.t(useMlsd == true ? 6 : 5);
								OpenDataConnection();
								SendCommand(useMlsd == true ? "MLSD" : "LIST", applyFileMaskLocally ? "" : remoteFile);
								while (dataConnection.t() != 0) {
									vO();
								}
							}
							break;
						case 10:
							SendCommand("MKD", remoteFile);
							break;
						case 11:
							SendCommand("RMD", remoteFile);
							break;
						case 14:
							SendCommand("TYPE", "A");
							transferMode = 1;
							break;
						case 15:
							SendCommand("TYPE", "I");
							transferMode = 2;
							break;
						case 18:
							SendCommand("SIZE", remoteFile);
							break;
						case 19:
							SendCommand("MDTM", remoteFile);
							break;
						case 20:
							SendCommand("MODE", "Z");
							break;
						case 21:
							SendCommand("MODE", "S");
							break;
						case 22:
							SendCommand("OPTS MODE Z LEVEL", "" + modeZLevel);
							break;
						// A raw command waits for a single-line reply only when singleLineResponse
						// is set. With no command, the next reply is just read.
						case 17:
							if (rawCommand != null && rawCommand.Length > 0) {
								SendCommand(rawCommand, null, singleLineResponse);
							} else {
								ReadResponse(singleLineResponse);
							}
							break;
					}
				}
			}
			catch (IOException e) {
				string message = "Could not open LocalFile: " + CryptoException.H(e);
				error = new CryptoException(303, message);
			}
			catch (CryptoException e) {
				error = new CryptoException(e);
			}
			catch (Exception e) {
				string message = "Unknown error: " + CryptoException.H(e);
				error = new CryptoException(e, 0, message);
			}
			// With no exception, any error ConfigBase.u() returns is used instead.
			if (error == null) {
				error = ((ConfigBase) this).u();
			}
			Ky(null);
			try {
				lock (gwt) {
					// Cleanup drains and resets the data connection and waits for it to go idle.
					// That must happen before streams are closed, or the data side could still be
					// writing to them.
					while (dataConnection.CV()) {
						vO();
					}
					dataConnection.W(false, false);
					dataConnection.F();
					while (dataConnection.t() != 0) {
						vO();
					}
				}
			}
			catch (Exception e) {
				if (error == null) {
					error = new CryptoException(e);
				}
			}
			finally {
				if (target != null & ownsStreams) {
					try {
						target.An();
					}
					catch (IOException ) {
					}
					target = null;
				}
				try {
					if (source != null & ownsStreams) {
						source.An();
					}
					source = null;
				}
				catch (Exception ) {
				}
				try {
					// After a download, MDTM text after "213 " must be 14 digits in yyyyMMddHHmmss
					// form. Any digits after a '.' are parsed as an integer and added as
					// milliseconds to the time since the Unix epoch, and the result is set on the
					// local file. Failures only raise error 142.
					if (action == 4 && localFile != null && preserveFileTime == true) {
						SendCommand("MDTM", remoteFile);
						string stamp = StringUtil.hi(base.w, 4);
						int dot = stamp.IndexOf(".", StringComparison.Ordinal);
						int fraction = 0;
						if (dot > 0) {
							fraction = int.Parse(StringUtil.hi(stamp, dot + 1));
							stamp = StringUtil.c(stamp, 0, dot);
						}
						if (stamp.Length == 14) {
							DateTime modified = DateTime.ParseExact(stamp, "yyyyMMddHHmmss", null);
							localFile.D((long) (modified.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + fraction));
						}
					}
					// After an upload, the local file time is formatted by DateFormatter and sent
					// with MFMT, which accepts 1xx replies.
					if (action == 5 && localFile != null && preserveFileTime == true) {
						DateFormatter formatter = new DateFormatter(localFile.F());
						string stamp = formatter.H("");
						SendCommand("MFMT", stamp + " " + remoteFile, true, true);
					}
				}
				catch (Exception e) {
					ForwardError(142, "Failed to preserve file time. Error: " + CryptoException.H(e));
				}
			}
			if (error != null) {
				// A failed download removes a local file that ended up with zero bytes.
				if (action == 4) {
					if (localFile != null && localFile.k() == 0L) {
						localFile.N();
					}
				}
				// Error 301 is reworded as "Interrupted." while still connected and "Timeout."
				// otherwise.
				if (error.H() == 301) {
					string message = sQ() ? "Interrupted." : "Timeout.";
					error = new CryptoException(error, error.H(), message);
				}
			}
			if (error == null) {
				error = ((ConfigBase) this).u();
			}
			Ky(null);
			try {
				// A reply left unread, such as a transfer's final 226 or the reply to a command
				// sent without waiting, is read now; it throws only if there is no error yet.
				if (responseRead == false && sQ()) {
					ReadResponse(false, error == null);
				}
			}
			catch (Exception e) {
				if (error == null) {
					error = new CryptoException(e);
				}
			}
			finally {
				vX();
				// These resets run even on failure, so the client is idle again and the ignorable
				// codes are dropped.
				ignorableErrors = new string[0];
				dataConnection.t(0);
				currentAction = 0;
			}
			// A failed connect (action 2) closes a half-open session so the next action starts
			// again from scratch.
			if (error != null && (action == 2) && sQ()) {
				Connect(false);
			}
			Ky(error);
			((ConfigBase) this).P();
		}

		public DirEntryList GetDirEntries() {
			return dirEntries;
		}

		/// <summary>
		/// Turns one listing line into an entry. Lines matching an ignoreEntries prefix are
		/// dropped, and so are "total" lines when checkTotalEntry is set. Mode 4 takes the whole
		/// line as the name and mode 6 reads MLSx facts. Other lines try the custom regex, then
		/// DirEntryFormatter, then the Unix, DOS and host patterns in that order. A line that
		/// matches none is added with an empty name.
		/// </summary>
		public void ParseListLine(string line, int listMode) {
			for (int i = 0; i < ignoreEntries.Length; i++) {
				if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal)) {
					return;
				}
			}
			try {
				if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal)) {
					if (checkTotalEntry) {
						return;
					}
				}
				string name = "";
				string fileTime = "";
				long size = 0;
				bool isDirectory = false;
				RegexMatch match = null;
				if (listMode == 4) {
					name = line;
				}
				else
				if (listMode == 6) {
					string rest = line;
					int separator = -1;
					do {
						separator = rest.IndexOf(";", StringComparison.Ordinal);
						if (separator < 0 || rest[0] == ' ') {
							name = StringUtil.hi(rest, 1);
							break;
						}
						string fact = StringUtil.c(rest, 0, separator);
						rest = StringUtil.hi(rest, separator + 1);
						int equals = fact.IndexOf("=", StringComparison.Ordinal);
						if (equals > 0) {
							string key = StringUtil.c(fact, 0, equals);
							string value = StringUtil.hi(fact, equals + 1);
							key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							if (key.Equals("type")) {
								isDirectory = value.Equals("dir");
							}
							else
							if (key.Equals("modify")) {
								fileTime = value;
							}
							else
							if (key.Equals("size")) {
								size = long.Parse(value);
							}
						}
					} while (separator >= 0);
				}
				else
				if (dirEntryRegex != null && (match = dirEntryRegex.E(line)).c()) {
					if (dirGroup != -1) {
						isDirectory = match.u(dirGroup).Equals(dirGroupValue);
					}
					if (sizeGroup != -1) {
						string sizeText = match.u(sizeGroup);
						if (sizeText != null && sizeText.Length > 0) {
							// Thousands separators are removed before parsing, so "1,024" becomes
							// 1024.
							size = long.Parse(RegexPattern.q(sizeText, ",", ""));
						}
					}
					if (timeGroup != -1) {
						fileTime = match.u(timeGroup);
					}
					if (nameGroup != -1) {
						name = match.u(nameGroup);
					}
				}
				else
				if (dirEntryFormat != null) {
					dirEntryFormat.l(line);
					isDirectory = dirEntryFormat.B();
					size = dirEntryFormat.u();
					fileTime = dirEntryFormat.l();
					name = dirEntryFormat.W();
				}
				else
				if ((match = unixListPattern.E(line)).c()) {
					isDirectory = StringUtil.hm(match.u(1), "d");
					size = long.Parse(match.u(2));
					fileTime = match.u(3);
					name = match.u(4);
				}
				else
				if ((match = dosListPattern.E(line)).c()) {
					fileTime = match.u(1);
					isDirectory = StringUtil.hm(match.u(2), "<DIR>");
					if (!isDirectory) {
						size = long.Parse(RegexPattern.q(match.u(2), ",", ""));
					}
					name = match.u(3);
				}
				else
				if ((match = hostListPattern.E(line)).c()) {
					name = match.u(3);
					string sizeText = match.u(1);
					if (sizeText != null && sizeText.Length > 0) {
						size = long.Parse(RegexPattern.q(sizeText, ",", ""));
					}
					fileTime = match.u(2);
					isDirectory = false;
				}
				// With ApplyFileMaskLocally, names that do not match remoteFile as a mask
				// (FileComparer.q) are dropped.
				if (applyFileMaskLocally && !FileComparer.q(name, remoteFile, true)) {
					return;
				}
				AddDirEntry(line, name, isDirectory, size, fileTime);
			}
			catch (Exception ) {
				AddDirEntry(line, line, false, 0L, "");
			}
		}

		public override void ForwardEvent(string name, int code, string description, string data) {
			if (eventListener != null) {
				eventListener.bv(name, code, description);
			}
		}
		/// <summary>
		/// When synchronizeEvents is on and ArrayHelper.g() differs from brh, the event is queued
		/// and the caller blocks until PumpEvents on the brh side delivers it; otherwise the
		/// listener is called directly.
		/// </summary>
		public override void ForwardReply(int code) {
			if (synchronizeEvents == true && brh != null && ArrayHelper.g().Equals(brh) == false) {
				eventQueue.F(code);
				WaitForEventQueue();
				return;
			}
			if (eventListener != null) {
				eventListener.Le(code);
			}
		}
		public override void ForwardData(int direction, long position, byte[] data) {
			if (synchronizeEvents == true && brh != null && ArrayHelper.g().Equals(brh) == false) {
				eventQueue.c(direction, position, data);
				WaitForEventQueue();
				return;
			}
			if (eventListener != null) {
				// Percent done comes from base.h[direction] and the current position, and is 0
				// when calculatePercentDone is off.
				eventListener.nb(direction, position, calculatePercentDone ? base.h[direction].a(position) : 0, data);
			}
		}
		public override void ForwardCompletion(int direction) {
			if (synchronizeEvents == true && brh != null && ArrayHelper.g().Equals(brh) == false) {
				eventQueue.D(direction);
				WaitForEventQueue();
				return;
			}
			if (eventListener != null) {
				eventListener.Lp(direction);
			}
		}
		public override void ForwardError(int code, string description) {
			if (eventListener != null) {
				eventListener.bs(code, description);
			}
		}
		public override void ForwardLog(int level, string message) {
			if (eventListener != null) {
				eventListener.yJ(level, message);
			}
		}
		/// <summary>
		/// Queued off the brh side like the other events. On the delivering side the entry is
		/// stored subject to maxDirEntries, and the listener is told in every case.
		/// </summary>
		public void AddDirEntry(string rawLine, string name, bool isDirectory, long size, string fileTime) {
			if (synchronizeEvents == true && brh != null && ArrayHelper.g().Equals(brh) == false) {
				eventQueue.r(rawLine, name, isDirectory, size, fileTime);
				WaitForEventQueue();
				return;
			}
			if (maxDirEntries == -1 || maxDirEntries > 0 && dirEntries.Count < maxDirEntries) {
				DirEntry entry = new DirEntry(rawLine, name, isDirectory, false, size, fileTime);
				dirEntries.Add(entry);
			}
			if (eventListener != null) {
				eventListener.nb(rawLine, name, isDirectory, size, fileTime);
			}
		}
	}
}
