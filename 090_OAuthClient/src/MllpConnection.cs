using System;
using System.Net.Sockets;


namespace OAuthClient {
  /// <summary>
  /// Handles one connection accepted by MllpServer. It uses the same state machine as MllpClient,
  /// but it reads framing bytes, version and timeout from the server, so a server setting affects
  /// every connection.
  /// </summary>
  internal sealed class MllpConnection : SessionBase2 {
    /** 
     * <summary>Variable <c>outputStream</c> stores the stream that received data is written to.</summary>
     */
    private DataStream outputStream = null;
    /**
     * <summary>Variable <c>server</c> stores the server that owns this connection.</summary>
     */
    private MllpServer server;

    /**
     * <summary>Variable <c>fileSink</c> stores the file that received data is currently written to.</summary>
     */
    private DataStream fileSink = null;
    /**
     * <summary>Variable <c>blockState</c> stores the state of the block being received.</summary>
     */
    private int blockState = 0;

    /**
     * <summary>Variable <c>positiveClose</c> is set when a positive commit acknowledgement was received.</summary>
     */
    private bool positiveClose = false;
    /**
     * <summary>Variable <c>negativeClose</c> is set when a negative commit acknowledgement was received.</summary>
     */
    private bool negativeClose = false;
    /// <summary>
    /// Variable <c>outputFile</c> stores the path of the output file.
    /// </summary>
    private string outputFile = "";
    /// <summary>
    /// Variable <c>outputData</c> stores the received data.
    /// </summary>
    private ByteQueue outputData = new ByteQueue();
    /**
     * <summary>
     * Variable <c>timeoutDeadline</c> represents the date/time when the 
     * next ReceiveTimeout date/time should expire at.
     * </summary>
     */
    private long timeoutDeadline = -1;
    /// <summary>
    /// Variable <c>bytesReceived</c> stores the number of bytes received in the current block.
    /// </summary>
    private long bytesReceived = -1;

    /// <summary>
    /// Variable <c>line</c> stores the current line.
    /// </summary>
    private string line = "";

    /// <summary>
    /// Variable <c>buffer</c> stores a byte buffer.
    /// </summary>
    private byte[] buffer = ConfigBase.EmptyBytes;

    /// <summary>
    /// Variable <c>headerBuffer</c> stores data buffered while checking for a commit acknowledgement.
    /// </summary>
    private ByteQueue headerBuffer = new ByteQueue();

    /// <summary>
    /// Constructs and initializes an instance of <c>MllpConnection</c>.
    /// </summary>
    internal MllpConnection(MllpServer server, Socket socket, object syncRoot, string connectionId)
     : base(server, socket, syncRoot, connectionId) {
      this.server = server;
    }

    /// <summary>
    /// Processes data received from the remote host.
    /// </summary>
    /// <param name="data">The data received.</param>
    /// <param name="isLast">Passed on to the base method.</param>
    public override void OnDataReceived(byte[] data, bool isLast) {
      // Holds the shared lock while parsing, so server ticks that read or clear this connection's
      // state cannot interleave with it.
      lock (SyncRoot) {
        base.OnDataReceived(data, isLast);
        try {
          // The timeout is read from the server at each arrival, so a changed ReceiveTimeout
          // applies from the next chunk onwards.
          if (server.GetReceiveTimeout() > 0) {
            ScheduleTimeout(server.GetReceiveTimeout());
          }
          ProcessData(data);
        }
        catch (Exception ex) {
          HandleException(ex);
        }
      }
    }

