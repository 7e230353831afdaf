/*
 * Base for shell-style sessions over an SSH channel. It holds terminal settings, exposes them as
 * named requests, sends standard input and routes channel output to subclasses. HandleRequest
 * reads or sets a setting by name and passes unknown names to the base class. Incoming stdout and
 * extended data are first copied raw to the optional StdOutStream or StdErrStream. They then pass
 * through OutputFilter when one is enabled, and finally go to the abstract WriteOutputBytes or
 * WriteErrorBytes. Close events and exit-status or exit-signal requests count only when they come
 * from the current Channel.
 */
namespace DataAccess
{
	using System;
	using System.IO;

	abstract class TerminalChannel : ChannelSession
	{
	    abstract public void WriteText(string text);
	    abstract public void WriteErrorBytes(byte[] data);
	    abstract public void WriteOutputBytes(byte[] data);
	    
	    protected internal bool UseTerminal = true;
	    protected internal string TerminalType =
	        "vt100";
	    protected internal string CommandEol = "\n";
	    protected internal string PendingText = "";
	    protected internal string PendingStdInFile =
	        "";
	    /// <summary>
	    /// Mode list encoded as pairs of an opcode byte and a 32-bit value, ending in a 0 byte; a
	    /// single 0 byte is the empty list.
	    /// </summary>
	    protected internal byte[] TerminalModes = new byte[] { 0x00 };
	    protected internal string ExitSignal = "";
	    protected internal int TerminalWidth = 80;
	    protected internal int TerminalHeight = 24;
	    protected internal SshChannel Channel = null;
	    protected internal int ExitStatus;
	    protected internal bool ChannelClosed = false;
	    protected internal DataStream StdInStream = null;
	    protected internal DataStream StdOutStream = null;
	    protected internal DataStream StdErrStream = null;
	    protected internal bool TerminalUsePixel = false;
	    protected internal bool DisconnectOnChannelClose = true;
	    protected internal EscapeSequenceFilter OutputFilter = null;

	    public TerminalChannel(Object owner, Object context) :
	        base(owner, context)
	    {
	        ResetState();
	    }

	    /// <summary>
	    /// Returns per-session state to its defaults and closes any attached streams. IOException
	    /// is ignored so that every stream is still nulled. TerminalType, UseTerminal and
	    /// PendingStdInFile are not touched here and keep their values across Reset.
	    /// </summary>
	    void ResetState()
	    {
	        CommandEol = "\n";                
	        PendingText = "";
	        Channel = null;
	        TerminalModes = new byte[] { 0x00 };
	        ExitStatus = 0;
	        ExitSignal = "";
	        ChannelClosed = false;
	        TerminalWidth = 80;
	        TerminalHeight = 24;
	        TerminalUsePixel = false;
	        DisconnectOnChannelClose = true;
	        OutputFilter = null;
	        
	        if (StdInStream != null)
	        {
	            try
	            {
	                StdInStream.Close();
	            }
	            catch (IOException){}
	            StdInStream = null;
	        }
	        if (StdOutStream != null)
	        {
	            try
	            {
	                StdOutStream.Close();
	            }
	            catch (IOException){}
	            StdOutStream = null;
	        }
	        if (StdErrStream != null)
	        {
	            try
	            {
	                StdErrStream.Close();
	            }
	            catch (IOException){}
	            StdErrStream = null;
	        }
	    }
	    
	    public bool HasOutputFilter()
	    {
	        return OutputFilter != null;
	    }
	    
	    public void EnableOutputFilter(bool enable)
	    {
	        if (enable)
	        {
	            OutputFilter = new EscapeSequenceFilter();
	        }
	        else
	        {
	            OutputFilter = null;
	        }
	    }
	    
	    public string GetCommandEol()
	    {
	        return CommandEol;
	    }

	    public void SetCommandEol(string eol)
	    {
	        CommandEol = eol != null ? eol : "";
	    }

