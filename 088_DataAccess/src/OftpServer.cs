/*
 * Server for file-transfer sessions. It keeps server-wide settings, copies them into each new
 * OftpSession when a socket is accepted, and forwards connection and transfer events to the owner
 * when the owner is an EventSink. ConfigureParameter reads and writes settings by name: it either
 * touches a server field or looks up the session for the connection id in the request and
 * delegates to it, and it hands names it doesn't handle to the base class. Most server-wide
 * changes reach only sessions created afterwards; signNerpCreator and tempPath are also pushed to
 * existing connections. Listening cannot be switched on while ServerSSID is blank.
 */
namespace DataAccess {
    using System;
    using System.Collections;
    using System.Net.Sockets;
    using System.Security.Cryptography;

    internal sealed class OftpServer : SecureServer {
        /// <summary>
        /// Set only when the constructor's owner is an EventSink. While it is null, every
        /// forwarding method below does nothing.
        /// </summary>
        private EventSink serverEvents = null;
        private bool simplifyTransferEvent; // SimplifyTransferEvent
        private bool sendCdAfterEfpa; // SendCDAfterEFPA
        /// <summary>
        /// The setting accepts only 0–2. The value is copied into each new session and is not
        /// pushed to sessions already open.
        /// </summary>
        private int receiptHashAlgorithm; // DefaultReceiptHashAlgorithm
        private int certificateType;
        /// <summary>
        /// Copied into each new session through SetRemoteFileName in CreateConnection; changing it
        /// later does not affect sessions that already exist.
        /// </summary>
        private string serverSfidCode = "";
        private string serverSsidCode = "";
        /// <summary>
        /// Written by IsHostName and handed to each new session through SetConnectionText.
        /// </summary>
        private string serverPassword = "";
        private int recipientCertificateType;
        /// <summary>
        /// Server-wide temp path. Unlike most settings, a change made through ConfigureParameter is
        /// also pushed to all existing sessions by UpdateTempPaths.
        /// </summary>
        private string tempPath = "";
        private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
        private bool friendlyLogFormat = true;
        private bool deleteOnError = true;
        /// <summary>
        /// Decides whether ValidateCertificate throws on a failed check or passes the message to yv
        /// and returns normally.
        /// </summary>
        private bool failOnUntrustedCert = true;
        private bool signNerpCreator = true;
        private bool fireEndResponseOnSend = true;
        private bool disconnectAfterEndSession = true;
        private bool allowRouting = true;
        /// <summary>
        /// Format string returned by GetVirtualFileDateFormat; ConfigureParameter replaces it with
        /// any text, without checking it.
        /// </summary>
        private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
        private int exchangeCertStoreType = 8;
        private string exchangeCertSubject = "*";
        /// <summary>
        /// Default staging path for each new session. The per-connection form of
        /// ReceivedFileNameFormat changes only that one session's value.
        /// </summary>
        private string receivedFileNameFormat = "%VirtualFileName%";
        private int followRedirects;
        /// <summary>
        /// Only stored and returned here; ConfigureParameter accepts any integer from request.J().
        /// </summary>
        private int secureAuthentication = 2;

        private CertificateHandle baseCertificatePkix = null;
        private CertificateHandle exchangeCertificate = null;
        private CertificateHandle clientCertificatePkix = null;
        private CertificateHandle secureCertificatePkix = null;
        private CertificateHandle odetteCertificate = null;
        /// <summary>
        /// The list passed to CertificateValidator2.ValidateCertificate on every validation.
        /// </summary>
        private ObjectList3 trustedCertificates = new ObjectList3();

        /// <summary>
        /// ResetState runs last, after the base constructor and after the owner has been checked
        /// for EventSink.
        /// </summary>
        public OftpServer(object owner, object settings)
            : base(owner, settings) {
            if (owner is EventSink) {
                serverEvents = (EventSink)owner;
            }
            ResetState();
        }

        /// <summary>
        /// Applies SetThrottleLevel(60) and then em(3305). The constructor calls it, so both run
        /// for every new server.
        /// </summary>
        public override void ResetState() {
            SetThrottleLevel(60);
            em(3305);
        }

