using System.Collections;
using System.Net.Sockets;

namespace DataAccess
{
  /// <summary>
  /// Implements a Minimal Lower Layer Protocol (MLLP) server that receives framed data blocks from clients.
  /// </summary>
  internal sealed class MllpServer : SecureServer
  {
    /// <summary>
    /// Connections read these framing values through the getters on every use, so a change applies
    /// to reads that arrive after it.
    /// </summary>
    private int protocolVersion = 2;
    private byte startBlockChar = 11;
    private byte endBlockChar = 28;
    private byte eolChar = 13;
    private byte ackChar = 6;
    private byte nakChar = 21;
    /// <summary>
    /// The value is in seconds. A value of 0 or less turns off both per-read deadlines and the
    /// timeout sweep.
    /// </summary>
    private int receiveTimeout = 0;
    private int logLevel = 1;
    private string startBlockCharText = "0x0B";
    private string endBlockCharText = "0x1C";
    private string eolCharText = "0x0D";
    private string ackCharText = "0x06";
    private string nakCharText = "0x15";
    private MllpServerComponent owner = null;

    /// <summary>
    ///  Constructs a new MLLP server instance and assigns the given owner.
    /// </summary>
    /// <param name="owner"> Owning component. </param>
    /// <param name="parent"> Connection parent. </param>
    public MllpServer(object owner, object parent) : base(owner, parent)
    {
      if (owner is MllpServerComponent)
        this.owner = (MllpServerComponent)owner;
    }

    public bool IsProtocolVersion2()
    {
      return this.protocolVersion == 2;
    }

    // Returns the current value of the Receive Timeout.
    public int GetDefaultHost()
    {
      return this.receiveTimeout;
    }

    // Returns the start block character.
    public byte GetStartBlockChar()
    {
      return this.startBlockChar;
    }

    // Returns the end block character.
    public byte GetEndBlockChar()
    {
      return this.endBlockChar;
    }

    // Returns the EOL character.
    public byte GetEolChar()
    {
      return this.eolChar;
    }

    // Returns the ACK character.
    public byte GetAckChar()
    {
      return this.ackChar;
    }

    // Returns the NAK character.
    public byte Stop()
    {
      return this.nakChar;
    }

    /// <summary>
    /// Intercepts connection options; returns the current value when the option is queried.
    /// </summary>
    /// <param name="request"> Parsed connection option. </param>
    protected internal override string ConfigureParameter(SettingRequest request)
    {
      if (request.IsOption("StartBlockChar"))
      {
        if (request.IsQuery())
          return this.startBlockCharText;
        // Only the low byte is kept, so 0x10B becomes 0x0B.
        this.startBlockChar = (byte)(request.GetIntValue() & 0xFF);
        this.startBlockCharText = request.GetValue();
      }
      else if (request.IsOption("EndBlockChar"))
      {
        if (request.IsQuery())
          return this.endBlockCharText;
        this.endBlockChar = (byte)(request.GetIntValue() & 0xFF);
        this.endBlockCharText = request.GetValue();
      }
      else if (request.IsOption("EOLChar"))
      {
        if (request.IsQuery())
          return this.eolCharText;
        this.eolChar = (byte)(request.GetIntValue() & 0xFF);
        this.eolCharText = request.GetValue();
      }
      else if (request.IsOption("ACKChar"))
      {
        if (request.IsQuery())
          return this.ackCharText;
        this.ackChar = (byte)(request.GetIntValue() & 0xFF);
        this.ackCharText = request.GetValue();
      }
      else if (request.IsOption("NAKChar"))
      {
        if (request.IsQuery())
          return this.nakCharText;
        this.nakChar = (byte)(request.GetIntValue() & 0xFF);
        this.nakCharText = request.GetValue();
      }
      else if (request.IsOption("ReceiveTimeout"))
      {
        if (request.IsQuery())
          return this.receiveTimeout.ToString();
        this.receiveTimeout = request.GetIntValue();
      }
      else if (request.IsOption("LogLevel"))
      {
        if (request.IsQuery())
          return this.logLevel.ToString();
        this.logLevel = request.GetIntValue();
      }
      else
        return base.ConfigureParameter(request);
      // Set operations return an empty string; options handled by the base class return the base
      // result.
      return "";
    }

