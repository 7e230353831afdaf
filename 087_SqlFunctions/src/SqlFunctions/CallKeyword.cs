/*
 * Implements the "call" script keyword. It runs a resolved operation and processes each item the
 * operation hands back. The constructor turns the element's attributes into templates and rejects
 * bad combinations. Run delegates to ExecuteCore, which calls Prepare to reset per-run state,
 * resolve the operation, fill the shared request options and push the callback, input, output and
 * data items onto the context. ExecuteCore then writes the formatter header and runs the
 * operation, which calls back into Process once per item. Its finally blocks write the footer, run
 * the last or else section, save the feed cache, pop everything Prepare pushed and restore the
 * out/meta names and auth token. EmitCode instead writes equivalent source text for one of three
 * builder types.
 */
#pragma warning disable

using System;
using System.IO;


namespace SqlFunctions {
	internal sealed partial class CallKeyword : SqlFunctions.BaseTag, SqlFunctions.ICondition2, SqlFunctions.IFeedBase { void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.EmitCode(builder); }
		/// <summary>
		/// Shared by every instance; the constructor calls GetKeyFor on it to pick the keyword name
		/// reported in errors and generated code.
		/// </summary>
		internal static SqlFunctions.KeywordDescriptor Descriptor;
		static CallKeyword()  {
			Descriptor = new SqlFunctions.KeywordDescriptor("call", "mirorel:call", "api:call", "arc:call", new string[0]);
		}
		private string name;
		protected internal string MetaItemName;
		protected internal string OutputItemName;
		protected internal SqlFunctions.FormatTemplate AuthType;
		protected internal SqlFunctions.ObjectList exceptionHandlers;
		protected internal SqlFunctions.FinallyElement finallyScript;
		private bool sendOutput;
		public string cacheName;
		protected internal bool cacheFilled;
		protected internal SqlFunctions.FormatTemplate DiffExpression;
		protected internal SqlFunctions.BaseTag elseSection;
		protected internal SqlFunctions.FormatTemplate PageExpression;
		protected internal SqlFunctions.FormatTemplate PageSizeExpression;
		/// <summary>
		/// Set true by every Process call, including items later skipped by paging; ExecuteCore
		/// uses it to choose between the last and the else section.
		/// </summary>
		protected internal bool executed;
		/// <summary>
		/// Becomes true after the first section has run once in the current execution, so the first
		/// section runs only for the first processed item; Prepare resets it.
		/// </summary>
		protected internal bool firstRun;
		protected internal string feedName;
		protected internal SqlFunctions.FirstElement firstSection;
		protected internal SqlFunctions.Formatter Formatter;
		protected internal SqlFunctions.FormatTemplate FormatExpression;
		protected internal bool suppressed;
		protected internal SqlFunctions.AttributeItem InputReference;
		protected internal SqlFunctions.FormatTemplate InputExpression;
		/// <summary>
		/// Counts Process calls in the current run, starting at 1 for the first item; it drives the
		/// paging window and the optional "_index" attribute.
		/// </summary>
		protected internal int callCount;
		protected internal SqlFunctions.LastKeyword lastSection;
		protected internal SqlFunctions.AttributeItem OutputItem;
		protected internal SqlFunctions.FormatTemplate MetaExpression;
		protected internal SqlFunctions.FormatTemplate HttpMethodExpression;
		protected internal SqlFunctions.ElementNode elementNode;
		protected internal SqlFunctions.AttributeItem MetaItem;
		protected internal SqlFunctions.AttributeItem OutItem;
		protected internal SqlFunctions.AttributeItem ResultItem;
		protected internal SqlFunctions.FormatTemplate OutputExpression;
		public SqlFunctions.ICallbackInvoker Operation;
		public SqlFunctions.FormatTemplate OperationExpression;
		protected internal SqlFunctions.FormatTemplate HttpHeaders;
		protected internal bool IsPaged;
		protected internal SqlFunctions.FormatTemplate PasswordExpression;
		protected internal bool isLoaded;
		protected internal bool hasInputReference;
		protected internal bool hasOutputItem;
		protected internal bool hasResultItem;
		/// <summary>
		/// Taken from the context in Prepare; header, per-item and footer formatter text is written
		/// here only when both this and Formatter are non-null.
		/// </summary>
		protected internal SqlFunctions.DataStream ResponseWriter;
		/// <summary>
		/// Created in Prepare only when a feed name or paging is active. Index 0 holds a snapshot
		/// of the current data, and later entries hold snapshots of the current output, one per
		/// saved item.
		/// </summary>
		protected internal SqlFunctions.ObjectList SavedFeed;
		/// <summary>
		/// Key under which SaveCache stores SavedFeed in the context variables and records it in
		/// the "_feeds" item; built in Prepare.
		/// </summary>
		protected internal string CacheUri;
		protected internal SqlFunctions.FormatTemplate UserExpression;
		protected internal SqlFunctions.FormatTemplate AuthTokenExpression;
		/// <summary>
		/// The context's auth token as it was before Prepare possibly replaced it; ExecuteCore
		/// writes it back in its outermost finally.
		/// </summary>
		private string savedAuthToken;
		private string ignorePrefix;
		private SqlFunctions.FormatTemplate separatorExpression;
		private string enclosingElemType;
		private string wwwBase;
		private SqlFunctions.FormatTemplate proxyHost;
		private SqlFunctions.FormatTemplate proxyPort;
		private SqlFunctions.FormatTemplate proxyUser;
		private SqlFunctions.FormatTemplate proxyPassword;
		private SqlFunctions.FormatTemplate proxyAuthType;
		private SqlFunctions.FormatTemplate proxySSLType;
		private SqlFunctions.FormatTemplate sslEnabledProtocols;
		/// <summary>
		/// These delegates, when non-null, take precedence over the matching section objects in
		/// ExecuteFirst, ExecuteLast, ExecuteElse, ExecuteChildren and HandleException.
		/// </summary>
		private SqlFunctions.SectionDelegate firstDelegate;
		private SqlFunctions.SectionDelegate lastDelegate;
		private SqlFunctions.SectionDelegate elseDelegate;
		private SqlFunctions.SectionDelegate childrenDelegate;
		private SqlFunctions.ExceptionDelegate exceptionDelegate;
		/// <summary>
		/// Overwritten in the constructor with the element's p value; Run passes it to SetStage.
		/// </summary>
		protected internal int Order = 1;
		/// <summary>
		/// Holds call-level attributes such as "_op", "_index" and the cache attribute. Prepare
		/// makes it a parent of ResultItem so those values are reachable through the result item.
		/// </summary>
		protected internal SqlFunctions.AttributeItem CallAttributes = new SqlFunctions.AttributeItem("mirorel:call magicattrs", false, false);
		/// <summary>
		/// Base names passed to CreateUniqueName in Prepare, so nested or repeated calls get
		/// distinct item names for their result and meta items.
		/// </summary>
		public string MetaItemName2 = "_meta";
		public string OutputItemName2 = "_out";
		protected internal int CurrentPage = 1;
		/// <summary>
		/// Stays -1 until Prepare sets a page size; Process only reads it when IsPaged is true.
		/// </summary>
		protected internal int PageLength = -1;
		/// <summary>
		/// Reused across runs: Prepare fills its fields and registers it with AddParameter, and
		/// ExecuteCore removes it again when Prefix was set.
		/// </summary>
		private SqlFunctions.FeedOptions defaultRequestInfo = new SqlFunctions.FeedOptions();
		/// <summary> 
		/// Use it to call codeblocks 
		/// 
		/// </summary>

