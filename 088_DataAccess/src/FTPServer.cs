/*
 * Runs the control side of a file-transfer server. It keeps the server-wide options, builds a
 * ResponseSink2 for each accepted socket and copies those options into it, checks logins against
 * the users list and an event handler, sends the greeting, and drops sessions that stay idle past
 * the timeout. ConfigureParameter reads or writes most options by name: a query returns the value
 * as text and a set returns an empty string. Every Raise method forwards to the ServerEventSink
 * passed to the constructor and does nothing when none was given. Per-connection callbacks arrive
 * keyed by a connection id, which FindConnection resolves.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using DataAccess;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess {
internal sealed partial class FtpServer : SecureServer {
  /// <summary>
  /// Idle limit in seconds, set through SetThrottleLevel; 0 turns off the check in DisconnectIdle.
  /// </summary>
  private int idleTimeout;
  private ServerEventSink serverEvents;

  // Line terminator used in multi-line replies.
  private String lineEnding = "\r\n";
  private string anonymousPassword = "";
  // Returns or sets the welcome message sent to the user upon connection.
  private string welcomeMessage = "IPWorks FTP Server 2022";
  private string defaultRootDir = "";
  // Returns or sets the root directory for clients on this server.
  private string defaultRemoteRootDir = "/";
  // Returns or sets whether the client is allowed to overwrite files.
  private bool allowOverwrite = true;
  // Returns or sets whether compression is allowed when uploading and downloading files.
  private bool allowCompression = true;
  // Returns or sets whether active mode is allowed.
  private bool allowActiveMode = true;
  // Returns or sets the buffer size of the DI connection that receives data.
  private int inBufferSize = 1024 * 1024;
  // Returns or sets the buffer size of the DI connection that sends data.
  private int outBufferSize = 256 * 1024;
  // Returns or sets the range of available ports for use in DI connection sockets.
  // Should be of the form: "PortStart-PortEnd", e.g., "8000-9000".
  private string portRange = "";
  /// <summary>
  /// -1 until GetNextPort first asks ResolvePort for a port. Each result is kept so that the next
  /// call continues from it.
  /// </summary>
  private int nextPort = -1;

  /// <summary>
  /// FileEntry objects searched by name in IsHostName.
  /// </summary>
  private ObjectList3 users = new ObjectList3();
  private string passiveModeAddress = "";
  // Returns or sets the IncludeFiletimeAge value. Default value is 30.
  private int filetimeAge = 30;
  // indicates whether the DI must reuse the SSL session of the PI.
  private bool reuseSslSession = true;

  public FtpServer(object j, object z) : base(j, z) {
    // The event sink is optional; without it every Raise call is a no-op.
    if (j is ServerEventSink) {
      serverEvents = (ServerEventSink) j;
    }
    base.em(21);
    ((ChannelBase)this).H = 2;
  }

  // Getters & Setters - FTP Server Options.
  public String GetWelcomeMessage() {
    return welcomeMessage;
  }

  public string GetRemoteRootDir() {
    return defaultRemoteRootDir;
  }

  /// <summary>
  /// Returns allowOverwrite, which the AllowOverwrite query reads.
  /// </summary>
  public bool AcceptLoop() {
    return allowOverwrite;
  }

  /// <summary>
  /// Returns allowCompression, which the AllowCompression query reads.
  /// </summary>
  public bool IsListening() {
    return allowCompression;
  }

  public bool GetAllowActiveMode() {
    return allowActiveMode;
  }

  public string GetDIPortRange() {
    return portRange;
  }

  public int GetNextPort() {
    nextPort = TcpListenerBase.ResolvePort(portRange, nextPort);
    return nextPort;
  }

  /// <summary>
  /// Returns passiveModeAddress; IsAllowedClient sets it.
  /// </summary>
  public string GetBindExclusively() {
    return passiveModeAddress;
  }

  public void SetWelcomeMessage(string j) {
    welcomeMessage = j;
  }

  public void SetAllowOverwrite(bool j) {
    allowOverwrite = j;
  }

  public void SetAllowCompression(bool j) {
    allowCompression = j;
  }

  public void SetAllowActiveMode(bool j) {
    allowActiveMode = j;
  }

  public void SetDIPortRange(string j) {
    portRange = j;
  }

  public void IsAllowedClient(string j) {
    passiveModeAddress = j;
  }

  public string GetAnonymousPassword() {
    return anonymousPassword;
  }

  /// <summary>
  /// Returns filetimeAge, which the IncludeFiletimeAge query reads.
  /// </summary>
  public int GetBoundPort() {
        return filetimeAge;
  }

  public void SetFiletimeAge(int j) {
    filetimeAge = j;
  }

  public override void SetThrottleLevel(int j) {
    // Negative values throw 202. Zero is accepted and disables idle disconnects.
    if (j < 0) {
      throw new EdiException(202, "DefaultTimeout must be a positive value.");
    }
    idleTimeout = j;
    base.SetThrottleLevel(j);
  }

  public void DisconnectClient(string j) {
    ResponseSink2 connection = FindConnection(j);
    // An unknown id throws 202 instead of being ignored.
    if (connection == null) {
      throw new EdiException(202, "The FTP connection \"" + j + "\" does not exist.");
    }
    connection.oV();
  }

  public override void DisconnectIdle() {
    if (idleTimeout > 0) {
      // Enumerates a clone of the table so that connections closing meanwhile cannot change the
      // collection being walked.
      IEnumerator ids = DictionaryUtil.h((IDictionary)(Hashtable)connections.Clone());
      long now = ArrayUtil.o();
      // The limit is idleTimeout seconds times 1000, compared with now minus connection.z(); 300
      // seconds gives 300000.
      long limit = (long)idleTimeout * 1000;
      ObjectList3 idle = new ObjectList3();
      while (ids.MoveNext()) {
        string id = ids.Current.ToString();
        ResponseSink2 connection = FindConnection(id);
        if (connection != null && now - connection.z() > limit) {
          idle.Add(id);
        }
      }
      
      // Disconnecting happens in a second pass, after all idle ids have been collected.
      for (int i = 0; i < idle.Count; i++) {
        string id = (string) idle[i];
        this.LogInfo(id, "The FTP connection '" + id + "' has been idle for '" + idleTimeout + "' seconds and will be disconnected.");
        this.DisconnectClient(id);
      }
    }
    base.DisconnectIdle();
  }

  public bool Authenticate(ResponseSink2 j, String user, string z) {
    // A one-element array so that the RaiseFileDownload handler can override the decision.
    bool[] accepted = new bool[]{false};
    FileEntry aa = null;
    FileEntry ab = IsHostName(user);
       
    if (ab != null) {
      // Known user: works on a copy so the stored entry stays unchanged, and accepts only when the
      // stored GetPath() equals z. Unknown user: a fresh entry with defaultRootDir, rejected
      // unless the handler accepts it.
      aa = ab.Copy();
      accepted[0] = ab.GetPath().Equals(z);
    }
    else {
      aa = new FileEntry(user, z, defaultRootDir, "", 65535);
    }
        
    // Fills the owner and link target from the server defaults when TQ holds for them.
    if (StringUtil2.TQ(aa.GetOwner())) {
      aa.SetOwner(defaultRootDir);
    }
    if (StringUtil2.TQ(aa.GetLinkTarget())) {
      aa.SetLinkTarget(defaultRemoteRootDir);
    }
    aa.SetOptions(this);
    // The entry is attached to the connection before the event runs and is detached again at the
    // end if the login is refused.
    j.q(aa);
    // One-element arrays let the handler replace the root and parent directories; a replacement is
    // applied only if the login is accepted and TQ does not hold for it.
    String[] rootDir = new String[]{aa.GetOwner()};
    String[] parentDir = new String[]{aa.GetParentDirectory()};
    
    RaiseFileDownload(j.GetSessionKey(), j.R(), j.h(), user, z, rootDir, parentDir, accepted);

    if (accepted[0]) {
      if (!StringUtil2.TQ(rootDir[0])) {
        aa.SetOwner(rootDir[0]);
      }
      if (!StringUtil2.TQ(parentDir[0])) {
        aa.SetParentPath(parentDir[0]);
      }
      this.LogInfo(j.GetSessionKey(), "Set the root directory to \"" + aa.GetOwner() + "\".");
      this.LogInfo(j.GetSessionKey(), "User " + aa.GetName() + " logged on from IP address " + j.Vr() + ".");
    }
    else {
      j.q((FileEntry)null);
    }
    
    return accepted[0];
  }

  protected internal override ChannelBase CreateConnection(Socket j, string z) {
    // Each new connection gets the current throttle level, line ending, peer address and port from
    // the socket, timeouts, buffer sizes, allowed clients, options and the SSL reuse flag.
    ResponseSink2 connection = new ResponseSink2(this, j, syncRoot, z);
    connection.rc(this.GetThrottleLevel());
    connection.G = lineEnding;
    connection.w(DictionaryUtil.J(j));
    connection.p(DictionaryUtil.f(j));
    connection.eI(((ChannelBase)this).GetConnectionTimeout());
    connection.U(inBufferSize);
    connection.S(this.outBufferSize);
    connection.eL(((ChannelBase)this).IsPreservingState());
    connection.nV(this.GetAllowedClients());
    connection.J(z);
    connection.yS(base.options);
    connection.C(reuseSslSession);
    return connection;
  }

  protected internal override void OnAccepting(string j, int z, bool[] aa) {
    // The handler can write false into aa[0] to refuse the connection.
    RaiseAccessCheck(j, z, aa);
  }

  protected internal override void OnClosing(string j, int z, string aa) {
    ResponseSink2 connection = FindConnection(j);
    // Raises the disconnect event first, then sends the greeting only when z is 0 and
    // connection.k() is false.
    this.RaiseDisconnect(connection.GetSessionKey());
    if (z == 0) {
      if (!connection.k()) {
        if (welcomeMessage.Contains("\r") || welcomeMessage.Contains("\n"))
        {
          // Normalises CRLF and lone CR to LF and splits. Every line but the last gets "220-" and
          // the last gets "220 ", so "Hi\nThere" becomes "220-Hi\r\n220 There", which is sent with
          // code -1.
          string[] lines = StringUtil2.E(welcomeMessage.Replace("\r\n", "\n").Replace('\r', '\n'), "\n", false, true);
          string reply = "";
          for (int i = 0; i < lines.Length - 1; i++) {
            reply += "220-" + lines[i] + lineEnding;
          }

          reply += "220 " + lines[lines.Length - 1];

          connection.Y(-1, reply);
        }
        else {
          // A single-line greeting is sent with code 220.
          connection.Y(220, welcomeMessage);
        }
      }
    }    
  }

  protected internal override void OnDisconnected(string j, int z, string aa) {
    ResponseSink2 connection = FindConnection(j);
    // The text depends on whether a user entry is attached: the logged-off text uses the user's
    // name, the other only the IP address.
    this.LogInfo(connection.GetSessionKey(), ((connection.T() == null) ? "TCP client disconnected. IP address " : ("User " + connection.T().GetName() + " logged off. IP address ")) + connection.Vr() + ".");
    RaiseCloseSession(connection.GetSessionKey());
  }

  protected internal override string ConfigureParameter(SettingRequest j) {
    // Each branch matches one name with j.a. When j.S() holds, the value is returned as text;
    // otherwise it is set from j.J(), j.T() or j.b().
    if (j.a("DefaultDIInBufferSize")) {
      if (j.S()) {
        return "" + inBufferSize;
      }
      else {
        inBufferSize = j.J();
      }
    }
    else if (j.a("DefaultDIOutBufferSize")) {
      if (j.S()) {
        return "" + outBufferSize;
      }
      else {
        outBufferSize = j.J();
      }
    }
    else if (j.a("DefaultRemoteRootDir")) {
      if (j.S()) {
        return GetRemoteRootDir();
      }
      else {
        defaultRemoteRootDir = j.T();
      }
    }
    else if (j.a("RemoteRootDir")) {
      // Acts on one connection named by j.Y(). If that connection or its user entry is missing,
      // nothing happens and "" is returned.
      string connectionId = j.Y();
      ResponseSink2 connection = FindConnection(connectionId);
      if (connection != null && connection.T() != null) {
        if (j.S()) {
          return connection.T().GetLinkTarget();
        }
        else {
          connection.T().SetLinkTarget(j.T());
        }
      }
    }
    else if (j.a("AllowActiveMode")) {
      if (j.S()) {
        if (!GetAllowActiveMode())
          return "False";
        else
          return "True";
      }
      else {
        SetAllowActiveMode(j.b());
      }
    }
    else if (j.a("AllowOverwrite")) {
      if (j.S()) {
        if (!AcceptLoop())
          return "False";
        else
          return "True";
      }
      else {
        SetAllowOverwrite(j.b());
      }
    }
    else if (j.a("AllowCompression")) {
      if (j.S()) {
        if (!IsListening())
          return "False";
        else
          return "True";
      }
      else {
        SetAllowCompression(j.b());
      }
    }
    else if (j.a("WelcomeMessage")) {
      if (j.S()) {
        return GetWelcomeMessage();
      }
      else {
        SetWelcomeMessage(j.T());
      }
    }
    else if (j.a("ConnectionBacklog")) {
      if (j.S()) {
        return "" + GetBacklog();
      }
      else {
        ((TcpListenerBase)this).SetBacklog(j.J());
      }
    }
    else if (j.a("DefaultConnectionTimeout")) {
      if (j.S()) {
        return "" + ((ChannelBase)this).IsPreservingState();
      }
      else {
        this.eL(j.J());
      }
    }
    else if (j.a("IncludeFiletimeAge")) {
      if (j.S()) {
        return "" + GetBoundPort();
      }
      else {
        SetFiletimeAge(j.J());
      }
    }
    else if (j.a("DIPortRange") || j.a("PassiveModePortRange")) {
      if (j.S()) {
        return GetDIPortRange();
      }
      else {
        // DIPortRange and PassiveModePortRange set the same portRange.
        SetDIPortRange(j.T());
      }
    }
    else if (j.a("PassiveModeAddress")) {
      if (j.S()) {
        return GetBindExclusively();
      }
      else {
        IsAllowedClient(j.T());
      }
    }
    else if (j.a("RequireReusePISSLSessionInDI")) {
      if (j.S()) {
        // Returned as "True" or "False" by bool.ToString.
        return reuseSslSession.ToString();
      }
      else {
        reuseSslSession = j.b();
      }
    }
    else {
      // Names not handled here go to the base class and return its result.
      return base.ConfigureParameter(j);
    }
    // A handled set, or a RemoteRootDir with no matching connection, returns the empty string.
    return "";
  }
 
  private ResponseSink2 FindConnection(string j) {
    return (ResponseSink2) this.GetConnection(j);
  }

  public FileEntry IsHostName(string j) {
    // Linear search with case-sensitive String.Equals, where the first match wins. It returns the
    // stored entry itself, which Authenticate copies before changing it.
    for (int i = 0; i < users.Count; i++) {
      FileEntry user = (FileEntry) users[i];
      if (user.GetName().Equals(j)) {
        return user;
      }
    }
    return null;
  }

  private void LogInfo(string j, string z) {
    // Only emits entries when uL() is at least 1.
    if (uL() >= 1) {
      this.RaiseLogEntry(j, 1, z, "Info");
    }
  }

  // Notifications delivered from the connections to the event sink
  protected internal override void OnLog(string j, int z, string aa) {
    // Every method from here on forwards to serverEvents, and arrays let handlers pass results
    // back.
    if (serverEvents != null) {
      serverEvents.ye(j, z, aa);
    }
  }

  public void RaiseLogEntry(string j, int z, string aa, string b) {
    if (serverEvents != null) {
      serverEvents.NB(j, z, aa, b);
    }
  }

  public void RaiseReply(string j, int z, string aa) {
    if (serverEvents != null) {
      serverEvents.yu(j, z, aa);
    }
  }

  public void RaiseListing(string j, string z, string aa, string[] b) {
    if (serverEvents != null) {
      serverEvents.NK(j, z, aa, b);
    }
  }

  public void RaiseDirectoryEntry(string j, string z, string aa, bool b, int[] o, string[] m) {
    if (serverEvents != null) {
      serverEvents.L(j, z, aa, b, o, m);
    }
  }

  public void RaiseFileInfo(string j, string z, bool aa, int[] b, string[] o) {
    if (serverEvents != null) {
      serverEvents.Xt(j, z, aa, b, o);
    }
  }

  public void RaiseTransfer(string j, string z, string aa, bool b, string[] o, string[] m, int[] u, string[] k) {
    if (serverEvents != null) {
      serverEvents.O(j, z, aa, b, o, m, u, k);
    }
  }

  public void RaiseFileAccess(string j, string z, bool aa, int[] b, string[] o) {
    if (serverEvents != null) {
      serverEvents.XB(j, z, aa, b, o);
    }
  }

  public void RaiseFolderAccess(string j, string z, bool aa, int[] b, string[] o) {
    if (serverEvents != null) {
      serverEvents.XK(j, z, aa, b, o);
    }
  }

  public void RaiseFileSize(string j, string z, long aa, bool b, string[] o, int[] m, string[] u) {
    if (serverEvents != null) {
      serverEvents.v(j, z, aa, b, o, m, u);
    }
  }

  public void RaiseFileCopy(string j, string z, bool aa, string[] b, int[] o, string[] m) {
    if (serverEvents != null) {
      serverEvents.s(j, z, aa, b, o, m);
    }
  }

  public void RaiseFileMove(string j, string z, bool aa, string[] b, int[] o, string[] m) {
    if (serverEvents != null) {
      serverEvents.j(j, z, aa, b, o, m);
    }
  }

  public void RaiseFileDelete(string j, string z, string aa, bool b, int[] o, string[] m) {
    if (serverEvents != null) {
      serverEvents.G(j, z, aa, b, o, m);
    }
  }

  public void RaiseFileUpload(string j, string z, long aa, bool b, bool o, bool m, string[] u, int[] k, string[] l) {
    if (serverEvents != null) {
      serverEvents.X(j, z, aa, b, o, m, u, k, l);
    }
  }

  /// <summary>
  /// Authenticate calls this with one-element arrays for the accepted flag and the two directories,
  /// which the handler may overwrite.
  /// </summary>
  public void RaiseFileDownload(string j, string z, int aa, string b, string o, string[] m, string[] u, bool[] k) {
    if (serverEvents != null) {
      serverEvents.X(j, z, aa, b, o, m, u, k);
    }
  }

  public void RaiseDisconnect(string j) {
    if (serverEvents != null) {
      serverEvents.cy(j);
    }
  }

  public void RaiseCloseSession(string j) {
    if (serverEvents != null) {
      serverEvents.ct(j);
    }
  }

  public void RaiseAccessCheck(string j, int z, bool[] aa) {
    if (serverEvents != null) {
      serverEvents.yW(j, z, aa);
    }
  }

  public void RaiseCommandReceived(string j, string z, int aa) {
    if (serverEvents != null) {
      serverEvents.yc(j, z, aa);
    }
  }

  public void RaiseDataReceived(string j, string z, int aa, long b, byte[] o) {
    if (serverEvents != null) {
      serverEvents.XQ(j, z, aa, b, o);
    }
  }

  public void RaiseResponse(string j, string z, int aa, int b, string o) {
    if (serverEvents != null) {
      serverEvents.XH(j, z, aa, b, o);
    }
  }

  public void ClearSessions(string[] j) {
  }
}

}
