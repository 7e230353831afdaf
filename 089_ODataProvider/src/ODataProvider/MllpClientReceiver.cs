/*
 * Receives MLLP-framed blocks on a client connection with a four-state parser. State 0 waits for
 * the start block character. State 1 tells a four-byte ACK or NAK frame apart from the start of a
 * data block. State 2 hands block bytes to OnReceiveData until the end block character. State 3
 * checks the EOL byte and, under protocol version 2, answers with an ACK or NAK frame.
 * OnDataReceived re-arms the receive deadline before each chunk, and CheckTimeouts abandons a
 * block whose deadline has passed. Framing bytes, timeout and log level come from SetOption and
 * are restored to their defaults by Reset.
 */
using System;

namespace ODataProvider
{
    internal sealed class MllpClientReceiver : ProtocolEngine
    {
        // Private Instance Fields
        private ByteSink outputStream;
        private ByteSink fileStream;
        private ByteSink spareStream;
        private bool ackReceived;
        private bool nakReceived;
        /// <summary>
        /// Parser state carried across chunks: 0 is waiting for a start block char, 1 is checking
        /// for ACK/NAK, 2 is inside data, and 3 is expecting EOL. A frame split over several
        /// OnDataReceived calls resumes from here.
        /// </summary>
        private int state;
        /// <summary>
        /// Seconds handed to SetTimeout on each chunk; the default of 0 leaves the deadline unarmed
        /// by OnDataReceived.
        /// </summary>
        private int receiveTimeout;
        private ReceiverEvents events;
        private string outputFile = ""; //OutputFile
        private ByteBuffer outputData = new ByteBuffer(); //OutputData
        /// <summary>
        /// Holds the first bytes of a frame when a chunk ends before four bytes past the start
        /// block char are available, so the ACK/NAK check can see them joined with the next chunk.
        /// </summary>
        private ByteBuffer ackNakData = new ByteBuffer();
        private string connectionResult = ""; //ConnectionResult
        private byte[] charSet = Buffers.Empty2; //CharSet
        private int protocolVersion = 2; //ProtocolVersion
        private byte startBlockChar = 11; //StartBlockChar
        private byte endBlockChar = 28; //EndBlockChar
        private byte eolChar = 13; //EOLChar
        private byte ackChar = 6; //ACKChar
        private byte nakChar = 21; //NAKChar
        /// <summary>
        /// Stays at -1 until a start block char is seen, is then set to 0, and is raised by each
        /// data span in state 2. Its running total is what NotifyData reports.
        /// </summary>
        private int bytesReceived = -1;
        /// <summary>
        /// -1 means no deadline; the timeout checks act only on values above 0.
        /// </summary>
        private long timeoutDeadline = -1L; //ReceiveTimeout Expiration
        /// <summary>
        /// Log drops messages whose level is above this value: 1 keeps INFO only, 2 adds VERBOSE,
        /// and 0 drops both.
        /// </summary>
        private int logLevel = 1; //LogLevel
        // For public-facing code (which can possibly be localized) these values should be shown in hex as their integer
        // values; for instance: GetProperty("StartBlockChar")
        private string startBlockCharText = "0x0B"; //Default value for startBlockChar
        private string endBlockCharText = "0x1C"; //Default value for endBlockChar
        private string eolCharText = "0x0D"; //Default value for eolChar
        private string ackCharText = "0x06"; //Default value for ackChar
        private string nakCharText = "0x15"; //Default value for nakChar

        public MllpClientReceiver(object obj1, object obj2) : base (obj1,obj2)
        { if (obj1 is ReceiverEvents) events = (ReceiverEvents) obj1; }

        public string GetFileName() { return outputFile; }

        public ByteSink GetOutputStream() { return outputStream; }

        public long GetTimeoutDeadline()
        {
            //The timeout on receiving data is going to be based off of when data was last received.
            return timeoutDeadline;
        }

        public void SetTimeout(long timeoutSeconds)
        {
            // The seconds are scaled by 1000 before being added to Clock2.Now2(), so 30 gives a
            // deadline 30000 units of that clock ahead. Each call replaces the previous deadline
            // rather than extending it.
            timeoutDeadline = Clock2.Now2() + timeoutSeconds * 1000L;
        }

