namespace OAuthClient
{

using System;

/// <summary>
/// Represents a synchronous MQTT client.
/// </summary>
internal sealed class MqttClient : DataConnectionBase
{
    /// <summary>
    /// The three values of state_: IDLE before connecting or after a disconnect, CONNECTING between
    /// sending CONNECT and receiving a successful CONNACK, and CONNECTED after that. IsConnected
    /// requires STATE_CONNECTED and a live socket.
    /// </summary>
    const int STATE_IDLE = 0;
    const int STATE_CONNECTING = 1;
    const int STATE_CONNECTED = 2;

    /// <summary>
    /// Thresholds for Log. A message at level n reaches NotifyTrace only when n is not above vh(),
    /// the value reported for the LogLevel option. LogPacket needs vh() to be at least 3.
    /// </summary>
    const int LOG_INFO = 1;
    const int LOG_DEBUG = 2;
    const int LOG_TRACE = 3;

    /// <summary>
    /// Masks over connFlags_, the CONNECT flags byte. 32 is bit 5, the Will Retain bit. 24 covers
    /// bits 3 and 4, which hold the Will QoS, so WillQoS shifts the masked value right by 3.
    /// </summary>
    const int WILL_RETAIN_FLAG = 32;
    const int WILL_QOS_FLAG = 24;

    /// <summary>
    /// Operation codes that RunOperation's switch accepts.
    /// </summary>
    const int OP_CONNECT = 0;
    const int OP_PUBLISH = 1;
    const int OP_SUBSCRIBE = 2;
    const int OP_UNSUBSCRIBE = 3;
    const int OP_DISCONNECT = 4;

    /// <summary>
    /// MQTT control packet types, held in the upper four bits of a packet's first byte. LogPacket
    /// recovers them by shifting right 4, so a first byte of 0x30 gives 3, PUBLISH.
    /// </summary>
    const int CTYPE_CONNECT = 1;
    const int CTYPE_CONNACK = 2;
    const int CTYPE_PUBLISH = 3;
    const int CTYPE_PUBACK = 4;
    const int CTYPE_PUBREC = 5;
    const int CTYPE_PUBREL = 6;
    const int CTYPE_PUBCOMP = 7;
    const int CTYPE_SUBACK = 9;
    const int CTYPE_UNSUBACK = 11;
    const int CTYPE_PINGREQ = 12;
    const int CTYPE_PINGRESP = 13;
    const int CTYPE_DISCONNECT = 14;

    /// <summary>
    /// Per-message steps of a QoS 1 or 2 exchange, passed to SetLifetimeSeconds. RepublishMessage
    /// compares IsDuplicate() with the outgoing steps to decide what to resend. No constant has the
    /// value 4; packetStateNames fills index 4 with a name of its own.
    /// </summary>
    const int OUTGOING_WAIT_PUBACK = 0;
    const int OUTGOING_WAIT_PUBREC = 1;
    const int OUTGOING_SEND_PUBREL = 2;
    const int OUTGOING_WAIT_PUBCOMP = 3;
    const int INCOMING_SEND_PUBACK = 5;
    const int INCOMING_SEND_PUBREC = 6;
    const int INCOMING_WAIT_PUBREL = 7;
    const int INCOMING_SEND_PUBCOMP = 8;

    /// <summary>
    /// Changed only by ResetSession, RunOperation, the CONNACK branch of HandlePacket and
    /// RunReconnect.
    /// </summary>
    int state_ = STATE_IDLE;

    /// <summary>
    /// OnDataReceived adds every chunk to this buffer and then calls MqttPacket.ParsePacket on it
    /// until that returns null. HandlePacket receives each packet it yields.
    /// </summary>
    MemoryBuffer inputBuffer_ = new MemoryBuffer();

    /// <summary>
    /// Receives, through P, the bytes of a packet from offset BytesSent() onward when a send fails
    /// with code 135 after some bytes went out. While outputBuffer_.r() is non-zero, CanSend is
    /// false and SendPacket calls FlushOutput before writing anything new.
    /// </summary>
    MemoryBuffer outputBuffer_ = new MemoryBuffer();

    /// <summary>
    /// Holds outgoing QoS 1 and 2 PUBLISH packets from RunOperation until a PUBACK (QoS 1) or
    /// PUBCOMP (QoS 2) removes them. ResetSession does not touch this queue, so ResendOutgoing can
    /// resend its packets after a reconnect. Reset clears it.
    /// </summary>
    DirEntryList oPubQ_ = new DirEntryList();

    /// <summary>
    /// Holds incoming QoS 1 and 2 PUBLISH packets. A QoS 1 packet is removed right after its PUBACK
    /// is sent; a QoS 2 packet stays until its PUBREL arrives. Under version 5 its count is checked
    /// against the client's ReceiveMaximum.
    /// </summary>
    DirEntryList iPubQ_ = new DirEntryList();

    DirEntryList mPubQoS23A_ = new DirEntryList();

    /// <summary>
    /// Holds SUBSCRIBE and UNSUBSCRIBE packets sent by RunOperation. Each is found by packet
    /// identifier when its SUBACK or UNSUBACK arrives and removed after the callbacks run. An
    /// unknown identifier throws 500.
    /// </summary>
    DirEntryList mPubQoS23B_ = new DirEntryList();

    /// <summary>
    /// Each incoming PUBLISH in HandlePacket replaces this packet, so the IncomingUserProp options
    /// read the user properties of the latest received message.
    /// </summary>
    PublishPacket iPubProps_ = new PublishPacket(false, 0, false, "", 0, ConfigBase.Q);

    /// <summary>
    /// Holds the outgoing user properties for the OutgoingUserProp options. Each write reads them
    /// into two fresh lists, edits an entry and stores both lists back.
    /// </summary>
    PublishPacket oPubProps2_ = new PublishPacket(false, 0, false, "", 0, ConfigBase.Q);

    // ----------------------------
    // CONNECT configuration values
    // ----------------------------

    int protocolVersion_ = 1;

    string topicDelimiter_ = ",";

    string topicQoSArray_ = "";

    string clientId_ = "";

    string username_ = "";

    string password_ = "";

    string willTopic_ = "";

    string willMessage_ = "";

    /// <summary>
    /// Keep-alive interval in seconds. Zero turns keep-alive handling off, because ProcessIncoming,
    /// SendPacket and HandlePacket track activity only while this value is positive. It is sent as
    /// the two-byte field of CONNECT and can change only while the client is idle.
    /// </summary>
    int keepAlive_;

    /// <summary>
    /// The CONNECT flags byte. The default 2 is the Clean Session bit that CleanSession reads. The
    /// Will QoS and Will Retain bits are set through their setters, and BuildConnectPacket drops
    /// them when there is no will topic.
    /// </summary>
    int connFlags_ = 2;

    /// <summary>
    /// The protocol level byte of CONNECT: 4 by default, while 5 enables version 5 handling
    /// wherever IsProtocolV5 is checked. The ProtocolVersion option writes it without the idle
    /// check that the will setters use.
    /// </summary>
    int protocolLevel_ = 4;

    /// <summary>
    /// Taken from bit 0 of the first CONNACK payload byte. ExchangeOption reports it only while the
    /// client is connected.
    /// </summary>
    bool sessionPresent_;

    bool retain_;

    bool duplicate_;

    /// <summary>
    /// Together with reconnectEnabled_, this flag lets ProcessIncoming answer a CryptoException
    /// with RunReconnect instead of rethrowing it.
    /// </summary>
    bool autoReconnect_;

    string sessionStateFile_ = "";

    /// <summary>
    /// Seconds between republishes of unacknowledged outgoing messages in ProcessIncoming. The
    /// value is multiplied by 1000 before use, 0 turns the check off, negative writes are stored as
    /// 0, and the check does not run under version 5.
    /// </summary>
    int republishInterval_ = 60;

    // ---------------------------------
    // Socket state information/variables
    // ---------------------------------

    long lastIncomingActivity_ = 0, lastOutgoingActivity_ = 0, lastPing_ = 0;

    /// <summary>
    /// Set after a connect completes and cleared by ConnectTo, Disconnect, RunReconnect and
    /// ResetSession. A failure during a connect therefore never starts an automatic reconnect.
    /// </summary>
    bool reconnectEnabled_;

    /// <summary>
    /// Tracks leftover bytes. 0 means none; 1 means a partial send stored the rest in
    /// outputBuffer_; 2 means OnWriteComplete found bytes still waiting. ProcessIncoming flushes at
    /// stage 2 and returns to 0 on success.
    /// </summary>
    int repubQState_;

    string proxyServer_ = "";

    /// <summary>
    /// The connection string from Host(string). ServerUrl returns it, and SetConnection, Reconnect
    /// and SetConnProps use it.
    /// </summary>
    string clientQName_ = "";

    bool useWebSocket_;

    /// <summary>
    /// The packet identifier of the last QoS 1 or 2 publish, or -1 after a QoS 0 publish. The
    /// OutgoingPacketId option reports it and cannot write it.
    /// </summary>
    int outgoingMessagesId_ = -1;

    int lastSubscriptionIdentifier_;

    string topicNLArray_ = "";

    string topicRAPArray_ = "";

    string topicRHArray_ = "";

    /// <summary>
    /// Properties from the server's CONNACK, kept as parallel lists: the name at index i in fco_
    /// belongs to the value at index i in fcoi_. ValidateOutgoing reads its limits from these
    /// lists.
    /// </summary>
    PathSegments fco_ = new PathSegments();

    PathSegments fcoi_ = new PathSegments();

    /// <summary>
    /// The client's CONNECT properties, with names in cnprop2_ and values in fp_.
    /// BuildConnectPacket writes them and ValidateIncoming reads their limits.
    /// </summary>
    PathSegments cnprop2_ = new PathSegments();

    PathSegments fp_ = new PathSegments();

    /// <summary>
    /// DISCONNECT properties. BuildDisconnectPacket sends them, and a received version 5 DISCONNECT
    /// overwrites them.
    /// </summary>
    PathSegments ecop_ = new PathSegments();

    PathSegments ecopi_ = new PathSegments();

    /// <summary>
    /// Will properties, written into CONNECT only when a will topic is set.
    /// </summary>
    PathSegments ccp_ = new PathSegments();

    PathSegments ccpi_ = new PathSegments();

    /// <summary>
    /// Per-message properties, edited through the ResponseTopic, TopicAlias and
    /// OutgoingMessageProperties options.
    /// </summary>
    PathSegments outgoingMessagesProps = new PathSegments();

    PathSegments outgoingMessagesProps2 = new PathSegments();

    /// <summary>
    /// Sent as the reason byte of a version 5 DISCONNECT and replaced by the byte of a received
    /// one.
    /// </summary>
    int disconnectReasonCode_;

    /// <summary>
    /// Receives all callbacks. It is set only when the constructor's first argument implements
    /// IMqttEvents, and each notify method does nothing while it is null.
    /// </summary>
    IMqttEvents events_;

    /// <summary>
    /// Queues callbacks raised while ArrayHelper.g() differs from brh. ProcessIncoming calls Flush
    /// on it when the two match.
    /// </summary>
    DeferredOperation deferred_;

    /// <summary>
    /// Carries the connection when useWebSocket_ is set. Reset replaces it with a new instance.
    /// </summary>
    MqttSessionForwarder forwarder_;

    /// <summary>
    /// Returns TRUE if the client is connected to an MQTT Server.
    /// </summary>
    /// <returns></returns>
    public override bool IsConnected()
    {
        // Both checks are needed, because state_ stays CONNECTED after the socket drops until
        // OnConnectionLost resets the session.
        return state_ == STATE_CONNECTED && SocketConnected();
    }

    /// <summary>
    /// Connects to an MQTT server.
    /// </summary>
    /// <param name="connect">TRUE to connect, FALSE to disconnect.</param>
    public void SetConnection(bool connect)
    {
        // With connect true, a connection is always attempted, using ServerUrl() and CD() as the
        // port, and RunOperation throws 104 if the client is already connected. Disconnecting
        // while not connected does nothing.
        if (connect)
        {
            ConnectTo(ServerUrl(), CD());
        }
        else if (IsConnected())
            Disconnect();
    }

    /// <summary>
    /// Returns the host of the MQTT server.
    /// </summary>
    /// <returns></returns>
    public string Host()
    {
        return proxyServer_;
    }

    /// <summary>
    /// Sets the connection string to an MQTT server. WebSockets are detected
    /// if the connection string begins with either 'ws://' or 'wss://'.
    /// </summary>
    /// <param name="describe">A connection string.</param>
    public void Host(string describe)
    {
        useWebSocket_ = describe.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ws://", 
            StringComparison.Ordinal)
            || describe.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("wss://", 
            StringComparison.Ordinal);

        clientQName_ = describe;
    }

    /// <summary>
    /// Gets the connection string set using Connection.
    /// </summary>
    /// <returns></returns>
    public string ServerUrl()
    {
        return clientQName_;
    }

    /// <summary>
    /// Gets the KeepAlive interval.
    /// </summary>
    /// <returns></returns>
    public override int KeepAliveInterval()
    {
        return keepAlive_;
    }

