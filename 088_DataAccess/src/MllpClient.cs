/*
 * Parses bytes from one server into MLLP blocks with a four-state machine whose state field
 * persists across calls. State 0 seeks the start block character, 1 tells a 4-byte ACK or NAK
 * frame from a data block, 2 copies data up to the end block character, and 3 checks the EOL byte
 * and, when protocolVersion is 2, answers with an ACK or NAK frame. OnDataReceived arms a receive
 * deadline and hands each buffer to ProcessData, and CheckReceiveTimeout drops a block whose
 * deadline passes. Block data goes to an output stream, a file or outputData, and events reach the
 * owning component when one is set.
 */
using System;

namespace DataAccess
{
  /// <summary>
  ///  Implements a Minimal Lower Layer Protocol (MLLP) client channel that receives framed data blocks and answers them with commit acknowledgements.
  /// </summary>
  internal sealed class MllpClient : ChannelBase
  {
    private DataStream outputStream = null;
    private DataStream fileStream = null;
    private DataStream inputStream = null;
    /// <summary>
    /// Set only when state 1 recognises an incoming ACK frame, and cleared by ResetState.
    /// </summary>
    private bool ackReceived;
    private bool nakReceived;
    /// <summary>
    /// Parser state kept between buffers: 0 waits for a start block character, 1 sits on a start
    /// character, 2 is inside block data, 3 follows the end block character.
    /// </summary>
    private int state;
    /// <summary>
    /// Receive timeout in seconds; a value of 0 or less leaves OnDataReceived setting no deadline.
    /// </summary>
    private int receiveTimeout;
    private string outputFileName = "";
    /// <summary>
    /// Holds block data in memory when neither an output stream nor an output file is in use;
    /// cleared at each start block character.
    /// </summary>
    private DigestState outputData = new DigestState();
    /// <summary>
    /// Bytes from a start character onward that were too few to compare with a 4-byte ACK or NAK
    /// frame; joined with the next buffer in state 1.
    /// </summary>
    private DigestState pendingData = new DigestState();
    private string inputFileName = "";
    private byte[] inputData = EmptyBytes.Value;
    private int protocolVersion = 2;
    private byte startBlockChar = 11;
    private byte endBlockChar = 28;
    private byte eolChar = 13;
    private byte ackChar = 6;
    private byte nakChar = 21;
    /// <summary>
    /// Running count of data bytes in the current block, passed as the position of each transfer
    /// event; -1 until the first start character.
    /// </summary>
    private int bytesReceived = -1;
    /// <summary>
    /// Absolute time in milliseconds, compared with ArrayUtil.CurrentTimeMillis; values of 0 or
    /// less are ignored by CheckReceiveTimeout.
    /// </summary>
    private long receiveDeadline = -1L;
    /// <summary>
    /// Messages whose level exceeds this are dropped by Log; 1 passes INFO, 2 also passes VERBOSE.
    /// </summary>
    private int logLevel = 1;
    /// <summary>
    /// Text form of each framing byte as last set, returned by queries in ConfigureParameter
    /// instead of the byte itself.
    /// </summary>
    private string startBlockCharText = "0x0B";
    private string endBlockCharText = "0x1C";
    private string eolCharText = "0x0D";
    private string ackCharText = "0x06";
    private string nakCharText = "0x15";
    private MllpClientComponent owner = null;

    /// <summary>
    /// Constructs a new MLLP client instance and assigns the given owner.
    /// </summary>
    /// <param name="owner"> Owning component. </param>
    /// <param name="parent"> Connection parent. </param>
    public MllpClient(object owner, object parent) : base(owner, parent)
    {
      // Any other owner type leaves owner null, and every event forwarder then does nothing.
      if (owner is MllpClientComponent)
        this.owner = (MllpClientComponent)owner;
    }

    // Returns the name of the file that received data is written to.
    public string GetOutputFileName()
    {
      return this.outputFileName;
    }