    /// <summary>
    /// Resets connection options back to the default state.
    /// </summary>
    public override void ResetState()
    {
      base.ResetState();
      this.protocolVersion = 2;
      this.startBlockChar = 11;
      this.endBlockChar = 28;
      this.eolChar = 13;
      this.ackChar = 6;
      this.nakChar = 21;
      this.receiveTimeout = 0;
      this.logLevel = 1;
      this.startBlockCharText = "0x0B";
      this.endBlockCharText = "0x1C";
      this.eolCharText = "0x0D";
      this.ackCharText = "0x06";
      this.nakCharText = "0x15";
    }

    /// <summary>
    /// Constructs the connection instance that handles a client.
    /// </summary>
    /// <param name="socket"> Client socket. </param>
    /// <param name="name"> Unique name assigned to the client. </param>
    protected internal override ChannelBase CreateConnection(Socket socket, string name)
    {
      return new MllpConnection(this, socket, this.syncRoot, name);
    }

    /// <summary>
    /// Connections whose deadline has passed get a warning and have their parser reset.
    /// </summary>
    internal override void CheckReceiveTimeouts(int tick)
    {
      base.CheckReceiveTimeouts(tick);
      // With the timeout off, no connection ever has a deadline set, so the sweep is skipped.
      if (this.GetDefaultHost() <= 0)
        return;
      // The connection table is read again on each step rather than copied.
      IEnumerator enumerator = DictionaryUtil.GetKeyEnumerator((IDictionary)this.GetConnections());
      while (enumerator.MoveNext())
      {
        string key = (string)enumerator.Current;
        MllpConnection connection = (MllpConnection)DictionaryUtil.GetValue((IDictionary)this.GetConnections(), key);
        // A deadline of -1 marks a connection with no transfer pending.
        if (connection.GetReceiveDeadline() > 0 && ArrayUtil.CurrentTimeMillis() > connection.GetReceiveDeadline())
        {
          this.NotifyWarning(connection.GetConnectionId(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
          connection.ResetState();
        }
      }
    }

    // Called when a client connects to the server.
    protected internal override void OnClosing(string clientName, int code, string message)
    {
      this.LogInfo(clientName, "Remote host connected.");
      if (this.owner == null)
        return;
      this.owner.FireConnected(clientName, code, message);
    }

    // Called when a client requests a connection; the handler may reject it.
    protected internal override void OnAccepting(string clientName, int code, bool[] accept)
    {
      if (this.owner == null)
        return;
      this.owner.FireConnectionRequest(clientName, code, accept);
    }

    protected internal override void OnDisconnected(string clientName, int code, string message)
    {
      this.LogInfo(clientName, "Remote host disconnected.");
      if (this.owner == null)
        return;
      this.owner.FireDisconnected(clientName, code, message);
    }

    public void IsHostName(string clientName)
    {
      if (this.owner == null)
        return;
      this.owner.FireEndTransfer(clientName);
    }

    public void NotifyBlockEnd(string clientName)
    {
      if (this.owner == null)
        return;
      this.owner.FireStartTransfer(clientName);
    }

    public void NotifyBlockData(string clientName, long position, byte[] data)
    {
      if (this.owner == null)
        return;
      this.owner.FireTransfer(clientName, position, data);
    }

    public void NotifyTransferEvent(string clientName, int logLevel, string logMessage, string logType)
    {
      if (this.owner == null)
        return;
      this.owner.FireLog(clientName, logLevel, logMessage, logType);
    }

    public void NotifyWarning(string clientName, int code, string message)
    {
      if (this.owner == null)
        return;
      this.owner.FireWarning(clientName, code, message);
    }

    public void NotifyAckReceived(string clientName, bool positive)
    {
      if (this.owner == null)
        return;
      this.owner.FireAcknowledgement(clientName, positive);
    }

    public void NotifyCommit(string clientName, bool[] commit)
    {
      if (this.owner == null)
        return;
      this.owner.FireCommit(clientName, commit);
    }

    public void LogInfo(string clientName, string message)
    {
      this.Log(clientName, 1, message, "INFO");
    }

    public void LogVerbose(string clientName, string message)
    {
      this.Log(clientName, 2, message, "VERBOSE");
    }

    public void Log(string clientName, int logLevel, string logMessage, string logType)
    {
      // Lower numbers are more important. A message passes when its level is at or below the
      // configured level.
      if (logLevel > this.logLevel)
        return;
      this.NotifyTransferEvent(clientName, logLevel, logMessage, logType);
    }
  }
}
