/*
 * Implements a POP3 mail client on top of a line-based stream connection. Next to it are a proxy
 * settings holder with a bypass-list matcher, an encoder and decoder for QUIC transport
 * parameters, and two small chunk-tracking types. In Pop3Client every public operation goes
 * through Execute and RunAction, which run one numbered action at a time. Each action sends
 * command lines and requires every reply to begin with "+". Multi-line replies (a message, LIST,
 * UIDL) arrive in OnDataReceived and are parsed according to parseState, while RunAction waits
 * until parseState is back to 0. Headers, body data and status are forwarded to the PopListener
 * owner.
 */
namespace DataAccess
{
	internal class Pop3Client : StreamConnection
	{
		/// <summary>
		/// Number of the action RunAction is running, 0 when idle; a second action started while
		/// this is non-zero is rejected as busy.
		/// </summary>
		private int currentAction;

		/// <summary>
		/// Selects how OnDataReceived treats incoming lines: 0 hands them to the base class, 1
		/// parses message headers, 2 handles the message body, 3 parses LIST lines and 4 parses
		/// UIDL lines.
		/// </summary>
		private int parseState;

		/// <summary>
		/// Message count and total size from the last STAT reply, refreshed after login and after
		/// DELE.
		/// </summary>
		private int messageCount;

		private long totalSize;

		/// <summary>
		/// Chooses the fetch command in action 3: -1 sends "TOP n 0", 0 sends RETR, and any other
		/// value sends "TOP n maxLines".
		/// </summary>
		private int maxLines;

		/// <summary>
		/// When true, header lines are also written to the target and to messageText, and the
		/// target file is opened before the headers rather than at the body.
		/// </summary>
		private bool includeHeaders;

		/// <summary>
		/// Body bytes seen so far with the leading dot of stuffed lines removed, plus 2 for each
		/// completed line; this is the position reported to the listener.
		/// </summary>
		private long bytesReceived;

		/// <summary>
		/// Accumulated message text; SelectMessage sets it to null and ClearMessage replaces it
		/// with an empty builder before each fetch.
		/// </summary>
		private ByteBuilder messageText;

		private int messagePart;

		private string messageUid;

		/// <summary>
		/// True when the next data chunk starts a new line; only then is a leading '.' treated as
		/// dot-stuffing or as the terminator.
		/// </summary>
		private bool atLineStart;

		/// <summary>
		/// Greeting text from the first '&lt;' onward, used by APOP; Connect sets it to null so
		/// APOP fails when the greeting had no '&lt;'.
		/// </summary>
		private string apopTimestamp = "";

		private bool getMessageSize;

		/// <summary>
		/// 1-based number of the message that TOP, RETR, DELE, LIST n and UIDL n act on.
		/// </summary>
		private int messageNumber = 1;

		/// <summary>
		/// Line sent as is by action 6; an empty value sends nothing.
		/// </summary>
		private string customCommand = "";

		private bool allowTerminationOctetInBody;

		private string user = "";

		private string password = "";

		private PopListener listener;

		private string authorizationIdentity = "";

		private bool autoDecodeHeaders = true;

		private string lastHeaderName = "";

		private ObjectList3 headers = new ObjectList3();

		/// <summary>
		/// Cap on stored headers; -1 means no cap.
		/// </summary>
		private int maxHeaders = -1;

		private ObjectList3 recipients = new ObjectList3();

		/// <summary>
		/// Raw value of the previous header line, used to tell whether a continuation line carries
		/// on an encoded word.
		/// </summary>
		private string lastRawValue = "";

		private string subject = "";

		private string from = "";

		private string date = "";

		private string cc = "";

		private string replyTo = "";

		private string to = "";

		private string charset = "";

		/// <summary>
		/// Index in headers of the header that the last line stored, or -1 when the last line was
		/// not stored, so continuation lines have nothing to join.
		/// </summary>
		private int lastHeaderIndex = -1;

		private bool populateMessageText = true;

		protected internal static byte[] AllowedLineStart = StringUtil2.xI("+");

		protected internal static byte[] StlsCommand = StringUtil2.xI("STLS\r\n");

		/// <summary>
		/// An owner that is a PopListener becomes the target of every callback below. An
		/// EdiException from WW(110) is swallowed, so construction still finishes and sets mode to
		/// 110.
		/// </summary>
		public Pop3Client(object owner, object context)
			: base(owner, context)
		{
			if (owner is PopListener)
			{
				listener = (PopListener)owner;
			}
			WK(EmptyBytes.hml);
			try
			{
				WW(110);
			}
			catch (EdiException)
			{
			}
			mode = 110;
		}

		/// <summary>
		/// Captures the listener again when the owner changes, before the base class takes the new
		/// owner.
		/// </summary>
		public override void vO(object owner)
		{
			if (owner is PopListener)
			{
				listener = (PopListener)owner;
			}
			base.vO(owner);
		}

		/// <summary>
		/// RunAction reads base.expectedLength to pick the login method, and 6 is its GSSAPI
		/// branch; for that value ckf is also set before the base call.
		/// </summary>
		public override void SetExpectedLength(int value)
		{
			if (value == 6)
			{
				ckf = true;
			}
			base.SetExpectedLength(value);
		}

		/// <summary>
		/// Each named branch returns the current value as text when request.S() is true. Otherwise
		/// it stores a value taken from the request and falls through to return "". Charset and
		/// encoding are also recorded locally when set, but always go on to the base class as well,
		/// as do unknown names.
		/// </summary>
		protected internal override string GetSetting(SettingRequest request)
		{
			if (request.a("MaxHeaders"))
			{
				if (request.S())
				{
					return maxHeaders.ToString() ?? "";
				}
				maxHeaders = request.J();
			}
			else if (request.a("IncludeHeaders"))
			{
				if (request.S())
				{
					return includeHeaders.ToString() ?? "";
				}
				includeHeaders = request.b();
			}
			else if (request.a("GetMessageSize"))
			{
				if (request.S())
				{
					return getMessageSize.ToString() ?? "";
				}
				getMessageSize = request.b();
			}
			else if (request.a("AuthorizationIdentity"))
			{
				if (request.S())
				{
					return authorizationIdentity ?? "";
				}
				authorizationIdentity = request.T();
			}
			else if (request.a("AutoDecodeHeaders"))
			{
				if (request.S())
				{
					return GetAutoDecodeHeaders().ToString() ?? "";
				}
				SetAutoDecodeHeaders(request.b());
			}
			else if (request.a("PopulateMessageText"))
			{
				if (request.S())
				{
					return populateMessageText.ToString() ?? "";
				}
				populateMessageText = request.b();
			}
			else if (request.a("charset") || request.a("encoding"))
			{
				if (!request.S())
				{
					charset = request.p();
				}
				return base.GetSetting(request);
			}
			else if (request.a("AllowTerminationOctetInBody"))
			{
				if (request.S())
				{
					return allowTerminationOctetInBody.ToString() ?? "";
				}
				allowTerminationOctetInBody = request.b();
			}
			else
			{
				return base.GetSetting(request);
			}
			return "";
		}

