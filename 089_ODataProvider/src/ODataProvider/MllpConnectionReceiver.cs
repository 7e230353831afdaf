/*
 * Parses MLLP frames for one server-side connection with the same four-state parser as the client
 * receiver. Framing characters, protocol version and receive timeout are read from the owning
 * MllpServer. Every event and log line is reported through the server, with base.f() as the
 * connection location. OnDataReceived runs under a lock, re-arms the receive deadline when the
 * server's timeout is positive, and then parses the chunk. The server's CheckTimeouts reads
 * GetTimeoutDeadline and calls ResetReceive once a deadline has passed, and OnDisconnected drops a
 * file left open mid-block.
 */
using System;
using System.Net.Sockets;

namespace ODataProvider
{
    internal sealed class MllpConnectionReceiver : ConnectionBase
    {
        // Private Instance Fields
        private ByteSink outputStream;
        /// <summary>
        /// Set in the constructor and dereferenced without a null check on every chunk, for
        /// settings as well as events.
        /// </summary>
        private MllpServer server;
        private ByteSink fileStream;
        /// <summary>
        /// Same codes as the client receiver: 0 is waiting for a start block char, 1 is checking
        /// ACK/NAK, 2 is in data, 3 is expecting EOL. The state persists across chunks.
        /// </summary>
        private int state;
        private bool ackReceived;
        private bool nakReceived;

        private string outputFile = ""; //OutputFile
        private ByteBuffer outputData = new ByteBuffer(); //OutputData
        private long timeoutDeadline = -1L; //ReceiveTimeout Expiration
        /// <summary>
        /// -1 until a start block char is seen, then the running total of data bytes reported to
        /// NotifyData.
        /// </summary>
        private long bytesReceived = -1L;

        private string messageHeader = ""; //Inbound message header
        private byte[] charSet = Buffers.Empty2; //CharSet

        private ByteBuffer ackNakData = new ByteBuffer();
        
        internal MllpConnectionReceiver(MllpServer hostSubClass, Socket sock, object cSection, string connLocation) :
                base(hostSubClass, sock, cSection, connLocation)
        {
            // The same MllpServer is also passed to the base constructor.
            server = hostSubClass;
        }

        // Protected Class (Inheritable) Methods
        public override void OnDataReceived(byte[] data, bool available)
        {
            //NOTE: If variables in the same scope are being accessed in multiple methods where this one is one of them and
            //where any of those methods could be called on different threads, access to the variables should be protected
            //via lock blocks (like the one below).
            lock (((Buffers)this).s)
            {
                // base.OnDataReceived runs first, inside the same lock as the parse, so both steps
                // finish before another holder of the lock can enter.
                base.OnDataReceived(data, available);
                try
                {
                    // The timeout is read from the server on each chunk, so a changed
                    // ReceiveTimeout applies from the next chunk on. A value of 0 leaves the
                    // deadline untouched.
                    if (server.GetReceiveTimeout() > 0)
                    {
                        SetTimeout(server.GetReceiveTimeout());
                    }
                    ProcessIncomingData(data);
                }
                catch (Exception e)
                {
                    // Exceptions, including a rethrown file-write failure, go to qU(e), and the
                    // lock is released as the method returns.
                    qU(e);
                    return;
                }
            }
        }