        /// <summary>
        /// Slots 0 and 1 both return odetteCertificate. Slots 2, 3, 4 and 10 return their own
        /// handles, and any other slot number returns null.
        /// </summary>
        public CertificateHandle GetCertificateSlot(int slot) {
            switch (slot) {
                case 0:
                    return odetteCertificate;
                case 1:
                    return odetteCertificate;
                case 2:
                    return this.baseCertificatePkix;
                case 3:
                    return secureCertificatePkix;
                case 4:
                    return clientCertificatePkix;
                case 10:
                    return exchangeCertificate;
                default:
                    return null;
            }
        }

        public void SetServerSfidCode(string value) {
            serverSfidCode = value;
        }

        public string GetServerSsidCode() {
            return serverSsidCode;
        }

        public void SetServerSsidCode(string value) {
            serverSsidCode = value;
        }

        /// <summary>
        /// Stores the value as serverPassword, which CreateConnection passes to each new session
        /// through SetConnectionText.
        /// </summary>
        public void IsHostName(string value) {
            serverPassword = value;
        }

        public int GetCertificateType() {
            return certificateType;
        }

        public string GetVirtualFileDateFormat() {
            return virtualFileDateFormat;
        }

        /// <summary>
        /// Stores the value as certificateType. GetCertificateType and the server-wide form of the
        /// CertificateType setting read it back.
        /// </summary>
        public void SetMaxConnections(int value) {
            certificateType = value;
        }

        /// <summary>
        /// Returns recipientCertificateType, the value that the RecipientCertificateType setting
        /// reads.
        /// </summary>
        public int GetDefaultHost() {
            return recipientCertificateType;
        }

        public void SetRecipientCertificateType(int value) {
            recipientCertificateType = value;
        }

        /// <summary>
        /// Returns signNerpCreator, the value that the SignNERPCreator setting reads.
        /// </summary>
        public bool GetBoundPort() {
            return signNerpCreator;
        } // SignNERPCreator

        /// <summary>
        /// Only returns fireEndResponseOnSend; the call has no other effect.
        /// </summary>
        public bool Stop() {
            return fireEndResponseOnSend;
        } // FireEndResponseOnSend

        public bool GetDisconnectAfterEndSession() {
            return disconnectAfterEndSession;
        } // DisconnectAfterEndSession

        public bool GetAllowRouting() {
            return allowRouting;
        } // AllowRouting

        public bool GetSimplifyTransferEvent() {
            return simplifyTransferEvent;
        } // SimplifyTransferEvent

        public bool GetSendCdAfterEfpa() {
            return sendCdAfterEfpa;
        } // SendCDAfterEFPA

        /// <summary>
        /// Updates the server flag and pushes it to every current connection's SetAcknowledgeAll.
        /// Sessions made later get the same value from CreateConnection, so old and new sessions
        /// agree.
        /// </summary>
        public void SetSignNerpCreator(bool value) {
            signNerpCreator = value;
            for (IEnumerator keys = DictionaryUtil.h(connections); keys.MoveNext(); ) {
                object key = keys.Current;
                ((OftpSession)GetConnection(key)).SetAcknowledgeAll(value);
            }
        } // SignNERPCreator

        public bool GetFriendlyLogFormat() {
            return friendlyLogFormat;
        }

        public bool GetDeleteOnError() {
            return deleteOnError;
        }

        /// <summary>
        /// A connection id with no session is ignored silently; otherwise the session's SendReady
        /// is called.
        /// </summary>
        public void ChangeDirection(string connectionId) { // ChangeDirection
            OftpSession session = (OftpSession)GetConnection(connectionId);
            if (session != null) {
                session.SendReady();
            }
        }

        /// <summary>
        /// Any exception from the validator is turned into a message by EdiException.J. With
        /// failOnUntrustedCert set, that message becomes EdiException 690. Otherwise the same code
        /// and message go to yv and the method returns normally, so callers cannot rely on an
        /// exception to detect an untrusted certificate.
        /// </summary>
        public void ValidateCertificate(CertificateHandle certificate) {
            try {
                CertificateValidator2.ValidateCertificate(certificate, trustedCertificates);
            } catch (Exception ex) {
                String message = EdiException.J(ex);
                if (failOnUntrustedCert) {
                    throw new EdiException(690, message);
                } else {
                    yv(690, message);
                }
            }
        }