        // Protected Class (Inheritable) Methods
        protected internal override string SetOption(ArgumentReader oPropA)
        {
            // Every named option follows the same pattern. When pM() is true, the stored text or
            // number is returned unchanged. Otherwise the integer from ph() is stored, and for the
            // five framing characters only its low 8 bits are kept (0x10B becomes 0x0B). The text
            // from pc() is what later reads return.
            if (oPropA.pa("StartBlockChar"))
            {
                if (oPropA.pM()) return startBlockCharText;
                this.startBlockChar = (byte)(oPropA.ph() & 0xFF);
                startBlockCharText = oPropA.pc();
            }
            else if (oPropA.pa("EndBlockChar"))
            {
                if (oPropA.pM()) return endBlockCharText;
                this.endBlockChar = (byte)(oPropA.ph() & 0xFF);
                endBlockCharText = oPropA.pc();
            }
            else if (oPropA.pa("EOLChar"))
            {
                if (oPropA.pM()) return eolCharText;
                this.eolChar = (byte)(oPropA.ph() & 0xFF);
                eolCharText = oPropA.pc();
            }
            else if (oPropA.pa("ACKChar"))
            {
                if (oPropA.pM()) return ackCharText;
                this.ackChar = (byte)(oPropA.ph() & 0xFF);
                ackCharText = oPropA.pc();
            }
            else if (oPropA.pa("NAKChar"))
            {
                if (oPropA.pM()) return nakCharText;
                this.nakChar = (byte)(oPropA.ph() & 0xFF);
                nakCharText = oPropA.pc();
            }
            else if (oPropA.pa("ReceiveTimeout"))
            {
                // ReceiveTimeout and LogLevel have no separate text field, so a read builds a
                // decimal string from the stored int.
                if (oPropA.pM()) return ("" + this.receiveTimeout);
                this.receiveTimeout = oPropA.ph();
            }
            else if (oPropA.pa("LogLevel"))
            {
                if (oPropA.pM()) return ("" + this.logLevel);
                this.logLevel = oPropA.ph();
            }
            else
            {
            	// Let the base class(es) examine the remaining properties
            	return base.SetOption(oPropA);
            }
            // After a set, an empty string is returned; options handled by the base class return
            // the base result.
            return "";
        }

        public override void Reset()
        {
            // base.Reset() runs first so the values below override it. The framing bytes return to
            // 0x0B, 0x1C, 0x0D, 0x06 and 0x15, matching their text fields.
            base.Reset();
            // Protected instance fields
            this.spareStream = null;
            this.connectionResult = "";
            this.charSet = null;
            this.protocolVersion = 2;
            this.startBlockChar = 11;
            this.endBlockChar = 28;
            this.eolChar = 13;
            this.ackChar = 6;
            this.nakChar = 21;
            this.ackReceived = false;
            this.nakReceived = false;
            // For public-facing code (which can possibly be localized) these values should be shown in hex as their integer
            // values; for instance: GetProperty("StartBlockChar")
            this.startBlockCharText = "0x0B"; //Default value for startBlockChar
            this.endBlockCharText = "0x1C"; //Default value for endBlockChar
            this.eolCharText = "0x0D"; //Default value for eolChar
            this.ackCharText = "0x06"; //Default value for ackChar
            this.nakCharText = "0x15"; //Default value for nakChar
            // Private fields
            this.outputStream = null;
            this.outputFile = "";
            // The ackNakData buffer is cleared too, so no partial ACK/NAK bytes carry over into the
            // next frame.
            this.ackNakData.o();
            this.outputData.o();
            // With state 0, bytesReceived -1 and no deadline, the next chunk must begin a fresh
            // frame at a start block char.
            this.state = 0;
            this.bytesReceived = -1;
            this.receiveTimeout = 0;
            timeoutDeadline = -1L; //ReceiveTimeout Expiration
            this.logLevel = 1; //LogLevel
        }

