/*
 * Drives an AMQP 1.0 client connection over the byte transport of its ProtocolEngine base. Execute
 * runs each user action (connect, begin, attach, send, fetch, detach, end, close) by sending a
 * frame and then calling ha until HandleFrame has moved the matching state field.
 * ProcessIncomingBytes splits received bytes into 8-byte protocol headers and frames, and
 * HandleFrame switches on the connection state, passing session-level frames to HandleSessionFrame
 * and link-level frames to HandleLinkFrame. Both paths share the sessions, links, incoming and
 * outgoing message lists, the state field and deliveryOutcome, and Execute, SendFrame and
 * HandleFrame take the lock on s. Events leave through the Notify and On methods, either into
 * operationState or straight to the ConnectionListener.
 */
using System;
using System.Collections;
using System.Globalization;

#pragma warning disable
#pragma warning disable CS0109

namespace ODataProvider
{

    /// <summary>
    /// Frame kinds are identified by the numeric code that GetBodySize() returns, named by
    /// GetFrameTypeName: 16 open, 17 begin, 18 attach, 19 flow, 20 transfer, 21 disposition, 22
    /// detach, 23 end, 24 close, 0 empty, and 64 to 68 for the SASL frames.
    /// </summary>
    internal sealed class AmqpConnection : ProtocolEngine
    {
        /// <summary>
        /// Time by which the next frame must arrive. HandleFrame moves it to Now2() plus (base.E()
        /// + 1) * 1000 on every frame, and ProcessTimers closes the connection once it has passed.
        /// </summary>
        private long idleDeadline;
        /// <summary>
        /// Time at which ProcessTimers next sends an empty frame. SendFrame pushes it to half of
        /// remoteIdleTimeout after every write, so the empty frame only goes out after a quiet
        /// stretch.
        /// </summary>
        private long nextHeartbeat;
        /// <summary>
        /// Start of NextChannel's search for a free local channel. It stays on the channel last
        /// handed out, so the next search finds that one in use and moves on.
        /// </summary>
        private int nextChannel;
        /// <summary>
        /// Copied into each new receiving link through SetPendingCount. A value of 1 gives the link
        /// zero initial credit, so messages come only through the fetch flow in Execute. A value of
        /// 0 lets HandleLinkFrame refill credit and windows by itself.
        /// </summary>
        private int receiveMode;
        /// <summary>
        /// Start of NextLinkHandle's search for an unused link handle. It works the same way as
        /// nextChannel.
        /// </summary>
        private long nextLinkHandle;
        /// <summary>
        /// True while an 8-byte protocol header, rather than a frame, is due from the peer.
        /// ProcessIncomingBytes looks for a header only when ReadFrame yields no frame and this
        /// flag is set, and it clears the flag once a header is accepted.
        /// </summary>
        private bool expectingHeader;
        /// <summary>
        /// When set, each send gives messageTemplate a fresh id from NewMessageId before the
        /// template is copied into the outgoing message.
        /// </summary>
        private bool generateMessageId;
        private bool decodeBinaryMessage;
        /// <summary>
        /// Passed to each new link through SetSettleMode. CreateAttachFrame writes a non-zero value
        /// as durability on the source when the link has a source address, and on the target
        /// otherwise.
        /// </summary>
        private int terminusDurability;
        /// <summary>
        /// True while SendFrame is writing. A second writer loops until it clears before touching
        /// the transport.
        /// </summary>
        private bool sending;
        /// <summary>
        /// Cleared before a receiver's first flow is sent and set by HandleLinkFrame on any
        /// link-level flow. The RabbitMQ branch of the receiver attach waits on it.
        /// </summary>
        private bool flowReceived;
        /// <summary>
        /// The message most recently handed to the application. The
        /// ReceivedMessageApplicationProperties property reads it.
        /// </summary>
        private AmqpMessage lastReceivedMessage;
        /// <summary>
        /// Every new outgoing message in Execute flow 7 copies its fields from this message.
        /// ResetState replaces it and binds it to this connection.
        /// </summary>
        private AmqpMessage messageTemplate;
        /// <summary>
        /// Set only when the owner given to the constructor is a ConnectionListener. When it is
        /// null, events that are not routed to operationState are dropped.
        /// </summary>
        private ConnectionListener listener;
        /// <summary>
        /// Receives events in place of the listener whenever bro is set and differs from
        /// CollectionHelper.j(). PumpCallbacks then loops until it reports idle.
        /// </summary>
        private OperationState operationState;
        private string user = "";
        private string password = "";
        private string authorizationIdentity = "";
        private string containerId = "";
        /// <summary>
        /// Local frame size limit sent in the open frame. The constructor's ResetState call
        /// replaces this initializer with 2147483647 before any use.
        /// </summary>
        private long maxFrameSize = 4294967295L;
        /// <summary>
        /// The smaller of the local limit and the peer's open value, or -1 until the peer's open
        /// arrives. NextTransferFrame uses it to cap the chunk size.
        /// </summary>
        private long negotiatedMaxFrameSize = -1L;
        private long maxLinkCountPerSession = 4294967295L;
        /// <summary>
        /// Sent in the open frame through CreateUByte. It also serves as the upper bound when
        /// remoteChannelMax is negotiated.
        /// </summary>
        private int maxSessionCount = 65535;
        /// <summary>
        /// The smaller of the peer's open value and maxSessionCount, or -1 until open arrives.
        /// Execute flow 1 refuses a new session once the number of sessions exceeds it.
        /// </summary>
        private int remoteChannelMax = -1;
        /// <summary>
        /// A value of 0 skips SASL and sends the AMQP header first. Values 1, 2 and 3 pick
        /// ANONYMOUS, PLAIN and EXTERNAL for the SASL exchange. ResetState sets 2.
        /// </summary>
        private int authScheme = 2;
        /// <summary>
        /// The peer's idle timeout taken from its open frame, or -1 before that. When positive, it
        /// drives heartbeats at half this interval.
        /// </summary>
        private long remoteIdleTimeout = -1L;
        /// <summary>
        /// Connection progress: -1 idle, 0 transport open, 14 SASL header sent, 15 SASL header
        /// received, 17 SASL init sent, 2 AMQP header sent, 3 AMQP header received, 7 open sent, 9
        /// open received, 11 close sent, 13 closed. Only 9 counts as connected in Lr.
        /// </summary>
        private int state = -1;
        /// <summary>
        /// Number of seconds Execute flow 8 waits for a fetched message. A value of 0 means there
        /// is no limit.
        /// </summary>
        private int fetchTimeout = 60;
        private bool simplifiedJsonFormat = true;
        private string binaryMessageEncoding = "utf8";
        private string messageApplicationProperties = "";
        /// <summary>
        /// When non-empty, CreateAttachFrame puts this text on the source of receiving links as a
        /// selector filter.
        /// </summary>
        private string messageFilter = "";
        /// <summary>
        /// The product entry from the peer's open properties. When StringHelper.SQ matches it
        /// against RabbitMQ, two waits in Execute change their form.
        /// </summary>
        private string remoteProduct = "";
        /// <summary>
        /// sessionName, linkName and address are the inputs Execute reads: the session to use or
        /// create, the link to use or create, and the address that becomes a sender's target or a
        /// receiver's source.
        /// </summary>
        private string sessionName = "";
        private string linkName = "";
        private string address = "";
        /// <summary>
        /// Template copied into every new session. It is also the source of refreshed windows when
        /// HandleLinkFrame finds the incoming window used up.
        /// </summary>
        private AmqpSession sessionDefaults = new AmqpSession();
        /// <summary>
        /// Template copied into every new link. The Default* properties in GetOrSetProperty edit
        /// it.
        /// </summary>
        private LinkState linkDefaults = new LinkState();
        /// <summary>
        /// Shared scratch outcome. It is reset before each received message is announced, holds the
        /// peer's outcome while a disposition is reported, and is what outgoing dispositions carry.
        /// The Reject* and Modified* properties fill its fields.
        /// </summary>
        private DeliveryOutcome deliveryOutcome = new DeliveryOutcome();
        /// <summary>
        /// Collects received bytes until ReadFrame can take a whole frame or an 8-byte header can
        /// be matched.
        /// </summary>
        private ByteBuffer receiveBuffer = new ByteBuffer();
        /// <summary>
        /// Holds the tail of a frame the transport did not fully take (error 135).
        /// FlushPendingBytes sends it before any later frame.
        /// </summary>
        private ByteBuffer pendingSendBuffer = new ByteBuffer();
        /// <summary>
        /// Messages that have been sent but not yet settled. SendBlocking waits for its message to
        /// leave this list.
        /// </summary>
        private ObjectList2 outgoingMessages = new ObjectList2();
        /// <summary>
        /// Received messages that are still being assembled, or that wait for settlement from the
        /// peer. Lookups scan it from the newest entry.
        /// </summary>
        private ObjectList2 incomingMessages = new ObjectList2();
        /// <summary>
        /// All attached links of the connection across sessions, in attach order. IndexOfLink
        /// reports positions in this list.
        /// </summary>
        private ObjectList2 links = new ObjectList2();
        private ObjectList2 sessions = new ObjectList2();

        /// <summary>
        /// Fills every setting through ResetState, the same path OnReset takes, and then builds the
        /// operationState that events are routed to while bro is set.
        /// </summary>
        public AmqpConnection(object owner, object connectionEventListener) : base(owner, connectionEventListener)
        {

            if (owner is ConnectionListener)
                this.listener = (ConnectionListener)owner;

            this.ResetState();

            this.operationState = new OperationState(this);
            
            this.H((int)15);

        }

        /// <summary>
        /// Returns true only in state 9 (the peer's open received) and only when base.Lr() also
        /// holds. During the handshake, or after a close, it returns false even though the
        /// transport is up.
        /// </summary>
        public override bool Lr()
        {
            return (this.state == 9) && base.Lr();
        }


        /// <summary>
        /// Passing true connects with the values from LD() and NO(). Passing false closes only
        /// while connected, so on an idle connection it does nothing.
        /// </summary>
        public override void qr(bool connect)
        {
            if (connect)
            {
                this.Connect(this.LD(), this.NO());
            }
            else if (this.Lr())
            {
                this.Close();
            }
        }

        public long GetMaxFrameSize()
        {
            return this.maxFrameSize;
        }

        public void SetMaxFrameSize(long num)
        {
            this.maxFrameSize = num;
        }

        public long GetMaxLinkCountPerSession()
        {
            return this.maxLinkCountPerSession;
        }

        public void SetMaxLinkCountPerSession(long num)
        {
            this.maxLinkCountPerSession = num;
        }

        public int GetMaxSessionCount()
        {
            return this.maxSessionCount;
        }

        public void SetMaxSessionCount(int num)
        {
            this.maxSessionCount = num;
        }

        public void SetSimplifiedJsonFormat(bool b)
        {
            this.simplifiedJsonFormat = b;
        }

        public bool GetSimplifiedJsonFormat()
        {
            return this.simplifiedJsonFormat;
        }

        public bool GetDecodeBinaryMessage()
        {
            return this.decodeBinaryMessage;
        }

        public void SetDecodeBinaryMessage(bool b)
        {
            this.decodeBinaryMessage = b;
        }

        public string GetBinaryMessageEncoding()
        {
            return this.binaryMessageEncoding;
        }

        public void SetBinaryMessageEncoding(string text)
        {
            this.binaryMessageEncoding = text;
        }

