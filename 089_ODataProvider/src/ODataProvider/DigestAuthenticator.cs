/*
 * Implements a digest-style challenge/response authenticator and an SMTP client session that
 * connects, logs in, assembles headers and submits messages. DigestAuthenticator gets server
 * challenges through ParseChallenge, which stores realm, nonce, qop and related values and makes a
 * client nonce. GenerateResponse then combines those values with the caller's U and q values into
 * a username=…,response=… string, and a second ParseChallenge call captures the server's rspauth
 * value. SmtpSession routes every public action through PerformAction, which claims a busy state
 * under a lock, runs OpenSession, PerformSend, Expand or Verify, and resets the state to idle in a
 * finally block. Commands go through SendWithReply, which either reads and checks reply codes or,
 * when an output sink is given, writes the command bytes to that sink and reads no reply.
 */
using System;

namespace ODataProvider
{
    /// <summary>
    /// Keeps the per-exchange values taken from the server challenge, so one instance serves one
    /// authentication exchange. ParseChallenge must run before GenerateResponse, because the
    /// response is built from the realm, nonce, qop and client nonce stored by the first challenge.
    /// </summary>
    internal sealed class DigestAuthenticator : Authenticator
    {
        /// <summary>
        /// Counts ParseChallenge calls that carried data. A value of 1 means the next challenge is
        /// the initial one, and 2 means it is the follow-up that carries rspauth. Later calls only
        /// increment the counter.
        /// </summary>
        private int authentications = 1;
        /// <summary>
        /// First field of the second digest input (a2Data) in GenerateResponse.
        /// </summary>
        private string method = "AUTHENTICATE";
        private string digestUri = "";
        private string realm = "";
        private string nonce = "";
        private string opaque = "";
        private string algorithm = "MD5";
        private string qop = "";
        /// <summary>
        /// The client nonce. A value beginning with "*" is kept as set: ParseChallenge will not
        /// replace it, and GenerateResponse sends it with the star removed.
        /// </summary>
        private string checksumString = "";
        private string charset = "utf-8";
        /// <summary>
        /// Value placed in the nc= field. It starts at 1, is post-incremented by each
        /// GenerateResponse, and is reset to 1 whenever ResetClientNonce stores a new client nonce.
        /// </summary>
        private int rspIdCount = 1;
        private string a1PassWdStr = "00000000000000000000000000000000";
        /// <summary>
        /// Holds the rspauth value from the second challenge. It stays empty until that challenge
        /// arrives.
        /// </summary>
        private string rspString = "";

        /// <summary>
        /// Separator byte written between each field of the digest inputs in GenerateResponse.
        /// </summary>
        private static byte[] chk = { 58 };

        /// <summary>
        /// One writer shared by every instance. Each Decode and Encode call runs its whole call
        /// sequence on it inside a lock on this object, so two callers cannot interleave their mode
        /// and data on the shared state.
        /// </summary>
        private static TemplateWriter b64;

        static DigestAuthenticator()
        {
            DigestAuthenticator.b64 = null;
            DigestAuthenticator.b64 = new TemplateWriter(null, new object());
            DigestAuthenticator.b64.Qk(false);
        }

        /// <summary>
        /// Turns the string into bytes with charset c via Sj, runs the byte-level Decode for mode
        /// i, and turns the result back into a string with the same charset via Sd.
        /// </summary>
        private static string Decode(int i, string v, string c)
        {
            byte[] b = StringHelper.Sj(v, c);
            return DigestAuthenticator.Decode(i, b, c);
        }

        private static string Decode(int i, byte[] v, string c)
        {
            v = DigestAuthenticator.Decode(i, v);
            return StringHelper.Sd(v, c);
        }

        /// <summary>
        /// Sets the mode, supplies the input and runs the step, then reads the result, all while
        /// holding the lock. Releasing the lock between these calls would let another thread change
        /// the mode before P() reads the output.
        /// </summary>
        private static byte[] Decode(int i, byte[] v)
        {
            lock (DigestAuthenticator.b64)
            {
                DigestAuthenticator.b64.u(i);
                DigestAuthenticator.b64.E(v);
                DigestAuthenticator.b64.Qx(1);
                return DigestAuthenticator.b64.P();
            }
        }

        private static string Encode(int i, byte[] v, string c)
        {
            v = DigestAuthenticator.Encode(i, v);
            return StringHelper.Sd(v, c);
        }

        /// <summary>
        /// Same locked sequence as Decode, but the input goes in through l, the step is run with
        /// Qx(2), and the output is read with A().
        /// </summary>
        private static byte[] Encode(int i, byte[] v)
        {
            lock (DigestAuthenticator.b64)
            {
                DigestAuthenticator.b64.u(i);
                DigestAuthenticator.b64.l(v);
                DigestAuthenticator.b64.Qx(2);
                return DigestAuthenticator.b64.A();
            }
        }

        /// <summary>
        /// Runs Encode with mode 8. GenerateResponse applies it to every digest and to the nc value
        /// before they go into the response.
        /// </summary>
        private static byte[] ToHex(byte[] v)
        {
            return DigestAuthenticator.Encode(8, v);
        }

        /// <summary>
        /// Follows exactly the same path as Encode. Callers pass the index chosen in
        /// GenerateResponse (6 for MD5-family algorithms, otherwise -1) or 6 when making the client
        /// nonce.
        /// </summary>
        private static byte[] Digest(int i, byte[] v)
        {
            return DigestAuthenticator.Encode(i, v);
        }

        /// <summary>
        /// Returns an empty string until a second non-empty challenge has been parsed.
        /// </summary>
        public string GetServerAuthResponse()
        {
            return this.rspString;
        }

        /// <summary>
        /// Restarts the nc counter at 1 whenever the client nonce changes, so a new nonce never
        /// continues an old count.
        /// </summary>
        public void ResetClientNonce(string value)
        {
            this.checksumString = value;
            this.rspIdCount = 1;
        }

        public void SetDigestUri(string value)
        {
            this.digestUri = value;
        }

