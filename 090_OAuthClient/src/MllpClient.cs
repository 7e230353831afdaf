using System;
using System.Net.Sockets;


namespace OAuthClient {
  /// <summary>
  /// Receives framed blocks over a client connection. A block is the start block character, the
  /// payload, the end block character and the EOL character. After the EOL character, version 2
  /// answers with a four-byte commit acknowledgement. Four-byte frames holding only the ACK or NAK
  /// character are acknowledgements from the peer, not payload. All framing bytes can be changed
  /// through ApplySetting.
  /// </summary>
  internal sealed class MllpClient : DataConnectionBase {
    /** 
     * <summary>Variable <c>outputStream</c> stores the stream that received data is written to.</summary>
     */
    private DataStream outputStream = null;
    /** 
     * <summary>Variable <c>fileSink</c> stores the file that received data is currently written to.</summary>
     */
    private DataStream fileSink = null;
    /** 
     * <summary>Variable <c>inputStream</c> stores the input stream.</summary>
     */
    private DataStream inputStream = null;

    /**
     * <summary>Variable <c>positiveClose</c> is set when a positive commit acknowledgement was received.</summary>
     */
    private bool positiveClose = false;
    /**
     * <summary>Variable <c>negativeClose</c> is set when a negative commit acknowledgement was received.</summary>
     */
    private bool negativeClose = false;

    /**
     * <summary>Variable <c>blockState</c> stores the state of the block being received.</summary>
     */
    private int blockState = 0;
    /**
     * <summary>Variable <c>receiveTimeout</c> stores the value of the ReceiveTimeout setting.</summary>
     */
    private int receiveTimeout = 0;

    /**
     * <summary>Variable <c>listener</c> stores the object that is informed of events.</summary>
     */
    private IClientListener listener;
    /// <summary>
    /// Variable <c>outputFile</c> stores the path of the output file.
    /// </summary>
    private string outputFile = "";
    /// <summary>
    /// Variable <c>outputData</c> stores the received data.
    /// </summary>
    private ByteQueue outputData = new ByteQueue();
    /// <summary>
    /// Variable <c>headerBuffer</c> stores data buffered while checking for a commit acknowledgement.
    /// </summary>
    private ByteQueue headerBuffer = new ByteQueue();
    /// <summary>
    /// Variable <c>line</c> stores the current line.
    /// </summary>
    private string line = "";

    /// <summary>
    /// Variable <c>buffer</c> stores a byte buffer.
    /// </summary>
    private byte[] buffer = ConfigBase.EmptyBytes;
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
    /// Variable <c>bytesReceived</c> stores the number of bytes received in the current block.
    /// </summary>
    private int bytesReceived = -1;
    /// <summary>
    /// Variable <c>timeoutDeadline</c> stores the time at which the receive timeout expires.
    /// </summary>
    private long timeoutDeadline = -1;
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
    /// Constructs and initializes an instance of <c>MllpClient</c>.
    /// </summary>
    public MllpClient(object owner, object syncObject)
     : base(owner, syncObject) {
      // The owner receives events only when it implements IClientListener; otherwise every Notify
      // and On method below does nothing.
      if (owner is IClientListener) {
        listener = (IClientListener)owner;
      }
    }

    /**
     * <summary>Gets the path of the output file.</summary>
     * 
     * <returns>The path of the output file.</returns>
     */
    public string GetOutputFilePath() {
      return outputFile;
    }

    /**
     * <summary>Gets the output stream.</summary>
     * 
     * <returns>The output stream.</returns>
     */
    public DataStream GetOutputStream() {
      return outputStream;
    }

    /**
     * <summary>
     * Returns the next Receive Timeout end date/time.
     * </summary>
     * 
     * <returns>
     * The next Receive Timeout end date/time.
     * </returns>
     */
    public long GetTimeoutDeadline() {
      return timeoutDeadline;
    }