		/// <summary>
		/// Action 1: connect if needed, log in and read STAT.
		/// </summary>
		public virtual void Retrieve()
		{
			Execute(1);
		}

		/// <summary>
		/// Runs action 2, which sends QUIT and drops the connection; marking a single message is
		/// action 4 (DELE).
		/// </summary>
		public virtual void Delete()
		{
			Execute(2);
		}

		/// <summary>
		/// Sends RSET, then forgets the charset so the next EnsureIdle passes an empty one to
		/// TextEncoder.
		/// </summary>
		public override void Reset()
		{
			Execute(5);
			charset = "";
		}

		/// <summary>
		/// Setting parseState to 0 under the lock ends the wait loop in WaitForCompletion and sends
		/// later lines to the base handler.
		/// </summary>
		public override void Abort()
		{
			lock (syncRoot)
			{
				base.Abort();
				parseState = 0;
			}
		}

		private void SendCommand(string command)
		{
			SendCommand(command, command);
		}

		/// <summary>
		/// Logs logText instead of the command, so passwords and tokens show as asterisks. A null
		/// command sends nothing and only reads a reply, which ReadGreeting relies on. The reply is
		/// left in pendingLine. Any reply not starting with "+" throws EdiException 171, while both
		/// "+OK" and the "+ " continuation lines of SASL exchanges pass.
		/// </summary>
		private void SendCommand(string command, string logText)
		{
			if (command != null)
			{
				lock (syncRoot)
				{
					OnStatus(0, logText);
				}
			}
			SendCommandLine(command, "\r\n");
			lock (syncRoot)
			{
				OnStatus(1, pendingLine);
			}
			if (!pendingLine.StartsWith("+", System.StringComparison.Ordinal))
			{
				throw new EdiException(171, "POP protocol error. " + pendingLine + ".");
			}
		}

		/// <summary>
		/// Scans every stored header in order, so when a name repeats the last occurrence wins; for
		/// example two Subject headers leave subject set to the second one.
		/// </summary>
		private void UpdateHeaderFields()
		{
			for (int i = 0; i < headers.Count; i++)
			{
				CommandLine2 header = (CommandLine2)headers[i];
				if (header.Matches("subject"))
				{
					subject = header.GetText();
				}
				else if (header.Matches("from"))
				{
					from = header.GetText();
				}
				else if (header.Matches("date"))
				{
					date = header.GetText();
				}
				else if (header.Matches("cc"))
				{
					cc = header.GetText();
				}
				else if (header.Matches("reply-to"))
				{
					replyTo = header.GetText();
				}
				else if (header.Matches("to"))
				{
					to = header.GetText();
				}
			}
		}

		private void ClearMessage()
		{
			// Chained assignment clears lastHeaderName and all six convenience fields to "".
			lastHeaderName = (subject = (from = (date = (cc = (replyTo = (to = ""))))));
			headers.Clear();
			messageText = new ByteBuilder();
		}

		/// <summary>
		/// Holds syncRoot and loops on uA until OnDataReceived, Abort or a failed LIST/UIDL parse
		/// sets parseState back to 0.
		/// </summary>
		private void WaitForCompletion()
		{
			lock (syncRoot)
			{
				eF(true);
				while (parseState != 0)
				{
					uA();
				}
			}
			eF(false);
		}

		/// <summary>
		/// For a reply like "+OK 2 320", the search for a space starts at 5, past "+OK " and the
		/// first digit of the count, so it finds the space between the two numbers. int.Parse
		/// throws if either field is not a plain number.
		/// </summary>
		private void ReadStat()
		{
			SendCommand("STAT");
			int spaceIndex = pendingLine.IndexOf(' ', 5);
			string value = StringUtil2.o(pendingLine, 4, spaceIndex);
			messageCount = int.Parse(value);
			value = StringUtil2.GO(pendingLine, spaceIndex + 1);
			totalSize = long.Parse(value);
		}

		/// <summary>
		/// RunAction calls this under the lock before each action, so the stored charset goes to
		/// TextEncoder again every time.
		/// </summary>
		internal override void EnsureIdle()
		{
			base.EnsureIdle();
			TextEncoder.a();
			TextEncoder.C(charset);
		}

		public void Execute(int action)
		{
			RunAction(action);
		}