        private void ProcessIncomingData(byte[] data)
        {
            //*** This function is processing data received from a remote host on the local port. ***/

            server.LogVerbose(base.f(), "Receiving " + data.Length + " bytes of data.");
            for (int ri = 0; ri < data.Length;)
            {
                switch (state)
                {
                    case 0: //0 - Not receiving data (waiting for a start block character)
                        // Each framing byte is fetched from the server at the moment it is needed,
                        // so a SetOption on the server between chunks changes how an open frame is
                        // parsed.
                        int epi = IndexOf(data, server.GetStartBlockChar(), ri);
                        if (epi != ri)
                        {
                            byte[] invdata = (epi < 0) ? StringHelper.FD(data, ri, data.Length - ri) : StringHelper.FD(data, ri, epi - ri);
                            server.NotifyError(base.f(), 671, "Data received prior to receiving a start block" +
                                    " character; ignoring... (HexEncoded Data: " + StringHelper.WF(invdata) + ").");
                            server.LogInfo(base.f(), "Data received prior to receiving a start block" +
                                    " character; ignoring... (HexEncoded Data: " + StringHelper.WF(invdata) + ").");
                            if (epi < 0)
                            {
                                return; //Return from ProcessIncomingData
                            }
                        }
                        server.LogVerbose(base.f(), "Received a start block character.");
                        // ri stays on the start block char because ACKBytes() and NAKBytes() begin
                        // with it.
                        ri = epi;
                        this.bytesReceived = 0L;
                        this.outputData.o();
                        this.state = 1;
                        break;
                    case 1: //1 - Checking for ACK/NAK data
                        if ((this.ackNakData.S() + (data.Length - ri)) < 4)
                        {
                            //We can't check for ACK/NAK yet, so just store the possible ACK/NAK data (which might just be binary
                            //or character data sent by the client as the first data packet after the start block character is
                            //received) and continue
                            this.ackNakData.u(StringHelper.FD(data, ri, (data.Length - ri)));
                            ri = data.Length;
                        }
                        else
                        {
                            //Make sure we've got the 4 bytes of the potential ACK/NAK in the ACKNAKData buffer
                            if (this.ackNakData.S() > 0)
                            {
                                this.ackNakData.u(StringHelper.FD(data, ri, (data.Length - ri)));
                                data = this.ackNakData.N();
                                this.ackNakData.o();
                                ri = 0;
                            }
                            // Four bytes from ri, start char included, are compared. If neither
                            // matches, this is a data block, and the bytes after the start char
                            // become data even if they came from the held bytes.
                            byte[] ackNakBytes = StringHelper.FD(data, ri, 4);
                            if (StringHelper.o(ackNakBytes, ACKBytes()))
                            {
                                //Received the ACK
                                this.ackReceived = true;
                                this.state = 0;
                                server.NotifyStart(base.f(), true);
                                ri += 4;
                            }
                            else if (StringHelper.o(ackNakBytes, NAKBytes()))
                            {
                                //Received the NAK
                                this.nakReceived = true;
                                this.state = 0;
                                server.NotifyStart(base.f(), false);
                                ri += 4;
                            }
                            else
                            {
                                server.NotifyHeaderReceived(base.f());
                                // With an output file name and no stream, one file is opened per
                                // data block and closed when the end block char arrives.
                                if (GetFileName().Length > 0 && GetStream() == null)
                                    this.fileStream = new FileOutputStream(GetFileName());
                                ++ri;
                                this.state = 2;
                            }
                        }
                        break;
                    case 2: //2 - Receiving data
                        int epj = IndexOf(data, server.GetEndBlockChar(), ri);
                        int intTemp6 = (epj < 0) ? data.Length - ri : epj - ri;
                        byte[] bnBlockData = StringHelper.FD(data, ri, intTemp6);
                        // Example: data bytes arriving as 60 and then 40 across two chunks give
                        // NotifyData totals of 60 and 100.
                        this.bytesReceived += intTemp6;
                        server.LogVerbose(base.f(), "Received " + intTemp6 + " bytes of data.");
                        server.NotifyData(base.f(), this.bytesReceived, bnBlockData);
                        OnReceiveData(bnBlockData, (epj >= 0));
                        if (epj >= 0)
                        {
                            server.LogVerbose(base.f(), "Received an end block character.");
                            this.state = 3;
                        }
                        ri = (epj >= 0) ? epj + 1 : data.Length;
                        break;
                    case 3: //3 - 'Finishing' data receive (for MLLP version 2 protocol support)
                        bool[] storeMessage = {true};
                        // If the end block char closed the previous chunk, ri is 0 here and the
                        // EOL check uses the next chunk's first byte.
                        if (data[ri] != server.GetEolChar())
                        {
                            server.NotifyError(base.f(), 671, "An EOL character was not received" +
                                    " immediately after the end block character.");
                            server.LogInfo(base.f(), "An EOL character was not received immediately" +
                                    " after the end block character.");
                            storeMessage = new bool[1]; //Forces storeMessage[0] to false
                        }
                        else
                        {
                            server.LogVerbose(base.f(), "Received an EOL character.");
                            ++ri;
                        }
                        server.NotifyBlockEnd(base.f());
                        // IsVersion2 reads the server's protocolVersion at this moment, so only a
                        // version 2 server replies.
                        if (server.IsVersion2())
                        {
                            server.NotifyCommit(base.f(), storeMessage);
                            if (storeMessage[0])
                            {
                                //Send ACK
                                server.LogInfo(base.f(), "MLLP version 2 protocol in use; sending" +
                                        " positive commit acknowledgement (ACK).");
                                // The reply has the same four-byte layout that state 1 matches,
                                // built from the server's current characters.
                                qF(ACKBytes());
                            }
                            else
                            {
                                //Send NAK
                                server.LogInfo(base.f(), "MLLP version 2 protocol in use; sending" +
                                        " negative commit acknowledgement (NAK).");
                                qF(NAKBytes());
                            }
                        }
                        server.LogInfo(base.f(), "Received data successfully.");
                        this.state = 0;
                        break;
                }
            }
            // A frame finished or dropped leaves state 0 and disarms the deadline; an open frame
            // keeps it for the server's timeout scan.
            if (this.state == 0)
            {
                this.timeoutDeadline = -1L;
            }
        }