    /// <summary>
    /// Processes MLLP data making up complete transfers.
    /// </summary>
    /// <param name="data">The data to process.</param>
    private void ProcessData(byte[] data) {
      server.LogVerbose(GetConnectionId(), "Receiving " + data.Length + " bytes of data.");
      int offset = 0;
      while (offset < data.Length) {
        switch (blockState) {
          case 0:
            // Prepare for a new block, look for the start block character.
            int startIndex = IndexOfByte(data, server.GetStartBlockChar(), offset);
            if (startIndex != offset) {
              byte[] skipped = (startIndex < 0) ? StringUtil.SubArray(data, offset, data.Length - offset) : StringUtil.SubArray(data, offset, startIndex - offset);
              server.NotifyError(GetConnectionId(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ToHex(skipped) + ").");
              server.LogInfo(GetConnectionId(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.ToHex(skipped) + ").");
              if (startIndex < 0) {
                // When no start character is found, the rest of the chunk is dropped and the call
                // ends.
                return;
              }
            }
            server.LogVerbose(GetConnectionId(), "Received a start block character.");
            bytesReceived = 0;
            outputData.Clear();
            // The offset stays on the start character because the four-byte acknowledgement check
            // includes it.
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
                // From here on, data refers to the merged buffer and not to the received chunk.
                data = headerBuffer.ToArray();
                headerBuffer.Clear();
                offset = 0;
              }
              byte[] header = StringUtil.SubArray(data, offset, 4);
              if (StringUtil.BytesEqual(header, this.GetPositiveAck())) {
                positiveClose = true;
                blockState = 0;
                server.NotifyHeaderDetected(GetConnectionId(), true);
                offset += 4;
              }
              else if (StringUtil.BytesEqual(header, this.GetNegativeAck())) {
                negativeClose = true;
                blockState = 0;
                server.NotifyHeaderDetected(GetConnectionId(), false);
                offset += 4;
              }
              else {
                server.NotifyEolReceived(GetConnectionId());
                if (GetOutputFilePath().Length > 0 && GetOutputStream() == null) {
                  // A file sink is opened per block when a path is set and no output stream is set.
                  fileSink = new FileByteSink(GetOutputFilePath());
                }
                // Skips the start block character so that it does not become part of the payload.
                offset++;
                blockState = 2;
              }
            }
            break;
          case 2:
            int endIndex = IndexOfByte(data, server.GetEndBlockChar(), offset);
            int count = (endIndex < 0) ? (data.Length - offset) : (endIndex - offset);
            byte[] block = StringUtil.SubArray(data, offset, count);
            // Counts payload bytes only; the listener receives the running total for the block.
            bytesReceived += count;
            server.LogVerbose(GetConnectionId(), "Received " + count + " bytes of data.");
            server.NotifyBlockData(GetConnectionId(), bytesReceived, block);
            // A failed write throws out of the loop with blockState still at 2.
            WriteReceivedData(block, endIndex >= 0);
            if (endIndex >= 0) {
              server.LogVerbose(GetConnectionId(), "Received an end block character.");
              blockState = 3;
            }
            offset = (endIndex >= 0) ? (endIndex + 1) : data.Length;
            break;
          case 3:
            bool[] commit = new bool[] { true };
            // A non-EOL byte is left unconsumed and is parsed again in state 0.
            if (data[offset] != server.GetEolChar()) {
              // The next byte after the end block was not the expected final EOL character.
              server.NotifyError(GetConnectionId(), 671, "An EOL character was not received immediately after the end block character.");
              server.LogInfo(GetConnectionId(), "An EOL character was not received immediately after the end block character.");
              // The listener may change commit[0] before the reply is chosen.
              commit = new bool[] { false };
            }
            else {
              server.LogVerbose(GetConnectionId(), "Received an EOL character.");
              offset++;
            }
            server.NotifyUnframedData(GetConnectionId());
            if (server.UsesMllpVersion2()) {
              server.NotifyCommitResult(GetConnectionId(), commit);
              if (commit[0]) {
                server.LogInfo(GetConnectionId(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                Send(GetPositiveAck());
              }
              else {
                server.LogInfo(GetConnectionId(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                Send(GetNegativeAck());
              }
            }
            server.LogInfo(GetConnectionId(), "Received data successfully.");
            blockState = 0;
            break;
        }
      }
      // A block left unfinished keeps its deadline, so the server tick can expire it.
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
      if (GetOutputStream() != null) {
        server.LogInfo(GetConnectionId(), "Writing received data to the output stream.");
        GetOutputStream().Write(data);
        return;
      }
      else if (fileSink != null) {
        try {
          server.LogInfo(GetConnectionId(), "Writing received data to the output file \"" + GetOutputFilePath() + "\").");
          fileSink.Write(data);
        }
        catch (Exception ex) {
          // Close errors are swallowed so that the original write exception is the one thrown
          // again.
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
          // After a failed write fileSink is already null, so this close does not run again.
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
      server.LogInfo(GetConnectionId(), "Writing received data to OutputData.");
      outputData.Append(data);
    }

    /// <summary>
    /// Sets the timeoutDeadline and bytesReceived variables to -1, and 
    /// resets the blockState variable to 0.
    /// </summary>
    public void ClearTimeout() {
      // Called when the server expires the timeout. Returning to state 0 drops the partial block
      // and its buffered bytes, and closes fileSink.
      timeoutDeadline = -1;
      bytesReceived = -1;
      blockState = 0;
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

    /// <summary>
    /// Closes the output file when the remote host disconnected during a transfer.
    /// </summary>
    public override void OnDisconnected(int code, string message) {
      base.OnDisconnected(code, message);
      // The file is closed only when the connection drops partway through a block.
      if (blockState != 0 && fileSink != null) {
        server.NotifyError(GetConnectionId(), 672, "A network interruption forced the closure of the file stream.");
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

    /// <summary>
    /// Gets the path of the output file.
    /// </summary>
    /// <returns>The path of the output file.</returns>
    public string GetOutputFilePath() {
      return outputFile;
    }

    /// <summary>
    /// Gets the output stream.
    /// </summary>
    /// <returns>The output stream.</returns>
    public DataStream GetOutputStream() {
      return outputStream;
    }

    /// <summary>
    /// Returns the date/time at which the receive timeout expires.
    /// </summary>
    /// <returns>The receive timeout date/time, or -1 when none is set.</returns>
    /// <remarks>Internal for namespace.</remarks>
    public long GetTimeoutDeadline() {
      return timeoutDeadline;
    }

    /// <summary>
    /// Sets the next receive timeout date/time.
    /// </summary>
    /// <remarks>Internal for namespace.</remarks>
    public void ScheduleTimeout(long seconds) {
      // Seconds are turned into milliseconds: 10 seconds at 500000 ms gives a deadline of 510000.
      timeoutDeadline = BufferCopier.CurrentTimeMillis() + (seconds * 1000);
    }

    /// <summary>
    /// Find the index of a MLLP character searching from a specfified start index into an array that represents a byte list.
    /// </summary>
    /// <param name="bytes">The byte list</param>
    /// <param name="value">The byte representation of the MLLP character.</param>
    /// <param name="offset">the start index in the byte list to search from.</param>
    /// <returns>The index of the MLLP character, or -1 if it cannot be found after the offset.</returns>
    private int IndexOfByte(byte[] bytes, byte value, int offset) {
      // An offset past the end is treated as not found.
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
    /// Built from the server's current settings on every call.
    /// </summary>
    private byte[] GetPositiveAck() {
      return new byte[] { server.GetStartBlockChar(), server.GetAckChar(), server.GetEndBlockChar(), server.GetEolChar() };
    }

    private byte[] GetNegativeAck() {
      return new byte[] { server.GetStartBlockChar(), server.GetNakChar(), server.GetEndBlockChar(), server.GetEolChar() };
    }
  }
}
