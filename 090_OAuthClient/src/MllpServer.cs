using System;
using System.Collections;
using System.Net.Sockets;

namespace OAuthClient {
  /// <summary>
  /// Accepts MLLP connections and holds the settings shared by all of them. MllpConnection reads
  /// the framing bytes, version and timeout through the getters below when it parses, so a change
  /// applies to every open connection. Events are forwarded to an IServerListener owner.
  /// </summary>
  internal sealed class MllpServer : OftpSessionBase {
    /**
     * <summary>Variable <c>receiveTimeout</c> stores the value of the ReceiveTimeout setting.</summary>
     */
    private int receiveTimeout = 0;

    /**
     * <summary>Variable <c>listener</c> stores the object that is informed of events.</summary>
     */
    private IServerListener listener;
    /// <summary>
    /// Variable <c>mllpVersion</c> stores the MLLP version in use.
    /// </summary>
    private int mllpVersion = 2;
    /// <summary>
    /// Variable <c>startBlockChar</c> stores the start block character.
    /// </summary>
    private byte startBlockChar = 0x0B;
    /// <summary>
    /// Variable <c>endBlockChar</c> stores the end block character.
    /// </summary>
    private byte endBlockChar = 0x1C;
    /// <summary>
    /// Variable <c>eolChar</c> stores the EOL character.
    /// </summary>
    private byte eolChar = 0x0D;
    /// <summary>
    /// Variable <c>ackChar</c> stores the ACK character.
    /// </summary>
    private byte ackChar = 0x06;
    /// <summary>
    /// Variable <c>nakChar</c> stores the NAK character.
    /// </summary>
    private byte nakChar = 0x15;

    /// <summary>
    /// Variable <c>logLevel</c> stores the value of the LogLevel setting.
    /// </summary>
    private int logLevel = 1;

    /// <summary>
    /// Variable <c>startBlockCharHex</c> stores the start block character as hex text.
    /// </summary>
    private string startBlockCharHex = "0x0B";
    /// <summary>
    /// Variable <c>endBlockCharHex</c> stores the end block character as hex text.
    /// </summary>
    private string endBlockCharHex = "0x1C";
    /// <summary>
    /// Variable <c>eolCharHex</c> stores the EOL character as hex text.
    /// </summary>
    private string eolCharHex = "0x0D";
    /// <summary>
    /// Variable <c>ackCharHex</c> stores the ACK character as hex text.
    /// </summary>
    private string ackCharHex = "0x06";
    /// <summary>
    /// Variable <c>nakCharHex</c> stores the NAK character as hex text.
    /// </summary>
    private string nakCharHex = "0x15";

    /// <summary>
    /// Constructs and initializes an instance of <c>MllpServer</c>.
    /// </summary>
    public MllpServer(object owner, object syncObject)
     : base(owner, syncObject) {
      // Without an IServerListener owner, every event and log message is dropped.
      if (owner is IServerListener) {
        listener = (IServerListener)owner;
      }
    }

    public bool UsesMllpVersion2() {
      return mllpVersion == 2;
    }

    public int GetReceiveTimeout() {
      return receiveTimeout;
    }

    public byte GetStartBlockChar() {
      return startBlockChar;
    }

    public Byte GetEndBlockChar() {
      return endBlockChar;
    }

    public byte GetEolChar() {
      return eolChar;
    }

    public byte GetAckChar() {
      return ackChar;
    }

    public byte GetNakChar() {
      return nakChar;
    }

    /// <summary>
    /// Reads or sets the value of the specified custom property.
    /// </summary>
    /// <param name="setting">The setting to read or apply.</param>
    /// <returns>The current value when queried, otherwise "".</returns>
    protected internal override string ApplySetting(SettingReader setting) {
      if (setting.Is("StartBlockChar")) {
        if (setting.IsQuery()) {
          return startBlockCharHex;
        }
        // Only the low byte is kept, while the hex string is stored exactly as supplied for later
        // queries.
        startBlockChar = (byte)(setting.GetInt() & 0xFF);
        startBlockCharHex = setting.GetString();
      }
      else if (setting.Is("EndBlockChar")) {
        if (setting.IsQuery()) {
          return endBlockCharHex;
        }
        endBlockChar = (byte)(setting.GetInt() & 0xFF);
        endBlockCharHex = setting.GetString();
      }
      else if (setting.Is("EOLChar")) {
        if (setting.IsQuery()) {
          return eolCharHex;
        }
        eolChar = (byte)(setting.GetInt() & 0xFF);
        eolCharHex = setting.GetString();
      }
      else if (setting.Is("ACKChar")) {
        if (setting.IsQuery()) {
          return ackCharHex;
        }
        ackChar = (byte)(setting.GetInt() & 0xFF);
        ackCharHex = setting.GetString();
      }
      else if (setting.Is("NAKChar")) {
        if (setting.IsQuery()) {
          return nakCharHex;
        }
        nakChar = (byte)(setting.GetInt() & 0xFF);
        nakCharHex = setting.GetString();
      }
      else if (setting.Is("ReceiveTimeout")) {
        if (setting.IsQuery()) {
          return "" + receiveTimeout;
        }
        // In seconds. A value of 0 or less turns off both the scheduling in connections and the
        // expiry scan in CheckTimeouts.
        receiveTimeout = setting.GetInt();
      }
      else if (setting.Is("LogLevel")) {
        if (setting.IsQuery()) {
          return "" + logLevel;
        }
        logLevel = setting.GetInt();
      }
      else {
        // Unknown names go to the base class, and its result is returned.
        return base.ApplySetting(setting);
      }
      return "";
    }