        /// <summary>
        /// Only the first and second non-empty calls change stored values. The first fills charset,
        /// qop, algorithm, realm, nonce and opaque, and may create a client nonce. The second
        /// stores rspauth.
        /// </summary>
        public void ParseChallenge(string value)
        {
            // An empty challenge returns before the counter increments, so it does not use up the
            // first or second slot.
            if (value.Length == 0)
                return;

            // When H is not -1, the raw challenge first goes through Decode with H as the mode and
            // the current charset.
            if (this.H != -1)
                value = Decode(this.H, value, this.charset);

            // Parameters are split at commas and looked up by name with d below.
            ObjectList2 pairs = HeaderParameter.N(value, ',');

            if (this.authentications == 1)
            {
                this.charset = HeaderParameter.d(pairs, "charset");

                this.qop = HeaderParameter.d(pairs, "qop");
                this.algorithm = HeaderParameter.d(pairs, "algorithm");
                // A challenge without an algorithm value is treated as MD5, which also lets the
                // qop fallback below apply.
                if (this.algorithm.Length == 0)
                    this.algorithm = "MD5";

                this.realm = HeaderParameter.d(pairs, "realm");
                this.nonce = HeaderParameter.d(pairs, "nonce");
                this.opaque = HeaderParameter.d(pairs, "opaque");

                // The first listed value equal to auth or auth-int wins, and any other value is
                // dropped. For example, a list holding auth-conf, auth-int, auth in that order
                // leaves qop = "auth-int". If no entry matches, qop becomes empty.
                if (this.qop.Length > 0)
                {
                    string[] l = StringHelper.MF(this.qop, ",", true);
                    this.qop = "";
                    for (int j = 0; j < l.Length; j++)
                    {
                        if (l[j].Equals("auth") || l[j].Equals("auth-int"))
                        {
                            this.qop = l[j];
                            break;
                        }
                    }
                }
                // When no usable qop was offered and the algorithm name starts with md5 in any
                // letter case, qop falls back to auth.
                if (this.qop.Length == 0 && this.algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", System.StringComparison.Ordinal) == true)
                    this.qop = "auth";

                // A client nonce is made only when a qop is in effect and none was preset with a
                // leading "*". Its input is the challenge fields plus the value of Clock2.Now2(),
                // which is the only part not copied from the challenge.
                if (this.qop.Length > 0 && !(this.checksumString.StartsWith("*", System.StringComparison.Ordinal)))
                {
                    ByteBuffer a1 = new ByteBuffer();
                    a1.t(this.charset);
                    a1.X(this.qop);
                    a1.X(this.algorithm);
                    a1.X(this.realm);
                    a1.X(this.nonce);
                    a1.X(this.opaque);
                    a1.g(Clock2.Now2());

                    // The nonce input is digested with index 6, encoded with mode 1 in the
                    // challenge charset, and stored through ResetClientNonce, so nc restarts at 1.
                    this.ResetClientNonce(Encode(1, DigestAuthenticator.Digest(6, a1.K()), this.charset));
                }
            }
            else if (this.authentications == 2)
            {
                // The follow-up challenge only supplies rspauth. Realm, nonce and the client nonce
                // from the first challenge stay unchanged.
                this.rspString = HeaderParameter.d(pairs, "rspauth");
            }

            this.authentications++;
        }

        /// <summary>
        /// Builds the digest from three inputs: a1Data (U, realm, q, extended for md5-sess), a2Data
        /// (method and digestUri, plus a1PassWdStr for auth-int/auth-conf), and a final input that
        /// joins the hashed a1Data, nonce, nc, client nonce, qop and hashed a2Data. rURI is used
        /// only in the md5-sess branch. The result is then written as name=value pairs.
        /// </summary>
        public override string GenerateResponse(string U, string q, string rURI)
        {
            // A preset client nonce keeps its "*" in the field and loses it only here, so that
            // ParseChallenge keeps recognising it as preset.
            string myChecksumString = this.checksumString;
            if (myChecksumString.StartsWith("*", System.StringComparison.Ordinal))
                myChecksumString = StringHelper.Sy(myChecksumString, 1);

            // Uses the current counter and then advances it. The first response after
            // ResetClientNonce carries count 1 and the next carries 2.
            byte[] rspId = DigestAuthenticator.Encode(8, StringHelper.Se(this.rspIdCount++, 4));

            // Any algorithm name not starting with MD5 leaves the index at -1, and that -1 is then
            // passed to every Digest call.
            int mdIndex = -1;
            if (this.algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", System.StringComparison.Ordinal))
                mdIndex = 6;

            // The charset comes first, then U, separator, realm, separator and q.
            ByteBuffer sb1 = new ByteBuffer();
            sb1.t(this.charset);
            sb1.X(U);
            sb1.H(DigestAuthenticator.chk);
            sb1.X(this.realm);
            sb1.H(DigestAuthenticator.chk);
            sb1.X(q);

            // For md5-sess, the digest of the user/realm/q bytes gathered so far is followed by
            // nonce, client nonce and, when present, rURI. Plain MD5 skips this block.
            if (StringHelper.SQ(this.algorithm, "md5-sess") == true)
            {
                sb1.E(DigestAuthenticator.Digest(mdIndex, sb1.K()));
                sb1.H(DigestAuthenticator.chk);
                sb1.X(this.nonce);
                sb1.H(DigestAuthenticator.chk);
                sb1.X(myChecksumString);

                if (rURI != null && rURI.Length > 0)
                {
                    sb1.H(DigestAuthenticator.chk);
                    sb1.X(rURI);
                }
            }

            // a1Data is captured here, before sb1 is reused for the a2 input.
            byte[] a1Data = sb1.K();

            sb1.C(this.method);
            sb1.H(DigestAuthenticator.chk);
            sb1.X(this.digestUri);

            // The extra field is added only for auth-int or auth-conf. With auth or an empty qop,
            // a2Data ends at digestUri.
            if (StringHelper.SQ(this.qop, "auth-int") == true ||
                StringHelper.SQ(this.qop, "auth-conf") == true)
            {
                sb1.H(DigestAuthenticator.chk);
                sb1.X(this.a1PassWdStr);
            }

            byte[] a2Data = sb1.K();

            // The final input is built in this order: the hashed a1Data, then nonce, nc, client
            // nonce, qop and the hashed a2Data, each separated by chk.
            sb1.E(DigestAuthenticator.ToHex(DigestAuthenticator.Digest(mdIndex, a1Data)));
            sb1.H(DigestAuthenticator.chk);
            sb1.X(this.nonce);
            sb1.H(DigestAuthenticator.chk);
            sb1.H(rspId);
            sb1.H(DigestAuthenticator.chk);
            sb1.X(myChecksumString);
            sb1.H(DigestAuthenticator.chk);
            sb1.X(this.qop);
            sb1.H(DigestAuthenticator.chk);
            sb1.H(DigestAuthenticator.ToHex(DigestAuthenticator.Digest(mdIndex, a2Data)));

            // Only this digest value appears in the output, as response=. The intermediate digests
            // stay internal.
            byte[] respBytes = DigestAuthenticator.ToHex(DigestAuthenticator.Digest(mdIndex, sb1.K()));
            // The output names username, realm, nonce, cnonce and nc. The qop and digest-uri
            // fields are added only when non-empty, and charset always closes the string.
            sb1.C("username=\"" + U + "\"");
            sb1.X(",realm=\"" + this.realm + "\"");
            sb1.X(",nonce=\"" + this.nonce + "\"");
            sb1.X(",cnonce=\"" + myChecksumString + "\"");
            sb1.X(",nc=");
            sb1.H(rspId);

            if (this.qop.Length > 0)
                sb1.X(",qop=" + this.qop);
            if (this.digestUri.Length > 0)
                sb1.X(",digest-uri=\"" + this.digestUri + "\"");

            sb1.X(",response=");
            sb1.H(respBytes);
            sb1.X(",charset=" + this.charset);

            // When H is not -1, the whole response goes through Encode with mode H. This mirrors
            // how ParseChallenge decoded the incoming challenge with the same mode.
            if (this.H != -1)
                sb1.E(Encode(this.H, sb1.K()));

            return sb1.A();
        }
    }
    /// <summary>
    /// Holds one SMTP client state: message fields, recipients, login data and the current action.
    /// PerformAction lets only one action run at a time, and ResetFields restores every default.
    /// </summary>
    internal class SmtpSession : MailConnectionBase
    {
        /// <summary>
        /// The action code currently running (1 connect, 2 disconnect, 3/7/8/9 send, 4 clear, 5
        /// expand, 6 verify, 10 key command) and 0 when idle. In state 5, positive multi-line
        /// replies are forwarded line by line through OnLineReceived.
        /// </summary>
        private int m_State;
        private bool m_StopOnBCcErrors;
        /// <summary>
        /// When set, commands are written to this sink without reading replies. SendMail also skips
        /// RSET, and a send action skips OpenSession.
        /// </summary>
        private ByteSink c_OutStream;
        private bool m_KeepQueueWhenDisconnected;
        private bool m_Abort;
        private int m_Priority;
        private int m_Importance;
        private int m_Sensitivity;
        /// <summary>
        /// Receives every forwarded event. It is set only when the constructor's first argument is
        /// an SmtpListener, and otherwise events are dropped.
        /// </summary>
        private SmtpListener m_Delegate;
        private bool m_AllowEmptyTo;
        private bool m_AddBCcHeader;
        /// <summary>
        /// Line-length limit used when folding headers and formatting EXPN/VRFY commands. It is
        /// ignored for headers while m_FoldHeaders is false.
        /// </summary>
        private int maxHeaderLength = 72;
        private bool m_EHello = true;
        private bool m_StopOnToErrors = true;
        private bool m_StopOnCcErrors = true;
        private string m_From = "";
        private string m_ReplyTo = "";
        private string m_Subject = "";
        private string m_OtherHeaders = "";
        private string m_MessageText = "";
        private string m_SubmitHost = "";
        private string m_KeyString = "";
        private string m_User = "";
        private string m_Password = "";
        private string m_ReturnPath = "";
        private byte[] m_Message = Buffers.Empty2;
        private string m_ReturnReceiptTo = "";
        private string m_DisNotificationTo = "";
        /// <summary>
        /// "*" means the Date header is generated. Any other value is written as the Date header
        /// verbatim.
        /// </summary>
        private string customDate = "*";
        private string m_MessageDate = "";
        /// <summary>
        /// "*" means the Message-Id is generated by CreateMessageId. Any other value is used
        /// verbatim.
        /// </summary>
        private string customMessageId = "*";
        private string m_MessageId = "";
        /// <summary>
        /// Holds To, Cc and Bcc entries together, told apart by rank 0, 1 and 2. These are the
        /// values the three address setters pass to RecipientList.
        /// </summary>
        private ObjectList2 m_Recipients = new ObjectList2();
        private ObjectList2 m_MessageParts = new ObjectList2();
        /// <summary>
        /// Header block from the last BuildHeaders call. m_MessageParts holds the same text after
        /// parsing.
        /// </summary>
        private string m_MessageString = "";
        private bool m_FoldHeaders = true;
        private bool m_SendRSET = true;
        private string m_AuthorizationIdentity = "";
        private string m_MessageIdAlgorithm = "SHA1";
        /// <summary>
        /// Last data block reported through OnReceivedData, read back by the TransferText property.
        /// </summary>
        protected internal byte[] TransferBytes = Buffers.Empty2;
        /// <summary>
        /// The base class receives both arguments unchanged. Only a listener-typed first argument
        /// becomes the event delegate.
        /// </summary>
        public SmtpSession(object z, object aa) : base(z, aa)
        {
            if (z is SmtpListener)
            {
                this.m_Delegate = (SmtpListener) z;
            }
            this.ResetFields();
        }


        public override void ResetSession()
        {
            this.ResetFields();
        }

        /// <summary>
        /// Restores every field to its declared default, so ResetSession returns the object to its
        /// constructed state. The message-related fields are then cleared again by ClearMessage.
        /// </summary>
        private void ResetFields()
        {
            this.m_State = 0;
            this.maxHeaderLength = 72;
            this.m_EHello = true;
            this.m_StopOnToErrors = true;
            this.m_StopOnCcErrors = true;
            this.m_StopOnBCcErrors = false;
            this.m_From = "";
            this.m_ReplyTo = "";
            this.m_Subject = "";
            this.m_OtherHeaders = "";
            this.m_MessageText = "";
            this.m_SubmitHost = "";
            this.m_KeyString = "";
            this.m_User = "";
            this.m_Password = "";
            this.m_ReturnPath = "";
            this.c_OutStream = null;
            this.m_KeepQueueWhenDisconnected = false;
            this.m_Message = Buffers.Empty2;
            this.m_ReturnReceiptTo = "";
            this.m_DisNotificationTo = "";
            this.m_Priority = 0;
            this.m_Importance = 0;
            this.m_Sensitivity = 0;
            this.customDate = "*";
            this.m_MessageDate = "";
            this.customMessageId = "*";
            this.m_MessageId = "";
            this.m_AllowEmptyTo = false;
            this.m_Recipients = new ObjectList2();
            this.m_MessageParts = new ObjectList2();
            this.m_MessageString = "";
            this.m_FoldHeaders = true;
            this.m_SendRSET = true;
            this.m_AddBCcHeader = false;
            this.m_AuthorizationIdentity = "";
            this.m_MessageIdAlgorithm = "SHA1";
            this.Ws(Buffers.h);
            // A ProtocolException from qa or Wi is ignored, so a reset always goes on to
            // ClearMessage and the cep assignment.
            try
            {
                this.qa(4096);
                this.Wi(25);
            }
            catch (ProtocolException)
            {
            }
            this.ClearMessage();
            this.cep = 25;
        }

        /// <summary>
        /// Stage 6 also sets cez before the base class handles the stage change.
        /// </summary>
        public override void OnStageChanged(int z)
        {
            if (z == 6)
            {
                this.cez = true;
            }
            base.OnStageChanged(z);
        }

        /// <summary>
        /// Each named property is read when pM() is true, in which case its value is returned as a
        /// string. Otherwise the argument's value is stored and the method returns an empty string.
        /// </summary>
        protected internal override string ReadOrWriteProperty(ArgumentReader z)
        {
            if (z.pa("KeepQueue"))
            {
                if (z.pM())
                {
                    return this.m_KeepQueueWhenDisconnected.ToString() ?? "";
                }
                this.m_KeepQueueWhenDisconnected = z.pe();
            }
            else if (z.pa("MaxHeaderLength"))
            {
                if (z.pM())
                {
                    return this.GetMaxHeaderLength().ToString() ?? "";
                }
                this.SetMaxHeaderLength(z.ph());
            }
            else if (z.pa("AllowEmptyTo"))
            {
                if (z.pM())
                {
                    return this.GetAllowEmptyTo().ToString() ?? "";
                }
                this.SetAllowEmptyTo(z.pe());
            }
            else if (z.pa("Hello"))
            {
                if (z.pM())
                {
                    return this.GetHelloName() ?? "";
                }
                this.SetHelloName(z.pq());
            }
            else if (z.pa("StopOnBccErrors"))
            {
                if (z.pM())
                {
                    return this.m_StopOnBCcErrors.ToString() ?? "";
                }
                this.m_StopOnBCcErrors = z.pe();
            }
            else if (z.pa("StopOnToErrors"))
            {
                if (z.pM())
                {
                    return this.m_StopOnToErrors.ToString() ?? "";
                }
                this.m_StopOnToErrors = z.pe();
            }
            else if (z.pa("StopOnCcErrors"))
            {
                if (z.pM())
                {
                    return this.m_StopOnCcErrors.ToString() ?? "";
                }
                this.m_StopOnCcErrors = z.pe();
            }
            else if (z.pa("OtherHeaders"))
            {
                if (z.pM())
                {
                    return this.GetOtherHeaders();
                }
                this.SetOtherHeaders(z.pc());
            }
            else if (z.pa("ReturnPath"))
            {
                if (z.pM())
                {
                    return this.GetReturnPath();
                }
                this.SetReturnPath(z.pc());
            }
            else if (z.pa("FoldHeaders"))
            {
                if (z.pM())
                {
                    return this.m_FoldHeaders.ToString() ?? "";
                }
                this.m_FoldHeaders = z.pe();
            }
            else if (z.pa("AuthorizationIdentity"))
            {
                if (z.pM())
                {
                    return this.m_AuthorizationIdentity ?? "";
                }
                this.m_AuthorizationIdentity = z.pq();
            }
            else if (z.pa("MessageIdAlgorithm"))
            {
                if (z.pM())
                {
                    return this.m_MessageIdAlgorithm;
                }
                this.m_MessageIdAlgorithm = z.pq();
            }
            else if (z.pa("SendRSET"))
            {
                if (z.pM())
                {
                    return this.m_SendRSET.ToString() ?? "";
                }
                this.m_SendRSET = z.pe();
            }
            else if (z.pa("MessageHeadersString") && z.pM())
            {
                return this.GetMessageHeaders();
            }
            else if (z.pa("TransferText") && z.pM())
            {
                // The text form of the last transfer data block is returned.
                return StringHelper.Wj(this.TransferBytes);
            }
            else if (z.pa("AddBCcHeader"))
            {
                if (z.pM())
                {
                    return this.m_AddBCcHeader.ToString() ?? "";
                }
                this.m_AddBCcHeader = z.pe();
            }
            else
            {
                // Names not listed above are handled by the base class.
                return base.ReadOrWriteProperty(z);
            }
            return "";
        }

        /// <summary>
        /// Connect, Disconnect and SendMessage only pass their action code to PerformAction, so
        /// they share its busy check and cleanup.
        /// </summary>
        public override void Connect()
        {
            this.PerformAction(1);
        }

        public override void Disconnect()
        {
            this.PerformAction(2);
        }

        public virtual void SendMessage()
        {
            this.PerformAction(3);
        }

        /// <summary>
        /// Unlike SendCommand, this does not inspect the reply code. It only reports the outgoing
        /// text and then the value of J.
        /// </summary>
        private void SendLine(string z)
        {
            this.OnStatusMessage(0, z);
            this.N(z, "\r\n");
            this.OnStatusMessage(1, base.J);
        }

        internal void SendCommand(string z)
        {
            this.SendWithReply(z, (ByteSink) null);
        }

        /// <summary>
        /// With a sink, the command plus CRLF is written there and no reply is read. Without one,
        /// the command is sent and replies are read until a final success or continuation code
        /// appears. A null command sends no status message.
        /// </summary>
        internal void SendWithReply(string z, ByteSink aa)
        {
            if (z != null)
            {
                this.OnStatusMessage(0, z);
            }

            if (aa != null)
            {
                // An abort request drops the command silently in sink mode, so no bytes are
                // written.
                if (this.m_Abort)
                {
                    return;
                }
                try
                {
                    aa.qb(StringHelper.WM(z + "\r\n"));
                }
                catch (System.IO.IOException @as)
                {
                    throw new ProtocolException(304, @as.Message);
                }
            }
            else
            {
                this.N(z, "\r\n");
                bool ba = false;
                while (true)
                {
                    this.OnStatusMessage(1, base.J);
                    int bb = base.J.Length;
                    if (bb > 0)
                    {
                        char code = base.J[0];
                        // A code beginning with 2 ends the exchange when the reply is at most
                        // three characters long, or when its fourth character is not a dash.
                        if (code == '2')
                        {
                            if (bb <= 3)
                            {
                                return;
                            }
                            // During an expand (state 5), each positive line's text from index 4
                            // onward goes to OnLineReceived. For "250-first" and then "250 last",
                            // both "first" and "last" are forwarded, and only "250 last" ends the
                            // loop.
                            if (this.m_State == 5)
                            {
                                this.OnLineReceived(StringHelper.Sy(base.J, 4));
                            }
                            if (base.J[3] != '-')
                            {
                                return;
                            }
                        }
                        else if (code == '3')
                        {
                            // A code beginning with 3 counts as a continuation prompt and returns
                            // so the caller can send the next line.
                            return;
                        }
                        else if (code != '1')
                        {
                            // Any first digit other than 1, 2 or 3 is an error. Code-1 lines are
                            // read past without failing.
                            ba = true;
                        }
                    }
                    else
                    {
                        // An empty value of J also counts as a protocol error.
                        ba = true;
                    }
                    if (ba)
                    {
                        throw new ProtocolException(161, "SMTP protocol error. " + base.J + ".");
                    }
                    // Reached only for code-1 lines and dash-continued code-2 lines, before the
                    // next value is examined.
                    this.Le();
                }
            }
        }

        /// <summary>
        /// If EHLO fails with any exception, HELO with the same name is tried once. A HELO failure
        /// propagates.
        /// </summary>
        private void SendHello(string z)
        {
            if (this.m_EHello)
            {
                try
                {
                    this.SendCommand("EHLO " + z);
                }
                catch (System.Exception)
                {
                    this.SendCommand("HELO " + z);
                }
            }
            else
            {
                this.SendCommand("HELO " + z);
            }
        }

        private string ExtractAddress(string z)
        {
            int aa = z.IndexOf('<') + 1;
            int @as = z.IndexOf('>');
            if (@as == -1)
            {
                @as = z.Length;
            }
            if (@as - aa > 256)
            {
                @as = aa + 256;
            }
            return StringHelper.Mc(z, aa, @as);
        }

        private ObjectList2 ParseHeaders(string z)
        {
            ObjectList2 aa = new ObjectList2();
            HttpHeaders.N(aa, z);
            return aa;
        }
        
        /// <summary>
        /// Uses BuildHeaders(false), so a preview never creates a new Date or Message-Id. It only
        /// reuses the values produced by the last send.
        /// </summary>
        public string GetMessageHeaders()
        {
            this.BuildHeaders(false);
            return this.m_MessageString;
        }

        /// <summary>
        /// With folding on, the limit is maxHeaderLength, and with folding off it is
        /// Int32.MaxValue. The third argument picks Q with separate name and value, used for
        /// address and subject headers, or P with the combined text.
        /// </summary>
        private string FormatHeader(string z, string aa, bool @as)
        {
            int ba = this.m_FoldHeaders ? this.maxHeaderLength : System.Int32.MaxValue;
            if (@as)
            {
                return ResponseDecoder.Q(z, aa, ba);
            }
            return ResponseDecoder.P(z + aa, ba);
        }

        /// <summary>
        /// The MessageIdAlgorithm setting picks index 6 for md5 and 15 for sha256. Any other value
        /// keeps 7. The hash-based result, combined with m_From, is wrapped in angle brackets.
        /// </summary>
        private string CreateMessageId()
        {
            int z = 7;
            if (StringHelper.SQ("md5", this.m_MessageIdAlgorithm))
            {
                z = 6;
            }
            else if (StringHelper.SQ("sha256", this.m_MessageIdAlgorithm))
            {
                z = 15;
            }
            return "<" + HashHelper.N(HashHelper.H(this, z), this.m_From) + ">";
        }

        /// <summary>
        /// With z true, a new Date and Message-Id are generated. With z false, the stored ones are
        /// reused, and they are empty after ClearMessage, which omits both headers. OtherHeaders
        /// are appended last, after all generated headers.
        /// </summary>
        public void BuildHeaders(bool z)
        {
            // OtherHeaders that start with CRLF replace the whole generated block. The text after
            // those two characters becomes the header block as given.
            if (this.GetOtherHeaders().StartsWith("\r\n", System.StringComparison.Ordinal))
            {
                this.m_MessageString = StringHelper.Sy(this.GetOtherHeaders(), 2);
                this.m_MessageParts = this.ParseHeaders(this.m_MessageString);
                return;
            }
            EdiValueSink aa = new EdiValueSink();
            string @as = this.GetToAddresses();
            if (@as.Length > 0)
            {
                aa.pa(this.FormatHeader("To: ", @as, true) + "\r\n");
            }
            if (this.m_From.Length > 0)
            {
                aa.pa(this.FormatHeader("From: ", this.m_From, true) + "\r\n");
            }
            // A Content-Type line is generated only when a charset is configured and OtherHeaders
            // has no content-type: at the start of a line. For "X-A: 1\r\nContent-Type: text/html"
            // the match is at 8 and the CRLF before it ends at 6+2=8, so none is added. A match at
            // position 0 also suppresses it.
            if (ResponseDecoder.i().Length > 0)
            {
                int ba = this.GetOtherHeaders().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
                if (ba == -1 || (ba > 0 && this.GetOtherHeaders().LastIndexOf("\r\n", ba, System.StringComparison.Ordinal) + 2 != ba))
                {
                    aa.pa(this.FormatHeader("Content-Type: ", "text/plain; charset=" + ResponseDecoder.i(), false) + "\r\n");
                }
            }
            if (this.m_Subject.Length > 0)
            {
                aa.pa(this.FormatHeader("Subject: ", this.m_Subject, true) + "\r\n");
            }
            if (this.m_ReplyTo.Length > 0)
            {
                aa.pa(this.FormatHeader("Reply-To: ", this.m_ReplyTo, true) + "\r\n");
            }
            string bb = "";
            if (this.customDate.Equals("*"))
            {
                if (z)
                {
                    this.m_MessageDate = DateFormatter.v();
                }
                if (this.m_MessageDate.Length > 0)
                {
                    bb = this.m_MessageDate;
                }
            }
            else
            {
                bb = this.customDate;
            }
            if (bb.Length > 0)
            {
                aa.pa(this.FormatHeader("Date: ", bb, false) + "\r\n");
            }
            string bc = "";
            // Follows the same rule as Date: "*" uses the generated or stored id, and any other
            // value is written verbatim.
            if (this.customMessageId.Equals("*"))
            {
                if (z)
                {
                    this.m_MessageId = this.CreateMessageId();
                }
                if (this.m_MessageId.Length > 0)
                {
                    bc = this.m_MessageId;
                }
            }
            else
            {
                bc = this.customMessageId;
            }
            if (bc.Length > 0)
            {
                aa.pa(this.FormatHeader("Message-Id: ", bc, false) + "\r\n");
            }
            string bd = this.GetCcAddresses();
            if (bd.Length > 0)
            {
                aa.pa(this.FormatHeader("Cc: ", bd, true) + "\r\n");
            }
            // Bcc recipients appear in the headers only when AddBCcHeader is on. They still
            // receive RCPT TO in SendMail either way.
            if (this.m_AddBCcHeader)
            {
                string bg = this.GetBccAddresses();
                if (bg.Length > 0)
                {
                    aa.pa(this.FormatHeader("Bcc: ", bg, true) + "\r\n");
                }
            }
            if (this.m_ReturnReceiptTo.Length > 0)
            {
                aa.pa("Return-Receipt-To: " + this.m_ReturnReceiptTo + "\r\n");
            }
            if (this.m_DisNotificationTo.Length > 0)
            {
                aa.pa("Disposition-Notification-To: " + this.m_DisNotificationTo + "\r\n");
            }
            // Priority, Importance and Sensitivity values 1 to 3 each map to one header. A value
            // of 0 or any other value emits nothing.
            switch (this.m_Priority)
            {
                case 1:
                    aa.pa("Priority: Normal\r\n");
                    break;
                case 2:
                    aa.pa("Priority: Urgent\r\n");
                    break;
                case 3:
                    aa.pa("Priority: Non-Urgent\r\n");
                    break;
            }
            switch (this.m_Importance)
            {
                case 1:
                    aa.pa("Importance: High\r\n");
                    break;
                case 2:
                    aa.pa("Importance: Normal\r\n");
                    break;
                case 3:
                    aa.pa("Importance: Low\r\n");
                    break;
            }
            switch (this.m_Sensitivity)
            {
                case 1:
                    aa.pa("Sensitivity: Personal\r\n");
                    break;
                case 2:
                    aa.pa("Sensitivity: Private\r\n");
                    break;
                case 3:
                    aa.pa("Sensitivity: Company-Confidential\r\n");
                    break;
            }

            if (this.GetOtherHeaders().Length > 0)
            {
                aa.pa(this.GetOtherHeaders());
            }

            this.m_MessageString = aa.pq();
            this.m_MessageParts = this.ParseHeaders(this.m_MessageString);
        }

        /// <summary>
        /// Sends the sender command (verb z), one RCPT per recipient, and DATA. The headers are
        /// then sent, followed by the body from the message text, base.T and optionally the ceh.w
        /// stream, and a closing "." line.
        /// </summary>
        private void SendMail(string z)
        {
            if (this.m_From.Length == 0)
            {
                throw new ProtocolException(164, "Please specify a sender (From).");
            }

            bool aa = false;

            // At least one rank-0 (To) recipient must exist unless AllowEmptyTo is set. Cc or Bcc
            // entries alone do not count.
            for (int i = 0; i < this.m_Recipients.Count; i++)
            {
                if (this.GetRecipient(i).GetRank() == 0)
                {
                    aa = true;
                    break;
                }
            }

            if (aa == false && this.m_AllowEmptyTo == false)
            {
                throw new ProtocolException(165, "Please specify a recepient (To).");
            }

            // RSET is skipped in sink mode, since no replies are read there.
            if (this.c_OutStream == null && this.m_SendRSET)
                this.SendCommand("RSET");

            // ReturnPath, when set, overrides From in the sender command. Either value is reduced
            // by ExtractAddress to the text inside angle brackets.
            this.SendWithReply(z + " FROM:<" + this.ExtractAddress(this.m_ReturnPath.Length > 0 ? this.m_ReturnPath : this.m_From) + ">", this.c_OutStream);
            

            for (int i = 0; i < this.m_Recipients.Count; i++)
            {
                Recipient rec = this.GetRecipient(i);
                // Entries with an empty address are skipped. A non-empty comment is appended after
                // a space.
                if (rec.GetAddress().Length == 0)
                    continue;

                try
                {
                    string par = rec.GetComment().Length > 0 ? " " + rec.GetComment() : "";
                    this.SendWithReply("RCPT TO:<" + rec.GetAddress() + ">" + par, this.c_OutStream);
                }
                catch (ProtocolException exc)
                {
                    // A rejected recipient is handed to YT and the loop continues when the StopOn
                    // flag for its rank is off. By default only Bcc failures continue. Ranks
                    // outside 0 to 2 always rethrow.
                    if (rec.GetRank() == 0 && !this.m_StopOnToErrors
                        || rec.GetRank() == 1 && !this.m_StopOnCcErrors
                        || rec.GetRank() == 2 && !this.m_StopOnBCcErrors)
                    {
                        this.YT(exc);
                    }
                    else
                    {
                        throw exc;
                    }
                }
            }

            this.SendWithReply("DATA", this.c_OutStream);

            // GetMessageHeaders here rebuilds with z false, so it reuses the Date and Message-Id
            // that PerformSend just generated.
            this.S(this.GetMessageHeaders() + "\r\n", this.c_OutStream);

            byte[] fileBytes = this.GetMessageBytes();

            // msgLen from base.o() plus the message-text bytes gives the total recorded in
            // ceo[0].P.
            long msgLen = base.o();
            long totLen = msgLen + fileBytes.Length;

            // The stream ceh.w is used only when base.o() reports zero and ceh.w exists and is
            // readable.
            bool useStream = msgLen == 0 && this.ceh != null && this.ceh.w != null && this.ceh.w.CanRead;

            // With no body bytes and no usable stream, the start/end events are skipped, and only
            // the terminating lines are sent.
            if (totLen != 0 || useStream)
            {
                this.ceo[0].P = totLen;
                this.cen = 0;
                this.OnMessageStart(0);
                ByteBuffer bigBuffer = new ByteBuffer();
                bigBuffer.E(fileBytes);
                // The message-text bytes are passed through MimeBuilder.KK before being written.
                // base.T follows when msgLen is non-zero.
                this.d(MimeBuilder.KK(bigBuffer).K(), 2, this.c_OutStream);
                if (msgLen != 0)
                    this.C(base.T, 2, 1, false, this.c_OutStream);

                // Any failure while copying from the stream is ignored, so OnMessageEnd and the
                // terminating "." still go out.
                if (useStream)
                {
                    try
                    {
                        this.f(this.ceh, 2, 1, false, this.c_OutStream);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                this.OnMessageEnd(0);
            }

            this.S("\r\n", this.c_OutStream);

            this.SendWithReply(".", this.c_OutStream);

        }

        /// <summary>
        /// The headers are built with z true first, so every send gets a fresh generated Date and
        /// Message-Id. Codes other than 3, 7, 8 and 9 build headers but send nothing.
        /// </summary>
        private void PerformSend(int z)
        {
            this.BuildHeaders(true);

            switch (z)
            {
                case 3:
                    this.SendMail("MAIL");
                    break;
                case 7:
                    this.SendMail("SAML");
                    break;
                case 8:
                    this.SendMail("SOML");
                    break;
                case 9:
                    this.SendMail("SEND");
                    break;
            }
        }

        /// <summary>
        /// Runs while m_State is 5, so every positive reply line is reported through
        /// OnLineReceived.
        /// </summary>
        private void Expand()
        {
            this.SendCommand(ResponseDecoder.Q("EXPN ", this.GetToAddresses(), this.maxHeaderLength));
        }

        /// <summary>
        /// After the command, the recipient list is replaced by one rank-0 entry whose second
        /// argument is J. The previous To, Cc and Bcc entries are lost.
        /// </summary>
        private void Verify()
        {
            this.SendCommand(ResponseDecoder.Q("VRFY ", this.GetToAddresses(), this.maxHeaderLength));

            this.m_Recipients.Clear();
            this.m_Recipients.Add(new Recipient("", base.J, "", 0));
        }

        /// <summary>
        /// Clears the message fields and the recipient list and resets date and id to generated
        /// ("*"). Connection settings, login data and the flags stay as they are.
        /// </summary>
        protected internal virtual void ClearMessage()
        {
            this.m_From = this.m_ReplyTo = this.m_Subject = this.m_OtherHeaders = this.m_MessageText = base.T = this.m_DisNotificationTo = this.m_ReturnReceiptTo = this.m_ReturnPath = this.m_MessageDate = this.m_MessageId = "";
            this.customDate = this.customMessageId = "*";
            this.m_Sensitivity = this.m_Importance = this.m_Priority = 0;
            this.m_Recipients.Clear();
        }

        internal override void SetDefaultMode()
        {
            this.cgu = 3;
        }

        /// <summary>
        /// Does nothing when Lr() is already true. Otherwise it connects and reads the opening
        /// reply, sends the hello (plus a second hello in the upgrade path), and runs the login
        /// chosen by cem.
        /// </summary>
        private void OpenSession()
        {
            if (!this.Lr())
            {
                string p = this.m_SubmitHost;

                // An empty hello name is replaced by CollectionHelper.H().
                if (this.m_SubmitHost.Length == 0)
                {
                    p = CollectionHelper.H();
                }

                this.OnStatusMessage(2, "Connecting to mail server.");

                this.LL();

                bool useEhlo = false;

                try
                {
                    // For TW() values 0 and 2, except 0 with NO() other than 25 or 587, the
                    // opening reply is read and a hello and an empty command are sent before NH().
                    // Value 1, and value 0 with another NO(), calls NH() at once.
                    int security = this.TW();
                    switch (security)
                    {
                        case 0:
                        case 2:
                            if (security == 0 && this.NO() != 25 && this.NO() != 587)
                            {
                                this.NH();
                                break;
                            }
                            this.SendCommand((string) null);
                            useEhlo = true;
                            this.SendHello(p);
                            this.SendCommand("");
                            this.NH();
                            break;
                        case 1:
                            this.NH();
                            break;
                    }

                    // The opening reply is read here only when the branch above has not already
                    // read it.
                    if (!useEhlo)
                    {
                        this.SendCommand((string) null);
                    }

                    // The hello is always sent at this point, so the upgrade path sends a second
                    // hello after NH().
                    this.SendHello(p);

                    // The writer made here is used only by the AUTH LOGIN branch, which runs the
                    // user name and the password through it separately.
                    TemplateWriter ds = new TemplateWriter(null, this.s);
                    ds.u(1);
                    ds.QF(false);

                    switch (this.cem)
                    {
                        case 0:
                            // AUTH LOGIN is skipped entirely unless both the user name and the
                            // password are non-empty.
                            if (this.m_User.Length > 0 && this.m_Password.Length > 0)
                            {
                                this.SendCommand("AUTH LOGIN");
                                ds.l(StringHelper.WM(this.m_User));
                                ds.Qx(2);
                                this.SendCommand(StringHelper.Wj(ds.A()));
                                ds.l(StringHelper.WM(this.m_Password));
                                ds.Qx(2);
                                this.SendCommand(StringHelper.Wj(ds.A()));
                            }
                            break;
                        case 1:
                            this.SendCommand("AUTH CRAM-MD5");
                            // The challenge is the text after the first space in J. It is passed
                            // with the user name and password to X to form the reply.
                            string challenge = StringHelper.Sy(base.J, base.J.IndexOf(" ", System.StringComparison.Ordinal) + 1);
                            string strReply = StringHelper.Wj(this.X(StringHelper.WM(challenge), this.m_User, this.m_Password));

                            this.SendCommand(strReply);

                            break;
                        case 2:
                            // Two steps: the first message is sent with AUTH NTLM, and the second
                            // is built from the server reply's text.
                            this.SendCommand("AUTH NTLM " + this.u("NTLM", this.m_User, this.m_Password, this.LD(), ""));
                            this.SendCommand(this.u("NTLM", this.m_User, this.m_Password, this.LD(), StringHelper.Sy(base.J, base.J.IndexOf(" ", System.StringComparison.Ordinal))));

                            break;
                        case 6:

                            // An empty or null value from Ls() falls back to "SMTP/" followed by
                            // LD().
                            string spn = this.Ls();
                            if (spn == null || spn.Length == 0)
                            {
                                spn = "SMTP/" + this.LD();
                            }

                            this.SendCommand("AUTH GSSAPI " + this.u("Kerberos", this.m_User, this.m_Password, spn, ""));
                            this.SendCommand(this.P(StringHelper.Sy(base.J, base.J.IndexOf(" ", System.StringComparison.Ordinal) + 1), this.m_User));
                            break;
                        case 7:
                            Any oauth2 = new Any();
                            oauth2.i(1);
                            this.SendCommand("AUTH XOAUTH2 " + oauth2.GenerateResponse(this.m_User, this.m_Password, this.m_AuthorizationIdentity));
                            // A 334 reply here means the server rejected the token. Its text after
                            // the first four characters is trimmed and converted for the error
                            // message, a line is sent to end the exchange, and ProtocolException
                            // 161 is thrown.
                            if (base.J.StartsWith("334 ", System.StringComparison.Ordinal))
                            {
                                string xoauth2Error = StringHelper.Sy(base.J, 4);
                                xoauth2Error = xoauth2Error.Trim();
                                xoauth2Error = StringHelper.Wj(StringHelper.l(xoauth2Error));
                                this.SendLine("\r\n");
                                throw new ProtocolException(161, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + xoauth2Error + ".");
                            }
                            break;
                        case 4:
                            SaslPlainEncoder plain = new SaslPlainEncoder();
                            plain.i(1);
                            // AuthorizationIdentity is passed as the third value of the PLAIN
                            // response.
                            this.SendCommand("AUTH PLAIN " + plain.GenerateResponse(this.m_User, this.m_Password, this.m_AuthorizationIdentity));
                            break;
                    }
                }
                catch (ProtocolException exc)
                {
                    // Any protocol failure during connect or login closes the connection before
                    // the exception is rethrown.
                    this.ForceDisconnect();
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Only acts while Lr() is true. QUIT and the close through qr(false) each have their own
        /// try, so a failed QUIT still reaches the close.
        /// </summary>
        private void ForceDisconnect()
        {
            if (this.Lr())
            {
                try
                {
                    this.OnStatusMessage(2, "Forcing disconnection from SMTP server.");
                    this.SendCommand("QUIT");
                }
                catch (System.Exception)
                {
                }
                try
                {
                    this.qr(false);
                }
                catch (System.Exception)
                {
                }
            }
        }

        internal override void ResetBase()
        {
            base.ResetBase();
        }

        /// <summary>
        /// m_State returns to 0 in PerformAction's finally block, so this is true between actions
        /// even after a failure.
        /// </summary>
        public virtual bool IsIdle()
        {
            return this.m_State == 0;
        }

        /// <summary>
        /// Code 0 runs ep() directly without the busy check. Any other code claims m_State under
        /// the lock on s, throwing 166 if another action is active, runs the action, then reports
        /// any hdw error and returns the state to 0.
        /// </summary>
        protected internal void PerformAction(int z)
        {
            if (z == 0)
            {
                this.ep();
                return;
            }

            lock (this.s)
            {
                if (this.m_State != 0)
                {
                    throw new ProtocolException(166, "Busy performing current action.");
                }

                this.ResetBase();

                this.m_State = z;
            }

            // ba is true when Lr() was true before the action or the action is a connect. When it
            // is false, ForceDisconnect runs afterwards, so a send, expand or verify that opened
            // its own session closes it again.
            bool ba = this.Lr() || z == 1;

            try
            {
                switch (z)
                {
                    case 1:
                        this.OpenSession();
                        break;

                    case 2:
                        this.ForceDisconnect();
                        break;

                    case 3:
                    case 7:
                    case 8:
                    case 9:
                        // In sink mode no session is opened, and the send commands go to the sink.
                        if (this.c_OutStream == null)
                            this.OpenSession();

                        this.PerformSend(z);
                        break;

                    case 4:
                        this.ClearMessage();
                        break;

                    case 5:
                        this.OpenSession();
                        this.Expand();
                        break;

                    case 6:
                        this.OpenSession();
                        this.Verify();
                        break;

                    case 10:
                        
                        this.OpenSession();
                        
                        // Code 10 opens the session and sends the stored key string as a command
                        // when one is set.
                        if (this.m_KeyString.Length > 0)
                        {
                            this.SendCommand(this.m_KeyString);
                        }
                        break;
                }
            }
            finally
            {
                // An error stored in hdw during the action is thrown here, after cleanup. Code 201
                // also triggers qr(false) first.
                ProtocolException bb = this.hdw;

                if (!ba)
                {
                    this.ForceDisconnect();
                }

                lock (this.s)
                {
                    try
                    {
                        if (bb != null)
                        {
                            if (bb.m() == 201)
                            {
                                this.qr(false);
                            }
                            throw bb;
                        }
                    }
                    finally
                    {
                        // The inner finally resets the state even when bb is thrown. Because that
                        // throw leaves the outer finally, y() runs only when hdw was null.
                        this.m_State = 0;
                    }
                }

                this.y();
            }
        }

        public virtual int GetState()
        {
            return this.m_State;
        }

        public Recipient GetRecipient(int z)
        {
            this.EnsureRecipient(z);
            return (Recipient) this.m_Recipients[z];
        }
        /// <summary>
        /// Indices outside 0..Count-1 throw 202. A null slot is filled with a new empty Recipient
        /// through u before the cast in GetRecipient.
        /// </summary>
        internal void EnsureRecipient(int z)
        {
            if (z < 0 || z >= this.m_Recipients.Count)
            {
                throw new ProtocolException(202, "Invalid MessageRecipientIndex");
            }

            if (this.m_Recipients[z] == null)
            {
                this.m_Recipients.u(new Recipient(), z);
            }
        }

        public void SetHost(string z)
        {
            try
            {
                this.JD(z);
            }
            catch (ProtocolException aa)
            {
                throw aa;
            }
        }

        public void SetSenderAddress(string z)
        {
            this.m_From = z != null ? z : "";
        }

        /// <summary>
        /// An empty or null value is passed as "" with rank 0. The Cc and Bcc setters below use
        /// ranks 1 and 2 on the same list.
        /// </summary>
        public void SetToAddresses(string z)
        {
            RecipientList.W(this.m_Recipients, z != null ? z : "", 0);
        }

        public string GetToAddresses()
        {
             return RecipientList.R(this.m_Recipients, 0);
        }

        public void SetCcAddresses(string z)
        {
             RecipientList.W(this.m_Recipients, z != null ? z : "", 1);
        }

        public string GetCcAddresses()
        {
             return RecipientList.R(this.m_Recipients, 1);
        }

        public void SetBccAddresses(string z)
        {
             RecipientList.W(this.m_Recipients, z != null ? z : "", 2);
        }

        public string GetBccAddresses()
        {
             return RecipientList.R(this.m_Recipients, 2);
        }
        
        public string GetReturnPath()
        {
            return this.m_ReturnPath;
        }
        public void SetReturnPath(string z)
        {
            this.m_ReturnPath = StringHelper.i(z);
        }

        public void SetReplyTo(string z)
        {
            this.m_ReplyTo = z != null ? z : "";
        }

        public void SetSubject(string z)
        {
            this.m_Subject = z != null ? z : "";
        }

        public virtual string GetOtherHeaders()
        {
            return this.m_OtherHeaders;
        }

        public void SetOtherHeaders(string z)
        {
            this.SetRawHeaders(z);
        }

        protected internal string GetRawHeaders()
        {
            return this.m_OtherHeaders;
        }

        protected internal void SetRawHeaders(string z)
        {
            this.m_OtherHeaders = MailConnectionBase.m(z);
        }
        
        /// <summary>
        /// m_Message is null only after SetMessageText. It is then built once from the text and
        /// cached, with an empty array if conversion throws ProtocolException.
        /// </summary>
        public byte[] GetMessageBytes()
        {
            if (this.m_Message == null)
            {
                try
                {
                    this.m_Message = ResponseDecoder.f(this.m_MessageText);
                }
                catch (ProtocolException)
                {
                    this.m_Message = Buffers.Empty2;
                }
            }
            return this.m_Message;
        }

        /// <summary>
        /// When bytes are cached, they are converted with the configured charset, falling back to
        /// Wj on ProtocolException. Otherwise the text is returned as it was set.
        /// </summary>
        public virtual string GetMessageText()
        {
            string msg;
            if (this.m_Message != null)
            {
                try
                {
                    msg = StringHelper.Sd(this.m_Message, ResponseDecoder.i());
                }
                catch (ProtocolException)
                {
                    msg = StringHelper.Wj(this.m_Message);
                }
            }
            else
            {
                return this.m_MessageText;
            }
            return msg;
        }

        /// <summary>
        /// Clearing m_Message forces GetMessageBytes to rebuild the bytes from the new text on next
        /// use.
        /// </summary>
        public virtual void SetMessageText(string z)
        {
            this.m_MessageText = z != null ? z : "";
            this.m_Message = null;
        }
        
        public string GetHelloName()
        {
            return this.m_SubmitHost;
        }

        public void SetHelloName(string z)
        {
            this.m_SubmitHost = z != null ? z : "";
        }
        
        public bool GetAllowEmptyTo()
        {
            return this.m_AllowEmptyTo;
        }

        public void SetAllowEmptyTo(bool z)
        {
            this.m_AllowEmptyTo = z;
        }

        public int GetMaxHeaderLength()
        {
            return this.maxHeaderLength;
        }

        /// <summary>
        /// Negative values are stored as 0.
        /// </summary>
        public void SetMaxHeaderLength(int z)
        {
            this.maxHeaderLength = z > 0 ? z : 0;
        }

        /// <summary>
        /// Only values 1 to 3 produce a header in BuildHeaders, and other values are stored but
        /// emit nothing. The same holds for sensitivity and importance.
        /// </summary>
        public void SetPriority(int z)
        {
            this.m_Priority = z;
        }

        public void SetSensitivity(int z)
        {
            this.m_Sensitivity = z;
        }

        public void SetReturnReceiptTo(string z)
        {
            this.m_ReturnReceiptTo = StringHelper.i(z);
        }

        public void SetImportance(int z)
        {
            this.m_Importance = z;
        }

        public void SetDispositionNotificationTo(string z)
        {
            this.m_DisNotificationTo = StringHelper.i(z);
        }

        /// <summary>
        /// Only the first three arguments reach the delegate, and the fourth is dropped.
        /// </summary>
        public override void OnServerResponse(string z, int aa, string @as, string ba)
        {
            if (this.m_Delegate != null)
            {
                this.m_Delegate.Uh(z, aa, @as);
            }
        }

        /// <summary>
        /// A non-zero z is reported to YT as ProtocolException 162 rather than thrown here.
        /// </summary>
        public override void OnConnected(int z, string aa)
        {
            if (z == 0)
            {
                this.OnStatusMessage(2, "Connected.");
            }
            else
            {
                this.YT(new ProtocolException(162, "Error communicating with server."));
            }
        }

        public override void OnDisconnected(int z, string aa)
        {
            if (z == 0)
            {
                this.OnStatusMessage(2, "Disconnected.");
            }
            else
            {
                this.YT(new ProtocolException(162, "Error communicating with server."));
            }
        }

        public override void OnMessageStart(int z)
        {

            if (this.m_Delegate != null)
            {
                this.m_Delegate.Lw(z);
            }
        }

        /// <summary>
        /// TransferBytes is updated even when no delegate is set, so the TransferText property
        /// still reflects the last block.
        /// </summary>
        public override void OnReceivedData(int z, long aa, byte[] @as)
        {
            this.TransferBytes = @as;
            if (this.m_Delegate != null)
            {
                this.m_Delegate.rc(z, aa, this.ceo[z].C(aa), @as);
            }
        }

        public override void OnMessageEnd(int z)
        {
            if (this.m_Delegate != null)
            {
                this.m_Delegate.Ls(z);
            }
        }

        public override void OnStatusText(int z, string aa)
        {
            if (this.m_Delegate != null)
            {
                this.m_Delegate.bx(z, aa);
            }
        }

        public override void OnStatusMessage(int z, string aa)
        {
            if (this.m_Delegate != null)
            {
                this.m_Delegate.bs(z, aa);
            }
        }

        /// <summary>
        /// Called only from SendWithReply during an expand, once for each positive reply line.
        /// </summary>
        public virtual void OnLineReceived(string z)
        {
            if (this.m_Delegate != null)
            {
                this.m_Delegate.LT(z);
            }
        }

        /// <summary>
        /// Byte forms of reply codes, built through WT once when the type initializes.
        /// </summary>
        protected internal static byte[] ServiceReadyCode = StringHelper.WT("220");

        protected internal static byte[] OkCode = StringHelper.WT("250");

        protected internal static byte[] EmptyCode = StringHelper.WT("");
    }
}