    public DataStream GetOutputStream()
    {
      return this.outputStream;
    }

    // Returns the receive deadline, or -1 when none is set.
    public long GetReceiveDeadline()
    {
      return this.receiveDeadline;
    }

    // Sets the receive deadline to the given number of seconds from now.
    public void SetReceiveDeadline(long seconds)
    {
      // Seconds are scaled to milliseconds, so 30 gives the current time plus 30000.
      this.receiveDeadline = ArrayUtil.CurrentTimeMillis() + seconds * 1000L;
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
        // Only the low 8 bits are kept, so a value of 267 (0x10B) becomes 11 (0x0B); the text is
        // stored as given and is what a later query returns.
        this.startBlockChar = (byte)(request.GetIntValue() & 0xFF);
        this.startBlockCharText = request.GetValue();
      }
      else if (request.IsOption("EndBlockChar"))
      {
        if (request.IsQuery())
          return endBlockCharText;
        this.endBlockChar = (byte)(request.GetIntValue() & 0xFF);
        endBlockCharText = request.GetValue();
      }
      else if (request.IsOption("EOLChar"))
      {
        if (request.IsQuery())
          return eolCharText;
        this.eolChar = (byte)(request.GetIntValue() & 0xFF);
        eolCharText = request.GetValue();
      }
      else if (request.IsOption("ACKChar"))
      {
        if (request.IsQuery())
          return ackCharText;
        this.ackChar = (byte)(request.GetIntValue() & 0xFF);
        ackCharText = request.GetValue();
      }
      else if (request.IsOption("NAKChar"))
      {
        if (request.IsQuery())
          return nakCharText;
        this.nakChar = (byte)(request.GetIntValue() & 0xFF);
        nakCharText = request.GetValue();
      }
      else if (request.IsOption("ReceiveTimeout"))
      {
        if (request.IsQuery())
          return receiveTimeout.ToString();
        // Stored in seconds and applied on the next OnDataReceived; a deadline already set keeps
        // its value.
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
      this.inputStream = null;
      this.inputFileName = "";
      this.inputData = null;
      this.protocolVersion = 2;
      this.startBlockChar = 11;
      this.endBlockChar = 28;
      this.eolChar = 13;
      this.ackChar = 6;
      this.nakChar = 21;
      this.ackReceived = false;
      this.nakReceived = false;
      this.startBlockCharText = "0x0B";
      this.endBlockCharText = "0x1C";
      this.eolCharText = "0x0D";
      this.ackCharText = "0x06";
      this.nakCharText = "0x15";
      this.outputStream = null;
      this.outputFileName = "";
      this.outputData.Clear();
      // Partial ACK/NAK bytes are dropped too, so they are not joined to the next frame.
      this.pendingData.Clear();
      // Back to seeking a start character, so a block in progress is abandoned.
      this.state = 0;
      this.bytesReceived = -1;
      this.receiveTimeout = 0;
      this.receiveDeadline = -1L;
      this.logLevel = 1;
    }

