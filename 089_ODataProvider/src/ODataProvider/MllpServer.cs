/*
 * Serves MLLP connections and holds the settings they all share: framing characters, protocol
 * version, receive timeout and log level. These are changed through SetOption and restored by
 * Reset. CreateConnection gives each socket an MllpConnectionReceiver that reads these settings
 * through the getters and reports back through the Notify and Log methods. Those methods forward
 * to the ServerListener passed to the constructor. CheckTimeouts walks all connections and resets
 * any whose receive deadline has passed.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace ODataProvider
{
    internal sealed class MllpServer : ServerBase
    {
        // Private Instance Fields
        private int receiveTimeout;
        private ServerListener listener;

        /// <summary>
        /// IsVersion2 compares this field with 2, and connections send ACK/NAK replies only when it
        /// holds.
        /// </summary>
        private int protocolVersion = 2; //ProtocolVersion
        private byte startBlockChar = 11; //StartBlockChar
        private byte endBlockChar = 28; //EndBlockChar
        private byte eolChar = 13; //EOLChar
        private byte ackChar = 6; //ACKChar
        private byte nakChar = 21; //NAKChar
        /// <summary>
        /// Log drops messages whose level is above this value: 1 keeps INFO only, 2 adds VERBOSE.
        /// </summary>
        private int logLevel = 1; //LogLevel
        // For public-facing code (which can possibly be localized) these values should be shown in hex as their integer
        // values; for instance: GetProperty("StartBlockChar")
        private String startBlockCharText = "0x0B"; //Default value for startBlockChar
        private String endBlockCharText = "0x1C"; //Default value for endBlockChar
        private String eolCharText = "0x0D"; //Default value for eolChar
        private String ackCharText = "0x06"; //Default value for ackChar
        private String nakCharText = "0x15"; //Default value for nakChar
        /// <summary>
        /// Only an obj1 that is a ServerListener is kept. Otherwise listener stays null and every
        /// forwarder below does nothing.
        /// </summary>
        public MllpServer(object obj1, object obj2) : base (obj1,obj2)
        { if (obj1 is ServerListener) listener = (ServerListener) obj1; }

        // Get/Set Methods
        public bool IsVersion2()
        {
            return (this.protocolVersion == 2);
        }

        public int GetReceiveTimeout()
        {
            return this.receiveTimeout;
        }

        public byte GetStartBlockChar()
        {
            return this.startBlockChar;
        }

        public byte GetEndBlockChar()
        {
            return this.endBlockChar;
        }

        public byte GetEolChar()
        {
            return this.eolChar;
        }

        public byte GetAckChar()
        {
            return this.ackChar;
        }

        public byte GetNakChar()
        {
            return this.nakChar;
        }

        // Protected Class (Inheritable) Methods
        protected internal override string SetOption(ArgumentReader oPropA)
        {
            // When pM() is true, the stored text or number is returned unchanged. Otherwise the
            // integer from ph() is stored, and for the framing characters only its low 8 bits are
            // kept (0x10B becomes 0x0B), with pc() giving the text returned by later reads.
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
                // ReceiveTimeout and LogLevel reads build a decimal string from the stored int.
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
            	return base.SetOption(oPropA);
            }
            // Sets return an empty string; options passed to the base class return the base result.
            return "";
        }

        public override void Reset()
        {
            // base.Reset() runs first so the defaults below take effect. Connections read the
            // settings through the getters, so the defaults apply to their next frame.
            base.Reset();
            // Protected instance fields
            this.protocolVersion = 2; //ProtocolVersion
            this.startBlockChar = 11; //StartBlockChar
            this.endBlockChar = 28; //EndBlockChar
            this.eolChar = 13; //EOLChar
            this.ackChar = 6; //ACKChar
            this.nakChar = 21; //NAKChar
            this.receiveTimeout = 0;
            this.logLevel = 1; //LogLevel
            // For public-facing code (which can possibly be localized) these values should be shown in hex as their integer
            // values; for instance: GetProperty("StartBlockChar")
            this.startBlockCharText = "0x0B"; //Default value for startBlockChar
            this.endBlockCharText = "0x1C"; //Default value for endBlockChar
            this.eolCharText = "0x0D"; //Default value for eolChar
            this.ackCharText = "0x06"; //Default value for ackChar
            this.nakCharText = "0x15"; //Default value for nakChar
        }

        protected internal override ProtocolEngine CreateConnection(Socket connSock, string connLocation)
        {
            // Each connection gets this server as its source of settings and events, and the
            // server's ((Buffers)this).s as cSection.
            return new MllpConnectionReceiver(this, connSock, ((Buffers)this).s, connLocation);
        }

        internal override void CheckTimeouts(int connlistindex)
        {
            base.CheckTimeouts(connlistindex);
            //The following code times out any incoming data that has waited too long to be sent by the remote host
            if (this.GetReceiveTimeout() > 0)
            {
                //Check for Receive timeouts on all client connections
                IEnumerator connections = CollectionHelper.H((IDictionary)TN());
                // Each key is cast to string and used to fetch its MllpConnectionReceiver. A
                // deadline of -1, or one not yet passed, is skipped.
                while (connections.MoveNext())
                {
                    string connectionKey = (string) connections.Current;
                    MllpConnectionReceiver connection = (MllpConnectionReceiver) CollectionHelper.i(TN(), connectionKey);
                    if (connection.GetTimeoutDeadline() > 0)
                    {
                        if (Clock2.Now2() > connection.GetTimeoutDeadline())
                        {
                            // After error 671, ResetReceive disarms the connection's deadline, so
                            // one timeout is reported once rather than on every later scan.
                            NotifyError(connection.f(), 671, "Receive Timeout. Client failed to send full data block;" +
                                    " data received as part of the current incoming transfer may be invalid and will be ignored.");
                            connection.ResetReceive();
                        }
                    }
                }
            }
        }

        protected internal override void OnConnected(string connectlocation, int connectnum, string listenlocation)
        {
            LogInfo(connectlocation, "Remote host connected.");
            if (listener != null)
            	listener.Gp(connectlocation, connectnum, listenlocation);
        }
        protected internal override void OnCommit(string connectlocation, int connectnum, bool[] connectsuccessful)
        {
            if (listener != null)
            	listener.GD(connectlocation, connectnum, connectsuccessful);
        }
        protected internal override void OnDisconnected(string disconnectlocation, int disconnectnum, string listenlocation)
        {
            LogInfo(disconnectlocation, "Remote host disconnected.");
            if (listener != null)
            	listener.Gz(disconnectlocation, disconnectnum, listenlocation);
        }
        public void NotifyBlockEnd(string connectlocation)
        {
            if (listener != null)
            	listener.wa(connectlocation);
        }
        public void NotifyHeaderReceived(string connectlocation)
        {
            if (listener != null)
            	listener.wO(connectlocation);
        }
        public void NotifyData(string connectlocation, long connectnum, byte[] data)
        {
            if (listener != null)
            	listener.bO(connectlocation, connectnum, data);
        }
        public void EmitLog(string connectlocation, int loglvl, string logmsg, string loglevel)
        {
            if (listener != null)
            	listener.Ur(connectlocation, loglvl, logmsg, loglevel);
        }
        public void NotifyError(string connectlocation, int errorcode, string statusstring)
        {
            if (listener != null)
            	listener.ba(connectlocation, errorcode, statusstring);
        }
        public void NotifyStart(string connectlocation, bool result)
        {
            if (listener != null)
            	listener.Jx(connectlocation, result);
        }
        /// <summary>
        /// storeMessage is the connection's one-element array, and the value of storeMessage[0] on
        /// return decides between ACK and NAK.
        /// </summary>
        public void NotifyCommit(string connectlocation, bool[] storeMessage)
        {
            if (listener != null)
            	listener.Jk(connectlocation, storeMessage);
        }
        public void LogInfo(string connectlocation, string message)
        {
            Log(connectlocation, 1, message, "INFO");
        }
        public void LogVerbose(string connectlocation, string message)
        {
            Log(connectlocation, 2, message, "VERBOSE");
        }
        /// <summary>
        /// Example: with logLevel 1, LogVerbose passes level 2 and is dropped, while LogInfo passes
        /// 1 and reaches EmitLog.
        /// </summary>
        public void Log(string connectlocation, int loglvl, string logmsg, string loglevel)
        {
            if (loglvl > logLevel) return;
            EmitLog(connectlocation, loglvl, logmsg, loglevel);
        }
    }
}
