using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace DataAccess
{
	/// <summary>
	/// The XMPP control.
	/// </summary>
	internal sealed class XmppClient : StreamConnection, IEdiWriter
	{
		/// <summary>
		/// Parser of the outgoing XML stream.
		/// </summary>
		private StreamHandler outputParser;

		/// <summary>
		/// Parser of the incoming XML stream.
		/// </summary>
		private StreamHandler inputParser;

		/// <summary>
		/// Parser of the received stanzas.
		/// </summary>
		private XmlTextParser responseParser;

		/// <summary>
		/// Parser of html content.
		/// </summary>
		private XmlTextParser htmlParser;

		/// <summary>
		/// Indicates whether the XML streams are opened.
		/// </summary>
		private bool streamOpen;

		/// <summary>
		/// Indicates whether the server stream header was received.
		/// </summary>
		private bool streamStarted;

		/// <summary>
		/// The protocol version.
		/// </summary>
		private int streamVersion;

		/// <summary>
		/// Whether the server requires resource binding.
		/// </summary>
		private bool bindRequired;

		/// <summary>
		/// Whether the server requires an IM session.
		/// </summary>
		private bool sessionRequired;

		/// <summary>
		/// Whether to stop reading the SASL mechanisms.
		/// </summary>
		private bool skipMechanisms;

		/// <summary>
		/// Whether to ignore presence.
		/// </summary>
		private bool ignorePresence;

		/// <summary>
		/// Use compression?
		/// </summary>
		private bool useCompression;

		/// <summary>
		/// Whether the server offers TLS.
		/// </summary>
		private bool tlsAvailable;

		/// <summary>
		/// Whether the stream target was set from the host.
		/// </summary>
		private bool domainDefaulted;

		/// <summary>
		/// Whether the available presence was sent.
		/// </summary>
		private bool available;

		/// <summary>
		/// The plain text of the parsed html.
		/// </summary>
		private TextBuffer2 plainText;

		/// <summary>
		/// The rebuilt html.
		/// </summary>
		private TextBuffer2 htmlText;

		/// <summary>
		/// Parse html?
		/// </summary>
		private bool parseHtml;

		/// <summary>
		/// Whether the parser is inside a PRE element.
		/// </summary>
		private bool inPre;

		/// <summary>
		/// The last generated iq id.
		/// </summary>
		private int iqCounter;

		/// <summary>
		/// The last generated message id.
		/// </summary>
		private int messageCounter;

		/// <summary>
		/// Indicates whether received 'stream:features'.
		/// </summary>
		private bool featuresReceived;

		/// <summary>
		/// Whether a response is awaited.
		/// </summary>
		private bool awaitingResponse;

		/// <summary>
		/// Expected element names.
		/// </summary>
		private string[] expectedNames;

		/// <summary>
		/// Expected element namespaces.
		/// </summary>
		private string[] expectedNamespaces;

		/// <summary>
		/// Compression processor.
		/// </summary>
		private Compressor compressor;

		/// <summary>
		/// The event listener.
		/// </summary>
		private IXmppEvents events;

		/// <summary>
		/// Used to send file.
		/// </summary>
		private DataStream sendStream;

		/// <summary>
		/// Used to receive file.
		/// </summary>
		private DataStream receiveStream;

		/// <summary>
		/// Whether overwrite a existing file or not.
		/// </summary>
		private bool overwrite;

		/// <summary>
		/// Whether send message delivery receipts or not.
		/// </summary>
		private bool deliveryReceipts;

		/// <summary>
		/// The connection mode.
		/// </summary>
		private int connectMode;

		/// <summary>
		/// Parse authentication methods.
		/// </summary>
		/// <param name="methods">The auth methods.</param>
		/// <returns>The list of auth method.</returns>
		public static string[] FilterKnownMethods(string methods)
		{
			if (methods.Equals("*"))
			{
				return AllAuthMethods;
			}

			var list = StringUtil2.M(methods, ",", true);
			var ret = new ObjectList3();

			for (var i = 0; i < list.Length; i++)
			{
				var method = list[i];
				for (var j = 0; j < AllAuthMethods.Length; j++)
				{
					if (StringUtil2.Gd(method, AllAuthMethods[j]))
					{
						ret.Add(AllAuthMethods[j]);
					}
				}
			}

			return (string[])ret.ToArray(typeof(string));
		}

		/// <summary>
		/// Retrieve the roster after login?
		/// </summary>
		private bool retrieveRoster = true;

		/// <summary>
		/// The current user.
		/// </summary>
		private Jid jid = new Jid("", "", "");

		/// <summary>
		/// The auth id.
		/// </summary>
		private string authorizationIdentity = "";

		/// <summary>
		/// Domain
		/// </summary>
		private string domain = "";

		/// <summary>
		/// The stream target.
		/// </summary>
		private string streamTarget = "";

		/// <summary>
		/// The server.
		/// </summary>
		private string server = "";

		/// <summary>
		/// The password.
		/// </summary>
		private string password = "";

		/// <summary>
		/// The rspauth value of the digest authentication.
		/// </summary>
		private string rspAuth = "";

		/// <summary>
		/// The stream id.
		/// </summary>
		private string streamId = "";

		/// <summary>
		/// Buddy Status Index
		/// </summary>
		private int presenceShow = 1;

		/// <summary>
		/// Buddy Status Description
		/// </summary>
		private string presenceStatus = StatusDescriptions[1];

		/// <summary>
		/// Authentication methods.
		/// </summary>
		private string[] authMethods = AllAuthMethods;

		/// <summary>
		/// Authentication methods to use for IQ authentication.
		/// </summary>
		private string[] defaultAuthMethods = new string[] { "AuthIQ/Digest", "AuthIQ/Plaintext" };

		/// <summary>
		/// The list of authentication mechanisms offered by the server.
		/// </summary>
		private ObjectList3 serverMechanisms = new ObjectList3();

		/// <summary>
		/// The list of compression methods offered by the server.
		/// </summary>
		private ObjectList3 compressionMethods = new ObjectList3();

		/// <summary>
		/// The registration fields.
		/// </summary>
		private Hashtable registrationFields = new Hashtable();

		/// <summary>
		/// Buddies.
		/// </summary>
		private ObjectList3 buddies = new ObjectList3();

		/// <summary>
		/// Raw XML.
		/// </summary>
		private TextBuffer2 rawXml = new TextBuffer2();

		/// <summary>
		/// The last text.
		/// </summary>
		private string lastText = "";

		/// <summary>
		/// The XML of the message being processed.
		/// </summary>
		private string currentXml = "";

		/// <summary>
		/// The delay time stamp.
		/// </summary>
		private string delayStamp = "";

		/// <summary>
		/// The error codes to 'fire' as message.
		/// </summary>
		private string fireAsMessage = "";

		/// <summary>
		/// The last generated id.
		/// </summary>
		private string lastId = "";

		/// <summary>
		/// Indicates whether to send back a subscription response.
		/// </summary>
		private bool sendSubscriptionResponse = true;

		/// <summary>
		/// The access token.
		/// </summary>
		private string accessToken = "";

		/// <summary>
		/// The client id.
		/// </summary>
		private string clientId = "";

		/// <summary>
		/// Escape file name and user group name.
		/// </summary>
		private bool escapeNameAndGroup = true;

		/// <summary>
		/// The local file to send.
		/// </summary>
		private string targetPath = "";

		/// <summary>
		/// The path to save a received file.
		/// </summary>
		private string savePath = "";

		/// <summary>
		/// The comment of a sent file.
		/// </summary>
		private string attachComment = "";

		/// <summary>
		/// The current file transfer sessions.
		/// </summary>
		private ObjectList3 sessions = new ObjectList3();

		/// <summary>
		/// The IBB block size.
		/// </summary>
		private int blockSize = 4096;

		/// <summary>
		/// The received message id.
		/// </summary>
		private string receiptId = "";

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="controller">The controller.</param>
		public XmppClient(object parent, object controller)
			: base(parent, controller)
		{
			if (parent is IXmppEvents)
			{
				this.events = (IXmppEvents)parent;
			}

			TextEncoder.D("utf-8");
			TextEncoder.T("utf-8");

			this.outputParser = new StreamHandler(null, controller);
			this.outputParser.SetCollectNamespaces(false);
			this.inputParser = new StreamHandler(this, controller);
			this.inputParser.SetCollectNamespaces(false);

			this.responseParser = new XmlTextParser(null, controller);
			this.responseParser.SetCollectNamespaces(false);
			this.htmlParser = new XmlTextParser(this, controller);
			this.htmlParser.SetCollectNamespaces(false);

			try
			{
				this.Initialize();
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		public override void vr()
		{
			this.ResetState();
		}

		/// <summary>
		/// Sets the sync object.
		/// </summary>
		/// <param name="syncObject">The sync object.</param>
		public override void vO(object syncObject)
		{
			if (syncObject is IXmppEvents)
			{
				events = (IXmppEvents)syncObject;
			}

			base.vO(syncObject);
		}

		/// <summary>
		/// The method is called by the runtime to release all handles.
		/// </summary>
		/// <param name="cleanup"></param>
		public override void Reset(bool cleanup)
		{
			if (this.outputParser != null)
			{
				this.outputParser.Dispose();
			}

			if (this.inputParser != null)
			{
				this.inputParser.Dispose();
			}

			if (this.responseParser != null)
			{
				this.responseParser.Dispose();
			}

			if (this.htmlParser != null)
			{
				this.htmlParser.Dispose();
			}

			base.Reset(cleanup);
		}

		/// <summary>
		/// The authorization identity.
		/// </summary>
		/// <returns>The authorization identity.</returns>
		public string GetAuthorizationIdentity()
		{
			return this.authorizationIdentity;
		}

		/// <summary>
		/// Sets the authorization identity.
		/// </summary>
		/// <param name="val">The authorization identity.</param>
		public void SetAuthorizationIdentity(string val)
		{
			this.authorizationIdentity = val;
		}

		/// <summary>
		/// The SASL authzid element.
		/// </summary>
		/// <returns>The authzid.</returns>
		public string GetSourceLength()
		{
			string l1 = this.jid.Node;
			string name = "";

			if (this.server.Length > 0)
			{
				name = this.server;
			}
			else if (!StringUtil2.Gd(domain, this.GetStreamTarget()))
			{
				name = domain;
			}
			else if (!StringUtil2.Gd(streamTarget, GetHostName()))
			{
				name = streamTarget;
			}

			if (name.Length > 0)
			{
				l1 = l1 + "@" + name;
			}

			return l1;
		}

		/// <summary>
		/// Our server username.
		/// </summary>
		/// <returns>The user name.</returns>
		public string GetUser()
		{
			return this.jid.Node;
		}

		/// <summary>
		/// Sets the user name.
		/// </summary>
		/// <param name="val">The user name.</param>
		public void SetUser(string val)
		{
			if (this.Wd())
			{
				throw new EdiException(602, "Cannot change User while connected.");
			}

			this.SetIdentity(val, this.GetServer(), this.GetResource());
		}

		/// <summary>
		/// The domain.
		/// </summary>
		/// <returns>The domain.</returns>
		public string GetDomain()
		{
			if (domain.Length > 0)
			{
				return domain;
			}

			return this.jid.Domain;
		}

		/// <summary>
		/// Sets the domain.
		/// </summary>
		/// <param name="val">The domain.</param>
		public void SetDomain(string val)
		{
			domain = val == null ? "" : val;
		}

		/// <summary>
		/// The stream target.
		/// </summary>
		/// <returns>The domain name.</returns>
		public string GetStreamTarget()
		{
			if (this.streamTarget.Length > 0)
			{
				return this.streamTarget;
			}

			return GetHostName();
		}

		/// <summary>
		/// Sets the stream target.
		/// </summary>
		/// <param name="val">The domain name.</param>
		public void SetStreamTarget(string val)
		{
			this.streamTarget = val == null ? "" : val;
			this.domainDefaulted = false;
		}

		/// <summary>
		/// The server.
		/// </summary>
		/// <returns>The server.</returns>
		public string GetServer()
		{
			return this.server;
		}

		/// <summary>
		/// Sets the server.
		/// </summary>
		/// <param name="val">The server.</param>
		public void SetServer(string val)
		{
			this.server = val == null ? "" : val;
		}

		/// <summary>
		/// The password.
		/// </summary>
		/// <returns>The password.</returns>
		public string GetPassword()
		{
			return this.password;
		}

		/// <summary>
		/// Sets the password.
		/// </summary>
		/// <param name="val">The password.</param>
		public void SetSourcePath(string val)
		{
			this.password = val;
		}

		/// <summary>
		/// The resource.
		/// </summary>
		/// <returns>The resource.</returns>
		public string GetResource()
		{
			return this.jid.Resource;
		}

		/// <summary>
		/// Sets the resource.
		/// </summary>
		/// <param name="val">The resource.</param>
		public void SendText(string val)
		{
			if (this.Wd())
			{
				throw new EdiException(602, "Cannot change Resource while connected.");
			}

			this.SetIdentity(this.GetUser(), this.GetDomain(), val);
		}

		/// <summary>
		/// Create xmpp user object.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns>The user object.</returns>
		public Jid CreateJid(string userId)
		{
			return new Jid(userId, this.GetDomain());
		}

		/// <summary>
		/// Returns the JID of current user.
		/// </summary>
		/// <returns>The jid.</returns>
		public string TryReadLine()
		{
			return this.jid.FullJid;
		}

		/// <summary>
		/// Sets the XMPP user identity.
		/// </summary>
		/// <param name="aUser">The user name.</param>
		/// <param name="aResource">The second part.</param>
		/// <param name="aPassword">The third part.</param>
		public void SetIdentity(string aUser, string aResource, string aPassword)
		{
			this.jid.Reset();
			this.jid.Parse(aUser, aResource, aPassword);
		}

		/// <summary>
		/// Sends/unsends the presence notification message.
		/// </summary>
		/// <param name="chain">The value.</param>
		public void SetAvailable(bool chain)
		{
			if (this.Wd() && !this.ignorePresence)
			{
				if (chain)
				{
					this.Send("<presence/>");
					this.SetPresenceStatus(this.presenceShow, this.presenceStatus);
				}
				else if (this.available)
				{
					this.Send("<presence type='unavailable'/>");
				}
			}

			this.available = chain;
		}

		/// <summary>
		/// Sets the authentication methods.
		/// </summary>
		/// <param name="saslMechanism">The methods.</param>
		public void SetAuthMethods(string saslMechanism)
		{
			this.authMethods = FilterKnownMethods(saslMechanism);

			if (this.authMethods.Length == 0)
			{
				var errorString = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new EdiException(202, errorString);
			}
		}

		/// <summary>
		/// Gets the default authentication methods.
		/// </summary>
		/// <returns>The methods.</returns>
		public string GetDefaultAuthMethods()
		{
			return StringUtil2.GT(this.defaultAuthMethods, ",");
		}

		/// <summary>
		/// Authentication methods to use for IQ authentication.
		/// </summary>
		/// <param name="methods"></param>
		public void ExtractHeaders(string methods)
		{
			this.defaultAuthMethods = FilterKnownMethods(methods);
		}

		/// <summary>
		/// The target server host.
		/// </summary>
		/// <returns>The remote host.</returns>
		public string GetHostName()
		{
			return this.cm();
		}

		/// <summary>
		/// Sets the target server domain name/ip.
		/// </summary>
		/// <param name="val">The domain value.</param>
		public void SetHost(string val)
		{
			this.vX(val);

			if (StringUtil2.Gd(val, "talk.google.com") || StringUtil2.Gd(val, "talkx.l.google.com"))
			{
				this.SetStreamTarget("gmail.com");
				this.domainDefaulted = true;
				return;
			}

			if (this.domainDefaulted)
			{
				this.SetStreamTarget("");
				this.domainDefaulted = false;
			}
		}

		/// <summary>
		/// Sets the xmpp server port for the xmpp connection.
		/// </summary>
		/// <param name="val">The port.</param>
		public void SetPort(int val)
		{
			this.WW(val);
		}

		/// <summary>
		/// Sets the raw XML.
		/// </summary>
		/// <param name="val">The XML.</param>
		public void SetRawXml(string val)
		{
			lock (this.syncRoot)
			{
				this.rawXml.g(0);
				this.rawXml.Py(val == null ? "" : val);
			}
		}

		/// <summary>
		/// The XML of the message being processed.
		/// </summary>
		/// <returns>The XML.</returns>
		public string GetCurrentXml()
		{
			return currentXml;
		}

		/// <summary>
		/// The time stamp.
		/// </summary>
		/// <returns>The time stamp.</returns>
		public string GetDelayStamp()
		{
			return this.delayStamp;
		}

		/// <summary>
		/// The local file to send.
		/// </summary>
		/// <returns>The path.</returns>
		public override string GetTargetPath()
		{
			return this.targetPath;
		}

		/// <summary>
		/// Sets the local file to send.
		/// </summary>
		/// <param name="aResponse">The path.</param>
		public override void SetTargetPath(string aResponse)
		{
			this.targetPath = aResponse;
		}

		/// <summary>
		/// Sets the path to save a received file.
		/// </summary>
		/// <param name="val">The path.</param>
		public void SetSavePath(string val)
		{
			this.savePath = val;
		}

		/// <summary>
		/// Selects the specified XMPP Buddy.
		/// </summary>
		/// <returns></returns>
		/// <param name="index"></param>
		public PresenceStatus GetBuddy(int index)
		{
			this.CheckBuddyIndex(index);

			return (PresenceStatus)this.buddies[index];
		}

		/// <summary>
		/// Sets the xmpp user instance.
		/// </summary>
		/// <param name="index">The xmpp user index.</param>
		/// <param name="roster">The xmpp user.</param>
		private void SetBuddy(int index, PresenceStatus roster)
		{
			this.CheckBuddyIndex(index);

			this.buddies.V(roster, index);
		}

		/// <summary>
		/// Checks if the index is valid.
		/// </summary>
		/// <param name="index">The index.</param>
		private void CheckBuddyIndex(int index)
		{
			if (index < 0 || index >= this.buddies.Count)
			{
				throw new EdiException(202, "Invalid XMPPBuddyIndex.");
			}

			if (this.buddies[index] == null)
			{
				this.buddies.V(new PresenceStatus(this), index);
			}
		}

		/// <summary>
		/// Buddy list size.
		/// </summary>
		/// <returns>List size.</returns>
		public int GetBuddyCount()
		{
			return this.buddies.Count;
		}

		/// <summary>
		/// Gets or sets a string property.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		protected internal override string ReadProperty(SettingRequest args)
		{
			if (args.a("MessageXML"))
			{
				if (args.S())
				{
					return this.GetCurrentXml();
				}
			}
			else if (args.a("ParseHTML"))
			{
				if (args.S())
				{
					return this.parseHtml.ToString() ?? "";
				}

				this.parseHtml = args.b();
			}
			else if (args.a("AuthorizationIdentity"))
			{
				if (args.S())
				{
					return this.GetAuthorizationIdentity();
				}

				this.SetAuthorizationIdentity(args.T());
			}
			else if (args.a("DefaultAuthMethods"))
			{
				if (args.S())
				{
					return this.GetDefaultAuthMethods();
				}

				this.ExtractHeaders(args.T());
			}
			else if (args.a("IgnorePresence"))
			{
				if (args.S())
				{
					return this.ignorePresence.ToString() ?? "";
				}

				this.ignorePresence = args.b();
			}
			else if (args.a("RetrieveRoster"))
			{
				if (args.S())
				{
					return this.retrieveRoster.ToString() ?? "";
				}

				this.retrieveRoster = args.b();
			}
			else if (args.a("UseCompression"))
			{
				if (args.S())
				{
					return this.useCompression.ToString() ?? "";
				}

				this.useCompression = args.b();
			}
			else if (args.a("SendSubscriptionResponse"))
			{
				if (args.S())
				{
					return this.sendSubscriptionResponse.ToString() ?? "";
				}

				this.sendSubscriptionResponse = args.b();
			}
			else if (args.a("FireAsMessage"))
			{
				if (args.S())
				{
					return this.fireAsMessage.Length > 0 ? StringUtil2.o(this.fireAsMessage, 1, this.fireAsMessage.Length - 1) : this.fireAsMessage;
				}

				this.fireAsMessage = "," + args.T() + ",";
			}
			else if (args.a("FacebookAccessToken") || args.a("AccessToken"))
			{
				if (args.S())
				{
					return this.accessToken;
				}

				this.accessToken = args.T();
			}
			else if (args.a("FacebookAppId") || args.a("ClientId"))
			{
				if (args.S())
				{
					return this.clientId;
				}

				this.clientId = args.T();
			}
			else if (args.a("EscapeNameAndGroup"))
			{
				if (args.S())
				{
					return this.escapeNameAndGroup.ToString() ?? "";
				}

				this.escapeNameAndGroup = args.b();
			}
			else if (args.a("Overwrite"))
			{
				if (args.S())
				{
					return this.overwrite.ToString() ?? "";
				}

				this.overwrite = args.b();
			}
			else if (args.a("BlockSize"))
			{
				if (args.S())
				{
					return this.blockSize.ToString();
				}

				this.blockSize = args.J();
			}
			else if (args.a("EnableMessageDeliveryReceipts"))
			{
				if (args.S())
				{
					return this.deliveryReceipts.ToString() ?? "";
				}

				this.deliveryReceipts = args.b();
			}
			else if (args.a("MessageDeliveryReceiptId"))
			{
				if (args.S())
				{
					return this.receiptId;
				}
			}
			else if (args.a("MessageId"))
			{
				if (args.S())
				{
					return this.messageCounter.ToString();
				}

				this.messageCounter = args.J();
			}
			else if (args.a("MessageDelayTimestamp"))
			{
				if (args.S())
				{
					return this.GetDelayStamp();
				}
			}
			else
			{
				return base.ReadProperty(args);
			}

			return "";
		}

		/// <summary>
		/// Logs in to the XMPP server synchronously.
		/// </summary>
		public override void WW()
		{
			this.LoginAs(this.GetUser(), this.GetPassword());
		}

		/// <summary>
		/// Logs in to the XMPP server synchronously.
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <param name="password">The password.</param>
		public void LoginAs(string userName, string password)
		{
			this.jid.Domain = "";

			SetUser(userName);

			SetSourcePath(password);

			((ConnectionBase)this).E();

			try
			{
				this.Login();
			}
			catch (EdiException ex)
			{
				this.cK();
				throw ex;
			}
		}

		/// <summary>
		/// Initialization.
		/// </summary>
		private void Initialize()
		{
			this.SendText("IPWorks XMPP Agent");
			this.WA(true);
			rc(20);
			base.H = 2;
			this.SetHost("");
			nP(3);
			this.SetPort(5222);

			this.ResetState();
		}

		/// <summary>
		/// Resets the session state.
		/// </summary>
		private void ResetState()
		{
			this.inputParser.FinishParsing();
			this.inputParser.SetBuildDom(false);
			this.inputParser.SetTrackElements(true);

			this.outputParser.FinishParsing();
			this.outputParser.SetBuildDom(false);
			this.outputParser.SetTrackElements(true);

			this.responseParser.FinishParsing();
			this.responseParser.SetCacheContent(true);
			this.responseParser.SetBuildDom(true);

			this.streamId = "";
			this.streamVersion = 0;
			this.bindRequired = false;
			this.sessionRequired = false;
			this.tlsAvailable = false;
			this.skipMechanisms = false;
			this.featuresReceived = false;
			this.iqCounter = 0;
			this.lastId = "";
			this.pendingLine = "";
			this.awaitingResponse = false;

			this.streamOpen = false;
			this.streamStarted = false;

			this.serverMechanisms.f(0);
			this.compressionMethods.f(0);
		}

		/// <summary>
		/// Connect to the server.
		/// </summary>
		/// <param name="connected"></param>
		public override void vB(bool connected)
		{
			if (connected)
			{
				this.Login();
			}
			else if (this.Wd())
			{
				base.vB(false);
			}
		}

		/// <summary>
		/// Connect to the server.
		/// </summary>
		public void Login()
		{
			lock (this.syncRoot)
			{
				try
				{
					this.ResetState();
					this.clx = 0;

					var useSSL = (this.LP() == 1 || (this.LP() == 0 && this.VX() != 5222));

					this.OnStatus(2, "Connecting to server.");

					this.connectMode = useSSL ? 1 : 0;

					this.U(true, true);

					if (this.LP() == 1 || (this.LP() == 0 && this.VX() != 5222))
					{
						this.Kf();
					}

					this.OnStatus(2, "Opening XML streams.");
					this.OpenStream();

					if (this.LP() == 2 || (this.LP() == 0 && this.VX() == 5222))
					{
						if (this.tlsAvailable)
						{
							this.StartTls();
						}
						else
						{
							throw new EdiException(606, "User requires SSL, but the server does not support it.");
						}
					}

					this.Authenticate();

					if (this.useCompression && this.compressionMethods.Count > 0)
					{
						this.StartCompression();
					}

					if (this.bindRequired)
					{
						this.OnStatus(2, "Binding resource.");
						this.BindResource();
					}

					if (this.sessionRequired)
					{
						this.OnStatus(2, "Initiating IM session.");
						this.StartSession();
					}

					if (this.retrieveRoster)
					{
						this.RequestRoster();
					}

					this.OnStatus(2, "Setting status to 'available'.");
					this.SetAvailable(true);
					this.OnStatus(2, "Login complete.");
				}
				finally
				{
					us();
				}
			}
		}

		/// <summary>
		/// Logs out of the XMPP server.
		/// </summary>
		public override void cK()
		{
			lock (this.syncRoot)
			{
				if (this.streamOpen && this.Wd())
				{
					try
					{
						((ConnectionBase)this).E();

						this.CloseAllSessions();

						this.SetAvailable(false);

						this.CloseStream();
					}
					finally
					{
						// Order of following steps are very important.
						// The next step leads the state be changed to "off'
						base.cK();

						// This loop makes waiting for 'off' state, and leads "Engine" to receive more response after state shift
						while (this.Wd())
						{
							this.uA();
						}

						// And this must be initialized to receive response from server
						((ConnectionBase)this).a = 0L;
					}
				}
			}
		}

		/// <summary>
		/// Creates the client's XML input and output streams.
		/// </summary>
		public void OpenStream()
		{
			var openStream = "<?xml version='1.0'?><stream:stream to='" + this.GetStreamTarget() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";

			this.Send(openStream);

			this.streamOpen = true;

			lock (this.syncRoot)
			{
				while (!this.streamStarted || !this.featuresReceived)
				{
					this.uA();
				}
			}
		}

		/// <summary>
		/// Close opened streams.
		/// </summary>
		public void CloseStream()
		{
			if (this.streamOpen)
			{
				this.outputParser.SetTrackElements(false);
				this.inputParser.SetTrackElements(false);

				this.Send(StreamEnd);

				this.streamOpen = false;

				if (this.compressor != null)
				{
					this.compressor.U();
					this.compressor = null;
				}
			}
		}

		/// <summary>
		/// Parses register responses.
		/// </summary>
		private void ParseRegistration()
		{
			try
			{
				this.registrationFields.Clear();
				this.responseParser.ValidatePath("/iq/query");
				int count = this.responseParser.GetSelectedNodes().Count;
				for (var i = 1; i <= count; i++)
				{
					this.responseParser.ValidatePath("/iq/query/[" + i + "]");
					var name = this.responseParser.GetDomName();
					if (!StringUtil2.Gd(name, "instructions") && !this.IsElement("x", "jabber:x:data"))
					{
						DictionaryUtil.h(this.registrationFields, name, new KeyValue(name, this.responseParser.GetDomText()));
					}
				}
			}
			catch (EdiException ex)
			{
				var error = "XML data is invalid: " + EdiException.J(ex);
				throw new EdiException(603, error);
			}
		}

		/// <summary>
		/// Authenticate using IQ authentication.  
		/// </summary>
		/// <param name="digest"></param>
		/// <param name="plaintext"></param>
		public void AuthenticateIq(bool digest, bool plaintext)
		{
			var blank = "<iq type='get' id='" + this.NextIqId() + "'><query xmlns='jabber:iq:auth'><username>" + this.GetUser() + "</username></query></iq>";
			this.SendRequest(blank);

			this.responseParser.ValidatePath("/iq/query/");

			var e1 = this.responseParser.HasPath("digest");
			var e2 = this.responseParser.HasPath("password");

			if (!e1 && !e2)
			{
				throw new EdiException(607, "Cannot authenticate using known IQ authentication methods.");
			}

			if (!plaintext && !e1)
			{
				throw new EdiException(607, "Cannot authenticate using digest IQ authentication.");
			}

			if (!digest && !e2)
			{
				throw new EdiException(607, "Cannot authenticate using plaintext IQ authentication.");
			}

			var count = this.responseParser.GetSelectedNodes().Count;
			var query = new TextBuffer2();
			query.Py("<iq type='set' id='" + this.NextIqId() + "'>");
			query.Py("<query xmlns='jabber:iq:auth'>");
			for (var i = 1; i <= count; i++)
			{
				this.responseParser.ValidatePath("[" + i + "]");

				if (this.IsElement("resource"))
				{
					if (this.GetResource().Length > 0)
					{
						query.Py("<resource>" + this.GetResource() + "</resource>");
					}
					else
					{
						query.Py("<resource/>");
					}
				}
				else if (this.IsElement("username"))
				{
					query.Py("<username>" + this.GetUser() + "</username>");
				}
				else if (this.IsElement("digest") & digest)
				{
					query.Py("<digest>" + this.ComputeDigest() + "</digest>");
				}
				else if (this.IsElement("password") && !digest)
				{
					query.Py("<password>" + this.GetPassword() + "</password>");
				}
				else if (this.responseParser.GetDomText().Length > 0)
				{
					var name = this.responseParser.GetDomName();
					query.Py("<" + name + ">" + this.responseParser.GetDomText() + "</" + name + ">");
				}

				this.responseParser.ValidatePath("..");
			}

			query.Py("</query>");
			query.Py("</iq>");
			this.SendRequest(query.S());
		}

		/// <summary>
		/// Authenticate using a SASL Authentication Mechanism.
		/// </summary>
		/// <param name="mechanism">The mechanism.</param>
		private void AuthenticateSasl(string mechanism)
		{
			this.OnStatus(2, "Authenticating using " + mechanism + ".");

			if (StringUtil2.Gd(mechanism, "SASL/PLAIN"))
			{
				var pm = new PlainAuth();
				pm.f(1);

				var response = pm.ComputeResponse(this.GetSourceLength(), this.GetPassword(), this.authorizationIdentity);

				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + response + "</auth>", SuccessNames, SuccessNamespaces, false);
			}
			else if (StringUtil2.Gd(mechanism, "SASL/DIGEST-MD5"))
			{
				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				var pm = new DigestAuthenticator();
				pm.f(1);
				pm.SetDigestUri("xmpp/" + this.GetStreamTarget());
				pm.ParseChallenge(this.responseParser.GetDomText());

				var response = pm.ComputeResponse(this.GetUser(), this.GetPassword(), this.authorizationIdentity);

				var wrap = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
				var cont = response.Replace("\r\n", "");
				var crap = "</response>";

				this.SendExpecting(wrap + cont + crap, DigestNames, DigestNamespaces, false);

				if (this.IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					pm.ParseChallenge(this.responseParser.GetDomText());
					this.rspAuth = pm.GetRspAuth();

					this.SendExpecting("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SuccessNames, SuccessNamespaces, false);
				}
			}
			else if (StringUtil2.Gd(mechanism, "SASL/NTLM"))
			{
				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				while (this.IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					var token = this.responseParser.GetDomText();
					if (token.Equals("="))
					{
						token = "";
					}

					var response = this.b("NTLM", this.GetUser(), this.GetPassword(), this.GetStreamTarget(), token);

					this.SendExpecting("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response + "</response>", NtlmNames, NtlmNamespaces, false);
				}
			}
			else if (StringUtil2.Gd(mechanism, "SASL/GSSAPI"))
			{
				var service = this.cs();

				if (service == null || service.Length == 0)
				{
					service = "XMPP/" + this.cm();
				}

				var response = this.b("Kerberos", this.GetUser(), this.GetPassword(), service, "");

				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + response + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				if (this.IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					this.SendExpecting("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", GssapiNames, GssapiNamespaces, false);

					if (this.IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						response = this.V(this.responseParser.GetDomText(), this.GetUser());

						this.SendExpecting("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response + "</response>", GssapiNames, GssapiNamespaces, false);
					}
				}
			}
			else if (StringUtil2.Gd(mechanism, "SASL/X-FACEBOOK-PLATFORM"))
			{
				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				var t = new ByteBuffer2();
				t.M(StringUtil2.V(1, this.responseParser.GetDomText()));
				t.uV('&');
				t.V('&');
				t.x("access_token=");
				t.x(StringUtil2.q(3, this.accessToken));
				t.V('&');
				t.x("api_key=");
				t.x(StringUtil2.q(3, this.clientId));

				var response = StringUtil2.q(1, t.f());

				this.SendExpecting("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response + "</response>", SuccessNames, SuccessNamespaces, false);
			}
			else if (StringUtil2.Gd(mechanism, "SASL/X-MESSENGER-OAUTH2"))
			{
				this.SendExpecting("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + this.accessToken + "</auth>", SuccessNames, SuccessNamespaces, false);
			}
			else if (StringUtil2.Gd(mechanism, "SASL/EXTERNAL"))
			{
				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringUtil2.a(1, this.GetSourceLength()) + "</auth>", SuccessNames, SuccessNamespaces, false);
			}
			else if (StringUtil2.Gd(mechanism, "SASL/CRAM-MD5"))
			{
				this.SendExpecting("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", CramNames, CramNamespaces, false);

				while (this.IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					var challenge = this.responseParser.GetDomText();
					var digest = EmptyBytes.hmj;
					try
					{
						KeyedHashAlgorithm alg = CryptoFactory.LL("hmacmd5");
						CryptoFactory.i(alg, StringUtil2.xu(this.GetPassword()));
						digest = alg.ComputeHash(StringUtil2.C(challenge));
					}
					catch (Exception ex)
					{
						throw new EdiException(ex);
					}

					var md5 = this.GetUser() + " " + StringUtil2.xd(digest);

					this.SendExpecting("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringUtil2.h(StringUtil2.xu(md5)) + "</response>", CramNames, CramNamespaces, false);
				}
			}

			if (this.IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				throw new EdiException(607, "SASL authentication failed.");
			}

			if (this.IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				this.OnStatus(2, "SASL authentication succeeded. Reopening XML streams.");
				this.ResetState();
				this.OpenStream();
			}
			else
			{
				throw new EdiException(604, "Invalid server response during SASL authentication.");
			}
		}

		/// <summary>
		/// Authenticate.
		/// </summary>
		private void Authenticate()
		{
			for (var i = 0; i < this.authMethods.Length; i++)
			{
				for (var j = 0; j < this.serverMechanisms.Count; j++)
				{
					if (StringUtil2.Gd(this.authMethods[i], (string)this.serverMechanisms[j]))
					{
						if (StringUtil2.Gd(this.authMethods[i], "SASL/DIGEST-MD5") || StringUtil2.Gd(this.authMethods[i], "SASL/PLAIN") || StringUtil2.Gd(this.authMethods[i], "SASL/NTLM") || StringUtil2.Gd(this.authMethods[i], "SASL/GSSAPI") || StringUtil2.Gd(this.authMethods[i], "SASL/X-FACEBOOK-PLATFORM") || StringUtil2.Gd(this.authMethods[i], "SASL/X-MESSENGER-OAUTH2") || StringUtil2.Gd(this.authMethods[i], "SASL/EXTERNAL") || StringUtil2.Gd(this.authMethods[i], "SASL/CRAM-MD5"))
						{
							this.AuthenticateSasl(this.authMethods[i]);
						}
						else if (StringUtil2.Gd(this.authMethods[i], "AuthIQ/Digest") || StringUtil2.Gd(this.authMethods[i], "AuthIQ/Plaintext"))
						{
							this.AuthenticateIq(StringUtil2.Gd(this.authMethods[i], "AuthIQ/Digest"), StringUtil2.Gd(this.authMethods[i], "AuthIQ/Plaintext"));
						}

						return;
					}
				}
			}

			var digest = false;
			var plaintext = false;

			for (var i = 0; i < this.authMethods.Length; i++)
			{
				if (StringUtil2.Gd(this.authMethods[i], "AuthIQ/Digest"))
				{
					digest = true;
				}
				else if (StringUtil2.Gd(this.authMethods[i], "AuthIQ/Plaintext"))
				{
					plaintext = true;
				}
			}

			if (!digest && !plaintext)
			{
				throw new EdiException(607, "Cannot authenticate using current AuthMethods.");
			}

			this.AuthenticateIq(digest, plaintext);
		}

		/// <summary>
		/// Starts the client using data compression.  
		/// </summary>
		private void StartCompression()
		{
			for (var i = 0; i < this.compressionMethods.Count; i++)
			{
				if (StringUtil2.Gd("zlib", (string)this.compressionMethods[i]))
				{
					this.SendRequest("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
					this.compressor = new Compressor();

					this.ResetState();
					this.OpenStream();
				}
			}
		}

		/// <summary>
		/// Resource binding.
		/// </summary>
		public void BindResource()
		{
			var iq = "<iq type='set' id='" + this.NextIqId() + "'>";
			var bind = "";
			var resource = this.GetResource();
			if (resource.Length > 0)
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + resource + "</resource></bind>";
			}
			else
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			}

			var cont = "</iq>";
			this.SendRequest(iq + bind + cont);
		}

		/// <summary>
		/// Initiate IM session.
		/// </summary>
		public void StartSession()
		{
			var iq = "<iq type='set' id ='" + this.NextIqId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
			this.SendRequest(iq);
		}

		/// <summary>
		/// Requests the roster.
		/// </summary>
		public void RequestRoster()
		{
			this.OnStatus(2, "Retrieving roster (buddy list).");
			var iq = "<iq id='" + this.NextIqId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";
			this.SendRequest(iq);
		}

		/// <summary>
		/// Approves a subscription request.
		/// </summary>
		/// <param name="userId">The user id.</param>
		public void ApproveSubscription(string userId)
		{
			userId = this.EscapeXml(this.CreateJid(userId).BareJid);
			this.Send("<presence to='" + userId + "' type='subscribed'/>");
			this.Send("<presence to='" + userId + "'/>");
		}

		/// <summary>
		/// Denies a subscription request.
		/// </summary>
		/// <param name="UserID">The remote user.</param>
		public void DenySubscription(string UserID)
		{
			this.Send("<presence to='" + this.EscapeXml(this.CreateJid(UserID).BareJid) + "' type='unsubscribed'/>");
		}

		/// <summary>
		/// Sets the presence and sends it while connected.
		/// </summary>
		/// <param name="show">The status.</param>
		/// <param name="status">The status value.</param>
		public void SetPresenceStatus(int show, string status)
		{
			this.presenceShow = show;

			if (StringUtil2.TQ(status))
			{
				status = StatusDescriptions[show];
			}

			this.presenceStatus = status;

			if (this.Wd())
			{
				this.SendPresence();
			}
		}

		/// <summary>
		/// Offers a file to a remote user.  
		/// </summary>
		/// <param name="userId">The remote user.</param>
		public override void eA(string userId)
		{
			if (this.targetPath == null || this.targetPath.Length <= 0)
			{
				if (this.sendStream == null)
				{
					throw new EdiException(610, "LocalFile and SendStream cannot both empty.");
				}
			}

			var to = " to='" + this.CreateJid(userId).FullJid + "'";
			var from = " from='" + this.TryReadLine() + "'";
			var session = new FileTransfer(0);
			session.Comment = this.NextIqId();
			session.ContentType = this.NextIqId();

			try
			{
				session.Attach(this.targetPath, this.sendStream, this.attachComment);
			}
			catch (IOException ex)
			{
				session.TryFlush(base.N);
				throw new EdiException(611, "Cannot send file: " + ex.Message);
			}

			bool[] cancel = new bool[] { true };
			string[] filename = new string[] { session.FileName };
			this.RaiseFileOffer(session.BlockSize, session.ContentType, userId, filename, session.ModifiedDate, session.l, cancel);
			session.FileName = filename[0];

			if (cancel[0] == false || session.FileName == null || session.FileName.Length <= 0)
			{
				this.EndSession(session, null, false, false);

				if (session.FileName == null || session.FileName.Length <= 0)
				{
					throw new EdiException(611, "Cannot send file: filename cannot be empty.");
				}

				return;
			}

			var strm1 = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
			strm1 = strm1 + " name='" + this.EscapeXml(session.FileName) + "'";
			if (session.ModifiedDate != null && session.ModifiedDate.Length > 0)
			{
				strm1 = strm1 + " date='" + session.ModifiedDate + "'";
			}
			strm1 = strm1 + " size='" + session.l + "'/>";

			var request = "<iq type='set' id='" + session.Comment + "'" + to + from + "><si xmlns='http://jabber.org/protocol/si' id='"
				+ session.ContentType
				+ "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" + strm1 + "<feature xmlns='http://jabber.org/protocol/feature-neg'>"
				+ "<x xmlns='jabber:x:data' type='form'>"
				+ "<field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field>"
				+ "</x></feature></si></iq>";

			try
			{
				this.Send(request);
				lock (this.syncRoot)
				{
					this.sessions.Add(session);
				}
			}
			catch (EdiException ex)
			{
				this.EndSession(session, null, false, false);
				throw ex;
			}
		}

		/// <summary>
		/// Sets the stream that receives file data.  
		/// </summary>
		/// <param name="val"></param>
		public override void eP(DataStream val)
		{
			this.receiveStream = val;
		}

		/// <summary>
		/// Logout from the XMPP server immediately without sending unavailabe presence message.
		/// </summary>
		public override void vs()
		{
			this.CloseAllSessions();

			base.vs();
		}

		/// <summary>
		/// Close all file transfer sessions.
		/// </summary>
		private void CloseAllSessions()
		{
			for (var i = 0; i < this.sessions.Count; i++)
			{
				((FileTransfer)this.sessions[i]).TryFlush(base.N);
			}

			this.sessions.Clear();
		}

		/// <summary>
		/// Prepares waiting for the response.
		/// </summary>
		/// <param name="names">The expected names.</param>
		/// <param name="namespaces">The expected namespaces.</param>
		private void ExpectResponse(string[] names, string[] namespaces)
		{
			this.expectedNames = names;
			this.expectedNamespaces = namespaces;
			this.awaitingResponse = true;

			((ConnectionBase)this).E();
		}

		/// <summary>
		/// Checks the IQ response element.
		/// </summary>
		private void CheckIqResponse()
		{
			this.responseParser.ValidatePath("/");

			if (this.IsElement("iq"))
			{
				var type = this.responseParser.GetAttributeValue("type");
				if (StringUtil2.Gd(type, "result"))
				{
					return;
				}
				else if (StringUtil2.Gd(type, "error"))
				{
					this.ThrowStanzaError();
				}
			}
		}

		/// <summary>
		/// Generates the next id of the iq stanzas.  
		/// </summary>
		/// <returns>The id.</returns>
		private string NextIqId()
		{
			var id = ++this.iqCounter;
			var bytes = StringUtil2.xM(id);
			this.lastId = StringUtil2.xh(StringUtil2.M(8, bytes));
			return this.lastId;
		}

		/// <summary>
		/// Generates the next id of the message stanzas.  
		/// </summary>
		/// <returns>The id.</returns>
		private string NextMessageId()
		{
			var id = ++this.messageCounter;
			var bytes = StringUtil2.xM(id);
			this.lastId = StringUtil2.xh(StringUtil2.M(8, bytes));
			return this.lastId;
		}

		/// <summary>
		/// Sends a request and waits for response.  
		/// </summary>
		/// <param name="request">      The request XML.</param>
		/// <param name="name">         The expected XML name.</param>
		/// <param name="ns">           The expected XML namespace.</param>
		/// <param name="handleError">  Whether to reset the state instead of throwing when the server disconnects.</param>
		private void SendExpecting(string request, string name, string ns, bool handleError)
		{
			this.SendExpecting(request, new string[] { name }, new string[] { ns }, handleError);
		}

		/// <summary>
		/// Sends a request and waits for response.  
		/// </summary>
		/// <param name="request">              The request XML.</param>
		/// <param name="expectedElementNames"> The expected XML names.</param>
		/// <param name="expectedNamespaceNames">The expected XML namespaces.</param>
		/// <param name="handleError">          Whether to reset the state instead of throwing when the server disconnects.</param>
		private void SendExpecting(string request, string[] expectedElementNames, string[] expectedNamespaceNames, bool handleError)
		{
			lock (this.syncRoot)
			{
				this.ExpectResponse(expectedElementNames, expectedNamespaceNames);

				this.Send(request);

				while (this.awaitingResponse && Wd())
				{
					this.uA();
				}
			}

			if (!Wd() && expectedElementNames != StreamErrorNames && expectedNamespaceNames != StreamNamespaces)
			{
				this.responseParser.ValidatePath("/");

				if (this.IsElement("stream:error"))
				{
					this.ParseStreamError(true);
				}
				else
				{
					this.CheckIqResponse();
				}

				if (handleError)
				{
					this.ResetState();
				}
				else
				{
					throw new EdiException(601, "Server disconnected.");
				}
			}

			((ConnectionBase)this).a = 0L;
		}

		/// <summary>
		/// Sends a request and waits for any response.
		/// </summary>
		/// <param name="request"></param>
		private void SendRequest(string request)
		{
			this.SendExpecting(request, NoNames, NoNames, false);
		}

		/// <summary>
		/// Sends a request without waiting for response.  
		/// </summary>
		/// <param name="request">The request XML.</param>
		private void Send(string request)
		{
			this.J();
			lock (this.syncRoot)
			{
				try
				{
					this.outputParser.AppendString(request);
				}
				finally
				{
					this.outputParser.FinishParsing();
				}
				if (this.Wd())
				{
					OnStatus(0, request);
					this.pendingLine = "";

					if (this.compressor != null)
					{
						this.WH(this.compressor.x(TextEncoder.S(request)));
					}
					else
					{
						this.WH(TextEncoder.S(request));
					}
				}
			}
		}

		/// <summary>
		/// Sends a presence message.
		/// </summary>
		private void SendPresence()
		{
			this.Send("<presence><show>" + ShowValues[this.presenceShow] + "</show><status>" + this.presenceStatus + "</status></presence>");
		}

		/// <summary>
		/// Parses stream error.
		/// </summary>  
		/// <param name="fireLog">Whether to notify the base class afterwards.</param>
		private void ParseStreamError(bool fireLog)
		{
			var code = 600;
			var error = "XMPP protocol error.";
			this.responseParser.ValidatePath("/");

			if (this.responseParser.GetSelectedNodes().Count > 0)
			{
				this.responseParser.ValidatePath("[1]");
				error = this.responseParser.GetDomName();
				this.responseParser.ValidatePath("..");
			}

			if (this.responseParser.HasPath("str:text"))
			{
				this.responseParser.ValidatePath("str:text");
				error = (error.Length > 0 ? error + ": " : "") + this.responseParser.GetDomText();
				this.responseParser.ValidatePath("..");
			}

			this.vQ(new EdiException(code, error));

			this.sF(O);

			if (fireLog)
			{
				this.J();
			}
		}

		/// <summary>
		/// Processes an xmpp error.  
		/// </summary>
		private void ThrowStanzaError()
		{
			this.ParseStanzaError(true);
		}

		/// <summary>
		/// Processes an xmpp error.  
		/// </summary>
		/// <param name="throwException">Whether or not an exception should be thrown automatically.</param>
		private void ParseStanzaError(bool throwException)
		{
			var error = "XMPP protocol error";
			EdiException exception = null;

			try
			{
				this.responseParser.ValidatePath("error");
				var errorCode = this.responseParser.GetAttributeValue("code");
				var errorType = this.responseParser.GetAttributeValue("type");

				if (errorCode.Length > 0)
				{
					error = error + " (" + errorCode + ")";
				}
				else if (errorType.Equals("cancel") && this.responseParser.GetDomDepth() == 1)
				{
					var e1 = (EdiDocumentNode)this.responseParser.GetSelectedNodes()[0];
					error = error + " (" + e1.C() + ")";
				}

				if (this.responseParser.HasPath("text"))
				{
					this.responseParser.ValidatePath("text");
				}

				var errorDesc = this.responseParser.GetDomText();

				if (errorDesc.Length > 0)
				{
					error = error + ": " + errorDesc;
				}
				else
				{
					error += ".";
				}

				exception = new EdiException(600, error);
			}
			catch (EdiException ex)
			{
				error = "XML data is invalid: " + EdiException.J(ex);
				exception = new EdiException(ex, 603, error);
			}

			if (throwException)
			{
				throw exception;
			}

			this.sF(exception);
		}

		/// <summary>
		/// Parses stream features.
		/// </summary>
		private void ParseFeatures()
		{
			if (this.streamVersion >= 1)
			{
				var count = this.responseParser.GetSelectedNodes().Count;
				for (var i = 1; i <= count; i++)
				{
					this.responseParser.ValidatePath("[" + i + "]");

					if (this.IsElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						var count2 = this.responseParser.GetSelectedNodes().Count;
						for (var j = 1; j <= count2 && !this.skipMechanisms; j++)
						{
							this.responseParser.ValidatePath("mechanism[" + j + "]");
							this.serverMechanisms.Add("SASL/" + this.responseParser.GetDomText());
							this.responseParser.ValidatePath("..");
						}
					}
					else if (this.IsElement("auth", "jabber:iq:auth"))
					{
						this.serverMechanisms.Add("AuthIQ/Plaintext");
						this.serverMechanisms.Add("AuthIQ/Digest");
					}
					else if (this.IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
					{
						this.bindRequired = true;
					}
					else if (this.IsElement("session", "urn:ietf:params:xml:ns:xmpp-session"))
					{
						this.sessionRequired = true;
					}
					else if (this.IsElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls"))
					{
						if (this.responseParser.HasPath("required"))
						{
							if (!this.Lc())
							{
								throw new EdiException(605, "TLS required but component is operating in plaintext mode.");
							}

							if (this.LP() == 3)
							{
								throw new EdiException(605, "TLS required but SSL has been disabled.");
							}
						}

						if (this.Lc())
						{
							this.tlsAvailable = true;
						}
					}
					else if (this.IsElement("compression", "http://jabber.org/features/compress"))
					{
						var count2 = this.responseParser.GetSelectedNodes().Count;
						for (var j = 1; j <= count2; j++)
						{
							this.responseParser.ValidatePath("method[" + j + "]");
							this.compressionMethods.Add(this.responseParser.GetDomText());
							this.responseParser.ValidatePath("..");
						}
					}
					this.responseParser.ValidatePath("..");
				}
			}

			this.featuresReceived = true;
		}

		/// <summary>
		/// Returns true if the current element is of the type specified.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>bool</returns>
		private bool IsElement(string name)
		{
			return this.IsElement(name, "");
		}

		/// <summary>
		/// Returns true if the current element is of the type and namespace specified.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="ns">The namespace.</param>
		/// <returns>bool</returns>
		private bool IsElement(string name, string ns)
		{
			if (ns.Length > 0 && !this.responseParser.GetDomNamespace().Equals(ns))
			{
				return false;
			}

			return this.responseParser.GetDomName().Equals(name);
		}

		/// <summary>
		/// Returns true if the current element namespace is of the type specified.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>bool</returns>
		private bool IsNamespace(string name)
		{
			return this.responseParser.GetDomNamespace().Equals(name);
		}

		/// <summary>
		/// Starts TLS encryption.
		/// </summary>
		private void StartTls()
		{
			this.SendExpecting("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);
			this.OnStatus(2, "Starting TLS negotiation.");
			this.Li();
			this.OnStatus(2, "TLS negotiation succeeded. Reopening XML streams.");
			this.ResetState();
			this.OpenStream();
		}

		/// <summary>
		/// Resets the login step count.
		/// </summary>
		internal override void SetConnectionModeState()
		{
			clz = 3;
		}

		/// <summary>
		/// Parses presence.  
		/// </summary>
		private void ParsePresence()
		{
			var from = this.responseParser.GetAttributeValue("from");
			this.responseParser.GetAttributeValue("to");
			var type = this.responseParser.GetAttributeValue("type");

			if (StringUtil2.Gd(type, "error"))
			{
				this.ParseStanzaError(false);
				return;
			}

			if (StringUtil2.Gd(type, "subscribe") && this.sendSubscriptionResponse)
			{
				bool[] subscribe = new bool[1];
				this.RaiseSubscribeRequest(from, subscribe);

				if (subscribe[0])
				{
					this.ApproveSubscription(from);
				}
				else
				{
					this.DenySubscription(from);
				}

				return;
			}

			var status = type.Length > 0 ? 0 : 1;
			var desc = "";

			var count = this.responseParser.GetSelectedNodes().Count;
			for (var i = 1; i <= count; i++)
			{
				this.responseParser.ValidatePath("[" + i + "]");
				var name = this.responseParser.GetDomName();

				if (StringUtil2.Gd(name, "show"))
				{
					var temp = this.responseParser.GetDomText();
					for (var j = 0; j < ShowValues.Length; j++)
					{
						if (StringUtil2.Gd(temp, ShowValues[j]))
						{
							status = j;

							if (desc.Length == 0)
							{
								desc = StatusDescriptions[j];
							}
						}
					}
				}
				else if (StringUtil2.Gd(name, "status"))
				{
					desc = this.responseParser.GetDomText();
				}

				this.responseParser.ValidatePath("..");
			}

			if (desc.Length == 0)
			{
				desc = StatusDescriptions[status];
			}

			this.RaisePresence(from, status, desc);
		}

		/// <summary>
		/// Parses Message.  
		/// </summary>
		private void ParseMessage()
		{
			var from = this.responseParser.GetAttributeValue("from");
			var to = this.responseParser.GetAttributeValue("to");
			var id = this.responseParser.GetAttributeValue("id");
			var code = this.responseParser.GetAttributeValue("type");
			var type = 0;

			for (var i = 0; i < MessageTypes.Length; i++)
			{
				if (StringUtil2.Gd(code, MessageTypes[i]))
				{
					type = i;
					break;
				}
			}

			var eCode = "";

			if (type == 4)
			{
				this.responseParser.ValidatePath("error");
				var num = 700;
				try
				{
					num = int.Parse(this.responseParser.GetAttributeValue("code"));
				}
				catch (FormatException)
				{
					// do nothing.
				}

				var errorString = this.responseParser.GetDomContent();

				this.OnStatusMessage(num, errorString);

				eCode = "," + num + ",";
			}

			if (type != 4 || (eCode.Length > 0 && this.fireAsMessage.IndexOf(eCode, StringComparison.Ordinal) >= 0))
			{
				var subject = "";
				var thread = "";
				var body = "";
				var rawHtml = "";
				var value = new TextBuffer2();

				var count = this.responseParser.GetSelectedNodes().Count;
				for (var i = 1; i <= count; ++i)
				{
					this.responseParser.ValidatePath("/message/[" + i + "]");
					var name = this.responseParser.GetDomName();

					if (StringUtil2.Gd(name, "body"))
					{
						body = this.responseParser.GetDomText();
					}
					else if (StringUtil2.Gd(name, "thread"))
					{
						thread = this.responseParser.GetDomText();
					}
					else if (StringUtil2.Gd(name, "html"))
					{
						rawHtml = this.responseParser.GetDomValue();
					}
					else if (StringUtil2.Gd(name, "subject"))
					{
						subject = this.responseParser.GetDomText();
					}
					else if (this.deliveryReceipts && this.IsElement("received", "urn:xmpp:receipts"))
					{
						this.receiptId = this.responseParser.GetAttributeValue("id");
					}
					else if (this.deliveryReceipts && this.IsElement("request", "urn:xmpp:receipts"))
					{
						this.Send("<message from='" + this.EscapeXml(to) + "' to='" + this.EscapeXml(from) + "' id='XMPPMessage" + this.NextMessageId() + "'><received xmlns='urn:xmpp:receipts' id='" + this.EscapeXml(id) + "'/></message>");
					}
					else if (this.IsElement("delay", "urn:xmpp:delay"))
					{
						this.delayStamp = this.responseParser.GetAttributeValue("stamp");
					}
					else
					{
						value.Py(this.responseParser.GetDomValue());
					}
				}

				lock (this.syncRoot)
				{
					currentXml = this.pendingLine;
					this.RaiseMessage(id, from, type, subject, thread, body, rawHtml, value.S());
					currentXml = "";
					this.receiptId = "";
					this.delayStamp = "";
				}
			}
		}

		/// <summary>
		/// Parses iq.  
		/// </summary>
		private void ParseIq()
		{
			string id = "";
			string type = "";
			string from = "";

			id = this.responseParser.GetAttributeValue("id");
			type = this.responseParser.GetAttributeValue("type");
			from = this.responseParser.GetAttributeValue("from");

			bool[] handled = new bool[1];
			this.RaiseFileRequest(this.pendingLine, id, from, type, handled);

			if (handled[0] == false)
			{
				if (StringUtil2.Gd(type, "error"))
				{
					this.CloseSession(this.FindSession(id, false, -1), from, false, false, false);
					ThrowStanzaError();
				}

				var process = false;

				try
				{
					if (this.responseParser.GetSelectedNodes().Count > 0)
					{
						this.responseParser.ValidatePath("[1]");

						if (this.IsElement("query", "jabber:iq:roster"))
						{
							this.ParseRoster(type);
						}
						else if (this.IsElement("query", "jabber:iq:register"))
						{
							this.ParseRegistration();
						}
						else if (this.IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
						{
							this.responseParser.ValidatePath("jid");

							this.SetIdentity(this.responseParser.GetDomText(), "", "");
						}
						else if (this.IsElement("query", "http://jabber.org/protocol/disco#info"))
						{
							this.ReplyDiscoInfo(id, type, from);
						}
						else if (this.IsElement("ping", "urn:xmpp:ping"))
						{
							process = true;

							var strm1 = from.Length > 0 ? from : this.GetStreamTarget();
							this.Send("<iq from='" + this.TryReadLine() + "' to='" + this.EscapeXml(strm1) + "' id='" + this.EscapeXml(id) + "' type='result'/>");
						}
						else if (this.IsElement("si", "http://jabber.org/protocol/si"))
						{
							process = true;
							this.HandleStreamInitiation(id, type, from);
						}
						else if (this.IsNamespace("http://jabber.org/protocol/ibb"))
						{
							process = true;
							this.HandleIbb(id, from);
						}
					}
				}
				catch (Exception)
				{
					if (StringUtil2.Gd(type, "set") && id.Length > 0)
					{
						this.Send("<iq from='" + this.TryReadLine() + "' to='" + this.GetStreamTarget() + "' id='" + this.EscapeXml(id) + "' type='error'/>");
					}

					return;
				}

				if (StringUtil2.Gd(type, "result"))
				{
					if (!process)
					{
						var session = this.FindSession(id, false, 0);
						if (session != null)
						{
							this.SendNextChunk(session, from);
						}
					}
				}
				else
				{
					if (!process && StringUtil2.Gd(type, "set") && id.Length > 0)
					{
						this.Send("<iq from='" + this.TryReadLine() + "' to='" + this.GetStreamTarget() + "' id='" + this.EscapeXml(id) + "' type='result'/>");
					}
				}
			}
		}

		/// <summary>
		/// Sends chunks.  
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="to">The target user.</param>
		private void SendNextChunk(FileTransfer session, string to)
		{
			var block = new byte[this.blockSize];

			try
			{
				var blockLength = session.ReadChunk(block);
				if (blockLength > 0)
				{
					bool[] cancel = new bool[1];
					this.RaiseFileChunk(session.BlockSize, session.ContentType, session.FileName, session.BytesTransferred, session.GetPercent(), EmptyBytes.hmj, cancel);

					if (cancel[0])
					{
						this.EndSession(session, to, false, true);
					}
					else
					{
						session.Comment = this.NextIqId();

						var start1 = "data xmlns='http://jabber.org/protocol/ibb' sid='" + session.ContentType + "' seq='" + session.Offset + "'>";
						var chunk = StringUtil2.xh(StringUtil2.T(block, 0, blockLength, false));

						session.Offset++;

						var packet = "<iq from='" + this.TryReadLine() + "' to='" + this.EscapeXml(to.Length > 0 ? to : this.GetStreamTarget()) + "' id='" + session.Comment + "' type='set'><" + start1 + chunk + "</data></iq>";

						this.Send(packet);
					}
				}
				else
				{
					this.EndSession(session, to, true, true);
				}
			}
			catch (IOException ex)
			{
				this.EndSession(session, to, false, true);
				this.OnStatusMessage(611, "Read file error: " + EdiException.J(ex));
			}
		}

		/// <summary>
		/// Handles in-band bytestream packets.
		/// </summary>
		/// <param name="id">The iq id.</param>
		/// <param name="from">The remote user.</param>
		private void HandleIbb(string id, string from)
		{
			if (from == null || from.Length <= 0)
			{
				from = this.GetStreamTarget();
			}

			var session = this.FindSession(this.responseParser.GetAttributeValue("sid"), true, 1);
			if (session == null)
			{
				this.OnStatusMessage(612, "XMPP file transfer protocol error: Unknown file transfer session.");
				this.SendIqError(id, from, "item-not-found");
				return;
			}

			if (this.IsElement("open"))
			{
				try
				{
					session.OpenFile(this.savePath, this.receiveStream, this.overwrite);
				}
				catch (EdiException ex)
				{
					this.SendIqError(id, from, "not-acceptable");
					this.EndSession(session, from, false, false);
					this.OnStatusMessage(ex.n(), ex.q());
					return;
				}
			}
			else if (this.IsElement("data"))
			{
				var data = StringUtil2.C(this.responseParser.GetDomText());
				bool[] cancel = new bool[1];
				this.RaiseFileChunk(session.BlockSize, session.ContentType, session.FileName, session.BytesTransferred + data.Length, session.V(session.BytesTransferred + data.Length), session.Output == null ? data : EmptyBytes.hmj, cancel);

				if (cancel[0])
				{
					this.SendIqError(id, from, "not-acceptable");
					this.EndSession(session, from, false, false);
					return;
				}

				try
				{
					session.WriteChunk(data);
				}
				catch (IOException ex)
				{
					this.SendIqError(id, from, "not-acceptable");
					this.EndSession(session, from, false, false);
					this.OnStatusMessage(611, "Write file error: " + EdiException.J(ex));
					return;
				}
			}
			else if (this.IsElement("close"))
			{
				this.EndSession(session, from, true, true);
			}

			this.Send("<iq from='" + this.TryReadLine() + "' to='" + this.EscapeXml(from) + "' id='" + this.EscapeXml(id) + "' type='result'/>");
		}

		/// <summary>
		/// Ends a file transfer session.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="to">The remote user.</param>
		/// <param name="success">Whether the transfer succeeded.</param>
		/// <param name="throwError">Whether to throw on a file error.</param>
		private void EndSession(FileTransfer session, string to, bool success, bool throwError)
		{
			this.CloseSession(session, to, success, throwError, true);
		}

		/// <summary>
		/// Closes a file transfer session.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <param name="to">The remote user.</param>
		/// <param name="success">Whether the transfer succeeded.</param>
		/// <param name="throwError">Whether to throw on a file error.</param>
		/// <param name="sendClose">Whether to send the close packet.</param>
		private void CloseSession(FileTransfer session, string to, bool success, bool throwError, bool sendClose)
		{
			if (session != null)
			{
				try
				{
					if (session.IsComplete)
					{
						session.IsComplete = false;
						session.Comment = this.NextIqId();

						if (sendClose)
						{
							var packet = "<iq from='" + this.TryReadLine() + "' to='" + this.EscapeXml(to.Length > 0 ? to : this.GetStreamTarget()) + "' id='" + session.Comment + "' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='" + this.EscapeXml(session.ContentType) + "'/></iq>";
							this.Send(packet);
						}
					}
				}
				catch (EdiException)
				{
				}

				try
				{
					session.FlushStreams(base.N);
				}
				catch (IOException ex)
				{
					success = false;

					if (throwError)
					{
						throw new EdiException(ex);
					}
				}
				finally
				{
					this.RaiseFileFinished(session.BlockSize, session.ContentType, session.FileName, success && !(session.BytesTransferred < session.l));

					lock (this.syncRoot)
					{
						if (this.sessions.Contains(session))
						{
							this.sessions.re(session);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds a file transfer session.
		/// </summary>
		/// <param name="id">The iq id or the session id.</param>
		/// <param name="bySessionId">Whether the id is the session id.</param>
		/// <param name="direction">The direction, or -1 for any.</param>
		/// <returns>The session, or null.</returns>
		private FileTransfer FindSession(string id, bool bySessionId, int direction)
		{
			for (var i = 0; i < this.sessions.Count; i++)
			{
				var session = (FileTransfer)this.sessions[i];

				if (!bySessionId && session.Comment.Equals(id))
				{
					if (direction == -1 || session.BlockSize == direction)
					{
						return session;
					}
				}

				if (bySessionId && session.ContentType.Equals(id))
				{
					if (direction == -1 || session.BlockSize == direction)
					{
						return session;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Parses SI file transfer request.  
		/// </summary>
		/// <param name="id">The message id.</param>
		/// <param name="type">The iq type.</param>
		/// <param name="from">The remote user.</param>
		private void HandleStreamInitiation(string id, string type, string from)
		{
			if (from == null || from.Length <= 0)
			{
				from = this.GetStreamTarget();
			}

			FileTransfer session = null;
			var response = "";

			if (StringUtil2.Gd(type, "set"))
			{
				session = new FileTransfer(1);
				session.ContentType = this.responseParser.GetAttributeValue("id");

				if (!this.responseParser.SelectPath("/iq/si/file"))
				{
					this.SendIqError(id, from, "");
					return;
				}

				this.responseParser.HasPath("/iq/si/file/range");

				session.FileName = this.responseParser.GetAttributeValue("name");
				session.ModifiedDate = this.responseParser.GetAttributeValue("date");
				session.Comment = id;
				session.l = StringUtil2.xK(this.responseParser.GetAttributeValue("size"));

				if (!this.responseParser.SelectPath("/iq/si/feature/x/field"))
				{
					this.OnStatusMessage(611, "XMPP file transfer protocol error: Miss field element.");
					this.SendIqError(id, from, "");
					return;
				}

				if (this.responseParser.GetDomValue().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0)
				{
					this.OnStatusMessage(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
					this.SendIqError(id, from, "service-unavailable");
					return;
				}

				var strm4 = new[] { session.FileName };
				bool[] cancel = new[] { true };
				this.RaiseFileOffer(session.BlockSize, session.ContentType, from, strm4, session.ModifiedDate, session.l, cancel);
				session.FileName = strm4[0];

				if (cancel[0] == false || session.FileName == null || session.FileName.Length <= 0)
				{
					this.SendIqError(id, from, "not-acceptable");
					this.EndSession(session, from, false, false);

					if (session.FileName == null || session.FileName.Length <= 0)
					{
						throw new EdiException(611, "Cannot send file: filename cannot be empty.");
					}

					return;
				}

				response = "<iq type='result' id='" + this.EscapeXml(id) + "' to='" + this.EscapeXml(from) + "' from='" + this.TryReadLine() + "'>"
					+ "<si xmlns='http://jabber.org/protocol/si'>"
					+ "<feature xmlns='http://jabber.org/protocol/feature-neg'>"
					+ "<x xmlns='jabber:x:data' type='submit'>"
					+ "<field var='stream-method'>"
					+ "<value>http://jabber.org/protocol/ibb</value>"
					+ "</field>"
					+ "</x></feature></si></iq>";

				this.Send(response);

				lock (this.syncRoot)
				{
					this.sessions.Add(session);
				}
			}
			else if (StringUtil2.Gd(type, "result"))
			{
				session = this.FindSession(id, false, 0);
				if (session == null)
				{
					this.OnStatusMessage(612, "XMPP file transfer protocol error: Unknown file transfer session.");
					this.SendIqError(id, from, "item-not-found");
					return;
				}

				if (!this.responseParser.SelectPath("/iq/si/feature/x/field") || this.responseParser.GetDomValue().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0)
				{
					this.SendIqError(id, from, "service-unavailable");
					this.OnStatusMessage(611, "Unsupported file transfer protocol.");
					this.EndSession(session, from, false, true);
					return;
				}

				session.Comment = this.NextIqId();

				response = "<iq type='set' id='" + session.Comment + "' to='" + this.EscapeXml(from) + "' from='" + this.TryReadLine() + "'>" + "<open xmlns='http://jabber.org/protocol/ibb' sid='" + session.ContentType + "' block-size='" + this.blockSize + "'/></iq>";

				this.Send(response);
				session.IsComplete = true;
			}
		}

		/// <summary>
		/// Replies IQ error.  
		/// </summary>
		/// <param name="id">The session id.</param>
		/// <param name="to">The target user.</param>
		/// <param name="error">The error.</param>
		private void SendIqError(string id, string to, string error)
		{
			string packet = "<iq from='" + this.TryReadLine() + "' to='" + this.EscapeXml(to) + "' id='" + this.EscapeXml(id) + "' type='error'>";

			if (error != null && error.Length > 0)
			{
				packet += "<error type='cancel'><";
				packet += error;
				packet += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}

			packet += "</iq>";

			this.Send(packet);
		}

		/// <summary>
		/// Reply disco info.  
		/// </summary>
		/// <param name="id">The iq id.</param>
		/// <param name="type">The iq type.</param>
		/// <param name="from">The remote user.</param>
		private void ReplyDiscoInfo(string id, string type, string from)
		{
			if (StringUtil2.Gd(type, "get"))
			{
				var strm1 = from.Length > 0 ? from : this.GetStreamTarget();

				string response = "<iq type='result' id='" + this.EscapeXml(id) + "' to='" + this.EscapeXml(strm1) + "' from='" + this.TryReadLine() + "'>"
					+ "<query xmlns='http://jabber.org/protocol/disco#info'>"
					+ "<feature var='http://jabber.org/protocol/disco#info'/>"
					+ "<feature var='http://jabber.org/protocol/si/profile/file-transfer'/>"
					+ "<feature var='http://jabber.org/protocol/ibb'/>"
					+ "<feature var='urn:xmpp:jingle:1'/>";

				if (this.deliveryReceipts)
				{
					response += "<feature var='urn:xmpp:receipts'/>";
				}

				response += "</query></iq>";

				this.Send(response);
			}
		}

		/// <summary>
		/// Parses roster.  
		/// </summary> 
		/// <param name="type">The iq type attribute value.</param>
		private void ParseRoster(string type)
		{
			var count = this.responseParser.GetSelectedNodes().Count;

			if (StringUtil2.Gd(type, "result"))
			{
				this.buddies.Clear();
			}

			for (int i = 0; i < count; i++)
			{
				var roster = this.ParseRosterItem(i);
				if (StringUtil2.Gd(type, "result"))
				{
					this.buddies.Add(roster);
				}
				else if (StringUtil2.Gd(type, "set"))
				{
					this.UpdateBuddy(roster);
				}
			}

			this.RaiseRosterLoaded();
		}

		/// <summary>
		/// Gets the roster item.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The roster instance.</returns>
		private PresenceStatus ParseRosterItem(int index)
		{
			var retval = new PresenceStatus(this);

			this.responseParser.ValidatePath("[" + (++index) + "]");

			if (!this.IsElement("item"))
			{
				var error = "XML data is invalid: expected \"item\" tag but found \"" + this.responseParser.GetDomName() + "\".";
				throw new EdiException(603, error);
			}

			retval.Owner = this.CreateJid(this.responseParser.GetAttributeValue("jid"));
			retval.Show = this.responseParser.GetAttributeValue("name");
			retval.Reason = this.responseParser.GetAttributeValue("ask");
			retval.Type = this.responseParser.GetAttributeValue("nickname");

			var subscription = this.responseParser.GetAttributeValue("subscription");

			for (var i = 0; i < rosterSubscriptionValues.Length; i++)
			{
				if (StringUtil2.Gd(subscription, rosterSubscriptionValues[i]))
				{
					retval.Priority = i;
				}
			}

			var count = this.responseParser.GetSelectedNodes().Count;
			for (int m = 1; m <= count; m++)
			{
				this.responseParser.ValidatePath("[" + m + "]");

				if (!this.IsElement("group"))
				{
					var error = "XML data is invalid: expected \"group\" tag but found \"" + this.responseParser.GetDomName() + "\".";
					throw new EdiException(603, error);
				}

				retval.Status = retval.Status + (m > 1 ? "," : "") + this.responseParser.GetDomText();

				this.responseParser.ValidatePath("..");
			}

			this.responseParser.ValidatePath("..");

			return retval;
		}

		/// <summary>
		/// Updates the buddy list with a roster push.
		/// </summary>
		/// <param name="obj"></param>
		private void UpdateBuddy(PresenceStatus obj)
		{
			var index = 0;

			for (; index < this.GetBuddyCount(); index++)
			{
				if (this.GetBuddy(index).Equals(obj))
				{
					break;
				}
			}

			if (obj.Priority != 4)
			{
				if (index == this.GetBuddyCount())
				{
					this.buddies.Add(new PresenceStatus(this));
				}

				this.SetBuddy(index, obj);
				this.RaiseBuddyChanged(index);
			}
			else
			{
				if (index == this.buddies.Count)
				{
					return;
				}

				this.SetBuddy(index, obj);
				this.RaiseBuddyChanged(index);
				this.buddies.RemoveAt(index);
			}
		}

		/// <summary>
		/// Generates the digest value.  
		/// </summary>
		/// <returns>The digest value</returns>
		private string ComputeDigest()
		{
			var bytes = StringUtil2.xu(this.streamId + this.password);
			bytes = StringUtil2.M(7, bytes);
			bytes = StringUtil2.M(8, bytes);
			return StringUtil2.xh(bytes);
		}

		/// <summary>
		/// Occurs when data is fed from the connection.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="eof"></param>
		public override void OnDataReceived(byte[] data, bool eof)
		{
			try
			{
				if (this.compressor != null)
				{
					data = this.compressor.h(data, 0, data.Length);
				}

				this.inputParser.AppendString(TextEncoder.i(data));
			}
			catch (EdiException ex)
			{
				this.vQ(ex);
			}
		}

		/// <summary>
		/// Fired when the server's stream header is received.
		/// </summary>
		/// <param name="request"></param>
		public void HandleStreamStart(string request)
		{
			this.OnStatus(1, request);
			this.streamId = this.inputParser.GetAttributeValue("id");

			if (this.inputParser.GetAttributeValue("version").Equals("1.0"))
			{
				this.streamVersion = 1;
			}
			else
			{
				this.serverMechanisms.Add("AuthIQ/Plaintext");
				this.serverMechanisms.Add("AuthIQ/Digest");
				this.featuresReceived = true;
			}

			this.streamStarted = true;
		}

		/// <summary>
		/// The component has received the closing XML root element tag from the server.
		/// </summary>
		/// <param name="text"></param>
		public void HandleStreamEnd(string text)
		{
			this.OnStatus(1, text);
			this.CloseStream();
		}

		/// <summary>
		/// Fires while the XMPP component is receiving an XML stanza from the server.
		/// </summary>
		/// <param name="response"></param>
		public void ProcessIncomingXml(string response)
		{
			this.pendingLine = response;

			this.OnStatus(1, response);

			this.responseParser.ParseFragment(response, true);

			var rootTagName = this.responseParser.GetDomName();

			var defaultNamespace = this.responseParser.GetDomLocalName();

			var streamNamespace = this.responseParser.GetDomNamespace();

			var isResponse = false;

			if (this.awaitingResponse)
			{
				if ((this.expectedNames != null && this.expectedNames.Length != 0) || (this.expectedNamespaces != null && this.expectedNamespaces.Length != 0))
				{
					for (var i = 0; i < this.expectedNamespaces.Length && !isResponse; i++)
					{
						if (StringUtil2.Gd(streamNamespace, this.expectedNamespaces[i]))
						{
							isResponse = StringUtil2.Gd(rootTagName, this.expectedNames[i]);
						}
					}
				}
				else
				{
					this.responseParser.ValidatePath("/");
					if (this.IsElement("iq"))
					{
						var id = this.responseParser.GetAttributeValue("id");
						var type = this.responseParser.GetAttributeValue("type");

						isResponse = StringUtil2.Gd(id, this.lastId) && StringUtil2.Gd(type, "result");
					}
					else
					{
						isResponse = true;
					}
				}
			}

			try
			{
				if (StringUtil2.Gd(rootTagName, "stream:features"))
				{
					this.ParseFeatures();
				}
				else if (StringUtil2.Gd(rootTagName, "presence"))
				{
					this.ParsePresence();
				}
				else if (StringUtil2.Gd(rootTagName, "message"))
				{
					this.ParseMessage();
				}
				else if (StringUtil2.Gd(rootTagName, "iq"))
				{
					this.ParseIq();
				}
				else if (StringUtil2.Gd(rootTagName, "stream:error") && !isResponse)
				{
					this.ParseStreamError(false);
				}
				else if (StringUtil2.Gd(defaultNamespace, "stream:stream"))
				{
					var error = "XML data is invalid: encountered unknown root element tag \"" + this.responseParser.GetDomName() + "\".";
					this.vQ(new EdiException(603, error));
				}
			}
			catch (EdiException ex)
			{
				if (isResponse)
				{
					this.vQ(ex);
				}
				else
				{
					this.sF(ex);
				}
			}

			if (this.awaitingResponse && isResponse)
			{
				this.expectedNames = this.expectedNamespaces = null;
				this.awaitingResponse = false;
			}

			DictionaryUtil.Y(this.syncRoot);
		}

		/// <summary>
		/// Fires when a buddy changed.
		/// </summary>
		/// <param name="index"></param>
		public void RaiseBuddyChanged(int index)
		{
			if (this.events != null)
			{
				this.events.Lr(index);
			}
		}

		/// <summary>
		/// Fires when XMPP component is establishing a connection to the remote host.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <param name="message"></param>
		/// <param name="formattedMessage"></param>
		public override void Xj(string host, int port, string message, string formattedMessage)
		{
			if (this.events != null)
			{
				this.events.tP(host, port, message);
			}
		}

		/// <summary>
		/// Fires when a connection event occurs.
		/// </summary>
		/// <param name="exceptionCode"></param>
		/// <param name="exceptionString"></param>
		public override void yF(int exceptionCode, string exceptionString)
		{
			if (exceptionCode == 0)
			{
				switch (this.connectMode)
				{
					case 0:
						this.connectMode = 3;
						break;

					case 2:
						this.connectMode = 3;
						break;

					case 1:
						this.connectMode = 2;
						return;

					case 3:
						return;
				}
			}

			if (this.events != null)
			{
				this.events.Qr(exceptionCode, exceptionString);
			}
		}

		/// <summary>
		/// Fires after a connection is closed.
		/// </summary>
		/// <param name="statusCode"></param>
		/// <param name="description"></param>
		public override void yA(int statusCode, string description)
		{
			if (this.compressor != null)
			{
				this.compressor.U();
				this.compressor = null;
			}

			if (this.events != null)
			{
				this.events.Qv(statusCode, description);
			}
		}

		/// <summary>
		/// Forwards the base notification.
		/// </summary>
		public override void Wy()
		{
			if (this.events != null)
			{
				this.events.sc();
			}
		}

		/// <summary>
		/// Fires when an error is reported.
		/// </summary>
		/// <param name="errorCode"></param>
		/// <param name="errorDescription"></param>
		public override void OnStatusMessage(int errorCode, string errorDescription)
		{
			if (this.events != null)
			{
				this.events.Qe(errorCode, errorDescription);
			}
		}

		/// <summary>
		/// Fires for a received message.
		/// </summary>
		/// <param name="id">The message id.</param>
		/// <param name="from">The sender.</param>
		/// <param name="type">The message type index.</param>
		/// <param name="subject">The subject.</param>
		/// <param name="thread">The thread.</param>
		/// <param name="body">The body.</param>
		/// <param name="html">The html content.</param>
		/// <param name="other">The other elements.</param>
		public void RaiseMessage(string id, string from, int type, string subject, string thread, string body, string html, string other)
		{
			if (this.events != null)
			{
				var user = new Jid(from);
				this.events.Q(id, user.Node, user.Domain, user.Resource, type, subject, thread, body, html, other);
			}
		}

		/// <summary>
		/// Fires when XMPP component is sending log information.
		/// </summary>
		/// <param name="warningLevel"></param>
		/// <param name="message"></param>
		public override void OnStatus(int warningLevel, string message)
		{
			if (this.events != null)
			{
				this.events.Qu(warningLevel, message);
			}
		}

		/// <summary>
		/// Fires for each received iq.
		/// </summary>
		/// <param name="xml"></param>
		/// <param name="id"></param>
		/// <param name="from"></param>
		/// <param name="type"></param>
		/// <param name="handled"></param>
		public void RaiseFileRequest(string xml, string id, string from, string type, bool[] handled)
		{
			if (this.events != null)
			{
				this.events.XL(xml, id, from, type, handled);
			}
		}

		/// <summary>
		/// Fires when the roster was processed.
		/// </summary>
		public void RaiseRosterLoaded()
		{
			if (this.events != null)
			{
				this.events.sL();
			}
		}

		/// <summary>
		/// Fires for a received presence.
		/// </summary>
		/// <param name="remoteUser"></param>
		/// <param name="status"></param>
		/// <param name="statusDescription"></param>
		public void RaisePresence(string remoteUser, int status, string statusDescription)
		{
			if (this.events != null)
			{
				var userId = new Jid(remoteUser);
				this.events.Xc(userId.Node, userId.Domain, userId.Resource, status, statusDescription);
			}
		}

		/// <summary>
		/// Fires for a subscription request.
		/// </summary>
		/// <param name="remoteUser"></param>
		/// <param name="accept"></param>
		public void RaiseSubscribeRequest(string remoteUser, bool[] accept)
		{
			if (this.events != null)
			{
				var user = new Jid(remoteUser);
				this.events.td(user.Node, user.Domain, accept);
			}
		}

		/// <summary>
		/// Fires for each file offer.
		/// </summary>
		/// <param name="direction"></param>
		/// <param name="sessionId"></param>
		/// <param name="remoteUser"></param>
		/// <param name="fileName"></param>
		/// <param name="fileDate"></param>
		/// <param name="fileSize"></param>
		/// <param name="accept"></param>
		public void RaiseFileOffer(int direction, string sessionId, string remoteUser, string[] fileName, string fileDate, long fileSize, bool[] accept)
		{
			if (this.events != null)
			{
				var user = new Jid(remoteUser);
				this.events.y(direction, sessionId, user.Node, user.Domain, user.Resource, fileName, fileDate, fileSize, accept);
			}
		}

		/// <summary>
		/// Fires for each transferring slice.
		/// </summary>
		/// <param name="direction"></param>
		/// <param name="sessionId"></param>
		/// <param name="fileName"></param>
		/// <param name="offset"></param>
		/// <param name="percent"></param>
		/// <param name="data"></param>
		/// <param name="cancel"></param>
		public void RaiseFileChunk(int direction, string sessionId, string fileName, long offset, int percent, byte[] data, bool[] cancel)
		{
			if (this.events != null)
			{
				this.events.W(direction, sessionId, fileName, offset, percent, data, cancel);
			}
		}

		/// <summary>
		/// Fires when a file transfer session ends.
		/// </summary>
		/// <param name="direction"></param>
		/// <param name="sessionId"></param>
		/// <param name="fileName"></param>
		/// <param name="done"></param>
		public void RaiseFileFinished(int direction, string sessionId, string fileName, bool done)
		{
			if (this.events != null)
			{
				this.events.NG(direction, sessionId, fileName, done);
			}
		}

		/// <summary>
		/// Esacpes for file name.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The result value.</returns>
		private string EscapeXml(string value)
		{
			var stringBuilder = new TextBuffer2();
			for (var i = 0; i < value.Length; i++)
			{
				var c = value[i];
				switch (c)
				{
					case '<':
						stringBuilder.Py("&lt;");
						continue;

					case '>':
						stringBuilder.Py("&gt;");
						continue;

					case '\'':
						stringBuilder.Py("&apos;");
						continue;

					case '"':
						stringBuilder.Py("&quot;");
						continue;

					case '&':
						stringBuilder.Py("&amp;");
						continue;

					default:
						stringBuilder.Py(c);
						break;
				}
			}

			return stringBuilder.S();
		}

		/// <summary>
		/// Appends a string to a buffer if the buffer exists.
		/// </summary>
		/// <param name="outVal">The out buffer.</param>
		/// <param name="value">The string.</param>
		private static void Append(TextBuffer2 outVal, string value)
		{
			if (outVal != null)
			{
				outVal.Py(value);
			}
		}

		/// <summary>
		/// Appends a char to a buffer if the buffer exists.
		/// </summary>
		/// <param name="outVal">The out buffer.</param>
		/// <param name="value">The char.</param>
		private static void Append(TextBuffer2 outVal, char value)
		{
			if (outVal != null)
			{
				outVal.Py(value);
			}
		}

		/// <summary>
		/// This event fires for text.
		/// </summary>
		/// <param name="rawText"></param>
		public void vL(string rawText)
		{
			bool finalWS = false;

			if (this.lastText.Length > 0)
			{
				char c = this.lastText[this.lastText.Length - 1];
				if (c == ' ' || c == '\n')
				{
					finalWS = true;
				}
			}

			for (int j = 0; j < rawText.Length; j++)
			{
				var c = rawText[j];

				switch (c)
				{
					case '\u0001':
						Append(this.plainText, '<');
						finalWS = false;
						Append(this.htmlText, "&lt;");
						continue;

					case '\u0002':
						Append(this.plainText, '>');
						finalWS = false;
						Append(this.htmlText, "&gt;");
						continue;

					case '\u0003':
						Append(this.plainText, '&');
						finalWS = false;
						Append(this.htmlText, "&amp;");
						continue;

					case '\u0004':
						Append(this.plainText, ' ');
						finalWS = true;
						Append(this.htmlText, "&nbsp;");
						continue;

					case '\u0005':
						Append(this.plainText, '"');
						finalWS = false;
						Append(this.htmlText, "&quot;");
						continue;

					case '\t':
					case '\n':
					case '\r':
					case ' ':
						Append(this.htmlText, c);
						if (this.inPre)
						{
							Append(this.plainText, c);
						}
						else
						{
							if (finalWS)
							{
								continue;
							}

							Append(this.plainText, ' ');
						}

						finalWS = true;
						continue;
				}

				Append(this.plainText, c);
				finalWS = false;

				Append(this.htmlText, c);
			}
		}

		/// <summary>
		/// This event fires for parser-defined entities.
		/// </summary>
		/// <param name="entityName"></param>
		/// <param name="entityValue"></param>
		public void tt(string entityName, string entityValue)
		{
		}

		/// <summary>
		/// This event fires when the parser encounters an invalid XML construct.
		/// </summary>
		/// <param name="description"></param>
		public void vs(string description)
		{
		}

		/// <summary>
		/// This event fires for text between tags.
		/// </summary>
		/// <param name="textValue"></param>
		public void vj(string textValue)
		{
			if (this.lastText.Length > 0)
			{
				char c = this.lastText[this.lastText.Length - 1];

				if (c != ' ' && c != '\n')
				{
					Append(this.plainText, ' ');
				}
			}

			Append(this.htmlText, textValue);
		}

		/// <summary>
		/// This event fires when an entity outside those defined by the library is encountered.
		/// </summary>
		/// <param name="entityName"></param>
		/// <param name="replacementText"></param>
		public void tB(string entityName, string[] replacementText)
		{
			if (StringUtil2.Gd(entityName, "lt"))
			{
				replacementText[0] = "\u0001";
				return;
			}

			if (StringUtil2.Gd(entityName, "gt"))
			{
				replacementText[0] = "\u0002";
				return;
			}

			if (StringUtil2.Gd(entityName, "amp"))
			{
				replacementText[0] = "\u0003";
				return;
			}

			if (StringUtil2.Gd(entityName, "nbsp"))
			{
				replacementText[0] = "\u0004";
				return;
			}

			if (StringUtil2.Gd(entityName, "quot"))
			{
				replacementText[0] = "\u0005";
				return;
			}
		}

		/// <summary>
		/// This event fires when start tag is encountered.
		/// </summary>
		/// <param name="namespaceUri"></param>
		/// <param name="localName"></param>
		/// <param name="qName"></param>
		/// <param name="emptyElement"></param>
		public void Xm(string namespaceUri, string localName, string qName, bool emptyElement)
		{
			Append(this.htmlText, "<" + qName);

			if (StringUtil2.Gd(qName, "PRE"))
			{
				this.inPre = true;
			}

			for (int i = 0; i < this.htmlParser.Attributes.Count; i++)
			{
				HtmlAttribute attribute = (HtmlAttribute)this.htmlParser.Attributes[i];

				string key = attribute.C();
				string value = attribute.f();

				Append(this.htmlText, " " + key);

				if (value.Length > 0)
				{
					char delim = value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
					Append(this.htmlText, "=" + delim);

					char[] strval = value.ToCharArray();

					for (int x = 0; x < strval.Length; x++)
					{
						switch (strval[x])
						{
							case '\u0001':
								Append(this.htmlText, "&lt;");
								continue;

							case '\u0002':
								Append(this.htmlText, "&gt;");
								continue;

							case '\u0003':
								Append(this.htmlText, "&amp;");
								continue;

							case '\u0004':
								Append(this.htmlText, "&nbsp;");
								continue;

							case '\u0005':
								Append(this.htmlText, "&quot;");
								continue;
						}

						Append(this.htmlText, strval[x]);
					}

					Append(this.htmlText, delim);
				}
			}

			Append(this.htmlText, ">");

			if (StringUtil2.Gd(qName, "P"))
			{
				Append(this.plainText, "\r\n\r\n");
			}
			else if (StringUtil2.Gd(qName, "BR") || StringUtil2.Gd(qName, "LI") || StringUtil2.Gd(qName, "DT") || StringUtil2.Gd(qName, "DD") || StringUtil2.Gd(qName, "UL") || StringUtil2.Gd(qName, "H1") || StringUtil2.Gd(qName, "H2") || StringUtil2.Gd(qName, "H3") || StringUtil2.Gd(qName, "H4") || StringUtil2.Gd(qName, "H5") || StringUtil2.Gd(qName, "H6") || StringUtil2.Gd(qName, "H7") || StringUtil2.Gd(qName, "H8") || StringUtil2.Gd(qName, "H9") || StringUtil2.Gd(qName, "DIV") || StringUtil2.Gd(qName, "OL") || StringUtil2.Gd(qName, "TR"))
			{
				Append(this.plainText, "\r\n");
			}

			if (StringUtil2.Gd(qName, "TD") || StringUtil2.Gd(qName, "TH") || StringUtil2.Gd(qName, "LI") || StringUtil2.Gd(qName, "DT") || StringUtil2.Gd(qName, "DD"))
			{
				Append(this.plainText, "  ");
			}
		}

		/// <summary>
		/// This event fires when an end tag is encountered.
		/// </summary>
		/// <param name="namespaceUri"></param>
		/// <param name="localName"></param>
		/// <param name="qName"></param>
		/// <param name="emptyElement"></param>
		public void XF(string namespaceUri, string localName, string qName, bool emptyElement)
		{
			if (StringUtil2.Gd(qName, "PRE"))
			{
				this.inPre = false;
			}

			Append(this.htmlText, "</" + qName + ">");
		}

		/// <summary>
		/// This event fires when a processing instruction is encountered.
		/// </summary>
		/// <param name="textValue"></param>
		public void vG(string textValue)
		{
			Append(this.htmlText, "<?" + textValue + ">");
		}

		/// <summary>
		/// This event fires when a comment is encountered.
		/// </summary>
		/// <param name="textValue"></param>
		public void vI(string textValue)
		{
			Append(this.htmlText, "<!--" + textValue + "-->");
		}

		/// <summary>
		/// This event fires when a EVDEFEN block is encountered.
		/// </summary>
		/// <param name="textValue"></param>
		/// <param name="whiteSpace"></param>
		public void tK(string textValue, string whiteSpace)
		{
			Append(this.htmlText, "<![ " + textValue + " [" + whiteSpace + "]]>");
		}

		/// <summary>
		/// This event fires when a DOCTYPE, ELEMENT, ATTLIST, ENTITY, or NOTATION block is encountered.
		/// </summary>
		/// <param name="textValue"></param>
		public void vm(string textValue)
		{
			Append(this.htmlText, "<!" + textValue + ">");
		}

		/// <summary>
		/// The end element.
		/// </summary>
		private static string StreamEnd = "</stream:stream>";

		/// <summary>
		/// No expected names.
		/// </summary>
		private static string[] NoNames = new string[0];

		/// <summary>
		/// The expected element names of the digest authentication.
		/// </summary>
		private static string[] DigestNames = new string[] { "success", "challenge", "failure" };

		/// <summary>
		/// The expected namespaces of the digest authentication.
		/// </summary>
		private static string[] DigestNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };

		/// <summary>
		/// The expected element names of a final SASL response.
		/// </summary>
		private static string[] SuccessNames = new string[] { "success", "failure" };

		/// <summary>
		/// The expected namespaces of a final SASL response.
		/// </summary>
		private static string[] SuccessNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };

		/// <summary>
		/// The expected element names of the NTLM authentication.
		/// </summary>
		private static string[] NtlmNames = new string[] { "success", "challenge", "failure" };

		/// <summary>
		/// The expected namespaces of the NTLM authentication.
		/// </summary>
		private static string[] NtlmNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };

		/// <summary>
		/// The expected element names of the GSSAPI authentication.
		/// </summary>
		private static string[] GssapiNames = new string[] { "success", "challenge", "failure" };

		/// <summary>
		/// The expected namespaces of the GSSAPI authentication.
		/// </summary>
		private static string[] GssapiNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };

		/// <summary>
		/// The stream error names.
		/// </summary>
		private static string[] StreamErrorNames = new string[] { "stream:error" };

		/// <summary>
		/// The stream namespaces.
		/// </summary>
		private static string[] StreamNamespaces = new string[] { "http://etherx.jabber.org/streams" };

		/// <summary>
		/// The expected element names of the CRAM-MD5 authentication.
		/// </summary>
		private static string[] CramNames = new string[] { "success", "challenge", "failure" };

		/// <summary>
		/// The expected namespaces of the CRAM-MD5 authentication.
		/// </summary>
		private static string[] CramNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };

		/// <summary>
		/// Show values.
		/// </summary>
		private static string[] ShowValues = new string[] { "offline", "chat", "away", "xa", "dnd" };

		/// <summary>
		/// Status values.
		/// </summary>
		private static string[] StatusDescriptions = new string[] { "Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb." };

		/// <summary>
		/// The Authentication methods.
		/// </summary>
		private static string[] AllAuthMethods = new string[] { "SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL", "SASL/CRAM-MD5" };

		/// <summary>
		/// Roster subscription values.
		/// </summary>
		internal static string[] rosterSubscriptionValues = new string[] { "none", "to", "from", "both", "remove" };

		/// <summary>
		/// Available message types.
		/// </summary>
		private static string[] MessageTypes = new string[] { "normal", "chat", "groupchat", "headline", "error" };
	}
}
