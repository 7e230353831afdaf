/*
 * Implements the call keyword: the constructor turns the element's attributes into expression
 * fields and rejects bad combinations, and RegisterChild collects the catch, else, first, last and
 * finally sections. At run time Execute hands off to RunOperation. RunOperation calls Initialize
 * to evaluate the attributes into HTTP settings, paging values and context records. It then runs
 * the operation or a diff, runs the last or else section, stores any saved feed, and in a finally
 * restores the context and writes results back. EmitItem and EmitRecord handle one item, and
 * EmitCode writes the keyword through one of three code writers.
 */
using System;
using System.IO;
namespace ODataProvider
{
	/**
	 * Call keyword - executes an operation and runs its body for each returned item
	 */
	internal sealed class CallKeyword:IScriptElement, ICallHandler, IPageLimiter
	{
		private string elementName;
		protected internal string MetaStreamName;
		protected internal string OutStreamName;
		protected internal AttributeValue AuthExpression;
		protected internal AttributeValue PageSizeExpression;
		protected internal ObjectList CatchSections;
		protected internal FinallyClause FinallySection;
		private bool debugMode;
		/// <summary>
		/// When set, EmitItem only saves items until FeedSaved turns true; RunOperation then binds
		/// this name to CacheUri in MagicAttributes and emits ResultRecord once.
		/// </summary>
		public string FeedVariable;
		protected internal bool FeedSaved;
		protected internal AttributeValue DiffExpression;
		protected internal IScriptElement ElseSection;
		protected internal AttributeValue PageExpression;
		/// <summary>
		/// Set by EmitItem even for items filtered out by paging; after the operation it decides
		/// between the last and else sections.
		/// </summary>
		protected internal bool ItemEmitted;
		/// <summary>
		/// Makes the first section run before the first emitted record only; Initialize clears it.
		/// </summary>
		protected internal bool FirstSectionRun;
		/// <summary>
		/// Column name from the cache or save attribute; Initialize sets it to "feed" when
		/// FeedVariable is set, and while it is non-null items are saved and StoreFeed publishes
		/// them.
		/// </summary>
		protected internal string CacheFeed;
		protected internal InitialSection FirstSection;
		protected internal TemplateFormatter Formatter;
		protected internal AttributeValue FormatExpression;
		protected internal bool SkipOutput;
		protected internal ODataEntryDocument InputReference;
		protected internal AttributeValue InputExpression;
		protected internal int ItemCount;
		protected internal LastSection LastSection;
		/// <summary>
		/// Passed to context.yK at the start of each Execute; the constructor replaces the initial
		/// 1 with the element's H.
		/// </summary>
		protected internal int ScopeLevel = 1;
		/// <summary>
		/// Holds _op, _index and the feed variable; Initialize passes it to ResultRecord.W.
		/// </summary>
		protected internal ODataEntryDocument MagicAttributes = new ODataEntryDocument("mirorel:call magicattrs", false, false);
		protected internal ODataEntryDocument MetaRecord;
		protected internal AttributeValue MetaExpression;
		public string MetaStreamKey = "_meta";
		protected internal AttributeValue HttpMethodExpression;
		protected internal DomNode Element;
		protected internal ODataEntryDocument MetaOutput;
		protected internal ODataEntryDocument OutputRecord;
		/// <summary>
		/// context.I.S as it was before Initialize put the authtoken value there; RunOperation's
		/// outer finally writes it back.
		/// </summary>
		private string previousAuthToken;
		protected internal ODataEntryDocument ResultRecord;
		/// <summary>
		/// 1-based page; together with PageSize it lets EmitItem pass items
		/// (PageNumber-1)*PageSize+1 through PageNumber*PageSize.
		/// </summary>
		protected internal int PageNumber = 1;
		protected internal AttributeValue OutputExpression;
		private string ignorePrefix;
		private AttributeValue separatorExpression;
		private string workingDirectory;
		private string sourceFile;
		public OperationHandle Operation;
		private AttributeValue proxyHostExpression;
		private AttributeValue proxyPortExpression;
		public AttributeValue OperationExpression;
		private AttributeValue proxyUserExpression;
		public string OutStreamKey = "_out";
		/// <summary>
		/// -1 until Initialize sees page or pagesize; EmitItem reads it only when Paged is true.
		/// </summary>
		protected internal int PageSize = -1;
		private AttributeValue proxyPasswordExpression;
		private AttributeValue proxyAuthTypeExpression;
		private AttributeValue proxySslTypeExpression;
		private AttributeValue sslProtocolsExpression;
		/// <summary>
		/// When non-null, these delegates run in place of the parsed first, last, else and child
		/// sections.
		/// </summary>
		private ExecuteDelegate firstDelegate;
		private ExecuteDelegate lastDelegate;
		private ExecuteDelegate elseDelegate;
		private ExecuteDelegate childrenDelegate;
		protected internal AttributeValue HttpHeadersExpression;
		protected internal bool Paged;
		protected internal AttributeValue PasswordExpression;
		/// <summary>
		/// These flags record which context changes Initialize completed, so RunOperation's outer
		/// finally undoes only those; each is set right after its context call returns.
		/// </summary>
		protected internal bool OwnsScope;
		/// <summary>
		/// When non-null, HandleException asks this delegate instead of the catch sections.
		/// </summary>
		private ExceptionFilterDelegate exceptionFilter;
		protected internal bool ClearInput;
		protected internal bool ClearMeta;
		protected internal bool ClearResult;
		/// <summary>
		/// Filled from the attributes in Initialize and handed to context.y; RunOperation passes it
		/// to context.d afterwards when its U is set.
		/// </summary>
		private HttpSettings httpSettings = new HttpSettings();
		protected internal IRequestBody ResponseOutput;
		/// <summary>
		/// Created in Initialize when caching or paging; SaveFeed gives it a meta record through
		/// u(0, ...) while W() is 0, then adds one record per saved item.
		/// </summary>
		protected internal ObjectList SavedFeedRecords;
		protected internal string CacheUri;
		protected internal AttributeValue UserExpression;
		protected internal AttributeValue authTokenExpression;
		/// <summary>
		/// Reads each attribute into its expression field, checking literal choices that need no
		/// evaluation, then rejects incomplete combinations; child sections arrive later through
		/// RegisterChild.
		/// </summary>
		public CallKeyword(DomNode node)
		{
			ItemEmitted = false;
			Element = node;
			elementName = Definition.P(node);
			ScopeLevel = Element.H;
			workingDirectory = Element.jrt.jrg;
			sourceFile = Element.jrt.w;
			CatchSections = new ObjectList();
			MetaExpression = new AttributeValue("_meta", Element);
			KeyEnumerator attributes = node.jrl.g();
			while (attributes.OUI()) {
				AttributeInfo attribute = (AttributeInfo) attributes.OUL();
				string name = attribute.N();
				string value = attribute.d();
				// Attributes for which KeyFactory.B(value) is true are passed over without any
				// check, unknown names included.
				if (!KeyFactory.B(value)) {
					// op is matched by prefix on the KeyFactory.A form of the name; sep further
					// down is also a prefix match, on the raw name.
					if (KeyFactory.A(name).StartsWith("op")) {
						OperationExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "in") || StringUtil2.f(name, "input")) {
						InputExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "out") || StringUtil2.f(name, "output")) {
						OutputExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "meta")) {
						MetaExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "return") || StringUtil2.f(name, "diff")) {
						DiffExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "format")) {
						FormatExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "cache") || StringUtil2.f(name, "save")) {
						// cache and save must name a valid column: a null descriptor, or one with
						// S or n set, is rejected, and only its jnb is kept.
						ColumnDescriptor column = KeyFactory.ry(value);
						if (column == null || column.S || column.n) {
							throw new ConfigurationException(GetElementName(), "Invalid attribute name in feed parameter of " + GetElementName() + " Name used :" + value, Element);
						}
						CacheFeed = column.jnb;
					}
					else if (StringUtil2.f(name, "page")) {
						PageExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "ignoreprefix")) {
						ignorePrefix = value;
					}
					else if (StringUtil2.f(name, "user")) {
						UserExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "authtoken")) {
						authTokenExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "httpMethod")) {
						this.HttpMethodExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "password")) {
						PasswordExpression = new AttributeValue(value, Element);
					}
					else if (name.StartsWith("sep")) {
						separatorExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "http_headers")) {
						this.HttpHeadersExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "authtype")) {
						AuthExpression = new AttributeValue(value, Element);
						// A literal auth type is checked here; when AuthExpression.Q() is true the
						// check waits for Initialize.
						if (!AuthExpression.Q() && !StringUtil2.f(value, "basic") && !StringUtil2.f(value, "digest")) {
							throw new ConfigurationException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
						}
					}
					else if (StringUtil2.f(name, "pagesize")) {
						PageSizeExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "item")) {
						// item stands for in and out together, so both get the same expression; an
						// in or out read before it makes this an error.
						if (InputExpression != null || OutputExpression != null) {
							throw new ConfigurationException(GetElementName(), "Either parameters in & out or parameter item can be specified, not both.", Element);
						}

						InputExpression = new AttributeValue(value, Element);
						OutputExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "proxyHost")) {
						proxyHostExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "proxyPort")) {
						proxyPortExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "proxyuser")) {
						proxyUserExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "proxyPassword")) {
						proxyPasswordExpression = new AttributeValue(value, Element);
					}
					else if (StringUtil2.f(name, "proxyAuthType")) {
						proxyAuthTypeExpression = new AttributeValue(value, Element);
						if (!proxyAuthTypeExpression.Q() && !StringUtil2.f(value, "basic") && !StringUtil2.f(value, "digest")) {
							throw new ConfigurationException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
						}
					}
					else if (StringUtil2.f(name, "proxySSLType")) {
						proxySslTypeExpression = new AttributeValue(value, Element);
						value = KeyFactory.A(value);
						// Proxy SSL types are matched by prefix after KeyFactory.A, so "automatic"
						// passes the "auto" test.
						if (!proxySslTypeExpression.Q() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel")) {
							throw new ConfigurationException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Element);
						}
					}
					else if (StringUtil2.f(name, "sslEnabledProtocols")) {
						sslProtocolsExpression = new AttributeValue(value, Element);
					}
					else {
						throw new ConfigurationException(GetElementName(), "Unknown keyword parameter " + name + ".", Element);
					}
				}
			}
			// Operation is not assigned in the constructor, so in practice the op attribute must
			// be present.
			if (Operation == null && OperationExpression == null) {
				throw new ConfigurationException(GetElementName(), "The parameter op must be specified.", Element);
			}
			// An explicit HTTP method needs an input item to send.
			if (this.HttpMethodExpression != null && InputExpression == null) {
				throw new ConfigurationException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", Element);
			}
			// user, password and authtype are all-or-nothing: user and password without authtype
			// throw here.
			if (UserExpression != null || PasswordExpression != null || AuthExpression != null) {
				if (UserExpression == null || PasswordExpression == null || AuthExpression == null) {
					throw new ConfigurationException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", Element);
				}
			}
			// The proxy credentials follow the same all-or-nothing rule as user, password and
			// authtype.
			if (proxyUserExpression != null || proxyPasswordExpression != null || this.proxyAuthTypeExpression != null) {
				if (proxyUserExpression == null || proxyPasswordExpression == null || this.proxyAuthTypeExpression == null) {
					throw new ConfigurationException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", Element);
				}
			}
		}

		/// <summary>
		/// Saves the current item while caching, or paging with output, is on and the feed has not
		/// yet been emitted through FeedVariable; the first save also stores a meta copy of
		/// context.H() ahead of it, and StoreFeed publishes the list later.
		/// </summary>
		protected internal void SaveFeed(RequestContext context)
		{
			if (CacheFeed != null || Paged && !SkipOutput) {
				if (!FeedSaved) {
					if (SavedFeedRecords.W() == 0) {
						ODataEntryDocument meta = new ODataEntryDocument(GetElementName() + " saved feed - meta");
						meta.nG(context.H(), false);
						SavedFeedRecords.u(0, (object) meta);
					}
					try {
						ODataEntryDocument record = new ODataEntryDocument(GetElementName() + " saved_feed");
						record.nG(context.v(), false);
						SavedFeedRecords.Add((object) record);
					}
					catch (Exception ) {
					}
				}
			}
		}

		public void SetDebugMode(bool enabled)
		{
			debugMode = enabled;
		}

		/// <summary>
		/// Writes the formatter's header text, called right after Initialize; the meta item carries
		/// the operation name only during the Lb call, since the finally clears it even when
		/// writing fails.
		/// </summary>
		protected internal void WriteFormattedOutput(RequestContext context)
		{
			if (Formatter != null && ResponseOutput != null) {
				ODataEntryDocument meta = context.H();
				meta.nJ("operation", MagicAttributes.i("_op", true));
				try {
					string text = Formatter.Lb(new ODataEntryReader(context.H()), null);
					if (!KeyFactory.B(text)) {
						ResponseOutput.OUY(TextUtil.W(text));
					}
					return;
				}
				catch (IOException ex) {
					throw new ConnectorException(GetElementName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ParseException.C(ex));
				}
				finally {
					meta.nJ("operation", (ObjectList) null);
				}
			}
		}

		/// <summary>
		/// Writes the text Formatter.pn returns as trailing output; RunOperation calls it from a
		/// finally, so it also runs after a failed operation.
		/// </summary>
		protected internal void FlushFormatterOutput()
		{
			if (Formatter != null && ResponseOutput != null) {
				try {
					string text = Formatter.pn();
					if (!KeyFactory.B(text)) {
						ResponseOutput.OUY(TextUtil.W(text));
					}
				}
				catch (IOException ) {
					throw new ConnectorException(GetElementName(), "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>
		/// Brackets the run between context.N(this) and context.m(this); a ConnectorException is
		/// first passed to context.H with this element and then rethrown unchanged.
		/// </summary>
		public void Execute(RequestContext context)
		{
			context.yK(ScopeLevel);
			context.N((IScriptElement) this);
			try {
				RunOperation(this, context);
			}
			catch (ConnectorException ex) {
				context.H((IScriptElement) this, ex);
				throw;
			}
			finally {
				context.m((IScriptElement) this);
			}
		}

		/// <summary>
		/// Drives one run on the given keyword. failed becomes true only for an error the catch
		/// sections leave unhandled, and it suppresses the last and else sections and StoreFeed.
		/// </summary>
		public static void RunOperation(CallKeyword keyword, RequestContext context)
		{
			bool failed = false;
			try {
				keyword.Initialize(context);
				keyword.WriteFormattedOutput(context);
				try {
					// A diff attribute replaces the operation call; a StopProcessingException from
					// either path ends the run as if it had finished normally.
					if (keyword.DiffExpression != null) {
						keyword.RunDiff(context);
					}
					else {
						if (keyword.Paged) {
							keyword.OnPrepare(context);
						}
						// With SkipOutput set the operation is not started, though the sections
						// after it still run.
						if (!keyword.SkipOutput) {
							keyword.Operation.nV(context, false);
						}
					}
				}
				catch (StopProcessingException ) {
				}
				catch (ConnectorException ex) {
					// HandleException fills replacement when a catch section or the filter throws,
					// and that exception is thrown instead of the original; a handled error lets
					// the run continue as a success.
					ConnectorException[] replacement = new ConnectorException[1];
					failed = !keyword.HandleException(ex, context, replacement);
					if (failed) {
						if (replacement[0] == null) {
							throw;
						}
						throw replacement[0];
					}
				}
				catch (Exception ex) {
					// Other exceptions become a ConfigurationException naming the operation: _op
					// "orders" gives "Operation orders failed with the error: ...", and no _op
					// gives "Operation failed with the error: ...".
					string operationName = keyword.MagicAttributes.i("_op", true);
					if (operationName == null) {
						operationName = "";
					}
					else {
						operationName += " ";
					}
					throw new ConfigurationException(keyword.GetElementName(), "Operation " + operationName + "failed with the error: " + ParseException.C(ex), keyword.Element);
				}
				finally {
					keyword.FlushFormatterOutput();
					try {
						if (!failed) {
							// The last section needs at least one emitted item and the else
							// section none, so a paged call whose items all fall outside the page
							// still skips else.
							if (keyword.ItemEmitted) {
								keyword.RunLastSection(context);
							}
							if (!keyword.ItemEmitted) {
								keyword.RunElseSection(context);
							}
						}
					}
					catch (ConnectorException ex) {
						// Errors from the last or else section go through the same catch-section
						// handling as the operation's.
						ConnectorException[] replacement = new ConnectorException[1];
						failed = !keyword.HandleException(ex, context, replacement);
						if (failed) {
							if (replacement[0] == null) {
								throw;
							}
							throw replacement[0];
						}
					}
					finally {
						if (!failed) {
							if (keyword.CacheFeed != null || keyword.Paged && !keyword.SkipOutput) {
								keyword.StoreFeed(context);
							}
						}
						// Runs even when failed is true: it binds the feed variable, sets
						// FeedSaved so EmitItem no longer diverts to SaveFeed, and runs the body
						// once on ResultRecord.
						if (keyword.FeedVariable != null) {
							keyword.MagicAttributes.nL(keyword.FeedVariable, keyword.CacheUri);
							keyword.FeedSaved = true;
							keyword.EmitItem(context, keyword.ResultRecord);
						}
					}
				}
			}
			finally {
				// Each undo step is gated by a flag or name that Initialize set only after the
				// matching context call, so a failure partway through Initialize skips the later
				// steps.
				if (keyword.OwnsScope) {
					context.u();
				}
				if (keyword.ClearInput) {
					context.t();
				}
				if (keyword.ClearResult) {
					context.QA();
				}
				if (keyword.OutStreamName != null) {
					context.l().Remove(keyword.OutStreamName);
				}
				if (keyword.MetaStreamName != null) {
					context.l().Remove(keyword.MetaStreamName);
				}
				if (keyword.ClearMeta) {
					context.N();
				}
				context.I.S = keyword.previousAuthToken;
				if (keyword.httpSettings.U != null) {
					context.d(keyword.httpSettings);
				}
				// During the run the out name pointed to ResultRecord; here it goes back to the
				// OutputRecord taken in Initialize, and the meta name to MetaOutput in the same
				// way.
				if (keyword.OutputExpression != null && keyword.OutputRecord != null) {
					string outputName = KeyFactory.rd(keyword.OutputExpression.Q(context));
					context.l().S(outputName, keyword.OutputRecord);
				}
				if (keyword.MetaExpression != null && keyword.MetaOutput != null) {
					string metaName = KeyFactory.rd(keyword.MetaExpression.Q(context));
					context.l().S(metaName, keyword.MetaOutput);
				}
			}
		}

		/// <summary>
		/// Each Run…Section method prefers its delegate, then the parsed section, and does nothing
		/// when both are null.
		/// </summary>
		protected internal void RunFirstSection(RequestContext context)
		{
			if (firstDelegate != null) {
				firstDelegate.Invoke(context);
			}
			else if (FirstSection != null) {
				FirstSection.Execute(context);
			}
		}

		protected internal void RunLastSection(RequestContext context)
		{
			if (lastDelegate != null) {
				lastDelegate.Invoke(context);
			}
			else if (this.LastSection != null) {
				this.LastSection.Execute(context);
			}
		}

		protected internal void RunElseSection(RequestContext context)
		{
			if (elseDelegate != null) {
				elseDelegate.Invoke(context);
			}
			else if (ElseSection != null) {
				ElseSection.Execute(context);
			}
		}

		/// <summary>
		/// Without childrenDelegate, executes each child node's jrs element in order, skipping
		/// nodes that have none; the debug call to context.ys happens only on this path.
		/// </summary>
		protected internal void RunChildren(RequestContext context)
		{
			if (childrenDelegate != null) {
				childrenDelegate.Invoke(context);
			}
			else {
				if (Element != null) {
					ObjectList children = Element.Z();
					for (int index = 0; index < children.W(); index++) {
						IScriptElement child = (IScriptElement) ((DomNode) children.W(index)).jrs;
						if (child != null) {
							child.Execute(context);
						}
					}
				}
				if (debugMode) {
					context.ys(context.v());
				}
			}
		}

		/// <summary>
		/// Counts every item before any filtering, so ItemCount is the item's position in the whole
		/// result. With PageNumber 3 and PageSize 10 the window is 21..30: item 20 fails on 20
		/// &lt;= 20 and item 31 on 31 &gt; 30.
		/// </summary>
		public void EmitItem(RequestContext context, ODataEntryDocument record)
		{
			ItemCount++;
			ItemEmitted = true;
			if (Paged) {
				if (ItemCount <= (PageNumber - 1) * PageSize || ItemCount > PageNumber * PageSize) {
					return;
				}
			}
			// A null record is still counted and sets ItemEmitted, but runs nothing.
			if (record == null) {
				return;
			}
			// Until the feed is emitted, a FeedVariable call only collects items; the body sees
			// them later through the single EmitItem in RunOperation.
			if (FeedVariable != null && !FeedSaved) {
				SaveFeed(context);
				return;
			}
			EmitRecord(context, record);
		}

		/// <summary>
		/// Runs the body for one record: the record goes to context.yL and yV, then come the first
		/// section (before the first record only), the children, formatted output and SaveFeed.
		/// SkipRecordException abandons this record only, and a ConnectorException handled by a
		/// catch section lets the next item go on.
		/// </summary>
		protected internal void EmitRecord(RequestContext context, ODataEntryDocument record)
		{
			// Exposes the 1-based ItemCount as _index when FeatureFlags.C(10) holds.
			if (FeatureFlags.C(10)) {
				MagicAttributes.nL("_index", ItemCount.ToString());
			}
			try {
				context.yL(record);
				context.yV(record);
				if (!this.FirstSectionRun) {
					RunFirstSection(context);
				}
				// Set after RunFirstSection, so if the first section throws, it runs again before
				// the next record.
				this.FirstSectionRun = true;
				RunChildren(context);
				if (Formatter != null && ResponseOutput != null) {
					WriteFormattedRecord(record);
				}
				SaveFeed(context);
			}
			catch (SkipRecordException ) {
			}
			catch (ConnectorException ex) {
				ConnectorException[] replacement = new ConnectorException[1];
				if (!HandleException(ex, context, replacement)) {
					if (replacement[0] == null) {
						throw;
					}
					throw replacement[0];
				}
			}
			finally {
				// The finally section runs for each record that reached the try, and context.t and
				// context.QA follow the yL and yV calls above even if it throws.
				try {
					if (FinallySection != null) {
						FinallySection.Execute(context);
					}
				}
				finally {
					// The record is cleared with OUk("*") unless context.I exists with G set and
					// FeatureFlags.C(40) is false.
					if (context.I == null || !context.I.G || FeatureFlags.C(40)) {
						record.OUk("*");
					}
					context.t();
					context.QA();
				}
			}
		}
		/// <summary>
		/// Per-record counterpart of WriteFormattedOutput: formats ODataEntryDocument.d(record,
		/// false) through Formatter.DU and turns write failures into a ConnectorException.
		/// </summary>
		protected internal void WriteFormattedRecord(ODataEntryDocument record)
		{
			if (Formatter != null && ResponseOutput != null) {
				try {
					string text = Formatter.DU(new ODataEntryReader(ODataEntryDocument.d(record, false)));
					if (!KeyFactory.B(text)) {
						ResponseOutput.OUY(TextUtil.W(text));
					}
				}
				catch (IOException ex) {
					throw new ConnectorException(GetElementName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ParseException.C(ex));
				}
			}
		}
		/// <summary>
		/// Returns true when the error was handled. If a filter delegate exists, it alone decides.
		/// Otherwise each catch section, in registration order, gets the error through u and runs,
		/// and the loop stops at the first whose N() is true. A ConnectorException thrown while
		/// deciding goes into replacement[0] with a false result; with no catch sections the result
		/// is false and callers rethrow the original.
		/// </summary>
		private bool HandleException(ConnectorException error, RequestContext context, ConnectorException[] replacement)
		{
			bool caught;
			if (exceptionFilter != null) {
				try {
					return exceptionFilter.Invoke(error, context);
				}
				catch (ConnectorException ex) {
					replacement[0] = ex;
				}
				return false;
			}
			else {
				caught = false;
				try {
					for (int index = 0; index < CatchSections.W(); index++) {
						CatchClause section = (CatchClause) CatchSections.g(index);
						section.u(error);
						section.Execute(context);
						if (caught = section.N()) {
							break;
						}
					}
				}
				catch (ConnectorException ex) {
					replacement[0] = ex;
					return false;
				}
				return caught;
			}
		}

		/// <summary>
		/// Prepares one run: it resets per-run state so the same keyword can execute again, loads
		/// the operation, and hands the evaluated HTTP settings to context.y. It then resolves
		/// paging and pushes the result, meta and input records onto the context, each push
		/// recorded in a flag.
		/// </summary>
		protected internal void Initialize(RequestContext context)
		{
			this.FirstSectionRun = false;
			ItemEmitted = false;
			ItemCount = 0;
			FeedSaved = false;
			Paged = false;
			PageNumber = 1;
			ClearResult = false;
			ClearInput = false;
			ClearMeta = false;
			OwnsScope = false;
			string operationName = OperationExpression.Q(context);
			try {
				// _op is stored before the load so WriteFormattedOutput and RunOperation's error
				// message can read it.
				MagicAttributes.nJ("_op", operationName);
				Operation = KeyFactory.W(context, workingDirectory, operationName);
			}
			catch (ConnectorException ex) {
				throw new ConfigurationException(GetElementName(), "Unable to load the operation " + operationName + "." + ex.GetErrorCode(), Element);
			}
			if (FeedVariable != null && CacheFeed == null) {
				CacheFeed = "feed";
			}
			httpSettings.U = OperationExpression.Q(context);
			// Saved before authtoken can replace it, so RunOperation can put it back.
			previousAuthToken = context.I.S;
			if (UserExpression != null) {
				httpSettings.jnu = UserExpression.Q(context);
			}
			if (PasswordExpression != null) {
				httpSettings.T = PasswordExpression.Q(context);
			}
			if (authTokenExpression != null) {
				httpSettings.M = authTokenExpression.Q(context);
				context.I.S = httpSettings.M;
			}
			if (this.HttpMethodExpression != null) {
				httpSettings.N = this.HttpMethodExpression.Q(context);
			}
			// Auth types map to httpSettings.D as basic 0 and digest 1; the check repeats here for
			// values the constructor could not check because AuthExpression.Q() was true.
			if (AuthExpression != null) {
				string authType = AuthExpression.Q(context);
				if (StringUtil2.f(authType, "basic")) {
					httpSettings.D = 0;
				}
				else if (StringUtil2.f(authType, "digest")) {
					httpSettings.D = 1;
				}
				else {
					throw new ConfigurationException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
				}
			}
			if (HttpHeadersExpression != null) {
				httpSettings.H = HttpHeadersExpression.Q(context);
			}
			if (proxyHostExpression != null) {
				httpSettings.a = proxyHostExpression.Q(context);
			}
			if (proxyPortExpression != null) {
				httpSettings.W = KeyFactory.m(proxyPortExpression.Q(context));
			}
			if (proxyUserExpression != null) {
				httpSettings.C = proxyUserExpression.Q(context);
			}
			if (proxyPasswordExpression != null) {
				httpSettings.L = proxyPasswordExpression.Q(context);
			}
			if (this.proxyAuthTypeExpression != null) {
				string proxyAuthType = this.proxyAuthTypeExpression.Q(context);
				if (StringUtil2.f(proxyAuthType, "basic")) {
					httpSettings.J = 0;
				}
				else if (StringUtil2.f(proxyAuthType, "digest")) {
					httpSettings.J = 1;
				}
				else {
					throw new ConfigurationException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
				}
			}
			// Proxy SSL types map by prefix to auto 0, always 1, never 2 and tunnel 3, so
			// "automatic" gives 0.
			if (proxySslTypeExpression != null) {
				string sslType = KeyFactory.A(proxySslTypeExpression.Q(context));
				if (sslType.StartsWith("auto")) {
					httpSettings.jnw = 0;
				}
				else if (sslType.StartsWith("always")) {
					httpSettings.jnw = 1;
				}
				else if (sslType.StartsWith("never")) {
					httpSettings.jnw = 2;
				}
				else if (sslType.StartsWith("tunnel")) {
					httpSettings.jnw = 3;
				}
				else {
					throw new ConfigurationException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Element);
				}
			}
			// The SSL protocols default to context.I.K, and sslEnabledProtocols overrides them
			// when given.
			if (context.I != null) {
				httpSettings.l = context.I.K;
			}
			if (sslProtocolsExpression != null) {
				httpSettings.l = KeyFactory.JB(sslProtocolsExpression.Q(context));
			}
			context.y(httpSettings);
			// A numeric page attribute turns paging on; a positive page gets size 10 unless
			// pagesize is positive.
			if (PageExpression != null) {
				string page = PageExpression.Q(context);
				if (KeyFactory.rg(page)) {
					PageNumber = KeyFactory.m(page);
					if (PageNumber > 0) {
						PageSize = 10;
						if (PageSizeExpression != null) {
							int size = KeyFactory.m(PageSizeExpression.Q(context));
							if (size > 0) {
								PageSize = size;
							}
						}
					}
					Paged = true;
				}
			}
			// With pagesize present, page and size are worked out again: page falls back to 1 when
			// missing or not numeric, and size to 10 when not positive. Page "3" with pagesize
			// "25" shows items 51..75, and pagesize "5" alone shows items 1..5.
			if (PageSizeExpression != null) {
				string page = PageExpression != null ? PageExpression.Q(context) : "1";
				if (KeyFactory.rg(page)) {
					PageNumber = KeyFactory.m(page);
				}
				else {
					PageNumber = 1;
				}
				int size = KeyFactory.m(PageSizeExpression.Q(context));
				if (size > 0) {
					PageSize = size;
				}
				else {
					PageSize = 10;
				}
				Paged = true;
			}
			if (FormatExpression != null) {
				Formatter = context.X(FormatExpression.Q(context));
			}
			// OwnsScope is set only after context.yR returns, which pairs it with context.u in
			// RunOperation.
			context.yR(this);
			OwnsScope = true;
			ResponseOutput = context.g();
			// The out and meta stream names come from context.yB and are removed from context.l()
			// when the run ends.
			OutStreamName = context.yB(OutStreamKey);
			ResultRecord = context.yy(OutStreamName);
			// ignorePrefix is split on commas, and the list is applied only when non-empty.
			if (ignorePrefix != null) {
				ObjectList prefixes = KeyFactory.nJ(ignorePrefix, ",");
				if (prefixes.W() > 0) {
					ResultRecord.N(prefixes);
				}
			}
			ResultRecord.H();
			ResultRecord.W(MagicAttributes);
			this.MetaStreamName = context.yB(MetaStreamKey);
			MetaRecord = context.yy(this.MetaStreamName);
			// The in attribute may list several items, walked from last to first; every attribute
			// of each, with its values, is copied into InputReference, and a missing item throws,
			// naming the whole in expression.
			if (InputExpression != null) {
				ObjectList inputNames = KeyFactory.nJ(InputExpression.Q(context), null);
				InputReference = new ODataEntryDocument(GetElementName() + " input_reference");
				for (int index = inputNames.W() - 1; index >= 0; index--) {
					ODataEntryDocument input = context.yO((string) inputNames.g(index));
					if (input == null) {
						throw new ConfigurationException(GetElementName(), "Item " + InputExpression.Q(context) + " used as an input item does not exist.", Element);
					}
					ObjectList attributeNames = input.nq("*", true);
					for (int position = 0; position < attributeNames.W(); position++) {
						string attributeName = (string) attributeNames.g(position);
						ObjectList values = input.nM(attributeName, true);
						InputReference.nJ(attributeName, values);
					}
				}
			}
			// For the rest of the run the out name resolves to ResultRecord, after ResultRecord.W
			// receives the existing output item; RunOperation binds the name back afterwards.
			if (OutputExpression != null) {
				string outputName = KeyFactory.rd(OutputExpression.Q(context));
				OutputRecord = context.yy(outputName);
				ResultRecord.W(OutputRecord);
				context.l().S(outputName, ResultRecord);
			}
			if (MetaExpression != null) {
				string metaName = KeyFactory.rd(MetaExpression.Q(context));
				this.MetaOutput = context.yy(metaName);
				MetaRecord.W(this.MetaOutput);
				context.l().S(metaName, MetaRecord);
			}
			// The cache key is CacheFeed, "/", the operation and then the request query after ? or
			// &, passed through KeyFactory.rA and prefixed. For CacheFeed "feed", op "orders" and
			// query "a=1" the text before rA is "feed/orders?a=1"; with paging alone CacheFeed is
			// null and concatenates as empty, giving "/orders?a=1".
			if (CacheFeed != null || Paged) {
				SavedFeedRecords = new ObjectList();
				CacheUri = CacheFeed + "/" + OperationExpression.Q(context);
				string query = KeyFactory.y(context.S());
				if (!query.Equals("")) {
					int queryStart = CacheUri.IndexOf('?');
					CacheUri = CacheUri + (queryStart == -1 ? "?" : "&") + query;
				}
				CacheUri = "rsbcache://local/mem/" + KeyFactory.rA(CacheUri);
			}
			// Each record pushed onto the context sets the flag that tells RunOperation to call
			// the matching cleanup.
			if (InputReference != null) {
				context.yL(InputReference);
				ClearInput = true;
			}
			if (ResultRecord != null) {
				context.yV(ResultRecord);
				ClearResult = true;
			}
			if (MetaRecord != null) {
				context.yp(MetaRecord);
				ClearMeta = true;
			}
			ResultRecord.W(context.S());
		}

		protected internal void OnPrepare(RequestContext context)
		{
		}

		/// <summary>
		/// Runs instead of the operation when return or diff is given: a RecordDiffer built from
		/// the source file and operation runs through N(context). Each entry of differ.C from index
		/// 1 onward is copied into ResultRecord, passed to context.yc and cleared; entry 0 is not
		/// pushed.
		/// </summary>
		protected internal void RunDiff(RequestContext context)
		{
			RecordDiffer differ = new RecordDiffer(KeyFactory.t(sourceFile), OperationExpression.Q(context));
			differ.d = RecordDiffer.h;
			differ.o = RecordDiffer.A;
			differ.V = KeyFactory.nF(context, DiffExpression.Q(context));
			differ.u = true;
			differ.N(context);
			for (int index = 1; index < differ.C(); index++) {
				ResultRecord.nG(differ.C(index), false);
				context.yc(ResultRecord);
				ResultRecord.OUk("*");
			}
		}

		/// <summary>
		/// Files each child section by type after handing its node to Element.N. Catch clauses
		/// accumulate in document order, which is the order HandleException tries them. A later
		/// else, first or last replaces an earlier one, a second finally is an error, and other
		/// node types are left alone.
		/// </summary>
		public void RegisterChild(DomNode node)
		{
			if (node.jrs is CatchClause) {
				Element.N(node);
				CatchSections.u(node.jrs);
			}
			else if (node.jrs is ElseSection) {
				Element.N(node);
				ElseSection = (ElseSection) node.jrs;
			}
			else if (node.jrs is InitialSection) {
				Element.N(node);
				FirstSection = (InitialSection) node.jrs;
			}
			else if (node.jrs is LastSection) {
				Element.N(node);
				this.LastSection = (LastSection) node.jrs;
			}
			else if (node.jrs is FinallyClause) {
				if (FinallySection == null) {
					FinallySection = (FinallyClause) node.jrs;
				}
				else {
					throw new ConfigurationException(KeywordDefinition.l(GetElementName(), "script"), KeywordDefinition.l(GetElementName(), "finally") + " can not be repeated within a " + KeywordDefinition.l(GetElementName(), "script") + " section.", Element);
				}
				Element.N(node);
			}
		}

		/// <summary>
		/// Publishes the saved records: the column's V entry in the _feeds item is set to CacheUri,
		/// and context.D receives SavedFeedRecords under that URI. Paging without CacheFeed stores
		/// nothing.
		/// </summary>
		protected internal void StoreFeed(RequestContext context)
		{
			if (CacheFeed != null) {
				ColumnDescriptor column = KeyFactory.ry(CacheFeed);
				context.yy("_feeds").nh(column.V, CacheUri);
				context.D.S(CacheUri, SavedFeedRecords);
			}
		}

		public string GetElementName()
		{
			return elementName;
		}

		/// <summary>
		/// Dispatches on the writer type; any other writer gets only the element name through d.
		/// </summary>
		public void EmitCode(CodeWriter writer)
		{
			if (writer is CallCodeWriter) {
				EmitCallCode((CallCodeWriter) writer);
			}
			else if (writer is CSharpCodeWriter) {
				this.EmitCSharpCode((CSharpCodeWriter) writer);
			}
			else if (writer is JavaScriptCodeWriter) {
				this.EmitJavaScriptCode((JavaScriptCodeWriter) writer);
			}
			else {
				writer.d(GetElementName());
			}
		}

		private void EmitCallCode(CallCodeWriter writer)
		{
			if (Element != null) {
				writer.t(Element).K();
			}
			((CodeWriter) writer).u("MIRORELCallKeyWord.Exec(");
			writer.y("MIRORELCallKeyWord", new object[]{
				GetElementName(),
				OperationExpression,
				InputExpression,
				OutputExpression,
				MetaExpression,
				DiffExpression,
				FormatExpression,
				CacheFeed,
				PageExpression,
				ignorePrefix,
				UserExpression,
				authTokenExpression,
				this.HttpMethodExpression,
				PasswordExpression,
				separatorExpression,
				HttpHeadersExpression,
				AuthExpression,
				PageSizeExpression,
				"getWorkingDirectory()",
				"getFileBeingParsed()",
				proxyHostExpression,
				proxyPortExpression,
				proxyUserExpression,
				proxyPasswordExpression,
				this.proxyAuthTypeExpression,
				proxySslTypeExpression,
				debugMode,
				sslProtocolsExpression
			});
			ObjectList children = Element.Z();
			if (FirstSection != null || children.W() > 0 || this.LastSection != null || ElseSection != null || CatchSections.W() > 0) {
				writer.E(1).u("/*@*/) {/*@*/").K().i();
				if (FirstSection != null) {
					((CodeWriter) writer).u("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").u(writer.C()).u(") throws MIRORELException {").K().i();
					FirstSection.EmitCode(writer);
					writer.t().u("}").K();
					writer.X();
				}
				else {
					((CodeWriter) writer).u("/*#, null#*/");
				}
				if (children.W() > 0) {
					((CodeWriter) writer).u("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").u(writer.C()).u(") throws MIRORELException {").K().i();
					KeyEnumerator enumerator = children.g();
					while (enumerator.OUI()) {
						IScriptElement child = (IScriptElement) ((DomNode) enumerator.OUL()).jrs;
						if (child != null) {
							child.EmitCode(writer);
						}
					}
					writer.t().u("}").K();
					writer.X();
				}
				else {
					((CodeWriter) writer).u("/*#, null#*/");
				}
				if (this.LastSection != null) {
					((CodeWriter) writer).u("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").u(writer.C()).u(") throws MIRORELException {").K().i();
					this.LastSection.EmitCode(writer);
					writer.t().u("}").K();
					writer.X();
				}
				else {
					((CodeWriter) writer).u("/*#, null#*/");
				}
				if (ElseSection != null) {
					((CodeWriter) writer).u("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").u(writer.C()).u(") throws MIRORELException {").K().i();
					ElseSection.EmitCode(writer);
					writer.t().u("}").K();
					writer.X();
				}
				else {
					((CodeWriter) writer).u("/*#, null#*/");
				}
				// The exception handler gathers the catch clauses' code, returns caughtEx, and
				// passes caughtEx and exr to y.
				if (CatchSections.W() > 0) {
					((CodeWriter) writer).u("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + writer.l("exr") + ", MIRORELIntContext ").u(writer.C()).u(") throws MIRORELException {").K().i();
					((CodeWriter) writer).u("boolean ").u(writer.l("caughtEx")).u(" = false").E();
					((CodeWriter) writer).u("/*##if !OFFICE365#*/").K();
					for (int index = 0; index < CatchSections.W(); index++) {
						((CatchClause) CatchSections.g(index)).EmitCode(writer);
					}
					((CodeWriter) writer).u("/*##endif#*/").K();
					((CodeWriter) writer).u("return caughtEx").E();
					writer.t().u("}").K().K();
					((CodeWriter) writer).y("caughtEx");
					((CodeWriter) writer).y("exr");
					writer.X();
				}
				else {
					((CodeWriter) writer).u("/*#, null#*/");
				}
				writer.t().u("/*@*/}/*@*//*#)#*/");
			}
			else {
				writer.E(1).u("/*#, null, null, null, null, null#*/)");
			}
			((CodeWriter) writer).u(", ").u(writer.A()).u(")").E();
		}

		/// <summary>
		/// When OperationExpression.Q() is false the operation is written as a quoted literal,
		/// otherwise wrapped in Eval. Only the tail with the debug flag is lowercased, so op
		/// "orders" with debug off becomes X.Call("orders", false), X being writer.A().
		/// </summary>
		private void EmitCSharpCode(CSharpCodeWriter writer)
		{
			if (!OperationExpression.Q()) {
				writer.u(writer.A()).u(".Call(\"").u(OperationExpression.Q((RequestContext) null)).u(("\", " + debugMode.ToString()).ToLower()).u(")").E();
			}
			else {
				writer.u(writer.A()).u(".Call(").u(writer.A()).u("Eval(").u(OperationExpression.ToString()).u(("), " + debugMode.ToString()).ToLower()).u(")").E();
			}
		}

		/// <summary>
		/// Same shape as the C# output, with lowercase call and eval.
		/// </summary>
		private void EmitJavaScriptCode(JavaScriptCodeWriter writer)
		{
			if (!OperationExpression.Q()) {
				writer.u(writer.A()).u(".call(\"").u(OperationExpression.Q((RequestContext) null)).u(("\", " + debugMode.ToString()).ToLower()).u(")").E();
			}
			else {
				writer.u(writer.A()).u(".call(").u(writer.A()).u("eval(").u(OperationExpression.ToString()).u(("), " + debugMode.ToString()).ToLower()).u(")").E();
			}
		}

		/// <summary>
		/// The keyword answers to call and its mirorel, api and arc prefixed forms.
		/// </summary>
		internal static KeywordDefinition Definition = new KeywordDefinition("call", "mirorel:call", "api:call", "arc:call");
	}
}
