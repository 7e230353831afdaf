/*
 * Runs an IMAP session over a stream connection and turns the server's replies into fields, lists
 * and listener events. Public setters and the HandleOption dispatcher store settings in fields,
 * and StartAction/RunAction map a numeric action code to one or more tagged IMAP commands.
 * SendCommand writes each command, then reads untagged lines and routes them to a parser chosen by
 * currentAction and subAction. The parsers fill per-message fields and the headers, messageInfos,
 * messageParts and mailboxes lists, and forward each item to an ImapListener owner when there is
 * one. Only one action runs at a time: currentAction, guarded by syncRoot, is the busy marker. An
 * IDLE session is handled asynchronously in OnDataReceived through states 53 and 55.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace DataAccess {
	
	internal partial class ImapClient : StreamConnection {
		
		/// <summary>
		/// Code of the action in progress, 0 when no action runs; RunAction rejects a new action
		/// unless this is 0 or 52, and the parsers branch on it (21/22 text fetch, 19 info fetch,
		/// 52/53/55 IDLE states).
		/// </summary>
		private int currentAction;
		/// <summary>
		/// Refines the running action: 29 marks the per-message FETCH after a search, 30 the SORT
		/// pass in ApplySort, 56 the second info fetch that adds RFC822.HEADER; RunAction sets it
		/// back to 0 at the start and at the end of each action.
		/// </summary>
		private int subAction;
		private string aclUser = "";
		private string aclRights = "";
		/// <summary>
		/// Flat array of alias pairs: even slots hold the charset name to match and odd slots its
		/// replacement; null means there are no aliases.
		/// </summary>
		private string[] charsetAliases;
		/// <summary>
		/// Raw command text that action 28 sends as the command name.
		/// </summary>
		private string command = "";
		/// <summary>
		/// Target mailbox for SELECT, EXAMINE, LIST, APPEND, COPY, ACL and the other mailbox
		/// commands; SelectFolder only sets it.
		/// </summary>
		private string mailbox = "Inbox";
		private string mailboxFlags = "";
		private string contentEncoding = "";
		private string messageCharset = "";
		private string contentType = "";
		private int messageCount = 0;
		private string messageDate = "";
		private string internalDate = "";
		private string messageFlags = "";
		private string messageFrom = "";
		/// <summary>
		/// Maximum number of entries AddHeader stores; -1 means no limit.
		/// </summary>
		private int headerLimit = -1;
		/// <summary>
		/// Holds CommandLine2 entries of header name and value, filled by ParseHeaders and read by
		/// BuildHeaders for APPEND.
		/// </summary>
		private ObjectList3 headers = new ObjectList3();
		private string messageNumber = "";
		private string inReplyTo = "";
		private string messageIdHeader = "";
		private string replyTo = "";
		private string sender = "";
		/// <summary>
		/// Message sequence numbers or UIDs that the fetch, store and copy actions send; ApplySort
		/// may replace it with the sorted list.
		/// </summary>
		private string messageSet = "";
		private string gmailMessageId = "";
		private string gmailThreadId = "";
		private string gmailLabels = "";
		private long messageSize = 0L;
		private long messageSizeLong = 0L;
		private string subject = "";
		/// <summary>
		/// Collects body bytes written by WriteTextLine when no target is set; GetSourceLength
		/// turns it back into text.
		/// </summary>
		private ByteBuilder messageText = new ByteBuilder();
		/// <summary>
		/// Charset used to turn messageText into a string, set at the end of ParseTextResponse and
		/// cleared by SetContent.
		/// </summary>
		private string textCharset = "";
		private string renameTarget = "";
		private string partId = "";
		private string password = "";
		private int recentCount = 0;
		private bool enableIdle = false;
		private bool idleDisconnect = false;
		private bool silentFetch = false;
		private bool useUids = false;
		private bool peek = false;
		private string userName = "";
		/// <summary>
		/// Last untagged SEARCH or SORT line of action 9; null until a search has run.
		/// </summary>
		private string searchResponse = null;
		/// <summary>
		/// Set only after a SELECT or EXAMINE completes without error; RequireSelectedFolder checks
		/// it before message actions.
		/// </summary>
		private bool mailboxSelected = false;
		private bool notifyOnly = false;
		private bool foldedHeaders = false;
		private string mimePartHeaders = "";
		private string searchCriteria = "";
		/// <summary>
		/// With rangeEnd, a 1-based inclusive byte range for text and part fetches; 0 leaves that
		/// end open.
		/// </summary>
		private long rangeStart = 0L;
		private long rangeEnd = 0L;
		private string sortCriteria = "";
		private string capabilities = "";
		private string lastFetchResponse = "";
		/// <summary>
		/// Item list sent by the per-message fetches; SetProfile swaps it for a list that adds the
		/// Gmail items.
		/// </summary>
		private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
		private bool ignoreEmptyHeaderFields = false;
		private bool autoDecodeText = false;
		private bool decodeBodies = false;
		private bool alwaysReturnUids = false;
		private bool autoDecodeHeaders = true;
		private string uidValidity = "";
		private bool skipFetchAfterSearch = false;
		private string authorizationIdentity = "";
		private string partEncoding = "";
		private string partCharset = "";
		/// <summary>
		/// Counter for command tags; SendCommand increments it before each command, and
		/// SendAuthLine compares replies against its current value.
		/// </summary>
		private int commandTag = 0;
		private ImapListener listener = null;
		/// <summary>
		/// This and the next two limits cap how many parts, message infos and mailboxes are stored:
		/// -1 stores all, 0 stores none, and the listener is still told about every item.
		/// </summary>
		private int messagePartLimit = -1;
		private int messageInfoLimit = -1;
		private int mailboxLimit = -1;
		private ObjectList3 recipients = new ObjectList3();
		private ObjectList3 messageParts = new ObjectList3();
		private ObjectList3 messageInfos = new ObjectList3();
		private ObjectList3 mailboxes = new ObjectList3();
		/// <summary>
		/// When true, mailbox names pass through codec on the way out (EncodeMailboxName) and back
		/// in (DecodeMailboxName).
		/// </summary>
		private bool utf7MailboxNames = true;
		/// <summary>
		/// Shared by mailbox-name conversion and by DecodeContent for transfer-encoded bodies.
		/// </summary>
		private HexCodec codec = new HexCodec(null, new Object());
		private string appendDateTime = "";
		private bool useAttachmentNameParam = false;
		/// <summary>
		/// When storeItemName is non-empty, BuildStoreArgument stores this item and value instead
		/// of FLAGS and messageFlags; the Gmail label methods set both and clear them afterwards.
		/// </summary>
		protected internal string storeItemName = "";
		protected internal string storeItemValue = "";
		private bool includeHeaders = false;
		private bool fetchTextAndHeaders = false;
		private bool sendIdCommand = false;
		private string profile = "";
		/// <summary>
		/// Tag that OnDataReceived waits for in state 55 to recognise the end of an IDLE exchange.
		/// </summary>
		private string idleTag = "";
		/// <summary>
		/// These four Gmail search values are appended to plain SEARCH criteria by
		/// AppendGmailCriteria when the profile names Gmail.
		/// </summary>
		private string gmailSearchString = "";
		private string gmailSearchId = "";
		private string gmailSearchThreadId = "";
		private string gmailSearchLabels = "";
		/// <summary>
		/// Gmail values of the message most recently passed to AddMessageInfo; the label store
		/// methods send currentGmailLabels.
		/// </summary>
		private string currentGmailMessageId = "";
		private string currentGmailThreadId = "";
		private string currentGmailLabels = "";
		
		/// <summary>
		/// The owner becomes the listener only when it is an ImapListener; Reset then puts every
		/// field into its default state.
		/// </summary>
		public ImapClient(Object owner, Object context) : base(owner, context) {
			if (owner is ImapListener) {
				listener = (ImapListener) owner;
			}
			Reset();
		}
		
		/// <summary>
		/// Returns the client to its initial state by running Reset.
		/// </summary>
		public override void vr() {
			Reset();
		}
		
		/// <summary>
		/// Restores every setting and per-message value to its default; the lists are replaced by
		/// new instances instead of being cleared.
		/// </summary>
		private void Reset() {
			aclUser = "";
			aclRights = "";
			currentAction = 0;
			subAction = 0;
			command = "";
			mailbox = "Inbox";
			mailboxFlags = "";
			contentEncoding = "";
			messageCharset = "";
			contentType = "";
			messageCount = 0;
			messageDate = "";
			internalDate = "";
			messageFlags = "";
			messageFrom = "";
			headerLimit = -1;
			headers = new ObjectList3();
			messageNumber = "";
			inReplyTo = "";
			messageIdHeader = "";
			replyTo = "";
			sender = "";
			messageSet = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";
			messageSize = 0L;
			messageSizeLong = 0L;
			subject = "";
			messageText = new ByteBuilder();
			textCharset = "";
			renameTarget = "";
			partId = "";
			password = "";
			recentCount = 0;
			mimePartHeaders = "";
			searchCriteria = "";
			sortCriteria = "";
			capabilities = "";
			lastFetchResponse = "";
			fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			enableIdle = false;
			useUids = false;
			peek = false;
			userName = "";
			searchResponse = null;
			mailboxSelected = false;
			notifyOnly = false;
			foldedHeaders = false;
			silentFetch = false;
			rangeStart = 0L;
			rangeEnd = 0L;
			ignoreEmptyHeaderFields = false;
			decodeBodies = false;
			autoDecodeText = false;
			autoDecodeHeaders = true;
			alwaysReturnUids = false;
			uidValidity = "";
			skipFetchAfterSearch = false;
			authorizationIdentity = "";
			partEncoding = "";
			partCharset = "";
			commandTag = 0;
			messagePartLimit = -1;
			messageInfoLimit = -1;
			mailboxLimit = -1;
			recipients = new ObjectList3();
			messageParts = new ObjectList3();
			messageInfos = new ObjectList3();
			mailboxes = new ObjectList3();
			utf7MailboxNames = true;
			codec = new HexCodec(null, new Object());
			appendDateTime = "";
			useAttachmentNameParam = false;
			storeItemName = "";
			storeItemValue = "";
			includeHeaders = false;
			fetchTextAndHeaders = false;
			sendIdCommand = false;
			WK(EmptyBytes.hml);
			codec.LX(true);
			
			// A failure from WW(143) is swallowed so that Reset always finishes and base.mode is
			// still assigned on the next line.
			try {
				WW(143);
			} catch (EdiException) {
			}
			base.mode = 143;
		}
		
		/// <summary>
		/// Updates the listener only when the new owner is an ImapListener, so an owner of another
		/// type leaves the previous listener in place, then lets the base class record it.
		/// </summary>
		public override void vO(Object owner) {
			if (owner is ImapListener) {
				listener = (ImapListener) owner;
			}
			base.vO(owner);
		}
		
		/// <summary>
		/// 6 is the value that the login switch in RunAction handles with AUTHENTICATE GSSAPI; for
		/// it ckf is set before the base class stores the value.
		/// </summary>
		public override void SetExpectedLength(int mechanism) {
			if (mechanism == 6) {
				ckf = true;
			}
			base.SetExpectedLength(mechanism);
		}
		
		/// <summary>
		/// After the base class handles the value, 0 passes null and 1 passes "ISO-2022-JP" to
		/// TextEncoder.D; any other value leaves TextEncoder alone.
		/// </summary>
		public override void ee(int value) {
			base.ee(value);
			if (value == 0) {
				TextEncoder.D(null);
			} else if (value == 1) {
				TextEncoder.D("ISO-2022-JP");
			}
		}
		
		/// <summary>
		/// Dispatches a named setting: request.a(name) matches the name and request.S() selects
		/// reading, which returns the current value as text, over writing, which stores the new
		/// value and returns "". A few entries work in only one direction or act when read, such as
		/// the Gmail label commands and IsIDLING; unknown names go to the base class.
		/// </summary>
		protected internal override string HandleOption(SettingRequest request) {
			if (request.a("AlwaysReturnUIDs")) {
				if (request.S()) {
					return "" + alwaysReturnUids;
				}
				alwaysReturnUids = request.b();
			} else if (request.a("PrivateSimpleSearch")) {
				if (request.S()) {
					// Reading this value runs a full search with the stored searchCriteria and
					// returns only the list of numbers.
					return SimpleSearch();
				}				
			} else if (request.a("FetchOption")) {
				if (request.S()) {
					return fetchOption;
				}
				fetchOption = request.T();
			} else if (request.a("EnableIMAPIDLE")) {
				if (request.S()) {
					return "" + enableIdle;
				}
				enableIdle = request.b();
			} else if (request.a("MessagePartLimit")) {
				if (request.S()) {
					return "" + messagePartLimit;
				}
				messagePartLimit = request.J();
			} else if (request.a("MessageInfoLimit")) {
				if (request.S()) {
					return "" + messageInfoLimit;
				}
				messageInfoLimit = request.J();
			} else if (request.a("MailboxLimit")) {
				if (request.S()) {
					return "" + mailboxLimit;
				}
				mailboxLimit = request.J();
			} else if (request.a("HeaderLimit")) {
				if (request.S()) {
					return "" + headerLimit;
				}
				headerLimit = request.J();
			} else if (request.a("IgnoreEmptyHeaderFields")) {
				if (request.S()) {
					return "" + ignoreEmptyHeaderFields;
				}
				ignoreEmptyHeaderFields = request.b();
			} else if (request.a("AuthorizationIdentity")) {
				if (request.S()) {
					return authorizationIdentity ?? "";
				}
				authorizationIdentity = request.T();
			} else if (request.a("AutoDecodeText")) {
				if (request.S()) {
					return "" + autoDecodeText;
				}
				autoDecodeText = request.b();
			} else if (request.a("AutoDecodeHeaders")) {
				if (request.S()) {
					// The read side goes through HasTarget, which returns autoDecodeHeaders.
					return "" + HasTarget();
				}
				SetDecodeHeaders(request.b());
			} else if (request.a("FetchAfterSearch")) {
				if (request.S()) {
					// FetchAfterSearch is kept inverted in skipFetchAfterSearch, so reading true
					// means a FETCH follows each search hit.
					return "" + !skipFetchAfterSearch;
				}
				skipFetchAfterSearch = !request.b();
			} else if (request.a("MessageSizeLong")) {
				if (request.S()) {
					return "" + messageSizeLong;
				}
				messageSizeLong = request.R();
			} else if (request.a("FetchMessageMIMEPartHeaders")) {
				if (request.S()) {
					return "";
				}
				// Setting this value runs action 51 for the given part at once and returns the
				// headers that were fetched.
				FetchMimePartHeaders(request.p());
				return mimePartHeaders;
			} else if (request.a("UTF7MailboxNames")) {
				if (request.S()) {
					return "" + utf7MailboxNames;
				}
				utf7MailboxNames = request.b();
			} else if (request.a("AppendToMailboxDateTime")) {
				if (request.S()) {
					return appendDateTime;
				}
				appendDateTime = request.T();
			} else if (request.a("UseAttachmentNameParam")) {
				if (request.S()) {
					return "" + useAttachmentNameParam;
				}
				useAttachmentNameParam = request.b();
			} else if (request.a("AuthMechanism")) {
				if (request.S()) {
					return "" + GetExpectedLength();
				}
				SetExpectedLength(request.J());
			} else if (request.a("IncludeHeaders")) {
				if (request.S()) {
					return "" + includeHeaders;
				}
				includeHeaders = request.b();
			} else if (request.a("FetchTextAndHeaders")) {
				if (request.S()) {
					return "" + fetchTextAndHeaders;
				}
				fetchTextAndHeaders = request.b();
			} else if (request.a("SendIDCommand")) {
				if (request.S()) {
					return "" + sendIdCommand;
				}
				sendIdCommand = request.b();
			} else if (request.a("CharsetAlias")) {
				if (request.S()) {
					return GetCharsetAliases();
				}
				SetCharsetAliases(request.T());
			} else if (request.a("FetchMessageInfoResp")) {
				if (request.S()) {
					return GetLastFetchResponse();
				}
				SetFetchInfoResponse(request.T());
			} else if (request.a("MessageHeadersStringFolded")) {
				if (request.S()) {
					return (foldedHeaders == false ? "False" : "True");
				}
				foldedHeaders = request.b();
			} else if (request.a("IsIDLING") && request.S()) {
				// Reports True only while Wd() holds and the client is in IDLE state 52 or 53.
				if (Wd() && (currentAction == 52 || currentAction == 53)) {
					return "True";
				} else {
					return "False";
				}
			} else if (request.a("Profile")) {
				if (request.S()) {
					return profile;
				}
				// SetProfile throws for a value that neither names Gmail nor is empty.
				SetProfile(request.p());
			} else if (request.a("GmailMessageLabels")) {
				if (request.S()) {
					return currentGmailLabels;
				}
				currentGmailLabels = request.p();
			} else if (request.a("GmailMessageId")) {
				if (request.S()) {
					return currentGmailMessageId;
				}
				currentGmailMessageId = request.p();
			} else if (request.a("GmailMessageThreadId")) {
				if (request.S()) {
					return currentGmailThreadId;
				}
				currentGmailThreadId = request.p();
			} else if (request.a("GmailSearchCriteriaString")) {
				if (request.S()) {
					return gmailSearchString;
				}
				gmailSearchString = request.p();
			} else if (request.a("GmailSearchCriteriaId")) {
				if (request.S()) {
					return gmailSearchId;
				}
				gmailSearchId = request.p();
			} else if (request.a("GmailSearchCriteriaThreadId")) {
				if (request.S()) {
					return gmailSearchThreadId;
				}
				gmailSearchThreadId = request.p();
			} else if (request.a("GmailSearchCriteriaLabels")) {
				if (request.S()) {
					return gmailSearchLabels;
				}
				gmailSearchLabels = request.p();
			} else if (request.a("GmailResetMessageLabels") && request.S()) {
				// These Gmail label entries start a STORE: reset and unset act when read, add acts
				// when written.
				ResetGmailLabels();
			} else if (request.a("GmailAddMessageLabels") && !request.S()) {
				AddGmailLabels(request.p());
			} else if (request.a("GmailUnsetMessageLabels") && request.S()) {
				UnsetGmailLabels();
			} else if (request.a("GmailId") && request.S()) {
				// The index from request.a() selects an entry in messageInfos, which holds only
				// the entries stored within messageInfoLimit.
				return ((SessionTicket)messageInfos[request.a()]).GetLocation();
			} else if (request.a("GmailLabels") && request.S()) {
				return ((SessionTicket)messageInfos[request.a()]).GetSignature();
			} else if (request.a("GmailThreadId") && request.S()) {
				return ((SessionTicket)messageInfos[request.a()]).GetDetails();
			} else {
				return base.HandleOption(request);
			}
			
			// Every write path and every matched read-only command ends here with an empty result.
			return "";
		}
		
		/// <summary>
		/// Connects and logs in through action 2, then optionally sends ID. HasCapability may run a
		/// CAPABILITY action here because login cleared the cached list. With a Gmail profile, a
		/// server lacking X-GM-EXT-1 is disconnected and error 635 is raised.
		/// </summary>
		public override void VerifyCapabilities() {
	        StartAction(2);

	        if (sendIdCommand && HasCapability("ID")) {
	            String id = "ID (\"name\" \"IPWorksIMAP\")";
	            SendText(id);
	        }

	        if (profile.Contains("gmail")) {
	            if (!HasCapability("X-GM-EXT-1")) {
					// Disconnect from client
	                ForceDisconnect();

	                throw new EdiException(635, "Gmail extensions are not supported: Connection aborted.");
	            }                
	        }
		}
		
		/// <summary>
		/// Runs action 9 with per-message fetching turned off and returns the numbers from the
		/// untagged reply. For example "* SEARCH 2 5 9" gives "2 5 9", while "* SEARCH" with no
		/// hits has no second space and gives "".
		/// </summary>
		private String SimpleSearch() {
			skipFetchAfterSearch = true;
			
			try {
			
				Search(searchCriteria);
				
				int iPos = searchResponse.IndexOf(" ", StringComparison.Ordinal);
				
				if (iPos == -1) {
					return "";
				}
				
				iPos = searchResponse.IndexOf(" ", iPos+1, StringComparison.Ordinal);
				
				if (iPos == -1) {
					return "";
				}
				
				return searchResponse.Substring(iPos+1);
			
			} finally {
				// The flag is set back to false, not to its earlier value, even when the search
				// throws.
				skipFetchAfterSearch = false;
			}
		}
		
		/// <summary>
		/// Action 3 sends LOGOUT only while Wd() holds, then reports the disconnection.
		/// </summary>
		public override void ForceDisconnect() {
			StartAction(3);
		}
		
		/// <summary>
		/// Action 23 replaces flags, 24 adds them and 25 removes them; BuildStoreArgument builds
		/// the STORE argument for all three.
		/// </summary>
		public void SetFlags() {
			StartAction(23);
		}
		
		/// <summary>
		/// Null criteria become "", which a plain SEARCH sends as an empty quoted argument and a
		/// SORT replaces with ALL.
		/// </summary>
		public void Search(String criteria) {
			searchCriteria = criteria == null ? "" : criteria;
			StartAction(9);
		}
		
		public void AddFlags(String flags) {
			messageFlags = flags;
			
			StartAction(24);
		}
		
		public void RemoveFlags() {
			StartAction(25);
		}
		
		/// <summary>
		/// Calls RunAction directly because only that overload carries the part id into action 51.
		/// </summary>
		public void FetchMimePartHeaders(String part) {
			RunAction(51, part);
		}
		
		/// <summary>
		/// With IDLE enabled, a command matching "IDLE" runs action 52, which keeps the IDLE state;
		/// any other text goes out as a one-off command through action 28.
		/// </summary>
		public void SendText(String text) {
			command = text == null ? "" : text;
			
	        if (enableIdle && StringUtil2.Gd(text, "IDLE")) {
	            StartAction(52);
			} else {
				StartAction(28);
			}
		}
		
		/// <summary>
		/// Only records the name; SELECT or EXAMINE happens later in action 4 or 5.
		/// </summary>
		public void SelectFolder(String name) {
			mailbox = name == null ? "" : name;
		}
		
		/// <summary>
		/// Count of stored message infos; AddMessageInfo compares it with messageInfoLimit.
		/// </summary>
		public int TryReadLine() {
			return messageInfos.Count;
		}
		
		public int GetBodyPartCount() {
			return messageParts.Count;
		}
		
		/// <summary>
		/// Count of stored mailboxes; AddMailbox compares it with mailboxLimit.
		/// </summary>
		public int GetLocalStream() {
			return mailboxes.Count;
		}

		public String GetServerName() {
			return cm();
		}

		public void SetSearchCharset(String charset) {
			vX(charset);
		}

		public String GetFlags() {
			return messageFlags;
		}

		public String GetMessageSet() {
			return messageSet;
		}
		
		/// <summary>
		/// A different message set clears contentEncoding and partEncoding, so WriteTextLine does
		/// not decode a new message with the previous message's transfer encoding; null is stored
		/// as "".
		/// </summary>
		public void SetMessageSet(String value) {
			if (value == null || !value.Equals(messageSet)) {
				contentEncoding = partEncoding = "";
			}
			
			messageSet = value == null ? "" : value;
		}

		/// <summary>
		/// Returns the collected body as text: with textCharset set it decodes through the
		/// alias-resolved charset, otherwise through TextEncoder.i. If decoding throws, the error
		/// goes out as a status message and StringUtil2.Gh is retried with a null charset. Action
		/// 10 uses this as the APPEND body.
		/// </summary>
		public String GetSourceLength() {
			try {
				if (textCharset.Length > 0) {
					return StringUtil2.Gh(messageText.g(), ResolveCharsetAlias(textCharset));
				} else {
					return TextEncoder.i(messageText.g());
				}
			} catch (Exception e) {
				EdiException error = new EdiException(e);
				OnStatusMessage(error.n(), error.q());
				return StringUtil2.Gh(messageText.g(), null);
			}
		}

		/// <summary>
		/// Stores the text as bytes through TextEncoder.S and clears textCharset, so
		/// GetSourceLength reads it back through the matching TextEncoder path.
		/// </summary>
		public void SetContent(String text) {
			String value = (text == null ? "" : text);
			messageText.g(TextEncoder.S(value));
			textCharset = "";
		}

		/// <summary>
		/// Turning body decoding on or off also switches automatic text decoding, since
		/// WriteTextLine needs both for full-message fetches.
		/// </summary>
		public void SetDecodeBodies(bool value) {
			decodeBodies = value;
			autoDecodeText = value;
		}
		
		public void SetDecodeHeaders(bool value) {
			autoDecodeHeaders = value;
		}
		
		public bool HasTarget() {
			return autoDecodeHeaders;
		}
		
		public void SetNotifyOnly(bool value) {
			notifyOnly = value;
		}
		
		public void SetPassword(String value) {
			password = value == null ? "" : value;
		}
		
		public String GetSortCriteria() {
			return sortCriteria;
		}
		
		/// <summary>
		/// Strips every outer parenthesis layer because ApplySort and action 9 add their own.
		/// "((DATE))" becomes "(DATE)" and then "DATE"; "(DATE" without a closing bracket becomes
		/// "DATE"; "()" becomes "".
		/// </summary>
		public void SetSortCriteria(String value) {
			if (value == null) {
				value = "";
			}
			
			while (value.StartsWith("(", StringComparison.Ordinal)) {
				int iPos = value.Length;

				if (value[iPos-1] == ')') {
					iPos--;
				}
				
				value = value.Substring(1, iPos-1);
			}
			
			sortCriteria = value;
		}
		
		public void SetUserName(String value) {
			userName = value == null ? "" : value;
		}

		protected internal override int GetPendingBytes() {
			return 0;
		}

		/// <summary>
		/// Reads one logical response. Whenever a line ends with a literal marker such as "{342}",
		/// exactly that many bytes are pulled from the read buffer and joined to the line with
		/// CRLF, and reading goes on until a line without a marker arrives. For example "* 1 FETCH
		/// (BODY[HEADER] {342}", 342 bytes and ")" become one pendingLine. Actions 21 and 22 skip
		/// this joining because ParseTextResponse reads the literal line by line.
		/// </summary>
		internal override void WaitForResponse() {
			try {
				TraceSwitch.sv(true);

				if (currentAction == 21 || currentAction == 22) {
					base.WaitForResponse();
					return;
				}
				
				TextBuffer2 response = new TextBuffer2();
				
				while (true) {
					base.WaitForResponse();
					
					response.Py(base.pendingLine);
					
					if (!base.pendingLine.EndsWith("}", StringComparison.Ordinal)) {
						break;
					}
					
					// The length is the text between the last "{" and the closing "}", so "{342}"
					// gives 342; text that is not a number makes int.Parse throw.
					int iPos = base.pendingLine.LastIndexOf("{", StringComparison.Ordinal) + 1;
					int iLen = int.Parse(StringUtil2.o(base.pendingLine, iPos, base.pendingLine.Length - 1));
					
					response.Py("\r\n");
					// The transfer size is recorded before any data arrives so that progress can
					// be measured against it.
					progressTrackers[1].l = iLen;
					
					if (iLen > 0) {
						// Info fetches (action 19) read literals without start, data and finish
						// events.
						if (currentAction != 19) {
							OnStarted(1);
						}
						
						WK(EmptyBytes.hmj);
						
						lock (syncRoot) {
							int iRead = 0;

							while (iRead < iLen) {
								int iBytesToRead = iLen - iRead;
								// Each pass asks for no more than is still missing and no more
								// than Vt() allows.
								iBytesToRead = Math.Min(iBytesToRead, Vt());	
								TraceSwitch.sr(iBytesToRead);
								eF(true);

								uA();
								
								// Takes only the bytes that belong to the literal and removes them
								// from the buffer; any bytes past the literal stay there for the
								// next line.
								if (base.readBuffer.U() > 0) {
									int iClen = Math.Min(iBytesToRead, base.readBuffer.U());
									iRead += iClen;
									String cmp = StringUtil2.xR(base.readBuffer.g(0, iClen));
									base.readBuffer.a(0, iClen);
									
									if (currentAction != 19) {
										OnData(1, iRead, cmp);
									}

									response.Py(cmp);
								}
							}
			
							eF(false);
						}
						
						if (currentAction != 19) {
							OnFinished(1);
						}

						TraceSwitch.sr(0);
						WK(EmptyBytes.hml);
					}
				}
				
				base.pendingLine = response.S();
			} finally {
				TraceSwitch.sv(false);
			}
		}
		
		
		/// <summary>
		/// Returns 0 for any text that long.Parse rejects, such as NIL or an empty string.
		/// </summary>
		static internal long ParseLong(String value) {
			try {
				return long.Parse(value);
			} catch (Exception) {
				return 0L;
			}
		}
		
		/// <summary>
		/// Scans a parenthesized list of name/value pairs such as ("CHARSET" "UTF-8" "NAME"
		/// "a.txt"), comparing names with StringUtil2.Gd; a name with no value after it ends the
		/// search with "". A found value passes through DecodeHeaderValue, so NIL becomes "".
		/// </summary>
		private String FindParameter(byte[] data, String name) {
			// returns the value of the named parameter, or an empty string if there is none
			
			ResponseParser parser = new ResponseParser(data, true);
			
			while (parser.HasMore()) {
				String key = DecodeBytes(parser.ReadNext());
				
				if (!parser.HasMore()) {
					return "";
				}
				
				String value = DecodeBytes(parser.ReadNext());

				if (StringUtil2.Gd(key, name)) {
					return DecodeHeaderValue(value);
				}
			}
			
			return "";
		}
		
		/// <summary>
		/// Skips the parenthesized child parts at the front of a multipart structure and returns
		/// the first plain value unescaped. For example (("text" ...)("image" ...) "mixed" ...)
		/// gives "mixed".
		/// </summary>
		private String GetMultipartSubtype(byte[] data) {
			byte[] bytes = null;
			ByteBuilder sb = new ByteBuilder();
			ResponseParser pr = new ResponseParser(data, true);
			
			while (pr.HasMore() && (bytes == null || bytes[0] == '(')) {
				bytes = pr.ReadValue(false);
			}
			
			if (bytes != null) {
				ResponseParser.UnescapeInto(bytes, 0, sb);
			}
			
			return sb.l();
		}
		
		/// <summary>
		/// Uses TextEncoder.x when TextEncoder.g() names a charset, otherwise StringUtil2.xR.
		/// </summary>
		private String DecodeBytes(byte[] data) {
			if (TextEncoder.g().Length > 0) {
				return TextEncoder.x(data, 0, data.Length);
			} else {
				return StringUtil2.xR(data);
			}
		}

		/// <summary>
		/// Handles one untagged SELECT/EXAMINE line by its first two tokens after "*": "* FLAGS
		/// (...)" sets mailboxFlags, "* 23 EXISTS" sets messageCount and "* 5 RECENT" sets
		/// recentCount. For "* OK [UIDVALIDITY 42] ..." the text between the keyword and "]" is
		/// trimmed into uidValidity, giving "42". The keyword is found in a lowercased copy and cut
		/// from the original line, which works because the invariant lowercasing here keeps ASCII
		/// lengths.
		/// </summary>
		private void ParseSelectResponse() {
			ResponseParser p = new ResponseParser(StringUtil2.xI(base.pendingLine));
			p.ReadNext();
			
			String key = DecodeBytes(p.ReadNext());
			String value = DecodeBytes(p.ReadNext());
			
			if (StringUtil2.Gd(key, "FLAGS")) {
				mailboxFlags = value;
			} else if (StringUtil2.Gd(value, "EXISTS")) {
				messageCount = ParseInt(key);
			} else if (StringUtil2.Gd(value, "RECENT")) {
				recentCount = ParseInt(key);
			} else if (StringUtil2.Gd(key, "OK")) {
				int iPos = base.pendingLine.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
				
				if (iPos == -1) {
					return;
				}
				
				iPos += "uidvalidity".Length;
				int iPos2 = base.pendingLine.IndexOf("]", iPos, StringComparison.Ordinal);
				
				if (iPos2 == -1) {
					return;
				}
				
				uidValidity = StringUtil2.o(base.pendingLine, iPos, iPos2).Trim();
			}
		}
		
		/// <summary>
		/// Reads "* LIST (attributes) "delimiter" name" after skipping the first two tokens.
		/// AddMailbox receives the decoded mailbox name as its first argument, the delimiter second
		/// and the attribute list third.
		/// </summary>
		private void ParseListResponse() {
			// Untagged EXISTS, RECENT and EXPUNGE lines can arrive during LIST; they update the
			// counters and are not taken as mailboxes.
			if (IsStatusUpdate()) {
				return;
			}
			
			ResponseParser p = new ResponseParser(StringUtil2.xI(base.pendingLine));
			p.ReadNext();
			p.ReadNext();
			
			String iStatus = DecodeBytes(p.ReadNext());
			String bucket = DecodeBytes(p.ReadNext());
			String flags = DecodeMailboxName(DecodeBytes(p.ReadNext()));

			AddMailbox(flags, bucket, iStatus);
		}
		
		/// <summary>
		/// Parses "a=b,c=d" into [a,b,c,d]. An empty value or one without "=" clears all aliases.
		/// An entry with no "=" and a non-empty name becomes a pair whose replacement is "", and
		/// entries that split into more than two pieces leave their pair of slots unset.
		/// </summary>
		private void SetCharsetAliases(String value) {
			if (StringUtil2.TQ(value) || !value.Contains("=")) {
				charsetAliases = null;
				return;
			}
			
			String[] entries = StringUtil2.E(value, ",", true, false);

			charsetAliases = new String[entries.Length * 2];

			for (int i=0; i<entries.Length; i++) {
				String[] pair = StringUtil2.E(entries[i], "=", true, false);
				
				if (pair.Length == 2 || (pair.Length == 1 && !StringUtil2.TQ(pair[0]))) {
					charsetAliases[i * 2] = pair[0];
					charsetAliases[i * 2 + 1] = pair.Length == 2 ? pair[1] : "";
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the comma-separated form from the pairs, so [a,b,c,d] gives back "a=b,c=d"; a
		/// pair with an empty name adds only the separator.
		/// </summary>
		private String GetCharsetAliases() {
			if (charsetAliases == null || charsetAliases.Length < 2) {
				return "";
			}
			
			String toReturn = "";
			
			for (int i = 0; i < charsetAliases.Length - 1; i += 2) {
				if (toReturn.Length > 0) {
					toReturn += ",";
				}
				
				if (!StringUtil2.TQ(charsetAliases[i])) {
					toReturn += charsetAliases[i] + "=" + charsetAliases[i + 1];
				}
			}

			return toReturn;
		}
		
		/// <summary>
		/// Parses a caller-supplied FETCH line as if it had come from the server. silentFetch keeps
		/// AddMessageInfo and AddBodyPart from notifying the listener and is cleared even if
		/// parsing throws.
		/// </summary>
		private void SetFetchInfoResponse(String response) {
			silentFetch = true;
			
			try {
				ParseFetchResponse(response);
			} finally {
				silentFetch = false;
			}
		}

		private String GetLastFetchResponse() {
			return lastFetchResponse;
		}
		
		/// <summary>
		/// Matches names exactly and case-sensitively, and the first matching pair wins; a charset
		/// with no alias comes back unchanged.
		/// </summary>
		private String ResolveCharsetAlias(String charset) {
			if (charsetAliases == null || charsetAliases.Length < 2 || charset == null) {
				return charset;
			}
			
			for (int i = 0; i < charsetAliases.Length - 1; i += 2) {
				if (charset.Equals(charsetAliases[i])) {
					return charsetAliases[i + 1];
				}
			}
			
			return charset;
		}

		/// <summary>
		/// Reads one ENVELOPE address of name, route, mailbox and host, skips the route, and builds
		/// "mailbox@host" with the decoded display name and kind 0.
		/// </summary>
		private NamedAddress ParseAddress(byte[] data) {
			ResponseParser p = new ResponseParser(data, true);

			// name
			String name = DecodeBytes(p.ReadNext());
			String pName = DecodeHeaderValue(name);
			
			// route
			p.ReadNext();
			
			String mailboxName = DecodeBytes(p.ReadNext());
			String host = DecodeBytes(p.ReadNext());
			
			String mbox = mailboxName + "@" + host;
			
			return new NamedAddress(pName, mbox, "", 0);
		}
		
		/// <summary>
		/// Joins every address of an ENVELOPE address list with ", ". NIL and "()" give "", and
		/// reading stops at the first empty value from ReadValue.
		/// </summary>
		private String FormatAddressList(byte[] data) {
			data = NilToEmpty(data);

			if (data.Length == 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')')) {
				return "";
			}
			
			ResponseParser p = new ResponseParser(data, true);
			byte[] bytes = p.ReadValue(false);
			TextBuffer2 toReturn = new TextBuffer2(ParseAddress(bytes).Format());
			
			while ((bytes = p.ReadValue(false)).Length != 0) {
				toReturn.Py(", ").Py(ParseAddress(bytes).Format());
			}

			return toReturn.S();
		}
		
		/// <summary>
		/// Same walk as FormatAddressList, but it keeps NamedAddress objects so ParseEnvelope can
		/// tag them as to, cc or bcc.
		/// </summary>
		private ObjectList3 ParseAddressList(byte[] data) {
			ObjectList3 toReturn = new ObjectList3();

			data = NilToEmpty(data);

			if (data.Length == 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')')) {
				return toReturn;
			}
			
			ResponseParser p = new ResponseParser(data, true);
			byte[] bytes = p.ReadValue(false);
			
			toReturn.Add(ParseAddress(bytes));

			while ((bytes = p.ReadValue(false)).Length != 0) {
				toReturn.Add(ParseAddress(bytes));
			}

			return toReturn;
		}

		/// <summary>
		/// Reads ENVELOPE fields in their fixed order: date, subject, from, sender, reply-to, to,
		/// cc, bcc, in-reply-to, message-id. Recipients get kind 0, 1 or 2 through SetPort and are
		/// appended to recipients, which ClearMessage replaces before each message, so they do not
		/// build up across messages.
		/// </summary>
		private void ParseEnvelope(byte[] data) {
			ResponseParser x = new ResponseParser(data, true);
			// date
			messageDate = NilToEmptyString(DecodeBytes(x.ReadNext()));
			
			// subject
			subject = DecodeHeaderValue(DecodeBytes(x.ReadNext()));
			
			// from
			messageFrom = FormatAddressList(x.ReadValue(false));
			
			// sender
			sender = FormatAddressList(x.ReadValue(false));
			
			// replyto
			replyTo = FormatAddressList(x.ReadValue(false));
			
			// to
			ObjectList3 to = ParseAddressList(x.ReadValue(false));
			
			for (int i=0; i<to.Count; i++) {
				NamedAddress address = (NamedAddress) to[i];
				address.SetPort(0);
				
				recipients.Add(address);
			}
			
			// cc
			ObjectList3 cc = ParseAddressList(x.ReadValue(false));

			for (int i=0; i<cc.Count; i++) {
				NamedAddress address = (NamedAddress) cc[i];
				address.SetPort(1);
				
				recipients.Add(address);
			}
			
			// bcc
			ObjectList3 bcc = ParseAddressList(x.ReadValue(false));

			for (int i=0; i<bcc.Count; i++) {
				NamedAddress address = (NamedAddress) bcc[i];
				address.SetPort(2);
				
				recipients.Add(address);
			}
			
			// in-reply-to
			inReplyTo = NilToEmptyString(DecodeBytes(x.ReadNext()));

			// messageid
			messageIdHeader = NilToEmptyString(DecodeBytes(x.ReadNext()));
		}
		
		private bool IsStatusUpdate() {
			return IsStatusUpdate("");
		}

		/// <summary>
		/// Handles untagged counter updates: "* n EXISTS" and "* n RECENT" store n, and "* n
		/// EXPUNGE" is only recognised; each returns true. A non-empty expected string also matches
		/// when it contains the second token, so "FETCH" catches "* 3 FETCH (FLAGS ...)"; an empty
		/// second token is contained in any expected string.
		/// </summary>
		private bool IsStatusUpdate(String expected) {
			ResponseParser p = new ResponseParser(StringUtil2.xI(base.pendingLine));
			p.ReadNext();
			
			String key = DecodeBytes(p.ReadNext());
			String value = DecodeBytes(p.ReadNext());

			if (StringUtil2.Gd(value, "EXISTS")) {
				messageCount = ParseInt(key);
				return true;
			}  else if (StringUtil2.Gd(value, "RECENT")) {
				recentCount = ParseInt(key);
				return true;
			} else if (StringUtil2.Gd(value, "EXPUNGE")) {
				return true;
			} else if (!StringUtil2.TQ(expected) && expected.IndexOf(value, StringComparison.Ordinal) >= 0) {
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Fills messageParts from a BODYSTRUCTURE value. A leading parenthesized group means
		/// multipart: contentType becomes "multipart/" plus the subtype and each child is parsed as
		/// "1", "2" and so on. Otherwise the single part's type, CHARSET parameter, content id,
		/// encoding and size go into the message fields; only during subAction 56 is the single
		/// part also listed.
		/// </summary>
		private void ParseBodyStructure(byte[] data) {
			ResponseParser p = new ResponseParser(data, true);
			
			messageParts.Clear();

			byte[] par;
			
			par = p.ReadValue(false);
			
			if (par.Length != 0 && par[0] == '(') {
				// multipart
				String gid = GetMultipartSubtype(data);
				contentType = "multipart/" + gid;
				
				int partnum = 1;

				while (par.Length != 0 && par[0] == '(') {
					ParseBodyPart(par, "" + partnum++, gid);
					par = p.ReadValue(false);
				}
				return;
			}
			
			contentType = DecodeBytes(par) + "/";
			contentType += DecodeBytes(p.ReadNext());
			
			par = p.ReadNext();
			messageCharset = FindParameter(par, "CHARSET");

			String contentId = NilToEmptyString(DecodeBytes(p.ReadNext()));
			
			// skip
			p.ReadNext();
			
			contentEncoding = DecodeBytes(p.ReadNext());
			byte[] sizeBytes = p.ReadNext();
			messageSize = messageSizeLong = ParseLong(DecodeBytes(sizeBytes));
			
			// In the second fetch the part is listed as "1", and its file name is taken from a
			// Content-Disposition header already in headers. That header is present only if the
			// server returned RFC822.HEADER before BODYSTRUCTURE in the same response, since
			// ParseMessageInfo clears headers first.
			if (subAction == 56) {
				String lF = "";
				String contentDisposition = "";
				for (int i = 0; i < headers.Count; i++) {
					CommandLine2 tb = (CommandLine2) headers[i];

					if (tb.GetCommand().Equals("Content-Disposition")) {
						contentDisposition = tb.GetText();
						// A disposition that is not "attachment" stops the scan: it is still
						// recorded as the disposition, but no file name is taken from it.
						if (!contentDisposition.StartsWith("attachment", StringComparison.Ordinal)) {
							break;
						}

						ObjectList3 lN = OptionPair.ParseParameters(contentDisposition);
						for (int o = 0; o < lN.Count; o++) {
							OptionPair lU = (OptionPair) lN[o];
							if (lU.MatchesKey("filename")) {
								lF = lU.GetValue();
							}
						}

						break;
					}
				}

				String l6 = DecodeBytes(RemoveLiterals(par));
				AddBodyPart("1", messageSize, contentType, lF, contentEncoding, l6, "", contentId, contentDisposition);
			}
		}
		
		/// <summary>
		/// Removes literal markers so the bytes can be read as plain text: "{3}\r\nabc" becomes
		/// "abc" and the text around it is kept. A marker whose length is not positive, is too
		/// large for the remaining data or is not followed by CRLF is copied unchanged, and a "{"
		/// with no "}" after it is copied as a single byte.
		/// </summary>
		private byte[] RemoveLiterals(byte[] data) {
			int iStartPos = 0;
			byte[] leftCb = { (byte) '{' };
			byte[] rightCb = { (byte) '}' };
			
			// exit function if there is no literal to strip
			if (data.Length == 0 || ByteBuilder.T(data, leftCb, 0) < 0 || ByteBuilder.T(data, rightCb, 0) < 0) {
				return data;
			}
			
			ByteBuilder sb = new ByteBuilder();
			
			while (iStartPos < data.Length) {
				int leftPos = ByteBuilder.T(data, leftCb, iStartPos);
				
				if (leftPos >= iStartPos) {
					sb.S(data, iStartPos, leftPos);

					int rightPos = ByteBuilder.T(data, rightCb, leftPos);
					
					if (rightPos > leftPos) {
						iStartPos = rightPos + 1;
					
						int litlen = ParseInt(StringUtil2.p(data, leftPos+1, rightPos-leftPos-1));
						
						if (litlen > 0 && iStartPos + 1 < data.Length && litlen <= data.Length - iStartPos && data[iStartPos] == '\r' && data[iStartPos+1] == '\n') {
							sb.S(data, iStartPos+2, iStartPos+litlen);
						} else {
							sb.S(data, leftPos, iStartPos);
							continue;
						}
						
						iStartPos += litlen;
					} else {
						sb.S(data, leftPos, leftPos+1);

						iStartPos = leftPos + 1;
					}
				} else {
					sb.S(data, iStartPos, data.Length);
					break;
				}
			}
			
			return sb.g();
		}
		
		/// <summary>
		/// Recursive worker for one body part. Nested multiparts number their children with a dot,
		/// so children of "2" become "2.1" and "2.2", and an empty parent number gives "1", "2".
		/// Each leaf's type, parameters, id, encoding, size, file name and disposition go to
		/// AddBodyPart, with parentType naming the enclosing multipart subtype.
		/// </summary>
		private void ParseBodyPart(byte[] data, String partNumber, String parentType) {
			ResponseParser p = new ResponseParser(data, true);
			byte[] par;
			
			// content type
			String iType;
			par = p.ReadValue(false);
			
			if (par.Length != 0 && par[0] == '(') {
				String gid = GetMultipartSubtype(data);
				int iPartNum = 1;

				while (par.Length != 0 && par[0] == '(') {
					String childPartId;
					
					if (partNumber.Length > 0) {
						childPartId = partNumber + ".";
					} else {
						childPartId = partNumber;
					}
					
					ParseBodyPart(par, childPartId + (iPartNum++), gid);
					par = p.ReadValue(false);
				}
				return;				
			}
			
			iType = DecodeBytes(par).ToLower(CultureInfo.InvariantCulture) +"/"+ DecodeBytes(p.ReadNext()).ToLower(CultureInfo.InvariantCulture);

			byte[] par6 = RemoveLiterals(p.ReadNext());
			String parameters = DecodeBytes(par6);

			String contentId = NilToEmptyString(DecodeBytes(p.ReadNext()));
			p.ReadNext();
			String encoding = DecodeBytes(p.ReadNext());
			long iSize = ParseLong(DecodeBytes(p.ReadNext()));
			byte[] par5 = EmptyBytes.hmj;

			// An embedded message is listed as a part itself, then its own structure is parsed. A
			// single-part body inside it is numbered with ".1" added, for example "3" gives "3.1",
			// while a multipart body inside gets "3.1", "3.2" through the recursion.
			if (StringUtil2.Gd(iType, "message/rfc822")) {
				p.ReadNext();
				
				byte[] childBytes = p.ReadValue(false);
				
				p.ReadNext();
				
				// ignore Nested Bodystructure
				if (p.HasMore()) {
					p.ReadNext();
				}
				
				if (p.HasMore()) {
					par5 = NilToEmpty(p.ReadNext());
				}
				
				par5 = RemoveLiterals(par5);
				AddBodyPart(partNumber, iSize, iType, "", encoding, parameters, parentType, contentId, DecodeBytes(par5));
				
				if (childBytes.Length == 0) {
					return;
				}
				
				if (childBytes.Length > 1 && childBytes[1] != '(') {
					partNumber = partNumber + ".1";
				}

				ParseBodyPart(childBytes, partNumber, "");

				return;
			}

			// Removes the outer brackets of the parameter list so FindParameter sees the pairs
			// directly; a list shorter than two bytes leaves it empty.
			byte[] par3 = EmptyBytes.hmj;
			
			if (par6.Length-2 >= 0) {
				par3 = new byte[par6.Length-2];
				Array.Copy(par6, 1, par3, 0, par6.Length-2);
			}
			
			// Text parts carry an extra line-count field before the optional fields, so it is
			// skipped to reach the MD5 field and then the disposition.
			if (iType.StartsWith("text/", StringComparison.Ordinal)) {
				p.ReadNext();
			}
			
			if (p.HasMore()) {
				p.ReadNext();
			}
			
			if (p.HasMore()) {
				par5 = NilToEmpty(p.ReadNext());
			}

			String fileName = FindParameter(par3, "NAME");

			// With useAttachmentNameParam off, a disposition file name always replaces the NAME
			// parameter when one is found; with it on, the disposition is searched only when NAME
			// is empty. The first pass looks for FILENAME, the second for FILENAME*, whose
			// extended value is decoded only when header decoding is on.
			if (!useAttachmentNameParam || (fileName.Length == 0 && par5.Length != 0)) {
				String octet = "";
				bool star = false;

				while (true) {
					ResponseParser prd = new ResponseParser(par5, true);

					while (prd.HasMore() && octet.Length == 0) {
						octet = FindParameter(prd.ReadNext(), "FILENAME" + (star == true ? "*" : ""));
					}

					if (octet.Length > 0) {
						if (star && autoDecodeHeaders) {
							octet = DecodeExtendedValue(octet);
						}
						break;
					}

					if (star) {
						break;
					}

					star = true;
				}

				if (octet.Length > 0) {
					fileName = octet;
				}
			}

			par5 = RemoveLiterals(par5);
			AddBodyPart(partNumber, iSize, iType, fileName, encoding, parameters, parentType, contentId, DecodeBytes(par5));
		}
		
		/// <summary>
		/// Splits an extended parameter value of the form charset'language'text at its first and
		/// last quote; for example "UTF-8'en'a%20b" gives charset "UTF-8" and text "a%20b". Each
		/// "%" followed by two more characters becomes one byte through StringUtil2.xv, and the
		/// bytes are decoded with the charset. With fewer than two quotes the whole value is
		/// decoded with an empty charset.
		/// </summary>
		private String DecodeExtendedValue(String value) {
			if (StringUtil2.TQ(value)) {
				return value;
			}			
			
			int pos1 = value.IndexOf("'", StringComparison.Ordinal);
			int pos2 = value.LastIndexOf("'", StringComparison.Ordinal);
			String que = "";

			if (pos1 != pos2 && pos1 != -1 && pos2 != -1) {
				que = value.Substring(0, pos1);
				value = value.Substring(pos2 + 1);
			}

			if (StringUtil2.TQ(value)) {
				return value;
			}

			byte[] tb = StringUtil2.GL(value, TextEncoder.g());
			ByteBuilder sb = new ByteBuilder();

			for (int i = 0; i < tb.Length; i += 1) {
				byte fi = tb[i];
				if (fi == '%' && i + 2 < tb.Length) {
					sb.f((byte) (StringUtil2.xv(TextEncoder.x(tb, i + 1, 2)) & 0xFF));
					i += 2;
				} else {
					sb.f(fi);
				}
			}

			return StringUtil2.Gh(sb.g(), que);
		}
		
		private void HandleFetchResponse() {
			ParseFetchResponse(base.pendingLine);
		}
		
		/// <summary>
		/// Handles one untagged FETCH line. The token after "*" is the sequence number, which a UID
		/// item may override later. Action 50 parses MIME part headers; any other action builds
		/// message info. When fetchOption asks for BODY data, a FETCH line without it, such as an
		/// unsolicited flag change, is ignored.
		/// </summary>
		private void ParseFetchResponse(String response) {
			if (IsStatusUpdate()) {
				return;
			}
			
			// Kept so the FetchMessageInfoResp setting can hand back the last line parsed.
			lastFetchResponse = response;

			ResponseParser p = new ResponseParser(StringUtil2.xI(response), false);
			p.ReadNext();
			
			String uID = DecodeBytes(p.ReadNext());
			
			// skip fetch
			p.ReadNext();

			ResponseParser pr = new ResponseParser(p.ReadValue(false), true);
			
			if (currentAction != 50) {
				if(fetchOption.Contains("BODY") && !response.Contains("BODY")) {
					return;
				}

				ParseMessageInfo(uID, pr);
				return;
			}

		    ParseMimePartFetch(pr);
		}
			
		/// <summary>
		/// Only acts when body decoding is on: from the BODY[part.MIME] block it takes
		/// Content-Transfer-Encoding into partEncoding and the Content-Type charset into
		/// partCharset. A later part fetch (action 22) then decodes and converts the body with
		/// them.
		/// </summary>
		private void ParseMimePartFetch(ResponseParser parser) {
			String item;
			
			while ((item = DecodeBytes(parser.ReadNext())).Length > 0) {
				String value = DecodeBytes(parser.ReadValue(false));
				
				if (decodeBodies == true && StringUtil2.Gd(item, ("BODY[" + partId + ".MIME]"))) {
					MimeHeaderBlock headerParser = new MimeHeaderBlock(value);

					for (int i = 0; i < headerParser.E(); i++) {
						String name = headerParser.Y(i);

						if (StringUtil2.Gd(name, ("Content-Transfer-Encoding"))) {
							partEncoding = headerParser.g(i);
						} else if (StringUtil2.Gd(name, ("Content-Type"))) {
							ObjectList3 parameters = OptionPair.ParseParameters(headerParser.g(i));

							for (int j = 0; j < parameters.Count; j++) {
								OptionPair parameter = (OptionPair) parameters[j];

								if (parameter.MatchesKey("charset")) {
									partCharset = parameter.GetValue();
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Handles action 51's reply: the first item whose name starts with BODY is trimmed into
		/// mimePartHeaders and parsed into headers, which are cleared first.
		/// </summary>
		private void ParseMimeHeaderResponse() {
			headers.Clear();
			
			ResponseParser pr = new ResponseParser(StringUtil2.xI(base.pendingLine));
			
			pr.ReadNext();
			// The message number is read only to move past it; its value is not kept.
			DecodeBytes(pr.ReadNext());
			pr.ReadNext();
			
			ResponseParser p = new ResponseParser(pr.ReadValue(false), true);
			String item;
			
			while ((item = DecodeBytes(p.ReadNext())).Length > 0) {
				if (item.StartsWith("BODY", StringComparison.Ordinal)) {
					String pts = DecodeBytes(p.ReadValue(false));
					mimePartHeaders = pts.Trim();
					ParseHeaders(mimePartHeaders);

					return;
				}
			}
		}
		
		/// <summary>
		/// Clears every per-message field before a new FETCH item list is parsed; recipients gets a
		/// new list, while messageSizeLong is left as it was.
		/// </summary>
		private void ClearMessage() {
			messageNumber = "";
			subject = "";
			contentType = "";
			contentEncoding = "";
			inReplyTo = "";
			messageIdHeader = "";
			messageFlags = "";
			messageFrom = "";
			sender = "";
			replyTo = "";
			messageDate = "";
			internalDate = "";
			messageText = new ByteBuilder();
			textCharset = "";
			gmailMessageId = "";
			gmailThreadId = "";
			gmailLabels = "";

			headers.Clear();			
			messageSize = 0L;
			
			recipients = new ObjectList3();
			messageParts.Clear();
		}
		
		/// <summary>
		/// Walks the item/value pairs of a FETCH list, for example (UID 42 FLAGS (\Seen)
		/// RFC822.SIZE 1200 ENVELOPE (...)); ReadValue keeps bracketed values whole for the
		/// structure parsers. During subAction 56 nothing is added to messageInfos, because the
		/// first fetch already listed these messages.
		/// </summary>
		private void ParseMessageInfo(String number, ResponseParser p) {
			ClearMessage();
			messageNumber = number;

			String an;
			while ((an = DecodeBytes(p.ReadNext())).Length > 0) {
				byte[] tb = p.ReadValue(false);
				String ay = DecodeBytes(tb);
				
				if (StringUtil2.Gd(an, "UID")) {
					messageNumber = ay;
				} else if (StringUtil2.Gd(an, "FLAGS")) {
					messageFlags = NilToEmptyString(ay);
				} else if (StringUtil2.Gd(an, "INTERNALDATE")) {
					internalDate = NilToEmptyString(ay);
				} else if (StringUtil2.Gd(an, "RFC822.SIZE")) {
					messageSize = messageSizeLong = ParseLong(ay);
				} else if (StringUtil2.Gd(an, "ENVELOPE")) {
					ParseEnvelope(tb);
				} else if (StringUtil2.Gd(an, "BODY") || StringUtil2.Gd(an, "BODYSTRUCTURE")) {
					ParseBodyStructure(tb);
				} else if (StringUtil2.Gd(an, "X-GM-THRID")) {
					gmailThreadId = NilToEmptyString(ay);
				} else if (StringUtil2.Gd(an, "X-GM-MSGID")) {
					gmailMessageId = NilToEmptyString(ay);
				} else if (StringUtil2.Gd(an, "X-GM-LABELS")) {
					gmailLabels = DecodeMailboxName(NilToEmptyString(ay));
				} else if (StringUtil2.Gd(an, "RFC822.HEADER")) {
					ParseHeaders(NilToEmptyString(ay));
				}
			}

			if (subAction != 56) {
				AddMessageInfo(messageNumber, subject, messageDate, messageFrom, messageFlags, messageSize, gmailMessageId, gmailThreadId, gmailLabels);
			}
		}
		
		/// <summary>
		/// Handles action 20's reply: a UID item sets messageNumber and any BODY... or RFC822...
		/// item is parsed as the header block.
		/// </summary>
		private void ParseHeaderResponse() {
			if (IsStatusUpdate()) {
				return;
			}
			
			headers.Clear();

			ResponseParser p = new ResponseParser(StringUtil2.xI(base.pendingLine), false);
			p.ReadNext();
			p.ReadNext();
			
			// drop fetch
			p.ReadNext();
			
			p = new ResponseParser(p.ReadValue(false), true);
			String an;
			
			// Item names are uppercased so that "body[header]" and "BODY[HEADER]" match alike.
			while ((an = DecodeBytes(p.ReadNext()).ToUpper(CultureInfo.InvariantCulture)).Length > 0) {
				byte[] tb = p.ReadValue(false);
				
				if (an.Equals("UID")) {
					messageNumber = DecodeBytes(tb);
				} else if (an.StartsWith("BODY", StringComparison.Ordinal) || an.StartsWith("RFC822", StringComparison.Ordinal)) {
					ParseHeaders(DecodeBytes(tb).Trim());
				}
			}
		}

		/// <summary>
		/// Splits a header block at CRLF and gives each line to AddHeader. A line starting with
		/// whitespace, or one with no colon, has an empty name and continues the previous header. A
		/// line starting with ":" becomes a field named by the rest of the line, with an empty
		/// value, when ignoreEmptyHeaderFields is set. With includeHeaders and a target, the raw
		/// lines are also written out.
		/// </summary>
		private void ParseHeaders(String epr) {
			if (epr == null || epr.Trim().Length == 0 || epr.Trim().Equals("NIL")) {
				return;
			}
			
			int x = 0;
			if (includeHeaders && base.HasTarget()) {
				progressTrackers[1].l = epr.Length+4;
				OnStarted(1);
			}
			
			String[] tb = StringUtil2.Gx(StringUtil2.b(epr), "\r\n");
			
			for (int i=0; i<tb.Length; i++) {
				if (includeHeaders && base.HasTarget()) {
					try {
						WriteDataAndTrailer(StringUtil2.GL(tb[i], TextEncoder.g()), EmptyBytes.hml);
					} catch (EdiException ie) {
						vQ(ie);
						sF(ie);
					}
					
					// Offsets add up each line's length plus 2 for CRLF; lines of 10 and 8
					// characters report 12 and 22, and the closing blank line reports 24.
					x += tb[i].Length+2;
					OnData(1, x, tb[i] + "\r\n");
				}
				
				String bc = "";
				String bd = tb[i];
				
				if (!char.IsWhiteSpace(tb[i][0])) {
					int bg = tb[i].IndexOf(":", StringComparison.Ordinal);
					
					if (bg > 0) {
						bc = bd.Substring(0, bg);
						bd = bd.Substring(bg + 1);
					} else if (bg == 0 && ignoreEmptyHeaderFields == true) {
						bc = bd.Substring(bg + 1).Trim();
						bd = "";
					}
				}
				
				String be = DecodeHeaderValue(bd);
				// The last argument records whether decoding left the trimmed raw value unchanged.
				AddHeader(bc, be, be.Equals(bd.Trim()));
			}
			
			if (includeHeaders && base.HasTarget()) {
				try {
					WriteDataAndTrailer(EmptyBytes.hmj, EmptyBytes.hml);
				} catch (EdiException ie) {
					vQ(ie);
					sF(ie);
				}
				
				x += 2;
				OnData(1, x, "\r\n");
				
				OnFinished(1);
			}
		}
		
		/// <summary>
		/// Mode 1 is the base64 path and goes straight to StringUtil2.C; any other mode, such as
		/// the quoted-printable mode 2, runs through codec, and a codec failure yields no bytes.
		/// </summary>
		private byte[] DecodeContent(int mode, String text) {
			if (mode == 1) {
				return StringUtil2.C(text);
			}
			
			codec.V(false);
			codec.w(TextEncoder.S(text));

			codec.Lf(mode);

			try {
				codec.LD(1);
			} catch (EdiException) {
				return EmptyBytes.hmj;
			}

			return codec.w();
		}

		/// <summary>
		/// Writes one body line, decoded when decodeBodies is on. A full-message fetch (21) uses
		/// contentEncoding only when autoDecodeText is set; other fetches use partEncoding. Output
		/// goes to the target when one is set, otherwise it is added to messageText, and OnData
		/// reports the line.
		/// </summary>
		private void WriteTextLine(String text, int offset) {
			byte[] tb = null;
			bool bc = true;
			
			try {
				String transfer = "";
				
				if (decodeBodies == true) {
					if (currentAction == 21) {
						if (autoDecodeText) {
							transfer = contentEncoding;
						}
					} else {
						transfer = partEncoding;
					}
				}
				
				if (transfer != null && transfer.Length > 0) {
					if (StringUtil2.Gd(transfer, "quoted-printable")) {
						tb = DecodeContent(2, text);

						// A quoted-printable line ending in "=" is a soft break, so no CRLF is
						// added and it joins the next line.
						bc = !text.EndsWith("=", StringComparison.Ordinal);
					} else if (StringUtil2.Gd(transfer, "base64")) {
						tb = DecodeContent(1, text);
						// Decoded base64 lines are joined without CRLF because line breaks in
						// base64 carry no data.
						bc = false;
					} else if (!StringUtil2.Gd(transfer, "7bit") && !StringUtil2.Gd(transfer, "8bit") && !StringUtil2.Gd(transfer, "binary")) {
						// 7bit, 8bit and binary pass through unchanged; any other name is reported
						// as status 317 and the text is written raw.
						OnStatusMessage(317, "Unknown content encoding \"" + transfer + "\".");
					}
				}
			} catch (EdiException ie) {
				sF(ie);
				vQ(ie);
				
				return;
			}
			
			if (tb == null) {
				tb = TextEncoder.S(text);
			}
			
			if (bc) {
				byte[] par = new byte[tb.Length+2];
				System.Array.Copy(tb, 0, par, 0, tb.Length);
				System.Array.Copy(EmptyBytes.hml, 0, par, tb.Length, 2);
				tb = par;

				text += "\r\n";
			}

			if (base.HasTarget()) {
				try {
					WriteDataAndTrailer(tb, EmptyBytes.hmj);
				} catch (EdiException ie) {
					vQ(ie);
					sF(ie);
				}
			} else {
				messageText.q(tb);
			}

			OnData(1, offset, text);
		}
		
		/// <summary>
		/// Reads the body of a text or part fetch in one of two forms. After a literal marker {n},
		/// lines are read until n bytes are used, counting 2 for each CRLF and cutting the last
		/// line to what remains; for {12} the lines "hello" and "world" use 7 and then 5. For an
		/// inline quoted body, brackets are balanced outside quotes and the last quoted string
		/// becomes the text.
		/// </summary>
		private void ParseTextResponse() {
			if (IsStatusUpdate()) {
				return;
			}

			int wc = -1;
			int ab = 0;

			if (base.pendingLine.EndsWith("}", StringComparison.Ordinal)) {
				wc = int.Parse(StringUtil2.o(base.pendingLine, base.pendingLine.LastIndexOf("{", StringComparison.Ordinal)+1, base.pendingLine.Length-1));
			} else {
				int iOpen = 0;
				bool iSkip = false;
				
				for (int i = 0; i < base.pendingLine.Length; i++) {
					char ie = base.pendingLine[i];

					if (ie == '"') {
						iSkip = !iSkip;
					} else if (iSkip && ie == '\\') {
						i++;				
					} else if (ie == '(') {
						iOpen++;
					} else if (ie == ')') {
						iOpen--;
					}
				}

				ResponseParser p = new ResponseParser(StringUtil2.xI(base.pendingLine));
				String key = DecodeBytes(p.ReadLastQuoted());
				
				// A balanced line whose last quoted string is empty or not preceded by a quote
				// holds no body and is skipped; an unbalanced line falls through with the whole
				// line written as text.
				if (iOpen == 0) {
					if (StringUtil2.TQ(key)) {
						return;
					}

					int tagEnd = base.pendingLine.LastIndexOf(key, StringComparison.Ordinal);

					if (tagEnd > 0 && base.pendingLine[tagEnd - 1] == '"') {
						base.pendingLine = key;
					} else {
						return;
					}
				}
			}
			
			messageText = new ByteBuilder();
			
			if (base.HasTarget() && !includeHeaders) {
				try {
					// The target is opened at offset 0 only when headers are not being streamed,
					// since with includeHeaders ParseHeaders has already written to it.
					if (targetPath.Length != 0) {
						OpenTargetFile(0L);
					}
				} catch (EdiException ie) {
					vQ(ie);
					sF(ie);
				}
			}
			
			progressTrackers[1].l = wc;
			OnStarted(1);
			
			// When a full-message fetch also returns headers, the part before the first blank line
			// goes to headers and only the rest is written as body.
			bool bc = fetchTextAndHeaders && !includeHeaders && currentAction == 21;
			
			if (wc < 0) {
				if (bc && base.pendingLine.Contains("\r\n\r\n")) {
					int pos = base.pendingLine.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					ParseHeaders(base.pendingLine.Substring(0, pos));
					base.pendingLine = base.pendingLine.Substring(pos + 4);
				}
				
				WriteTextLine(base.pendingLine, ab);
			} else {
				StringBuilder sb = null;
				
				if (bc) {
					sb = new StringBuilder();
				}
				
				while (ab < wc) {
					WaitForResponse();
					
					if (ab+base.pendingLine.Length > wc) {
						base.pendingLine = base.pendingLine.Substring(0, wc-ab);
					}
					
					ab += base.pendingLine.Length+2;
					
					if (bc) {
						sb.Append(base.pendingLine + "\r\n");

						int rn = sb.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);

						if (rn < 0) {
							continue;
						}
						
						base.pendingLine = sb.ToString();
						ParseHeaders(base.pendingLine.Substring(0, rn));
						base.pendingLine = base.pendingLine.Substring(rn + 4);
						bc = false;
						
						if (base.pendingLine.Length <= 0) {
							continue;
						}
					}

					WriteTextLine(base.pendingLine, ab);
				}
			}

			OnFinished(1);
			
			// The charset for GetSourceLength comes from BODYSTRUCTURE for full messages, from the
			// MIME part headers for decoded part fetches, and otherwise stays empty.
			if (currentAction == 21 && messageCharset.Length > 0) {
				textCharset = messageCharset;
			} else if (decodeBodies == true && partCharset.Length > 0) {
				textCharset = partCharset;
			} else {
				textCharset = "";
			}
		}
		
		/// <summary>
		/// Reads "* ACL mailbox user rights user rights ..." and reports each user/rights pair for
		/// the decoded mailbox name through OnMailbox.
		/// </summary>
		private void ParseAclResponse() {
			if (IsStatusUpdate()) {
				return;
			}

			ResponseParser p = new ResponseParser(StringUtil2.xI(base.pendingLine));
			p.ReadNext();
			p.ReadNext();
			
			String flags = DecodeMailboxName(DecodeBytes(p.ReadNext()));
			
			String bucket = "";
			String istatus = "";

			while (p.HasMore()) {
				bucket = DecodeBytes(p.ReadNext());
				istatus = DecodeBytes(p.ReadNext());				
				OnMailbox(flags, bucket, istatus);
			}
		}
		
		/// <summary>
		/// Sends one authentication exchange line with no tag. When checkResponse is set, the reply
		/// must start with the current tag followed by " OK ", otherwise error 311 is raised.
		/// </summary>
		private void SendAuthLine(String line, bool checkResponse) {
			OnStatus(0, line);
			
			SendCommandLine(line, "\r\n");
			
			OnStatus(1, base.pendingLine);
			
			if (checkResponse) {
				if (!base.pendingLine.StartsWith(commandTag + " OK ", StringComparison.Ordinal)) {
					throw new EdiException(311, "IMAP protocol error. " + base.pendingLine + ".");
				}
			}
		}
		
		/// <summary>
		/// Builds "tag NAME first second {n}", where a null argument is left out and an empty one
		/// is sent as "". With a literal, it waits for the continuation, then sends the literal and
		/// CRLF. It then reads lines until the tagged completion: untagged lines go to a parser by
		/// subAction, then by currentAction, and a tagged reply that is not OK raises error 311.
		/// </summary>
		private void SendCommand(String name, String firstArgument, String secondArgument, String literal, bool waitForReply) {
			TextBuffer2 commandText = new TextBuffer2();
			TextBuffer2 maskedText = new TextBuffer2();
			
			// The tag is incremented before use, so SendAuthLine, which compares against
			// commandTag, checks the same tag that went out.
			String tag = StringUtil2.xs(++commandTag);
			commandText.Py(tag).Py(' ');
			
			commandText.Py(name);

			if (firstArgument != null) {
				commandText.Py(" ").Py((firstArgument.Length > 0 ? firstArgument : "\"\""));
			}

			if (secondArgument != null) {
				commandText.Py(" ");

				// When cc() holds, the status event shows the LOGIN command with its second
				// argument replaced by asterisks, at least two.
				if (name.Equals("LOGIN") && cc()) {
					maskedText.Py(commandText.S());

					int al = (secondArgument.Length > 0 ? secondArgument.Length : (2));
					
					for (int iPos = 0; iPos < al; iPos++) {
						maskedText.Py('*');
					}
				}
				
				commandText.Py((secondArgument.Length > 0 ? secondArgument : "\"\""));
			}
			
			if (literal != null) {
				// The literal length counts encoded bytes, not characters, because the server
				// reads exactly that many bytes.
				int iLen = TextEncoder.S(literal).Length;
				commandText.Py(" {").Py((object) iLen).Py("}");
			}
			
			String cmd = commandText.S();

			if (name.Equals("LOGIN") && cc()) {
				OnStatus(0, maskedText.S());
			} else {
				OnStatus(0, cmd);
			}
				
			base.SendText(cmd + "\r\n");
	
			if (waitForReply) {
				WaitForResponse();
			}
	
			if (literal != null) {
				OnStatus(1, base.pendingLine);
				OnStatus(0, literal);
				base.SendText(literal);
				SendAndWait(EmptyBytes.hml);
			}
			
			while (waitForReply) {
				OnStatus(1, base.pendingLine);
				
				if (base.pendingLine.StartsWith("*", StringComparison.Ordinal)) {
					if (subAction == 30) {
						if (currentAction == 9) {
							searchResponse = base.pendingLine;
						} else {
							// A sort result such as "* SORT 3 1 2" becomes the message set
							// "3,1,2"; any other untagged line in this pass sets the message set
							// to "".
							SetMessageSet((base.pendingLine.StartsWith("* SORT ", StringComparison.Ordinal) ? StringUtil2.GO(base.pendingLine, 7).Replace(' ', ',') : ""));
						}
					} else if (subAction == 56) {
						HandleFetchResponse();
					} else {
						switch (currentAction) {
							case 1:
							case 4:
							case 5:
							case 52:
								ParseSelectResponse();

								break;
							case 9:
								if (subAction == 29) {
									HandleFetchResponse();
								} else {
									// During a search, unsolicited FETCH and counter lines must
									// not overwrite searchResponse.
									if (IsStatusUpdate("FETCH")) {
										break;
									}

									searchResponse = base.pendingLine;
								}

								break;
							case 15:
							case 16:
								ParseListResponse();

								break;
							case 19:
							case 50:
								HandleFetchResponse();

								break;
							case 20:
								ParseHeaderResponse();

								break;
							case 21:
							case 22:
								ParseTextResponse();

								break;
							case 31:
								ParseAclResponse();

								break;
							case 51:
								ParseMimeHeaderResponse();

								break;
							case 54:
								capabilities = base.pendingLine;

								break;
						}
					}
				} else if (base.pendingLine.StartsWith("+", StringComparison.Ordinal)) {
					// During login a "+" challenge ends the loop so RunAction can answer it from
					// pendingLine; in other actions it is skipped.
					if (currentAction == 2) {
						break;
					}
				} else if (base.pendingLine.StartsWith(tag, StringComparison.Ordinal)) {
					if (!base.pendingLine.StartsWith(tag + " OK ", StringComparison.Ordinal)) {
						throw new EdiException(311, "IMAP protocol error. " + base.pendingLine + ".");
					}
					
					break;
				}
	
				WaitForResponse();
			}

		}
		
		private void Execute(String name) {
			Execute(name, null, null, null);
		}
		
		private void Execute(String name, String argument) {
			Execute(name, argument, null, null);
		}
		
		private void Execute(String name, String firstArgument, String secondArgument) {
			Execute(name, firstArgument, secondArgument, null);
		}
		
		/// <summary>
		/// All Execute overloads wait for the tagged completion.
		/// </summary>
		private void Execute(String name, String firstArgument, String secondArgument, String literal) {
			SendCommand(name, firstArgument, secondArgument, literal, true);
		}
		
		/// <summary>
		/// Ends IDLE by sending DONE and moving to state 55, in which OnDataReceived waits for the
		/// tagged completion and sets currentAction back to 0. With wait set, uA() is called until
		/// that happens, and then, if idleDisconnect is set, the connection is closed with errors
		/// ignored.
		/// </summary>
		private void EndIdle(bool wait) {
			eF(false);
			
			currentAction = 55;
			
			base.SendText("DONE\r\n");
			OnStatus(0, "DONE");
			eF(true);
			
			while (currentAction != 0 && wait) {
				uA();
			}
			
			if (idleDisconnect && wait) {
				try {
					((ChannelBase) this).U(false, false);
				} catch (EdiException) {
				}
			}
		}
		
		internal void RequireSelectedFolder() {
			if (!mailboxSelected) {
				throw new EdiException(314, "Please select a mailbox first.");
			}
		}
		
		/// <summary>
		/// Runs the sort first because a sort can replace messageSet; an empty result is rejected
		/// with error 315.
		/// </summary>
		private void RequireMessageSet() {
			ApplySort();
			
			if (messageSet.Length == 0) {
				throw new EdiException(315, "MessageSet cannot be empty for this Action.");
			}
		}
		
		/// <summary>
		/// Wraps a value that does not start with "(", so "\Seen" becomes "(\Seen)" and "" becomes
		/// "()".
		/// </summary>
		private String Parenthesize(String value) {
			if (value.StartsWith("(", StringComparison.Ordinal)) {
				return value;
			}
			
			return "(" + value + ")";
		}
		
		/// <summary>
		/// Adds UID to the fetch items when alwaysReturnUids is set and UID is missing, so the
		/// default list ends with "BODYSTRUCTURE UID)". Only action 19 uses this; the fetch after a
		/// search sends fetchOption as it is.
		/// </summary>
		private String GetFetchItems() {
			if (alwaysReturnUids == false) {
				return fetchOption;
			}
			
			if (fetchOption.IndexOf("UID", StringComparison.Ordinal) != -1) {
				return fetchOption;
			}
			
			String l = fetchOption;
			
			if (l.EndsWith(")", StringComparison.Ordinal)) {
				l = l.Substring(0, l.Length-1);
			}

			l += " UID)";
		
			return l;
		}
		
		public void StartAction(int action) {
			RunAction(action);
		}
		
		internal override void SetConnectionModeState() {
			clz = 3;
		}
		
		private void RunAction(int action) {
			RunAction(action, "");
		}
		
		/// <summary>
		/// Runs one action in three steps. Under syncRoot it checks the busy state and claims
		/// currentAction. It then sends the commands. Finally it always releases the state and
		/// closes the streams of text fetches. Action 0 only calls uI().
		/// </summary>
		private void RunAction(int action, String part) {
			if (action == 0) {
				uI();
				return;
			}
			
			Object gj = syncRoot;
			bool _lockWasTaken = false;
			
			try {
				Monitor.Enter(gj, ref _lockWasTaken);
				
				// While IDLE (52) is active, a new request sends DONE and returns without running
				// the requested action.
				if ((currentAction != 0 && action != 0) && currentAction != 52) {
					throw new EdiException(312, "Busy performing current action.");
				} else if (currentAction == 52) {
					base.SendText("DONE\r\n");
					OnStatus(0, "DONE");
					return;
				}
	
				EnsureIdle();

				// When Wd() is false, any action other than connect (2) or disconnect (3) first
				// runs action 2; this works under the held lock because Monitor locks can be
				// re-entered by the same thread.
				if (!Wd() && action != 2 && action != 3) {
					RunAction(2);
				}
				
				currentAction = action;
				subAction = 0;
			} finally {
				if (_lockWasTaken) { Monitor.Exit(gj); }
			}
			
			try {
				switch (action) {
					case 1:
						Execute("NOOP");

						break;
					case 52:
						// The values from uj() and J are saved and put back in the finally block,
						// so they are restored even when IDLE fails.
						int iTo = uj();
						rc(0);
						Thread el = ((ConnectionBase) this).J;
						
						us();
						
						try {
							Execute("IDLE");
						} finally {
							rc(iTo);
							l(el);
						}
						
						break;
					// When Wd() is false, the cached capabilities and the selected state are
					// cleared before connecting. The server greeting is read exactly once: inside
					// start mode 2, or after the switch for the other modes. The login step below
					// runs in every case.
					case 2:
						if (!Wd()) {
							OnStatus(2, "Connecting to IMAP server.");
							
							capabilities = "";
							mailboxSelected = false;
							FinishTransfer();
							
							bool greetingRead = false;
							int startMode = LP();
							
							if (startMode == 0 && VX() == 143) {
								startMode = 2;
							}
							
							switch (startMode) {
							case 0:
								Kf();
	
								break;
							case 2:
								WaitForResponse();
								greetingRead = true;
								OnStatus(1, base.pendingLine);
								Execute("");
								Kf();
								
								break;
							case 1:
								Kf();	
								
								break;
							case 3:
								break;
							}
	
							if (!greetingRead) {
								WaitForResponse();
								OnStatus(1, base.pendingLine);
							}
						}		
						
						// Chooses the login mechanism from expectedLength. Plain LOGIN quotes user
						// and password. SASL mechanisms answer the challenge that the "+" reply
						// left in pendingLine, and a value not handled here sends no login
						// command.
						switch (base.expectedLength) {
							case 0:
								Execute("LOGIN", ResponseParser.QuoteString(userName, true), ResponseParser.QuoteString(password, false));
								break;
							case 1:
								Execute("AUTHENTICATE CRAM-MD5");
								
								// The challenge is the text after the first space of the "+ ..."
								// line.
								String challenge = StringUtil2.GO(base.pendingLine, base.pendingLine.IndexOf(" ", StringComparison.Ordinal)+1);
								String cramResponse = StringUtil2.xR(ComputeCramMd5Response(StringUtil2.xu(challenge), userName, password));
								SendAuthLine(cramResponse, true);
								
								break;
							case 2:
								Execute("AUTHENTICATE NTLM");
								
								SendAuthLine(b("NTLM", userName, password, cm(), ""), false);
								SendAuthLine(b("NTLM", userName, password, cm(), StringUtil2.GO(base.pendingLine, base.pendingLine.IndexOf(" ", StringComparison.Ordinal))), true);
								
								break;
							case 3:
							case 4:
								Execute("AUTHENTICATE PLAIN");
								
								PlainAuth plain = new PlainAuth();
								plain.f(1);
								
								SendAuthLine(plain.ComputeResponse(userName, password, authorizationIdentity), true);

								break;
							case 7:
								XOAuth2Auth xoauth = new XOAuth2Auth();
								xoauth.f(1);

								Execute("AUTHENTICATE XOAUTH2", xoauth.ComputeResponse(userName, password, authorizationIdentity));

								// A "+ " reply to XOAUTH2 means the credentials were refused. Its
								// payload is decoded into the error text, an empty line is sent to
								// finish the exchange, and error 311 is raised.
								if (base.pendingLine.StartsWith("+ ", StringComparison.Ordinal)) {
									String errorText = base.pendingLine.Substring(2);
									errorText = errorText.Trim();
									errorText = StringUtil2.xR(StringUtil2.C(errorText));

									SendAuthLine("\r\n", false);

									throw new EdiException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorText + ".");
								}
								break;
							case 5:
								DigestAuthenticator digest = new DigestAuthenticator();
								digest.f(1);
								digest.SetDigestUri("imap/" + GetServerName());
								
								Execute("AUTHENTICATE DIGEST-MD5");
								
								digest.ParseChallenge(StringUtil2.GO(base.pendingLine, base.pendingLine.IndexOf(" ", StringComparison.Ordinal) + 1));
								
								String digestResponse = digest.ComputeResponse(userName, password, authorizationIdentity);
								SendAuthLine(digestResponse.Replace("\r\n", ""), false);
								
								// The empty line answers the server's final challenge, and its
								// reply must be the tagged OK.
								SendAuthLine("", true);
 
								break;
							case 6:
								Execute("AUTHENTICATE GSSAPI");
								
								// Without a principal from cs(), "IMAP4/" plus the server name is
								// used.
								String principal = cs();

								if (principal == null || principal.Length == 0) {
									principal = "IMAP4/" + cm();
								}
								
								SendAuthLine(b("Kerberos", userName, password, principal, ""), false);
								
								SendAuthLine(V(StringUtil2.GO(base.pendingLine, base.pendingLine.IndexOf(" ", StringComparison.Ordinal) + 1), userName), true);

								break;
						}

						break;
					case 3:
						if (Wd()) {
							Execute("LOGOUT");
							
							OnStatus(2, "Forcing disconnection from IMAP server.");
							vB(false);
						}
						
						break;
					// The counters and uidValidity are cleared first so that values from the
					// previous mailbox cannot remain. mailboxSelected becomes true only after the
					// command succeeds, since a failure throws before that assignment.
					case 4:
						mailboxFlags = "";
						recentCount = messageCount = 0;
						uidValidity = "";
						
						Execute("SELECT", EncodeMailboxName(mailbox));
						mailboxSelected = true;
						
						break;
					// EXAMINE resets the counters but not uidValidity.
					case 5:
						mailboxFlags = "";
						recentCount = messageCount = 0;
						
						Execute("EXAMINE", EncodeMailboxName(mailbox));
						mailboxSelected = true;
						
						break;
					case 6:
						Execute("CREATE", EncodeMailboxName(mailbox));
					
						break;
					case 7:
						Execute("DELETE", EncodeMailboxName(mailbox));

						break;
					case 8:
						Execute("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(renameTarget));

						break;
					// Searches the selected mailbox. With sortCriteria it sends SORT with the
					// charset from LX(), defaulting to UTF-8, and ALL when there are no criteria;
					// otherwise it sends SEARCH with any Gmail criteria added. UID is prefixed
					// when useUids or alwaysReturnUids is set.
					case 9:
						RequireSelectedFolder();
						searchResponse = "";
						messageInfos.Clear();
						
						String iCmd = "";
						String iArg = searchCriteria;
						
						if (sortCriteria.Length > 0) {
							String iSource = LX();
							
							if (iSource.Length == 0) {
								iSource = "UTF-8";
							}

							iCmd = "SORT (" + sortCriteria + ") " + iSource;
							
							if (iArg.Length == 0) {
								iArg = "ALL";
							}
						} else {
							iCmd = "SEARCH";
							iArg = AppendGmailCriteria(iArg);
						}
						
						if (useUids || alwaysReturnUids) {
							iCmd = "UID " + iCmd;
						}
						
						Execute(iCmd, iArg);
						
						// Without a fetch after the search, the per-message fields are cleared and
						// each returned number is listed with empty details. The parser skips "*"
						// and the SEARCH or SORT keyword first.
						if (skipFetchAfterSearch == true) {
							subject = contentType = contentEncoding = messageNumber = inReplyTo = messageIdHeader = messageFlags = messageFrom = sender = replyTo = messageDate = internalDate = gmailMessageId = gmailThreadId = gmailLabels = "";
							SetContent("");
							messageSize = 0L;
							headers.Clear();
							recipients.Clear();
							
							ResponseParser resultParser = new ResponseParser(StringUtil2.xI(searchResponse));									

							resultParser.ReadNext();
							resultParser.ReadNext();
							while ((iCmd = DecodeBytes(resultParser.ReadNext())).Length > 0) {
								messageNumber = iCmd;
								AddMessageInfo(messageNumber, "", "", "", "", 0L, "", "", "");
							}
							
							messageNumber = "";
							return;
						}
						
						ResponseParser searchParser = new ResponseParser(StringUtil2.xI(searchResponse));
						
						searchParser.ReadNext();
						searchParser.ReadNext();
						
						// Each hit gets its own FETCH, and subAction 29 routes the untagged
						// replies to the fetch parser.
						subAction = 29;
						
						while ((iCmd = DecodeBytes(searchParser.ReadNext())).Length > 0) {
							Execute((useUids || alwaysReturnUids ? "UID FETCH" : "FETCH"), iCmd, fetchOption);
						}

						break;
					// Appends a message built from the folded headers, a blank line and the body,
					// sent as a literal. Flags and the date share one argument, for example
					// "(\Seen) "date"", and quotes are added only where the date lacks them.
					case 10:
						RequireSelectedFolder();
						
						String appendData = (headers.Count > 0 ? BuildHeaders(true) + "\r\n" : "") + GetSourceLength();
						String iFlags = null;

						if (messageFlags != null && messageFlags.Length > 0) {
							iFlags = Parenthesize(messageFlags);
						}
						
						if (appendDateTime != null && appendDateTime.Length > 0) {
							if (iFlags != null && iFlags.Length > 0) {
								iFlags += " ";
							} else {
								iFlags = "";
							}
							
							if (!appendDateTime.StartsWith("\"", StringComparison.Ordinal)) {
								iFlags += "\"";
							}
							
							iFlags += appendDateTime;
							
							if (!appendDateTime.EndsWith("\"", StringComparison.Ordinal)) {
								iFlags += "\"";
							}
						}
	
						Execute("APPEND", EncodeMailboxName(mailbox), iFlags, appendData);
						
						break;
					case 11:
						RequireSelectedFolder();
						RequireMessageSet();
						
						Execute((useUids ? "UID COPY" : "COPY"), messageSet, EncodeMailboxName(mailbox));
						
						break;
					// With a Gmail profile and sequence numbers, MOVE is used; otherwise the move
					// is a COPY followed by marking the originals \Deleted, which an EXPUNGE
					// (action 13) removes later.
					case 26:
						RequireSelectedFolder();
						RequireMessageSet();
						if (profile.Contains("gmail") && useUids == false) {
							Execute("MOVE", messageSet, EncodeMailboxName(mailbox));
						} else {
							Execute((useUids ? "UID COPY" : "COPY"), messageSet, EncodeMailboxName(mailbox));
							Execute((useUids ? "UID STORE" : "STORE"), messageSet, "+FLAGS (\\Deleted)");
						}
						break;
					case 27:
						RequireSelectedFolder();
						RequireMessageSet();
						
						Execute((useUids ? "UID STORE" : "STORE"), messageSet, "+FLAGS (\\Deleted)");
						break;
					case 12:
						RequireSelectedFolder();
						
						Execute("CHECK");
						
						break;
					case 13:
						RequireSelectedFolder();
						Execute("EXPUNGE");
						
						break;
					case 14:
						RequireSelectedFolder();
						Execute("CLOSE");
							
						break;
					case 15:
						mailboxes.Clear();
						Execute("LIST \"\"", EncodeMailboxName(mailbox));
						
						break;
					case 16:
						Execute("LSUB \"\"", EncodeMailboxName(mailbox));
						
						break;
					case 17:
						Execute("SUBSCRIBE", EncodeMailboxName(mailbox));
						
						break;
					case 18:
						Execute("UNSUBSCRIBE", EncodeMailboxName(mailbox));
						
						break;
					// Fetches message info for the set. When BODYSTRUCTURE was asked for but the
					// last message parsed produced no parts (a single-part message), the set is
					// fetched again with RFC822.HEADER first under subAction 56. That second fetch
					// lists the single part with its attachment file name, for example
					// "(RFC822.HEADER FLAGS ... BODYSTRUCTURE)".
					case 19:
						messageInfos.Clear();								
						ClearMessage();	
						
						RequireSelectedFolder();							
						RequireMessageSet();
						
						iCmd = GetFetchItems();
						
						Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);
						if (messageParts.Count == 0 && iCmd.Contains(" BODYSTRUCTURE")) {
							subAction = 56;							
							if (iCmd.StartsWith("(", StringComparison.Ordinal)) {
								iCmd = iCmd.Substring(1);
							}
							iCmd = "(RFC822.HEADER " + iCmd;
							Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);							
						}
						break;
					case 20:
						RequireSelectedFolder();
						RequireMessageSet();
						
						// BODY.PEEK[HEADER] leaves the \Seen flag unchanged; RFC822.HEADER is used
						// when peek is off.
						iCmd = peek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						
						if (alwaysReturnUids == true) {
							iCmd = "(" + iCmd + " UID)";
						}
						
						Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);
						
						break;
					case 21:
						RequireSelectedFolder();
						RequireMessageSet();
						
						// The byte range is sent as a 0-based start and a count: start 101 and end
						// 200 give "<100.100>", start 0 and end 50 give "<0.51>", and start 101
						// with no end gives "<100.0>". A ranged fetch always uses BODY.PEEK.
						if (rangeStart > 0L || rangeEnd > 0L) {
							iCmd = "BODY.PEEK[]<" + (rangeStart == 0L ? 0 : rangeStart-1) + "." + (rangeEnd > 0L ? (rangeEnd-rangeStart+1) : 0) + ">";
						} else if (fetchTextAndHeaders) {
							iCmd = peek ? "BODY.PEEK[]" : "RFC822";						
						} else {
							iCmd = peek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
						}
						
						if (alwaysReturnUids == true) {
							iCmd = "(" + iCmd + " UID)";
						}
						
						Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);

						break;
					case 50:
						RequireSelectedFolder();
						
						// Both part actions need a part id and a range whose end is not before its
						// start; the message set is sent as stored, without the sort pass.
						if (partId.Length == 0 || rangeEnd < rangeStart) {
							throw new EdiException(315, "A valid PartId is required for this Action.");
						}

						iCmd = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + ".MIME]";
						Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);
						
						break;
					case 22:
						RequireSelectedFolder();
						
						if (partId.Length == 0 || rangeEnd < rangeStart) {
							throw new EdiException(315, "A valid PartId is required for this Action.");
						}

						// The same range arithmetic as action 21 follows the part section, for
						// example "BODY[1.2]<0.51>".
						iCmd = "BODY" + (peek ? ".PEEK" : "") + "[" + partId + "]";
						
						if (rangeStart > 0L || rangeEnd > 0L) {
							iCmd = iCmd +"<"+ (rangeStart == 0L ? 0 : (rangeStart-1)) +"."+ (rangeEnd > 0L ? (rangeEnd-rangeStart+1) : 0) +">";
						}

						Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);
						
						break;
					case 23:
						RequireSelectedFolder();
						RequireMessageSet();
						
						Execute((useUids ? "UID STORE" : "STORE"), messageSet, BuildStoreArgument(23));
						
						break;
					case 24:
						RequireSelectedFolder();
						RequireMessageSet();
						
						Execute((useUids ? "UID STORE" : "STORE"), messageSet, BuildStoreArgument(24));
						
						break;
					case 25:
						RequireSelectedFolder();
						RequireMessageSet();
		
						Execute((useUids ? "UID STORE" : "STORE"), messageSet, BuildStoreArgument(25));
						
						break;
					case 31:
						Execute("GETACL", EncodeMailboxName(mailbox));
						
						break;
					case 32:
						Execute("DELETEACL", EncodeMailboxName(mailbox), aclUser);
						
						break;
					case 33:
						Execute("SETACL", EncodeMailboxName(mailbox), aclUser +" "+ aclRights);
						
						break;
					case 51:
						RequireSelectedFolder();
						RequireMessageSet();
						
						mimePartHeaders = "";
						// Uses the part id passed in from FetchMimePartHeaders rather than partId.
						iCmd = "BODY" + (peek ? ".PEEK" : "") + "[" + part + ".MIME]";
						Execute((useUids ? "UID FETCH" : "FETCH"), messageSet, iCmd);
						
						break;
					case 28:
						// The raw text is sent as the command name, so it gets a tag and has its
						// untagged lines read like any other command.
						Execute(command);
						
						break;
					case 54:
						Execute("CAPABILITY");
						
						break;
				}
			} finally {
				// Runs on every exit, including failures, so that currentAction and subAction
				// return to 0 and later actions are not refused as busy.
				gj = syncRoot;
				_lockWasTaken = false;
				
				try {
					Monitor.Enter(gj, ref _lockWasTaken);
								
					currentAction = 0;
					us();
					subAction = 0;
	
					if (O != null) {
						if (O.n() == 201) {
							try {
								((ChannelBase) this).U(false, false);
							} catch (EdiException) {
							}
						}
				
						J();
					}
	
					// Text and part fetches may have opened a target file in ParseTextResponse, so
					// its streams are closed here.
					if (action == 21 || action == 22) {
						base.CloseStreams();
					}
				} finally {
					if (_lockWasTaken) { Monitor.Exit(gj); }
				}
			}
		}
	
		/// <summary>
		/// Builds the STORE argument: 23 replaces, 24 adds "+" and 25 removes "-". With
		/// storeItemName set, that item and its value are stored instead of FLAGS, for example
		/// "+X-GM-LABELS (work)".
		/// </summary>
		private String BuildStoreArgument(int mode) {
			String iCmd = "";
			
			if (mode == 24) {
				iCmd += "+";
			} else if (mode == 25) {
				iCmd += "-";
			}
			
			if (storeItemName.Length == 0) {
				iCmd += "FLAGS " + Parenthesize(messageFlags);
			} else {
				iCmd += storeItemName + " " + Parenthesize(storeItemValue);
			}

			return iCmd;
		}
		
		/// <summary>
		/// Quotes the name first and then converts it with codec when utf7MailboxNames is on; an
		/// IOException is rethrown as EdiException.
		/// </summary>
		private String EncodeMailboxName(String name) {
			name = ResponseParser.QuoteString(name, true);
			
			if (utf7MailboxNames) {
				try {
					name = codec.KV(name);
				} catch (IOException ie) {
					throw new EdiException(ie);
				}
			}
			
			return name;
		}
		
		/// <summary>
		/// Reverse of EncodeMailboxName for names coming from the server; when conversion is off
		/// the name is returned as received.
		/// </summary>
		private String DecodeMailboxName(String name) {
			if (utf7MailboxNames) {
				try {
					name = codec.Kf(name);
				} catch (IOException ie) {
					throw new EdiException(ie);
				}
			}
			
			return name;
		}
		
		/// <summary>
		/// Runs only when sort criteria exist: SORT over messageSet, else over the search criteria,
		/// else over ALL, for example "SORT (DATE) UTF-8 ALL". Under subAction 30 the result
		/// replaces messageSet, and subAction is set back to 0 afterwards.
		/// </summary>
		private void ApplySort() {
			if (sortCriteria.Length > 0) {
				RequireSelectedFolder();

				searchResponse = "";
				
				String source = (GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
				String iEncoding = (LX().Length > 0 ? LX() : "UTF-8");
				String iQuery = (GetMessageSet().Length > 0 ? messageSet : (searchCriteria.Length > 0 ? searchCriteria : "ALL"));
				
				subAction = 30;
				Execute((useUids ? "UID SORT" : "SORT"), source +" "+ iEncoding +" "+ iQuery);
				subAction = 0;
			}
		}
		
		/// <summary>
		/// Joins the headers as "Name: value" lines ending in CRLF; with fold set each line goes
		/// through TextEncoder.p with width 72.
		/// </summary>
		internal String BuildHeaders(bool fold) {
			String toReturn = "";
			
			for (int i=0; i<headers.Count; i++) {
				CommandLine2 p = (CommandLine2) headers[i];
				
				if (fold) {
					toReturn += TextEncoder.p(p.GetCommand() + ": ", p.GetText(), 72) +"\r\n";
				} else {
					toReturn += p.GetCommand() + ": " + p.GetText() +"\r\n";
				}
			}
			
			return toReturn;
		}
		
		/// <summary>
		/// NIL and empty values become ""; otherwise the value is decoded through TextEncoder.Y and
		/// HeaderParser2.S only when autoDecodeHeaders is set.
		/// </summary>
		private String DecodeHeaderValue(String value) {
			value = NilToEmptyString(value);
			
			if (value.Length > 0) {
				if (autoDecodeHeaders) {
					return HeaderParser2.S(TextEncoder.Y(value));
				} else {
					return value;
				}
			}
			
			return "";
		}
		
		/// <summary>
		/// Handles lines that arrive outside a command. In IDLE state 53 each complete line goes to
		/// OnResponse, and a listener that sets the cancel flag ends IDLE. In state 55 the line
		/// carrying idleTag completes the exchange, a non-OK reply is reported as error 311 and the
		/// state returns to 0; other lines still reach the listener.
		/// </summary>
		public override void OnDataReceived(byte[] bytes, bool isFinal) {
			base.OnDataReceived(bytes, isFinal);
			
			if (currentAction == 53) {
				if (base.pendingLine != null) {
					bool[] tb = new bool[1];

					try {
						OnResponse(base.pendingLine, tb);
					} finally {
						// The line is cleared after use, even if the listener throws, so it is not
						// delivered a second time.
						base.pendingLine = null;

						if (tb[0]) {
							EndIdle(false);
						} else {
							eF(true);
						}
					}
				}
			} else if (currentAction == 55) {
				if (base.pendingLine != null) {
					if (base.pendingLine.StartsWith(idleTag + " ", StringComparison.Ordinal)) {
						OnStatus(1, base.pendingLine);
						
						if (!base.pendingLine.StartsWith(idleTag + " OK ", StringComparison.Ordinal)) {
							vQ(new EdiException(311, "IMAP protocol error. " + base.pendingLine + "."));
						}

						idleTag = "";
						currentAction = 0;
					} else {
						bool[] tb = new bool[1];
						OnResponse(base.pendingLine, tb);

						eF(true);
					}
					
					base.pendingLine = null;
				}
			}
			
			// The remaining count kept in TraceSwitch is lowered by the bytes just received, and
			// eF(false) runs when it reaches 0.
			if (TraceSwitch.js() > 0) {
				TraceSwitch.sr(TraceSwitch.js()-bytes.Length);
				
				if (TraceSwitch.js() == 0) {
					eF(false);
				}
			}
		}
		
		/// <summary>
		/// The single-element array lets the listener signal cancellation back to OnDataReceived.
		/// </summary>
		public virtual void OnResponse(String line, bool[] cancel) {
			if (listener != null) {
				listener.BG(line, cancel);
			}
		}
		
		public override void OnProgress(String direction, int percent, String message, String extra) {
			if (listener != null) {
				listener.yG(direction, percent, message);
			}
		}
		
		public override void OnStarted(int direction) {
			if (listener != null) {
				listener.cQ(direction);
			}
		}
		
		public override void OnFinished(int direction) {
			if (listener != null) {
				listener.cH(direction);
			}
		}
		
		public virtual void OnMailboxInfo(String field, String value) {
			if (listener != null) {
				listener.BL(field, value);
			}
		}
		
		/// <summary>
		/// A continuation line extends the last stored header while the count is at most the limit.
		/// A new field is stored only while the count is below the limit, so with a limit of 2 a
		/// third field is dropped. Every line, stored or not, is still reported through
		/// OnMailboxInfo.
		/// </summary>
		private void AddHeader(String field, String value, bool unchanged) {
			if (field.Length == 0 && headers.Count > 0 && (headerLimit == -1 || headers.Count <= headerLimit)) {
				// a folded line continues the previous header value
				((CommandLine2) CollectionHelper.f(headers)).AppendText(value, unchanged);
			} else if (field.Length > 0 && (headerLimit == -1 || headers.Count < headerLimit)) {
				headers.Add(new CommandLine2(field, value));
			}
			
			OnMailboxInfo(field, value);
		}
		
		public override void OnStatus(int type, String message) {
			rs(0);
			
			if (listener != null) {
				listener.Bs(type, message);
			}
		}

		public void OnMailbox(String mailboxName, String user, String rights) {
			if (listener != null) {
				listener.yI(mailboxName, user, rights);
			}
		}

		/// <summary>
		/// Stores the mailbox only within mailboxLimit (-1 for all, 0 for none) and always notifies
		/// the listener.
		/// </summary>
		public virtual void AddMailbox(String flags, String separator, String name) {
			if (mailboxLimit == -1 || (mailboxLimit > 0 && GetLocalStream() < mailboxLimit)) {
				ConnectionInfo bw = new ConnectionInfo(flags, separator, name);
				mailboxes.Add(bw);
			}
			
			if (listener != null) {
				listener.ym(flags, separator, name);
			}
		}

		
		/// <summary>
		/// The current Gmail values are updated even when the limit stops the entry from being
		/// stored. The listener receives no Gmail values and is skipped during silentFetch.
		/// </summary>
		public virtual void AddMessageInfo(String number, String messageSubject, String date, String from, String flags, long size, String gmailId, String gmailThread, String labels) {
			currentGmailMessageId = gmailId;
			currentGmailThreadId = gmailThread;
			currentGmailLabels = labels;
			
			if (messageInfoLimit == -1 || (messageInfoLimit > 0 && TryReadLine() < messageInfoLimit)) {
				SessionTicket bw = new SessionTicket(number, messageSubject, date, from, flags, size, gmailId, gmailThread, labels);
				messageInfos.Add(bw);
			}
			
			if (listener != null && !silentFetch) {
				listener.m(number, messageSubject, date, from, flags, size);
			}
		}

		/// <summary>
		/// Stores the part only within messagePartLimit and notifies the listener unless
		/// silentFetch is set.
		/// </summary>
		public virtual void AddBodyPart(String part, long size, String type, String fileName, String encoding, String parameters, String parentType, String contentId, String disposition) {
			if (messagePartLimit == -1 || (messagePartLimit > 0 && GetBodyPartCount() < messagePartLimit)) {
				SessionRecord2 bw = new SessionRecord2(part, size, type, fileName, encoding, parameters, parentType, contentId, disposition);
				messageParts.Add(bw);
			}
			
			if (listener != null && !silentFetch) {
				listener.N(part, size, type, fileName, encoding, parameters, parentType, contentId, disposition);
			}
		}
		
		public virtual void OnData(int mode, int offset, String text) {
			if (listener != null) {
				listener.NH(mode, offset, progressTrackers[mode].V(offset), text);
			}
		}
		
		/// <summary>
		/// Returns the same array unless it decodes to NIL or to nothing, in which case the shared
		/// empty array comes back.
		/// </summary>
		private byte[] NilToEmpty(byte[] data){
			if (!NilToEmptyString(DecodeBytes(data)).Equals("")) {
				return data;
			}
			
			return EmptyBytes.hmj;
		}
		
		/// <summary>
		/// Treats null and NIL, as matched by StringUtil2.Gd, as empty.
		/// </summary>
		private String NilToEmptyString(String value) {
			if(value != null && !StringUtil2.Gd(value, "NIL")) {
				return value;
			}
			
			return "";
		}
		
		/// <summary>
		/// Fetches and caches the CAPABILITY line on first use. A name matches only as a whole
		/// word, preceded by a space and followed by a space or the end, so in "* CAPABILITY
		/// IMAP4rev1 IDLE ID" both "IDLE" and "ID" match and "IMAP" does not.
		/// </summary>
		private bool HasCapability(String name) {
			if (capabilities.Length == 0) {
				StartAction(54); // capability
			}
			
			return (capabilities.Contains(" " + name + " ") || capabilities.EndsWith(" " + name, StringComparison.Ordinal));
		}
		
		/// <summary>
		/// Rejects labels for which k returns 0 with error 630, then adds the labels with STORE
		/// +X-GM-LABELS. The store fields are cleared in finally so that a later flag action sends
		/// FLAGS again.
		/// </summary>
		public void AddGmailLabels(String labels) {
			if (k(labels) == 0) {
				throw new EdiException(630, "Labels should not be empty.");
			}
			
			currentGmailLabels = labels;
			
			storeItemName = "X-GM-LABELS";
			storeItemValue = currentGmailLabels;
			
			try {
				AddFlags(GetFlags());
			} finally {
				storeItemName = "";
				storeItemValue = "";
			}
		}
		
		/// <summary>
		/// Replaces the message's labels with currentGmailLabels through a plain STORE.
		/// </summary>
		public void ResetGmailLabels() {
			storeItemName = "X-GM-LABELS";
			storeItemValue = currentGmailLabels;
			
			try {
				SetFlags();
			} finally {
				storeItemName = "";
				storeItemValue = "";
			}
		}
		
		/// <summary>
		/// Removes currentGmailLabels from the message through STORE -X-GM-LABELS.
		/// </summary>
		public void UnsetGmailLabels() {
			storeItemName = "X-GM-LABELS";
			storeItemValue = currentGmailLabels;
			
			try {
				RemoveFlags();
			} finally {
				storeItemName = "";
				storeItemValue = "";
			}
		}
		
		/// <summary>
		/// A profile naming Gmail adds the Gmail id, thread and label items to fetchOption, and an
		/// empty profile restores the default list. The value is assigned before it is checked, so
		/// an invalid one stays in profile when error 202 is raised.
		/// </summary>
		public void SetProfile(String value) {
			profile = value;
			
			if (profile.Contains("gmail")) {
				fetchOption = ("(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)");
			} else if (StringUtil2.TQ(profile)) {
				fetchOption = ("(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)");
			} else {
				throw new EdiException(202, "Invalid Profile value: " + value);
			}
		}
		
		/// <summary>
		/// Adds each non-empty Gmail criterion, separated by a single space. For example "UNSEEN"
		/// with raw search "has:attachment" and labels "(work)" becomes "UNSEEN X-GM-RAW
		/// "has:attachment" X-GM-LABELS work"; one outer bracket is removed from each end of the
		/// labels.
		/// </summary>
		private String AppendGmailCriteria(String arg) {
			if (profile.Contains("gmail")) {
				if (gmailSearchString.Length > 0) {
					arg += (arg.Length > 0 && !arg.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-RAW \"" + gmailSearchString + "\"";
				}
				
				if (gmailSearchId.Length > 0) {
					arg += (arg.Length > 0 && !arg.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-MSGID " + gmailSearchId;
				}
				
				if (gmailSearchThreadId.Length > 0) {
					arg += (arg.Length > 0 && !arg.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
				}
				
				String lB = gmailSearchLabels;
				
				if (lB.StartsWith("(", StringComparison.Ordinal)) {
					lB = lB.Substring(1);
				}
				
				if (lB.EndsWith(")", StringComparison.Ordinal)) {
					lB = lB.Substring(0, lB.Length - 1);
				}
				if (lB.Length > 0) {
					arg += (arg.Length > 0 && !arg.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-LABELS " + lB;
				}
			}

			return arg;
		}
	}
}