        /// <summary>
        /// When the deadline passes, the partial block is abandoned by moving back to state 0 and
        /// disarming the deadline. Buffered partial bytes are dropped and the file stream is closed.
        /// </summary>
        internal override void CheckTimeouts(int connlistindex)
        {
            // Fires only when a positive deadline has been armed and the clock has moved past it;
            // the unarmed value -1 is skipped.
            base.CheckTimeouts(connlistindex);
            if (GetTimeoutDeadline() > 0)
            {
                if (Clock2.Now2() > GetTimeoutDeadline())
                {
                    OnError(671, "Receive Timeout. Server failed to send full data block; data received as" +
                            " part of the current incoming transfer may be invalid and will be ignored.");
                    // Back in state 0, any bytes still arriving for the abandoned block count as
                    // stray data until the next start block char.
                    this.state = 0;
                    this.timeoutDeadline = -1L;
                    this.ackNakData.o();
                    if (this.fileStream != null)
                    {
                        try
                        {
                            // Any failure from hV() is swallowed, and the finally nulls fileStream
                            // either way, so a later block opens a new file.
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
        }

        public override void OnDataReceived(byte[] data, bool available)
        {
            try
            {
                // With ReceiveTimeout 0 the deadline is left alone. Otherwise each chunk pushes
                // the deadline out again, so the timeout measures the gap since the last chunk,
                // not the length of the whole block.
                if (this.receiveTimeout > 0)
                {
                    SetTimeout(this.receiveTimeout);
                }
                // Exceptions from parsing or from writing data go to qU(e) and are not rethrown.
                // The parser state reached before the failure is kept for the next chunk.
                ProcessIncomingData(data);
            }
            catch (Exception e)
            {
                qU(e);
                return;
            }
        }

        private void ProcessIncomingData(byte[] data)
        {
            //*** This function is processing data received from a remote host on an INBOUND call. ***/

            LogVerbose("Receiving " + data.Length + " bytes of data.");
            // ri is advanced by the states, not by the for statement. A state that consumes
            // nothing, such as state 3 on a wrong EOL, lets the next state see the same byte.
            for (int ri = 0; ri < data.Length;)
            {
                switch (this.state)
                {
                    case 0: //0 - Not receiving data (waiting for a start block character)
                        // IndexOf returns -1 when the char is absent from ri onward. If the char
                        // is not at ri, the skipped bytes are reported as error 671 and logged.
                        // When it is absent, the rest of the chunk is dropped and the method
                        // returns.
                        int epi = IndexOf(data, this.startBlockChar, ri);
                        if (epi != ri)
                        {
                            byte[] invdata = (epi < 0) ? StringHelper.FD(data, ri, data.Length - ri) : StringHelper.FD(data, ri, epi - ri);
                            OnError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded" +
                                    " Data: " + StringHelper.WF(invdata) + ").");
                            LogInfo("Data received prior to receiving a start block character; ignoring... (" +
                                    "HexEncoded Data: " + StringHelper.WF(invdata) + ").");
                            if (epi < 0)
                            {
                                return; //Return from ProcessIncomingData
                            }
                        }
                        LogVerbose("Received a start block character.");
                        // ri stays on the start block char, not past it, because state 1 compares
                        // four bytes beginning with that char against ACKBytes() and NAKBytes().
                        ri = epi;
                        this.bytesReceived = 0;
                        this.outputData.o();
                        this.state = 1;
                        break;
                    case 1: //1 - Checking for ACK/NAK data
                        // Example: a chunk ending two bytes into the frame, with nothing buffered,
                        // gives 0 + 2 < 4, so those bytes wait in ackNakData. If the next chunk
                        // has 10 bytes, 2 + 10 >= 4 and the check runs.
                        if (this.ackNakData.S() + (data.Length - ri) < 4)
                        {
                            this.ackNakData.u(StringHelper.FD(data, ri, (data.Length - ri)));
                            ri = data.Length;
                        }
                        else
                        {
                            if (this.ackNakData.S() > 0)
                            {
                                // The held bytes and the rest of this chunk are joined, and data
                                // is replaced by the joined array from index 0. The loop then goes
                                // on over the joined bytes.
                                this.ackNakData.u(StringHelper.FD(data, ri, (data.Length - ri)));
                                data = this.ackNakData.N();
                                this.ackNakData.o();
                                ri = 0;
                            }
                            byte[] ackNakBytes = StringHelper.FD(data, ri, 4);
                            // An ACK or NAK frame is four bytes: start block, ACK or NAK char, end
                            // block, EOL. A match ends the frame at once and returns to state 0
                            // with no data callbacks.
                            if (StringHelper.o(ackNakBytes, ACKBytes()))
                            {
                                //Received the ACK
                                this.ackReceived = true;
                                this.state = 0;
                                NotifyBlockStart(true);
                                ri += 4;
                            }
                            else if (StringHelper.o(ackNakBytes, NAKBytes()))
                            {
                                //Received the NAK
                                this.nakReceived = true;
                                this.state = 0;
                                NotifyBlockStart(false);
                                ri += 4;
                            }
                            else
                            {
                                // This is not an ACK or NAK, so it is the start of a data block.
                                // Skipping one byte skips only the start character; the other
                                // three bytes become data. When an output file name is set and no
                                // output stream is, the file is opened here for each block.
                                NotifyHeaderReceived();
                                if (GetFileName().Length > 0 && GetOutputStream() == null)
                                    this.fileStream = new FileOutputStream(GetFileName());
                                ++ri;
                                this.state = 2;
                            }
                        }
                        break;
                    case 2: //2 - Receiving data
                        // intTemp6 is the length up to the end block char if this chunk holds it,
                        // else the rest of the chunk. Example: state 2 at ri 0 on the chunk 41 42
                        // 1C 0D finds epj 2, passes two bytes, moves to state 3 and sets ri to 3,
                        // the EOL.
                        int epj = IndexOf(data, this.endBlockChar, ri);
                        int intTemp6 = (epj < 0) ? data.Length - ri : epj - ri;
                        byte[] bnBlockData = StringHelper.FD(data, ri, intTemp6);
                        this.bytesReceived += intTemp6;
                        LogVerbose("Received " + intTemp6 + " bytes of data.");
                        NotifyData(this.bytesReceived, bnBlockData);
                        // The second argument is true only when the end block char was found,
                        // which makes OnReceiveData close the per-block file after this write.
                        OnReceiveData(bnBlockData, (epj >= 0));
                        if (epj >= 0)
                        {
                            LogVerbose("Received an end block character.");
                            this.state = 3;
                        }
                        // The end block char itself is skipped and never passed on as data.
                        ri = (epj >= 0) ? epj + 1 : data.Length;
                        break;
                    case 3: //3 - 'Finishing' data receive (for MLLP version 2 protocol support)
                        // storeMessage is a one-element array so a NotifyCommit handler can change
                        // storeMessage[0] and so choose ACK or NAK. If the end block char was the
                        // last byte of a chunk, this state waits and reads the EOL from the next
                        // chunk.
                        bool[] storeMessage = {true};
                        if (data[ri] != this.eolChar)
                        {
                            OnError(671, "An EOL character was not received immediately after the end block" +
                                    " character.");
                            LogInfo("An EOL character was not received immediately after the end block" +
                                    " character.");
                            storeMessage = new bool[1]; //Forces storeMessage[0] to false
                        }
                        else
                        {
                            LogVerbose("Received an EOL character.");
                            // On a wrong EOL, ri is not advanced, so once state 0 is set below,
                            // that byte is checked again as a possible start block char.
                            ++ri;
                        }
                        NotifyBlockEnd();
                        // Only with protocolVersion 2 is a reply sent; it has the same four-byte
                        // layout that ACKBytes() and NAKBytes() build.
                        if (this.protocolVersion == 2)
                        {
                            // NotifyCommit runs before the reply is chosen, so a handler can turn
                            // an ACK into a NAK. With no events attached, storeMessage keeps the
                            // value set above.
                            NotifyCommit(storeMessage);
                            if (storeMessage[0])
                            {
                                //Send ACK
                                LogInfo("MLLP version 2 protocol in use; sending positive commit" +
                                        " acknowledgement (ACK).");
                                qF(new byte[]{this.startBlockChar, this.ackChar, this.endBlockChar, this.eolChar});
                            }
                            else
                            {
                                //Send NAK
                                LogInfo("MLLP version 2 protocol in use; sending negative commit" +
                                        " acknowledgement (NAK).");
                                qF(new byte[] {this.startBlockChar, this.nakChar, this.endBlockChar, this.eolChar});
                            }
                        }
                        LogInfo("Received data successfully.");
                        this.state = 0;
                        break;
                }
            }
            // A parser back in state 0 after the whole chunk has finished or dropped its frame, so
            // the deadline is disarmed. A frame still open keeps the deadline set by
            // OnDataReceived.
            if (this.state == 0)
            {
                this.timeoutDeadline = -1L;
            }
        }

        /// <summary>
        /// Each span goes to exactly one place, checked in order: the output stream, the per-block
        /// fileStream, then outputData. The early returns still run the finally, so a file write
        /// with available true is followed by closing and nulling fileStream.
        /// </summary>
        private void OnReceiveData(byte[] data, bool available)
        {
            if (GetOutputStream() != null)
            {
                LogInfo("Writing received data to the output stream.");
                GetOutputStream().qb(data);
                return;
            }
            if (this.fileStream != null)
            {
                try
                {
                    LogInfo("Writing received data to the output file \"" + GetFileName() + "\".");
                    this.fileStream.qb(data);
                    return;
                }
                catch (Exception e)
                {
                    // A failed file write shuts the file and nulls fileStream before the exception
                    // is rethrown to OnDataReceived's handler. The outer finally then sees null
                    // and does nothing.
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
            LogInfo("Writing received data to OutputData.");
            // outputData was emptied at the start block char, so it gathers only the current
            // block's data.
            this.outputData.u(data);
        }

        public override void OnConnected(int connectnum, string connectlocation)
        {
            LogInfo("Remote host connected.");
            // Each forwarder below checks events for null first, so without a ReceiverEvents
            // object they stay silent.
            if (events != null)
                events.Jn(connectnum, connectlocation);
        }
        public override void OnRemoteEvent(string location, int eventnum, string eventtext, string eventlevel)
        {
            if (events != null)
            	events.Gx(location, eventnum, eventtext);
        }
        public override void OnError(int errorcode, string statusstring)
        {
            if (events != null)
            	events.Jw(errorcode, statusstring);
        }
        public override void OnDisconnected(int disconnectnum, string disconnectlocation)
        {
            // The file is closed only when a block was in progress (state not 0) and a file is
            // open. A disconnect between frames raises no error 672.
            base.OnDisconnected(disconnectnum, disconnectlocation);
            LogInfo("Remote host disconnected.");
            if (this.state != 0 && this.fileStream != null)
            {
                OnError(672, "A network interruption forced the closure of the file stream.");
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
            if (events != null)
            	events.JT(disconnectnum, disconnectlocation);
        }
        public override void OnLog(int loglvl, string logmsg, string loglevel)
        {
            if (events != null)
            	events.Gk(loglvl, logmsg, loglevel);
        }
        public void NotifyBlockStart(bool result)
        {
            if (events != null)
            	events.TD(result);
        }
        public void NotifyCommit(bool[] storeMessage)
        {
            if (events != null)
            	events.Tz(storeMessage);
        }
        public void NotifyHeaderReceived()
        {
            if (events != null)
            	events.sr();
        }
        public void NotifyData(long connectnum, byte[] data)
        {
            if (events != null)
            	events.Js(connectnum, data);
        }
        public void NotifyBlockEnd()
        {
            if (events != null)
            	events.sO();
        }

       // Private Methods
        private int IndexOf(byte[] data, byte findbyte, int startindex)
        {
            //If findbyte is found in data, return the index value of that byte in data; if not found, return -1
            if ((data == null) || data.Length == 0 || startindex >= data.Length) return -1;
            // The first match wins, so in state 2 a data byte equal to the end block char ends the
            // block at that point.
            for (int intTemp = startindex; intTemp < data.Length; intTemp++)
            {
                if (data[intTemp] == findbyte) return intTemp;
            }
            return -1;
        }

        private byte[] ACKBytes()
        {
            // Built from the current fields on each call, so characters changed through SetOption
            // apply to the next comparison and reply.
            return new byte[] {this.startBlockChar, this.ackChar, this.endBlockChar, this.eolChar};
        }
        private byte[] NAKBytes()
        {
            return new byte[] {this.startBlockChar, this.nakChar, this.endBlockChar, this.eolChar};
        }

        private void LogInfo(string message)
        {
            Log(1, message, "INFO");
        }
        private void LogVerbose(string message)
        {
            Log(2, message, "VERBOSE");
        }
        private void Log(int loglvl, string logmsg, string loglevel)
        {
            // Example: with logLevel 1, LogVerbose passes 2, which is above 1, so the message is
            // dropped before OnLog.
            if (loglvl > this.logLevel) return;
            OnLog(loglvl, logmsg, loglevel);
        }
    }
}
