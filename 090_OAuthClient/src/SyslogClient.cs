/*
 * Parses received syslog packets, as RFC 5424 when a version 1 header is detected and otherwise
 * against a BSD-style pattern, and keeps outgoing header fields and structured-data elements set
 * through GetOrSetProperty. Every packet, well-formed or not, leads to one RaiseMessage call,
 * which names the facility and severity and forwards the message to the owner when the owner is a
 * syA. Received fields are filled during parsing and cleared right after the message is raised, so
 * they are readable only inside that callback. When useTcp is set, activity, TLS, blocking,
 * timeouts and unmatched settings go to tcpTransport instead of the base class.
 */
namespace OAuthClient
{
 /// <summary>This class sends and receives syslog messages and parses received messages in the RFC 5424 and BSD formats.</summary>
 internal sealed class SyslogClient : ConnectionBase2
 {
 private bool useLocalTime;
 private int tcpMessageDelimiter;
 /// <summary>
 /// Set only when the owner is a syA; while it is null, RaiseMessage drops every message.
 /// </summary>
 private syA messageSink;
 /// <summary>
 /// Holds 0 or 1. ParseMessage overwrites it with each received packet's format, replacing any
 /// value set through Version.
 /// </summary>
 private int version;
 /// <summary>
 /// Current element for the SDElement and SDParam settings; each of those settings checks it
 /// against sdElements.Count before use.
 /// </summary>
 private int sdElementIndex;
 private string appName;
 private string procId;
 private string msgId;
 private string structData;
 /// <summary>
 /// Same role as sdElementIndex, for the received element list.
 /// </summary>
 private int receivedSdElementIndex;
 private string receivedAppName;
 private string receivedProcId;
 private string receivedMsgId;
 private string receivedStructData;
 /// <summary>
 /// Selects tcpTransport over the base for activity, TLS, blocking, timeouts and unmatched
 /// settings.
 /// </summary>
 private bool useTcp;
 private hvv tcpTransport;
 private bool useHostname = true;
 private System.Collections.Generic.List<hry> sdElements = new System.Collections.Generic.List<hry>();
 private System.Collections.Generic.List<hry> receivedSdElements = new System.Collections.Generic.List<hry>();

 public SyslogClient(object owner, object context) : base(owner, context)
 {
 if (owner is syA)
 messageSink = (syA) owner;
 // Initialize runs from both the constructor and Reset, so both start from the same defaults.
 Initialize();
 }

 public override void SetTransportBlocking(bool blocking)
 {
 // In TCP mode the blocking flag goes to both tcpTransport and the base; SetUseTls and IsActive go
 // to tcpTransport alone.
 if (useTcp)
 tcpTransport.j(blocking);
 base.SetTransportBlocking(blocking);
 }

 /// <summary>Resets the component to its default settings.</summary>
 public override void Reset()
 {
 Initialize();
 }

 /// <summary>
 /// Restores the flags and clears both the outgoing and the received fields. The base settings are
 /// applied inside a try, and a CryptoException from them is swallowed so construction still
 /// succeeds.
 /// </summary>
 private void Initialize()
 {
 useHostname = true;
 useLocalTime = false;
 version = 0;
 ClearOutgoing();
 ClearReceived();
 try
 {
 TR(0);
 Z(514);
 xC(514);
 xw("255.255.255.255");
 }
 catch (CryptoException)
 {
 }
 }

 /// <summary>Returns whether the component is currently active.</summary>
 public override bool IsActive()
 {
 // The TLS certificate setters below call this, so in TCP mode their active check depends on
 // tcpTransport.
 if (!useTcp)
 {
 return base.IsActive();
 }
 return tcpTransport.F();
 }

 /// <summary>Sets whether TLS is used.</summary>
 public override void SetUseTls(bool useTls)
 {
 if (useTcp)
 {
 tcpTransport.H(useTls);
 return;
 }
 base.SetUseTls(useTls);
 }

 /// <summary>Sets the receive timeout.</summary>
 internal override void SetReceiveTimeout(int timeout)
 {
 if (useTcp)
 {
 // In TCP mode the timeout reaches both the base and tcpTransport; otherwise only the base gets
 // it.
 base.SetReceiveTimeout(timeout);
 tcpTransport.E(timeout);
 return;
 }
 base.SetReceiveTimeout(timeout);
 }