	    public string GetTerminalType()
	    {
	        return TerminalType;
	    }
	    
	    public void SetTerminalType(string type)
	    {
	        TerminalType = type;
	    }

	    /// <summary>
	    /// Decodes TerminalModes into "opcode=value" entries joined by ",", for example "5=1,7=0",
	    /// and stops at the 0 opcode. The default list yields "".
	    /// </summary>
	    public string GetTerminalModes()
	    {
	        var reader = new PacketBuffer3(TerminalModes);
	        byte opcode = 0;
	        var builder = new TextBuffer2();
	        while ((opcode = reader.ReadByte()) != 0)
	        {
	            if (builder.GetLength() > 0)
	            {
	                builder.Append(",");
	            }
	            builder.Append(opcode + "=" + reader.ReadInt32());
	        }
	        return builder.GetText();
	    }

	    /// <summary>
	    /// Parses the form that GetTerminalModes produces and always appends the 0 terminator. An
	    /// entry with opcode 0 ends parsing, and the entries after it are discarded. An opcode
	    /// above 255 or non-numeric text makes byte.Parse throw.
	    /// </summary>
	    public void SetTerminalModes(string modes)
	    {
	        string[] entries = StringUtil2.Tokenize(modes, ",", true);
	        var writer = new PacketBuffer3();
	        for (int index = 0; index < entries.Length; index++)
	        {
	            string[] pair = StringUtil2.Tokenize(entries[index], "=", true);
	            byte opcode = byte.Parse(pair[0]);
	            if (opcode == 0x00)
	            {
	                break;
	            }
	            writer.WriteByte(opcode);
	            writer.WriteInt32(int.Parse(pair[1]));
	        }
	        writer.WriteInt8(0x00);
	        TerminalModes = writer.ToArray();
	    }

	    /// <summary>
	    /// Copies StdInStream to the channel in 16 KB chunks until Read returns 0, and I/O failures
	    /// surface as EdiException 305. Channel must be set whenever a stream is present.
	    /// </summary>
	    protected internal void SendStdIn()
	    {
	        if (StdInStream != null)
	        {
	            try
	            {
	                int read = 0;
	                byte[] buffer = new byte[1024 * 16];
	                while ((read = StdInStream.Read(buffer, 0, buffer.Length)) > 0)
	                {
	                    Channel.SendDataChunk(buffer, 0, read);
	                }
	            }
	            catch (IOException ex)
	            {
	                string message = "Could not send std in to executing " +
	                    "command: " + EdiException.GetMessage(ex);
	                throw new EdiException(ex, 305, message);
	            }
	        }
	    }

	    /// <summary>
	    /// With no channel yet, or once EOF has been sent, it only records the path in
	    /// PendingStdInFile and returns. Otherwise it streams the file in 16 KB chunks, logs the
	    /// running total, and stops early when PendingError is set after a chunk. The finally block
	    /// closes the file and clears PendingStdInFile on every exit from the sending path,
	    /// including an exception.
	    /// </summary>
	    protected internal void SendStdInFile(string path)
	    {
	        if (Channel == null || Channel.IsEofSent())
	        {
	            this.PendingStdInFile = path;
	            return;
	        }

	        FileReadStream2 stream = null;
	        bool aborted = false;
	        try
	        {
	            stream = new FileReadStream2(path);
	            int read = 0;
	            long total = 0;
	            byte[] buffer = new byte[1024 * 16];
	            LogInfo("[StdInFile] Start sending \"" + path + "\".");
	            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
	            {
	                Channel.SendDataChunk(buffer, 0, read);
	                total += read;
	                LogInfo("[StdInFile] " + total +
	                    " bytes sent for \"" + path + "\".");
	                if (PendingError != null)
	                {
	                    LogInfo("[StdInFile] " + PendingError.GetMessage());
	                    aborted = true;
	                    break;
	                }
	            }
	            if (!aborted)
	            {
	                LogInfo("[StdInFile] Finish sending \"" + path + "\".");
	            }
	            return;
	        }
	        catch (IOException ex)
	        {
	            throw new EdiException(305,
	                        "An I/O exception has occurred: " + EdiException.GetMessage(ex));
	        }
	        finally
	        {
	            if (stream != null)
	            {
	                try
	                {
	                    stream.Close();
	                }
	                catch (Exception)
	                {
	                }
	                stream = null;
	            }
	            this.PendingStdInFile = "";
	        }
	    }