        /// <summary>
        /// Each branch matches one property name through request.pa. When request.pM() holds, the
        /// branch returns the current value as text; otherwise it stores the value taken from the
        /// request and falls through to return an empty string. Names that match no branch go to
        /// the base class.
        /// </summary>
        protected internal override string GetOrSetProperty(ArgumentReader request)
        {
            if (request.pa("ProtocolVersion"))
            {
                // Only reading is handled here. A write to ProtocolVersion changes nothing and
                // returns an empty string.
                if (request.pM())
                {
                    return "1.0";
                }
            }
            else if (request.pa("LogLevel"))
            {
                if (request.pM())
                {
                    return this.ew().ToString();
                }
                Jq((int)request.ph());
            }
            else if (request.pa("MaxMessageSize"))
            {
                if (request.pM())
                {
                    return this.linkDefaults.GetMaxMessageSize().ToString();
                }
                this.linkDefaults.SetMaxMessageSize(request.pL());
            }
            else if (request.pa("MaxFrameSize"))
            {
                if (request.pM())
                {
                    return this.GetMaxFrameSize().ToString();
                }

                // The mask keeps the low 31 bits before the int cast. For example, 4294967295 is
                // stored as 2147483647, and -1 also becomes 2147483647.
                SetMaxFrameSize((int)(request.pL() & 2147483647L));
            }
            else if (request.pa("MaxSessionCount"))
            {
                if (request.pM())
                {
                    return this.GetMaxSessionCount().ToString();
                }
                SetMaxSessionCount((int)request.ph());
            }
            else if (request.pa("MaxLinkCountPerSession"))
            {
                if (request.pM())
                {
                    return this.GetMaxLinkCountPerSession().ToString();
                }
                // The same 31-bit mask applies here: a request value of 4294967295 stores
                // 2147483647.
                SetMaxLinkCountPerSession((int)(request.pL() & 2147483647L));
            }
            else if (request.pa("DefaultSenderSettleMode"))
            {
                // The default sender settle mode is kept in the link's InflightLimit field.
                // CreateAttachFrame sends it, CreateTransferFrame reads it to set the settled
                // flag, and HandleLinkFrame checks incoming transfers against it.
                if (request.pM())
                {
                    return this.linkDefaults.GetInflightLimit().ToString();
                }
                this.linkDefaults.SetInflightLimit((int)request.ph());
            }
            else if (request.pa("DefaultReceiverSettleMode"))
            {
                // The default receiver settle mode is kept as PendingTransfers. CreateAttachFrame
                // sends it as the receiver settle mode, and HandleLinkFrame uses it to decide when
                // a received message is settled.
                if (request.pM())
                {
                    return this.linkDefaults.GetPendingTransfers().ToString();
                }
                this.linkDefaults.SetPendingTransfers((int)request.ph());
            }
            else if (request.pa("SenderSettleMode") && request.pM())
            {
                // SenderSettleMode can only be read, and only per link: the link named by
                // request.pF() must exist, or error 202 is thrown. A write with this name falls
                // through to the base class.
                LinkState link = FindLink(request.pF());
                if (link == null)
                    throw new ProtocolException(202, "No link named '" + request.pF() + "' exists.");
                return link.GetInflightLimit().ToString();
            }
            else if (request.pa("DefaultCredit"))
            {
                if (request.pM())
                {
                    return this.linkDefaults.GetLinkCredit().ToString();
                }
                this.linkDefaults.SetLinkCredit(request.ph());
            }
            else if (request.pa("DefaultIncomingWindow"))
            {
                // The session defaults are stored through N and d. CreateBeginFrame and
                // CreateFlowFrame send N's value as the incoming window and d's value as the
                // outgoing window.
                if (request.pM())
                {
                    return this.sessionDefaults.N().ToString();
                }
                this.sessionDefaults.N(request.ph());
            }
            else if (request.pa("DefaultOutgoingWindow"))
            {
                if (request.pM())
                {
                    return this.sessionDefaults.d().ToString();
                }
                this.sessionDefaults.d(request.ph());
            }
            else if (request.pa("RejectErrorCondition"))
            {
                // HandleLinkFrame calls deliveryOutcome.Reset() before it announces a received
                // message. Values written here beforehand are therefore cleared, and only values
                // set while that notification runs reach the disposition frame.
                if (request.pM())
                {
                    return this.deliveryOutcome.IsArray();
                }
                this.deliveryOutcome.SetRejectCondition(request.pc());
            }
            else if (request.pa("RejectErrorDescription"))
            {
                if (request.pM())
                {
                    return this.deliveryOutcome.IsList();
                }
                this.deliveryOutcome.SetRejectDescription(request.pc());
            }
            else if (request.pa("ModifiedDeliveryFailed"))
            {
                if (request.pM())
                {
                    return this.deliveryOutcome.IsMap().ToString() ?? "";
                }
                this.deliveryOutcome.SetDeliveryFailed(request.pe());
            }
            else if (request.pa("ModifiedUndeliverableHere"))
            {
                if (request.pM())
                {
                    return this.deliveryOutcome.ChildCount().ToString() ?? "";
                }
                this.deliveryOutcome.SetUndeliverableHere(request.pe());
            }
            else if (request.pa("ModifiedMessageAnnotations"))
            {
                if (request.pM())
                {
                    return this.deliveryOutcome.GetModifiedAnnotations(this.simplifiedJsonFormat);
                }
                this.deliveryOutcome.SetModifiedAnnotations(request.pc());
            }
            else if (request.pa("DefaultCreditThreshold"))
            {
                if (request.pM())
                {
                    return this.linkDefaults.GetWindowSize().ToString();
                }
                this.linkDefaults.SetWindowSize(request.ph());
            }
            else if (request.pa("SimplifiedJSONFormat"))
            {
                if (request.pM())
                {
                    return this.GetSimplifiedJsonFormat().ToString() ?? "";
                }
                this.SetSimplifiedJsonFormat(request.pe());
            }
            else if (request.pa("GenerateMessageId"))
            {
                if (request.pM())
                {
                    return this.generateMessageId.ToString() ?? "";
                }
                this.generateMessageId = request.pe();
            }
            else if (request.pa("AuthorizationIdentity"))
            {
                if (request.pM())
                {
                    return authorizationIdentity;
                }
                authorizationIdentity = request.pc();
            }
            else if (request.pa("DecodeBinaryMessage"))
            {
                if (request.pM())
                {
                    return this.GetDecodeBinaryMessage().ToString() ?? "";
                }
                this.SetDecodeBinaryMessage(request.pe());
            }
            else if (request.pa("BinaryMessageEncoding"))
            {
                if (request.pM())
                {
                    return this.GetBinaryMessageEncoding();
                }
                this.SetBinaryMessageEncoding(request.pc());
            }
            else if (request.pa("TerminusDurability"))
            {
                if (request.pM())
                {
                    return this.terminusDurability.ToString();
                }
                this.terminusDurability = request.ph();
            }
            else if (request.pa("MessageApplicationProperties"))
            {
                if (request.pM())
                {
                    return this.messageApplicationProperties;
                }
                this.messageApplicationProperties = request.pc();
            }
            else if (request.pa("ReceivedMessageApplicationProperties") && request.pM())
            {
                // When no message has been received yet, the empty array makes this property
                // return empty text.
                string[] properties = this.lastReceivedMessage == null ? new string[0] : this.lastReceivedMessage.GetApplicationPropertyStrings();
                if (properties.Length == 0)
                {
                    return "";
                }
                string text = "";
                // The array holds names and values in turn, and each pair becomes name=value
                // followed by CRLF. For example, [a, 1, b, 2] gives a=1\r\nb=2\r\n, which is 12
                // characters.
                for (int i = 0; i < properties.Length; i += 2)
                {
                    text = $"{text}{properties[i]}={properties[i + 1]}\r\n";
                }
                // Mc receives the length minus 2, which is the text without its final CRLF: 10
                // characters in the example above.
                return StringHelper.Mc(text, 0, text.Length - 2);
            }
            else if (request.pa("MessageFilter"))
            {
                if (request.pM())
                {
                    return this.messageFilter;
                }
                this.messageFilter = request.pc();
            }
            else
            {
                return base.GetOrSetProperty(request);
            }
            // Writes, and read-only names that received a write, end here with an empty result.
            return "";
        }

        public override void OnReset()
        {
            this.ResetState();
        }

        /// <summary>
        /// Returns every setting to its default and drops queued messages, sessions and links. The
        /// base class is reset first, then messageTemplate is recreated and bound to this
        /// connection, and ClearSessionState runs last so state ends at -1.
        /// </summary>
        protected internal override void ResetState()
        {
            base.ResetState();

            this.outgoingMessages.Clear();
            this.incomingMessages.Clear();
            this.user = "";
            this.password = "";
            this.authorizationIdentity = "";
            this.lastReceivedMessage = null;
            this.messageTemplate = new AmqpMessage();
            this.containerId = "";
            // The value in effect after construction is this 2147483647, not the field
            // initializer's 4294967295.
            this.maxFrameSize = 2147483647L;
            this.negotiatedMaxFrameSize = -1L;
            this.maxLinkCountPerSession = 2147483647L;
            this.maxSessionCount = 65535;
            this.remoteChannelMax = -1;
            this.authScheme = 2;
            this.remoteIdleTimeout = -1L;
            this.nextChannel = 0;
            this.nextLinkHandle = 0L;
            this.expectingHeader = false;
            this.fetchTimeout = 60;
            this.receiveMode = 0;

            this.deliveryOutcome.Reset();
            this.simplifiedJsonFormat = true;
            this.generateMessageId = false;
            this.remoteProduct = "";

            this.flowReceived = false;

            this.messageTemplate.SetConnection(this);
            // 5672 is the standard AMQP port. SwitchTlsPort swaps it for 5671 when TG() is true.
            this.Wi(5672);
            this.H((int)15);
            this.ClearSessionState();
        }

        /// <summary>
        /// Forgets all sessions and links, empties both byte buffers, and restarts the idle and
        /// heartbeat clocks from now. Unlike ResetState, it keeps the settings and the incoming and
        /// outgoing message lists, which is why OnDisconnected can use it.
        /// </summary>
        private void ClearSessionState()
        {
            receiveBuffer.i();
            pendingSendBuffer.i();
            this.linkDefaults.Reset();
            this.sessionDefaults.Z();
            this.links.Clear();
            this.sessions.Clear();
            this.idleDeadline = Clock2.Now2();
            this.nextHeartbeat = Clock2.Now2();
            this.state = -1;
        }

        /// <summary>
        /// Tries a close first while holding the lock on s. A ProtocolException from the close is
        /// swallowed, so ep() still runs.
        /// </summary>
        public override void Dispose()
        {
            lock (this.s)
            {
                try
                {
                    this.qr(false);
                }
                catch (ProtocolException)
                {
                }
                this.ep();
            }
        }

        public override void ConnectDefault()
        {
            this.Connect(this.LD(), this.NO());
        }

        /// <summary>
        /// Stores the host and the connection value through JD and Wi, then runs Execute flow 0,
        /// the whole handshake.
        /// </summary>
        public override void Connect(string hostName, int connectionType)
        {
            this.JD(hostName);
            this.Wi(connectionType);
            this.Execute((int)0);
        }

        /// <summary>
        /// Flow 6 sends close and waits for HandleFrame to move state from 11 to 13. Execute throws
        /// 1117 before that when not connected.
        /// </summary>
        public override void Close()
        {
            this.Execute((int)6);
        }

        /// <summary>
        /// A NO() value of 5672 (the standard AMQP port) becomes 5671 (the standard AMQPS port)
        /// when TG() is true, and 5671 goes back to 5672 when it is false. Any other value is left
        /// alone.
        /// </summary>
        public override void SwitchTlsPort()
        {
            if (this.TG() && this.NO() == 5672)
            {
                this.Wi(5671);
            }

            if (!this.TG() && this.NO() == 5671)
            {
                this.Wi(5672);
            }
        }

