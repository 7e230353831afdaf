/*
 * Implements an XMPP client session. It assembles the user JID, connects, opens the XML stream and
 * negotiates STARTTLS, authentication (SASL or legacy jabber:iq:auth), optional zlib compression,
 * resource binding and session, then fetches the roster and announces presence. Outgoing text goes
 * through SendXml; received bytes go through OnDataReceived into incomingStream, and OnXmlReceived
 * parses each stanza into stanzaReader and dispatches it to the feature, presence, message or iq
 * handlers. Request/response steps use SendAndExpect, which records the expected reply and loops
 * on ha() under lock s until OnXmlReceived clears awaitingResponse. In-band file transfers live in
 * fileTransfers, and the Write callbacks rebuild HTML and plain text from parsed markup.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

namespace ODataProvider
{
	internal sealed partial class XmppAgent : MailConnectionBase, IAuthEvents
	{
		/// <summary>
		/// Returns the supported names found in a comma list, in request order, using the spelling
		/// from SupportedAuthMethods. "*" returns the shared static array itself, not a copy. Every
		/// requested entry is compared with every supported name through StringHelper.SQ, so
		/// unknown names are dropped and a name requested twice appears twice. A list with no
		/// recognised name yields an empty array. methods must not be null, because Equals is
		/// called on it.
		/// </summary>
		public static String[] FilterAuthMethods(String methods)
		{
			if (methods.Equals("*"))
			{
				return SupportedAuthMethods;
			}

			// Splits the list with StringHelper.MF on ",", and ObjectList2 collects the matches
			// before they are converted to a typed array.
			String[] requested = StringHelper.MF(methods, ",", true);
			ObjectList2 result = new ObjectList2();

			for (int i = 0; i < requested.Length; i++)
			{
				String method = requested[i];

				for (int j = 0; j < SupportedAuthMethods.Length; j++)
				{
					if (StringHelper.SQ(method, SupportedAuthMethods[j]))
					{
						result.Add(SupportedAuthMethods[j]);
					}
				}
			}
			return (String[])result.ToArray(typeof(String));
		}

		/// <summary>
		/// Keeps the owner as listener only when it implements IXmppListener. Otherwise every
		/// Notify and Report method below does nothing. InitializeDefaults must run after the four
		/// stream and reader objects exist, because it ends in ResetState, which uses them. A
		/// ProtocolException from the defaults is swallowed so construction still completes.
		/// </summary>
		public XmppAgent(Object owner, Object context)
			: base (owner, context)
		{
			if (owner is IXmppListener)
			{
				listener = (IXmppListener)owner;
			}

			// Both ResponseDecoder calls are given utf-8 before any stanza is encoded by SendXml
			// or decoded by OnDataReceived.
			ResponseDecoder.m("utf-8");

			ResponseDecoder.d("utf-8");

			// outgoingStream and stanzaReader get a null first argument, while incomingStream and
			// htmlReader get this agent. Each is given Q(false) right after creation.
			outgoingStream = new OutgoingXmlStream(null, context);
			outgoingStream.Q(false);
			incomingStream = new OutgoingXmlStream(this, context);
			incomingStream.Q(false);
			stanzaReader = new XmlDocumentReader(null, context);
			stanzaReader.Q(false);
			htmlReader = new XmlDocumentReader(this, context);
			htmlReader.Q(false);
			try
			{
				InitializeDefaults();
			}
			catch (ProtocolException)
			{
			}
		}

		/// <summary>
		/// Clears only the per-stream state through ResetState. Credentials, options and the roster
		/// are kept.
		/// </summary>
		public  override void ResetOnStart()
		{
			ResetState();
		}

		/// <summary>
		/// Replaces the listener only when the new owner implements IXmppListener. Any other owner
		/// leaves the previous listener in place before the base class takes over.
		/// </summary>
		public  override void Jp(Object owner)
		{
			if (owner is IXmppListener)
			{
				listener = (IXmppListener)owner;
			}

			base.Jp(owner);
		}

		/// <summary>
		/// Disposes the four objects built in the constructor, each checked for null, and then lets
		/// the base class release its own resources.
		/// </summary>
		public  override void JG(Boolean disposing)
		{
			if (outgoingStream != null)
			{
				outgoingStream.Dispose();
			}

			if (incomingStream != null)
			{
				incomingStream.Dispose();
			}

			if (stanzaReader != null)
			{
				stanzaReader.Dispose();
			}

			if (htmlReader != null)
			{
				htmlReader.Dispose();
			}

			base.JG(disposing);
		}
		/// <summary>
		/// Receives every string written by SendXml. Yq() runs on it after each write, in a finally
		/// block.
		/// </summary>
		private OutgoingXmlStream outgoingStream;

		/// <summary>
		/// Gets the decoded text of every received chunk from OnDataReceived. OnStreamOpened reads
		/// the header's id and version attributes from it.
		/// </summary>
		private OutgoingXmlStream incomingStream;

		/// <summary>
		/// Holds the current stanza loaded by OnXmlReceived. Handlers move through it with mY
		/// paths, so a handler that steps into a child must step back with ".." before the next
		/// sibling index is resolved.
		/// </summary>
		private XmlDocumentReader stanzaReader;

		/// <summary>
		/// WriteStartElement reads the attributes of the element being rebuilt from this reader's
		/// dlb list.
		/// </summary>
		private XmlDocumentReader htmlReader;

		public String GetAuthorizationIdentity()
		{
			return authorizationIdentity;
		}

		public void SetAuthorizationIdentity(String value)
		{
			authorizationIdentity = value;
		}

		public String GetFullUserJid()
		{
			String jid = userJid.N;

			String domain = "";

			if (userOverride.Length > 0)
			{
				domain = userOverride;
			}
			else
			{
				if (!StringHelper.SQ(serverDomain, GetServerHost()))
				{
					domain = serverDomain;
				}
				else if (!StringHelper.SQ(serverHost, GetServerName()))
				{
					domain = serverHost;
				}
			}

			if (domain.Length > 0)
			{
				jid = jid + "@" + domain;
			}

			return jid;
		}

		public String GetUserName()
		{
			return userJid.N;
		}

		/// <summary>
		/// Refused with error 602 when Lr() is true. The new name is passed to SetCredentials
		/// together with the current user override (not the server domain) as the second part and
		/// the current resource.
		/// </summary>
		public void SetUserName(String value)
		{
			if (Lr())
			{
				throw new ProtocolException(602, "Cannot change User while connected.");
			}

			SetCredentials(value, GetUserOverride(), GetResource());
		}

		/// <summary>
		/// Returns the explicit serverDomain when set. Otherwise it falls back to userJid.r, which
		/// ConnectAs empties before each login.
		/// </summary>
		public String GetServerDomain()
		{
			if (serverDomain.Length > 0)
			{
				return serverDomain;
			}

			return userJid.r;
		}

		/// <summary>
		/// A null value is stored as an empty string, so Length checks elsewhere never meet null.
		/// SetServerHost and SetUserOverride do the same.
		/// </summary>
		public void SetServerDomain(String value)
		{
			serverDomain = (value != null) ? value : "";
		}

		public String GetServerHost()
		{
			if (serverHost.Length > 0)
			{
				return serverHost;
			}

			return GetServerName();
		}

		/// <summary>
		/// Any call clears gmailDomainSet. This way a host the caller chose is not wiped by a later
		/// SetServer.
		/// </summary>
		public void SetServerHost(String value)
		{
			serverHost = (value != null) ? value : "";

			gmailDomainSet = false;
		}

		public String GetUserOverride()
		{
			return userOverride;
		}

		public void SetUserOverride(String value)
		{
			userOverride = (value != null) ? value : "";
		}

		public String GetPassword()
		{
			return password;
		}

		public void SetPassword(String value)
		{
			password = value;
		}

		public String GetResource()
		{
			return userJid.I;
		}

		/// <summary>
		/// Also refused with 602 when Lr() is true. It keeps the user name and passes
		/// GetServerDomain() as the second part.
		/// </summary>
		public void SetResource(String value)
		{
			if (Lr())
			{
				throw new ProtocolException(602, "Cannot change Resource while connected.");
			}

			SetCredentials(GetUserName(), GetServerDomain(), value);
		}

		/// <summary>
		/// Pairs a JID string with the current server domain. Roster parsing, subscription replies
		/// and SendFile build their addresses through it.
		/// </summary>
		public XmppAddress CreateAddress(String jid)
		{
			return new XmppAddress(jid, GetServerDomain());
		}

		public String GetFromAddress()
		{
			return userJid.T;
		}

		/// <summary>
		/// Calls W() on userJid before S(...). HandleIq's bind branch calls this with the JID text
		/// the server returned and empty domain and resource.
		/// </summary>
		public void SetCredentials(String user, String domain, String resource)
		{
			userJid.W();
			userJid.S(user, domain, resource);
		}

		/// <summary>
		/// Sends nothing unless Lr() is true and the IgnorePresence option is off. Going available
		/// sends a bare presence and then re-sends the stored code and status through
		/// SetPresenceStatus. Going unavailable sends type='unavailable' only when the agent was
		/// available, so repeated calls do not repeat it. The flag is stored even when nothing is
		/// sent.
		/// </summary>
		public void SetPresenceAvailable(Boolean available)
		{
			if (Lr() && !ignorePresence)
			{
				if (available)
				{
					SendXml("<presence/>");
					SetPresenceStatus(presenceCode, presenceStatus);
				}
				else
				{
					if (presenceAvailable)
					{
						SendXml("<presence type='unavailable'/>");
					}
				}
			}

			presenceAvailable = available;
		}
		/// <summary>
		/// Starts empty in all three parts and is rebuilt only through SetCredentials; ConnectAs
		/// also empties its r part directly.
		/// </summary>
		private XmppAddress userJid = new XmppAddress("", "", "");

		private String authorizationIdentity = "";

		private String serverDomain = "";

		private String serverHost = "";

		private String userOverride = "";

		private String password = "";

		/// <summary>
		/// Set from DigestAuthenticator.GetServerAuthResponse when DIGEST-MD5 receives a second
		/// challenge.
		/// </summary>
		private String serverAuthResponse = "";

		/// <summary>
		/// The id attribute of the server's stream header. ComputeDigest prefixes it to the
		/// password, so the legacy digest is only valid for the current stream.
		/// </summary>
		private String streamId = "";

		/// <summary>
		/// Set to 1 only when the header's version is exactly "1.0", otherwise left at 0.
		/// HandleFeatures ignores feature children unless this is at least 1.
		/// </summary>
		private Int32 streamVersion;

		/// <summary>
		/// bindSupported and sessionSupported are set by HandleFeatures, cleared by ResetState and
		/// checked by PerformLogin after authentication and compression.
		/// </summary>
		private Boolean bindSupported;

		private Boolean sessionSupported;

		private Boolean retrieveRoster = true;

		/// <summary>
		/// When true, HandleFeatures stops collecting SASL mechanisms. ResetState sets it back to
		/// false.
		/// </summary>
		private Boolean ignoreMechanisms;

		private Boolean ignorePresence;

		private Boolean useCompression;

		/// <summary>
		/// Set by HandleFeatures only when the server offers starttls and TG() is true.
		/// PerformLogin requires it on the STARTTLS path.
		/// </summary>
		private Boolean tlsAvailable;

		/// <summary>
		/// True only while SetServer filled in the server host automatically for one of its two
		/// listed hosts. A later SetServer to another host then clears that host again.
		/// </summary>
		private Boolean gmailDomainSet;

		/// <summary>
		/// streamOpen guards CloseXmlStream and Disconnect. streamHeaderReceived and
		/// featuresReceived are the two flags OpenXmlStream waits on.
		/// </summary>
		private Boolean streamOpen;

		private Boolean streamHeaderReceived;

		private Boolean presenceAvailable;

		/// <summary>
		/// presenceCode indexes both PresenceShowValues and PresenceStatusTexts, so it must stay
		/// between 0 and 4. The default 1 gives show "chat" and "Available for Chat.".
		/// </summary>
		private Int32 presenceCode = 1;

		private String presenceStatus = PresenceStatusTexts[1];

		/// <summary>
		/// The client's preference order. Authenticate walks it from the front and uses the first
		/// entry the server also advertised.
		/// </summary>
		private String[] authMethods = SupportedAuthMethods;

		/// <summary>
		/// Exposed through the DefaultAuthMethods option. SetDefaultAuthMethods filters it the same
		/// way as authMethods.
		/// </summary>
		private String[] defaultAuthMethods = new String[]{"AuthIQ/Digest", "AuthIQ/Plaintext"};

		/// <summary>
		/// Filled with SASL/ and AuthIQ/ names from the features element, or with both AuthIQ names
		/// for a stream without version 1.0. ResetState empties it before every new stream.
		/// </summary>
		private ObjectList2 serverAuthMethods = new ObjectList2();

		private ObjectList2 compressionMethods = new ObjectList2();

		/// <summary>
		/// Rebuilt by ReadRegistrationFields, one IqQueryEntry per child element name of a
		/// jabber:iq:register query.
		/// </summary>
		private System.Collections.Hashtable registrationFields = new System.Collections.Hashtable();

		/// <summary>
		/// Replaced wholesale by a roster result and edited in place by roster pushes in
		/// UpdateRosterItem.
		/// </summary>
		private ObjectList2 roster = new ObjectList2();

		/// <summary>
		/// Stores the filtered list first and then checks it. An empty result raises error 202.
		/// </summary>
		public void SetAuthMethods(String methods)
		{
			authMethods = FilterAuthMethods(methods);

			if (authMethods.Length == 0)
			{
				String message = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new ProtocolException(202, message);
			}
		}

		public String GetDefaultAuthMethods()
		{
			return StringHelper.Si(defaultAuthMethods, ",");
		}

		/// <summary>
		/// Unlike SetAuthMethods, an empty filtered list is accepted without error.
		/// </summary>
		public void SetDefaultAuthMethods(String methods)
		{
			defaultAuthMethods = FilterAuthMethods(methods);
		}

		/// <summary>
		/// plainTextBuffer and htmlBuffer are written only through AppendText and AppendChar, which
		/// skip a null buffer. The HTML callbacks therefore do nothing while these are null.
		/// </summary>
		private EdiValueSink xmlBuffer = new EdiValueSink();
		private EdiValueSink plainTextBuffer;
		private EdiValueSink htmlBuffer;

		public String GetServerName()
		{
			return LD();
		}

		/// <summary>
		/// Passes the host to JD. For the two listed host names it then forces serverHost to a
		/// fixed domain. For any other host it clears serverHost only if that domain had been set
		/// automatically. Example: SetServer on a listed host followed by SetServer("xmpp.example")
		/// leaves serverHost empty. A manual SetServerHost between the two calls would survive.
		/// </summary>
		public void SetServer(String server)
		{
			JD(server);

			if (StringHelper.SQ(server, "talk.google.com") || StringHelper.SQ(server, "talkx.l.google.com"))
			{
				SetServerHost("gmail.com");
				// Must come after SetServerHost, because that call clears the flag itself.
				gmailDomainSet = true;
			}
			else
			{
				if (gmailDomainSet)
				{
					SetServerHost("");
					gmailDomainSet = false;
				}
			}
		}

		public void SetPort(Int32 port)
		{
			Wi(port);
		}

		/// <summary>
		/// Under lock s, empties xmlBuffer with K(0) and appends the new text. A null argument is
		/// treated as an empty string.
		/// </summary>
		public void SetXmlBuffer(String xml)
		{
			lock (s)
			{
				xmlBuffer.K(0);

				xmlBuffer.pa((xml == null) ? "" : xml);
			}
		}
		/// <summary>
		/// When true, the PRE tags seen by WriteStartElement and WriteEndElement switch
		/// inPreformatted, and WriteText then keeps every space.
		/// </summary>
		private Boolean parseHtml;

		private Boolean inPreformatted;

		/// <summary>
		/// When true, HandlePresence asks the listener about each subscribe request and answers it
		/// itself. When false, the request is reported as an ordinary presence.
		/// </summary>
		private Boolean sendSubscriptionResponse = true;

		/// <summary>
		/// iqIdCounter goes back to 0 in ResetState, so IQ ids start over on each new stream.
		/// messageIdCounter is not reset and can be set through the MessageId option.
		/// </summary>
		private Int32 iqIdCounter;

		private Int32 messageIdCounter;

		/// <summary>
		/// Holds the raw message stanza only while NotifyMessage runs. The MessageXML option
		/// therefore returns it during that callback and an empty string afterwards.
		/// </summary>
		private String currentMessageXml = "";

		/// <summary>
		/// The last character of previousText decides whether WriteText and WriteSpace treat the
		/// text as following whitespace.
		/// </summary>
		private String previousText = "";

		private String delayStamp = "";

		private Boolean featuresReceived;

		private Boolean awaitingResponse;

		/// <summary>
		/// expectedElements and expectedNamespaces are parallel arrays: entry i of one pairs with
		/// entry i of the other in OnXmlReceived. Both are set to null once the awaited stanza
		/// arrives.
		/// </summary>
		private String[] expectedElements;

		private String[] expectedNamespaces;

		/// <summary>
		/// The id most recently produced by NextIqId or NextMessageId. With empty expectations, a
		/// wait ends on the iq result that carries this id.
		/// </summary>
		private String lastIqId = "";

		/// <summary>
		/// Kept wrapped in commas so that HandleMessage matches whole codes only. Example: option
		/// 404,503 is stored as ",404,503,", a code 503 is searched as ",503,", and a code 50 would
		/// not match.
		/// </summary>
		private String fireAsMessageCodes = "";

		public String GetCurrentMessageBody()
		{
			return currentMessageXml;
		}

		public String GetDelayStamp()
		{
			return delayStamp;
		}

		private String accessToken = "";

		private String clientId = "";

		private Boolean escapeNameAndGroup = true;

		private String localFile = "";

		public override String GetLocalFile()
		{
			return localFile;
		}

		public override void SetLocalFile(String value)
		{
			localFile = value;
		}

		/// <summary>
		/// The folder handed to session.B when an incoming in-band stream is opened in HandleIbb.
		/// </summary>
		private String fileSaveFolder = "";

		public void SetFileSaveFolder(String value)
		{
			fileSaveFolder = value;
		}

		/// <summary>
		/// Validates the index (error 202 when out of range) and creates an entry in a null slot
		/// before casting.
		/// </summary>
		public RosterItem GetRosterItem(Int32 index)
		{
			EnsureRosterItem(index);

			return (RosterItem)roster[index];
		}

		/// <summary>
		/// Goes through EnsureRosterItem first so the index is checked before roster.u replaces the
		/// slot.
		/// </summary>
		private void SetRosterItem(Int32 index, RosterItem item)
		{
			EnsureRosterItem(index);

			roster.u(item, index);
		}

		private void EnsureRosterItem(Int32 index)
		{
			if (index < 0 || index >= roster.Count)
			{
				throw new ProtocolException(202, "Invalid XMPPBuddyIndex.");
			}

			if (roster[index] == null)
			{
				roster.u(new RosterItem(this), index);
			}
		}

		public Int32 GetRosterCount()
		{
			return roster.Count;
		}

		/// <summary>
		/// Each branch tests the name with option.pa. When option.pM() is true it returns the
		/// current value as text; otherwise it reads the new value with pe, ph or pq to fit the
		/// field, stores it, and the method returns an empty string. MessageXML,
		/// MessageDeliveryReceiptId and MessageDelayTimestamp only return values, so setting them
		/// has no effect. Unrecognised names go to the base class.
		/// </summary>
		protected internal override String GetOrSetOption(ArgumentReader option)
		{
			if (option.pa("MessageXML"))
			{
				if (option.pM())
				{
					return GetCurrentMessageBody();
				}
			}
			else if (option.pa("ParseHTML"))
			{
				if (option.pM())
				{
					return parseHtml.ToString();
				}

				parseHtml = option.pe();
			}
			else if (option.pa("AuthorizationIdentity"))
			{
				if (option.pM())
				{
					return GetAuthorizationIdentity();
				}

				SetAuthorizationIdentity(option.pq());
			}
			else if (option.pa("DefaultAuthMethods"))
			{
				if (option.pM())
				{
					return GetDefaultAuthMethods();
				}

				SetDefaultAuthMethods(option.pq());
			}
			else if (option.pa("IgnorePresence"))
			{
				if (option.pM())
				{
					return ignorePresence.ToString();
				}

				ignorePresence = option.pe();
			}
			else if (option.pa("RetrieveRoster"))
			{
				if (option.pM())
				{
					return retrieveRoster.ToString();
				}

				retrieveRoster = option.pe();
			}
			else if (option.pa("UseCompression"))
			{
				if (option.pM())
				{
					return useCompression.ToString();
				}

				useCompression = option.pe();
			}
			else if (option.pa("SendSubscriptionResponse"))
			{
				if (option.pM())
				{
					return sendSubscriptionResponse.ToString();
				}

				sendSubscriptionResponse = option.pe();
			}
			else if (option.pa("FireAsMessage"))
			{
				if (option.pM())
				{
					if (fireAsMessageCodes.Length <= 0)
					{
						return fireAsMessageCodes;
					}
					else
					{
						return StringHelper.Mc(fireAsMessageCodes, 1, fireAsMessageCodes.Length - 1);
					}
				}

				// Adds the surrounding commas that HandleMessage relies on for whole-code
				// matching.
				fireAsMessageCodes = "," + option.pq() + ",";
			}
			else if (option.pa("FacebookAccessToken") || option.pa("AccessToken"))
			{
				if (option.pM())
				{
					return accessToken;
				}

				accessToken = option.pq();
			}
			else if (option.pa("FacebookAppId") || option.pa("ClientId"))
			{
				if (option.pM())
				{
					return clientId;
				}

				clientId = option.pq();
			}
			else if (option.pa("EscapeNameAndGroup"))
			{
				if (option.pM())
				{
					return escapeNameAndGroup.ToString();
				}

				escapeNameAndGroup = option.pe();
			}
			else if (option.pa("Overwrite"))
			{
				if (option.pM())
				{
					return overwrite.ToString();
				}

				overwrite = option.pe();
			}
			else if (option.pa("BlockSize"))
			{
				if (option.pM())
				{
					// Invariant culture keeps the number format the same whatever the thread
					// culture.
					return blockSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}

				// blockSize sizes the buffer in SendNextBlock and is announced as block-size in
				// the IBB open. A negative value makes that buffer allocation throw.
				blockSize = option.ph();
			}
			else if (option.pa("EnableMessageDeliveryReceipts"))
			{
				if (option.pM())
				{
					return deliveryReceiptsEnabled.ToString();
				}

				deliveryReceiptsEnabled = option.pe();
			}
			else if (option.pa("MessageDeliveryReceiptId"))
			{
				if (option.pM())
				{
					return deliveryReceiptId;
				}
			}
			else if (option.pa("MessageId"))
			{
				if (option.pM())
				{
					return messageIdCounter.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}

				messageIdCounter = option.ph();
			}
			else if (option.pa("MessageDelayTimestamp"))
			{
				if (option.pM())
				{
					return GetDelayStamp();
				}
			}
			else
			{
				return base.GetOrSetOption(option);
			}
			return "";
		}

		public override void ConnectWithCurrentCredentials()
		{
			ConnectAs(GetUserName(), GetPassword());
		}

		/// <summary>
		/// Empties userJid.r and stores user and password. Then it calls base.Z() and performs the
		/// login. Any ProtocolException from the login first triggers Disconnect and is then
		/// rethrown to the caller.
		/// </summary>
		public void ConnectAs(string user, string userPassword)
		{
			userJid.r = "";

			SetUserName(user);

			SetPassword(userPassword);

			base.Z();

			try
			{
				PerformLogin();
			}
			catch (ProtocolException ex)
			{
				Disconnect();

				throw ex;
			}
		}

		/// <summary>
		/// Sets a fixed resource name and calls Wg, Jc, cfa and HT with fixed values. SetServer("")
		/// takes the branch that leaves gmailDomainSet false. Port 5222 matters later: with TW() at
		/// 0 it makes PerformLogin take the STARTTLS path.
		/// </summary>
		private void InitializeDefaults()
		{
			SetResource("IPWorks XMPP Agent");

			Wg(true);

			Jc(20);

			cfa = 2;

			SetServer("");

			HT(3);

			SetPort(5222);

			ResetState();
		}

		/// <summary>
		/// Returns to the state of a fresh stream. It clears both streams and the stanza reader,
		/// forgets stream id and version, feature flags and the discovered auth and compression
		/// lists, restarts IQ numbering and drops any pending wait. It runs before every stream
		/// open (login, after TLS, after SASL success, after compression), because the server sends
		/// a new header and features each time and HandleFeatures only appends to the lists.
		/// </summary>
		private void ResetState()
		{
			incomingStream.Yq();

			incomingStream.mm(false);

			incomingStream.mE(true);

			outgoingStream.Yq();

			outgoingStream.mm(false);

			outgoingStream.mE(true);

			stanzaReader.Yq();

			stanzaReader.JC(true);

			stanzaReader.mm(true);

			streamId = "";

			streamVersion = 0;

			bindSupported = false;

			sessionSupported = false;

			tlsAvailable = false;

			ignoreMechanisms = false;

			featuresReceived = false;

			iqIdCounter = 0;

			lastIqId = "";

			base.J = "";

			awaitingResponse = false;

			streamOpen = false;

			streamHeaderReceived = false;

			serverAuthMethods.N(0);

			compressionMethods.N(0);
		}

		/// <summary>
		/// true runs the whole login; false calls the base class only when Lr() is true.
		/// </summary>
		public override void SetConnectedState(Boolean connected)
		{
			if (connected)
			{
				PerformLogin();
			}
			else
			{
				if (Lr())
				{
					base.SetConnectedState(false);
				}
			}
		}

		/// <summary>
		/// Runs the full login under lock s: connect, open the stream, optional STARTTLS,
		/// authenticate, optional compression, bind, session, roster, then available presence. Each
		/// step waits for its reply through SendAndExpect or OpenXmlStream. es() runs in the
		/// finally block whatever the outcome.
		/// </summary>
		public void PerformLogin()
		{
			lock (s)
			{
				try
				{
					ResetState();

					cgs = 0;

					// True for TW() 1, or for TW() 0 on any port other than 5222. Example: TW() 0
					// on port 5223 calls NH() before the stream opens. TW() 0 on 5222 skips NH()
					// and then requires STARTTLS.
					Boolean implicitSsl = TW() == 1 || (TW() == 0 && NO() != 5222);

					ReportStatus(2, "Connecting to server.");

					// OnStateChanged starts its sequence from this value: 1 when implicitSsl is
					// true, otherwise 0.
					sslState = implicitSsl ? 1 : 0;

					d(true, true);

					// The two NH() branches together cover exactly the cases where implicitSsl is
					// true.
					if (TW() == 0 && NO() != 5222)
					{
						NH();
					}
					else if (TW() == 1)
					{
						NH();
					}

					ReportStatus(2, "Opening XML streams.");

					OpenXmlStream();

					// TW() 2, or TW() 0 on port 5222, demands STARTTLS. tlsAvailable must have
					// been set from the first features element, otherwise error 606 is raised.
					if (TW() == 2 || (TW() == 0 && NO() == 5222))
					{
						if (tlsAvailable)
						{
							StartTls();
						}
						else
						{
							throw new ProtocolException(606, "User requires SSL, but the server does not support it.");
						}
					}

					// Works from the features of the current stream. After STARTTLS these are the
					// ones the reopened stream advertised.
					Authenticate();

					// Compression is attempted only when the UseCompression option is on and the
					// current features listed at least one method.
					if (useCompression && compressionMethods.Count > 0)
					{
						NegotiateCompression();
					}

					if (bindSupported)
					{
						ReportStatus(2, "Binding resource.");

						BindResource();
					}

					if (sessionSupported)
					{
						ReportStatus(2, "Initiating IM session.");

						StartSession();
					}

					if (retrieveRoster)
					{
						RequestRoster();
					}

					ReportStatus(2, "Setting status to 'available'.");

					SetPresenceAvailable(true);

					ReportStatus(2, "Login complete.");
				}
				finally
				{
					// es() runs whether the login succeeded or threw.
					es();
				}
			}
		}

		/// <summary>
		/// Does nothing unless the stream is open and Lr() is true. It cancels transfers without
		/// notifying the listener, sends unavailable presence and the closing stream tag. The
		/// finally block always calls the base Disconnect, then calls ha() until Lr() turns false,
		/// then zeroes brn.
		/// </summary>
		public override void Disconnect()
		{
			lock (s)
			{
				if (streamOpen && Lr())
				{
					try
					{
						base.Z();

						CancelFileTransfers();

						SetPresenceAvailable(false);

						CloseXmlStream();
					}
					finally
					{
						base.Disconnect();

						while (Lr())
						{
							ha();
						}

						brn = 0L;
					}
				}
			}
		}
		private static String StreamEndTag = "</stream:stream>";

		/// <summary>
		/// Sends the stream header addressed to GetServerHost(), then calls ha() under lock s. The
		/// loop ends only once OnStreamOpened has set streamHeaderReceived and featuresReceived has
		/// been set, either by HandleFeatures or, for a stream without version 1.0, by
		/// OnStreamOpened.
		/// </summary>
		public void OpenXmlStream()
		{
			String header = "<?xml version='1.0'?><stream:stream to='" + GetServerHost() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";

			SendXml(header);

			// Set before waiting, so Disconnect and CloseXmlStream still treat the stream as open
			// if the wait throws.
			streamOpen = true;

			lock (s)
			{
				while (!streamHeaderReceived || !featuresReceived)
				{
					ha();
				}
			}
		}

		/// <summary>
		/// The empty arrays passed by SendAndWait. OnXmlReceived treats empty expectations as
		/// waiting for the iq result whose id equals lastIqId.
		/// </summary>
		private static String[] NoElements = new String[0];

		/// <summary>
		/// Calls mE(false) on both streams before writing the end tag. It then finishes and drops
		/// the compressor, so a later stream starts uncompressed. OnStreamClosed also calls it; the
		/// streamOpen check keeps the end tag from being sent twice.
		/// </summary>
		public void CloseXmlStream()
		{
			if (streamOpen)
			{
				outgoingStream.mE(false);

				incomingStream.mE(false);

				SendXml(StreamEndTag);

				streamOpen = false;

				if (compressor != null)
				{
					compressor.Finish();

					compressor = null;
				}
			}
		}

		/// <summary>
		/// Each Sasl table pairs element names with the SASL namespace entry by entry, and both
		/// arrays of a pair must have the same length because OnXmlReceived indexes them together.
		/// </summary>
		private static String[] SaslDigestElements = new String[]
		{
			"success", "challenge", "failure"
		};

		private static String[] SaslDigestNamespaces = new String[]
		{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"
		};

		private static String[] SaslFinalElements = new String[]
		{
			"success", "failure"
		};

		private static String[] SaslFinalNamespaces = new String[]
		{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"
		};

		private static String[] SaslNtlmElements = new String[]
		{
			"success", "challenge", "failure"
		};

		private static String[] SaslNtlmNamespaces = new String[]
		{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"
		};

		private static String[] SaslGssapiElements = new String[]
		{
			"success", "challenge", "failure"
		};

		private static String[] SaslGssapiNamespaces = new String[]
		{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"
		};

		/// <summary>
		/// SendAndExpect compares array references against these two instances, not their contents,
		/// to skip its disconnect check.
		/// </summary>
		private static String[] StreamErrorElements = new String[]
		{
			"stream:error"
		};

		private static String[] StreamErrorNamespaces = new String[]
		{
			"http://etherx.jabber.org/streams"
		};

		private static String[] SaslCramElements = new String[]
		{
			"success", "challenge", "failure"
		};

		private static String[] SaslCramNamespaces = new String[]
		{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"
		};

		/// <summary>
		/// The index is the presence code: 0 offline, 1 chat, 2 away, 3 xa, 4 dnd.
		/// PresenceStatusTexts uses the same indices for its default status texts.
		/// </summary>
		private static String[] PresenceShowValues = new String[]
		{
			"offline", "chat", "away", "xa", "dnd"
		};

		private static String[] PresenceStatusTexts = new String[]
		{
			"Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb."
		};

		/// <summary>
		/// Both the set of accepted method names and the default preference order used by
		/// Authenticate.
		/// </summary>
		private static String[] SupportedAuthMethods = new String[]
		{
			"SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL", "SASL/CRAM-MD5"
		};

		/// <summary>
		/// ReadRosterItem stores the matching index in item.dpn. Index 4, "remove", makes
		/// UpdateRosterItem delete the entry.
		/// </summary>
		internal static String[] rosterSubscriptionValues = new String[]
		{
			"none", "to", "from", "both", "remove"
		};

		/// <summary>
		/// HandleMessage stores the index. Unknown or missing types map to 0, and index 4 ("error")
		/// takes the error path.
		/// </summary>
		private static String[] MessageTypes = new String[]
		{
			"normal", "chat", "groupchat", "headline", "error"
		};

		/// <summary>
		/// Rebuilds registrationFields from the children of /iq/query, skipping instructions and
		/// jabber:x:data x elements. A ProtocolException while moving through the stanza becomes
		/// error 603 carrying the original text.
		/// </summary>
		private void ReadRegistrationFields()
		{
			try
			{
				registrationFields.Clear();

				stanzaReader.mY("/iq/query");

				Int32 count = stanzaReader.TC().Count;

				for (Int32 i = 1; i <= count; i++)
				{
					// Paths use 1-based child indices and start from the root, so no step back is
					// needed between iterations.
					stanzaReader.mY("/iq/query/[" + i + "]");

					String name = stanzaReader.TW();

					if (!StringHelper.SQ(name, "instructions") && !IsElement("x", "jabber:x:data"))
					{
						CollectionHelper.d(registrationFields, name, new IqQueryEntry(name, stanzaReader.TF()));
					}
				}
			}
			catch (ProtocolException ex)
			{
				String message = "XML data is invalid: " + ProtocolException.K(ex);

				throw new ProtocolException(603, message);
			}
		}

		/// <summary>
		/// Legacy jabber:iq:auth login in two round trips. A get with the username shows which
		/// fields the server wants, and a set echoes each field. It raises 607 when neither digest
		/// nor password is offered, when only password is offered but allowPlaintext is false, or
		/// when useDigest is false and no password field is offered. Example: only plaintext
		/// allowed against a server offering only digest fails the third check.
		/// </summary>
		public void AuthenticateIq(Boolean useDigest, Boolean allowPlaintext)
		{
			String query = "<iq type='get' id='" + NextIqId() + "'><query xmlns='jabber:iq:auth'><username>" + GetUserName() + "</username></query></iq>";

			SendAndWait(query);

			// SendAndWait returns after OnXmlReceived has loaded the matching result into
			// stanzaReader, so this reads the server's field list.
			stanzaReader.mY("/iq/query/");

			Boolean digestSupported = stanzaReader.mn("digest");

			Boolean passwordSupported = stanzaReader.mn("password");

			if (!digestSupported && !passwordSupported)
			{
				String message = "Cannot authenticate using known IQ authentication methods.";

				throw new ProtocolException(607, message);
			}

			if (!allowPlaintext && !digestSupported)
			{
				String message = "Cannot authenticate using digest IQ authentication.";

				throw new ProtocolException(607, message);
			}

			if (!useDigest && !passwordSupported)
			{
				String message = "Cannot authenticate using plaintext IQ authentication.";

				throw new ProtocolException(607, message);
			}

			Int32 count = stanzaReader.TC().Count;

			EdiValueSink request = new EdiValueSink();

			request.pa("<iq type='set' id='" + NextIqId() + "'>");

			request.pa("<query xmlns='jabber:iq:auth'>");

			for (Int32 i = 1; i <= count; i++)
			{
				// Steps into each child by relative index and back out with "..", keeping the
				// cursor on the query element.
				stanzaReader.mY("[" + i + "]");

				if (IsElement("resource"))
				{
					if (GetResource().Length > 0)
					{
						request.pa("<resource>" + GetResource() + "</resource>");
					}
					else
					{
						request.pa("<resource/>");
					}
				}
				else if (IsElement("username"))
				{
					request.pa("<username>" + GetUserName() + "</username>");
				}
				else if (IsElement("digest") & useDigest)
				{
					// The digest is ComputeDigest over the current stream id and password. It is
					// sent only when useDigest is true.
					request.pa("<digest>" + ComputeDigest() + "</digest>");
				}
				else if (IsElement("password") && !useDigest)
				{
					request.pa("<password>" + GetPassword() + "</password>");
				}
				else if (stanzaReader.TF().Length > 0)
				{
					String name = stanzaReader.TW();

					request.pa("<" + name + ">" + stanzaReader.TF() + "</" + name + ">");
				}

				stanzaReader.mY("..");
			}

			request.pa("</query>");

			request.pa("</iq>");

			SendAndWait(request.pq());
		}

		/// <summary>
		/// Runs one SASL mechanism. Each branch leaves the server's last reply in stanzaReader. The
		/// shared tail turns failure into 607 and success into a stream restart through ResetState
		/// and OpenXmlStream. Any other final element, or a method name no branch handles, becomes
		/// 604.
		/// </summary>
		private void AuthenticateSasl(String method)
		{
			ReportStatus(2, "Authenticating using " + method + ".");

			if (StringHelper.SQ(method, "SASL/PLAIN"))
			{
				SaslPlainEncoder plain = new SaslPlainEncoder();

				plain.i(1);

				// PLAIN sends the full JID from GetFullUserJid, not the bare user name, together
				// with password and authorizationIdentity.
				String response = plain.Vr(GetFullUserJid(), GetPassword(), authorizationIdentity);

				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + response + "</auth>", SaslFinalElements, SaslFinalNamespaces, false);
			}
			else if (StringHelper.SQ(method, "SASL/DIGEST-MD5"))
			{
				// DIGEST-MD5 waits for the first challenge, answers it from the parsed challenge
				// with digest-uri xmpp/ plus the server host, and removes CRLF pairs from the
				// response text.
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				DigestAuthenticator digest = new DigestAuthenticator();

				digest.i(1);

				digest.SetDigestUri("xmpp/" + GetServerHost());

				digest.ParseChallenge(stanzaReader.TF());

				String response = digest.GenerateResponse(GetUserName(), GetPassword(), authorizationIdentity);

				String start = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";

				String body = response.Replace("\r\n", "");

				String end = "</response>";

				SendAndExpect(start + body + end, SaslDigestElements, SaslDigestNamespaces, false);

				// A second challenge is parsed, its server response saved in serverAuthResponse,
				// and an empty response sent before the final success or failure.
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					digest.ParseChallenge(stanzaReader.TF());

					serverAuthResponse = digest.GetServerAuthResponse();

					SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslFinalElements, SaslFinalNamespaces, false);
				}
			}
			else if (StringHelper.SQ(method, "SASL/NTLM"))
			{
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				// NTLM keeps answering while the server sends challenges. "=" is the XMPP notation
				// for an empty challenge, so it is passed on as an empty string.
				while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					String challenge = stanzaReader.TF();

					if (challenge.Equals("="))
					{
						challenge = "";
					}

					String token = u("NTLM", GetUserName(), GetPassword(), GetServerHost(), challenge);

					SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", SaslNtlmElements, SaslNtlmNamespaces, false);
				}
			}
			else if (StringHelper.SQ(method, "SASL/GSSAPI"))
			{
				// GSSAPI uses the name from Ls(), or "XMPP/" plus LD() when Ls() is null or empty.
				String spn = Ls();

				if (spn == null || spn.Length == 0)
				{
					spn = "XMPP/" + LD();
				}

				String token = u("Kerberos", GetUserName(), GetPassword(), spn, "");

				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					// "=" sends an empty response. A further challenge is then answered with the
					// token built by P from the challenge text and user name.
					SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", SaslGssapiElements, SaslGssapiNamespaces, false);

					if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						token = P(stanzaReader.TF(), GetUserName());

						SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", SaslGssapiElements, SaslGssapiNamespaces, false);
					}
				}
			}
			else if (StringHelper.SQ(method, "SASL/X-FACEBOOK-PLATFORM"))
			{
				// X-FACEBOOK-PLATFORM builds a query string from the challenge text as converted
				// by StringHelper.g, adds access_token and api_key from the AccessToken and
				// ClientId options converted by StringHelper.B(3, ...), and sends the whole
				// through StringHelper.B(1, ...).
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				ByteBuffer2 query = new ByteBuffer2();

				query.H(StringHelper.g(1, stanzaReader.TF()));

				query.Nr('&');

				query.Z('&');

				query.N("access_token=");

				query.N(StringHelper.B(3, accessToken));

				query.Z('&');

				query.N("api_key=");

				query.N(StringHelper.B(3, clientId));

				SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringHelper.B(1, query.N()) + "</response>", SaslFinalElements, SaslFinalNamespaces, false);
			}
			else if (StringHelper.SQ(method, "SASL/X-MESSENGER-OAUTH2"))
			{
				// X-MESSENGER-OAUTH2 finishes in one round trip with the access token placed
				// directly in the auth element.
				SendAndExpect("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + accessToken + "</auth>", SaslFinalElements, SaslFinalNamespaces, false);
			}
			else if (StringHelper.SQ(method, "SASL/EXTERNAL"))
			{
				// EXTERNAL sends only the full JID as converted by StringHelper.Q.
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringHelper.Q(1, GetFullUserJid()) + "</auth>", SaslFinalElements, SaslFinalNamespaces, false);
			}
			else if (StringHelper.SQ(method, "SASL/CRAM-MD5"))
			{
				// CRAM-MD5 answers each challenge with the user name, a space and StringHelper.WF
				// of an "hmacmd5" keyed hash. The hash is keyed with the password bytes and
				// computed over the challenge converted by StringHelper.l. Any failure while
				// hashing is wrapped in a ProtocolException.
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", SaslCramElements, SaslCramNamespaces, false);

				while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					String challenge = stanzaReader.TF();

					byte[] hash = Buffers.Empty2;

					try
					{
						System.Security.Cryptography.KeyedHashAlgorithm hmac = RandomBytes.Np("hmacmd5");

						RandomBytes.II(hmac, StringHelper.WM(GetPassword()));

						hash = hmac.ComputeHash(StringHelper.l(challenge));
					}
					catch (System.Exception ex)
					{
						throw new ProtocolException(ex);
					}

					String reply = GetUserName() + " " + StringHelper.WF(hash);

					SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringHelper.j(StringHelper.WM(reply)) + "</response>", SaslCramElements, SaslCramNamespaces, false);
				}
			}

			if (IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				throw new ProtocolException(607, "SASL authentication failed.");
			}

			if (IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				ReportStatus(2, "SASL authentication succeeded. Reopening XML streams.");

				ResetState();

				OpenXmlStream();
			}
			else
			{
				throw new ProtocolException(604, "Invalid server response during SASL authentication.");
			}
		}

		/// <summary>
		/// Uses the first entry of authMethods that the server also advertised; the outer loop over
		/// authMethods makes client order win. Example: authMethods SASL/DIGEST-MD5 then
		/// SASL/PLAIN, with a server listing PLAIN first, selects DIGEST-MD5. Only that one method
		/// is tried. With no match it falls back to jabber:iq:auth when authMethods permits, even
		/// if the server did not advertise it.
		/// </summary>
		private void Authenticate()
		{
			for (Int32 i = 0; i < authMethods.Length; i++)
			{
				for (Int32 j = 0; j < serverAuthMethods.Count; j++)
				{
					if (StringHelper.SQ(authMethods[i], (String)serverAuthMethods[j]))
					{
						if (StringHelper.SQ(authMethods[i], "SASL/DIGEST-MD5") || StringHelper.SQ(authMethods[i], "SASL/PLAIN") || StringHelper.SQ(authMethods[i], "SASL/NTLM") || StringHelper.SQ(authMethods[i], "SASL/GSSAPI") || StringHelper.SQ(authMethods[i], "SASL/X-FACEBOOK-PLATFORM") || StringHelper.SQ(authMethods[i], "SASL/X-MESSENGER-OAUTH2") || StringHelper.SQ(authMethods[i], "SASL/EXTERNAL") || StringHelper.SQ(authMethods[i], "SASL/CRAM-MD5"))
						{
							AuthenticateSasl(authMethods[i]);
						}
						else if (StringHelper.SQ(authMethods[i], "AuthIQ/Digest") || StringHelper.SQ(authMethods[i], "AuthIQ/Plaintext"))
						{
							// useDigest is true only for the digest entry and allowPlaintext only
							// for the plaintext entry, so AuthenticateIq gets exactly one mode.
							AuthenticateIq(StringHelper.SQ(authMethods[i], "AuthIQ/Digest"), StringHelper.SQ(authMethods[i], "AuthIQ/Plaintext"));
						}

						return;
					}
				}
			}

			// Fallback with no common method. Both flags can be true, in which case AuthenticateIq
			// prefers digest.
			Boolean digestAllowed = false;
			Boolean plaintextAllowed = false;

			for (Int32 k = 0; k < authMethods.Length; k++)
			{
				if (StringHelper.SQ(authMethods[k], "AuthIQ/Digest"))
				{
					digestAllowed = true;
				}
				else if (StringHelper.SQ(authMethods[k], "AuthIQ/Plaintext"))
				{
					plaintextAllowed = true;
				}
			}

			if (!digestAllowed && !plaintextAllowed)
			{
				String message = "Cannot authenticate using current AuthMethods.";

				throw new ProtocolException(607, message);
			}

			AuthenticateIq(digestAllowed, plaintextAllowed);
		}

		/// <summary>
		/// Only zlib is requested. Once the server's reply arrives, a DeflateCodec2 is installed
		/// and the stream is restarted, because SendXml and OnDataReceived pass all later bytes
		/// through compressor.
		/// </summary>
		private void NegotiateCompression()
		{
			for (Int32 i = 0; i < compressionMethods.Count; i++)
			{
				if (StringHelper.SQ("zlib", (String)compressionMethods[i]))
				{
					SendAndWait("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");

					// Created only after SendAndWait returns, so the compress request and its
					// reply still travel uncompressed.
					compressor = new DeflateCodec2();

					ResetState();

					OpenXmlStream();
				}
			}
		}

		/// <summary>
		/// Asks the server to bind the configured resource, or to choose one when the resource is
		/// empty. The JID in the reply is applied by HandleIq's bind branch.
		/// </summary>
		public void BindResource()
		{
			String start = "<iq type='set' id='" + NextIqId() + "'>";

			String bind = "";

			String resource = GetResource();

			if (resource.Length > 0)
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + resource + "</resource></bind>";
			}
			else
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			}

			String end = "</iq>";

			SendAndWait(start + bind + end);
		}

		public void StartSession()
		{
			String request = "<iq type='set' id ='" + NextIqId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";

			SendAndWait(request);
		}

		/// <summary>
		/// The roster result is handled by HandleIq through HandleRoster, which replaces the whole
		/// roster.
		/// </summary>
		public void RequestRoster()
		{
			ReportStatus(2, "Retrieving roster (buddy list).");

			String request = "<iq id='" + NextIqId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";

			SendAndWait(request);
		}

		/// <summary>
		/// Sends subscribed and then directed presence to the escaped JID, so the new contact also
		/// sees current presence.
		/// </summary>
		public void AcceptSubscription(String jid)
		{
			jid = EscapeXml(CreateAddress(jid).J);

			SendXml("<presence to='" + jid + "' type='subscribed'/>");

			SendXml("<presence to='" + jid + "'/>");
		}

		public void RejectSubscription(String jid)
		{
			jid = EscapeXml(CreateAddress(jid).J);

			SendXml("<presence to='" + jid + "' type='unsubscribed'/>");
		}

		/// <summary>
		/// code must be 0 to 4, since it indexes the presence tables here and in SendPresence. When
		/// StringHelper.ia(status) is true the default text for that code is used. The values are
		/// stored even when nothing is sent because Lr() is false.
		/// </summary>
		public void SetPresenceStatus(Int32 code, String status)
		{
			presenceCode = code;

			if (StringHelper.ia(status))
			{
				status = PresenceStatusTexts[code];
			}

			presenceStatus = status;

			if (Lr())
			{
				SendPresence();
			}
		}

		/// <summary>
		/// Starts an outgoing stream-initiation offer that proposes only IBB. It needs a local file
		/// or a send stream (error 610). session.r gets the id of the offer iq and session.S the si
		/// id. The listener can refuse or rename through the one-element arrays; a refusal or empty
		/// name closes the session, and an empty name also throws 611. The session joins
		/// fileTransfers only after the offer is sent; the peer's reply is then handled in
		/// HandleStreamInitiation.
		/// </summary>
		public override void SendFile(String jid)
		{
			if ((localFile == null || localFile.Length <= 0) && sendStream == null)
			{
				throw new ProtocolException(610, "LocalFile and SendStream cannot both empty.");
			}

			String to = " to='" + CreateAddress(jid).T + "'";

			String from = " from='" + GetFromAddress() + "'";

			FileTransferSession session = new FileTransferSession(0);

			session.r = NextIqId();

			session.S = NextIqId();

			try
			{
				session.A(localFile, sendStream, sendFileOption);

			}
			catch (System.IO.IOException ex)
			{
				// An IO failure while preparing the file calls E(cfn) on the session before
				// reporting error 611.
				session.E(cfn);

				throw new ProtocolException(611, "Cannot send file: " + ex.Message);
			}

			Boolean[] accept = new Boolean[]{true};

			String[] fileName = new String[]{session.p};

			NotifyFileRequest(session.V, session.S, jid, fileName, session.h, session.P, accept);

			session.p = fileName[0];

			if (!accept[0] || session.p == null || session.p.Length <= 0)
			{
				CloseTransfer(session, null, false, false);

				if (session.p == null || session.p.Length <= 0)
				{
					throw new ProtocolException(611, "Cannot send file: filename cannot be empty.");
				}

				return;
			}

			String file = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";

			file = file + " name='" + EscapeXml(session.p) + "'";

			if (session.h != null && session.h.Length > 0)
			{
				file = file + " date='" + session.h + "'";
			}

			// The size attribute is session.P. The date attribute is added only when session.h is
			// non-empty.
			file = file + " size='" + session.P + "'/>";

			String request = "<iq type='set' id='" + session.r + "'" + to + from + "><si xmlns='http://jabber.org/protocol/si' id='" + session.S + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" + file + "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";

			try
			{
				SendXml(request);

				lock (s)
				{
					// fileTransfers is changed under lock s here and in HandleStreamInitiation and
					// FinishTransfer.
					fileTransfers.Add(session);
				}
			}
			catch (ProtocolException ex)
			{
				// If sending fails, the session is closed before the error is rethrown. It was
				// never added to fileTransfers.
				CloseTransfer(session, null, false, false);

				throw ex;
			}
		}

		public override void SetFileDataSource(ByteSink stream)
		{
			receiveStream = stream;
		}

		/// <summary>
		/// Cancels this agent's transfers first, then lets the base class close its own.
		/// </summary>
		public override void CloseFileTransfers()
		{
			CancelFileTransfers();

			base.CloseFileTransfers();
		}

		/// <summary>
		/// Calls E(cfn) on each session and empties the list. No IBB close is sent and
		/// NotifyFileClosed is not raised.
		/// </summary>
		private void CancelFileTransfers()
		{
			for (Int32 i = 0; i < fileTransfers.Count; i++)
			{
				((FileTransferSession)fileTransfers[i]).E(cfn);
			}

			fileTransfers.Clear();
		}

		/// <summary>
		/// Must run before the request is sent, so that a reply processed inside the following wait
		/// is already checked against these expectations.
		/// </summary>
		private void ExpectResponse(String[] elements, String[] namespaces)
		{
			expectedElements = elements;

			expectedNamespaces = namespaces;

			awaitingResponse = true;

			base.Z();
		}

		/// <summary>
		/// Throws through ThrowStanzaError only when the root is an iq of type error. A result or
		/// any other root returns quietly.
		/// </summary>
		private void CheckIqError()
		{
			stanzaReader.mY("/");

			if (IsElement("iq"))
			{
				String type = stanzaReader.JE("type");

				if (StringHelper.SQ(type, "result"))
				{
					return;
				}
				else if (StringHelper.SQ(type, "error"))
				{
					ThrowStanzaError();
				}
			}
		}

		/// <summary>
		/// Increments first, so the first id on a stream comes from 1, and records the id in
		/// lastIqId for response matching.
		/// </summary>
		private String NextIqId()
		{
			return lastIqId = StringHelper.WN(StringHelper.d(8, StringHelper.Wy(++iqIdCounter)));
		}

		/// <summary>
		/// Uses messageIdCounter, but also overwrites lastIqId.
		/// </summary>
		private String NextMessageId()
		{
			return lastIqId = StringHelper.WN(StringHelper.d(8, StringHelper.Wy(++messageIdCounter)));
		}

		private void SendAndExpect(String request, String element, String ns, Boolean resetOnDisconnect)
		{
			SendAndExpect(request, new String[]
			{
				element
			}, new String[]
			{
				ns
			}, resetOnDisconnect);
		}

		/// <summary>
		/// Registers the expectation, sends, then calls ha() under lock s while the reply is still
		/// awaited and Lr() is true. If the wait ended because Lr() became false, it checks the
		/// last stanza: a stream:error goes to HandleStreamError(true), otherwise CheckIqError may
		/// throw the stanza error. Failing both, resetOnDisconnect chooses between ResetState and
		/// error 601. Every call here passes false.
		/// </summary>
		private void SendAndExpect(String request, String[] elements, String[] namespaces, Boolean resetOnDisconnect)
		{
			lock (s)
			{
				ExpectResponse(elements, namespaces);

				SendXml(request);

				while (awaitingResponse && Lr())
				{
					ha();
				}
			}

			if (!Lr() && elements != StreamErrorElements && namespaces != StreamErrorNamespaces)
			{
				stanzaReader.mY("/");

				if (IsElement("stream:error"))
				{
					HandleStreamError(true);
				}
				else
				{
					CheckIqError();
				}

				if (resetOnDisconnect)
				{
					ResetState();
				}
				else
				{
					throw new ProtocolException(601, "Server disconnected.");
				}
			}

			// brn is cleared after every exchange, whether or not the wait ended early.
			brn = 0L;
		}

		private void SendAndWait(String request)
		{
			SendAndExpect(request, NoElements, NoElements, false);
		}

		/// <summary>
		/// Calls y() first, then under lock s writes the text to outgoingStream, with Yq() in a
		/// finally block. Only when Lr() is true does it report the text as status 0, clear base.J
		/// and hand the UTF-8 encoded bytes to Wo, compressed when a compressor is set.
		/// </summary>
		private void SendXml(String xml)
		{
			y();

			lock (s)
			{
				try
				{
					outgoingStream.hY(xml);
				}
				finally
				{
					outgoingStream.Yq();
				}

				if (Lr())
				{
					ReportStatus(0, xml);

					base.J = "";

					if (compressor != null)
					{
						Wo(compressor.Compress(ResponseDecoder.f(xml)));
					}
					else
					{
						Wo(ResponseDecoder.f(xml));
					}
				}
			}
		}

		/// <summary>
		/// Builds show from the presence code table and puts presenceStatus into the status
		/// element.
		/// </summary>
		private void SendPresence()
		{
			SendXml("<presence><show>" + PresenceShowValues[presenceCode] + "</show><status>" + presenceStatus + "</status></presence>");
		}

		/// <summary>
		/// Builds error 600 from a stream:error stanza. The message starts as the name of the first
		/// child, and when stanzaReader.mn("str:text") is true the text is appended after a colon.
		/// Example: first child conflict with text Replaced gives "conflict: Replaced". The error
		/// is passed to qU and YT(hdw) is called; y() follows only when disconnect is true.
		/// </summary>
		private void HandleStreamError(Boolean disconnect)
		{
			Int32 code = 600;

			String message = "XMPP protocol error.";

			stanzaReader.mY("/");

			if (stanzaReader.TC().Count > 0)
			{
				stanzaReader.mY("[1]");

				message = stanzaReader.TW();

				stanzaReader.mY("..");
			}

			if (stanzaReader.mn("str:text"))
			{
				stanzaReader.mY("str:text");

				message = (message.Length > 0 ? message + ": " : "") + stanzaReader.TF();

				stanzaReader.mY("..");
			}

			qU(new ProtocolException(code, message));

			YT(hdw);

			if (disconnect)
			{
				y();
			}
		}

		private void ThrowStanzaError()
		{
			ReportStanzaError(true);
		}

		/// <summary>
		/// Builds "XMPP protocol error" and adds the code attribute in parentheses. When there is
		/// no code but the type is cancel and TK() is 1, the only child's K() is added instead.
		/// Then ": text" or a full stop is appended. Example: code 404 with text Not found gives
		/// "XMPP protocol error (404): Not found". A navigation failure becomes 603 wrapping the
		/// cause. The error is thrown or passed to YT, depending on throwError.
		/// </summary>
		private void ReportStanzaError(Boolean throwError)
		{
			String message = "XMPP protocol error";

			ProtocolException error = null;

			try
			{
				stanzaReader.mY("error");

				String code = stanzaReader.JE("code");

				String type = stanzaReader.JE("type");

				if (code.Length > 0)
				{
					message = message + " (" + code + ")";
				}
				else if (type.Equals("cancel") && stanzaReader.TK() == 1)
				{
					XmlNode condition = (XmlNode)stanzaReader.TC()[0];

					message = message + " (" + condition.K() + ")";
				}

				if (stanzaReader.mn("text"))
				{
					stanzaReader.mY("text");
				}

				String text = stanzaReader.TF();

				if (text.Length > 0)
				{
					message = message + ": " + text;
				}
				else
				{
					message += ".";
				}

				error = new ProtocolException(600, message);
			}
			catch (ProtocolException ex)
			{
				message = "XML data is invalid: " + ProtocolException.K(ex);

				error = new ProtocolException(ex, 603, message);
			}

			if (throwError)
			{
				throw error;
			}
			else
			{
				YT(error);
			}
		}

		/// <summary>
		/// Reads features only when streamVersion is at least 1; older streams got their AuthIQ
		/// methods in OnStreamOpened. Setting featuresReceived at the end is what releases
		/// OpenXmlStream's wait.
		/// </summary>
		private void HandleFeatures()
		{
			if (streamVersion >= 1)
			{
				for (Int32 i = 1; i <= stanzaReader.TC().Count; i++)
				{
					stanzaReader.mY("[" + i + "]");

					if (IsElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						for (Int32 j = 1; j <= stanzaReader.TC().Count && !ignoreMechanisms; j++)
						{
							stanzaReader.mY("mechanism[" + j + "]");

							// Mechanisms are stored as "SASL/" plus the text, e.g. PLAIN becomes
							// SASL/PLAIN, which is how Authenticate matches them with authMethods.
							serverAuthMethods.Add("SASL/" + stanzaReader.TF());

							stanzaReader.mY("..");
						}
					}
					else if (IsElement("auth", "jabber:iq:auth"))
					{
						serverAuthMethods.Add("AuthIQ/Plaintext");

						serverAuthMethods.Add("AuthIQ/Digest");
					}
					else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
					{
						bindSupported = true;
					}
					else if (IsElement("session", "urn:ietf:params:xml:ns:xmpp-session"))
					{
						sessionSupported = true;
					}
					else if (IsElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls"))
					{
						// A required starttls raises 605 when TG() is false or TW() is 3.
						if (stanzaReader.mn("required"))
						{
							if (!TG())
							{
								throw new ProtocolException(605, "TLS required but component is operating in plaintext mode.");
							}

							if (TW() == 3)
							{
								throw new ProtocolException(605, "TLS required but SSL has been disabled.");
							}
						}

						if (TG())
						{
							tlsAvailable = true;
						}
					}
					else if (IsElement("compression", "http://jabber.org/features/compress"))
					{
						// Each advertised compression method name is collected.
						// NegotiateCompression acts only on zlib.
						for (Int32 j = 1; j <= stanzaReader.TC().Count; j++)
						{
							stanzaReader.mY("method[" + j + "]");

							compressionMethods.Add(stanzaReader.TF());

							stanzaReader.mY("..");
						}
					}

					// Steps back to the features element so the next child index resolves from
					// there.
					stanzaReader.mY("..");
				}
			}

			featuresReceived = true;
		}

		private Boolean IsElement(String name)
		{
			return IsElement(name, "");
		}

		/// <summary>
		/// An empty namespace means only the element name is compared.
		/// </summary>
		private Boolean IsElement(String name, String ns)
		{
			if (ns.Length > 0 && !stanzaReader.TG().Equals(ns))
			{
				return false;
			}

			return stanzaReader.TW().Equals(name);
		}

		private Boolean IsNamespace(String ns)
		{
			return stanzaReader.TG().Equals(ns);
		}

		/// <summary>
		/// Waits for proceed, calls TV(), and then restarts the stream with ResetState and
		/// OpenXmlStream. After TLS the server sends a new header and features, which Authenticate
		/// then uses.
		/// </summary>
		private void StartTls()
		{
			SendAndExpect("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);

			ReportStatus(2, "Starting TLS negotiation.");

			TV();

			ReportStatus(2, "TLS negotiation succeeded. Reopening XML streams.");

			ResetState();

			OpenXmlStream();
		}

		internal override void OnSslChanged()
		{
			cgu = 3;
		}

		/// <summary>
		/// A presence of type error is reported without throwing. A subscribe with
		/// SendSubscriptionResponse on goes to the listener, whose answer defaults to false, so
		/// with no listener the request is rejected. Otherwise the code is 0 when any type is
		/// present and 1 when none is; a show child overrides it, and a status child overrides the
		/// default text. Example: show away with no status gives code 2 and "Away.".
		/// </summary>
		private void HandlePresence()
		{
			String from = stanzaReader.JE("from");

			String to = stanzaReader.JE("to");

			String type = stanzaReader.JE("type");

			if (StringHelper.SQ(type, "error"))
			{
				ReportStanzaError(false);

				return;
			}

			// With SendSubscriptionResponse off, a subscribe falls through and reaches
			// NotifyPresence with code 0.
			if (StringHelper.SQ(type, "subscribe") && sendSubscriptionResponse)
			{
				Boolean[] accept = new Boolean[1];

				NotifySubscriptionRequest(from, accept);

				if (accept[0])
				{
					AcceptSubscription(from);
				}
				else
				{
					RejectSubscription(from);
				}

				return;
			}

			Int32 code = (type.Length > 0) ? 0 : 1;

			String status = "";

			Int32 count = stanzaReader.TC().Count;

			for (Int32 i = 1; i <= count; i++)
			{
				stanzaReader.mY("[" + i + "]");

				String name = stanzaReader.TW();

				if (StringHelper.SQ(name, "show"))
				{
					String show = stanzaReader.TF();

					for (Int32 j = 0; j < PresenceShowValues.Length; j++)
					{
						if (StringHelper.SQ(show, PresenceShowValues[j]))
						{
							code = j;

							if (status.Length == 0)
							{
								status = PresenceStatusTexts[j];
							}
						}
					}
				}
				else if (StringHelper.SQ(name, "status"))
				{
					status = stanzaReader.TF();
				}

				stanzaReader.mY("..");
			}

			if (status.Length == 0)
			{
				status = PresenceStatusTexts[code];
			}

			NotifyPresence(from, code, status);
		}

		/// <summary>
		/// The message type maps to an index from MessageTypes. An error message reports its
		/// numeric code (700 when the attribute cannot be parsed), and it reaches NotifyMessage
		/// only when that code is listed in FireAsMessage. Body, thread, html, subject, receipt and
		/// delay children are picked out, and every other child is collected into other.
		/// </summary>
		private void HandleMessage()
		{
			String from = stanzaReader.JE("from");

			String to = stanzaReader.JE("to");

			String id = stanzaReader.JE("id");

			String type = stanzaReader.JE("type");

			Int32 messageType = 0;

			for (Int32 i = 0; i < MessageTypes.Length; i++)
			{
				if (StringHelper.SQ(type, MessageTypes[i]))
				{
					messageType = i;

					break;
				}
			}

			String errorCode = "";

			if (messageType == 4)
			{
				stanzaReader.mY("error");

				Int32 code = 700;

				try
				{
					code = Int32.Parse(stanzaReader.JE("code"));
				}
				catch (System.FormatException)
				{
				}

				String description = stanzaReader.Tj();

				ReportError(code, description);

				errorCode = "," + code + ",";
			}

			if (messageType != 4 || (errorCode.Length > 0 && fireAsMessageCodes.IndexOf(errorCode, StringComparison.Ordinal) > -1))
			{
				String subject = "";

				String thread = "";

				String body = "";

				String html = "";

				EdiValueSink other = new EdiValueSink();

				Int32 count = stanzaReader.TC().Count;

				for (Int32 i = 1; i <= count; i++)
				{
					// Paths are absolute from /message, so each iteration starts fresh and needs
					// no step back.
					stanzaReader.mY("/message/[" + i + "]");

					String name = stanzaReader.TW();

					if (StringHelper.SQ(name, "body"))
					{
						body = stanzaReader.TF();
					}
					else if (StringHelper.SQ(name, "thread"))
					{
						thread = stanzaReader.TF();
					}
					else if (StringHelper.SQ(name, "html"))
					{
						html = stanzaReader.TO();
					}
					else if (StringHelper.SQ(name, "subject"))
					{
						subject = stanzaReader.TF();
					}
					else if (deliveryReceiptsEnabled && IsElement("received", "urn:xmpp:receipts"))
					{
						// deliveryReceiptId is set only when delivery receipts are enabled, and is
						// cleared once NotifyMessage returns.
						deliveryReceiptId = stanzaReader.JE("id");
					}
					else if (deliveryReceiptsEnabled && IsElement("request", "urn:xmpp:receipts"))
					{
						// When receipts are enabled, a receipt request is answered at once by
						// swapping the escaped from and to and echoing the message id.
						SendXml("<message from='" + EscapeXml(to) + "' to='" + EscapeXml(from) + "' id='XMPPMessage" + NextMessageId() + "'>" + "<received xmlns='urn:xmpp:receipts' id='" + EscapeXml(id) + "'/>" + "</message>");
					}
					else if (IsElement("delay", "urn:xmpp:delay"))
					{
						delayStamp = stanzaReader.JE("stamp");
					}
					else
					{
						other.pa(stanzaReader.TO());
					}
				}

				// The raw stanza and delay stamp are visible through the options only while
				// NotifyMessage runs. Both are cleared under the same lock.
				lock (s)
				{
					currentMessageXml = base.J;

					NotifyMessage(id, from, messageType, subject, thread, body, html, other.pq());

					currentMessageXml = "";

					deliveryReceiptId = "";

					delayStamp = "";
				}
			}
		}

		/// <summary>
		/// The listener sees every iq first and can mark it handled. Otherwise an error iq finishes
		/// any transfer with that iq id and then throws. The first child picks the handler. Any
		/// exception from a handler is answered with an error iq for a set that has an id.
		/// Afterwards a result that nothing replied to advances the matching outgoing transfer, and
		/// an unreplied set with an id gets an empty result.
		/// </summary>
		private void HandleIq()
		{
			String id = "";

			String type = "";

			String from = "";

			id = stanzaReader.JE("id");

			type = stanzaReader.JE("type");

			from = stanzaReader.JE("from");

			Boolean[] handled = new Boolean[1];

			NotifyIqReceived(base.J, id, from, type, handled);

			if (!handled[0])
			{
				if (StringHelper.SQ(type, "error"))
				{
					// Searches sessions of either direction by iq id. FinishTransfer ignores a
					// null session, and no close is sent.
					FinishTransfer(FindTransfer(id, false, -1), from, false, false, false);

					ThrowStanzaError();
				}

				Boolean replied = false;

				try
				{
					if (stanzaReader.TC().Count > 0)
					{
						stanzaReader.mY("[1]");

						if (IsElement("query", "jabber:iq:roster"))
						{
							HandleRoster(type);
						}
						else if (IsElement("query", "jabber:iq:register"))
						{
							ReadRegistrationFields();
						}
						else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
						{
							// Adopts the JID returned by bind as the whole first part of userJid,
							// with empty domain and resource.
							stanzaReader.mY("jid");

							SetCredentials(stanzaReader.TF(), "", "");
						}
						else if (IsElement("query", "http://jabber.org/protocol/disco#info"))
						{
							HandleDiscoInfo(id, type, from);
						}
						else if (IsElement("ping", "urn:xmpp:ping"))
						{
							replied = true;

							SendXml("<iq from='" + GetFromAddress() + "' to='" + EscapeXml((from.Length > 0) ? from : GetServerHost()) + "' id='" + EscapeXml(id) + "' type='result'/>");
						}
						else if (IsElement("si", "http://jabber.org/protocol/si"))
						{
							replied = true;

							HandleStreamInitiation(id, type, from);
						}
						else if (IsNamespace("http://jabber.org/protocol/ibb"))
						{
							replied = true;

							HandleIbb(id, from);
						}
					}
				}
				catch (System.Exception)
				{
					if (StringHelper.SQ(type, "set") && id.Length > 0)
					{
						SendXml("<iq from='" + GetFromAddress() + "' to='" + GetServerHost() + "' id='" + EscapeXml(id) + "' type='error'/>");
					}

					return;
				}

				if (StringHelper.SQ(type, "result"))
				{
					if (!replied)
					{
						// Direction 0 sessions are those created by SendFile. Each acknowledged
						// data iq triggers the next block.
						FileTransferSession session = FindTransfer(id, false, 0);

						if (session != null)
						{
							SendNextBlock(session, from);
						}
					}
				}
				else if (!replied && StringHelper.SQ(type, "set") && id.Length > 0)
				{
					SendXml("<iq from='" + GetFromAddress() + "' to='" + GetServerHost() + "' id='" + EscapeXml(id) + "' type='result'/>");
				}
			}
		}

		/// <summary>
		/// Reads up to blockSize bytes through session.t. A positive count is reported with empty
		/// data, so the listener can cancel; otherwise the block goes out with a fresh iq id, whose
		/// result then brings HandleIq back here. A count of zero or less closes the transfer as
		/// successful. An IO error closes it as failed and reports 611.
		/// </summary>
		private void SendNextBlock(FileTransferSession session, String to)
		{
			byte[] block = new byte[blockSize];

			try
			{
				Int32 read = session.t(block);

				if (read > 0)
				{
					Boolean[] cancel = new Boolean[1];

					NotifyFileProgress(session.V, session.S, session.p, session.dpj, session.i(), Buffers.Empty2, cancel);

					if (cancel[0])
					{
						CloseTransfer(session, to, false, true);
					}
					else
					{
						session.r = NextIqId();

						String request = "<iq from='" + GetFromAddress() + "' to='" + EscapeXml((to.Length > 0) ? to : GetServerHost()) + "' id='" + session.r + "' type='set'><data xmlns='http://jabber.org/protocol/ibb' sid='" + EscapeXml(session.S) + "' seq='" + session.dpk + "'>" + StringHelper.WN(StringHelper.d(block, 0, read, false)) + "</data></iq>";

						// seq is taken from dpk before it is incremented, so the first block
						// carries the value dpk started with.
						session.dpk++;

						SendXml(request);
					}
				}
				else
				{
					CloseTransfer(session, to, true, true);
				}
			}
			catch (System.IO.IOException ex)
			{
				CloseTransfer(session, to, false, true);

				ReportError(611, "Read file error: " + ProtocolException.K(ex));
			}
		}

		/// <summary>
		/// Finds the session by its sid among direction 1 sessions, the ones created for incoming
		/// offers. An unknown sid gets 612 and item-not-found. open prepares the target with
		/// session.B, data is written through session.i, and close ends the transfer as successful.
		/// Every path that does not return early is acknowledged with an empty result.
		/// </summary>
		private void HandleIbb(String id, String from)
		{
			if (from == null || from.Length <= 0)
			{
				from = GetServerHost();
			}

			FileTransferSession session = FindTransfer(stanzaReader.JE("sid"), true, 1);

			if (session == null)
			{
				ReportError(612, "XMPP file transfer protocol error: Unknown file transfer session.");

				SendIqError(id, from, "item-not-found");

				return;
			}

			if (IsElement("open"))
			{
				try
				{
					session.B(fileSaveFolder, receiveStream, overwrite);
				}
				catch (ProtocolException ex)
				{
					SendIqError(id, from, "not-acceptable");

					CloseTransfer(session, from, false, false);

					ReportError(ex.m(), ex.l());

					return;
				}
			}
			else if (IsElement("data"))
			{
				byte[] data = StringHelper.l(stanzaReader.TF());

				Boolean[] cancel = new Boolean[1];

				// The byte total passed to the listener includes this chunk. The listener gets the
				// data itself only when session.I is null, otherwise empty data.
				NotifyFileProgress(session.V, session.S, session.p, session.dpj + data.Length, session.C(session.dpj + data.Length), (session.I == null) ? data : Buffers.Empty2, cancel);

				if (cancel[0])
				{
					SendIqError(id, from, "not-acceptable");

					CloseTransfer(session, from, false, false);

					return;
				}
				else
				{
					try
					{
						session.i(data);
					}
					catch (System.IO.IOException ex)
					{
						SendIqError(id, from, "not-acceptable");

						CloseTransfer(session, from, false, false);

						ReportError(611, "Write file error: " + ProtocolException.K(ex));

						return;
					}
				}
			}
			else if (IsElement("close"))
			{
				CloseTransfer(session, from, true, true);
			}

			SendXml("<iq from='" + GetFromAddress() + "' to='" + EscapeXml(from) + "' id='" + EscapeXml(id) + "' type='result'/>");
		}

		/// <summary>
		/// Always asks FinishTransfer to send an IBB close when the session has dpl set.
		/// </summary>
		private void CloseTransfer(FileTransferSession session, String to, Boolean success, Boolean throwOnError)
		{
			FinishTransfer(session, to, success, throwOnError, true);
		}

		/// <summary>
		/// When dpl is set, it is cleared, a new iq id is taken and, with sendClose, an IBB close
		/// is sent; send errors are ignored. K(cfn) then closes the session. An IO failure forces
		/// success to false and throws when throwOnError is set, but the finally block still
		/// notifies the listener and removes the session first. Example: success true with dpj 8192
		/// of P 10000 is reported as failure.
		/// </summary>
		private void FinishTransfer(FileTransferSession session, String to, Boolean success, Boolean throwOnError, Boolean sendClose)
		{
			if (session != null)
			{
				try
				{
					if (session.dpl)
					{
						session.dpl = false;

						session.r = NextIqId();

						if (sendClose)
						{
							String request = "<iq from='" + GetFromAddress() + "' to='" + EscapeXml((to.Length > 0) ? to : GetServerHost()) + "' id='" + session.r + "' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='" + EscapeXml(session.S) + "'/></iq>";

							SendXml(request);
						}
					}
				}
				catch (ProtocolException)
				{
				}

				try
				{
					session.K(cfn);
				}
				catch (System.IO.IOException ex)
				{
					success = false;

					if (throwOnError)
					{
						throw new ProtocolException(ex);
					}
				}
				finally
				{
					NotifyFileClosed(session.V, session.S, session.p, success && !(session.dpj < session.P));

					lock (s)
					{
						if (fileTransfers.Contains(session))
						{
							fileTransfers.JM(session);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first session whose r (or S, when bySessionId is set) equals id and whose V
		/// equals direction. A direction of -1 accepts any. Returns null when none matches.
		/// </summary>
		private FileTransferSession FindTransfer(String id, Boolean bySessionId, Int32 direction)
		{
			for (Int32 i = 0; i < fileTransfers.Count; i++)
			{
				FileTransferSession session = (FileTransferSession)fileTransfers[i];

				if (!bySessionId && session.r.Equals(id))
				{
					if (direction == -1 || session.V == direction)
					{
						return session;
					}
				}
				else if (bySessionId && session.S.Equals(id))
				{
					if (direction == -1 || session.V == direction)
					{
						return session;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// A set is an incoming offer. It needs an si/file element and a stream-method field whose
		/// XML contains the IBB namespace, otherwise an error iq is sent. The listener can rename
		/// or refuse; an empty name closes the session and throws 611. Accepting answers with IBB
		/// selected and stores the session. A result is the peer accepting our offer: after the IBB
		/// check it sends an IBB open with blockSize and sets dpl, so FinishTransfer later sends a
		/// close.
		/// </summary>
		private void HandleStreamInitiation(String id, String type, String from)
		{
			if (from == null || from.Length <= 0)
			{
				from = GetServerHost();
			}

			FileTransferSession session = null;

			String reply = "";

			if (StringHelper.SQ(type, "set"))
			{
				session = new FileTransferSession(1);

				session.S = stanzaReader.JE("id");

				if (!stanzaReader.mK("/iq/si/file"))
				{
					SendIqError(id, from, "");

					return;
				}

				stanzaReader.mn("/iq/si/file/range");

				session.p = stanzaReader.JE("name");

				session.h = stanzaReader.JE("date");

				session.r = id;

				// The size attribute is converted with StringHelper.WX and kept in session.P.
				session.P = StringHelper.WX(stanzaReader.JE("size"));

				if (!stanzaReader.mK("/iq/si/feature/x/field"))
				{
					ReportError(611, "XMPP file transfer protocol error: Miss field element.");

					SendIqError(id, from, "");

					return;
				}
				else if (stanzaReader.TO().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0)
				{
					ReportError(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");

					SendIqError(id, from, "service-unavailable");

					return;
				}

				String[] fileName = new String[]
				{
					session.p
				};

				Boolean[] accept = new Boolean[]
				{
					true
				};

				NotifyFileRequest(session.V, session.S, from, fileName, session.h, session.P, accept);

				session.p = fileName[0];

				if (!accept[0] || session.p == null || session.p.Length <= 0)
				{
					SendIqError(id, from, "not-acceptable");

					CloseTransfer(session, from, false, false);

					if (session.p == null || session.p.Length <= 0)
					{
						throw new ProtocolException(611, "Cannot send file: filename cannot be empty.");
					}

					return;
				}

				reply = "<iq type='result' id='" + EscapeXml(id) + "' to='" + EscapeXml(from) + "' from='" + GetFromAddress() + "'>" + "<si xmlns='http://jabber.org/protocol/si'>" + "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature>" + "</si></iq>";

				SendXml(reply);

				lock (s)
				{
					fileTransfers.Add(session);
				}
			}
			else if (StringHelper.SQ(type, "result"))
			{
				session = FindTransfer(id, false, 0);

				if (session == null)
				{
					ReportError(612, "XMPP file transfer protocol error: Unknown file transfer session.");

					SendIqError(id, from, "item-not-found");

					return;
				}

				if (!stanzaReader.mK("/iq/si/feature/x/field") || stanzaReader.TO().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0)
				{
					SendIqError(id, from, "service-unavailable");

					ReportError(611, "Unsupported file transfer protocol.");

					CloseTransfer(session, from, false, true);

					return;
				}

				session.r = NextIqId();

				reply = "<iq type='set' id='" + session.r + "' to='" + EscapeXml(from) + "' from='" + GetFromAddress() + "'>" + "<open xmlns='http://jabber.org/protocol/ibb' sid='" + EscapeXml(session.S) + "' block-size='" + blockSize + "'/>" + "</iq>";

				SendXml(reply);

				session.dpl = true;
			}
		}

		/// <summary>
		/// With an empty or null condition, the error iq carries no error child. Otherwise a
		/// cancel-type error holding that stanza condition is added.
		/// </summary>
		private void SendIqError(String id, String to, String condition)
		{
			String reply = "<iq from='" + GetFromAddress() + "' to='" + EscapeXml(to) + "' id='" + EscapeXml(id) + "' type='error'>";

			if (condition != null && condition.Length > 0)
			{
				reply = reply + "<error type='cancel'><";

				reply = reply + condition;

				reply = reply + " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}

			reply = reply + "</iq>";

			SendXml(reply);
		}

		/// <summary>
		/// Only get requests are answered. The reply lists disco#info, SI file transfer, IBB and
		/// jingle, and receipts only while delivery receipts are enabled.
		/// </summary>
		private void HandleDiscoInfo(String id, String type, String from)
		{
			if (StringHelper.SQ(type, "get"))
			{
				String reply = "<iq type='result' id='" + EscapeXml(id) + "' to='" + EscapeXml((from.Length > 0) ? from : GetServerHost()) + "' from='" + GetFromAddress() + "'>" + "<query xmlns='http://jabber.org/protocol/disco#info'><feature var='http://jabber.org/protocol/disco#info'/><feature var='http://jabber.org/protocol/si/profile/file-transfer'/><feature var='http://jabber.org/protocol/ibb'/><feature var='urn:xmpp:jingle:1'/>";

				if (deliveryReceiptsEnabled)
				{
					reply = reply + "<feature var='urn:xmpp:receipts'/>";
				}

				reply = reply + "</query>" + "</iq>";

				SendXml(reply);
			}
		}

		/// <summary>
		/// A result replaces the whole roster; a set merges each item through UpdateRosterItem.
		/// NotifyRosterUpdated fires for every type, including when no item was parsed.
		/// </summary>
		private void HandleRoster(String type)
		{
			Int32 count = stanzaReader.TC().Count;

			if (StringHelper.SQ(type, "result"))
			{
				roster.Clear();
			}

			for (Int32 i = 0; i < count; i++)
			{
				RosterItem item = ReadRosterItem(i);

				if (StringHelper.SQ(type, "result"))
				{
					roster.Add(item);
				}
				else if (StringHelper.SQ(type, "set"))
				{
					UpdateRosterItem(item);
				}
			}

			NotifyRosterUpdated();
		}

		/// <summary>
		/// Takes a 0-based index and moves to the 1-based child. A child that is not an item raises
		/// 603. Each group child is appended to item.R with a comma before every group after the
		/// first, so groups Friends and Work give "Friends,Work".
		/// </summary>
		private RosterItem ReadRosterItem(Int32 index)
		{
			RosterItem item = new RosterItem(this);

			stanzaReader.mY("[" + (index = index + 1) + "]");

			if (!IsElement("item"))
			{
				String message = "XML data is invalid: expected \"item\" tag but found \"" + stanzaReader.TW() + "\".";

				throw new ProtocolException(603, message);
			}

			item.I = CreateAddress(stanzaReader.JE("jid"));

			item.dpm = stanzaReader.JE("name");

			item.S = stanzaReader.JE("ask");

			item.w = stanzaReader.JE("nickname");

			String subscription = stanzaReader.JE("subscription");

			// A subscription value not in the table leaves item.dpn at the value RosterItem starts
			// with.
			for (Int32 i = 0; i < rosterSubscriptionValues.Length; i++)
			{
				if (StringHelper.SQ(subscription, rosterSubscriptionValues[i]))
				{
					item.dpn = i;
				}
			}

			Int32 count = stanzaReader.TC().Count;

			for (Int32 i = 1; i <= count; i++)
			{
				stanzaReader.mY("[" + i + "]");

				if (!IsElement("group"))
				{
					String message = "XML data is invalid: expected \"group\" tag but found \"" + stanzaReader.TW() + "\".";

					throw new ProtocolException(603, message);
				}

				item.R = item.R + ((i > 1) ? "," : "") + stanzaReader.TF();

				stanzaReader.mY("..");
			}

			// Steps back to the query element so the caller's next index resolves from there.
			stanzaReader.mY("..");

			return item;
		}

		/// <summary>
		/// Looks up the item with RosterItem.Equals. A non-remove entry is appended as a
		/// placeholder when not found and then replaces that slot. A remove entry is ignored when
		/// not found. Otherwise it is stored and the listener is notified before RemoveAt, so
		/// GetRosterItem at that index still returns it during the callback.
		/// </summary>
		private void UpdateRosterItem(RosterItem item)
		{
			Int32 index = 0;

			for (; index < GetRosterCount(); index++)
			{
				if (GetRosterItem(index).Equals(item))
				{
					break;
				}
			}

			if (item.dpn != 4)
			{
				if (index == GetRosterCount())
				{
					roster.Add(new RosterItem(this));
				}

				SetRosterItem(index, item);

				NotifyRosterChanged(index);
			}
			else
			{
				if (index == roster.Count)
				{
					return;
				}

				SetRosterItem(index, item);

				NotifyRosterChanged(index);

				roster.RemoveAt(index);
			}
		}

		/// <summary>
		/// Runs the stream id followed by the password through StringHelper.d with 7 and then 8,
		/// and returns the result of StringHelper.WN. It depends on streamId, so it must run after
		/// the current stream's header has arrived.
		/// </summary>
		private String ComputeDigest()
		{
			byte[] data = StringHelper.WM(streamId + password);

			data = StringHelper.d(7, data);

			data = StringHelper.d(8, data);

			return StringHelper.WN(data);
		}

		/// <summary>
		/// Non-null from zlib negotiation until CloseXmlStream or OnSocketClosed. SendXml and
		/// OnDataReceived pass every byte through it while it is set.
		/// </summary>
		private DeflateCodec2 compressor;

		private ByteSink sendStream;

		private ByteSink receiveStream;

		private String sendFileOption = "";

		private Boolean overwrite;

		private Boolean deliveryReceiptsEnabled;

		/// <summary>
		/// Set to 0 or 1 by PerformLogin and moved through 2 and 3 by OnStateChanged.
		/// </summary>
		private Int32 sslState;

		private ObjectList2 fileTransfers = new ObjectList2();

		/// <summary>
		/// Default size of each in-band data block and of the block-size announced in the IBB open.
		/// </summary>
		private Int32 blockSize = 4096;

		private String deliveryReceiptId = "";

		/// <summary>
		/// Decompresses each received chunk when compression is active, then writes the decoded
		/// text to incomingStream. Parse errors go to qU and are not thrown to the caller.
		/// </summary>
		public override void OnDataReceived(Byte[] data, Boolean last)
		{
			try
			{
				if (compressor != null)
				{
					data = compressor.Decompress(data, 0, data.Length);
				}

				incomingStream.hY(ResponseDecoder.l(data));
			}
			catch (ProtocolException ex)
			{
				qU(ex);
			}
		}

		/// <summary>
		/// A stream without version 1.0 is treated as legacy: both AuthIQ methods are offered, and
		/// featuresReceived is set here because no features element will follow.
		/// </summary>
		public void OnStreamOpened(String xml)
		{
			ReportStatus(1, xml);

			streamId = incomingStream.JE("id");

			if (incomingStream.JE("version").Equals("1.0"))
			{
				streamVersion = 1;
			}
			else
			{
				serverAuthMethods.Add("AuthIQ/Plaintext");

				serverAuthMethods.Add("AuthIQ/Digest");

				featuresReceived = true;
			}

			streamHeaderReceived = true;
		}

		/// <summary>
		/// A closing stream tag from the server also closes this side, so streamOpen turns false.
		/// </summary>
		public void OnStreamClosed(String xml)
		{
			ReportStatus(1, xml);

			CloseXmlStream();
		}

		/// <summary>
		/// Loads the stanza and decides whether it is the awaited reply. With expectations, it
		/// matches when some entry i has both the namespace and the name. With empty expectations,
		/// an iq matches only when its id equals lastIqId and its type is result, while any non-iq
		/// stanza matches. After dispatch, handler exceptions go to qU for the awaited stanza and
		/// to YT otherwise. The wait is cleared only after the handler has run, so effects such as
		/// a bound JID or a new roster are in place when SendAndExpect resumes.
		/// </summary>
		public void OnXmlReceived(String xml)
		{
			base.J = xml;

			ReportStatus(1, xml);

			stanzaReader.GM(xml, true);

			String name = stanzaReader.TW();

			String rootName = stanzaReader.Tb();

			String ns = stanzaReader.TG();

			Boolean matched = false;

			if (awaitingResponse)
			{
				if ((expectedElements != null && expectedElements.Length != 0) || (expectedNamespaces != null && expectedNamespaces.Length != 0))
				{
					for (Int32 i = 0; i < expectedNamespaces.Length && !matched; i++)
					{
						if (StringHelper.SQ(ns, expectedNamespaces[i]))
						{
							matched = StringHelper.SQ(name, expectedElements[i]);
						}
					}
				}
				else
				{
					stanzaReader.mY("/");

					if (IsElement("iq"))
					{
						String iqId = stanzaReader.JE("id");

						String iqType = stanzaReader.JE("type");

						matched = StringHelper.SQ(iqId, lastIqId) && StringHelper.SQ(iqType, "result");
					}
					else
					{
						matched = true;
					}
				}
			}

			try
			{
				if (StringHelper.SQ(name, "stream:features"))
				{
					HandleFeatures();
				}
				else if (StringHelper.SQ(name, "presence"))
				{
					HandlePresence();
				}
				else if (StringHelper.SQ(name, "message"))
				{
					HandleMessage();
				}
				else if (StringHelper.SQ(name, "iq"))
				{
					HandleIq();
				}
				else if (StringHelper.SQ(name, "stream:error") && !matched)
				{
					HandleStreamError(false);
				}
				else if (StringHelper.SQ(rootName, "stream:stream"))
				{
					String message = "XML data is invalid: encountered unknown root element tag \"" + stanzaReader.TW() + "\".";

					qU(new ProtocolException(603, message));
				}
			}
			catch (ProtocolException ex)
			{
				if (matched)
				{
					qU(ex);
				}
				else
				{
					YT(ex);
				}
			}

			if (awaitingResponse && matched)
			{
				expectedElements = expectedNamespaces = null;

				awaitingResponse = false;
			}

			CollectionHelper.W(s);
		}

		/// <summary>
		/// This method and the ones that follow forward their arguments to the listener and do
		/// nothing when the owner did not implement IXmppListener.
		/// </summary>
		public void NotifyRosterChanged(Int32 index)
		{
			if (listener != null)
			{
				listener.Ib(index);
			}
		}

		public override void ReportWarning(String host, Int32 code, String message, String extra)
		{
			if (listener != null)
			{
				listener.Uz(host, code, message);
			}
		}

		/// <summary>
		/// For code 0, the sslState sequence decides whether the event reaches the listener. From 1
		/// it moves to 2 without forwarding; from 2 it moves to 3 and forwards; from 0 it moves
		/// straight to 3 and forwards; at 3 it is dropped. With implicit SSL, the first code 0 is
		/// therefore skipped and the second one forwarded.
		/// </summary>
		public override void OnStateChanged(Int32 code, String description)
		{
			if (code == 0)
			{
				switch (sslState)
				{
				case 0:
					sslState = 3;
					break;
				case 1:
					sslState = 2;
					return;
				case 2:
					sslState = 3;
					break;
				case 3:
					return;
				}
			}

			if (listener != null)
			{
				listener.Fh(code, description);
			}
		}

		/// <summary>
		/// Finishes and drops the compressor so that a reconnect starts uncompressed.
		/// </summary>
		public override void OnSocketClosed(Int32 code, String description)
		{
			if (compressor != null)
			{
				compressor.Finish();

				compressor = null;
			}

			if (listener != null)
			{
				listener.FL(code, description);
			}
		}

		public override void NotifyDisconnected()
		{
			if (listener != null)
			{
				listener.YT();
			}
		}

		public override void ReportError(Int32 code, String description)
		{
			if (listener != null)
			{
				listener.FI(code, description);
			}
		}

		public void NotifyMessage(String id, String from, Int32 messageType, String subject, String thread, String body, String html, String other)
		{
			if (listener != null)
			{
				XmppAddress address = new XmppAddress(from);

				listener.F(id, address.N, address.r, address.I, messageType, subject, thread, body, html, other);
			}
		}

		public override void ReportStatus(Int32 direction, String message)
		{
			if (listener != null)
			{
				listener.FY(direction, message);
			}
		}

		public void NotifyIqReceived(String iq, String id, String from, String type, Boolean[] handled)
		{
			if (listener != null)
			{
				listener.OI(iq, id, from, type, handled);
			}
		}

		public void NotifyRosterUpdated()
		{
			if (listener != null)
			{
				listener.Yw();
			}
		}

		public void NotifyPresence(String from, Int32 code, String status)
		{
			if (listener != null)
			{
				XmppAddress address = new XmppAddress(from);

				listener.OL(address.N, address.r, address.I, code, status);
			}
		}

		public void NotifySubscriptionRequest(String from, Boolean[] accept)
		{
			if (listener != null)
			{
				XmppAddress address = new XmppAddress(from);

				listener.Ga(address.N, address.r, accept);
			}
		}

		private IXmppListener listener;

		public void NotifyFileRequest(Int32 direction, String sessionId, String jid, String[] fileName, String date, Int64 size, Boolean[] accept)
		{
			if (listener != null)
			{
				XmppAddress address = new XmppAddress(jid);

				listener.V(direction, sessionId, address.N, address.r, address.I, fileName, date, size, accept);
			}
		}

		public void NotifyFileProgress(Int32 direction, String sessionId, String fileName, Int64 bytesTransferred, Int32 percentDone, byte[] data, Boolean[] cancel)
		{
			if (listener != null)
			{
				listener.h(direction, sessionId, fileName, bytesTransferred, percentDone, data, cancel);
			}
		}

		public void NotifyFileClosed(Int32 direction, String sessionId, String fileName, Boolean success)
		{
			if (listener != null)
			{
				listener.rn(direction, sessionId, fileName, success);
			}
		}

		/// <summary>
		/// Replaces the five XML special characters with entities and copies every other character.
		/// Example: a&lt;b&amp;'c' becomes a&amp;lt;b&amp;amp;&amp;apos;c&amp;apos;. A null text
		/// throws.
		/// </summary>
		private String EscapeXml(String text)
		{
			EdiValueSink result = new EdiValueSink();

			for (Int32 i = 0; i < text.Length; i++)
			{
				Char c = text[i];

				switch (c)
				{
				case '<':
					result.pa("&lt;");
					break;
				case '>':
					result.pa("&gt;");
					break;
				case '\'':
					result.pa("&apos;");
					break;
				case '"':
					result.pa("&quot;");
					break;
				case '&':
					result.pa("&amp;");
					break;
				default:
					result.pa(c);
					break;
				}
			}

			return result.pq();
		}

		/// <summary>
		/// AppendText and AppendChar skip a null buffer, so callbacks can write to whichever of the
		/// two buffers exists.
		/// </summary>
		private static void AppendText(EdiValueSink buffer, String text)
		{
			if (buffer != null)
			{
				buffer.pa(text);
			}
		}

		private static void AppendChar(EdiValueSink buffer, Char c)
		{
			if (buffer != null)
			{
				buffer.pa(c);
			}
		}

		public void WriteText(String text)
		{
			Boolean lastWasSpace = false;

			// Whether the first space of this text counts as part of a run depends on the last
			// character of previousText.
			if (previousText.Length > 0)
			{
				Char last = previousText[previousText.Length - 1];

				if ((last == ' ') || (last == '\n'))
				{
					lastWasSpace = true;
				}
			}

			for (Int32 i = 0; i < text.Length; i++)
			{
				Char c = text[i];

				switch (c)
				{
				case '\n':
				case '\r':
				case '\t':
					{
						break;
					}

				case ' ':
					{
						AppendChar(htmlBuffer, c);

						if (inPreformatted)
						{
							AppendChar(plainTextBuffer, c);

							lastWasSpace = true;
						}
						else if (lastWasSpace)
						{
							lastWasSpace = true;
							break;
						}
						else
						{
							AppendChar(plainTextBuffer, ' ');

							lastWasSpace = true;
							break;
						}

						break;
					}

				case '\u0001':
					{
						AppendChar(plainTextBuffer, '<');
						lastWasSpace = false;
						AppendText(htmlBuffer, "&lt;");

						break;
					}

				case '\u0002':
					{
						AppendChar(plainTextBuffer, '>');
						lastWasSpace = false;
						AppendText(htmlBuffer, "&gt;");

						break;
					}

				case '\u0003':
					{
						AppendChar(plainTextBuffer, '&');
						lastWasSpace = false;
						AppendText(htmlBuffer, "&amp;");

						break;
					}

				case '\u0004':
					{
						AppendChar(plainTextBuffer, ' ');
						lastWasSpace = true;
						AppendText(htmlBuffer, "&nbsp;");

						break;
					}

				case '\u0005':
					{
						AppendChar(plainTextBuffer, '"');
						lastWasSpace = false;
						AppendText(htmlBuffer, "&quot;");

						break;
					}

				default:
					{
						AppendChar(plainTextBuffer, c);
						lastWasSpace = false;
						AppendChar(htmlBuffer, c);

						break;
					}
				}
			}
		}

		public void OnUnknownAttribute(String name, String value)
		{
		}

		public void qh(String text)
		{
		}

		/// <summary>
		/// Adds a single plain-text space only when previousText is non-empty and does not already
		/// end in a space or newline. The raw whitespace always goes to the HTML buffer.
		/// </summary>
		public void WriteSpace(String text)
		{
			if (previousText.Length > 0)
			{
				Char last = previousText[previousText.Length - 1];
				
				if ((last != ' ') && (last != '\n'))
				{
					AppendChar(plainTextBuffer, Convert.ToChar(' '));
				}
			}

			AppendText(htmlBuffer, text);
		}

		public void ResolveEntity(String entity, String[] value)
		{
			if (StringHelper.SQ(entity, "lt"))
			{
				value[0] = "\u0001";
			}
			else if (StringHelper.SQ(entity, "gt"))
			{
				value[0] = "\u0002";
			}
			else if (StringHelper.SQ(entity, "amp"))
			{
				value[0] = "\u0003";
			}
			else if (StringHelper.SQ(entity, "nbsp"))
			{
				value[0] = "\u0004";
			}
			else if (StringHelper.SQ(entity, "quot"))
			{
				value[0] = "\u0005";
			}
		}

		/// <summary>
		/// Rebuilds the start tag with its attributes in the HTML buffer. A value is wrapped in
		/// single quotes when IndexOf finds a double quote after its first character, otherwise in
		/// double quotes. Placeholders in values are turned back into entities. Plain text gets two
		/// CRLF before P, one CRLF before the block tags listed below, and two spaces before cells
		/// and list items; LI, DT and DD get both.
		/// </summary>
		public void WriteStartElement(string ns, string prefix, String name, Boolean empty)
		{
			AppendText(htmlBuffer, "<" + name);

			if (StringHelper.SQ(name, "PRE"))
			{
				inPreformatted = true;
			}

			for (Int32 i = 0; i < htmlReader.dlb.Count; i++)
			{
				XmlAttributeInfo attribute = (XmlAttributeInfo)htmlReader.dlb[i];

				String attributeName = attribute.A();

				String attributeValue = attribute.u();

				AppendText(htmlBuffer, " " + attributeName);

				if (attributeValue.Length > 0)
				{
					// Example: the value say "hi" has its quote at position 4, so it is written as
					// ='say "hi"'.
					Char quote = (attributeValue.IndexOf("\"", StringComparison.Ordinal) > 0) ? '\'' : '"';

					AppendText(htmlBuffer, "=" + quote);

					Char[] chars = attributeValue.ToCharArray();

					for (Int32 j = 0; j < chars.Length; j++)
					{
						switch (chars[j])
						{
						case '\u0001':
							AppendText(htmlBuffer, "&lt;");
							break;
						case '\u0002':
							AppendText(htmlBuffer, "&gt;");
							break;
						case '\u0003':
							AppendText(htmlBuffer, "&amp;");
							break;
						case '\u0004':
							AppendText(htmlBuffer, "&nbsp;");
							break;
						case '\u0005':
							AppendText(htmlBuffer, "&quot;");
							break;
						default:
							AppendChar(htmlBuffer, chars[j]);
							break;
						}
					}

					AppendChar(htmlBuffer, quote);
				}
			}

			AppendText(htmlBuffer, ">");

			if (StringHelper.SQ(name, "P"))
			{
				AppendText(plainTextBuffer, "\r\n\r\n");
			}
			else if (StringHelper.SQ(name, "BR") || StringHelper.SQ(name, "LI") || StringHelper.SQ(name, "DT") || StringHelper.SQ(name, "DD") || StringHelper.SQ(name, "UL") || StringHelper.SQ(name, "H1") || StringHelper.SQ(name, "H2") || StringHelper.SQ(name, "H3") || StringHelper.SQ(name, "H4") || StringHelper.SQ(name, "H5") || StringHelper.SQ(name, "H6") || StringHelper.SQ(name, "H7") || StringHelper.SQ(name, "H8") || StringHelper.SQ(name, "H9") || StringHelper.SQ(name, "DIV") || StringHelper.SQ(name, "OL") || StringHelper.SQ(name, "TR"))
			{
				AppendText(plainTextBuffer, "\r\n");
			}

			if (StringHelper.SQ(name, "TD") || StringHelper.SQ(name, "TH") || StringHelper.SQ(name, "LI") || StringHelper.SQ(name, "DT") || StringHelper.SQ(name, "DD"))
			{
				AppendText(plainTextBuffer, "  ");
			}
		}

		/// <summary>
		/// Leaving PRE switches whitespace collapsing back on before the end tag is written to the
		/// HTML buffer only.
		/// </summary>
		public void WriteEndElement(string ns, string prefix, String name, Boolean empty)
		{
			if (StringHelper.SQ(name, "PRE"))
			{
				inPreformatted = false;
			}

			AppendText(htmlBuffer, "</" + name + ">");
		}

		/// <summary>
		/// The processing instruction, comment, section and doctype callbacks reproduce their
		/// markup in the HTML buffer only. Plain text gets nothing from them.
		/// </summary>
		public void WriteProcessingInstruction(String text)
		{
			AppendText(htmlBuffer, "<?" + text + ">");
		}

		public void WriteComment(String text)
		{
			AppendText(htmlBuffer, "<!--" + text + "-->");
		}

		public void WriteEvdeFen(String name, String text)
		{
			AppendText(htmlBuffer, "<![ " + name + " [" + text + "]]>");
		}

		public void WriteDocType(String text)
		{
			AppendText(htmlBuffer, "<!" + text + ">");
		}
	}
}
