/*
 * Implements an IMAP client on top of FtpConnectionBase. Public setters and HandleOption store
 * request parameters in fields, and RunAction hands an action code to DoAction, which takes the
 * gwt lock, refuses overlapping actions, connects and authenticates on demand, then issues one or
 * more tagged commands. ExecuteCommand numbers each command with commandTag, sends optional
 * literal data, and loops over reply lines, routing untagged lines to a parser chosen by
 * currentAction and actionMode until the tagged OK arrives or a tagged failure throws
 * CryptoException 311. ReadResponse joins lines announced as {n} literals so the parsers see whole
 * FETCH items, and those parsers fill the shared message, header, part, folder and Gmail fields
 * that getters read later and relay results through the optional ImapEventSink. IDLE traffic is
 * handled in OnDataReceived and ended by EndIdle or by the next DoAction call.
 */
using OAuthClient;

using System;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

namespace OAuthClient {
    internal class ImapClient : FtpConnectionBase
    {
        #region Members

        private string aclIdentifier = "";
        private string aclRights = "";
        /// <summary>
        /// Code of the action DoAction is running, 0 when idle. DoAction refuses a new action while
        /// this is nonzero unless it is 52 (the IDLE command), and ReadResponse, ExecuteCommand,
        /// WriteBodyLine and ParseMessageFetch branch on it. EndIdle sets it to 55 after sending
        /// DONE, and OnDataReceived clears it when the tagged reply arrives.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Sub-mode inside the current action, reset to 0 when each action starts and ends: 29
        /// while action 9 fetches each search hit, 30 while ApplySort runs a SORT, and 56 during
        /// the second FETCH of action 19, which reads RFC822.HEADER together with BODYSTRUCTURE.
        /// </summary>
        private int actionMode = 0;
        private string customCommand = "";
        private string mailbox = "Inbox";
        private string mailboxFlags = "";
        private string transferEncoding = "";
        private string messageCharset = "";
        private string contentType = "";
        private int messageCount = 0;
        private string messageDate = "";
        private string internalDate = "";
        private string messageFlags = "";
        private string fromAddress = "";
        /// <summary>
        /// Maximum number of headers AddHeader keeps; -1 keeps all of them.
        /// </summary>
        private int headerLimit = -1;
        /// <summary>
        /// Headers of the current message or MIME part as MailHeader entries, filled by
        /// ParseHeaders; BuildHeaderText turns them back into text for APPEND.
        /// </summary>
        private DirEntryList headers = new DirEntryList();
        private string messageUid = "";
        private string inReplyTo = "";
        private string envelopeMessageId = "";
        private string replyTo = "";
        private string senderAddress = "";
        private string messageSet = "";
        private string fetchedGmailMsgId = "";
        private string fetchedGmailThreadId = "";
        private string fetchedGmailLabels = "";
        /// <summary>
        /// The FETCH parsers assign messageSize and messageSizeLong together. The MessageSizeLong
        /// option writes only the long one, and ClearMessageInfo resets only messageSize.
        /// </summary>
        private long messageSize = 0;
        private long messageSizeLong = 0;
        private string subject = "";
        /// <summary>
        /// Raw bytes of the message body, either fetched by actions 21 and 22 or set by
        /// WriteMessageBody; ReadMessageBody decodes them with messageTextCharset when that is set.
        /// </summary>
        private MemoryBuffer messageText = new MemoryBuffer();
        private string messageTextCharset = "";
        private string newMailboxName = "";
        private string partId = "";
        private string password = "";
        /// <summary>
        /// Flat alias table built by SetCharsetAliases. Even slots hold a charset name as it may
        /// appear in a message, and the following odd slot holds the name ResolveCharset
        /// substitutes for it. Null means no aliases.
        /// </summary>
        private string[] charsetAliases = null;
        private int recentCount = 0;
        private string mimePartHeaders = "";
        private string searchCriteria = "";
        private string sortCriteria = "";
        private string capabilities = "";
        private string fetchInfoResponse = "";
        /// <summary>
        /// FETCH item list used by action 19 (through GetFetchItems) and by the per-result FETCH of
        /// action 9. SetProfile replaces it with a list that adds the Gmail items, and
        /// ParseFetchResponse checks it for BODY to drop replies that carry no body structure.
        /// </summary>
        private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
        private bool idleEnabled = false;
        private bool disconnectAfterIdle = false;
        private bool suppressEvents = false;
        private bool useUids = false;
        private bool peek = false;
        private string user = "";
        /// <summary>
        /// Untagged SEARCH or SORT line kept by ExecuteCommand during action 9, for example "*
        /// SEARCH 4 7". Its first two tokens are skipped when the numbers are read, and action 9
        /// sets it to an empty string before sending.
        /// </summary>
        private string searchResponse = null;
        private bool mailboxSelected = false;
        private bool secure = false;
        private bool foldHeaders = false;
        private long rangeStart = 0;
        private long rangeEnd = 0;
        private bool ignoreEmptyHeaderFields = false;
        private bool autoDecodeText = false;
        private bool decodeText = false;
        private bool autoDecodeHeaders = true;
        private bool alwaysReturnUids = false;
        private bool skipFetchAfterSearch = false;
        private string uidValidity = "";
        private string authorizationIdentity = "";
        private string partTransferEncoding = "";
        private string partCharset = "";
        /// <summary>
        /// Last tag number sent. ExecuteCommand increments it before each command, so tags start at
        /// 1 after a reset, and SendLine checks replies against its current value.
        /// </summary>
        private int commandTag = 0;
        /// <summary>
        /// These three limits cap how many parts, message entries and folders are kept in their
        /// lists: -1 keeps all, 0 keeps none, and a positive n keeps the first n. Events are raised
        /// whatever the limit.
        /// </summary>
        private int messagePartLimit = -1;
        private int messageInfoLimit = -1;
        private int mailboxLimit = -1;
        private DirEntryList recipients = new DirEntryList();
        private DirEntryList messageParts = new DirEntryList();
        private DirEntryList gmailMessages = new DirEntryList();
        private DirEntryList folders = new DirEntryList();
        /// <summary>
        /// When true, mailbox names pass through codec on the way out (EncodeMailboxName) and on
        /// the way in (DecodeMailboxName); when false they are sent and reported as given.
        /// </summary>
        private bool utf7MailboxNames = true;
        /// <summary>
        /// Shared by EncodeMailboxName, DecodeMailboxName and DecodeContent; ResetFields replaces
        /// it and calls codec.ya(true) on the new instance.
        /// </summary>
        private CipherTransform codec = new CipherTransform(null, new object());
        /// <summary>
        /// Date text for APPEND; action 10 wraps it in double quotes unless it already starts or
        /// ends with one.
        /// </summary>
        private string appendDateTime = "";

        /// <summary>
        /// Attribute used by the STORE command; FLAGS is used when this is empty.
        /// </summary>
        protected internal string storeAttribute = ""; 

        private bool useAttachmentNameParam = false;

        /// <summary>
        /// Value stored together with storeAttribute.
        /// </summary>
        protected internal string storeValue = "";

        /// <summary>
        /// Set only when the constructor or AttachEventSink receives an ImapEventSink. While it is
        /// null, the On... relays only do their list bookkeeping and raise nothing.
        /// </summary>
        ImapEventSink eventSink;
        private string profile = "";
        /// <summary>
        /// Compared with the start of each line while currentAction is 55; a matching line ends the
        /// IDLE exchange and clears this tag.
        /// </summary>
        private string idleTag = "";
        private string gmailSearchString = "";
        private string gmailSearchId = "";
        private string gmailSearchThreadId = "";
        private string gmailSearchLabels = "";
        private string gmailMessageId = "";
        private string gmailMessageThreadId = "";
        private string gmailMessageLabels = "";
        private bool includeHeaders = false;
        private bool fetchTextAndHeaders = false;
        private bool sendIdCommand = false;
       #endregion
       #region Methods

        /// <summary>
        /// Both arguments go to the base class. The first is also kept as eventSink when it is an
        /// ImapEventSink, and then every field is set to its default.
        /// </summary>
        public ImapClient(object z, object aa) : base(z, aa) {
			if (z is ImapEventSink)
			{
				eventSink = (ImapEventSink) z;
			} 
			ResetFields();
        }

        /// <summary>
        /// Used to reset class.
        /// </summary>
        public override void ResetSession() {
            ResetFields();
        }

        /// <summary>
        /// Restores each field listed here to its construction default. charsetAliases, profile,
        /// disconnectAfterIdle, idleTag and the Gmail search and message fields are not in the
        /// list, so they keep their values across ResetSession.
        /// </summary>
        private void ResetFields() {

            aclIdentifier = "";
            aclRights = "";
            currentAction = 0;
            actionMode = 0;
            customCommand = "";
            mailbox = "Inbox";
            mailboxFlags = "";
            transferEncoding = "";
            messageCharset = "";
            contentType = "";
            messageCount = 0;
            messageDate = "";
            internalDate = "";
            messageFlags = "";
            fromAddress = "";
            headerLimit = -1;
            headers = new DirEntryList();
            messageUid = "";
            inReplyTo = "";
            envelopeMessageId = "";
            replyTo = "";
            senderAddress = "";
            messageSet = "";
            fetchedGmailMsgId = "";
            fetchedGmailThreadId = "";
            fetchedGmailLabels = "";
            messageSize = 0;
            messageSizeLong = 0;
            subject = "";
            messageText = new MemoryBuffer();
            messageTextCharset = "";
            newMailboxName = "";
            partId = "";
            password = "";
            recentCount = 0;
            mimePartHeaders = "";
            searchCriteria = "";
            sortCriteria = "";
            capabilities = "";
            fetchInfoResponse = "";
            fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
            idleEnabled = false;
            useUids = false;
            peek = false;
            user = "";
            searchResponse = null;
            mailboxSelected = false;
            secure = false;
            foldHeaders = false;
            suppressEvents = false;
            rangeStart = 0;
            rangeEnd = 0;
            ignoreEmptyHeaderFields = false;
            decodeText = false;
            autoDecodeText = false;
            autoDecodeHeaders = true;
            alwaysReturnUids = false;
            uidValidity = "";
            skipFetchAfterSearch = false;
            authorizationIdentity = "";
            partTransferEncoding = "";
            partCharset = "";
            commandTag = 0;
            messagePartLimit = -1;
            messageInfoLimit = -1;
            mailboxLimit = -1;
            recipients = new DirEntryList();
            messageParts = new DirEntryList();
            gmailMessages = new DirEntryList();
            folders = new DirEntryList();
            utf7MailboxNames = true;
            codec = new CipherTransform(null, new object());
            appendDateTime = "";
            useAttachmentNameParam = false;
            storeAttribute = "";
            storeValue = "";
            includeHeaders = false;
            fetchTextAndHeaders = false;
            sendIdCommand = false;
            na(ConfigBase.b);
            codec.ya(true);
            // A CryptoException from nq(143) is swallowed so the reset always completes; cgo is
            // then set to 143 either way.
            try {
                nq(143);
            }
            catch (CryptoException) {
            }
            cgo = 143;
        }

        public override void AttachEventSink(object z) {
            if (z is ImapEventSink)
            {
				eventSink = (ImapEventSink) z;
			}
            base.AttachEventSink(z);
        }

        /// <summary>
        /// Set the authentication mechanism to use when authenticating.
        /// </summary>
        public override void ApplyProtocolFlag(int value) {
            // Value 6 also sets base.T before the base class records the value; every other value
            // goes to the base unchanged.
            if (value == 6) {
                base.T = true;
            }
            base.ApplyProtocolFlag(value);
        }

        /// <summary>
        /// Sets the encoding mode.
        /// </summary>
        public override void SetEncodingMode(int value) {
            // The base records the mode first. Mode 0 then passes null to j.M and mode 1 passes
            // the ISO-2022-JP charset name; any other mode leaves j untouched.
            base.SetEncodingMode(value);
            if (value == 0) {
                ((ConfigBase)this).j.M(null);
            } else if (value == 1) {
                ((ConfigBase)this).j.M("ISO-2022-JP");
            }
        }