 /// <summary>
 /// Each setting name is tested in turn. When P() is true the current value is returned as text;
 /// otherwise the new value is parsed with l(), E() or H(), stored, and the method returns "".
 /// Unmatched names go to the base, or to tcpTransport in TCP mode, except UseIPv6, which is
 /// written to both.
 /// </summary>
 protected internal override string GetOrSetProperty(SettingReader setting)
 {
 if (setting.a("UseHostname"))
 {
 if (setting.P())
 return useHostname + "";
 useHostname = setting.l();
 }
 else if (setting.a("UseLocalTime"))
 {
 if (setting.P())
 return useLocalTime + "";
 useLocalTime = setting.l();
 }
 else if (setting.a("Version"))
 {
 if (setting.P())
 return version + "";
 version = setting.E();
 }
 else if (setting.a("AppName"))
 {
 if (setting.P())
 return appName;
 appName = setting.H();
 }
 else if (setting.a("ProcId"))
 {
 if (setting.P())
 return procId;
 procId = setting.H();
 }
 else if (setting.a(""))
 {
 if (setting.P())
 return msgId;
 msgId = setting.H();
 }
 else if (setting.a("StructData"))
 {
 if (setting.P())
 return structData;
 structData = setting.H();
 }
 else if (setting.a("SDElementCount"))
 {
 if (setting.P())
 return sdElements.Count + "";
 // Growing appends empty elements and shrinking drops trailing ones; sdElementIndex is not
 // adjusted, which is why the per-element settings re-check it.
 ResizeElements(sdElements, setting.E());
 }
 else if (setting.a("SDElementIndex"))
 {
 if (setting.P())
 return sdElementIndex + "";
 // An out-of-range index is reset to 0 before the error is thrown, so a failed assignment points
 // back at the first element.
 sdElementIndex = setting.E();
 if (sdElementIndex >= sdElements.Count)
 {
 sdElementIndex = 0;
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 }
 else if (setting.a("SDElementId"))
 {
 if (sdElementIndex >= sdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 if (setting.P())
 return sdElements[sdElementIndex].F();
 sdElements[sdElementIndex].l(setting.H());
 }
 else if (setting.a("SDParamCount"))
 {
 if (sdElementIndex >= sdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 if (setting.P())
 return sdElements[sdElementIndex].D() + "";
 sdElements[sdElementIndex].M(setting.E());
 }
 else if (setting.a("SDParamName"))
 {
 if (sdElementIndex >= sdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 hry element = sdElements[sdElementIndex];
 // The parameter index comes from the setting itself through r(), not from a stored field.
 int paramIndex = setting.r();
 if (paramIndex >= element.D())
 {
 throw new CryptoException(202, "Invalid Index (SDParamIndex).");
 }
 if (setting.P())
 return element.t(paramIndex);
 sdElements[sdElementIndex].q(setting.H(), paramIndex);
 }
 else if (setting.a("SDParamValue"))
 {
 if (sdElementIndex >= sdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 hry element = sdElements[sdElementIndex];
 int paramIndex = setting.r();
 if (paramIndex >= element.D())
 {
 throw new CryptoException(202, "Invalid Index (SDParamIndex).");
 }
 if (setting.P())
 return element.W(paramIndex);
 sdElements[sdElementIndex].Y(setting.H(), paramIndex);
 }
 else if (setting.a("ReceivedAppName"))
 {
 if (setting.P())
 return receivedAppName;
 // Received values can be written here, but the next ParseMessage overwrites them and then clears
 // them.
 receivedAppName = setting.H();
 }
 else if (setting.a("ReceivedProcId"))
 {
 if (setting.P())
 return receivedProcId;
 receivedProcId = setting.H();
 }
 else if (setting.a("ReceivedMsgId"))
 {
 if (setting.P())
 return receivedMsgId;
 receivedMsgId = setting.H();
 }
 else if (setting.a("ReceivedStructData"))
 {
 if (setting.P())
 return receivedStructData;
 receivedStructData = setting.H();
 }
 else if (setting.a("ReceivedSDElementCount"))
 {
 if (setting.P())
 return receivedSdElements.Count + "";
 ResizeElements(receivedSdElements, setting.E());
 }
 else if (setting.a("ReceivedSDElementIndex"))
 {
 if (setting.P())
 return receivedSdElementIndex + "";
 receivedSdElementIndex = setting.E();
 if (receivedSdElementIndex >= receivedSdElements.Count)
 {
 receivedSdElementIndex = 0;
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 }
 else if (setting.a("ReceivedSDElementId"))
 {
 if (receivedSdElementIndex >= receivedSdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 if (setting.P())
 return receivedSdElements[receivedSdElementIndex].F();
 receivedSdElements[receivedSdElementIndex].l(setting.H());
 }
 else if (setting.a("ReceivedSDParamCount"))
 {
 if (receivedSdElementIndex >= receivedSdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 if (setting.P())
 return receivedSdElements[receivedSdElementIndex].D() + "";
 receivedSdElements[receivedSdElementIndex].M(setting.E());
 }
 else if (setting.a("ReceivedSDParamName"))
 {
 if (receivedSdElementIndex >= receivedSdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 hry element = receivedSdElements[receivedSdElementIndex];
 int paramIndex = setting.r();
 if (paramIndex >= element.D())
 {
 throw new CryptoException(202, "Invalid Index (SDParamIndex).");
 }
 if (setting.P())
 return element.t(paramIndex);
 receivedSdElements[receivedSdElementIndex].q(setting.H(), paramIndex);
 }
 else if (setting.a("ReceivedSDParamValue"))
 {
 if (receivedSdElementIndex >= receivedSdElements.Count)
 {
 throw new CryptoException(202, "Invalid Index (SDElementIndex).");
 }
 hry element = receivedSdElements[receivedSdElementIndex];
 int paramIndex = setting.r();
 if (paramIndex >= element.D())
 {
 throw new CryptoException(202, "Invalid Index (SDParamIndex).");
 }
 if (setting.P())
 return element.W(paramIndex);
 receivedSdElements[receivedSdElementIndex].Y(setting.H(), paramIndex);
 }
 else if (setting.a("TCPMessageDelimiter"))
 {
 if (setting.P())
 return tcpMessageDelimiter + "";
 tcpMessageDelimiter = setting.E();
 }
 else
 {
 if (setting.a("UseIPv6"))
 {
 if (setting.P())
 return base.GetOrSetProperty(setting);
 tcpTransport.o(setting);
 return base.GetOrSetProperty(setting);
 }
 if (!useTcp)
 return base.GetOrSetProperty(setting);
 return tcpTransport.o(setting);
 }
 return "";
 }

 /// <summary>
 /// "-" is the nil timestamp and counts as valid. Any other value must parse with one of the listed
 /// formats through DateFormatter.S, and a CryptoException from that call means invalid. For
 /// example, 2003-10-11T22:14:15.003Z matches the form with three fraction digits.
 /// </summary>
 private bool IsValidTimestamp(string timestamp)
 {
 if ("-".Equals(timestamp))
 return true;

 string[] formats = new string[]{"yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ss.ffffffZ", "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:ss zzz"};
 try
 {
 DateFormatter.S(timestamp, formats, false);
 return true;
 }
 catch (CryptoException)
 {
 }
 return false;
 }

 private void ClearOutgoing()
 {
 appName = "";
 procId = "";
 msgId = "";
 structData = "";
 sdElements.Clear();
 sdElementIndex = 0;
 }

 private void ClearReceived()
 {
 receivedAppName = "";
 receivedProcId = "";
 receivedMsgId = "";
 receivedStructData = "";
 receivedSdElements.Clear();
 receivedSdElementIndex = 0;
 }

 /// <summary>
 /// Splits on ']' and builds one element from each piece longer than one character, dropping the
 /// piece's first character. For "[a][b]" the pieces are "[a", "[b" and "", which give elements
 /// from "a" and "b".
 /// </summary>
 private void ParseReceivedStructData()
 {
 string[] parts = receivedStructData.Split(new char[] { ']' });
 for (int index = 0; index < parts.Length; index++)
 {
 if (parts[index].Length > 1)
 {
 hry element = new hry();
 element.P(StringUtil.hi(parts[index], 1));
 receivedSdElements.Add(element);
 }
 }
 }

 /// <summary>
 /// Appends new empty elements to grow the list and removes from the end to shrink it. A count
 /// equal to the current size leaves the contents unchanged.
 /// </summary>
 private void ResizeElements(System.Collections.Generic.List<hry> list, int count)
 {
 int current = list.Count;
 if (count >= current)
 {
 list.Capacity = count;
 for (int index = current; index < count; index++)
 {
 list.Add(new hry());
 }
 return;
 }
 list.RemoveRange(count, current - count);
 }

 /// <summary>Parses a received syslog message in the RFC 5424 or BSD format and raises it together with the address it came from.</summary>
 public override void ParseMessage(byte[] data, string remoteAddress, int remotePort)
 {
 // The packet is decoded with the encoding name from j.W(). A '>' followed by '1' at offsets 2-3,
 // 3-4 or 4-5 selects version 1, which fits a one- to three-digit priority; "<34>1 ..." has them
 // at offsets 3-4. Packets of five bytes or fewer, and any other start, take the BSD path.
 string text = StringUtil.hN(data, ((ConfigBase)this).j.W());

 if (data.Length > 5)
 {
 if ((data[2] == '>' && data[3] == '1') || (data[3] == '>' && data[4] == '1') || (data[4] == '>' && data[5] == '1'))
 {
 version = 1;
 }
 else
 {
 version = 0;
 }
 }
 else
 {
 version = 0;
 }
 if (version == 1)
 {
 // The split is capped at seven parts so the last part keeps the structured data and message with
 // their spaces; fewer than seven parts rejects the packet.
 string[] parts = text.Split(new char[] {' '}, 7);
 if (parts.Length < 7)
 {
 RaiseMessage(0, 0, "", "", "", false, data, remoteAddress, remotePort);
 }
 else
 {
 int priority = 0;
 bool valid = false;
 string header = parts[0];
 // A priority is taken only when the header starts with '<' and ends with ">1"; otherwise the
 // priority stays 0 and the message is reported as invalid.
 if (header[0] == '<' && header.EndsWith(">1", System.StringComparison.Ordinal))
 {
 priority = ((ConfigBase)this).E(StringUtil.hi(header, 1));
 valid = true;
 }
 // Facility is priority / 8 and severity is priority % 8; priority 34 gives facility 4 and
 // severity 2.
 int facility = (priority >> 3) & 31;
 int severity = priority & 7;
 string timestamp = parts[1];
 string hostname = parts[2].Equals("-") ? "" : parts[2];
 receivedAppName = parts[3].Equals("-") ? "" : parts[3];
 receivedProcId = parts[4].Equals("-") ? "" : parts[4];
 receivedMsgId = parts[5].Equals("-") ? "" : parts[5];

 string message = "";
 // A nil structured-data field must be followed by message text, so a final part of exactly "- "
 // is invalid.
 if (parts[6].StartsWith("- ", System.StringComparison.Ordinal))
 {
 receivedStructData = "";
 if (parts[6].Length < 3)
 {
 valid = false;
 }
 else
 {
 message = StringUtil.hi(parts[6], 2);
 }
 }
 else
 {
 // Structured data runs up to the first "] ". For "[a] hi", end is 2, the structured data is "[a]"
 // and the message is "hi". Without "] ", the whole part counts as structured data with no message
 // only if it ends in ']'; anything else is invalid.
 int end = parts[6].IndexOf("] ", System.StringComparison.Ordinal);
 if (end <= 0)
 {
 if (parts[6].EndsWith("]", System.StringComparison.Ordinal))
 {
 receivedStructData = parts[6];
 ParseReceivedStructData();
 }
 else
 {
 receivedStructData = "";
 valid = false;
 }
 }
 else
 {
 receivedStructData = StringUtil.c(parts[6], 0, end + 1);
 ParseReceivedStructData();
 if (parts[6].Length > 2)
 {
 message = StringUtil.hi(parts[6], end + 2);
 }
 }
 }
 // The timestamp is checked last, so a bad timestamp voids a message whose other fields parsed,
 // and the raised values fall back to zeros and empty strings.
 if (valid && IsValidTimestamp(parts[1]))
 {
 RaiseMessage(facility, severity, timestamp, hostname, message, true, data, remoteAddress, remotePort);
 }
 else
 {
 RaiseMessage(0, 0, "", "", "", false, data, remoteAddress, remotePort);
 }
 }
 }
 else
 {
 RegexMatch match = bsdPattern.E(text);
 // Optional groups that did not match come back as null and are replaced by empty strings below.
 if (match.c())
 {
 int pri = int.Parse(match.u(1));
 // The & 31 mask keeps facility between 0 and 31; priority 200 gives facility 25, past the 24
 // names, which RaiseMessage then reports as unknown.
 int bsdFacility = (pri >> 3) & 31;
 int bsdSeverity = pri & 7;
 string bsdTimestamp = match.u(2);
 bool conforming = !match.k(3) && match.k(4) && match.k(5);
 string bsdHost = match.u(6);
 string bsdMessage = match.u(7);
 if (bsdTimestamp == null)
 {
 bsdTimestamp = "";
 }
 if (bsdHost == null)
 {
 bsdHost = "";
 }
 if (bsdMessage == null)
 {
 bsdMessage = "";
 }
 RaiseMessage(bsdFacility, bsdSeverity, bsdTimestamp, bsdHost, bsdMessage, conforming, data, remoteAddress, remotePort);
 }
 else
 {
 RaiseMessage(0, 0, "", "", "", false, data, remoteAddress, remotePort);
 }
 }
 // Runs after the message has been raised, so received fields never carry over to the next packet.
 ClearReceived();
 }

 /// <summary>Delivers a parsed syslog message with its facility and severity names and the address it came from.</summary>
 public void RaiseMessage(int facility, int severity, string timestamp, string hostname, string message, bool conforming, byte[] packet, string remoteAddress, int remotePort)
 {
 // Codes outside the name tables get placeholder names instead of failing the array lookup.
 if (messageSink != null)
 {
 string facilityName = "<unknown facility>";
 if (facility > -1 && facility < facilityNames.Length)
 {
 facilityName = facilityNames[facility];
 }
 string severityName = "<unknown severity>";
 if (severity > -1 && severity < severityNames.Length)
 {
 severityName = severityNames[severity];
 }
 messageSink.b(facility, facilityName, severity, severityName, timestamp, hostname, message, conforming, packet, remoteAddress, remotePort);
 }
 }

 /// <summary>Sets the server certificate to accept when using TLS.</summary>
 public void SetAcceptServerCertificate(IProgressHandler certificate)
 {
 // Both TLS setters refuse changes while active and need tcpTransport to exist first, so they fail
 // with code 702 outside TCP mode.
 if (IsActive())
 throw new CryptoException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
 if (tcpTransport == null)
 throw new CryptoException(702, "Please set UseTCP to true before using the feature.");
 tcpTransport.a(certificate);
 }

 /// <summary>Sets a value indicating whether the server authenticates clients when using TLS.</summary>
 public void SetAuthenticateClients(bool authenticate)
 {
 if (IsActive())
 throw new CryptoException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
 if (tcpTransport == null)
 throw new CryptoException(702, "Please set UseTCP to true before using the feature.");
 tcpTransport.k(authenticate);
 }

 /// <summary>
 /// Only the priority and the space-separated tail are required; the timestamp group, and the host
 /// group inside the tail, may be absent from a match.
 /// </summary>
 private static RegexPattern bsdPattern = new RegexPattern("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)", 5);
 /// <summary>
 /// Indexed by facility code; the 24 names cover codes 0 to 23, and higher codes allowed by the
 /// 5-bit mask fall back to the unknown name.
 /// </summary>
 private static string[] facilityNames = new string[] { "Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal", "Line Printer Subsystem", "Network News Subsystem", "UUCP Subsystem", "Clock Daemon", "Security/Authorization", "FTP", "NTP Subsystem", "Log Audit", "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1", "Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7" };
 /// <summary>
 /// Eight names, one for each value of the 3-bit severity, so the severity lookup never misses for
 /// parsed messages.
 /// </summary>
 private static string[] severityNames = new string[] { "Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition", "Error Condition", "Warning Condition", "Notice: Normal But Significant Condition", "Informational Message", "Debug-level Messages" };
 }
}