    internal override void CheckReceiveTimeout(int tick)
    {
      base.CheckReceiveTimeout(tick);
      // Acts only when a deadline is set (greater than 0) and the current time has passed it.
      if (this.GetReceiveDeadline() > 0 && ArrayUtil.CurrentTimeMillis() > this.GetReceiveDeadline())
      {
        this.OnWarning(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
        // The parser goes back to searching for a start block character, and the partial block is
        // dropped. An open output file is closed here.
        this.state = 0;
        // Clearing the deadline stops the warning from repeating on later ticks until new data
        // arrives.
        this.receiveDeadline = -1L;
        this.pendingData.Clear();
        if (this.fileStream != null)
        {
          try
          {
            // Close errors are swallowed and the field is nulled regardless, so a later block can
            // open a new file.
            this.fileStream.Close();
          }
          catch (Exception)
          {
          }
          finally
          {
            this.fileStream = null;
          }
        }
      }
    }

    /// <summary>
    /// OnDataReceived is called when the client receives data.
    /// </summary>
    /// <param name="data"> Received data. </param>
    /// <param name="isText"> If true, received data is text. </param>
    public override void OnDataReceived(byte[] data, bool isText)
    {
      try
      {
        // Each arriving buffer pushes the deadline forward, so the timeout measures the gap since
        // the last data, not the length of the whole block.
        if (this.receiveTimeout > 0)
          this.SetReceiveDeadline(this.receiveTimeout);
        this.ProcessData(data);
      }
      catch (Exception ex)
      {
        // Failures from parsing or writing, including a rethrown file write error, end up here
        // instead of reaching the caller.
        this.HandleException(ex);
      }
    }

    /// <summary>
    /// Walks the buffer with index, letting each state consume some bytes and switch state until
    /// the buffer is used up; a block may span many calls and one call may hold several blocks.
    /// </summary>
    private void ProcessData(byte[] buffer)
    {
      this.LogVerbose("Receiving " + buffer.Length + " bytes of data.");
      int index = 0;
      while (index < buffer.Length)
      {
        switch (this.state)
        {
          case 0:
            int startIndex = this.IndexOf(buffer, this.startBlockChar, index);
            // Bytes before the start character, or the whole rest of the buffer when none is
            // found, are reported and discarded.
            if (startIndex != index)
            {
              byte[] skipped = startIndex < 0 ? StringUtil2.SubArray(buffer, index, buffer.Length - index) : StringUtil2.SubArray(buffer, index, startIndex - index);
              this.OnWarning(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil2.ToHex(skipped) + ").");
              this.LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil2.ToHex(skipped) + ").");
              // No start character is left in this buffer, so parsing stops and state 0 carries
              // over to the next call.
              if (startIndex < 0)
                return;
            }
            this.LogVerbose("Received a start block character.");
            this.bytesReceived = 0;
            this.outputData.Clear();
            // index stays on the start character because state 1 compares four bytes beginning
            // with it against the ACK and NAK frames.
            index = startIndex;
            this.state = 1;
            break;
          case 1:
            // Fewer than four bytes available counting pending ones: for example a buffer ending
            // 0B 06 is held whole, and a next buffer starting 1C 0D completes the ACK frame.
            if (this.pendingData.GetLength() + buffer.Length - index < 4)
            {
              this.pendingData.Append(StringUtil2.SubArray(buffer, index, buffer.Length - index));
              index = buffer.Length;
              break;
            }
            if (this.pendingData.GetLength() > 0)
            {
              this.pendingData.Append(StringUtil2.SubArray(buffer, index, buffer.Length - index));
              // The pending bytes begin with the start character, so the joined array lines up at
              // index 0 for the frame check.
              buffer = this.pendingData.ToArray();
              this.pendingData.Clear();
              index = 0;
            }
            byte[] frame = StringUtil2.SubArray(buffer, index, 4);
            // A 4-byte start, ACK, end, EOL sequence is the peer's acknowledgement, not a data
            // block, and the parser returns to state 0 after it.
            if (StringUtil2.BytesEqual(frame, this.GetAckBytes()))
            {
              this.ackReceived = true;
              this.state = 0;
              this.NotifyAckReceived(true);
              index += 4;
              break;
            }
            if (StringUtil2.BytesEqual(frame, this.GetNakBytes()))
            {
              this.nakReceived = true;
              this.state = 0;
              this.NotifyAckReceived(false);
              index += 4;
              break;
            }
            // Not an acknowledgement, so this start character opens a data block.
            this.NotifyBlockStart();
            // An output file is opened only when a file name is set and no output stream is set.
            if (this.GetOutputFileName().Length > 0 && this.GetOutputStream() == null)
              this.fileStream = new FileByteStream(this.GetOutputFileName());
            // Skips the start character; block data begins after it.
            ++index;
            this.state = 2;
            break;
          case 2:
            int endIndex = this.IndexOf(buffer, this.endBlockChar, index);
            // Without an end character in this buffer, every remaining byte is block data and the
            // block continues in the next call.
            int count = endIndex < 0 ? buffer.Length - index : endIndex - index;
            byte[] chunk = StringUtil2.SubArray(buffer, index, count);
            // Cumulative, so chunks of 10 and 5 bytes report positions 10 and 15.
            this.bytesReceived += count;
            this.LogVerbose("Received " + count + " bytes of data.");
            this.NotifyBlockData(this.bytesReceived, chunk);
            // The second argument tells the writer whether this chunk ends the block, so an output
            // file can be closed after it.
            this.WriteReceivedData(chunk, endIndex >= 0);
            if (endIndex >= 0)
            {
              this.LogVerbose("Received an end block character.");
              this.state = 3;
            }
            // Moves past the end character, which is never passed to the writers.
            index = endIndex >= 0 ? endIndex + 1 : buffer.Length;
            break;
          case 3:
            // Passed as an array so the owner's commit handler can change the element; its value
            // after NotifyCommit picks ACK or NAK.
            bool[] commit = new bool[1]{ true };
            if (buffer[index] != this.eolChar)
            {
              this.OnWarning(671, "An EOL character was not received immediately after the end block character.");
              this.LogInfo("An EOL character was not received immediately after the end block character.");
              // A new array defaults to false, so a missing EOL leads to a NAK; index is not
              // advanced and that byte is rescanned in state 0.
              commit = new bool[1];
            }
            else
            {
              this.LogVerbose("Received an EOL character.");
              ++index;
            }
            this.NotifyBlockEnd();
            if (this.protocolVersion == 2)
            {
              this.NotifyCommit(commit);
              if (commit[0])
              {
                this.LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                // The reply uses the current framing bytes in the same layout that GetAckBytes
                // matches on input.
                this.SendBytes(new byte[4]
                {
                  this.startBlockChar,
                  this.ackChar,
                  this.endBlockChar,
                  this.eolChar
                });
              }
              else
              {
                this.LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                this.SendBytes(new byte[4]
                {
                  this.startBlockChar,
                  this.nakChar,
                  this.endBlockChar,
                  this.eolChar
                });
              }
            }
            this.LogInfo("Received data successfully.");
            this.state = 0;
            break;
        }
      }
      // A block still in progress keeps its deadline; the deadline is cleared only when the buffer
      // ends between blocks.
      if (this.state != 0)
        return;
      this.receiveDeadline = -1L;
    }