		/// <summary>
		/// Action 0 bypasses the busy check and goes straight to uI. For any other action the check
		/// and the claim on currentAction happen together under the lock, so two callers cannot
		/// both start.
		/// </summary>
		private void RunAction(int action)
		{
			if (action == 0)
			{
				uI();
				return;
			}
			lock (syncRoot)
			{
				if (currentAction != 0)
				{
					throw new EdiException(174, "Busy performing current action.");
				}
				EnsureIdle();
				currentAction = action;
			}
			try
			{
				switch (action)
				{
				case 1:
				{
					// Connect is skipped when Wd() is true, so a repeated Retrieve on an open
					// session only logs in again and reads STAT.
					if (!Wd())
					{
						Connect();
					}
					// The login method follows expectedLength: 0 USER/PASS, 1 CRAM-MD5, 2 NTLM, 3
					// APOP, 4 PLAIN, 5 DIGEST-MD5, 6 GSSAPI, 7 XOAUTH2. Any other value sends no
					// login and goes straight to STAT.
					switch (base.expectedLength)
					{
					case 0:
						SendCommand("USER " + user);
						SendCommand("PASS " + password, "PASS ********");
						break;
					case 1:
					{
						SendCommand("AUTH CRAM-MD5");
						// The server challenge is the text after the first space of the "+ ..."
						// reply.
						string challenge = StringUtil2.GO(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal) + 1);
						byte[] response = ComputeCramMd5Response(StringUtil2.xu(challenge), user, password);
						SendCommand(StringUtil2.xh(response));
						break;
					}
					case 2:
						SendCommand("AUTH NTLM");
						// NTLM takes three exchanges: the AUTH line, an initial message built with
						// an empty challenge, and a response built from the challenge in the
						// server's reply.
						SendCommand(b("NTLM", user, password, cm(), ""));
						SendCommand(b("NTLM", user, password, cm(), StringUtil2.GO(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal) + 1)));
						break;
					case 3:
						SendCommand("APOP " + user + " " + ComputeApopDigest());
						break;
					case 4:
					{
						PlainAuth plainAuth = new PlainAuth();
						plainAuth.f(1);
						SendCommand("AUTH PLAIN " + plainAuth.yO(user, password, authorizationIdentity), "AUTH PLAIN ********");
						break;
					}
					case 5:
					{
						DigestAuthenticator digestAuth = new DigestAuthenticator();
						digestAuth.f(1);
						digestAuth.SetDigestUri("pop/" + GetHostName());
						SendCommand("AUTH DIGEST-MD5");
						digestAuth.ParseChallenge(StringUtil2.GO(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal) + 1));
						string digestResponse = digestAuth.ComputeResponse(user, password, authorizationIdentity);
						SendCommand(digestResponse.Replace("\r\n", ""));
						break;
					}
					case 6:
					{
						string servicePrincipal = cs();
						// Without a configured principal, "POP3/" plus the host name is used.
						if (servicePrincipal == null || servicePrincipal.Length == 0)
						{
							servicePrincipal = "POP3/" + cm();
						}
						SendCommand("AUTH GSSAPI");
						SendCommand(b("Kerberos", user, password, servicePrincipal, ""));
						SendCommand(V(StringUtil2.GO(pendingLine, pendingLine.IndexOf(" ", System.StringComparison.Ordinal) + 1), user));
						break;
					}
					case 7:
					{
						XOAuth2Auth xoauth = new XOAuth2Auth();
						xoauth.f(1);
						string authCommand = "AUTH XOAUTH2";
						string token = xoauth.yO(user, password, authorizationIdentity);
						// "AUTH XOAUTH2" is 12 characters, so a 240-character token gives
						// 12+240+2=254 and goes on one line. A 242-character token gives 256, so
						// the command is sent alone and the token is sent only after a "+ " reply.
						if (authCommand.Length + token.Length + 2 > 255)
						{
							SendCommand(authCommand);
							if (pendingLine.StartsWith("+ ", System.StringComparison.Ordinal))
							{
								SendCommand(token, "********");
							}
						}
						else
						{
							SendCommand(authCommand + " " + token, authCommand + " ********");
						}
						// A "+ " reply at this point carries a server error instead of success.
						// Its text is cleaned up for the message, and a line is sent to end the
						// exchange before the exception is thrown.
						if (pendingLine.StartsWith("+ ", System.StringComparison.Ordinal))
						{
							string errorText = StringUtil2.GO(pendingLine, 2);
							errorText = errorText.Trim();
							errorText = StringUtil2.xR(StringUtil2.C(errorText));
							SendCommand("\r\n");
							throw new EdiException(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorText + ".");
						}
						break;
					}
					}
					// Every login path ends with STAT, so messageCount and totalSize are current
					// after Retrieve.
					ReadStat();
					break;
				}
				case 2:
					if (Wd())
					{
						// vB(false) runs in finally, so the connection is dropped even when QUIT's
						// reply is an error.
						try
						{
							lock (syncRoot)
							{
								OnStatus(2, "Forcing disconnection from POP server.");
							}
							SendCommand("QUIT");
						}
						finally
						{
							vB(false);
						}
					}
					break;
				case 5:
					SendCommand("RSET");
					break;
				case 4:
					SendCommand("DELE " + messageNumber);
					// STAT is read again so the counts reflect the DELE.
					ReadStat();
					break;
				case 3:
				{
					// Recipients and message state are cleared before the command is sent, so a
					// failed fetch leaves no data from the previous message.
					recipients.Clear();
					string command;
					lock (syncRoot)
					{
						ClearMessage();
						switch (maxLines)
						{
						case -1:
							command = "TOP " + messageNumber + " 0";
							break;
						case 0:
							command = "RETR " + messageNumber;
							break;
						default:
							command = "TOP " + messageNumber + " " + maxLines;
							break;
						}
					}
					SendCommand(command);
					// parseState is set only after the "+OK" line, so the lines that follow are
					// read as headers.
					parseState = 1;
					bytesReceived = 0L;
					if (includeHeaders)
					{
						// With headers included, the target file must be open before the first
						// header line arrives; an open failure is reported through vQ and sF, and
						// the fetch continues.
						if (targetPath.Length != 0)
						{
							try
							{
								OpenTargetFile(0L);
							}
							catch (EdiException ex)
							{
								vQ(ex);
								sF(ex);
							}
						}
						OnStarted(1);
					}
					WaitForCompletion();
					// Runs after the terminator line has been handled, when every header is
					// stored.
					UpdateHeaderFields();
					break;
				}
				case 7:
					SendCommand("LIST");
					// Parse states 3 and 4 turn each listing line into a listener call until the
					// closing line ends the wait.
					parseState = 3;
					WaitForCompletion();
					break;
				case 8:
					SendCommand("UIDL");
					parseState = 4;
					WaitForCompletion();
					break;
				case 9:
					ReadStat();
					break;
				case 10:
					// Single-line replies; the result stays in pendingLine.
					SendCommand("LIST " + messageNumber);
					break;
				case 11:
					SendCommand("UIDL " + messageNumber);
					break;
				case 6:
					if (customCommand.Length > 0)
					{
						SendCommand(customCommand);
					}
					break;
				}
			}
			finally
			{
				lock (syncRoot)
				{
					// The inner finally returns currentAction to 0 and calls us even when this
					// cleanup throws, so the client never stays busy after a failed action.
					try
					{
						if (O != null)
						{
							if (O.n() == 201)
							{
								try
								{
									((ChannelBase)this).U(false, true);
								}
								catch (EdiException)
								{
								}
							}
							base.J();
						}
					}
					finally
					{
						currentAction = 0;
						us();
					}
				}
			}
		}

		internal override void SetConnectionModeState()
		{
			clz = 3;
		}

		/// <summary>
		/// Resets the session counters and selects message 1. greetingRead makes sure the greeting
		/// is read once: before STLS in the branches that send it, and otherwise after Kf.
		/// </summary>
		private void Connect()
		{
			messageCount = 0;
			totalSize = 0L;
			apopTimestamp = null;
			OnStatus(2, "Connecting to mail server.");
			FinishTransfer();
			SelectMessage(1);
			bool greetingRead = false;
			switch (LP())
			{
			case 0:
				// STLS is sent in this branch only when VX() returns 110, the value the
				// constructor gives mode.
				if (VX() != 110)
				{
					Kf();
					break;
				}
				ReadGreeting();
				greetingRead = true;
				SendCommand("STLS");
				Kf();
				break;
			case 1:
				Kf();
				break;
			case 2:
				ReadGreeting();
				greetingRead = true;
				SendCommand("STLS");
				Kf();
				break;
			}
			if (!greetingRead)
			{
				ReadGreeting();
			}
		}

		private void ReadGreeting()
		{
			// The null command only reads the greeting line into pendingLine.
			SendCommand(null);
			int start = pendingLine.IndexOf("<", System.StringComparison.Ordinal);
			if (start > -1)
			{
				apopTimestamp = StringUtil2.GO(pendingLine, start);
			}
		}

		/// <summary>
		/// The timestamp comes before the password, and the joined text goes through StringUtil2.a
		/// twice to give the digest.
		/// </summary>
		private string ComputeApopDigest()
		{
			if (apopTimestamp == null)
			{
				throw new EdiException(10000, "APOP timestamp not found.");
			}
			return StringUtil2.a(8, StringUtil2.a(6, apopTimestamp + password));
		}

		public void SetAutoDecodeHeaders(bool value)
		{
			autoDecodeHeaders = value;
		}

		public bool GetAutoDecodeHeaders()
		{
			return autoDecodeHeaders;
		}

		public string GetHostName()
		{
			return cm();
		}

		public void SendText(string text)
		{
			vX(text);
		}

		public void SetUserName(string value)
		{
			user = ((value != null) ? value : "");
		}

		/// <summary>
		/// Stores its argument as the password; null becomes "".
		/// </summary>
		public void ExtractHeaders(string value)
		{
			password = ((value != null) ? value : "");
		}

		public void SelectMessage(int number)
		{
			lock (syncRoot)
			{
				// Numbers below 1 become 1, so SelectMessage(0) or SelectMessage(-3) both select
				// message 1. Per-message state is cleared along with it.
				messageNumber = ((number < 1) ? 1 : number);
				headers.Clear();
				messageText = null;
				messagePart = 0;
				messageUid = null;
			}
		}

		public void SetMaxLines(int value)
		{
			// Zero and negative values become 0, which RunAction turns into RETR for the full
			// message; 5 turns into "TOP n 5".
			maxLines = ((value > 0) ? value : 0);
		}

		public void SetIncludeHeaders(bool value)
		{
			includeHeaders = value;
		}

		public override void OnHeaderReceived(string name, int code, string value, string rawValue)
		{
			if (listener != null)
			{
				listener.tK(name, code, value);
			}
		}

		/// <summary>
		/// A non-zero code is reported to the listener as EdiException 172; the description is not
		/// used.
		/// </summary>
		public override void OnConnected(int code, string description)
		{
			if (code == 0)
			{
				OnStatus(2, "Connected.");
			}
			else
			{
				sF(new EdiException(172, "Error communicating with server."));
			}
		}

		public override void OnDisconnected(int code, string description)
		{
			if (code == 0)
			{
				OnStatus(2, "Disconnected.");
			}
			else
			{
				sF(new EdiException(172, "Error communicating with server."));
			}
		}

		/// <summary>
		/// Opens the target here only when headers were not included, since otherwise action 3
		/// already opened it. atLineStart is set so the first body line gets dot handling, and
		/// header continuation state is reset.
		/// </summary>
		private void BeginMessageBody()
		{
			if (!includeHeaders && targetPath.Length != 0)
			{
				try
				{
					OpenTargetFile(0L);
				}
				catch (EdiException ex)
				{
					vQ(ex);
					sF(ex);
				}
			}
			atLineStart = true;
			parseState = 2;
			OnStarted(1);
			lastHeaderIndex = -1;
			lastRawValue = "";
		}

		public override void OnDataReceived(byte[] data, bool lineComplete)
		{
			// A lone "." (byte 46) while still in headers means the message ended without a blank
			// line, as with TOP n 0. BeginMessageBody moves to state 2, and the case 2 code then
			// treats the same line as the terminator.
			if (parseState == 1 & lineComplete && data.Length == 1 && data[0] == 46)
			{
				BeginMessageBody();
			}
			switch (parseState)
			{
			default:
				return;
			case 0:
				base.OnDataReceived(data, lineComplete);
				return;
			case 1:
			{
				if (includeHeaders)
				{
					try
					{
						// A chunk without its line end is written without a trailer and is not
						// parsed as a header.
						WriteDataAndTrailer(data, lineComplete ? EmptyBytes.hml : EmptyBytes.hmj);
					}
					catch (EdiException ex)
					{
						vQ(ex);
						sF(ex);
					}
					if (messageText != null && populateMessageText)
					{
						messageText.q(data).C(lineComplete ? EmptyBytes.hml : EmptyBytes.hmj);
					}
				}
				if (!lineComplete)
				{
					break;
				}
				if (data.Length == 0)
				{
					// The tracker count is reduced only when it is at least the amount taken off,
					// so it never goes below zero; the empty line that ends the headers removes
					// only the VO() length.
					if (progressTrackers[1].l >= VO().Length)
					{
						progressTrackers[1].l -= VO().Length;
					}
					BeginMessageBody();
					break;
				}
				if (progressTrackers[1].l >= data.Length + VO().Length)
				{
					progressTrackers[1].l -= data.Length + VO().Length;
				}
				string line = StringUtil2.xR(data);
				string headerName = HeaderParser2.w(line);
				string headerValue = HeaderParser2.D(line);
				// rawValue keeps the text before TextEncoder.Y, which AddHeader needs to spot
				// encoded words.
				string rawValue = headerValue;
				if (autoDecodeHeaders)
				{
					headerValue = TextEncoder.Y(headerValue);
				}
				AddHeader(headerName, headerValue, rawValue);
				if (headerName.Length > 0)
				{
					// To and Cc lines fill recipients, tagged 0 and 1.
					if (StringUtil2.Gd(headerName, "TO"))
					{
						HeaderParser.ReplaceEntries(recipients, headerValue, 0);
					}
					else if (StringUtil2.Gd(headerName, "CC"))
					{
						HeaderParser.ReplaceEntries(recipients, headerValue, 1);
					}
				}
				else if (headerValue.Length > 0 && lastHeaderIndex > -1)
				{
					// A continuation line runs ReplaceEntries again with the whole merged To or Cc
					// text, so recipients match the unfolded header.
					try
					{
						CommandLine2 header = (CommandLine2)headers[lastHeaderIndex];
						if (StringUtil2.Gd("TO", header.GetCommand()))
						{
							HeaderParser.ReplaceEntries(recipients, header.GetText(), 0);
						}
						else if (StringUtil2.Gd("CC", header.GetCommand()))
						{
							HeaderParser.ReplaceEntries(recipients, header.GetText(), 1);
						}
					}
					catch (EdiException ex)
					{
						vQ(ex);
						sF(ex);
					}
				}
				// lastHeaderName survives continuation lines, so a folded Content-Type value also
				// reaches TextEncoder.o.
				if (headerName.Length > 0)
				{
					lastHeaderName = headerName;
				}
				if (StringUtil2.Gd(lastHeaderName, "Content-Type"))
				{
					TextEncoder.o(headerValue);
					if (messageText != null)
					{
						messageText.x(TextEncoder.g());
					}
				}
				break;
			}
			case 2:
			{
				int length = data.Length;
				// Dot-stuffing: "..abc" loses its first dot and is passed on as ".abc" with length
				// 4, adding 4+2 to bytesReceived. A line that was only "." ends the message:
				// streams close, the listener is told, and parseState returns to 0. When
				// allowTerminationOctetInBody is set and TraceSwitch.sF() is true, that lone "."
				// is kept as body data.
				if (atLineStart && length > 0 && data[0] == 46)
				{
					length--;
					if (length == 0 && (!allowTerminationOctetInBody || !TraceSwitch.sF()))
					{
						CloseStreams();
						OnFinished(1);
						parseState = 0;
						DictionaryUtil.Y(syncRoot);
						break;
					}
					if (!allowTerminationOctetInBody || length > 0)
					{
						byte[] original = data;
						data = new byte[length];
						ArrayUtil.C(original, 1, data, 0, length);
					}
				}
				// Only the first chunk of a line split across several chunks is checked for a
				// leading dot.
				atLineStart = lineComplete;
				bytesReceived += length;
				if (lineComplete)
				{
					bytesReceived += 2L;
				}
				try
				{
					WriteDataAndTrailer(data, lineComplete ? EmptyBytes.hml : EmptyBytes.hmj);
				}
				catch (EdiException ex)
				{
					vQ(ex);
					sF(ex);
				}
				if (messageText != null && populateMessageText)
				{
					messageText.q(data).C(lineComplete ? EmptyBytes.hml : EmptyBytes.hmj);
				}
				// The file and messageText have already received the bytes, so only the listener
				// sees the TextEncoder conversion.
				if (TextEncoder.g().Length > 0)
				{
					data = StringUtil2.xu(TextEncoder.i(data));
				}
				NotifyData(1, bytesReceived, data, lineComplete);
				break;
			}
			case 3:
			{
				// For a LIST line "1 120", the listener gets index 1 and size 120. A line that is
				// not two numbers, such as the closing ".", throws inside the try and sets
				// parseState to 0, which ends the wait.
				string line = TextEncoder.i(data);
				int spaceIndex = line.IndexOf(' ');
				try
				{
					int index = int.Parse(StringUtil2.o(line, 0, spaceIndex));
					int size = int.Parse(StringUtil2.GO(line, spaceIndex + 1));
					NotifyProgress(index, size);
				}
				catch (System.Exception)
				{
					parseState = 0;
				}
				break;
			}
			case 4:
			{
				// Same as LIST, except the text after the first space is passed on as the unique
				// id.
				string line = TextEncoder.i(data);
				int spaceIndex = line.IndexOf(' ');
				try
				{
					int index = int.Parse(StringUtil2.o(line, 0, spaceIndex));
					string uid = StringUtil2.GO(line, spaceIndex + 1);
					NotifyResponse(index, uid);
				}
				catch (System.Exception)
				{
					parseState = 0;
				}
				break;
			}
			}
		}

		public override void OnStarted(int direction)
		{
			if (listener != null)
			{
				listener.cj(direction);
			}
		}

		/// <summary>
		/// Also passes the tracker's V value for this position, next to the raw position.
		/// </summary>
		public void NotifyData(int index, long position, byte[] data, bool lineComplete)
		{
			if (listener != null)
			{
				listener.Xu(index, position, progressTrackers[index].V(position), data, lineComplete);
			}
		}

		public override void OnChunkReceived(int index, long position, byte[] data)
		{
			if (listener != null)
			{
				listener.Xu(index, position, progressTrackers[index].V(position), data, false);
			}
		}

		public override void OnFinished(int direction)
		{
			if (listener != null)
			{
				listener.cG(direction);
			}
		}

		public override void OnStatusMessage(int code, string message)
		{
			if (listener != null)
			{
				listener.Kr(code, message);
			}
		}

		/// <summary>
		/// LIST and UIDL share listener.tQ: LIST passes an empty id with the size, and UIDL passes
		/// the id with size 0.
		/// </summary>
		public virtual void NotifyProgress(int index, int size)
		{
			if (listener != null)
			{
				listener.tQ(index, "", size);
			}
		}

		public virtual void NotifyResponse(int index, string uid)
		{
			if (listener != null)
			{
				listener.tQ(index, uid, 0);
			}
		}

		public override void OnStatus(int direction, string message)
		{
			if (listener != null)
			{
				listener.KH(direction, message);
			}
		}

		public virtual void AddHeader(string name, string value, string rawValue)
		{
			// Continuations use <= because they extend the last stored header rather than adding
			// one. A continuation of a header dropped by the cap is dropped with it.
			if (name.Length == 0 && lastHeaderIndex > -1 && (maxHeaders == -1 || headers.Count <= maxHeaders))
			{
				CommandLine2 last = (CommandLine2)CollectionHelper.f(headers);
				rawValue = rawValue.Trim();
				// When the previous raw value ends with "?=" and this one starts with "=?", the
				// text is joined directly instead of through AppendWord, so adjacent encoded words
				// join with no separator.
				if (autoDecodeHeaders && lastRawValue.EndsWith("?=", System.StringComparison.Ordinal) && rawValue.StartsWith("=?", System.StringComparison.Ordinal))
				{
					last.SetText(last.GetText() + value);
				}
				else
				{
					last.AppendWord(value);
				}
			}
			else if (name.Length > 0 && (maxHeaders == -1 || headers.Count < maxHeaders))
			{
				headers.Add(new CommandLine2(name, value));
				lastHeaderIndex = headers.Count - 1;
			}
			else
			{
				lastHeaderIndex = -1;
			}
			lastRawValue = rawValue;
			// The listener is told about every line, whether or not it was stored.
			if (listener != null)
			{
				listener.KQ(name, value);
			}
		}
	}
	/// <summary>
	/// Holds proxy host, port and credentials, and keeps a Basic authorization value in step with
	/// the credentials.
	/// </summary>
	internal sealed class ProxyConfig : BaseCommand
	{
		public string authorization = "";

		private int authScheme;

		private string userName = "";

		private int authType;

		private int port = 80;

		private string host = "";

		private string password = "";

		private bool autoDetect;

		private string pacUrl = "";

		private bool bypassLocal = true;

		public ProxyConfig()
		{
		}

		public ProxyConfig(string proxyHost, int proxyPort)
			: this(proxyHost, proxyPort, "", "", 0, false)
		{
		}

		/// <summary>
		/// The user name is set before the password, so the authorization is built only by the
		/// SetPassword call. SetAutoDetect runs last and throws for true, after the other fields
		/// are set.
		/// </summary>
		public ProxyConfig(string proxyHost, int proxyPort, string proxyPassword, string proxyUser, int scheme, bool detect)
		{
			SetHost(proxyHost);
			SetUserName(proxyUser);
			SetPort(proxyPort);
			SetAuthScheme(scheme);
			SetPassword(proxyPassword);
			SetAutoDetect(detect);
		}

		public string GetAuthName()
		{
			return AuthTypeName(authType);
		}

		public int GetAuthType()
		{
			return authType;
		}

		public string GetAuthorization()
		{
			return authorization;
		}

		public string GetUserName()
		{
			return userName;
		}

		public int GetPort()
		{
			return port;
		}

		public string GetHost()
		{
			return host;
		}

		public int GetAuthScheme()
		{
			return authScheme;
		}

		/// <summary>
		/// A scheme of 0 is replaced by 3 only when useDefault is true; for example (0, true) gives
		/// 3 and (0, false) gives 0.
		/// </summary>
		public int GetSchemeCode(bool useDefault)
		{
			if (authScheme == 0 & useDefault)
			{
				return 3;
			}
			return authScheme;
		}

		public string GetPassword()
		{
			return password;
		}

		public bool GetAutoDetect()
		{
			return autoDetect;
		}

		/// <summary>
		/// Changing to a different type clears the authorization, and changing to 3 ("None") also
		/// clears both credentials. Setting the same type again keeps them.
		/// </summary>
		public void SetAuthType(int value)
		{
			if (authType != value)
			{
				authorization = "";
				if (value == 3)
				{
					password = (userName = "");
				}
			}
			authType = value;
		}

		/// <summary>
		/// An explicit value marks the type as 2 ("Proprietary"), so later credential changes do
		/// not rebuild it as Basic.
		/// </summary>
		public void SetAuthorization(string value)
		{
			authorization = ((value != null) ? value : "");
			authType = 2;
		}

		public void SetUserName(string value)
		{
			userName = StringUtil2.T(value);
			UpdateAuthorization();
		}

		public void SetPort(int value)
		{
			port = value;
		}

		public void SetHost(string value)
		{
			host = ((value != null) ? value : "");
		}

		public void SetAuthScheme(int value)
		{
			authScheme = value;
		}

		public void SetPassword(string value)
		{
			password = StringUtil2.T(value);
			UpdateAuthorization();
		}

		public void SetBypassLocal(bool value)
		{
			bypassLocal = value;
		}

		public void SetPacUrl(string value)
		{
			pacUrl = value;
		}

		public string GetPacUrl()
		{
			return pacUrl;
		}

		/// <summary>
		/// Only false is accepted; true throws EdiException 702 and leaves autoDetect unchanged.
		/// </summary>
		public void SetAutoDetect(bool value)
		{
			if (value)
			{
				throw new EdiException(702, "Automatic proxy detection functionality is not available in " + ByteConstants.J() + ".");
			}
			autoDetect = value;
		}

		public static string AuthTypeName(int value)
		{
			switch (value)
			{
			case 0:
				return "Basic";
			case 1:
				return "Digest";
			case 2:
				return "Proprietary";
			case 3:
				return "None";
			case 4:
				return "NTLM";
			case 5:
				return "Negotiate";
			case 6:
				return "Automatic";
			default:
				return "";
			}
		}

		/// <summary>
		/// Returns "" unless EmptyBytes.x() is true, in which case WinHttpProxyResolver does the
		/// work.
		/// </summary>
		public static string ResolvePacScript(string url, ByteBuffer2 buffer)
		{
			if (EmptyBytes.x())
			{
				return WinHttpProxyResolver.ResolveProxy(url, buffer);
			}
			return "";
		}

		/// <summary>
		/// These three return fixed results whatever their arguments.
		/// </summary>
		public static bool IsAutoDetectSupported(bool value)
		{
			return false;
		}

		public static string GetAutoConfigUrl(bool value)
		{
			return "";
		}

		public static bool IsHostBypassed(string hostName, int hostPort, string scheme)
		{
			return false;
		}

		public static bool IsBypassed(string bypassList, string hostName, int hostPort, string scheme)
		{
			try
			{
				if (bypassList == null || bypassList.Trim().Length == 0)
				{
					return false;
				}
				string[] entries = bypassList.Split(new char[1] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < entries.Length; i++)
				{
					entries[i] = entries[i].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				if (entries.Length == 0)
				{
					return false;
				}
				if (scheme != null && scheme.Trim().Length > 0)
				{
					scheme = scheme.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (!scheme.EndsWith("://", System.StringComparison.Ordinal))
					{
						scheme += "://";
					}
					for (int i = 0; i < entries.Length; i++)
					{
						if (entries[i].Equals(scheme))
						{
							return true;
						}
					}
				}
				if (hostPort > 0)
				{
					for (int i = 0; i < entries.Length; i++)
					{
						if (entries[i].Equals(string.Concat(hostPort)))
						{
							return true;
						}
					}
				}
				if (hostName != null && hostName.Trim().Length > 0)
				{
					hostName = hostName.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					for (int i = 0; i < entries.Length; i++)
					{
						if (entries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(hostName))
						{
							return true;
						}
						if (entries[i].Contains("*"))
						{
							bool matched = false;
							string remaining = hostName;
							string pattern = entries[i];
							// A pattern reduced to "*" matches whatever is left of the host.
							// Leading stars are skipped, and the literal segment up to the next
							// star must occur in the remaining host, otherwise the entry fails.
							// Without a star the rest must equal the remaining host exactly.
							while (remaining.Length > 0 && pattern.Length > 0)
							{
								if (pattern == "*")
								{
									matched = true;
									break;
								}
								if (pattern[0] == '*')
								{
									while (pattern.Length > 0 && pattern[0] == '*')
									{
										pattern = StringUtil2.GO(pattern, 1);
									}
									if (pattern.Length == 0)
									{
										matched = true;
										break;
									}
									int starIndex = pattern.IndexOf("*", System.StringComparison.Ordinal);
									string segment = ((starIndex < 0) ? pattern : StringUtil2.o(pattern, 0, starIndex));
									int matchIndex = remaining.IndexOf(segment, System.StringComparison.Ordinal);
									if (matchIndex < 0)
									{
										break;
									}
									remaining = StringUtil2.GO(remaining, matchIndex);
								}
								else
								{
									int starIndex = pattern.IndexOf("*", System.StringComparison.Ordinal);
									if (starIndex < 0)
									{
										matched = pattern.Equals(remaining);
										break;
									}
									// A literal prefix before the next star must match the host
									// character for character.
									if (!StringUtil2.o(remaining, 0, starIndex).Equals(StringUtil2.o(pattern, 0, starIndex)))
									{
										break;
									}
									remaining = StringUtil2.GO(remaining, starIndex);
									pattern = StringUtil2.GO(pattern, starIndex);
								}
							}
							if (matched)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// An empty user or password clears the header and no Basic value is built. The Basic value
		/// is built from the user name first and then the password.
		/// </summary>
		private void UpdateAuthorization()
		{
			if (password.Length == 0 || userName.Length == 0)
			{
				authorization = "";
				return;
			}
			switch (authType)
			{
			case 0:
				authorization = "Basic " + StringUtil2.a(1, userName + ":" + password);
				break;
			}
		}

		/// <summary>
		/// Shallow copy of every field.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// Encodes and decodes QUIC transport parameters as a sequence of id and value records. The
	/// initial values are what Encode sends unless they are changed.
	/// </summary>
	internal sealed class TransportParameters
	{
		public byte[] originalDestinationConnectionId = EmptyBytes.hmj;

		public int maxIdleTimeout = 30000;

		public byte[] statelessResetToken = EmptyBytes.hmj;

		public int maxUdpPayloadSize = 1252;

		public int initialMaxData = 786432;

		public int initialMaxStreamDataBidiLocal = 524288;

		public int initialMaxStreamDataBidiRemote = 524288;

		public int initialMaxStreamDataUni = 524288;

		public int initialMaxStreamsBidi = 100;

		public int initialMaxStreamsUni = 100;

		public int ackDelayExponent = 3;

		public int maxAckDelay = 26;

		public int activeConnectionIdLimit = 4;

		public byte[] initialSourceConnectionId = EmptyBytes.hmj;

		public byte[] retrySourceConnectionId = EmptyBytes.hmj;

		public bool disableActiveMigration;

		public byte[] Encode()
		{
			PacketBuffer2 buffer = new PacketBuffer2();
			// Starts with a reserved id of the form 31*N+27 and a length, followed by that many
			// bytes from CryptoFactory.LV, which peers are expected to ignore.
			int greaseId = 27 + 31 * RandomHex.NextRandom(100);
			int greaseLength = RandomHex.NextRandom(16);
			buffer.WriteVarInt(greaseId);
			buffer.WriteVarInt(greaseLength);
			buffer.o(CryptoFactory.LV(greaseLength));
			buffer.WriteVarIntPair(5L, initialMaxStreamDataBidiLocal);
			buffer.WriteVarIntPair(6L, initialMaxStreamDataBidiRemote);
			buffer.WriteVarIntPair(7L, initialMaxStreamDataUni);
			buffer.WriteVarIntPair(4L, initialMaxData);
			buffer.WriteVarIntPair(8L, initialMaxStreamsBidi);
			buffer.WriteVarIntPair(9L, initialMaxStreamsUni);
			buffer.WriteVarIntPair(1L, maxIdleTimeout);
			buffer.WriteVarIntPair(3L, maxUdpPayloadSize);
			// These two are written only when they differ from 25 and 3, the values a receiver
			// assumes when they are absent; the field's starting value of 26 means the delay is
			// written by default.
			if (maxAckDelay != 25)
			{
				buffer.WriteVarIntPair(11L, maxAckDelay);
			}
			if (ackDelayExponent != 3)
			{
				buffer.WriteVarIntPair(10L, ackDelayExponent);
			}
			if (disableActiveMigration)
			{
				buffer.WriteVarInt(12L);
				buffer.WriteVarInt(0L);
			}
			// The reset token is written only when it is exactly 16 bytes; any other length leaves
			// it out.
			if (statelessResetToken.Length == 16)
			{
				buffer.WriteVarInt(2L);
				buffer.WriteVarInt(16L);
				buffer.o(statelessResetToken);
			}
			if (originalDestinationConnectionId.Length != 0)
			{
				buffer.WriteVarInt(0L);
				buffer.WriteBytes2(originalDestinationConnectionId);
			}
			buffer.WriteVarIntPair(14L, activeConnectionIdLimit);
			if (initialSourceConnectionId.Length != 0)
			{
				buffer.WriteVarInt(15L);
				buffer.WriteBytes2(initialSourceConnectionId);
			}
			return buffer.V();
		}

		/// <summary>
		/// Absent integer fields become 0 and maxUdpPayloadSize becomes 65527 before parsing, while
		/// ackDelayExponent and maxAckDelay keep their previous values. Each record's id is read
		/// with GetDataLength, and its value is read either as bytes whose length is read the same
		/// way or as an integer through GetPosition.
		/// </summary>
		public void Decode(byte[] encoded)
		{
			PacketBuffer2 reader = new PacketBuffer2(encoded);
			maxIdleTimeout = 0;
			maxUdpPayloadSize = 65527;
			initialMaxData = 0;
			initialMaxStreamDataBidiLocal = 0;
			initialMaxStreamDataBidiRemote = 0;
			initialMaxStreamDataUni = 0;
			initialMaxStreamsBidi = 0;
			initialMaxStreamsUni = 0;
			activeConnectionIdLimit = 0;
			while (reader.q() > 0)
			{
				switch (reader.GetDataLength())
				{
				case 0L:
					originalDestinationConnectionId = reader.ix((int)reader.GetDataLength());
					break;
				case 1L:
					maxIdleTimeout = (int)reader.GetPosition();
					break;
				case 2L:
					statelessResetToken = reader.ix((int)reader.GetDataLength());
					break;
				case 3L:
					maxUdpPayloadSize = (int)reader.GetPosition();
					break;
				case 4L:
					initialMaxData = (int)reader.GetPosition();
					break;
				case 5L:
					initialMaxStreamDataBidiLocal = (int)reader.GetPosition();
					break;
				case 6L:
					initialMaxStreamDataBidiRemote = (int)reader.GetPosition();
					break;
				case 7L:
					initialMaxStreamDataUni = (int)reader.GetPosition();
					break;
				case 8L:
					initialMaxStreamsBidi = (int)reader.GetPosition();
					break;
				case 9L:
					initialMaxStreamsUni = (int)reader.GetPosition();
					break;
				case 10L:
					ackDelayExponent = (int)reader.GetPosition();
					break;
				case 11L:
					maxAckDelay = (int)reader.GetPosition();
					break;
				case 12L:
					// disable_active_migration must carry no value; any length other than 0
					// throws.
					if (reader.GetDataLength() != 0L)
					{
						throw new EdiException(-1, "wrong length for disable_active_migration");
					}
					disableActiveMigration = true;
					break;
				case 13L:
					reader.ix((int)reader.GetDataLength());
					break;
				case 14L:
					activeConnectionIdLimit = (int)reader.GetPosition();
					break;
				case 15L:
					initialSourceConnectionId = reader.ix((int)reader.GetDataLength());
					break;
				case 16L:
					retrySourceConnectionId = reader.ix((int)reader.GetDataLength());
					break;
				// Id 13 and unknown ids are skipped by reading their bytes.
				default:
					reader.ix((int)reader.GetDataLength());
					break;
				}
			}
		}

		public override string ToString()
		{
			return "original_destination_connection_id(" + RandomHex.ToHex(originalDestinationConnectionId) + ") max_idle_timeout(" + maxIdleTimeout + ") stateless_reset_token(" + RandomHex.ToHex(statelessResetToken) + ") max_udp_payload_size(" + maxUdpPayloadSize + ") initial_max_data(" + initialMaxData + ") initial_max_stream_data_bidi_local(" + initialMaxStreamDataBidiLocal + ") initial_max_stream_data_bidi_remote(" + initialMaxStreamDataBidiRemote + ") initial_max_stream_data_uni(" + initialMaxStreamDataUni + ") initial_max_streams_bidi(" + initialMaxStreamsBidi + ") initial_max_streams_uni(" + initialMaxStreamsUni + ") ack_delay_exponent(" + ackDelayExponent + ") max_ack_delay(" + maxAckDelay + ") disable_active_migration(" + disableActiveMigration + ") preferred_address(...) active_connection_id_limit(" + activeConnectionIdLimit + ") initial_source_connection_id(" + RandomHex.ToHex(initialSourceConnectionId) + ") retry_source_connection_id(" + RandomHex.ToHex(retrySourceConnectionId) + ")";
		}
	}
	/// <summary>
	/// The base and current chunks are created in the constructor and are the first entries of
	/// their lists; pendingChunks is kept in offset order by QueueChunk.
	/// </summary>
	internal sealed class CryptoState
	{
		private ChunkData baseChunk;

		private ChunkData currentChunk;

		private ObjectList3 baseChunks = new ObjectList3();

		private ObjectList3 pendingChunks = new ObjectList3();

		private byte[] previousData = EmptyBytes.hmj;

		public CryptoState()
		{
			baseChunk = CreateChunk();
			currentChunk = CreateChunk();
			baseChunks.Add(baseChunk);
			pendingChunks.Add(currentChunk);
		}

		public byte[] GetBaseData()
		{
			return baseChunk.data;
		}

		public byte[] GetCurrentData()
		{
			return currentChunk.data;
		}

		public byte[] GetPreviousData()
		{
			return previousData;
		}

		/// <summary>
		/// When bP(value, current) is false, the old data moves to previousData; otherwise nothing
		/// changes. previousData stays empty until the first such change.
		/// </summary>
		public void SetCurrentData(byte[] value)
		{
			if (!ByteBuilder.bP(value, currentChunk.data))
			{
				previousData = currentChunk.data;
				currentChunk.data = value;
			}
		}

		/// <summary>
		/// A new chunk goes at the index of the first pending chunk with a strictly greater offset,
		/// so equal offsets keep their arrival order. With offsets 0 and 10 pending, offset 5 gets
		/// index 1, and offset 20 is appended.
		/// </summary>
		public void QueueChunk(byte[] chunk, long chunkOffset)
		{
			for (int i = 0; i < pendingChunks.Count; i++)
			{
				if (((ChunkData)pendingChunks[i]).offset > chunkOffset)
				{
					pendingChunks.yd(new ChunkData(chunk, chunkOffset), i);
					return;
				}
			}
			pendingChunks.Add(new ChunkData(chunk, chunkOffset));
		}

		private ChunkData CreateChunk()
		{
			return new ChunkData(CryptoFactory.LV(8));
		}
	}
	internal sealed class ChunkData
	{
		public byte[] data;

		public long offset;

		/// <summary>
		/// Leaves offset at 0.
		/// </summary>
		public ChunkData(byte[] chunk)
		{
			data = chunk;
		}

		public ChunkData(byte[] chunk, long chunkOffset)
		{
			data = chunk;
			offset = chunkOffset;
		}
	}
}