        /// <summary>
        /// Destinations are checked in the same order as in the client receiver: stream, per-block
        /// file, then outputData. available true closes the file after the block's last span.
        /// </summary>
        private void OnReceiveData(byte[] data, bool available)
        {
            if (GetStream() != null)
            {
                server.LogInfo(base.f(), "Writing received data to the output stream.");
                GetStream().qb(data);
                return;
            }
            if (this.fileStream != null)
            {
            	try
                {
                    server.LogInfo(base.f(), "Writing received data to the output file \"" +
                            GetFileName() + "\").");
                    this.fileStream.qb(data);
                    return;
                }
                catch (Exception e)
                {
                    try
                    {
                        this.fileStream.hV();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this.fileStream = null;
                    }
                    throw e;
                }
                finally
                {
                    if (available && this.fileStream != null)
                    {
                        try
                        {
                            this.fileStream.hV();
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
            server.LogInfo(base.f(), "Writing received data to OutputData.");
            this.outputData.u(data);
        }

   // Public / Module Methods (Calling Methods)
        public void ResetReceive()
        {
            // Called by MllpServer.CheckTimeouts on an expired deadline. It disarms the deadline
            // and returns to state 0, so later bytes wait for a new start block char. outputData
            // is left alone; it is emptied at the next start block char.
            this.timeoutDeadline = -1L;
            this.bytesReceived = -1L;
            this.state = 0;
            this.ackNakData.o();
            if (this.fileStream != null)
            {
                try
                {
                    // A failure from hV() is ignored, and fileStream is nulled in finally either
                    // way.
                    this.fileStream.hV();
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

    // Public / Module Methods (Inspection Methods)
        public override void OnDisconnected(int disconnectnum, string disconnectlocation)
        {
            base.OnDisconnected(disconnectnum, disconnectlocation);
            // Error 672 is raised only for a block in progress with an open file. Only the file
            // reference is dropped; state is not changed here.
            if (this.state != 0 && this.fileStream != null)
            {
                server.NotifyError(base.f(), 672, "A network interruption forced the closure of the file stream.");
                try
                {
                    this.fileStream.hV();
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

        public string GetFileName()
        {
            return outputFile;
        }

        public ByteSink GetStream()
        {
            return outputStream;
        }

        public long GetTimeoutDeadline()
        {
            // The timeout on receiving data is going to be based off of when data was last received.
            return timeoutDeadline;
        }

        public void SetTimeout(long timeoutSeconds)
        {
            // seconds * 1000 is added to Clock2.Now2(), and each chunk replaces the previous
            // deadline.
            timeoutDeadline = Clock2.Now2() + timeoutSeconds * 1000L;
        }

        // Private Methods
        private int IndexOf(byte[] data, byte findbyte, int startindex)
        {
            //If findbyte is found in data, return the index value of that byte in data; if not found, return -1
            if ((data == null) || data.Length == 0 || startindex >= data.Length) return -1;
            // The first match wins, so a data byte equal to the end block char ends the block at
            // that point.
            for (int intTemp = startindex; intTemp < data.Length; intTemp++)
            {
                if (data[intTemp] == findbyte) return intTemp;
            }
            return -1;
        }

        private byte[] ACKBytes()
        {
            // Built on each call from the server's current values, so option changes apply to the
            // next frame check and reply.
            return new byte[] {server.GetStartBlockChar(), server.GetAckChar(), server.GetEndBlockChar(), server.GetEolChar()};
        }
        private byte[] NAKBytes()
        {
            return new byte[] {server.GetStartBlockChar(), server.GetNakChar(), server.GetEndBlockChar(), server.GetEolChar()};
        }
    }
}