    /// <summary>
    /// Resets the state of the object.
    /// </summary>
    public override void ResetState() {
      base.ResetState();
      mllpVersion = 2;
      startBlockChar = 0x0B;
      endBlockChar = 0x1C;
      eolChar = 0x0D;
      ackChar = 0x06;
      nakChar = 0x15;
      receiveTimeout = 0;
      startBlockCharHex = "0x0B";
      endBlockCharHex = "0x1C";
      eolCharHex = "0x0D";
      ackCharHex = "0x06";
      nakCharHex = "0x15";
      logLevel = 1;
    }

    /// <summary>
    /// Overrides the core creation, so that we can return an instance of <c>MllpConnection</c>.
    /// </summary>
    protected internal override DataConnectionBase CreateConnection(Socket socket, string connectionId) {
      // Every connection gets this server and its SyncRoot, so connection parsing and the timeout
      // scan use the same lock.
      return new MllpConnection(this, socket, SyncRoot, connectionId);
    }

    /// <summary>
    /// Overrides the base Tick method to check each connection for an expired receive timeout.
    /// </summary>
    internal override void CheckTimeouts(int ticks) {
      base.CheckTimeouts(ticks);
      // When the timeout is off, the scan is skipped. A deadline left from earlier then stays
      // unexpired until the next block clears it.
      if (GetReceiveTimeout() > 0) {
        IEnumerator keys = OAuthClient.ArrayHelper.GetKeys(GetConnections());
        while (keys.MoveNext()) {
          string key = (string)keys.Current;
          // The cast assumes every connection came from CreateConnection.
          MllpConnection connection = (MllpConnection)ArrayHelper.GetValue(GetConnections(), key);
          // Strict "greater than": a connection is expired only after its deadline has passed, and
          // deadlines of -1 or 0 are skipped.
          if (connection.GetTimeoutDeadline() > 0 && BufferCopier.CurrentTimeMillis() > connection.GetTimeoutDeadline()) {
            NotifyError(connection.GetConnectionId(), 671, "Receive Timeout. Client failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
            // Clearing also resets the connection's block state, so the error fires once per
            // stalled block.
            connection.ClearTimeout();
          }
        }
      }
    }

    /// <summary>
    /// Informs the listener that a remote host connected.
    /// </summary>
    protected internal override void OnConnected(string connectionId, int port, string address) {
      LogInfo(connectionId, "Remote host connected.");
      if (listener != null) {
        listener.OnConnected(connectionId, port, address);
      }
    }

    /// <summary>
    /// Passes a commit on to the listener.
    /// </summary>
    protected internal override void OnCommit(string connectionId, int port, bool[] commit) {
      if (listener != null) {
        listener.OnCommit(connectionId, port, commit);
      }
    }

    /// <summary>
    /// Informs the listener that a remote host disconnected.
    /// </summary>
    protected internal override void OnDisconnected(string connectionId, int code, string message) {
      LogInfo(connectionId, "Remote host disconnected.");
      if (listener != null) {
        listener.OnDisconnected(connectionId, code, message);
      }
    }

    /// <summary>
    /// Informs the listener that a block was received.
    /// </summary>
    public void NotifyUnframedData(string connectionId) {
      if (listener != null) {
        listener.OnUnframedData(connectionId);
      }
    }

    /// <summary>
    /// Informs the listener that block data begins.
    /// </summary>
    public void NotifyEolReceived(string connectionId) {
      if (listener != null) {
        listener.OnEolReceived(connectionId);
      }
    }

    /// <summary>
    /// Informs the listener of received block data.
    /// </summary>
    public void NotifyBlockData(string connectionId, long totalBytes, byte[] data) {
      if (listener != null) {
        listener.OnBlockData(connectionId, totalBytes, data);
      }
    }

    /// <summary>
    /// Passes a log message on to the listener.
    /// </summary>
    public void NotifyConnectionEvent(string connectionId, int level, string message, string levelName) {
      if (listener != null) {
        listener.OnConnectionEvent(connectionId, level, message, levelName);
      }
    }

    /// <summary>
    /// Informs the listener of an error.
    /// </summary>
    public void NotifyError(string connectionId, int code, string message) {
      if (listener != null) {
        listener.OnError(connectionId, code, message);
      }
    }

    /// <summary>
    /// Informs the listener that a commit acknowledgement was received.
    /// </summary>
    public void NotifyHeaderDetected(string connectionId, bool positive) {
      if (listener != null) {
        listener.OnHeaderDetected(connectionId, positive);
      }
    }

    /// <summary>
    /// Informs the listener of the commit result of a received block.
    /// </summary>
    public void NotifyCommitResult(string connectionId, bool[] commit) {
      if (listener != null) {
        listener.OnCommitResult(connectionId, commit);
      }
    }

    /// <summary>
    /// This routine writes the specified message to the log.
    /// </summary>
    public void LogInfo(string connectionId, string message) {
      Log(connectionId, 1, message, "INFO");
    }

    /// <summary>
    /// This routine writes the specified message to the log.
    /// </summary>
    public void LogVerbose(string connectionId, string message) {
      Log(connectionId, 2, message, "VERBOSE");
    }

    /// <summary>
    /// This routine writes the specified message to the log.
    /// </summary>
    public void Log(string connectionId, int level, string message, string levelName) {
      // Level 1 is INFO and 2 is VERBOSE; a message is passed on only when its level is at or
      // below LogLevel.
      if (level > logLevel) {
        return;
      }
      NotifyConnectionEvent(connectionId, level, message, levelName);
    }
  }
}
