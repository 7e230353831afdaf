/*
 * Implements three script keywords and the runtime objects they rely on. The catch handler matches
 * a pending ProviderException against a code pattern, pushes the error details as a new input
 * item, and runs its children. The check keyword tests either an evaluated value or an inherited
 * attribute condition. The continue keyword only throws. Each keyword either runs directly against
 * a RequestContext in Execute or writes equivalent C# through a DefaultCodeBuilder in Emit; any
 * other builder gets Unsupported. OperationContext wraps the context's current items in
 * MirorelItemAdapter objects and forwards calls, async dispatches and queries to the context,
 * alongside exception types that carry codes and script locations.
 */
namespace SqlFunctions
{
	internal sealed partial class ExceptionHandler : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		/// <summary>
		/// Key returned by GetName, looked up through the Keyword descriptor for this node; it is
		/// used in error messages and as the first argument of the emitted handler.
		/// </summary>
		private string keywordName;

		/// <summary>
		/// Pattern of error codes this handler accepts; it stays "*" unless a code attribute
		/// replaces it.
		/// </summary>
		private FormatTemplate codeTemplate;

		/// <summary>
		/// Set by Execute from HandleException's result and reset by SetPendingError, so IsCaught
		/// reflects only the latest error.
		/// </summary>
		private bool caught;

		/// <summary>
		/// Cached result of evaluating codeTemplate, shared between calls of HandleException.
		/// </summary>
		private string codePattern;

		/// <summary>
		/// Input item that carries error details to the child tags; it is created on the first
		/// match and then reused for later errors.
		/// </summary>
		private AttributeItem errorItem;

		private string errorItemName;

		/// <summary>
		/// Error handed over by SetPendingError; while it is null, Execute only sends the enter and
		/// exit notifications.
		/// </summary>
		private ProviderException pendingError;

		private ElementNode element;

