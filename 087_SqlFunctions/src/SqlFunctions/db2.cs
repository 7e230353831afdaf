/*
 * Holds support types for HTTP test runs: an option set parsed from a comma list, a session
 * wrapper around one NativeRequest, static checks of a server certificate against a trust string,
 * a matcher that gathers codes and messages from path-keyed values, and a stack of tree builders.
 * ResponseMatcher is driven by Subscribe and Notify path events. ElementStack is driven by
 * broadcast calls that every stacked StructuredValue receives. CertificateValidator's methods are
 * static and share no state. Exceptions inside them are swallowed, so they report only by return
 * value and log lines.
 */
namespace SqlFunctions {
	using System;
	internal class HttpTestOptions {
		public bool? ResponseCompareEnabled;
		public bool? RequestCompareEnabled;
		public bool StatusCode;
		public bool ResponseHeaders;
		public bool RequestHeaders;
		public bool ResponseLines;
		public bool RequestLines;
		public bool ValidateUrl;
		public bool ValidateHttpMethod;
		public bool CaseSensitive;
		public bool IgnoreOrder;
		public bool ValidateRequestHeaders;
		public bool EncodeRequest;
		public bool EncodeResponse;
		public bool ResetConnection;
		public bool Interrupted;
		public string SkipHeaders;
		public string SkipUrlParameters;
		public string SkipRequestElements;
		public string LineSeparator;
		public string HttpTestFile;
		public string RequestBody;
		public string ResponseBody;
		public string CustomOptions;
		public HttpTestOptions() {
		}

		public ByteWriter Extensions = new ByteWriter();

		/// <summary>
		/// Builds options for the test file at path. LineSeparator and HttpTestFile are set before
		/// options are read, so they are filled even when optionText takes the early return.
		/// Entries are tested in a fixed else-if order, so one entry sets at most one field.
		/// Unrecognised entries are ignored.
		/// </summary>
		public static HttpTestOptions ParseOptions(string path, string optionText) {
			string content = null;
			HttpTestOptions result = new HttpTestOptions();
			bool exists = new FileEntry(path).Exists();
			if (exists) {
				content = StringUtil2.u(path, "utf-8");
			}

			// Defaults to CRLF. It switches to LF only when the file exists and its content has a
			// bare \n but no \r\n anywhere, so a file mixing both keeps CRLF.
			result.LineSeparator = "\r\n";
			if (exists && !content.Contains("\r\n") && content.Contains("\n")) {
				result.LineSeparator = "\n";
			}

			result.HttpTestFile = path;
			// When StringUtil2.ge accepts optionText, the result enables request and response line
			// comparison and nothing else.
			if (StringUtil2.ge(optionText)) {
				result.RequestLines = true;
				result.ResponseLines = true;
				return result;
			}

			foreach (string option in StringUtil2.SG(optionText, ",")) {
				if (StringUtil2.ch(option, "StatusCode")) {
					result.StatusCode = true;
				} else if (StringUtil2.ch(option, "RequestHeaders")) {
					result.RequestHeaders = true;
				} else if (StringUtil2.ch(option, "ResponseHeaders")) {
					result.ResponseHeaders = true;
				} else if (StringUtil2.ch(option, "RequestLines")) {
					result.RequestLines = true;
				} else if (StringUtil2.ch(option, "ResponseLines")) {
					result.ResponseLines = true;
				} else if (StringUtil2.ch(option, "ValidateUrl")) {
					result.ValidateUrl = true;
				} else if (StringUtil2.ch(option, "ValidateHttpMethod")) {
					result.ValidateHttpMethod = true;
				} else if (StringUtil2.ch(option, "ValidateRequestHeaders")) {
					result.ValidateRequestHeaders = true;
				} else if (StringUtil2.ch(option, "IgnoreOrder")) {
					result.IgnoreOrder = true;
				} else if (StringUtil2.ch(option, "CaseInsensitive")) {
					result.CaseSensitive = true;
				} else if (StringUtil2.ch(option, "EncodeRequest")) {
					result.EncodeRequest = true;
				} else if (StringUtil2.ch(option, "EncodeResponse")) {
					result.EncodeResponse = true;
				} else if (StringUtil2.ch(option, "RessetConnection")) {
					result.ResetConnection = true;
				} else if (StringUtil2.ch(option, "Interrupted")) {
					result.Interrupted = true;
				} else if (StringUtil2.w(option, "SkipURLParameters=", true)) {
					result.SkipUrlParameters = StringHelper.Y(option, 18);
				} else if (StringUtil2.w(option, "SkipRequestElements=", true)) {
					result.SkipRequestElements = StringHelper.Y(option, 20);
				} else if (StringUtil2.w(option, "SkipHeaders=", true)) {
					result.SkipHeaders = StringHelper.Y(option, 12);
				}
			}

			return result;
		}