		public CallKeyword(SqlFunctions.ElementNode w) {
			// Parses every attribute of the element. A blank value skips the attribute entirely,
			// so a blank unknown attribute is neither applied nor rejected.
			executed = false;
			elementNode = w;
			name = SqlFunctions.CallKeyword.Descriptor.GetKeyFor(w);

			Order = elementNode.p;
			enclosingElemType = elementNode.edb.ecr;
			wwwBase = elementNode.edb.A;
			
			exceptionHandlers = new ObjectList();
			this.MetaExpression = new FormatTemplate("_meta", elementNode);
			ItemEnumerator attIter = w.ecv.k();
			while (attIter.lA()) {
				SqlFunctions.ConfigAttribute att = (SqlFunctions.ConfigAttribute) attIter.lV();
				string attName = att.f();
				string attValue = att.k();
				if (!SqlFunctions.MirorelUtils.IsBlank(attValue)) {
					// Any name whose normalized form starts with "op" is treated as the operation,
					// so both "op" and "operation" are accepted; this test comes first.
					if (SqlFunctions.MirorelUtils.NormalizeText(attName).StartsWith("op")) {
						OperationExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "in") || SqlFunctions.StringHelper.n(attName, "input")) {
						InputExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "out") || SqlFunctions.StringHelper.n(attName, "output")) {
						OutputExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "meta")) {
						this.MetaExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "return") || SqlFunctions.StringHelper.n(attName, "diff")) {
						DiffExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "format")) {
						FormatExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "cache") || SqlFunctions.StringHelper.n(attName, "save")) {
						ParsedItemName kwh;
						kwh = SqlFunctions.MirorelUtils.ParseItemName(attValue);
						if (kwh == null || kwh.HasVersion || kwh.HasWildcard) {
							throw new SqlFunctions.ScriptException(KeywordName(), "Invalid attribute name in feed parameter of " + KeywordName() + " Name used :" + attValue, elementNode);
						}
						feedName = kwh.FullName;
					}
					else if (SqlFunctions.StringHelper.n(attName, "page")) {
						PageExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "ignoreprefix")) {
						ignorePrefix = attValue;
					}
					else if (SqlFunctions.StringHelper.n(attName, "user")) {
						UserExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "authtoken")) {
						AuthTokenExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "httpMethod")) {
						HttpMethodExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "password")) {
						PasswordExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (attName.StartsWith("sep")) {
						separatorExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "http_headers")) {
						HttpHeaders = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "authtype")) {
						// A literal value must be "basic" or "digest". A value containing
						// formatters is accepted here and checked again in Prepare once it can be
						// evaluated.
						AuthType = new FormatTemplate(attValue, elementNode);
						if (!AuthType.HasFormatters() && !SqlFunctions.StringHelper.n(attValue, "basic") && !SqlFunctions.StringHelper.n(attValue, "digest")) {
							throw new SqlFunctions.ScriptException("http:auth", "Only \'basic\' and \'digest\' authentication schemes are supported in this version.", elementNode);
						}
					}
					else if (SqlFunctions.StringHelper.n(attName, "pagesize")) {
						PageSizeExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "item")) {
						// The conflict check only sees in/out attributes read before "item"; an in
						// or out attribute that appears after "item" simply replaces that half.
						if (InputExpression != null || OutputExpression != null) {
							throw new SqlFunctions.ScriptException(KeywordName(), "Either parameters in & out or parameter item can be specified, not both.", elementNode);
						}
						// One template object per side, so "item" makes the same named item serve
						// as both input source and output target.
						InputExpression = new FormatTemplate(attValue, elementNode);
						OutputExpression = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "proxyHost")) {
						proxyHost = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "proxyPort")) {
						proxyPort = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "proxyuser")) {
						proxyUser = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "proxyPassword")) {
						proxyPassword = new FormatTemplate(attValue, elementNode);
					}
					else if (SqlFunctions.StringHelper.n(attName, "proxyAuthType")) {
						proxyAuthType = new FormatTemplate(attValue, elementNode);
						if (!proxyAuthType.HasFormatters() && !SqlFunctions.StringHelper.n(attValue, "basic") && !SqlFunctions.StringHelper.n(attValue, "digest")) {
							throw new SqlFunctions.ScriptException("proxy:auth", "Only \'basic\' and \'digest\' authentication schemes are supported in this version.", elementNode);
						}
					}
					else if (SqlFunctions.StringHelper.n(attName, "proxySSLType")) {
						proxySSLType = new FormatTemplate(attValue, elementNode);
						// The value is normalized before the prefix tests, so for example
						// "automatic" passes the "auto" check.
						attValue = SqlFunctions.MirorelUtils.NormalizeText(attValue);
						if (!proxySSLType.HasFormatters() && !attValue.StartsWith("auto") && !attValue.StartsWith("always") && !attValue.StartsWith("never") && !attValue.StartsWith("tunnel")) {
							throw new SqlFunctions.ScriptException("proxy:ssl", "Only \'automatic\', \'always\', \'never\' and \'tunnel\' proxy types are supported in this version.", elementNode);
						}
					}
					else if (SqlFunctions.StringHelper.n(attName, "sslEnabledProtocols")) {
						sslEnabledProtocols = new FormatTemplate(attValue, elementNode);
					}
					else {
						// Every non-blank attribute must match one of the branches above, or
						// construction fails.
						throw new SqlFunctions.ScriptException(KeywordName(), "Unknown keyword parameter " + attName + ".", elementNode);
					}
				}
			}
			
			// Operation is still null at this point, so the op attribute is effectively mandatory.
			if (Operation == null && OperationExpression == null) {
				throw new SqlFunctions.ScriptException(KeywordName(), "The parameter op must be specified.", elementNode);
			}
			if (HttpMethodExpression != null && InputExpression == null) {
				throw new SqlFunctions.ScriptException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", elementNode);
			}
			
			// User, password and auth type must be given together: one or two of them alone is an
			// error, and none at all is allowed.
			if (UserExpression != null || PasswordExpression != null || AuthType != null) {
				if (UserExpression == null || PasswordExpression == null || AuthType == null) {
					throw new SqlFunctions.ScriptException("http:auth", "All the parameters \'user\', \'password\' and \'auth\' are required for http authentication.", elementNode);
				}
			}
			
			// The same all-or-none rule applies to the proxy credentials.
			if (proxyUser != null || proxyPassword != null || proxyAuthType != null) {
				if (proxyUser == null || proxyPassword == null || proxyAuthType == null) {
					throw new SqlFunctions.ScriptException("proxy:auth", "All the parameters \'proxyuser\', \'password\' and \'proxyauth\' are required for proxy authentication.", elementNode);
				}
			}
		}
		
		/// <summary>
		/// The condition reads as feedName != null || (IsPaged &amp;&amp; !suppressed). SavedFeed
		/// must already exist, which Prepare guarantees under the same condition.
		/// </summary>
		protected internal void SaveFeed(SqlFunctions.RequestContext env) {
			if (feedName != null || IsPaged && !suppressed) {
				if (!cacheFilled) {
					// The data snapshot is stored only once per run, at index 0, so index 0 always
					// holds the meta snapshot and output entries follow it.
					if (SavedFeed.GetCount() == 0) {
						SqlFunctions.AttributeItem contents = new SqlFunctions.AttributeItem(KeywordName() + " saved feed - meta");
						contents.MergeFrom(env.GetCurrentData(), false);
						SavedFeed.InsertValueAt(0, contents);
					}
					
					// An exception while copying the current output is caught, and that item then
					// has no entry in SavedFeed.
					try {
						SqlFunctions.AttributeItem savedItem = new SqlFunctions.AttributeItem(KeywordName() + " saved_feed");
						savedItem.MergeFrom(env.GetCurrentOutput(), false);
						SavedFeed.Add(savedItem);
					}
					catch (System.Exception) {
					}
				}
			}
		}
		
		public void SetSendOutput(bool value) {
			this.sendOutput = value;
		}
		
		/// <summary>
		/// Temporarily puts the resolved operation name into the current data item as "operation"
		/// so the header template can use it. The finally block clears it again even when the write
		/// fails.
		/// </summary>
		protected internal void WriteFormatterHeader(SqlFunctions.RequestContext w) {
			if (Formatter != null && ResponseWriter != null) {
				SqlFunctions.AttributeItem data = w.GetCurrentData();
				data.ReplaceAttribute("operation", CallAttributes.TryGetValue("_op", true));
				try {
					string header = Formatter.pK(new SqlFunctions.MirorelItemAdapter(w.GetCurrentData()), null);
					if (!SqlFunctions.MirorelUtils.IsBlank(header)) {
						ResponseWriter.WI(SqlFunctions.ByteCodec.v(header));
					}
				}
				catch (System.IO.IOException ee) {
					throw new SqlFunctions.ProviderException(KeywordName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + SqlFunctions.ExceptionFormatter.H(ee));
				}
				finally {
					data.ReplaceAttributeValues("operation", (SqlFunctions.ObjectList) null);
				}
			}
		}
		
		protected internal void WriteFeedOutput() {
			if (Formatter != null && ResponseWriter != null) {
				try {
					string footer = Formatter.Bo();
					if (!SqlFunctions.MirorelUtils.IsBlank(footer)) {
						ResponseWriter.WI(SqlFunctions.ByteCodec.v(footer));
					}
				}
				catch (System.IO.IOException) {
					throw new SqlFunctions.ProviderException(KeywordName(), "Unable to write feed formatter output to template stream.");
				}
			}
		}
		
		/// <summary>
		/// Brackets the call with stage and enter/exit notifications; ProviderExceptions are also
		/// reported through NotifyError before being rethrown unchanged.
		/// </summary>
		public void Run(SqlFunctions.RequestContext w) {
			w.SetStage(this.Order);
			w.NotifyEnter(this);
			try {
				ExecuteCore(this, w);
			}
			catch (SqlFunctions.ProviderException wb) {
				w.NotifyError(this, wb);
				throw;
			}
			finally {
				w.NotifyExit(this);
			}
		}
		
		public static void ExecuteCore(SqlFunctions.CallKeyword keyword, SqlFunctions.RequestContext context) {
			// Set when an error escapes unhandled; while true, the last/else sections and the
			// cache save are skipped, but cleanup still runs.
			bool rethrown = false;
			
			try {
				keyword.Prepare(context);
				keyword.WriteFormatterHeader(context);
				try {
					// A diff/return attribute switches to ExecuteOperation, which bypasses paging
					// and the resolved Operation.
					if (keyword.DiffExpression != null) {
						keyword.ExecuteOperation(context);
					}
					else {
						if (keyword.IsPaged) {
							keyword.ProcessPage(context);
						}
						
						if (!keyword.suppressed) {
							keyword.Operation.Execute(context, false);
						}
					}
				}
				catch (SqlFunctions.BreakException) {
				}
				catch (SqlFunctions.ProviderException error) {
					// HandleException returns true when a handler consumed the error. Otherwise
					// the error is rethrown: the original one, or the exception a handler threw,
					// passed back in replaced[0].
					SqlFunctions.ProviderException[] replaced = new SqlFunctions.ProviderException[1];
					rethrown = !keyword.HandleException(error, context, replaced);
					if (rethrown) {
						if (replaced[0] == null)
							throw;
						throw replaced[0];
					}
				}
				catch (System.Exception error) {
					// Any other exception is wrapped with the operation name. With _op "list" the
					// message starts "Operation list failed", and with no _op it starts "Operation
					// failed".
					string operationName = keyword.CallAttributes.TryGetValue("_op", true);
					if (operationName == null)
						operationName = "";
					else
						operationName += " ";
					
					throw new SqlFunctions.ScriptException(keyword.KeywordName(), "Operation " + operationName + "failed with the error: " + SqlFunctions.ExceptionFormatter.H(error), keyword.elementNode);
				}
				finally {
					// The footer is written whether the operation succeeded or not.
					keyword.WriteFeedOutput();
					
					try {
						if (!rethrown) {
							// Exactly one of last or else runs. Last runs if at least one item
							// reached Process, and else runs if none did.
							if (keyword.executed) {
								keyword.ExecuteLast(context);
							}
							
							if (!keyword.executed) {
								keyword.ExecuteElse(context);
							}
						}
					}
					catch (SqlFunctions.ProviderException sectionError) {
						// Errors from the last/else sections go through the same handler chain as
						// operation errors.
						SqlFunctions.ProviderException[] replacedSection = new SqlFunctions.ProviderException[1];
						rethrown = !keyword.HandleException(sectionError, context, replacedSection);
						if (rethrown) {
							if (replacedSection[0] == null)
								throw;
							throw replacedSection[0];
						}
					}
					finally {
						if (!rethrown) {
							// The feed is published only on success; the flag and condition mirror
							// those that made Prepare create SavedFeed.
							if (keyword.feedName != null || keyword.IsPaged && !keyword.suppressed) {
								keyword.SaveCache(context);
							}
						}
						
						// Marking cacheFilled before calling Process routes that call to
						// ProcessItem rather than back into SaveFeed.
						if (keyword.cacheName != null) {
							keyword.CallAttributes.AddAttribute(keyword.cacheName, keyword.CacheUri);
							keyword.cacheFilled = true;
							keyword.Process(context, keyword.ResultItem);
						}
					}
				}
			}
			finally {
				// Every pop is guarded by a flag that Prepare sets only after the matching push,
				// so a Prepare that failed partway pops only what it actually pushed.
				if (keyword.isLoaded) {
					context.PopCallback();
				}
				if (keyword.hasInputReference) {
					context.PopInput();
				}
				if (keyword.hasResultItem) {
					context.PopOutput();
				}
				// Removes the uniquely named result and meta items that Prepare registered.
				if (keyword.OutputItemName != null) {
					context.GetItems().Remove(keyword.OutputItemName);
				}
				if (keyword.MetaItemName != null) {
					context.GetItems().Remove(keyword.MetaItemName);
				}
				if (keyword.hasOutputItem) {
					context.PopData();
				}
				context.options.dzk = keyword.savedAuthToken;
				if (keyword.defaultRequestInfo.Prefix != null) {
					context.RemoveParameter(keyword.defaultRequestInfo);
				}
				// Prepare rebound the out and meta names to its own result and meta items. These
				// lines re-evaluate the names and bind them back to the items that held those
				// names before the call.
				if (keyword.OutputExpression != null && keyword.OutItem != null)
                {
                    string outputName = SqlFunctions.MirorelUtils.NormalizeItemName(keyword.OutputExpression.Evaluate(context));
                    context.GetItems().a(outputName, keyword.OutItem);
                }

                if (keyword.MetaExpression != null && keyword.MetaItem != null)
                {
                    string paramName = SqlFunctions.MirorelUtils.NormalizeItemName(keyword.MetaExpression.Evaluate(context));
                    context.GetItems().a(paramName, keyword.MetaItem);
                }
            }
		}
		
		/// <summary>
		/// A non-null delegate takes precedence over the parsed section. With neither set, nothing
		/// runs.
		/// </summary>
		protected internal void ExecuteFirst(SqlFunctions.RequestContext X) {
			if (firstDelegate != null) {
				firstDelegate(X);
			}
			else if (firstSection != null) {
				firstSection.Execute(X);
			}
		}
		
		protected internal void ExecuteLast(SqlFunctions.RequestContext X) {
			if (lastDelegate != null) {
				lastDelegate(X);
			}
			else if (lastSection != null) {
				lastSection.Run(X);
			}
		}
		
		protected internal void ExecuteElse(SqlFunctions.RequestContext X) {
			if (elseDelegate != null) {
				elseDelegate(X);
			}
			else if (elseSection != null) {
				elseSection.Run(X);
			}
		}
		
		/// <summary>
		/// Runs each child element's tag in document order, skipping children without one. With
		/// sendOutput set, it then hands the current output item to the current callback, but not
		/// on the delegate path, which returns early.
		/// </summary>
		protected internal void ExecuteChildren(SqlFunctions.RequestContext w) {
			if (childrenDelegate != null) {
				childrenDelegate(w);
				return ;
			}
			if (elementNode != null) {
				SqlFunctions.ObjectList children = elementNode.w();
				for (int i = 0; i < children.GetCount(); i++) {
					SqlFunctions.BaseTag keyword = (SqlFunctions.BaseTag) ((SqlFunctions.ElementNode) children.Fetch(i)).eda;
					if (keyword != null) {
						keyword.Run(w);
					}
				}
			}
			
			if (sendOutput) {
				w.InvokeCurrentCallback(w.GetCurrentOutput());
			}
		}
		
		/// <summary>
		/// Callback entry for each item the operation produces. With paging, only items whose count
		/// falls in the page window go further. Example: CurrentPage 2 with PageLength 10 processes
		/// items 11 to 20 and returns early for all others.
		/// </summary>
		public void Process(SqlFunctions.RequestContext w, SqlFunctions.AttributeItem vh) {
			callCount++;
			executed = true;
			if (IsPaged) {
				if (callCount <= (CurrentPage - 1) * PageLength || callCount > CurrentPage * PageLength) {
					return ;
				}
			}
			
			// A null item is counted and marks the call as executed, but nothing is processed for
			// it.
			if (vh == null) {
				return ;
			}
			
			// While the cache is being filled, items are only snapshotted into the feed, not
			// processed.
			if (cacheName != null && !cacheFilled) {
				SaveFeed(w);
			}
			else {
				ProcessItem(w, vh);
			}
		}
		
		protected internal void ProcessItem(SqlFunctions.RequestContext Wt, SqlFunctions.AttributeItem Xh) {
			// An optional setting, read through ResourceSettings, exposes the current call count
			// as "_index" through CallAttributes.
			if (SqlFunctions.ResourceSettings.GetFlag(0x0000000a)) {
				CallAttributes.AddAttribute("_index", callCount.ToString());
			}
			try {
				// The item becomes both current input and current output for the first section,
				// the children and the finally script; the finally block pops both again.
				Wt.PushInput(Xh);
				Wt.PushOutput(Xh);
				
				if (!firstRun) {
					ExecuteFirst(Wt);
				}
				firstRun = true;
                // execChildren
				ExecuteChildren(Wt);
				
				// Each item's formatted text goes between the header written by ExecuteCore and
				// the footer.
				if (Formatter != null && ResponseWriter != null) {
					WriteTemplateOutput(Xh);
				}
				SaveFeed(Wt);
			}
			catch (SqlFunctions.StopException) {
			}
			catch (SqlFunctions.ProviderException ex) {
				SqlFunctions.ProviderException[] exr = new SqlFunctions.ProviderException[1];
				if (!HandleException(ex, Wt, exr)) {
					if (exr[0] == null)
						throw;
					throw exr[0];
				}
			}
			finally {
				// Execute finally.
				
				try {
					if (finallyScript != null) {
						finallyScript.Execute(Wt);
					}
				}
				finally {
					// restore the current input parameter
					
					if (Wt.options == null || !Wt.options.u || SqlFunctions.ResourceSettings.GetFlag(0x00000028)) {
						Xh.RemoveAttributes("*");
					}
					Wt.PopInput();
					Wt.PopOutput();
				}
			}
		}
		
		protected internal void WriteTemplateOutput(SqlFunctions.AttributeItem Wj) {
			if (Formatter != null && ResponseWriter != null) {
				try {
					// Formats the item through AttributeItem.Clone and writes the result only when
					// it is non-blank; IO failures become ProviderExceptions.
					string formatted = Formatter.FormatTable(new SqlFunctions.MirorelItemAdapter(SqlFunctions.AttributeItem.Clone(Wj, false)));
					if (!SqlFunctions.MirorelUtils.IsBlank(formatted)) {
						ResponseWriter.WI(SqlFunctions.ByteCodec.v(formatted));
					}
				}
				catch (System.IO.IOException ee) {
					throw new SqlFunctions.ProviderException(KeywordName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + SqlFunctions.ExceptionFormatter.H(ee));
				}
			}
		}
		
		/// <summary>
		/// Returns true when the error is handled. With a delegate, its result is used, and a
		/// ProviderException it throws goes into replaced[0] with false returned.
		/// </summary>
		private bool HandleException(SqlFunctions.ProviderException Wl, SqlFunctions.RequestContext w, SqlFunctions.ProviderException[] replaced) {
			if (exceptionDelegate != null) {
				try {
					return exceptionDelegate(Wl, w);
				}
				catch (SqlFunctions.ProviderException ea) {
					replaced[0] = ea;
				}
				
				return false;
			}
			else {
				// Without a delegate, handlers are tried in order: each is given the error and
				// run, and the first whose c() is true ends the loop. An empty list or no true c()
				// returns false, so the caller rethrows the original error.
				bool Wm = false;
				
				try {
					for (int i = 0; i < exceptionHandlers.GetCount(); i++) {
						SqlFunctions.ExceptionHandler omission = (SqlFunctions.ExceptionHandler) exceptionHandlers.GetAt(i);
						omission.X(Wl);
						omission.Run(w);
						if ((Wm = omission.c())) {
							break;
						}
					}
				}
				catch (SqlFunctions.ProviderException e) {
					replaced[0] = e;
					return false;
				}
				
				return Wm;
			}
		}
		
		/// <summary>
		/// Resets all per-run state, so one instance can run again; this must happen before the
		/// operation executes and before any Process callback.
		/// </summary>
		protected internal void Prepare(SqlFunctions.RequestContext w) {
			firstRun = false;
			executed = false;
			callCount = 0;
			cacheFilled = false;
			IsPaged = false;
			CurrentPage = 1;
			hasResultItem = false;
			hasInputReference = false;
			hasOutputItem = false;
			this.isLoaded = false;
			// Evaluated outside the try, so template failures here are not wrapped in the "Unable
			// to load" message.
			string operationName = OperationExpression.Evaluate(w);
			try {
				CallAttributes.ReplaceAttribute("_op", operationName);
				Operation = SqlFunctions.MirorelUtils.ResolveResource(w, enclosingElemType, operationName);
			}
			catch (SqlFunctions.ProviderException e0) {
				throw new SqlFunctions.ScriptException(KeywordName(), "Unable to load the operation " + operationName + "." + e0.P(), elementNode);
			}
			
			// A cache name without an explicit feed name falls back to "feed".
			if (cacheName != null && feedName == null) {
				feedName = "feed";
			}
			
			defaultRequestInfo.Prefix = OperationExpression.Evaluate(w);
			// Saved before AuthTokenExpression may replace the context's token; ExecuteCore
			// restores it afterwards.
			savedAuthToken = w.options.dzk;
			if (UserExpression != null) {
				defaultRequestInfo.Template = UserExpression.Evaluate(w);
			}
			if (PasswordExpression != null) {
				defaultRequestInfo.Format = PasswordExpression.Evaluate(w);
			}
			if (AuthTokenExpression != null) {
				defaultRequestInfo.Encoding = AuthTokenExpression.Evaluate(w);
				w.options.dzk = defaultRequestInfo.Encoding;
			}
			if (HttpMethodExpression != null) {
				defaultRequestInfo.Filter = HttpMethodExpression.Evaluate(w);
			}
			// Re-validated here because a template value is only known now: basic sets MaxItems to
			// 0, digest sets it to 1, and anything else throws.
			if (AuthType != null) {
				string rawAuth = AuthType.Evaluate(w);
				if (SqlFunctions.StringHelper.n(rawAuth, "basic")) {
					defaultRequestInfo.MaxItems = 0;
				}
				else if (SqlFunctions.StringHelper.n(rawAuth, "digest")) {
					defaultRequestInfo.MaxItems = 1;
				}
				else {
					throw new SqlFunctions.ScriptException("http:auth", "Only \'basic\' and \'digest\' authentication schemes are supported in this version.", elementNode);
				}
			}
			if (HttpHeaders != null) {
				defaultRequestInfo.Source = HttpHeaders.Evaluate(w);
			}
			if (proxyHost != null) {
				defaultRequestInfo.Separator = proxyHost.Evaluate(w);
			}
			if (proxyPort != null) {
				// The proxy port text goes through ParseIntOrZero before being stored in Timeout.
				defaultRequestInfo.Timeout = SqlFunctions.MirorelUtils.ParseIntOrZero(proxyPort.Evaluate(w));
			}
			if (proxyUser != null) {
				defaultRequestInfo.Description = proxyUser.Evaluate(w);
			}
			if (proxyPassword != null) {
				defaultRequestInfo.Path = proxyPassword.Evaluate(w);
			}
			if (proxyAuthType != null) {
				string rawAuth = proxyAuthType.Evaluate(w);
				if (SqlFunctions.StringHelper.n(rawAuth, "basic")) {
					// Proxy auth uses the same mapping as auth type, stored in Offset: basic 0,
					// digest 1.
					defaultRequestInfo.Offset = 0;
				}
				else if (SqlFunctions.StringHelper.n(rawAuth, "digest")) {
					defaultRequestInfo.Offset = 1;
				}
				else {
					throw new SqlFunctions.ScriptException("proxy:auth", "Only \'basic\' and \'digest\' authentication schemes are supported in this version.", elementNode);
				}
			}
			if (proxySSLType != null) {
				// Normalized prefixes map to Limit: auto 0, always 1, never 2, tunnel 3.
				string SD = SqlFunctions.MirorelUtils.NormalizeText(proxySSLType.Evaluate(w));
				if (SD.StartsWith("auto")) {
					defaultRequestInfo.Limit = 0;
				}
				else if (SD.StartsWith("always")) {
					defaultRequestInfo.Limit = 1;
				}
				else if (SD.StartsWith("never")) {
					defaultRequestInfo.Limit = 2;
				}
				else if (SD.StartsWith("tunnel")) {
					defaultRequestInfo.Limit = 3;
				}
				else {
					throw new SqlFunctions.ScriptException("proxy:ssl", "Only \'automatic\', \'always\', \'never\' and \'tunnel\' proxy types are supported in this version.", elementNode);
				}
			}
			if (w.options != null) {
				// Depth defaults to the context's y option, and sslEnabledProtocols overrides it
				// when given.
				defaultRequestInfo.Depth = w.options.y;
			}
			if (sslEnabledProtocols != null) {
				defaultRequestInfo.Depth = SqlFunctions.MirorelUtils.ParseSslProtocols(sslEnabledProtocols.Evaluate(w));
			}
			
			w.AddParameter(defaultRequestInfo);
			if (PageExpression != null) {
				// A non-integer page value leaves paging off here. An integer page sets
				// CurrentPage, and IsPaged becomes true even for 0 or negative pages. A positive
				// page gets a length of 10 unless pagesize is positive.
				string mp = PageExpression.Evaluate(w);
				if (SqlFunctions.MirorelUtils.IsInteger(mp)) {
					CurrentPage = SqlFunctions.MirorelUtils.ParseIntOrZero(mp);
					if (CurrentPage > 0) {
						PageLength = 10;
						if (PageSizeExpression != null) {
							int pageSize = SqlFunctions.MirorelUtils.ParseIntOrZero(PageSizeExpression.Evaluate(w));
							if (pageSize > 0) {
								PageLength = pageSize;
							}
						}
					}
					IsPaged = true;
				}
			}
			// When pagesize is given, it recomputes both values and overrides the block above. A
			// missing page counts as "1", a non-integer page becomes 1, and a non-positive size
			// becomes 10. Example: page "3" with pagesize "25" selects items 51 to 75.
			if (PageSizeExpression != null) {
				string intValue;
				if (PageExpression != null) {
					intValue = PageExpression.Evaluate(w);
				}
				else {
					intValue = "1";
				}
				if (SqlFunctions.MirorelUtils.IsInteger(intValue)) {
					CurrentPage = SqlFunctions.MirorelUtils.ParseIntOrZero(intValue);
				}
				else {
					CurrentPage = 1;
				}
				int pageSize = SqlFunctions.MirorelUtils.ParseIntOrZero(PageSizeExpression.Evaluate(w));
				if (pageSize > 0) {
					PageLength = pageSize;
				}
				else {
					PageLength = 10;
				}
				IsPaged = true;
			}
			if (FormatExpression != null) {
				Formatter = w.ResolveService(FormatExpression.Evaluate(w));
			}
			
			// From here on, cleanup in ExecuteCore must pop the callback, which isLoaded records.
			w.PushCallback(this);
			this.isLoaded = true;
			ResponseWriter = w.GetInputStream();
			OutputItemName = w.CreateUniqueName(OutputItemName2);
			// ResultItem is the item the operation and children write to; an ignoreprefix list,
			// split on commas, is stored as its values.
			ResultItem = w.GetOrCreateInput(OutputItemName);
			if (ignorePrefix != null) {
				SqlFunctions.ObjectList ignThis = SqlFunctions.MirorelUtils.SplitTrimmed(ignorePrefix, ",");
				if (ignThis.GetCount() > 0) {
					ResultItem.SetValues(ignThis);
				}
			}
			// Parent order: CallAttributes first, then the existing out item if any, then the
			// current input added at the very end.
			ResultItem.ClearParents();
			ResultItem.AddParent(CallAttributes);
			MetaItemName = w.CreateUniqueName(MetaItemName2);
			this.OutputItem = w.GetOrCreateInput(MetaItemName);
			if (this.InputExpression != null) {
				// Input items are visited from last to first and their attributes copied into one
				// merged item. A key present in several items ends with the value from the
				// earliest-named one, because its copy happens last.
				SqlFunctions.ObjectList inputNames = SqlFunctions.MirorelUtils.SplitTrimmed(this.InputExpression.Evaluate(w), (string) null);
				this.InputReference = new SqlFunctions.AttributeItem(KeywordName() + " input_reference");
				for (int paramIdx = inputNames.GetCount() - 1; paramIdx >= 0; paramIdx--) {
					SqlFunctions.AttributeItem existing = w.TryGetItem((string) inputNames.GetAt(paramIdx));
					if (existing == null) {
						// Every named input item must already exist.
						throw new SqlFunctions.ScriptException(KeywordName(), "Item " + this.InputExpression.Evaluate(w) + " used as an input item does not exist.", elementNode);
					}
					
					SqlFunctions.ObjectList propNames = existing.MatchKeys("*", true);
					
					for (int nameIdx = 0; nameIdx < propNames.GetCount(); nameIdx++) {
						string propName = (string) propNames.GetAt(nameIdx);
						
						SqlFunctions.ObjectList propVal = existing.FindValues(propName, true);
						
						this.InputReference.ReplaceAttributeValues(propName, propVal);
					}
				}
			}
			if (OutputExpression != null) {
				string outVariableName = SqlFunctions.MirorelUtils.NormalizeItemName(OutputExpression.Evaluate(w));
				OutItem = w.GetOrCreateInput(outVariableName);
				// The existing item under the out name becomes a parent of ResultItem, and the
				// name is rebound to ResultItem for the call's duration.
				ResultItem.AddParent(OutItem);
				w.GetItems().a(outVariableName, ResultItem);
			}
			if (this.MetaExpression != null) {
				// MetaExpression defaults to "_meta", so the meta item is always bound under some
				// name unless a blank meta attribute was skipped.
				string echoVariableName = SqlFunctions.MirorelUtils.NormalizeItemName(this.MetaExpression.Evaluate(w));
				MetaItem = w.GetOrCreateInput(echoVariableName);
				this.OutputItem.AddParent(MetaItem);
				w.GetItems().a(echoVariableName, this.OutputItem);
			}
			
			if (feedName != null || IsPaged) {
				SavedFeed = new SqlFunctions.ObjectList();
				
				// A null feedName concatenates as empty, so a paged call without a feed gets a key
				// starting with "/". Example: feed "feed", op "list", input a=1 gives
				// "feed/list?a=1" before hex encoding and the prefix.
				CacheUri = feedName + "/" + OperationExpression.Evaluate(w);
				
				string paramStr = SqlFunctions.MirorelUtils.BuildQueryString(w.GetCurrentInput());
				if (!paramStr.Equals("")) {
					int indexOfParams;
					
					indexOfParams = CacheUri.IndexOf('?');
					CacheUri = CacheUri + (indexOfParams == -1 ? "?" : "&") + paramStr;
				}
				
				CacheUri = "rsbcache://local/mem/" + SqlFunctions.MirorelUtils.EncodeTextHex(CacheUri);
			}
			// Each push sets the flag that ExecuteCore checks before popping.
			if (this.InputReference != null) {
				w.PushInput(this.InputReference);
				hasInputReference = true;
			}
			if (ResultItem != null) {
				w.PushOutput(ResultItem);
				hasResultItem = true;
			}
			if (this.OutputItem != null) {
				w.PushData(this.OutputItem);
				hasOutputItem = true;
			}
			// After the pushes, the current input is InputReference when an in attribute was
			// given, so ResultItem can read the call's input values.
			ResultItem.AddParent(w.GetCurrentInput());
		}
		
		protected internal void ProcessPage(SqlFunctions.RequestContext w) {
		}
		
		protected internal void ExecuteOperation(SqlFunctions.RequestContext w) {
			// Builds a collector from the text file at wwwBase and the operation name, with the
			// title taken from the resolved diff/return path.
			SqlFunctions.FeedCollector invocInfo = new SqlFunctions.FeedCollector(SqlFunctions.MirorelUtils.ReadTextFile(wwwBase), OperationExpression.Evaluate(w));
			invocInfo.Mode = SqlFunctions.FeedCollector.ModeMerge;
			invocInfo.CurrentMode = SqlFunctions.FeedCollector.ModeUnused;
			invocInfo.Title = SqlFunctions.MirorelUtils.ResolvePath(w, DiffExpression.Evaluate(w));
			invocInfo.SkipHeader = true;
			invocInfo.RunEmpty(w);
			// Entry 0 is skipped. Each later entry is merged into ResultItem, passed to the
			// callback and cleared again, so entries never mix.
			for (int docIdx = 1; docIdx < invocInfo.EntryCount(); docIdx++) {
				ResultItem.MergeFrom(invocInfo.GetEntry(docIdx), false);
				w.InvokeCallback(ResultItem);
				ResultItem.RemoveAttributes("*");
			}
		}
		
		/// <summary>
		/// Registers recognized child sections. Handlers accumulate in order; a later else, first
		/// or last child replaces an earlier one; only finally is limited to one. Other child types
		/// are not registered here.
		/// </summary>
		public void AddChild(SqlFunctions.ElementNode gz) {
			if (gz.eda is SqlFunctions.ExceptionHandler) {
				elementNode.i(gz);
				exceptionHandlers.Append(gz.eda);
			}
			else if (gz.eda is SqlFunctions.ChildElement) {
				elementNode.i(gz);
				elseSection = (SqlFunctions.ChildElement) gz.eda;
			}
			else if (gz.eda is SqlFunctions.FirstElement) {
				elementNode.i(gz);
				firstSection = (SqlFunctions.FirstElement) gz.eda;
			}
			else if (gz.eda is SqlFunctions.LastKeyword) {
				elementNode.i(gz);
				lastSection = (SqlFunctions.LastKeyword) gz.eda;
			}
			else if (gz.eda is SqlFunctions.FinallyElement) {
				// finally
				if (finallyScript == null) {
					finallyScript = (SqlFunctions.FinallyElement) gz.eda;
				}
				else {
					throw new SqlFunctions.ScriptException(SqlFunctions.KeywordDescriptor.QualifyKey(KeywordName(), "script"), SqlFunctions.KeywordDescriptor.QualifyKey(KeywordName(), "finally") + " can not be repeated within a " + SqlFunctions.KeywordDescriptor.QualifyKey(KeywordName(), "script") + " section.", elementNode);
				}
				elementNode.i(gz);
			}
		}
		
		/// <summary>
		/// Publishes the feed: the "_feeds" item maps the feed's item name to CacheUri, and the
		/// saved list is stored in the context variables under that key.
		/// </summary>
		protected internal void SaveCache(SqlFunctions.RequestContext env) {
			if (feedName != null) {
				SqlFunctions.ParsedItemName kwh = SqlFunctions.MirorelUtils.ParseItemName(feedName);
				env.GetOrCreateInput("_feeds").TrySetAttribute(kwh.ItemName, CacheUri);
				env.variables.a(CacheUri, SavedFeed);
			}
		}
		
		public string KeywordName() {
			return this.name;
		}
		
		public void EmitCode(SqlFunctions.CodeBuilder w) {
            if (w is SqlFunctions.DefaultCodeBuilder)
            {
                EmitDefault((SqlFunctions.DefaultCodeBuilder)w);
            }
            else if (w is SqlFunctions.AspxCodeBuilder)
            {
                EmitAspx((SqlFunctions.AspxCodeBuilder)w);
            }
            else if (w is SqlFunctions.JspCodeBuilder)
            {
                EmitJsp((SqlFunctions.JspCodeBuilder)w);
            }
            else
            {
                w.Unsupported(KeywordName());
            }
        }
		
		/// <summary>
		/// The constructor arguments are positional, so a setting added or moved here must keep the
		/// same order as the receiving constructor.
		/// </summary>
		private void EmitDefault(SqlFunctions.DefaultCodeBuilder w) {
            if (elementNode != null)
            {
                w.WriteCommentRef(elementNode).NewLine();
            }
            w.Write("MIRORELCallKeyWord.Exec(");
            w.WriteConstructor("MIRORELCallKeyWord", new object[] {
                       KeywordName(), OperationExpression, InputExpression, OutputExpression, MetaExpression, DiffExpression, FormatExpression, feedName,
                       PageExpression, ignorePrefix, UserExpression, AuthTokenExpression, HttpMethodExpression, PasswordExpression, separatorExpression,
                       HttpHeaders, AuthType, PageSizeExpression, "getWorkingDirectory()", "getFileBeingParsed()", proxyHost,
                       proxyPort, proxyUser, proxyPassword, proxyAuthType, proxySSLType, sendOutput, sslEnabledProtocols});

            SqlFunctions.ObjectList sequence = elementNode.w();
            // The block always writes five slots in a fixed order (first, children, last, else,
            // exception handler), each either a method or a null placeholder, so positions stay
            // aligned.
            if (firstSection != null || sequence.GetCount() > 0 || lastSection != null || elseSection != null || exceptionHandlers.GetCount() > 0)
            {
                w.TrimTail(1).Write("/*@*/) {/*@*/").NewLine().Indent();
                if (firstSection != null)
                {
                    w.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(w.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    firstSection.Visit(w);
                    w.Outdent().Write("}").NewLine();
                    w.ReleaseContextVariable();
                }
                else
                {
                    w.Write("/*#, null#*/");
                }
                if (sequence.GetCount() > 0)
                {
                    w.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(w.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    SqlFunctions.ItemEnumerator sequIt = sequence.CreateReader();
                    while (sequIt.lA())
                    {
                        SqlFunctions.BaseTag current = (SqlFunctions.BaseTag)((SqlFunctions.ElementNode)sequIt.lV()).eda;
                        if (current != null)
                        {
                            current.EmitCode(w);
                        }
                    }
                    w.Outdent().Write("}").NewLine();
                    w.ReleaseContextVariable();
                }
                else
                {
                    w.Write("/*#, null#*/");
                }
                if (lastSection != null)
                {
                    w.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(w.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    lastSection.EmitCode(w);
                    w.Outdent().Write("}").NewLine();
                    w.ReleaseContextVariable();
                }
                else
                {
                    w.Write("/*#, null#*/");
                }
                if (elseSection != null)
                {
                    w.Write("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").Write(w.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    elseSection.EmitCode(w);
                    w.Outdent().Write("}").NewLine();
                    w.ReleaseContextVariable();
                }
                else
                {
                    w.Write("/*#, null#*/");
                }
                if (exceptionHandlers.GetCount() > 0)
                {
                    // The generated handler mirrors HandleException: the handlers' code sets
                    // caughtEx, and the method returns it.
                    w.Write("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + w.CreateVariable("exr") + ", MIRORELIntContext ").Write(w.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    w.Write("boolean ").Write(w.CreateVariable("caughtEx")).Write(" = false").EndStatement();
                    w.Write("/*##if !OFFICE365#*/").NewLine();
                    for (int i = 0; i < exceptionHandlers.GetCount(); i++)
                    {
                        ((SqlFunctions.ExceptionHandler)exceptionHandlers.GetAt(i)).EmitCode(w);
                    }
                    w.Write("/*##endif#*/").NewLine();
                    w.Write("return caughtEx").EndStatement();
                    w.Outdent().Write("}").NewLine().NewLine();
                    w.ReleaseVariable("caughtEx");
                    w.ReleaseVariable("exr");
                    w.ReleaseContextVariable();
                }
                else
                {
                    w.Write("/*#, null#*/");
                }
                w.Outdent().Write("/*@*/}/*@*//*#)#*/");
            }
            else
            {
                // With no sections, five null placeholders stand in for the five slots.
                w.TrimTail(1).Write("/*#, null, null, null, null, null#*/)");
            }
            w.Write(", ").Write(w.GetContextVariable()).Write(")").EndStatement();
        }
		
		/// <summary>
		/// A constant operation name is written as a quoted string; a templated one is evaluated at
		/// run time from its template text. The appended text, including true/false for sendOutput,
		/// is lowercased.
		/// </summary>
		private void EmitAspx(SqlFunctions.AspxCodeBuilder fS) {
			if (!OperationExpression.HasFormatters()) {
				fS.Write(fS.GetContextVariable()).Write(".Call(\"").Write(OperationExpression.Evaluate(null)).Write(("\", " + sendOutput.ToString()).ToLower()).Write(")").EndStatement();
			}
			else {
				fS.Write(fS.GetContextVariable()).Write(".Call(").Write(fS.GetContextVariable()).Write(".Eval(").Write(OperationExpression.ToString()).Write(("), " + sendOutput.ToString()).ToLower()).Write(")").EndStatement();
			}
		}
		
		/// <summary>
		/// Same shape as the ASPX output, with lowercase call and eval member names.
		/// </summary>
		private void EmitJsp(SqlFunctions.JspCodeBuilder fV) {
			if (!OperationExpression.HasFormatters()) {
				fV.Write(fV.GetContextVariable()).Write(".call(\"").Write(OperationExpression.Evaluate(null)).Write(("\", " + sendOutput.ToString()).ToLower()).Write(")").EndStatement();
			}
			else {
				fV.Write(fV.GetContextVariable()).Write(".call(").Write(fV.GetContextVariable()).Write(".eval(").Write(OperationExpression.ToString()).Write(("), " + sendOutput.ToString()).ToLower()).Write(")").EndStatement();
			}
		}
	}
}
