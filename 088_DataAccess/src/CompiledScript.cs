namespace DataAccess
{
	/// <summary>
	/// The print keyword (mirorel:print; MirorelScriptRunner makes one for the text between elements and adds to it, ScriptElement
	/// takes its text as a script language's code): its text, read through its [..] formatters unless literal, goes to the stream
	/// the context writes to. It follows 087's PrintKeyword (087_SqlFunctions/src/SqlFunctions/flush_keywords.cs) under the
	/// callers' names: i AppendOutput, f GetOutputText, K isLiteral; 088's context holds one stream (pY), so printtofeed is read
	/// and, as there, the text also goes to that one stream only.
	/// </summary>
	internal sealed class CompiledScript : IQueryHandler
	{
		internal static ElementDefinition Definition = new ElementDefinition("print", "mirorel:print", "api:print", "arc:print", System.Array.Empty<string>());

		private string name;

		private ParseNode node;

		private FormatString format;

		private TextBuffer content = new TextBuffer();

		/// <summary>The text is taken as written, without its formatters (ScriptElement sets it for a language's code).</summary>
		internal bool K;

		internal bool PrintToFeed;

		/// <summary>087's PrintKeyword(ElementNode): the node's text, and the printtofeed and literal attributes.</summary>
		public CompiledScript(ParseNode node)
		{
			this.node = node;
			this.name = Definition.Y(node);
			this.content.Append(node.D());
			DictionaryEnumerator attributes = node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attrName = attribute.Y();
				string attrValue = attribute.q();
				if (StringSlicer.o(attrName, "printtofeed") && attrValue.ToLower().Equals("true"))
				{
					this.PrintToFeed = true;
				}
				else if (StringSlicer.o(attrName, "literal") && attrValue.ToLower().Equals("true"))
				{
					this.K = true;
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Unknown attribute \"" + attrName + "\".", node);
				}
			}
		}

		/// <summary>Adds text to print (087's AppendOutput; MirorelScriptRunner.AddPrintNode).</summary>
		internal void i(string text)
		{
			this.content.Append(text);
			this.format = null;
		}

		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			try
			{
				string text = CompiledScript.f(this, context);
				StreamWrapper stream = context.pY();
				if (text != null && stream != null)
				{
					try
					{
						stream.Write(System.Text.Encoding.UTF8.GetBytes(text));
					}
					catch (System.Exception ex)
					{
						throw new FormatterError(this.GetHandlerName(), ErrorFormatter.a(ex), this.node);
					}
				}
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

		/// <summary>The text to print (087's GetOutputText): as written when literal, else read through its formatters.</summary>
		internal static string f(CompiledScript script, ExecutionContext context)
		{
			if (script.K)
			{
				return script.content.ToString();
			}
			if (script.format == null)
			{
				script.format = new FormatString(script.content.ToString(), script.node, false);
			}
			return script.format.Render(context);
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		/// <summary>087's GenerateCode: the compiler writes the keyword's text as a comment and its constructor call.</summary>
		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				CodeEmitter2 writer = (CodeEmitter2)emitter;
				writer.q(this.content.ToString()).b();
				writer.E("MIRORELPrintKeyWord.Exec(");
				writer.a("MIRORELPrintKeyWord", this.GetHandlerName(), this.content.ToString(), this.PrintToFeed, this.K).E(", ");
				writer.h().E(")").E();
				return;
			}
			emitter.p(this.GetHandlerName());
		}
	}
}