    /// <summary>
    /// Sets the KeepAlive interval.
    /// </summary>
    /// <param name="seconds">Seconds to wait between connection health checks.</param>
    public override void KeepAliveInterval(int seconds)
    {
        // Throws 212 in the CONNECTING state as well as CONNECTED, because the value goes into the
        // CONNECT packet and drives the keep-alive timing.
        if (state_ != STATE_IDLE)
        {
            throw new CryptoException(212, "Cannot change KeepAliveInterval when already connected.");
        }

        keepAlive_ = seconds;
    }

    /// <summary>
    /// Returns TRUE if the "Clean Session" bit is set.
    /// This setting is of no use if MQTT 5.0 is set as ProtocolVersion.
    /// </summary>
    /// <returns></returns>
    public bool CleanSession()
    {
        // Tests bit 1 (value 2), which connFlags_ holds by default.
        return (connFlags_ & 2) != 0;
    }

    /// <summary>
    /// Returns TRUE if the Will message will be retained once it is published.
    /// </summary>
    /// <returns></returns>
    public bool WillRetain()
    {
        return (connFlags_ & WILL_RETAIN_FLAG) != 0;
    }

    /// <summary>
    /// Sets whether or not the Will message will be retained once it is published.
    /// </summary>
    /// <param name="retain">TRUE to set the Will Retain bit, FALSE to clear it.</param>
    public void SetWillRetain(bool retain)
    {
        // Rejected with 212 unless the client is idle, like the other will setters, because the
        // bit matters only when BuildConnectPacket runs.
        if (state_ != STATE_IDLE)
        {
            throw new CryptoException(212, "You cannot change WillRetain when already connected.");
        }

        if (retain)
        {
            connFlags_ |= WILL_RETAIN_FLAG;
        }
        else connFlags_ &= ~WILL_RETAIN_FLAG;
    }

    /// <summary>
    /// Gets the Quality of Service setting of the Will Message.
    /// </summary>
    public int WillQoS()
    {
        // Example: connFlags_ of 18 (Clean Session 2 plus 16) gives (18 & 24) >> 3 = 2.
        return (connFlags_ & WILL_QOS_FLAG) >> 3;
    }

    /// <summary>
    /// Sets the Quality of Service setting of the Will Message.
    /// </summary>
    /// <param name="qos">The QoS level to use for the Will Message.</param>
    public void SetWillQoS(int qos)
    {
        if (state_ != STATE_IDLE)
        {
            throw new CryptoException(212, "You cannot change WillQoS when already connected.");
        }

        // Throws 505 for values outside 0 to 2 before any bit changes.
        ValidateQoS(qos);

        // Both QoS bits are cleared first, so lowering the QoS from 2 to 1 does not leave bit 4
        // set. A QoS of 1 then adds 8 and a QoS of 2 adds 16.
        connFlags_ &= ~WILL_QOS_FLAG;

        if (qos > 0)
            connFlags_ |= qos << 3;
    }

    /// <summary>
    /// Return TRUE if it is acceptable to send a packet.
    /// </summary>
    /// <returns></returns>
    public override bool CanSend()
    {
        // SocketCanSend performs the WebSocket or base check, and leftover bytes block sending
        // until they are flushed.
        return SocketCanSend() && outputBuffer_.r() == 0;
    }

    /// <summary>
    /// Determines if we are using MQTT 5.0.
    /// </summary>
    /// <returns></returns>
    public bool IsProtocolV5()
    {
        return protocolLevel_ == 5;
    }

    /// <summary>
    /// Gets or sets a configuration setting.
    /// </summary>
    /// <param name="kbox">The setting to read or write.</param>
    protected internal override string ExchangeOption(SettingReader kbox)
    {
        // Each named setting is read when kbox.P() is true and returns its value as text.
        // Otherwise the new value is stored and the method falls through to the final empty
        // return. Names that match no branch go to forwarder_.Ls for WebSocket connections and to
        // the base class otherwise.
        if (kbox.a("ProtocolVersion"))
        {
            if (kbox.P())
                return protocolLevel_ + "";
            // Stored without a range or state check. Only the value 5 changes behaviour, through
            // IsProtocolV5.
            protocolLevel_ = kbox.E();
        }
        else if (kbox.a("WillQoS"))
        {
            if (kbox.P())
                return WillQoS() + "";
            SetWillQoS(kbox.E());
        }
        else if (kbox.a("WillRetain"))
        {
            if (kbox.P())
                return WillRetain() + "";
            SetWillRetain(kbox.l());
        }
        else if (kbox.a("Retain"))
        {
            if (kbox.P())
                return retain_+ "";
            retain_ = kbox.l();
        }
        else if (kbox.a("Duplicate"))
        {
            if (kbox.P())
                return duplicate_ + "";
            duplicate_ = kbox.l();
        }
        else if (kbox.a("SessionPresent"))
        {
            // Reported only while connected. Otherwise, and on writes, the empty string at the end
            // is returned.
            if (kbox.P() && IsConnected())
                return sessionPresent_ + "";
        }
        else if (kbox.a("TopicDelimiter"))
        {
            if (kbox.P())
                return topicDelimiter_+ "";
            topicDelimiter_ = kbox.H();
        }
        else if (kbox.a("TopicQoSArray"))
        {
            if (kbox.P())
                return topicQoSArray_+ "";
            topicQoSArray_ = kbox.H();
        }
        else if (kbox.a("LogLevel"))
        {
            if (kbox.P())
                return vh()+ "";
            TK(kbox.E());
        }
        else if (kbox.a("AutoReconnect"))
        {
            if (kbox.P())
                return autoReconnect_ + "";
            autoReconnect_ = kbox.l();
        }
        else if (kbox.a("SessionStateFile"))
        {
            if (kbox.P())
                return sessionStateFile_+ "";
            sessionStateFile_ = kbox.H();
        }
        else if (kbox.a("RepublishInterval"))
        {
            if (kbox.P())
                return republishInterval_+ "";
            republishInterval_ = kbox.E();
            // A negative value is stored as 0, which turns off republishing in ProcessIncoming.
            if (republishInterval_ < 0)
                republishInterval_ = 0;
        }
        else if (kbox.a("SendCustomPacket"))
        {
            // Write only. The text from kbox.x() is turned into bytes with StringUtil.bt and sent
            // through SendPacket, so it is logged and, under version 5, checked like any other
            // outgoing packet.
            if (!kbox.P())
            {
                MqttPacket arc = new MqttPacket(StringUtil.bt(kbox.x()));
                SendPacket(arc);
            }
        }
        else if (kbox.a("OutgoingPacketId") && kbox.P())
        {
            // kbox.P() is part of the condition, so a write with this name is not caught here. It
            // continues down the chain to the forwarder or base handler.
            return outgoingMessagesId_+ "";
        }
        else if (kbox.a("ConnectProperties"))
        {
            if (kbox.P())
            {
                // Both lists are joined into one text by joinPropertyLists. A write replaces the
                // whole list pair through splitPropertyList.
                return joinPropertyLists(cnprop2_, fp_);
            }
            else
            {
                splitPropertyList(kbox.H(), cnprop2_, fp_);
            }
        }
        else if (kbox.a("ConnAckProperties") && kbox.P())
        {
            // Read-only in the same way as OutgoingPacketId. The lists come from the last CONNACK.
            return joinPropertyLists(fco_, fcoi_);
        }
        else if (kbox.a("DisconnectProperties"))
        {
            if (kbox.P())
            {
                return joinPropertyLists(ecop_, ecopi_);
            }
            else
            {
                splitPropertyList(kbox.H(), ecop_, ecopi_);
            }
        }
        else if (kbox.a("DisconnectReasonCode"))
        {
            if (kbox.P())
                return disconnectReasonCode_ + "";
            disconnectReasonCode_ = kbox.E();
        }
        else if (kbox.a("WillProperties"))
        {
            if (kbox.P())
            {
                return joinPropertyLists(ccp_, ccpi_);
            }
            else
            {
                splitPropertyList(kbox.H(), ccp_, ccpi_);
            }
        }
        else if (kbox.a("SubscriptionIdentifier"))
        {
            if (kbox.P())
                return lastSubscriptionIdentifier_ + "";
            lastSubscriptionIdentifier_ = kbox.E();
        }
        else if (kbox.a("TopicNLArray"))
        {
            if (kbox.P())
                return topicNLArray_;
            topicNLArray_ = kbox.H();
        }
        else if (kbox.a("TopicRAPArray"))
        {
            if (kbox.P())
                return topicRAPArray_;
            topicRAPArray_ = kbox.H();
        }
        else if (kbox.a("TopicRHArray"))
        {
            if (kbox.P())
                return topicRHArray_;
            topicRHArray_ = kbox.H();
        }
        else if (kbox.a("OutgoingMessageProperties"))
        {
            if (kbox.P())
            {
                return joinPropertyLists(outgoingMessagesProps, outgoingMessagesProps2);
            }
            else
            {
                splitPropertyList(kbox.H(), outgoingMessagesProps, outgoingMessagesProps2);
            }
        }
        else if (kbox.a("ClientTopicAliasMax"))
        {
            if (kbox.P())
            {
                // Looks up the name in the CONNECT list, and an absent entry reads as "0". A write
                // adds or updates the entry through setFC, so BuildConnectPacket sends it as
                // property 34.
                int val = Find(cnprop2_, "ClientTopicAliasMax");
                if (val < 0)
                    return "0";
                return fp_.Y(val);
            }
            else
            {
                setFC(cnprop2_, fp_, "ClientTopicAliasMax", "" + kbox.E());
            }
        }
        else if (kbox.a("ServerTopicAliasMax"))
        {
            if (kbox.P())
            {
                // Reads the entry that the CONNACK branch of HandlePacket renames from
                // TopicAliasMaximum to this name.
                int val = Find(fco_, "ServerTopicAliasMax");
                if (val < 0)
                    return "0";
                return fcoi_.Y(val);
            }
            else
            {
                setFC(fco_, fcoi_, "ServerTopicAliasMax", "" + kbox.E());
            }
        }
        else if (kbox.a("ResponseTopic"))
        {
            if (kbox.P())
            {
                int val = Find(outgoingMessagesProps, "ResponseTopic");
                if (val < 0)
                    return "";
                return outgoingMessagesProps2.Y(val);
            }
            else
            {
                // Stored in the per-message lists, which WriteProperties encodes as property 8.
                setFC(outgoingMessagesProps, outgoingMessagesProps2, "ResponseTopic", kbox.H());
            }
        }
        else if (kbox.a("SessionExpInterval"))
        {
            if (kbox.P())
            {
                // Unlike the alias options, an absent entry reads as the empty string rather than
                // "0".
                int val = Find(cnprop2_, "SessionExpInterval");
                if (val < 0)
                    return "";
                return fp_.Y(val);
            }
            else
            {
                setFC(cnprop2_, fp_, "SessionExpInterval", "" + kbox.E());
            }
        }
        else if (kbox.a("TopicAlias"))
        {
            if (kbox.P())
            {
                // Reads from and writes to the per-message property lists. An absent alias reads
                // as "0".
                int val = Find(outgoingMessagesProps, "TopicAlias");
                if (val < 0)
                    return "0";
                return outgoingMessagesProps2.Y(val);
            }
            else
            {
                setFC(outgoingMessagesProps, outgoingMessagesProps2, "TopicAlias", "" + kbox.E());
            }
        }
        else if (kbox.a("OutgoingUserPropCount"))
        {
            // The user properties of oPubProps2_ are copied into fresh lists on every access. A
            // write therefore edits the copy and stores both lists back through AddUserProperties.
            PathSegments v1 = new PathSegments();
            PathSegments v2 = new PathSegments();
            oPubProps2_.ReadUserProperties(v1, v2);
            if (kbox.P())
            {
                return v1.c() + "";
            }
            else
            {
                // The new count is passed to F on both lists before they are stored back, so names
                // and values stay the same length.
                v1.F(kbox.E());
                v2.F(kbox.E());
                oPubProps2_.AddUserProperties(v1, v2);
            }
        }
        else if (kbox.a("OutgoingUserPropName"))
        {
            PathSegments v1 = new PathSegments();
            PathSegments v2 = new PathSegments();
            oPubProps2_.ReadUserProperties(v1, v2);
            if (kbox.P())
            {
                return v1.Y(kbox.r());
            }
            else
            {
                // Only the name list changes, at index kbox.r(); the value list is stored back
                // unchanged.
                v1.u(kbox.r(), kbox.H());
                oPubProps2_.AddUserProperties(v1, v2);
            }
        }
        else if (kbox.a("OutgoingUserPropValue"))
        {
            PathSegments v1 = new PathSegments();
            PathSegments v2 = new PathSegments();
            oPubProps2_.ReadUserProperties(v1, v2);
            if (kbox.P())
            {
                return v2.Y(kbox.r());
            }
            else
            {
                // Only the value list changes, at index kbox.r(); the name list is stored back as
                // it was read.
                v2.u(kbox.r(), kbox.H());
                oPubProps2_.AddUserProperties(v1, v2);
            }
        }
        else if (kbox.a("IncomingUserPropCount") && kbox.P())
        {
            // These three names are read-only. Each reads the properties of iPubProps_, the last
            // incoming PUBLISH; writes fall through to the handler at the end of the chain.
            PathSegments v1 = new PathSegments();
            PathSegments v2 = new PathSegments();
            iPubProps_.ReadUserProperties(v1, v2);
            return v1.c()+ "";
        }
        else if (kbox.a("IncomingUserPropName") && kbox.P())
        {
            PathSegments v1 = new PathSegments();
            PathSegments v2 = new PathSegments();
            iPubProps_.ReadUserProperties(v1, v2);
            return v1.Y(kbox.r());
        }
        else if (kbox.a("IncomingUserPropValue") && kbox.P())
        {
            PathSegments v1 = new PathSegments();
            PathSegments v2 = new PathSegments();
            iPubProps_.ReadUserProperties(v1, v2);
            return v2.Y(kbox.r());
        }
        else
        {
            if (useWebSocket_) return forwarder_.Ls(kbox);
            return base.ExchangeOption(kbox);
        }

        // Reached after every write and after a SessionPresent read while disconnected.
        return "";
    }