        /// <summary>
        /// Only switching on is guarded. A blank or whitespace-only SSID such as "  " throws
        /// EdiException 672 before the base class is called, while switching off always passes
        /// through.
        /// </summary>
        public override void SetActive(bool value) {
            if (value && GetServerSsidCode().Trim().Length == 0) {
                throw new EdiException(672, "ServerSSID must be set before Listening is set to true.");
            }
            base.SetActive(value);
        }

        /// <summary>
        /// Each branch follows one pattern. request.a selects the setting name. When request.S() is
        /// true the current value is returned as a string; otherwise a new value is taken from
        /// request.p, T, J or b, stored, and the method falls through to return "". Per-connection
        /// settings look up the session from request.Y() and mostly do nothing when there is none.
        /// Names not handled here go to base.ConfigureParameter.
        /// </summary>
        protected internal override String ConfigureParameter(SettingRequest request) {
            // When StringUtil2.TQ(request.Y()) is true, this works on the server-wide path and
            // pushes it to all sessions. Otherwise it reads or writes only the path of the session
            // for request.Y().
            if (request.a("TempPath")) {
                if (StringUtil2.TQ(request.Y())) {
                    if (request.S()) {
                        return tempPath;
                    }
                    tempPath = request.p();
                    UpdateTempPaths(); // tempPath
                } else {
                    OftpSession session = (OftpSession)GetConnection(request.Y());
                    if (request.S()) {
                        return session.GetTempPath();
                    }
                    session.SetTempPath(request.p());
                }
            } else if (request.a("TrustedCertsData")) {
                if (request.S()) {
                    return trustedCertsData;
                }
                trustedCertsData = request.p();
            } else if (request.a("FriendlyLogFormat")) {
                if (request.S()) {
                    return (friendlyLogFormat ? "True" : "False");
                }
                friendlyLogFormat = request.b();
            } else if (request.a("DeleteOnError")) {
                if (request.S()) {
                    return (deleteOnError ? "True" : "False");
                }
                deleteOnError = request.b();
            } else if (request.a("FollowRedirects")) {
                if (request.S()) {
                    return "" + followRedirects;
                }
                followRedirects = request.J();
            } else if (request.a("CertificateType")) {
                if (request.Y().Length > 0) {
                    OftpSession session = (OftpSession)GetConnection(request.Y());
                    if (session != null) {
                        if (request.S()) {
                            return "" + session.GetProtocolState();
                        }
                        session.SetProtocolState(request.J());
                    }
                } else {
                    if (request.S()) {
                        return "" + this.GetCertificateType();
                    }
                    this.SetMaxConnections(request.J());
                }
            } else if (request.a("CertificateStore") && !request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    session.SetPacketText(request.T());
                }
            } else if (request.a("CertificateStoreType") && !request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    session.SetPacketNumber(request.J());
                }
            } else if (request.a("CertificatePassword") && !request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    session.SetPacketDescription(request.T());
                }
            } else if (request.a("CertificateSubject") && !request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    session.SetPacketNote(request.T());
                }
            } else if (request.a("RecipientCertificateType")) {
                if (request.S()) {
                    return "" + this.GetDefaultHost();
                }
                SetRecipientCertificateType(request.J());
            } else if (request.a("FailOnUntrustedCert")) {
                if (request.S()) {
                    return (failOnUntrustedCert ? "True" : "False");
                }
                failOnUntrustedCert = request.b();
            } else if (request.a("AllowRouting")) {
                if (request.S()) {
                    return (allowRouting ? "True" : "False");
                }
                allowRouting = request.b();
            } else if (request.a("SimplifyTransferEvent")) {
                if (request.S()) {
                    return (simplifyTransferEvent ? "True" : "False");
                }
                simplifyTransferEvent = request.b();
            } else if (request.a("VirtualFileDateFormat")) {
                if (request.S()) {
                    return virtualFileDateFormat;
                }
                virtualFileDateFormat = request.T();
            } else if (request.a("ReceivedFileDescription") && request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                return (session != null) ? session.GetResponseState().GetDescription() : "";
            } else if (request.a("ReceivedFileEncryptionAlg") && request.S()) {
                // With no session it returns "0", so the result is always a number.
                OftpSession session = (OftpSession)GetConnection(request.Y());
                return (session != null) ? "" + session.GetResponseState().GetCipherSuite() : "" + 0;
            } else if (request.a("SignNERPCreator")) {
                if (request.S()) {
                    return (this.GetBoundPort() ? "True" : "False");
                }
                SetSignNerpCreator(request.b());
            } else if (request.a("FireEndResponseOnSend")) {
                if (request.S()) {
                    return (this.Stop() ? "True" : "False");
                }
                fireEndResponseOnSend = request.b();
            } else if (request.a("DisconnectAfterEndSession")) {
                if (request.S()) {
                    return (this.GetDisconnectAfterEndSession() ? "True" : "False");
                }
                disconnectAfterEndSession = request.b();
            } else if (request.a("ExchangeBufferSize")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetConnectionInfo().GetBufferSize();
                    }
                    session.GetConnectionInfo().SetBufferSize(request.J());
                }
            } else if (request.a("CreditCount")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetCreditCount();
                    }
                    session.SetCreditCount(request.J());
                }
            } else if (request.a("ConnectionType")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetConnectionInfo().GetCapabilityCode();
                    }
                    session.GetConnectionInfo().SetCapabilityCode(request.J());
                }
            } else if (request.a("ReceivedConnectionType")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetConnectionInfoReceived().GetCapabilityCode();
                    }
                    session.GetConnectionInfoReceived().SetCapabilityCode(request.J());
                }
            } else if (request.a("FileDescription")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return session.GetFileDescription();
                    }
                    session.SetFileDescription(request.T());
                }
            } else if (request.a("ServerSFIDCode")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return session.GetRemoteFileName();
                    }
                    session.SetRemoteFileName(request.T());
                }
            } else if (request.a("ServerSSIDCode")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return session.GetRemoteSsid();
                    }
                    session.SetConnectionHost(request.T());
                }
            } else if (request.a("ServerPassword")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return session.GetConnectionText();
                    }
                    session.SetConnectionText(request.T());
                }
            } else if (request.a("SendingFileDateTime")) {
                // The read passes the bare name to Qj. The write passes one string made of the
                // name, "=" and the new value.
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return session.Qj("SendingFileDateTime");
                    }
                    session.Qj("SendingFileDateTime" + "=" + request.T());
                }
            } else if (request.a("ReceivedFileDateTime") && request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    return session.Qj("ReceivedFileDateTime");
                }
            } else if (request.a("CheckCertTrusted") && !request.S()) {
                // Returns the error text when building or validating the certificate throws, and
                // "" otherwise. With failOnUntrustedCert off, ValidateCertificate does not throw
                // for an untrusted certificate, so "" comes back in that case too.
                try {
                    CertificateHandle certificate = new CertificateHandle(8,
                                               request.T(), "", "*");
                    ValidateCertificate(certificate);
                } catch (Exception ex) {
                    return EdiException.J(ex);
                }
                return "";
            } else if (request.a("CDAfterSendEndResponse")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetKeepAlive();
                    }
                    session.SetKeepAlive(request.b());
                }
            } else if (request.a("ChangeDirection") && request.S()) {
                ChangeDirection(request.Y());
            } else if (request.a("AllowRetry")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetSendAcknowledgement();
                    }
                    session.SetSendAcknowledgement(request.b());
                }
            } else if (request.a("Retry")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (session != null) {
                    if (request.S()) {
                        return "" + session.GetRestartFlag();
                    }
                    session.SetRestartFlag(request.b());
                }
            } else if (request.a("ExchangeCertStoreType")) {
                if (request.S()) {
                    return "" + this.exchangeCertStoreType;
                }
                this.exchangeCertStoreType = request.J();
            } else if (request.a("ExchangeCertSubject")) {
                if (request.S()) {
                    return "" + this.exchangeCertSubject;
                }
                exchangeCertSubject = request.T();
            } else if (request.a("ReceivedFileNameFormat")) {
                // Same split as TempPath: a server-wide default for future sessions when TQ is
                // true, otherwise the staging path of one session, with null read back as "".
                if (StringUtil2.TQ(request.Y())) {
                    if (request.S()) {
                        return receivedFileNameFormat;
                    }
                    receivedFileNameFormat = request.T();
                } else {
                    OftpSession session = (OftpSession)GetConnection(request.Y());
                    if (session != null) {
                        if (request.S()) {
                            return session.GetStagingPath() ?? "";
                        }
                        session.SetStagingPath(request.T());
                    }
                }
            } else if (request.a("ReceivedFileName") && request.S()) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                return (session != null) ? session.GetFirstFilePath() : "";
            } else if (request.a("SendCDAfterEFPA")) {
                if (request.S()) {
                    // Concatenating the bool yields "True" or "False", matching the other flag
                    // settings.
                    return "" + sendCdAfterEfpa;
                }
                sendCdAfterEfpa = request.b();
            } else if (request.a("OutgoingERPReasonCode")) {
                // With no session, the read returns "" and the write is ignored without error.
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (request.S()) {
                    return (session != null) ? ("" + session.GetReceiptCode()) : "";
                } else {
                    if (session != null) {
                        session.SetReceiptCode(request.J());
                    }
                }
            } else if (request.a("OutgoingERPReasonText")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (request.S()) {
                    return (session != null) ? session.GetReceiptText() : "";
                } else {
                    if (session != null) {
                        session.SetReceiptText(request.T());
                    }
                }
            } else if (request.a("SecureAuthentication")) {
                if (request.S()) {
                    return "" + this.secureAuthentication;
                }
                secureAuthentication = request.J();
            } else if (request.a("DefaultReceiptHashAlgorithm")) {
                if (request.S()) {
                    return "" + this.receiptHashAlgorithm;
                }
                int algorithm = request.J();
                // Accepted range is 0 to 2; for example, 3 or -1 throws EdiException 682 and
                // leaves the stored value unchanged. Only sessions created afterwards get the new
                // value, through CreateConnection.
                if (algorithm < 0 || algorithm > 2) {
                    throw new EdiException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
                }
                this.receiptHashAlgorithm = algorithm;
            } else if (request.a("FileHashAlgorithm")) {
                OftpSession session = (OftpSession)GetConnection(request.Y());
                if (request.S()) {
                    return (session != null) ? "" + session.GetFileHashAlgorithm() : "";
                } else {
                    int algorithm = request.J();
                    // The range is checked before the session, so an out-of-range value throws 682
                    // even when no session exists, while a valid value with no session is dropped
                    // silently.
                    if (algorithm < 0 || algorithm > 2) {
                        throw new EdiException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
                    }
                    if (session != null) {
                        session.SetFileHashAlgorithm(algorithm);
                    }
                }
            } else {
                // Names that match none of the branches above, including reads or writes excluded
                // by the S() conditions, end up here.
                return base.ConfigureParameter(request);
            }
            // Writes, and reads that produce no value of their own, end here, so a successful
            // write always yields "".
            return "";
        }

        public int GetSecureAuthentication() {
            return secureAuthentication;
        }

        /// <summary>
        /// Called for an accepted socket. The new session receives the current server-wide SFID,
        /// SSID, password, temp path, signNerpCreator flag, received file name format and receipt
        /// hash algorithm. Later changes reach it only where a setter pushes them, which is the
        /// case for temp path and signNerpCreator.
        /// </summary>
        protected internal override ChannelBase CreateConnection(Socket socket, String connectionId) {
            OftpSession session = new OftpSession(this, socket, syncRoot, connectionId);
            session.SetRemoteFileName(serverSfidCode);
            session.SetConnectionHost(serverSsidCode);
            session.SetConnectionText(serverPassword);
            session.SetTempPath(tempPath);
            session.SetAcknowledgeAll(signNerpCreator);
            session.SetStagingPath(receivedFileNameFormat);
            session.SetReceiptHashAlgorithm(receiptHashAlgorithm);
            return session;
        }

        /// <summary>
        /// Holds syncRoot while walking all connections. One try wraps the whole loop, so the first
        /// exception stops the walk: later sessions keep their old path, and no error is reported.
        /// </summary>
        private void UpdateTempPaths() {
            lock (syncRoot) {
                IEnumerator keys = DictionaryUtil.h(GetConnections());
                try {
                    for (; keys.MoveNext();) {
                        String connectionId = (String)keys.Current;
                        ((OftpSession)DictionaryUtil.Y(GetConnections(), connectionId)).SetTempPath(tempPath);
                    }
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// This and every forwarding method below pass their arguments straight to serverEvents and
        /// do nothing when there is no EventSink.
        /// </summary>
        public void RaiseFileStartEvent(String connectionId, String localId, string remoteId, int count, int[] codes, bool[] flags,
                            int[] types, String[] values) {
            if (serverEvents != null) {
                serverEvents.B(connectionId, localId, remoteId, count, codes, flags, types, values);
            }
        }

        public void RaiseFileEndEvent(string connectionId, string localId, string remoteId, string fileName, string description,
                            bool[] flags, string[] values, bool[] options,
                            int[] codes, string[] texts) {
            if (serverEvents != null) {
                serverEvents.e(connectionId, localId, remoteId, fileName, description, flags, values, options, codes, texts);
            }
        }

        /// <summary>
        /// Arrays are reference types, so a value the sink stores in accept is visible to the
        /// caller after this returns.
        /// </summary>
        protected internal override void OnAccepting(String address, int port, bool[] accept) {
            if (serverEvents != null) {
                serverEvents.KN(address, port, accept);
            }
        }

        protected internal override void OnClosing(String connectionId, int code, String description) {
            if (serverEvents != null) {
                serverEvents.KX(connectionId, code, description);
            }
        }

        protected internal override void OnDisconnected(String connectionId, int code, String description) {
            if (serverEvents != null) {
                serverEvents.Ky(connectionId, code, description);
            }
        }

        protected internal override void OnLog(String connectionId, int level, String message) {
            if (serverEvents != null) {
                serverEvents.Kt(connectionId, level, message);
            }
        }

        /// <summary>
        /// As with OnAccepting, anything the sink writes into the accept array is seen by the
        /// caller.
        /// </summary>
        public void RaiseFileHeaderEvent(String connectionId, int direction, String localId, String remoteId, String fileName, String description, String dateTime, int recordFormat, String origin, long size, String destination, bool[] accept) {
            if (serverEvents != null) {
                serverEvents.N(connectionId, direction, localId, remoteId, fileName, description, dateTime, recordFormat, origin, size, destination, accept);
            }
        }

        public void RaiseDataEvent(string connectionId, int direction, byte[] data, int length, string text) {
            if (serverEvents != null) {
                serverEvents.Xm(connectionId, direction, data, length, text);
            }
        }

        public void RaiseAnswerEvent(String connectionId, int code, String command, String text) {
            if (serverEvents != null) {
                serverEvents.tB(connectionId, code, command, text);
            }
        }

        public override void OnClosed(string connectionId) {
            if (serverEvents != null) {
                serverEvents.IB(connectionId);
            }
        }

        public void RaiseStartSessionEvent(string connectionId, int direction, string[] values, string localId,
                            string remoteId, string password, string description) {
            if (serverEvents != null) {
                serverEvents.L(connectionId, direction, values, localId, remoteId,
                                password, description);
            }
        }

        public void RaiseEndFileEvent(String connectionId, int direction, string localId, string remoteId, string fileName,
                            string dateTime, string destination, long size, byte[] hash) {
            if (serverEvents != null) {
                serverEvents.B(connectionId, direction, localId, remoteId, fileName,
                                dateTime, destination, size, hash);
            }
        }

        public void NotifyFileAcceptance(string connectionId, string fileName, int code) {
            if (serverEvents != null) {
                serverEvents.KB(connectionId, fileName, code);
            }
        }

        /// <summary>
        /// Forwards only when O is null and a sink exists; in every other case the event is
        /// dropped.
        /// </summary>
        public void RaiseEndSessionEvent(string connectionId, string localId, string remoteId, string fileName,
                            string dateTime, string destination, int code,
                            String text, String[] values, String origin, int count) {
            if (O == null && serverEvents != null) {
                serverEvents.B(connectionId, localId, remoteId, fileName,
                                dateTime, destination, code, text, values, origin, count);
            }
        }
    }
}
