/*
 * Implements two client-side pieces of mail transport: a SASL digest authenticator and an SMTP
 * session that connects, authenticates, builds message headers and sends a message.
 * DigestAuthenticator is used in two steps. ParseChallenge reads the server's first challenge into
 * fields and creates a client nonce. ComputeResponse then hashes those fields with the credentials
 * into a reply, and a second ParseChallenge call captures the server's rspauth. MailSession
 * funnels Connect, Disconnect, Send and the other commands through RunAction, which claims a
 * single actionState slot under syncRoot and clears it in its finally block. Commands go either to
 * the socket or, when queueStream is set, to that stream, and recipients of all three kinds share
 * one list tagged by port.
 */
namespace DataAccess
{
    /// <summary>
    /// Holds the state of one digest exchange: the realm, nonce, qop and algorithm from the
    /// challenge, the client nonce and its use counter. An instance is meant for a single
    /// challenge/response sequence, because step only moves forward.
    /// </summary>
    internal sealed class DigestAuthenticator : AuthenticatorBase
    {
        /// <summary>
        /// A single ':' byte, appended between the fields of the hashed strings in ComputeResponse.
        /// </summary>
        private static byte[] colon;
        /// <summary>
        /// Shared by every instance. Each use is a set-format, set-data, process, read-result
        /// sequence on the same object, so callers must hold its lock for the whole sequence.
        /// </summary>
        private static HexCodec codec;

        /// <summary>
        /// Creates the shared codec once per process with strict mode off, before any Encode or
        /// Decode call can run.
        /// </summary>
        static DigestAuthenticator()
        {
            colon = new byte[] { 58 };
            codec = null;
            codec = new HexCodec(null, new object());
            codec.SetStrict(false);
        }

        /// <summary>
        /// Converts challenge text to bytes in the given charset and returns the decoded result as
        /// text in the same charset. ParseChallenge uses it when an encoding mode is set.
        /// </summary>
        private static string DecodeText(int format, string text, string charset)
        {
            byte[] data = StringUtil2.EncodeString(text, charset);
            return DecodeToString(format, data, charset);
        }

        private static string DecodeToString(int format, byte[] data, string charset)
        {
            data = Decode(format, data);
            return StringUtil2.DecodeString(data, charset);
        }

        /// <summary>
        /// Process(1) runs the decoding direction and Process(2), in Encode, the encoding
        /// direction. The lock keeps another thread from changing the format or the data between
        /// SetFormat and GetDecodedData.
        /// </summary>
        private static byte[] Decode(int format, byte[] data)
        {
            lock (codec)
            {
                codec.SetFormat(format);
                codec.SetEncodedData(data);
                codec.Process(1);
                return codec.GetDecodedData();
            }
        }

        private static string EncodeToString(int format, byte[] data, string charset)
        {
            data = Encode(format, data);
            return StringUtil2.DecodeString(data, charset);
        }

        /// <summary>
        /// Encode also produces the hashes: Hash passes an algorithm code as the format, so hashing
        /// and text encoding share the same locked codec path.
        /// </summary>
        private static byte[] Encode(int format, byte[] data)
        {
            lock (codec)
            {
                codec.SetFormat(format);
                codec.SetDecodedData(data);
                codec.Process(2);
                return codec.GetEncodedData();
            }
        }

        /// <summary>
        /// ToHex and Hash are both plain calls to Encode with different format codes.
        /// ComputeResponse chains them as ToHex(Hash(...)) to get printable digests.
        /// </summary>
        private static byte[] ToHex(byte[] data)
        {
            return Encode(8, data);
        }

        private static byte[] Hash(int algorithm, byte[] data)
        {
            return Encode(algorithm, data);
        }

        public string GetRspAuth()
        {
            return rspAuth;
        }

        /// <summary>
        /// Setting a client nonce restarts the nonce count, so the first ComputeResponse after it
        /// sends a count of 1. A value starting with "*" is kept by ParseChallenge instead of being
        /// replaced, and ComputeResponse drops the star before use.
        /// </summary>
        public void SetSessionToken(string token)
        {
            cnonce = token;
            nonceCount = 1;
        }

        public void SetDigestUri(string uri)
        {
            digestUri = uri;
        }

