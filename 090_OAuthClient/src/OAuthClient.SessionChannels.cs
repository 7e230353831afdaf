/*
 * Runs remote session channels and reacts to the requests and data the peer sends back.
 * SessionChannel holds the command, line ending, standard-input sources, terminal settings and
 * exit state, and turns incoming data into calls to y. ShellChannel opens a shell and writes the
 * command into it. If a prompt marker or pattern is set, it waits for the prompt and answers up to
 * two scripted prompts along the way. ExecChannel sends the command with an exec request and
 * streams standard input in 16384-byte chunks. After pv has sent the requests, the caller runs the
 * command: either in one blocking call, or a step at a time through Poll while t is true.
 */
using System;
namespace OAuthClient { 
internal class SessionChannel : Channel
{
protected internal long BytesSent = 0L;
protected internal DataStream StdIn = null;
private bool wantPty = true;
private string terminalType = "vt100";
private int columns = 80;
private int rows = 24;
private bool useTerminalModes = false;
private byte[] terminalModes = ByteDefaults.n;
private string command = "";
private string lineEnding = ByteDefaults.y;
private string exitSignal = "";
private bool eof = false;
private int exitStatus = 0;
protected internal string stdInFile = "";
public SessionChannel(string name):base(name)
{
}

public override 
void Reset()
{
eof = false;
exitStatus = 0;
BytesSent = 0L;
// Returning gkm to 0 makes the next run start from its first state. Terminal settings are not
// cleared here.
gkm = 0;
command = "";
lineEnding = ByteDefaults.y;
stdInFile = "";
StdIn = null;
}

public override 
void CopyFrom(Channel other)
{
// The cast throws InvalidCastException if other is not a SessionChannel or a subclass of it.
SessionChannel source = ((SessionChannel)other);
command = source.command;
lineEnding = source.lineEnding;
stdInFile = source.stdInFile;
StdIn = source.StdIn;
wantPty = source.wantPty;
terminalType = source.terminalType;
columns = source.columns;
rows = source.rows;
useTerminalModes = source.useTerminalModes;
// Arrays and the StdIn stream are shared by reference with the source channel, not copied.
terminalModes = source.terminalModes;
}

public 
void SetEof(bool value)
{
eof = value;
}

public 
void SetLineEnding(string value)
{
lineEnding = value;
}

public 
void SetStdInFile(string value)
{
stdInFile = value;
}

public 
void SetWantPty(bool value)
{
wantPty = value;
}

public 
void SetTerminalType(string value)
{
terminalType = value;
}

public 
void SetColumns(int value)
{
columns = value;
}

public 
void SetRows(int value)
{
rows = value;
}

public 
void SetUseTerminalModes(bool value)
{
useTerminalModes = value;
}

public 
void SetTerminalModes(byte[] value)
{
terminalModes = value;
}

public 
bool IsEof()
{
return eof;
}

public 
int ExitStatus()
{
return exitStatus;
}

public 
string Command()
{
return command;
}

public 
string LineEnding()
{
return lineEnding;
}

public 
string StdInFile()
{
return stdInFile;
}

public 
bool WantPty()
{
return wantPty;
}

public 
string TerminalType()
{
return terminalType;
}

public 
int Columns()
{
return columns;
}

public 
int Rows()
{
return rows;
}

public 
bool UseTerminalModes()
{
return useTerminalModes;
}

public 
byte[] TerminalModes()
{
return terminalModes;
}

public 
void SetCommand(string value)
{
// The check uses the current lineEnding, so call SetLineEnding first. With a line ending of
// "\r\n", "ls" becomes "ls\r\n", while "ls\r\n" is kept as it is (ordinal comparison).
if (!StringUtil.al(value) && !value.EndsWith(lineEnding, System.StringComparison.Ordinal))
{
value += lineEnding;
}
command = value;
}

public virtual 
void OnExtendedData(byte[] data)
{
if (y != null)
{
y.E(q, this, data);
}
}

public virtual 
void OnData(byte[] data)
{
if (y != null)
{
y.D(q, this, data);
}
}

public override 
void OnEof()
{
eof = true;
ArrayHelper.S(gkn);
base.V();
}

public override 
void OnChannelData(ByteReader3 reader)
{
byte[] data = reader.Iv();
OnData(data);
}

public override 
void OnExtendedDataReceived(ByteReader3 reader)
{
int dataType = reader.Z();
// Only extended data type 1 (standard error in SSH) is forwarded. Any other type is reported to
// y.c with code 304 and its data is not read.
if (dataType == 1)
{
byte[] data = reader.Iv();
OnExtendedData(data);
}
else
{
y.c(q, 304, "Unexpected channel extended data type: " + dataType + ".");
}
}

public override 
void HandleRequest(string request, ByteReader3 reader, bool[] reply)
{
if (request.Equals("exit-status"))
{
// Later exit-status requests overwrite earlier ones. ExitStatus stays 0 until one arrives.
exitStatus = reader.Z();
}
else if (request.Equals("exit-signal"))
{
reader.II();
reader.u();
// Of the four reads, only the UTF-8 string from the third is kept. The others just move the reader
// past their fields.
exitSignal = reader.xA("UTF-8");
reader.II();
}
else if (y.Se() && request.Equals("keepalive@openssh.com"))
{
// Only a keepalive request while y.Se() is true gets a false reply. Every other request, including
// unknown ones, is answered true.
reply[0] = false;
return;
}
reply[0] = true;
}
}
internal sealed class ShellChannel : SessionChannel
{
private byte[] firstPrompt = ByteDefaults.n;
private byte[] firstResponse = ByteDefaults.n;
private byte[] secondPrompt = ByteDefaults.n;
private byte[] secondResponse = ByteDefaults.n;
private byte[] promptMarker = ByteDefaults.n;
private string promptText = "";
private MemoryBuffer inputBuffer = new MemoryBuffer();
private Transform transform = null;
public ShellChannel(string name):base(name)
{
}

public 
void SetFirstPrompt(byte[] value)
{
firstPrompt = value;
}

public 
void SetFirstResponse(byte[] value)
{
firstResponse = value;
}

public 
void SetSecondPrompt(byte[] value)
{
secondPrompt = value;
}

public 
void SetSecondResponse(byte[] value)
{
secondResponse = value;
}

public 
void SetPromptMarker(byte[] value)
{
promptMarker = value;
}

public 
void SetPromptText(string value)
{
promptText = value;
}

public 
byte[] FirstPrompt()
{
return firstPrompt;
}

public 
byte[] FirstResponse()
{
return firstResponse;
}

public 
byte[] SecondPrompt()
{
return secondPrompt;
}

public 
byte[] SecondResponse()
{
return secondResponse;
}

public 
byte[] PromptMarker()
{
return promptMarker;
}

public 
string PromptText()
{
return promptText;
}

public 
MemoryBuffer InputBuffer()
{
return inputBuffer;
}

public 
void SetTransform(Transform value)
{
transform = value;
}

/// <summary>
/// This hides SessionChannel.WantPty with a member that returns the transform, so code in this
/// class must call base.WantPty() to read the terminal flag.
/// </summary>
public new 
Transform WantPty()
{
return transform;
}

public override 
void Reset()
{
SetWantPty(true);
SetTerminalType("vt100");
SetColumns(80);
SetRows(24);
SetUseTerminalModes(false);
SetTerminalModes(ByteDefaults.n);
firstPrompt = ByteDefaults.n;
firstResponse = ByteDefaults.n;
secondPrompt = ByteDefaults.n;
secondResponse = ByteDefaults.n;
promptMarker = ByteDefaults.n;
promptText = "";
// Clearing the buffer drops any text left from the last run, so a prompt seen earlier cannot match
// again.
inputBuffer.F();
base.Reset();
}

public override 
void pv(IChannelRequests requests)
{
base.pv(requests);
if (base.WantPty())
{
requests.E(this, TerminalType(), Columns(), Rows(), UseTerminalModes(), StringUtil.bY(TerminalModes()));
}
requests.H(this, "shell", null);
// With a prompt marker or pattern set, pv blocks and keeps calling y.vO until OnData sees the
// first prompt and sets eof.
if (promptMarker.Length > 0 || promptText != null && promptText.Length > 0)
{
while (!(IsEof()))
{
y.vO();
}
}
// eof here only meant "prompt seen", so it is cleared, along with the buffer and the state, before
// the command runs.
SetEof(false);
InputBuffer().F();
gkm = 0;
}

public override 
void CopyFrom(Channel other)
{
ShellChannel source = ((ShellChannel)other);
firstPrompt = source.firstPrompt;
firstResponse = source.firstResponse;
secondPrompt = source.secondPrompt;
secondResponse = source.secondResponse;
promptMarker = source.promptMarker;
promptText = source.promptText;
inputBuffer = source.inputBuffer;
transform = source.transform;
base.CopyFrom(other);
}

public override 
void Poll()
{
if (t)
{
LineEnding();
}
}

/// <summary>
/// This hides SessionChannel.LineEnding with the command state machine. AppendLineEnding therefore
/// reads the real line ending through base. States: 0 writes the command, 2 waits for the prompt, 3
/// finishes. When t is false the loop runs to state 3 and then rethrows any stored error. When t is
/// true each call does one step.
/// </summary>
public new 
string LineEnding()
{
do
{
try
{
switch (gkm)
{
case 0:
d = null;
if (!StringUtil.al(Command()))
{
if (t)
{
q = y.Ib();
}
byte[] commandBytes = StringUtil.aC(Command());
o(commandBytes, 0, commandBytes.Length);
gkm = 2;
}
else if (!t)
{
// An empty command with t false goes straight to finishing. With t true the state stays 0 and the
// loop exits.
gkm = 3;
}
break;

case 2:
if (promptMarker.Length > 0 || promptText != null && promptText.Length > 0)
{
do
{
y.vO();
}
while (!t && !(IsEof()));
if (IsEof())
{
gkm = 3;
}
}
else
{
gkm = 3;
}
break;

case 3:
break;
}
}
catch (System.Exception ex)
{
if (ex is CryptoException)
d = (CryptoException)ex;
else
d = new CryptoException(ex);
y.c(q, d.H(), d.g());
gkm = 3;
}
if (gkm == 3)
{
if (t)
{
int errorCode = d != null ? d.H() : 0;
string errorMessage = d != null ? d.g() : "";
y.r(q, errorCode, errorMessage, ExitStatus());
// Clearing the command stops the next Poll from writing it again.
SetCommand("");
}
gkm = 0;
break;
}
}
while (!t);
if (!t && d != null)
{
throw d;
}
return q;
}

public override 
void OnExtendedData(byte[] data)
{
if (y != null)
{
y.E(q, this, data);
}
}

public override 
void OnData(byte[] data)
{
base.OnData(data);
// Without a marker or pattern, data is passed on but never buffered or matched.
if (promptMarker.Length == 0 && (promptText == null || promptText.Length == 0))
{
return;
}
inputBuffer.Y(data);
if (MatchesPrompt(inputBuffer.t(), firstPrompt))
{
// A scripted answer is sent with the line ending added. eof is left unchanged, so waiting goes on
// until the final prompt.
base.E(AppendLineEnding(firstResponse));
}
else if (MatchesPrompt(inputBuffer.t(), secondPrompt))
{
base.E(AppendLineEnding(secondResponse));
}
else
{
SetEof(MatchesPrompt(inputBuffer.t(), promptMarker) || MatchesPattern(inputBuffer.t(), promptText));
}
inputBuffer.B(data);
}

public override 
void OnChannelData(ByteReader3 reader)
{
byte[] data = reader.Iv();
if (transform != null)
{
// The transform is applied before OnData, so prompt matching sees the transformed bytes.
data = transform.W(data);
}
OnData(data);
}

public override 
void OnExtendedDataReceived(ByteReader3 reader)
{
int dataType = reader.Z();
if (dataType == 1)
{
byte[] data = reader.Iv();
if (transform != null)
{
data = transform.W(data);
}
OnExtendedData(data);
}
else
{
y.c(q, 304, "Unexpected channel extended data type: " + dataType + ".");
}
}

private 
byte[] AppendLineEnding(byte[] data)
{
string text = StringUtil.bY(data);
if (!text.EndsWith(base.LineEnding(), System.StringComparison.Ordinal))
{
text += base.LineEnding();
}
return StringUtil.aC(text);
}

private 
bool MatchesPrompt(byte[] buffer, byte[] prompt)
{
if (prompt.Length == 0)
{
return false;
}
bool matched = MemoryBuffer.N(buffer, prompt);
if (!matched)
{
int length = buffer.Length;
// Trailing spaces (byte 32) are trimmed for a second try. For a buffer "ok$  " of length 5, length
// stops at 3 and "ok$" is compared.
for (; length > 0 && buffer[length - 1] == 32; length--)
{}
// The second try runs only if something was trimmed and something is left. A buffer of spaces
// alone is not retried.
if (length > 0 && length < buffer.Length)
{
byte[] trimmed = new byte[length];
BufferCopier.H(buffer, 0, trimmed, 0, length);
matched = MemoryBuffer.N(trimmed, prompt);
}
}
return matched;
}

private 
bool MatchesPattern(byte[] buffer, string pattern)
{
if (pattern != null && pattern.Length > 0)
{
// A new RegexPattern with option 2 is built on each call.
RegexPattern regex = new RegexPattern(pattern, 2);
return regex.c(StringUtil.bY(buffer));
}
return false;
}
}
internal sealed class ExecChannel : SessionChannel
{
private FileReaderStream stdInReader = null;
public ExecChannel(string name):base(name)
{
// Exec channels start without a terminal, and Reset keeps that default.
SetWantPty(false);
}

public override 
void Reset()
{
SetWantPty(false);
base.Reset();
}

public override 
void pv(IChannelRequests requests)
{
base.pv(requests);
if (WantPty())
{
requests.E(this, TerminalType(), Columns(), Rows(), UseTerminalModes(), StringUtil.bY(TerminalModes()));
}
requests.H(this, "exec", Command());
SetEof(false);
gkm = 0;
}

public override 
void CopyFrom(Channel other)
{
base.CopyFrom(other);
}

public override 
void Poll()
{
// Only a run already in progress is advanced, so an idle channel is not restarted by polling.
if (t && gkm != 0)
{
Execute();
}
}

/// <summary>
/// States: 0 starts, 1 reads StdIn, 2 reads the stdin file, 3 finishes. Each pass sends at most one
/// chunk, so with t true each Poll sends one chunk.
/// </summary>
public 
string Execute()
{
do
{
try
{
// An error stored in d from an earlier step is rethrown. The catch then reports it and moves to
// state 3.
if (gkm != 0 && d != null)
{
throw d;
}
if (gkm == 0)
{
d = null;
if (t)
{
q = y.Ib();
}
gkm = 1;
}
else if (gkm == 1 || gkm == 2)
{
bool chunkSent = false;
if (gkm == 1)
{
if (StdIn != null)
{
try
{
int count = 0;
byte[] buffer = new byte[16384];
if ((count = StdIn.mT(buffer, 0, buffer.Length)) > 0)
{
o(buffer, 0, count);
chunkSent = true;
}
}
catch (System.IO.IOException ex)
{
throw new CryptoException(305, "Could not send std in to executing command: " + 
CryptoException.H(ex));
}
}
// Once StdIn yields no more bytes, the file named by StdInFile is opened if there is one, and the
// run moves to state 2.
if (!chunkSent)
{
if (!StringUtil.al(StdInFile()))
{
try
{
stdInReader = new FileReaderStream(StdInFile());
y.Uk("[StdInFile] Start sending \"" + stdInFile + "\".");
BytesSent = 0L;
}
catch (System.Exception ex)
{
throw new CryptoException(305, "An I/O exception has occurred: " + CryptoException.H(ex));
}
}
gkm = 2;
}
}
if (!chunkSent)
{
if (stdInReader != null)
{
try
{
int count = 0;
byte[] buffer = new byte[16384];
if ((count = stdInReader.mT(buffer, 0, buffer.Length)) > 0)
{
o(buffer, 0, count);
BytesSent += count;
y.Uk("[StdInFile] " + BytesSent + " bytes sent for \"" + stdInFile + "\".");
chunkSent = true;
}
else
{
y.Uk("[StdInFile] Finish sending \"" + stdInFile + "\".");
}
}
catch (System.IO.IOException ex)
{
throw new CryptoException(305, "An I/O exception has occurred: " + CryptoException.H(ex));
}
if (!chunkSent)
{
try
{
// Errors from closing the file are ignored so the run can still finish.
stdInReader.An();
}
catch (System.Exception)
{}
stdInReader = null;
}
}
if (!chunkSent)
{
// Clearing stdInFile stops a later run from sending the file again unless it is set anew.
stdInFile = "";
gkm = 3;
}
}
}
}
catch (System.Exception ex)
{
try
{
stdInReader.An();
}
catch (System.Exception)
{}
stdInReader = null;
if (ex is CryptoException)
d = (CryptoException)ex;
else
d = new CryptoException(ex);
y.c(q, d.H(), d.g());
gkm = 3;
}
if (gkm == 3)
{
lv();
// The run waits for the remote exit only when la() exists and la().vC() is above 0.
if (la() != null && la().vC() > 0)
{
WaitForExit();
}
gkm = 0;
break;
}
}
while (!t);
if (!t && d != null)
{
throw d;
}
return q;
}

public 
void WaitForExit()
{
while (!(IsEof()))
{
y.vO();
if (IsEof())
{
break;
}
// If y.sQ() turns false before eof, the wait ends with error 1001 instead of looping forever.
if (!y.sQ())
{
throw new CryptoException(1001, "Command execution failed: server disconnected before the process exited.");
}
}
try
{
lI();
}
catch (CryptoException ex)
{
// Errors from lI are reported to y.c but not thrown, so WaitForExit returns normally.
y.c(q, ex.H(), ex.g());
}
}

public override 
void OnEof()
{
SetEof(true);
if (t)
{
int errorCode = d != null ? d.H() : 0;
string errorMessage = d != null ? d.g() : "";
// With t true, the result is reported here with whatever exit status has arrived before eof.
y.r(q, errorCode, errorMessage, ExitStatus());
}
ArrayHelper.S(gkn);
base.V();
}
}
/// <summary>
/// Holds per-channel values as public fields with defaults. There is no logic.
/// </summary>
internal sealed class ChannelSettings
{
public long Offset = 0L;
public DataStream Stream = null;
public bool IsBuffered = false;
public bool IsEnabled = true;
public string FileName = "";
public string Label = "";
public string Note = "";
public string Tag = "";
}
}
