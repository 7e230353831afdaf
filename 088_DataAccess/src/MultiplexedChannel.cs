namespace DataAccess {
internal sealed partial class MultiplexedChannel : ChannelSession, IChannelContext {
public bool IsClosed() {return O;}
public string NextChannelId() {gym++;return GetHashCode()+"."+gym;}
public override void ResetChannels() {
base.ResetChannels();
J.OnStart();
c.OnStart();
x.OnStart();
gyn.OnStart();
}
protected internal override string HandleRequest(SettingRequest request) {
if (request.a("ShellPrompt")) {
if (request.S()) return StringUtil2.xh(J.GetRequiredLength());
J.SetCompletionPattern(StringUtil2.xu(request.T()));
} else
if (request.a("ShellPromptExpression")) {
if (request.S()) return J.GetCompletionRegex();
J.SetCompletionRegex(request.T());
} else
if (request.a("UseTerminal")) {
if (request.S()) {
if (gyl==0) return J.GetExitCode().ToString()??"";
else if (gyl==1) return c.GetExitCode().ToString()??"";
}
if (gyl==0) J.SetWantPty(request.b());
if (gyl==1) c.SetWantPty(request.b());
} else
if (request.a("TerminalType")) {
if (request.S()) {
if (gyl==0) return J.GetBufferedCount();
else if (gyl==1) return c.GetBufferedCount();
}
if (gyl==0) J.SetTerminalType(request.p());
if (gyl==1) c.SetTerminalType(request.p());
} else
if (request.a("ExtraUserPrompt")) {
if (request.S()) return StringUtil2.xh(J.GetDelimiter());
J.SetPatternOne(StringUtil2.xu(request.T()));
} else
if (request.a("ExtraUser")) {
if (request.S()) return StringUtil2.xh(J.GetResponseOne());
J.SetResponseOne(StringUtil2.xu(request.T()));
} else
if (request.a("ExtraPasswordPrompt")) {
if (request.S()) return StringUtil2.xh(J.GetTerminalHeight());
J.SetPatternTwo(StringUtil2.xu(request.T()));
} else
if (request.a("ExtraPassword")) {
if (request.S()) return StringUtil2.xh(J.GetResponseTwo());
J.ProcessDelimited(StringUtil2.xu(request.T()));
} else
if (request.a("UpdateTerminalSize") && request.S()) {
if (J.GetExitCode()) {
if (!J.GetChannelName()) J.Open(this);
Y(J, J.GetReadThreshold(), ((SessionChannel) J).GetTerminalHeight(), J.GetPtyFlag());
}
} else
if (request.a("StripANSI")) {
if (request.S()) {
if (J.GetBufferedBytes()==null) return "False";
return "True";
}
if (request.b()) J.SetDataTransformer(new EscapeSequenceFilter());
else J.SetDataTransformer(null);
} else
if (request.a("CommandEOL")) {
SessionChannel channel = gyl!=0 ? (SessionChannel) c : J;
if (request.S()) return channel.GetLineTerminator();
channel.SetLineTerminator(request.T());
} else
if (request.a("TerminalModes")) {
if (request.S()) {
PacketBuffer3 modes = new PacketBuffer3(J.GetTerminalModes());
byte opcode = 0;
TextBuffer2 text = new TextBuffer2();
while ((opcode=modes.ReadByte())!=0) {
if (text.a()>0) text.Py(",");
text.Py(opcode+"="+modes.ReadInt32());
}
return text.S();
}
else {
string[] pairs = StringUtil2.M(request.T(), ",", true);
PacketBuffer3 encoded = new PacketBuffer3();
for (int i=0;i<pairs.Length;i++) {
string[] pair = StringUtil2.M(pairs[i], "=", true);
byte opcode = byte.Parse(pair[0]);
if (opcode==0) break;
encoded.WriteByte(opcode);
encoded.WriteInt32(System.Int32.Parse(pair[1]));
}
encoded.WriteInt8(0);
J.SetTerminalModes(encoded.ToArray());
}
} else
if (request.a("EncodedTerminalModes")) {
if (request.S()) {
if (gyl==0) return StringUtil2.xh(J.GetTerminalModes());
else if (gyl==1) return StringUtil2.xh(c.GetTerminalModes());
}
if (gyl==0) J.SetTerminalModes(StringUtil2.xu(request.T()));
if (gyl==1) c.SetTerminalModes(StringUtil2.xu(request.T()));
} else
if (request.a("TerminalWidth")) {
if (request.S()) {
if (gyl==0) return J.GetReadThreshold()+"";
else if (gyl==1) return ((SessionChannel) c).GetReadThreshold()+"";
}
if (gyl==0) J.SetTerminalWidth(request.J());
if (gyl==1) c.SetTerminalWidth(request.J());
} else
if (request.a("TerminalHeight")) {
if (request.S()) {
if (gyl==0) return ((SessionChannel) J).GetTerminalHeight()+"";
else if (gyl==1) return c.GetTerminalHeight()+"";
}
if (gyl==0) J.DecreaseRemoteWindow(request.J());
if (gyl==1) c.DecreaseRemoteWindow(request.J());
} else
if (request.a("TerminalUsePixel")) {
if (request.S()) {
if (gyl==0) return J.GetPtyFlag().ToString()??"";
else if (gyl==1) return c.GetPtyFlag().ToString()??"";
}
if (gyl==0) J.SetPtyFlag(request.b());
if (gyl==1) c.SetPtyFlag(request.b());
} else
if (request.a("StdInFile") && !request.S()) {
SessionChannel channel = gyl!=0 ? (SessionChannel) c : J;
channel.SetStdInFilePath(request.T());
} else
if (request.a("CommandHasExited") && request.S()) return c.HasBufferedData().ToString()??"";
else
if (request.a("CloseStdIn")) {
try { c.GetReadThreshold();} finally { us(); }
}
else
if (request.a("RecursiveMode")) {
if (request.S()) return x.GetReadThreshold().ToString()??"";
x.SetRecursive(request.b());
} else
if (request.a("DirectoryPermissions")) {
if (request.S()) return x.IsActive2();
x.SetDirectoryMode(request.T());
} else
if (request.a("IgnoreWarning")) {
if (request.S()) return x.GetDelimiter().ToString()??"";
x.SetContinueOnError(request.b());
}
else
if (request.a("ServerResponseWindow")) {
if (request.S()) return x.GetBufferedCount()+"";
x.SetPacketWindow(request.J());
}
else
if (request.a("LastModifiedTime") && request.S()) return x.GetBufferedBytes();
else
if (request.a("LastAccessedTime") && request.S()) return x.GetPendingWindow();
else
if (request.a("PreserveFileTime")) {
if (request.S()) {
if (gyl==2) return x.IsPreserveTimes().ToString()??"";
else if (gyl==3) return gyn.GetBufferedCount().ToString()??"";
}
if (gyl==2) x.SetPreserveTimes(request.b());
if (gyl==3) gyn.SetPreserveTimes(request.b());
}
else
if (request.a("FileTimeFormat")) {
if (request.S()) return gyn.GetRemotePacketSize();
gyn.SetTimeFormat(request.p());
} else
if (request.a("TransferMode")) {
if (request.S()) return gyn.GetFilePermissions()+"";
gyn.SetPendingWindow(request.J());
} else
if (request.a("DisableRealPath")) {
if (request.S()) return (!gyn.HasBufferedData()).ToString()??"";
gyn.SetNormalizePaths(!request.b());
} else
if (request.a("MaxFileData")) {
if (request.S()) return gyn.GetBufferSize()+"";
gyn.Consume(request.J());
} else
if (request.a("ProtocolVersion")) {
if (request.S()) return gyn.RemoveFromSession()+"";
gyn.SetMaxProtocolVersion(request.J());
} else
if (request.a("IgnoreFileMaskCasing")) {
if (request.S()) return gyn.GetChannelType().ToString()??"";
gyn.SetCaseInsensitiveMatch(request.b());
} else
if (request.a("TransferredDataLimit")) {
if (request.S()) return gyn.GetMaxTransferBytes()+"";
gyn.SetMaxTransferBytes(request.R());
} else
if (request.a("ResetRemotePath")) {
if (request.S()) return gyn.GetCurrentDirectory();
gyn.SetCurrentDirectory(request.T());
} else
if (request.a("LocalEOL")) {
if (request.S()) return gyn.GetPrefixString()??"";
gyn.SetPrefix(request.p());
} else
if (request.a("ServerEOL")) {
if (request.S()) return gyn.GetTerminatorString()??"";
gyn.SetTerminator(request.p());
} else
if (request.a("RealTimeUpload")) {
if (request.S()) return gyn.GetIncludeHidden().ToString()??"";
gyn.SetActive(request.b());
} else
if (request.a("RealTimeUploadAgeLimit")) {
if (request.S()) return gyn.IsActive()+"";
gyn.SetStallRetries(request.J());
} else
if (request.a("IgnoreEntries")) {
if (request.S()) return StringUtil2.GT(q,",");
q = StringUtil2.E(request.T(), ",", true, false);
} else
if (request.a("NegotiatedProtocolVersion") && request.S()) return gyn.IsEofSent()+"";
else
if (request.a("AllowBackslashInName")) {
if (request.S()) return gyn.GetPendingWindow().ToString()??"";
gyn.SetWindowsPaths(request.b());
}
else
if (request.a("ReadLink") && !request.S()) return gyn.ReadLink(request.T(), false);
else
if (request.a("MaxOutstandingPackets")) {
if (request.S()) return gyn.GetMaxOutstanding()+"";
gyn.SetMaxOutstanding(request.J());
}
else
if (request.a("FileMaskDelimiter")) {
if (request.S()) return gyn.GetFilterPattern();
gyn.SetFilterPattern(request.p());
}
else
if (request.a("GetSymLinkAttrs")) {
if (request.S()) return gyn.GetRequiredLength().ToString()??"";
else if (gyn.GetRequiredLength()!=request.b()) { gyn.SetFollowSymlinks(request.b()); gyn.ClearCachedAttributes(); }
} else
if (request.a("AttrAccessTime") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? FileHelpers.FormatTimestamp(gyn.GetCurrentEntryAttributes().grd,gyn.GetRemotePacketSize(),"MM/dd/yyyy HH:mm:ss") : ""; } else
if (request.a("AttrCreationTime") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? FileHelpers.FormatTimestamp(gyn.GetCurrentEntryAttributes().c,gyn.GetRemotePacketSize(),"MM/dd/yyyy HH:mm:ss") : ""; } else
if (request.a("AttrFileType") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? gyn.GetCurrentEntryAttributes().i+"" : "-1"; } else
if (request.a("AttrGroupId") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? gyn.GetCurrentEntryAttributes().grb : ""; } else
if (request.a("AttrLinkCount") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? gyn.GetCurrentEntryAttributes().E+"" : "-1"; } else
if (request.a("AttrOwnerId") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? gyn.GetCurrentEntryAttributes().gra : ""; } else
if (request.a("AttrPermission") && request.S()) { return gyn.GetCurrentEntryAttributes()!=null ? gyn.GetCurrentEntryAttributes().grc+"" : "-1"; } else
if (request.a("SftpServerExec")) {
if (request.S()) return gyn.GetShellCommand();
gyn.SetShellCommand(request.p());
} else
if (request.a("Append") && request.S()) AppendFile();
else
if (request.a("CreateFile") && !request.S()) CreateFile(request.T());
else
if (request.a("DeleteFile") && !request.S()) DeleteFile(request.T());
else
if (request.a("Download") && request.S()) Download();
else
if (request.a("Execute") && !request.S()) Execute(request.T());
else
if (request.a("ListDirectory") && request.S()) ListDirectory();
else
if (request.a("MakeDirectory") && !request.S()) MakeDirectory(request.T());
else
if (request.a("RemoveDirectory") && !request.S()) RemoveDirectory(request.T());
else
if (request.a("RenameFile") && !request.S()) RenameFile(request.T());
else
if (request.a("UpdateFileAttributes") && request.S()) UpdateFileAttributes();
else
if (request.a("Upload") && request.S()) Upload();
else return base.HandleRequest(request);
return "";}
public void AppendFile() {RequireChannelType(3);RunOperation(30,null);}
public void CreateFile(string fileName) {RequireChannelType(3);if (fileName.Length==0) {string message = "You must set RemoteFile before attempting a download or upload.";throw new EdiException(1107, message);}RunOperation(10,fileName);}
public void DeleteFile(string fileName) {RequireChannelType(3);RunOperation(12,fileName);}
public void Download() {
RequireChannelType(2,3);
if (gyl==2) {
if (x.HasBufferedData()==null && StringUtil2.TQ(x.GetRemoteDirectory())) { ReportError(1101, "You must set LocalFile or DownloadStream before attempting to download."); return; }
if (StringUtil2.TQ(x.GetFileName()) && StringUtil2.TQ(x.WasDelimiterMatched())) { ReportError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload."); return; }
RunOperation(5,null);
}
else if (gyl==3) {
if (StringUtil2.TQ(gyn.GetBufferedBytes())) {string message = "You must set RemoteFile before attempting a download or upload.";throw new EdiException(1107, message);}RunOperation(26,null);
}
}
public void ListDirectory() {RequireChannelType(3);if (gyn.GetChannelName() && gyn.GetCurrentDirectory().Length==0) throw new EdiException(1106,"You must set RemotePath before attempting to list the directory.");RunOperation(24,null);}
public void MakeDirectory(string path) {RequireChannelType(3);RunOperation(20,path);}
public void RemoveDirectory(string path) {RequireChannelType(3);RunOperation(22,path);}
public void RenameFile(string newName) {RequireChannelType(3);RunOperation(14,newName);}
public void UpdateFileAttributes() {RequireChannelType(3);if (G==null) {string message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";throw new EdiException(1100, message);}RunOperation(18,null);}
public void Upload() {
RequireChannelType(2,3);
if (gyl==2) {
if (StringUtil2.TQ(x.GetFileName()) && StringUtil2.TQ(x.WasDelimiterMatched())) { ReportError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload."); return; }
if (x.GetRequiredLength()==null && StringUtil2.TQ(x.GetRemoteDirectory())) { ReportError(1101, "You must set LocalFile or DownloadStream before attempting to download."); return; }
RunOperation(7,null);
}
else if (gyl==3) {
if (StringUtil2.TQ(gyn.GetBufferedBytes())) {string message = "You must set RemoteFile before attempting a download or upload.";throw new EdiException(1107, message);}RunOperation(28,null);
}
}
public void Execute(string command) {
RequireChannelType(0,1);
if (StringUtil2.TQ(command)) return;
if (gyl==0) RunOperation(1,command);
if (gyl==1) RunOperation(3,command);
}
private string RunOperation(int operation, object argument) {
ShellChannel shell = null;
ExecChannel exec = null;
ScpTransferSession scp = null;
SftpChannel sftp = null;
string operationId = "";
SessionChannelBase tracked = null;
lock (syncRoot) {
if (operation!=9 && !Wd()) vB(true);
if (operation>=9 && operation<=31 && !gyn.GetChannelName() && Wd()) gyn.Open(this);
switch (operation) {
case 1:
shell = J;
shell.SetCommandLine((string) argument);
if (!shell.GetChannelName()) shell.Open(this);
shell.GetLineTerminator();
break;
case 2:
shell = (ShellChannel) OpenNewChannel(0);
shell.OnAttached(J);
shell.SetCommandLine((string) argument);
shell.SetActive2(true);
if (!shell.GetChannelName()) shell.Open(this);
operationId = shell.GetLineTerminator();
tracked = shell;
break;
case 3:
exec = c;
exec.SetCommandLine((string) argument);
if (!exec.GetChannelName()) exec.Open(this);
exec.GetLineTerminator();
break;
case 4:
exec = (ExecChannel) OpenNewChannel(1);
exec.OnAttached(c);
exec.SetCommandLine((string) argument);
exec.SetActive2(true);
if (!exec.GetChannelName()) exec.Open(this);
operationId = exec.GetLineTerminator();
tracked = exec;
break;
case 5:
scp = x;
scp.BuildCommandLine(true);
if (!scp.GetChannelName()) scp.Open(this);
scp.ReceiveFiles();
break;
case 6:
scp = (ScpTransferSession) OpenNewChannel(2);
scp.OnAttached(x);
scp.BuildCommandLine(true);
scp.SetActive2(true);
if (!scp.GetChannelName()) scp.Open(this);
operationId = scp.ReceiveFiles();
tracked = scp;
break;
case 7:
scp = x;
scp.BuildCommandLine(false);
if (!scp.GetChannelName()) scp.Open(this);
scp.SendFiles();
break;
case 8:
scp = (ScpTransferSession) OpenNewChannel(2);
scp.OnAttached(x);
scp.BuildCommandLine(false);
scp.SetActive2(true);
if (!scp.GetChannelName()) scp.Open(this);
operationId = scp.SendFiles();
tracked = scp;
break;
case 9:
sftp = gyn;
sftp.ChangeDirectory((string) argument);
gyo.Clear();
break;
case 10:
case 11:
sftp = gyn;
sftp.SetTargetPath((string) argument);
operationId = sftp.OpenRemoteFile(operation==11);
tracked = sftp;
break;
case 12:
case 13:
sftp = gyn;
sftp.SetTargetPath((string) argument);
operationId = sftp.DeleteFile(operation==13);
tracked = sftp;
break;
case 14:
case 15:
sftp = gyn;
operationId = sftp.RenameFile((string) argument, operation==15);
tracked = sftp;
break;
case 16:
sftp = gyn;
N = sftp.IsDirectory(false);
break;
case 17:
sftp = gyn;
G = sftp.GetFileAttributes(false);
break;
case 18:
case 19:
sftp = gyn;
operationId = sftp.SetFileAttributes(G, operation==19);
tracked = sftp;
break;
case 20:
case 21:
sftp = gyn;
operationId = sftp.CreateDirectory((string) argument, operation==21);
tracked = sftp;
break;
case 22:
case 23:
sftp = gyn;
operationId = sftp.RemoveDirectory((string) argument, operation==23);
tracked = sftp;
break;
case 24:
case 25:
sftp = gyn;
gyo.Clear();
operationId = sftp.ListDirectory(operation==25);
tracked = sftp;
break;
case 26:
case 27:
sftp = gyn;
operationId = sftp.AwaitOperation(operation==27);
tracked = sftp;
break;
case 28:
case 29:
case 30:
case 31:
sftp = gyn;
operationId = sftp.AwaitTransfer(operation==28 || operation==29, operation==31 || operation==29);
tracked = sftp;
break;
}
if (tracked!=null && !StringUtil2.TQ(operationId)) {
ScpSessionSnapshot snapshot = new ScpSessionSnapshot(operationId, tracked);
DictionaryUtil.h(n, operationId, snapshot);
}
}
return operationId;
}
public void CancelOperation(string operationId) {
ScpSessionSnapshot snapshot = (ScpSessionSnapshot) DictionaryUtil.Y(n, operationId);
if (snapshot!=null) {
if (snapshot.Session is SftpChannel) gyn.CancelOperation(operationId);
else snapshot.Session.SetError(1040,"Operation has been canceled.");
}
}
private string GetChannelTypeName(int channelType) {
switch (channelType) {
case 1: return "SExec";
case 0: return "SShell";
case 2: return "SCP";
case 3: return "Sftp";
}
return "Unknown";
}
private void RequireChannelType(int channelType) {RequireChannelType(channelType,-1);}
private void RequireChannelType(int channelType, int alternative) {
if (channelType==gyl || alternative==gyl) return;
string message = "This operation cannot be completed with the selected ChannelType. A channel of type '";
message+=GetChannelTypeName(channelType);
if (alternative!=-1) {message+="' or '";message+=GetChannelTypeName(alternative);}
message += "' is required but does not exist. Set ChannelType and try again.";
throw new EdiException(1039,message);
}
public void SendTerminalInfo(PacketBuffer3 packet, bool incoming) {if (uL()>1) XA(uL(),SftpFileSystem.DescribePacket(packet,incoming,uL()>2,g()),"Info");}
protected internal override void RegisterChannels() {
base.RegisterChannels();
DictionaryUtil.h(gsf,((SshChannel) J).GetChannelName(),J);
DictionaryUtil.h(gsf,((SshChannel) c).GetChannelName(),c);
DictionaryUtil.h(gsf,((SshChannel) x).GetChannelName(),x);
DictionaryUtil.h(gsf,((SshChannel) gyn).GetChannelName(),gyn);
}
public override void Disconnect() {
if (gyl==2) {
lock (syncRoot) {
if (O) return;
O = true;
DictionaryUtil.Y(syncRoot);
}
uA();
}
else if (gyl==3) {
if (!Wd()) return;
lock (syncRoot) {
if (X) return;
X = true;
DictionaryUtil.Y(syncRoot);
}
base.uI();
}
else {
uI();
}
}
public override void CleanupChannels() {
EdiException failure = null;
try {
rj(0);
}
catch (EdiException e) { failure = e; }
System.Collections.Hashtable channels = Xf();
ObjectList3 finished = new ObjectList3();
System.Collections.IEnumerator keys = DictionaryUtil.h(gsf);
while (keys.MoveNext()) {
string key = (string) keys.Current;
SessionChannelBase channel = (SessionChannelBase) DictionaryUtil.Y(channels, key);
if (failure!=null && channel!=null) {
channel.SetError(failure.n(), failure.q());
}
if (channel is ExecChannel) { if (channel!=null && channel.IsActive2() && channel.GetExitCode()!=0) channel.OnClosed(); }
else if (channel is ShellChannel) { if (channel!=null && channel.IsActive2()) channel.OnClosed(); }
else if (channel is ScpTransferSession) {
if (channel!=null && channel.IsActive2()) {
channel.OnClosed();
if (channel.IsEofSent() && !channel.GetChannelName()) finished.Add((object) ((SshChannel) channel).GetChannelName());
}
}
else if (channel is SftpChannel) { if (channel!=null && !channel.IsEofSent()) channel.OnClosed(); }
}
for (int i = finished.Count-1;i>=0;i--) gsf.Remove(finished[i]);
}
public override void CancelPending(bool force) {
if (DictionaryUtil.k(n)>0) {
System.Collections.IEnumerator keys = DictionaryUtil.h(n);
while (keys.MoveNext()) {
string operationId = (string) keys.Current;
CancelOperation(operationId);
}
while (DictionaryUtil.k(n)>0) CleanupChannels();
}
base.CancelPending(force);
}
protected internal override void OnChannelClosed(SshChannel channel) {
if (channel is ScpTransferSession) DictionaryUtil.h(Xf(),channel.GetChannelName(),channel);
((SessionChannelBase) channel).OnIdle();
}
protected internal override void OnDataReceived(SshChannel channel, PacketBuffer3 packet) {((SessionChannelBase) channel).OnPacketReceived(packet);}
protected internal override void OnChannelEvent(SshChannel channel, PacketBuffer3 packet) {((SessionChannelBase) channel).OnMessage(packet);}
protected internal override void OnChannelRequest(SshChannel channel, string requestType, PacketBuffer3 packet, bool[] reply) {((SessionChannelBase) channel).OnRequest(requestType,packet,reply);}
private SessionChannelBase OpenNewChannel(int channelType) {
int id = P;
while (DictionaryUtil.Y(gsf,id+"")!=null) {
id = (id+1)%XT();
if (id==P)
throw new EdiException(1020,"No channels available.");
}
P = id;
Ut("Attempting to open \"session\" channel ["+id+"].");
SessionChannelBase channel = null;
switch(channelType) {
case 0: channel = new ShellChannel(id+""); break;
case 1: channel = new ExecChannel(id+""); break;
case 2: channel = new ScpTransferSession(id+""); break;
case 3: channel = new SftpChannel(id+""); break;
}
channel.SetWindow(id,Xg(),XR());
DictionaryUtil.h(gsf,id+"",channel);
return channel;
}
public override void OnStatusChanged(int code, string message) {if (V!=null) V.B(code,message);}
public override void ReportFileInfo(string operationId, int code, string message, string detail) {if (V!=null) V.K(operationId,code,message);}
public override void OnDisconnected(int code, string message) {
if (gyl==3) {
gyn.GetSession();
((SessionChannelBase) gyn).GetBufferedBytes();
}
if (V!=null) {
V.I(code,message);
}
}
public override void ReportError(int code, string message) {if (V!=null) V.u("",code,message,"","");}
public void ReportStatus(string operationId, int code, string message){if (V!=null) V.u(operationId,code,message,"","");}
public void ReportDetailedError(string operationId, int code, string message, string remotePath, string localPath){if (V!=null) V.u(operationId,code,message,remotePath,localPath);}
public void ReportStreamData(string operationId, SshChannel channel, byte[] data) {if (V!=null) V.Q(operationId,data);}
public void ReportExtendedData(string operationId, SshChannel channel, byte[] data) {if (V!=null) V.N(operationId,data);}
public void ReportEntry(string operationId, DnsRecord entry) {
for (int i=0;i<q.Length;i++)
if (entry.GetRecordType().Equals(q[i].ToLower(System.Globalization.CultureInfo.InvariantCulture))) return;
gyo.Add(entry);
if (V!=null)
V.Y(operationId,entry.GetName(),entry.GetRecordType(),entry.IsAuthoritative(),entry.GetTtl(),entry.GetData(),entry.IsCached());
}
public void ReportListEntry(string operationId, int code, string message, string remotePath, string localPath) {if (V!=null) V.D(operationId,code,message,remotePath,localPath);}
public void ReportFileList(string operationId, int code, string message, string remotePath, string localPath, string[] values) {if (V!=null) V.B(operationId,code,message,remotePath,localPath,values);}
public void ReportFileData(string operationId, int code, string message, string remotePath, string localPath, long offset, int length, byte[] data) {if (V!=null) { bool[] cancel = {false}; V.d(operationId,code,message,remotePath,localPath,offset,length,data,cancel); }}
public void ReportFileDataWithAck(string operationId, int code, string message, string remotePath, string localPath, long offset, int length, byte[] data, bool[] cancel) {if (V!=null) V.d(operationId,code,message,remotePath,localPath,offset,length,data,cancel);}
public void ReportFileResult(string operationId, int code, string message, int count) {n.Remove(operationId);if (V!=null) V.G(operationId,code,message,count);}
public void ReportFileOpened(string operationId, int code, string message, string remotePath, string localPath, string extra) {n.Remove(operationId);if (V!=null) V.I(operationId,code,message,remotePath,localPath,extra);}
public void ReportFileWritten(string operationId, int code, string message, string remotePath, string localPath, string extra) {n.Remove(operationId);if (V!=null) V.Q(operationId,code,message,remotePath,localPath,extra);}
public void ReportFileRemoved(string operationId, int code, string message, string remotePath, string localPath, string extra) {n.Remove(operationId);if (V!=null) V.N(operationId,code,message,remotePath,localPath,extra);}
public void ReportFileMoved(string operationId, int code, string message, string remotePath, string localPath) {n.Remove(operationId);if (V!=null) V.y(operationId,code,message,remotePath,localPath);}
public void ReportDirectoryEntry(string operationId, int code, string message, string remotePath, string localPath) {n.Remove(operationId);if (V!=null) V.K(operationId,code,message,remotePath,localPath);}
public void ReportAttributes(string operationId, int code, string message, string remotePath) {n.Remove(operationId);if (V!=null) V.x(operationId,code,message,remotePath);}
public void ReportDirectoryStatus(string operationId, int code, string message, string remotePath) {n.Remove(operationId);if (V!=null) V.T(operationId,code,message,remotePath);}
public void ReportLink(string operationId, int code, string message, string remotePath, string localPath) {n.Remove(operationId);if (V!=null) V.x(operationId,code,message,remotePath,localPath);}
public void ReportSymLink(string operationId, int code, string message, string remotePath, string localPath, string extra) {n.Remove(operationId);if (V!=null) V.T(operationId,code,message,remotePath,localPath,extra);}
public void ReportFileTime(string operationId, int code, string message, string remotePath, string localPath) {n.Remove(operationId);if (V!=null) V.r(operationId,code,message,remotePath,localPath);}
}
internal sealed partial class ChannelProxy : ChannelProxyBase, IChannelProxy {
public void SetInputEnabled(bool enabled){M.SetInputEnabled(enabled);}
public void SetOutputEnabled(bool enabled){M.SetOutputEnabled(enabled);}
public override void Flush(){
base.Flush();
M.Flush();
}
public void Attach(ChannelHandle handle) {
if (hlr!=0L) {s.f(hlr);Y.f(hlr);M.SetPosition(hlr);M.b();hlr=0L;}
M.Attach(handle);
}
public void Write(byte[] buffer, int offset, int count) {M.Write(buffer,offset,count);}
public void Skip(int count) {M.Skip(count);}
public void Consume(int count) {M.Consume(count);}
public void Reset() {M.Reset();}
public void Release() {M.Release();}
public void Notify(string message) {M.Notify(message);}
public void SetPosition(long position) {M.SetPosition(position);}
}
}
