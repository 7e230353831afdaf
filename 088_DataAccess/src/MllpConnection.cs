/*
 * Parses one accepted socket's bytes into MLLP blocks with the same four-state machine as the
 * client channel. Parser state, pending bytes and the current block's sink are kept per
 * connection, while the framing bytes, receive timeout and protocol version are read live from the
 * owning MllpServer. OnDataReceived runs under the shared syncRoot lock, arms the deadline and
 * calls ProcessData; when the server's receive timeout is positive, its CheckReceiveTimeouts calls
 * ResetState once the deadline passes. Events, warnings and log lines go through the server tagged
 * with this connection's id, and acknowledgement frames are sent back on this socket.
 */
using System;
using System.Net.Sockets;

namespace DataAccess
{
  // Represents a connected client.
  internal sealed class MllpConnection : SecureConnection
  {
    private string outputFileName = "";
    private DigestState outputData = new DigestState();
    private DataStream outputStream = null;
    private long receiveDeadline = -1L;
    private long bytesReceived = -1L;
    private string inputFileName = "";
    private byte[] inputData = EmptyBytes.Value;
    /// <summary>
    /// Bytes from a start character that were too few to compare with a 4-byte acknowledgement
    /// frame; joined with the next buffer.
    /// </summary>
    private DigestState pendingData = new DigestState();
    private DataStream fileStream = null;
    /// <summary>
    /// Per-connection parser state: 0 seeks a start character, 1 sits on it, 2 is in block data, 3
    /// follows the end character.
    /// </summary>
    private int state = 0;
    private MllpServer server = null;
    private bool ackReceived = false;
    private bool nakReceived = false;

    internal MllpConnection(MllpServer server, Socket socket, object syncRoot, string name) : base(server, socket, syncRoot, name)
    {
      // Kept to read framing settings and to route events; the server's syncRoot is also passed to
      // the base.
      this.server = server;
    }

    /// <summary>
    /// OnDataReceived is called when the client receives data.
    /// </summary>
    /// <param name="data"> Received data. </param>
    /// <param name="isText"> If true, received data is text.</param>
    public override void OnDataReceived(byte[] data, bool isText)
    {
      // The server passes its own syncRoot to each connection it creates, so data handling on
      // connections sharing it runs one at a time.
      lock (this.syncRoot)
      {
        base.OnDataReceived(data, isText);
        try
        {
          // GetDefaultHost returns the server's receive timeout in seconds; when positive, each
          // buffer pushes this connection's deadline forward.
          if (this.server.GetDefaultHost() > 0)
            this.SetReceiveDeadline(this.server.GetDefaultHost());
          this.ProcessData(data);
        }
        catch (Exception ex)
        {
          this.HandleException(ex);
        }
      }
    }

