/*
 * Runs an LDAP client conversation over the inherited stream connection. Setters and HandleOption
 * fill per-operation fields. WriteRequest encodes one request from those fields into a BER
 * message, adds any controls, sends it, and can block until its reply is handled. OnDataReceived
 * decodes each complete response and forwards results to the LdapSessionOwner callbacks. Both
 * directions share the same fields, so result fields, attributes, the page cookie and the StartTLS
 * state hold whatever the last response left. Paged searches continue from inside the receive
 * path: a searchResDone that carries a cookie sends the next search request.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace DataAccess
{
	internal sealed partial class LdapSession : StreamConnection
	{
		/// <summary>
		/// StartTLS progress: 0 when not in use, 1 while the StartTLS extended response is awaited,
		/// 2 after a successful response. FinishTransfer keeps pumping while it is 1.
		/// </summary>
		private int sslState;
		/// <summary>
		/// SASL credentials for the next bind. It is filled from a saslBindInProgress (14) response
		/// and sent back with the next bind. Null means the credentials element is left out.
		/// </summary>
		private byte[] saslToken;
		private DigestAuthenticator digestAuthenticator;
		/// <summary>
		/// At 3 or above, strings are converted with the UTF-8 helpers and GetCharset reports
		/// UTF-8; below 3, the other StringUtil2 pair and TextEncoder.w() are used.
		/// </summary>
		private int protocolVersion = 3;
		/// <summary>
		/// Selects how a searchResEntry is reported: 11 as a group, 12 as a user, 13 as a computer,
		/// anything else as a plain entry. A value of 4 also changes which values
		/// BuildModifications includes.
		/// </summary>
		private int currentAction;
		/// <summary>
		/// ID for the next outgoing message. WriteRequest post-increments it, so its log lines use
		/// messageId - 1.
		/// </summary>
		private int messageId = 1;
		/// <summary>
		/// Message ID that an abandonRequest (operation 9) asks the server to drop.
		/// </summary>
		private int abandonMessageId;
		private bool reportReferencesAsEntries;
		/// <summary>
		/// True only while the receive path sends a follow-up page. By then attributes holds the
		/// last entry received, so WriteRequest takes the requested names from pagedAttributeNames.
		/// </summary>
		private bool requestingNextPage;
		private string dn = "";
		private string newRdn = "";
		private bool deleteOldRdn = true;
		private string newSuperior = "";
		private string password = "";
		private string resultDescription = "";
		private string matchedDn = "";
		private string searchFilter = "";
		/// <summary>
		/// Serves as request input (names and values for search, add, modify and compare) and as
		/// response output. Each searchResEntry replaces it.
		/// </summary>
		private ObjectList3 attributes = new ObjectList3();
		/// <summary>
		/// Snapshot of the attribute names from the first request of a paged search, reused for
		/// every later page.
		/// </summary>
		private ObjectList3 pagedAttributeNames = new ObjectList3();
		private ObjectList3 references = new ObjectList3();
		private int resultCode;
		/// <summary>
		/// Caps the number of AttributeValue items kept per entry, continuation values included. -1
		/// means no cap.
		/// </summary>
		private int maxAttributes = -1;
		private int sizeLimit;
		private int timeLimit;
		private int derefAliases;
		private bool includeValues = true;
		private int searchScope = 2;
		/// <summary>
		/// Collects bytes across OnDataReceived calls so that a message split over several reads
		/// can be decoded once it is complete.
		/// </summary>
		private Asn1Reader receiveBuffer = new Asn1Reader(EmptyBytes.hmj);
		private string sortSpec = "";
		/// <summary>
		/// Server-side sort control built by SetRequestControls. A fresh reader means no sort is
		/// requested.
		/// </summary>
		private Asn1Reader sortControl = new Asn1Reader();
		private int pageSize;
		/// <summary>
		/// Cookie from the last paged-results response control. An empty cookie asks the server for
		/// the first page.
		/// </summary>
		private byte[] pageCookie = EmptyBytes.hmj;
		/// <summary>
		/// Paged-results control rebuilt by GetSourceLength from pageSize and pageCookie whenever
		/// either changes.
		/// </summary>
		private Asn1Reader pagingControl = new Asn1Reader();
		private byte[] extendedName = EmptyBytes.hmj;
		private byte[] extendedValue = EmptyBytes.hmj;
		/// <summary>
		/// When set together with a tracker in B, OnDataReceived stops at any message whose ID is
		/// not the tracked one, or that arrives after the tracker is done.
		/// </summary>
		private bool ignoreUnidentifiedPackets;
		/// <summary>
		/// The four control lists work in pairs: the OID bytes at index i belong with the value
		/// bytes at index i of the matching values list.
		/// </summary>
		private ObjectList3 responseControlOids = new ObjectList3();
		private ObjectList3 responseControlValues = new ObjectList3();
		private ObjectList3 requestControlOids = new ObjectList3();
		private ObjectList3 requestControlValues = new ObjectList3();
		private string listGroupsFilter = "objectclass=group";
		private string listGroupMembersFilter = "objectclass=user";
		private string listComputersFilter = "objectclass=computer";
		private LdapSessionOwner owner;
		private bool friendlyGuid;
		private bool friendlySid;
		private string usersDn = "";
		private string computersDn = "";
		private bool suppressEntries;
		private bool useDefaultDC;

		/// <summary>
		/// The host becomes the owner only if it implements LdapSessionOwner. Otherwise callbacks
		/// stay off until AttachHandler supplies one.
		/// </summary>
		public LdapSession(object host, object context) : base(host, context)
		{
			if (host is LdapSessionOwner)
			{
				owner = (LdapSessionOwner) host;
			}
			InitializeDefaults();
		}

		public override void Reset()
		{
			InitializeDefaults();
		}

		/// <summary>
		/// Restores the per-operation and protocol state. The owner, the three list filters,
		/// usersDn, computersDn and suppressEntries are not touched, so they survive Reset.
		/// </summary>
		private void InitializeDefaults()
		{
			sslState = 0;
			saslToken = null;
			digestAuthenticator = null;
			protocolVersion = 3;
			currentAction = 0;
			abandonMessageId = 0;
			messageId = 1;
			maxAttributes = -1;
			attributes = new ObjectList3();
			pagedAttributeNames = new ObjectList3();
			references = new ObjectList3();
			reportReferencesAsEntries = false;
			requestingNextPage = false;
			dn = "";
			newRdn = "";
			deleteOldRdn = true;
			newSuperior = "";
			password = "";
			resultCode = 0;
			resultDescription = "";
			matchedDn = "";
			sizeLimit = 0;
			searchFilter = "";
			includeValues = true;
			searchScope = 2;
			timeLimit = 0;
			derefAliases = 0;
			receiveBuffer = new Asn1Reader(EmptyBytes.hmj);
			sortSpec = "";
			sortControl = new Asn1Reader();
			pageSize = 0;
			pageCookie = EmptyBytes.hmj;
			pagingControl = new Asn1Reader();
			extendedName = EmptyBytes.hmj;
			extendedValue = EmptyBytes.hmj;
			ignoreUnidentifiedPackets = false;
			responseControlOids = new ObjectList3();
			responseControlValues = new ObjectList3();
			requestControlOids = new ObjectList3();
			requestControlValues = new ObjectList3();
			friendlyGuid = false;
			friendlySid = false;
			useDefaultDC = false;
			// An EdiException from WW is ignored so that the remaining defaults are still applied.
			try
			{
				WW(389);
			}
			catch (EdiException)
			{
			}
			rc(60);
			base.mode = 389;
		}

		public override void AttachHandler(Object handler)
		{
			if (handler is LdapSessionOwner)
			{
				owner = (LdapSessionOwner) handler;
			}
			base.AttachHandler(handler);
		}

		/// <summary>
		/// Returns the first attribute whose name matches exactly (String.Equals, case-sensitive).
		/// Extra values of a multi-valued attribute have empty names, so only the first value is
		/// ever returned. A missing attribute and an empty value both give "".
		/// </summary>
		public string GetAttributeValue(string name)
		{
			for (int i = 0; i < attributes.Count; i++)
			{
				if (((AttributeValue) attributes[i]).GetName().Equals(name))
				{
					return DecodeString(GetAttributeBytes((AttributeValue) attributes[i], false));
				}
			}
			return "";
		}

		public int GetProtocolVersion()
		{
			return protocolVersion;
		}

		/// <summary>
		/// For each recognised option name, returns the current value when request.S() is true;
		/// otherwise stores the value taken from request and returns "". Names not listed here go
		/// to the base class.
		/// </summary>
		protected internal override string HandleOption(SettingRequest request)
		{
			if (request.a("IgnoreUnidentifiedPackets"))
			{
				if (request.S())
				{
					return ignoreUnidentifiedPackets.ToString() ?? "";
				}
				ignoreUnidentifiedPackets = request.b();
			}
			else if (request.a("RequestControls"))
			{
				if (request.S())
				{
					return FormatControls(requestControlOids, requestControlValues);
				}
				ParseControls(request.p(), requestControlOids, requestControlValues);
			}
			else if (request.a("ResponseControls"))
			{
				if (request.S())
				{
					return FormatControls(responseControlOids, responseControlValues);
				}
				ParseControls(request.p(), responseControlOids, responseControlValues);
			}
			else if (request.a("MaxAttributes"))
			{
				if (request.S())
				{
					return maxAttributes.ToString();
				}
				maxAttributes = request.J();
			}
			else if (request.a("AuthMechanism") || request.a("AuthScheme"))
			{
				if (request.S())
				{
					return GetExpectedLength().ToString();
				}
				SetExpectedLength(request.J());
			}
			else if (request.a("FriendlyGUID"))
			{
				if (request.S())
				{
					return IsFriendlyGuid().ToString() ?? "";
				}
				SetFriendlyGuid(request.b());
			}
			else if (request.a("FriendlySID"))
			{
				if (request.S())
				{
					return IsFriendlySid().ToString() ?? "";
				}
				SetFriendlySid(request.b());
			}
			else if (request.a("ListGroupsFilter"))
			{
				if (request.S())
				{
					return listGroupsFilter;
				}
				listGroupsFilter = request.T();
			}
			else if (request.a("ListGroupMembersFilter"))
			{
				if (request.S())
				{
					return listGroupMembersFilter;
				}
				listGroupMembersFilter = request.T();
			}
			else if (request.a("ListComputersFilter"))
			{
				if (request.S())
				{
					return listComputersFilter;
				}
				listComputersFilter = request.T();
			}
			else if (request.a("UsersDN"))
			{
				if (request.S())
				{
					return (usersDn);
				}
				usersDn = request.p();
			}
			else if (request.a("ComputersDN"))
			{
				if (request.S())
				{
					return (computersDn);
				}
				computersDn = request.p();
			}
			else if (EmptyBytes.x() && request.a("DomainController") && request.S())
			{
				return NativeInterop.U(null);
			}
			else if (EmptyBytes.x() && request.a("UseDefaultDC"))
			{
				if (request.S())
				{
					return useDefaultDC.ToString() ?? "";
				}
				useDefaultDC = request.b();
			}
			else
			{
				return base.HandleOption(request);
			}
			return "";
		}

		/// <summary>
		/// When Vj() holds after the base handling, an empty chunk is passed to OnDataReceived so
		/// that messages already waiting in receiveBuffer get decoded.
		/// </summary>
		public override void OnStateChanged(bool connected)
		{
			base.OnStateChanged(connected);
			if (Vj())
			{
				OnDataReceived(EmptyBytes.hmj, false);
			}
		}

		/// <summary>
		/// When useDefaultDC is set and no controller is configured, one is filled from
		/// NativeInterop.U before the base transfer. When clz is 2, StartTLS follows: an extended
		/// request carrying StartTlsOid and no value is sent, and the connection is pumped until
		/// the response handler moves sslState off 1.
		/// </summary>
		internal override void FinishTransfer()
		{
			if (useDefaultDC && String.IsNullOrEmpty(GetDomainController()))
			{
				SetDomainController(NativeInterop.U(null));
			}
			base.FinishTransfer();
			if (clz == 2)
			{
				extendedName = StartTlsOid;
				extendedValue = EmptyBytes.hmj;
				sslState = 1;
				OnStateChanged(true);
				try
				{
					SendOperation(10);
				}
				catch (EdiException ex)
				{
					// Error 336 is rethrown with a StartTLS-specific message; any other error is
					// rethrown unchanged.
					if (ex.n() == 336)
					{
						throw new EdiException(336, "Explicit SSL Failed. Protocol Error.");
					}
					else
					{
						throw ex;
					}
				}
				// Wd returning false aborts the loop with an exception instead of waiting forever
				// for the extended response.
				while (sslState == 1)
				{
					if (!Wd())
					{
						throw new EdiException(336, "Explicit SSL Failed. Protocol Error.");
					}
					uA();
				}
			}
		}

		internal override void EnsureIdle()
		{
			base.EnsureIdle();
			clx = 0;
		}

		/// <summary>
		/// A tracker is created only when the base field a is non-zero. It captures messageId
		/// before WriteRequest increments it, so its ID matches the message being sent. B keeps it
		/// so that the response path can mark it done.
		/// </summary>
		private void SendOperation(int operation)
		{
			B = ((ConnectionBase) this).a != 0L ? new PendingLdapRequest(messageId) : null;
			WriteRequest(operation, B);
		}

		/// <summary>
		/// Builds the LDAPMessage as a sequence of message ID, operation body and optional controls
		/// [0]. Response controls are cleared first so that after the reply they reflect only this
		/// request.
		/// </summary>
		private void WriteRequest(int operation, PendingLdapRequest tracker)
		{
			ByteBuffer2 log = new ByteBuffer2();
			responseControlOids.f(0);
			responseControlValues.f(0);
			Asn1Reader message = new Asn1Reader();
			Asn1Reader body = new Asn1Reader();
			Asn1Reader list = new Asn1Reader();
			// Example: with messageId at 5, the message encodes 5, the field becomes 6, and the
			// log line shows 6 - 1 = 5.
			message.GG(messageId++);
			switch (operation)
			{
				case 1:
					AppendOperation("bindRequest", messageId - 1, log);
					AppendField(null, dn, log);
					body.GG(protocolVersion);
					body.Gx((EncodeString(dn)));
					// Mechanism 0 means a simple bind: the password goes into context tag 128. Any
					// other mechanism builds a SASL credentials element instead.
					if (GetExpectedLength() == 0)
					{
						AppendField("simple", null, log);
						body.S((EncodeString(password)), 128);
					}
					else
					{
						Asn1Reader sasl = new Asn1Reader();
						string mechanism = null;
						// Mechanism 1 maps to DIGEST-MD5; 2, 3 and 6 map to GSS-SPNEGO; 7 maps to
						// EXTERNAL, which always sends an empty credentials value.
						switch (GetExpectedLength())
						{
							case 1:
								mechanism = "DIGEST-MD5";
								AppendField("sasl DIGEST-MD5", null, log);
								break;
							case 2:
							case 3:
							case 6:
								mechanism = "GSS-SPNEGO";
								AppendField("sasl GSS-SPNEGO", null, log);
								break;
							case 7:
								mechanism = "EXTERNAL";
								saslToken = EmptyBytes.hmj;
								AppendField("sasl EXTERNAL", null, log);
								break;
							default:
								break;
						}
						sasl.Gx(EncodeString(mechanism));
						// On the first DIGEST-MD5 or GSS-SPNEGO step the token is null, so only
						// the mechanism is sent. Later steps echo the token from the last
						// saslBindInProgress reply.
						if (saslToken != null)
						{
							sasl.Gx(saslToken);
							AppendField("saslToken", ToHexString(saslToken), log);
						}
						body.i(sasl.pr(), 163);
					}
					body.k(96);
					break;
				case 2:
					AppendOperation("unbindRequest", messageId - 1, log);
					body.GW(66);
					break;
				case 3:
					AppendOperation("searchRequest", messageId - 1, log);
					AppendField(null, dn, log);
					body.Gx((EncodeString(dn)));
					body.GM(searchScope);
					body.GM(derefAliases);
					body.GG(sizeLimit);
					body.GG(timeLimit);
					// The typesOnly flag is sent as the inverse of includeValues.
					body.Gv(!includeValues);
					FilterParser filter = new FilterParser((EncodeString(searchFilter)),0);
					body.GQ(filter.GetRoot());
					AppendField("filter", searchFilter, log);
					// Follow-up pages re-send the names saved on the first request, because
					// attributes now holds entry data from the server.
					if (requestingNextPage)
					{
						AppendField("size", pageSize.ToString(), log);
						AppendField("pageCookie", ToHexString(pageCookie), log);
						{
							for (int i = 0; i < pagedAttributeNames.Count; i++)
							{
								list.Gx((EncodeString((String) pagedAttributeNames[i])));
							}
						}
					}
					else
					{
						{
							// The names come from the current attributes list. An empty list
							// produces an empty attribute selection, which under LDAP asks for all
							// user attributes.
							for (int i = 0; i < ReceiveResponseLocked(); i++)
							{
								list.Gx((EncodeString(GetAttribute(i).GetName())));
							}
						}
						// Only the first request of a paged search records the names, so every
						// later page asks for the same attributes.
						if (pageSize > 0)
						{
							AppendField("size", pageSize.ToString(), log);
							pagedAttributeNames.Clear();
							{
								for (int i = 0; i < ReceiveResponseLocked(); i++)
								{
									pagedAttributeNames.Add((Object) (GetAttribute(i).GetName()));
								}
							}
						}
					}
					list.pK();
					body.GQ(list);
					body.k(99);
					break;
				case 4:
					AppendOperation("modifyRequest", messageId - 1, log);
					AppendField(null, dn, log);
					body.Gx((EncodeString(dn)));
					// Passing true wraps each attribute in an operation taken from its flags. An
					// add request passes false and sends bare attribute/value sets.
					body.GQ(BuildModifications(true));
					body.k(102);
					break;
				case 5:
					AppendOperation("modifyRDNRequest", messageId - 1, log);
					AppendField(null, dn, log);
					AppendField("newRDN", newRdn, log);
					body.Gx((EncodeString(dn)));
					body.Gx((EncodeString(newRdn)));
					body.Gv(deleteOldRdn);
					// newSuperior is sent only when non-empty, as context tag 128.
					if ((newSuperior.Length) != 0)
					{
						body.S((EncodeString(newSuperior)), 128);
					}
					body.k(108);
					break;
				case 6:
					AppendOperation("addRequest", messageId - 1, log);
					AppendField(null, dn, log);
					body.Gx((EncodeString(dn)));
					body.GQ(BuildModifications(false));
					body.k(104);
					break;
				case 7:
					AppendOperation("delRequest", messageId - 1, log);
					AppendField(null, dn, log);
					// A delete request is a primitive element whose content is the DN itself, with
					// no inner sequence.
					body.S((EncodeString(dn)), 74);
					break;
				case 8:
					AppendOperation("compareDNRequest", messageId - 1, log);
					AppendField(null, dn, log);
					// Only attribute 0 is used as the assertion. With an empty attributes list,
					// GetAttribute throws EdiException 202 before anything is sent.
					list.Gx((EncodeString(GetAttribute(0).GetName())));
					list.Gx(GetAttributeBytes(GetAttribute(0), true));
					list.pK();
					body.Gx((EncodeString(dn)));
					body.GQ(list);
					body.k(110);
					break;
				case 9:
					AppendOperation("abandonRequest", messageId - 1, log);
					AppendField("abandonMessageId", abandonMessageId.ToString(), log);
					body.b(abandonMessageId, 80);
					break;
				case 10:
					AppendOperation("extendedReq", messageId - 1, log);
					// The extended request name goes in context tag 128. The value goes in tag 129
					// and only when it is non-empty.
					body.k(119);
					body.S(extendedName, 128);
					if (extendedValue != null && extendedValue.Length != 0)
					{
						body.S(extendedValue, 129);
					}
					break;
			}
			message.GQ(body);
			Asn1Reader controls = null;
			// Paging and sort controls are attached only to searches. GetSourceLength with page
			// size 0 and SetRequestControls with an empty spec leave fresh readers, and the b()
			// check decides whether they are included.
			if (operation == 3)
			{
				if (pagingControl.b() != 0 || sortControl.b() != 0)
				{
					controls = new Asn1Reader();
					controls.GQ(pagingControl);
					controls.GQ(sortControl);
				}
			}
			if (requestControlOids.Count > 0)
			{
				if (controls == null)
				{
					controls = new Asn1Reader();
				}
				// Each user-supplied control is sent with criticality false. Its value is left out
				// when the value bytes are empty.
				for (int i = 0; i < requestControlOids.Count; i++)
				{
					Asn1Reader control = new Asn1Reader();
					control.Gx((byte[])requestControlOids[i]);
					control.Gv(false);
					byte[] value = (byte[])requestControlValues[i];
					if (value.Length != 0)
					{
						control.Gx(value);
					}
					control.pK();
					controls.GQ(control);
				}
			}
			if (controls != null)
			{
				controls.k(0xa0);
				message.GQ(controls);
			}
			message.pK();
			byte[] packet = message.pr();
			E(packet);
			// A bind request is logged with an empty dump, so its password or SASL bytes are not
			// hex-dumped.
			NotifyMessage(0, log.f(), operation == 1 ? "" : FormatHexDump(packet));
			// An unbind gets no reply, so it never waits. For other operations with a tracker, the
			// connection is pumped until tracker.q() holds, and an exception is thrown if Wd fails
			// first.
			if (operation != 2 && tracker != null)
			{
				while (!tracker.q())
				{
					if (!Wd())
					{
						throw new EdiException(336, "Protocol error.");
					}
					uA();
				}
			}
		}

		/// <summary>
		/// Produces rows of 16 bytes, each row showing an offset, the hex bytes and a text column.
		/// </summary>
		private string FormatHexDump(byte[] data)
		{
			TextBuffer2 hex = new TextBuffer2();
			TextBuffer2 text = new TextBuffer2();
			int length = data.Length;
			// Rounds the length up to a multiple of 16 so the last row is padded. Example: 20
			// bytes give 32, so the second row shows 4 bytes followed by 12 blank columns.
			int paddedLength = length % 16 == 0 ? length : length + (16 - (length % 16));
			for (int offset = 0; offset < paddedLength; offset += 16)
			{
				if (offset > 0)
				{
					hex.Py("\r\n");
				}
				hex.Py(StringUtil2.h(offset, 4, true));
				hex.Py("  ");
				text.g(0);
				for (int column = 0; column < 16; ++column)
				{
					char ch;
					if (offset + column < length)
					{
						hex.Py(StringUtil2.h(data[offset + column], 1, true));
						int value = data[offset + column];
						// Only printable ASCII from 32 to 126 is shown as itself; every other byte
						// appears as '.'.
						ch = (char) ((value >= 32 && value <= 126) ? value : '.');
					}
					else
					{
						hex.Py("  ");
						ch = ' ';
					}
					hex.Py(' ');
					text.Py(ch);
				}
				hex.Py("  ").Py(text.S());
			}
			return hex.S();
		}

		/// <summary>
		/// Labels result codes for the message log. Codes outside the table, such as 9 or 35, give
		/// "unknown(n)".
		/// </summary>
		private string FormatResultCode(int code)
		{
			switch (code)
			{
				case 0:
					return "success(" + code + ")";
				case 1:
					return "operationsError(" + code + ")";
				case 2:
					return "protocolError(" + code + ")";
				case 3:
					return "timeLimitExceeded(" + code + ")";
				case 4:
					return "sizeLimitExceeded(" + code + ")";
				case 5:
					return "compareFalse(" + code + ")";
				case 6:
					return "compareTrue(" + code + ")";
				case 7:
					return "authMethodNotSupported(" + code + ")";
				case 8:
					return "strongerAuthRequired(" + code + ")";
				case 10:
					return "referral(" + code + ")";
				case 11:
					return "adminLimitExceeded(" + code + ")";
				case 12:
					return "unavailableCriticalExtension(" + code + ")";
				case 13:
					return "confidentialityRequired(" + code + ")";
				case 14:
					return "saslBindInProgress(" + code + ")";
				case 16:
					return "noSuchAttribute(" + code + ")";
				case 17:
					return "undefinedAttributeType(" + code + ")";
				case 18:
					return "inappropriateMatching(" + code + ")";
				case 19:
					return "constraintViolation(" + code + ")";
				case 20:
					return "attributeOrValueExists(" + code + ")";
				case 21:
					return "invalidAttributeSyntax(" + code + ")";
				case 32:
					return "noSuchObject(" + code + ")";
				case 33:
					return "aliasProblem(" + code + ")";
				case 34:
					return "invalidDNSyntax(" + code + ")";
				case 36:
					return "aliasDereferencingProblem(" + code + ")";
				case 48:
					return "inappropriateAuthentication(" + code + ")";
				case 49:
					return "invalidCredentials(" + code + ")";
				case 50:
					return "insufficientAccessRights(" + code + ")";
				case 51:
					return "busy(" + code + ")";
				case 52:
					return "unavailable(" + code + ")";
				case 53:
					return "unwillingToPerform(" + code + ")";
				case 54:
					return "loopDetect(" + code + ")";
				case 64:
					return "namingViolation(" + code + ")";
				case 65:
					return "objectClassViolation(" + code + ")";
				case 66:
					return "notAllowedOnNonLeaf(" + code + ")";
				case 67:
					return "notAllowedOnRDN(" + code + ")";
				case 68:
					return "entryAlreadyExists(" + code + ")";
				case 69:
					return "objectClassModsProhibited(" + code + ")";
				case 71:
					return "affectsMultipleDSAs(" + code + ")";
				case 80:
					return "other(" + code + ")";
				default:
					return "unknown(" + code + ")";
			}
		}

		private string ToHexString(byte[] data)
		{
			HexCodec codec = new HexCodec(null, new Object());
			codec.g(data);
			codec.Lf(8);
			codec.LD(2);
			return StringUtil2.xR(codec.D());
		}

		private void AppendOperation(string name, int id, ByteBuffer2 log)
		{
			log.x(name + "(" + id + ")");
		}

		/// <summary>
		/// Callers pass null for the part they leave out. The branches write ` "value"`, ` name` or
		/// ` name="value"`, and nothing when both parts pass the StringUtil2.TQ test.
		/// </summary>
		private void AppendField(string name, string value, ByteBuffer2 log)
		{
			if (StringUtil2.TQ(name) && StringUtil2.TQ(value))
			{
				return;
			}
			else if (StringUtil2.TQ(name) && (! StringUtil2.TQ(value)))
			{
				log.x(" \"" + value + "\"");
				return;
			}
			else if ((! StringUtil2.TQ(name)) && StringUtil2.TQ(value))
			{
				log.x(" " + name);
				return;
			}
			log.x(" " + name + "=\"" + value + "\"");
		}

		/// <summary>
		/// Groups the attributes list into LDAP attribute/value-set entries. An item with a
		/// non-empty name starts a new entry, and each following item with an empty name adds a
		/// value to it. Example: [mail=a, ""=b, cn=c] becomes mail{a,b} and cn{c}. The first item
		/// is expected to be named, since value sets are only created at a named item.
		/// </summary>
		private Asn1Reader BuildModifications(bool withOperations)
		{
			Asn1Reader result = new Asn1Reader();
			Asn1Reader modification = null;
			Asn1Reader values = null;
			int operation = -1;
			{
				// The loop runs one step past the last index so that the final group is flushed
				// when index equals the count.
				for (int index = 0; index <= ReceiveResponseLocked(); index++)
				{
					if (index == ReceiveResponseLocked() || (GetAttribute(index).GetName().Length) > 0)
					{
						if (values != null)
						{
							values.pg();
							modification.GQ(values);
							modification.pK();
							if (operation != -1)
							{
								Asn1Reader wrapper = new Asn1Reader();
								wrapper.b(operation, 10);
								wrapper.GQ(modification);
								wrapper.pK();
								result.GQ(wrapper);
							}
							else
							{
								result.GQ(modification);
							}
						}
						modification = new Asn1Reader();
						values = new Asn1Reader();
						if (index < ReceiveResponseLocked())
						{
							modification.Gx((EncodeString(GetAttribute(index).GetName())));
							// The operation comes from the flags of the named item that starts the
							// group. -1 marks groups that get no operation wrapper.
							operation = withOperations ? GetAttribute(index).GetFlags() : -1;
						}
					}
					if (index < ReceiveResponseLocked())
					{
						byte[] value = GetAttributeBytes(GetAttribute(index), true);
						// When currentAction is 4 and the group's operation is 1, empty values are
						// skipped, which can leave that value set empty.
						if (currentAction != 4 || operation != 1 || (value != null && value.Length != 0))
						{
							values.Gx(value);
						}
					}
				}
			}
			result.pK();
			return result;
		}

		/// <summary>
		/// Each item holds the attribute name at element 0 and its value set at element 1. The
		/// first value is stored under the name, and further values are stored with empty names, in
		/// the layout BuildModifications reads back.
		/// </summary>
		private void ParseAttributes(Asn1Reader entry)
		{
			attributes = new ObjectList3();
			int index = 0;
			for (;;)
			{
				Asn1Reader item = entry.o(index, 0x1bf);
				if (item == null)
				{
					break;
				}
				Asn1Reader values = item.a(1);
				byte[] first = EmptyBytes.hmj;
				try
				{
					// An empty value set makes the read fail; the attribute is then kept with an
					// empty value.
					first = values.h(0);
				}
				catch (EdiException)
				{
				}
				// The cap counts every stored item. Example: maxAttributes 2 with cn{a,b} and
				// mail{c} keeps cn=a and ""=b, and mail is dropped.
				if (maxAttributes == -1 || attributes.Count < maxAttributes)
				{
					attributes.Add((Object) (new AttributeValue(this, (DecodeString(item.h(0))), first, 0)));
				}
				int valueIndex = 1;
				for (;;)
				{
					byte[] value = values.g(valueIndex++, 0x1bf);
					if (value == null)
					{
						break;
					}
					if (maxAttributes == -1 || attributes.Count < maxAttributes)
					{
						attributes.Add((Object) (new AttributeValue(this, "", value, 0)));
					}
				}
				index++;
			}
		}

		public AttributeValue GetAttribute(int index)
		{
			CheckAttributeIndex(index);
			return (AttributeValue) attributes[index];
		}

		internal void CheckAttributeIndex(int index)
		{
			if (index < 0 || index >= attributes.Count)
			{
				throw new EdiException(202, "Invalid LDAPAttributeIndex.");
			}
		}

		/// <summary>
		/// Despite its name, this only returns the size of attributes, and it is used as the loop
		/// bound wherever attributes are walked.
		/// </summary>
		public int ReceiveResponseLocked()
		{
			return attributes.Count;
		}

		/// <summary>
		/// Sets the DN used by every operation that sends one; null becomes "".
		/// </summary>
		public void SetSourcePath(string value)
		{
			dn = value != null ? value : "";
		}

		/// <summary>
		/// Stores the bind mechanism. 6 and 7 are kept as given, other values outside 0 to 3 become
		/// 0 (simple bind). Example: 5 becomes 0, 3 stays 3.
		/// </summary>
		public override void SetExpectedLength(int mechanism)
		{
			if (mechanism != 6 && mechanism != 7)
			{
				if (mechanism < 0 || mechanism >= 4)
				{
					mechanism = 0;
				}
			}
			base.SetExpectedLength(mechanism);
		}

		public override string GetCharset()
		{
			if (protocolVersion >= 3)
			{
				return "UTF-8";
			}
			return TextEncoder.w();
		}

		public void SetSizeLimit(int value)
		{
			sizeLimit = value;
		}

		/// <summary>
		/// Stored inverted: SetTypesOnly(true) clears includeValues.
		/// </summary>
		public void SetTypesOnly(bool value)
		{
			includeValues = !value;
		}

		public void SetScope(int value)
		{
			searchScope = value;
		}

		public void SetTimeLimit(int value)
		{
			timeLimit = value;
		}

		public void SetDerefAliases(int value)
		{
			derefAliases = value;
		}

		public string GetDomainController()
		{
			return cm();
		}

		public void SetDomainController(string value)
		{
			vX(value);
		}

		/// <summary>
		/// Parses text as tokens of an OID, optionally followed by a hex value. A trailing OID with
		/// no value gets empty bytes. Both lists are emptied first, so each call replaces the
		/// earlier set.
		/// </summary>
		public void ParseControls(string text, ObjectList3 oids, ObjectList3 values)
		{
			TokenReader tokens = new TokenReader(text);
			HexCodec codec = new HexCodec(null, syncRoot);
			codec.Lf(8);
			oids.f(0);
			values.f(0);
			while (tokens.f())
			{
				string oid = tokens.w();
				byte[] value = EmptyBytes.hmj;
				if (tokens.f())
				{
					codec.w(StringUtil2.xI(tokens.w()));
					codec.LD(1);
					value = codec.w();
				}
				oids.Add((Object) StringUtil2.xI(oid));
				values.Add((Object) value);
			}
		}

		/// <summary>
		/// Writes space-separated OID/hex pairs, with "-" for an empty value. Example: one control
		/// with no value gives "1.2.3 -".
		/// </summary>
		public string FormatControls(ObjectList3 oids, ObjectList3 values)
		{
			TextBuffer2 text = new TextBuffer2();
			HexCodec codec = new HexCodec(null, syncRoot);
			codec.Lf(8);
			for (int i = 0; i < oids.Count; i++)
			{
				codec.g((byte[])values[i]);
				codec.LD(2);
				if (i > 0)
				{
					text.Py(' ');
				}
				text.Py(StringUtil2.xR((byte[])oids[i]));
				text.Py(' ');
				byte[] encoded = codec.D();
				String value = encoded.Length != 0 ? StringUtil2.xR(encoded) : "-";
				text.Py(value);
			}
			return text.S();
		}

		public void SetRequestControls(string spec)
		{
			sortControl = new Asn1Reader();
			sortSpec = StringUtil2.T(spec);
			if (sortSpec.Length == 0)
			{
				return;
			}
			TokenReader tokens = new TokenReader(StringUtil2.T(sortSpec));
			Asn1Reader keys = new Asn1Reader();
			while (tokens.f())
			{
				string rule = null;
				string attribute = tokens.w();
				bool reverse = attribute.StartsWith("-", System.StringComparison.Ordinal);
				if (reverse)
				{
					attribute = StringUtil2.GO(attribute, 1);
				}
				int i = attribute.IndexOf("/", System.StringComparison.Ordinal);
				if (i != -1)
				{
					rule = StringUtil2.GO(attribute, i + 1);
					attribute = StringUtil2.o(attribute, 0, i);
				}
				Asn1Reader key = new Asn1Reader();
				key.Gx(TextEncoder.S(attribute));
				if (rule != null)
				{
					key.S(TextEncoder.S(rule), 128);
				}
				// The reverse flag is written for every key, false included, under context tag
				// 129.
				key.Y(reverse, 129);
				key.pK();
				keys.GQ(key);
			}
			keys.pK();
			sortControl.Gx(SortOid);
			sortControl.Gv(false);
			sortControl.Gx(keys.pr());
			sortControl.pK();
		}

		/// <summary>
		/// Despite its name, this rebuilds the paged-results control from pageSize and the current
		/// cookie. A page size of 0 leaves it empty, which turns paging off. It must be called
		/// again after the cookie changes, so the next search carries the new cookie.
		/// </summary>
		internal void GetSourceLength()
		{
			pagingControl = new Asn1Reader();
			if (pageSize == 0)
			{
				return;
			}
			Asn1Reader value = new Asn1Reader();
			value.GG(pageSize);
			value.Gx(pageCookie);
			value.pK();
			pagingControl.Gx(PagedResultsOid);
			pagingControl.Gv(false);
			pagingControl.Gx(value.pr());
			pagingControl.pK();
		}

		/// <summary>
		/// Changing the page size clears the cookie, so the next search starts again at the first
		/// page.
		/// </summary>
		public void SetPageSize(int size)
		{
			pageSize = size;
			pageCookie = EmptyBytes.hmj;
			GetSourceLength();
		}

		/// <summary>
		/// Fallback text used when the server sends an empty diagnostic message. Unlisted codes,
		/// such as 10 through 14, give "".
		/// </summary>
		internal static string GetResultDescription(int code)
		{
			switch (code)
			{
				case 0:
					return "[ok]";
				case 1:
					return "[operations error]";
				case 2:
					return "[protocol error]";
				case 3:
					return "[time limit exceeded]";
				case 4:
					return "[size limit exceeded]";
				case 5:
					return "[false]";
				case 6:
					return "[true]";
				case 7:
					return "[auth method not supported]";
				case 8:
					return "[strong auth required]";
				case 16:
					return "[no such attribute]";
				case 17:
					return "[undefined attribute type]";
				case 18:
					return "[inappropriate matching]";
				case 19:
					return "[constraint violation]";
				case 20:
					return "[attribute or value exists]";
				case 21:
					return "[invalid attribute syntax]";
				case 32:
					return "[no such object]";
				case 33:
					return "[alias problem]";
				case 34:
					return "[invalid dn syntax]";
				case 35:
					return "[is leaf]";
				case 36:
					return "[alias dereferencing problem]";
				case 48:
					return "[inappropriate authentication]";
				case 49:
					return "[invalid credentials]";
				case 50:
					return "[insufficient access rights]";
				case 51:
					return "[busy]";
				case 52:
					return "[unavailable]";
				case 53:
					return "[unwilling to perform]";
				case 54:
					return "[loop detect]";
				case 64:
					return "[naming violation]";
				case 65:
					return "[object class violation]";
				case 66:
					return "[not allowed on non leaf]";
				case 67:
					return "[not allowed on rdn]";
				case 68:
					return "[entry already exists]";
				case 69:
					return "[object class mods prohibited]";
				case 80:
					return "[other]";
				default:
					return "";
			}
		}

		/// <summary>
		/// Reads each control's OID from element 0 and its value from element 1, or from element 2
		/// when element 1's b() is 1. When no value element exists, the data is empty. The loop
		/// ends at the first index where reading fails.
		/// </summary>
		internal void ParseResponseControls(Asn1Reader controls)
		{
			Asn1Reader value = null;
			for (int i = 0;; i++)
			{
				Asn1Reader control;
				byte[] oid;
				byte[] data;
				try
				{
					control = controls.a(i);
					oid = control.h(0);
					int position = 1;
					try
					{
						value = control.a(position);
					}
					catch (EdiException)
					{
					}
					if (value != null && value.b() == 1)
					{
						try
						{
							value = control.a(++position);
						}
						catch (EdiException)
						{
						}
					}
					data = value != null ? control.h(position) : EmptyBytes.hmj;
				}
				catch (EdiException)
				{
					break;
				}
				try
				{
					bool consumed = false;
					// A paged-results control updates pageCookie. It is kept out of the response
					// list only while paging is active; otherwise it is reported like any other
					// control.
					if (ByteBuilder.bP(oid, PagedResultsOid))
					{
						value.w();
						pageCookie = value.h(1);
						consumed = pagingControl.b() != 0;
					}
					if (!consumed)
					{
						responseControlOids.Add((Object) oid);
						responseControlValues.Add((Object) data);
					}
				}
				catch (EdiException)
				{
				}
			}
		}

		/// <summary>
		/// Reads URL strings until h(i) throws, which ends the loop. The list is cleared first, so
		/// only the latest set is kept. Only type 115 (searchResRef) notifies the owner; result
		/// referrals arrive with 101 and are only stored.
		/// </summary>
		private void ParseReferences(int type, Asn1Reader source, int id)
		{
			try
			{
				references.Clear();
				for (int i = 0;; i++)
				{
					string reference = (DecodeString(source.h(i)));
					references.Add((Object) (new TextAttribute(reference)));
					if (type == 115)
					{
						NotifyReference(id, reference);
						if (reportReferencesAsEntries)
						{
							NotifyEntry(id, reference);
						}
					}
				}
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// When the attribute holds a string value, it is re-encoded with the current protocol
		/// charset and stored as the raw value before returning, so raw bytes track the string. raw
		/// selects GetRawValue over GetValue.
		/// </summary>
		public byte[] GetAttributeBytes(AttributeValue attribute, bool raw)
		{
			if (attribute.GetStringValue() != null)
			{
				byte[] bytes = EncodeString(attribute.GetStringValue());
				attribute.SetRawValue(bytes);
				attribute.SetResolver(this);
			}
			if (!raw)
			{
				return attribute.GetValue();
			}
			return attribute.GetRawValue();
		}

		public string DecodeString(byte[] data)
		{
			if (protocolVersion >= 3)
			{
				return StringUtil2.xE(data);
			}
			return StringUtil2.xh(data);
		}

		public byte[] EncodeString(string text)
		{
			if (protocolVersion >= 3)
			{
				return StringUtil2.xW(text);
			}
			return StringUtil2.xu(text);
		}

		public bool IsFriendlyGuid()
		{
			return friendlyGuid;
		}

		public void SetFriendlyGuid(bool value)
		{
			friendlyGuid = value;
		}

		public bool IsFriendlySid()
		{
			return friendlySid;
		}

		public void SetFriendlySid(bool value)
		{
			friendlySid = value;
		}

		/// <summary>
		/// Appends the chunk and decodes each complete message in turn. The first switch builds the
		/// log label, the second applies the result, and the third handles response controls and
		/// paging. An EdiException hands the error to sF and stops processing of the remaining
		/// messages.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool last)
		{
			receiveBuffer.x(data);
			try
			{
				while (receiveBuffer.C())
				{
					if (!Vj())
					{
						return;
					}
					Asn1Reader message = receiveBuffer.z();
					int id = message.b(0);
					// A message that does not belong to the tracked request returns at once,
					// skipping the rest of the loop and the final receiveBuffer.h() call.
					if (ignoreUnidentifiedPackets && B != null)
					{
						if (B.E() != id || B.q())
						{
							return;
						}
					}
					Asn1Reader response = message.a(1);
					int type = response.b();
					ByteBuffer2 log = new ByteBuffer2();
					// Request tags such as 98 or 99 get no label, so an echoed request is logged
					// without an operation name.
					switch (type)
					{
						case 97:
							AppendOperation("bindResponse", id, log);
							break;
						case 101:
							AppendOperation("searchResDone", id, log);
							break;
						case 103:
							AppendOperation("modifyResponse", id, log);
							break;
						case 115:
							AppendOperation("searchResRef", id, log);
							break;
						case 105:
							AppendOperation("addResponse", id, log);
							break;
						case 107:
							AppendOperation("delResponse", id, log);
							break;
						case 109:
							AppendOperation("modifyRDNResponse", id, log);
							break;
						case 111:
							AppendOperation("compareDNResponse", id, log);
							break;
						case 100:
							AppendOperation("searchResEntry", id, log);
							break;
						case 120:
							AppendOperation("extendedResp", id, log);
							break;
						case 98:
							break;
						case 99:
							break;
						case 102:
							break;
						case 104:
							break;
						case 106:
							break;
						case 108:
							break;
						case 110:
							break;
					}
					switch (type)
					{
						case 97:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
						case 101:
							resultCode = response.b(0);
							AppendField(FormatResultCode(resultCode), null, log);
							matchedDn = (DecodeString(response.h(1)));
							AppendField(null, matchedDn, log);
							resultDescription = (DecodeString(response.h(2)));
							if (resultDescription.Length == 0)
							{
								resultDescription = GetResultDescription(resultCode);
							}
							else
							{
								AppendField("desc", resultDescription, log);
							}
							// saslBindInProgress keeps the server's credentials from element 3 for
							// the next bind step and marks the tracker without notifying
							// NotifyResultDone.
							if (resultCode == 14)
							{
								saslToken = response.h(3);
								AppendField("saslToken", ToHexString(saslToken), log);
								if (B != null)
								{
									B.q(true);
								}
							}
							else
							{
								try
								{
									// Element 3 of an ordinary result is the optional referral
									// list. When it is absent, the exception is ignored.
									ParseReferences(101, response.a(3), id);
								}
								catch (Exception)
								{
								}
								// searchResDone is not reported here; the third switch reports it
								// once the paging controls have been read.
								if (type != 101)
								{
									NotifyResultDone(id, matchedDn, resultCode, resultDescription);
									references = new ObjectList3();
									if (B != null)
									{
										B.q(true);
									}
								}
							}
							break;
						case 115:
							ParseReferences(115, response, id);
							break;
						// Each entry replaces attributes, so GetAttributeValue only sees this
						// entry while its callback runs.
						case 100:
							matchedDn = (DecodeString(response.h(0)));
							AppendField(null, matchedDn, log);
							Asn1Reader entryAttributes = response.a(1);
							ParseAttributes(entryAttributes);
							if (currentAction == 11)
							{
								NotifyGroup(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("distinguishedName"));
							}
							else if (currentAction == 12)
							{
								NotifyUser(GetAttributeValue("name"), GetAttributeValue("description"), GetAttributeValue("lastLogon"), GetAttributeValue("memberOf"), GetAttributeValue("distinguishedName"));
							}
							else if (currentAction == 13)
							{
								String logonCountText = GetAttributeValue("logonCount");
								// An absent logonCount counts as 0.
								int logonCount = logonCountText.Length == 0 ? 0 : Int32.Parse(logonCountText);
								NotifyComputer(GetAttributeValue("name"), GetAttributeValue("operatingSystem"), GetAttributeValue("lastLogon"), logonCount, GetAttributeValue("distinguishedName"));
							}
							else if (!suppressEntries)
							{
								NotifyEntry(id, matchedDn);
							}
							break;
						case 120:
							resultCode = response.b(0);
							AppendField(FormatResultCode(resultCode), null, log);
							matchedDn = (DecodeString(response.h(1)));
							AppendField(null, matchedDn, log);
							resultDescription = (DecodeString(response.h(2)));
							if (resultDescription.Length == 0)
							{
								resultDescription = GetResultDescription(resultCode);
							}
							else
							{
								AppendField("desc", resultDescription, log);
							}
							try
							{
								// The response name and value are optional elements 3 and 4. A
								// missing one reads as empty bytes.
								extendedName = response.h(3);
							}
							catch (EdiException)
							{
								extendedName = EmptyBytes.hmj;
							}
							try
							{
								extendedValue = response.h(4);
							}
							catch (EdiException)
							{
								extendedValue = EmptyBytes.hmj;
							}
							if (sslState == 1)
							{
								// During StartTLS, the reply's name must be empty or the StartTLS
								// OID, and the result must be 0. Only then is Kf called and
								// sslState moved to 2, which releases FinishTransfer. The name and
								// value are cleared afterwards so the StartTLS exchange is not
								// left in those fields.
								if (extendedName.Length != 0 && !ByteBuilder.bP(extendedName, StartTlsOid))
								{
									vQ(new EdiException(336, "Protocol error."));
								}
								else
								{
									if (resultCode != 0)
									{
										String errorText = "Cannot establish secure connection. Server error code [" + resultCode + "]";
										vQ(new EdiException(336, errorText));
									}
									else
									{
										Kf();
										sslState = 2;
									}
								}
								extendedName = extendedValue = EmptyBytes.hmj;
							}
							else
							{
								NotifyExtended(id, matchedDn, resultCode, resultDescription, TextEncoder.i(extendedName), extendedValue);
							}
							if (B != null)
							{
								B.q(true);
							}
							break;
						// An unknown response type sets resultCode 336, reports a protocol error
						// through vQ, and passes base.O to sF.
						default:
							resultCode = 336;
							resultDescription = "unknown response type: " + response.b() + ".";
							AppendField(resultDescription, null, log);
							vQ(new EdiException(336, "LDAP protocol error. " + resultDescription));
							sF(base.O);
							break;
					}
					switch (type)
					{
						case 97:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
							try
							{
								ParseResponseControls(message.a(2));
							}
							catch (EdiException)
							{
							}
							break;
						case 101:
							// The cookie is cleared before the controls are read, so a reply
							// without a paged-results control counts as the last page.
							pageCookie = EmptyBytes.hmj;
							try
							{
								ParseResponseControls(message.a(2));
							}
							catch (EdiException)
							{
							}
							if ((pageCookie.Length) != 0)
							{
								AppendField("pageCookie", ToHexString(pageCookie), log);
								// The owner can set cancel[0] to true in the callback to stop
								// fetching further pages.
								bool[] cancel = new bool[1];
								NotifyPageResult(id, matchedDn, resultCode, resultDescription, cancel);
								if (pagingControl.b() != 0 && !cancel[0])
								{
									// The next page is requested with the new cookie and a null
									// tracker, so this send does not block inside the receive
									// path. The original request's tracker stays open until the
									// final searchResDone.
									GetSourceLength();
									try
									{
										requestingNextPage = true;
										WriteRequest(3, null);
									}
									finally
									{
										requestingNextPage = false;
									}
								}
								else if (B != null)
								{
									B.q(true);
								}
							}
							else
							{
								// The final searchResDone is reported through NotifyBindResult.
								// GetSourceLength then rebuilds the paging control with the
								// now-empty cookie, so the next search starts at page one.
								NotifyBindResult(id, matchedDn, resultCode, resultDescription);
								GetSourceLength();
								references = new ObjectList3();
								if (B != null)
								{
									B.q(true);
								}
							}
							break;
						case 102:
							break;
						case 104:
							break;
						case 106:
							break;
						case 108:
							break;
						case 110:
							break;
					}
					// Incoming messages are logged with a full hex dump, bind responses included.
					NotifyMessage(1, log.f(), FormatHexDump(message.buk));
				}
			}
			catch (EdiException ex)
			{
				sF(ex);
			}
			receiveBuffer.h();
		}

		/// <summary>
		/// This and the Notify* methods below forward to the owner and do nothing while no owner is
		/// attached.
		/// </summary>
		public void OnNotice(int code, string text)
		{
			if (owner != null)
			{
				owner.KO(code, text);
			}
		}

		/// <summary>
		/// The detail argument is not passed on to the owner.
		/// </summary>
		public override void OnServerEvent(string source, int code, string text, string detail)
		{
			if (owner != null)
			{
				owner.tN(source, code, text);
			}
		}

		public void OnSecurityEvent(int code, string text)
		{
			if (owner != null)
			{
				owner.KX(code, text);
			}
		}

		public override void OnStatusMessage(int code, string text)
		{
			if (owner != null)
			{
				owner.KN(code, text);
			}
		}

		public void NotifyResultDone(int id, string matched, int code, string description)
		{
			if (owner != null)
			{
				owner.Nr(id, matched, code, description);
			}
		}

		public void NotifyEntry(int id, string entryDn)
		{
			if (owner != null)
			{
				owner.Ky(id, entryDn);
			}
		}

		public void NotifyReference(int id, string reference)
		{
			if (owner != null)
			{
				owner.Kt(id, reference);
			}
		}

		public void NotifyBindResult(int id, string matched, int code, string description)
		{
			if (owner != null)
			{
				owner.Nv(id, matched, code, description);
			}
		}

		public void NotifyPageResult(int id, string matched, int code, string description, bool[] cancel)
		{
			if (owner != null)
			{
				owner.Xr(id, matched, code, description, cancel);
			}
		}

		public void NotifyExtended(int id, string matched, int code, string description, string name, byte[] value)
		{
			if (owner != null)
			{
				owner.F(id, matched, code, description, name, value);
			}
		}

		public void NotifyMessage(int direction, string summary, string dump)
		{
			if (owner != null)
			{
				owner.ty(direction, summary, dump);
			}
		}

		public void NotifyGroup(string name, string description, string distinguishedName)
		{
			if (owner != null)
			{
				owner.tt(name, description, distinguishedName);
			}
		}

		public void NotifyUser(string name, string description, string lastLogon, string memberOf, string distinguishedName)
		{
			if (owner != null)
			{
				owner.Xv(name, description, lastLogon, memberOf, distinguishedName);
			}
		}

		public void NotifyComputer(string name, string operatingSystem, string lastLogon, int logonCount, string distinguishedName)
		{
			if (owner != null)
			{
				owner.Xe(name, operatingSystem, lastLogon, logonCount, distinguishedName);
			}
		}

		/// <summary>
		/// OIDs for the paged-results control, the server-side sort control and the StartTLS
		/// extended operation, stored as the byte form compared against and written into messages.
		/// </summary>
		private static byte[] PagedResultsOid = StringUtil2.xI("1.2.840.113556.1.4.319");
		private static byte[] SortOid = StringUtil2.xI("1.2.840.113556.1.4.473");
		private static byte[] StartTlsOid = StringUtil2.xI("1.3.6.1.4.1.1466.20037");
	}
}