    /**
     * <summary>
     * Sets the next Receive Timeout end date/time.
     * </summary>
     */
    public void ScheduleTimeout(long seconds) {
      // The argument is in seconds and the deadline is in milliseconds, so 30 seconds set at
      // 1000000 ms gives a deadline of 1030000.
      timeoutDeadline = BufferCopier.CurrentTimeMillis() + (seconds * 1000);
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
        // Only the low eight bits are kept, so 0x10B becomes 0x0B. The hex text keeps the string
        // exactly as supplied, so a query returns what was set and not the masked byte.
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
          // ReceiveTimeout is in seconds; 0 or less disables the deadline because OnDataReceived
          // only schedules one when it is positive.
          return "" + receiveTimeout;
        }
        receiveTimeout = setting.GetInt();
      }
      else if (setting.Is("LogLevel")) {
        if (setting.IsQuery()) {
          return "" + logLevel;
        }
        logLevel = setting.GetInt();
      }
      else {
        // Unknown names go to the base class, and its answer is returned for them.
        return base.ApplySetting(setting);
      }
      return "";
    }

    /// <summary>
    /// Resets the state of the object.
    /// </summary>
    public override void ResetState() {
      base.ResetState();
      inputStream = null;
      line = "";
      // The field starts as the shared empty array, but after a reset it is null.
      buffer = null;
      mllpVersion = 2;
      startBlockChar = 0x0B;
      endBlockChar = 0x1C;
      eolChar = 0x0D;
      ackChar = 0x06;
      nakChar = 0x15;
      positiveClose = false;
      negativeClose = false;
      startBlockCharHex = "0x0B";
      endBlockCharHex = "0x1C";
      eolCharHex = "0x0D";
      ackCharHex = "0x06";
      nakCharHex = "0x15";

      outputStream = null;
      outputFile = "";
      // Only the contents of outputData are cleared; headerBuffer and fileSink are left as they
      // are.
      outputData.Clear();
      blockState = 0;
      bytesReceived = -1;
      receiveTimeout = 0;
      timeoutDeadline = -1;
      logLevel = 1;
    }

    /// <summary>
    /// Overrides the base Tick method to provide a hook so the input stream can monitor data reception.
    /// </summary>
    internal override void CheckTimeout(int ticks) {
      base.CheckTimeout(ticks);
      // A deadline of -1 or 0 means no transfer is being timed. The check uses strict "greater
      // than", so a tick that lands exactly on the deadline does not fire.
      if (GetTimeoutDeadline() > 0 && BufferCopier.CurrentTimeMillis() > GetTimeoutDeadline()) {
        this.OnError(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
        // Returning to state 0 throws away the partial block and its buffered bytes, so the next
        // bytes must begin with a start block character, and the open file is closed. Clearing the
        // deadline keeps the error from repeating on every tick.
        blockState = 0;
        timeoutDeadline = -1;
        headerBuffer.Clear();
        if (fileSink != null) {
          try {
            fileSink.Close();
          }
          catch (Exception) {
          }
          finally {
            fileSink = null;
          }
        }
      }
    }

    public override void OnDataReceived(byte[] data, bool isLast) {
      try {
        // Each arrival pushes the deadline forward, so the timeout measures silence between chunks
        // rather than the length of the whole transfer.
        if (receiveTimeout > 0) {
          ScheduleTimeout(receiveTimeout);
        }
        this.ProcessData(data);
      }
      catch (Exception ex) {
        // Errors from processing go to HandleException and are not thrown back to the socket
        // layer, so one bad chunk does not end the receive loop here.
        HandleException(ex);
      }
    }

    /// <summary>
    /// Processes MLLP data making up complete transfers.
    /// </summary>
    /// <param name="data">The data to process.</param>
    private void ProcessData(byte[] data) {
      LogVerbose("Receiving " + data.Length + " bytes of data.");
      int offset = 0;
      // A chunk can end in the middle of any state. The state lives in blockState and
      // headerBuffer, and parsing resumes there with the next chunk.
      while (offset < data.Length) {
        switch (blockState) {
          case 0:
            // Prepare for a new block, look for the start block character.
            int startIndex = IndexOfByte(data, startBlockChar, offset);
            // Bytes before the start block character are reported in hex and dropped. If the chunk
            // has no start character at all, the whole rest of it is dropped and the method
            // returns.
            if (startIndex != offset) {
              byte[] skipped = (startIndex < 0) ? StringUtil.SubArray(data, offset, data.Length - offset) : StringUtil.SubArray(data, offset, startIndex - offset);
              this.OnError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ToHex(skipped) + ").");
              LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ToHex(skipped) + ").");
              if (startIndex < 0) {
                return;
              }
            }
            LogVerbose("Received a start block character.");
            bytesReceived = 0;
            outputData.Clear();
            // The offset stays on the start character because state 1 compares four bytes that
            // begin with it.
            offset = startIndex;
            blockState = 1;
            break;
          case 1:
            // Look for version 2 positive/negative close protocols.
            // There must be 4 bytes left; StartBlockChar, PositiveCommit/NegativeCommit, EndBlockChar, EOLChar.
            if (headerBuffer.Count() + data.Length - offset < 4) {
              // In the case where not enough input data has arrived to check for these bytes, buffer the input data.
              // We will try to check again next cycle.
              headerBuffer.Append(StringUtil.SubArray(data, offset, data.Length - offset));
              offset = data.Length;
            }
            else {
              // If there is already some input data buffered, check the start of it for the protocol, and then start
              // checking from the last read buffered start position.
              if (headerBuffer.Count() > 0) {
                headerBuffer.Append(StringUtil.SubArray(data, offset, data.Length - offset));
                // The merged array replaces data for the rest of this call, so later states index
                // into it and not into the caller's chunk.
                data = headerBuffer.ToArray();
                headerBuffer.Clear();
                offset = 0;
              }
              byte[] header = StringUtil.SubArray(data, offset, 4);
              if (StringUtil.BytesEqual(header, this.GetPositiveAck())) {
                // An acknowledgement frame resets to state 0 and writes nothing to the output. The
                // close flags are set here and never cleared outside ResetState.
                positiveClose = true;
                blockState = 0;
                NotifyHeader(true);
                offset += 4;
              }
              else if (StringUtil.BytesEqual(header, this.GetNegativeAck())) {
                negativeClose = true;
                blockState = 0;
                NotifyHeader(false);
                offset += 4;
              }
              else {
                NotifyUnknownData();
                // A new file sink is opened for each data block when an output path is configured
                // and no output stream is set.
                if (GetOutputFilePath().Length > 0 && GetOutputStream() == null) {
                  fileSink = new FileByteSink(GetOutputFilePath());
                }
                // Moves past the start block character, so the payload begins at the next byte.
                offset++;
                blockState = 2;
              }
            }
            break;
          case 2:
            int endIndex = IndexOfByte(data, endBlockChar, offset);
            // With no end character in this chunk, everything that is left is payload. For
            // example, at offset 5 in a 20-byte chunk, count is 15 and the block stays open.
            int count = (endIndex < 0) ? (data.Length - offset) : (endIndex - offset);
            byte[] block = StringUtil.SubArray(data, offset, count);
            // Starts from 0, set in state 0, so the total counts payload bytes only and not the
            // framing bytes.
            bytesReceived += count;
            LogVerbose("Received " + count + " bytes of data.");
            ProcessBlock(bytesReceived, block);
            // The write happens before the state changes. A failed write throws out of the loop
            // and leaves blockState at 2.
            WriteReceivedData(block, endIndex >= 0);
            if (endIndex >= 0) {
              LogVerbose("Received an end block character.");
              // The end character is consumed, but the EOL character may arrive in the next chunk.
              // State 3 reads data[offset] only when the loop guard shows a byte is there.
              blockState = 3;
            }
            offset = (endIndex >= 0) ? (endIndex + 1) : data.Length;
            break;
          case 3:
            bool[] commit = new bool[] { true };
            // The byte after the end character is not consumed when it is not EOL. State 0 then
            // re-reads it as a start character or as skipped data.
            if (data[offset] != eolChar) {
              // The next byte after the end block was not the expected final EOL character.
              this.OnError(671, "An EOL character was not received immediately after the end block character.");
              LogInfo("An EOL character was not received immediately after the end block character.");
              // A one-element array is passed to the listener, which may change commit[0] to
              // choose between ACK and NAK.
              commit = new bool[] { false };
            }
            else {
              LogVerbose("Received an EOL character.");
              offset++;
            }
            NotifyBlockEnd();
            // Only version 2 acknowledges blocks; under other versions the block ends silently.
            if (mllpVersion == 2) {
              NotifyCommit(commit);
              if (commit[0]) {
                LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                // Built from the current settings, so the reply matches the byte layout that
                // GetPositiveAck and GetNegativeAck expect.
                Send(new byte[] { startBlockChar, ackChar, endBlockChar, eolChar });
              }
              else {
                LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                Send(new byte[] { startBlockChar, nakChar, endBlockChar, eolChar });
              }
            }
            LogInfo("Received data successfully.");
            blockState = 0;
            break;
        }
      }
      // The deadline is cleared only when the chunk ends between blocks. A block left partway
      // keeps its deadline running.
      if (blockState == 0) {
        timeoutDeadline = -1;
      }
    }

    /// <summary>
    /// Writes received data bytes to the output stream, the output file or the output buffer.
    /// </summary>
    /// <param name="data">The data to write.</param>
    /// <param name="isComplete">True when the end of the block was received; the output file is then closed.</param>
    private void WriteReceivedData(byte[] data, bool isComplete) {
      // The output stream takes priority. When it is set, no file is written and outputData stays
      // empty.
      if (GetOutputStream() != null) {
        LogInfo("Writing received data to the output stream.");
        GetOutputStream().Write(data);
        return;
      }
      else if (fileSink != null) {
        try {
          LogInfo("Writing received data to the output file \"" + GetOutputFilePath() + "\".");
          fileSink.Write(data);
        }
        catch (Exception ex) {
          // On a write failure the sink is closed and dropped before the exception is thrown
          // again. Errors while closing are swallowed so that they do not hide the write error.
          try {
            fileSink.Close();
          }
          catch (Exception) {
          }
          finally {
            fileSink = null;
          }
          throw ex;
        }
        finally {
          // This runs even after a failed write, but fileSink is already null then, so it does not
          // close the sink a second time.
          if (isComplete && fileSink != null) {
            try {
              fileSink.Close();
            }
            catch (Exception) {
            }
            finally {
              fileSink = null;
            }
          }
        }
        return;
      }
      LogInfo("Writing received data to OutputData.");
      // With no stream or file, payload builds up in memory; it is cleared at the next start block
      // character.
      outputData.Append(data);
    }

    /// <summary>
    /// Overrides the base method to inform the listener that the input stream has connected as part of a client connection.
    /// </summary>
    /// <param name="port">The local port of the connection.</param>
    /// <param name="address">The local address of the connection.</param>
    public override void OnConnected(int port, string address) {
      LogInfo("Remote host connected.");
      if (listener != null) {
        listener.OnConnected(port, address);
      }
    }

    /// <summary>
    /// Overrides the base method to pass a connection event on to the listener.
    /// </summary>
    public override void OnConnectionEvent(string connectionId, int code, string message, string detail) {
      if (listener != null) {
        listener.OnConnectionEvent(connectionId, code, message);
      }
    }

    /// <summary>
    /// Overrides the base method to inform the listener that an error has occured.
    /// </summary>
    public override void OnError(int code, string message) {
      if (listener != null) {
        listener.OnError(code, message);
      }
    }

    /// <summary>
    /// Overrides the base method to inform the listener that the remote host disconnected.
    /// </summary>
    public override void OnDisconnected(int code, string message) {
      base.OnDisconnected(code, message);
      LogInfo("Remote host disconnected.");
      // The file is closed only when the link drops partway through a block. Between blocks the
      // file was already closed by WriteReceivedData.
      if (blockState != 0 && fileSink != null) {
        this.OnError(672, "A network interruption forced the closure of the file stream.");
        try {
          fileSink.Close();
        }
        catch (Exception) {
        }
        finally {
          fileSink = null;
        }
      }
      if (listener != null) {
        listener.OnDisconnected(code, message);
      }
    }

    /// <summary>
    /// Fires the log event if log listener is set.
    /// </summary>
    public override void OnLog(int level, string message, string levelName) {
      if (listener != null) {
        listener.OnLog(level, message, levelName);
      }
    }

    /// <summary>
    /// Informs the listener that a commit acknowledgement was received.
    /// </summary>
    public void NotifyHeader(bool positive) {
      if (listener != null) {
        listener.OnHeader(positive);
      }
    }

    /// <summary>
    /// Informs the listener of the commit result of a received block.
    /// </summary>
    public void NotifyCommit(bool[] commit) {
      if (listener != null) {
        listener.OnCommit(commit);
      }
    }

    /// <summary>
    /// Informs the listener that block data begins.
    /// </summary>
    public void NotifyUnknownData() {
      if (listener != null) {
        listener.OnUnknownData();
      }
    }

    /// <summary>
    /// Informs the listener of received block data.
    /// </summary>
    public void ProcessBlock(long totalBytes, byte[] data) {
      if (listener != null) {
        listener.OnBlock(totalBytes, data);
      }
    }

    /// <summary>
    /// Informs the listener that a block was received.
    /// </summary>
    public void NotifyBlockEnd() {
      if (listener != null) {
        listener.OnBlockEnd();
      }
    }

    /// <summary>
    /// Find the index of a MLLP character searching from a specfified start index into an array that represents a byte list.
    /// </summary>
    /// <param name="bytes">The byte list</param>
    /// <param name="value">The byte representation of the MLLP character.</param>
    /// <param name="offset">the start index in the byte list to search from.</param>
    /// <returns>The index of the MLLP character, or -1 if it cannot be found after the offset.</returns>
    private int IndexOfByte(byte[] bytes, byte value, int offset) {
      // An offset at or past the end returns -1, which callers treat the same as "not found".
      if (bytes == null || bytes.Length == 0 || offset >= bytes.Length) {
        return -1;
      }
      for (int index = offset; index < bytes.Length; index++) {
        if (bytes[index] == value) {
          return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// A new array is built on each call, so a setting changed mid-transfer takes effect on the
    /// next comparison or reply.
    /// </summary>
    private byte[] GetPositiveAck() {
      return (new byte[] { startBlockChar, ackChar, endBlockChar, eolChar });
    }

    private byte[] GetNegativeAck() {
      return (new byte[] { startBlockChar, nakChar, endBlockChar, eolChar });
    }

    /// <summary>
    /// This routine writes the specified message to the log.
    /// </summary>
    private void LogInfo(string message) {
      Log(1, message, "INFO");
    }

    /// <summary>
    /// This routine writes the specified message to the log.
    /// </summary>
    private void LogVerbose(string message) {
      Log(2, message, "VERBOSE");
    }

    /// <summary>
    /// This routine writes the specified message to the log.
    /// </summary>
    private void Log(int level, string message, string levelName) {
      // Level 1 is INFO and 2 is VERBOSE. A message is delivered only when its level is at or
      // below LogLevel, so LogLevel 0 silences both.
      if (level > logLevel) {
        return;
      }
      OnLog(level, message, levelName);
    }
  }
}
