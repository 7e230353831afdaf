using System;
using System.IO;
namespace SqlFunctions
{
	internal sealed class PrintKeyword : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
		public PrintKeyword(ElementNode A_0)
		{
			this.element = A_0;
			this.keywordName = PrintKeyword.Definition.GetKeyFor(A_0);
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

		internal void AppendOutput(string A_0)
		{
			this.content.oS(A_0);
		}

		public void Execute(RequestContext A_0)
		{
			A_0.SetStage(this.element.p);
			A_0.NotifyEnter(this);
			try
			{
				PrintKeyword.EmitOutput(this, A_0);
			}
			catch (ProviderException ex)
			{
				A_0.NotifyError(this, ex);
				throw;
			}
			finally
			{
				A_0.NotifyExit(this);
			}
		}

		public static void EmitOutput(PrintKeyword A_0, RequestContext A_1)
		{
			try
			{
				byte[] array = PrintKeyword.GetOutputBytes(A_0, A_1, NullMarker.elk);
				if (array != null)
				{
					DataStream stream = A_1.GetInputStream();
					if (stream != null)
					{
						stream.WI(array);
					}
					if (A_0.printToFeed && A_1.inputStream != null)
					{
						A_1.inputStream.WI(array);
					}
				}
			}
			catch (Exception ex)
			{
				throw new ScriptException(A_0.GetKeywordName(), ExceptionFormatter.H(ex), A_0.element);
			}
		}

		internal static byte[] GetOutputBytes(PrintKeyword A_0, RequestContext A_1, bool A_2)
		{
			byte[] array = null;
			string text = PrintKeyword.GetOutputText(A_0, A_1);
			if (text != null)
			{
				if (A_2)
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

		internal static string GetOutputText(PrintKeyword A_0, RequestContext A_1)
		{
			string text = "";
			if (A_0.isLiteral)
			{
				text = A_0.content.ToString();
			}
			else
			{
				if (A_0.template == null)
				{
					A_0.template = new FormatTemplate(A_0.content.ToString(), A_0.element, false);
				}
				text = A_0.template.Evaluate(A_1);
			}
			return text;
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void GenerateCode(CodeBuilder A_0)
		{
			if (A_0 is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)A_0);
				return;
			}
			A_0.Unsupported(this.GetKeywordName());
		}

		private void GenerateExec(DefaultCodeBuilder A_0)
		{
			A_0.WriteComment(this.content.ToString()).NewLine();
			TextBuilder text = this.content;
			bool literal = this.isLiteral;
			if (!literal)
			{
				FormatTemplate formatTemplate = new FormatTemplate(text.ToString(), this.element, false);
				if (!formatTemplate.HasFormatters())
				{
					A_0.WriteComment("No Dynamic content, the compiled code is optimized.").NewLine();
					literal = true;
					text = new TextBuilder(formatTemplate.Evaluate(null));
				}
			}
			if (text.P() <= 32768)
			{
				A_0.Write("MIRORELPrintKeyWord.Exec(");
				A_0.WriteConstructor("MIRORELPrintKeyWord", new object[]
				{
					this.GetKeywordName(),
					text.ToString(),
					this.printToFeed,
					literal
				}).Write(", ");
				A_0.WriteContext().Write(")").EndStatement();
				return;
			}
			SessionState state = new SessionState();
			state.Text = A_0.CreateVariable("buffer");
			A_0.Write("String ").Write(state.Text).Write(" = \"\"").EndStatement();
			for (int i = 0; i < text.P(); i += 32768)
			{
				A_0.Write(state.Text).Write(" += ").WriteQuoted(StringHelper.d(text, i, Math.Min(text.P(), i + 32768))).EndStatement();
			}
			A_0.Write("MIRORELPrintKeyWord.Exec(");
			A_0.WriteConstructor("MIRORELPrintKeyWord", new object[]
			{
				this.GetKeywordName(),
				state,
				this.printToFeed,
				literal
			}).Write(", ");
			A_0.WriteContext().Write(")").EndStatement();
		}

		internal static KeywordDescriptor Definition = new KeywordDescriptor("print", "mirorel:print", "api:print", "arc:print", new string[0]);

		private string keywordName;

		private FormatTemplate template;

		internal bool isLiteral;

		private ElementNode element;

		internal bool printToFeed;

		private TextBuilder content = new TextBuilder();
	}

	internal sealed class PushKeyword : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
		public PushKeyword(ElementNode A_0)
		{
			this.element = A_0;
			this.keywordName = PushKeyword.Definition.GetKeyFor(A_0);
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

		public void Execute(RequestContext A_0)
		{
			A_0.SetStage(this.element.p);
			A_0.NotifyEnter(this);
			try
			{
				PushKeyword.PushItem(this, A_0);
			}
			catch (ProviderException ex)
			{
				A_0.NotifyError(this, ex);
				throw;
			}
			finally
			{
				A_0.NotifyExit(this);
			}
		}

		public static void PushItem(PushKeyword A_0, RequestContext A_1)
		{
			bool flag = false;
			if (A_0.encoding != null && A_0.encoding.Evaluate(A_1).ToLower().Equals("evdefen"))
			{
				flag = true;
			}
			if (A_0.itemName != null)
			{
				A_0.item = A_1.TryGetItem(A_0.itemName.Evaluate(A_1));
				if (A_0.item == null)
				{
					throw new ScriptException(A_0.GetKeywordName(), "No such item " + A_0.itemName.Evaluate(A_1), A_0.element);
				}
				if (A_1.options.IsReadOnly && !ResourceSettings.GetFlag(40) && !ResourceSettings.GetFlag(41))
				{
					AttributeItem copy = AttributeItem.Duplicate(A_0.item, true);
					A_0.item.RemoveAttributes("*");
					A_0.item = copy;
				}
			}
			else
			{
				A_0.item = A_1.GetCurrentOutput();
			}
			if (flag)
			{
				A_0.item.ReplaceAttribute("_evdefen_description", "true");
			}
			AttributeItem metaItem = null;
			if (A_0.meta != null)
			{
				metaItem = A_1.TryGetItem(A_0.meta.Evaluate(A_1));
			}
			if (metaItem != null)
			{
				A_1.PushData(metaItem);
			}
			try
			{
				A_1.InvokeCurrentCallback(A_0.item);
			}
			finally
			{
				if (metaItem != null)
				{
					A_1.PopData();
				}
			}
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void GenerateCode(CodeBuilder A_0)
		{
			if (A_0 is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)A_0);
				return;
			}
			A_0.Unsupported(this.GetKeywordName());
		}

		private void GenerateExec(DefaultCodeBuilder A_0)
		{
			if (this.element != null)
			{
				A_0.WriteCommentRef(this.element).NewLine();
			}
			A_0.Write("MIRORELPushKeyWord.Exec(");
			A_0.WriteConstructor("MIRORELPushKeyWord", new object[]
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
				A_0.TrimTail(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				A_0.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(A_0.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
				for (ItemEnumerator enumerator = children.CreateReader(); enumerator.lA(); )
				{
					BaseTag child = (BaseTag)((ElementNode)enumerator.lV()).eda;
					if (child != null)
					{
						child.WU(A_0);
					}
				}
				A_0.Outdent().Write("}").NewLine();
				A_0.ReleaseContextVariable();
				A_0.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				A_0.TrimTail(1).Write("/*#, null#*/)");
			}
			A_0.Write(", ");
			A_0.WriteContext().Write(")").EndStatement();
		}

		internal static KeywordDescriptor Definition = new KeywordDescriptor("push", "mirorel:push", "api:push", "arc:push", new string[0]);

		private string keywordName;

		private FormatTemplate encoding;

		private FormatTemplate description;

		private FormatTemplate itemName;

		private FormatTemplate meta;

		private FormatTemplate title;

		private AttributeItem item;

		private ElementNode element;
	}

	internal sealed partial class RenderKeyword : BaseTag, ICondition2, IFeedBase
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); } void IFeedBase.Process(RequestContext context, AttributeItem item) { this.HandleItem(context, item); }
		public RenderKeyword(ElementNode A_0)
		{
			this.element = A_0;
			this.keywordName = RenderKeyword.Definition.GetKeyFor(A_0);
			this.workingDirectory = this.element.edb.ecr;
			this.catchBlocks = new ObjectList();
			for (ItemEnumerator enumerator = A_0.ecv.k(); enumerator.lA(); )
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
			if (this.template == null && this.templateData == null)
			{
				throw new ScriptException(this.GetKeywordName(), "The parameter template must be specified.", this.element);
			}
			if (this.parseError != null)
			{
				throw new ScriptException(this.GetKeywordName(), this.parseError, this.element);
			}
		}