    /// <summary>
    /// Resets all connection properties except the configuration properties.
    /// </summary>
    public override void Reset()
    {
        // base.Reset runs first. Every configuration field then gets its default, the queues and
        // property lists are cleared, and ResetSession resets the connection state.
        base.Reset();

        connFlags_ = 2;
        keepAlive_ = 0;
        protocolLevel_ = 4;
        clientId_ = "";
        username_ = "";
        password_ = "";
        willTopic_ = "";
        willMessage_ = "";
        protocolVersion_ = 1;
        retain_ = false;
        duplicate_ = false;
        topicDelimiter_ = ",";
        topicQoSArray_ = "";
        iPubQ_.Clear();
        oPubQ_.Clear();
        mPubQoS23A_.Clear();
        mPubQoS23B_.Clear();
        autoReconnect_ = false;
        sessionStateFile_ = "";
        useWebSocket_ = false;
        // A fresh forwarder drops any settings that SetConnProps gave the old one.
        forwarder_ = new MqttSessionForwarder(this);
        republishInterval_ = 60;
        proxyServer_ = "";
        clientQName_ = "";
        // Same defaults as the constructor: B("UTF-8") and nq(1883).
        B("UTF-8");

        outgoingMessagesId_ = -1;
        nq(1883);


        cnprop2_.E();
        fp_.E();
        fco_.E();
        fcoi_.E();
        ecop_.E();
        ecopi_.E();
        ccp_.E();
        ccpi_.E();
        outgoingMessagesProps.E();
        outgoingMessagesProps2.E();

        disconnectReasonCode_ = 0;
        lastSubscriptionIdentifier_ = 0;
        topicNLArray_ = "";
        topicRAPArray_ = "";
        topicRHArray_ = "";
        ResetSession();
    }

    /// <summary>
    /// Clears only per-connection values. The queues are kept, so messages still in oPubQ_ after a
    /// lost connection are resent by ResendOutgoing on the next connect.
    /// </summary>
    void ResetSession()
    {
        sessionPresent_ = false;
        state_ = STATE_IDLE;
        // F() is called on both buffers, so bytes from the previous connection are not carried
        // into the next one.
        inputBuffer_.F();
        lastIncomingActivity_ = 0;
        lastOutgoingActivity_ = 0;
        lastPing_ = 0;
        reconnectEnabled_ = false;
        outputBuffer_.F();
        repubQState_ = 0;
    }

    /// <summary>
    /// Disconnects when the connection configuration is no longer needed.
    /// </summary>
    public override void Close()
    {
        // Errors while disconnecting are ignored so that vI() still runs under the lock.
        lock (gwt)
        {
            try
            {
                SetConnection(false);
            }
            catch (CryptoException)
            {
            }

            vI();
        }
    }


    /// <summary>
    /// Open the connection.
    /// </summary>
    public override void Reconnect()
    {
        // Reuses the stored connection string, with CD() as the port.
        ConnectTo(ServerUrl(), CD());
    }


    /// <summary>
    /// Open the connection.
    /// </summary>
    /// <param name="server">The name or IP address of the machine</param>
    /// <param name="port">The port number on which connection is made</param>
    public override void ConnectTo(string server, int port)
    {
        // Cleared first so that a failure during this connect cannot trigger RunReconnect.
        // RunOperation sets it again once connected.
        reconnectEnabled_ = false;
        Host(server);
        nq(port);

        // BuildConnectPacket is an argument, so it runs before RunOperation checks the state.
        RunOperation(OP_CONNECT, BuildConnectPacket());
    }

    /// <summary>
    /// Disconnects from the MQTT server.
    /// </summary>
    public override void Disconnect()
    {
        reconnectEnabled_ = false;
        // The packet is built even when the client is not connected, in which case RunOperation
        // does nothing with it.
        RunOperation(OP_DISCONNECT, BuildDisconnectPacket());
    }

    /// <summary>
    /// Switches the default port between SSL and non-SSL.
    /// </summary>
    public override void SwitchDefaultPort()
    {
        // Swaps only between the standard MQTT ports: 1883 becomes 8883 when xV() is true, and
        // 8883 becomes 1883 when it is false. Any other port stays as it is.
        if (xV() && CD() == 1883)
        {
            nq(8883);
        }

        if (!xV() && CD() == 8883)
        {
            nq(1883);
        }
    }

    /// <summary>
    /// Buffers incoming data and processes every complete packet in it.
    /// </summary>
    /// <param name="dat"></param>
    /// <param name="aa"></param>
    public override void OnDataReceived(byte[] dat, bool aa)
    {
        inputBuffer_.Y(dat);

        MqttPacket bbb = null;

        // HandlePacket runs once for each packet, in arrival order, and the loop ends when
        // ParsePacket returns null.
        while ((bbb = MqttPacket.ParsePacket(inputBuffer_))!=null)
        {
            HandlePacket(bbb);
        }
    }

    /// <summary>
    /// Reports a connection result to the upper level abstraction.
    /// </summary>
    /// <param name="messageType">Result code</param>
    /// <param name="message">The result text</param>
    public override void NotifyConnectResult(int messageType, string message)
    {
        if (events_ != null)
        {
            // A success report is passed on only while IsConnected() holds. All other results are
            // always passed on when a receiver is set.
            if (messageType == 0 && message.Equals("OK") && !IsConnected())
            {
                return;
            }
            events_.Rm(messageType, message);
        }
    }


    /// <summary>
    /// Passes action, statusCode and status to events_.Jf when a receiver is set. tapi is not
    /// passed on.
    /// </summary>
    public override void NotifyEvent(string action, int statusCode, string status, string tapi)
    {

        if (events_ != null)
        {
            events_.Jf(action, statusCode, status);
        }
    }

    /// <summary>
    /// Resets the session and reports the lost connection to the upper level abstraction.
    /// </summary>
    /// <param name="errorCode">Error code number</param>
    /// <param name="errorString">Error message describing what the problem is.</param>
    public override void OnConnectionLost(int errorCode, string errorString)
    {
        // ResetSession runs before the callback, so the receiver sees an idle client. Queued
        // messages are kept for resending.
        ResetSession();

        if (events_ != null)
        {
            events_.Rb(errorCode, errorString);
        }
    }

    /// <summary>
    /// Writes an error message to the upper level abstraction.
    /// </summary>
    /// <param name="errorCode">Error code number</param>
    /// <param name="errorString">Error message describing what the problem is.</param>
    public override void NotifyError(int errorCode, string errorString)
    {
        if (events_ != null)
        {
            events_.Ry(errorCode, errorString);
        }
    }

    /// <summary>
    /// Called when the socket is ready to accept more data.
    /// </summary>
    public override void OnWriteComplete()
    {
        // While leftover bytes remain, no write-complete callback is raised. Stage 1 becomes 2 so
        // that ProcessIncoming flushes the bytes on its next pass.
        if (outputBuffer_.r() > 0)
        {
            if (repubQState_ == 1)
                repubQState_ = 2;

            return;
        }

        if (events_ != null)
        {
            events_.pf();
        }
    }

    /// <summary>
    /// Writes a log message to the upper level abstraction.
    /// </summary>
    /// <param name="errorCode"></param>
    /// <param name="AT"></param>
    /// <param name="AL"></param>
    public override void NotifyTrace(int errorCode, string AT, string AL)
    {
        if (events_ != null)
        {
            events_.JG(errorCode, AT, AL);
        }
    }

    /// <summary>
    /// Writes a received message to the upper level abstraction.
    /// </summary>
    public void Publish(int statusCode, string action, int tapi, byte[] dat, bool aa, bool ab)
    {
        // When ArrayHelper.g() differs from brh, the call is queued on deferred_ and this method
        // waits in WaitForPending until the queue drains. ProcessIncoming flushes the queue when
        // ArrayHelper.g() equals brh. The other four notify methods below follow the same rule.
        if (brh != null && ArrayHelper.g() != brh)
        {
            deferred_.SchedulePublish(statusCode, action, tapi, dat, aa, ab);
            WaitForPending();
            return;
        }

        if (events_ != null)
        {
            events_.nT(statusCode, action, tapi, dat, aa, ab);
        }
    }

    /// <summary>
    /// Writes a subscription result to the upper level abstraction.
    /// </summary>
    public void Subscribe(string topic, int qos, int grantedQos)
    {
        if (brh != null && ArrayHelper.g() != brh)
        {
            deferred_.ScheduleSubscribe(topic, qos, grantedQos);
            WaitForPending();
            return;
        }

        if (events_ != null)
        {
            events_.Jh(topic, qos, grantedQos);
        }
    }

    /// <summary>
    /// Writes an unsubscription result to the upper level abstraction.
    /// </summary>
    public void Unsubscribe(string topic, int reasonCode)
    {
        if (brh != null && ArrayHelper.g() != brh)
        {
            deferred_.ScheduleUnsubscribe(topic, reasonCode);
            WaitForPending();
            return;
        }

        if (events_ != null)
        {
            events_.Rw(topic, reasonCode);
        }
    }

    /// <summary>
    /// Writes a message acknowledgement to the upper level abstraction.
    /// </summary>
    public void NotifyPublishAck(int packetId, int direction, int index, int reasonCode)
    {
        if (brh != null && ArrayHelper.g() != brh)
        {
            deferred_.ScheduleAck(packetId, direction, index, reasonCode);
            WaitForPending();
            return;
        }

        if (events_ != null)
        {
            events_.yT(packetId, direction, index, reasonCode);
        }
    }

    /// <summary>
    /// Writes a completed outgoing message to the upper level abstraction.
    /// </summary>
    public void NotifyPublish(int statusCode, string action, int tapi, byte[] dat, bool aa, bool ab)
    {
        if (brh != null && ArrayHelper.g() != brh)
        {
            deferred_.ScheduleWill(statusCode, action, tapi, dat, aa, ab);
            WaitForPending();
            return;
        }

        if (events_ != null)
        {
            events_.nK(statusCode, action, tapi, dat, aa, ab);
        }
    }

    /// <summary>
    /// Waits until all deferred notifications have been delivered.
    /// </summary>
    protected internal override void WaitForPending()
    {
        // ArrayHelper.S is called on gwt first. The loop then calls ArrayHelper.H(gwt, 20) until
        // deferred_ reports idle or gwp becomes non-null.
        ArrayHelper.S(gwt);

        while (gwp == null && !deferred_.IsIdle())
        {
            ArrayHelper.H(gwt, 20);
        }
    }