	    override public void Reset()
	    {
	        ResetState();
	        base.Reset();
	    }

	    override public void Write(byte[] data)
	    {
	        WriteBuffer(data, 0, data.Length);
	    }

	    /// <summary>
	    /// Data written while Channel is null is dropped without error.
	    /// </summary>
	    virtual public void WriteBuffer(byte[] data, int offset, int length)
	    {
	        if (Channel != null)
	        {
	            Channel.SendDataChunk(data, offset, length);
	        }
	    }

	    override public void Close()
	    {
	        Shutdown();
	    }

	    /// <summary>
	    /// A query returns the current value as text, and a setting returns "" once applied.
	    /// TerminalType is read with GetText, while the other string settings use GetValue. A
	    /// StdInFile query matches no branch here and goes to the base class.
	    /// </summary>
	    override protected internal string HandleRequest(SettingRequest request)
	    {
	        if (request.IsName("CommandEOL"))
	        {
	            if (request.IsQuery())
	            {
	                return GetCommandEol();
	            }
	            SetCommandEol(request.GetValue());
	        }
	        else if (request.IsName("TerminalModes"))
	        {
	            if (request.IsQuery())
	            {
	                return GetTerminalModes();
	            }
	            SetTerminalModes(request.GetValue());
	        }
	        else if (request.IsName("EncodedTerminalModes"))
	        {
	            if (request.IsQuery())
	            {
	                // Returns the raw mode bytes in encoded form, as an alternative to the
	                // readable "opcode=value" list.
	                return StringUtil2.EncodeBytes(TerminalModes);
	            }
	            TerminalModes = StringUtil2.DecodeBytes(request.GetValue());
	        }
	        else if (request.IsName("TerminalWidth"))
	        {
	            if (request.IsQuery())
	            {
	                return TerminalWidth.ToString();
	            }
	            TerminalWidth = request.GetInt();
	        }
	        else if (request.IsName("TerminalHeight"))
	        {
	            if (request.IsQuery())
	            {
	                return TerminalHeight.ToString();
	            }
	            TerminalHeight = request.GetInt();
	        }
	        else if (request.IsName("TerminalUsePixel"))
	        {
	            if (request.IsQuery())
	            {
	                return TerminalUsePixel.ToString();
	            }
	            TerminalUsePixel = request.GetBool();
	        }
	        else if (request.IsName("StdInFile") && !request.IsQuery())
	        {
	            SendStdInFile(request.GetValue());
	        }
	        else if (request.IsName("DisconnectOnChannelClose"))
	        {
	            if (request.IsQuery())
	            {
	                return DisconnectOnChannelClose.ToString();
	            }
	            DisconnectOnChannelClose = request.GetBool();
	        }
	        else if (request.IsName("UseTerminal"))
	        {
	            if (request.IsQuery())
	            {
	                return UseTerminal.ToString();
	            }
	            UseTerminal = request.GetBool();
	        }
	        else if (request.IsName("TerminalType"))
	        {
	            if (request.IsQuery())
	            {
	                return GetTerminalType();
	            }
	            SetTerminalType(request.GetText());
	        }
	        else
	        {
	            return base.HandleRequest(request);
	        }
	        return "";
	    }

	    /// <summary>
	    /// Clears the per-channel flags before the base session reset; terminal settings are kept.
	    /// </summary>
	    internal void ResetChannel()
	    {
	        PendingText = "";
	        ChannelClosed = false;
	        ResetSession();
	    }