    /// <summary>
    /// Sends a chunk to one sink, chosen in order: the output stream, then the open file, else
    /// outputData.
    /// </summary>
    private void WriteReceivedData(byte[] data, bool lastChunk)
    {
      if (this.GetOutputStream() != null)
      {
        this.LogInfo("Writing received data to the output stream.");
        this.GetOutputStream().Write(data);
      }
      else if (this.fileStream != null)
      {
        try
        {
          this.LogInfo("Writing received data to the output file \"" + this.GetOutputFileName() + "\".");
          this.fileStream.Write(data);
        }
        catch (Exception ex)
        {
          // On a write failure the file is closed and forgotten before the exception is rethrown
          // toward OnDataReceived, so the finally below finds fileStream null.
          try
          {
            if (this.fileStream != null)
              this.fileStream.Close();
          }
          catch (Exception)
          {
          }
          finally
          {
            this.fileStream = null;
          }
          throw ex;
        }
        finally
        {
          // Runs after both success and failure; the file is closed once the chunk ending the
          // block is written.
          if (lastChunk)
          {
            if (this.fileStream != null)
            {
              try
              {
                this.fileStream.Close();
              }
              catch (Exception)
              {
              }
              finally
              {
                this.fileStream = null;
              }
            }
          }
        }
      }
      else
      {
        this.LogInfo("Writing received data to OutputData.");
        this.outputData.Append(data);
      }
    }