    /// <summary>
    /// Runs one receive pass by passing i to PumpEvents, then, while connected, flushes leftover
    /// bytes, checks keep-alive and republishes old messages. A CryptoException from PumpEvents
    /// starts a reconnect when reconnectEnabled_ and autoReconnect_ are both set, and is rethrown
    /// otherwise.
    /// </summary>
    internal override void ProcessIncoming(int i)
    {
        try
        {
            PumpEvents(i);
        }
        catch (CryptoException e)
        {
            // The error is reported through NotifyError before RunReconnect. RunReconnect loops
            // until connected, so this call returns only once a new connection is up.
            if (reconnectEnabled_ && autoReconnect_)
            {
                NotifyError(e.H(), e.g());
                RunReconnect();
            }
            else
            {
                throw e;
            }
        }
        finally
        {
            if (ArrayHelper.g() == brh)
            {
                // Runs in the finally block, so queued callbacks are delivered even when
                // PumpEvents threw.
                deferred_.Flush();
            }
        }

        lock (gwt)
        {
            if (IsConnected())
            {
                bool repubFailed = false;

                // Stage 2 means OnWriteComplete found leftover bytes. A failed flush sets
                // repubFailed, which also skips the keep-alive and republish checks for this pass,
                // so no new packet is sent behind the leftovers.
                if (repubQState_ == 2)
                {
                    try
                    {
                        FlushOutput();
                    }
                    catch (System.Exception)
                    {
                        repubFailed = true;
                    }

                    if (!repubFailed)
                    {
                        // Called again after FlushOutput succeeded, so the write-complete callback
                        // can now fire; the stage then returns to 0.
                        OnWriteComplete();
                        repubQState_ = 0;
                    }
                }

                if (KeepAliveInterval() > 0 && !repubFailed)
                {
                    long currTicks = BufferCopier.Y();
                    // Example with KeepAliveInterval() 30: a PINGREQ is sent when more than 30000
                    // has passed on BufferCopier.Y() since the last outgoing packet, or since the
                    // last incoming packet while no ping is pending. SendPacket refreshes
                    // lastOutgoingActivity_, so the next ping waits a full interval again.
                    if ((lastPing_ == 0 && currTicks - lastIncomingActivity_ > KeepAliveInterval() * 1000) ||
                        (currTicks - lastOutgoingActivity_ > KeepAliveInterval() * 1000))
                    {
                        SendPacket(new MqttPacket(CTYPE_PINGREQ));
                        lastPing_ = currTicks;
                    }

                    // If no PINGRESP has reset lastPing_ to 0 within another 30000, the client
                    // sends DISCONNECT and throws 201.
                    if (lastPing_ > 0 && currTicks - lastPing_ > KeepAliveInterval() * 1000)
                    {
                        Disconnect();
                        throw new CryptoException(201, "MQTT server failed to send PINGRESP " +
                            "within " + KeepAliveInterval() + " seconds.");
                    }
                }

                /* Check for Republish Time */
                if (republishInterval_ > 0 && !repubFailed && !IsProtocolV5())
                {
                    // The cut-off for republishing. With the default of 60, it lies 60000 before
                    // the current BufferCopier.Y() reading.
                    long currIntervalTicks = BufferCopier.Y() - republishInterval_ * 1000;

                    // Each queued outgoing message is checked, and RepublishMessage decides from
                    // its step whether the PUBLISH or a PUBREL is sent.
                    for (int idx = 0; idx < oPubQ_.Count; idx++)
                    {
                        PublishPacket packet = (PublishPacket)oPubQ_[idx];
                        if (currIntervalTicks > packet.GetRemainingLength())
                        {
                            RepublishMessage(packet, "RepublishInterval expired: ");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Performs the actual connection, disconnect, publish, subscribe and unsubscribe operations.
    /// </summary>
    /// <param name="operation">Operation: Connect=0, Publish=1, Subscribe=2, Unsubscribe=3, Disconnect=4</param>
    /// <param name="packet"></param>
    void RunOperation(int operation, MqttPacket packet)
    {
        // The lock is held for the whole operation, including the waits for acknowledgements, so
        // other calls that lock gwt wait until it returns.
        lock (gwt)
        {
            // ResetLastTapi calls vp() on the active transport before every operation.
            ResetLastTapi();

            switch (operation)
            {
                case OP_CONNECT:
                    // Throws 104 only when fully connected. A call made while CONNECTING goes
                    // ahead.
                    if (state_ == STATE_CONNECTED)
                    {
                        throw new CryptoException(104, "Already connected. To reconnect, close"
                            + " the current connection first.");
                    }

                    // The value from vC() is saved and restored through TR both on success and in
                    // the finally block. During the connect, TR receives sf() when that is
                    // positive, or 60 when vC() is zero; otherwise the current value is kept.
                    int origTimeout = vC();

                    if (sf() > 0)
                        TR(sf());
                    else if (vC() == 0)
                        TR(60);

                    try
                    {
                        // The transport settings are pushed before state_ becomes CONNECTING, and
                        // that state lets HandlePacket accept the CONNACK this packet provokes.
                        SetConnProps(true);
                        state_ = STATE_CONNECTING;
                        SendPacket(packet);

                        // vO() is called repeatedly until the CONNACK branch of HandlePacket sets
                        // STATE_CONNECTED, and a dropped socket throws 1120 instead. A refused
                        // CONNACK sets state_ back to IDLE inside HandlePacket and is passed to
                        // RaiseError.
                        while (!IsConnected())
                        {
                            vO();
                            if (!SocketConnected())
                            {
                                throw new CryptoException(1120, "Connection dropped by remote host.");
                            }
                        }

                        NotifyEvent("Connected to MQTT server.", 0, "OK", "");
                        NotifyConnectResult(0, "OK");

                        // Only after this point can a later CryptoException in ProcessIncoming
                        // lead to RunReconnect.
                        reconnectEnabled_ = true;

                        TR(origTimeout);
                        // Messages left in oPubQ_ from an earlier connection are resent, and the
                        // call waits until all of them are acknowledged.
                        ResendOutgoing();
                        return;
                    }
                    catch (CryptoException err)
                    {
                        // Any failure leaves the client idle and reports a disconnect event before
                        // rethrowing, with err.H() and err.g() passed as the status code and
                        // status.
                        state_ = STATE_IDLE;
                        NotifyEvent("Disconnected from MQTT server.", err.H(), err.g(), "");
                        throw err;
                    }
                    finally
                    {
                        TR(origTimeout);
                    }

                case OP_DISCONNECT:
                    // Without a connection, the packet is dropped and nothing changes.
                    if (IsConnected())
                    {
                        SendPacket(packet);
                        // The transport is reconfigured with SetConnProps(false) only after
                        // SendPacket has written the DISCONNECT.
                        SetConnProps(false);
                        state_ = STATE_IDLE;
                        NotifyEvent("Disconnected from MQTT server.", 0, "OK", "");
                        return;
                    }

                    break;
                case OP_PUBLISH:
                    // Publishing, subscribing and unsubscribing all throw 1117 unless the client
                    // is connected.
                    if (!IsConnected())
                    {
                        throw new CryptoException(1117, "Action impossible while not connected.");
                    }

                    SendPacket(packet);

                    // A QoS 1 message starts waiting for PUBACK and a QoS 2 message for PUBREC.
                    // The packet joins oPubQ_ after SendPacket, so ValidateOutgoing's
                    // ReceiveMaximum check counts only earlier messages.
                    if (packet.GetQos() > 0)
                    {
                        ((PublishPacket)packet).SetLifetimeSeconds(packet.GetQos() == 2 ? OUTGOING_WAIT_PUBREC
                            : OUTGOING_WAIT_PUBACK);
                        oPubQ_.Add(packet);
                        outgoingMessagesId_ = packet.GetPacketIdentifier();
                        // With a positive vC(), the call waits until oPubQ_ is empty. That
                        // includes any older unacknowledged messages, not just this one.
                        if (vC() > 0)
                        {
                            while (oPubQ_.Count > 0)
                            {
                                vO();
                            }
                        }
                    }
                    else
                    {
                        // QoS 0 needs no acknowledgement, so the completion callback runs right
                        // away and OutgoingPacketId reads -1.
                        PublishPacket ppacket = ((PublishPacket)packet);
                        outgoingMessagesId_ = -1;
                        NotifyPublish(-1, ppacket.GetPacketType(), ((MqttPacket)ppacket).GetQos(), ppacket.GetPacketIdentifier(), ppacket.GetQos(), ppacket.IsRetained());
                    }
                    break;
                case OP_SUBSCRIBE:
                    if (!IsConnected())
                    {
                        throw new CryptoException(1117, "Action impossible while not connected.");
                    }

                    SendPacket(packet);

                    // Added after sending. The SUBACK branch of HandlePacket removes it, which
                    // ends the wait below.
                    mPubQoS23B_.Add(packet);

                    if (vC() > 0)
                    {
                        while (mPubQoS23B_.Count > 0)
                        {
                            vO();
                        }

                        return;
                    }

                    break;
                case OP_UNSUBSCRIBE:
                    if (!IsConnected())
                    {
                        throw new CryptoException(1117, "Action impossible while not connected.");
                    }

                    SendPacket(packet);

                    // Follows the same pattern as subscribing; the UNSUBACK branch removes the
                    // packet.
                    mPubQoS23B_.Add(packet);

                    if (vC() > 0)
                    {
                        while (mPubQoS23B_.Count > 0)
                        {
                            vO();
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Sends the packet to the MQTT server.
    /// </summary>
    /// <param name="packet"></param>
    void SendPacket(MqttPacket packet)
    {
        lock (gwt)
        {
            // Leftover bytes from an earlier partial send go out first. If FlushOutput throws, the
            // exception leaves this method and the new packet is not sent.
            if (outputBuffer_.r() > 0)
            {
                FlushOutput();
            }

            // Under version 5, the limits from the server's CONNACK are checked before every
            // write.
            if (IsProtocolV5()) ValidateOutgoing(packet);

            try
            {
                SocketSend(packet.ToBytes());
            }
            catch (CryptoException e)
            {
                // Code 135 with some bytes already written keeps the rest for later instead of
                // failing. For a 100-byte packet with 40 bytes sent, bytes 40 to 99 (60 bytes) go
                // to outputBuffer_.P and repubQState_ becomes 1. Any other failure is traced and
                // rethrown.
                if (e.H() == 135
                        && BytesSent() > 0)
                {
                    outputBuffer_.P(packet.ToBytes(), BytesSent(), packet.ToBytes().Length - BytesSent());
                    LogInfo("TCP would block. " + BytesSent() +
                                " out of " + packet.ToBytes().Length + " bytes sent successfully.");
                    repubQState_ = 1;
                }
                else
                {
                    LogTrace("Failed to send packet.", "Packet");
                    throw e;
                }
            }

            // The activity time and the packet log are also updated after a partial send.
            if (KeepAliveInterval() > 0)
                lastOutgoingActivity_ = BufferCopier.Y();
            LogPacket(packet, true);
        }
    }

    /// <summary>
    /// Handles one parsed packet according to its type, under the gwt lock. A CryptoException
    /// thrown by any branch, including refused CONNACKs, QoS mismatches and version 5 reason codes
    /// of 0x80 and above, is caught at the end and passed to RaiseError instead of the caller.
    /// Early returns for unknown identifiers skip the closing ArrayHelper.S(gwt).
    /// </summary>
    void HandlePacket(MqttPacket packet)
    {
        // The incoming timestamp is taken before the lock, for every packet, including ones
        // rejected later.
        if (KeepAliveInterval() > 0)
            lastIncomingActivity_ = BufferCopier.Y();
        LogPacket(packet, false);

        lock (gwt)
        {
            try
            {
                // Under version 5, the checks against the client's own CONNECT limits run before
                // any type-specific handling.
                if (IsProtocolV5()) ValidateIncoming(packet);

                switch (packet.GetPacketType())
                {
                    case CTYPE_CONNACK:
                        // Accepted only while CONNECTING. A CONNACK in any other state throws.
                        if (state_ == STATE_CONNECTING)
                        {
                            // Bit 0 of the first byte is Session Present, and the second byte is
                            // the return code, where 0 means accepted. A non-zero code is
                            // described with DescribeConnectReason under version 5 and with
                            // ReturnCodeTranslator otherwise.
                            sessionPresent_ = (packet.ReadByte() & 1) == 1;
                            var reasonCode = packet.ReadByte() & 0xff;
                            if(reasonCode!=0)
                            {
                                state_ = STATE_IDLE;
                                throw new CryptoException(500, IsProtocolV5()?DescribeConnectReason(reasonCode):ReturnCodeTranslator(reasonCode));
                            }

                            if (IsProtocolV5())
                            {
                                // A version 5 CONNACK continues with a properties length and the
                                // properties, which are parsed into fco_ and fcoi_.
                                var remainingLength = packet.ReadLengthField();
                                ReadProperties(packet.ReadBytes(remainingLength), fco_, fcoi_);
                                // ReadProperties names property 0x22 TopicAliasMaximum. Renaming
                                // the entry through fco_.u lets the ServerTopicAliasMax option
                                // find it.
                                int idx1 = Find(fco_, "TopicAliasMaximum");
                                if(idx1>=0)
                                    fco_.u(idx1, "ServerTopicAliasMax");

                                // A server-assigned identifier is adopted only when the client
                                // sent an empty one.
                                if (clientId_.Length == 0 && fco_.P("AssignedClientIdentifier") >= 0)
                                {
                                    clientId_ = fcoi_.Y(fco_.P("AssignedClientIdentifier"));
                                }
                            }
                            // CONNACK received, connected
                            this.state_ = STATE_CONNECTED;
                        }
                        else
                        {
                            throw new CryptoException(500, "Already connected, but received a CONNACK packet.");
                        }

                        break;
                    case CTYPE_PUBACK:
                        {
                            // An unknown identifier is reported through NotifyError and then
                            // ignored rather than thrown.
                            int idx = FindInMsgQueue(oPubQ_, packet.GetPacketIdentifier());
                            if (idx < 0)
                            {
                                NotifyError(500,
                                    "No unacknowledged packet found in OutgoingMessages queue with Id '" + packet.GetPacketIdentifier() + "'.");
                                return;
                            }

                            PublishPacket idpublish = (PublishPacket)oPubQ_[idx];

                            if (((MqttPacket)idpublish).GetQos() != 1)
                            {
                                throw new CryptoException(500,
                                    "Sent a PUBLISH packet with QoS=2, but received a PUBACK packet.");
                            }

                            int reasonCode = 0;
                            // A version 5 PUBACK longer than the 2-byte identifier carries a
                            // reason code after it. Code 0x10 is reported but still completes the
                            // message. Codes of 0x80 and above throw when vC() is positive;
                            // otherwise the message completes and the code is passed to
                            // NotifyPublishAck.
                            if (IsProtocolV5() && packet.GetRemainingLength() > 2)
                            {
                                packet.ReadUInt16();
                                reasonCode = packet.ReadByte() & 0xff;
                                if (reasonCode == 0x10)
                                    NotifyError(reasonCode, DescribePublishReason(reasonCode));

                                if (reasonCode >= 0x80 && vC() > 0)
                                {
                                    throw new CryptoException(500, DescribePublishReason(reasonCode));
                                }
                            }
                            // The ack callback receives the queue index before RemoveAt shifts the
                            // later entries down.
                            NotifyPublishAck(((MqttPacket)idpublish).GetPacketIdentifier(), 0, idx, reasonCode);

                            oPubQ_.RemoveAt(idx);

                            NotifyPublish(((MqttPacket)idpublish).GetPacketIdentifier(), idpublish.GetPacketType(),
                                ((MqttPacket)idpublish).GetQos(), idpublish.GetPacketIdentifier(), 
                                idpublish.GetQos(), idpublish.IsRetained());
                        }
                        break;
                    case CTYPE_PUBREC:
                        {
                            int idx = FindInMsgQueue(oPubQ_, packet.GetPacketIdentifier());
                            if (idx < 0)
                            {
                                NotifyError(500,
                                    "No unacknowledged packet found in OutgoingMessages queue with Id '" + packet.GetPacketIdentifier() + "'.");
                                return;
                            }

                            PublishPacket idpublish = (PublishPacket)oPubQ_[idx];

                            if (((MqttPacket)idpublish).GetQos() != 2)
                            {
                                throw new CryptoException(500,
                                    "Sent a PUBLISH packet with QoS=1, but received a PUBREC packet.");
                            }

                            // Check for reason code
                            if (IsProtocolV5() && packet.GetRemainingLength() > 2)
                            {
                                packet.ReadUInt16();
                                int reasonCode = packet.ReadByte() & 0xff;
                                if (reasonCode == 0x10)
                                    NotifyError(reasonCode, DescribePublishReason(reasonCode));

                                // A failing PUBREC leaves the message in oPubQ_ at its current
                                // step, so no PUBREL is sent; with a positive vC() it throws
                                // instead.
                                if (reasonCode >= 0x80)
                                {
                                    if (vC() > 0)
                                    {
                                        throw new CryptoException(500, DescribePublishReason(reasonCode));
                                    }

                                    NotifyPublishAck(((MqttPacket)idpublish).GetPacketIdentifier(), 0, idx, reasonCode);
                                    // Failed publish
                                    return;
                                }
                            }

                            // The step is SEND_PUBREL while the PUBREL is written and WAIT_PUBCOMP
                            // afterwards. RepublishMessage resends a PUBREL for messages left at
                            // WAIT_PUBCOMP.
                            idpublish.SetLifetimeSeconds(OUTGOING_SEND_PUBREL);

                            SendPacket(setMessageId(CTYPE_PUBREL, ((MqttPacket)idpublish).GetPacketIdentifier()));

                            idpublish.SetLifetimeSeconds(OUTGOING_WAIT_PUBCOMP);
                        }
                        break;
                    case CTYPE_PUBCOMP:
                        {
                            int idx = FindInMsgQueue(oPubQ_, packet.GetPacketIdentifier());
                            if (idx < 0)
                            {
                                NotifyError(500,
                                    "No unacknowledged packet found in OutgoingMessages queue with Id '" + packet.GetPacketIdentifier() + "'.");
                                return;
                            }

                            PublishPacket idpublish = (PublishPacket)oPubQ_[idx];

                            if (((MqttPacket)idpublish).GetQos() != 2)
                            {
                                throw new CryptoException(500,
                                    "Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
                            }

                            int reasonCode = 0;
                            if (IsProtocolV5() && packet.GetRemainingLength() > 2)
                            {
                                packet.ReadUInt16();
                                reasonCode = packet.ReadByte() & 0xff;
                                // PUBCOMP codes of 0x80 and above throw only with a positive vC().
                                // Otherwise the message completes and the code reaches
                                // NotifyPublishAck.
                                if (reasonCode >= 0x80 && vC() > 0)
                                {
                                    throw new CryptoException(500, DescribePublishReason(reasonCode));
                                }
                            }
                            NotifyPublishAck(((MqttPacket)idpublish).GetPacketIdentifier(), 0, idx, reasonCode);

                            oPubQ_.RemoveAt(idx);

                            NotifyPublish(((MqttPacket)idpublish).GetPacketIdentifier(), idpublish.GetPacketType(),
                                ((MqttPacket)idpublish).GetQos(), idpublish.GetPacketIdentifier(),
                                idpublish.GetQos(), idpublish.IsRetained());
                        }
                        break;
                    case CTYPE_SUBACK:
                        {
                            // Unlike PUBACK, an unknown identifier here throws.
                            int idx = FindInMsgQueue(mPubQoS23B_, packet.GetPacketIdentifier());
                            if (idx < 0)
                            {
                                throw new CryptoException(500,
                                    "No unacknowledged packet found in SubUnsubPackets queue with Id '" + packet.GetPacketIdentifier() + "'.");
                            }
                            else
                            {
                                SubscribePacket publish_packet = (SubscribePacket)mPubQoS23B_[idx];

                                // After x(packet), the arrays from g(), S() and i() are read in
                                // parallel, one entry per topic, and the loop runs over the length
                                // of i().
                                publish_packet.x(packet);
                                string[] topics = publish_packet.g();
                                int[] qosAry = publish_packet.S();
                                byte[] granted = publish_packet.i();
                                for (var i1 = 0; i1 < granted.Length; i1++)
                                {
                                    // Under version 5 with a positive vC(), a failure code throws
                                    // at that topic. The earlier topics have already had their
                                    // callbacks, and the packet stays in mPubQoS23B_.
                                    if (IsProtocolV5() && (granted[i1] & 0xff) >= 0x80 && vC() > 0)
                                    {
                                        throw new CryptoException(500, "Error occurs for topic " + topics[i1] + ": "
                                            + SubscribeReasonTranslator(granted[i1]));
                                    }
                                    // Each topic gets its own callback with its requested QoS and
                                    // the granted byte.
                                    Subscribe(topics[i1], qosAry[i1], granted[i1]);
                                }
                                mPubQoS23B_.RemoveAt(idx);
                            }
                        }
                        break;
                    case CTYPE_UNSUBACK:
                        {
                            int idx = FindInMsgQueue(mPubQoS23B_, packet.GetPacketIdentifier());
                            if (idx < 0)
                            {
                                throw new CryptoException(500,
                                    "No unacknowledged packet found in SubUnsubPackets queue with Id '" + packet.GetPacketIdentifier()
                                    + "'.");
                            }
                            else
                            {
                                // A version 5 UNSUBACK carries one reason code per topic. Earlier
                                // versions carry none, so a single callback receives code 0 for
                                // the topic from H().
                                if (IsProtocolV5())
                                {
                                    SubscribePacket publish_packet = (SubscribePacket)mPubQoS23B_[idx];

                                    publish_packet.P(packet);
                                    string[] topics = publish_packet.g();
                                    byte[] granted = publish_packet.i();
                                    for (var i1 = 0; i1 < granted.Length; i1++)
                                    {
                                        if ((granted[i1] & 0xff) >= 0x80 && vC() > 0)
                                        {
                                            throw new CryptoException(500, "Error occurs for topic " + topics[i1] + ": "
                                                + SubscribeReasonTranslator(granted[i1]));
                                        }
                                        Unsubscribe(topics[i1], granted[i1]);
                                    }
                                }
                                else
                                {
                                    Unsubscribe(
                                        ((SubscribePacket)mPubQoS23B_[idx]).H(), 0);
                                }
                                // Removed after all callbacks, which lets a wait in RunOperation
                                // finish.
                                mPubQoS23B_.RemoveAt(idx);
                            }
                        }
                        break;
                    // MQTT-3.3.0-1
                    // MQTT-3.3.0-2
                    // MQTT-3.3.0-3
                    // MQTT-3.3.0-4
                    case CTYPE_PUBLISH:
                        {
                            var publishPacket = (PublishPacket)packet;

                            if (IsProtocolV5())
                            {
                                publishPacket.SetRetained(true);
                                // A version 5 PUBLISH carries a properties block, whose entries
                                // are stored on the packet as user properties.
                                var remainingLength = publishPacket.ReadLengthField();
                                PathSegments props = new PathSegments();
                                PathSegments propsi = new PathSegments();
                                ReadProperties(publishPacket.ReadBytes(remainingLength), props, propsi);
                                publishPacket.SetUserProperties(props, propsi);
                            }

                            // Kept so that the IncomingUserProp options can read it.
                            iPubProps_ = publishPacket;
                            
                            if (publishPacket.IsRetained())
                            {
                                int idx = FindInMsgQueue(iPubQ_, packet.GetPacketIdentifier());
                                if (idx >= 0)
                                    iPubQ_.RemoveAt(idx);
                            }

                            // The QoS decides which acknowledgement, if any, is sent back and when
                            // the message reaches the application.
                            switch (((MqttPacket)packet).GetQos())
                            {
                                case 0:
                                    // Notify implementation of received message.
                                    Publish(-1, publishPacket.GetPacketType(),
                                        ((MqttPacket)publishPacket).GetQos(), publishPacket.GetPacketIdentifier(),
                                        publishPacket.GetQos(), publishPacket.IsRetained());

                                    break;

                                case 1:
                                    {
                                        // A QoS 1 message is acknowledged and delivered at once.
                                        // The packet is in iPubQ_ only while the PUBACK is sent,
                                        // so the ack callback receives index Count - 1.
                                        publishPacket.SetLifetimeSeconds(INCOMING_SEND_PUBACK);
                                        iPubQ_.Add(publishPacket);

                                        // Respond with PUBACK.
                                        SendPacket(setMessageId(CTYPE_PUBACK, ((MqttPacket)packet).GetPacketIdentifier()));

                                        NotifyPublishAck(((MqttPacket)packet).GetPacketIdentifier(), 1, iPubQ_.Count - 1, 0);

                                        iPubQ_.RemoveAt(iPubQ_.Count - 1);

                                        // Notify implementation of received message.
                                        Publish(((MqttPacket)packet).GetPacketIdentifier(), publishPacket.GetPacketType(),
                                            ((MqttPacket)publishPacket).GetQos(), publishPacket.GetPacketIdentifier(),
                                            publishPacket.GetQos(), publishPacket.IsRetained());
                                    }

                                    break;

                                case 2:
                                    {
                                        // A QoS 2 message is not delivered yet. After PUBREC it
                                        // waits in iPubQ_ at INCOMING_WAIT_PUBREL, and the PUBREL
                                        // branch delivers it.
                                        publishPacket.SetLifetimeSeconds(INCOMING_SEND_PUBREC);
                                        iPubQ_.Add(publishPacket);

                                        // Respond with PUBREC.
                                        SendPacket(setMessageId(CTYPE_PUBREC, ((MqttPacket)packet).GetPacketIdentifier()));

                                        publishPacket.SetLifetimeSeconds(INCOMING_WAIT_PUBREL);
                                    }
                                    break;
                            }
                        }

                        break;
                    case CTYPE_PUBREL:
                        {
                            // An unknown identifier is reported and ignored.
                            int idx = FindInMsgQueue(iPubQ_, packet.GetPacketIdentifier());
                            if (idx < 0)
                            {
                                NotifyError(500,
                                    "No unacknowledged packet found in IncomingMessages queue with Id '" + packet.GetPacketIdentifier() + "'.");
                                return;
                            }

                            PublishPacket idpublish = (PublishPacket)iPubQ_[idx];
                            if (((MqttPacket)idpublish).GetQos() != 2)
                            {
                                throw new CryptoException(500,
                                    "Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
                            }

                            if (IsProtocolV5() && packet.GetRemainingLength() > 2)
                            {
                                packet.ReadUInt16();
                                int reasonCode = packet.ReadByte() & 0xff;
                                if (reasonCode >= 0x80)
                                {
                                    // With a positive vC(), a failure code throws. Otherwise the
                                    // ack callback receives the code and the message stays queued
                                    // without being delivered.
                                    if (vC() > 0) throw new CryptoException(500, DescribePublishReason(reasonCode));
                                    NotifyPublishAck(((MqttPacket)idpublish).GetPacketIdentifier(), 0, idx, reasonCode);
                                    return;
                                }
                            }
                            
                            idpublish.SetLifetimeSeconds(INCOMING_SEND_PUBCOMP);

                            // Respond with PUBCOMP
                            SendPacket(setMessageId(CTYPE_PUBCOMP, ((MqttPacket)idpublish).GetPacketIdentifier()));

                            // PUBCOMP is sent before the message is removed and delivered, so
                            // delivery happens only after the handshake has been answered.
                            NotifyPublishAck(packet.GetPacketIdentifier(), 1, idx, 0);

                            iPubQ_.RemoveAt(idx);

                            // Notify implementation of message Publish complete
                            Publish(((MqttPacket)idpublish).GetPacketIdentifier(), idpublish.GetPacketType(), 
                                ((MqttPacket)idpublish).GetQos(), idpublish.GetPacketIdentifier(),
                                idpublish.GetQos(), idpublish.IsRetained());
                        }

                        break;
                    case CTYPE_PINGRESP:
                        // Update last ping response (PINGRESP) time so that we don't
                        // disconnect.
                        lastPing_ = 0;

                        break;
                    case CTYPE_DISCONNECT:
                        // For version 5, the reason byte and properties are read into
                        // disconnectReasonCode_ and ecop_/ecopi_, and the thrown text reaches
                        // RaiseError. Example: code 0x8B gives "reason code: 139, description:
                        // (0x8B)The Server is shutting down.". For earlier versions, a DISCONNECT
                        // changes nothing here.
                        if (IsProtocolV5())
                        {
                            disconnectReasonCode_ = packet.ReadByte();
                            int remainingLength = packet.ReadLengthField();

                            ReadProperties(packet.ReadBytes(remainingLength), ecop_, ecopi_);

                            var reasonCodeDesp = "reason code: " + disconnectReasonCode_ + ", description: " + DescribeDisconnectReason(disconnectReasonCode_);
                            if (ecop_.P("ReasonString") >= 0)
                            {
                                reasonCodeDesp = reasonCodeDesp + ", reason string: " + ecopi_.Y(ecop_.P("ReasonString"));
                            }

                            throw new CryptoException(500, reasonCodeDesp);
                        }
                        break;
                }

                ArrayHelper.S(gwt);
            }
            catch (CryptoException sre)
            {
                RaiseError(sre);
            }
        }
    }

    /// <summary>
    /// Handles transfer of outgoing packets to the MQTT server.
    /// </summary>
    void FlushOutput()
    {
        if (outputBuffer_.r() == 0)
        {
            return;
        }

        // When vC() is zero and the socket cannot take data, throws 135 at once, the same code a
        // partial send uses.
        if (vC() == 0 && !SocketCanSend())
        {
            throw new CryptoException(135, "Operation would block.");
        }

        // The buffer is emptied before sending. On a partial send with code 135, the unsent part
        // goes back in; with 60 bytes left and 25 sent, the last 35 are stored and repubQState_
        // becomes 1. Every failure is rethrown.
        byte[] temp = outputBuffer_.t();
        outputBuffer_.F();

        try
        {
            SocketSend(temp);
            LogInfo("Successfully sent all " + temp.Length + " leftover bytes.");
        }
        catch (CryptoException err)
        {
            if (err.H() == 135
                && BytesSent() > 0)
            {
                outputBuffer_.P(temp, BytesSent(), (temp.Length - BytesSent()));
                LogInfo("Successfully sent " + BytesSent() + " leftover bytes; "
                    + (outputBuffer_.r()) + " bytes still remain.");
                repubQState_ = 1;
            }

            throw err;
        }
    }

    /// <summary>
    /// Resends all unacknowledged packets.
    /// </summary>
    void ResendOutgoing()
    {
        LogInfo("Connected. Resending outgoing messages...");
        // Each queued message is resent as its step requires, and then vO() is called until every
        // message is acknowledged. RunOperation calls this method after connecting, so ConnectTo
        // returns only once oPubQ_ is empty.
        for (var idx = 0; idx < oPubQ_.Count; idx++)
        {
            RepublishMessage((PublishPacket)oPubQ_[idx], "");
        }
        while (oPubQ_.Count > 0)
        {
            vO();
        }


        LogInfo("Successfully resent outgoing messages.");
    }

    void RepublishMessage(PublishPacket publish_packet, string prefix)
    {
        // Messages still waiting for PUBACK or PUBREC are resent whole with the duplicate flag
        // set. A message waiting for PUBCOMP gets only its PUBREL again, and other steps are left
        // alone.
        if (publish_packet.IsDuplicate() == OUTGOING_WAIT_PUBACK
            || (publish_packet.IsDuplicate() == OUTGOING_WAIT_PUBREC))
        {
            LogInfo(prefix + "Resending message with Id " + ((MqttPacket)publish_packet).GetPacketIdentifier() + ".");

            publish_packet.SetDuplicate(true);

            SendPacket((MqttPacket)publish_packet);

            // The step is set again from the QoS after sending.
            publish_packet.SetLifetimeSeconds(((MqttPacket)publish_packet).GetQos() == 1 ? OUTGOING_WAIT_PUBACK
                : OUTGOING_WAIT_PUBREC);
        }
        else if (publish_packet.IsDuplicate() == OUTGOING_WAIT_PUBCOMP)
        {
            LogInfo(prefix + "Resending PUBREL for message with Id " + ((MqttPacket)publish_packet).GetPacketIdentifier() + ".");

            SendPacket(setMessageId(CTYPE_PUBREL, ((MqttPacket)publish_packet).GetPacketIdentifier()));

            publish_packet.SetLifetimeSeconds(OUTGOING_WAIT_PUBCOMP);
        }
    }


    /// <summary>
    /// Reconnects to the MQTT server and resends the session.
    /// </summary>
    void RunReconnect()
    {
        // Cleared so that errors inside this loop cannot start a nested reconnect.
        // ShutdownSocket(false, false) then runs on the active transport before any new attempt.
        reconnectEnabled_ = false;

        ShutdownSocket(false, false);

        // Repeats until connected. Each try starts from an idle state with no pending ping and no
        // leftover bytes.
        while (!IsConnected())
        {
            try
            {
                state_ = STATE_IDLE;
                lastPing_ = 0;
                outputBuffer_.F();
                LogDebug("Starting reconnection...", "Reconnect");
                RunOperation(OP_CONNECT, BuildConnectPacket());
                LogDebug("Successfully reconnected.", "Reconnect");
            }
            catch (System.Exception err)
            {
                NotifyError(0, "Error while reconnecting: " + CryptoException.H(err));
                LogDebug("Failed to reconnect: " + CryptoException.H(err), "Reconnect");

                // Sleep for 5 seconds
                long waitTicks = BufferCopier.Y() + 5000;
                // Between attempts, PumpEvents(50) keeps running for 5000 on BufferCopier.Y() and
                // its errors are ignored, so incoming data is still handled while waiting.
                while (BufferCopier.Y() < waitTicks)
                {
                    try
                    {
                        PumpEvents(50);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets a packet containing just a message ID.
    /// </summary>
    /// <param name="packetType"></param>
    /// <param name="messageId"></param>
    /// <returns></returns>
    MqttPacket setMessageId(int packetType, int messageId)
    {
        MqttPacket packet = new MqttPacket(packetType);
        // The fixed header of PUBREL must carry the flag bits 0010, which SetQos(1) produces.
        if (packetType == CTYPE_PUBREL)
        {
            packet.SetQos(1);
        }

        packet.AppendUInt16(messageId);
        // Under version 5, the body is the 2-byte identifier followed by one reason byte.
        if (IsProtocolV5())
        {
            packet.AppendByte(0); // No reason code
        }

        return packet;
    }

    /// <summary>
    /// Gets a packet representing a connection request.
    /// </summary>
    /// <returns></returns>
    MqttPacket BuildConnectPacket()
    {
        MqttPacket packet = new MqttPacket(CTYPE_CONNECT);
        
        packet.AppendString("MQTT"); // Protocol name
        packet.AppendByte(protocolLevel_); // Protocol level
        // The will bits are removed only from a copy, so connFlags_ keeps them for a later connect
        // that has a will topic.
        int cflag2 = connFlags_;
        if (willTopic_.Length == 0)
        {
            cflag2 &= ~WILL_RETAIN_FLAG;
            cflag2 &= ~WILL_QOS_FLAG;
        }
        packet.AppendByte(cflag2);
        // The keep-alive interval in seconds, written as the 2-byte field.
        packet.AppendUInt16(keepAlive_);
        
        // Version 5 writes the CONNECT properties here and does not generate a client identifier.
        // Earlier versions need either an identifier or a clean session.
        if (IsProtocolV5())
        {
            ByteReader3 cnprop3 = new ByteReader3();
            WriteProperties(cnprop3, cnprop2_, fp_);
            packet.AppendBytes(cnprop3.q());
        }
        else if (clientId_.Length == 0)
        {
            // An empty identifier is allowed only with a clean session. In that case one is
            // generated and kept in clientId_ for later connects.
            if (!CleanSession())
            {
                throw new CryptoException(202, "Must specify a ClientId when not using a clean session.");
            }

            clientId_ = buildClientId();
        }

        packet.AppendString(clientId_);


        // Will properties (version 5 only), the will topic and the will message are appended only
        // when a will topic is set.
        if (willTopic_.Length > 0)
        {
            if (IsProtocolV5())
            {
                ByteReader3 willp2 = new ByteReader3();
                WriteProperties(willp2, ccp_, ccpi_);
                packet.AppendBytes(willp2.q());

            }

            packet.AppendString(willTopic_);
            packet.AppendString(willMessage_);
        }

        // The username and password are appended only when non-empty.
        if (username_.Length > 0)
            packet.AppendString(username_);

        if (password_.Length > 0)
            packet.AppendString(password_);

        return packet;
    }

    /// <summary>
    /// Gets a packet representing a disconnect request.
    /// </summary>
    /// <returns></returns>
    MqttPacket BuildDisconnectPacket()
    {
        MqttPacket packet = new MqttPacket(CTYPE_DISCONNECT);

        // Optionally pack a reason code and properties
        if (IsProtocolV5())
        {
            // A version 5 DISCONNECT carries disconnectReasonCode_ and the ecop_/ecopi_
            // properties.
            packet.AppendByte(this.disconnectReasonCode_);
            ByteReader3 ats = new ByteReader3();
            WriteProperties(ats, ecop_, ecopi_);
            packet.AppendBytes(ats.q());
        }
        return packet;
    }

    

    /// <summary>
    /// Encode remaining length value.
    /// </summary>
    /// <param name="length"></param>
    /// <returns></returns>
    public static byte[] EncodeRemainingLength(int length)
    {
        // Writes the MQTT variable-length integer: 7 bits per byte, lowest group first, with bit 7
        // set while more bytes follow. Example: 321 gives 321 % 128 = 65, written as 65 | 0x80 =
        // 0xC1, then 2, written as 0x02. Zero yields the single byte 0x00 because the loop body
        // runs once.
        int idx = 0;
        byte[] buff = new byte[4];

        do
        {
            byte digit = (byte)(length % 128);
            length /= 128;

            if (length > 0)
                digit |= 0x80;

            buff[idx++] = digit;
        } while ((length > 0) && (idx < 4));

        // idx is the count of bytes written, at most 4, because the loop stops after the fourth
        // byte whatever value remains.
        return StringUtil.P(buff, 0, idx);
    }

    /// <summary>
    /// The length x.Length goes through xp before the bytes go through xx. ReadBinary reads them
    /// back in the same order.
    /// </summary>
    static void WriteBinary(ByteReader3 data, byte[] x)
    {
        data.xp(x.Length);
        data.xx(x);
    }

    static byte[] ReadBinary(ByteReader3 data)
    {
        var dl = data.E();
        return data.xv(dl);

    }

    /// <summary>
    /// Converts parallel name and value lists into a version 5 properties block. Each known name
    /// becomes its MQTT 5 property identifier followed by its value, and the block is written as
    /// EncodeRemainingLength(newData.j()) followed by newData.q().
    /// </summary>
    public static void WriteProperties(ByteReader3 data, PathSegments fc, PathSegments fci)
    {
        data.AL(); // set pointer to beginning of data

        ByteReader3 newData = new ByteReader3();
        
        for (var idx = 0; idx < fc.c();idx++)
        {
            string name = fc.Y(idx);
            string value = fci.Y(idx);
            // Numeric properties are skipped when fci.u(idx) is -1, and string properties when
            // StringUtil.al(value) holds.
            if(StringUtil.hm((string)name,"PayloadFormatIndicator"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(1); // Property Type
                    newData.xT((byte)(fci.u(idx) & 0xFF));
                }
            }
            else if(StringUtil.hm((string)name,"MessageExpInterval"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(2); // Property Type
                    newData.xB(fci.u(idx));
                }
            }
            else if (StringUtil.hm(name,"ContentType"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(3); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"ResponseTopic"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(8); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"CorrelationData"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(9); // Property Type
                    WriteBinary(newData, StringUtil.bt(value));
                }
            }
            else if (StringUtil.hm(name,"SubscriptionIdentifier"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(11); // Property Type
                    newData.xx(EncodeRemainingLength(fci.u(idx)));
                }
            }
            else if (StringUtil.hm(name,"SessionExpInterval"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(17); // Property Type
                    newData.xB(fci.u(idx));
                }
            }
            else if (StringUtil.hm(name,"AssignedClientIdentifier"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(18); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"ServerKeepAlive"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(19); // Property Type
                    newData.xn((short)(fci.u(idx) & 0xFFFF));
                }
            }
            else if (StringUtil.hm(name,"AuthenticationMethod"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(21); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"AuthenticationData"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(22); // Property Type
                    WriteBinary(newData, StringUtil.bt(value));
                }
            }
            else if (StringUtil.hm(name,"RequestProblemInformation"))
            {
                // Boolean properties are always written: 1 when StringUtil.hm matches the value
                // with "TRUE", and 0 otherwise.
                newData.xi(23); // Property Type
                newData.xi(StringUtil.hm(fci.Y(idx), "TRUE") ? 1 : 0);
            }
            else if (StringUtil.hm(name,"WillDelayInterval"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(24); // Property Type
                    newData.xB(fci.u(idx));
                }
            }
            else if (StringUtil.hm(name,"RequestResponseInformation"))
            {
                newData.xi(25); // Property Type
                newData.xi(StringUtil.hm(fci.Y(idx), "TRUE") ? 1 : 0);
            }
            else if (StringUtil.hm(name,"ResponseInformation"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(26); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"ServerReference"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(28); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"ReasonString"))
            {
                if(!StringUtil.al(value))
                {
                    newData.xi(31); // Property Type
                    WriteBinary(newData, StringUtil.aa(value));
                }
            }
            else if (StringUtil.hm(name,"ReceiveMaximum"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(33); // Property Type
                    newData.xn((short)(fci.u(idx) & 0xFFFF));
                }
            }
            else if (StringUtil.hm(name,"ClientTopicAliasMax"))
            {
                // The client's own alias limit is written under identifier 34, the identifier that
                // ReadProperties names TopicAliasMaximum.
                if(fci.u(idx)!=-1)
                {
                    newData.xi(34); // Property Type
                    newData.xn((short)(fci.u(idx) & 0xFFFF));
                }
            }
            else if (StringUtil.hm(name,"TopicAlias"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(35); // Property Type
                    newData.xn((short)(fci.u(idx) & 0xFFFF));
                }
            }
            else if (StringUtil.hm(name,"MaximumQoS"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(36); // Property Type
                    newData.xT((byte)(fci.u(idx) & 0xFF));
                }
            }
            else if (StringUtil.hm(name,"RetainAvailable"))
            {
                newData.xi(37); // Property Type
                newData.xi(StringUtil.hm(fci.Y(idx), "TRUE") ? 1 : 0);
            }
            else if (StringUtil.hm(name,"UserProperty"))
            {
                // The value must split on ":" into exactly two parts, name and value, and each
                // part is written as its own binary string. Otherwise 202 is thrown.
                if(!StringUtil.al(value))
                {
                    newData.xi(38); // Property Type
                    var pvList = StringUtil.hc(value, ":");
                    if (pvList.Length != 2)
                    {
                        throw new CryptoException(202, "Invalid User Property value(" + value + ").");
                    }

                    WriteBinary(newData, StringUtil.aa(pvList[0]));
                    WriteBinary(newData, StringUtil.aa(pvList[1]));
                }
            }
            else if (StringUtil.hm(name,"MaximumPacketSize"))
            {
                if(fci.u(idx)!=-1)
                {
                    newData.xi(39); // Property Type
                    newData.xB(fci.u(idx));
                }
            }
            else if (StringUtil.hm(name,"WildcardSubscriptionAvailable"))
            {
                newData.xi(40); // Property Type
                newData.xi(StringUtil.hm(fci.Y(idx), "TRUE") ? 1 : 0);
            }
            else if (StringUtil.hm(name,"SubscriptionIdentifierAvailable"))
            {
                newData.xi(41); // Property Type
                newData.xi(StringUtil.hm(fci.Y(idx), "TRUE") ? 1 : 0);
            }
            else if (StringUtil.hm(name,"SharedSubscriptionAvailable"))
            {
                newData.xi(42); // Property Type
                newData.xi(StringUtil.hm(fci.Y(idx), "TRUE") ? 1 : 0);
            }
            else
            {
                // A name that matches no case throws 202, so the lists may hold only names this
                // method knows.
                throw new CryptoException(202, "Unsupported property name(" + name + ").");
            }
        }

        // The length is written before the properties, which is why they are first collected in
        // newData.
        data.xx(EncodeRemainingLength(newData.j()));
        data.xx(newData.q());
    }


    /// <summary>
    /// Adds one name and one value per property to fc and fci, using the names WriteProperties
    /// expects, except that 0x22 becomes TopicAliasMaximum. Boolean properties become "True" or
    /// "False", and user properties become "name:value". The loop runs while parser.x() is
    /// positive.
    /// </summary>
    public static void ReadProperties(byte[] remainingBytes, PathSegments fc, PathSegments fci)
    {
        ByteReader3 parser = new ByteReader3(remainingBytes);
        while (parser.x() > 0)
        {
            byte pType = parser.l();
            switch(pType)
            {
                case 0x01: // Payload Format Indicator
                    fc.B("PayloadFormatIndicator");
                    fci.E(parser.l());
                    break;
                case 0x02: // Message Expiry Interval
                    fc.B("MessageExpInterval");
                    fci.E(parser.Z());
                    break;
                case 0x03: // Content Type
                    fc.B("ContentType");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x08: // Response Topic
                    fc.B("ResponseTopic");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x09: // Correlation Data
                    fc.B("CorrelationData");
                    fci.B(StringUtil.bx(ReadBinary(parser)));
                    break;
                case 0x0B: // Subscription Identifier
                    fc.B("SubscriptionIdentifier");
                    // Subscription identifiers are variable-length integers, so they are read with
                    // MqttPacket.ReadVariableLength.
                    fci.E(MqttPacket.ReadVariableLength(parser, null));
                    break;
                case 0x11:
                    fc.B("SessionExpInterval");
                    fci.E(parser.Z());
                    break;
                case 0x12:
                    fc.B("AssignedClientIdentifier");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x13:
                    fc.B("ServerKeepAlive");
                    fci.E(parser.E());
                    break;
                case 0x15:
                    fc.B("AuthenticationMethod");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x16:
                    fc.B("AuthenticationData");
                    fci.B(StringUtil.bx(ReadBinary(parser)));
                    break;
                case 0x17:
                    fc.B("RequestProblemInformation");
                    fci.B(parser.l() == 0x01 ? "True" : "False");
                    break;
                case 0x18:
                    fc.B("WillDelayInterval");
                    fci.E(parser.Z());
                    break;
                case 0x19:
                    fc.B("RequestResponseInformation");
                    fci.B(parser.l() == 0x01 ? "True" : "False");
                    break;
                case 0x1A:
                    fc.B("ResponseInformation");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x1C:
                    fc.B("ServerReference");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x1F:
                    fc.B("ReasonString");
                    fci.B(StringUtil.bu(ReadBinary(parser)));
                    break;
                case 0x21:
                    fc.B("ReceiveMaximum");
                    fci.E(parser.E());
                    break;
                case 0x22:
                    fc.B("TopicAliasMaximum");
                    fci.E(parser.E());
                    break;
                case 0x23:
                    fc.B("TopicAlias");
                    fci.E(parser.E());
                    break;
                case 0x24:
                    fc.B("MaximumQoS");
                    fci.E(parser.l());
                    break;
                case 0x25:
                    fc.B("RetainAvailable");
                    fci.B(parser.l() == 0x01 ? "True" : "False");
                    break;

                case 0x26:
                    fc.B("UserProperty");
                    var val1 = StringUtil.bu(ReadBinary(parser));
                    var val2 = StringUtil.bu(ReadBinary(parser));

                    // The joined "name:value" form is the one WriteProperties splits again.
                    fci.B(val1 + ":" + val2);
                    break;
                case 0x27:
                    fc.B("MaximumPacketSize");
                    fci.E(parser.Z());
                    break;
                case 0x28:
                    fc.B("WildcardSubscriptionAvailable");
                    fci.B(parser.l() == 0x01 ? "True" : "False");
                    break;
                case 0x29:
                    fc.B("SubscriptionIdentifierAvailable");
                    fci.B(parser.l() == 0x01 ? "True" : "False");
                    break;
                case 0x2A:
                    fc.B("SharedSubscriptionAvailable");
                    fci.B(parser.l() == 0x01 ? "True" : "False");
                    break;
            }
        }
    }

    /// <summary>
    /// Turns the parallel lists into one text through IEdiOutput, with one g(name, value, 2) call
    /// per entry in list order.
    /// </summary>
    static string joinPropertyLists(PathSegments fc, PathSegments fci)
    {
        IEdiOutput val = new IEdiOutput(null, new object()); 
        val.Sg();
        for (var idx = 0; idx < fc.c(); idx++)
        {
            val.g((string)fc.Y(idx), (string)fci.Y(idx), 2);
        }
        val.SM();
        return val.g();
    }

    /// <summary>
    /// Replaces the contents of both lists. E() runs on both first, so an empty input leaves them
    /// as Reset does. Each parsed JsonEntry adds M() to fc and x() to fci, keeping the lists
    /// parallel.
    /// </summary>
    static void splitPropertyList(string s, PathSegments fc, PathSegments fci)
    {
        fc.E();
        fci.E();

        if (StringUtil.al(s))
            return;

        IEdiOutput val = new IEdiOutput(null, new object()); 
        val.EE(1);
        val.c(true);
        val.E(s);
        val.SO();
        val.Z("/json");
        
        DirEntryList record_array = val.M();
        for (var idx = 0; idx < record_array.Count; idx++)
        {
            JsonEntry record = (JsonEntry)record_array[idx];
            fc.B(record.M());
            fci.B(record.x());
        }
    }

    /// <summary>
    /// Builds a ClientId string based on the system time of the computer.
    /// </summary>
    /// <returns></returns>
    private string buildClientId()
    {
        // Example: if BufferCopier.Y() returns 1000 and GetHashCode() returns 42, the identifier
        // is "100042".
        return BufferCopier.Y() + "" + GetHashCode();
    }

    /// <summary>
    /// Finds a packet with a certain messageId in the specified Q
    /// </summary>
    /// <param name="q"></param>
    /// <param name="messageId"></param>
    /// <returns></returns>
    int FindInMsgQueue(DirEntryList q, int messageId)
    {
        // Returns the index of the first packet with that identifier, or -1. Callers pass the
        // index to RemoveAt and to the ack callbacks.
        for (int idx = 0; idx < q.Count; idx++)
        {
            if (((MqttPacket)q[idx]).GetPacketIdentifier() == messageId)
            {
                return idx;
            }
        }

        return -1;
    }

    /// <summary>
    /// Validates a Quality of Service value.
    /// </summary>
    /// <param name="qos"></param>
    void ValidateQoS(int qos)
    {
        // Only 0, 1 and 2 pass; any other value throws 505.
        if (qos > 2 || qos < 0)
        {
            throw new CryptoException(505, "Invalid QoS; must be 0, 1, or 2.");
        }
    }

    /// <summary>
    /// Validates if a packet is acceptable by checking the features the server supports.
    /// </summary>
    /// <param name="outgoingPacket"></param>
    void ValidateOutgoing(MqttPacket outgoingPacket)
    {
        // The limits come from the server's CONNACK properties and apply only when present. The
        // tests use <, so a value equal to the limit passes: with ReceiveMaximum 10, a send with
        // 10 messages queued goes ahead.
        var receiveMax = fco_.P("ReceiveMaximum");
        if (receiveMax >= 0 && (fcoi_.u(receiveMax) < oPubQ_.Count))
        {
            throw new CryptoException(500,
                "The number of QoS 1 and QoS 2 unacked publications exceeds Server's Receive Maximum limitation");
        }
        // The MaximumQoS limit applies only to PUBLISH packets, and the same local variable is
        // reused for each lookup.
        receiveMax = fco_.P("MaximumQoS");
        if (outgoingPacket.GetPacketType() == CTYPE_PUBLISH && receiveMax>=0)
        {
            var qos = fcoi_.u(receiveMax);
            if (outgoingPacket.GetQos() > qos)
            {
                throw new CryptoException(500,
                    "The QoS level of the current publications exceeds Server's Maximin QoS limitation");
            }
        }
        receiveMax = fco_.P("MaximumPacketSize");
        // Compared with the full encoded size from ToBytes().
        if (receiveMax >= 0 && (fcoi_.u(receiveMax) < outgoingPacket.ToBytes().Length))
        {
            throw new CryptoException(500,
                "The size of the current packet Server's Maximin Packet Size limitation");
        }
    }

    void ValidateIncoming(MqttPacket incomingPacket)
    {
        // Applies the same checks to incoming packets, against the client's own CONNECT limits.
        var receiveMax = cnprop2_.P("ReceiveMaximum");
        if (receiveMax >= 0 && (fp_.u(receiveMax) < iPubQ_.Count))
        {
            throw new CryptoException(500,
                "The number of QoS 1 and QoS 2 unacked publications exceeds Client's Receive Maximum limitation");
        }
        receiveMax = cnprop2_.P("MaximumPacketSize");
        if (receiveMax >= 0 && (fp_.u(receiveMax) < incomingPacket.ToBytes().Length))
        {
            throw new CryptoException(500,
                "The size of the current packet Client's Maximin Packet Size limitation");
        }
    }

    /// <summary>
    /// Translates MQTT connect return codes to nice human-readable descriptions.
    /// </summary>
    /// <param name="returnCode"></param>
    /// <returns></returns>
    string ReturnCodeTranslator(int returnCode)
    {
        // Covers the version 3 CONNACK return codes 1 to 5, and any other non-zero code gets the
        // generic text. Version 5 codes go through DescribeConnectReason.
        switch (returnCode)
        {
            case 2:
                return "The Client identifier is correct UTF-8 but not allowed by the Server";
            case 1:
                return "The Server does not support the level of the MQTT protocol requested by the Client";
            case 3:
                return "The Network Connection has been made but the MQTT service is unavailable";
            case 4:
                return "The data in the user name or password is malformed";
            case 5:
                return "The Client is not authorized to connect";
        }

        return "Unknown connection return code";
    }

    /// <summary>
    /// Gives the text for version 5 CONNACK reason codes. Unknown codes are shown in decimal, so
    /// 0x8B gives "(139)Unknown reason code.".
    /// </summary>
    public static string DescribeConnectReason(int returnCode)
    {
        switch (returnCode)
        {
            case 0x80:
                return "(0x80)The Server does not wish to reveal the reason for the failure, or none of the other Reason Codes apply.";
            case 0x81:
                return "(0x81)Data within the CONNECT packet could not be correctly parsed.";
            case 0x82:
                return "(0x82)Data in the CONNECT packet does not conform to this specification.";
            case 0x83:
                return "(0x83)The CONNECT is valid but is not accepted by this Server.";
            case 0x84:
                return "(0x84)The Server does not support the version of the MQTT protocol requested by the Client.";
            case 0x85:
                return "(0x85)The Client Identifier is a valid string but is not allowed by the Server.";
            case 0x86:
                return "(0x86)The Server does not accept the User Name or Password specified by the Client.";
            case 0x87:
                return "(0x87)The Client is not authorized to connect.";
            case 0x88:
                return "(0x88)The MQTT Server is not available.";
            case 0x89:
                return "(0x89)The Server is busy. Try again later.";
            case 0x8A:
                return "(0x8A)This Client has been banned by administrative action. Contact the server administrator.";
            case 0x8C:
                return "(0x8C)The authentication method is not supported or does not match the authentication method currently in use.";
            case 0x90:
                return "(0x90)The Will Topic Name is not malformed, but is not accepted by this Server.";
            case 0x95:
                return "(0x95)The CONNECT packet exceeded the maximum permissible size.";
            case 0x97:
                return "(0x97)An implementation or administrative imposed limit has been exceeded.";
            case 0x99:
                return "(0x99)The Will Payload does not match the specified Payload Format Indicator.";
            case 0x9A:
                return "(0x9A)The Server does not support retained messages, and Will Retain was set to 1.";
            case 0x9B:
                return "(0x9B)The Server does not support the QoS set in Will QoS.";
            case 0x9C:
                return "(0x9C)The Client should temporarily use another server.";
            case 0x9D:
                return "(0x9D)The Client should permanently use another server.";
            case 0x9F:
                return "(0x9F)The connection rate limit has been exceeded.";
        }

        return "(" + returnCode + ")Unknown reason code.";
    }

    // REASON CODES
    public static string DescribeDisconnectReason(int reasonCode)
    {
        // Unknown codes are printed in decimal, so 0xA3 gives "(163)Unknown disconnect reason
        // code.".
        switch (reasonCode)
        {
            case 0x80:
                return "(0x80)The Connection is closed but the sender either does not wish to reveal the reason, or none of the other Reason Codes apply.";
            case 0x81:
                return "(0x81)The received packet does not conform to this specification.";
            case 0x82:
                return "(0x82)An unexpected or out of order packet was received.";
            case 0x83:
                return "(0x83)The packet received is valid but cannot be processed by this implementation.";
            case 0x87:
                return "(0x87)The request is not authorized.";
            case 0x89:
                return "(0x89)The Server is busy and cannot continue processing requests from this Client.";
            case 0x8B:
                return "(0x8B)The Server is shutting down.";
            case 0x8D:
                return "(0x8D)The Connection is closed because no packet has been received for 1.5 times the Keepalive time.";
            case 0x8E:
                return "(0x8E)Another Connection using the same ClientID has connected causing this Connection to be closed.";
            case 0x8F:
                return "(0x8F)The Topic Filter is correctly formed, but is not accepted by this Sever.";
            case 0x90:
                return "(0x90)The Topic Name is correctly formed, but is not accepted by Server.";
            case 0x93:
                return "(0x93)The Server has received more than Receive Maximum publication for which it has not sent PUBACK or PUBCOMP.";
            case 0x94:
                return "(0x94)The Server has received a PUBLISH packet containing a Topic Alias which is greater than the Maximum Topic Alias it sent in the CONNECT or CONNACK packet.";
            case 0x95:
                return "(0x95)The packet size is greater than Maximum Packet Size for Server.";
            case 0x96:
                return "(0x96)The received data rate is too high.";
            case 0x97:
                return "(0x97)An implementation or administrative imposed limit has been exceeded.";
            case 0x98:
                return "(0x98)The Connection is closed due to an administrative action.";
            case 0x99:
                return "(0x99)The payload format does not match the one specified by the Payload Format Indicator.";
            case 0x9A:
                return "(0x9A)The Server has does not support retained messages.";
            case 0x9B:
                return "(0x9B)The Server has does not support retained messages.";
            case 0x9C:
                return "(0x9C)The Client should temporarily change its Server.";
            case 0x9D:
                return "(0x9D)The Server is moved and the Client should permanently change its server location.";
            case 0x9E:
                return "(0x9E)The Server does not support Shared Subscriptions.";
            case 0x9F:
                return "(0x9F)This connection is closed because the connection rate is too high.";
            case 0xA0:
                return "(0xA0)The maximum connection time authorized for this connection has been exceeded.";
            case 0xA1:
                return "(0xA1)The Server does not support Subscription Identifiers; the subscription is not accepted.";
            case 0xA2:
                return "(0xA2)The Server does not support Wildcard Subscriptions; the subscription is not accepted.";
        }

        return "(" + reasonCode + ")Unknown disconnect reason code.";
    }

    /// <summary>
    /// Reason texts for PUBACK, PUBREC, PUBREL and PUBCOMP. 0x10 is the one non-failure code that
    /// HandlePacket reports.
    /// </summary>
    public static string DescribePublishReason(int returnCode)
    {
        switch (returnCode)
        {
            case 0x10:
                return "(0x10)No matching subscribers.";
            case 0x80:
                return "(0x80)Unspecified error.";
            case 0x83:
                return "(0x83)Implementation specific error.";
            case 0x87:
                return "(0x87)Not authorized.";
            case 0x90:
                return "(0x90)Topic Name invalid.";
            case 0x91:
                return "(0x91)Packet Identifier in use.";
            case 0x92:
                return "(0x92)Packet Identifier not found.";
            case 0x97:
                return "(0x97)Quota exceeded.";
            case 0x99:
                return "(0x99)Payload format invalid.";
        }

        return "(" + returnCode + ")Unknown reason code.";
    }

    string SubscribeReasonTranslator(int returnCode)
    {
        // Covers SUBACK and UNSUBACK codes. HandlePacket calls it only for codes of 0x80 and
        // above.
        switch (returnCode)
        {
            case 0x00:
                return "(0x00)Granted QoS 0.";
            case 0x01:
                return "(0x01)Granted QoS 1.";
            case 0x02:
                return "(0x02)Granted QoS 2.";
            case 0x11:
                return "(0x11)(0x11)No subscription existed.";

            case 0x80:
                return "(0x80)Unspecified error.";
            case 0x83:
                return "(0x83)Implementation specific error.";
            case 0x87:
                return "(0x87)Not authorized.";
            case 0x8F:
                return "(0x8F)Topic Filter invalid.";
            case 0x91:
                return "(0x91)Packet Identifier in use.";
            case 0x97:
                return "(0x97)Quota exceeded.";
            case 0x9E:
                return "(0x9E)Shared Subscriptions not supported.";
            case 0xA1:
                return "(0xA1)Subscription Identifiers not supported.";
            case 0xA2:
                return "(0xA2)Wildcard Subscriptions not supported.";
        }

        return "(" + returnCode + ")Unknown reason code.";
    }

    /// <summary>
    /// A linear search that compares names with StringUtil.hm and returns the first matching index,
    /// or -1. The single-value options and setFC use it.
    /// </summary>
    int Find(PathSegments fc, string name)
    {
        for (var idx = 0; idx < fc.c(); idx++)
        {
            if (StringUtil.hm(fc.Y(idx), name))
                return idx;
        }
        return -1;
    }

    /// <summary>
    /// Updates the value of an existing name in place, and otherwise appends the name and value
    /// together, so both lists keep the same length. Example: setting TopicAlias to 5 on empty
    /// lists appends "TopicAlias" and "5".
    /// </summary>
    void setFC(PathSegments fc, PathSegments fci, string name, string value)
    {
        var idx = Find(fc, name);
        if (idx < 0)
        {
            fc.B(name);
            fci.B(value);
            return;
        }

        fci.u(idx, value);
    }

    /// <summary>
    /// The receive pump for the active transport, used by ProcessIncoming and RunReconnect.
    /// </summary>
    void PumpEvents(int timeout)
    {
        if (useWebSocket_)
        {
            forwarder_.Ts(timeout);
            return;
        }

        base.ProcessIncoming(timeout);
    }

    /// <summary>
    /// This helper and the ones below pass each call to forwarder_ when useWebSocket_ is set and to
    /// the base class otherwise, so the choice follows the last Host(string) call.
    /// </summary>
    bool SocketConnected()
    {
        if (!useWebSocket_)
            return base.IsConnected();

        return forwarder_.sQ();
    }

    bool SocketCanSend()
    {
        if (!useWebSocket_)
            return base.CanSend();

        return forwarder_.sO();
    }

    void ShutdownSocket(bool first, bool second)
    {
        if (useWebSocket_)
        {
            forwarder_.W(first, second);
            return;
        }

        base.W(first, second);
    }

    int BytesSent()
    {
        if (!useWebSocket_)
            return base.sd();

        return forwarder_.sd();
    }

    /// <summary>
    /// Pushes connection settings to the transport. For WebSocket, opening copies the host, the
    /// port (when CD() is positive) and other base values into forwarder_, and closing calls
    /// ReplayWithoutForwarding. Otherwise, opening passes the connection string to base.TO, and
    /// both directions end with base.Km(open).
    /// </summary>
    void SetConnProps(bool open)
    {
        if (useWebSocket_)
        {
            if (open)
            {
                forwarder_.RG(Host());
                forwarder_.Rh(sI());
                forwarder_.lg(ServerUrl());
                if (CD() > 0)
                {
                    forwarder_.lt(CD());
                }
                forwarder_.nE(CN());
                forwarder_.RA(sC());
                forwarder_.Pb(xI());
                forwarder_.TR(vC());
                forwarder_.Pf(Cw());
                forwarder_.Km(true);
                return;
            }

            forwarder_.ReplayWithoutForwarding();
            return;
        }

        if (open)
        {
            base.TO(ServerUrl());
        }

        base.Km(open);
    }

    void SocketSend(byte[] data)
    {
        if (useWebSocket_)
        {
            forwarder_.ng(data);
            return;
        }

        ng(data);
    }

    void RaiseError(System.Exception error)
    {
        if (useWebSocket_)
        {
            forwarder_.Ky(error);
            return;
        }

        base.Ky(error);
    }

    void ResetLastTapi()
    {
        if (useWebSocket_)
        {
            forwarder_.vp();
            return;
        }

        base.vp();
    }

    // -----------------------
    // LOGGING HELPER FUNCTIONS
    // -----------------------
    void LogPacket(MqttPacket packet, bool outgoing)
    {
        // Packet dumps need vh() to be at least 3, the LOG_TRACE level.
        if (vh() < 3) 
            return;
        ByteBuffer outputString = new ByteBuffer();
        var buffer = packet.ToBytes();
        // The type is the upper 4 bits of the first byte, so a first byte of 0x82 gives 8,
        // SUBSCRIBE.
        var packetType = (buffer[0] >> 4) & 0x0f;

        outputString.V("[MQTT] %s packet type (%d) %s.\r\n", 
            new object[] {outgoing? "Outgoing":"Incoming", packetType,
            MqttPacket.GetPacketTypeName(packetType)});

        outputString.Su(buffer);
        NotifyTrace(LOG_TRACE, outputString.P(), "Packet");

    }
    void LogInfo(string infoString)
    {
        Log(LOG_INFO, infoString, "Info");
    }

    void LogDebug(string debugString, string callee)
    {
        Log(LOG_DEBUG, debugString, callee);
    }

    void LogTrace(string traceString, string callee)
    {
        Log(LOG_TRACE, traceString, callee);
    }

    /// <summary>
    /// This function logs a string to the current log.
    /// </summary>
    /// <param name="thresholdLevel">One of the LOG_XXX constants indicating the type of string to be logged.</param>
    /// <param name="logString">The procedure-specific text string to be logged.</param>
    /// <param name="callee">The name of the calling procedure.</param>
    void Log(int thresholdLevel, string logString, string callee)
    {
        // Example: with vh() at 2, LogInfo (1) and LogDebug (2) pass and LogTrace (3) is dropped.
        if (thresholdLevel > vh())
            return;

        NotifyTrace(thresholdLevel, logString, callee);
    }

    /// <summary>
    /// Keeps the first argument as events_ only when it implements IMqttEvents, and passes both
    /// arguments to the base constructor. deferred_ and forwarder_ are created here because the
    /// notify methods and socket helpers call them, and B("UTF-8") and nq(1883) match what Reset
    /// sets.
    /// </summary>
    public MqttClient(object URLString, object rawMessage)
        : base(URLString, rawMessage)
    {
        // Construct the object based upon the arguments.

        if (URLString is IMqttEvents)
        {
            events_ = (IMqttEvents)URLString;
        }

        deferred_ = new DeferredOperation(this);
        forwarder_ = new MqttSessionForwarder(this);

        B("UTF-8");
        nq(1883);
    }

    /// <summary>
    /// Index i holds the name of the packet step whose constant has value i, so
    /// INCOMING_SEND_PUBREC (6) is at index 6. No constant has index 4 or 9.
    /// </summary>
    private static string[] packetStateNames = new string[]
    {
        "OUTGOING_WAIT_PUBACK",
        "OUTGOING_WAIT_PUBREC",
        "OUTGOING_SEND_PUBREL",
        "OUTGOING_WAIT_PUBCOMP",
        "OUTGOING_SEND_FINISH",
        "INCOMING_SEND_PUBACK",
        "INCOMING_SEND_PUBREC",
        "INCOMING_WAIT_PUBREL",
        "INCOMING_SEND_PUBCOMP",
        "INCOMING_RECV_FINISH"
    };
}


}
