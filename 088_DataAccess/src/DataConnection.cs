/*
 * Carries one data transfer over its own socket for a ResponseSink2 session, either listening for
 * the peer or connecting out, and optionally passes the bytes through a Compressor. An integer
 * state, changed by QueueData, ResumeSending, MarkConnecting and OnConnectResult, records whether
 * the socket is up and whether a send or a receive was asked for, so either event may come first.
 * Run works on its own thread while holding syncRoot and sends either queued bytes or a send
 * stream. Incoming bytes arrive through OnDataReceived and go into the receive stream. Progress,
 * results, errors and log lines go to the session, and Destroy ends everything by setting state 8
 * and dropping the session.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using DataAccess;

namespace DataAccess {
/// <summary>
/// State codes as set in this class: 0 after Run ends, 1 worker started, 2 connecting, 3 connected
/// with nothing requested, 4 send queued before connect, 5 connected and sending, 6 receive asked
/// before connect, 7 connected and receiving, 8 finished or destroyed.
/// </summary>
internal sealed class DataConnection : TcpListenerBase {
  // The connection that owns this data connection.
  ResponseSink2 session;

  // Member variables used for sending data.
  byte[] pendingData;
  /// <summary>
  /// Run reads this in buffer-sized chunks, then closes it and sets it to null when the send ends,
  /// whether or not it failed.
  /// </summary>
  DataStream sendStream;

  // Member variables used for receiving data.
  DataStream receiveStream;
  bool compressionEnabled = false;
  /// <summary>
  /// The send and receive paths test this for null to decide whether to compress or decompress, so
  /// it exists only between SetCompression(true) and a disable or disconnect.
  /// </summary>
  Compressor compressor;
  // Control variable used for the data transfer thread.
  Thread workerThread;

  // Member variables to indicate the state of the connection.
  int state;

  // Member variables used for a file transaction.
  long transferredBytes;
  /// <summary>
  /// When it is positive, Run copies it into transferredBytes so that progress counts include the
  /// skipped part. For example, offset 1000 followed by a 500-byte chunk reports 1500. Run resets
  /// it to 0 on exit.
  /// </summary>
  long restartOffset;

  // Return value after operation is completed
  int resultCode;
  /// <summary>
  /// Reset to 0 and empty before each receive and file send. A nonzero code marks a failure and is
  /// what NotifyTransferFinished reports.
  /// </summary>
  string resultDescription = "";

  // Indicates whether the data connection listens for the client instead of connecting to it.
  bool passiveMode = true;

  // Level of ModeZ
  int compressionLevel = 7;

  // Constructs a data connection for the specified connection.
  public DataConnection(ResponseSink2 j, object z) : base(z) {
    session = j;
    nA(false);
    // Initializing the buffer.
    WK(EmptyBytes.hmj);
    Wt(65536);
    Y(100, 1);
    TraceSwitch.sv(true);
  }

  // Turns ModeZ compression on or off for this data connection.
  public void SetCompression(bool j) {
    compressionEnabled = j;
    if (j == true) {
      compressor = new Compressor();
      // Maps the 0-9 level onto 0-6 with truncation: the default 7 gives 7/9*6 = 4.67, so 4; 9
      // gives 6; 1 gives 0.
      compressor.q((int)(compressionLevel / 9.0 * (double)6));
      // Repeats the constructor's nA(false) and WK calls each time compression is switched on.
      nA(false);
      WK(EmptyBytes.hmj);
    }
    else {
      if (compressor != null) {
        // Releases the compressor before dropping it; disabling with no compressor does nothing.
        compressor.U();
        compressor = null;
      }
    }
  }

  public int GetCompressionLevel() {
    return compressionLevel;
  }

  public void SetCompressionLevel(int j) {
    compressionLevel = j;
    if (compressor != null) {
      // Without a compressor the level is only stored and is applied at the next
      // SetCompression(true).
      compressor.q((int)(compressionLevel / 9.0 * (double)6));
    }
  }

  public long GetRestartOffset() {
    return restartOffset;
  }

  public void SetRestartOffset(long j) {
    restartOffset = j;
  }

  // Starts the transfer thread, either listening for the client or connecting to it.
  public void StartWorker(bool j) {
    passiveMode = j;
    // State 1 until MarkConnecting or OnConnectResult moves it on.
    state = 1;
    try {
      workerThread = new Thread(Run);
      // A foreground thread keeps the process alive until Run returns.
      workerThread.IsBackground = false;
      if (passiveMode == true) {
        // Passive mode listens through SetActive(true); active mode connects through U(true,
        // false). In both cases the thread starts only after this setup succeeds.
        eF(false);
        SetActive(true);
      }
      else {
        eF(false);
        U(true, false);
      }
      workerThread.Start();
    }
    catch (EdiException c) {
      // Drops the unstarted thread so that a failed start leaves no worker referenced.
      workerThread = null;
      throw c;
    }
  }

  public override void QueueData(byte[] j) {
    pendingData = j;
    // If the socket is already up (3), sending can begin at once (5); otherwise the data waits in
    // state 4 until OnConnectResult promotes it.
    if (state == 3) {
      state = 5;
    }
    else {
      state = 4;
    }
  }

  public void ResumeSending() {
    // Same pattern for receiving: connected (3) goes straight to 7, otherwise 6 waits for the
    // connection.
    if (state == 3) {
      state = 7;
    }
    else {
      state = 6;
    }
    // if the connection is already set up, start receiving
    if (state == 7) {
      BeginReceiving();
    }
  }

  // Destroy this data connection.
  public void Destroy() {
    // The session check makes repeated calls harmless, since the first call nulls it. Run,
    // OnDisconnected and OnDataReceived all call Destroy.
    if (session != null) {
      LogDebug("Destroying the DI immediately. Closing input and output stream.");
      if (IsListening() == true) {
        SetActive(false);
        LogDebug("Destroying the DI immediately. Stop listening for DI.");
      }
      // Remove the reference to the owning connection.
      session = null;
      state = 8;
      vB(false);

      // Close errors are ignored, and the field is cleared in every case so that later paths see
      // no stream.
      if (sendStream != null) {
        try {
          sendStream.Close();
        }
        catch (Exception) {
        }
        finally {
          sendStream = null;
        }
      }

      if (receiveStream !=null) {
        try {
          receiveStream.Close();
        }
        catch (Exception) {
        }
        finally {
          receiveStream = null;
        }
      }
    }
  }

  public bool GetBoundPort() {
    return (state == 0) ? true : false;
  }

  public bool GetBacklog() {
    return (state == 2 || state == 3) ? true : false;
  }

  public bool IsSendingData() {
    return (state == 5) ? true : false;
  }

  public void SetSendStream(DataStream j) {
    sendStream = j;
  }

  public void SetReceiveStream(DataStream j) {
    receiveStream = j;
  }

  public override void OnFinished(EdiException j) {
    base.OnFinished(j);
    if (j == null) {
      lock (syncRoot) {
        DictionaryUtil.Y(syncRoot);
        DictionaryUtil.V(syncRoot, 1);
      }
    }
  }

  public override void OnException(Exception j) {
    if (j != null && session != null) {
      session.vQ(j);
    }
  }

  protected internal override bool HasFreeSlot() {
    // Reports a free slot only while Wd() is false.
    if (this.Wd() == true) {
      return false;
    }
    else {
      return true;
    }
  }

  protected internal override bool HandleAccepted(Socket j) {
    LogDebug("Begin registerSocket");
    String clientIP = DictionaryUtil.J(j);
    // When the peer address equals session.Vr(), differs from session.cm() and session.U() holds,
    // the value passed to vX is session.cm() rather than the peer's own address.
    if (clientIP.Equals(session.Vr()) && !clientIP.Equals(session.cm()) && session.U()) {
      vX(session.cm());
    }
    else {
      vX(clientIP);
    }
    WW(DictionaryUtil.f(j));
    Shutdown(false);
    yD(j);
    U(true, false);
    LogDebug("End registerSocket");
    return true;
  }

  protected internal override void MarkConnecting(object j) {
    state = 2;
  }

  public override void OnConnectResult(int code, String description) {
    if (code == 0) {
      // Connection has set up
      if (state == 6) {
        state = 7;
      }
      else if (state == 4) {
        state = 5;
      }
      else {
        state = 3;
      }
      LogVerbose("DI connected.");
      // if the server has already asked for the data, start receiving
      if (state == 7) {
        BeginReceiving();
      }
      lock (syncRoot) {
        DictionaryUtil.Y(syncRoot);
      }
    }
    else {
      LogVerbose("DI failed to connect. " + description);
      // State 8 makes Run's loop stop.
      state = 8;      
    }
  }

  public override void OnDisconnected(int code, String description) {
    // release ModeZ when we stop receiving
    if (compressor != null) {
      compressor.U();
      compressor = null;
    }
    // client closed connection
    if (state == 7) {
      try {
        if (receiveStream != null) {
          receiveStream.Close();
        }
      }
      catch (IOException) {
        OnError(305, "Filed to close receiving file stream.");
      }
      receiveStream = null;
      // Reports resultCode, which is still 0 unless a write failed earlier.
      NotifyTransferFinished(0, resultCode, resultDescription);
    }
    state = 8;
    LogVerbose("DI disconnected.");
    // Destroy then nulls the session, so Run's loop also ends.
    Destroy();
    lock (syncRoot) {
      DictionaryUtil.Y(syncRoot);
    }
  }

  public override void OnDataReceived(byte[] j, bool q) {
    // receive data into local file
    if (state == 7) {
      if (compressor != null) {
        j = compressor.h(j, 0, j.Length);
      }
      // Counts decompressed bytes, so the total matches what is written to the stream.
      transferredBytes += j.Length;
      try {
        receiveStream.Write(j, 0, j.Length);
        NotifyDataTransferred(0, transferredBytes, j);
      }
      catch (IOException e) {
        string desc = "Can't write to LocalFile: " + EdiException.J(e);
        resultCode = 206;
        resultDescription = "Error on receiving data: " + desc;
        OnError(resultCode, resultDescription);
      }
      finally {
        // BeginReceiving reset resultCode, so a nonzero value here comes from the write failure
        // above. The stream is closed, the failure reported and the connection destroyed, which
        // sets state 8 so that later chunks are ignored.
        if (resultCode != 0) {
        try {
          receiveStream.Close();
        }
        catch (IOException) {
          OnError(305, "Filed to close receiving file stream.");
        }
        receiveStream = null;
        NotifyTransferFinished(0, resultCode, resultDescription);
        //close connection
        Destroy();
        }
      }
    }
  }

  public override void OnError(int code, String description) {
    // Notify the owning connection of the error.
    if (code == 10053) {
      LogInfo(description);
    }
    else if (session != null) {
      session.i(this, code, description);
    }
  }

  public override void OnStateChanged(int code)
  {
    base.OnStateChanged(code);
    if (session != null)
    {
      session.E(this, code);
    }
  }

  public override void OnMessage(String description) {
    if (session != null) {
      session.x(this, description);
    }
  }

  public override void OnLog(int j, String description, String z) {
    if (session != null) {
      session.Y(this, j, description, z);
    }
  }

  // Methods called by this class.
  public void NotifyTransferStarted(int j) {
    if (session != null) {
      session.D(j);
    }
  }

  public void NotifyDataTransferred(int j, long count, byte[] z) {
    if (session != null) {
      session.U(j, count, z);
    }
  }

  public void NotifyTransferFinished(int j, int code, string z) {
    if (session != null) {
      session.q(j, code, z);
    }
  }

  private void LogInfo(String description) {
    // Log levels used: 1 Info, 2 Verb, 3 Debug.
    OnLog(1, description, "Info");
  }

  private void LogVerbose(String description) {
    OnLog(2, description, "Verb");
  }

  private void LogDebug(String description) {
    OnLog(3, description, "Debug");
  }

  // Notify the owning connection that the data connection is ready to receive data.
  private void BeginReceiving() {
    LogVerbose("DI starting to receive data.");
    if (compressor != null) {
      LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = " + GetCompressionLevel());
    }
    // Clears any earlier result so that OnDataReceived and OnDisconnected report only this
    // receive. Direction 0 marks receiving, and 1 marks sending in Run.
    resultCode = 0;
    resultDescription = "";
    NotifyTransferStarted(0);
    eF(true);
  }

  // Worker thread of the data connection that transfers the data.
  private void Run() {
    // The whole worker body runs while holding syncRoot.
    lock (syncRoot) {
    LogDebug("DI starting connection...");
    // reset the start position
    if (restartOffset > 0)
      transferredBytes = restartOffset;

    // Each pass acts on the current state. Other callbacks change the state, and the loop runs
    // until state 8, a missing session or a false session.Wd().
    do {
      switch (state) {
        case 5: // send data
          // if data has already been queued, start sending
          if (pendingData != null) {
            try {
              LogVerbose("DI starting to send data. data is " + pendingData.Length + " bytes");
              LogDebug("DI send data:\r\n" + StringUtil2.xE(pendingData));
              if (compressor != null) {
                LogDebug("DI ModeZ enabled for sending data. ModeZLevel = " + GetCompressionLevel());
                // Queued data is compressed as one block and sent in a single call.
                byte[] j = compressor.i(pendingData, 0, pendingData.Length);
                Y(j, 0, j.Length, 3);
              }
              else {
                Y(pendingData, 0, pendingData.Length, 3);
              }
              LogDebug("DI finished sending data.");
            }
            catch (Exception e) {
              resultCode = 204;
              resultDescription = "Error on sending data: " + EdiException.J(e);
              OnError(resultCode, resultDescription);
            }
            finally {
              // A queued block is a one-shot transfer: the connection is destroyed after it,
              // whether it succeeded or failed.
              pendingData = null;
              //close connection
              Destroy();
            }
          }
          else if (sendStream != null) {
            // if a file to send has already been set up, start sending
            resultCode = 0;
            resultDescription = "";
            try {
              // Uses the size from Va(), or 65536 bytes when Va() returns 0.
              byte[] buffer = new byte[Va() == 0 ? 65536 : Va()];
              int count;

              NotifyTransferStarted(1);
              LogVerbose("DI starting to send file.");
              if (compressor != null) {
                LogDebug("DI ModeZ enabled for sending file. ModeZLevel = " + GetCompressionLevel());
              }

              // Stops at end of stream (count 0), when Destroy clears sendStream, or when Wd()
              // turns false.
              while (sendStream != null && (count = sendStream.NQ(buffer, 0, buffer.Length)) > 0 && Wd() == true) {
                if (compressor != null) {
                  byte[] zipped = compressor.i(buffer, 0, count);
                  Y(zipped, 0, zipped.Length, 3);
                }
                else {
                  Y(buffer, 0, count, 3);
                }

                transferredBytes += count;
                NotifyDataTransferred(1, transferredBytes, EmptyBytes.hmj);
              }
            }
            catch (EdiException e1) {
              // Keeps the first recorded error instead of overwriting it.
              if (resultCode == 0) {
                resultCode = e1.n();
                resultDescription = e1.q();
              }
            }
            catch (IOException e2) {
              // Read failures map to 303, and any other exception maps to 204.
              resultCode = 303;
              resultDescription = "Could not read LocalFile: " + EdiException.J(e2);
            }
            catch (Exception e3) {
              resultCode = 204;
              resultDescription = "Could not read LocalFile: " + EdiException.J(e3);
            }
            finally {
              if (resultCode != 0) {
                OnError(resultCode, resultDescription);
              }
              LogVerbose("DI finished sending file." + (resultCode == 0 ? "" : "Error: " + resultDescription));
              try {
                if (sendStream != null) {
                  sendStream.Close();
                }
              }
              catch (IOException) {
                OnError(305, "Failed to close sending file stream.");
              }
              sendStream = null;
              // Reported with direction 1 even on failure, and only after the stream is closed.
              NotifyTransferFinished(1, resultCode, resultDescription);
              //close connection
              Destroy();
            }
          }
          else {
            // No data has been queued yet, so the loop calls uA() and checks again.
            uA();
          }
          break;
        case 7: // receive data
          // While receiving, this thread keeps calling uA() until OnDisconnected, a failure or
          // Destroy moves the state off 7.
          while (state == 7) {
              uA();
          }
          break;
        case 8:
          break;
        default:
          uA();
          break;
      }
    } while (state != 8 && session != null && session.Wd());
    // Leaving the loop without reaching 8 means the session went away or its Wd() turned false,
    // which is reported as 211.
    if (state != 8) {
      resultCode = 211;
      resultDescription = "PI disconnected";
    }
    LogVerbose("DI exit.");
    Destroy();
    workerThread = null;
    // Leaves state 0 and no restart offset for the next StartWorker.
    state = 0;
    restartOffset = 0;
    }
  }
}

}
