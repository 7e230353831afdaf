/*
 * Implements four script keywords and a feed item collector. Each keyword's constructor reads its
 * element's attributes into fields, usually FormatTemplate objects that are evaluated later
 * against a RequestContext. Each keyword can then either run directly through Execute, which
 * brackets the work with context stage, enter, error and exit notifications, or write source text
 * for the same behaviour through GenerateCode with a DefaultCodeBuilder. Print writes evaluated
 * text to the context streams. Push hands an item to the current callback. Render loads and
 * applies a template in a child context with catch and finally handling. Restrict decides whether
 * the request is authorized, with the option of external lookups.
 */
using System;
using System.IO;
namespace SqlFunctions
{
	/// <summary>
	/// The print keyword. The element's own text is collected into content and is emitted either
	/// as-is or after template evaluation.
	/// </summary>
	internal sealed class PrintKeyword : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
		/// <summary>
		/// The element text is appended before attributes are read, so content always starts with
		/// it. Only printtofeed and literal are accepted. Any other attribute aborts construction
		/// with a ScriptException, and the two flags become true only when their value lowercases
		/// to "true".
		/// </summary>
		public PrintKeyword(ElementNode element)
		{
			this.element = element;
			this.keywordName = PrintKeyword.Definition.GetKeyFor(element);
			this.content.oS(this.element.S);
			for (ItemEnumerator enumerator = this.element.ecv.k(); enumerator.lA(); )
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.lV();
				string text = attribute.f();
				string text2 = attribute.k();
				if (StringHelper.n(text, "printtofeed") && text2.ToLower().Equals("true"))
				{
					this.printToFeed = true;
				}
				else if (StringHelper.n(text, "literal") && text2.ToLower().Equals("true"))
				{
					this.isLiteral = true;
				}
				else
				{
					throw new ScriptException(this.GetKeywordName(), "Unknown attribute \"" + text + "\".", this.element);
				}
			}
		}

		/// <summary>
		/// Extra text appended here joins the element text, so it becomes part of what
		/// GetOutputText renders.
		/// </summary>
		internal void AppendOutput(string text)
		{
			this.content.oS(text);
		}

		/// <summary>
		/// The enter and exit notifications always pair through the finally block. Provider errors
		/// are reported to the context first and then rethrown unchanged.
		/// </summary>
		public void Execute(RequestContext context)
		{
			context.SetStage(this.element.p);
			context.NotifyEnter(this);
			try
			{
				PrintKeyword.EmitOutput(this, context);
			}
			catch (ProviderException ex)
			{
				context.NotifyError(this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit(this);
			}
		}

		/// <summary>
		/// The same bytes can go to two streams. They always go to GetInputStream when it exists,
		/// and they also go to the inputStream field when printToFeed is set. Null output writes
		/// nothing. Any failure, including a stream write error, is rethrown as a ScriptException
		/// tied to this element.
		/// </summary>
		public static void EmitOutput(PrintKeyword keyword, RequestContext context)
		{
			try
			{
				// NullMarker.PrintsInDefaultEncoding selects which ByteCodec conversion
				// GetOutputBytes uses.
				byte[] array = PrintKeyword.GetOutputBytes(keyword, context, NullMarker.PrintsInDefaultEncoding);
				if (array != null)
				{
					DataStream stream = context.GetInputStream();
					if (stream != null)
					{
						stream.WI(array);
					}
					if (keyword.printToFeed && context.inputStream != null)
					{
						context.inputStream.WI(array);
					}
				}
			}
			catch (Exception ex)
			{
				throw new ScriptException(keyword.GetKeywordName(), ExceptionFormatter.H(ex), keyword.element);
			}
		}

		/// <summary>
		/// Returns null only when GetOutputText yields null. The flag chooses between ByteCodec.v
		/// and ByteCodec.X for the conversion.
		/// </summary>
		internal static byte[] GetOutputBytes(PrintKeyword keyword, RequestContext context, bool useDefaultEncoding)
		{
			byte[] array = null;
			string text = PrintKeyword.GetOutputText(keyword, context);
			if (text != null)
			{
				if (useDefaultEncoding)
				{
					array = ByteCodec.v(text);
				}
				else
				{
					array = ByteCodec.X(text);
				}
			}
			return array;
		}

		/// <summary>
		/// Literal mode returns the stored text untouched. Otherwise a FormatTemplate is built on
		/// the first call and cached in the template field, so any text appended after that first
		/// evaluation is not seen by later runs.
		/// </summary>
		internal static string GetOutputText(PrintKeyword keyword, RequestContext context)
		{
			string text = "";
			if (keyword.isLiteral)
			{
				text = keyword.content.ToString();
			}
			else
			{
				if (keyword.template == null)
				{
					keyword.template = new FormatTemplate(keyword.content.ToString(), keyword.element, false);
				}
				text = keyword.template.Evaluate(context);
			}
			return text;
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		/// <summary>
		/// Only DefaultCodeBuilder can emit this keyword. Any other builder is told, through
		/// Unsupported, that the keyword name is not supported.
		/// </summary>
		public void GenerateCode(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetKeywordName());
		}

		/// <summary>
		/// The generated statement constructs a print object from the keyword name, the text,
		/// printToFeed and the literal flag, and passes the context to Exec.
		/// </summary>
		private void GenerateExec(DefaultCodeBuilder builder)
		{
			builder.WriteComment(this.content.ToString()).NewLine();
			TextBuilder text = this.content;
			bool literal = this.isLiteral;
			// A template with no formatters is evaluated once here with a null context, and its
			// result is then emitted as literal text. This means the generated code does no
			// template work at run time.
			if (!literal)
			{
				FormatTemplate formatTemplate = new FormatTemplate(text.ToString(), this.element, false);
				if (!formatTemplate.HasFormatters())
				{
					builder.WriteComment("No Dynamic content, the compiled code is optimized.").NewLine();
					literal = true;
					text = new TextBuilder(formatTemplate.Evaluate(null));
				}
			}
			// Text whose P() value is at most 32768 is emitted as one quoted constructor argument.
			// Larger text is built in a generated buffer variable, one chunk at a time.
			if (text.P() <= 32768)
			{
				builder.Write("MIRORELPrintKeyWord.Exec(");
				builder.WriteConstructor("MIRORELPrintKeyWord", new object[]
				{
					this.GetKeywordName(),
					text.ToString(),
					this.printToFeed,
					literal
				}).Write(", ");
				builder.WriteContext().Write(")").EndStatement();
				return;
			}
			// The SessionState carries the buffer variable's name, so the constructor argument
			// refers to the variable instead of a literal.
			SessionState state = new SessionState();
			state.Text = builder.CreateVariable("buffer");
			builder.Write("String ").Write(state.Text).Write(" = \"\"").EndStatement();
			// Chunks step by 32768. For example, if P() gives 70000, the loop emits appends for
			// the ranges starting at 0, 32768 and 65536, and the last range ends at 70000 because
			// of Math.Min.
			for (int i = 0; i < text.P(); i += 32768)
			{
				builder.Write(state.Text).Write(" += ").WriteQuoted(StringHelper.d(text, i, Math.Min(text.P(), i + 32768))).EndStatement();
			}
			builder.Write("MIRORELPrintKeyWord.Exec(");
			builder.WriteConstructor("MIRORELPrintKeyWord", new object[]
			{
				this.GetKeywordName(),
				state,
				this.printToFeed,
				literal
			}).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}

		/// <summary>
		/// The descriptor is shared by all instances, and GetKeyFor uses it to derive keywordName
		/// from the element.
		/// </summary>
		internal static KeywordDescriptor Definition = new KeywordDescriptor("print", "mirorel:print", "api:print", "arc:print", new string[0]);

		private string keywordName;

		/// <summary>
		/// Cache filled lazily by GetOutputText. It stays null in literal mode.
		/// </summary>
		private FormatTemplate template;

		internal bool isLiteral;

		private ElementNode element;

		internal bool printToFeed;

		private TextBuilder content = new TextBuilder();
	}

	/// <summary>
	/// The push keyword. It resolves an item, or falls back to the current output, and passes it to
	/// the context's current callback, with an optional meta item made available while the callback
	/// runs.
	/// </summary>
	internal sealed class PushKeyword : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
		/// <summary>
		/// The item, title, meta and encoding attributes are matched by prefix or by
		/// StringHelper.n, and each becomes a FormatTemplate. Any other attribute throws. For
		/// example, "description" and "desc" both land in description because only the lowercase
		/// "desc" prefix is tested.
		/// </summary>
		public PushKeyword(ElementNode element)
		{
			this.element = element;
			this.keywordName = PushKeyword.Definition.GetKeyFor(element);
			for (ItemEnumerator enumerator = this.element.ecv.k(); enumerator.lA(); )
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.lV();
				string text = attribute.f();
				string text2 = attribute.k();
				if (StringHelper.n(text, "item"))
				{
					this.itemName = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "title"))
				{
					this.title = new FormatTemplate(text2, this.element);
				}
				else if (text.ToLower().StartsWith("desc"))
				{
					this.description = new FormatTemplate(text2, this.element);
				}
				else if (text.ToLower().StartsWith("meta"))
				{
					this.meta = new FormatTemplate(text2, this.element);
				}
				else if (text.ToLower().StartsWith("encod"))
				{
					this.encoding = new FormatTemplate(text2, this.element);
				}
				else
				{
					throw new ScriptException(this.GetKeywordName(), "Unknown attribute " + text + ".", this.element);
				}
			}
		}

		/// <summary>
		/// The same notification bracket as the other keywords: enter and exit always pair, and
		/// provider errors are reported before being rethrown.
		/// </summary>
		public void Execute(RequestContext context)
		{
			context.SetStage(this.element.p);
			context.NotifyEnter(this);
			try
			{
				PushKeyword.PushItem(this, context);
			}
			catch (ProviderException ex)
			{
				context.NotifyError(this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit(this);
			}
		}

		/// <summary>
		/// The steps run in a fixed order. First the encoding flag is evaluated, then the item is
		/// chosen, then the marker attribute is set, and then meta is pushed around the callback.
		/// The chosen item is stored on the keyword instance, so it survives until the next run
		/// replaces it.
		/// </summary>
		public static void PushItem(PushKeyword keyword, RequestContext context)
		{
			bool flag = false;
			// Only an encoding value that lowercases to this exact word sets the flag. Any other
			// value, or no encoding attribute, leaves the item unmarked.
			if (keyword.encoding != null && keyword.encoding.Evaluate(context).ToLower().Equals("evdefen"))
			{
				flag = true;
			}
			if (keyword.itemName != null)
			{
				// The name template is evaluated once for the lookup and again for the error
				// message, so both use the same rules against the same context.
				keyword.item = context.TryGetItem(keyword.itemName.Evaluate(context));
				if (keyword.item == null)
				{
					throw new ScriptException(keyword.GetKeywordName(), "No such item " + keyword.itemName.Evaluate(context), keyword.element);
				}
				// With read-only options, and with neither resource flag set, the callback
				// receives a duplicate. The original item then has every attribute removed through
				// the "*" pattern, so its data exists only in the copy.
				if (context.options.IsReadOnly && !ResourceSettings.GetFlag(40) && !ResourceSettings.GetFlag(41))
				{
					AttributeItem copy = AttributeItem.Duplicate(keyword.item, true);
					keyword.item.RemoveAttributes("*");
					keyword.item = copy;
				}
			}
			else
			{
				// Without an item attribute, the current output item is pushed.
				keyword.item = context.GetCurrentOutput();
			}
			if (flag)
			{
				keyword.item.ReplaceAttribute("_evdefen_description", "true");
			}
			AttributeItem metaItem = null;
			if (keyword.meta != null)
			{
				// An unknown meta name yields null. Nothing is pushed in that case, and no error
				// is raised.
				metaItem = context.TryGetItem(keyword.meta.Evaluate(context));
			}
			if (metaItem != null)
			{
				context.PushData(metaItem);
			}
			// The pop happens in finally and only when a push was made, so the data stack stays
			// balanced even if the callback throws.
			try
			{
				context.InvokeCurrentCallback(keyword.item);
			}
			finally
			{
				if (metaItem != null)
				{
					context.PopData();
				}
			}
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void GenerateCode(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetKeywordName());
		}

		/// <summary>
		/// The generated code calls Exec with a push object built from the raw templates. Child
		/// elements become an overriding execChildren method, and a push with no children gets a
		/// null argument.
		/// </summary>
		private void GenerateExec(DefaultCodeBuilder builder)
		{
			if (this.element != null)
			{
				builder.WriteCommentRef(this.element).NewLine();
			}
			builder.Write("MIRORELPushKeyWord.Exec(");
			builder.WriteConstructor("MIRORELPushKeyWord", new object[]
			{
				this.GetKeywordName(),
				this.itemName,
				this.title,
				this.description,
				this.meta,
				this.encoding
			});
			ObjectList children = this.element.w();
			if (children.GetCount() > 0)
			{
				// TrimTail(1) removes one trailing character of the constructor text. The
				// following writes then supply the closing parenthesis, together with a body or a
				// null slot.
				builder.TrimTail(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				// CreateContextVariable gives the method its own context parameter name.
				// ReleaseContextVariable after the children restores the outer name for the rest
				// of the statement.
				builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
				for (ItemEnumerator enumerator = children.CreateReader(); enumerator.lA(); )
				{
					// Each child element's attached tag writes its own code through WU, and
					// children without a tag are skipped.
					BaseTag child = (BaseTag)((ElementNode)enumerator.lV()).eda;
					if (child != null)
					{
						child.WU(builder);
					}
				}
				builder.Outdent().Write("}").NewLine();
				builder.ReleaseContextVariable();
				builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				builder.TrimTail(1).Write("/*#, null#*/)");
			}
			builder.Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}

		/// <summary>
		/// Shared descriptor from which each instance derives its keyword name.
		/// </summary>
		internal static KeywordDescriptor Definition = new KeywordDescriptor("push", "mirorel:push", "api:push", "arc:push", new string[0]);

		private string keywordName;

		private FormatTemplate encoding;

		private FormatTemplate description;

		private FormatTemplate itemName;

		private FormatTemplate meta;

		private FormatTemplate title;

		/// <summary>
		/// Set on every PushItem run and read only inside that run.
		/// </summary>
		private AttributeItem item;

		private ElementNode element;
	}

	internal sealed partial class RenderKeyword : BaseTag, ICondition2, IFeedBase
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); } void IFeedBase.Process(RequestContext context, AttributeItem item) { this.HandleItem(context, item); }
		/// <summary>
		/// Render keyword. It applies a template or inline script in a child context, sends the
		/// output to the parent stream, to a file or to an item attribute, and runs catch and
		/// finally children when errors occur.
		/// </summary>
		public RenderKeyword(ElementNode element)
		{
			// The working directory is taken from the element's source, and later relative paths
			// in saveAs and LoadTemplate resolve against it.
			this.element = element;
			this.keywordName = RenderKeyword.Definition.GetKeyFor(element);
			this.workingDirectory = this.element.edb.ecr;
			this.catchBlocks = new ObjectList();
			for (ItemEnumerator enumerator = element.ecv.k(); enumerator.lA(); )
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.lV();
				string text = attribute.f();
				string text2 = attribute.k();
				if (StringHelper.n(text, "templatedata"))
				{
					this.templateData = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "in") || StringHelper.n(text, "input"))
				{
					this.input = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "out") || StringHelper.n(text, "output"))
				{
					this.output = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "to"))
				{
					this.target = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "saveas"))
				{
					this.saveAs = new FormatTemplate(text2, this.element);
				}
				else if (text.StartsWith("runlocal"))
				{
					this.runLocal = (text2.ToLower().Equals("true") || text2.ToLower().Equals("1"));
				}
				else if (StringHelper.n(text, "onerror"))
				{
					this.onError = text2;
				}
				else if (text.ToLower().StartsWith("template"))
				{
					this.template = new FormatTemplate(text2, this.element);
				}
				else
				{
					throw new ScriptException(this.GetKeywordName(), "Unknown keyword parameter " + text + ".", this.element);
				}
			}
			// Either template or templatedata is required. When both are given, LoadTemplate uses
			// templatedata.
			if (this.template == null && this.templateData == null)
			{
				throw new ScriptException(this.GetKeywordName(), "The parameter template must be specified.", this.element);
			}
			// AddChildScript records a misplaced child in parseError, and the constructor turns
			// that message into a ScriptException.
			if (this.parseError != null)
			{
				throw new ScriptException(this.GetKeywordName(), this.parseError, this.element);
			}
		}

		public void Execute(RequestContext context)
		{
			context.SetStage(this.element.p);
			context.NotifyEnter(this);
			try
			{
				RenderKeyword.RenderTemplate(this, context);
			}
			catch (ProviderException ex)
			{
				context.NotifyError(this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit(this);
			}
		}

		/// <summary>
		/// The parent is the context passed in, and the child is a clone with its own output
		/// stream. Any stream opened here is closed in the outermost finally, and close errors of
		/// type IOException are ignored.
		/// </summary>
		public static void RenderTemplate(RenderKeyword keyword, RequestContext context)
		{
			RequestContext parent = context;
			RequestContext child = null;
			DataStream stream = null;
			try
			{
				// The template is loaded before the depth check, so a missing file is reported
				// even when the depth is already too great.
				ContextLoader loader = keyword.LoadTemplate(context);
				// More than 200 entries in Segments, by the j() count, is reported as circular
				// script references.
				if (context.options.Segments.j() > 200)
				{
					throw new ScriptException(keyword.GetKeywordName(), "Unable to render template because scripts circular references.", keyword.element);
				}
				// The output destination is chosen by priority. saveAs writes to a file. A target,
				// or an onerror value matching "clear", writes into an in-memory capture.
				// Otherwise the child writes straight to the parent's stored stream.
				if (keyword.saveAs != null)
				{
					string text = keyword.workingDirectory;
					// The file path is resolved relative to the keyword's working directory, not
					// the current context's directory.
					string filepath = MirorelUtils.ResolveRelativePath(context, text, keyword.saveAs.Evaluate(context));
					try
					{
						stream = new FileWriteStream2(filepath);
					}
					catch (FileNotFoundException ex)
					{
						throw new ScriptException(keyword.GetKeywordName(), "Unable to render template because: " + ex.Message + ".", keyword.element);
					}
					child = context.CloneContext(keyword, null, stream);
				}
				else if (keyword.target != null || (keyword.onError != null && StringUtil2.cF(keyword.onError, "clear")))
				{
					stream = new OutputCapture();
					child = context.CloneContext(keyword, null, stream);
				}
				else
				{
					child = context.CloneContext(keyword, null, parent.GetStoredStream());
				}
				// Options and variables are shared with the parent, not copied, so changes the
				// child makes to them are seen by the parent afterwards.
				child.options = parent.options;
				child.variables = parent.variables;
				// Only items whose names are listed in options.Items are made visible to the
				// child, and names with no parent value are skipped. The count comes from the
				// child's options, which are the parent's options after the assignment above.
				for (int i = 0; i < child.options.Items.GetCount(); i++)
				{
					string text2 = (string)parent.options.Items.Fetch(i);
					if (parent.items.f(text2) != null)
					{
						child.items.a(text2, parent.items.f(text2));
					}
				}
				// The child's "_input" item gets the keyword's own inputItem as a parent first,
				// and then each named input item in list order.
				AttributeItem childInput = child.GetOrCreateInput("_input");
				childInput.AddParent(keyword.inputItem);
				if (keyword.input != null)
				{
					// The input value is split by SplitTrimmed into names, and every name must
					// already exist in the context. A single missing name aborts the render.
					ObjectList inputNames = MirorelUtils.SplitTrimmed(StringUtil2.gI(keyword.input.Evaluate(context)), null);
					for (int j = 0; j < inputNames.GetCount(); j++)
					{
						AttributeItem inputSource = context.TryGetItem((string)inputNames.GetAt(j));
						if (inputSource == null)
						{
							throw new ScriptException(keyword.GetKeywordName(), "Item " + (string)inputNames.GetAt(j) + " used as an input item does not exist.", keyword.element);
						}
						childInput.AddParent(inputSource);
					}
				}
				if (keyword.output != null)
				{
					// Output items are created in the parent if needed and registered in the child
					// under the same name, so values the child writes to them remain in the
					// parent.
					ObjectList outputNames = MirorelUtils.SplitTrimmed(StringUtil2.gI(keyword.output.Evaluate(context)), null);
					for (int k = 0; k < outputNames.GetCount(); k++)
					{
						AttributeItem outputItem = parent.GetOrCreateItem((string)outputNames.GetAt(k));
						child.items.a(outputItem.Name, outputItem);
					}
				}
				// Segments.r is called just before the template is applied, and Segments.O always
				// follows in the finally block. This keeps the count read by the depth check
				// balanced.
				context.options.Segments.r(loader.lo());
				try
				{
					loader.Apply(child);
					// Captured output is used only after the template has run fully. An empty
					// capture produces nothing.
					if (stream is OutputCapture)
					{
						byte[] array = ((OutputCapture)stream).b();
						try
						{
							if (array != null && array.Length != 0)
							{
								// Without a target, captured bytes go on to the parent stream.
								// This is the onerror clear case, so output from a failed run is
								// dropped because the code never reaches this point.
								if (keyword.target == null)
								{
									parent.GetStoredStream().WI(array);
								}
								else
								{
									string text3 = keyword.target.Evaluate(context);
									// A dot after the first character selects an item through the
									// text before it and an attribute through the text after it.
									// With no dot, or a leading dot, the whole value names an
									// attribute on the current output item.
									int num = text3.IndexOf('.');
									AttributeItem targetItem = null;
									if (num > 0)
									{
										targetItem = context.GetOrCreateItem(StringHelper.e(text3, 0, num));
										text3 = StringHelper.Y(text3, num + 1);
									}
									else
									{
										targetItem = context.GetCurrentOutput();
									}
									targetItem.AddAttribute(text3, ByteCodec.i(array));
								}
							}
						}
						catch (Exception ex2)
						{
							throw new ScriptException(keyword.GetKeywordName(), ExceptionFormatter.H(ex2), keyword.element);
						}
					}
				}
				catch (BreakException)
				{
				}
				catch (ProviderException ex3)
				{
					// A provider error from the template is offered to the catch blocks. If none
					// handles it, the original error is kept in pendingError and is thrown only
					// after the finally block has run. Because flag stays false when a catch block
					// itself throws, the original error replaces the one from that catch block.
					bool flag = false;
					try
					{
						flag = keyword.ExecuteCatches(ex3, context);
					}
					catch (ProviderException caught)
					{
						keyword.pendingError = caught;
					}
					if (!flag)
					{
						keyword.pendingError = ex3;
					}
				}
				finally
				{
					context.options.Segments.O();
					try
					{
						keyword.ExecuteFinally(context);
					}
					finally
					{
						// pendingError is cleared before the throw, so the keyword instance
						// carries no stale error into its next run.
						if (keyword.pendingError != null)
						{
							ProviderException error = keyword.pendingError;
							keyword.pendingError = null;
							throw error;
						}
					}
				}
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.lI();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// A delegate in finallyHandler takes precedence over the FinallyElement child, and only
		/// one of them runs.
		/// </summary>
		protected internal void ExecuteFinally(RequestContext context)
		{
			if (this.finallyHandler != null)
			{
				this.finallyHandler(context);
				return;
			}
			if (this.finallyBlock != null)
			{
				this.finallyBlock.Execute(context);
			}
		}

		/// <summary>
		/// The first catch handler for which c() reports true stops the loop and makes the method
		/// return true. If no handler does, the result is false and the caller keeps the error.
		/// </summary>
		protected internal bool ExecuteCatches(ProviderException error, RequestContext context)
		{
			if (this.catchHandler != null)
			{
				return this.catchHandler(error, context);
			}
			for (int i = 0; i < this.catchBlocks.GetCount(); i++)
			{
				ExceptionHandler handler = (ExceptionHandler)this.catchBlocks.GetAt(i);
				handler.X(error);
				handler.WN(context);
				if (handler.c())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a loader ready to Apply. Inline templatedata is parsed as a script. Otherwise
		/// the template name is resolved to a path, and a loader is picked by kind and by where it
		/// is found.
		/// </summary>
		private ContextLoader LoadTemplate(RequestContext context)
		{
			ContextLoader result;
			if (this.templateData != null)
			{
				string str = this.templateData.Evaluate(context);
				ContextLoader loader = new ScriptRunner(null);
				((ScriptRunner)loader).ParseScript(this.workingDirectory, null, str, null, null);
				result = loader;
			}
			else
			{
				ContextLoader loader = null;
				string text = this.workingDirectory;
				string text2 = this.template.Evaluate(context);
				bool flag = false;
				if (text2.StartsWith("template://"))
				{
					flag = true;
					text2 = StringHelper.Y(text2, "template://".Length);
				}
				if (text2.StartsWith("compiled://"))
				{
					text2 = StringHelper.Y(text2, "compiled://".Length);
				}
				text2 = MirorelUtils.ParseQueryString(text2, this.inputItem);
				// Names ending in .xlsx or .xltx also take the rich path, and the test is
				// case-sensitive.
				if (!flag && text2 != null && (text2.EndsWith(".xlsx") || text2.EndsWith(".xltx")))
				{
					flag = true;
				}
				// The name from before resolution is kept for the not-found message, so the user
				// sees what they wrote and not the expanded path.
				string text3 = text2;
				// A name containing '~' is resolved by ResolvePath without the working directory.
				// Any other name is resolved relative to the working directory when one exists.
				if (text2.IndexOf('~') != -1)
				{
					text2 = MirorelUtils.ResolvePath(context, text2);
				}
				else if (text != null)
				{
					text2 = MirorelUtils.ResolveRelativePath(context, text, text2);
				}
				// When runLocal is false, the directory passed to the loader is the template
				// file's own directory, not the working directory.
				if (!this.runLocal)
				{
					text = MirorelUtils.GetFullDirectory(text2);
				}
				if (flag)
				{
					// A stream known to the context for this path is preferred over reading the
					// file.
					DataStream stream = (context == null) ? null : context.GetStreamValue(text2);
					if (stream != null)
					{
						loader = new RichTemplate(text2, new FileEntry(text2).GetDirectory());
						((RichTemplate)loader).Load(stream);
					}
					else
					{
						loader = new RichTemplate(text2, text);
						((RichTemplate)loader).Close();
					}
				}
				else
				{
					// With resource flag 1 set, the local file is tried before the resource
					// lookup. Without the flag, the same OpenLocalFile call comes second. A
					// ScriptRunner is the last resort and fails if the file does not exist.
					if (ResourceSettings.GetFlag(1))
					{
						loader = MirorelUtils.OpenLocalFile(context, text2, text);
					}
					if (loader == null)
					{
						loader = MirorelUtils.TryLoadResource(context, text2, text, text2);
					}
					if (loader == null)
					{
						loader = MirorelUtils.OpenLocalFile(context, text2, text);
					}
					if (loader == null)
					{
						ScriptRunner runner = new ScriptRunner(text2, text);
						if (!runner.FileExists())
						{
							throw new ProviderException("mirorel:parse", "The file '" + text3 + "' does not exist.");
						}
						runner.Run();
						loader = runner;
					}
				}
				result = loader;
			}
			return result;
		}

		/// <summary>
		/// Catch handlers are collected in order, and only one finally is allowed. Any other child
		/// is not added, and parseError is set to a message instead, which the constructor turns
		/// into an error.
		/// </summary>
		public void AddChildScript(ElementNode element)
		{
			if (element.eda is ExceptionHandler)
			{
				this.element.i(element);
				this.catchBlocks.Append(element.eda);
				return;
			}
			if (element.eda is FinallyElement)
			{
				if (this.finallyBlock == null)
				{
					this.finallyBlock = (FinallyElement)element.eda;
				}
				else
				{
					throw new ScriptException(KeywordDescriptor.QualifyKey(this.GetKeywordName(), "script"), KeywordDescriptor.QualifyKey(this.GetKeywordName(), "finally") + " can not be repeated within a " + KeywordDescriptor.QualifyKey(this.GetKeywordName(), "script") + " section.", this.element);
				}
				this.element.i(element);
				return;
			}
			this.parseError = "Only " + KeywordDescriptor.QualifyKey(this.GetKeywordName(), "catch") + " or " + KeywordDescriptor.QualifyKey(this.GetKeywordName(), "finally") + " may be used within " + this.GetKeywordName() + ".";
		}

		public void HandleItem(RequestContext context, AttributeItem item)
		{
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void GenerateCode(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetKeywordName());
		}

		/// <summary>
		/// The emitted call passes the raw templates and options plus a working directory
		/// expression. When catch or finally children exist, it adds an overriding body with
		/// execCatches and execFinally methods.
		/// </summary>
		private void GenerateExec(DefaultCodeBuilder builder)
		{
			if (this.element != null)
			{
				builder.WriteCommentRef(this.element).NewLine();
			}
			builder.Write("MIRORELRenderKeyWord.Exec(");
			builder.WriteConstructor("MIRORELRenderKeyWord", new object[]
			{
				this.GetKeywordName(),
				this.template,
				this.templateData,
				this.input,
				this.output,
				this.target,
				this.saveAs,
				this.onError,
				this.runLocal,
				"getWorkingDirectory()"
			});
			if (this.finallyBlock == null && this.catchBlocks.GetCount() <= 0)
			{
				// With no handlers, the two handler slots are written as null.
				builder.TrimTail(1).Write("/*#, null, null#*/)");
			}
			else
			{
				builder.TrimTail(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				if (this.catchBlocks.GetCount() > 0)
				{
					// The exception and context names are created per method and released after
					// the catches, so nested renders get distinct variable names.
					builder.Write("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException " + builder.CreateVariable("exr") + ", MIRORELIntContext ").Write(builder.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					// Each catch handler's generated code can set caughtEx, and the method's
					// boolean result is the value of caughtEx once all handlers have run.
					builder.Write("boolean ").Write(builder.CreateVariable("caughtEx")).Write(" = false").EndStatement();
					for (int i = 0; i < this.catchBlocks.GetCount(); i++)
					{
						((ExceptionHandler)this.catchBlocks.GetAt(i)).WU(builder);
					}
					builder.Write("return ").Write(builder.GetVariableName("caughtEx")).EndStatement();
					builder.Outdent().Write("}").NewLine();
					builder.ReleaseVariable("caughtEx");
					builder.ReleaseVariable("exr");
					builder.ReleaseContextVariable();
				}
				else
				{
					// A missing catch or finally method is written as a null slot, so the argument
					// positions stay fixed in every combination.
					builder.Write("/*#, null#*/");
				}
				if (this.finallyBlock != null)
				{
					builder.Write("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					this.finallyBlock.Visit(builder);
					builder.Outdent().Write("}").NewLine();
					builder.ReleaseContextVariable();
				}
				else
				{
					builder.Write("/*#, null#*/");
				}
				builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			builder.Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}

		internal static KeywordDescriptor Definition = new KeywordDescriptor("render", "mirorel:render", "api:render", "arc:render", new string[0]);

		private string keywordName;

		private ElementNode element;

		private FormatTemplate template;

		private FormatTemplate templateData;

		private FormatTemplate input;

		private FormatTemplate output;

		private FormatTemplate target;

		private FormatTemplate saveAs;

		internal FinallyElement finallyBlock;

		private string parseError;

		/// <summary>
		/// Error held between the catch phase and the end of the finally phase in RenderTemplate,
		/// so that it is thrown only after the finally block has run.
		/// </summary>
		private ProviderException pendingError;

		private string onError;

		private string workingDirectory;

		private SectionDelegate finallyHandler;

		private ExceptionDelegate catchHandler;

		private ObjectList catchBlocks = new ObjectList();

		/// <summary>
		/// Always added as the first parent of the child's "_input" item. LoadTemplate also passes
		/// it to ParseQueryString.
		/// </summary>
		private AttributeItem inputItem = new AttributeItem("mirorel:render input item");

		private bool runLocal = true;
	}

	/// <summary>
	/// Receives feed items. On the first usable call it sets up run state, and each item is then
	/// copied into collected, forwarded to feedSink, or reported to the listener as not taken.
	/// </summary>
	internal sealed class ItemCollector : IFeedBase
	{ void IFeedBase.Process(RequestContext context, AttributeItem item) { this.HandleItem(context, item); }
		public ItemCollector(FeedSink sink)
		{
			this.feedSink = sink;
		}

		/// <summary>
		/// Before the first item is taken, this looks up an operation result by the current data's
		/// "_opname" value and passes the current data to it. initialized becomes true only when a
		/// listener exists, so without one these steps repeat on every call.
		/// </summary>
		public void HandleItem(RequestContext context, AttributeItem item)
		{
			if (!this.initialized)
			{
				if (this.feedSink == null)
				{
					this.Initialize(context);
				}
				AttributeItem current = context.GetCurrentData();
				string text = current.TryGetValue("_opname", false);
				if (text != null)
				{
					this.commandResult = (CommandResult)context.options.Properties.f(text);
				}
				if (this.commandResult != null)
				{
					this.commandResult.v(current);
				}
				if (this.listener != null)
				{
					this.initialized = true;
					this.listener.BeginRun(context);
				}
			}
			AttributeItem copy = null;
			// With read-only options, a duplicate is taken, and the original item has every
			// attribute removed through the "*" pattern. The duplicate is then what collected and
			// feedSink receive.
			if (context.options.IsReadOnly)
			{
				copy = AttributeItem.Duplicate(item, false);
				item.RemoveAttributes("*");
			}
			if (this.collected != null)
			{
				// Without a duplicate, collected receives a new merged item, made hash-based when
				// the source is vector-based, so later changes to the source item do not show in
				// the collected entry.
				if (copy == null)
				{
					AttributeItem merged = new AttributeItem();
					if (item.IsVectorBased())
					{
						merged.SetHashBased(true);
					}
					merged.MergeFrom(item, false);
					MirorelItemAdapter adapter = new MirorelItemAdapter(merged);
					this.collected.Add(adapter);
				}
				else
				{
					this.collected.Add(copy);
				}
			}
			// A feed sink takes the item and ends the call, so the listener hears only about items
			// that no sink accepted.
			if (this.feedSink != null)
			{
				MirorelItemAdapter adapter2 = null;
				if (copy == null)
				{
					adapter2 = new MirorelItemAdapter(item);
				}
				else
				{
					adapter2 = new MirorelItemAdapter(copy);
				}
				this.feedSink.AddStatement(adapter2);
				return;
			}
			if (this.listener != null)
			{
				this.listener.OnUntakenItem(context, item);
			}
		}

		private void Initialize(RequestContext context)
		{
		}

		private FeedSink feedSink;

		private bool initialized;

		private TryBlockListener listener;

		private ObjectList collected;

		private CommandResult commandResult;
	}

	internal sealed partial class RestrictKeyword : BaseTag, ICondition2
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
		/// <summary>
		/// Children make this a block with NestingLevel 1. A restrict without children stays at
		/// level 0, and then must sit directly under a script block.
		/// </summary>
		public RestrictKeyword(ElementNode node)
		{
			this.element = node;
			this.keywordName = RestrictKeyword.Definition.GetKeyFor(node);
			this.scriptPath = this.element.edb.A;
			this.elseBlock = null;
			ObjectList children = this.element.w();
			if (children != null && children.GetCount() > 0)
			{
				this.NestingLevel = 1;
			}
			if (this.NestingLevel == 0)
			{
				KeywordFactory.CreateKeyword(node.a());
				if (!(node.a().eda is ScriptBlock))
				{
					throw new ScriptException(this.GetKeywordName(), this.GetKeywordName() + " can only appear at the top of the script.", node);
				}
			}
			for (ItemEnumerator enumerator = node.ecv.k(); enumerator.lA(); )
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.lV();
				string text = attribute.f();
				string text2 = attribute.k();
				// The users attribute is matched by its prefix "user". The other attributes use
				// StringHelper.n, and visibility makes IsPublic false only for the value "local".
				if (text.ToLower().StartsWith("user"))
				{
					this.users = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "role"))
				{
					this.roles = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "authtoken"))
				{
					this.authTokens = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "visibility"))
				{
					this.IsPublic = !StringHelper.n(text2, "local");
				}
				else if (StringHelper.n(text, "authscheme"))
				{
					this.authScheme = new FormatTemplate(text2, this.element);
				}
				else if (StringHelper.n(text, "method"))
				{
					this.methods = new FormatTemplate(text2, this.element);
				}
				else
				{
					throw new ScriptException(this.GetKeywordName(), "Unknown attribute " + text + ".", node);
				}
			}
		}

		/// <summary>
		/// Builds a declaration-style restrict from plain strings. Blank users or roles leave the
		/// templates null, and null lists are simply not checked by IsAuthorized.
		/// </summary>
		public RestrictKeyword(string users, string roles, string scriptPath)
		{
			if (!MirorelUtils.IsBlank(users))
			{
				this.users = new FormatTemplate(users, null);
			}
			if (!MirorelUtils.IsBlank(roles))
			{
				this.roles = new FormatTemplate(roles, null);
			}
			this.scriptPath = scriptPath;
		}

		/// <summary>
		/// Only a block-level restrict does anything here. If authorized it runs its children in
		/// order, and otherwise it runs the else block if one is present. Level 0 instances are
		/// checked through IsAuthorized elsewhere.
		/// </summary>
		public void Execute(RequestContext context)
		{
			if (this.NestingLevel == 1)
			{
				if (this.IsAuthorized(context))
				{
					for (ItemEnumerator enumerator = this.element.w().CreateReader(); enumerator.lA(); )
					{
						BaseTag child = (BaseTag)((ElementNode)enumerator.lV()).eda;
						if (child != null)
						{
							child.WN(context);
						}
					}
					return;
				}
				if (this.elseBlock != null)
				{
					this.elseBlock.WN(context);
				}
			}
		}

		/// <summary>
		/// The checks run in order: the method filter, then the user, role and token lists, then
		/// the external operations. If authorized, the user is recorded on the "_mirorel" item.
		/// Otherwise, for a level 0 restrict under a host, challenge headers and a 401 or 403
		/// status are written.
		/// </summary>
		public bool IsAuthorized(RequestContext context)
		{
			HttpContext httpContext = HostLocator.GetCurrentHost();
			// The operation name comes from the host when there is one, and otherwise from the
			// current data item's empty-named value.
			string opname_Pathname = (httpContext == null) ? context.GetDataAt().GetValue("") : httpContext.F().p();
			string text = (this.methods == null) ? null : this.methods.Evaluate(context);
			// The method list is split on commas, semicolons and whitespace. If it has entries and
			// none of them is "*" or matches the operation name, the request is refused at once,
			// before any user check.
			if (text != null)
			{
				bool flag = false;
				string[] array = StringUtil2.G(text, true, new char[]
				{
					',',
					';',
					' ',
					'\t',
					'\n'
				}, true, true);
				if (array != null && array.Length != 0)
				{
					int i = 0;
					while (i < array.Length)
					{
						bool flag2 = StringUtil2.ch("*", array[i]) || StringUtil2.cF(opname_Pathname, array[i]);
						if (flag2)
						{
							flag = true;
						}
						i++;
					}
				}
				if (!flag)
				{
					return false;
				}
			}
			// All three allowed lists are evaluated up front, so each template is evaluated
			// exactly once per call even when an earlier check already grants access.
			bool authorized = false;
			string allowedUsers = (this.users == null) ? null : this.users.Evaluate(context);
			string allowedRoles = (this.roles == null) ? null : this.roles.Evaluate(context);
			string[] roleList = RestrictKeyword.SplitNames(allowedRoles);
			string[] tokenList = (this.authTokens == null) ? null : StringUtil2.G(this.authTokens.Evaluate(context), true, new char[]
			{
				',',
				';',
				' ',
				'\t',
				'\n'
			}, true, true);
			string user = null;
			string authToken = null;
			bool tokenFromUrl = false;
			// Token sources are tried in order until one gives a value: three named keys, then an
			// "@"-prefixed parameter, then an "@" path segment. The last two mark the token as
			// coming from the URL.
			if (httpContext != null)
			{
				user = httpContext.a();
				authToken = httpContext.F().T(AuthParameterNames.EvdeFenAuthTokenKey);
				if (authToken == null)
				{
					authToken = httpContext.F().T(AuthParameterNames.MelmeTroAuthTokenKey);
				}
				if (authToken == null)
				{
					authToken = httpContext.F().T(AuthParameterNames.ArcEsbAuthTokenKey);
				}
				if (authToken == null)
				{
					authToken = httpContext.F().G("@" + AuthParameterNames.AuthTokenKey);
					tokenFromUrl = (httpContext.F().v().IndexOf("@" + AuthParameterNames.AuthTokenKey) > 0);
				}
				if (authToken == null)
				{
					authToken = RestrictKeyword.GetUserFromPath(httpContext);
					if (authToken != null)
					{
						tokenFromUrl = true;
					}
				}
			}
			// Without a host, or when no token was found, the options Description becomes the
			// token.
			if (authToken == null)
			{
				authToken = context.options.Description;
			}
			if (allowedUsers != null && !MirorelUtils.IsBlank(user))
			{
				authorized = StringUtil2.cD(user, RestrictKeyword.SplitNames(allowedUsers));
			}
			// Roles are checked only through the host. They are reached only with a non-blank
			// user, and in this code a user is set only when a host is present.
			if (roleList != null && !authorized && !MirorelUtils.IsBlank(user))
			{
				for (int j = 0; j < roleList.Length; j++)
				{
					if (httpContext.O(roleList[j]))
					{
						authorized = true;
						break;
					}
				}
			}
			if (tokenList != null && !authorized && !MirorelUtils.IsBlank(authToken))
			{
				for (int k = 0; k < tokenList.Length; k++)
				{
					// Token matching uses string.Equals, which is exact and case-sensitive.
					if (authToken.Equals(tokenList[k]))
					{
						authorized = true;
						break;
					}
				}
			}
			if (!authorized)
			{
				// External checks run in a cloned context that has its own copy of the settings,
				// and ScriptText cleared, so the lookup operations cannot alter the caller's
				// options.
				RequestContext authContext = context.CloneContext(context.GetCurrentCallback(), context.inputStream, context.requestStream);
				authContext.options = ResourceSettings.CloneSettings(context.options);
				authContext.options.ScriptText = null;
				ConnectionProperties connection = new OperationContext(authContext);
				string text2 = MirorelUtils.ToForwardSlashes(this.scriptPath);
				string value3 = MirorelUtils.ToForwardSlashes(context.options.DefaultDirectory);
				// The script path is made relative to the default directory when it contains that
				// directory and is longer. This affects only the value sent to the operations.
				if (text2.IndexOf(value3) != -1 && value3.Length < text2.Length)
				{
					text2 = StringHelper.Y(text2, value3.Length);
				}
				if (!StringUtil2.ge(RequestHost.emptyValue) && !StringUtil2.ge(user))
				{
					// The first operation is asked only when an operation name is configured and a
					// user is known. Its first result row decides access and records the error
					// message and code. A refusal clears the user.
					DataRow2 row = connection.Bq();
					row.pU(AuthParameterNames.UserKey, user);
					row.pU(AuthParameterNames.RolesKey, "");
					if (httpContext != null)
					{
						row.pU(AuthParameterNames.MethodKey, opname_Pathname);
						row.pU(AuthParameterNames.IpAddressKey, httpContext.F().q());
					}
					else
					{
						row.pU(AuthParameterNames.MethodKey, opname_Pathname);
					}
					row.pU(AuthParameterNames.ScriptKey, text2);
					row.pU(AuthParameterNames.AuthTokenKey, authToken);
					row.pU(AuthParameterNames.AllowedUsersKey, allowedUsers);
					row.pU(AuthParameterNames.AllowedRolesKey, allowedRoles);
					row.pU(AuthParameterNames.IsWebServerUserKey, "true");
					DataRow2[] results = connection.QueryItemsWithInput(RequestHost.emptyValue, row, connection.GetOutputItem());
					if (results != null && results.Length != 0)
					{
						DataRow2 first = results[0];
						string allow = first.UM(AuthParameterNames.AllowKey);
						this.errorMessage = first.UM(AuthParameterNames.ErrorMessageKey);
						this.errorCode = first.UM(AuthParameterNames.ErrorCodeKey);
						if (allow != null && StringHelper.n(allow, "true"))
						{
							authorized = true;
						}
					}
					if (!authorized)
					{
						user = null;
					}
				}
				// The second stage tries to log in with the Authorization header, and afterwards
				// the first operation is asked again with the resulting user and a web server user
				// value of "false".
				if (!authorized)
				{
					string opname_Username = "";
					string text3 = user;
					string str = "";
					if (httpContext != null)
					{
						string text4 = context.GetItemOrNull("").GetValue("Authorization");
						if (text4 != null && text4.Length > 0)
						{
							// The header is split on spaces. The first part is the scheme and the
							// second the credential. For Basic, the converted credential is split
							// at its first colon into user and password. Bearer uses "SSO" as the
							// user and the token as the password.
							string[] array5 = StringHelper.j(text4, " ");
							if (array5.Length > 1)
							{
								str = array5[0];
								string text5 = array5[1];
								if (str.ToLower().Equals("basic"))
								{
									text3 = MirorelUtils.EncodeTextBase64(text5);
									int num = text3.IndexOf(':');
									if (num >= 0)
									{
										opname_Username = StringHelper.Y(text3, num + 1);
										text3 = StringHelper.e(text3, 0, num);
									}
								}
								else if (str.ToLower().Equals("bearer"))
								{
									text3 = "SSO";
									opname_Username = text5;
								}
							}
						}
					}
					if (!StringUtil2.ge(RequestHost.fallbackValue))
					{
						// The login operation needs either a user or a token. On success, the
						// host's user is kept unless it is blank or does not match the user the
						// operation returned through PatternMatches. In either of those cases the
						// returned user replaces it.
						if (!MirorelUtils.IsBlank(text3) || !MirorelUtils.IsBlank(authToken))
						{
							DataRow2 loginRow = connection.Bq();
							loginRow.pU(AuthParameterNames.UserKey, text3);
							loginRow.pU(AuthParameterNames.PasswordKey, opname_Username);
							loginRow.pU(AuthParameterNames.AuthMethodKey, str);
							loginRow.pU(AuthParameterNames.AuthTokenKey, authToken);
							loginRow.pU(AuthParameterNames.AuthTokenFromUrlKey, tokenFromUrl.ToString() ?? "");
							DataRow2[] loginResults = connection.QueryItemsWithInput(RequestHost.fallbackValue, loginRow, connection.GetOutputItem());
							if (loginResults != null && loginResults.Length != 0)
							{
								DataRow2 loginResult = loginResults[0];
								string allowLogin = loginResult.UM(AuthParameterNames.AllowKey);
								this.errorMessage = loginResult.UM(AuthParameterNames.ErrorMessageKey);
								this.errorCode = loginResult.UM(AuthParameterNames.ErrorCodeKey);
								if (allowLogin != null && StringHelper.n(allowLogin, "true"))
								{
									if (httpContext != null)
									{
										user = httpContext.a();
									}
									if (MirorelUtils.IsBlank(user))
									{
										user = loginResult.UM(AuthParameterNames.UserKey);
									}
									else if (!MirorelUtils.PatternMatches(user, loginResult.UM(AuthParameterNames.UserKey)))
									{
										user = loginResult.UM(AuthParameterNames.UserKey);
									}
								}
							}
						}
					}
					if (!StringUtil2.ge(RequestHost.emptyValue))
					{
						if (!MirorelUtils.IsBlank(user) || !MirorelUtils.IsBlank(authToken))
						{
							DataRow2 checkRow = connection.Bq();
							checkRow.pU(AuthParameterNames.UserKey, user);
							checkRow.pU(AuthParameterNames.RolesKey, "");
							if (httpContext != null)
							{
								checkRow.pU(AuthParameterNames.MethodKey, opname_Pathname);
								checkRow.pU(AuthParameterNames.IpAddressKey, httpContext.F().q());
							}
							else
							{
								checkRow.pU(AuthParameterNames.MethodKey, opname_Pathname);
							}
							checkRow.pU(AuthParameterNames.ScriptKey, text2);
							checkRow.pU(AuthParameterNames.AllowedUsersKey, allowedUsers);
							checkRow.pU(AuthParameterNames.AllowedRolesKey, allowedRoles);
							checkRow.pU(AuthParameterNames.IsWebServerUserKey, "false");
							DataRow2[] checkResults = connection.QueryItemsWithInput(RequestHost.emptyValue, checkRow, connection.GetOutputItem());
							if (checkResults != null && checkResults.Length != 0)
							{
								DataRow2 checkResult = checkResults[0];
								string allowCheck = checkResult.UM(AuthParameterNames.AllowKey);
								this.errorMessage = checkResult.UM(AuthParameterNames.ErrorMessageKey);
								this.errorCode = checkResult.UM(AuthParameterNames.ErrorCodeKey);
								if (allowCheck != null && StringHelper.n(allowCheck, "true"))
								{
									authorized = true;
								}
							}
						}
					}
				}
			}
			// Only an authorized request with a known user sets AuthUser, so token-only access
			// leaves it unchanged.
			if (authorized && !MirorelUtils.IsBlank(user))
			{
				((MirorelItem)context.items.f("_mirorel")).AuthUser = user;
			}
			// Block-level restricts never write challenge headers or a status. Their refusal
			// simply skips the children, or runs the else block.
			if (this.NestingLevel != 1 && !authorized && httpContext != null)
			{
				AttributeItem headers = context.GetItemOrNull("");
				// With no authscheme attribute, the scheme is Basic. Each of the four scheme names
				// is tested on its own, so a value can match more than one of them, and each match
				// adds another WWW-Authenticate header.
				string text6 = (this.authScheme == null) ? "Basic" : this.authScheme.Evaluate(context);
				if (StringUtil2.cF(text6, "Basic"))
				{
					headers.AddAttribute("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
				}
				if (StringUtil2.cF(text6, "NTLM"))
				{
					headers.AddAttribute("WWW-Authenticate", "NTLM");
				}
				if (StringUtil2.cF(text6, "Negotiate"))
				{
					headers.AddAttribute("WWW-Authenticate", "Negotiate");
				}
				if (StringUtil2.cF(text6, "Digest"))
				{
					headers.AddAttribute("WWW-Authenticate", "Digest");
				}
				AttributeItem response = context.GetItemOrNull("_response");
				// No known user gives 401 Unauthorized, while a known but refused user gives 403
				// Forbidden.
				if (MirorelUtils.IsBlank(user))
				{
					response.AddAttribute("statuscode", "401");
					response.AddAttribute("statusdescription", "Unauthorized.");
					httpContext.E().p(401, "Unauthorized.");
				}
				else
				{
					response.AddAttribute("statuscode", "403");
					response.AddAttribute("statusdescription", "Forbidden.");
					httpContext.E().p(403, "Forbidden.");
				}
			}
			return authorized;
		}

		/// <summary>
		/// Returns the error message from the most recent external operation result, or an empty
		/// string if none was consulted.
		/// </summary>
		public string GetAuthResult()
		{
			return this.errorMessage;
		}

		/// <summary>
		/// Returns the error code from the most recent external operation result, or an empty
		/// string initially.
		/// </summary>
		public string GetAuthMessage()
		{
			return this.errorCode;
		}

		/// <summary>
		/// Only a ChildElement is accepted, and it becomes the else block. A later one replaces an
		/// earlier one, and any other child type is silently ignored.
		/// </summary>
		public void AddChildScript(ElementNode element)
		{
			if (element.eda is ChildElement)
			{
				this.element.i(element);
				this.elseBlock = (ChildElement)element.eda;
			}
		}

		/// <summary>
		/// Takes the text from httpContext.F().A() after the length of httpContext.F().i(). From
		/// the '/'-separated segments of that text, it returns the first one that starts with '@'
		/// and has more characters, without the '@'. It returns null when there is no host or no
		/// such segment.
		/// </summary>
		public static string GetUserFromPath(HttpContext httpContext)
		{
			if (httpContext == null)
			{
				return null;
			}
			string result = null;
			string text = httpContext.F().A();
			string text2 = httpContext.F().i();
			string text3 = StringHelper.Y(text, text2.Length);
			if (text3.Length > 1)
			{
				foreach (string text4 in StringHelper.j(text3, "/"))
				{
					if (text4.StartsWith("@") && text4.Length > 1)
					{
						result = StringHelper.Y(text4, 1);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Splits on commas, semicolons, tabs and newlines, but not spaces, so names may contain
		/// spaces. Names containing a backslash are split a second time through StringUtil2.P, and
		/// the two results are interleaved pairwise. For example, two entries each give the order
		/// first0, second0, first1, second1.
		/// </summary>
		private static string[] SplitNames(string names)
		{
			if (StringUtil2.ge(names))
			{
				return null;
			}
			string[] array = StringUtil2.G(names, true, new char[]
			{
				',',
				';',
				'\t',
				'\n'
			}, true, true);
			if (names.IndexOf('\\') < 0)
			{
				return array;
			}
			string[] array2 = StringUtil2.P(names, true, new char[]
			{
				',',
				';',
				'\t',
				'\n'
			}, true, true, true);
			string[] array3 = new string[array.Length + array2.Length];
			for (int i = 0; i < array.Length && i < array2.Length; i++)
			{
				array3[i * 2] = array[i];
				array3[i * 2 + 1] = array2[i];
			}
			return array3;
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		/// <summary>
		/// Only block-level restricts are compiled here. Level 0 restricts must go through
		/// CompileInline, and this check makes the two entry points mutually exclusive.
		/// </summary>
		public void GenerateCode(CodeBuilder builder)
		{
			if (this.NestingLevel == 0)
			{
				throw new ProviderException(KeywordDescriptor.QualifyKey(this.GetKeywordName(), "compile"), "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
			}
			if (builder is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetKeywordName());
		}

		/// <summary>
		/// The emitted if-statement builds a restrict object and calls isAuthorized. The children's
		/// code goes in its body, and the else block's code, when present, in an else branch.
		/// </summary>
		private void GenerateExec(DefaultCodeBuilder builder)
		{
			if (this.element != null)
			{
				builder.WriteCommentRef(this.element).NewLine();
			}
			builder.Write("if (");
			builder.WriteConstructor("MIRORELRestrictKeyWord", new object[]
			{
				this.GetKeywordName(),
				this.NestingLevel,
				this.users,
				this.roles,
				this.authTokens,
				this.IsPublic,
				this.authScheme,
				this.methods,
				"getFileBeingParsed()"
			}).Write(".isAuthorized(");
			builder.WriteContext().Write(")) {").NewLine().Indent();
			for (ItemEnumerator enumerator = this.element.w().CreateReader(); enumerator.lA(); )
			{
				BaseTag child = (BaseTag)((ElementNode)enumerator.lV()).eda;
				if (child != null)
				{
					child.WU(builder);
				}
			}
			if (this.elseBlock != null)
			{
				builder.Outdent().Write("} else {").NewLine().Indent();
				this.elseBlock.WU(builder);
			}
			builder.Outdent().Write("}").NewLine();
		}

		/// <summary>
		/// The declaration form: a level 0 restrict is emitted as a variable declaration, and the
		/// generated variable's name is returned so the caller can refer to it. Block restricts are
		/// rejected.
		/// </summary>
		public string CompileInline(CodeBuilder builder)
		{
			if (this.NestingLevel == 1)
			{
				throw new ProviderException(KeywordDescriptor.QualifyKey(this.GetKeywordName(), "compile"), "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
			}
			if (builder is DefaultCodeBuilder)
			{
				return this.GenerateDeclaration((DefaultCodeBuilder)builder);
			}
			builder.Unsupported(this.GetKeywordName());
			return null;
		}

		private string GenerateDeclaration(DefaultCodeBuilder builder)
		{
			if (this.element != null)
			{
				builder.WriteCommentRef(this.element).NewLine();
			}
			string result = builder.DeclareVariable("MIRORELRestrictKeyWord", new object[]
			{
				this.GetKeywordName(),
				this.NestingLevel,
				this.users,
				this.roles,
				this.authTokens,
				this.IsPublic,
				this.authScheme,
				this.methods,
				"getFileBeingParsed()"
			});
			builder.EndStatement();
			return result;
		}

		public void SetScriptPath(string scriptPath)
		{
			this.scriptPath = scriptPath;
		}

		internal static KeywordDescriptor Definition = new KeywordDescriptor("restrict", "mirorel:restrict", "api:restrict", "arc:restrict", new string[0]);

		private string keywordName;

		/// <summary>
		/// The value 1 marks a block with children, and 0 marks a top-level declaration. The value
		/// selects the behaviour of Execute, IsAuthorized and both compile paths.
		/// </summary>
		public int NestingLevel;

		private ElementNode element;

		private BaseTag elseBlock;

		private FormatTemplate roles;

		private FormatTemplate users;

		private FormatTemplate authTokens;

		private FormatTemplate authScheme;

		private FormatTemplate methods;

		/// <summary>
		/// Path sent to the external operations after it is made relative to the default directory.
		/// SetScriptPath can replace it.
		/// </summary>
		private string scriptPath;

		/// <summary>
		/// True unless the visibility attribute is "local". It is passed to generated code, but
		/// IsAuthorized itself never reads it.
		/// </summary>
		public bool IsPublic = true;

		private string errorMessage = "";

		private string errorCode = "";
	}
}
