namespace DataAccess
{
	/// <summary>
	/// The call keyword (mirorel:call; FirstElement, LastNode, ElseNode and FinallyElement take it as a parent, the keyword
	/// factory ScriptExecutor makes it): runs a named operation with its in, out and meta items and, for each item the
	/// operation gives out, runs its children between its first and last sections, else its else section when none came;
	/// it can page the items, save them as a feed and write them through a feed formatter. It follows 087's CallKeyword
	/// (087_SqlFunctions/src/SqlFunctions/CallKeyword.cs; 090's CallKeyword the same steps) under 088's names, as 088's
	/// enum keyword (EnumerateNode, 087's EnumerateKeyword) maps them: the operation is an IFeedSource that AttributeKeys.i
	/// resolves (as RssFeedProcessor, 087's FeedCollector, resolves its own) and that gives its items to this keyword
	/// through the context (xy/xF, 087's PushCallback/InvokeCallback), an IResultApplier. 088 holds no catch keyword
	/// (087's ExceptionHandler) and no push keyword, so an error goes on up and the call sends no output; the request
	/// options (087's FeedOptions: user, password, auth token, HTTP method, headers, proxy, SSL protocols) have no holder
	/// in 088's context and go only into the generated code.
	/// </summary>
	internal sealed class ForNode : IQueryHandler, IVisitor, IResultApplier
	{
		internal static ElementDefinition jrj = new ElementDefinition("call", "mirorel:call", "api:call", "arc:call", System.Array.Empty<string>());

		private string name;
		private string metaItemName;
		private string outputItemName;
		private FormatString authType;
		private FinallyElement finallySection;
		private FormatString diffExpression;
		private ElseNode elseSection;
		private FormatString pageExpression;
		private FormatString pageSizeExpression;
		private bool executed;
		private bool firstRun;
		private string feedName;
		private FirstElement firstSection;
		private IFeedFormatter formatter;
		private FormatString formatExpression;
		private DataItem inputReference;
		private FormatString inputExpression;
		private int callCount;
		private LastNode lastSection;
		private DataItem metaCall;
		private FormatString metaExpression;
		private FormatString httpMethodExpression;
		private ParseNode node;
		private DataItem metaItem;
		private DataItem outItem;
		private DataItem resultItem;
		private FormatString outputExpression;
		private IFeedSource operation;
		private FormatString operationExpression;
		private FormatString httpHeaders;
		private bool isPaged;
		private FormatString passwordExpression;
		private bool isLoaded;
		private bool hasInputReference;
		private bool hasOutputItem;
		private bool hasResultItem;
		private StreamWrapper responseWriter;
		private ObjectList savedFeed;
		private string cacheUri;
		private FormatString userExpression;
		private FormatString authTokenExpression;
		private string ignorePrefix;
		private FormatString separatorExpression;
		private string scriptDirectory;
		private string scriptPath;
		private FormatString proxyHost;
		private FormatString proxyPort;
		private FormatString proxyUser;
		private FormatString proxyPassword;
		private FormatString proxyAuthType;
		private FormatString proxySSLType;
		private FormatString sslEnabledProtocols;
		private DataItem callAttributes = new DataItem("mirorel:call magicattrs", new MirorelItem());
		private string metaItemBase = "_meta";
		private string outputItemBase = "_out";
		private int currentPage = 1;
		private int pageLength = -1;

