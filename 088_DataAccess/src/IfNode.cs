namespace DataAccess
{
	/// <summary>
	/// The match keyword (mirorel:match; ElseNode takes it as a parent): runs its children when its value matches its pattern,
	/// exactly, as a glob ('*', '?') or as a regular expression found anywhere in the value, else its else branch. It follows
	/// 087's MatchKeyword (087_SqlFunctions/src/MatchKeyword.cs), whose else branch is 088's ElseNode (087's ChildElement);
	/// the glob is WildcardMatcher.MatchesCore.
	/// </summary>
	internal sealed class IfNode : IQueryHandler, IVisitor
	{
		internal static ElementDefinition Definition = new ElementDefinition("match", "mirorel:match", "api:match", "arc:match", System.Array.Empty<string>());

		private string name;
		private int matchType;
		private FormatString patternFormat;
		private FormatString valueFormat;
		private ParseNode node;
		private ElseNode elseBranch;
		private System.Text.RegularExpressions.Regex regex;

		/// <summary>087's MatchKeyword(ElementNode): value and pattern required, type exact (default), glob or regex.</summary>
		public IfNode(ParseNode node)
		{
			this.node = node;
			this.name = Definition.Y(node);
			string type = "exact";
			DictionaryEnumerator attributes = node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attrName = attribute.Y();
				string attrValue = attribute.q();
				if (StringSlicer.o(attrName, "pattern"))
				{
					this.patternFormat = new FormatString(attrValue, node);
				}
				else if (StringSlicer.o(attrName, "type"))
				{
					type = attrValue;
				}
				else if (StringSlicer.o(attrName, "value"))
				{
					this.valueFormat = new FormatString(attrValue, node);
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Unknown attribute " + attrName + ".", node);
				}
			}
			if (this.valueFormat == null || this.patternFormat == null)
			{
				throw new FormatterError(this.GetHandlerName(), "The attribute 'value' & 'pattern' must be specified for a " + this.GetHandlerName() + ".", node);
			}
			if (type.Equals("exact"))
			{
				this.matchType = 0;
			}
			else if (type.Equals("glob"))
			{
				this.matchType = 1;
			}
			else if (type.Equals("regex"))
			{
				this.matchType = 2;
			}
			else
			{
				throw new FormatterError(this.GetHandlerName(), "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
			}
		}

		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			try
			{
				if (IsMatch(this, context))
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
				else if (this.elseBranch != null)
				{
					this.elseBranch.HandleQuery(context);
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

		/// <summary>087's IsMatch: the regex is kept unless the pattern has formatters.</summary>
		private static bool IsMatch(IfNode keyword, ExecutionContext context)
		{
			string value = keyword.valueFormat.Render(context);
			string pattern = keyword.patternFormat.Render(context);
			switch (keyword.matchType)
			{
				case 0:
					return pattern.Equals(value);
				case 1:
					return WildcardMatcher.MatchesCore(value, pattern);
				case 2:
					if (keyword.regex == null || keyword.patternFormat.HasFormatters())
					{
						keyword.regex = new System.Text.RegularExpressions.Regex(pattern);
					}
					return keyword.regex.Match(value).Success;
			}
			return false;
		}

		/// <summary>087's AttachElse: an else that follows is taken out of the children as the else branch.</summary>
		public void Visit(ParseNode child)
		{
			if (child.jve is ElseNode)
			{
				this.node.a(child);
				this.elseBranch = (ElseNode)child.jve;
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
				this.EmitCode((CodeEmitter2)emitter);
				return;
			}
			emitter.p(this.GetHandlerName());
		}

		private void EmitCode(CodeEmitter2 emitter)
		{
			if (this.node != null)
			{
				emitter.g(this.node).b();
			}
			emitter.E("if (MIRORELMatchKeyWord.Exec(");
			emitter.a("MIRORELMatchKeyWord", this.GetHandlerName(), this.patternFormat, this.matchType, this.valueFormat).E(", ");
			emitter.h().E(")) {").b().p();
			DictionaryEnumerator children = this.node.l().C();
			while (children.XtN())
			{
				IQueryHandler child = (IQueryHandler)((ParseNode)children.XtX()).jve;
				if (child != null)
				{
					child.HandleCommand(emitter);
				}
			}
			if (this.elseBranch != null)
			{
				emitter.x().E("} else {").b().p();
				this.elseBranch.HandleCommand(emitter);
			}
			emitter.x().E("}").b();
		}
	}
}
