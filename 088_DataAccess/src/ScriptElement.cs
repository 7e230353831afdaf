/*
 * Runs a script element of a parsed template and also emits equivalent source for it. The
 * constructor reads the element's attributes. Visit sorts the child nodes into info, cache, allow
 * directives, exception processors, a finally element, nested scripts and per-language code text.
 * Run then uses that state to check directives, filter by request method, build input and either
 * run the child handlers or pass the gathered code to a language execute method. HandleQuery wraps
 * Run with context bookkeeping and forwards to a lone nested script when this element has no info.
 * The Write* methods walk the same fields to emit script-style, C# or Java source, so Visit must
 * have seen every child before Run or any Write* call.
 */
using System;
namespace DataAccess
{
	/// <summary>Implementation for script blocks, ie: &lt;mirorel:script&gt; elements.</summary>
	/// <remarks>Implementation of the &lt;mirorel:script&gt; element. Scripts can be simple or complex. Simple
	/// scripts are typically made up of mostly Script commands, such as &lt;mirorel:select&gt; blocks,
	/// and &lt;mirorel:set&gt; commands. Complex scripts are made up of program code in another language.
	/// </remarks>
	internal sealed class ScriptElement : IQueryHandler, IVisitor
	{
		/// <summary>
		/// Resolved from ScriptKeyword for this node and used as the source name in every
		/// FormatterError and generated call.
		/// </summary>
		private string handlerName;
		private IOutputCache cache;
		public string Language;
		/// <summary>
		/// Null only when built by the parameterless constructor; Run, ExecuteChildren and GetCache
		/// test for that case, while GetSingleChildScript reads it directly.
		/// </summary>
		private ParseNode node;
		/// <summary>
		/// Lower-cased value of the method attribute; Run splits it on commas and returns early
		/// when the request method matches no entry.
		/// </summary>
		private string methods;
		private FeedInfo info;
		/// <summary>
		/// Code taken directly from a js or python* attribute; when set, Run sends it in place of
		/// the text of CompiledScript children.
		/// </summary>
		private string inlineScript;
		/// <summary>
		/// At most one is kept; Visit throws on a second finally child.
		/// </summary>
		private FinallyElement finallyElement;
		private string name;
		/// <summary>
		/// Tried in Visit order by ProcessException until one reports the error handled.
		/// </summary>
		private ObjectList exceptionProcessors = new ObjectList();
		/// <summary>
		/// Code text per language key, filled from KeyValueElement children; Visit appends text for
		/// repeated keys.
		/// </summary>
		private ColumnIndex languageCode = new ColumnIndex();
		private string sourceFile;
		/// <summary>
		/// Cleared only when Run has to create a default FeedInfo, and that skips the
		/// input-building step in Run.
		/// </summary>
		private bool hasDeclaredInfo = true;
		/// <summary>
		/// The default "*" lets the body run for any operation; otherwise Run also accepts a name
		/// equal to this value.
		/// </summary>
		public string Operation = "*";
		public ObjectList Children = new ObjectList();
		/// <summary>
		/// When set, these delegates replace node-based child execution, the finally element and
		/// the exception processor loop respectively.
		/// </summary>
		private ExecuteHandler execHandler;
		private ExecuteHandler finallyHandler;
		private ExceptionHandler exceptionHandler;
		private ObjectList directives = new ObjectList();
		internal static ElementDefinition ScriptKeyword;
		/// <summary>
		/// Leaves node null, so Run skips the operation check, the language path throws, and
		/// ExecuteChildren does nothing unless execHandler is set.
		/// </summary>
		public ScriptElement()
		{
			this.handlerName = ScriptElement.ScriptKeyword.E("");
		}
		/// <summary>
		/// Any attribute other than method, lang*, js, python* or operation throws at parse time;
		/// lang* sets only Language, js sets inline code with Language "js", and python* sets
		/// inline code with the attribute name itself as Language.
		/// </summary>
		public ScriptElement(ParseNode node)
		{
			this.node = node;
			this.handlerName = ScriptElement.ScriptKeyword.Y(node);
			this.name = this.node.jvf.juv;
			// When node.x() is non-null, its jve must be a ScriptElement or construction fails.
			if (this.node.x() != null)
			{
				ScriptExecutor.b(this.node.x());
				if (!(this.node.x().jve is ScriptElement))
				{
					throw new FormatterError(this.GetHandlerName(), this.GetHandlerName() + " can not be used here.", this.node);
				}
			}
			int index = 0;
			DictionaryEnumerator attributes = this.node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attrName = attribute.Y();
				string attrValue = attribute.q();
				if (StringSlicer.o(attrName, "method"))
				{
					this.methods = attrValue.ToLower();
				}
				else if (attrName.StartsWith("lang"))
				{
					this.Language = attrValue;
				}
				else if (attrName.Equals("js"))
				{
					this.inlineScript = attrValue;
					this.Language = "js";
				}
				else if (attrName.StartsWith("python"))
				{
					this.inlineScript = attrValue;
					this.Language = attrName;
				}
				else if (StringSlicer.o(attrName, "operation"))
				{
					this.Operation = attrValue;
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Unknown attribute \"" + attrName + "\".", this.node);
				}
				index++;
			}
			if (this.cache != null)
			{
				index = 0;
				for (; index < this.Children.f(); index++)
				{
					ScriptElement child = (ScriptElement)this.Children.h(index);
					if (child.cache == null)
					{
						child.cache = this.cache;
					}
				}
				if (index > 0)
				{
					this.cache = null;
				}
			}
		}
		/// <summary>
		/// Accepts only directives whose kan is 0; the false result makes Visit leave the child
		/// node unattached.
		/// </summary>
		public bool TryAddDirective(AllowDirective directive)
		{
			if (directive.kan != 0)
			{
				return false;
			}
			this.directives.x(directive);
			return true;
		}
		/// <summary>
		/// A wrapper with no info and one nested script forwards straight to it; otherwise Run is
		/// bracketed by context.p and context.C, with C in finally so it runs on failure too, and a
		/// ProviderException is given to context.D before being rethrown unchanged.
		/// </summary>
		public void HandleQuery(ExecutionContext context)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.HandleQuery(context);
				return;
			}
			context.xj(this.node.L);
			context.p((IQueryHandler)this);
			try
			{
				ScriptElement.Run(this, context);
			}
			catch (ProviderException error)
			{
				context.D((IQueryHandler)this, error);
				throw;
			}
			finally
			{
				context.C((IQueryHandler)this);
			}
		}
		/// <summary>
		/// Order matters: ensure and register a FeedInfo, evaluate allow directives, apply the
		/// method filter, fill missing methods from children, then either write info or run cache,
		/// input, body and finally.
		/// </summary>
		public static void Run(ScriptElement script, ExecutionContext context)
		{
			// With no declared info, a FeedInfo named after the script is created and
			// hasDeclaredInfo is cleared, which later skips the input step.
			if (script.info == null)
			{
				script.info = new FeedInfo(script.GetHandlerName(), AttributeKeys.n(script.name));
				script.info.jxr = true;
				script.hasDeclaredInfo = false;
			}
			if (script.info.jxg == null || script.info.jxg.Equals(""))
			{
				script.info.jxg = AttributeKeys.n(script.name);
			}
			// Stores the info under the script name only when nothing is stored there yet, so an
			// earlier entry is kept.
			if (context.jxy.x.T(AttributeKeys.n(script.name)) == null)
			{
				context.jxy.x.Y(AttributeKeys.n(script.name), script.info);
			}
			bool allowed = true;
			bool allMarked = true;
			// Any directive switches to deny by default; the first whose R(context) is true grants
			// access and stops the loop, and each failing directive with a non-empty Y()
			// overwrites the denial message.
			if (script.directives.f() > 0)
			{
				allowed = false;
			}
			string denyMessage = "";
			IDocumentContext requestContext;
			string requestMethod;
			DictionaryEnumerator directiveEnumerator = script.directives.C();
			while (directiveEnumerator.XtN())
			{
				AllowDirective directive = (AllowDirective)directiveEnumerator.XtX();
				if (directive.R(context))
				{
					allowed = true;
					break;
				}
				if (!AttributeKeys.o(directive.Y()))
				{
					denyMessage = directive.Y();
				}
				if (!AttributeKeys.o(directive.i()))
				{
					directive.i();
				}
			}
			// True only when every directive has kam set, which includes the case of no
			// directives.
			DictionaryEnumerator markEnumerator = script.directives.C();
			while (markEnumerator.XtN())
			{
				if (!((AllowDirective)markEnumerator.XtX()).kam)
				{
					allMarked = false;
					break;
				}
			}
			requestContext = ContextProvider.CurrentContext();
			if (!allowed)
			{
				// With a cursor: if ReadBody() is null or HasContent() is false, the status is
				// replaced only when below 400 or equal to 401 and an AccessDeniedException
				// follows; otherwise 403 is set and the ReadBody text, or "No User" when empty,
				// goes into the error.
				if (requestContext != null && requestContext.GetCursor() != null)
				{
					if (requestContext.ReadBody() == null || !requestContext.HasContent())
					{
						if (requestContext.GetCursor().m() < 400 || requestContext.GetCursor().m() == 401)
						{
							requestContext.GetCursor().y(418, "Access denied. " + denyMessage);
						}
						throw new AccessDeniedException(new FormatterError(ElementDefinition.D(script.GetHandlerName(), "restrict"), "Authentication is required for access to this resource. " + denyMessage, script.node));
					}
					requestContext.GetCursor().y(403, "Forbidden.");
					throw new FormatterError(ElementDefinition.D(script.GetHandlerName(), "restrict"), "User [" + (AttributeKeys.o(requestContext.ReadBody()) ? "No User" : requestContext.ReadBody()) + "] is not allowed to access to this resource. " + denyMessage, script.node);
				}
				// Without a request context or cursor, denial is a FormatterError with no status
				// change.
				throw new FormatterError(ElementDefinition.D(script.GetHandlerName(), "restrict"), "This user is not allowed access to the requested resource." + denyMessage, script.node);
			}
			else
			{
				// Allowed but with an unmarked directive: when the open section's V() text,
				// lower-cased, equals the script name, status 401 is set and cursor o() is called,
				// yet execution still continues.
				if (!allMarked)
				{
					string sectionName = "";
					if (requestContext != null && requestContext.OpenSection() != null)
					{
						sectionName = AttributeKeys.n(requestContext.OpenSection().V()).ToLower();
						if (AttributeKeys.n(script.name.ToLower()).Equals(sectionName))
						{
							requestContext.GetCursor().y(401, "Access denied");
							requestContext.GetCursor().o();
						}
					}
				}
				// With methods "get,post" and a request method of "POST", each comma-separated
				// entry is compared through StringUtil.IL; no match returns before the try, so
				// neither the body nor the finally element runs.
				requestMethod = context.D().U("");
				if (script.methods != null && requestMethod != null)
				{
					string[] allowedMethods = StringSplitter.f(script.methods, ",", true, false);
					bool methodMatches = false;
					for (int methodIndex = 0; methodIndex < allowedMethods.Length; methodIndex++)
					{
						if (StringUtil.IL(allowedMethods[methodIndex], requestMethod))
						{
							methodMatches = true;
						}
					}
					if (!methodMatches)
					{
						return;
					}
				}
				// When info has no methods text, the children's lists are joined with ", ":
				// children with "get" and "post,put" give "get, post,put".
				if (StringUtil.IsNullOrEmpty(script.info.f()))
				{
					string childMethods = "";
					for (int childIndex = 0; childIndex < script.Children.f(); childIndex++)
					{
						ScriptElement child = (ScriptElement)script.Children.h(childIndex);
						if (child.methods != null && !child.methods.Equals(""))
						{
							if (!childMethods.Equals(""))
							{
								childMethods += ", ";
							}
							childMethods += child.methods;
						}
					}
					script.info.a(childMethods);
				}
				// The body runs only with no node or no node.x(), when node.x().Y() equals this
				// handler's connector name, when Operation is "*", or when the name equals
				// Operation.
				if (script.node == null || script.node.x() == null || script.node.x().Y().Equals(ElementDefinition.D(script.GetHandlerName(), "connector")) || script.Operation.Equals("*") || script.name.Equals(script.Operation))
				{
					// An "info" call in context.jxy.C writes the info through info.Y instead of
					// running the body, then clears C.
					if (context.jxy.C != null && context.jxy.C.Equals("info"))
					{
						if (script.info != null)
						{
							script.info.Y(context);
						}
						else
						{
							string format = context.jxy.K;
							if (format != null && (format.Equals("iqy") || format.Equals("wsdl")))
							{
								FeedInfo scriptInfo = new FeedInfo(script.GetHandlerName(), "rsbscript");
								scriptInfo.Y(context);
							}
							else
							{
								throw new FormatterError(script.GetHandlerName(), "Info is not available for the called operation.", script.node);
							}
						}
						context.jxy.C = null;
					}
					else
					{
						try
						{
							// A cache whose f() is true after its HandleQuery ends the run early;
							// the finally block still runs ExecuteFinally.
							if (script.cache != null)
							{
								script.cache.HandleQuery(context);
								if (script.cache.f())
								{
									return;
								}
							}
							DataItem validatedInput = null;
							// Only with declared info: names ending .rsd or .rsc use info.U,
							// others info.V, to build an input item from context.l(); the jxe/jxf
							// pairs are copied into context.D() by index, and the result is merged
							// into "_input", which is emptied first when context.pp().f is set.
							if (script.hasDeclaredInfo)
							{
								if (script.name != null && (script.name.EndsWith(".rsd") || script.name.EndsWith(".rsc")))
								{
									validatedInput = script.info.U(context.l(), context);
								}
								else
								{
									validatedInput = script.info.V(context.l(), context);
								}
								DataItem input = context.xG("_input");
								DataItem current = context.D();
								for (int paramIndex = 0; paramIndex >= 0 && paramIndex < script.info.jxe.f(); paramIndex++)
								{
									string paramName = (string)script.info.jxe.h(paramIndex);
									string paramValue = (string)script.info.jxf.h(paramIndex);
									current.jt(paramName, paramValue);
								}
								if (context.pp().f)
								{
									input.XtL(null);
									input.f();
								}
								input.a(validatedInput);
							}
							// With no Language, child handlers run; a BreakException ends the body
							// quietly, a ProviderException goes to ProcessException and is
							// rethrown if unhandled, and any other exception is first wrapped as a
							// "system" ProviderException.
							if (script.Language == null)
							{
								try
								{
									script.ExecuteChildren(context);
								}
								catch (BreakException)
								{
								}
								catch (ProviderException error)
								{
									if (!script.ProcessException(error, context))
									{
										throw;
									}
								}
								catch (System.Exception ex)
								{
									ProviderException wrapped = new ProviderException("system", ErrorFormatter.a(ex));
									if (!script.ProcessException(wrapped, context))
									{
										throw wrapped;
									}
								}
							}
							else
							{
								// The language path reads the node's children, so it cannot work
								// without a node.
								if (script.node == null)
								{
									throw new ProviderException(script.GetHandlerName(), "Compiled script doesn't support language attribute.");
								}
								// A language without a dot gets "Execute" appended: "js" calls
								// jsExecute, while a dotted name is used unchanged.
								string executeMethod = script.Language;
								if (script.Language.IndexOf('.') == -1)
								{
									executeMethod = script.Language + "Execute";
								}
								// Code starts with the language text of enclosing scripts, then
								// either the inline attribute code or the text of every
								// CompiledScript child, each with K set before it is rendered.
								TextBuffer code = new TextBuffer();
								script.AppendLanguageCode(code, script.Language);
								ObjectList childNodes = script.node.l();
								DataItem parameters;
								if (script.inlineScript == null || script.inlineScript.Equals(""))
								{
									DictionaryEnumerator childEnumerator = childNodes.C();
									while (childEnumerator.XtN())
									{
										ParseNode childNode = (ParseNode)childEnumerator.XtX();
										if (childNode.jve is CompiledScript)
										{
											CompiledScript compiled = (CompiledScript)childNode.jve;
											compiled.K = true;
											string compiledText = CompiledScript.f(compiled, (ExecutionContext)null);
											code.Append(compiledText);
										}
									}
								}
								else
								{
									code.Append(script.inlineScript);
								}
								// The execute call receives the code under the handler name, the
								// file name as _rsbfile, the info's default prefix and the current
								// item's values.
								parameters = new DataItem();
								parameters.jN(script.GetHandlerName(), code.ToString());
								parameters.jN("_rsbfile", context.jxy.l);
								if (script.info != null)
								{
									parameters.jN(ElementDefinition.D(script.GetHandlerName(), "defaultprefix"), script.info.q());
								}
								DataItem current = context.D();
								parameters.a(current);
								context.a(executeMethod, (DataItem)null, (IResultApplier)null, (DataItem)null, parameters);
							}
							// The cache's h gets null on success and the exception on failure, and
							// that exception is rethrown after.
							if (script.cache != null)
							{
								script.cache.h(context, null);
							}
						}
						catch (System.Exception failure)
						{
							if (script.cache != null)
							{
								script.cache.h(context, failure);
							}
							throw;
						}
						finally
						{
							script.ExecuteFinally(context);
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs each child node's handler in node order and skips nodes whose jve is null; a set
		/// execHandler replaces this entirely.
		/// </summary>
		protected internal void ExecuteChildren(ExecutionContext context)
		{
			if (this.execHandler != null)
			{
				this.execHandler(context);
				return;
			}
			if (this.node == null)
			{
				return;
			}
			DictionaryEnumerator children = this.node.l().C();
			while (children.XtN())
			{
				IQueryHandler handler = (IQueryHandler)((ParseNode)children.XtX()).jve;
				if (handler != null)
				{
					handler.HandleQuery(context);
				}
			}
		}
		/// <summary>
		/// finallyHandler takes precedence over finallyElement; with neither set nothing runs.
		/// </summary>
		protected internal void ExecuteFinally(ExecutionContext context)
		{
			if (this.finallyHandler != null)
			{
				this.finallyHandler(context);
				return;
			}
			if (this.finallyElement != null)
			{
				this.finallyElement.HandleQuery(context);
			}
		}
		/// <summary>
		/// Each processor gets the error through x, runs via HandleQuery, and D() tells whether it
		/// handled it; the first true stops the loop and is returned, and with no processors the
		/// result is false.
		/// </summary>
		protected internal bool ProcessException(ProviderException error, ExecutionContext context)
		{
			if (this.exceptionHandler != null)
			{
				return this.exceptionHandler(error, context);
			}
			bool handled = false;
			for (int index = 0; index < this.exceptionProcessors.f(); index++)
			{
				IExceptionProcessor processor = (IExceptionProcessor)this.exceptionProcessors.h(index);
				processor.x(error);
				processor.HandleQuery(context);
				if (handled = processor.D())
				{
					break;
				}
			}
			return handled;
		}
		/// <summary>
		/// Recurses through node.x() while it holds a ScriptElement, so outer code comes first:
		/// outer "a" and inner "b" for js give "ab".
		/// </summary>
		private void AppendLanguageCode(TextBuffer code, string language)
		{
			if (this.node.x() != null)
			{
				ParseNode parent = this.node.x();
				if (parent.jve != null && parent.jve is ScriptElement)
				{
					((ScriptElement)parent.jve).AppendLanguageCode(code, language);
				}
			}
			if (this.languageCode.T(language) != null)
			{
				code.Append((string)this.languageCode.T(language));
			}
		}
		/// <summary>
		/// Looks through a lone nested script when this element has no cache of its own; null
		/// without a node.
		/// </summary>
		public IOutputCache GetCache()
		{
			if (this.node == null)
			{
				return null;
			}
			ObjectList children = this.node.l();
			if (this.cache == null && children.f() == 1 && ((ParseNode)children.h(0)).jve is ScriptElement)
			{
				return ((ScriptElement)((ParseNode)children.h(0)).jve).GetCache();
			}
			return this.cache;
		}
		/// <summary>
		/// Looks through a lone nested script like GetCache; when info exists, each child's methods
		/// and node are passed to info.x and the joined list goes to info.a, even when it is empty.
		/// </summary>
		public FeedInfo GetInfo()
		{
			if (this.node != null)
			{
				ObjectList children = this.node.l();
				if (this.info == null && children.f() == 1 && ((ParseNode)children.h(0)).jve is ScriptElement)
				{
					return ((ScriptElement)((ParseNode)children.h(0)).jve).GetInfo();
				}
				if (this.info == null)
				{
					return this.info;
				}
				string childMethods = "";
				for (int index = 0; index < this.Children.f(); index++)
				{
					ScriptElement child = (ScriptElement)this.Children.h(index);
					if (child.methods != null && !child.methods.Equals(""))
					{
						if (!childMethods.Equals(""))
						{
							childMethods += ", ";
						}
						childMethods += child.methods;
						this.info.x(child.methods, child.node);
					}
				}
				this.info.a(childMethods);
			}
			return this.info;
		}
		public string GetElementName()
		{
			return this.name;
		}
		/// <summary>
		/// Checks the child's handler type in a fixed order; a repeated info, cache or finally
		/// throws. Exception processors, info, cache, accepted directives and finally are passed to
		/// node.a, while nested scripts are only added to Children.
		/// </summary>
		public void Visit(ParseNode child)
		{
			if (child.jve is IExceptionProcessor)
			{
				this.node.a(child);
				this.exceptionProcessors.x(child.jve);
				return;
			}
			if (child.jve is InfoProvider)
			{
				if (this.info == null)
				{
					this.info = ((InfoProvider)child.jve).f();
					// An info with a non-empty j or e also becomes an allow directive tied to this
					// script's name.
					if (this.info != null && (!AttributeKeys.o(this.info.j) || !AttributeKeys.o(this.info.e)))
					{
						this.TryAddDirective(new AllowDirective(this.info.j, this.info.e, this.GetSourceName()));
					}
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), ElementDefinition.D(this.GetHandlerName(), "info") + " can not be repeated within a " + this.GetHandlerName() + " section.", this.node);
				}
				this.node.a(child);
				return;
			}
			if (child.jve is ScriptElement)
			{
				ScriptElement script = (ScriptElement)child.jve;
				this.Children.x(script);
				return;
			}
			if (child.jve is IOutputCache)
			{
				if (this.cache == null)
				{
					this.cache = (IOutputCache)child.jve;
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), ElementDefinition.D(this.GetHandlerName(), "cache") + " can not be repeated within a " + this.GetHandlerName() + " section.", this.node);
				}
				this.node.a(child);
				return;
			}
			if (child.jve is AllowDirective)
			{
				if (this.TryAddDirective((AllowDirective)child.jve))
				{
					this.node.a(child);
				}
				return;
			}
			if (child.jve is FinallyElement)
			{
				if (this.finallyElement == null)
				{
					this.finallyElement = (FinallyElement)child.jve;
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), ElementDefinition.D(this.GetHandlerName(), "finally") + " can not be repeated within a " + this.GetHandlerName() + " section.", this.node);
				}
				this.node.a(child);
				return;
			}
			// Other handler types are ignored, and a null key or value adds nothing.
			if (!(child.jve is KeyValueElement))
			{
				return;
			}
			KeyValueElement element = (KeyValueElement)child.jve;
			string key = element.b();
			if (key == null)
			{
				return;
			}
			string value = element.f();
			if (value != null)
			{
				// Two js entries "x;" and "y;" leave "x;y;" under the js key.
				if (this.languageCode.ContainsKey(key))
				{
					this.languageCode.Y(key, (string)this.languageCode.T(key) + value);
				}
				else
				{
					this.languageCode.Y(key, value);
				}
			}
		}
		/// <summary>
		/// Non-null only when info is null and the node's l() list has f() of 1 with a
		/// ScriptElement at h(0); the Write* methods and HandleQuery then delegate to that child.
		/// </summary>
		private ScriptElement GetSingleChildScript()
		{
			ObjectList children = this.node.l();
			if (this.info == null && children.f() == 1 && ((ParseNode)children.h(0)).jve is ScriptElement)
			{
				return (ScriptElement)((ParseNode)children.h(0)).jve;
			}
			return null;
		}
		public string GetHandlerName()
		{
			return this.handlerName;
		}
		/// <summary>
		/// CodeEmitter2 is tested first; any emitter of none of the three types just gets p with
		/// the handler name.
		/// </summary>
		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				this.WriteScript((CodeEmitter2)emitter);
				return;
			}
			if (emitter is CSharpCodeEmitter)
			{
				this.WriteCSharp((CSharpCodeEmitter)emitter);
				return;
			}
			if (emitter is JavaCodeEmitter)
			{
				this.WriteJava((JavaCodeEmitter)emitter);
				return;
			}
			emitter.p(this.GetHandlerName());
		}
		/// <summary>
		/// Emits a MIRORELRootKeyWord instance built from handler name, methods, language, inline
		/// code and operation. Exec, exception and finally delegates follow when there are
		/// children, processors or a finally element; otherwise null placeholders. Then file,
		/// working directory, info, cache and directives are set, and Exec is called with
		/// emitter.g().
		/// </summary>
		private void WriteScript(CodeEmitter2 emitter)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.WriteScript(emitter);
				return;
			}
			emitter.q(this.GetHandlerName()).b();
			string variable = emitter.Y("MIRORELRootKeyWord", new object[]
			{
				this.GetHandlerName(),
				this.methods,
				this.Language,
				this.inlineScript,
				this.Operation
			});
			if (this.node.l().f() > 0 || this.exceptionProcessors.f() > 0 || this.finallyElement != null)
			{
				emitter.b(1).E("/*@*/) {/*@*/").b().p();
				this.WriteExecMethod(emitter, true);
				this.WriteExceptionProcessor(emitter, true);
				this.WriteFinally(emitter, true);
				emitter.x().E("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				emitter.b(1).E("/*#, null, null, null#*/)");
			}
			emitter.E();
			emitter.E(variable).E(".setFileBeingParsed(getFileBeingParsed())").E();
			emitter.E(variable).E(".setWorkingDirectory(getWorkingDirectory())").E();
			if (this.GetInfo() != null)
			{
				this.WriteInfo(emitter, variable);
			}
			if (this.cache != null)
			{
				this.WriteCache(emitter, variable);
			}
			if (this.directives.f() > 0)
			{
				this.WriteDirectives(emitter, variable);
			}
			emitter.T("MIRORELRootKeyWord.Exec({0}, {1})", new string[]
			{
				variable,
				emitter.g()
			}).E();
		}
		/// <summary>
		/// With methods "get,post", emits an if testing Request.HttpMethod against "GET" or "POST"
		/// ignoring case and closes it after the body; without methods the body is unguarded.
		/// </summary>
		private void WriteCSharp(CSharpCodeEmitter emitter)
		{
			if (!StringUtil.IsNullOrEmpty(this.methods))
			{
				string[] methodNames = StringSlicer.C(this.methods, ",");
				if (methodNames != null)
				{
					if (methodNames.Length != 0)
					{
						emitter.E("if (");
						for (int index = 0; index < methodNames.Length; index++)
						{
							if (index > 0)
							{
								emitter.b().E(" || ");
							}
							emitter.E("Request.HttpMethod.Equals(\"" + methodNames[index].ToUpper() + "\", StringComparison.InvariantCultureIgnoreCase)");
						}
						emitter.E(") {").b().p();
					}
				}
			}
			this.WriteCSharpExec(emitter, true);
			if (!StringUtil.IsNullOrEmpty(this.methods))
			{
				emitter.x().E("}").b();
			}
		}
		/// <summary>
		/// Same guard as WriteCSharp, emitted as request.getMethod().equalsIgnoreCase tests.
		/// </summary>
		private void WriteJava(JavaCodeEmitter emitter)
		{
			if (!StringUtil.IsNullOrEmpty(this.methods))
			{
				string[] methodNames = StringSlicer.C(this.methods, ",");
				if (methodNames != null)
				{
					if (methodNames.Length != 0)
					{
						emitter.E("if (");
						for (int index = 0; index < methodNames.Length; index++)
						{
							if (index > 0)
							{
								emitter.b().E(" || ");
							}
							emitter.E("request.getMethod().equalsIgnoreCase(\"" + methodNames[index].ToUpper() + "\")");
						}
						emitter.E(") {").b().p();
					}
				}
			}
			this.WriteJavaExec(emitter, true);
			if (!StringUtil.IsNullOrEmpty(this.methods))
			{
				emitter.x().E("}").b();
			}
		}
		/// <summary>
		/// As a delegate it emits an inline exec method, or a null placeholder when the node has no
		/// children. As an override it may add a referer/host check that sets 403 and returns, but
		/// only when info exists and its PreventCSRF setting, defaulting to "true", is "true".
		/// </summary>
		public void WriteExecMethod(CodeEmitter2 emitter, bool asDelegate)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.WriteExecMethod(emitter, asDelegate);
				return;
			}
			ObjectList children = this.node.l();
			if (children.f() > 0)
			{
				if (asDelegate)
				{
					emitter.E("/*#, delegate#*//*@*/");
				}
				else
				{
					emitter.E("/*#override#*/").b();
				}
				emitter.E("protected void exec");
				if (asDelegate)
				{
					emitter.E("/*@*/");
					emitter.Y();
				}
				emitter.E("(MIRORELIntContext ");
				emitter.h().E(") throws MIRORELException {").b().p();
				if (!asDelegate)
				{
					if (StringSlicer.o((this.info != null) ? this.info.E("PreventCSRF", "true") : "false", "true"))
					{
						emitter.E("MIRORELHttpContext context = WebHttpContext.current();\n    if (context != null && ctx.eitem.executingScript.size() <= 1) {\n      MIRORELHttpRequest request = context.getRequest();\n      if (request != null) {\n        if (checkIsCSRF(request.getHeaderValue(\"referer\"), request.getHeaderValue(\"host\"))) {\n          MIRORELHttpResponse response = context.getResponse();\n          if (response != null) {\n            response.setStatusCode(403);\n          }\n          return;\n        }\n      }\n    }");
						emitter.b();
					}
				}
				DictionaryEnumerator childEnumerator = children.C();
				while (childEnumerator.XtN())
				{
					IQueryHandler handler = (IQueryHandler)((ParseNode)childEnumerator.XtX()).jve;
					if (handler != null)
					{
						handler.HandleCommand(emitter);
					}
				}
				emitter.x().E("}").b().b();
				if (asDelegate)
				{
					emitter.C();
					return;
				}
			}
			else
			{
				if (asDelegate)
				{
					emitter.E("/*#, null#*/");
					return;
				}
			}
		}
		/// <summary>
		/// Inline writes only the children; otherwise they are wrapped in an Execute call named by
		/// the script name, with a delegate taking the context.
		/// </summary>
		public void WriteCSharpExec(CSharpCodeEmitter emitter, bool inline)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.WriteCSharpExec(emitter, inline);
				return;
			}
			if (!inline)
			{
				emitter.E(emitter.g()).E(".Execute(\"" + AttributeKeys.n(this.name) + "\", delegate(MIRORELContext ").E(emitter.Y()).E(") {").b().p();
			}
			DictionaryEnumerator childEnumerator = this.node.l().C();
			while (childEnumerator.XtN())
			{
				IQueryHandler handler = (IQueryHandler)((ParseNode)childEnumerator.XtX()).jve;
				if (handler != null)
				{
					handler.HandleCommand(emitter);
				}
			}
			if (!inline)
			{
				emitter.C();
				emitter.x().E("})").E();
			}
		}
		/// <summary>
		/// Same as WriteCSharpExec, but wraps the children in an anonymous MIRORELCallback whose
		/// callback method may throw.
		/// </summary>
		public void WriteJavaExec(JavaCodeEmitter emitter, bool inline)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.WriteJavaExec(emitter, inline);
				return;
			}
			if (!inline)
			{
				emitter.E(emitter.g()).E(".execute(\"" + AttributeKeys.n(this.name) + "\", new MIRORELCallback() {").b().p();
				emitter.E("public void callback(MIRORELContext ").E(emitter.Y()).E(") throws Exception {").b().p();
			}
			DictionaryEnumerator childEnumerator = this.node.l().C();
			while (childEnumerator.XtN())
			{
				IQueryHandler handler = (IQueryHandler)((ParseNode)childEnumerator.XtX()).jve;
				if (handler != null)
				{
					handler.HandleCommand(emitter);
				}
			}
			if (!inline)
			{
				emitter.C();
				emitter.x().E("}").b();
				emitter.x().E("})").E();
			}
		}
		/// <summary>
		/// Emits a processException method that starts caughtEx at false, places each processor's
		/// code between marker comments and returns caughtEx; with no processors only the delegate
		/// placeholder is written.
		/// </summary>
		public void WriteExceptionProcessor(CodeEmitter2 emitter, bool asDelegate)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.WriteExceptionProcessor(emitter, asDelegate);
				return;
			}
			if (this.exceptionProcessors.f() > 0)
			{
				if (asDelegate)
				{
					emitter.E("/*#, delegate#*//*@*/");
				}
				else
				{
					emitter.E("/*#override#*/").b();
				}
				emitter.E("protected boolean processException");
				if (asDelegate)
				{
					emitter.E("/*@*/");
					emitter.Y();
				}
				emitter.E("(MIRORELException " + emitter.i("exr") + ", MIRORELIntContext ");
				emitter.h().E(") throws MIRORELException {").b().p();
				emitter.E("boolean ").E(emitter.i("caughtEx")).E(" = false").E();
				emitter.E("/*##if !OFFICE365#*/").b();
				for (int index = 0; index < this.exceptionProcessors.f(); index++)
				{
					((IExceptionProcessor)this.exceptionProcessors.h(index)).HandleCommand(emitter);
				}
				emitter.E("/*##endif#*/").b();
				emitter.E("return caughtEx").E();
				emitter.x().E("}").b().b();
				emitter.V("caughtEx");
				emitter.V("exr");
				if (asDelegate)
				{
					emitter.C();
					return;
				}
			}
			else
			{
				if (asDelegate)
				{
					emitter.E("/*#, null#*/");
					return;
				}
			}
		}
		/// <summary>
		/// Emits an execFinally method holding the finally element's code, or a null placeholder
		/// for a delegate without one.
		/// </summary>
		public void WriteFinally(CodeEmitter2 emitter, bool asDelegate)
		{
			ScriptElement child = this.GetSingleChildScript();
			if (child != null)
			{
				child.WriteFinally(emitter, asDelegate);
				return;
			}
			if (this.finallyElement != null)
			{
				if (asDelegate)
				{
					emitter.E("/*#, delegate#*//*@*/");
				}
				else
				{
					emitter.E("/*#override#*/").b();
				}
				emitter.E("protected void execFinally");
				if (asDelegate)
				{
					emitter.E("/*@*/");
					emitter.Y();
				}
				emitter.E("(MIRORELIntContext ");
				emitter.h().E(") throws MIRORELException {").b().p();
				this.finallyElement.HandleCommand(emitter);
				emitter.x().E("}").b().b();
				if (asDelegate)
				{
					emitter.C();
					return;
				}
			}
			else
			{
				if (asDelegate)
				{
					emitter.E("/*#, null#*/");
					return;
				}
			}
		}
		/// <summary>
		/// GetInfo runs first so child methods are merged; the emitted info object is set to
		/// default-validate, filled from info.h() and info.f(), and attached to the script
		/// variable.
		/// </summary>
		private void WriteInfo(CodeEmitter2 emitter, string variable)
		{
			if (this.GetInfo() != null)
			{
				string infoVariable = emitter.Y("MIRORELInfoImpl", new object[]
				{
					this.info.p(),
					this.info.x()
				});
				emitter.E();
				emitter.E(infoVariable).E(".setDefaultValidate(true)").E();
				emitter.E(infoVariable).E(".deserializeFromString(").J(this.info.h()).E(")").E();
				emitter.E(infoVariable).E(".setMethods(").J(this.info.f()).E(")").E();
				emitter.T("{0}.setInfo({1})", new string[]
				{
					variable,
					infoVariable
				}).E();
			}
		}
		private void WriteCache(CodeEmitter2 emitter, string variable)
		{
			if (this.cache != null)
			{
				emitter.T("{0}.setCache({1})", new string[]
				{
					variable,
					this.cache.R(emitter)
				}).E();
			}
		}
		/// <summary>
		/// One addAllowDirective call per directive, in the order they were added.
		/// </summary>
		private void WriteDirectives(CodeEmitter2 emitter, string variable)
		{
			DictionaryEnumerator directiveEnumerator = this.directives.C();
			while (directiveEnumerator.XtN())
			{
				AllowDirective directive = (AllowDirective)directiveEnumerator.XtX();
				emitter.T("{0}.addAllowDirective({1})", new string[]
				{
					variable,
					directive.w(emitter)
				}).E();
			}
		}
		public void SetSourceFile(string file)
		{
			this.sourceFile = file;
		}
		public string GetSourceName()
		{
			return this.name;
		}
		/// <summary>
		/// Passes the new name on to the cache and to every directive so they match the script.
		/// </summary>
		public void Rename(string newName)
		{
			this.name = newName;
			if (this.cache != null)
			{
				this.cache.U(newName);
			}
			if (this.directives != null)
			{
				for (int index = 0; index < this.directives.f(); index++)
				{
					((AllowDirective)this.directives.f(index)).a(newName);
				}
			}
		}
		static ScriptElement()
		{
			ScriptElement.ScriptKeyword = new ElementDefinition("script", "mirorel:script", "api:script", "arc:script", System.Array.Empty<string>());
		}
	}
}