		public void Execute(RequestContext A_0)
		{
			A_0.SetStage(this.element.p);
			A_0.NotifyEnter(this);
			try
			{
				RenderKeyword.RenderTemplate(this, A_0);
			}
			catch (ProviderException ex)
			{
				A_0.NotifyError(this, ex);
				throw;
			}
			finally
			{
				A_0.NotifyExit(this);
			}
		}

		public static void RenderTemplate(RenderKeyword A_0, RequestContext A_1)
		{
			RequestContext parent = A_1;
			RequestContext child = null;
			DataStream stream = null;
			try
			{
				ContextLoader loader = A_0.LoadTemplate(A_1);
				if (A_1.options.Segments.j() > 200)
				{
					throw new ScriptException(A_0.GetKeywordName(), "Unable to render template because scripts circular references.", A_0.element);
				}
				if (A_0.saveAs != null)
				{
					string text = A_0.workingDirectory;
					string filepath = MirorelUtils.ResolveRelativePath(A_1, text, A_0.saveAs.Evaluate(A_1));
					try
					{
						stream = new FileWriteStream2(filepath);
					}
					catch (FileNotFoundException ex)
					{
						throw new ScriptException(A_0.GetKeywordName(), "Unable to render template because: " + ex.Message + ".", A_0.element);
					}
					child = A_1.CloneContext(A_0, null, stream);
				}
				else if (A_0.target != null || (A_0.onError != null && StringUtil2.cF(A_0.onError, "clear")))
				{
					stream = new OutputCapture();
					child = A_1.CloneContext(A_0, null, stream);
				}
				else
				{
					child = A_1.CloneContext(A_0, null, parent.GetStoredStream());
				}
				child.options = parent.options;
				child.variables = parent.variables;
				for (int i = 0; i < child.options.Items.GetCount(); i++)
				{
					string text2 = (string)parent.options.Items.Fetch(i);
					if (parent.items.f(text2) != null)
					{
						child.items.a(text2, parent.items.f(text2));
					}
				}
				AttributeItem childInput = child.GetOrCreateInput("_input");
				childInput.AddParent(A_0.inputItem);
				if (A_0.input != null)
				{
					ObjectList inputNames = MirorelUtils.SplitTrimmed(StringUtil2.gI(A_0.input.Evaluate(A_1)), null);
					for (int j = 0; j < inputNames.GetCount(); j++)
					{
						AttributeItem inputSource = A_1.TryGetItem((string)inputNames.GetAt(j));
						if (inputSource == null)
						{
							throw new ScriptException(A_0.GetKeywordName(), "Item " + (string)inputNames.GetAt(j) + " used as an input item does not exist.", A_0.element);
						}
						childInput.AddParent(inputSource);
					}
				}
				if (A_0.output != null)
				{
					ObjectList outputNames = MirorelUtils.SplitTrimmed(StringUtil2.gI(A_0.output.Evaluate(A_1)), null);
					for (int k = 0; k < outputNames.GetCount(); k++)
					{
						AttributeItem outputItem = parent.GetOrCreateItem((string)outputNames.GetAt(k));
						child.items.a(outputItem.Name, outputItem);
					}
				}
				A_1.options.Segments.r(loader.lo());
				try
				{
					loader.WA(child);
					if (stream is OutputCapture)
					{
						byte[] array = ((OutputCapture)stream).b();
						try
						{
							if (array != null && array.Length != 0)
							{
								if (A_0.target == null)
								{
									parent.GetStoredStream().WI(array);
								}
								else
								{
									string text3 = A_0.target.Evaluate(A_1);
									int num = text3.IndexOf('.');
									AttributeItem targetItem = null;
									if (num > 0)
									{
										targetItem = A_1.GetOrCreateItem(StringHelper.e(text3, 0, num));
										text3 = StringHelper.Y(text3, num + 1);
									}
									else
									{
										targetItem = A_1.GetCurrentOutput();
									}
									targetItem.AddAttribute(text3, ByteCodec.i(array));
								}
							}
						}
						catch (Exception ex2)
						{
							throw new ScriptException(A_0.GetKeywordName(), ExceptionFormatter.H(ex2), A_0.element);
						}
					}
				}
				catch (BreakException)
				{
				}
				catch (ProviderException ex3)
				{
					bool flag = false;
					try
					{
						flag = A_0.ExecuteCatches(ex3, A_1);
					}
					catch (ProviderException caught)
					{
						A_0.pendingError = caught;
					}
					if (!flag)
					{
						A_0.pendingError = ex3;
					}
				}
				finally
				{
					A_1.options.Segments.O();
					try
					{
						A_0.ExecuteFinally(A_1);
					}
					finally
					{
						if (A_0.pendingError != null)
						{
							ProviderException error = A_0.pendingError;
							A_0.pendingError = null;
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

		protected internal void ExecuteFinally(RequestContext A_0)
		{
			if (this.finallyHandler != null)
			{
				this.finallyHandler(A_0);
				return;
			}
			if (this.finallyBlock != null)
			{
				this.finallyBlock.Execute(A_0);
			}
		}

		protected internal bool ExecuteCatches(ProviderException A_0, RequestContext A_1)
		{
			if (this.catchHandler != null)
			{
				return this.catchHandler(A_0, A_1);
			}
			for (int i = 0; i < this.catchBlocks.GetCount(); i++)
			{
				ExceptionHandler handler = (ExceptionHandler)this.catchBlocks.GetAt(i);
				handler.X(A_0);
				handler.WN(A_1);
				if (handler.c())
				{
					return true;
				}
			}
			return false;
		}

		private ContextLoader LoadTemplate(RequestContext A_0)
		{
			ContextLoader result;
			if (this.templateData != null)
			{
				string str = this.templateData.Evaluate(A_0);
				ContextLoader loader = new ScriptRunner(null);
				((ScriptRunner)loader).ParseScript(this.workingDirectory, null, str, null, null);
				result = loader;
			}
			else
			{
				ContextLoader loader = null;
				string text = this.workingDirectory;
				string text2 = this.template.Evaluate(A_0);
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
				if (!flag && text2 != null && (text2.EndsWith(".xlsx") || text2.EndsWith(".xltx")))
				{
					flag = true;
				}
				string text3 = text2;
				if (text2.IndexOf('~') != -1)
				{
					text2 = MirorelUtils.ResolvePath(A_0, text2);
				}
				else if (text != null)
				{
					text2 = MirorelUtils.ResolveRelativePath(A_0, text, text2);
				}
				if (!this.runLocal)
				{
					text = MirorelUtils.GetFullDirectory(text2);
				}
				if (flag)
				{
					DataStream stream = (A_0 == null) ? null : A_0.GetStreamValue(text2);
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
					if (ResourceSettings.GetFlag(1))
					{
						loader = MirorelUtils.OpenLocalFile(A_0, text2, text);
					}
					if (loader == null)
					{
						loader = MirorelUtils.TryLoadResource(A_0, text2, text, text2);
					}
					if (loader == null)
					{
						loader = MirorelUtils.OpenLocalFile(A_0, text2, text);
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

		public void AddChildScript(ElementNode A_0)
		{
			if (A_0.eda is ExceptionHandler)
			{
				this.element.i(A_0);
				this.catchBlocks.Append(A_0.eda);
				return;
			}
			if (A_0.eda is FinallyElement)
			{
				if (this.finallyBlock == null)
				{
					this.finallyBlock = (FinallyElement)A_0.eda;
				}
				else
				{
					throw new ScriptException(KeywordDescriptor.QualifyKey(this.GetKeywordName(), "script"), KeywordDescriptor.QualifyKey(this.GetKeywordName(), "finally") + " can not be repeated within a " + KeywordDescriptor.QualifyKey(this.GetKeywordName(), "script") + " section.", this.element);
				}
				this.element.i(A_0);
				return;
			}
			this.parseError = "Only " + KeywordDescriptor.QualifyKey(this.GetKeywordName(), "catch") + " or " + KeywordDescriptor.QualifyKey(this.GetKeywordName(), "finally") + " may be used within " + this.GetKeywordName() + ".";
		}

		public void HandleItem(RequestContext A_0, AttributeItem A_1)
		{
		}

		public string GetKeywordName()
		{
			return this.keywordName;
		}

		public void GenerateCode(CodeBuilder A_0)
		{
			if (A_0 is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)A_0);
				return;
			}
			A_0.Unsupported(this.GetKeywordName());
		}

		private void GenerateExec(DefaultCodeBuilder A_0)
		{
			if (this.element != null)
			{
				A_0.WriteCommentRef(this.element).NewLine();
			}
			A_0.Write("MIRORELRenderKeyWord.Exec(");
			A_0.WriteConstructor("MIRORELRenderKeyWord", new object[]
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
				A_0.TrimTail(1).Write("/*#, null, null#*/)");
			}
			else
			{
				A_0.TrimTail(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				if (this.catchBlocks.GetCount() > 0)
				{
					A_0.Write("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException " + A_0.CreateVariable("exr") + ", MIRORELIntContext ").Write(A_0.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					A_0.Write("boolean ").Write(A_0.CreateVariable("caughtEx")).Write(" = false").EndStatement();
					for (int i = 0; i < this.catchBlocks.GetCount(); i++)
					{
						((ExceptionHandler)this.catchBlocks.GetAt(i)).WU(A_0);
					}
					A_0.Write("return ").Write(A_0.GetVariableName("caughtEx")).EndStatement();
					A_0.Outdent().Write("}").NewLine();
					A_0.ReleaseVariable("caughtEx");
					A_0.ReleaseVariable("exr");
					A_0.ReleaseContextVariable();
				}
				else
				{
					A_0.Write("/*#, null#*/");
				}
				if (this.finallyBlock != null)
				{
					A_0.Write("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").Write(A_0.CreateContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					this.finallyBlock.Visit(A_0);
					A_0.Outdent().Write("}").NewLine();
					A_0.ReleaseContextVariable();
				}
				else
				{
					A_0.Write("/*#, null#*/");
				}
				A_0.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			A_0.Write(", ");
			A_0.WriteContext().Write(")").EndStatement();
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

		private ProviderException pendingError;

		private string onError;

		private string workingDirectory;

		private SectionDelegate finallyHandler;

		private ExceptionDelegate catchHandler;

		private ObjectList catchBlocks = new ObjectList();

		private AttributeItem inputItem = new AttributeItem("mirorel:render input item");

		private bool runLocal = true;
	}

	internal sealed class ItemCollector : IFeedBase
	{ void IFeedBase.Process(RequestContext context, AttributeItem item) { this.HandleItem(context, item); }
		public ItemCollector(FeedSink A_0)
		{
			this.feedSink = A_0;
		}

		public void HandleItem(RequestContext A_0, AttributeItem A_1)
		{
			if (!this.initialized)
			{
				if (this.feedSink == null)
				{
					this.Initialize(A_0);
				}
				AttributeItem current = A_0.GetCurrentData();
				string text = current.TryGetValue("_opname", false);
				if (text != null)
				{
					this.commandResult = (CommandResult)A_0.options.Properties.f(text);
				}
				if (this.commandResult != null)
				{
					this.commandResult.v(current);
				}
				if (this.listener != null)
				{
					this.initialized = true;
					this.listener.BeginRun(A_0);
				}
			}
			AttributeItem copy = null;
			if (A_0.options.IsReadOnly)
			{
				copy = AttributeItem.Duplicate(A_1, false);
				A_1.RemoveAttributes("*");
			}
			if (this.collected != null)
			{
				if (copy == null)
				{
					AttributeItem merged = new AttributeItem();
					if (A_1.IsVectorBased())
					{
						merged.SetHashBased(true);
					}
					merged.MergeFrom(A_1, false);
					MirorelItemAdapter adapter = new MirorelItemAdapter(merged);
					this.collected.Add(adapter);
				}
				else
				{
					this.collected.Add(copy);
				}
			}
			if (this.feedSink != null)
			{
				MirorelItemAdapter adapter2 = null;
				if (copy == null)
				{
					adapter2 = new MirorelItemAdapter(A_1);
				}
				else
				{
					adapter2 = new MirorelItemAdapter(copy);
				}
				this.feedSink.Nq(adapter2);
				return;
			}
			if (this.listener != null)
			{
				this.listener.OnUntakenItem(A_0, A_1);
			}
		}

		private void Initialize(RequestContext A_0)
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
		public RestrictKeyword(ElementNode A_0)
		{
			this.element = A_0;
			this.keywordName = RestrictKeyword.Definition.GetKeyFor(A_0);
			this.scriptPath = this.element.edb.A;
			this.elseBlock = null;
			ObjectList children = this.element.w();
			if (children != null && children.GetCount() > 0)
			{
				this.NestingLevel = 1;
			}
			if (this.NestingLevel == 0)
			{
				KeywordFactory.CreateKeyword(A_0.a());
				if (!(A_0.a().eda is ScriptBlock))
				{
					throw new ScriptException(this.GetKeywordName(), this.GetKeywordName() + " can only appear at the top of the script.", A_0);
				}
			}
			for (ItemEnumerator enumerator = A_0.ecv.k(); enumerator.lA(); )
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.lV();
				string text = attribute.f();
				string text2 = attribute.k();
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
					throw new ScriptException(this.GetKeywordName(), "Unknown attribute " + text + ".", A_0);
				}
			}
		}

		public RestrictKeyword(string A_0, string A_1, string A_2)
		{
			if (!MirorelUtils.IsBlank(A_0))
			{
				this.users = new FormatTemplate(A_0, null);
			}
			if (!MirorelUtils.IsBlank(A_1))
			{
				this.roles = new FormatTemplate(A_1, null);
			}
			this.scriptPath = A_2;
		}

		public void Execute(RequestContext A_0)
		{
			if (this.NestingLevel == 1)
			{
				if (this.IsAuthorized(A_0))
				{
					for (ItemEnumerator enumerator = this.element.w().CreateReader(); enumerator.lA(); )
					{
						BaseTag child = (BaseTag)((ElementNode)enumerator.lV()).eda;
						if (child != null)
						{
							child.WN(A_0);
						}
					}
					return;
				}
				if (this.elseBlock != null)
				{
					this.elseBlock.WN(A_0);
				}
			}
		}

		public bool IsAuthorized(RequestContext A_0)
		{
			HttpContext httpContext = HostLocator.GetCurrentHost();
			string opname_Pathname = (httpContext == null) ? A_0.GetDataAt().GetValue("") : httpContext.F().p();
			string text = (this.methods == null) ? null : this.methods.Evaluate(A_0);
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
			bool authorized = false;
			string allowedUsers = (this.users == null) ? null : this.users.Evaluate(A_0);
			string allowedRoles = (this.roles == null) ? null : this.roles.Evaluate(A_0);
			string[] roleList = RestrictKeyword.SplitNames(allowedRoles);
			string[] tokenList = (this.authTokens == null) ? null : StringUtil2.G(this.authTokens.Evaluate(A_0), true, new char[]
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
			if (authToken == null)
			{
				authToken = A_0.options.Description;
			}
			if (allowedUsers != null && !MirorelUtils.IsBlank(user))
			{
				authorized = StringUtil2.cD(user, RestrictKeyword.SplitNames(allowedUsers));
			}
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
					if (authToken.Equals(tokenList[k]))
					{
						authorized = true;
						break;
					}
				}
			}
			if (!authorized)
			{
				RequestContext authContext = A_0.CloneContext(A_0.GetCurrentCallback(), A_0.inputStream, A_0.requestStream);
				authContext.options = ResourceSettings.CloneSettings(A_0.options);
				authContext.options.ScriptText = null;
				ConnectionProperties connection = new OperationContext(authContext);
				string text2 = MirorelUtils.ToForwardSlashes(this.scriptPath);
				string value3 = MirorelUtils.ToForwardSlashes(A_0.options.DefaultDirectory);
				if (text2.IndexOf(value3) != -1 && value3.Length < text2.Length)
				{
					text2 = StringHelper.Y(text2, value3.Length);
				}
				if (!StringUtil2.ge(RequestHost.emptyValue) && !StringUtil2.ge(user))
				{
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
					DataRow2[] results = connection.ho(RequestHost.emptyValue, row, connection.BI());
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
				if (!authorized)
				{
					string opname_Username = "";
					string text3 = user;
					string str = "";
					if (httpContext != null)
					{
						string text4 = A_0.GetItemOrNull("").GetValue("Authorization");
						if (text4 != null && text4.Length > 0)
						{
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
						if (!MirorelUtils.IsBlank(text3) || !MirorelUtils.IsBlank(authToken))
						{
							DataRow2 loginRow = connection.Bq();
							loginRow.pU(AuthParameterNames.UserKey, text3);
							loginRow.pU(AuthParameterNames.PasswordKey, opname_Username);
							loginRow.pU(AuthParameterNames.AuthMethodKey, str);
							loginRow.pU(AuthParameterNames.AuthTokenKey, authToken);
							loginRow.pU(AuthParameterNames.AuthTokenFromUrlKey, tokenFromUrl.ToString() ?? "");
							DataRow2[] loginResults = connection.ho(RequestHost.fallbackValue, loginRow, connection.BI());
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
							DataRow2[] checkResults = connection.ho(RequestHost.emptyValue, checkRow, connection.BI());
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
			if (authorized && !MirorelUtils.IsBlank(user))
			{
				((MirorelItem)A_0.items.f("_mirorel")).AuthUser = user;
			}
			if (this.NestingLevel != 1 && !authorized && httpContext != null)
			{
				AttributeItem headers = A_0.GetItemOrNull("");
				string text6 = (this.authScheme == null) ? "Basic" : this.authScheme.Evaluate(A_0);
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
				AttributeItem response = A_0.GetItemOrNull("_response");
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

		public string GetAuthResult()
		{
			return this.errorMessage;
		}

		public string GetAuthMessage()
		{
			return this.errorCode;
		}

		public void AddChildScript(ElementNode A_0)
		{
			if (A_0.eda is ChildElement)
			{
				this.element.i(A_0);
				this.elseBlock = (ChildElement)A_0.eda;
			}
		}

		public static string GetUserFromPath(HttpContext A_0)
		{
			if (A_0 == null)
			{
				return null;
			}
			string result = null;
			string text = A_0.F().A();
			string text2 = A_0.F().i();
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

		private static string[] SplitNames(string A_0)
		{
			if (StringUtil2.ge(A_0))
			{
				return null;
			}
			string[] array = StringUtil2.G(A_0, true, new char[]
			{
				',',
				';',
				'\t',
				'\n'
			}, true, true);
			if (A_0.IndexOf('\\') < 0)
			{
				return array;
			}
			string[] array2 = StringUtil2.P(A_0, true, new char[]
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

		public void GenerateCode(CodeBuilder A_0)
		{
			if (this.NestingLevel == 0)
			{
				throw new ProviderException(KeywordDescriptor.QualifyKey(this.GetKeywordName(), "compile"), "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
			}
			if (A_0 is DefaultCodeBuilder)
			{
				this.GenerateExec((DefaultCodeBuilder)A_0);
				return;
			}
			A_0.Unsupported(this.GetKeywordName());
		}

		private void GenerateExec(DefaultCodeBuilder A_0)
		{
			if (this.element != null)
			{
				A_0.WriteCommentRef(this.element).NewLine();
			}
			A_0.Write("if (");
			A_0.WriteConstructor("MIRORELRestrictKeyWord", new object[]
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
			A_0.WriteContext().Write(")) {").NewLine().Indent();
			for (ItemEnumerator enumerator = this.element.w().CreateReader(); enumerator.lA(); )
			{
				BaseTag child = (BaseTag)((ElementNode)enumerator.lV()).eda;
				if (child != null)
				{
					child.WU(A_0);
				}
			}
			if (this.elseBlock != null)
			{
				A_0.Outdent().Write("} else {").NewLine().Indent();
				this.elseBlock.WU(A_0);
			}
			A_0.Outdent().Write("}").NewLine();
		}

		public string CompileInline(CodeBuilder A_0)
		{
			if (this.NestingLevel == 1)
			{
				throw new ProviderException(KeywordDescriptor.QualifyKey(this.GetKeywordName(), "compile"), "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
			}
			if (A_0 is DefaultCodeBuilder)
			{
				return this.GenerateDeclaration((DefaultCodeBuilder)A_0);
			}
			A_0.Unsupported(this.GetKeywordName());
			return null;
		}

		private string GenerateDeclaration(DefaultCodeBuilder A_0)
		{
			if (this.element != null)
			{
				A_0.WriteCommentRef(this.element).NewLine();
			}
			string result = A_0.DeclareVariable("MIRORELRestrictKeyWord", new object[]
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
			A_0.EndStatement();
			return result;
		}

		public void SetScriptPath(string A_0)
		{
			this.scriptPath = A_0;
		}

		internal static KeywordDescriptor Definition = new KeywordDescriptor("restrict", "mirorel:restrict", "api:restrict", "arc:restrict", new string[0]);

		private string keywordName;

		public int NestingLevel;

		private ElementNode element;

		private BaseTag elseBlock;

		private FormatTemplate roles;

		private FormatTemplate users;

		private FormatTemplate authTokens;

		private FormatTemplate authScheme;

		private FormatTemplate methods;

		private string scriptPath;

		public bool IsPublic = true;

		private string errorMessage = "";

		private string errorCode = "";
	}
}