        /// <summary>
        /// Named get/set dispatcher. propid.a selects the name, and propid.P() true means a read,
        /// which returns the current value as text. A write stores the parsed value and falls
        /// through to return "". Names tested together with a direction (IsIDLING, the Gmail label
        /// actions, GmailId, GmailLabels, GmailThreadId) go to the base handler when used the other
        /// way. A written PrivateSimpleSearch does nothing, and unknown names go to the base class.
        /// </summary>
        protected internal override string HandleOption(SettingReader propid) {
            if (propid.a("AlwaysReturnUIDs")) {
                if (propid.P()) {
                    return alwaysReturnUids.ToString();
                }
                alwaysReturnUids = propid.l();
            } else if (propid.a("PrivateSimpleSearch")) {
                if (propid.P()) {
                    // Reading runs a full search with the stored searchCriteria and returns the
                    // result numbers as text; see SimpleSearch.
                    return SimpleSearch();
                }
            } else if (propid.a("FetchOption")) {
                if (propid.P()) {
                    return fetchOption;
                }
                fetchOption = propid.x();
            } else if (propid.a("EnableIMAPIDLE")) {
                if (propid.P()) {
                    return idleEnabled.ToString();
                }
                idleEnabled = propid.l();
            } else if (propid.a("MessagePartLimit")) {
                if (propid.P()) {
                    // string.Concat turns the int into text, so the unlimited value reads back as
                    // "-1".
                    return string.Concat(messagePartLimit);
                }
                messagePartLimit = propid.E();
            } else if (propid.a("MessageInfoLimit")) {
                if (propid.P()) {
                    return string.Concat(messageInfoLimit);
                }
                messageInfoLimit = propid.E();
            } else if (propid.a("MailboxLimit")) {
                if (propid.P()) {
                    return string.Concat(mailboxLimit);
                }
                mailboxLimit = propid.E();
            } else if (propid.a("HeaderLimit")) {
                if (propid.P()) {
                    return string.Concat(headerLimit);
                }
                headerLimit = propid.E();
            } else if (propid.a("IgnoreEmptyHeaderFields")) {
                if (propid.P()) {
                    return ignoreEmptyHeaderFields.ToString();
                }
                ignoreEmptyHeaderFields = propid.l();
            } else if (propid.a("AuthorizationIdentity")) {
                if (propid.P()) {
                    return authorizationIdentity;
                }
                authorizationIdentity = propid.x();
            } else if (propid.a("AutoDecodeText")) {
                if (propid.P()) {
                    return autoDecodeText.ToString();
                }
                autoDecodeText = propid.l();
            } 
            else if (propid.a("AutoDecodeHeaders")) {
                if (propid.P()) {
                    return GetAutoDecodeHeaders().ToString();
                }
                SetAutoDecodeHeaders(propid.l());
            } else if (propid.a("FetchAfterSearch")) {
                if (propid.P()) {
                    // Stored inverted: FetchAfterSearch True means skipFetchAfterSearch is false,
                    // so action 9 fetches every search hit.
                    return (!skipFetchAfterSearch).ToString();
                }
                skipFetchAfterSearch = !propid.l();
            } else if (propid.a("MessageSizeLong")) {
                if (propid.P()) {
                    return string.Concat(messageSizeLong);
                }
                // Only messageSizeLong changes here; messageSize keeps its value.
                messageSizeLong = propid.g();
            } else if (propid.a("FetchMessageMIMEPartHeaders")) {
                if (propid.P()) {
                    return "";
                }
                // Writing this name runs action 51 for the part spec passed in and returns the
                // MIME header text it read instead of ""; reading returns "".
                FetchMimeHeaders(propid.H());
                return mimePartHeaders;
            }
			 else if (propid.a("UTF7MailboxNames")) {
                if (propid.P()) {
                    return utf7MailboxNames.ToString();
                }
                utf7MailboxNames = propid.l();
            }
			else if (propid.a("AppendToMailboxDateTime")) {
                if (propid.P()) {
                    return appendDateTime;
                }
                appendDateTime = propid.x();
            } else if (propid.a("UseAttachmentNameParam")) {
                if (propid.P()) {
                    return useAttachmentNameParam.ToString();
                }
                useAttachmentNameParam = propid.l();
            } else if (propid.a("AuthMechanism")) {
                if (propid.P()) {
                    return string.Concat(KC());
                }
                // Writing goes through ApplyProtocolFlag, so value 6 also sets base.T; reading
                // reports KC().
                ApplyProtocolFlag(propid.E());
            } 
			else if (propid.a("IncludeHeaders")) {
                if (propid.P()) {
                    return includeHeaders.ToString();
                }
                includeHeaders = propid.l();
            }
			else if (propid.a("FetchTextAndHeaders")) {
                if (propid.P()) {
                    return fetchTextAndHeaders.ToString();
                }
                fetchTextAndHeaders = propid.l();
            }
			 else if (propid.a("SendIDCommand")) {
                if (propid.P()) {
                    return sendIdCommand.ToString();
                }
                sendIdCommand = propid.l();
            } 
            else if (propid.a("CharsetAlias")) {
                if (propid.P()) {
                    return GetCharsetAliases();
                }
                SetCharsetAliases(propid.x());
            } else if (propid.a("FetchMessageInfoResp")) {
                if (propid.P()) {
                    return GetFetchInfoResponse();
                }
                // Writing parses the given FETCH response text with events suppressed. The message
                // fields and the message list are filled as if the text had come from the server.
                ParseFetchInfoResponse(propid.x());
            } else if (propid.a("MessageHeadersStringFolded"))
            {
                if (propid.P())
                {
                    if (!foldHeaders)
                    {
                        return "False";
                    }
                    return "True";
                }
                foldHeaders = propid.l();
            }
            else if (propid.a("IsIDLING") && propid.P()) {
                // True only while sQ() holds and the running action is 52 or 53; any other state
                // reads False.
                if (sQ()) {
                    if (currentAction == 52 || currentAction == 53) {
                        return "True";
                    }
                }
                return "False";
            } else if (propid.a("Profile"))
            {
               if (propid.P())
               {
                  return profile;
               }
               // Goes through SetProfile, so the FETCH item list changes and an unknown profile
               // throws.
               SetProfile(propid.H());
            }
            else if (propid.a("GmailMessageLabels"))
            {
               if (propid.P())
               {
                  return gmailMessageLabels;
               }
               gmailMessageLabels = propid.H();
            }
            else if (propid.a("GmailMessageId"))
            {
               if (propid.P())
               {
                  return gmailMessageId;
               }
               gmailMessageId = propid.H();
            }
            else if (propid.a("GmailMessageThreadId"))
            {
               if (propid.P())
               {
                  return gmailMessageThreadId;
               }
               gmailMessageThreadId = propid.H();
            }
            else if (propid.a("GmailSearchCriteriaString"))
            {
               if (propid.P())
               {
                  return gmailSearchString;
               }
               gmailSearchString = propid.H();
            }
            else if (propid.a("GmailSearchCriteriaId"))
            {
               if (propid.P())
               {
                  return gmailSearchId;
               }
               gmailSearchId = propid.H();
            }
            else if (propid.a("GmailSearchCriteriaThreadId"))
            {
               if (propid.P())
               {
                  return gmailSearchThreadId;
               }
               gmailSearchThreadId = propid.H();
            }
            else if (propid.a("GmailSearchCriteriaLabels"))
            {
               if (propid.P())
               {
                  return gmailSearchLabels;
               }
               gmailSearchLabels = propid.H();
            }
            else if (propid.a("GmailResetMessageLabels") && propid.P())
            {
               // Reading this name stores gmailMessageLabels as the labels of the messages in
               // messageSet (action 23). Reading GmailUnsetMessageLabels removes them (action 25),
               // and writing GmailAddMessageLabels adds the given labels (action 24).
               ResetGmailLabels();
            }
            else if (propid.a("GmailAddMessageLabels") && !propid.P())
            {
               AddGmailLabels(propid.H());
            }
            else if (propid.a("GmailUnsetMessageLabels") && propid.P())
            {
               UnsetGmailLabels();
            }
            else if (propid.a("GmailId") && propid.P())
            {
               // propid.r() supplies the index into gmailMessages, and these three reads return
               // c(), D() and E() of the GmailMessage stored at that index by OnMessageFound.
               return ((GmailMessage)gmailMessages[propid.r()]).c();
            }
            else if (propid.a("GmailLabels") && propid.P())
            {
               return ((GmailMessage)gmailMessages[propid.r()]).D();
            }
            else if (propid.a("GmailThreadId") && propid.P())
            {
               return ((GmailMessage)gmailMessages[propid.r()]).E();
            }
            else
            {
                return base.HandleOption(propid);
			}
            return "";
        }

        /// <summary>
        /// Connects and checks the capabilities of the IMAP server.
        /// </summary>
        public override void CheckCapabilities() {
            // Action 2 connects when needed and authenticates. HasCapability runs CAPABILITY
            // (action 54) only the first time it is asked, so the ID command and the Gmail check
            // together cost at most one extra round trip.
            this.RunAction(2);
            if (sendIdCommand && HasCapability("ID")) {
                // Sent through SendCommand, so it runs as custom action 28 and must get a tagged
                // OK.
                string s = "ID (\"name\" \"IPWorksIMAP\")";
                SendCommand(s);
            }
            // A Gmail profile requires the X-GM-EXT-1 extension; without it the session is logged
            // out before CryptoException 635 is thrown.
            if (profile.Contains("gmail") && !HasCapability("X-GM-EXT-1")) {
                Logout();
                throw new CryptoException(635, "Gmail extensions are not supported: Connection aborted.");
            }
        }

        /// <summary>
        /// Returns the UIDs of matching/sorted messages from the last SEARCH or SORT performed.
        /// </summary>
        private string SimpleSearch() {            
            // Setting skipFetchAfterSearch makes action 9 report only the numbers instead of
            // fetching each message, and the finally block restores it. The reply keeps its
            // untagged prefix, so the text after the second space is returned: "* SEARCH 3 5 9"
            // gives "3 5 9". "* SEARCH" with no hits has a single space and gives "". A SORT reply
            // such as "* SORT 9 3" is cut the same way.
            skipFetchAfterSearch = true;
            try {
                Search(searchCriteria);
                int j = searchResponse.IndexOf(" ", StringComparison.Ordinal);
                if (j == -1) {
                    return "";
                }
                j = searchResponse.IndexOf(" ", j + 1, StringComparison.Ordinal);
                if (j == -1) {
                    return "";
                }
                return StringUtil.hi(searchResponse, j + 1);
            } finally {
                skipFetchAfterSearch = false;
            }
        }

        /// <summary>
        /// Closes the Connection.
        /// </summary>
        public override void Logout() {
            this.RunAction(3);
        }

        ///<summary>
        ///Stores the flags on the messages specified by MessageSet.
        ///</summary>
        public void StoreFlags() {
            // Without a prefix, BuildStoreArgument sends FLAGS with messageFlags (or
            // storeAttribute with storeValue), so the flags replace those already on the messages
            // in messageSet.
            this.RunAction(23);            
        }	

        /// <summary>
        /// Searches the selected mailbox with the given criteria.
        /// </summary>
        public void Search(string value) {
            // Null becomes "". With sortCriteria set, action 9 sends SORT instead of SEARCH, and
            // an empty criteria string becomes ALL.
            searchCriteria = value != null ? value : "";
            this.RunAction(9);
        }

        /// <summary>
        /// Adds the flags to the messages specified by MessageSet.
        /// </summary>
        public void AddFlags(string value) {
            // The flags are kept in messageFlags, so they stay the current flags after the call
            // and are also used by later StoreFlags, RemoveFlags and APPEND.
            messageFlags = value;
            this.RunAction(24);            
        }

        /// <summary>
        /// Removes the flags on the messages specified by MessageSet.
        /// </summary>
        public void RemoveFlags() {
            // Removes the flags currently in messageFlags, or storeValue under storeAttribute when
            // storeAttribute is set.
            this.RunAction(25);            
        }

        /// <summary>
        /// Fetches the MIME headers of the given message part.
        /// </summary>
        public void FetchMimeHeaders(string value) {
            // The part spec travels as DoAction's second argument instead of through a field and
            // becomes BODY[spec.MIME].
            DoAction(51, value);
        }

        /// <summary>
        /// Sends a user-specified command to the IMAP server after authentication.
        /// </summary>
        public void SendCommand(string value) {
            customCommand = value != null ? value : "";
            // When IDLE is enabled and hm matches the command against IDLE, action 52 sends the
            // IDLE command itself; customCommand is still updated but not sent in that case.
            if (idleEnabled && StringUtil.hm(value, "IDLE")) {
                this.RunAction(52);
            } else {
                this.RunAction(28);
            }
        }

        /// <summary>
        /// Specifies the mailbox that messages will be selected from or copied to.
        /// </summary>
        public void SetMailboxName(string value) {
            mailbox = value != null ? value : "";
        }

        /// <summary>
        /// The number of records in the GmailArray array.
        /// </summary>
        public int GetGmailMessageCount() {
            return gmailMessages.Count;
        }

        /// <summary>
        /// The number of records in the MessageArray array.
        /// </summary>
        public int GetPartCount() {
            return messageParts.Count;
        }

        /// <summary>
        /// The number of records in the MailboxArray array.
        /// </summary>
        public int GetFolderCount() {
            return folders.Count;
        }

        public string GetHostName() {
            return this.se();
        }

        public void SetMessageRange(string value) {
            TO(value);
        }

        /// <summary>
        /// Flags of the current message.
        /// </summary>
        public string GetFlags() {
            return messageFlags;
        }

        /// <summary>
        /// A UID or set of UIDs for the remote message(s) this operation will apply to.
        /// </summary>
        public string GetMessageSet() {
            return messageSet;
        }

        /// <summary>
        /// A UID or set of UIDs for the remote message(s) this operation will apply to.
        /// </summary>
        public void SetMessageSet(string value) {
            // A new or null set clears transferEncoding and partTransferEncoding, so a later fetch
            // does not decode with an encoding learned for other messages. Setting the same value
            // keeps them.
            if (value == null || !value.Equals(this.messageSet)) {
                transferEncoding = partTransferEncoding = "";
            }

            this.messageSet = value != null ? value : "";
        }

        /// <summary>
        /// Full text of the email message as an Internet MIME-formatted string.
        /// </summary>
        public string ReadMessageBody() {
            // Fetched bytes carry messageTextCharset, which is mapped through ResolveCharset
            // first. Bytes set by WriteMessageBody have no charset and are turned back into text
            // by j.o.
            try {
                if (messageTextCharset.Length > 0) {
                    return StringUtil.hN(messageText.t(), ResolveCharset(messageTextCharset));
                }
                return ((ConfigBase)this).j.o(messageText.t());
            } catch (Exception ex) {
                // A decoding failure is reported through bs with the code and text of the wrapped
                // CryptoException. hN is then called again with a null charset, so the caller
                // still gets text.
                CryptoException c = new CryptoException(ex);
                this.bs(c.H(), c.g());
                return StringUtil.hN(messageText.t(), null);
            }
        }

        /// <summary>
        /// Full text of the email message as an Internet MIME-formatted string.
        /// </summary>
        public void WriteMessageBody(string value) {
            string v = value != null ? value : "";
            // Clearing messageTextCharset makes ReadMessageBody use the j.o path for these bytes,
            // matching the j.V call that produced them.
            messageText.B(((ConfigBase)this).j.V(v));
            messageTextCharset = "";
        }

        /// <summary>
        ///  If set, text content is decoded from the specified charset when parsed.
        /// </summary>
        public void SetDecodeText(bool value)
        {
            // Turns on both flags: decodeText enables decoding of fetched parts, and
            // autoDecodeText also decodes full message text in action 21 (see WriteBodyLine).
            decodeText = value;
            autoDecodeText = value;
        }

        /// <summary>
        /// Automatically decodes message headers/attachment names as they are received.
        /// </summary>
        public void SetAutoDecodeHeaders(bool value) {
            autoDecodeHeaders = value;
        }

        /// <summary>
        /// Automatically decodes message headers/attachment names as they are received.
        /// </summary>
        public bool GetAutoDecodeHeaders() {
            return autoDecodeHeaders;
        }

        public void SetSecure(bool value) {
            secure = value;
        }

        /// <summary>
        /// Password used to log in.
        /// </summary>
        public void SetPassword(string value) {
            password = value != null ? value : "";
        }

        /// <summary>
        /// Sort criteria.
        /// </summary>
        public string GetSortCriteria() {
            if (sortCriteria == null) {
                return "";
            }

            return sortCriteria;
        }