	    /// <summary>
	    /// Events from other channels are ignored. ChannelClosed is set before PulseAll, so threads
	    /// woken on syncRoot already see it.
	    /// </summary>
	    override protected internal void OnChannelClosed(SshChannel channel)
	    {
	        if (channel == Channel)
	        {
	            ChannelClosed = true;
	            DictionaryUtil.PulseAll(syncRoot);
	            if (DisconnectOnChannelClose)
	            {
	                Disconnect();
	            }
	        }
	    }

	    override protected internal void OnStdOutData(SshChannel channel, PacketBuffer3 packet)
	    {
	        if (channel == Channel)
	        {
	            // The raw bytes go to StdOutStream before filtering, so the stream receives escape
	            // sequences that WriteOutputBytes does not. After a write failure, warning 304 is
	            // reported and the stream is dropped, so later data skips it.
	            byte[] data = packet.ReadBlock();
	            if (StdOutStream != null)
	            {
	                try
	                {
	                    StdOutStream.Write(data, 0, data.Length);
	                }
	                catch (IOException ex)
	                {
	                    ReportWarning(
	                        304,
	                        "Could not write to StdOutStream: " + EdiException.GetMessage(ex));
	                    StdOutStream = null;
	                }
	            }
	            if (OutputFilter != null)
	            {
	                data = OutputFilter.Filter(data);
	            }
	            WriteOutputBytes(data);
	        }
	    }

	    override protected internal void OnStdErrData(SshChannel channel, PacketBuffer3 packet)
	    {
	        if (channel == Channel)
	        {
	            // Only extended data of type 1 is forwarded. Any other type yields warning 304 and
	            // is written nowhere.
	            int dataType = packet.ReadInt32();
	            if (dataType == 1)
	            {
	                byte[] data = packet.ReadBlock();
	                if (StdErrStream != null)
	                {
	                    try
	                    {
	                        StdErrStream.Write(data, 0, data.Length);
	                    }
	                    catch (IOException ex)
	                    {
	                        ReportWarning(
	                            304,
	                            "Could not write to StdErrStream: " +
	                            EdiException.GetMessage(ex));
	                        StdErrStream = null;
	                    }
	                }
	                if (OutputFilter != null)
	                {
	                    data = OutputFilter.Filter(data);
	                }
	                WriteErrorBytes(data);
	                return;
	            }

	            ReportWarning(304,
	                "Unexpected channel extended data type: " + dataType + ".");
	        }
	    }

	    /// <summary>
	    /// result[0] is the reply to the request. It is true for every request, including requests
	    /// from other channels, except a keepalive request refused when IgnoreKeepAlive returns
	    /// true.
	    /// </summary>
	    override protected internal void OnChannelRequest(SshChannel channel,
	                                        string requestType,
	                                        PacketBuffer3 packet,
	                                        bool[] result)
	    {
	        if (channel == Channel)
	        {
	            if (requestType.Equals("exit-status"))
	            {
	                ExitStatus = packet.ReadInt32();
	            }
	            else if (requestType.Equals("exit-signal"))
	            {
	                // The four exit-signal fields are read in order. Only the third, read as
	                // UTF-8, is kept in ExitSignal; the others are read only to move past them.
	                packet.ReadString();
	                packet.ReadBool();
	                ExitSignal = packet.ReadEncodedString("UTF-8");
	                packet.ReadString();
	            }
	            else if (IgnoreKeepAlive() && requestType.Equals("keepalive@openssh.com"))
	            {
	                result[0] = false;
	                return;
	            }
	        }
	        result[0] = true;
	    }

	    static protected internal string NullTerminator =
	        "\0";
	    /// <summary>
	    /// Holds the result of StringUtil2.DecodeBytes applied to NullTerminator, computed once
	    /// when the class is initialized.
	    /// </summary>
	    static protected internal byte[] NullTerminatorData = StringUtil2.DecodeBytes(NullTerminator);
	}
}