		/// <summary>
		/// Writes set flags in a fixed order, then LineSeparator, HttpTestFile, SkipURLParameters
		/// and SkipRequestElements as name=value pairs.
		/// </summary>
		public override string ToString() {
			TextBuilder builder = new TextBuilder();
			if (this.StatusCode) {
				builder.oS("StatusCode");
			}

			if (RequestHeaders) {
				AppendSeparator(builder);
				builder.oS("RequestHeaders");
			}

			if (ResponseHeaders) {
				AppendSeparator(builder);
				builder.oS("ResponseHeaders");
			}

			if (RequestLines) {
				AppendSeparator(builder);
				builder.oS("RequestLines");
			}

			if (ResponseLines) {
				AppendSeparator(builder);
				builder.oS("ResponseLines");
			}

			if (ValidateUrl) {
				AppendSeparator(builder);
				builder.oS("ValidateUrl");
			}

			if (ValidateHttpMethod) {
				AppendSeparator(builder);
				builder.oS("ValidateHttpMethod");
			}

			if (this.IgnoreOrder) {
				AppendSeparator(builder);
				builder.oS("IgnoreOrder");
			}

			if (this.ValidateRequestHeaders) {
				AppendSeparator(builder);
				builder.oS("ValidateRequestHeaders");
			}

			if (CaseSensitive) {
				AppendSeparator(builder);
				builder.oS("CaseSensitive");
			}

			if (EncodeRequest) {
				AppendSeparator(builder);
				builder.oS("EncodeRequest");
			}

			if (EncodeResponse) {
				AppendSeparator(builder);
				builder.oS("EncodeResponse");
			}

			if (ResetConnection) {
				AppendSeparator(builder);
				builder.oS("RessetConnection");
			}

			if (Interrupted) {
				AppendSeparator(builder);
				builder.oS("Interrupted");
			}

			if (!StringUtil2.ge(LineSeparator)) {
				AppendSeparator(builder);
				builder.oS("LineSeparator=").oS(LineSeparator);
			}

			if (!StringUtil2.ge(HttpTestFile)) {
				AppendSeparator(builder);
				builder.oS("HttpTestFile=").oS(HttpTestFile);
			}

			if (!StringUtil2.ge(SkipUrlParameters)) {
				AppendSeparator(builder);
				builder.oS("SkipURLParameters=").oS(SkipUrlParameters);
			}

			if (!StringUtil2.ge(SkipRequestElements)) {
				AppendSeparator(builder);
				builder.oS("SkipRequestElements=").oS(SkipRequestElements);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Puts a comma into builder only while builder.P() is above zero. Every entry except
		/// StatusCode calls this first, which is why the StatusCode branch has no call.
		/// </summary>
		private void AppendSeparator(TextBuilder builder) {
			if (builder.P() > 0) {
				builder.oS(",");
			}
		}
	}

	/// <summary>
	/// Wraps one NativeRequest that lives as long as the session and is reused across Reset calls.
	/// transferredData and flagged are bookkeeping kept beside it.
	/// </summary>
	internal class TestSession {
		private string url;
		private long transferredData;
		private int mode;
		private bool flagged;
		private NativeRequest request;
		/// <summary>
		/// Only a non-empty url adds the KeepAlive and PreserveConnection settings. A null or empty
		/// url still builds the request, just without them.
		/// </summary>
		public TestSession(string url, int mode) {
			this.url = url;
			request = new NativeRequest((ResultListener)null);
			this.mode = mode;
			if (this.url != null && this.url.Length > 0) {
				request.Xz("KeepAlive=True");
				request.Xz("PreserveConnection=true");
			}

			flagged = false;
		}

		public bool IsFlagged() {
			return flagged;
		}

		public string GetUrl() {
			return url;
		}

		public long GetTransferredData() {
			return transferredData;
		}

		public bool IsReady() {
			return request.v() && request.m();
		}

		public string GetHeaders() {
			return request.JP();
		}

		public string GetBody() {
			return request.JG();
		}

		public string GetErrors() {
			return request.e();
		}

		/// <summary>
		/// value is parsed as a System.Uri before XR receives it. A relative or malformed address
		/// throws UriFormatException, and then XR is never called. Host and scheme are applied
		/// first.
		/// </summary>
		public void SetBody(string value) {
			ApplyHostAndScheme(value);
			request.XR(value);
		}

		public void AddHeader(string header) {
			request.Xa(header);
		}

		public void AddParameter(string parameter) {
			request.XJ(parameter);
		}

		/// <summary>
		/// Attaches listener and returns the session's own request, so the caller drives that
		/// shared instance directly.
		/// </summary>
		public NativeRequest Configure(ResultListener listener) {
			request.X(listener);
			return request;
		}

		/// <summary>
		/// A negative transferred leaves transferredData unchanged, while zero or more replaces it.
		/// The listener is detached before anything else happens.
		/// </summary>
		public void Reset(long transferred) {
			if (transferred >= 0L) {
				transferredData = transferred;
			}

			request.X((ResultListener)null);
			request.Xz("ResetTransferredData");
			// Scans every entry and keeps the value of the last Persistent-Auth match, since the
			// loop never breaks. The name test is an exact, case-sensitive Equals.
			bool persistentAuth = false;
			for (int i = 0; i < request.u(); i++) {
				if (request.XE(i).Equals("Persistent-Auth")) {
					persistentAuth = StringHelper.n(request.XV(i), "true");
				}
			}

			// The Persistent-Auth value is captured before G and Jn run and applied only after
			// them.
			request.G();
			request.Jn();
			if (persistentAuth) {
				request.Xz("PostDataAfterNegotiate=false");
			}
		}

		/// <summary>
		/// Reset(0) sets transferredData to zero, because zero passes the non-negative check.
		/// </summary>
		internal void ClearTransferred() {
			Reset(0L);
		}

		internal void SetFlagged() {
			flagged = true;
		}

		/// <summary>
		/// Detaches the listener and then calls P(false). An HttpStatusException from either call
		/// is swallowed, while any other exception still propagates.
		/// </summary>
		internal void CloseConnection() {
			try {
				request.X((ResultListener)null);
				request.P(false);
			} catch (HttpStatusException) {
			}
		}

		private void ApplyHostAndScheme(string address) {
			System.Uri uri = new System.Uri(address);
			request.XK(uri.Host);
			request.Xi(uri.Scheme);
		}
	}

	internal class CertificateValidator {
		protected internal ObjectList HeaderRules = new ObjectList();
		protected internal ObjectList BodyRules = new ObjectList();
		protected internal bool UseDefaultRules = true;
		private bool active = true;
		public static void LogCertificate(string logId, string userCert, byte[] serverCert, bool accepted) {
			LogCertificateResult((string)null, logId, userCert, serverCert, accepted);
		}

		/// <summary>
		/// Logs at level 4 only when StringUtil2.ge rejects logId and LogChannel.w returns a
		/// channel. queryId first goes through StringUtil2.cB with a space. Placeholders map to the
		/// array by index: {0} userCert, {1} the converted serverCert, {2} the converted flag, {3}
		/// and {4} the two tag strings, {5} queryId. Any exception is swallowed.
		/// </summary>
		public static void LogCertificateResult(string queryId, string logId, string userCert, byte[] serverCert, bool accepted) {
			try {
				if (!StringUtil2.ge(logId)) {
					queryId = StringUtil2.cB(queryId, " ");
					LogChannel channel = LogChannel.w(logId);
					if (channel != null) {
						channel.LogFormatted(4, "[{5}|Q-Id]\t[{3}|{4}] Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[]{userCert, StringUtil2.oY(serverCert), StringUtil2.gT(accepted), "SSL ", "Certif", queryId}, "SSL ", "Certif");
					}
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Writes a Server or Client heading, then one line per certificate with its index placed
		/// right after the label, so the first server entry begins "Server Cert0: [". A null list
		/// or missing channel logs nothing, and exceptions are swallowed.
		/// </summary>
		public static void LogCertificateChain(string logId, ItemList<byte[]> certificates, bool isServer) {
			try {
				if (!StringUtil2.ge(logId)) {
					LogChannel channel = LogChannel.w(logId);
					if (channel != null && certificates != null) {
						TextBuilder builder = new TextBuilder();
						if (isServer) {
							builder.oS("Server Certs:\r\n");
						} else {
							builder.oS("Client Certs:\r\n");
						}

						for (int i = 0; i < certificates.CM(); i++) {
							if (isServer) {
								builder.oS("Server Cert");
							} else {
								builder.oS("Client Cert");
							}

							builder.oS(StringUtil2.QG("{0}: [{1}]\r\n", new string[]{string.Concat((object)i), StringUtil2.oY(certificates.hx(i))}));
						}

						channel.LogMessage(5, builder.ToString(), "SSL ", "Certif");
					}
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Decides in a fixed order. A null, empty or case-insensitive "trusted" string returns
		/// defaultResult, and "*" accepts. Next, each semicolon-separated entry is compared against
		/// values derived from every chain certificate. Last, a PEM RSA public key string is
		/// compared with the chain. Each acceptance logs and returns true at once. Every path that
		/// reaches the end returns false, including any exception.
		/// </summary>
		public static bool ValidateServerCertificate(string queryId, string trustedCerts, string logId, byte[] serverCert, bool defaultResult) {
			bool result = false;
			string trusted = trustedCerts;

			ItemList<byte[]> chain = null;
			try {
				if (trusted == null || trusted.Length <= 0 || trusted.ToLower().Equals("trusted")) {
					LogCertificateResult(queryId, logId, trusted, serverCert, defaultResult);
					return defaultResult;
				}

				if (trusted.Equals("*")) {
					LogCertificateResult(queryId, logId, trusted, serverCert, true);
					return true;
				}

				// Feeds serverCert through a RequestRunner whose sink keeps only certificates,
				// giving the chain that the later checks walk. If none is reported, chain stays
				// null, chain.CM() throws, and the catch turns that into false.
				CertificateValidator.CertificateCollector collector = new CertificateValidator.CertificateCollector();
				RequestRunner reader = new RequestRunner((IResponseSink)collector);
				reader.Q(9);
				reader.T(serverCert);
				reader.f();
				chain = collector.GetCertificates();
				string normalized = "";
				// Spaces and colons are removed before splitting, so "AB:CD ; EF" becomes
				// "ABCD;EF" and yields the candidates ABCD and EF. Without a semicolon, the whole
				// string is one candidate.
				normalized = trusted.Replace(" ", "").Replace(":", "");
				RequestRunner runner = new RequestRunner();
				string[] candidates;
				if (normalized.IndexOf(";") > -1) {
					candidates = StringHelper.j(normalized, ";");
				} else {
					candidates = new string[]{normalized};
				}

				foreach (string candidate in candidates) {
					for (int i = 0; i < chain.CM(); i++) {
						// The shared runner gets e() before each certificate is loaded with n(). A
						// candidate matches when StringHelper.n pairs it with either H() or m()
						// for that certificate.
						runner.e();
						runner.n(chain.hx(i));
						if (StringHelper.n(candidate, runner.H())) {
							LogCertificateResult(queryId, logId, trusted, serverCert, true);
							return true;
						}

						if (StringHelper.n(candidate, runner.m())) {
							LogCertificateResult(queryId, logId, trusted, serverCert, true);
							return true;
						}
					}
				}

				// Tests the original trusted string, not the normalized one, so the PEM header
				// must sit at its very start. The key collector is attached to the same runner,
				// and every key is compared with every chain certificate through StringUtil2.Qm. A
				// match logs via LogCertificate, which carries no queryId.
				if (trusted.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
					CertificateValidator.CertificateCollector keyCollector = new CertificateValidator.CertificateCollector();
					runner.e();
					runner.j(keyCollector);
					runner.Q(9);
					runner.s(trusted);
					runner.f();
					ItemList<byte[]> keys = keyCollector.GetCertificates();
					for (int i = 0; i < chain.CM(); i++) {
						for (int j = 0; j < keys.CM(); j++) {
							if (StringUtil2.Qm(chain.hx(i), keys.hx(j))) {
								LogCertificate(logId, trusted, serverCert, true);
								return true;
							}
						}
					}
				}
			} catch (System.Exception) {
				result = false;
			}

			// The chain is logged only when no check accepted, because every accepting branch has
			// already returned.
			if (chain != null) {
				LogCertificateChain(logId, chain, true);
			}

			return result;
		}

		protected virtual void OnRequest(ConnectionProperties properties) {
		}

		/// <summary>
		/// A sink that ignores every callback except OnCertificate. Its list is created on the
		/// first certificate, so GetCertificates returns null when none arrived.
		/// </summary>
		private sealed class CertificateCollector : IResponseSink {
			private ItemList<byte[]> certificates;
			public ItemList<byte[]> GetCertificates() {
				return this.certificates;
			}

			public void OnData(byte[] data, string name, string type, string value, int offset, int length) {
			}

			public void OnCertificate(byte[] certificate, string subject, string issuer, string type, bool isServer) {
				if (this.certificates == null) {
					this.certificates = new ItemList<byte[]>();
				}

				this.certificates.Add(certificate);
			}

			public void OnStatus(int code, string description) {
			}

			public void OnHeader(string name, int nameLength, string value, int valueLength) {
			}

			public void OnMessage(string message) {
			}

			public void OnError(int code, string description, string details) {
			}
		}
	}

	/// <summary>
	/// Gathers codes, messages and exclusion values from a stream of path-keyed values and turns
	/// them into one ProviderException. Subscribe opens a capture window, Notify feeds values to
	/// Collect until the opening path comes back, and BuildFailure is read afterwards.
	/// </summary>
	internal class ResponseMatcher : ISubscriptionHub {
		protected internal static readonly string DefaultErrorCode = "500";
		private ExecutionError failure;
		private bool capturing;
		private string rootPrefix;
		private string rootPath;
		private readonly TypedList<string> foundCodes = new TypedList<string>();
		private readonly TypedList<string> foundExclusions = new TypedList<string>();
		private readonly TypedList<string> foundMessages = new TypedList<string>();
		protected internal TypedList<string> Codes;
		protected internal TypedList<string> Texts;
		protected internal TypedList<string> Ids;
		protected internal TypedList<string> CodeExclusions;
		protected internal TypedList<string> TextExclusions;
		protected internal TypedList<string> IdExclusions;
		protected internal TypedList<string> Patterns;
		protected internal TypedList<ExecutionError> Rules;
		/// <summary>
		/// A rule that fired during Collect wins outright. Otherwise at least one message is
		/// needed, and the code is the first collected code or "500". For codes ["404","400"] and
		/// messages ["Not found","Bad."], the text is "[404] Not found. [400] Bad. ", and entries
		/// beyond the shorter list are dropped. A code matched by any collected exclusion returns
		/// null, as does having no messages.
		/// </summary>
		public virtual ProviderException BuildFailure() {
			if (this.failure != null) {
				return this.failure;
			}

			ProviderException exception = null;
			if (foundMessages.GetCount() > 0) {
				string code = DefaultErrorCode;
				TextBuilder message = new TextBuilder();
				if (foundCodes.GetCount() > 0) {
					code = foundCodes.ItemAt(0);
					for (int count = System.Math.Min(foundMessages.GetCount(), foundCodes.GetCount()), index = 0; index < count; index++) {
						string itemCode = foundCodes.ItemAt(index);
						string itemText = foundMessages.ItemAt(index);
						message.oS("[").oS(itemCode).oS("] ").oS(itemText).oS(itemText.EndsWith(".") ? " " : ". ");
					}
				} else {
					foreach (string text in foundMessages) {
						message.oS(text).oS(text.EndsWith(".") ? " " : ". ");
					}
				}

				foreach (string excluded in foundExclusions) {
					if (StringUtil2.ch(code, excluded)) {
						return null;
					}
				}

				exception = new ProviderException(code, message.ToString());
			}

			return exception;
		}

		/// <summary>
		/// A window opens only while none is open, so nested Subscribe calls are ignored until it
		/// closes. A null rootPrefix accepts any path.
		/// </summary>
		public void Subscribe(TextBuilder path) {
			string current = path.ToString();
			if (!capturing) {
				if (rootPrefix == null || current.StartsWith(rootPrefix)) {
					capturing = true;
					rootPath = current;
				}
			}
		}

		/// <summary>
		/// Null values are not collected but can still close the window. It closes when a Notify
		/// carries the same path text that opened it, after that value has been collected.
		/// </summary>
		public void Notify(TextBuilder path, string value) {
			if (capturing) {
				string current = path.ToString();
				if (value != null) {
					this.Collect(current, value);
				}

				if (current.Equals(rootPath)) {
					capturing = false;
				}
			}
		}

		/// <summary>
		/// Patterns and Rules are parallel lists, and the index of path in Patterns selects the
		/// rule. A rule whose X() matches "CONTAINS" under StringUtil2.ch fires when the value
		/// contains rule.n(); any other rule needs exact equality. A later firing rule replaces an
		/// earlier one.
		/// </summary>
		private void Collect(string path, string value) {
			if (Patterns != null && Patterns.Contains((object)path)) {
				ExecutionError rule = Rules.ItemAt(Patterns.IndexOf((object)path));
				if (StringUtil2.ch(rule.X(), "CONTAINS")) {
					if (value.Contains(rule.n())) {
						this.failure = rule;
					}
				} else if (value.Equals(rule.n())) {
					this.failure = rule;
				}
			}

			// Empty values feed no list. A path matched through Texts or TextExclusions adds to
			// foundCodes, one matched through Codes or CodeExclusions adds to foundExclusions, and
			// one matched through Ids or IdExclusions adds to foundMessages. One value can land in
			// several lists. All six lists must be non-null here, since foreach over null throws.
			if (value.Length > 0) {
				if (!StringUtil2.ge(FindMatch(path, Texts, TextExclusions))) {
					foundCodes.Add((object)StringUtil2.oh(value));
				}

				if (!StringUtil2.ge(FindMatch(path, this.Codes, CodeExclusions))) {
					foundExclusions.Add((object)StringUtil2.oh(value));
				}

				if (!StringUtil2.ge(FindMatch(path, Ids, IdExclusions))) {
					foundMessages.Add((object)StringUtil2.oh(value));
				}
			}
		}

		/// <summary>
		/// Names are tried with StringUtil2.ch before any pattern is tried with StringUtil2.Qu, and
		/// the first hit of either is returned. A null result means no match, which callers test
		/// through StringUtil2.ge.
		/// </summary>
		private static string FindMatch(string path, TypedList<string> names, TypedList<string> patterns) {
			foreach (string name in names) {
				if (StringUtil2.ch(name, path)) {
					return name;
				}
			}

			foreach (string pattern in patterns) {
				if (StringUtil2.Qu(pattern, path)) {
					return pattern;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// A stack of StructuredValue builders indexed by top, which always equals the list count minus
	/// one. Broadcast methods hand each event to every stacked value from bottom to top. A value
	/// pushed later therefore records only events after its push, while outer values keep receiving
	/// them too.
	/// </summary>
	internal class ElementStack {
		private TypedList<StructuredValue> values;
		private int top = -1;
		private bool indent = true;
		private bool suppressEmpty = true;
		public ElementStack() {
			this.values = new TypedList<StructuredValue>();
			top = -1;
		}

		public bool IsEmpty() {
			return top < 0;
		}

		public int Count() {
			return top + 1;
		}

		public void Push(string text) {
			this.values.Add((object)new StructuredValue(text, indent, suppressEmpty));
			top++;
		}

		/// <summary>
		/// Releases the top value's tree before removing it. Every top-based method needs at least
		/// one pushed value.
		/// </summary>
		public void Pop() {
			this.values.ItemAt(top).ReleaseCurrent();
			this.values.TakeAt(top);
			top--;
		}

		public bool IsTopClosed() {
			return this.values.ItemAt(top).IsComplete();
		}

		public string TopValue() {
			return this.values.ItemAt(top).GetText();
		}

		public string RenderTop() {
			return this.values.ItemAt(top).ToString();
		}

		public void AppendTextToAll(string name) {
			for (int i = 0; i <= top; i++) {
				this.values.ItemAt(i).EnterScope(name);
			}
		}

		public void FinishAll() {
			for (int i = 0; i <= top; i++) {
				this.values.ItemAt(i).ExitScope();
			}
		}

		public void OpenAll(string name) {
			for (int i = 0; i <= top; i++) {
				this.values.ItemAt(i).EnterValue(name);
			}
		}

		public void CloseAll() {
			for (int i = 0; i <= top; i++) {
				this.values.ItemAt(i).ExitValue();
			}
		}

		public void AddAttributeToAll(string name, string value) {
			for (int i = 0; i <= top; i++) {
				this.values.ItemAt(i).AddPair(name, value);
			}
		}
	}

	/// <summary>
	/// Builds a JsonNode3 tree from enter and exit events. current is the node being filled. The
	/// enter methods add a child and make it current, and the exit methods move current to
	/// current.e(). complete turns true only when an exit finds e() null.
	/// </summary>
	internal sealed class StructuredValue {
		public static int StateIdle = 0;
		public static int StateActive = 1;
		public static int StateDone = 2;
		private JsonNode3 current;
		private string text = "";
		private int state = StateActive;
		private bool complete = true;
		private bool indent = true;
		private bool suppressEmpty = true;
		public StructuredValue(string text, bool indent, bool suppressEmpty) {
			this.text = text;
			this.indent = indent;
			this.suppressEmpty = suppressEmpty;
		}

		public string GetText() {
			return text;
		}

		public bool IsComplete() {
			return complete;
		}

		/// <summary>
		/// Renders from current with the indent flag. With suppressEmpty, when builder.P() is 2 and
		/// L(0) and L(1) are [ and ] or { and }, an empty string is returned instead of the
		/// rendering.
		/// </summary>
		public override string ToString() {
			TextBuilder builder = new TextBuilder();
			current.i("", builder, indent);
			if (suppressEmpty && builder.P() == 2) {
				if (builder.L(0) == '[' && builder.L(1) == ']') {
					return "";
				}

				if (builder.L(0) == '{' && builder.L(1) == '}') {
					return "";
				}
			}

			return builder.ToString();
		}

		public void ReleaseCurrent() {
			current.d();
		}

		/// <summary>
		/// The first call makes a NodeKind.E root. Later calls link a new E child with
		/// child.BU(current) and current.BN(child), then make it current. In both cases the node is
		/// named and complete goes false.
		/// </summary>
		public void EnterScope(string name) {
			if (current == null) {
				current = new JsonNode3(NodeKind.E);
				state = StateActive;
			} else {
				JsonNode3 child = new JsonNode3(NodeKind.E);
				child.BU(current);
				current.BN(child);
				current = child;
			}

			current.Bg(name);
			complete = false;
		}

		public void ExitScope() {
			if (current.e() != null) {
				current = current.e();
				return;
			}

			complete = true;
		}

		/// <summary>
		/// Works like EnterScope but with NodeKind.r nodes. state becomes Done when the node
		/// receiving the child has no e() and is of kind E.
		/// </summary>
		public void EnterValue(string name) {
			if (current == null) {
				current = new JsonNode3(NodeKind.r);
				state = StateIdle;
			} else {
				if (current.e() == null && current.k() == NodeKind.E) {
					state = StateDone;
				}

				JsonNode3 child = new JsonNode3(NodeKind.r);
				child.BU(current);
				current.BN(child);
				current = child;
			}

			current.Bg(name);
			complete = false;
		}

		public void ExitValue() {
			if (current.e() != null) {
				current = current.e();
				return;
			}

			complete = true;
		}

		/// <summary>
		/// Adds a NodeKind.W child holding name and value under current without making it current,
		/// so the next exit still leaves the enclosing node. current must already exist.
		/// </summary>
		public void AddPair(string name, string value) {
			JsonNode3 node = new JsonNode3(NodeKind.W, name, value);
			current.BN(node);
		}
	}
}