        /// <summary>
        /// Sort criteria.
        /// </summary>
        public void SetSortCriteria(string value) {
            if (value == null) {
                value = "";
            }

            // Outer parentheses are removed one pair per pass: the cut starts after the leading
            // '(' and ends before the final ')' when there is one. ApplySort and action 9 put the
            // parentheses back, so the field holds the criteria without outer parentheses.
            while (value.StartsWith("(")) {
                int length = value.Length;
                if (value[length-1] == ')') {
                    length--;
                }

                value = StringUtil.c(value, 1, length);
            }

            sortCriteria = value;
        }

        /// <summary>
        /// User name used to log in.
        /// </summary>
        public void SetUserName(string value) {
            user = value != null ? value : "";
        }

        protected internal override int GetIdleTimeout() {
            return 0;
        }

        /// <summary>
        /// Reads one logical response into w. Actions 21 and 22 get single lines, because
        /// ParseMessageFetch reads the literal body itself. Otherwise a line ending in "}"
        /// announces a literal of n bytes: the line, a CRLF and exactly n following bytes are
        /// appended, and the next line is read, until a line without an announcement arrives. For
        /// "* 1 FETCH (RFC822.HEADER {342}" followed by 342 bytes and ")", w holds all three
        /// joined. cgw.GL is reset in finally even when reading fails.
        /// </summary>
        internal override void ReadResponse() {
            try {
                cgw.GL(true);
                if (currentAction == 21 || currentAction == 22) {
                    base.ReadResponse();
                    return;
                }

                HeaderWriter data = new HeaderWriter();
                while (true) {
                    base.ReadResponse();
                    data.dQ(w);
                    if (!w.EndsWith("}")) {
                        break;
                    }

                    int ptr = w.LastIndexOf("{")+1;
                    // The text between the last '{' and the closing '}' is the literal size;
                    // int.Parse throws on anything that is not a number.
                    int size = int.Parse(StringUtil.c(w,ptr, w.Length - 1));
                    data.dQ("\r\n");

                    h[1].h = size;

                    if (size > 0) {
                        // Action 19 collects literals silently; other actions report each literal
                        // as a message with start, chunk and end events.
                        if (currentAction != 19) {
                            OnMessageStart(1);
                        }

                        this.na(ConfigBase.Q);
                        // Reading happens under gwt, so no other action can start while the
                        // literal is drained. Each pass asks for at most CL() bytes and advances i
                        // only by the bytes actually available in cgg, so a short read loops
                        // again. OnBodyChunk receives the running total i as its position.
                        lock(gwt) {
                            int i = 0;
                            while (i < size) {
                                int packet_size = size - i;
                                packet_size = Math.Min(packet_size, this.CL());

                                cgw.GJ(packet_size);
                                this.RX(true);
                                vO();

                                if (cgg.r() > 0) {
                                    int actual_data_size = Math.Min(packet_size, cgg.r());
                                    i += actual_data_size;
                                    string s2 = StringUtil.bW(cgg.hy(0, actual_data_size));
                                    cgg.W(0, actual_data_size);
                                    if (currentAction != 19) {
                                        this.OnBodyChunk(1, i, s2);
                                    }
                                    data.dQ(s2);
                                }
                            }
                            this.RX(false);
                        }
                        if (currentAction != 19) {
                            this.OnMessageEnd(1);
                        }

                        // After the literal, cgw.GJ(0) and na(ConfigBase.b) are called before the
                        // next line is read.
                        cgw.GJ(0);
                        this.na(ConfigBase.b);
                    }
                }

                w = data.V();
            }
            finally {
                cgw.GL(false);
            }
        }

        /// <summary>
        /// Any parse failure, including null, non-numeric text and overflow, yields 0, which
        /// callers then use as an ordinary count or size.
        /// </summary>
        internal static int ParseInt(string s) {
            try {
                return (int)int.Parse(s);
            } catch (Exception) {
                return 0;
            }
        }

        internal static long ParseLong(string s) {
            try {
				return (long)long.Parse(s);
            } catch (Exception) {
                return 0;
            }
        }

        /// <summary>
        /// data is a parenthesized list of name/value tokens such as ("CHARSET" "UTF-8" "NAME"
        /// "a.txt"). Tokens are taken in pairs, and the header-decoded value of the first name
        /// matched by hm is returned. No match, or a trailing name without a value, yields "".
        /// </summary>
        private string FindParameter(byte[] data, string s2) {
            ByteTokenizer parser = new ByteTokenizer(data, true);
            while (parser.E()) {
                string entry = ToText(parser.k());
                if (!parser.E()) {
                    return "";
                }

                string value = ToText(parser.k());
                if (StringUtil.hm(entry, s2)) {
                    return DecodeHeaderValue(value);
                }
            }
            return "";
        }

        /// <summary>
        /// The empty loop advances over tokens while the last one is still a parenthesized list, so
        /// for a multipart structure ((part)(part) "MIXED" ...) it stops on the subtype token. That
        /// token is written into s by ByteTokenizer.E; when no token is left, s stays empty.
        /// </summary>
        private string GetMultipartSubtype(byte[] data) {
            byte[] res = null;
            MemoryBuffer s = new MemoryBuffer();
            for (ByteTokenizer parser = new ByteTokenizer(data, true); parser.E() && (res == null || res[0] == (byte)'('); res = parser.c(false)) {
            }

            if (res != null) {
                ByteTokenizer.E(res, 0, s);
            }

            return s.S();
        }

        /// <summary>
        /// j.x is used when j.W() returns non-empty text; otherwise StringUtil.bW converts the
        /// bytes.
        /// </summary>
        private string ToText(byte[] data) {
            if (((ConfigBase)this).j.W().Length > 0) {
                return ((ConfigBase)this).j.x(data, 0, data.Length);
            }
            return StringUtil.bW(data);
        }