        /// <summary>
        /// After the bytes are given to receiveBuffer.H, frames are taken off one at a time, so
        /// several frames in one read are all passed to HandleFrame. When ReadFrame returns null
        /// the loop ends, unless a header is expected and at least 8 bytes are waiting; in that
        /// case the header is matched and consumed, and the loop continues while bytes remain.
        /// </summary>
        public override void ProcessIncomingBytes(byte[] bytes, bool allowMultipleFrames)
        {
            this.receiveBuffer.H(bytes);
            while (true)
            {
                AmqpFrame frame;
                try
                {
                    frame = AmqpFrame.ReadFrame(this.receiveBuffer);

                }
                catch (Exception ex)
                {
                    // A parse failure of any type is reported as one malformed-message
                    // ProtocolException. Its text comes from ProtocolException.K, or from
                    // ex.ToString() when StringHelper.ia is true for that text.
                    string text = ProtocolException.K(ex);
                    if (StringHelper.ia(text))
                    {
                        text = ex.ToString();
                    }
                    throw new ProtocolException($"Malformed AMQP message is received({text})");
                }

                if (frame != null)
                {
                    this.HandleFrame(frame);
                }
                else
                {
                    if (!expectingHeader || this.receiveBuffer.E() < 8)
                    {
                        break;
                    }
                    byte[] b = this.receiveBuffer.g(0, 8);
                    // The AMQP header is accepted only in state 2, when this side's AMQP header
                    // has gone out. It moves the handshake to 3, which Execute flow 0 waits for.
                    // In any other state the error goes to qU and the rest of the buffer is left
                    // unread in this call.
                    if (ByteBuffer.Q(b, AmqpHeader))
                    {
                        if (this.state != 2)
                        {
                            this.qU(new ProtocolException(600, "Unexpected AMQP header."));
                            return;
                        }
                        this.state = 3;
                        this.LogDebug("Receive AMQP Header(['A', 'M', 'Q', 'P', 0, 1, 0, 0])", "Frame");
                        this.LogInfo("AMQP Header is exchanged.");
                    }
                    else if (ByteBuffer.Q(b, SaslHeader))
                    {
                        // State 2 awaits an AMQP header, so a SASL header there is reported as an
                        // authentication failure (602). In any state other than 2 and 14 it is a
                        // protocol error (600).
                        if (this.state == 2)
                        {
                            this.qU(new ProtocolException(602, "Authentication failed (possible AuthScheme mismatch)."));
                            return;
                        }
                        if (this.state != 14)
                        {
                            this.qU(new ProtocolException(600, "Unexpected SASL header."));
                            return;
                        }
                        this.state = 15;
                        this.LogDebug("Receive SASL Header(['A', 'M', 'Q', 'P', 3, 1, 0, 0])", "Frame");
                        this.LogInfo("SASL Header is exchanged.");
                    }
                    else
                    {
                        this.qU(new ProtocolException(600, "Invalid AMQP header."));
                        return;
                    }
                    // Once a header is handled, later bytes are parsed as frames again, and the 8
                    // header bytes are taken off the buffer through K(0, 8) before the loop
                    // repeats.
                    this.expectingHeader = false;
                    this.receiveBuffer.K(0, 8);
                    if (this.receiveBuffer.E() == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports that a link may be able to send again. The listener also receives the link's
        /// position from IndexOfLink, or -1 if the link is no longer listed.
        /// </summary>
        public void NotifyLinkCredit(string linkName)
        {
            if (this.bro != null && !CollectionHelper.j().Equals(this.bro))
            {
                this.operationState.SetReasonState(linkName);
                this.PumpCallbacks();
            }
            else if (this.listener != null)
            {
                listener.cO(linkName, this.IndexOfLink(linkName));
            }
        }

        /// <summary>
        /// A success result is swallowed unless Lr() is true, so the OK reported at the end of the
        /// handshake passes only once state 9 is reached. Error codes reach the listener whenever
        /// one is set.
        /// </summary>
        public override void OnConnectionResult(int code, string text)
        {
            if (this.listener != null)
            {
                if (code == 0 && text.Equals("OK") && !this.Lr())
                {
                    return;
                }

                listener.qD(code, text);
            }
        }

        public override void OnStatusChanged(string description, int code, string text, string detail)
        {
            if (this.listener != null)
            {
                listener.bh(description, code, text);
            }
        }

        /// <summary>
        /// Session and link bookkeeping is cleared before the listener hears of the disconnect.
        /// </summary>
        public override void OnDisconnected(int code, string text)
        {
            this.ClearSessionState();
            if (this.listener != null)
            {
                listener.qz(code, text);
            }
        }

        /// <summary>
        /// Used both for real errors and for warnings such as the 202 raised by NextTransferFrame.
        /// When bro is set, the error is stored in operationState; otherwise it goes to the
        /// listener.
        /// </summary>
        public override void OnErrorOccurred(int code, string text)
        {
            if (this.bro != null && !CollectionHelper.j().Equals(this.bro))
            {
                this.operationState.SetCodedState(code, text);
                this.PumpCallbacks();
            }
            else if (this.listener != null)
            {
                listener.ca(code, text);
            }
        }

        /// <summary>
        /// First tries to push any leftover bytes. If that throws a ProtocolException, including a
        /// would-block (135), nothing else happens. After a full flush, each link gets
        /// UpdateBlockFlag(3), and the links for which it returns true are reported through
        /// NotifyLinkCredit.
        /// </summary>
        public override void ProcessPendingLinks()
        {
            try
            {
                this.FlushPendingBytes();
            }
            catch (ProtocolException)
            {
                return;
            }
            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.UpdateBlockFlag((int)3))
                {
                    this.NotifyLinkCredit(link.GetLinkName());
                }
            }
        }

        public override void OnLog(int level, string message, string category)
        {
            if (this.listener != null)
            {
                listener.bL(level, message, category);
            }
        }

        /// <summary>
        /// HandleLinkFrame reads states[0] after this call returns and uses it as the outcome for
        /// an unsettled received message. Whatever value is in states[0] on return decides that
        /// outcome, and it starts at 0.
        /// </summary>
        public void NotifyDisposition(string session, string link, string messageId, int[] states)
        {
            if (this.bro != null && !CollectionHelper.j().Equals(this.bro))
            {
                this.operationState.SetPartsState(session, link, messageId, states);
                this.PumpCallbacks();
            }
            else if (this.listener != null)
            {
                listener.OM(session, this.IndexOfSession(session), link, this.IndexOfLink(link), messageId, states);
            }
        }

        public void NotifyMessageSettled(string session, string link, string messageId)
        {
            if (this.bro != null && !CollectionHelper.j().Equals(this.bro))
            {
                this.operationState.SetAddressedState(session, link, messageId);
                this.PumpCallbacks();
            }
            else if (this.listener != null)
            {
                listener.Op(session, this.IndexOfSession(session), link, this.IndexOfLink(link), messageId);
            }
        }

        /// <summary>
        /// direction is 0 when this side has just sent a disposition and 1 when one came from the
        /// peer. issue is the outcome's FormatCategory() value.
        /// </summary>
        public void NotifyDeliveryUpdate(string session, string link, string messageId, int direction, int issue)
        {
            if (this.bro != null && !CollectionHelper.j().Equals(this.bro))
            {
                this.operationState.SetCountedState(session, link, messageId, direction, issue);
                this.PumpCallbacks();
            }
            else if (this.listener != null)
            {
                listener.Y(session, this.IndexOfSession(session), link, this.IndexOfLink(link), messageId, direction, issue);
            }
        }

        /// <summary>
        /// After calling CollectionHelper.W(s), keeps calling CollectionHelper.t(s, 20) until
        /// operationState reports idle or hdw becomes non-null. The event just stored by a Notify
        /// method has therefore been handled before frame processing goes on.
        /// </summary>
        protected internal override void PumpCallbacks()
        {
            CollectionHelper.W(this.s);
            while (this.hdw == null && !this.operationState.IsIdle())
            {
                CollectionHelper.t(this.s, 20);
            }
        }

        /// <summary>
        /// Runs ha first. Then, while connected, it pushes more of each link's current message,
        /// checks the idle deadline and sends a heartbeat when one is due. The fetch wait and the
        /// RabbitMQ flow wait in Execute loop on this method.
        /// </summary>
        public override void ProcessTimers()
        {
            this.ha();
            lock (this.s)
            {
                if (this.Lr())
                {
                    for (int i = 0; i < this.links.Count; i++)
                    {
                        AmqpMessage message = ((LinkState)this.links[i]).GetCurrentMessage();
                        if (message != null)
                        {
                            this.SendNonBlocking(message);
                        }
                    }
                    // For example, with base.E() at 30 the deadline lies 31000 after the last
                    // received frame. Past that point, a close carrying
                    // amqp:resource-limited-exceeded is sent and error 201 is thrown. When E() is
                    // 0 the check is skipped.
                    if (base.E() > 0 && Clock2.Now2() > this.idleDeadline)
                    {
                        AmqpFrame closeFrame = this.CreateCloseFrame();
                        ((ClosePerformative)closeFrame.GetBody()).SetError(new AmqpError("amqp:resource-limited-exceeded", $"Idle timeout; the AMQP peer has not been heard from in over {base.E()} seconds."));
                        this.SendFrame(closeFrame);
                        throw new ProtocolException(201, string.Concat(new object[]
                        {
                            "Idle timeout; the AMQP peer has not been heard from in over ",
                            base.E(),
                            " seconds."
                        }));
                    }
                    // This runs only when the peer asked for an idle timeout. Because SendFrame
                    // keeps pushing nextHeartbeat forward, the empty frame goes out only after
                    // half the peer's timeout has passed with nothing sent.
                    if (this.remoteIdleTimeout > 0L && Clock2.Now2() >= this.nextHeartbeat)
                    {
                        this.SendFrame(this.CreateEmptyFrame());
                    }
                }
            }
        }

        /// <summary>
        /// Runs one client action chosen by flowIndex: 0 connect, 1 begin session, 2 attach
        /// receiver, 3 attach sender, 7 send, 8 fetch one message, 4 detach, 5 end session, 6
        /// close. Each flow sends its frame and then loops on ha until HandleFrame moves the
        /// relevant state, all under the lock on s. Every flow except 0 requires Lr().
        /// </summary>
        private void Execute(int flowIndex)
        {
            if (flowIndex != 0 && !Lr())
            {
                throw new ProtocolException(1117, "Action impossible while not connected.");
            }
            lock (this.s)
            {
                this.ek();
                switch (flowIndex)
                {
                    case 0:
                        {
                            if (Lr())
                            {
                                throw new ProtocolException(104, "Already connected. To reconnect, close the current connection first.");
                            }

                            // The value from ex() is saved and replaced for the handshake: by Ln()
                            // when that is positive, otherwise by 60 when ex() is 0. The finally
                            // block restores the saved value whether the handshake succeeds or
                            // fails.
                            int timeout = this.ex();
                            if (this.Ln() > 0)
                            {
                                this.Jc(this.Ln());
                            }
                            else if (this.ex() == 0)
                                this.Jc(60);
                            try
                            {
                                base.qr(true);
                                this.state = 0;
                                this.expectingHeader = true;
                                // authScheme 0 starts with the AMQP header and moves to state 2.
                                // Any other value starts with the SASL header and moves to state
                                // 14; HandleFrame then runs the SASL exchange and sends the AMQP
                                // header once it succeeds.
                                if (this.authScheme == 0)
                                {
                                    this.LogDebug("Sending AMQP header: ['A', 'M', 'Q', 'P', 0, 1, 0, 0].", "Frame");
                                    this.Wo(AmqpHeader);

                                    this.LogInfo("AMQP header sent.");
                                    this.state = 2;
                                }
                                else
                                {
                                    this.LogDebug("Sending SASL header: ['A', 'M', 'Q', 'P', 3, 1, 0, 0].", "Frame");
                                    this.Wo(SaslHeader);

                                    this.LogInfo("SASL header sent.");
                                    this.state = 14;
                                }
                                // State 3 means the peer's AMQP header has arrived. If the
                                // transport drops, the wait ends with error 1120.
                                while (this.state != 3)
                                {
                                    this.ha();
                                    if (!base.Lr())
                                        throw new ProtocolException(1120, "Connection dropped by remote host.");
                                }
                                // The open frame goes out only after the headers are exchanged.
                                // HandleFrame moves 7 to 9 when the peer's open arrives, which
                                // makes Lr() true and ends the next loop.
                                this.SendFrame(this.CreateOpenFrame());
                                this.state = 7;
                                while (!this.Lr())
                                {
                                    this.ha();
                                    if (!base.Lr())
                                        throw new ProtocolException(1120, "Connection dropped by remote host.");
                                }
                                this.OnStatusChanged("Connected to AMQP peer.", 0, "OK", "");
                                this.OnConnectionResult(0, "OK");

                            }
                            catch (ProtocolException ex)
                            {
                                // On failure the transport is closed with any error ignored, state
                                // returns to -1, and the original error is rethrown after the
                                // status report.
                                try
                                {
                                    base.qr(false);
                                }
                                catch (Exception)
                                {
                                }
                                this.state = -1;
                                this.OnStatusChanged("Disconnected from AMQP server.", ex.m(), ex.l(), "");
                                throw ex;
                            }
                            finally
                            {
                                this.Jc(timeout);
                            }
                            break;
                        }
                    case 1:
                        {
                            // Session names must be unique. The limit check uses greater-than, so
                            // with remoteChannelMax at 3 the call is refused only once 4 sessions
                            // exist.
                            if (this.FindSession(this.sessionName) != null)
                            {
                                throw new ProtocolException(202, "A session named '" + this.sessionName + "' already exists.");
                            }
                            if (this.sessions.Count > this.remoteChannelMax)
                            {
                                throw new ProtocolException(603, "The maximum number of sessions has been reached.");
                            }
                            // The new session copies sessionDefaults, takes the next free local
                            // channel, and is listed before its begin reply arrives, so
                            // HandleSessionFrame can find it by that channel. The loop waits for
                            // the state 3 that the reply sets.
                            AmqpSession session = new AmqpSession();
                            session.Z(this.sessionDefaults);
                            session.C(this.sessionName);
                            session.f(this.NextChannel());
                            this.SendFrame(this.CreateBeginFrame(session));
                            session.E(1);
                            this.sessions.Add(session);
                            while (session.E() != 3)
                            {
                                this.ha();
                            }
                            break;
                        }
                    case 3:
                        {
                            // Sender attach: sessionName has to name an existing session.
                            // GetState() 0 marks the sending role, address becomes the target, and
                            // the handle comes from NextLinkHandle. The link is added to both the
                            // connection and the session before attaching, so the attach reply can
                            // be matched by name.
                            AmqpSession session = this.FindSession(this.sessionName);
                            LinkState link = new LinkState();
                            link.CopyFrom(this.linkDefaults);
                            link.SetRawIndex(session.f());
                            link.SetLinkName(this.linkName);
                            link.SetUnsettledLimit(this.NextLinkHandle());
                            link.SetState(0);
                            link.SetTargetAddress(this.address);
                            link.SetSettleMode(this.terminusDurability);
                            link.SetSession(session);
                            this.links.Add(link);
                            session.Tf(link);
                            this.AttachLink(link, true);
                            break;
                        }
                    case 2:
                        {
                            // Receiver attach: GetState() 1 marks the receiving role and address
                            // becomes the source. After the attach, a flow frame grants the link
                            // its credit, which is 0 when receiveMode is 1.
                            AmqpSession session = this.FindSession(this.sessionName);
                            LinkState link = new LinkState();
                            link.CopyFrom(this.linkDefaults);
                            link.SetRawIndex(session.f());
                            link.SetLinkName(this.linkName);
                            link.SetUnsettledLimit(this.NextLinkHandle());
                            link.SetState(1);
                            link.SetSourceAddress(this.address);
                            link.SetSettleMode(this.terminusDurability);
                            if (this.receiveMode == 1)
                            {
                                link.SetLinkCredit(0L);
                            }
                            link.SetPendingCount(this.receiveMode);
                            link.SetSession(session);
                            this.links.Add(link);
                            session.Tf(link);
                            this.AttachLink(link, true);
                            this.flowReceived = false;
                            this.SendFrame(this.CreateFlowFrame(session, link));

                            // For a RabbitMQ peer the call does not return until a link flow has
                            // come back, driving ProcessTimers meanwhile.
                            if (StringHelper.SQ(this.remoteProduct, "RabbitMQ"))
                            {
                                while (!this.flowReceived)
                                {
                                    this.ProcessTimers();
                                }
                            }

                            break;
                        }
                    case 7:
                        {
                            LinkState link = this.FindLink(this.linkName);

                            // The template receives a new id before it is copied, so every copied
                            // message carries its own id.
                            if (this.generateMessageId)
                            {
                                this.messageTemplate.SetMessageIdValue(this.NewMessageId());
                            }
                            AmqpMessage message = new AmqpMessage();
                            message.CopyFrom(this.messageTemplate);
                            message.SetSession(link.GetSession());
                            message.SetLink(link);
                            message.GetSession().TN(message);
                            message.SetDirection(1);
                            this.outgoingMessages.Add(message);
                            // A positive ex() value selects SendBlocking, which returns once the
                            // message is settled. A value of 0 selects SendNonBlocking, which
                            // sends one frame and leaves the rest to ProcessTimers.
                            if (this.ex() > 0)
                            {
                                this.SendBlocking(message);
                            }
                            else
                            {
                                this.SendNonBlocking(message);
                            }
                            break;
                        }
                    case 4:
                        {
                            // Sends detach and marks the link 4, then waits for HandleLinkFrame to
                            // set 6 on the reply before the link is dropped.
                            LinkState link = this.FindLink(this.linkName);
                            this.SendFrame(this.CreateDetachFrame(link));
                            link.SetErrorCode(4);
                            while (link.GetErrorCode() != 6)
                            {
                                this.ha();
                            }
                            this.RemoveLink(link);
                            break;
                        }
                    case 5:
                        {
                            // Sends end on the local channel and marks the session 4;
                            // HandleSessionFrame sets 5 when the peer's end arrives. For a
                            // RabbitMQ peer the wait is cut off after ex() * 1000 (30 gives
                            // 30000), and the session is removed either way.
                            AmqpSession session = this.FindSession(this.sessionName);
                            this.SendFrame(this.CreateEndFrame(session.f()));
                            session.E(4);
                            if (StringHelper.SQ(this.remoteProduct, "RabbitMQ"))
                            {
                                long endTicks = Clock2.Now2() + (this.ex() * 1000);

                                while (session.E() != 5 && Clock2.Now2() < endTicks)
                                {
                                    this.ha();
                                }
                            }
                            else
                            {
                                while (session.E() != 5)
                                {
                                    this.ha();
                                }
                            }
                            this.RemoveSession(session);
                            break;
                        }
                    case 6:
                        {
                            // Marks state 11 after sending close. HandleFrame sets 13 when the
                            // peer's close arrives, and that ends the loop.
                            this.SendFrame(this.CreateCloseFrame());
                            this.state = 11;
                            while (this.state != 13)
                            {
                                this.ha();
                            }
                            break;
                        }
                    case 8:
                        {
                            // A fetch grants exactly one credit and waits, through ProcessTimers,
                            // until a transfer uses it up or fetchTimeout seconds pass. A
                            // fetchTimeout of 60 sets a deadline 60000 ahead, and 0 waits without
                            // limit.
                            LinkState link = this.FindLink(this.linkName);
                            link.SetLinkCredit(1L);
                            link.SetDrainRequested(false);
                            this.SendFrame(this.CreateFlowFrame(link.GetSession(), link));
                            long num = (this.fetchTimeout == 0) ? long.MaxValue : Clock2.Now2() + this.fetchTimeout * 1000;

                            while (Clock2.Now2() < num && link.GetLinkCredit() > 0L)
                            {
                                this.ProcessTimers();
                            }
                            // Credit still left means no message arrived in time. A drain flow is
                            // sent, the loop waits until the credit reaches 0 (a flow from the
                            // peer with its drain flag set does that), and then error 201 is
                            // thrown.
                            if (link.GetLinkCredit() > 0L)
                            {
                                link.SetDrainRequested(true);
                                this.SendFrame(this.CreateFlowFrame(link.GetSession(), link));

                                //remain in this loop and expect the server to drain
                                while (link.GetLinkCredit() > 0L)
                                {
                                    this.ProcessTimers();
                                }

                                throw new ProtocolException(201, "Fetch message timeout; did not receive a message from the AMQP peer.");
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Writes one frame, traces it and moves the heartbeat time. A would-block (135) marks
        /// every link through UpdateBlockFlag(2). If part of the frame went out, the rest from
        /// offset Lz() is kept in pendingSendBuffer and the call returns normally; otherwise the
        /// error is rethrown.
        /// </summary>
        private void SendFrame(AmqpFrame frame)
        {
            lock (this.s)
            {
                // Waits until no other write is running and sends any leftover bytes first, so
                // frames are never interleaved on the wire.
                while (this.sending)
                {
                    CollectionHelper.t(this.s, 20);
                }
                this.FlushPendingBytes();
                this.sending = true;
                try
                {
                    this.Wo(frame.Encode());

                }
                catch (ProtocolException er)
                {
                    if (er.m() == 135)
                    {
                        for (int i = 0; i < this.links.Count; i++)
                        {
                            ((LinkState)this.links[i]).UpdateBlockFlag(2);
                        }
                    }
                    if (er.m() == 135 && base.Lz() > 0)
                    {
                        // The frame is encoded a second time here, and the stored part starts at
                        // Lz(). For example, Lz() of 1000 on a 1500-byte frame keeps 500 bytes.
                        byte[] array = frame.Encode();
                        this.pendingSendBuffer.Ma(array, base.Lz(), array.Length - base.Lz());
                        this.LogInfo("TCP would block. " + Lz() + " out of " + array.Length + " bytes sent successfully.");
                    }
                    else
                    {
                        this.LogDebug("Failed to send frame.", "Frame");
                        throw er;
                    }
                }
                finally
                {
                    this.sending = false;
                }
                // For example, a peer timeout of 60000 puts the next heartbeat 30000 after this
                // write.
                if (this.remoteIdleTimeout > 0L)
                {
                    this.nextHeartbeat = Clock2.Now2() + this.remoteIdleTimeout / 2L;
                }
                this.TraceFrame(frame, true);
            }
        }

        /// <summary>
        /// Does nothing when no bytes are pending. When ex() is 0 and base.Ia() is false, it throws
        /// 135 without writing. Otherwise it empties the buffer before writing, so on another
        /// would-block only the part after Lz() goes back in; the ProtocolException is rethrown in
        /// every case.
        /// </summary>
        private void FlushPendingBytes()
        {
            if (this.pendingSendBuffer.E() == 0)
            {
                return;
            }
            if (this.ex() == 0 && !base.Ia())
            {
                throw new ProtocolException(135, "Operation would block.");
            }
            byte[] array = this.pendingSendBuffer.K();
            this.pendingSendBuffer.i();
            try
            {
                this.Wo(array);
                this.LogInfo("Successfully sent all " + array.Length + " leftover bytes.");
            }
            catch (ProtocolException ex)
            {
                if (ex.m() == 135)
                {
                    this.pendingSendBuffer.Ma(array, base.Lz(), array.Length - base.Lz());
                    this.LogInfo("Successfully sent " + Lz() + " leftover bytes; " + this.pendingSendBuffer.E() + " bytes still remain.");
                }
                throw ex;
            }
        }

        /// <summary>
        /// Handles one parsed frame according to the connection state: 15 and 17 run the SASL
        /// exchange, 7 takes the peer's open, 9 routes session frames and handles close and empty
        /// frames, 11 waits for the close reply, and 12 and 13 ignore everything. Any
        /// ProtocolException, including one for an unexpected state, goes to qU instead of back to
        /// ProcessIncomingBytes.
        /// </summary>
        private void HandleFrame(AmqpFrame frame)
        {
            // Every frame moves the idle deadline, even in a state that ignores the frame. With
            // base.E() at 30, the deadline lands 31000 after now.
            if (base.E() > 0)
            {
                this.idleDeadline = Clock2.Now2() + (base.E() + 1) * 1000;
            }

            this.TraceFrame(frame, false);
            lock (this.s)
            {
                try
                {
                    int currentState = this.state;

                    switch (currentState)
                    {
                        default:
                            {
                                throw new ProtocolException(600, "AMQP protocol error.");
                            }
                        case 12:
                        case 13:
                            break;
                        case 15:
                            {
                                // Only a mechanisms frame is valid here. CheckSaslMechanisms
                                // throws unless the mechanism that matches authScheme is offered;
                                // after that the init frame is sent.
                                ExpectFrameType(frame, 64);
                                SaslMechanisms mechanisms = (SaslMechanisms)frame.GetBody();
                                this.CheckSaslMechanisms(mechanisms.FormatCategory());
                                this.SendFrame(this.CreateSaslInitFrame());
                                this.state = 17;
                                break;
                            }
                        case 17:
                            {
                                ExpectFrameType(frame, 68);
                                SaslOutcome outcome = (SaslOutcome)frame.GetBody();
                                // A code other than 0 fails with the text from GetSaslErrorText. A
                                // code of 0 restarts the header exchange with the AMQP header, so
                                // in state 2 ProcessIncomingBytes waits for the peer's AMQP
                                // header.
                                int num = outcome.GetSaslCode();
                                if (num != 0)
                                {
                                    throw new ProtocolException(602, GetSaslErrorText(num));
                                }
                                this.expectingHeader = true;
                                this.Wo(AmqpHeader);

                                this.state = 2;
                                break;
                            }
                        case 7:
                            {
                                ExpectFrameType(frame, 16);
                                OpenPerformative open = (OpenPerformative)frame.GetBody();
                                // Each limit is the smaller of the two sides. For example, a peer
                                // value of 100 against maxSessionCount 65535 gives
                                // remoteChannelMax 100.
                                this.remoteChannelMax = ((open.GetEncodedSize() > this.maxSessionCount) ? this.maxSessionCount : open.GetEncodedSize());
                                this.negotiatedMaxFrameSize = ((open.GetMaxFrameSize() > this.maxFrameSize) ? this.maxFrameSize : open.GetMaxFrameSize());
                                this.remoteIdleTimeout = open.GetIdleTimeout();

                                Hashtable properties = open.GetProperties();
                                // A product property in the peer's open frame is kept for the
                                // RabbitMQ checks in Execute.
                                if (properties != null && CollectionHelper.i(properties, "product") != null)
                                {
                                    remoteProduct = (string)CollectionHelper.i(properties, "product");
                                }

                                this.state = 9;
                                break;
                            }
                        case 9:
                            {
                                long num2 = frame.GetBodySize();
                                // Codes 17 to 23 are session or link frames. A begin reply is
                                // matched by the remote-channel value in its body, which holds the
                                // local channel this side chose. Every other frame is matched by
                                // its channel against the peer channel stored from the begin
                                // reply.
                                if (num2 == 17L || num2 == 23L || num2 == 18L || num2 == 22L || num2 == 19L || num2 == 21L || num2 == 20L)
                                {
                                    AmqpSession session = null;
                                    if (num2 == 17L)
                                    {
                                        int num3 = ((BeginPerformative)frame.GetBody()).GetRemoteChannel();
                                        session = this.FindSessionByLocalChannel(num3);
                                        if (session == null)
                                        {
                                            throw new ProtocolException(600, "No session with local channel Id '" + num3 + "' exists.");
                                        }
                                    }
                                    else
                                    {
                                        session = this.FindSessionByRemoteChannel(frame.GetChannel());
                                        if (session == null)
                                        {
                                            throw new ProtocolException(600, "No session with remote channel Id '" + frame.GetChannel() + "' exists.");
                                        }
                                    }
                                    this.HandleSessionFrame(session, frame);
                                }
                                else if (frame.GetBodySize() == 24L)
                                {
                                    // A close from the peer is answered with a close before the
                                    // transport is shut and all sessions and links are dropped.
                                    // Any error the close carries is raised after this cleanup and
                                    // ends up in qU.
                                    this.SendFrame(this.CreateCloseFrame());
                                    base.qr(false);
                                    this.sessions.Clear();
                                    this.links.Clear();
                                    AmqpError error = ((ClosePerformative)frame.GetBody()).IsNull();
                                    if (error == null)
                                    {
                                        this.OnStatusChanged("Disconnected from AMQP peer.", 0, "OK", "");
                                        this.OnDisconnected(0, "OK");
                                    }
                                    else
                                    {
                                        throw new ProtocolException(600, this.FormatError(error, 0));
                                    }
                                    this.state = 13;
                                }
                                else if (frame.GetBodySize() == 0L)
                                {
                                    // An empty frame from the peer is answered with an empty
                                    // frame.
                                    this.SendFrame(this.CreateEmptyFrame());
                                }
                                break;
                            }
                        case 11:
                            {
                                // In state 11 only the close reply matters, and any other frame is
                                // ignored until it arrives.
                                if (frame.GetBodySize() == 24L)
                                {
                                    base.qr(false);
                                    this.sessions.Clear();
                                    this.links.Clear();
                                    AmqpError error = ((ClosePerformative)frame.GetBody()).IsNull();
                                    if (error == null)
                                    {
                                        this.OnStatusChanged("Disconnected from AMQP peer.", 0, "OK", "");
                                        this.OnDisconnected(0, "OK");
                                    }
                                    else
                                    {
                                        throw new ProtocolException(600, this.FormatError(error, 0));
                                    }
                                    this.state = 13;
                                }
                                break;
                            }
                    }
                }
                catch (ProtocolException ex)
                {
                    this.qU(ex);
                }
            }
        }

        /// <summary>
        /// Dispatches by session state: 1 awaits the begin reply, 3 handles link and session
        /// frames, and 4 awaits the end reply. State 2 and any other state ignore the frame.
        /// </summary>
        private void HandleSessionFrame(AmqpSession session, AmqpFrame frame)
        {
            switch (session.E())
            {
                default:
                    {
                        return;
                    }
                case 1:
                    {
                        // The begin reply supplies the peer's channel, stored through y so that
                        // later frames on that channel map to this session. Values from the reply
                        // go into P, m and H, and A becomes the smaller of the reply's
                        // GetDescriptor() and the m value just stored.
                        ExpectFrameType(frame, 17);
                        session.y(frame.GetChannel());
                        BeginPerformative begin = (BeginPerformative)frame.GetBody();
                        session.P(begin.GetPayload());
                        session.m(begin.IsMap());
                        session.H(begin.GetOutgoingWindow());
                        session.A((begin.GetDescriptor() > session.m()) ? session.m() : begin.GetDescriptor());
                        session.E(3);
                        return;
                    }
                case 2:
                    return;
                case 3:
                    {
                        long frameType = frame.GetBodySize();
                        // An attach is matched by the link name in its body, and a detach by its
                        // handle through the session's Tm lookup. Either one, when unknown, is a
                        // protocol error.
                        if (frameType == 18L || frameType == 22L)
                        {
                            LinkState link = null;
                            if (frameType == 18L)
                            {
                                AttachPerformative attach = (AttachPerformative)frame.GetBody();
                                link = this.FindLink(attach.FormatCategory());
                                if (link == null)
                                {
                                    throw new ProtocolException(600, "No link with name '" + attach.FormatCategory() + "' exists.");
                                }
                            }
                            if (frameType == 22L)
                            {
                                long handle = ((DetachPerformative)frame.GetBody()).GetHandle();
                                link = session.Tm(handle);
                                if (link == null)
                                {
                                    throw new ProtocolException(600, "No link with handle '" + handle + "' exists.");
                                }
                            }
                            this.HandleLinkFrame(session, link, frame);
                            return;
                        }
                        if (frameType == 19L)
                        {
                            this.LogInfo("Flow frame received; updating state for session '" + session.C() + "'.");
                            FlowPerformative flow = (FlowPerformative)frame.GetBody();
                            // Optional fields are copied only when present. The required branch
                            // sets m to FormatCategory() plus IsArray() minus A, so 10, 100 and 50
                            // give 60; a flow without that field is rejected.
                            if (flow.IsBoolean())
                            {
                                session.P(flow.IsList());
                            }
                            if (flow.GetBoolean())
                            {
                                session.H(flow.IsMap());
                            }
                            if (flow.IsNull())
                            {
                                session.m(flow.FormatCategory() + flow.IsArray() - session.A());
                            }
                            else
                            {
                                throw new ProtocolException(600, "Malformed flow frame received; the 'next-incoming-id' field is missing.");
                            }
                            // A session flow can unblock any link of the session, so each link
                            // gets UpdateBlockFlag(1) and is reported when that returns true. A
                            // handle of 0 or more then passes the same frame on to that link.
                            for (int i = 0; i < session.Tf(); i++)
                            {
                                LinkState sessionLink = session.TA(i);
                                if (sessionLink.UpdateBlockFlag(1))
                                {
                                    this.NotifyLinkCredit(sessionLink.GetLinkName());
                                }
                            }
                            if (flow.ChildCount() >= 0L)
                            {
                                LinkState flowLink = session.Tm(flow.ChildCount());
                                if (flowLink == null)
                                {
                                    throw new ProtocolException(600, "No link with handle '" + flow.ChildCount() + "' exists.");
                                }
                                this.HandleLinkFrame(session, flowLink, frame);
                            }
                            return;
                        }
                        if (frameType == 21L)
                        {
                            DispositionPerformative disposition = (DispositionPerformative)frame.GetBody();
                            // The range runs from Encode() to Reset() when HasStateSet() is true;
                            // otherwise it covers one id. For example, first 5 and last 7 check 5,
                            // 6 and 7. A single unknown id reports error 600 and drops the frame;
                            // otherwise the first message's link handles the whole range.
                            long first = disposition.Encode();
                            long last = disposition.HasStateSet() ? disposition.Reset() : first;
                            AmqpMessage firstMessage = null;
                            for (long id = first; id <= last; id += 1L)
                            {
                                AmqpMessage message = session.Td(id);
                                if (message == null)
                                {
                                    message = this.FindIncomingMessageByDeliveryId(id);
                                }
                                if (message == null)
                                {
                                    this.OnErrorOccurred(600, "Malformed disposition frame received.");
                                    return;
                                }
                                if (firstMessage == null)
                                {
                                    firstMessage = message;
                                }
                            }
                            if (firstMessage != null)
                            {
                                this.HandleLinkFrame(session, firstMessage.GetLink(), frame);
                            }
                            return;
                        }
                        if (frameType == 20L)
                        {
                            // A transfer is routed by its handle through the session's Tm lookup,
                            // and an unknown handle is a protocol error.
                            long transferHandle = ((TransferPerformative)frame.GetBody()).GetHandle();
                            LinkState transferLink = session.Tm(transferHandle);
                            if (transferLink == null)
                            {
                                throw new ProtocolException(600, "No link with handle '" + transferHandle + "' exists.");
                            }
                            this.HandleLinkFrame(session, transferLink, frame);
                            return;
                        }
                        if (frameType == 23L)
                        {
                            // The peer ended the session: an end is sent back, the session and its
                            // links are removed, and only after that is any error raised.
                            this.SendFrame(this.CreateEndFrame(session.f()));
                            AmqpError error = ((EndPerformative)frame.GetBody()).GetError();
                            session.E(5);
                            this.RemoveSession(session);
                            if (error != null)
                                throw new ProtocolException(600, this.FormatError(error, 1));
                        }
                        return;
                    }
                case 4:
                    {
                        // In state 4 only the end reply counts, and the state 5 it sets ends the
                        // wait in Execute flow 5. When the reply carries an error, the error is
                        // thrown and the state is left unchanged.
                        if (frame.GetBodySize() != 23L)
                        {
                            return;
                        }
                        AmqpError endError = ((EndPerformative)frame.GetBody()).GetError();
                        if (endError != null)
                        {
                            throw new ProtocolException(600, this.FormatError(endError, 1));
                        }
                        session.E(5);
                        return;
                    }
            }
        }

        /// <summary>
        /// Dispatches by the link state kept in GetErrorCode(): 1 awaits the attach reply, 3
        /// handles flow, transfer, disposition and detach, and 4 awaits the detach reply. State 2
        /// and any other state ignore the frame.
        /// </summary>
        private void HandleLinkFrame(AmqpSession session, LinkState link, AmqpFrame frame)
        {
            int linkState = link.GetErrorCode();
            switch (linkState)
            {
                default:
                    {
                        return;
                    }
                case 1:
                    {
                        ExpectFrameType(frame, 18);
                        AttachPerformative attach = (AttachPerformative)frame.GetBody();
                        // The reply must carry the same name and the opposite role: the peer's
                        // IsList(), read as 0 or 1, must differ from GetState(), which is 0 for
                        // sending links and 1 for receiving ones.
                        if (!link.GetLinkName().Equals(attach.FormatCategory()))
                        {
                            throw new ProtocolException(600, "Malformed attach frame; the local and remote link names do not match.");
                        }
                        link.SetUnsettledCount(attach.IsArray());
                        if ((attach.IsList() ? 1 : 0) == link.GetState())
                        {
                            throw new ProtocolException(600, "Malformed attach frame; the local and remote link roles are the same.");
                        }
                        if (attach.GetBoolean())
                        {
                            // When the peer gives a max message size, the link keeps the smaller
                            // of the two values.
                            link.SetMaxMessageSize((attach.GetPayload() > link.GetMaxMessageSize()) ? link.GetMaxMessageSize() : attach.GetPayload());
                        }
                        // A receiving link takes the peer's settle modes and initial delivery
                        // count where they are present. For a sending link, the reply fails with
                        // 'Remote queue does not exist' when IsNull() is false.
                        if (link.GetState() == 1)
                        {
                            if (attach.GetDescriptor())
                            {
                                link.SetInflightLimit(attach.IsMap());
                            }
                            if (attach.GetEncodedSize())
                            {
                                link.SetPendingTransfers(attach.ChildCount());
                            }
                            if (attach.IsBoolean())
                            {
                                link.SetDeliveryCount((int)attach.GetTypeCode());
                            }
                        }
                        else if (!attach.IsNull())
                        {
                            throw new ProtocolException(600, "Remote queue does not exist");
                        }
                        // Setting state 3 ends the wait loop in AttachLink.
                        link.SetErrorCode(3);
                        break;
                    }
                case 2:
                    break;
                case 3:
                    {
                        long num = frame.GetBodySize();
                        if (num != 19L)
                        {
                            if (num != 21L)
                            {
                                if (num != 20L)
                                {
                                    if (num != 22L)
                                    {
                                        return;
                                    }
                                    // A detach from the peer is answered with a detach, and the
                                    // link is removed before any error it carries is thrown.
                                    this.SendFrame(this.CreateDetachFrame(link));
                                    link.SetErrorCode(6);
                                    this.RemoveLink(link);
                                    AmqpError detachError = ((DetachPerformative)frame.GetBody()).GetError();
                                    if (detachError == null)
                                        return;
                                    throw new ProtocolException(600, this.FormatError(detachError, 2));
                                }
                                else
                                {
                                    // Every transfer frame counts against the session through
                                    // TC(). Only the last frame of a delivery, where IsMore() is
                                    // false, advances the link's count.
                                    TransferPerformative transfer = (TransferPerformative)frame.GetBody();
                                    session.TC();
                                    if (!transfer.IsMore())
                                    {
                                        link.AdvanceCountOnly();
                                    }
                                    // Continuation frames join the newest message on this handle.
                                    // When IsNull() is true, the match also requires the delivery
                                    // id of the message's first frame; otherwise -1 takes the
                                    // newest message regardless. A first frame creates a new
                                    // message.
                                    AmqpMessage message = this.FindIncomingMessage(transfer.GetHandle(), transfer.IsNull() ? transfer.GetDeliveryId() : -1L);
                                    if (message == null)
                                    {
                                        message = new AmqpMessage();
                                        message.SetDirection(2);
                                        message.SetConnection(this);
                                        message.SetSession(session);
                                        message.SetLink(link);
                                        message.SetSequenceNumber(transfer.GetDeliveryId());
                                        this.incomingMessages.Add(message);
                                    }
                                    message.AddFrame(frame);
                                    if (transfer.IsSettled())
                                    {
                                        message.SetDisposed(true);
                                    }
                                    if (!transfer.IsMore())
                                    {
                                        // Once the message is complete, its settled flag must
                                        // agree with the sender settle mode: 0 forbids settled
                                        // transfers and 1 forbids unsettled ones, while mode 2
                                        // accepts both.
                                        if (message.IsDisposed() && link.GetInflightLimit() == 0)
                                        {
                                            throw new ProtocolException(600, "Sender's settle mode is 'unsettled', but a settled message was received.");
                                        }
                                        if (!message.IsDisposed() && link.GetInflightLimit() == 1)
                                        {
                                            throw new ProtocolException(600, "Sender's settle mode is 'settled', but an unsettled message was received.");
                                        }
                                        // For sender mode 2 the receiver settle mode comes from
                                        // the transfer; otherwise it comes from the link. A value
                                        // of 0 settles right after the application is told. Other
                                        // values send an unsettled disposition and keep the
                                        // message listed until the peer's disposition settles it.
                                        int num2 = (link.GetInflightLimit() == 2) ? transfer.GetReceiverSettleMode() : link.GetPendingTransfers();
                                        message.DecodeSections();
                                        if (num2 == 0)
                                        {
                                            message.SetEditable(message.IsDisposed());
                                            this.lastReceivedMessage = message;
                                            this.incomingMessages.Remove(message);
                                            // states[0] starts at 0, and the notification may
                                            // change it. An unsettled message then receives a
                                            // settled disposition carrying that outcome, which
                                            // must lie between 0 and 3, or error 202 is thrown.
                                            int[] array = new int[1];
                                            this.deliveryOutcome.Reset();
                                            this.deliveryOutcome.SetInReceiveHandler(true);
                                            this.NotifyDisposition(session.C(), link.GetLinkName(), message.GetMessageIdText(), array);
                                            if (!message.IsDisposed() && link.GetInflightLimit() != 1)
                                            {
                                                if (array[0] < 0 || array[0] > 3)
                                                {
                                                    throw new ProtocolException(202, "Invalid message state '" + array[0] + "'.");
                                                }
                                                this.deliveryOutcome.SetOutcomeCode(array[0]);
                                                this.SendFrame(this.CreateDispositionFrame(1, message.GetSequenceNumber(), true, session.f(), this.deliveryOutcome));
                                                this.NotifyDeliveryUpdate(session.C(), link.GetLinkName(), message.GetMessageIdText(), 0, this.deliveryOutcome.FormatCategory());
                                                this.deliveryOutcome.Reset();
                                            }
                                        }
                                        else
                                        {
                                            this.deliveryOutcome.Reset();
                                            this.SendFrame(this.CreateDispositionFrame(1, message.GetSequenceNumber(), false, session.f(), this.deliveryOutcome));
                                            this.NotifyDeliveryUpdate(session.C(), link.GetLinkName(), message.GetMessageIdText(), 0, this.deliveryOutcome.FormatCategory());
                                        }
                                    }
                                    // When GetPendingCount() is 0, this side tops up by itself.
                                    // Once the session's N() value falls to 0 or below, both
                                    // windows are reset from sessionDefaults and a session flow is
                                    // sent. Once link credit falls to GetWindowSize() or below (10
                                    // or less with a threshold of 10), it is set back to
                                    // GetBatchSize() and a link flow is sent.
                                    if (link.GetPendingCount() == 0)
                                    {
                                        if (session.N() <= 0L)
                                        {
                                            this.LogInfo($"Incoming window has dropped below threshold; sending a flow frame to update it to {this.sessionDefaults.N()}.");
                                            session.N(this.sessionDefaults.N());
                                            session.d(this.sessionDefaults.d());
                                            this.SendFrame(this.CreateFlowFrame(session, null));
                                        }
                                        if (link.GetLinkCredit() <= link.GetWindowSize())
                                        {
                                            this.LogInfo($"Link credit has dropped below threshold; sending a flow frame to update it to {this.linkDefaults.GetLinkCredit()}.");
                                            link.SetLinkCredit(link.GetBatchSize());
                                            this.SendFrame(this.CreateFlowFrame(session, link));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A disposition covers the same id range that HandleSessionFrame
                                // checked.
                                DispositionPerformative disposition = (DispositionPerformative)frame.GetBody();
                                long num3 = disposition.Encode();
                                long num4 = disposition.HasStateSet() ? disposition.Reset() : num3;
                                DeliveryOutcome outcome = disposition.GetState();
                                // For a sending link, each id's message is looked up in the
                                // session, and a settled disposition sets delivery mode 2. The
                                // peer's outcome sits in deliveryOutcome only while
                                // NotifyDeliveryUpdate runs. Taking the message out of
                                // outgoingMessages is what lets SendBlocking return.
                                if (link.GetState() == 0)
                                {
                                    for (long i = num3; i <= num4; i += 1L)
                                    {
                                        AmqpMessage sentMessage = session.Td(i);
                                        if (disposition.IsSettled())
                                        {
                                            sentMessage.SetDeliveryMode(2);
                                        }
                                        session.TC(i);
                                        this.deliveryOutcome.CopyFrom((AmqpValue)outcome);
                                        this.NotifyDeliveryUpdate(session.C(), link.GetLinkName(), sentMessage.GetMessageIdText(), 1, outcome.FormatCategory());
                                        this.deliveryOutcome.Reset();
                                        this.outgoingMessages.Remove(sentMessage);
                                        this.NotifyMessageSettled(session.C(), link.GetLinkName(), sentMessage.GetMessageIdText());
                                    }
                                }
                                else
                                {
                                    // For a receiving link, the peer settles messages this side
                                    // left unsettled. Each one leaves incomingMessages, becomes
                                    // lastReceivedMessage and is announced again through
                                    // NotifyDisposition.
                                    for (long num5 = num3; num5 <= num4; num5 += 1L)
                                    {
                                        AmqpMessage receivedMessage = this.FindIncomingMessageByDeliveryId(num5);
                                        receivedMessage.SetEditable(true);
                                        this.lastReceivedMessage = receivedMessage;
                                        this.incomingMessages.Remove(receivedMessage);
                                        this.deliveryOutcome.CopyFrom((AmqpValue)outcome);
                                        this.NotifyDeliveryUpdate(session.C(), link.GetLinkName(), receivedMessage.GetMessageIdText(), 1, outcome.FormatCategory());
                                        this.deliveryOutcome.Reset();
                                        this.NotifyDisposition(session.C(), link.GetLinkName(), receivedMessage.GetMessageIdText(), new int[1]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.LogInfo("Flow frame received; updating state for link '" + link.GetLinkName() + "'.");
                            FlowPerformative flow = (FlowPerformative)frame.GetBody();
                            // Records that a flow arrived, for the RabbitMQ wait in Execute flow
                            // 2.
                            this.flowReceived = true;
                            if (link.GetState() == 0)
                            {
                                if (!flow.GetUByte())
                                {
                                    throw new ProtocolException(600, "Malformed flow frame; the credit field must be present.");
                                }
                                // The sending credit is the peer's delivery count plus its credit
                                // minus the local delivery count. For example, 10 plus 50 minus 12
                                // gives 48.
                                link.SetLinkCredit(flow.GetTypeCode() + flow.GetPayload() - link.GetDeliveryCount());
                                link.SetDrainRequested(flow.GetEncodedSize());
                            }
                            else
                            {
                                // A receiving link copies the delivery count and credit when they
                                // are present. A set drain flag zeroes the credit, which ends the
                                // drain wait in Execute flow 8.
                                if (flow.IsUByte())
                                {
                                    link.SetDeliveryCount(flow.GetTypeCode());
                                }
                                if (flow.GetUByte())
                                {
                                    link.SetLinkCredit(flow.GetPayload());
                                }
                                if (flow.IsUShort())
                                {
                                    link.SetLinkHandle(flow.GetDescriptor());
                                }
                                if (flow.GetEncodedSize())
                                {
                                    link.SetLinkCredit(0L);
                                }
                            }
                            // UpdateBlockFlag(0) decides whether the new credit is reported
                            // through NotifyLinkCredit.
                            if (link.UpdateBlockFlag(0))
                            {
                                this.NotifyLinkCredit(link.GetLinkName());
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        if (frame.GetBodySize() != 22L)
                        {
                            return;
                        }
                        AmqpError error = ((DetachPerformative)frame.GetBody()).GetError();
                        if (error != null)
                        {
                            throw new ProtocolException(600, this.FormatError(error, 2));
                        }
                        // Setting state 6 ends the wait in Execute flow 4.
                        link.SetErrorCode(6);
                        break;
                    }
            }

        }

        /// <summary>
        /// Returns the next frame to send for msg. It first returns any earlier frame that is still
        /// unsent (GetDecodeOffset() 0), searching from the newest, so a frame stopped by a
        /// would-block is retried unchanged. Otherwise it builds a transfer frame for the next
        /// chunk, or returns null when no bytes remain. Senders mark a frame as sent with
        /// SetDecodeOffset(1).
        /// </summary>
        private AmqpFrame NextTransferFrame(AmqpMessage msg)
        {
            int num = msg.GetFrameCount();
            while (--num >= 0)
            {
                AmqpFrame pending = msg.GetFrame(num);
                if (pending.GetDecodeOffset() == 0)
                {
                    return pending;
                }
            }
            if (msg.GetRemainingBytes() <= 0L)
            {
                return null;
            }
            AmqpSession session = msg.GetSession();
            LinkState link = msg.GetLink();
            // The chunk size is the link's max message size, cut to the negotiated frame size
            // minus 64 when it is larger. For example, 1000000 against 65536 gives 65472-byte
            // chunks, so 150000 bytes go out as 65472, 65472 and 19056.
            int num2 = (int)link.GetMaxMessageSize();
            if (this.negotiatedMaxFrameSize > 0L && num2 > this.negotiatedMaxFrameSize)
            {
                num2 = (int)(this.negotiatedMaxFrameSize - 64L);
            }
            byte[] array = (msg.GetRemainingBytes() > num2) ? (new byte[num2]) : (new byte[msg.GetRemainingBytes()]);
            // On the first chunk only (read offset 0), when GetBodyKind() is not 16 and
            // StringHelper.ia is false for the content encoding or the content type, a 202 warning
            // is reported through OnErrorOccurred and the send continues.
            if (msg.GetReadOffset() == 0 && msg.GetBodyKind() != 16 && (!StringHelper.ia(msg.GetContentEncoding()) || !StringHelper.ia(msg.GetContentType())))
            {
                this.OnErrorOccurred(202, "Warning: ContentType and ContentEncoding are ignored when message's ValueType is mvtBinary (16).");
            }

            msg.ReadInto(array, num2);
            AmqpFrame frame = this.CreateTransferFrame(link, array);
            TransferPerformative transfer = (TransferPerformative)frame.GetBody();
            transfer.SetDeliveryId(msg.GetSequenceNumber());
            // The more flag stays set while bytes remain after this chunk. In sender settle mode
            // 2, the settled flag comes from IsEditable().
            transfer.SetMore(msg.GetRemainingBytes() > 0L);
            if (link.GetInflightLimit() == 2)
            {
                transfer.SetSettled(msg.IsEditable());
            }
            // The frame is kept on the message so NextTransferFrame can find it again if the write
            // fails.
            msg.AddFrame(frame);
            frame.SetMessage(msg);
            frame.SetLink(link);
            frame.SetSession(session);
            return frame;
        }

        /// <summary>
        /// Sends every frame of sndmsg, waiting when the link is blocked, and returns only after
        /// the message is settled. The message is the link's current message meanwhile, so
        /// ProcessTimers can see it.
        /// </summary>
        private void SendBlocking(AmqpMessage sndmsg)
        {
            this.LogInfo("Starting blocking send for message with delivery Id '" + sndmsg.GetSequenceNumber() + "'.");
            AmqpSession session = sndmsg.GetSession();
            LinkState link = sndmsg.GetLink();

            try
            {
                link.SetCurrentMessage(sndmsg);

                AmqpFrame frame;
                while ((frame = this.NextTransferFrame(sndmsg)) != null)
                {
                    // When the link is blocked, the reasons are logged. The loop waits for the
                    // link to unblock only when no message is already in flight on it.
                    if (!link.IsUnblocked())
                    {
                        if (session.H() <= 0L)
                        {
                            this.LogInfo("Outgoing window for session '" + session.C() + "' has been consumed, waiting...");
                        }
                        if (link.GetLinkCredit() <= 0L)
                        {
                            this.LogInfo("All credit for link '" + link.GetLinkName() + "' has been consumed, waiting...");
                        }
                        if (!link.IsMessageInFlight())
                        {
                            while (!link.IsUnblocked())
                            {
                                this.ha();
                            }
                        }
                    }
                    // Marking the frame after a successful write keeps NextTransferFrame from
                    // returning it again. TN() is called on the session for each frame sent.
                    this.SendFrame(frame);
                    frame.SetDecodeOffset(1);
                    session.TN();
                }
                link.AdvanceDelivery();
                sndmsg.SetDeliveryMode(1);

                // Sender mode 1, or mode 2 with an editable message, settles at send time.
                // Otherwise the loop waits for the peer's disposition to take the message out of
                // outgoingMessages.
                if (sndmsg.GetLink().GetInflightLimit() == 1 || (sndmsg.GetLink().GetInflightLimit() == 2 && sndmsg.IsEditable()))
                {
                    sndmsg.GetSession().TC(sndmsg.GetSequenceNumber());
                    this.outgoingMessages.Remove(sndmsg);
                    this.NotifyMessageSettled(session.C(), link.GetLinkName(), sndmsg.GetMessageIdText());
                }
                else
                {
                    while (this.outgoingMessages.IndexOf(sndmsg) >= 0)
                    {
                        this.ha();
                    }
                }

                link.SetCurrentMessage(null);
                this.LogInfo("Successfully sent message with delivery Id '" + sndmsg.GetSequenceNumber() + "'.");
            }
            catch (ProtocolException ex)
            {
                // On any ProtocolException the message is abandoned through AbortSend before the
                // error is passed on.
                this.AbortSend(sndmsg);
                throw ex;
            }
        }

        /// <summary>
        /// Sends at most one frame of msg per call, and ProcessTimers calls it again for the link's
        /// current message until all bytes are out. A blocked link with nothing in flight only logs
        /// and returns, without making msg current.
        /// </summary>
        private void SendNonBlocking(AmqpMessage msg)
        {
            this.LogInfo("Starting non-blocking send for message with delivery Id '" + msg.GetSequenceNumber() + "'.");
            AmqpSession session = msg.GetSession();
            LinkState link = msg.GetLink();
            if (!link.IsUnblocked() && !link.IsMessageInFlight())
            {
                this.LogInfo(link.BuildBlockedMessage());
                return;
            }
            AmqpFrame frame = this.NextTransferFrame(msg);
            link.SetCurrentMessage(msg);
            // UpdateBlockFlag(4) is applied once the message becomes current, before the write.
            link.UpdateBlockFlag(4);
            try
            {
                this.SendFrame(frame);
                frame.SetDecodeOffset(1);
            }
            catch (ProtocolException ex)
            {
                // A would-block (135) that comes out of SendFrame leaves the frame unsent, so the
                // next call resends it. Any other error aborts the message.
                if (ex.m() != 135)
                {
                    this.AbortSend(msg);
                    throw ex;
                }
                return;
            }
            // When the last byte is out, the delivery is counted and the message stops being
            // current. Sender mode 1, or mode 2 with an editable message, also settles it at once.
            if (msg.GetRemainingBytes() <= 0L)
            {
                link.AdvanceDelivery();
                msg.SetDeliveryMode(1);
                link.SetCurrentMessage(null);
                if (link.UpdateBlockFlag(5))
                {
                    this.NotifyLinkCredit(link.GetLinkName());
                }
                if (link.GetInflightLimit() == 1 || (link.GetInflightLimit() == 2 && msg.IsEditable()))
                {
                    session.TC(msg.GetSequenceNumber());
                    this.outgoingMessages.Remove(msg);
                    this.NotifyMessageSettled(session.C(), link.GetLinkName(), msg.GetMessageIdText());
                }
            }
            session.TN();
            this.LogInfo("Successfully sent message with delivery Id '" + msg.GetSequenceNumber() + "'.");
        }

        /// <summary>
        /// Drops a failed message. When its encoded size exceeds the link's max message size, so
        /// that it spans several transfers, one more transfer with the aborted flag is sent. The
        /// message then leaves outgoingMessages, stops being the link's current message, and is
        /// released from the session through TC.
        /// </summary>
        private void AbortSend(AmqpMessage msg)
        {
            if (msg.GetEncodedBytes().Length > msg.GetLink().GetMaxMessageSize())
            {
                AmqpFrame frame = this.NextTransferFrame(msg);
                if (frame != null)
                {
                    ((TransferPerformative)frame.GetBody()).SetAborted(true);
                    this.SendFrame(frame);
                }
            }
            this.outgoingMessages.Remove(msg);
            msg.GetLink().SetCurrentMessage(null);
            msg.GetSession().TC(msg.GetSequenceNumber());
        }

        /// <summary>
        /// Runs only when ew() is at least 3, the level LogDebug uses. It writes a header line with
        /// the direction, the code and the name, then the encoded frame through Nb for every type
        /// except SASL_INIT (65), which carries the response built from user and password.
        /// </summary>
        private void TraceFrame(AmqpFrame frame, bool isOutgoing)
        {
            if (this.ew() < 3)
                return;

            ByteBuffer2 buffer = new ByteBuffer2();

            long num = frame.GetBodySize();
            buffer.j("[AMQP] %s packet type (%d) %s.\r\n", new object[]
            {
                isOutgoing ? "Outgoing" : "Incoming",
                (int)num,
                GetFrameTypeName(num)
            });
            if (num != 65L)
            {
                buffer.Nb(frame.Encode());
            }
            this.OnLog(3, buffer.N(), "Frame");
        }

        private void LogInfo(string message)
        {
            this.Log(1, message, "Info");
        }

        private void LogDebug(string message, string category)
        {
            this.Log(3, message, category);
        }

        /// <summary>
        /// Messages above the level that ew() returns are dropped. LogInfo uses level 1 and
        /// LogDebug uses level 3.
        /// </summary>
        private void Log(int logLevel, string msg, string category)
        {
            if (logLevel > this.ew())
            {
                return;

            }
            this.OnLog(logLevel, msg, category);
        }

        /// <summary>
        /// Maps a frame code to its name for logs and errors. An unknown code reads like UNKNOWN
        /// FRAME (99).
        /// </summary>
        public static string GetFrameTypeName(long packetID)
        {
            if (packetID == 0L)
            {
                return "EMPTY";
            }
            if (packetID == 16L)
            {
                return "OPEN";
            }
            if (packetID == 17L)
            {
                return "BEGIN";
            }
            if (packetID == 18L)
            {
                return "ATTACH";
            }
            if (packetID == 20L)
            {
                return "TRANSFER";
            }
            if (packetID == 19L)
            {
                return "FLOW";
            }
            if (packetID == 21L)
            {
                return "DISPOSITION";
            }
            if (packetID == 22L)
            {
                return "DETACH";
            }
            if (packetID == 24L)
            {
                return "CLOSE";
            }
            if (packetID == 23L)
            {
                return "END";
            }
            if (packetID == 64L)
            {
                return "SASL_MECHANISM";
            }
            if (packetID == 66L)
            {
                return "SASL_CHALLENGE";
            }
            if (packetID == 65L)
            {
                return "SASL_INIT";
            }
            if (packetID == 67L)
            {
                return "SASL_RESPONSE";
            }
            if (packetID == 68L)
            {
                return "SASL_OUTCOME";
            }
            return "UNKNOWN FRAME (" + packetID + ")";
        }

        /// <summary>
        /// Throws 600 naming both the expected and the received type when they differ, for example:
        /// Expected a OPEN frame, but received a CLOSE frame instead.
        /// </summary>
        public static void ExpectFrameType(AmqpFrame packet, int packetID)
        {
            if (packet.GetBodySize() != packetID)
            {
                string message = "Expected a " + GetFrameTypeName(packetID) + " frame, but received a " + GetFrameTypeName(packet.GetBodySize()) + " frame instead.";
                throw new ProtocolException(600, message);
            }
        }

        private void CheckSaslMechanisms(string[] str)
        {
            // A null mechanism list fails at once, the same as a list without the required
            // mechanism.
            if (str == null)
            {
                throw new ProtocolException(600, "AMQP peer doesn't support any SASL mechanisms.");
            }
            // ANONYMOUS is required when AuthScheme is 1, EXTERNAL when it is 3 and PLAIN
            // otherwise. Mechanism names are compared without regard to case.
            string protocolCaps = (this.authScheme == 1) ? "ANONYMOUS" : (this.authScheme == 3) ? "EXTERNAL" : "PLAIN";

            bool found = false;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i].ToUpper(CultureInfo.InvariantCulture).Equals(protocolCaps) == true)
                {
                    found = true;
                    break;
                }
            }
            if (found == false)
            {
                throw new ProtocolException(600, "AMQP peer doesn't support the '" + protocolCaps + "' SASL mechanism.");
            }
        }

        /// <summary>
        /// Built from the Now2() text followed by this object's hash code, with no separator.
        /// CreateOpenFrame calls it only while containerId is empty, so later opens reuse the same
        /// id until ResetState clears it.
        /// </summary>
        private string NewContainerId()
        {
            return Clock2.Now2().ToString() + GetHashCode();
        }

        private string NewMessageId()
        {
            return StringHelper.WriteBigEndian();
        }

        /// <summary>
        /// Carries the host from LD() and a response chosen by authScheme: the text ANONYMOUS, a
        /// PLAIN response built by SaslPlainEncoder.Vr from user, password and
        /// authorizationIdentity, or empty bytes for EXTERNAL. SetFrameType(1) is set only on this
        /// SASL frame, and the performative frames keep the default.
        /// </summary>
        private AmqpFrame CreateSaslInitFrame()
        {
            SaslInit init = new SaslInit();
            init.SetHostname(this.LD());
            if (this.authScheme == 1)
            {
                init.SetMechanism("ANONYMOUS");
                init.SetInitResponse(StringHelper.EncodeUtf8("ANONYMOUS"));
            }
            else if (this.authScheme == 2)
            {
                init.SetMechanism("PLAIN");
                string descrypted = new SaslPlainEncoder().Vr(this.user, this.password, this.authorizationIdentity);
                init.SetInitResponse(StringHelper.EncodeUtf8(descrypted));

            }
            else if (this.authScheme == 3)
            {
                init.SetMechanism("EXTERNAL");
                init.SetInitResponse(Buffers.Empty2);
            }
            AmqpFrame frame = new AmqpFrame();
            frame.SetFrameType(1);
            frame.SetBody(init);
            return frame;
        }

        /// <summary>
        /// Advertises the local limits: maxFrameSize, maxSessionCount through CreateUByte, and
        /// base.E() times 1000 through CreateUInt (30 gives 30000).
        /// </summary>
        private AmqpFrame CreateOpenFrame()
        {
            OpenPerformative open = new OpenPerformative();
            if (this.containerId.Equals(""))
            {
                this.containerId = this.NewContainerId();
            }
            open.SetContainerId(this.containerId);
            open.SetHostname(this.LD());
            open.SetMaxFrameSize(this.maxFrameSize);
            open.CreateUByte(this.maxSessionCount);
            open.CreateUInt((long)(this.E() * 1000));
            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(open);
            return frame;
        }

        private AmqpFrame CreateCloseFrame()
        {
            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(new ClosePerformative());
            return frame;
        }

        /// <summary>
        /// Carries the session's A value as next outgoing id, N and d as the windows, and
        /// maxLinkCountPerSession as the handle limit. It goes out on the session's local channel,
        /// which the peer echoes in its reply.
        /// </summary>
        private AmqpFrame CreateBeginFrame(AmqpSession session)
        {
            BeginPerformative begin = new BeginPerformative();
            begin.SetNextOutgoingId(session.A());
            begin.CreateULong(session.N());
            begin.SetOutgoingWindow(session.d());
            begin.SetHandleMax(this.maxLinkCountPerSession);
            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(begin);
            frame.SetChannel(session.f());
            return frame;
        }

        private AmqpFrame CreateEndFrame(int localCh)
        {
            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(new EndPerformative());
            frame.SetChannel(localCh);
            return frame;
        }

        /// <summary>
        /// The handle is the value stored through SetUnsettledLimit from NextLinkHandle. The role
        /// flag is true for receiving links (GetState() 1), and GetInflightLimit and
        /// GetPendingTransfers supply the two settle modes.
        /// </summary>
        private AmqpFrame CreateAttachFrame(LinkState link)
        {
            AttachPerformative attach = new AttachPerformative();
            attach.SetLinkName(link.GetLinkName());
            attach.SetHandle(link.GetUnsettledLimit());
            attach.SetRole(link.GetState() == 1);
            attach.SetTypeCode(link.GetInflightLimit());
            attach.SetRcvSettleMode(link.GetPendingTransfers());

            SourcePerformative source = new SourcePerformative();
            source.SetAddress(link.GetSourceAddress());

            TargetPerformative target = new TargetPerformative();
            target.SetAddress(link.GetTargetAddress());

            if (link.GetSettleMode() != 0)
            {
                if (!StringHelper.ia(link.GetSourceAddress()))
                {
                    source.SetDurable((long)link.GetSettleMode());
                }
                else
                {
                    target.SetDurable((long)link.GetSettleMode());
                }
            }
            // The filter goes only on receiving links, and only when messageFilter is not empty by
            // StringHelper.ia.
            if (!StringHelper.ia(this.messageFilter) && link.GetState() == 1)
                source.SetSelectorFilter(this.messageFilter);

            attach.SetSource(source);
            attach.SetTarget(target);
            attach.CreateUInt(link.GetMaxMessageSize());
            attach.SetInitialDeliveryCount(link.GetDeliveredBytes());
            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(attach);
            frame.SetChannel((int)link.GetSession().f());
            return frame;
        }

        private AmqpFrame CreateDetachFrame(LinkState link)
        {
            DetachPerformative detach = new DetachPerformative();
            detach.SetClosed(true);
            detach.SetHandle(link.GetUnsettledLimit());
            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(detach);
            frame.SetChannel((int)link.GetSession().f());
            return frame;
        }

        /// <summary>
        /// The delivery tag comes from StringHelper.Se with the link's delivery count and 4. The
        /// settled flag is set for sender mode 1, and NextTransferFrame overrides it for mode 2.
        /// </summary>
        private AmqpFrame CreateTransferFrame(LinkState link, byte[] msg)
        {
            AmqpFrame frame = new AmqpFrame();
            TransferPerformative transfer = new TransferPerformative();
            transfer.SetHandle(link.GetUnsettledLimit());
            transfer.SetDeliveryTag(StringHelper.Se(link.GetDeliveryCount(), 4));
            transfer.SetSettled(link.GetInflightLimit() == 1);
            transfer.SetTypeCode(link.GetPendingTransfers());
            frame.SetBody(transfer);
            frame.SetPayload(msg);
            frame.SetChannel((int)link.GetSession().f());
            return frame;
        }

        /// <summary>
        /// Session fields are always filled, link fields only when a link is given. Passing null
        /// sends a session-only flow, as HandleLinkFrame does after a window refill.
        /// </summary>
        private AmqpFrame CreateFlowFrame(AmqpSession session, LinkState link)
        {
            AmqpFrame frame = new AmqpFrame();
            FlowPerformative flow = new FlowPerformative();
            flow.SetNextIncomingId(session.P());
            flow.SetIncomingWindow(session.N());
            flow.SetNextOutgoingId(session.A());
            flow.SetOutgoingWindow(session.d());
            if (link != null)
            {
                flow.SetHandle(link.GetUnsettledLimit());
                flow.SetDeliveryCount(link.GetDeliveryCount());
                flow.SetLinkCredit(link.GetLinkCredit());
                flow.SetEcho(link.IsDrainRequested());
            }
            frame.SetBody(flow);
            frame.SetChannel(session.f());
            return frame;
        }

        /// <summary>
        /// Only role 1 is passed in this class. The frame then marks one delivery id, on the given
        /// local channel, with the outcome and settled flag supplied.
        /// </summary>
        private AmqpFrame CreateDispositionFrame(int role, long deliveryId, bool settled, int localCh, DeliveryOutcome outcome)
        {
            AmqpFrame frame = new AmqpFrame();
            DispositionPerformative disposition = new DispositionPerformative();
            disposition.SetRole(role == 1);
            disposition.SetFirstDeliveryId(deliveryId);
            disposition.SetSettled(settled);
            disposition.SetState(outcome);
            frame.SetBody(disposition);
            frame.SetChannel(localCh);
            return frame;
        }

        private AmqpFrame CreateEmptyFrame()
        {
            return new AmqpFrame();
        }

        /// <summary>
        /// These lookups scan their list in order and return the first match, or null when nothing
        /// matches.
        /// </summary>
        private AmqpSession FindSession(string name)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                AmqpSession session = (AmqpSession)this.sessions[i];
                if (session.C().Equals(name))
                {
                    return session;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares against the peer's channel stored from the begin reply, not the local channel.
        /// </summary>
        private AmqpSession FindSessionByRemoteChannel(int remoteCh)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                AmqpSession session = (AmqpSession)this.sessions[i];
                if (session.y() == remoteCh)
                {
                    return session;
                }
            }
            return null;
        }

        private AmqpSession FindSessionByLocalChannel(int localCh)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                AmqpSession session = (AmqpSession)this.sessions[i];
                if (session.f() == localCh)
                {
                    return session;
                }
            }
            return null;
        }

        private LinkState FindLink(string name)
        {
            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.GetLinkName().Equals(name))
                {
                    return link;
                }
            }
            return null;
        }

        private LinkState FindLinkByHandle(long handle)
        {
            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.GetUnsettledLimit() == handle)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches newest first, so continuation frames join the latest partial message. A
        /// transferId below 0 returns the newest message on the handle; otherwise the delivery id
        /// on the message's first transfer frame must match.
        /// </summary>
        private AmqpMessage FindIncomingMessage(long handle, long transferId)
        {
            for (int i = this.incomingMessages.Count - 1; i >= 0; i--)
            {
                AmqpMessage message = (AmqpMessage)this.incomingMessages[i];
                if (message.GetLink().GetUnsettledLimit() == handle)
                {
                    if (transferId < 0L)
                        return message;
                    if (((TransferPerformative)message.GetFrame(0).GetBody()).GetDeliveryId() == transferId)
                        return message;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the delivery id in the first transfer frame of each message, searching from the
        /// newest.
        /// </summary>
        private AmqpMessage FindIncomingMessageByDeliveryId(long id)
        {
            for (int i = this.incomingMessages.Count - 1; i >= 0; i--)
            {
                AmqpMessage message = (AmqpMessage)this.incomingMessages[i];
                TransferPerformative transfer = (TransferPerformative)message.GetFrame(0).GetBody();
                if (transfer.GetDeliveryId() == id)
                {
                    return message;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps SASL outcome codes 1 to 4 to fixed texts. Any other non-zero code gives Unknown
        /// SASL code.
        /// </summary>
        private string GetSaslErrorText(int code)
        {
            switch (code)
            {
                case 1:
                    return "Connection authentication failed due to an unspecified problem with the supplied credentials.";
                case 2:
                    return "Connection authentication failed due to a system error.";
                case 3:
                    return "Connection authentication failed due to a system error that is unlikely to be corrected without intervention.";
                case 4:
                    return "Connection authentication failed due to a transient system error.";

            }
            return "Unknown SASL code.";
        }

        /// <summary>
        /// Builds the text for an error carried by close (opType 0), end (1) or detach (2). It
        /// starts with Condition: and the condition, then adds a Description line when IsArray() is
        /// true and an Info block with one tab-indented key : value line per entry when HasInfo()
        /// is true. An unlisted condition x:y becomes UNKNOWN ERROR CONDITION 'x:y'.
        /// </summary>
        private string FormatError(AmqpError error, int opType)
        {
            string text = error.GetCondition();
            if (!this.IsKnownCondition(opType, text))
            {
                text = $"UNKNOWN ERROR CONDITION '{text}'";
            }
            string text2 = $"Condition: {text}";
            if (error.IsArray())
            {
                text2 = $"{text2}\r\nDescription: {error.GetDescription()}";
            }
            if (error.HasInfo())
            {
                text2 += "\r\nInfo:";
                Hashtable dictionary = error.IsList();

                IEnumerator enumerator = CollectionHelper.H(dictionary);
                while (enumerator.MoveNext())
                {
                    text2 = string.Concat(new object[]
                    {
                        text2,
                        "\r\n\t",
                        enumerator.Current,
                        " : ",
                        CollectionHelper.i(dictionary, enumerator.Current)
                    });
                }
            }
            return text2;
        }

        /// <summary>
        /// The shared conditions count as known for every opType. The connection, session and link
        /// conditions count only for opType 0, 1 and 2 respectively.
        /// </summary>
        private bool IsKnownCondition(int opType, string cond)
        {
            if ("amqp:internal-error".Equals(cond) || "amqp:not-found".Equals(cond) || "amqp:unauthorized-access".Equals(cond) || "amqp:decode-error".Equals(cond) || "amqp:resource-limited-exceeded".Equals(cond) || "amqp:not-allowed".Equals(cond) || "amqp:invalid-field".Equals(cond) || "amqp:not-implemented".Equals(cond) || "amqp:resource-locked".Equals(cond) || "amqp:precondition-failed".Equals(cond) || "amqp:resource-deleted".Equals(cond) || "amqp:illegal-state".Equals(cond) || "amqp:frame-size-too-small".Equals(cond))
            {
                return true;
            }
            if (opType == 0)
            {
                if ("amqp:connection:forced".Equals(cond) || "amqp:connection:framing-error".Equals(cond) || "amqp:connection:redirect".Equals(cond))
                {
                    return true;
                }
            }
            else if (opType == 1)
            {
                if ("amqp:session:window-violation".Equals(cond) || "amqp:session:errant-link".Equals(cond) || "amqp:session:handle-in-use".Equals(cond) || "amqp:session:unattached-handle".Equals(cond))
                {
                    return true;
                }
            }
            else if (opType == 2 && ("amqp:link:detach-forced".Equals(cond) || "amqp:link:transfer-limit-exceeded".Equals(cond) || "amqp:link:message-size-exceeded".Equals(cond) || "amqp:link:redirect".Equals(cond) || "amqp:link:stolen".Equals(cond)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Channels wrap modulo 65535, so they run from 0 to 65534. For example, with 0 and 1 taken
        /// and nextChannel at 0, the call returns 2 and leaves nextChannel at 2. After a full cycle
        /// with every channel in use, error 603 is thrown.
        /// </summary>
        private int NextChannel()
        {
            int num = this.nextChannel;
            do
            {
                if (this.FindSessionByLocalChannel(this.nextChannel) == null)
                {
                    return this.nextChannel;
                }
                this.nextChannel = (this.nextChannel + 1) % 65535;
            }
            while (this.nextChannel != num);

            throw new ProtocolException(603, "The maximum number of channels has been reached.");
        }

        /// <summary>
        /// Handles wrap modulo 4294967295 and are checked against every link of the connection, not
        /// only the links of one session. A full cycle with no free handle throws 603.
        /// </summary>
        private long NextLinkHandle()
        {
            long num = this.nextLinkHandle;
            do
            {
                if (this.FindLinkByHandle(this.nextLinkHandle) == null)
                {
                    return this.nextLinkHandle;
                }
                this.nextLinkHandle = (this.nextLinkHandle + 1L) % 4294967295L;
            }
            while (this.nextLinkHandle != num);

            throw new ProtocolException(603, "The maximum number of link handles has been reached.");
        }

        /// <summary>
        /// Gives the list position that is passed to the listener next to the name, or -1 when the
        /// name is absent.
        /// </summary>
        private int IndexOfLink(string name)
        {
            for (int i = 0; i < this.links.Count; i++)
            {
                if (((LinkState)this.links[i]).GetLinkName().Equals(name))
                {
                    return i;
                }
            }
            return -1;
        }

        private int IndexOfSession(string name)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                if (((AmqpSession)this.sessions[i]).C().Equals(name))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sends attach and waits for HandleLinkFrame to move the link from 1 to 3. Any exception,
        /// including one thrown during the wait, is wrapped in a ProtocolException. With steal set,
        /// the link is first taken off its session and the link list, so a failed attach leaves no
        /// entry behind.
        /// </summary>
        private bool AttachLink(LinkState link, bool steal)
        {
            try
            {
                this.SendFrame(this.CreateAttachFrame(link));
                link.SetErrorCode(1);
                while (link.GetErrorCode() != 3)
                {
                    this.ha();
                }
                return true;
            }
            catch (Exception e)
            {
                if (steal)
                {
                    if (link.GetSession() != null)
                    {
                        link.GetSession().TP(link);
                        link.SetSession(null);
                    }
                    links.Remove(link);
                }
                throw new ProtocolException(e);
            }

        }

        /// <summary>
        /// Also drops each link of the session from the connection's list and clears the link's
        /// session reference. The session's own list of links is not emptied.
        /// </summary>
        private void RemoveSession(AmqpSession session)
        {
            this.sessions.Remove(session);
            for (int i = 0; i < session.Tf(); i++)
            {
                session.TA(i).SetSession(null);
                this.links.Remove(session.TA(i));
            }
        }

        /// <summary>
        /// Requires the link to still belong to a session, because GetSession() is used directly.
        /// RemoveSession clears that reference on the links it drops.
        /// </summary>
        private void RemoveLink(LinkState link)
        {
            this.links.Remove(link);
            link.GetSession().TP(link);
            link.SetSession(null);
        }

        /// <summary>
        /// The two 8-byte protocol headers. Execute and HandleFrame write them as they stand, and
        /// ProcessIncomingBytes compares the peer's first 8 bytes with them through ByteBuffer.Q.
        /// </summary>
        private static byte[] SaslHeader = new byte[]
        {
            65,
            77,
            81,
            80,
            3,
            1,
            0,
            0
        };
        private static byte[] AmqpHeader = new byte[]
        {
            65,
            77,
            81,
            80,
            0,
            1,
            0,
            0
        };
    }

}
