/*
 * Runs a script keyword that calls a named operation, with options taken from the element's
 * attributes, and passes each result item through optional first, child, last, else, catch and
 * finally sections. The constructor reads and checks the attributes once. Run pushes the keyword
 * onto the context and calls RunOperation, which calls Initialize to evaluate the expressions into
 * callOptions and bind the output, meta and input items, then runs the operation. Process applies
 * paging and caching to each item it receives, and ProcessItem then runs the child keywords and
 * the formatter. Fields such as Counter, Started, Buffered and the Requires flags carry state
 * between these calls and the cleanup at the end of RunOperation. Emit writes matching source for
 * default, ASPX or JSP code builders.
 */
using System;
using System.IO;
using MelmeTro;

namespace OAuthClient {
	internal sealed partial class CallKeyword : KeywordBase, IExecutable, ICompilable {
		/// <summary>
		/// Set in the constructor by passing the node to CallKeywordInfo.r and returned by GetName,
		/// so every error message carries the element's keyword name.
		/// </summary>
		private string keywordName;
		/// <summary>
		/// Name obtained from context.Ef in Initialize; the final cleanup in RunOperation removes
		/// it from context.V().
		/// </summary>
		protected internal string MetaOutputName;
		protected internal string OutputName;
		protected internal ValueExpression AuthType;
		protected internal ItemList2 Handlers;
		protected internal FinallyElement FinallyScript;
		private bool materialize;
		/// <summary>
		/// When non-null, Process sends items to SaveFeed instead of ProcessItem until CacheWritten
		/// is set, and Initialize defaults FeedName to "feed". At the end of a run RunOperation
		/// stores CacheKey under this attribute name and processes Target once more.
		/// </summary>
		public string CacheParam;
		protected internal bool CacheWritten;
		protected internal ValueExpression ReturnExpr;
		protected internal KeywordBase ElseHandler;
		protected internal ValueExpression PageAttr;
		protected internal ValueExpression PageSizeExpr;
		/// <summary>
		/// Process sets this to true for every item, even ones that paging skips, so RunOperation
		/// then runs the last section, and the else section only when nothing reached Process.
		/// </summary>
		protected internal bool Buffered;
		/// <summary>
		/// Makes the first section run once per run, before the children of the first item that is
		/// actually processed.
		/// </summary>
		protected internal bool Started;
		protected internal string FeedName;
		protected internal FirstElement FirstHandler;
		protected internal MIRORELFeedFormatter Formatter;
		protected internal ValueExpression FormatExpr;
		protected internal bool Passthrough;
		protected internal Item InputReference;
		protected internal ValueExpression InputExpr;
		/// <summary>
		/// One-based count of items passed to Process, including null and skipped items. Initialize
		/// resets it to zero and paging compares against it.
		/// </summary>
		protected internal int Counter;
		protected internal ExecLastKeyword LastHandler;
		protected internal Item MetaItem;
		protected internal ValueExpression MetaExpr;
		protected internal ValueExpression HttpMethodExpr;
		protected internal ElementNode Node;
		protected internal Item MetaOutput;
		protected internal Item OutputItem;
		protected internal Item Target;
		protected internal ValueExpression OutExpr;
		public OperationHandler Operation;
		public ValueExpression OperationExpr;
		protected internal ValueExpression HttpHeadersExpr;
		protected internal bool Paged;
		protected internal ValueExpression PasswordExpr;
		/// <summary>
		/// Each Requires flag is set in Initialize right after its matching context call, so the
		/// cleanup in RunOperation only undoes the steps that happened, even when Initialize throws
		/// partway.
		/// </summary>
		protected internal bool RequiresClose;
		protected internal bool RequiresCommit;
		protected internal bool RequiresRelease;
		protected internal bool RequiresEnd;
		/// <summary>
		/// Comes from context.Y() in Initialize; formatter output is written only when both Writer
		/// and Formatter are non-null.
		/// </summary>
		protected internal BinaryValue Writer;
		/// <summary>
		/// Filled by SaveFeed: index 0 holds a copy of context.Z(), followed by one copy per item.
		/// SaveResults stores it in context.X under CacheKey.
		/// </summary>
		protected internal ItemList2 Cache;
		protected internal string CacheKey;
		protected internal ValueExpression UserExpr;
		protected internal ValueExpression AuthTokenExpr;
		/// <summary>
		/// Value of context.jrm.G captured before Initialize may replace it with the auth token; it
		/// is restored in RunOperation's final cleanup.
		/// </summary>
		private string savedUser;
		private string ignorePrefix;
		private ValueExpression separatorExpr;
		private string handlerScope;
		private string scriptSource;
		private ValueExpression proxyHostExpr;
		private ValueExpression proxyPortExpr;
		private ValueExpression proxyUserExpr;
		private ValueExpression proxyPasswordExpr;
		private ValueExpression proxyAuthTypeExpr;
		private ValueExpression proxySslTypeExpr;
		private ValueExpression sslProtocolsExpr;
		private HookDelegate firstHook;
		private HookDelegate lastHook;
		private HookDelegate elseHook;
		private HookDelegate childrenHook;
		private ErrorHookDelegate errorHook;
		/// <summary>
		/// The constructor overwrites this from Node.A, and Run passes it to context.Ev.
		/// </summary>
		protected internal int Priority = 1;
		/// <summary>
		/// Holds the _op, _index and cache attributes. Initialize makes it a parent of Target so
		/// these values can be reached through the output item.
		/// </summary>
		protected internal Item AttributeBag = new Item("mirorel:call magicattrs", false, false);
		public string MetaName = "_meta";
		public string OutName = "_out";
		protected internal int PageNumber = 1;
		/// <summary>
		/// Initialize replaces this once paging is enabled with a valid page number; otherwise it
		/// stays -1.
		/// </summary>
		protected internal int PageLength = -1;
		/// <summary>
		/// Reused on every run: Initialize fills it and passes it to context.E, and the final
		/// cleanup passes it to context.c when its n field is set.
		/// </summary>
		private CallOptions callOptions = new CallOptions();