        /// <summary>
        /// Handles one untagged reply of SELECT, EXAMINE, NOOP or IDLE. After "*", "FLAGS (...)"
        /// sets mailboxFlags, and "172 EXISTS" and "3 RECENT" set the counts. "OK [UIDVALIDITY 42]
        /// ..." sets uidValidity to the trimmed text between the keyword and the next ']', here
        /// "42". Other lines are ignored.
        /// </summary>
        private void ParseSelectResponse() {
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w));
            parser.k();
            string s = ToText(parser.k());
            string s1 = ToText(parser.k());
            if (StringUtil.hm(s, "FLAGS")) {
                mailboxFlags = s1;
            } else if (StringUtil.hm(s1, "EXISTS")) {
                messageCount = ParseInt(s);
            } else if (StringUtil.hm(s1, "RECENT")) {
                recentCount = ParseInt(s);
            } else if (StringUtil.hm(s, "OK")) {
                // The keyword search ignores case because it runs on a lowercased copy; the index
                // found is then applied to the original w.
                int ptr = w.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("uidvalidity");
                if (ptr == -1) {
                    return;
                }
                ptr += "uidvalidity".Length;
                int ptr2 = w.IndexOf("]", ptr);
                if (ptr2 == -1) {
                    return;
                }

                uidValidity = StringUtil.c(w, ptr, ptr2).Trim();
            }
        }

        /// <summary>
        /// Counter updates are consumed first. For * LIST (\HasNoChildren) "/" "Sent", the tokens
        /// after "*" and LIST are the attribute list, the hierarchy separator and the name, which
        /// is decoded. OnFolderFound receives them positionally as name, separator and attributes,
        /// whatever its parameter names say.
        /// </summary>
        private void ParseListResponse() {
            if (IsUntaggedUpdate()) {
                return;
            }
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w));
            parser.k();
            parser.k();
            string attr_list = ToText(parser.k());
            string dir_sep = ToText(parser.k());
            string cname = DecodeMailboxName(ToText(parser.k()));
            OnFolderFound(cname, dir_sep, attr_list);
        }

        /// <summary>
        /// Empty input, or text without any '=', clears the table. Otherwise entry i of the comma
        /// list fills slots 2i and 2i+1 with its two '='-separated halves. An entry with a name but
        /// no value maps to "", and an entry that fails the test leaves both slots null.
        /// </summary>
        private void SetCharsetAliases(string aliases) {
            if (StringUtil.al(aliases) || !aliases.Contains("="))
            {
                charsetAliases = null;
                return;
            }

            string[] array = StringUtil.k(aliases, ",", true, false);
            charsetAliases = new string[array.Length * 2];
            for (int i = 0; i < array.Length; i++)
            {
                string[] pair = StringUtil.k(array[i], "=", true, false);
                if (pair.Length == 2 || (pair.Length == 1 && !StringUtil.al(pair[0])))
                {
                    charsetAliases[i * 2] = pair[0];
                    charsetAliases[i * 2 + 1] = pair.Length > 1 ? pair[1] : "";
                }
            }
        }

        /// <summary>
        /// Rebuilds "name=value" text from the table; slots with an empty name add no pair.
        /// </summary>
        private string GetCharsetAliases() {
            if (charsetAliases == null || charsetAliases.Length < 2)
            {
                return "";
            }

            string t = "";
            for (int i = 0; i < charsetAliases.Length - 1; i += 2)
            {
                if (t.Length > 0)
                {
                    t += ",";
                }
                if (!StringUtil.al(charsetAliases[i]))
                {
                    t += charsetAliases[i];
                    t += "=";
                    t += charsetAliases[i + 1];
                }
            }
            return t;
        }

        /// <summary>
        /// suppressEvents keeps OnMessageFound and OnMessagePart from raising events while the
        /// given text is parsed. The lists and message fields are still filled, and the finally
        /// block re-enables events even when parsing throws.
        /// </summary>
        private void ParseFetchInfoResponse(string val) {
            suppressEvents = true;
            try {
                ParseFetchResponse(val);
            } finally {
                suppressEvents = false;
            }
        }

        private string GetFetchInfoResponse() {
            return fetchInfoResponse;
        }

        /// <summary>
        /// Exact, case-sensitive match against the even slots. The first hit returns its odd slot;
        /// otherwise the name comes back unchanged, as it also does for null input, no table, or a
        /// table of fewer than two slots.
        /// </summary>
        private string ResolveCharset(string val) {
            if (charsetAliases == null || charsetAliases.Length < 2 || val == null) {
                return val;
            }

            for (int i = 0; i < charsetAliases.Length - 1; i += 2) {
                if (val.Equals(charsetAliases[i])) {
                    return charsetAliases[i + 1];
                }
            }
            
            return val;
        }

        /// <summary>
        /// An IMAP address is (name route mailbox host). The name is header-decoded, the route is
        /// skipped, and mailbox and host are joined with '@', so ("Box Owner" NIL "box" "host")
        /// gives the name Box Owner and the address box@host.
        /// </summary>
        private Recipient ParseAddress(byte[] data) {
            ByteTokenizer s = new ByteTokenizer(data, true);
            string x = ToText(s.k());
            string name = DecodeHeaderValue(x);
            s.k();
            string mbox = ToText(s.k());
            string host = ToText(s.k());
            string addr = mbox + "@" + host;
            return new Recipient(name, addr, "", 0);
        }

        /// <summary>
        /// NIL or an empty () list gives "". Otherwise the t() text of each address is joined with
        /// ", ", and the loop stops at the first empty element returned by parser.c.
        /// </summary>
        private string ParseAddressListText(byte[] data) {
            data = NilToEmptyBytes(data);
            if (data.Length == 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')')) {
                return "";
            }
            ByteTokenizer parser = new ByteTokenizer(data, true);
            byte[] elem = parser.c(false);
            HeaderWriter sb = new HeaderWriter(ParseAddress(elem).t());
            while ((elem = parser.c(false)).Length != 0) {
                sb.dQ(", ").dQ(ParseAddress(elem).t());
            }
            return sb.V();
        }

        /// <summary>
        /// Same walk as ParseAddressListText but returns the Recipient objects; NIL or () gives an
        /// empty list.
        /// </summary>
        private DirEntryList ParseAddressList(byte[] data) {
            DirEntryList v = new DirEntryList();
            data = NilToEmptyBytes(data);
            if (data.Length == 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')')) {
                return v;
            }
            ByteTokenizer parser = new ByteTokenizer(data, true);
            byte[] elem = parser.c(false);
            v.Add(ParseAddress(elem));
            while ((elem = parser.c(false)).Length != 0) {
                v.Add(ParseAddress(elem));
            }
            return v;
        }

        /// <summary>
        /// Fields are read in IMAP ENVELOPE order: date, subject, from, sender, reply-to, to, cc,
        /// bcc, in-reply-to, message-id. From, sender and reply-to become text. The to, cc and bcc
        /// entries are tagged W(0), W(1) and W(2) in that order and appended to recipients, which
        /// is not cleared here; ParseFetchItems resets it beforehand through ClearMessageInfo.
        /// </summary>
        private void ParseEnvelope(byte[] data) {
            ByteTokenizer parser = new ByteTokenizer(data, true);
            this.messageDate = NilToEmpty(ToText(parser.k()));	//date sent
            subject = DecodeHeaderValue(ToText(parser.k()));		//subject
            fromAddress = ParseAddressListText(parser.c(false));	//from
            senderAddress = ParseAddressListText(parser.c(false));	//sender
            replyTo = ParseAddressListText(parser.c(false));		//reply to
            DirEntryList elems = ParseAddressList(parser.c(false));
            for (int i = 0; i < elems.Count; i++) {
                Recipient d = (Recipient) elems[i];
                d.W(0);
                recipients.Add(d);
            }
            DirEntryList elems2 = ParseAddressList(parser.c(false));
            for (int i = 0; i < elems2.Count; i++) {
                Recipient d = (Recipient) elems2[i];
                d.W(1);
                recipients.Add(d);
            }
            DirEntryList elems3 = ParseAddressList(parser.c(false));
            for (int i = 0; i < elems3.Count; i++) {
                Recipient d = (Recipient) elems3[i];
                d.W(2);
                recipients.Add(d);
            }
            this.inReplyTo = NilToEmpty(ToText(parser.k()));	//in reply to
            envelopeMessageId = NilToEmpty(ToText(parser.k()));	//message id
        }

        private bool IsUntaggedUpdate() {
            return IsUntaggedUpdate("");
        }

        /// <summary>
        /// Looks at the second and third tokens of w, as in "* 12 EXISTS". EXISTS and RECENT update
        /// the counts, and EXPUNGE is consumed. A third token contained in s ("FETCH" during action
        /// 9) also counts as an update. True tells the caller to skip the line.
        /// </summary>
        private bool IsUntaggedUpdate(string s) {
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w));
            parser.k();
            string uid = ToText(parser.k());
            string token = ToText(parser.k());

            if (StringUtil.hm(token, "EXISTS")) {
                messageCount = ParseInt(uid);
                return true;
            }
            else if (StringUtil.hm(token, "RECENT")) {
                recentCount = ParseInt(uid);
                return true;
            }
            else if (StringUtil.hm(token, "EXPUNGE")) {
                return true;
            }
            else if (!StringUtil.al(s) && s.IndexOf(token) >= 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// messageParts is cleared first. A leading '(' marks a multipart body: contentType becomes
        /// multipart/ plus the subtype, and each child list is parsed as part 1, 2, 3 with the
        /// subtype passed down as the multipart mode. Otherwise the body is single-part:
        /// type/subtype, parameters (charset into messageCharset), body id, description, transfer
        /// encoding and size are read in IMAP order, and a part is reported only in mode 56.
        /// </summary>
        private void ParseBodyStructure(byte[] data) {
            ByteTokenizer parser = new ByteTokenizer(data, true);
            messageParts.Clear();
            byte[] elem = parser.c(false);
            if (elem.Length != 0 && elem[0] == '(') {
                string t = GetMultipartSubtype(data);
                contentType = "multipart/" + t;
                int idx = 1;
                while (elem.Length != 0 && (elem[0] == '(')) {
                    ParseBodyPart(elem, idx++.ToString(), t);
                    elem = parser.c(false);
                }
            }
            else {
                contentType = ToText(elem) + "/" + ToText(parser.k());
                byte[] data2 = parser.k();
                messageCharset = FindParameter(data2, "CHARSET");
                // Despite its name, this token is the body id; it is passed in OnMessagePart's
                // ContentId position.
                string att_encoding = NilToEmpty(ToText(parser.k()));
                parser.k();	//description
                transferEncoding = ToText(parser.k());
                elem = parser.k();
                messageSize = messageSizeLong = ParseLong(ToText(elem));
                // Mode 56 is the second FETCH of action 19, which also returned RFC822.HEADER. If
                // headers was already filled from that item, a Content-Disposition starting with
                // attachment supplies the file name, and any other disposition stops the search
                // with no name. The whole message is then reported as part 1.
                if (actionMode == 56) {
                    string filename = "";
                    string s4 = "";

                    for (int i = 0; i < headers.Count; i++) {
                        MailHeader he = (MailHeader) headers[i];
                        if (he.t().Equals("Content-Disposition")) {
                            s4 = he.M();
                            if (!s4.StartsWith("attachment")) {
                                break;
                            }

                            DirEntryList ici = HeaderParser.c(s4);
                            for (int j = 0; j < ici.Count; j++) {
                                HeaderParser p = (HeaderParser) ici[j];
                                if (p.E("filename")) {
                                    filename = p.B();
                                }
                            }
                            break;
                        }
                    }

                    string att_data = ToText(ExpandLiterals(data2));
                    OnMessagePart("1", messageSize, contentType, filename, transferEncoding, att_data, "", att_encoding, s4);
                }
            }
        }

        /// <summary>
        /// Replaces IMAP literals inside a structure. Where "{n}" is followed by CRLF and n is
        /// positive, the announcement and the CRLF are dropped and the literal bytes kept. Any
        /// other "{...}" text is copied as it stands and scanning resumes after it, and a '{' with
        /// no later '}' is copied alone. Input lacking either brace is returned as the same array.
        /// </summary>
        private byte[] ExpandLiterals(byte[] data) {
            int idx = 0;
            byte[] b = new byte[] {(byte)'{'};
            byte[] cb = new byte[] {(byte)'}'};

            if (data.Length == 0 || MemoryBuffer.x(data, b, 0) < 0 || MemoryBuffer.x(data, cb, 0) < 0) {
                return data;
            }

            MemoryBuffer res = new MemoryBuffer();
            while (idx < data.Length) {
                int start = MemoryBuffer.x(data, b, idx);
                if (start >= idx) {
                    res.P(data, idx, start);
                    int end = MemoryBuffer.x(data, cb, start);
                    if (end > start) {
                        idx = end + 1;
                        int size = ParseInt(StringUtil.x(data, start + 1, end-start-1));
                        if (size > 0 && data[idx] == '\r' && data[idx + 1] == '\n') {
                            res.P(data, idx + 2, idx + size);
                        } else {
                            res.P(data, start, idx);
                            continue;
                        }
                        idx += size;
                    }
                    else {
                        res.P(data, start, start + 1);
                        idx = start + 1;
                    }
                }
                else {
                    res.P(data, idx, data.Length);
                    break;
                }
            }

            return res.t();
        }

        /// <summary>
        /// Recursive walk of one body part; s is the part number so far and t the parent's
        /// multipart subtype. Nested lists are children numbered s.1, s.2 and so on. A leaf is read
        /// in IMAP order: type/subtype (lowercased), parameters, id, description, encoding, size,
        /// then type-specific extras. The names att_encoding and att_id are swapped against their
        /// contents (body id and transfer encoding), but both reach OnMessagePart in the positions
        /// that match their contents.
        /// </summary>
        private void ParseBodyPart(byte[] data, string s, string t) {
            ByteTokenizer parser = new ByteTokenizer(data, true);
            byte[] a = parser.c(false);
            if (a.Length != 0 && a[0] == '(') {
                string st = GetMultipartSubtype(data);
                int idx = 1;
                while (a.Length != 0 && (a[0] == '(')) {
                    string s2 = s.Length != 0 ? s + "." : s;
                    ParseBodyPart(a, (s2 + (idx++)), st);
                    a = parser.c(false);
                }
            }
            else {
                string mime_type = string.Concat(ToText(a).ToLower(System.Globalization.CultureInfo.InvariantCulture), "/", ToText(parser.k()).ToLower(System.Globalization.CultureInfo.InvariantCulture));
                byte[] ba = parser.k();
                byte[] param_value_pair_data = ExpandLiterals(ba);
                string att_data = ToText(param_value_pair_data);
                string att_encoding = NilToEmpty(ToText(parser.k()));
                parser.k();	//description
                string att_id = ToText(parser.k());
                long att_size = ParseLong(ToText(parser.k()));

                byte[] att_finfo = ConfigBase.Q;

                // An attached message carries envelope, body structure and line count after its
                // size. The part itself is reported first, then its body is walked. A single-part
                // body (second byte not '(') is numbered s.1; a multipart body passes s itself, so
                // its children become s.1, s.2. For part 2, the first nested part is 2.1 either
                // way.
                if (StringUtil.hm(mime_type, "message/rfc822")) {
                    parser.k();	//envelope of the attached message
                    byte[] data2 = parser.c(false);
                    parser.k();
                    if (parser.E()) {
                        parser.k();	//MD5
                    }

                    if (parser.E()) {
                        att_finfo = NilToEmptyBytes(parser.k());	//content disposition (file name)
                    }

                    att_finfo = ExpandLiterals(att_finfo);
                    OnMessagePart(s, att_size, mime_type, "", att_id, att_data, t, att_encoding, ToText(att_finfo));

                    if (data2.Length == 0) {
                        return;
                    }

                    string prefix;
                    if (data2.Length > 1 && data2[1] != '(') {
                        prefix = s + ".1";
                    }
                    else {
                        prefix = s;
                    }

                    ParseBodyPart(data2, prefix, "");
                    return;
                }

                // The parameter list without its first and last byte, that is, without the outer
                // parentheses; data shorter than two bytes leaves it empty.
                byte[] param_value_pairs = ConfigBase.Q;
                if (param_value_pair_data.Length - 2 >= 0) {
                    param_value_pairs = new byte[param_value_pair_data.Length - 2];
                    BufferCopier.H(param_value_pair_data, 1, param_value_pairs, 0, param_value_pair_data.Length - 2);
                }

                if (mime_type.StartsWith("text/")) {
                    parser.k();	//lines
                }

                if (parser.E()) {
                    parser.k();	//MD5
                }
                if (parser.E()) {
                    att_finfo = NilToEmptyBytes(parser.k());	//content-disposition
                }
                string att_name = FindParameter(param_value_pairs, "NAME");

                // By default (useAttachmentNameParam false), a filename from Content-Disposition
                // overrides the NAME parameter. When it is true, the disposition is consulted only
                // if NAME is empty and a disposition exists. The first pass looks for FILENAME and
                // the second for the extended FILENAME*, which DecodeExtendedValue decodes when
                // autoDecodeHeaders is set. Each pass feeds the disposition's tokens (the type
                // word, then its parameter list) to FindParameter until one gives a name.
                if (!useAttachmentNameParam || (att_name.Length == 0 && att_finfo.Length != 0)) {
                    //Get file names from filename param of the content-disposition header.
                    string filename = "";
                    bool star = false;
                    while(true) {
                        ByteTokenizer param_value_pairs_parser = new ByteTokenizer(att_finfo, true);
                        while (param_value_pairs_parser.E() && filename.Length == 0) {
                            byte[] att_finfo_data = param_value_pairs_parser.k();
                            filename = FindParameter(att_finfo_data, "FILENAME" + (star ? "*" : ""));
                        }
                        if (filename.Length > 0) {
                            if(star && autoDecodeHeaders) {
                                    filename = DecodeExtendedValue(filename);
                            }
                            break;
                        }

                        if (star) {   
                            break;
                        }
                   
                        star = true;
                    }

                    if(filename.Length > 0) {
                        att_name = filename;
                    }
                }

                att_finfo = ExpandLiterals(att_finfo);
                OnMessagePart(s, att_size, mime_type, att_name, att_id, att_data, t, att_encoding, ToText(att_finfo));
            }
        }

        /// <summary>
        /// Handles extended values of the form charset'language'text. With at least two quotes, the
        /// text before the first is the charset and the text after the last is the value; otherwise
        /// the whole value is used with an empty charset. Each '%' followed by at least two more
        /// characters adds one byte, aP of the next two characters masked to 8 bits, and hN turns
        /// the collected bytes into text with that charset.
        /// </summary>
        private string DecodeExtendedValue(string value) {
            if (StringUtil.al(value)) {
                return value;
            }
            
            int fileNameIndex = value.IndexOf("'");
            int fileNameIndex2 = value.LastIndexOf("'");
            string charset = "";
            if (fileNameIndex != fileNameIndex2 && fileNameIndex != -1 && fileNameIndex2 != -1) {
                charset = StringUtil.c(value, 0, fileNameIndex);
                value = StringUtil.hi(value, fileNameIndex2 + 1);
            }

            if (StringUtil.al(value)) {
                return value;
            }

            byte[] data = StringUtil.hQ(value, ((ConfigBase)this).j.W());				
            MemoryBuffer res = new MemoryBuffer();
            for (int i = 0; i < data.Length; i++) {
                byte c = data[i];
                if (c == ('%') && i + 2 < data.Length) {
                    res.u((byte) (StringUtil.aP(((ConfigBase)this).j.x(data, i + 1, 2)) & 255));
                }
                else {
                    res.u(c);
                }
            }

            return StringUtil.hN(res.t(), charset);
        }

        private void ParseFetchResponseLine() {
            ParseFetchResponse(w);
        }

        /// <summary>
        /// Parses one untagged "* n FETCH (items)" line. Counter updates are skipped; otherwise the
        /// text is kept for FetchMessageInfoResp and the item list is opened as a new tokenizer.
        /// The variable uid holds the sequence number n, which a UID item later overrides. Action
        /// 50 only reads MIME headers. Other actions skip replies without BODY when fetchOption
        /// asks for BODY, such as a FETCH that reports only FLAGS.
        /// </summary>
        private void ParseFetchResponse(string info) {
            if (IsUntaggedUpdate()) {
                return;
            }

            fetchInfoResponse = info;
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(info), false);
            parser.k();
            string uid = ToText(parser.k());
            parser.k();
            parser = new ByteTokenizer(parser.c(false), true);
            if (currentAction != 50) {
                if (fetchOption.Contains("BODY") && !info.Contains("BODY")) {
                    return;
                }

                ParseFetchItems(uid, parser);
                return;
            }
            
            ParseMimeHeaderFetch(parser);
        }

        /// <summary>
        /// Only with decodeText set, and only for the BODY[partId.MIME] item,
        /// Content-Transfer-Encoding and the charset parameter of Content-Type are kept in
        /// partTransferEncoding and partCharset. WriteBodyLine and ParseMessageFetch use them when
        /// that part is fetched next.
        /// </summary>
        private void ParseMimeHeaderFetch(ByteTokenizer parser) {
            int i;
            string token;
            while ((token = ToText(parser.k())).Length > 0) {
                string s = ToText(parser.c(false));
                if (decodeText && StringUtil.hm(token, "BODY[" + partId + ".MIME]")) {
                    HeaderFormatter mimeHeaders = new HeaderFormatter(s);
                    for(i = 0; i < mimeHeaders.x(); i++) {
                        string headername = mimeHeaders.x(i);
                        if (StringUtil.hm(headername,"Content-Transfer-Encoding")) {
                            partTransferEncoding = mimeHeaders.i(i);
                        }
                        else if (StringUtil.hm(headername,"Content-Type")) {
                            DirEntryList ici = HeaderParser.c(mimeHeaders.i(i));
                            for (int j = 0; j < ici.Count; j++) {
                                HeaderParser p = (HeaderParser) ici[j];
                                if (p.E("charset")) {
                                    partCharset = p.B();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the action 51 reply. headers is cleared, the first three tokens ("*", the number
        /// and FETCH) are skipped, and the first BODY item's text is trimmed, stored in
        /// mimePartHeaders and parsed into headers.
        /// </summary>
        private void ParseMimePartHeaders() {
            headers.Clear();
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w));
            parser.k();
            parser.k();
            parser.k();
            parser = new ByteTokenizer(parser.c(false), true);
            string token;
            while ((token = ToText(parser.k())).Length > 0) {
                if (token.StartsWith("BODY")) {
                    string s = ToText(parser.c(false));
                    mimePartHeaders = s.Trim();
                    ParseHeaders(mimePartHeaders);
                    break;
                }
            }
        }

        /// <summary>
        /// Resets the per-message fields before a FETCH is parsed; messageSizeLong and the MIME
        /// part encoding fields keep their values. recipients gets a new list, so a list obtained
        /// earlier is not emptied.
        /// </summary>
        private void ClearMessageInfo() {
            messageUid = "";
            subject = "";
            contentType = "";
            transferEncoding = "";
            inReplyTo = "";
            envelopeMessageId = "";
            messageFlags = "";
            fromAddress = "";
            senderAddress = "";
            replyTo = "";
            messageDate = "";
            internalDate = "";
            messageText = new MemoryBuffer();
            messageTextCharset = "";
            fetchedGmailMsgId = "";
            fetchedGmailThreadId = "";
            fetchedGmailLabels = "";
            headers.Clear();
            messageSize = 0;
            recipients = new DirEntryList();
            messageParts.Clear();
        }

        /// <summary>
        /// Walks the FETCH item pairs and fills the message fields. BODY and BODYSTRUCTURE are both
        /// parsed as structure, RFC822.HEADER fills headers, and X-GM-LABELS is decoded like a
        /// mailbox name. In mode 56 no OnMessageFound is raised, because the first FETCH of action
        /// 19 already reported the same messages.
        /// </summary>
        private void ParseFetchItems(string uid, ByteTokenizer parser) {
            ClearMessageInfo();
            messageUid = uid;
            string token;
            while ((token = ToText(parser.k())).Length > 0) {
                byte[] data = parser.c(false);
                string s = ToText(data);
                if (StringUtil.hm(token, "UID")) {
                    messageUid = s;
                } else if (StringUtil.hm(token, "FLAGS")) {
                    messageFlags = NilToEmpty(s);
                } else if (StringUtil.hm(token, "INTERNALDATE")) {
                    internalDate = NilToEmpty(s);
                } else if (StringUtil.hm(token, "RFC822.SIZE")) {
                    messageSize = messageSizeLong = ParseLong(s);
                } else if (StringUtil.hm(token, "ENVELOPE")) {
                    ParseEnvelope(data);
                } else if (StringUtil.hm(token, "BODY") || StringUtil.hm(token, "BODYSTRUCTURE")) {
                    ParseBodyStructure(data);
                }
                else if (StringUtil.hm(token, "X-GM-THRID")) {
                    fetchedGmailThreadId = NilToEmpty(s);
                }
                else if (StringUtil.hm(token, "X-GM-MSGID")) {
                    fetchedGmailMsgId = NilToEmpty(s);
                }
                else if (StringUtil.hm(token, "X-GM-LABELS")) {
                    fetchedGmailLabels = DecodeMailboxName(NilToEmpty(s));
                }
                else if (StringUtil.hm(token, "RFC822.HEADER")) {
                    ParseHeaders(NilToEmpty(s));
                }
            }

            if(actionMode != 56) {
                OnMessageFound(messageUid, subject, messageDate, fromAddress, messageFlags, messageSize, fetchedGmailMsgId, fetchedGmailThreadId, fetchedGmailLabels);	
            }
        }
           
        /// <summary>
        /// Handles the action 20 reply. Item names are uppercased, UID sets messageUid, and any
        /// BODY... or RFC822... item is parsed as headers, so both BODY.PEEK[HEADER] and
        /// RFC822.HEADER replies work.
        /// </summary>
        private void ParseHeaderFetch() {
            if(IsUntaggedUpdate()) {
                return;
            }
            headers.Clear();
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w), false);
            parser.k();
            parser.k();
            parser.k();
            parser = new ByteTokenizer(parser.c(false), true);
            string token;
            while ((token = ToText(parser.k()).ToUpper(System.Globalization.CultureInfo.InvariantCulture)).Length > 0) {
                string s = ToText(parser.c(false));			
                if (token.Equals("UID")) {
                    messageUid = s;
                } else if (token.StartsWith("BODY") || token.StartsWith("RFC822")) {
                    ParseHeaders(s.Trim());
                }
            }
        }

        /// <summary>
        /// Blank or NIL text is ignored. Lines starting with whitespace are continuations and reach
        /// AddHeader with an empty name, which appends them to the previous header; other lines
        /// split at the first ':'. A line starting with ':' becomes a header only when
        /// ignoreEmptyHeaderFields is set, named by the rest of the line with an empty value;
        /// otherwise it counts as a continuation. With includeHeaders and g() both true, each line
        /// is also passed to r and reported as a body chunk.
        /// </summary>
        private void ParseHeaders(string value) {
            if (value == null || value.Trim().Length == 0 || value.Trim().Equals("NIL")) {
                return;
            }

            int hdrSize = 0;
            if (includeHeaders && this.g()) {
                // value.Length + 4 equals the chunk total when the text has no trailing CRLF: "A:
                // 1\r\nB: 2" is 10 characters, and the chunks are 6, 6 and the final 2, which sum
                // to 14.
                h[1].h = value.Length + 4;
                OnMessageStart(1);
            }

            string[] lines = StringUtil.hc(StringUtil.r(value), "\r\n");
            for (int i = 0; i < lines.Length; i++) {
                if (includeHeaders && this.g()) {
                    try {
                        this.r(StringUtil.hQ(lines[i], ((ConfigBase)this).j.W()), ConfigBase.b);
                    } catch (CryptoException de1) {
                        Ky(de1);
                        GX(de1);
                    }
                    // hdrSize counts each line plus its CRLF and is the position passed to
                    // OnBodyChunk.
                    hdrSize += lines[i].Length + 2;
                    this.OnBodyChunk(1, hdrSize, lines[i] + "\r\n");
                }

                string name = "";
                string value2 = lines[i];
                if (!char.IsWhiteSpace(lines[i][0])) {
                    int ptr = lines[i].IndexOf(":");
                    if (ptr > 0) {
                        name = StringUtil.c(value2, 0, ptr);
                        value2 = StringUtil.hi(value2, ptr + 1);
                    } else if (ptr == 0 && ignoreEmptyHeaderFields){
                        name = StringUtil.hi(value2, ptr +1).Trim();
                        value2 = "";
                    }
                }

                string unfolded = DecodeHeaderValue(value2);
                // The third argument is true when header decoding changed nothing in the trimmed
                // value.
                AddHeader(name, unfolded, unfolded.Equals(value2.Trim()));
            }

            if (includeHeaders && this.g()) {
                try {
                    r(ConfigBase.Q, ConfigBase.b);
                } catch (CryptoException de2) {
                    Ky(de2);
                    GX(de2);
                }
                hdrSize += 2; 
                OnBodyChunk(1, hdrSize, "\r\n");
                OnMessageEnd(1);
            }
        }

        /// <summary>
        /// Encoding 1, which WriteBodyLine uses for base64, goes straight through StringUtil.V. Any
        /// other code (2 for quoted-printable) runs the codec over the bytes of s, and a codec
        /// failure returns the empty ConfigBase.Q array instead of throwing.
        /// </summary>
        private byte[] DecodeContent(int encoding, string s) {
            if (encoding == 1) {
                return StringUtil.V(s);
            }

            codec.g(false);
            codec.q(((ConfigBase)this).j.V(s));
            codec.Z(encoding);
            try {
                codec.gH(1);
            } catch (CryptoException) {
                return ConfigBase.Q;
            }
            return codec.V();
        }

        /// <summary>
        /// Turns one body line into bytes. An encoding applies only with decodeText: action 21 uses
        /// the message's transferEncoding when autoDecodeText is set, and other actions use
        /// partTransferEncoding from an earlier MIME header fetch. A quoted-printable line ending
        /// in '=' is a soft break and gets no CRLF, base64 lines never get one, and 7bit, 8bit,
        /// binary or no encoding keep the text with CRLF appended. An unknown encoding is reported
        /// via bs code 317 and the line is kept as is.
        /// </summary>
        private void WriteBodyLine(string data, int ptr) {
            byte[] byteData = null;
            bool includeLineBreak = true;
            try {
                string attEncoding = "";
                if (decodeText) {	
                    if (currentAction == 21) {
                        if (autoDecodeText) {
                            attEncoding = transferEncoding;
                        }
                    } else {	//action 22 or 50	
                        attEncoding = partTransferEncoding;
                    }
                }
                if (attEncoding != null && attEncoding.Length > 0) {
                    if (StringUtil.hm(attEncoding, "quoted-printable")) {
                        byteData = DecodeContent(2, data);
                        includeLineBreak = !data.EndsWith("=");
                    } else if (StringUtil.hm(attEncoding, "base64")) {
                        byteData = DecodeContent(1, data);
                        includeLineBreak = false;
                    } else if (!StringUtil.hm(attEncoding, "7bit") && !StringUtil.hm(attEncoding, "8bit") && !StringUtil.hm(attEncoding, "binary")) {
                        this.bs(317, "Unknown content encoding \"" + attEncoding + "\".");
                    }
                }
            } catch (CryptoException e) {
                // A CryptoException from the decode step is passed to GX and Ky, and the line is
                // dropped.
                GX(e);
                Ky(e);
                return;
            }

            if (byteData == null) {
                byteData = ((ConfigBase)this).j.V(data);
            }

            if (includeLineBreak) {
                byte[] arr2 = new byte[byteData.Length + 2];
                BufferCopier.H(byteData, 0, arr2, 0, byteData.Length);
                BufferCopier.H(ConfigBase.b, 0, arr2, byteData.Length, 2);
                byteData = arr2;
                // data also gains a CRLF, so the chunk event matches the bytes written. The bytes
                // then go to r when g() is true, else into messageText.
                data = data + ("\r\n");
            }

            if (this.g()) {
                try {
                    r(byteData, ConfigBase.Q);
                } catch (CryptoException de1) {
                    Ky(de1);
                    GX(de1);
                }
            }
            else {
                messageText.a(byteData);
            }

            OnBodyChunk(1, ptr, data);
        }

        /// <summary>
        /// Handles the action 21/22 reply. When w ends in {n}, n body bytes follow as separate
        /// lines and byteDataSize is n. Otherwise the body is inline: parentheses are counted while
        /// quotes and backslash escapes are tracked. When the line is balanced, its last token
        /// becomes the body only if a '"' directly precedes it in w; an empty or unquoted token
        /// ends parsing. An unbalanced line is written as it stands.
        /// </summary>
        private void ParseMessageFetch() {
            if(IsUntaggedUpdate()) {
                return;
            }
            int byteDataSize = -1;
            int dataRead = 0;
            if (w.EndsWith("}")) {
                byteDataSize = int.Parse(StringUtil.c(w, w.LastIndexOf("{") + 1, w.Length - 1));
            } else {
                int open_paren_cnt = 0;
                bool inquote = false;
                for(int i = 0; i < w.Length; i++) {
                    char c = w[i];
                    if (c == '\"') {
                        inquote = !inquote;
                    } 
                    else if (inquote && c == '\\') {
                        i++;
                    }
                    else if (c == '(') {
                        open_paren_cnt++;
                    }
                    else if (c == ')') {
                        open_paren_cnt--;
                    }
                }
                ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w));
                string data = ToText(parser.u());
                if (open_paren_cnt == 0) {
                    if (StringUtil.al(data)) {
                        return;
                    }

                    int idx = w.LastIndexOf(data);
                    if (idx > 0 && w[idx - 1] == '"')
                    {
                        w = data;
                    } 
                    else 
                    {
                        return;
                    }
                }
            }

            messageText = new MemoryBuffer();
            if (this.g() && !includeHeaders) {
                try {
                    if (C.Length != 0) {
                        E(0L);
                    }
                } catch (CryptoException e) {
                    Ky(e);
                    GX(e);
                }
            }

            h[1].h = byteDataSize;
            OnMessageStart(1);
            // Headers are split off only for a full-message fetch (action 21) with
            // fetchTextAndHeaders set and includeHeaders off. Everything up to the first blank
            // line is parsed into headers, and the rest is the body.
            bool includeHeaderInfo = fetchTextAndHeaders && !includeHeaders && currentAction == 21;
            if (byteDataSize < 0) {
                if (includeHeaderInfo && w.Contains("\r\n\r\n")) {
                    int eohPos = w.IndexOf("\r\n\r\n");
                    ParseHeaders(StringUtil.c(w, 0, eohPos));
                    w = StringUtil.hi(w, eohPos + 4);
                }
                WriteBodyLine(w, dataRead);
            }
            else {
				System.Text.StringBuilder headerBuffer = includeHeaderInfo ? new System.Text.StringBuilder() : null;
                // dataRead adds 2 per line for the CRLF the line reader removed, and a line that
                // would overrun is cut to the remaining count. With {10}, "hello" brings dataRead
                // to 7, then "abc)" is cut to "abc" and brings it to 12, which ends the loop.
                // While headers are being collected, lines are buffered until a blank line
                // appears, and only the text after it is written as body.
                while (dataRead < byteDataSize) {
                    ReadResponse();
                    if (dataRead + w.Length > byteDataSize) {
                        w = StringUtil.c(w, 0, byteDataSize - dataRead);
                    }
                    dataRead += w.Length + 2;
                    if (includeHeaderInfo) {
                        headerBuffer.Append(w+"\r\n");
                        int eohPos = headerBuffer.ToString().IndexOf("\r\n\r\n");
                        if (eohPos < 0) {
                            continue;
                        }
                        w = headerBuffer.ToString();
                        ParseHeaders(StringUtil.c(w, 0, eohPos));
                        w = StringUtil.hi(w, eohPos + 4);
                        includeHeaderInfo = false;
                        if (w.Length <= 0) {
                            continue;
                        }
                    }
                    WriteBodyLine(w, dataRead);
                }
            }
            OnMessageEnd(1);
            
            // Action 21 decodes with the charset from BODYSTRUCTURE, and a part fetch with
            // decodeText uses the charset from the MIME header fetch. In every other case
            // ReadMessageBody falls back to j.o.
            if (currentAction == 21 && !messageCharset.Length.Equals(0)) {
                messageTextCharset = messageCharset;
            }
            else if (decodeText && !partCharset.Length.Equals(0)) {
                messageTextCharset = partCharset;
            } else {
                messageTextCharset = "";
            }
        }

        /// <summary>
        /// Parses "* ACL mailbox id rights id rights ...": the mailbox name is decoded, and
        /// OnFolderItem is called once for each identifier and rights pair.
        /// </summary>
        private void ParseAclResponse() {
            if(IsUntaggedUpdate()) {
                return;
            }
            ByteTokenizer parser = new ByteTokenizer(StringUtil.ab(w));
            parser.k();
            parser.k();
            string mailbox = DecodeMailboxName(ToText(parser.k()));
            string uid = "";
            string sflags = "";
            while (parser.E()) {
                uid = ToText(parser.k());
                sflags = ToText(parser.k());
                OnFolderItem(mailbox, uid, sflags);
            }			
        }

        //Writes a string to the client and logs it.
        private void SendLine(string s, bool waitresp) {
            // Used inside SASL exchanges: the line is written with CRLF and w is logged as the
            // reply. With waitresp, the reply must start with the current tag and OK, which is the
            // tag of the AUTHENTICATE command that began the exchange; otherwise CryptoException
            // 311 is thrown. Without waitresp, the reply stays in w for the next step, as NTLM and
            // GSSAPI rely on.
            LogTrace(0, s);
            k(s, "\r\n");

            LogTrace(1, w);

            if (waitresp && !w.StartsWith(commandTag + " OK ")) {
                throw new CryptoException(311, "IMAP protocol error. " + w + ".");
            }
        }

        /// <summary>
        /// Builds and sends "tag command arg2 arg3 {len}" and, with waitresp, reads replies until
        /// the tagged result. Null arguments are left out, and empty ones are sent as "". s4 is
        /// literal data: its encoded byte length is announced in braces, the continuation reply is
        /// read, and then s4 and a CRLF follow. Untagged lines go to the parser for currentAction
        /// and actionMode; a tagged OK returns, and any other tagged reply throws 311.
        /// </summary>
        private void ExecuteCommand(string cmdType, string s2, string s3, string s4, bool waitresp) {
            HeaderWriter sb = new HeaderWriter();
            HeaderWriter sb2 = new HeaderWriter();

            string tag = StringUtil.ag(++commandTag);

            sb.dQ(tag).dQ(' ');
            sb.dQ(cmdType);
            if (s2 != null) {
                sb.dQ(" ").dQ(s2.Length > 0 ? s2 : "\"\"");
            }

            if (s3 != null) {
                sb.dQ(" ");
                // When sG() is true, the LOGIN line is logged with asterisks in place of the
                // password, one per character or two for an empty one, while the line sent keeps
                // the real value.
                if (cmdType.Equals("LOGIN") && ((DataConnectionBase)this).sG()) {
                    sb2.dQ(sb.V());
                    int n = s3.Length > 0 ? s3.Length : 2;
                    for (int i = 0; i < n; i++) {
                        sb2.dQ('*');
                    }
                }
                sb.dQ(s3.Length > 0 ? s3 : "\"\"");
            }

            if (s4 != null) {
                int length = ((ConfigBase)this).j.V(s4).Length;
                sb.dQ(" {").dQ(length).dQ("}");
            }

            string s = sb.V();
            if (cmdType.Equals("LOGIN") && ((DataConnectionBase)this).sG()) {
                LogTrace(0, sb2.V());
            } else {
                LogTrace(0, s);
            }

            x(s + ("\r\n"));
            if (waitresp) {
                ReadResponse();
            }

            if (s4 != null) {
                LogTrace(1, w);
                LogTrace(0, s4);
                x(s4);
                c(ConfigBase.b);
            }

            while (waitresp) {
                LogTrace(1, w);
                if (w.StartsWith("*")) {
                    // During ApplySort (mode 30), a SORT reply for action 9 is kept as
                    // searchResponse. For other actions, "* SORT 4 2 9" becomes the message set
                    // "4,2,9", and any other untagged line sets it to "".
                    if (actionMode == 30) {
                        //IsSORT
                        switch (currentAction) {
                        case 9:
                            searchResponse = w;
                            break;
                        default:
                            SetMessageSet(w.StartsWith("* SORT ") ? StringUtil.hi(w, 7).Replace(' ', ',') : "");
                            break;
                        }
                    } else if (actionMode  == 56) {
                        ParseFetchResponseLine();
                    } else {
                        switch (currentAction) {
                        case 1:
                        case 4:
                        case 5:
                        case 52:
                            ParseSelectResponse();
                            break;
                        case 9:
                            // Mode 29 is the per-hit FETCH after a search. Without it, counter
                            // updates and FETCH lines are skipped and the remaining line is kept
                            // as the search result.
                            if(actionMode == 29) {
                                this.ParseFetchResponseLine();
                                break;
                            }

                            if (IsUntaggedUpdate("FETCH")) {
                                break;
                            }
                            
                            searchResponse = w;
                            break;
                        case 15:
                        case 16:
                            ParseListResponse();
                            break;
                        case 19:
                        case 50:
                            this.ParseFetchResponseLine();
                            break;
                        case 20:
                            ParseHeaderFetch();
                            break;
                        case 21:
                        case 22:
                            ParseMessageFetch();
                            break;
                        case 31:
                            ParseAclResponse();
                            break;
                        case 51:
                            ParseMimePartHeaders();
                            break;
                        case 54:
                            capabilities = w;
                            break;
                        }
                    }
                } else if (w.StartsWith("+")) {
                    // A continuation line ends the command only during action 2, leaving the
                    // challenge in w for the authentication code. In other actions, such as after
                    // a literal is announced, the loop reads on.
                    if (currentAction == 2) {
                        return;
                    }
                }
                else if (w.StartsWith(tag)) {
                    if (w.StartsWith(tag + " OK ")) {
                        return;
                    }
                    throw new CryptoException(311, "IMAP protocol error. " + w + ".");
                }
                ReadResponse();
            }
        }

        /// <summary>
        /// These overloads pass null for missing arguments, which ExecuteCommand leaves out, and
        /// they always wait for the tagged reply.
        /// </summary>
        private void Execute(string cmdType) {
            Execute(cmdType, null, null, null);
        }

        private void Execute(string cmdType, string s2) {
            Execute(cmdType, s2, null, null);
        }

        private void Execute(string cmdType, string s2, string s3) {
            Execute(cmdType, s2, s3, null);
        }

        private void Execute(string cmdType, string s2, string s3, string s4) {
            ExecuteCommand(cmdType, s2, s3, s4, true);
        }

        /// <summary>
        /// currentAction becomes 55 and DONE is written; OnDataReceived clears currentAction to 0
        /// when the tagged reply arrives. With blocking true, this method keeps calling vO() until
        /// then, and if disconnectAfterIdle is set it forces a disconnect and ignores any
        /// exception. The non-blocking call from OnDataReceived returns right after DONE.
        /// </summary>
        private void EndIdle(bool blocking) {
            RX(false);
            currentAction = 55;
            x("DONE\r\n");
            LogTrace(0, "DONE");
            RX(true);
            while (currentAction != 0 & blocking) {
                vO();
            }
            if (disconnectAfterIdle && blocking) {	
                try {
                    this.W(false, false);
                } catch (CryptoException) {
                    //don't care about any exceptions even during forced disconnect...
                }
            }
        }

        internal void RequireMailbox() {
            if (!mailboxSelected) {
                throw new CryptoException(314, "Please select a mailbox first.");
            }
        }

        /// <summary>
        /// ApplySort runs first, so with sortCriteria set the message set is replaced by the sorted
        /// result before it is checked for being empty.
        /// </summary>
        private void RequireMessageSet() {
            ApplySort();
            if (this.messageSet.Length == 0) {
                throw new CryptoException(315, "MessageSet cannot be empty for this Action.");
            }
        }

        /// <summary>
        /// "\Seen" becomes "(\Seen)"; text already starting with '(' is used unchanged.
        /// </summary>
        private string Parenthesize(string s) {
            if (s.StartsWith("(")) {
                return s;
            }

            return "(" + s + ")";
        }

        /// <summary>
        /// With alwaysReturnUids set and no UID already in the list, UID is added before the
        /// closing parenthesis: "(FLAGS ENVELOPE)" becomes "(FLAGS ENVELOPE UID)".
        /// </summary>
        private string GetFetchItems() {
            if (!alwaysReturnUids) {
                return fetchOption;
            }

            if (fetchOption.IndexOf("UID") != -1) {
                return fetchOption;
            }

            string result = fetchOption;
            if(result.EndsWith(")")) {
                result = StringUtil.c(result, 0, result.Length-1);
            }

            result += " UID)";
            return result;
        }

        /// <summary>
        /// Do the Action.
        /// </summary>
        public void RunAction(int value) {            
            StartAction(value);
        }

        internal override void ResetStatus() {
            ciy = 3;
        }

        private void StartAction(int action) {
            DoAction(action,"");
        }

        /// <summary>
        /// Runs one action. Action 0 calls vI() and returns without taking the lock. Under gwt, a
        /// busy state throws 312 unless IDLE (52) is running; then DONE is sent and the requested
        /// action is not run in this call. A disconnected client is first connected through action
        /// 2, except for actions 2 and 3, re-entering the same lock, which Monitor allows. The
        /// command work runs outside the lock, and the finally block returns to idle under the
        /// lock.
        /// </summary>
        private void DoAction(int action, string partSpec) {
            // make sure we do not reenter the action code
            if (action == 0) {
                this.vI();
                return;
            }
            object dwr = gwt;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(dwr, ref lockTaken);
                if ((currentAction != 0) && (action != 0) && (currentAction != 52)) {
                    throw new CryptoException(312, "Busy performing current action.");
                }
                if (currentAction == 52) {
                    x("DONE\r\n");
                    LogTrace(0, "DONE");
                    return;
                }
                this.vp();
                bool connected = this.sQ();
                if (!connected && action != 2 && action != 3) {
                    this.RunAction(2);
                }
                this.currentAction = action;
                this.actionMode = 0;
            } finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(dwr);
                }
            }
            try {
                ByteTokenizer parser;
                string uid = "";
                int timeout;
                string s5,s6;
                Thread thread1;
                bool rslt;
                switch (action) {
                    case 1:
                        //Noop
                        Execute("NOOP");
                        break;
                    case 52:
                        // TR gets 0 while IDLE runs and is given the vC() value back afterwards,
                        // and the thread saved from brh is handed to S in the finally block, even
                        // when the IDLE command fails.
                        timeout = this.vC();
                        TR(0);
                        thread1 = brh;
                        this.vX();
                        try {
                            Execute("IDLE");
                        }
                        finally {
                            TR(timeout);
                            S(thread1);
                        }

                        break;
                    case 2:
                        //Connect
                        if(!sQ()) {
                            //started connection
                            LogTrace(2, "Connecting to IMAP server.");
                            capabilities = "";
                            mailboxSelected = false;

                            ((FtpConnectionBase)this).sv();
                            rslt = false;
                            // xo() decides the setup. For 2, and for 0 when CD() is 143, the
                            // banner is read first and then Execute("") and xL() run; 1 calls xL()
                            // only, and 3 or other values do neither. rslt makes sure the banner
                            // is read exactly once, after xL() in the cases that did not read it
                            // earlier.
                            switch (xo())
                            {
                                case 0:
                                    if (this.CD() == 143)
                                    {
                                        this.ReadResponse();//we should have a banner now
                                        rslt = true;
                                        this.LogTrace(1, this.w);
                                        this.Execute("");
                                        this.xL();
                                    }
                                    else
                                    {
                                        this.xL();
                                    }
                                    break;
                                case 2:
                                    this.ReadResponse();//we should have a banner now
                                    rslt = true;
                                    this.LogTrace(1, this.w);
                                    this.Execute("");
                                    this.xL();
                                    break;
                                case 1:
                                    this.xL();
                                    break;
                                case 3:
                                default:
                                    break;
                            }
                            if (!rslt)
                            {
                                this.ReadResponse();//we should have a banner now
                                this.LogTrace(1, this.w);
                            }                        
                        }
                        // Values of cgm other than those listed skip authentication. The
                        // AUTHENTICATE commands return on the server's '+' reply because
                        // currentAction is 2, so w then holds the challenge.
                        switch (cgm) {
                            case 0:
                                //Password
                                Execute("LOGIN", ByteTokenizer.D(user, true), ByteTokenizer.D(password, false));                    
                                break;
                            case 1:
                                //CRAM-MD5          
                                Execute("AUTHENTICATE CRAM-MD5");
                                // The challenge is the text after the first space of the "+ ..."
                                // line. aC turns it into bytes, W answers it with user and
                                // password, and the reply must be a tagged OK.
                                String cram_md5_challenge = w.Substring(w.IndexOf(" ") + 1);
                                byte[] raw = StringUtil.aC(cram_md5_challenge);
                                byte[] hashed = this.W(raw, user, password);
                                String response = StringUtil.bW(hashed);
                                SendLine(response, true);
                                break;
                            case 2: 
                                //NTLM
                                Execute("AUTHENTICATE NTLM");
                                // Two rounds: the first message goes out without waiting, and the
                                // server's challenge, the text of w from its first space on, feeds
                                // the second message, which must be accepted.
                                SendLine(k("NTLM", user, password, GetHostName(), ""), false);
                                SendLine(k("NTLM", user, password, GetHostName(), StringUtil.hi(w, w.IndexOf(" "))), true);
                                break;
                            case 3: 
                            case 4:
                                //plain
                                Execute("AUTHENTICATE PLAIN");
                                PlainSasl imapOAuth = new PlainSasl();
                                imapOAuth.H(1);
                                String code = imapOAuth.bm(user, password, authorizationIdentity);
                                SendLine(code, true);
                                break;
                            case 7:
                                XOAuth2Sasl ioap = new XOAuth2Sasl();
                                 ioap.H(1);
                                 // The initial response travels with the command. A '+' reply here
                                 // carries the server's error details: the text is decoded, an
                                 // empty line is sent to close the exchange, and CryptoException
                                 // 311 is thrown with those details.
                                 Execute("AUTHENTICATE XOAUTH2", ioap.bm(user, password, authorizationIdentity));
                                if (w.StartsWith("+ ")) {
                                    string res = StringUtil.hi(w, 2);
                                    res = res.Trim();
                                    res = StringUtil.bW(StringUtil.V(res));
                                    SendLine("\r\n", false);
                                    throw new CryptoException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + res + ".");
                                } 
                                break;
                            case 5:
                                DigestMd5Session dm = new DigestMd5Session();
                                dm.H(1);
                                // The digest URI is imap/ plus the host name. The response is sent
                                // with its CRLFs removed and without waiting, and the following
                                // empty line must be accepted with a tagged OK.
                                dm.SetDigestUri("imap/" + GetHostName());
                                Execute("AUTHENTICATE DIGEST-MD5");
                                String s = StringUtil.hi(w, w.IndexOf(" ") + 1);
                                dm.ProcessChallenge(s);
                                String auth_resp = dm.BuildResponse(user, password, authorizationIdentity);
                                SendLine(auth_resp.Replace("\r\n",""), false);
                                SendLine("", true);
                                break;
                            case 6: {
                                Execute("AUTHENTICATE GSSAPI");
                                // The service name comes from sX(), or is IMAP4/ plus the host
                                // name when that is empty; the server token after the first space
                                // of w feeds the second message.
                                String svc = sX();
                                if (svc == null || svc.Length == 0) {
                                    svc = "IMAP4/" + this.GetHostName();
                                }
                                String init_data = k("Kerberos", user, password, svc, "");
                                SendLine(init_data, false);
                                String auth_data = this.o(StringUtil.hi(w, w.IndexOf(" ") + 1), user);
                                SendLine(auth_data, true);
                                break;
                            }
                        }
                        break;
                    case 3:
                        //Logout
                        if(sQ()) {  //gmail calls Logout after connect...
                            // Only a connected client sends LOGOUT, and Km(false) is called after
                            // the tagged reply; a disconnected client makes this action a no-op.
                            Execute("LOGOUT");
                            LogTrace(2, "Forcing disconnection from IMAP server.");
                            Km(false);
                        }
                        break;
                    case 4:
                        //Select
                        this.mailboxFlags = "";
                        // Counters and uidValidity are cleared before SELECT so values from the
                        // previous mailbox do not remain; mailboxSelected is set only after the
                        // tagged OK, because Execute throws on failure.
                        this.messageCount = this.recentCount = 0;
                        this.uidValidity = "";
                        Execute("SELECT", EncodeMailboxName(mailbox));
                        this.mailboxSelected = true;
                        break;
                    case 5:
                        //Examine
                        this.mailboxFlags = "";
                        // EXAMINE clears the same counters as SELECT but leaves uidValidity as it
                        // was.
                        this.messageCount = this.recentCount = 0;
                        this.Execute("EXAMINE", EncodeMailboxName(mailbox));
                        this.mailboxSelected = true;
                        break;
                    case 6:
                        Execute("CREATE", EncodeMailboxName(mailbox));
                        break;
                    case 7:
                        Execute("DELETE", EncodeMailboxName(mailbox));
                        break;
                    case 8:
                        Execute("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(this.newMailboxName));
                        break;
                    case 9:			
                        //StoreSearch						
                        RequireMailbox();
                        // Action 9 sends SORT when sortCriteria is set (charset from fb() or
                        // UTF-8, ALL when no criteria) and otherwise SEARCH with the Gmail
                        // criteria appended. A UID prefix is added when useUids or
                        // alwaysReturnUids is set, and searchResponse collects the reply.
                        searchResponse = "";
                        gmailMessages.Clear();
                        string cmdOut = "";
                        string sIn = searchCriteria;
                        
                        if(sortCriteria.Length > 0) {
                            string chset = fb();
                            if (chset.Length == 0) {
                                chset = "UTF-8";
                            }

                            cmdOut = "SORT (" + sortCriteria + ") " + chset;
                            if ( sIn.Length == 0) {
                                sIn = "ALL";
                            }
                        } else {
                            cmdOut = "SEARCH";
                            sIn = AppendGmailCriteria(sIn);
                        }
                        if (useUids || alwaysReturnUids) {
                            cmdOut = "UID " + cmdOut;
                        }

                        Execute(cmdOut, sIn);

                        // With skipFetchAfterSearch, the message fields are cleared and
                        // OnMessageFound is raised once per result number with empty details. The
                        // first two tokens ("*" and SEARCH or SORT) are skipped, and messageUid is
                        // cleared again at the end.
                        if (skipFetchAfterSearch) {
                            subject = contentType = transferEncoding = messageUid = inReplyTo = envelopeMessageId = messageFlags = fromAddress = senderAddress = replyTo = messageDate = internalDate = fetchedGmailMsgId = fetchedGmailThreadId = fetchedGmailLabels = "";
                            WriteMessageBody("");
                            messageSize = 0;
                            headers.Clear();
                            recipients.Clear();
                            parser = new ByteTokenizer(StringUtil.ab(searchResponse));
                            parser.k();
                            parser.k();
                            while ((uid = ToText(parser.k())).Length > 0) {
                                messageUid = uid;
                                OnMessageFound(messageUid, "", "", "", "", 0, "", "", "");
                            }
                            messageUid = "";
                            return;
                        }


                        parser = new ByteTokenizer(StringUtil.ab(searchResponse));
                        parser.k();
                        parser.k();

                        // Otherwise every result number gets its own FETCH with fetchOption, one
                        // round trip per hit, parsed in mode 29.
                        actionMode = 29;
                        cmdOut = (useUids || alwaysReturnUids) ? "UID FETCH" : "FETCH";
                        while ((uid = ToText(parser.k())).Length > 0) {
                            Execute(cmdOut, uid, fetchOption);
                        }

                        break;
                    case 10:
                        //UploadMessage
                        RequireMailbox();
                        // Builds the APPEND message: folded headers and a blank line when headers
                        // exist, then the body, sent as a literal. Flags are parenthesized and the
                        // date quoted, so flags \Seen and date D give (\Seen) "D"; with neither,
                        // the argument is left out.
                        s5 = (headers.Count > 0 ? BuildHeaderText(true) + "\r\n" : "") + ReadMessageBody();
                        s6 = null;
                        if (messageFlags != null && messageFlags.Length > 0) {
                            s6 = Parenthesize(messageFlags);
                        }
                        
                        if (appendDateTime != null && appendDateTime.Length > 0) {
                            if (s6 != null && s6.Length > 0) {
                                s6 += (" ");
                            } else {
                                s6 = "";
                            }

                            if (!appendDateTime.StartsWith("\"")) {
                                s6 += ("\"");
                            }
                            
                            s6 += appendDateTime;
                            
                            if (!appendDateTime.EndsWith("\"")) {
                                s6 += ("\"");
                            }
                        }
                        Execute("APPEND", EncodeMailboxName(mailbox), s6, s5);
                        break;
                    case 11:
                        //CopyMessage
                        RequireMailbox();
                        RequireMessageSet();
                        Execute(useUids ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
                        break;
                    case 26: //MoveMessage
                        RequireMailbox();
                        RequireMessageSet();
                        // A Gmail profile without UIDs uses MOVE. All other cases copy and then
                        // mark the originals \Deleted, which leaves them in the source mailbox
                        // until an EXPUNGE.
                        if (profile.Contains("gmail") && !useUids) {
                            Execute("MOVE", messageSet, EncodeMailboxName(mailbox));
                            return;
                        }
                        Execute(useUids ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
                        Execute(useUids ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                        break;
                    case 27:
                        //DeleteMessage
                        RequireMailbox();
                        RequireMessageSet();
                        Execute(useUids ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                        break;
                    case 12:
                        //Check
                        RequireMailbox();
                        Execute("CHECK");
                        break;
                    case 13:
                        //Expunge
                        RequireMailbox();
                        Execute("EXPUNGE");
                        break;
                    case 14:
                        //Close
                        RequireMailbox();
                        Execute("CLOSE");
                        break;
                    case 15:
                        //ListMailboxes
                        folders.Clear();
                        // LIST with an empty reference and the mailbox as pattern. folders is
                        // cleared first, whereas LSUB below adds to the existing list.
                        Execute("LIST \"\"", EncodeMailboxName(mailbox));				
                        break;
                    case 16:
                        //ListSubscribedMailboxes
                        Execute("LSUB \"\"", EncodeMailboxName(mailbox));				
                        break;
                    case 17:
                        //SubscribeMailbox				
                        Execute("SUBSCRIBE", EncodeMailboxName(mailbox));
                        break;
                    case 18:
                        //UnsubscribeMailbox
                        Execute("UNSUBSCRIBE", EncodeMailboxName(mailbox));
                        break;
                    case 19:
                        //FetchMessageInfo
                        gmailMessages.Clear();
                        // The first FETCH uses GetFetchItems. If it found no parts and the list
                        // contains " BODYSTRUCTURE", as with a single-part message, a second FETCH
                        // in mode 56 puts RFC822.HEADER in front. "(FLAGS ENVELOPE BODYSTRUCTURE)"
                        // becomes "(RFC822.HEADER FLAGS ENVELOPE BODYSTRUCTURE)", letting
                        // ParseBodyStructure report part 1 with its file name.
                        ClearMessageInfo();
                        RequireMailbox();
                        RequireMessageSet();
                        s5 = GetFetchItems();
                        Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);			
                        if (messageParts.Count == 0 && s5.Contains(" BODYSTRUCTURE")) {	
                            actionMode = 56;
                            if (s5.StartsWith("(")) {
                                s5 = StringUtil.hi(s5, 1);
                            }
                            s5 = "(RFC822.HEADER " + s5;	
                            Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);			
                        }
                        break;
                    case 20:
                        //FetchMessageHeaders
                        RequireMailbox();
                        RequireMessageSet();
                        s5 = peek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
                        if(alwaysReturnUids) {
                            s5 = "(" + s5 + " UID)";
                        }
                        Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);						
                        break;
                    case 21:
                        //FetchMessage
                        RequireMailbox();
                        RequireMessageSet();
                        // rangeStart is 1-based and rangeEnd inclusive, giving <origin.length>.
                        // Start 1 and end 100 give BODY.PEEK[]<0.100>, and start 5 with end 0
                        // gives <4.0>. A range always uses BODY.PEEK, whatever peek says.
                        if (rangeStart > 0 || rangeEnd > 0 ) {
                            s5 = "BODY.PEEK[]" + "<" + (rangeStart == 0 ? 0 : rangeStart - 1) + "." + (rangeEnd > 0 ? (rangeEnd - rangeStart + 1) : 0) + ">";
                        } else if (fetchTextAndHeaders) {
                            s5 = peek ? "BODY.PEEK[]" : "RFC822";
                        } else {
                            s5 = peek ? "BODY.PEEK[TEXT]": "RFC822.TEXT";
                        }
                        if (alwaysReturnUids) {
                            s5 = "(" + s5 + " UID)";
                        }
                        Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);
                        break;
                    case 50:
                        //FetchMessageMIMEPart
                        RequireMailbox();
                        // Both part actions need a partId and reject rangeEnd below rangeStart, so
                        // a start with end 0 is refused here although action 21 accepts it.
                        if (partId.Length == 0 || rangeEnd < rangeStart) {
                            throw new CryptoException(315, "A valid PartId is required for this Action.");
                        }
                        s5 = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + ".MIME]";
                        Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);
                        break;
                    case 22:
                        //FetchMessagePart
                        RequireMailbox();
                        if (partId.Length == 0 || rangeEnd < rangeStart) {
                            throw new CryptoException(315, "A valid PartId is required for this Action.");
                        }
                        s5 = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + "]";
                        if (rangeStart > 0 || rangeEnd > 0) {
                            // Same range arithmetic as action 21, appended to BODY[partId].
                            s5 = s5 + "<" + (rangeStart == 0 ? 0 : rangeStart - 1) + "." + (rangeEnd > 0 ? (rangeEnd - rangeStart + 1) : 0) + ">";
                        }
                        Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);
                        break;
                    case 23:
                        //StoreFlags
                        RequireMailbox();
                        RequireMessageSet();						
                        // BuildStoreArgument picks FLAGS with messageFlags, or storeAttribute with
                        // storeValue when the attribute is set.
                        Execute(useUids ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(23));						
                        break;
                    case 24:
                        //AddFlags
                        RequireMailbox();
                        RequireMessageSet();
                        Execute(useUids ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(24));
                        break;
                    case 25:
                        //RemoveFlags
                        RequireMailbox();
                        RequireMessageSet();
                        Execute(useUids ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(25));
                        break;
                    case 31:
                        //Acl
                        Execute("GETACL", EncodeMailboxName(mailbox));
                        break;
                    case 32:
                        //DeleteACL
                        Execute("DELETEACL", EncodeMailboxName(mailbox), aclIdentifier);
                        break;
                    case 33:
                        //SetACL
                        Execute("SETACL", EncodeMailboxName(mailbox), aclIdentifier + " " + aclRights);
                        break;
                    case 51:
                        //FetchMessageHeaderInfo
                        RequireMailbox();
                        RequireMessageSet();
                        mimePartHeaders = "";
                        // The part spec comes from FetchMimeHeaders rather than from partId.
                        s5 = "BODY" + (peek ? ".PEEK" : "") + "[" + partSpec + ".MIME]";
                        Execute(useUids ? "UID FETCH" : "FETCH", messageSet, s5);
                        break;	
                    case 28:
                        //Custom
                        Execute(customCommand);
                        break;
                    case 54:
                        Execute("CAPABILITY");
                        break;
                }	

            } finally {
                // Runs even when the command threw. Under the lock, state returns to idle; when
                // gwp is set, an H() value of 201 forces a disconnect (errors ignored) before P()
                // is called. Message fetches (21 and 22) also call base.i().
                dwr = gwt;
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(dwr, ref lockTaken);
                    currentAction = 0;
                    this.vX();
                    actionMode = 0;
                    if (gwp != null) {
                        if (gwp.H() == 201) {	
                            try {
                                this.W(false, false);
                            } catch (CryptoException) {
                                //don't care about any exceptions even during forced disconnect...
                            }
                        }

                        ((ConfigBase)this).P();
                    }

                    if (action == 21 || action == 22) {
                        base.i();
                    }
                } finally {
                    if (lockTaken) {
                        System.Threading.Monitor.Exit(dwr);
                    }
                }
            }
        }

        /// <summary>
        /// The prefix is + for action 24, - for 25 and none for 23. Action 24 with flags \Seen
        /// gives +FLAGS (\Seen), and action 25 with storeAttribute X-GM-LABELS and value work gives
        /// -X-GM-LABELS (work).
        /// </summary>
        private string BuildStoreArgument(int action) {			
            string result = "";
            if(action == 24) {
                result += "+";
            } else if(action == 25) {
                result += "-";
            }
            if (storeAttribute.Length == 0) {
				result = result + "FLAGS " + Parenthesize(messageFlags);
			} else {
				result = result + storeAttribute + " " + Parenthesize(storeValue);
			}
            
            return result;
        }

        /// <summary>
        /// Modified UTF-7 encode the mailbox name.
        /// </summary>

        private string EncodeMailboxName(string val) {
            // The name is first passed to ByteTokenizer.D with true, then through the codec when
            // utf7MailboxNames is set; an IOException from the codec is rethrown as
            // CryptoException.
            val = ByteTokenizer.D(val, true);
            if (utf7MailboxNames) {
                try {
                    val = codec.gw(val);
                } catch (System.IO.IOException e) {
					throw new CryptoException(e);
                }
            }
            return val;
        }

        /// <summary>
        /// Modified UTF-7 decodes the mailbox name.
        /// </summary>
        private string DecodeMailboxName(string val) {
            // Reverse direction for names received in LIST, ACL and X-GM-LABELS replies; there is
            // no quoting step here.
            if (utf7MailboxNames) {
                try {
                    val = codec.gD(val);
                } catch (System.IO.IOException e) {
					throw new CryptoException(e);
                }
            }
            return val;
        }

        /// <summary>
        /// Runs only with sortCriteria set and sends SORT (criteria) charset input. The input is
        /// the current message set, else searchCriteria, else ALL, and the charset is fb() or
        /// UTF-8. Mode 30 makes ExecuteCommand turn the reply into the new message set, so "* SORT
        /// 7 3 5" gives "7,3,5".
        /// </summary>
        private void ApplySort() {		
            if (sortCriteria.Length > 0) {
                RequireMailbox();
                searchResponse = "";
				string ss2 = (GetSortCriteria().StartsWith("(") ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")") ? "" : ")");
                String chset = this.fb().Length > 0 ? this.fb() : "UTF-8";
                String sIn = GetMessageSet().Length > 0 ? this.messageSet : searchCriteria.Length > 0 ? searchCriteria : "ALL";
                actionMode = 30;
                Execute(useUids ? "UID SORT" : "SORT", ss2 + " " + chset + " " + sIn);			
                actionMode = 0;
            }
        }

        /// <summary>
        /// With fold, each header goes through j.g with the "Name: " prefix and width 72; otherwise
        /// each becomes one "Name: value" line. Every header ends with CRLF.
        /// </summary>
        internal string BuildHeaderText(bool fold) {
            string s = "";
            for (int i = 0; i < headers.Count; i++) {
                MailHeader f = (MailHeader) headers[i];
                if (fold) {
                    s = s + ((ConfigBase)this).j.g(f.t() + ": ", f.M(), 72) + "\r\n";
                }
                else {
                    s += f.t() + ": " + f.M() + "\r\n";
                }
            }
            return s;
        }

        /// <summary>
        /// NIL and empty text give "". With autoDecodeHeaders, the text goes through j.E and then
        /// HeaderFormatter.g.
        /// </summary>
        private string DecodeHeaderValue(string s) {
            s = NilToEmpty(s);
            if (s.Length <= 0) {
				return "";
			}
            if (autoDecodeHeaders) {
                return HeaderFormatter.g(((ConfigBase)this).j.E(s));
            }
            return s;
        }

        /// <summary>
        /// Runs after the base handles the data. During action 53, each line in w goes to
        /// OnLineReceived, and a listener that sets resp_ready ends IDLE without blocking;
        /// otherwise RX(true) is called again. During action 55, the tagged line ends the exchange,
        /// a non-OK result goes to Ky, and other lines still reach listeners. w is cleared once
        /// handled, and the count set through cgw.GJ is then reduced by this block, with RX(false)
        /// when it reaches zero.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool eol) {
            base.OnDataReceived(data, eol);
            if(currentAction == 53) {
                if (w != null) {
                    bool[] resp_ready = new bool[1];
                    try {
                        OnLineReceived(w, resp_ready);
                    }
                    finally {
                        w = null;
                        if (resp_ready[0]) {
                            EndIdle(false);
                        }
                        else {
                            RX(true);
                        }
                    }
                }
            }
            else if(currentAction == 55) {
                if (w != null && w.StartsWith(idleTag + " ")) {
                    this.LogTrace(1, w);
                    if (!this.w.StartsWith(idleTag + " OK ")) {
                        Ky(new CryptoException(311, "IMAP protocol error. " + this.w + "."));
                    }
                    this.idleTag = "";
                    this.currentAction = 0;
                }
                else if (w != null) {
                    bool[] shutdown = new bool[1];
                    OnLineReceived(w, shutdown);
                    RX(true);
                }
                w = null;
            }
            if (cgw.hX() > 0) {
                cgw.GJ(cgw.hX() - data.Length);
                if (cgw.hX() == 0) {
                    RX(false);
                }
            }
        }
      
        //Should be internal for encapsulated classes.
        public virtual void OnLineReceived(string message, bool[] resp_ready) {
            // Forwarded to the sink while IDLE runs; setting resp_ready[0] asks OnDataReceived to
            // end IDLE.
            if (eventSink != null) {
                eventSink.we(message, resp_ready);
            }
        }

        //Should be internal for encapsulated classes.
        public override void OnProgress(string direction, int confLevel, string message, string messageType) {
            if (eventSink != null) {
                eventSink.bp(direction, confLevel, message); 
            }
        }

        //Should be internal for encapsulated classes.
        public override void OnMessageStart(int dirIndex) {
            if (eventSink != null) {
                eventSink.sy(dirIndex); 
            }
        }

        //Should be internal for encapsulated classes.
        public override void OnMessageEnd(int dirIndex) {
            if (eventSink != null) {
                eventSink.sw(dirIndex); 
            }
        }

        //Should be internal for encapsulated classes.
        public virtual void OnStatusText(string p, string v) {
            if (eventSink != null) {
                eventSink.wC(p, v); 
            }
        }

        /// <summary>
        /// An empty name appends the value to the last header as a continuation. A continuation is
        /// still accepted when the count equals headerLimit, so the last kept header gets its
        /// folded lines, while a new header needs the count below the limit. OnStatusText fires on
        /// every call, including dropped headers.
        /// </summary>
        private void AddHeader(string name, string value, bool RawValue) {
			if(name.Length == 0 && headers.Count > 0) {				
                if (headerLimit == -1 || headers.Count <= headerLimit) {
                    ((MailHeader) ListHelper.D(headers)).x(value, RawValue);
                }
            } else {
			    if (name.Length > 0) {
				    if (headerLimit == -1 || headers.Count < headerLimit) {
					    headers.Add(new MailHeader(name, value));
				    }
			    }
			}
			OnStatusText(name, value);
        }

       /// <summary>
       /// This event is fired for every IMAP Command that is sent.
       /// </summary>
       public override void LogTrace(int dir, string s) {
           // TA(0) is called before each trace is relayed; dir is 0 for sent lines, 1 for received
           // lines and 2 for status text.
           this.TA(0);
           if (eventSink != null)
           {
               eventSink.wp(dir, s);
           }
       }

       public void OnFolderItem(string mailbox, string uid, string flags) {
            if (eventSink != null) {
                eventSink.bI(mailbox, uid, flags); 
            }
        }

        /// <summary>
        /// Folder entries are kept up to mailboxLimit. The event is raised regardless of the limit
        /// and of suppressEvents.
        /// </summary>
        public virtual void OnFolderFound(string dir_sep, string attr_list, string cname) {
            if (mailboxLimit == -1 || mailboxLimit > 0 && GetFolderCount() < mailboxLimit) {
                FolderInfo mr = new FolderInfo(dir_sep, attr_list, cname);
                folders.Add(mr);
            }
            if (eventSink != null) {
                eventSink.be(dir_sep, attr_list, cname); 
            }
        }

        /// <summary>
        /// The Gmail fields always follow the last reported message. Entries are kept up to
        /// messageInfoLimit, and the event, which omits the Gmail values, is not raised while
        /// suppressEvents is set.
        /// </summary>
        public virtual void OnMessageFound(string UID, string Subject, string MessageDate, string From, string Flags, long Size, string GmailMsgId, string GmailThreadId, string GmailLabels) {
			gmailMessageId = GmailMsgId; gmailMessageThreadId = GmailThreadId; gmailMessageLabels = GmailLabels;
            if (messageInfoLimit == -1 || messageInfoLimit > 0 && GetGmailMessageCount() < messageInfoLimit) {
                GmailMessage hnif = new GmailMessage(UID, Subject, MessageDate, From, Flags, Size, GmailMsgId, GmailThreadId, GmailLabels);
                gmailMessages.Add(hnif);
            }
            if (eventSink != null && !suppressEvents) { 
				eventSink.I(UID, Subject, MessageDate, From, Flags, Size); 
			}			
        }

        /// <summary>
        /// Parts are kept up to messagePartLimit, and the event is raised unless suppressEvents is
        /// set.
        /// </summary>
        public virtual void OnMessagePart(string PartId, long Size, string ContentType, string FileName, string ContentEncoding, string Parameters, string MultipartMode, string ContentId, string ContentDisposition) {
            if (messagePartLimit == -1 || messagePartLimit > 0 && GetPartCount() < messagePartLimit) {
                BodyPart g = new BodyPart(PartId, Size, ContentType, FileName, ContentEncoding, Parameters, MultipartMode, ContentId, ContentDisposition);
                messageParts.Add(g);
            }

            if (this.eventSink != null && !this.suppressEvents) {
                eventSink.m(PartId, Size, ContentType, FileName, ContentEncoding, Parameters, MultipartMode, ContentId, ContentDisposition); 
            }
        }

        public virtual void OnBodyChunk(int dirIndex, int ptr, string val) {
            if (eventSink != null) {
                eventSink.mL(dirIndex, ptr, this.h[dirIndex].a(ptr), val);
            }
        }

        /// <summary>
        /// Data whose text is NIL or empty becomes the empty ConfigBase.Q array, so callers can
        /// test Length alone.
        /// </summary>
        private byte[] NilToEmptyBytes(byte[] data) {
            if (!NilToEmpty(ToText(data)).Equals("")) {
                return data;
            }
            return ConfigBase.Q;
        }

        private string NilToEmpty(string s) {
            if (s == null || StringUtil.hm(s, "NIL")) {
                return "";
            }
            return s;
        }

        /// <summary>
        /// Determines if the remote email server supports a given IMAP extension.
        /// </summary>
        private bool HasCapability(string c) {
            // The CAPABILITY reply is fetched once (action 54) and cached until the next connect
            // clears it. A name must match a whole space-delimited word: in "* CAPABILITY
            // IMAP4rev1 IDLE ID", ID is found by the end-of-line test, while IMAP4 matches
            // nothing.
            if (capabilities.Length == 0 ) {
				this.RunAction(54);
			}
            return capabilities.Contains(" " + c + " ") || capabilities.EndsWith(" " + c);
        }

        /// <summary>
        /// A space delimited list of Gmail labels to apply to an email message.
        /// </summary>
        public void AddGmailLabels(string newLabels) {
			// Empty labels, as judged by q, are refused with 630 before any field changes.
			// storeAttribute and storeValue switch STORE to X-GM-LABELS for one action and are
			// cleared in finally even when the STORE fails. AddFlags(GetFlags()) leaves
			// messageFlags unchanged and runs action 24.
			if (((ConfigBase)this).q(newLabels) == 0) {
				throw new CryptoException(630, "Labels should not be empty.");
			}

            gmailMessageLabels = newLabels;
			storeAttribute = "X-GM-LABELS";
            storeValue = gmailMessageLabels;
			try {
            	this.AddFlags(GetFlags());
            }
			finally {
				storeAttribute = "";
				storeValue = "";
			}
        }

        /// <summary>
        /// Sets the labels of the messages in MessageSet to the current message labels.
        /// </summary>
        public void ResetGmailLabels() {
			// STORE without a prefix, so the labels in gmailMessageLabels replace those on the
			// messages in messageSet.
			storeAttribute = "X-GM-LABELS";
            storeValue = gmailMessageLabels;
            try {
            	this.StoreFlags();
            }
            finally {
				storeAttribute = "";
				storeValue = "";
			}
        }

        /// <summary>
        /// Removes the current message labels from the messages in MessageSet.
        /// </summary>
        public void UnsetGmailLabels() {
			// Action 25 removes the labels in gmailMessageLabels from the messages in messageSet.
			storeAttribute = "X-GM-LABELS";
            storeValue = gmailMessageLabels;
            try {
            	this.RemoveFlags();
            }
            finally {
				storeAttribute = "";
				storeValue = "";
			}
        }

        /// <summary>
        /// Server fingerprint profile.
        /// </summary>
        public void SetProfile(string value) {
            // Only an empty profile or one containing gmail is accepted. The gmail form extends
            // fetchOption with X-GM-MSGID, X-GM-THRID and X-GM-LABELS, and an empty profile
            // restores the default list. Anything else throws 202, after profile has already been
            // stored.
            profile = value;
            if (profile.Contains("gmail")) {
                fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
            }
            else if (StringUtil.al(profile)) {
                fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
            }
            else {
                throw new CryptoException(202, "Invalid Profile value: " + value);
            }
        }

        /// <summary>
        /// With a Gmail profile, each Gmail criterion that is set is appended after a single space.
        /// Criteria UNSEEN, search string has:attachment and labels (work) give UNSEEN X-GM-RAW
        /// "has:attachment" X-GM-LABELS work. Outer parentheses around the labels are removed, and
        /// other profiles return the input unchanged.
        /// </summary>
        private string AppendGmailCriteria(string searchin) {
            if (profile.Contains("gmail")) {
                if (gmailSearchString.Length > 0) {
                    searchin = searchin + (searchin.Length > 0 && !searchin.EndsWith(" ") ? " " : "") + "X-GM-RAW \"" + gmailSearchString + "\"";
                }
                if (gmailSearchId.Length > 0) {
                    searchin = searchin + (searchin.Length > 0 && !searchin.EndsWith(" ") ? " " : "") + "X-GM-MSGID " + gmailSearchId;
                }
                if (gmailSearchThreadId.Length > 0) {
                    searchin = searchin + (searchin.Length > 0 && !searchin.EndsWith(" ") ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
                }
                string temp = gmailSearchLabels;
                if (temp.StartsWith("(")) {
                    temp = StringUtil.hi(temp, 1);
                }
                if (temp.EndsWith(")")) {
                    temp = StringUtil.c(temp, 0, temp.Length - 1);
                }
                if (temp.Length > 0) {
                    searchin = searchin + (searchin.Length > 0 && !searchin.EndsWith(" ") ? " " : "") + "X-GM-LABELS " + temp;
                }
            }
            return searchin;
        }
        #endregion
    }
}