    // Called when the client has connected to a remote host.
    public override void OnRemoteConnected(int code, string message)
    {
      this.LogInfo("Remote host connected.");
      if (this.owner != null)
        this.owner.FireConnected(code, message);
    }

    // Called when a network error occurs.
    public override void OnTransferEvent(string methodName, int error, string errorDescription, string message)
    {
      if (this.owner != null)
        this.owner.FireError(methodName, error, errorDescription);
    }

    // Called when a warning condition is encountered.
    public override void OnWarning(int code, string message)
    {
      if (this.owner != null)
        this.owner.FireWarning(code, message);
    }

    // Called when the client has disconnected from the remote host.
    public override void OnRemoteDisconnected(int code, string message)
    {
      base.OnRemoteDisconnected(code, message);
      this.LogInfo("Remote host disconnected.");
      // Only a file left open in the middle of a block is closed here, with a warning.
      if (this.state != 0 && this.fileStream != null)
      {
        this.OnWarning(672, "A network interruption forced the closure of the file stream.");
        try
        {
          this.fileStream.Close();
        }
        catch (Exception)
        {
        }
        finally
        {
          this.fileStream = null;
        }
      }
      if (this.owner == null)
        return;
      this.owner.FireDisconnected(code, message);
    }

    // Called when a log message is produced.
    public override void OnLog(int logLevel, string logMessage, string logType)
    {
      if (this.owner == null)
        return;
      this.owner.FireLog(logLevel, logMessage, logType);
    }

    /// <summary>
    /// Each Notify method forwards to the owner's matching event and does nothing when owner is
    /// null.
    /// </summary>
    public void NotifyAckReceived(bool positive)
    {
      if (this.owner == null)
        return;
      this.owner.FireAcknowledgement(positive);
    }

    public void NotifyCommit(bool[] commit)
    {
      if (this.owner == null)
        return;
      this.owner.FireCommit(commit);
    }

    public void NotifyBlockStart()
    {
      if (this.owner == null)
        return;
      this.owner.FireStartTransfer();
    }

    public void NotifyBlockData(long position, byte[] data)
    {
      if (this.owner == null)
        return;
      this.owner.FireTransfer(position, data);
    }

    public void NotifyBlockEnd()
    {
      if (this.owner == null)
        return;
      this.owner.FireEndTransfer();
    }

    /// <summary>
    /// Linear scan from startPosition; returns -1 for a null or empty array, a start at or past the
    /// end, or no match.
    /// </summary>
    private int IndexOf(byte[] bytes, byte value, int startPosition)
    {
      if (bytes == null || bytes.Length == 0 || startPosition >= bytes.Length)
        return -1;
      for (int index = startPosition; index < bytes.Length; ++index)
      {
        if (bytes[index] == value)
          return index;
      }
      return -1;
    }

    /// <summary>
    /// Built on each call from the current settings, so a changed framing byte applies to the next
    /// comparison.
    /// </summary>
    private byte[] GetAckBytes()
    {
      return new byte[4]
      {
        this.startBlockChar,
        this.ackChar,
        this.endBlockChar,
        this.eolChar
      };
    }

    private byte[] GetNakBytes()
    {
      return new byte[4]
      {
        this.startBlockChar,
        this.nakChar,
        this.endBlockChar,
        this.eolChar
      };
    }

    private void LogInfo(string message)
    {
      this.Log(1, message, "INFO");
    }

    private void LogVerbose(string message)
    {
      this.Log(2, message, "VERBOSE");
    }

    private void Log(int logLevel, string logMessage, string logType)
    {
      // Higher levels are more detailed; with logLevel 1 a VERBOSE message (level 2) is dropped,
      // and 0 drops both.
      if (logLevel > this.logLevel)
        return;
      this.OnLog(logLevel, logMessage, logType);
    }
  }
}