		/// <summary>087's CallKeyword(ElementNode): the attributes read once, an unknown one refused, op required.</summary>
		public ForNode(ParseNode node)
		{
			this.executed = false;
			this.node = node;
			this.name = jrj.Y(node);
			this.scriptDirectory = node.jvf != null ? node.jvf.juw : null;
			this.scriptPath = node.jvf != null ? node.jvf.juv : null;
			this.metaExpression = new FormatString("_meta", node);
			DictionaryEnumerator attributes = node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attName = attribute.Y();
				string attValue = attribute.q();
				if (!AttributeKeys.o(attValue))
				{
					// Any attribute whose name starts with "op" names the operation, so this test runs before the exact names.
					if (AttributeKeys.b(attName).StartsWith("op"))
					{
						this.operationExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "in") || StringSlicer.o(attName, "input"))
					{
						this.inputExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "out") || StringSlicer.o(attName, "output"))
					{
						this.outputExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "meta"))
					{
						this.metaExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "return") || StringSlicer.o(attName, "diff"))
					{
						this.diffExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "format"))
					{
						this.formatExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "cache") || StringSlicer.o(attName, "save"))
					{
						// The feed name must be a plain item name: no index, no wildcard.
						AttributeFilter feed = AttributeKeys.oY(attValue);
						if (feed == null || feed.X || feed.H)
						{
							throw new FormatterError(this.GetHandlerName(), "Invalid attribute name in feed parameter of " + this.GetHandlerName() + " Name used :" + attValue, node);
						}
						this.feedName = feed.D;
					}
					else if (StringSlicer.o(attName, "page"))
					{
						this.pageExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "ignoreprefix"))
					{
						this.ignorePrefix = attValue;
					}
					else if (StringSlicer.o(attName, "user"))
					{
						this.userExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "authtoken"))
					{
						this.authTokenExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "httpMethod"))
					{
						this.httpMethodExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "password"))
					{
						this.passwordExpression = new FormatString(attValue, node);
					}
					else if (attName.StartsWith("sep"))
					{
						this.separatorExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "http_headers"))
					{
						this.httpHeaders = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "authtype"))
					{
						this.authType = new FormatString(attValue, node);
						if (!this.authType.HasFormatters() && !StringSlicer.o(attValue, "basic") && !StringSlicer.o(attValue, "digest"))
						{
							throw new FormatterError("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", node);
						}
					}
					else if (StringSlicer.o(attName, "pagesize"))
					{
						this.pageSizeExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "item"))
					{
						// item sets in and out to the same item, so it can not follow in or out.
						if (this.inputExpression != null || this.outputExpression != null)
						{
							throw new FormatterError(this.GetHandlerName(), "Either parameters in & out or parameter item can be specified, not both.", node);
						}
						this.inputExpression = new FormatString(attValue, node);
						this.outputExpression = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "proxyHost"))
					{
						this.proxyHost = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "proxyPort"))
					{
						this.proxyPort = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "proxyuser"))
					{
						this.proxyUser = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "proxyPassword"))
					{
						this.proxyPassword = new FormatString(attValue, node);
					}
					else if (StringSlicer.o(attName, "proxyAuthType"))
					{
						this.proxyAuthType = new FormatString(attValue, node);
						if (!this.proxyAuthType.HasFormatters() && !StringSlicer.o(attValue, "basic") && !StringSlicer.o(attValue, "digest"))
						{
							throw new FormatterError("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", node);
						}
					}
					else if (StringSlicer.o(attName, "proxySSLType"))
					{
						this.proxySSLType = new FormatString(attValue, node);
						attValue = AttributeKeys.b(attValue);
						if (!this.proxySSLType.HasFormatters() && !attValue.StartsWith("auto") && !attValue.StartsWith("always") && !attValue.StartsWith("never") && !attValue.StartsWith("tunnel"))
						{
							throw new FormatterError("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", node);
						}
					}
					else if (StringSlicer.o(attName, "sslEnabledProtocols"))
					{
						this.sslEnabledProtocols = new FormatString(attValue, node);
					}
					else
					{
						throw new FormatterError(this.GetHandlerName(), "Unknown keyword parameter " + attName + ".", node);
					}
				}
			}
			if (this.operationExpression == null)
			{
				throw new FormatterError(this.GetHandlerName(), "The parameter op must be specified.", node);
			}
			if (this.httpMethodExpression != null && this.inputExpression == null)
			{
				throw new FormatterError("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", node);
			}
			// User, password and auth type come together or not at all; so do the proxy's.
			if (this.userExpression != null || this.passwordExpression != null || this.authType != null)
			{
				if (this.userExpression == null || this.passwordExpression == null || this.authType == null)
				{
					throw new FormatterError("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", node);
				}
			}
			if (this.proxyUser != null || this.proxyPassword != null || this.proxyAuthType != null)
			{
				if (this.proxyUser == null || this.proxyPassword == null || this.proxyAuthType == null)
				{
					throw new FormatterError("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", node);
				}
			}
		}

		/// <summary>087's Run: the line noted, the keyword entered and left, a provider error told to the context.</summary>
		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			try
			{
				Execute(this, context);
			}
			catch (ProviderException ex)
			{
				context.D(this, ex);
				throw;
			}
			finally
			{
				context.C(this);
			}
		}

		/// <summary>
		/// 087's ExecuteCore: prepare, the formatter's header, the operation, the footer, then last (items came) or else
		/// (none came), then the saved feed; what Prepare pushed is popped and the out and meta names bound back.
		/// </summary>
		private static void Execute(ForNode keyword, ExecutionContext context)
		{
			bool rethrown = false;
			try
			{
				keyword.Prepare(context);
				keyword.WriteFormatterHeader(context);
				try
				{
					// With return/diff the items are read from the script's saved feed instead of the operation.
					if (keyword.diffExpression != null)
					{
						keyword.ExecuteOperation(context);
					}
					else
					{
						keyword.operation.Load(context, false);
					}
				}
				catch (BreakException)
				{
				}
				catch (ProviderException)
				{
					rethrown = true;
					throw;
				}
				catch (System.Exception error)
				{
					string operationName = keyword.callAttributes.GetValue("_op", true);
					operationName = operationName == null ? "" : operationName + " ";
					throw new FormatterError(keyword.GetHandlerName(), "Operation " + operationName + "failed with the error: " + ErrorFormatter.a(error), keyword.node);
				}
				finally
				{
					keyword.WriteFeedFooter();
					try
					{
						if (!rethrown)
						{
							if (keyword.executed)
							{
								keyword.ExecuteLast(context);
							}
							if (!keyword.executed)
							{
								keyword.ExecuteElse(context);
							}
						}
					}
					catch (ProviderException)
					{
						rethrown = true;
						throw;
					}
					finally
					{
						if (!rethrown && (keyword.feedName != null || keyword.isPaged))
						{
							keyword.SaveCache(context);
						}
					}
				}
			}
			finally
			{
				if (keyword.isLoaded)
				{
					context.h();
				}
				if (keyword.hasInputReference)
				{
					context.o();
				}
				if (keyword.hasResultItem)
				{
					context.a();
				}
				if (keyword.outputItemName != null)
				{
					context.l(keyword.outputItemName);
				}
				if (keyword.metaItemName != null)
				{
					context.l(keyword.metaItemName);
				}
				if (keyword.hasOutputItem)
				{
					context.f();
				}
				if (keyword.outputExpression != null && keyword.outItem != null)
				{
					context.SetItem(NormalizeItemName(keyword.outputExpression.Render(context)), keyword.outItem);
				}
				if (keyword.metaExpression != null && keyword.metaItem != null)
				{
					context.SetItem(NormalizeItemName(keyword.metaExpression.Render(context)), keyword.metaItem);
				}
			}
		}

		/// <summary>
		/// 087's Prepare: the per-call state reset, the operation resolved, paging set up, the formatter and the output
		/// stream taken, the result and meta items made under free names and bound to the out and meta names, the input
		/// items merged (the first listed wins), the feed's cache key made, and the call, input, output and meta pushed.
		/// </summary>
		private void Prepare(ExecutionContext context)
		{
			this.firstRun = false;
			this.executed = false;
			this.callCount = 0;
			this.hasResultItem = false;
			this.hasInputReference = false;
			this.hasOutputItem = false;
			this.isLoaded = false;
			string operationName = this.operationExpression.Render(context);
			try
			{
				this.callAttributes.SetValue("_op", operationName);
				this.operation = AttributeKeys.i(context, this.scriptDirectory, operationName);
			}
			catch (ProviderException ex)
			{
				throw new FormatterError(this.GetHandlerName(), "Unable to load the operation " + operationName + "." + ex.GetMessageText(), this.node);
			}
			if (this.authType != null)
			{
				// A templated scheme is checked once evaluated.
				string rawAuth = this.authType.Render(context);
				if (!StringSlicer.o(rawAuth, "basic") && !StringSlicer.o(rawAuth, "digest"))
				{
					throw new FormatterError("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.node);
				}
			}
			if (this.proxyAuthType != null)
			{
				string rawAuth = this.proxyAuthType.Render(context);
				if (!StringSlicer.o(rawAuth, "basic") && !StringSlicer.o(rawAuth, "digest"))
				{
					throw new FormatterError("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.node);
				}
			}
			if (this.proxySSLType != null)
			{
				string sslType = AttributeKeys.b(this.proxySSLType.Render(context));
				if (!sslType.StartsWith("auto") && !sslType.StartsWith("always") && !sslType.StartsWith("never") && !sslType.StartsWith("tunnel"))
				{
					throw new FormatterError("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.node);
				}
			}
			if (this.pageExpression != null)
			{
				string page = this.pageExpression.Render(context);
				if (AttributeKeys.oU(page))
				{
					this.currentPage = ParseIntOrZero(page);
					// A page of 0 or less keeps the page length but still pages.
					if (this.currentPage > 0)
					{
						this.pageLength = 10;
						if (this.pageSizeExpression != null)
						{
							int pageSize = ParseIntOrZero(this.pageSizeExpression.Render(context));
							if (pageSize > 0)
							{
								this.pageLength = pageSize;
							}
						}
					}
					this.isPaged = true;
				}
			}
			// pagesize pages on its own: from page 1 (or the page given), 10 items when the size is not positive.
			if (this.pageSizeExpression != null)
			{
				string page = this.pageExpression != null ? this.pageExpression.Render(context) : "1";
				this.currentPage = AttributeKeys.oU(page) ? ParseIntOrZero(page) : 1;
				int pageSize = ParseIntOrZero(this.pageSizeExpression.Render(context));
				this.pageLength = pageSize > 0 ? pageSize : 10;
				this.isPaged = true;
			}
			if (this.formatExpression != null)
			{
				this.formatter = context.a(this.formatExpression.Render(context));
			}
			context.xy(this);
			this.isLoaded = true;
			this.responseWriter = context.pY();
			this.outputItemName = context.xb(this.outputItemBase);
			this.resultItem = context.xG(this.outputItemName);
			if (this.ignorePrefix != null)
			{
				ObjectList prefixes = SplitTrimmed(this.ignorePrefix, ",");
				// The prefixes that an unprefixed name is looked up under (087's AttributeItem.SetValues, a vector item's namespaces).
				if (prefixes.GetCount() > 0)
				{
					this.resultItem.w().SetNamespaces(prefixes);
				}
			}
			this.resultItem.f();
			this.resultItem.a(this.callAttributes);
			this.metaItemName = context.xb(this.metaItemBase);
			this.metaCall = context.xG(this.metaItemName);
			if (this.inputExpression != null)
			{
				ObjectList inputNames = SplitTrimmed(this.inputExpression.Render(context), null);
				this.inputReference = new DataItem(this.GetHandlerName() + " input_reference", new MirorelItem());
				// Merged from the last to the first, so the first listed item's value of a name wins.
				for (int index = inputNames.GetCount() - 1; index >= 0; index--)
				{
					DataItem existing = context.xT((string)inputNames.GetAt(index));
					if (existing == null)
					{
						throw new FormatterError(this.GetHandlerName(), "Item " + this.inputExpression.Render(context) + " used as an input item does not exist.", this.node);
					}
					ObjectList names = existing.jy("*", true);
					for (int k = 0; k < names.GetCount(); k++)
					{
						string attrName = (string)names.GetAt(k);
						this.inputReference.E(attrName, existing.jX(attrName, true));
					}
				}
			}
			if (this.outputExpression != null)
			{
				string outName = NormalizeItemName(this.outputExpression.Render(context));
				this.outItem = context.xG(outName);
				this.resultItem.a(this.outItem);
				// The out name stands for the result item while the call runs; Execute binds the item back.
				context.SetItem(outName, this.resultItem);
			}
			if (this.metaExpression != null)
			{
				string metaName = NormalizeItemName(this.metaExpression.Render(context));
				this.metaItem = context.xG(metaName);
				this.metaCall.a(this.metaItem);
				context.SetItem(metaName, this.metaCall);
			}
			if (this.feedName != null || this.isPaged)
			{
				this.savedFeed = new ObjectList();
				// The feed name, the operation and the current input make the key, so other inputs get other keys.
				this.cacheUri = this.feedName + "/" + this.operationExpression.Render(context);
				string query = BuildQueryString(context.l());
				if (!query.Equals(""))
				{
					this.cacheUri = this.cacheUri + (this.cacheUri.IndexOf('?') == -1 ? "?" : "&") + query;
				}
				this.cacheUri = "rsbcache://local/mem/" + StringUtil.ToHexString(System.Text.Encoding.UTF8.GetBytes(this.cacheUri));
			}
			if (this.inputReference != null)
			{
				context.xO(this.inputReference);
				this.hasInputReference = true;
			}
			if (this.resultItem != null)
			{
				context.xd(this.resultItem);
				this.hasResultItem = true;
			}
			if (this.metaCall != null)
			{
				context.xK(this.metaCall);
				this.hasOutputItem = true;
			}
			// Last, so the result item also reads the input that was current after the pushes.
			this.resultItem.a(context.l());
		}

		/// <summary>087's ExecuteOperation: the items of the saved feed at the return path, each given to this call.</summary>
		private void ExecuteOperation(ExecutionContext context)
		{
			RssFeedProcessor feed = new RssFeedProcessor(AttributeKeys.D(this.scriptPath), this.operationExpression.Render(context));
			feed.mode = RssFeedProcessor.ModeMerge;
			feed.InitialMode = RssFeedProcessor.ModeSkip;
			feed.Label = AttributeKeys.CG(context, this.diffExpression.Render(context));
			feed.OmitHeader = true;
			feed.Run(context);
			// From 1: the feed's header is at 0.
			for (int index = 1; index < feed.GetItemCount(); index++)
			{
				this.resultItem.sd(feed.GetItem(index), false);
				context.xF(this.resultItem);
				this.resultItem.XtL("*");
			}
		}

		/// <summary>087's WriteFormatterHeader: "operation" set on the meta item only while the header is written.</summary>
		private void WriteFormatterHeader(ExecutionContext context)
		{
			if (this.formatter != null && this.responseWriter != null)
			{
				DataItem data = context.D();
				data.SetValue("operation", this.callAttributes.GetValue("_op", true));
				try
				{
					string header = this.formatter.cy(new MirorelItemView(context.D()), null);
					if (!AttributeKeys.o(header))
					{
						this.responseWriter.Write(System.Text.Encoding.UTF8.GetBytes(header));
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new ProviderException(this.GetHandlerName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ErrorFormatter.a(ex));
				}
				finally
				{
					data.RemoveValue("operation");
				}
			}
		}

		/// <summary>087's WriteFeedOutput: the formatter's footer.</summary>
		private void WriteFeedFooter()
		{
			if (this.formatter != null && this.responseWriter != null)
			{
				try
				{
					string footer = this.formatter.PW();
					if (!AttributeKeys.o(footer))
					{
						this.responseWriter.Write(System.Text.Encoding.UTF8.GetBytes(footer));
					}
				}
				catch (System.IO.IOException)
				{
					throw new ProviderException(this.GetHandlerName(), "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>087's WriteTemplateOutput: a copy of the item formatted, so the saved item stays as it was.</summary>
		private void WriteTemplateOutput(DataItem item)
		{
			if (this.formatter != null && this.responseWriter != null)
			{
				try
				{
					string formatted = this.formatter.dr(new MirorelItemView(DataItem.Y(item, false)));
					if (!AttributeKeys.o(formatted))
					{
						this.responseWriter.Write(System.Text.Encoding.UTF8.GetBytes(formatted));
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new ProviderException(this.GetHandlerName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ErrorFormatter.a(ex));
				}
			}
		}

		private void ExecuteFirst(ExecutionContext context)
		{
			if (this.firstSection != null)
			{
				this.firstSection.HandleQuery(context);
			}
		}

		private void ExecuteLast(ExecutionContext context)
		{
			if (this.lastSection != null)
			{
				this.lastSection.HandleQuery(context);
			}
		}

		private void ExecuteElse(ExecutionContext context)
		{
			if (this.elseSection != null)
			{
				this.elseSection.HandleQuery(context);
			}
		}

		/// <summary>087's ExecuteChildren: the children in document order, for one item.</summary>
		private void ExecuteChildren(ExecutionContext context)
		{
			DictionaryEnumerator children = this.node.l().C();
			while (children.XtN())
			{
				IQueryHandler child = (IQueryHandler)((ParseNode)children.XtX()).jve;
				if (child != null)
				{
					child.HandleQuery(context);
				}
			}
		}

		/// <summary>
		/// 087's Process (IFeedBase): called for each item the operation gives out; every item counts, and a paged call
		/// runs only those of its page ((page-1)*length, page*length].
		/// </summary>
		public void ApplyResult(ExecutionContext context, DataItem item)
		{
			this.callCount++;
			this.executed = true;
			if (this.isPaged && (this.callCount <= (this.currentPage - 1) * this.pageLength || this.callCount > this.currentPage * this.pageLength))
			{
				return;
			}
			if (item == null)
			{
				return;
			}
			ProcessItem(context, item);
		}

		/// <summary>087's ProcessItem: the item as input and output, first once, the children, the formatted item, the saved feed, then finally.</summary>
		private void ProcessItem(ExecutionContext context, DataItem item)
		{
			if (ExecutionFlags.V(10))
			{
				this.callAttributes.jQ("_index", this.callCount.ToString());
			}
			try
			{
				context.xO(item);
				context.xd(item);
				if (!this.firstRun)
				{
					ExecuteFirst(context);
				}
				this.firstRun = true;
				ExecuteChildren(context);
				if (this.formatter != null && this.responseWriter != null)
				{
					WriteTemplateOutput(item);
				}
				SaveFeed(context);
			}
			catch (ScriptSkipException)
			{
			}
			finally
			{
				try
				{
					if (this.finallySection != null)
					{
						this.finallySection.HandleQuery(context);
					}
				}
				finally
				{
					// 088's run options hold no read-only flag (087's options.u), so the item is always emptied.
					item.XtL("*");
					context.o();
					context.a();
				}
			}
		}

		/// <summary>087's SaveFeed: the current output saved; the first also saves the meta item at 0.</summary>
		private void SaveFeed(ExecutionContext context)
		{
			if (this.feedName != null || this.isPaged)
			{
				if (this.savedFeed.GetCount() == 0)
				{
					DataItem contents = new DataItem(this.GetHandlerName() + " saved feed - meta", new MirorelItem());
					contents.sd(context.D(), false);
					this.savedFeed.InsertItem(contents, 0);
				}
				try
				{
					DataItem saved = new DataItem(this.GetHandlerName() + " saved_feed", new MirorelItem());
					saved.sd(context.C(), false);
					this.savedFeed.Add(saved);
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>087's SaveCache: the key under the feed's name in "_feeds" (Values.cs reads it), the saved items under the key.</summary>
		private void SaveCache(ExecutionContext context)
		{
			if (this.feedName != null)
			{
				AttributeFilter feed = AttributeKeys.oY(this.feedName);
				context.xG("_feeds").TrySetValue(feed.K, this.cacheUri);
				context.x(this.cacheUri, this.savedFeed);
			}
		}

		/// <summary>087's AddChild (ICondition2): else, first, last and one finally are taken out of the children.</summary>
		public void Visit(ParseNode child)
		{
			if (child.jve is ElseNode)
			{
				this.node.a(child);
				this.elseSection = (ElseNode)child.jve;
			}
			else if (child.jve is FirstElement)
			{
				this.node.a(child);
				this.firstSection = (FirstElement)child.jve;
			}
			else if (child.jve is LastNode)
			{
				this.node.a(child);
				this.lastSection = (LastNode)child.jve;
			}
			else if (child.jve is FinallyElement)
			{
				if (this.finallySection != null)
				{
					throw new FormatterError(ElementDefinition.D(this.GetHandlerName(), "script"), ElementDefinition.D(this.GetHandlerName(), "finally") + " can not be repeated within a " + ElementDefinition.D(this.GetHandlerName(), "script") + " section.", this.node);
				}
				this.finallySection = (FinallyElement)child.jve;
				this.node.a(child);
			}
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				EmitCode((CodeEmitter2)emitter);
				return;
			}
			emitter.p(this.GetHandlerName());
		}

		/// <summary>087's EmitDefault: the MIRORELCallKeyWord call with its first, children, last, else and exception sections.</summary>
		private void EmitCode(CodeEmitter2 emitter)
		{
			emitter.g(this.node).b();
			emitter.E("MIRORELCallKeyWord.Exec(");
			emitter.a("MIRORELCallKeyWord", new object[] {
				this.GetHandlerName(), this.operationExpression, this.inputExpression, this.outputExpression, this.metaExpression, this.diffExpression, this.formatExpression, this.feedName,
				this.pageExpression, this.ignorePrefix, this.userExpression, this.authTokenExpression, this.httpMethodExpression, this.passwordExpression, this.separatorExpression,
				this.httpHeaders, this.authType, this.pageSizeExpression, "getWorkingDirectory()", "getFileBeingParsed()", this.proxyHost,
				this.proxyPort, this.proxyUser, this.proxyPassword, this.proxyAuthType, this.proxySSLType, false, this.sslEnabledProtocols });
			ObjectList children = this.node.l();
			if (this.firstSection != null || children.GetCount() > 0 || this.lastSection != null || this.elseSection != null)
			{
				emitter.b(1).E("/*@*/) {/*@*/").b().p();
				if (this.firstSection != null)
				{
					emitter.E("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").E(emitter.Y()).E(") throws MIRORELException {").b().p();
					this.firstSection.HandleCommand(emitter);
					emitter.x().E("}").b();
					emitter.C();
				}
				else
				{
					emitter.E("/*#, null#*/");
				}
				if (children.GetCount() > 0)
				{
					emitter.E("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").E(emitter.Y()).E(") throws MIRORELException {").b().p();
					DictionaryEnumerator iterator = children.C();
					while (iterator.XtN())
					{
						IQueryHandler child = (IQueryHandler)((ParseNode)iterator.XtX()).jve;
						if (child != null)
						{
							child.HandleCommand(emitter);
						}
					}
					emitter.x().E("}").b();
					emitter.C();
				}
				else
				{
					emitter.E("/*#, null#*/");
				}
				if (this.lastSection != null)
				{
					emitter.E("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").E(emitter.Y()).E(") throws MIRORELException {").b().p();
					this.lastSection.HandleCommand(emitter);
					emitter.x().E("}").b();
					emitter.C();
				}
				else
				{
					emitter.E("/*#, null#*/");
				}
				if (this.elseSection != null)
				{
					emitter.E("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").E(emitter.Y()).E(") throws MIRORELException {").b().p();
					this.elseSection.HandleCommand(emitter);
					emitter.x().E("}").b();
					emitter.C();
				}
				else
				{
					emitter.E("/*#, null#*/");
				}
				// No exception section: 088 holds no catch keyword.
				emitter.E("/*#, null#*/");
				emitter.x().E("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				// Five nulls for the first, children, last, else and exception sections.
				emitter.b(1).E("/*#, null, null, null, null, null#*/)");
			}
			emitter.E(", ").h().E(")").E();
		}

		/// <summary>087's MirorelUtils.ParseIntOrZero: 0 for a text that is no integer.</summary>
		private static int ParseIntOrZero(string text)
		{
			return AttributeKeys.oU(text) ? AttributeKeys.x(text) : 0;
		}

		/// <summary>087's MirorelUtils.NormalizeItemName: ASCII letters (in lower case), digits and '_' only.</summary>
		private static string NormalizeItemName(string itemName)
		{
			if (itemName == null || itemName.Equals(""))
			{
				throw new ProviderException("mirorel:name_check", "The item name was null or empty.");
			}
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (char c in itemName)
			{
				if (c >= 'A' && c <= 'Z')
				{
					builder.Append((char)(c + 32));
				}
				else if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '_')
				{
					builder.Append(c);
				}
				else
				{
					throw new ProviderException("mirorel:name_check", "The item name '" + itemName + "' is not a valid MelmeTro item name.");
				}
			}
			return builder.ToString();
		}

		/// <summary>087's MirorelUtils.SplitTrimmed: the parts between any of the separators (blank, comma, tab by default), trimmed, empty ones dropped.</summary>
		private static ObjectList SplitTrimmed(string text, string separators)
		{
			if (separators == null)
			{
				separators = " ,\t";
			}
			ObjectList list = new ObjectList();
			string current = "";
			foreach (char c in text)
			{
				if (separators.IndexOf(c) >= 0)
				{
					if (!current.Equals(""))
					{
						list.Add(current.Trim());
						current = "";
					}
				}
				else
				{
					current = current + c;
				}
			}
			if (!current.Equals(""))
			{
				list.Add(current.Trim());
			}
			return list;
		}

		/// <summary>087's MirorelUtils.BuildQueryString: the item's name=value pairs, sorted by name, joined by '&amp;'.</summary>
		private static string BuildQueryString(DataItem item)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			ObjectList keys = item.jy(null, false);
			keys.Sort();
			for (int index = 0; index < keys.GetCount(); index++)
			{
				string key = (string)keys.GetAt(index);
				if (index != 0)
				{
					builder.Append('&');
				}
				builder.Append(key).Append('=').Append(item.GetValue(key, false));
			}
			return builder.ToString();
		}
	}
}