		public ExceptionHandler(ElementNode node)
		{
			element = node;
			keywordName = Keyword.GetKeyFor(node);
			caught = false;
			KeywordFactory.CreateKeyword(element.a());
			// Construction fails unless element.a().n() matches the descriptor of CallKeyword,
			// TryStatement, RenderKeyword or ScriptBlock; the message names element.a().T().
			if (!CallKeyword.Descriptor.Matches(element.a().n()) && !TryStatement.Definition.Matches(element.a().n()) && !RenderKeyword.Definition.Matches(element.a().n()) && !ScriptBlock.ScriptKeyword.Matches(element.a().n()))
			{
				throw new ScriptException(this.GetName(), this.GetName() + " is not allowed as a child of " + element.a().T() + ".", element);
			}
			codeTemplate = new FormatTemplate("*", element);
			ItemEnumerator attributes = element.ecv.k();
			while (attributes.lA())
			{
				ConfigAttribute attribute = (ConfigAttribute)attributes.lV();
				string name = attribute.GetName();
				string value = attribute.GetValue();
				// Only code is accepted, and the comparison is case-sensitive, so an attribute
				// spelled Code is rejected as unknown.
				if (name.Equals("code"))
				{
					codeTemplate = new FormatTemplate(value, element);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + name + ".", element);
				}
			}
		}

		public bool IsCaught()
		{
			return caught;
		}

		/// <summary>
		/// Runs the children only when the pending error matches this handler. Any
		/// ProviderException raised here is reported through NotifyError and rethrown, and
		/// NotifyExit runs on every path.
		/// </summary>
		public void Execute(RequestContext context)
		{
			context.SetStage(element.p);
			context.NotifyEnter((BaseTag)this);
			try
			{
				if (pendingError == null)
				{
					return;
				}
				// HandleException pushes the error item before returning true, which is why
				// Cleanup below must pair with it.
				caught = HandleException(this, pendingError, context);
				if (caught)
				{
					try
					{
						ItemEnumerator children = element.w().k();
						while (children.lA())
						{
							BaseTag child = (BaseTag)((ElementNode)children.lV()).eda;
							if (child != null)
							{
								child.Execute(context);
							}
						}
					}
					finally
					{
						// Runs in finally so the pushed error item is popped even when a child
						// throws; it sits inside the caught branch because nothing was pushed
						// otherwise.
						Cleanup(this, context);
					}
				}
				return;
			}
			catch (ProviderException ex)
			{
				context.NotifyError((BaseTag)this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit((BaseTag)this);
			}
		}

		/// <summary>
		/// Matches error.G() against the evaluated code pattern. On a match it fills the error item
		/// with message, code, details and a combined stack trace, links the previous input as its
		/// parent, pushes it, and returns true; the caller must then run Cleanup. A null error or a
		/// non-matching code returns false and pushes nothing.
		/// </summary>
		public static bool HandleException(ExceptionHandler handler, ProviderException error, RequestContext context)
		{
			if (error == null)
			{
				return false;
			}
			// Templates with formatters are re-evaluated for every error because their text
			// depends on the context; plain templates are evaluated on the first call and then
			// reused from codePattern.
			if (handler.codeTemplate.HasFormatters() || handler.codePattern == null)
			{
				handler.codePattern = handler.codeTemplate.Evaluate(context);
			}
			if (MirorelUtils.MatchesPattern(error.G(), handler.codePattern))
			{
				string message = error.P();
				string stackTrace = MirorelUtils.GetStackTrace(error);
				// Walks the whole InnerException chain. With one inner exception, the trace
				// becomes the outer trace, a newline, "InnerException: " plus the inner message
				// and a newline, then the inner trace.
				System.Exception inner = error;
				while (inner.InnerException != null)
				{
					inner = inner.InnerException;
					stackTrace = stackTrace + System.Environment.NewLine;
					stackTrace = stackTrace + "InnerException: " + inner.Message + System.Environment.NewLine;
					stackTrace = stackTrace + MirorelUtils.GetStackTrace(inner);
				}
				AttributeItem currentInput = context.GetCurrentInput();
				// CreateUniqueName gives the item a name starting from "_error" that does not
				// clash with existing inputs; it is computed once per handler.
				if (handler.errorItem == null || handler.errorItemName == null)
				{
					handler.errorItemName = context.CreateUniqueName("_error");
					handler.errorItem = context.GetOrCreateInput(handler.errorItemName);
				}
				// _description and _message both receive the same text from error.P().
				handler.errorItem.AddAttribute("_description", message);
				handler.errorItem.AddAttribute("_message", message);
				handler.errorItem.AddAttribute("_code", error.G());
				handler.errorItem.AddAttribute("_details", error.Q());
				handler.errorItem.AddAttribute("_stacktrace", stackTrace);
				// Parent and push happen last, after every attribute is set; Cleanup reverses the
				// push and clears this parent link.
				handler.errorItem.AddParent(currentInput);
				context.PushInput(handler.errorItem);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pops the input and calls RemoveAttributes(null) and ClearParents on the reused error
		/// item. errorItem is dereferenced without a check, and PopInput removes whatever is on
		/// top, so this must only follow a true result from HandleException.
		/// </summary>
		public static void Cleanup(ExceptionHandler handler, RequestContext context)
		{
			context.PopInput();
			handler.errorItem.RemoveAttributes(null);
			handler.errorItem.ClearParents();
		}

		/// <summary>
		/// Must be called before Execute, since Execute reads pendingError.
		/// </summary>
		public void SetPendingError(ProviderException error)
		{
			caught = false;
			pendingError = error;
		}

		public string GetName()
		{
			return keywordName;
		}

		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitCatch((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetName());
		}

		/// <summary>
		/// Emits code that mirrors Execute: a MIRORELCatchKeyWord built from the name and
		/// codeTemplate, then an if guarded by the caughtEx variable. Once one catch sets caughtEx,
		/// later catches emitted against the same variable skip their body. Inside, the children go
		/// into a try block whose finally calls MIRORELCatchKeyWord.Cleanup.
		/// </summary>
		private void EmitCatch(DefaultCodeBuilder builder)
		{
			if (element != null)
			{
				builder.WriteCommentRef(element).NewLine();
			}
			string handlerVariable = builder.DeclareVariable("MIRORELCatchKeyWord", new object[]
			{
				this.GetName(),
				codeTemplate
			});
			builder.EndStatement();
			// The exr and context variable names come from the builder, so they must refer to the
			// variables that the surrounding emitted code declares.
			builder.WriteFormat("if (!" + builder.GetVariableName("caughtEx") + " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ", new string[]
			{
				handlerVariable,
				builder.GetVariableName("exr"),
				builder.GetContextVariable()
			}).Write("{").NewLine().Indent();
			builder.Write(builder.GetVariableName("caughtEx")).Write(" = true").EndStatement();
			builder.Write("try {").NewLine().Indent();
			ItemEnumerator children = element.w().k();
			while (children.lA())
			{
				BaseTag child = (BaseTag)((ElementNode)children.lV()).eda;
				if (child != null)
				{
					child.Emit(builder);
				}
			}
			// This Outdent and the two below close the try, the finally and the if in that order;
			// dropping one leaves the generated braces unbalanced.
			builder.Outdent().Write("} finally {").NewLine().Indent();
			builder.WriteFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})", new string[]
			{
				handlerVariable,
				builder.GetContextVariable()
			}).EndStatement();
			builder.Outdent().Write("}").NewLine();
			builder.Outdent().Write("}").NewLine();
		}

		internal static KeywordDescriptor Keyword = new KeywordDescriptor("catch", "mirorel:catch", "api:catch", "arc:catch", System.Array.Empty<string>());
	}

	internal sealed partial class ReturnKeyword : ConditionalElement
	{
		private string keywordName;

		/// <summary>
		/// Alternative to attr: when it is set, the check tests this template's evaluated text
		/// instead of the inherited attribute condition.
		/// </summary>
		private FormatTemplate valueTemplate;

		/// <summary>
		/// Attribute names are compared case-insensitively. Exactly one of attr and value must be
		/// present, and the constructor rejects both or neither.
		/// </summary>
		public ReturnKeyword(ElementNode node)
		{
			Source = node;
			keywordName = Keyword.GetKeyFor(node);
			this.ElseBranch = null;
			ItemEnumerator attributes = Source.ecv.k();
			while (attributes.lA())
			{
				ConfigAttribute attribute = (ConfigAttribute)attributes.lV();
				string name = attribute.GetName();
				string value = attribute.GetValue();
				if (StringHelper.EqualsIgnoreCase(name, "attr"))
				{
					AttributeValue = new FormatTemplate(value, Source);
				}
				else if (StringHelper.EqualsIgnoreCase(name, "item"))
				{
					ItemValue = new FormatTemplate(value, Source);
				}
				else if (StringHelper.EqualsIgnoreCase(name, "action"))
				{
					Action = value;
				}
				else if (StringHelper.EqualsIgnoreCase(name, "value"))
				{
					valueTemplate = new FormatTemplate(value, Source);
				}
				else
				{
					throw new ScriptException(keywordName, "Unknown attribute " + name + ".", Source);
				}
			}
			// Operator is always hasvalue; no attribute changes it, and it is passed into the
			// emitted constructor.
			this.Operator = "hasvalue";
			if (AttributeValue == null && valueTemplate == null)
			{
				throw new ScriptException(keywordName, "Attribute 'attr' or 'value' must be specified for " + keywordName + ".", Source);
			}
			if (valueTemplate != null && AttributeValue != null)
			{
				throw new ScriptException(keywordName, "If 'value' is specified 'attr' may not be specfied in " + keywordName + ".", Source);
			}
		}

		protected internal override bool Matches(RequestContext context)
		{
			return EvaluateCheck(this, context);
		}

		/// <summary>
		/// Without a value template, the inherited ConditionalElement evaluation decides. Otherwise
		/// only null, "" and a case-insensitive "false" fail: "False" gives false, while "0" or
		/// "no" give true.
		/// </summary>
		public static bool EvaluateCheck(ReturnKeyword keyword, RequestContext context)
		{
			if (keyword.valueTemplate == null)
			{
				return ConditionalElement.Evaluate(keyword, context);
			}
			string result = keyword.valueTemplate.Evaluate(context);
			return result != null && !result.Equals("") && !StringHelper.EqualsIgnoreCase(result, "false");
		}

		public override string GetName()
		{
			return keywordName;
		}

		/// <summary>
		/// Writes "if (MIRORELCheckKeyWord.Exec(" plus the constructor and context, and leaves the
		/// block open with one extra indent level.
		/// </summary>
		protected internal override void WriteOpen(DefaultCodeBuilder builder)
		{
			builder.Write("if (MIRORELCheckKeyWord.Exec(");
			// These arguments are positional, so their order must match the MIRORELCheckKeyWord
			// constructor that the emitted code calls.
			builder.WriteConstructor("MIRORELCheckKeyWord", new object[]
			{
				this.GetName(),
				ItemValue,
				AttributeValue,
				this.Operator,
				this.ValueExpression,
				ExpressionAttribute,
				Action,
				valueTemplate
			}).Write(", ");
			builder.WriteContext().Write(")) {").NewLine().Indent();
		}

		internal static KeywordDescriptor Keyword = new KeywordDescriptor("check", "mirorel:check", "api:check", "arc:check", System.Array.Empty<string>());
	}

	internal sealed class NameValuePair2
	{
		private string name;

		private string value;

		private bool flagged;

		public bool IsFlagged()
		{
			return flagged;
		}

		public bool MatchesName(string other)
		{
			return ByteCodec.j(name, other);
		}

		public string GetName()
		{
			return name;
		}

		public string GetValue()
		{
			return value;
		}

		/// <summary>
		/// Lower-cases and trims before matching, so " YES " gives true and "0" gives false.
		/// Anything else, including an empty string, throws ExceptionFormatter with code 202 and
		/// the name and raw value in the message.
		/// </summary>
		public bool ParseBool()
		{
			string normalized = value.ToLower().Trim();
			if (normalized.Equals("1") || normalized.Equals("yes") || normalized.Equals("true"))
			{
				return true;
			}
			if (normalized.Equals("0") || normalized.Equals("no") || normalized.Equals("false"))
			{
				return false;
			}
			throw new ExceptionFormatter(202, "Error parsing boolean value \"" + name + "\": [" + value + "]");
		}
	}

	internal sealed partial class OperationContext : ConnectionProperties
	{
		/// <summary>
		/// Receiver of Publish; when it is null, Publish throws instead of sending.
		/// </summary>
		private IFeedBase callback;

		private RequestContext context;

		/// <summary>
		/// Wraps the context's current input; unlike scratch and output it is not marked writable.
		/// </summary>
		private MirorelItemAdapter input;

		/// <summary>
		/// Writable wrapper of the context's current data item; RunQuery passes its record as the
		/// data record.
		/// </summary>
		private MirorelItemAdapter output;

		/// <summary>
		/// Writable wrapper of the context's current output; SetProperty writes here, and Publish
		/// sends and then clears it.
		/// </summary>
		private MirorelItemAdapter scratch;

		/// <summary>
		/// An adapter stays null when the context has no matching item, so members that use it,
		/// such as GetStringProperty or Publish, need that item to exist.
		/// </summary>
		public OperationContext(RequestContext requestContext)
		{
			context = requestContext;
			AttributeItem item = requestContext.GetCurrentOutput();
			if (item != null)
			{
				scratch = new MirorelItemAdapter(item);
				scratch.SetWritable(true);
			}
			item = requestContext.GetCurrentInput();
			if (item != null)
			{
				input = new MirorelItemAdapter(item);
			}
			item = requestContext.GetCurrentData();
			if (item != null)
			{
				output = new MirorelItemAdapter(item);
				output.SetWritable(true);
			}
			callback = requestContext.GetCurrentCallback();
		}

		/// <summary>
		/// Marks the given scratch and output adapters writable, so neither may be null.
		/// </summary>
		public OperationContext(RequestContext requestContext, MirorelItemAdapter inputItem, MirorelItemAdapter scratchItem, MirorelItemAdapter outputItem, IFeedBase feedCallback)
		{
			context = requestContext;
			scratch = scratchItem;
			scratch.SetWritable(true);
			input = inputItem;
			output = outputItem;
			output.SetWritable(true);
			callback = feedCallback;
		}

		/// <summary>
		/// Runs the named operation with no input, handler or outputs.
		/// </summary>
		public void CallOperation(string operation)
		{
			if (operation == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			context.ExecuteNamed(operation, null, null, null, null);
		}

		public void CallOperation(OperationBase operation)
		{
			if (operation == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			context.ExecuteCallable(operation, null, null, null, null);
		}

		public void StartAsync(string operation)
		{
			StartAsyncCore(operation, null, null, null, null);
		}

		public void InvokeWithItem(OperationBase operation, DataRow2 inputItem)
		{
			InvokeCore(null, operation, inputItem);
		}

		public void InvokeWithItem(string operation, DataRow2 inputItem)
		{
			InvokeCore(operation, null, inputItem);
		}

		/// <summary>
		/// A null input becomes an empty item, and any input that is not a MirorelItemAdapter is
		/// rejected, because the context needs its underlying record. When both a name and an
		/// object are given, the name wins.
		/// </summary>
		public void InvokeCore(string operationName, OperationBase operation, DataRow2 inputItem)
		{
			MirorelItemAdapter adapter = null;
			if (operationName == null && operation == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			if (inputItem == null)
			{
				inputItem = new MirorelItemAdapter(new AttributeItem());
			}
			if (inputItem is MirorelItemAdapter)
			{
				adapter = (MirorelItemAdapter)inputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			if (operationName != null)
			{
				context.ExecuteNamed(operationName, adapter.GetRecord(), null, null, null);
			}
			else
			{
				context.ExecuteCallable(operation, adapter.GetRecord(), null, null, null);
			}
		}

		public void StartAsyncWithInput(string operation, DataRow2 inputItem)
		{
			StartAsyncCore(operation, inputItem, null, null, null);
		}

		public void InvokeWithCallback(string operation, DataRow2 inputItem, FeedSink sink)
		{
			InvokeWithCallbackCore(operation, null, inputItem, sink);
		}

		public void InvokeWithCallback(OperationBase operation, DataRow2 inputItem, FeedSink sink)
		{
			InvokeWithCallbackCore(null, operation, inputItem, sink);
		}

		/// <summary>
		/// Same checks as InvokeCore, but the sink is wrapped in a CacheTagHandler that is passed
		/// to the context as the handler.
		/// </summary>
		public void InvokeWithCallbackCore(string operationName, OperationBase operation, DataRow2 inputItem, FeedSink sink)
		{
			MirorelItemAdapter adapter = null;
			CacheTagHandler handler = null;
			if (operationName == null && operation == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			if (inputItem == null)
			{
				inputItem = new MirorelItemAdapter(new AttributeItem());
			}
			if (inputItem is MirorelItemAdapter)
			{
				adapter = (MirorelItemAdapter)inputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			handler = new CacheTagHandler(sink);
			if (operationName != null)
			{
				context.ExecuteNamed(operationName, adapter.GetRecord(), handler, null, null);
			}
			else
			{
				context.ExecuteCallable(operation, adapter.GetRecord(), handler, null, null);
			}
		}

		public void StartAsyncWithCallback(string operation, DataRow2 inputItem, FeedSink sink)
		{
			StartAsyncCore(operation, inputItem, sink, null, null);
		}

		public void InvokeWithOutput(string operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem)
		{
			InvokeWithOutputCore(operation, null, inputItem, sink, outputItem);
		}

		public void InvokeWithOutput(OperationBase operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem)
		{
			InvokeWithOutputCore(null, operation, inputItem, sink, outputItem);
		}

		/// <summary>
		/// Missing outputs are created already writable. An adapter that was never marked writable,
		/// such as the input built by the first constructor, is rejected as an output.
		/// </summary>
		public void InvokeWithOutputCore(string operationName, OperationBase operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem)
		{
			MirorelItemAdapter inputAdapter = null;
			MirorelItemAdapter outputAdapter = null;
			if (operationName == null && operation == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			if (inputItem == null)
			{
				inputItem = new MirorelItemAdapter(new AttributeItem());
			}
			if (outputItem == null)
			{
				outputItem = new MirorelItemAdapter(new AttributeItem());
				((MirorelItemAdapter)outputItem).SetWritable(true);
			}
			if (inputItem is MirorelItemAdapter)
			{
				inputAdapter = (MirorelItemAdapter)inputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			if (outputItem is MirorelItemAdapter)
			{
				outputAdapter = (MirorelItemAdapter)outputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			if (!outputAdapter.IsWritable())
			{
				throw new ProviderException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			CacheTagHandler handler = null;
			handler = new CacheTagHandler(sink);
			if (operationName != null)
			{
				context.ExecuteNamed(operationName, inputAdapter.GetRecord(), handler, outputAdapter.GetRecord(), null);
			}
			else
			{
				context.ExecuteCallable(operation, inputAdapter.GetRecord(), handler, outputAdapter.GetRecord(), null);
			}
		}

		public void StartAsyncWithOutput(string operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem)
		{
			StartAsyncCore(operation, inputItem, sink, outputItem, null);
		}

		public void InvokeWithTwoOutputs(string operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem, DataRow2 secondOutputItem)
		{
			InvokeWithTwoOutputsCore(operation, null, inputItem, sink, outputItem, secondOutputItem);
		}

		/// <summary>
		/// Applies the output rules of InvokeWithOutputCore to both outputs and checks each one
		/// separately before anything runs.
		/// </summary>
		public void InvokeWithTwoOutputsCore(string operationName, OperationBase operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem, DataRow2 secondOutputItem)
		{
			MirorelItemAdapter inputAdapter = null;
			MirorelItemAdapter outputAdapter = null;
			MirorelItemAdapter secondOutputAdapter = null;
			if (operationName == null && operation == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			if (inputItem == null)
			{
				inputItem = new MirorelItemAdapter(new AttributeItem());
			}
			if (outputItem == null)
			{
				outputItem = new MirorelItemAdapter(new AttributeItem());
				((MirorelItemAdapter)outputItem).SetWritable(true);
			}
			if (secondOutputItem == null)
			{
				secondOutputItem = new MirorelItemAdapter(new AttributeItem());
				((MirorelItemAdapter)secondOutputItem).SetWritable(true);
			}
			if (inputItem is MirorelItemAdapter)
			{
				inputAdapter = (MirorelItemAdapter)inputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			if (outputItem is MirorelItemAdapter)
			{
				outputAdapter = (MirorelItemAdapter)outputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			if (secondOutputItem is MirorelItemAdapter)
			{
				secondOutputAdapter = (MirorelItemAdapter)secondOutputItem;
			}
			else
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			if (!outputAdapter.IsWritable())
			{
				throw new ProviderException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			if (!secondOutputAdapter.IsWritable())
			{
				throw new ProviderException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			CacheTagHandler handler = null;
			handler = new CacheTagHandler(sink);
			if (operationName != null)
			{
				context.ExecuteNamed(operationName, inputAdapter.GetRecord(), handler, outputAdapter.GetRecord(), secondOutputAdapter.GetRecord());
			}
			else
			{
				context.ExecuteCallable(operation, inputAdapter.GetRecord(), handler, outputAdapter.GetRecord(), secondOutputAdapter.GetRecord());
			}
		}

		/// <summary>
		/// Unlike the synchronous paths, null items stay null rather than becoming empty items.
		/// Items are cast to MirorelItemAdapter without a type test, only a name is accepted, and
		/// Dispatch receives the sink unwrapped.
		/// </summary>
		public void StartAsyncCore(string operation, DataRow2 inputItem, FeedSink sink, DataRow2 outputItem, DataRow2 secondOutputItem)
		{
			if (operation == null)
			{
				throw new ProviderException("mirorel:callasync", "The operation must be specified.");
			}
			AttributeItem inputRecord = null;
			AttributeItem outputRecord = null;
			AttributeItem secondOutputRecord = null;
			if (inputItem != null)
			{
				inputRecord = ((MirorelItemAdapter)inputItem).GetRecord();
			}
			if (outputItem != null)
			{
				outputRecord = ((MirorelItemAdapter)outputItem).GetRecord();
			}
			if (secondOutputItem != null)
			{
				secondOutputRecord = ((MirorelItemAdapter)secondOutputItem).GetRecord();
			}
			if (outputItem != null && !((MirorelItemAdapter)outputItem).IsWritable())
			{
				throw new ProviderException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			if (secondOutputItem != null && !((MirorelItemAdapter)secondOutputItem).IsWritable())
			{
				throw new ProviderException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			context.Dispatch(operation, inputRecord, sink, outputRecord, secondOutputRecord);
		}

		public void RemoveProperty(string name)
		{
			scratch.DeleteAttribute(name);
		}

		public DataRow2 CreateItem()
		{
			MirorelItemAdapter item = new MirorelItemAdapter(new AttributeItem());
			item.SetWritable(true);
			return item;
		}

		public RequestContext GetContext()
		{
			return context;
		}

		/// <summary>
		/// The FeedCollector is built from the context, the string from hostCallbacks.H() and the
		/// operation name, and RunQuery then executes it.
		/// </summary>
		public DataRow2[] QueryItems(string operation, DataRow2 inputItem)
		{
			FeedCollector collector = new FeedCollector(context, (string)context.hostCallbacks.H(), operation);
			return RunQuery(collector, inputItem, null);
		}

		public DataRow2[] QueryItemsWithInput(string operation, DataRow2 inputItem, DataRow2 outputItem)
		{
			FeedCollector collector = new FeedCollector(context, (string)context.hostCallbacks.H(), operation);
			return RunQuery(collector, inputItem, outputItem);
		}

		public string GetStringProperty(string name)
		{
			return input.GetString(name);
		}

		public string GetFormattedString(string name, int index)
		{
			return input.GetStringAt(name, index);
		}

		/// <summary>
		/// Returns input.GetCount(name), not a parsed number.
		/// </summary>
		public int GetIntProperty(string name)
		{
			return input.GetCount(name);
		}

		public DataRow2 GetInputItem()
		{
			return input;
		}

		public DataRow2 GetOutputItem()
		{
			return output;
		}

		public DataRow2 GetScratchItem()
		{
			return scratch;
		}

		/// <summary>
		/// A null value gives null; any other value is resolved against the context through
		/// MirorelUtils.ResolvePath.
		/// </summary>
		public string ExpandValue(string value)
		{
			if (value == null)
			{
				return null;
			}
			return MirorelUtils.ResolvePath(context, value);
		}

		/// <summary>
		/// Sends the scratch record to the callback, duplicating it first when context.options.u is
		/// set. The finally calls RemoveProperty("*") whether or not the callback throws.
		/// </summary>
		public void Publish()
		{
			if (callback == null)
			{
				throw new ProviderException("mirorel:push", "Callback can't be null.");
			}
			try
			{
				AttributeItem record = scratch.GetRecord();
				if (context.options.u)
				{
					record = AttributeItem.Duplicate(record, true);
				}
				callback.xh(context, record);
			}
			finally
			{
				RemoveProperty("*");
			}
		}

		/// <summary>
		/// Sets rss:title and rss:description on the scratch item, then publishes it like any other
		/// record.
		/// </summary>
		public void PublishWithTitle(string title, string description)
		{
			scratch.SetText("rss:title", title);
			scratch.SetText("rss:description", description);
			Publish();
		}

		public void SetProperty(string name, string value)
		{
			scratch.SetText(name, value);
		}

		/// <summary>
		/// Writes value as text at position index of name on the scratch item.
		/// </summary>
		public void SetIntProperty(string name, string value, int index)
		{
			scratch.SetTextAt(name, value, index);
		}

		public object GetRawProperty(string name)
		{
			return context.GetService(name);
		}

		public object GetRawValue(string name)
		{
			return context.GetObject(name);
		}

		public void SetRawProperty(string name, object value)
		{
			context.SetObject(name, value);
		}

		public DataRow2[] QueryItems(OperationBase operation, DataRow2 inputItem)
		{
			FeedCollector collector = new FeedCollector(context, (string)context.hostCallbacks.H(), operation);
			return RunQuery(collector, inputItem, null);
		}

		public DataRow2[] QueryItemsWithInput(OperationBase operation, DataRow2 inputItem, DataRow2 outputItem)
		{
			FeedCollector collector = new FeedCollector(context, (string)context.hostCallbacks.H(), operation);
			return RunQuery(collector, inputItem, outputItem);
		}

		/// <summary>
		/// Creates one adapter per result record, in result order, so an empty result gives an
		/// empty array. The data record comes from output, the context's current data item, not
		/// from the caller.
		/// </summary>
		private DataRow2[] RunQuery(FeedCollector collector, DataRow2 inputItem, DataRow2 outputItem)
		{
			AttributeItem inputRecord = null;
			if (inputItem != null)
			{
				inputRecord = ((MirorelItemAdapter)inputItem).GetRecord();
			}
			AttributeItem outputRecord = null;
			if (outputItem != null)
			{
				outputRecord = ((MirorelItemAdapter)outputItem).GetRecord();
			}
			AttributeItem dataRecord = null;
			if (output != null)
			{
				dataRecord = output.GetRecord();
			}
			ObjectList results = context.RunCommand(collector, inputRecord, outputRecord, dataRecord);
			DataRow2[] rows = new DataRow2[results.GetCount()];
			for (int index = 0; index < results.GetCount(); index++)
			{
				rows[index] = new MirorelItemAdapter((AttributeItem)results.Fetch(index));
			}
			return rows;
		}

		/// <summary>
		/// Hands this context, the operation and the input to MirorelEnumerable, which the caller
		/// receives as a DisposableResource.
		/// </summary>
		public DisposableResource CreateLazyResult(OperationBase operation, DataRow2 inputItem)
		{
			return new MirorelEnumerable(this, operation, inputItem);
		}

		public DisposableResource CreateLazyResult(string operation, DataRow2 inputItem)
		{
			return new MirorelEnumerable(this, operation, inputItem);
		}
	}

	internal sealed class StopException : ScriptException
	{
		public StopException(ElementNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node)
		{
		}
	}

	internal sealed partial class SwitchKeyword : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		private string keywordName;

		private ElementNode element;

		/// <summary>
		/// Any attribute on the node is rejected at construction.
		/// </summary>
		public SwitchKeyword(ElementNode node)
		{
			element = node;
			keywordName = Keyword.GetKeyFor(node);
			if (node.ecv != null && node.ecv.P() != 0)
			{
				throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", element);
			}
		}

		/// <summary>
		/// Always throws StopException after sending the enter notification; the finally still
		/// sends the exit notification.
		/// </summary>
		public void Execute(RequestContext context)
		{
			context.SetStage(element.p);
			context.NotifyEnter((BaseTag)this);
			try
			{
				throw new StopException(element);
			}
			finally
			{
				context.NotifyExit((BaseTag)this);
			}
		}

		public string GetName()
		{
			return keywordName;
		}

		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitCode((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetName());
		}

		private void EmitCode(DefaultCodeBuilder builder)
		{
			if (element != null)
			{
				builder.WriteCommentRef(element).NewLine();
			}
			// The emitted code throws MIRORELContinueException rather than StopException.
			builder.Write("throw new MIRORELContinueException(null)").EndStatement();
		}

		internal static KeywordDescriptor Keyword = new KeywordDescriptor("continue", "mirorel:continue", "api:continue", "arc:continue", System.Array.Empty<string>());
	}

	internal sealed class DocumentInfo
	{
		/// <summary>
		/// All string fields start as empty strings, and items starts as a new synchronized table.
		/// </summary>
		public string prefix = "";

		public string suffix = "";

		public string namespaceName = "";

		public string label = "";

		public string comment = "";

		public string url = "";

		public string author = "";

		public string category = "";

		public string notes = "";

		public string extra = "";

		public string summary = "";

		public string tag = "";

		public SynchronizedHashtable items = new SynchronizedHashtable();

		public DocumentInfo()
		{
		}
	}

	internal sealed class MirorelAbortException : ProviderException
	{
		internal MirorelAbortException() : base("mirorel:item", "This item cannot be modified.")
		{
		}
	}

	internal class ScriptException : ProviderException
	{
		internal int lineNumber;

		internal ElementNode element;

		/// <summary>
		/// The reported line is node.p minus node.edb.ecq: with p = 42 and ecq = 10 the text ends
		/// "Line: 32". It stays empty when the node or node.edb.A is null.
		/// </summary>
		private static string FormatLocation(ElementNode node)
		{
			string location = "";
			if (node != null && node.edb.A != null)
			{
				location = "\n File: " + MirorelUtils.GetResolvedFileName(node.edb.A) + "\n Line: " + (node.p - node.edb.ecq);
			}
			return location;
		}

		internal string filePath = "";

		/// <summary>
		/// Stores the location twice: as text passed to G, and as the filePath and lineNumber
		/// fields. Without a node these keep their defaults, an empty path and 0.
		/// </summary>
		internal ScriptException(string code, string message, ElementNode node) : base(code, message)
		{
			this.G(FormatLocation(node));
			if (node != null && node.edb != null)
			{
				filePath = MirorelUtils.GetResolvedFileName(node.edb.A);
				lineNumber = node.p - node.edb.ecq;
			}
			element = node;
		}
	}

	internal sealed class MirorelSilentException : ProviderException
	{
		/// <summary>
		/// Builds a new exception from inner's G() and P() and passes inner.Q() to G; inner is not
		/// kept as the InnerException.
		/// </summary>
		internal MirorelSilentException(ProviderException inner) : base(inner.G(), inner.P())
		{
			this.G(inner.Q());
		}
	}

	internal sealed partial class ExceptionFormatter : System.Exception
	{
		private int code;

		public static string GetMessage(System.Exception ex)
		{
			return ex.Message;
		}

		/// <summary>
		/// Code precedence: an ExceptionFormatter's own code, then a SocketException's
		/// SocketErrorCode cast to int, otherwise 700.
		/// </summary>
		private static int GetCodeFor(System.Exception ex)
		{
			if (ex is ExceptionFormatter)
			{
				return ((ExceptionFormatter)ex).GetErrorCode();
			}
			if (ex is System.Net.Sockets.SocketException)
			{
				return (int)((System.Net.Sockets.SocketException)ex).SocketErrorCode;
			}
			return 700;
		}

		private static string GetDefaultMessage(System.Exception ex)
		{
			if (ex is ExceptionFormatter)
			{
				return ((ExceptionFormatter)ex).GetErrorMessage();
			}
			return "System error: " + GetMessage(ex);
		}

		public ExceptionFormatter(System.Exception inner, int errorCode, string message) : base(message, inner)
		{
			code = errorCode;
		}

		public ExceptionFormatter(int errorCode, string message) : this((System.Exception)null, errorCode, message)
		{
		}

		public ExceptionFormatter(System.Exception inner, string message) : this(inner, GetCodeFor(inner), message)
		{
		}

		/// <summary>
		/// For a non-ExceptionFormatter, the message becomes "System error: " plus inner.Message,
		/// and the code comes from GetCodeFor.
		/// </summary>
		public ExceptionFormatter(System.Exception inner) : this(inner, GetDefaultMessage(inner))
		{
		}

		public int GetErrorCode()
		{
			return code;
		}

		public string GetErrorMessage()
		{
			return Message;
		}
	}

	internal sealed partial class ConfigAttribute : IMarkup
	{
		internal string name;

		internal string namespaceUri;

		internal string prefix;

		internal string value;

		public ConfigAttribute(string attributeName, string uri, string attributePrefix, string attributeValue)
		{
			name = attributeName;
			namespaceUri = uri;
			this.prefix = attributePrefix;
			value = attributeValue;
		}

		/// <summary>
		/// Starts every field as an empty string, so ToString and Equals can compare and
		/// concatenate without null checks.
		/// </summary>
		public ConfigAttribute()
		{
			name = "";
			namespaceUri = "";
			this.prefix = "";
			value = "";
		}

		public string GetName()
		{
			return name;
		}

		public string GetPrefix()
		{
			return this.prefix;
		}

		public string GetValue()
		{
			return value;
		}

		/// <summary>
		/// A colon after the first character means the name is compared as prefix:name, so
		/// "mirorel:code" matches prefix mirorel and name code. A leading colon or no colon compares the
		/// local name only.
		/// </summary>
		public bool MatchesQualifiedName(string qualifiedName)
		{
			if (qualifiedName.IndexOf(':') > 0)
			{
				return qualifiedName.Equals(this.prefix + ":" + name);
			}
			return qualifiedName.Equals(name);
		}

		/// <summary>
		/// A string argument compares by qualified name. Another attribute compares by namespace
		/// URI and local name, ignoring prefix and value.
		/// </summary>
		public override bool Equals(object other)
		{
			if (other is string)
			{
				return MatchesQualifiedName((string)other);
			}
			if (other is ConfigAttribute)
			{
				ConfigAttribute attribute = (ConfigAttribute)other;
				return namespaceUri.Equals(attribute.namespaceUri) && name.Equals(attribute.name);
			}
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Example: prefix x, name a and value b give x:a="b". A value such as a"b switches the
		/// quotes to single ones, giving a='a"b'.
		/// </summary>
		public override string ToString()
		{
			TextBuilder text = new TextBuilder();
			if (this.prefix.Length > 0)
			{
				text.Append(this.prefix + ":");
			}
			char quote = value.IndexOf('"') > 0 ? '\'' : '"';
			text.Append(name + "=" + quote + value + quote);
			return text.ToString();
		}

		/// <summary>
		/// MemberwiseClone copies the four field references into a new attribute.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