		/// <summary>
		/// Parses the element's attributes into expressions. Attributes with empty values are
		/// ignored, and an unknown name throws a ScriptException, so a misspelled parameter fails
		/// when the script is parsed.
		/// </summary>
		public CallKeyword(ElementNode node) {
			Buffered = false;
			Node = node;
			keywordName = CallKeywordInfo.r(node);
			Priority = Node.A;
			handlerScope = Node.jps.a;
			scriptSource = Node.jps.K;
			Handlers = new ItemList2();
			MetaExpr = new ValueExpression("_meta", Node);
			AttributeEnumerator attributes = node.jpm.j();
			while (attributes.nwb()) {
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				if (!ResourceHelper.IsNullOrEmpty(value)) {
					// Checked first, so any normalized name starting with "op", such as "op" or
					// "operation", selects the operation before any other rule is tried.
					if (ResourceHelper.ToNormalizedName(name).StartsWith("op")) {
						OperationExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "in") || StringHelper.i(name, "input")) {
						InputExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "out") || StringHelper.i(name, "output")) {
						OutExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "meta")) {
						MetaExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "return") || StringHelper.i(name, "diff")) {
						this.ReturnExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "format")) {
						FormatExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "cache") || StringHelper.i(name, "save")) {
						// The value has to parse as a plain item name; FeedName takes feedKey.r,
						// which SaveResults and the cache key use later.
						ColumnKey feedKey = ResourceHelper.GetItemName(value);
						if (feedKey == null || feedKey.T || feedKey.jlk) {
							throw new ScriptException(GetName(), "Invalid attribute name in feed parameter of " + GetName() + " Name used :" + FeedName, Node);
						}
						FeedName = feedKey.r;
					} else if (StringHelper.i(name, "page")) {
						this.PageAttr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "ignoreprefix")) {
						ignorePrefix = value;
					} else if (StringHelper.i(name, "user")) {
						UserExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "authtoken")) {
						AuthTokenExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "httpMethod")) {
						HttpMethodExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "password")) {
						PasswordExpr = new ValueExpression(value, Node);
					} else if (name.StartsWith("sep")) {
						separatorExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "http_headers")) {
						HttpHeadersExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "authtype")) {
						AuthType = new ValueExpression(value, Node);
						// A literal value is checked here when AuthType.t() is false; Initialize
						// checks the evaluated value again on every run.
						if (!AuthType.t() && !StringHelper.i(value, "basic") && !StringHelper.i(value, "digest")) {
							throw new ScriptException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
						}
					} else if (StringHelper.i(name, "pagesize")) {
						PageSizeExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "item")) {
						// Sets InputExpr and OutExpr to the same expression, so one item is read
						// as input and also receives the output.
						if (InputExpr != null || OutExpr != null) {
							throw new ScriptException(GetName(), "Either parameters in & out or parameter item can be specified, not both.", Node);
						}
						InputExpr = new ValueExpression(value, Node);
						OutExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "proxyHost")) {
						proxyHostExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "proxyPort")) {
						proxyPortExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "proxyuser")) {
						proxyUserExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "proxyPassword")) {
						proxyPasswordExpr = new ValueExpression(value, Node);
					} else if (StringHelper.i(name, "proxyAuthType")) {
						proxyAuthTypeExpr = new ValueExpression(value, Node);
						if (!proxyAuthTypeExpr.t() && !StringHelper.i(value, "basic") && !StringHelper.i(value, "digest")) {
							throw new ScriptException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
						}
					} else if (StringHelper.i(name, "proxySSLType")) {
						proxySslTypeExpr = new ValueExpression(value, Node);
						// The normalized value is compared by prefix, so "automatic" and "auto"
						// are both accepted.
						value = ResourceHelper.ToNormalizedName(value);
						if (!proxySslTypeExpr.t() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel")) {
							throw new ScriptException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Node);
						}
					} else if (StringHelper.i(name, "sslEnabledProtocols")) {
						sslProtocolsExpr = new ValueExpression(value, Node);
					} else {
						throw new ScriptException(GetName(), "Unknown keyword parameter " + name + ".", Node);
					}
				}
			}
			// Operation is still null at this point in the constructor, so in effect the op
			// attribute is required.
			if (Operation == null && OperationExpr == null) {
				throw new ScriptException(GetName(), "The parameter op must be specified.", Node);
			}
			if (HttpMethodExpr != null && InputExpr == null) {
				throw new ScriptException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", Node);
			}
			// User, password and auth type go together: giving any one of them requires all three.
			if (UserExpr != null || PasswordExpr != null || AuthType != null) {
				if (UserExpr == null || PasswordExpr == null || AuthType == null) {
					throw new ScriptException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", Node);
				}
			}
			if (proxyUserExpr != null || proxyPasswordExpr != null || proxyAuthTypeExpr != null) {
				if (proxyUserExpr == null || proxyPasswordExpr == null || proxyAuthTypeExpr == null) {
					throw new ScriptException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", Node);
				}
			}
		}

		/// <summary>
		/// Copies the current item into Cache when a feed name is set or paging is on without
		/// Passthrough. It does nothing once CacheWritten is true. Cache is created by Initialize
		/// under the same condition, so it is non-null here.
		/// </summary>
		protected internal void SaveFeed(ExecutionContext2 context) {
			if (FeedName != null || Paged && !Passthrough) {
				if (!CacheWritten) {
					// Only the first save puts the context.Z() copy at index 0, so the item copies
					// always start at index 1.
					if (Cache.D() == 0) {
						Item metaCopy = new Item(GetName() + " saved feed - meta");
						metaCopy.MergeFrom(context.Z(), false);
						Cache.g(0, metaCopy);
					}
					try {
						Item feedCopy = new Item(GetName() + " saved_feed");
						feedCopy.MergeFrom(context.cd(), false);
						// A failure while copying or adding is swallowed, which drops only this
						// one item from the cache.
						Cache.Add(feedCopy);
					} catch (Exception) {
					}
				}
			}
		}

		public void SetMaterialize(bool value) {
			materialize = value;
		}

		/// <summary>
		/// Writes the formatter's FeedStart text before the operation runs. The "operation"
		/// attribute is set on context.Z() only for that call and is cleared in the finally block,
		/// even when the write fails.
		/// </summary>
		protected internal void WriteFormatted(ExecutionContext2 context) {
			if (Formatter != null && Writer != null) {
				Item current = context.Z();
				current.AssignAttribute("operation", AttributeBag.TryGetValue("_op", true));
				try {
					string output = Formatter.FeedStart(new ItemWrapper(context.Z()), null);
					if (!ResourceHelper.IsNullOrEmpty(output)) {
						Writer.nyO(StreamFactory.q(output));
					}
				} catch (IOException ex) {
					// IOException from the stream is wrapped so that callers deal only with
					// MIRORELException.
					throw new MIRORELException(GetName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ErrorCodeException.MessageOf(ex));
				} finally {
					current.AssignAttributeValues("operation", null);
				}
			}
		}

		/// <summary>
		/// Writes the formatter's FeedEnd text. RunOperation calls this in a finally block, so the
		/// closing text is written even when the operation failed.
		/// </summary>
		protected internal void FlushFormatter() {
			if (Formatter != null && Writer != null) {
				try {
					string output = Formatter.FeedEnd();
					if (!ResourceHelper.IsNullOrEmpty(output)) {
						Writer.nyO(StreamFactory.q(output));
					}
				} catch (IOException) {
					throw new MIRORELException(GetName(), "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>
		/// The priority push and the push of this keyword are paired with context.W in the finally
		/// block. An MIRORELException is reported to the context before it is rethrown.
		/// </summary>
		public void Run(ExecutionContext2 context) {
			context.Ev(Priority);
			context.Y((KeywordBase)this);
			try {
				RunOperation(this, context);
			} catch (MIRORELException ex) {
				context.c((KeywordBase)this, ex);
				throw;
			} finally {
				context.W(this);
			}
		}

		/// <summary>
		/// Sequence for one run: Initialize, the feed start, then either ExpandReturn when a return
		/// attribute exists or the operation itself. After that come the feed end, the last or else
		/// section, saving results, and finally cleanup of everything Initialize pushed or bound.
		/// </summary>
		public static void RunOperation(CallKeyword keyword, ExecutionContext2 context) {
			// Once an error is left unhandled this becomes true, and the last/else sections and
			// SaveResults are skipped.
			bool failed = false;
			try {
				keyword.Initialize(context);
				keyword.WriteFormatted(context);
				try {
					if (keyword.ReturnExpr != null) {
						keyword.ExpandReturn(context);
					} else {
						if (keyword.Paged) {
							keyword.Prepare(context);
						}
						if (!keyword.Passthrough) {
							// With Passthrough set the operation is not called at all, although
							// Initialize and the formatter calls still run.
							keyword.Operation.Gd(context, false);
						}
					}
				} catch (BreakException2) {
				} catch (MIRORELException ex) {
					// One-element array used as an out parameter: if a catch section itself
					// throws, that exception is rethrown instead of the original.
					MIRORELException[] raised = new MIRORELException[1];
					failed = !keyword.HandleError(ex, context, raised);
					if (failed) {
						if (raised[0] == null) {
							throw;
						}
						throw raised[0];
					}
				} catch (Exception ex) {
					// Builds the message text, for example _op "getUser" gives "Operation getUser
					// failed with the error: …", and a missing _op gives "Operation failed with
					// the error: …".
					string opTitle = keyword.AttributeBag.TryGetValue("_op", true);
					if (opTitle == null) {
						opTitle = "";
					} else {
						opTitle += " ";
					}
					throw new ScriptException(keyword.GetName(), "Operation " + opTitle + "failed with the error: " + ErrorCodeException.MessageOf(ex), keyword.Node);
				} finally {
					keyword.FlushFormatter();
					try {
						if (!failed) {
							// Buffered is read again after RunFinish. In effect the last section
							// runs when at least one item reached Process, and the else section
							// runs when none did.
							if (keyword.Buffered) {
								keyword.RunFinish(context);
							}
							if (!keyword.Buffered) {
								keyword.RunDefault(context);
							}
						}
					} catch (MIRORELException handlerError) {
						MIRORELException[] raised = new MIRORELException[1];
						failed = !keyword.HandleError(handlerError, context, raised);
						if (failed) {
							if (raised[0] == null) {
								throw;
							}
							throw raised[0];
						}
					} finally {
						if (!failed) {
							// Results are saved only on success, and under the same condition that
							// made Initialize create Cache, except that Passthrough prevents
							// saving for paging alone.
							if (keyword.FeedName != null || keyword.Paged && !keyword.Passthrough) {
								keyword.SaveResults(context);
							}
						}
						// Stores CacheKey under the cache attribute and marks the cache as
						// written, so that Process on Target now goes to ProcessItem instead of
						// SaveFeed. Paging still applies to that call.
						if (keyword.CacheParam != null) {
							keyword.AttributeBag.SetAttribute(keyword.CacheParam, keyword.CacheKey);
							keyword.CacheWritten = true;
							keyword.Process(context, keyword.Target);
						}
					}
				}
			} finally {
				// Undoes the context pushes from Initialize. Each step runs only if its flag shows
				// the push happened.
				if (keyword.RequiresClose) {
					context.cc();
				}
				if (keyword.RequiresCommit) {
					context.cn();
				}
				if (keyword.RequiresEnd) {
					context.cE();
				}
				// Removes the temporary _out and _meta bindings created through context.Ef.
				if (keyword.OutputName != null) {
					context.V().Remove(keyword.OutputName);
				}
				if (keyword.MetaOutputName != null) {
					context.V().Remove(keyword.MetaOutputName);
				}
				if (keyword.RequiresRelease) {
					context.cT();
				}
				context.jrm.G = keyword.savedUser;
				if (keyword.callOptions.n != null) {
					context.c(keyword.callOptions);
				}
				// After cleanup the output and meta items are bound under the evaluated out and
				// meta names again, replacing Target and MetaItem, which Initialize bound to those
				// names for the duration of the run.
				if (keyword.OutExpr != null && keyword.OutputItem != null) {
					string outName = ResourceHelper.NormalizeItemName(keyword.OutExpr.B(context));
					context.V().t(outName, keyword.OutputItem);
				}
				if (keyword.MetaExpr != null && keyword.MetaOutput != null) {
					string metaName = ResourceHelper.NormalizeItemName(keyword.MetaExpr.B(context));
					context.V().t(metaName, keyword.MetaOutput);
				}
			}
		}

		/// <summary>
		/// A set hook delegate replaces the handler completely; the same rule applies to RunFinish,
		/// RunDefault and RunChildren.
		/// </summary>
		protected internal void RunStart(ExecutionContext2 context) {
			if (firstHook != null) {
				firstHook.Invoke(context);
				return;
			}
			if (this.FirstHandler != null) {
				this.FirstHandler.Execute(context);
			}
		}

		protected internal void RunFinish(ExecutionContext2 context) {
			if (lastHook != null) {
				lastHook.Invoke(context);
				return;
			}
			if (LastHandler != null) {
				LastHandler.nyp(context);
			}
		}

		protected internal void RunDefault(ExecutionContext2 context) {
			if (elseHook != null) {
				elseHook.Invoke(context);
				return;
			}
			if (this.ElseHandler != null) {
				this.ElseHandler.nyp(context);
			}
		}

		/// <summary>
		/// Runs the keyword of each child element in order and skips children without one. With
		/// materialize set it then passes context.cd() to context.EM.
		/// </summary>
		protected internal void RunChildren(ExecutionContext2 context) {
			if (childrenHook != null) {
				childrenHook.Invoke(context);
				return;
			}
			if (Node != null) {
				ItemList2 children = Node.E();
				for (int i = 0; i < children.D(); i++) {
					KeywordBase child = (KeywordBase)((ElementNode)children.q(i)).Q;
					if (child != null) {
						child.nyp(context);
					}
				}
			}
			if (materialize) {
				context.EM(context.cd());
			}
		}

		/// <summary>
		/// Paging example: with PageNumber 2 and PageLength 10, only items with Counter 11 to 20 go
		/// on. Counter is increased before the null check, so null items also use up a page slot.
		/// </summary>
		public void Process(ExecutionContext2 context, Item item) {
			Counter++;
			Buffered = true;
			if (Paged) {
				if (Counter <= (PageNumber - 1) * PageLength || Counter > PageNumber * PageLength) {
					return;
				}
			}
			if (item == null) {
				return;
			}
			if (CacheParam != null && !CacheWritten) {
				SaveFeed(context);
				return;
			}
			ProcessItem(context, item);
		}

		/// <summary>
		/// Processes one item: the first section once, then the children, the formatter output and
		/// the cache copy. context.cn and context.cE in the finally block pair with context.ET and
		/// context.ES at the start, the same pairing Initialize and RunOperation use.
		/// </summary>
		protected internal void ProcessItem(ExecutionContext2 context, Item item) {
			if (FeatureFlags.r(10)) {
				AttributeBag.SetAttribute("_index", Counter.ToString());
			}
			try {
				context.ET(item);
				context.ES(item);
				if (!Started) {
					RunStart(context);
				}
				Started = true;
				RunChildren(context);
				if (Formatter != null && Writer != null) {
					this.WriteItem(item);
				}
				SaveFeed(context);
			} catch (BreakException) {
			} catch (MIRORELException ex) {
				MIRORELException[] raised = new MIRORELException[1];
				if (!HandleError(ex, context, raised)) {
					if (raised[0] == null) {
						throw;
					}
					throw raised[0];
				}
			} finally {
				try {
					if (FinallyScript != null) {
						FinallyScript.Execute(context);
					}
				} finally {
					// The item's attributes are cleared after processing when context.jrm is null,
					// when its m flag is false, or when feature flag 40 is on.
					if (context.jrm == null || !context.jrm.m || FeatureFlags.r(40)) {
						item.RemoveAttributes("*");
					}
					context.cn();
					context.cE();
				}
			}
		}

		/// <summary>
		/// Passes the result of Item.CloneItem to the formatter instead of the item itself. An
		/// IOException is wrapped like the feed start errors.
		/// </summary>
		protected internal void WriteItem(Item item) {
			if (Formatter != null && Writer != null) {
				try {
					string output = Formatter.FormatItem(new ItemWrapper(Item.CloneItem(item, false)));
					if (!ResourceHelper.IsNullOrEmpty(output)) {
						Writer.nyO(StreamFactory.q(output));
					}
				} catch (IOException ex) {
					throw new MIRORELException(GetName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ErrorCodeException.MessageOf(ex));
				}
			}
		}

		/// <summary>
		/// Returns true when the error was handled. A set errorHook decides alone, and an exception
		/// it throws goes into raised[0] with a result of false. Otherwise catch sections run in
		/// the order they were declared, each receiving the error, until the first one whose
		/// IsCaught is true; an exception thrown by a catch section is also stored in raised[0].
		/// </summary>
		private bool HandleError(MIRORELException error, ExecutionContext2 context, MIRORELException[] raised) {
			bool caught;
			if (errorHook != null) {
				try {
					return errorHook.Invoke(error, context);
				} catch (MIRORELException ex) {
					raised[0] = ex;
				}
				return false;
			} else {
				caught = false;
				try {
					for (int i = 0; i < Handlers.D(); i++) {
						CatchNode handler = (CatchNode)Handlers.i(i);
						handler.SetPendingException(error);
						handler.Execute(context);
						if (caught = handler.IsCaught()) {
							break;
						}
					}
				} catch (MIRORELException ex) {
					raised[0] = ex;
					return false;
				}
				return caught;
			}
		}

		/// <summary>
		/// Resets the state of each run, because the same keyword object runs again on each
		/// execution. It then evaluates every expression, fills callOptions, and binds the output,
		/// meta and input items, marking each context push with a Requires flag.
		/// </summary>
		protected internal void Initialize(ExecutionContext2 context) {
			Started = false;
			Buffered = false;
			Counter = 0;
			RequiresEnd = false;
			RequiresCommit = false;
			RequiresRelease = false;
			RequiresClose = false;
			string operation = OperationExpr.B(context);
			try {
				AttributeBag.AssignAttribute("_op", operation);
				// A failure to resolve the operation is rethrown as a ScriptException that
				// includes the operation name.
				Operation = ResourceHelper.ResolveRequestHandler(context, handlerScope, operation);
			} catch (MIRORELException ex) {
				throw new ScriptException(GetName(), "Unable to load the operation " + operation + "." + ex.GetMessage(), Node);
			}
			if (CacheParam != null && FeedName == null) {
				FeedName = "feed";
			}
			callOptions.n = OperationExpr.B(context);
			savedUser = context.jrm.G;
			if (UserExpr != null) {
				callOptions.g = UserExpr.B(context);
			}
			if (PasswordExpr != null) {
				callOptions.S = PasswordExpr.B(context);
			}
			if (AuthTokenExpr != null) {
				callOptions.M = AuthTokenExpr.B(context);
				// The auth token also replaces context.jrm.G for the run; savedUser lets the final
				// cleanup restore it.
				context.jrm.G = callOptions.M;
			}
			if (HttpMethodExpr != null) {
				callOptions.jlx = HttpMethodExpr.B(context);
			}
			if (AuthType != null) {
				string authType = AuthType.B(context);
				if (StringHelper.i(authType, "basic")) {
					callOptions.O = 0;
				} else if (StringHelper.i(authType, "digest")) {
					callOptions.O = 1;
				} else {
					throw new ScriptException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
				}
			}
			if (HttpHeadersExpr != null) {
				callOptions.d = HttpHeadersExpr.B(context);
			}
			if (proxyHostExpr != null) {
				callOptions.T = proxyHostExpr.B(context);
			}
			if (proxyPortExpr != null) {
				callOptions.G = ResourceHelper.ParseIntSafe(proxyPortExpr.B(context));
			}
			if (proxyUserExpr != null) {
				callOptions.c = proxyUserExpr.B(context);
			}
			if (proxyPasswordExpr != null) {
				callOptions.P = proxyPasswordExpr.B(context);
			}
			if (proxyAuthTypeExpr != null) {
				string proxyAuthType = proxyAuthTypeExpr.B(context);
				if (StringHelper.i(proxyAuthType, "basic")) {
					callOptions.h = 0;
				} else if (StringHelper.i(proxyAuthType, "digest")) {
					callOptions.h = 1;
				} else {
					throw new ScriptException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Node);
				}
			}
			if (proxySslTypeExpr != null) {
				string proxyType = ResourceHelper.ToNormalizedName(proxySslTypeExpr.B(context));
				if (proxyType.StartsWith("auto")) {
					callOptions.l = 0;
				} else if (proxyType.StartsWith("always")) {
					callOptions.l = 1;
				} else if (proxyType.StartsWith("never")) {
					callOptions.l = 2;
				} else if (proxyType.StartsWith("tunnel")) {
					callOptions.l = 3;
				} else {
					throw new ScriptException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Node);
				}
			}
			// The SSL protocols default to context.jrm.c, and an sslEnabledProtocols attribute
			// overrides that.
			if (context.jrm != null) {
				callOptions.p = context.jrm.c;
			}
			if (sslProtocolsExpr != null) {
				callOptions.p = ResourceHelper.ParseSslProtocols(sslProtocolsExpr.B(context));
			}
			context.E(callOptions);
			// Paging examples: page "3" alone gives PageNumber 3 and PageLength 10. Page "3" with
			// pagesize "25" gives length 25. Pagesize "5" alone gives page 1 and length 5.
			// Pagesize "0" falls back to 10. A page value that is not an integer and has no
			// pagesize leaves paging off.
			if (this.PageAttr != null) {
				string page = this.PageAttr.B(context);
				if (ResourceHelper.IsInteger(page)) {
					PageNumber = ResourceHelper.ParseIntSafe(page);
					if (PageNumber > 0) {
						PageLength = 10;
						if (PageSizeExpr != null) {
							int pageSize = ResourceHelper.ParseIntSafe(PageSizeExpr.B(context));
							if (pageSize > 0) {
								PageLength = pageSize;
							}
						}
					}
					Paged = true;
				}
			}
			if (PageSizeExpr != null) {
				string page = this.PageAttr != null ? this.PageAttr.B(context) : "1";
				if (ResourceHelper.IsInteger(page)) {
					PageNumber = ResourceHelper.ParseIntSafe(page);
				} else {
					PageNumber = 1;
				}
				int pageSize = ResourceHelper.ParseIntSafe(PageSizeExpr.B(context));
				if (pageSize > 0) {
					PageLength = pageSize;
				} else {
					PageLength = 10;
				}
				Paged = true;
			}
			if (FormatExpr != null) {
				Formatter = context.i(FormatExpr.B(context));
			}
			// RequiresClose is set right after context.En, so the cleanup calls context.cc only
			// once this push has happened.
			context.En(this);
			RequiresClose = true;
			Writer = context.Y();
			OutputName = context.Ef(OutName);
			Target = context.x(OutputName);
			// The comma-separated ignore prefixes become the values of Target, but only when at
			// least one entry results.
			if (this.ignorePrefix != null) {
				ItemList2 prefixes = ResourceHelper.SplitList(this.ignorePrefix, ",");
				if (prefixes.D() > 0) {
					Target.SetValues(prefixes);
				}
			}
			// Clearing the parents first keeps Target from keeping parents left over from an
			// earlier run before AttributeBag is attached.
			Target.ClearParents();
			Target.AddParent(AttributeBag);
			MetaOutputName = context.Ef(MetaName);
			MetaItem = context.x(MetaOutputName);
			// Copies all attributes of each listed input item into InputReference. The list is
			// walked from last to first, so when several inputs share an attribute name, the first
			// listed item is written last.
			if (InputExpr != null) {
				ItemList2 inputNames = ResourceHelper.SplitList(InputExpr.B(context), null);
				InputReference = new Item(GetName() + " input_reference");
				for (int i = inputNames.D() - 1; i >= 0; i--) {
					Item source = context.ER((string)inputNames.i(i));
					if (source == null) {
						// A missing input item stops the run; the message shows the whole
						// evaluated in expression, not just the missing name.
						throw new ScriptException(GetName(), "Item " + InputExpr.B(context) + " used as an input item does not exist.", Node);
					}
					ItemList2 attributeNames = source.FindAttributes("*", true);
					for (int j = 0; j < attributeNames.D(); j++) {
						string attributeName = (string)attributeNames.i(j);
						ItemList2 values = source.FindValues(attributeName, true);
						InputReference.AssignAttributeValues(attributeName, values);
					}
				}
			}
			// OutputItem becomes a parent of Target, and during the run the out name points to
			// Target; the final cleanup binds the name back to OutputItem.
			if (OutExpr != null) {
				string outName = ResourceHelper.NormalizeItemName(OutExpr.B(context));
				OutputItem = context.x(outName);
				Target.AddParent(OutputItem);
				context.V().t(outName, Target);
			}
			if (MetaExpr != null) {
				string metaName = ResourceHelper.NormalizeItemName(MetaExpr.B(context));
				MetaOutput = context.x(metaName);
				MetaItem.AddParent(MetaOutput);
				context.V().t(metaName, MetaItem);
			}
			// Cache key example: FeedName "feed", operation "users" and query "a=1" give
			// "feed/users?a=1". An operation "users?x=2" gives "feed/users?x=2&a=1". With paging
			// alone, the null FeedName joins as empty text, giving "/users". The result is
			// Base64-encoded after the memory cache prefix.
			if (FeedName != null || Paged) {
				Cache = new ItemList2();
				CacheKey = FeedName + "/" + OperationExpr.B(context);
				string query = ResourceHelper.BuildQueryString(context.x());
				if (!query.Equals("")) {
					int index = CacheKey.IndexOf('?');
					CacheKey = CacheKey + (index == -1 ? "?" : "&") + query;
				}
				CacheKey = "rsbcache://local/mem/" + ResourceHelper.GetBase64Text(CacheKey);
			}
			if (InputReference != null) {
				context.ET(InputReference);
				RequiresCommit = true;
			}
			if (Target != null) {
				context.ES(Target);
				RequiresEnd = true;
			}
			if (MetaItem != null) {
				context.Eu(MetaItem);
				RequiresRelease = true;
			}
			// context.x() is added as the last parent of Target, after AttributeBag and
			// OutputItem.
			Target.AddParent(context.x());
		}

		protected internal void Prepare(ExecutionContext2 context) {
		}

		/// <summary>
		/// Used instead of the operation when a return attribute exists. It reads items through a
		/// FeedDeduplicator built from the script output and the operation name. Items from index 1
		/// onward are merged one by one into Target, passed to context.EG, and cleared. Index 0 is
		/// not passed on.
		/// </summary>
		protected internal void ExpandReturn(ExecutionContext2 context) {
			FeedDeduplicator deduplicator = new FeedDeduplicator(ResourceHelper.GetScriptOutput(scriptSource), OperationExpr.B(context));
			deduplicator.currentMode = FeedDeduplicator.ModeGroup;
			deduplicator.initialMode = FeedDeduplicator.ModeSingle;
			deduplicator.tag = ResourceHelper.ResolveFilePath(context, this.ReturnExpr.B(context));
			deduplicator.useLocalContext = true;
			deduplicator.ProcessEmpty(context);
			for (int i = 1; i < deduplicator.GetItemCount(); i++) {
				Target.MergeFrom(deduplicator.GetItemAt(i), false);
				context.EG(Target);
				Target.RemoveAttributes("*");
			}
		}

		/// <summary>
		/// Catch sections are collected in order, and that order is the order HandleError tries
		/// them. A later else, first or last section replaces an earlier one, a second finally
		/// section throws, and children of other types are not touched here.
		/// </summary>
		public void AddChild(ElementNode child) {
			if (child.Q is CatchNode) {
				Node.j(child);
				Handlers.g(child.Q);
				return;
			}
			if (child.Q is ElseKeyword) {
				Node.j(child);
				this.ElseHandler = (ElseKeyword)child.Q;
				return;
			}
			if (child.Q is FirstElement) {
				Node.j(child);
				this.FirstHandler = (FirstElement)child.Q;
				return;
			}
			if (child.Q is ExecLastKeyword) {
				Node.j(child);
				LastHandler = (ExecLastKeyword)child.Q;
				return;
			}
			if (child.Q is FinallyElement) {
				if (FinallyScript == null) {
					FinallyScript = (FinallyElement)child.Q;
				} else {
					throw new ScriptException(KeywordInfo.W(GetName(), "script"), KeywordInfo.W(GetName(), "finally") + " can not be repeated within a " + KeywordInfo.W(GetName(), "script") + " section.", Node);
				}
				Node.j(child);
			}
		}

		/// <summary>
		/// Records CacheKey in the _feeds item under feedKey.K and stores Cache in context.X under
		/// that key, so the saved feed can be found by its name.
		/// </summary>
		protected internal void SaveResults(ExecutionContext2 context) {
			if (FeedName != null) {
				ColumnKey feedKey = ResourceHelper.GetItemName(FeedName);
				context.x("_feeds").TrySetAttribute(feedKey.K, CacheKey);
				context.X.t(CacheKey, Cache);
			}
		}

		public string GetName() {
			return keywordName;
		}

		/// <summary>
		/// Dispatches on the builder type; any other builder makes ThrowNotSupported report this
		/// keyword's name.
		/// </summary>
		public void Emit(CodeBuilderBase builder) {
			if (builder is DefaultCodeBuilder) {
				this.EmitDefault((DefaultCodeBuilder)builder);
				return;
			}
			if (builder is AspxCodeBuilder) {
				EmitAspx((AspxCodeBuilder)builder);
				return;
			}
			if (builder is JspCodeBuilder) {
				this.EmitJsp((JspCodeBuilder)builder);
				return;
			}
			builder.ThrowNotSupported(GetName());
		}

		/// <summary>
		/// Writes a call to MIRORELCallKeyWord.Exec with a constructor call whose arguments are
		/// every attribute expression in a fixed order. When any section exists it appends a body
		/// with execFirst, execChildren, execLast, execElse and processException, in that order.
		/// </summary>
		private void EmitDefault(DefaultCodeBuilder builder) {
			if (Node != null) {
				builder.WriteSourceComment(Node).WriteIndent();
			}
			builder.Write("MIRORELCallKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELCallKeyWord", new object[] { GetName(), OperationExpr, InputExpr, OutExpr, MetaExpr, this.ReturnExpr, FormatExpr, FeedName, this.PageAttr, this.ignorePrefix, UserExpr, AuthTokenExpr, HttpMethodExpr, PasswordExpr, separatorExpr, HttpHeadersExpr, AuthType, PageSizeExpr, "getWorkingDirectory()", "getFileBeingParsed()", proxyHostExpr, proxyPortExpr, proxyUserExpr, proxyPasswordExpr, proxyAuthTypeExpr, proxySslTypeExpr, materialize, sslProtocolsExpr });
			ItemList2 children = Node.E();
			if (this.FirstHandler != null || children.D() > 0 || LastHandler != null || this.ElseHandler != null || Handlers.D() > 0) {
				builder.TruncateOutput(1).Write("/*@*/) {/*@*/").WriteIndent().Indent();
				if (this.FirstHandler != null) {
					builder.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					this.FirstHandler.Write(builder);
					builder.Outdent().Write("}").WriteIndent();
					builder.ReleaseContext();
				} else {
					builder.Write("/*#, null#*/");
				}
				if (children.D() > 0) {
					builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					AttributeEnumerator childEnumerator = children.j();
					while (childEnumerator.nwb()) {
						KeywordBase child = (KeywordBase)((ElementNode)childEnumerator.nwm()).Q;
						if (child != null) {
							child.nyI(builder);
						}
					}
					builder.Outdent().Write("}").WriteIndent();
					builder.ReleaseContext();
				} else {
					builder.Write("/*#, null#*/");
				}
				if (LastHandler != null) {
					builder.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					LastHandler.nyI(builder);
					builder.Outdent().Write("}").WriteIndent();
					builder.ReleaseContext();
				} else {
					builder.Write("/*#, null#*/");
				}
				if (this.ElseHandler != null) {
					builder.Write("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					this.ElseHandler.nyI(builder);
					builder.Outdent().Write("}").WriteIndent();
					builder.ReleaseContext();
				} else {
					builder.Write("/*#, null#*/");
				}
				if (Handlers.D() > 0) {
					// The exr and caughtEx variables and the context declared here are released
					// after the method body so later generated code can reuse those names.
					builder.Write("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + builder.DeclareVariable("exr") + ", MIRORELIntContext ").Write(builder.DeclareContext()).Write(") throws MIRORELException {").WriteIndent().Indent();
					builder.Write("boolean ").Write(builder.DeclareVariable("caughtEx")).Write(" = false").EndStatement();
					// The catch sections are generated between the OFFICE365 marker lines written
					// around them.
					builder.Write("/*##if !OFFICE365#*/").WriteIndent();
					for (int i = 0; i < Handlers.D(); i++) {
						((CatchNode)Handlers.i(i)).Generate(builder);
					}
					builder.Write("/*##endif#*/").WriteIndent();
					builder.Write("return caughtEx").EndStatement();
					builder.Outdent().Write("}").WriteIndent().WriteIndent();
					builder.ReleaseVariable("caughtEx");
					builder.ReleaseVariable("exr");
					builder.ReleaseContext();
				} else {
					builder.Write("/*#, null#*/");
				}
				builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
			} else {
				builder.TruncateOutput(1).Write("/*#, null, null, null, null, null#*/)");
			}
			builder.Write(", ").Write(builder.CurrentVariable()).Write(")").EndStatement();
		}

		/// <summary>
		/// When OperationExpr.t() is false the operation is written as a quoted literal from
		/// B(null); otherwise its expression text is wrapped in Eval. ToLower applies only to the
		/// separator and the bool text, so a false materialize gives Call("users", false).
		/// </summary>
		private void EmitAspx(AspxCodeBuilder builder) {
			if (!OperationExpr.t()) {
				builder.Write(builder.CurrentVariable()).Write(".Call(\"").Write(OperationExpr.B(null)).Write(("\", " + materialize.ToString()).ToLower()).Write(")").EndStatement();
				return;
			}
			builder.Write(builder.CurrentVariable()).Write(".Call(").Write(builder.CurrentVariable()).Write("Eval(").Write(OperationExpr.ToString()).Write(("), " + materialize.ToString()).ToLower()).Write(")").EndStatement();
		}

		/// <summary>
		/// Same as EmitAspx, but with the lower-case call and eval names.
		/// </summary>
		private void EmitJsp(JspCodeBuilder builder) {
			if (!OperationExpr.t()) {
				builder.Write(builder.CurrentVariable()).Write(".call(\"").Write(OperationExpr.B(null)).Write(("\", " + materialize.ToString()).ToLower()).Write(")").EndStatement();
				return;
			}
			builder.Write(builder.CurrentVariable()).Write(".call(").Write(builder.CurrentVariable()).Write("eval(").Write(OperationExpr.ToString()).Write(("), " + materialize.ToString()).ToLower()).Write(")").EndStatement();
		}

		/// <summary>
		/// Registration info for this keyword; the constructor passes the node to its r method to
		/// get keywordName.
		/// </summary>
		internal static KeywordInfo CallKeywordInfo = new KeywordInfo("call", "mirorel:call", "api:call", "arc:call");
	}
}