        /// <summary>
        /// Each non-empty call advances step. Step 1 reads the server's initial challenge, step 2
        /// reads the server's rspauth after the response, and later calls only advance the counter.
        /// An empty challenge returns before step changes, so it does not use up a step.
        /// </summary>
        public void ParseChallenge(string challenge)
        {
            if (challenge.Length == 0)
            {
                return;
            }
            // With an encoding mode other than -1, the challenge arrives encoded and is decoded
            // with the current charset before parsing. At step 1 that is still the default
            // "utf-8", because the charset parameter is read only afterwards.
            if (base.encodingMode != -1)
            {
                challenge = DecodeText(base.encodingMode, challenge, charset);
            }
            ObjectList3 parameters = OptionPair.ParseParameterList(challenge, ',');
            if (step == 1)
            {
                charset = OptionPair.FindValue(parameters, "charset");
                qop = OptionPair.FindValue(parameters, "qop");
                algorithm = OptionPair.FindValue(parameters, "algorithm");
                // A missing algorithm parameter falls back to "MD5", which also makes the MD5 hash
                // code get chosen in ComputeResponse.
                if (algorithm.Length == 0)
                {
                    algorithm = "MD5";
                }
                realm = OptionPair.FindValue(parameters, "realm");
                nonce = OptionPair.FindValue(parameters, "nonce");
                opaque = OptionPair.FindValue(parameters, "opaque");
                // The server may offer several qop values. The first "auth" or "auth-int" in the
                // list wins, and anything else leaves qop empty. For example
                // "auth-conf,auth-int,auth" picks "auth-int".
                if (qop.Length > 0)
                {
                    string[] options = StringUtil2.Split(qop, ",", true);
                    qop = "";
                    for (int i = 0; i < options.Length; i++)
                    {
                        if (options[i].Equals("auth") || options[i].Equals("auth-int"))
                        {
                            qop = options[i];
                            break;
                        }
                    }
                }
                // When no usable qop was offered and the algorithm begins with md5 in any case
                // ("MD5" or "md5-sess"), "auth" is assumed. That means qop and a client nonce are
                // always present for MD5 challenges.
                if (qop.Length == 0 && algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", System.StringComparison.Ordinal))
                {
                    qop = "auth";
                }
                // Makes a fresh client nonce only when none was preset with a "*". The challenge
                // fields plus random bytes are hashed with the md5 code and encoded to text, so
                // each exchange gets an unpredictable nonce. SetSessionToken also resets the nonce
                // count to 1.
                if (qop.Length > 0 && !cnonce.StartsWith("*", System.StringComparison.Ordinal))
                {
                    ByteBuilder builder = new ByteBuilder();
                    builder.SetCharset(charset);
                    builder.Append(qop);
                    builder.Append(algorithm);
                    builder.Append(realm);
                    builder.Append(nonce);
                    builder.Append(opaque);
                    builder.AppendEncoded(ArrayUtil.RandomBytes());
                    SetSessionToken(EncodeToString(1, Hash(6, builder.ToArray()), charset));
                }
            }
            else if (step == 2)
            {
                rspAuth = OptionPair.FindValue(parameters, "rspauth");
            }
            step++;
        }

        /// <summary>
        /// Builds the digest reply in three hashes. A1 is user:realm:password, or for md5-sess
        /// H(that):nonce:cnonce[:authzid]. A2 is method:digest-uri, plus the entity hash for
        /// auth-int or auth-conf. The response is
        /// hex(H(hex(H(A1)):nonce:nc:cnonce:qop:hex(H(A2)))). The result is a comma-separated
        /// parameter string, encoded when an encoding mode is set.
        /// </summary>
        public override string ComputeResponse(string user, string password, string authorizationId)
        {
            string clientNonce = cnonce;
            if (clientNonce.StartsWith("*", System.StringComparison.Ordinal))
            {
                clientNonce = StringUtil2.Substring(clientNonce, 1);
            }
            // The nonce count is turned into 4 bytes and encoded with the same format as ToHex,
            // then incremented. Repeated calls therefore send 1, 2, 3 and so on until
            // SetSessionToken resets it.
            byte[] count = Encode(8, StringUtil2.IntToBytes(nonceCount++, 4));
            int hashAlgorithm = -1;
            // Only an algorithm beginning with "MD5" (case-insensitive, so "md5-sess" too) sets
            // the hash code. Any other algorithm leaves -1, which is passed to the codec as the
            // format.
            if (this.algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", System.StringComparison.Ordinal))
            {
                hashAlgorithm = 6;
            }
            ByteBuilder builder = new ByteBuilder();
            builder.SetCharset(charset);
            builder.Append(user);
            builder.Append(colon);
            builder.Append(realm);
            builder.Append(colon);
            builder.Append(password);
            // For md5-sess the raw hash bytes of user:realm:password replace the builder contents
            // before nonce and cnonce are appended. The authorization id is added only when
            // non-empty.
            if (StringUtil2.EqualsIgnoreCase(this.algorithm, "md5-sess"))
            {
                builder.SetBytes(Hash(hashAlgorithm, builder.ToArray()));
                builder.Append(colon);
                builder.Append(nonce);
                builder.Append(colon);
                builder.Append(clientNonce);
                if (authorizationId != null && authorizationId.Length > 0)
                {
                    builder.Append(colon);
                    builder.Append(authorizationId);
                }
            }
            byte[] a1 = builder.ToArray();
            // Reset reuses the builder, starting A2 with the method, "AUTHENTICATE" unless
            // changed.
            builder.Reset(method);
            builder.Append(colon);
            builder.Append(digestUri);
            if (StringUtil2.EqualsIgnoreCase(qop, "auth-int") || StringUtil2.EqualsIgnoreCase(qop, "auth-conf"))
            {
                builder.Append(colon);
                builder.Append(this.entityHash);
            }
            byte[] a2 = builder.ToArray();
            // The builder now starts with the printable digest of A1. The colon-separated fields
            // that follow must stay in this order, because the server hashes the same sequence to
            // check the reply.
            builder.SetBytes(ToHex(Hash(hashAlgorithm, a1)));
            builder.Append(colon);
            builder.Append(nonce);
            builder.Append(colon);
            builder.Append(count);
            builder.Append(colon);
            builder.Append(clientNonce);
            builder.Append(colon);
            builder.Append(qop);
            builder.Append(colon);
            builder.Append(ToHex(Hash(hashAlgorithm, a2)));
            byte[] response = ToHex(Hash(hashAlgorithm, builder.ToArray()));
            // The outgoing parameters are built as text. qop and digest-uri appear only when
            // non-empty, while nc and response are appended as the encoded bytes computed above.
            builder.Reset("username=\"" + user + "\"");
            builder.Append(",realm=\"" + realm + "\"");
            builder.Append(",nonce=\"" + nonce + "\"");
            builder.Append(",cnonce=\"" + clientNonce + "\"");
            builder.Append(",nc=").Append(count);
            if (qop.Length > 0)
            {
                builder.Append(",qop=" + qop);
            }
            if (digestUri.Length > 0)
            {
                builder.Append(",digest-uri=\"" + digestUri + "\"");
            }
            builder.Append(",response=").Append(response);
            builder.Append(",charset=" + charset);
            // With an encoding mode set, the whole parameter string is encoded in one piece before
            // it is returned as text.
            if (base.encodingMode != -1)
            {
                builder.SetBytes(Encode(base.encodingMode, builder.ToArray()));
            }
            return builder.GetString();
        }

        /// <summary>
        /// Fields that hold the exchange state. step counts ParseChallenge calls, method opens A2,
        /// and entityHash is the fixed value appended to A2 for auth-int.
        /// </summary>
        private int step = 1;
        private string method = "AUTHENTICATE";
        private string digestUri = "";
        private string realm = "";
        private string nonce = "";
        private string opaque = "";
        private string algorithm = "MD5";
        private string qop = "";
        private string cnonce = "";
        private string charset = "utf-8";
        private int nonceCount = 1;
        private string entityHash = "00000000000000000000000000000000";
        private string rspAuth = "";
    }

    internal partial class MailSession : StreamConnection
    {
        /// <summary>
        /// Zero means idle. RunAction stores the running action code here under syncRoot and puts
        /// it back to zero when the action ends, and WriteCommandAndAwaitReply checks for code 5 to
        /// forward reply lines.
        /// </summary>
        private int actionState;
        private bool stopOnBccErrors;
        private DataStream queueStream;
        private bool keepQueue;
        /// <summary>
        /// When set together with a queue stream, WriteCommandAndAwaitReply returns without writing
        /// anything.
        /// </summary>
        private bool skipQueueWrite;
        private int priority;
        private int importance;
        private int sensitivity;
        private IMailEventSink eventSink;
        private bool allowEmptyTo;
        private bool addBccHeader;
        /// <summary>
        /// Fold width for generated headers. FormatHeader uses it only when foldHeaders is true,
        /// and Expand and Verify always fold with it.
        /// </summary>
        private int maxHeaderLength = 72;
        private bool useEhlo = true;
        private bool stopOnToErrors = true;
        private bool stopOnCcErrors = true;
        private string fromAddress = "";
        private string replyTo = "";
        private string subject = "";
        private string otherHeaders = "";
        private string messageText = "";
        private string helloName = "";
        private string customCommand = "";
        private string user = "";
        private string password = "";
        private string returnPath = "";
        /// <summary>
        /// Null means the body is still held as text in messageText and will be decoded by
        /// GetMessageBytes on first use.
        /// </summary>
        private byte[] messageBytes = EmptyBytes.Value;
        private string returnReceiptTo = "";
        private string dispositionNotificationTo = "";
        /// <summary>
        /// "*" tells BuildMessageHeaders to produce the value itself. Any other text is sent as
        /// given, and an empty string suppresses the header.
        /// </summary>
        private string date = "*";
        private string generatedDate = "";
        private string messageId = "*";
        private string generatedMessageId = "";
        /// <summary>
        /// To, Cc and Bcc addresses live together here. Each NamedAddress's port is 0, 1 or 2 to
        /// mark its kind, as the Set*Addresses methods show.
        /// </summary>
        private ObjectList3 recipients = new ObjectList3();
        private ObjectList3 parsedHeaders = new ObjectList3();
        private string messageHeaders = "";
        private bool foldHeaders = true;
        private bool sendRset = true;
        private string authorizationIdentity = "";
        private string messageIdAlgorithm = "SHA1";
        /// <summary>
        /// Holds the last data chunk passed to OnChunkReceived, exposed through the "TransferText"
        /// property.
        /// </summary>
        protected internal byte[] transferBytes = EmptyBytes.Value;

        /// <summary>
        /// A receivedObject that implements IMailEventSink becomes the target for all status, trace
        /// and progress callbacks. Otherwise those callbacks are silently dropped.
        /// </summary>
        public MailSession(object receivedObject, object syncObject) : base(receivedObject, syncObject)
        {
            if (receivedObject is IMailEventSink)
            {
                eventSink = (IMailEventSink)receivedObject;
            }
            Initialize();
        }

        public override void Reset()
        {
            Initialize();
        }

        /// <summary>
        /// Puts every setting back to its default, including credentials, hello name and
        /// recipients. It also sets SMTP port 25 and a 4096 buffer. Exceptions from those two calls
        /// are ignored so that construction cannot fail on them.
        /// </summary>
        private void Initialize()
        {
            this.actionState = 0;
            maxHeaderLength = 72;
            this.useEhlo = true;
            stopOnToErrors = true;
            stopOnCcErrors = true;
            this.stopOnBccErrors = false;
            fromAddress = "";
            replyTo = "";
            subject = "";
            otherHeaders = "";
            messageText = "";
            helloName = "";
            customCommand = "";
            user = "";
            password = "";
            returnPath = "";
            queueStream = null;
            keepQueue = false;
            messageBytes = EmptyBytes.Value;
            returnReceiptTo = "";
            dispositionNotificationTo = "";
            priority = 0;
            importance = 0;
            sensitivity = 0;
            date = "*";
            generatedDate = "";
            messageId = "*";
            generatedMessageId = "";
            allowEmptyTo = false;
            this.recipients = new ObjectList3();
            parsedHeaders = new ObjectList3();
            messageHeaders = "";
            foldHeaders = true;
            sendRset = true;
            addBccHeader = false;
            this.authorizationIdentity = "";
            messageIdAlgorithm = "SHA1";
            this.SetTerminator(EmptyBytes.Terminator);
            try
            {
                SetBufferSize(4096);
                this.SetRemotePort(25);
            }
            catch (EdiException)
            {
            }
            ClearMessage();
            base.mode = 25;
        }

        /// <summary>
        /// expectedLength also selects the authentication mechanism in ConnectAndLogin. The value
        /// 6, the GSSAPI branch there, additionally sets fixedLength before storing.
        /// </summary>
        public override void SetExpectedLength(int length)
        {
            if (length == 6)
            {
                fixedLength = true;
            }
            base.SetExpectedLength(length);
        }

        /// <summary>
        /// Dispatches settings by name. A get returns the value as a string, and a set returns "".
        /// MessageHeadersString and TransferText answer only gets, so a set request for either
        /// falls through to base.HandleProperty, as does any unknown name.
        /// </summary>
        protected internal override string HandleProperty(SettingRequest request)
        {
            if (request.Is("KeepQueue"))
            {
                if (request.IsGet())
                {
                    return keepQueue.ToString() ?? "";
                }
                keepQueue = request.GetBool();
            }
            else if (request.Is("MaxHeaderLength"))
            {
                if (request.IsGet())
                {
                    return string.Concat(GetMaxHeaderLength());
                }
                this.SetMaxHeaderLength(request.GetInt());
            }
            else if (request.Is("AllowEmptyTo"))
            {
                if (request.IsGet())
                {
                    return GetAllowEmptyTo().ToString() ?? "";
                }
                this.SetAllowEmptyTo(request.GetBool());
            }
            else if (request.Is("Hello"))
            {
                if (request.IsGet())
                {
                    return GetHelloName() ?? "";
                }
                SetHelloName(request.GetString());
            }
            else if (request.Is("StopOnBccErrors"))
            {
                if (request.IsGet())
                {
                    return this.stopOnBccErrors.ToString() ?? "";
                }
                this.stopOnBccErrors = request.GetBool();
            }
            else if (request.Is("StopOnToErrors"))
            {
                if (request.IsGet())
                {
                    return stopOnToErrors.ToString() ?? "";
                }
                stopOnToErrors = request.GetBool();
            }
            else if (request.Is("StopOnCcErrors"))
            {
                if (request.IsGet())
                {
                    return stopOnCcErrors.ToString() ?? "";
                }
                stopOnCcErrors = request.GetBool();
            }
            else if (request.Is("OtherHeaders"))
            {
                if (request.IsGet())
                {
                    return GetOtherHeaders();
                }
                SetOtherHeaders(request.GetRaw());
            }
            else if (request.Is("ReturnPath"))
            {
                if (request.IsGet())
                {
                    return GetReturnPath();
                }
                this.SetReturnPath(request.GetRaw());
            }
            else if (request.Is("FoldHeaders"))
            {
                if (request.IsGet())
                {
                    return foldHeaders.ToString() ?? "";
                }
                foldHeaders = request.GetBool();
            }
            else if (request.Is("AuthorizationIdentity"))
            {
                if (request.IsGet())
                {
                    return this.authorizationIdentity ?? "";
                }
                this.authorizationIdentity = request.GetString();
            }
            else if (request.Is("MessageIdAlgorithm"))
            {
                if (request.IsGet())
                {
                    return messageIdAlgorithm;
                }
                messageIdAlgorithm = request.GetString();
            }
            else if (request.Is("SendRSET"))
            {
                if (request.IsGet())
                {
                    return sendRset.ToString() ?? "";
                }
                sendRset = request.GetBool();
            }
            else
            {
                if (request.Is("MessageHeadersString") && request.IsGet())
                {
                    return GetMessageHeaders();
                }
                if (request.Is("TransferText") && request.IsGet())
                {
                    return StringUtil2.FromBytes(transferBytes);
                }
                if (request.Is("AddBCcHeader"))
                {
                    if (request.IsGet())
                    {
                        return addBccHeader.ToString() ?? "";
                    }
                    addBccHeader = request.GetBool();
                }
                else
                {
                    return base.HandleProperty(request);
                }
            }
            return "";
        }

        public override void Connect()
        {
            this.RunAction(1);
        }

        public override void Disconnect()
        {
            this.RunAction(2);
        }

        public virtual void Send()
        {
            this.RunAction(3);
        }

        /// <summary>
        /// Sends a line without the reply loop of WriteCommandAndAwaitReply, reporting the outgoing
        /// line and the current pendingLine. It is used to end a failed XOAUTH2 exchange without
        /// parsing the reply.
        /// </summary>
        private void SendRawLine(string line)
        {
            OnStatus(0, line);
            SendCommandLine(line, "\r\n");
            OnStatus(1, pendingLine);
        }

        internal void SendText(string line)
        {
            WriteCommandAndAwaitReply(line, null);
        }

        /// <summary>
        /// With a queue stream, the command plus CRLF is written there and no reply is read, and an
        /// IO failure becomes error 304. Otherwise the line is sent and reply lines are read until
        /// a final one arrives. A null line skips the outgoing status report, which ConnectAndLogin
        /// uses before the first hello.
        /// </summary>
        internal void WriteCommandAndAwaitReply(string line, DataStream queue)
        {
            if (line != null)
            {
                OnStatus(0, line);
            }
            if (queue != null)
            {
                if (skipQueueWrite)
                {
                    return;
                }
                try
                {
                    queue.Write(StringUtil2.ToBytes(line + "\r\n"));
                }
                catch (System.IO.IOException ex)
                {
                    throw new EdiException(304, ex.Message);
                }
            }
            else
            {
                SendCommandLine(line, "\r\n");
                bool failed = false;
                while (true)
                {
                    OnStatus(1, pendingLine);
                    int length = pendingLine.Length;
                    if (length > 0)
                    {
                        // The first character of the reply decides. '1' keeps reading. '2'
                        // finishes unless the fourth character is '-', as in "250-SIZE" before
                        // "250 OK". '3' finishes as an intermediate success, such as after DATA or
                        // AUTH. Anything else, or an empty line, is error 161.
                        switch (pendingLine[0])
                        {
                            case '1':
                                break;
                            case '2':
                                if (length > 3)
                                {
                                    // During an EXPN (action 5), each positive reply line minus
                                    // its code and separator goes to HandleResponseLine, so every
                                    // expanded address reaches the event sink.
                                    if (actionState == 5)
                                    {
                                        HandleResponseLine(StringUtil2.Substring(pendingLine, 4));
                                    }
                                    if (pendingLine[3] == '-')
                                    {
                                        break;
                                    }
                                }
                                return;
                            case '3':
                                return;
                            default:
                                failed = true;
                                break;
                        }
                    }
                    else
                    {
                        failed = true;
                    }
                    if (failed)
                    {
                        throw new EdiException(161, "SMTP protocol error. " + pendingLine + ".");
                    }
                    this.WaitForResponse();
                }
            }
        }

        /// <summary>
        /// Tries EHLO first and falls back to HELO on any exception, which includes the error
        /// thrown for a non-2xx reply. With useEhlo off, only HELO is sent.
        /// </summary>
        private void SendHello(string name)
        {
            if (this.useEhlo)
            {
                try
                {
                    this.SendText("EHLO " + name);
                }
                catch (System.Exception)
                {
                    this.SendText("HELO " + name);
                }
            }
            else
            {
                this.SendText("HELO " + name);
            }
        }

        private string ExtractAddress(string address)
        {
            int start = address.IndexOf('<') + 1;
            int end = address.IndexOf('>');
            if (end == -1)
            {
                end = address.Length;
            }
            if (end - start > 256)
            {
                end = start + 256;
            }
            return StringUtil2.SubstringRange(address, start, end);
        }

        private ObjectList3 ParseHeaders(string text)
        {
            ObjectList3 headers = new ObjectList3();
            HeaderParser2.ParseHeaders(headers, text);
            return headers;
        }

        public string GetMessageHeaders()
        {
            BuildMessageHeaders(false);
            return messageHeaders;
        }

        /// <summary>
        /// With folding off the width is int.MaxValue, so nothing wraps. Address lists use the
        /// address-aware folder, and other headers fold the joined name and value.
        /// </summary>
        private string FormatHeader(string name, string value, bool isAddressList)
        {
            int width = foldHeaders ? maxHeaderLength : int.MaxValue;
            if (isAddressList)
            {
                return TextEncoder.FoldAddressHeader(name, value, width);
            }
            return TextEncoder.FoldHeader(name + value, width);
        }

        /// <summary>
        /// Maps the algorithm setting to a hash code: 6 for "md5", 15 for "sha256", and 7 for
        /// anything else including the default "SHA1". The generated id is combined with the From
        /// address and wrapped in angle brackets.
        /// </summary>
        private string CreateMessageId()
        {
            int algorithm = 7;
            if (StringUtil2.EqualsIgnoreCase("md5", this.messageIdAlgorithm))
            {
                algorithm = 6;
            }
            else if (StringUtil2.EqualsIgnoreCase("sha256", messageIdAlgorithm))
            {
                algorithm = 15;
            }
            return "<" + MessageIdGenerator.Format(MessageIdGenerator.Generate(this, algorithm), fromAddress) + ">";
        }

        /// <summary>
        /// Rebuilds messageHeaders and parsedHeaders. generate=true, used by PerformSend, creates a
        /// new Date and Message-Id for "*" values. generate=false, used by GetMessageHeaders,
        /// reuses the last generated ones, or leaves them out if none exist yet.
        /// </summary>
        public void BuildMessageHeaders(bool generate)
        {
            // OtherHeaders starting with CRLF counts as a complete header block. The rest of it is
            // used as-is, and no To, From, Date or other generated header is added.
            if (GetOtherHeaders().StartsWith("\r\n", System.StringComparison.Ordinal))
            {
                messageHeaders = StringUtil2.Substring(GetOtherHeaders(), 2);
                parsedHeaders = ParseHeaders(messageHeaders);
                return;
            }
            TextBuffer2 headers = new TextBuffer2();
            string to = GetToAddresses();
            if (to.Length > 0)
            {
                headers.Append(this.FormatHeader("To: ", to, true) + "\r\n");
            }
            if (fromAddress.Length > 0)
            {
                headers.Append(this.FormatHeader("From: ", fromAddress, true) + "\r\n");
            }
            if (TextEncoder.GetCharset().Length > 0)
            {
                // Content-Type is added only if OtherHeaders has none at the start of a line. For
                // "X-A: 1\r\nContent-Type: x" the index is 8 and the preceding CRLF ends at 8, so
                // nothing is added. A "content-type:" found mid-line still gets the header added.
                int index = GetOtherHeaders().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
                if (index == -1 || index > 0 && GetOtherHeaders().LastIndexOf("\r\n", index, System.StringComparison.Ordinal) + 2 != index)
                {
                    headers.Append(this.FormatHeader("Content-Type: ", "text/plain; charset=" + TextEncoder.GetCharset(), false) + "\r\n");
                }
            }
            if (subject.Length > 0)
            {
                headers.Append(this.FormatHeader("Subject: ", subject, true) + "\r\n");
            }
            if (replyTo.Length > 0)
            {
                headers.Append(this.FormatHeader("Reply-To: ", replyTo, true) + "\r\n");
            }
            string dateValue = "";
            if (date.Equals("*"))
            {
                if (generate)
                {
                    this.generatedDate = DateFormatter.FormatCurrentDate();
                }
                if (this.generatedDate.Length > 0)
                {
                    dateValue = this.generatedDate;
                }
            }
            else
            {
                dateValue = date;
            }
            if (dateValue.Length > 0)
            {
                headers.Append(this.FormatHeader("Date: ", dateValue, false) + "\r\n");
            }
            string idValue = "";
            if (messageId.Equals("*"))
            {
                if (generate)
                {
                    generatedMessageId = CreateMessageId();
                }
                if (generatedMessageId.Length > 0)
                {
                    idValue = generatedMessageId;
                }
            }
            else
            {
                idValue = messageId;
            }
            if (idValue.Length > 0)
            {
                headers.Append(this.FormatHeader("Message-Id: ", idValue, false) + "\r\n");
            }
            string cc = GetCcAddresses();
            if (cc.Length > 0)
            {
                headers.Append(this.FormatHeader("Cc: ", cc, true) + "\r\n");
            }
            // Bcc addresses appear in the headers only when addBccHeader is on. They are still
            // given RCPT commands in SendMail either way.
            if (addBccHeader)
            {
                string bcc = GetBccAddresses();
                if (bcc.Length > 0)
                {
                    headers.Append(this.FormatHeader("Bcc: ", bcc, true) + "\r\n");
                }
            }
            if (returnReceiptTo.Length > 0)
            {
                headers.Append("Return-Receipt-To: " + returnReceiptTo + "\r\n");
            }
            if (dispositionNotificationTo.Length > 0)
            {
                headers.Append("Disposition-Notification-To: " + dispositionNotificationTo + "\r\n");
            }
            // Priority, importance and sensitivity each map 1 to 3 onto a fixed header value. 0,
            // the reset value, and any other number add no header.
            switch (priority)
            {
                case 1:
                    headers.Append("Priority: Normal\r\n");
                    break;
                case 2:
                    headers.Append("Priority: Urgent\r\n");
                    break;
                case 3:
                    headers.Append("Priority: Non-Urgent\r\n");
                    break;
            }
            switch (importance)
            {
                case 1:
                    headers.Append("Importance: High\r\n");
                    break;
                case 2:
                    headers.Append("Importance: Normal\r\n");
                    break;
                case 3:
                    headers.Append("Importance: Low\r\n");
                    break;
            }
            switch (sensitivity)
            {
                case 1:
                    headers.Append("Sensitivity: Personal\r\n");
                    break;
                case 2:
                    headers.Append("Sensitivity: Private\r\n");
                    break;
                case 3:
                    headers.Append("Sensitivity: Company-Confidential\r\n");
                    break;
            }
            // OtherHeaders goes last and unfolded, so its lines follow the generated ones in the
            // message.
            if (GetOtherHeaders().Length > 0)
            {
                headers.Append(GetOtherHeaders());
            }
            this.messageHeaders = headers.GetText();
            parsedHeaders = ParseHeaders(this.messageHeaders);
        }

        /// <summary>
        /// Runs one SMTP transaction with the given verb. It requires a sender and at least one To
        /// recipient unless allowEmptyTo is set. Then it sends the reverse path, one RCPT per
        /// non-empty address, DATA, the headers, a blank line, the body and the terminating ".".
        /// </summary>
        private void SendMail(string verb)
        {
            if (fromAddress.Length == 0)
            {
                throw new EdiException(164, "Please specify a sender (From).");
            }
            bool hasTo = false;
            byte[] body;
            long sourceLength, total;
            bool useStream;
            for (int i = 0; i < this.recipients.Count; i++)
            {
                if (GetRecipient(i).GetPort() == 0)
                {
                    hasTo = true;
                    break;
                }
            }
            if (!hasTo && !allowEmptyTo)
            {
                throw new EdiException(165, "Please specify a recepient (To).");
            }
            // RSET clears any earlier transaction on a reused connection. It is skipped when
            // queuing, because WriteCommandAndAwaitReply would not be used and SendText always
            // goes to the socket.
            if (queueStream == null && sendRset)
            {
                this.SendText("RSET");
            }
            WriteCommandAndAwaitReply(verb + " FROM:<" + ExtractAddress(returnPath.Length > 0 ? returnPath : fromAddress) + ">", queueStream);
            for (int i = 0; i < this.recipients.Count; i++)
            {
                NamedAddress recipient = GetRecipient(i);
                if (recipient.GetAddress().Length != 0)
                {
                    try
                    {
                        string note = recipient.GetNote().Length > 0 ? " " + recipient.GetNote() : "";
                        WriteCommandAndAwaitReply("RCPT TO:<" + recipient.GetAddress() + ">" + note, queueStream);
                    }
                    catch (EdiException ex)
                    {
                        // A refused recipient is stored as an error and the loop continues only
                        // when the stop flag for its kind (To, Cc or Bcc) is off. By default only
                        // Bcc failures are tolerated, and all others end the send.
                        if ((recipient.GetPort() == 0 && !stopOnToErrors) || (recipient.GetPort() == 1 && !stopOnCcErrors) || (recipient.GetPort() == 2 && !this.stopOnBccErrors))
                        {
                            this.StoreError(ex);
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
            }
            WriteCommandAndAwaitReply("DATA", queueStream);
            SendStringTo(GetMessageHeaders() + "\r\n", queueStream);
            body = GetMessageBytes();
            sourceLength = GetSourceLength();
            total = sourceLength + body.Length;
            // The body has up to three parts in order: messageBytes, the file at sourcePath when
            // it has a length, and sourceStream when there is no file length and the stream is
            // readable. Progress is reported only when there is something to send.
            useStream = sourceLength == 0L && sourceStream != null && sourceStream.BaseStream != null && sourceStream.BaseStream.CanRead;
            if (total != 0L | useStream)
            {
                progressTrackers[0].total = total;
                bytesSent = 0L;
                OnStarted(0);
                ByteBuilder bodyBuilder = new ByteBuilder().SetBytes(body);
                // The body bytes go through TextDecoder.Transform before sending. The file and
                // stream parts are passed to the transfer methods directly.
                SendBytesTo(TextDecoder.Transform(bodyBuilder).ToArray(), 2, queueStream);
                if (sourceLength != 0L)
                {
                    TransferFrom(base.sourcePath, 2, 1, false, queueStream);
                }
                if (useStream)
                {
                    try
                    {
                        TransferStream(sourceStream, 2, 1, false, queueStream);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                OnFinished(0);
            }
            SendStringTo("\r\n", queueStream);
            WriteCommandAndAwaitReply(".", queueStream);
        }

        /// <summary>
        /// Headers are built with generate=true here, so each send stamps a new Date and Message-Id
        /// when those are "*". Actions 3, 7, 8 and 9 choose MAIL, SAML, SOML and SEND, and any
        /// other code sends nothing.
        /// </summary>
        private void PerformSend(int action)
        {
            BuildMessageHeaders(true);
            switch (action)
            {
                default:
                    return;
                case 8:
                    SendMail("SOML");
                    return;
                case 7:
                    SendMail("SAML");
                    return;
                case 9:
                    SendMail("SEND");
                    return;
                case 3:
                    SendMail("MAIL");
                    return;
            }
        }

        private void Expand()
        {
            this.SendText(TextEncoder.FoldAddressHeader("EXPN ", GetToAddresses(), maxHeaderLength));
        }

        /// <summary>
        /// After VRFY the recipient list is replaced by one To entry whose note holds the server's
        /// reply line. That discards any addresses set earlier.
        /// </summary>
        private void Verify()
        {
            this.SendText(TextEncoder.FoldAddressHeader("VRFY ", GetToAddresses(), maxHeaderLength));
            this.recipients.Clear();
            this.recipients.Add(new NamedAddress("", pendingLine, "", 0));
        }

        /// <summary>
        /// Clears only message content: addresses, subject, headers, body text, source path, and
        /// generated date and id. Connection settings, credentials, messageBytes and flags stay as
        /// they are.
        /// </summary>
        protected internal virtual void ClearMessage()
        {
            fromAddress = replyTo = subject = otherHeaders = messageText = base.sourcePath = dispositionNotificationTo = returnReceiptTo = returnPath = generatedDate = generatedMessageId = "";
            date = messageId = "*";
            sensitivity = importance = priority = 0;
            recipients.Clear();
        }

        internal override void SetConnectionModeState()
        {
            connectionState = 3;
        }

        /// <summary>
        /// Does nothing if already connected. Otherwise it opens the connection, sets up TLS as
        /// chosen, greets the server and authenticates with the mechanism picked by expectedLength.
        /// Any EdiException on the way forces a disconnect before it is rethrown.
        /// </summary>
        private void ConnectAndLogin()
        {
            if (!this.IsConnected())
            {
                string hello = helloName;
                if (helloName.Length == 0)
                {
                    hello = DictionaryUtil.GetLocalHostName();
                }
                OnStatus(2, "Connecting to mail server.");
                FinishTransfer();
                bool helloSent = false;
                try
                {
                    int sslStartMode = GetSslStartMode();
                    // An SSL mode of 0 on ports 25 or 587 turns into mode 2, so those ports use
                    // STARTTLS instead of TLS from the first byte.
                    if (sslStartMode == 0 && (this.GetRemotePort() == 25 || this.GetRemotePort() == 587))
                    {
                        sslStartMode = 2;
                    }
                    switch (sslStartMode)
                    {
                        case 0:
                            StartSsl();
                            break;
                        // STARTTLS path: read the greeting, say hello, request TLS and start it.
                        // The second SendHello after the switch runs again, because the protocol
                        // requires a new hello over the encrypted channel.
                        case 2:
                            this.SendText(null);
                            helloSent = true;
                            this.SendHello(hello);
                            this.SendText("STARTTLS");
                            StartSsl();
                            break;
                        case 1:
                            StartSsl();
                            break;
                        case 3:
                            break;
                    }
                    if (!helloSent)
                    {
                        this.SendText(null);
                    }
                    this.SendHello(hello);
                    // A separate codec is used here, with format 1 and line wrapping off, so each
                    // LOGIN credential is sent as a single line.
                    HexCodec codec = new HexCodec(null, syncRoot);
                    codec.SetFormat(1);
                    codec.SetWrapLines(false);
                    string challenge, reply;
                    XOAuth2Auth xoauth;
                    PlainAuth plain;
                    switch (expectedLength)
                    {
                        case 0:
                            // LOGIN is tried only when both user and password are non-empty.
                            // Otherwise the session continues without authenticating.
                            if (user.Length > 0 && password.Length > 0)
                            {
                                this.SendText("AUTH LOGIN");
                                codec.SetDecodedData(StringUtil2.ToBytes(user));
                                codec.Process(2);
                                this.SendText(StringUtil2.FromBytes(codec.GetEncodedData()));
                                codec.SetDecodedData(StringUtil2.ToBytes(password));
                                codec.Process(2);
                                this.SendText(StringUtil2.FromBytes(codec.GetEncodedData()));
                            }
                            break;
                        case 1:
                            this.SendText("AUTH CRAM-MD5");
                            // The challenge is whatever follows the first space of the server's
                            // reply. For "334 abc=" that is "abc=".
                            challenge = StringUtil2.Substring(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal) + 1);
                            reply = StringUtil2.FromBytes(this.ComputeCramMd5Response(StringUtil2.ToBytes(challenge), user, password));
                            this.SendText(reply);
                            break;
                        case 2:
                            this.SendText("AUTH NTLM " + BuildSaslToken("NTLM", user, password, GetRemoteHost(), ""));
                            this.SendText(BuildSaslToken("NTLM", user, password, GetRemoteHost(), StringUtil2.Substring(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal))));
                            break;
                        case 6:
                            // With no service principal set, "SMTP/" plus the remote host is used
                            // for Kerberos.
                            string principal = GetServicePrincipal();
                            if (principal == null || principal.Length == 0)
                            {
                                principal = "SMTP/" + GetRemoteHost();
                            }
                            this.SendText("AUTH GSSAPI " + BuildSaslToken("Kerberos", user, password, principal, ""));
                            this.SendText(this.AnswerGssapiChallenge(StringUtil2.Substring(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal) + 1), user));
                            break;
                        case 7:
                            xoauth = new XOAuth2Auth();
                            xoauth.SetEncodingMode(1);
                            this.SendText("AUTH XOAUTH2 " + xoauth.ComputeResponse(user, password, this.authorizationIdentity));
                            // A 334 reply to XOAUTH2 carries a base64 error description. An empty
                            // line ends the exchange before error 161 is raised with the decoded
                            // text.
                            if (pendingLine.StartsWith("334 ", System.StringComparison.Ordinal))
                            {
                                string error = StringUtil2.Substring(pendingLine, 4);
                                error = error.Trim();
                                error = StringUtil2.FromBytes(StringUtil2.FromBase64(error));
                                SendRawLine("\r\n");
                                throw new EdiException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
                            }
                            break;
                        case 4:
                            plain = new PlainAuth();
                            plain.SetEncodingMode(1);
                            this.SendText("AUTH PLAIN " + plain.ComputeResponse(user, password, this.authorizationIdentity));
                            break;
                    }
                }
                catch (EdiException ex)
                {
                    ForceDisconnect();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends QUIT and closes, ignoring failures in either step, so the method can run after an
        /// error. It does nothing when no connection is open.
        /// </summary>
        private void ForceDisconnect()
        {
            if (this.IsConnected())
            {
                try
                {
                    OnStatus(2, "Forcing disconnection from SMTP server.");
                    this.SendText("QUIT");
                }
                catch (System.Exception)
                {
                }
                try
                {
                    CloseConnection(false);
                }
                catch (System.Exception)
                {
                }
            }
        }

        internal override void EnsureIdle()
        {
            base.EnsureIdle();
        }

        public virtual bool TryReadLine()
        {
            return this.actionState == 0;
        }

        /// <summary>
        /// Action 0 interrupts at once without taking the lock. Any other action claims actionState
        /// under syncRoot and fails with 166 if another action is running. The lock is released
        /// during the network work and taken again at the end to rethrow the stored error and
        /// return to idle.
        /// </summary>
        protected internal void RunAction(int action)
        {
            if (action == 0)
            {
                Interrupt();
                return;
            }
            bool wasConnected;
            object lockObject = syncRoot;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                if (this.actionState != 0)
                {
                    throw new EdiException(166, "Busy performing current action.");
                }
                EnsureIdle();
                this.actionState = action;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            // Records whether a connection existed, or was explicitly asked for, before the
            // action. An action that connected on its own, such as Send on a closed session, is
            // disconnected again in the finally block.
            wasConnected = this.IsConnected() || action == 1;
            try
            {
                switch (action)
                {
                    default:
                        return;
                    case 3:
                    case 7:
                    case 8:
                    case 9:
                        // With a queue stream, the commands are written to the stream, so no
                        // connection or login is made before sending.
                        if (queueStream == null)
                        {
                            ConnectAndLogin();
                        }
                        PerformSend(action);
                        return;
                    case 1:
                        ConnectAndLogin();
                        return;
                    case 2:
                        ForceDisconnect();
                        return;
                    case 4:
                        ClearMessage();
                        return;
                    case 5:
                        ConnectAndLogin();
                        Expand();
                        return;
                    case 6:
                        ConnectAndLogin();
                        this.Verify();
                        return;
                    case 10:
                        ConnectAndLogin();
                        if (customCommand.Length > 0)
                        {
                            this.SendText(customCommand);
                        }
                        return;
                }
            }
            finally
            {
                // The pending error is read before the cleanup disconnect. If one exists, it is
                // thrown after actionState returns to 0, and code 201 also closes the connection
                // first. CompleteAction runs only when nothing is thrown.
                EdiException error = base.pendingError;
                if (!wasConnected)
                {
                    ForceDisconnect();
                }
                lockObject = syncRoot;
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                    try
                    {
                        if (error != null)
                        {
                            if (error.GetCode() == 201)
                            {
                                CloseConnection(false);
                            }
                            throw error;
                        }
                    }
                    finally
                    {
                        this.actionState = 0;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
                this.CompleteAction();
            }
        }

        public virtual int GetActionState()
        {
            return this.actionState;
        }

        public NamedAddress GetRecipient(int index)
        {
            EnsureRecipientAt(index);
            return (NamedAddress)this.recipients[index];
        }

        /// <summary>
        /// Rejects indices outside the list with error 202 and fills an empty slot with a blank
        /// NamedAddress. That way GetRecipient never returns null for a valid index.
        /// </summary>
        internal void EnsureRecipientAt(int index)
        {
            if (index < 0 || index >= this.recipients.Count)
            {
                throw new EdiException(202, "Invalid MessageRecipientIndex");
            }
            if (this.recipients[index] == null)
            {
                this.recipients.SetAt(new NamedAddress(), index);
            }
        }

        public void ExtractHeaders(string message)
        {
            try
            {
                ImportMessage(message);
            }
            catch (EdiException ex)
            {
                throw ex;
            }
        }

        public void SetFromAddress(string value)
        {
            fromAddress = value != null ? value : "";
        }

        /// <summary>
        /// Each address setter replaces only the entries of its own kind (0 To, 1 Cc, 2 Bcc) in the
        /// shared list, and null is treated as empty. The matching getters join the entries of that
        /// kind back into one string.
        /// </summary>
        public void SetToAddresses(string value)
        {
            HeaderParser.ReplaceEntries(this.recipients, value != null ? value : "", 0);
        }

        public string GetToAddresses()
        {
            return HeaderParser.JoinValues(this.recipients, 0);
        }

        public void SetCcAddresses(string value)
        {
            HeaderParser.ReplaceEntries(this.recipients, value != null ? value : "", 1);
        }

        public string GetCcAddresses()
        {
            return HeaderParser.JoinValues(this.recipients, 1);
        }

        public void SetBccAddresses(string value)
        {
            HeaderParser.ReplaceEntries(this.recipients, value != null ? value : "", 2);
        }

        public string GetBccAddresses()
        {
            return HeaderParser.JoinValues(this.recipients, 2);
        }

        public string GetReturnPath()
        {
            return returnPath;
        }

        public void SetReturnPath(string value)
        {
            returnPath = StringUtil2.NullToEmpty(value);
        }

        public void SetReplyToAddress(string value)
        {
            replyTo = value != null ? value : "";
        }

        public void SetSubject(string value)
        {
            subject = value != null ? value : "";
        }

        public virtual string GetOtherHeaders()
        {
            return otherHeaders;
        }

        public void SetOtherHeaders(string value)
        {
            this.SetOtherHeadersRaw(value);
        }

        protected internal string GetOtherHeadersRaw()
        {
            return otherHeaders;
        }

        /// <summary>
        /// The value goes through StreamConnection.ExtractHeaders before it is stored.
        /// GetOtherHeaders therefore returns the processed text rather than the exact input.
        /// </summary>
        protected internal void SetOtherHeadersRaw(string value)
        {
            otherHeaders = StreamConnection.ExtractHeaders(value);
        }

        /// <summary>
        /// Decodes messageText lazily after SetMessageBase64 and caches the result. If decoding
        /// fails, the body becomes empty rather than an error.
        /// </summary>
        public byte[] GetMessageBytes()
        {
            if (messageBytes == null)
            {
                try
                {
                    messageBytes = TextEncoder.DecodeBase64(messageText);
                }
                catch (EdiException)
                {
                    messageBytes = EmptyBytes.Value;
                }
            }
            return messageBytes;
        }

        /// <summary>
        /// Once bytes exist, the text is decoded with the encoder's charset, and the raw byte
        /// conversion is the fallback. The stored messageText is returned only while the bytes have
        /// not yet been decoded.
        /// </summary>
        public virtual string GetMessageText()
        {
            string text;
            if (messageBytes != null)
            {
                try
                {
                    text = StringUtil2.DecodeString(messageBytes, TextEncoder.GetCharset());
                }
                catch (EdiException)
                {
                    text = StringUtil2.FromBytes(messageBytes);
                }
            }
            else
            {
                return messageText;
            }
            return text;
        }

        public virtual void SetMessageBase64(string value)
        {
            messageText = value != null ? value : "";
            messageBytes = null;
        }

        public string GetHelloName()
        {
            return helloName;
        }

        public void SetHelloName(string value)
        {
            helloName = value != null ? value : "";
        }

        public bool GetAllowEmptyTo()
        {
            return allowEmptyTo;
        }

        public void SetAllowEmptyTo(bool value)
        {
            allowEmptyTo = value;
        }

        public int GetMaxHeaderLength()
        {
            return maxHeaderLength;
        }

        /// <summary>
        /// Negative widths are stored as 0, and zero is stored unchanged.
        /// </summary>
        public void SetMaxHeaderLength(int value)
        {
            maxHeaderLength = value > 0 ? value : 0;
        }

        public void SetPriority(int value)
        {
            priority = value;
        }

        public void SetSensitivity(int value)
        {
            sensitivity = value;
        }

        public void SetReturnReceiptTo(string value)
        {
            returnReceiptTo = StringUtil2.NullToEmpty(value);
        }

        public void SetImportance(int value)
        {
            importance = value;
        }

        public void SetDispositionNotificationTo(string value)
        {
            dispositionNotificationTo = StringUtil2.NullToEmpty(value);
        }

        public override void OnTraceMessage(string text, int level, string source, string extra)
        {
            if (eventSink != null)
            {
                eventSink.Trace(text, level, source);
            }
        }

        /// <summary>
        /// Code 0 reports success as a status line. Any other code stores error 162, which
        /// RunAction rethrows when the action ends.
        /// </summary>
        public override void OnConnectResult(int code, string description)
        {
            if (code == 0)
            {
                OnStatus(2, "Connected.");
                return;
            }
            StoreError(new EdiException(162, "Error communicating with server."));
        }

        public override void OnDisconnectResult(int code, string description)
        {
            if (code == 0)
            {
                OnStatus(2, "Disconnected.");
                return;
            }
            StoreError(new EdiException(162, "Error communicating with server."));
        }

        public override void OnStarted(int direction)
        {
            if (eventSink != null)
            {
                eventSink.Started(direction);
            }
        }

        /// <summary>
        /// Keeps the chunk for the "TransferText" property and reports progress as a percentage of
        /// the total set in SendMail for that direction.
        /// </summary>
        public override void OnChunkReceived(int direction, long count, byte[] data)
        {
            transferBytes = data;
            if (eventSink != null)
            {
                eventSink.ChunkReceived(direction, count, progressTrackers[direction].GetPercent(count), data);
            }
        }

        public override void OnFinished(int direction)
        {
            if (eventSink != null)
            {
                eventSink.Finished(direction);
            }
        }

        public override void OnStatusMessage(int code, string message)
        {
            if (eventSink != null)
            {
                eventSink.StatusMessage(code, message);
            }
        }

        public override void OnStatus(int direction, string message)
        {
            if (eventSink != null)
            {
                eventSink.Status(direction, message);
            }
        }

        public virtual void HandleResponseLine(string line)
        {
            if (eventSink != null)
            {
                eventSink.ResponseLine(line);
            }
        }

        protected internal static byte[] code220Bytes = StringUtil2.AsciiBytes("220");
        protected internal static byte[] code250Bytes = StringUtil2.AsciiBytes("250");
        protected internal static byte[] emptyBytes = StringUtil2.AsciiBytes("");
    }
}