    private void ProcessData(byte[] buffer)
    {
      this.server.LogVerbose(this.GetConnectionId(), "Receiving " + buffer.Length + " bytes of data.");
      int index = 0;
      while (index < buffer.Length)
      {
        switch (this.state)
        {
          case 0:
            // The start character is read from the server on each pass, so a changed setting
            // applies to the next search.
            int startIndex = this.IndexOf(buffer, this.server.GetStartBlockChar(), index);
            if (startIndex != index)
            {
              byte[] skipped = startIndex < 0 ? StringUtil2.SubArray(buffer, index, buffer.Length - index) : StringUtil2.SubArray(buffer, index, startIndex - index);
              this.server.NotifyWarning(this.GetConnectionId(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil2.ToHex(skipped) + ").");
              this.server.LogInfo(this.GetConnectionId(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil2.ToHex(skipped) + ").");
              if (startIndex < 0)
                return;
            }
            this.server.LogVerbose(this.GetConnectionId(), "Received a start block character.");
            this.bytesReceived = 0L;
            this.outputData.Clear();
            // index stays on the start character because the 4-byte acknowledgement frames begin
            // with it.
            index = startIndex;
            this.state = 1;
            break;
          case 1:
            // Fewer than four bytes available counting pending ones: they are held until the next
            // buffer decides between acknowledgement and data.
            if (this.pendingData.GetLength() + buffer.Length - index < 4)
            {
              this.pendingData.Append(StringUtil2.SubArray(buffer, index, buffer.Length - index));
              index = buffer.Length;
              break;
            }
            if (this.pendingData.GetLength() > 0)
            {
              this.pendingData.Append(StringUtil2.SubArray(buffer, index, buffer.Length - index));
              buffer = this.pendingData.ToArray();
              this.pendingData.Clear();
              index = 0;
            }
            byte[] frame = StringUtil2.SubArray(buffer, index, 4);
            if (StringUtil2.BytesEqual(frame, this.GetAckBytes()))
            {
              this.ackReceived = true;
              this.state = 0;
              this.server.NotifyAckReceived(this.GetConnectionId(), true);
              index += 4;
              break;
            }
            if (StringUtil2.BytesEqual(frame, this.GetNakBytes()))
            {
              this.nakReceived = true;
              this.state = 0;
              this.server.NotifyAckReceived(this.GetConnectionId(), false);
              index += 4;
              break;
            }
            // server.NotifyBlockEnd raises the owner's start-transfer event for this connection.
            this.server.NotifyBlockEnd(this.GetConnectionId());
            if (this.GetOutputFileName().Length > 0 && this.GetOutputStream() == null)
              this.fileStream = new FileByteStream(this.GetOutputFileName());
            // Skips the start character so block data begins after it.
            ++index;
            this.state = 2;
            break;
          case 2:
            int endIndex = this.IndexOf(buffer, this.server.GetEndBlockChar(), index);
            int count = endIndex < 0 ? buffer.Length - index : endIndex - index;
            byte[] chunk = StringUtil2.SubArray(buffer, index, count);
            // Cumulative position reported with each chunk, for example 10 then 15 for chunks of
            // 10 and 5 bytes.
            this.bytesReceived += count;
            this.server.LogVerbose(this.GetConnectionId(), "Received " + count + " bytes of data.");
            this.server.NotifyBlockData(this.GetConnectionId(), this.bytesReceived, chunk);
            this.WriteReceivedData(chunk, endIndex >= 0);
            if (endIndex >= 0)
            {
              this.server.LogVerbose(this.GetConnectionId(), "Received an end block character.");
              this.state = 3;
            }
            index = endIndex >= 0 ? endIndex + 1 : buffer.Length;
            break;
          case 3:
            // An array so the owner's commit handler can change it; a missing EOL makes it false,
            // leaves index in place and the byte is rescanned in state 0.
            bool[] commit = new bool[1]{ true };
            if (buffer[index] != this.server.GetEolChar())
            {
              this.server.NotifyWarning(this.GetConnectionId(), 671, "An EOL character was not received immediately after the end block character.");
              this.server.LogInfo(this.GetConnectionId(), "An EOL character was not received immediately after the end block character.");
              commit = new bool[1];
            }
            else
            {
              this.server.LogVerbose(this.GetConnectionId(), "Received an EOL character.");
              ++index;
            }
            // server.IsHostName raises the owner's end-transfer event for this connection.
            this.server.IsHostName(this.GetConnectionId());
            if (this.server.IsProtocolVersion2())
            {
              this.server.NotifyCommit(this.GetConnectionId(), commit);
              if (commit[0])
              {
                this.server.LogInfo(this.GetConnectionId(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                // The same frames used to recognise incoming acknowledgements are sent as the
                // reply.
                this.SendBytes(this.GetAckBytes());
              }
              else
              {
                this.server.LogInfo(this.GetConnectionId(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                this.SendBytes(this.GetNakBytes());
              }
            }
            this.server.LogInfo(this.GetConnectionId(), "Received data successfully.");
            this.state = 0;
            break;
        }
      }
      // The deadline is cleared only when the buffer ends between blocks; a block in progress
      // keeps it.
      if (this.state != 0)
        return;
      this.receiveDeadline = -1L;
    }

    /// <summary>
    /// Chooses one sink per chunk: output stream, then open file, else outputData; the file is
    /// closed after the chunk that ends the block, and a write failure closes it before rethrowing.
    /// </summary>
    private void WriteReceivedData(byte[] data, bool lastChunk)
    {
      if (this.GetOutputStream() != null)
      {
        this.server.LogInfo(this.GetConnectionId(), "Writing received data to the output stream.");
        this.GetOutputStream().Write(data);
      }
      else if (this.fileStream != null)
      {
        try
        {
          this.server.LogInfo(this.GetConnectionId(), "Writing received data to the output file \"" + this.GetOutputFileName() + "\").");
          this.fileStream.Write(data);
        }
        catch (Exception ex)
        {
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
        this.server.LogInfo(this.GetConnectionId(), "Writing received data to OutputData.");
        this.outputData.Append(data);
      }
    }

    /// <summary>
    /// Called by the server's timeout sweep. The parser returns to searching for a start character.
    /// Buffered partial bytes are dropped and any open file is closed.
    /// </summary>
    public void ResetState()
    {
      // Close errors are ignored and the field is nulled so the next block can open a new file.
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
      this.pendingData.Clear();
      this.receiveDeadline = -1L;
      // Stays -1 until the next start character sets it to 0.
      this.bytesReceived = -1L;
      this.state = 0;
    }

    // Called when the client has disconnected from the remote host.
    public override void OnRemoteDisconnected(int code, string message)
    {
      base.OnRemoteDisconnected(code, message);
      // Only a file left open in the middle of a block is closed, with a warning.
      if (this.state != 0 && this.fileStream != null)
      {
        this.server.NotifyWarning(this.GetConnectionId(), 672, "A network interruption forced the closure of the file stream.");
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

    /// <summary>
    /// Sets the receive deadline to the given number of seconds from now for this connection.
    /// </summary>
    /// <param name="seconds"> Receive timeout in seconds. </param>
    public void SetReceiveDeadline(long seconds)
    {
      this.receiveDeadline = ArrayUtil.CurrentTimeMillis() + seconds * 1000L;
    }

    /// <summary>
    /// Linear scan from startPosition; -1 for a null or empty array, a start at or past the end, or
    /// no match.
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
    /// Returns the positive commit acknowledgement (ACK) frame.
    /// </summary>
    private byte[] GetAckBytes()
    {
      // Rebuilt from the server's current settings on each call.
      return new byte[4]
      {
        this.server.GetStartBlockChar(),
        this.server.GetAckChar(),
        this.server.GetEndBlockChar(),
        this.server.GetEolChar()
      };
    }

    /// <summary>
    /// Returns the negative commit acknowledgement (NAK) frame.
    /// </summary>
    private byte[] GetNakBytes()
    {
      // server.Stop returns the NAK character.
      return new byte[4]
      {
        this.server.GetStartBlockChar(),
        this.server.Stop(),
        this.server.GetEndBlockChar(),
        this.server.GetEolChar()
      };
    }
  }
}
