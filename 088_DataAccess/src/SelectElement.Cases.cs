namespace DataAccess
{
	/// <summary>A branch of a select (SelectElement runs the children that match its value and writes their code): 087's CaseKeyword.Matches/EmitMatch.</summary>
	internal interface IMatchCase : IQueryHandler
	{
		// 087's CaseKeyword.Matches
		bool Y(string value, ExecutionContext context);

		// 087's CaseKeyword.EmitMatch: the branch's code over the select's match variable, setting its found flag (null: none)
		void x(CodeEmitter emitter, string matchVariable, string foundVariable);
	}

	/// <summary>
	/// The case keyword (mirorel:case, a child of select only): matches the select's value exactly, as a glob or as a regular
	/// expression, and runs its children. It follows 087's CaseKeyword (087_SqlFunctions/src/SqlFunctions/CaseKeyword.cs)
	/// under 088's names as IfNode ports 087's MatchKeyword (the glob is WildcardMatcher.MatchesCore).
	/// </summary>
	internal sealed class CaseElement : IMatchCase
	{
		internal static ElementDefinition Definition = new ElementDefinition("case", "mirorel:case", "api:case", "arc:case", System.Array.Empty<string>());

		private string name;
		private System.Text.RegularExpressions.Regex regex;
		private FormatString caseValue;
		private int matchType;
		private ParseNode node;

		// 087's CaseKeyword(ElementNode)
		public CaseElement(ParseNode node)
		{
			this.node = node;
			this.name = Definition.Y(node);
			ScriptExecutor.b(node.x());
			if (!SelectElement.SelectKeyword.g(node.x().w()))
			{
				throw new FormatterError(this.GetHandlerName(), this.GetHandlerName() + " cannot be within " + node.x().Y() + ".", node);
			}
			DictionaryEnumerator attributes = node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attrName = attribute.Y();
				string attrValue = attribute.q();
				if (attrName.Equals("value"))
				{
					this.caseValue = new FormatString(attrValue, node);
				}
				else if (attrName.Equals("match"))
				{
					if (attrValue.Equals("exact")) { this.matchType = 0; }
					else if (attrValue.Equals("glob")) { this.matchType = 1; }
					else if (attrValue.Equals("regex")) { this.matchType = 2; }
					else
					{
						throw new FormatterError(this.GetHandlerName(), "The attribute match can only take the values exact, glob and regex.", node);
					}
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Unknown attribute " + attrName + ".", node);
				}
			}
			if (this.caseValue == null)
			{
				throw new FormatterError(this.GetHandlerName(), "Attribute value must be specified.", node);
			}
			if (this.matchType == 2 && !this.caseValue.HasFormatters())
			{
				try
				{
					this.regex = new System.Text.RegularExpressions.Regex(this.caseValue.Render(null));
				}
				catch (System.ArgumentException ex)
				{
					throw new FormatterError(this.GetHandlerName(), ex.Message, node);
				}
			}
		}

		// 087's CaseKeyword.Run
		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			try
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

		// 087's CaseKeyword.Matches
		public bool Y(string value, ExecutionContext context)
		{
			switch (this.matchType)
			{
				case 0:
					return value.Equals(this.caseValue.Render(context));
				case 1:
					return WildcardMatcher.MatchesCore(value, this.caseValue.Render(context));
				case 2:
					if (this.caseValue.HasFormatters() || this.regex == null)
					{
						this.regex = new System.Text.RegularExpressions.Regex(this.caseValue.Render(context));
					}
					return this.regex.Match(value).Success;
				default:
					return false;
			}
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		// 087's CaseKeyword.EmitCode: a case is written only through its select
		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				throw new ProviderException(ElementDefinition.D(this.GetHandlerName(), "compile"), "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
			}
			emitter.p(this.GetHandlerName());
		}

		// 087's CaseKeyword.EmitMatch
		public void x(CodeEmitter emitter, string matchVariable, string foundVariable)
		{
			if (!(emitter is CodeEmitter2))
			{
				emitter.p(this.GetHandlerName());
				return;
			}
			CodeEmitter2 writer = (CodeEmitter2)emitter;
			writer.q(this.GetHandlerName()).b();
			writer.E("if (");
			writer.a("MIRORELCaseKeyWord", new object[] { this.GetHandlerName(), this.matchType, this.caseValue }).T(".matches({0}, {1})) ", new string[] { matchVariable, writer.g() }).E("{").b().p();
			DictionaryEnumerator children = this.node.l().C();
			while (children.XtN())
			{
				IQueryHandler child = (IQueryHandler)((ParseNode)children.XtX()).jve;
				if (child != null)
				{
					child.HandleCommand(writer);
				}
			}
			if (foundVariable != null)
			{
				writer.T("{0} = true", new string[] { foundVariable }).E();
			}
			writer.x().E("}").b();
		}
	}

	/// <summary>
	/// The default branch of a select (mirorel:default, a child of select only; the select takes it out of its children and
	/// runs it when no case matched). It follows 087's DefaultBlock (087_SqlFunctions/src/SqlFunctions/DefaultBlock.cs).
	/// </summary>
	internal sealed class OtherwiseElement : IQueryHandler
	{
		internal static ElementDefinition Definition = new ElementDefinition("default", "mirorel:default", "api:default", "arc:default", System.Array.Empty<string>());

		private string name;
		private ParseNode node;

		// 087's DefaultBlock(ElementNode)
		public OtherwiseElement(ParseNode node)
		{
			this.node = node;
			this.name = Definition.Y(node);
			ScriptExecutor.b(node.x());
			if (!SelectElement.SelectKeyword.g(node.x().w()))
			{
				throw new FormatterError(this.GetHandlerName(), this.GetHandlerName() + " cannot be a child of " + node.x().Y() + ".", node);
			}
		}

		// 087's DefaultBlock.Run
		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			try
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

		public string GetHandlerName()
		{
			return this.name;
		}

		// 087's DefaultBlock.WriteCode
		public void HandleCommand(CodeEmitter emitter)
		{
			if (!(emitter is CodeEmitter2))
			{
				emitter.p(this.GetHandlerName());
				return;
			}
			emitter.q(this.GetHandlerName()).b();
			DictionaryEnumerator children = this.node.l().C();
			while (children.XtN())
			{
				IQueryHandler child = (IQueryHandler)((ParseNode)children.XtX()).jve;
				if (child != null)
				{
					child.HandleCommand(emitter);
				}
			}
		}
	}
}
