namespace DataAccess
{
	/// <summary>
	/// The info keyword (mirorel:info; ScriptElement takes its FeedInfo, MirorelScriptRunner stops printing the text inside
	/// it): following 087's InfoCommand (087_SqlFunctions/src/SqlFunctions/InfoCommand.cs): its known attributes and its
	/// inner text (the input, output and attr markup, text to the script parser) written back as the info's text that FeedInfo
	/// reads; l its definition (Descriptor), f the info (GetOutput). It does nothing when run.
	/// </summary>
	internal sealed class InfoProvider : IQueryHandler
	{
		internal static ElementDefinition l = new ElementDefinition("info", "mirorel:info", "api:info", "arc:info", System.Array.Empty<string>());

		private string name;

		private ParseNode node;

		private FeedInfo info;

		public InfoProvider(ParseNode node)
		{
			this.node = node;
			this.name = l.Y(node);
			ScriptExecutor.b(this.node.x());
			string description = "";
			string keywords = "";
			string title = "";
			string treatas = "list";
			string url = "";
			string properties = "";
			int validate = -1;
			string compileoptions = "";
			string connection = "";
			string restrictuser = "";
			string restrictrole = "";
			System.Text.StringBuilder otherAttributes = new System.Text.StringBuilder();
			DictionaryEnumerator attributes = this.node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string key = attribute.Y();
				string value = attribute.q();
				if (key.StartsWith("desc"))
				{
					description = value;
				}
				else if (key.StartsWith("title"))
				{
					title = value;
				}
				else if (key.StartsWith("url"))
				{
					url = value;
				}
				else if (key.ToLower().Equals("treatas"))
				{
					treatas = value;
				}
				else if (key.ToLower().Equals("keywords"))
				{
					keywords = value;
				}
				else if (key.ToLower().StartsWith("prop"))
				{
					properties = value;
				}
				else if (key.ToLower().Equals("validate"))
				{
					validate = value.ToLower().Equals("true") ? 1 : 0;
				}
				else if (key.ToLower().Equals("compileoptions"))
				{
					compileoptions = value;
				}
				else if (key.ToLower().Equals("connection"))
				{
					connection = value;
				}
				else if (key.ToLower().Equals("restrictuser"))
				{
					restrictuser = value;
				}
				else if (key.ToLower().Equals("restrictrole"))
				{
					restrictrole = value;
				}
				else if ("other".Equals(attribute.GetPrefix()))
				{
					otherAttributes.Append("\" other:").Append(key).Append("=\"").Append(value);
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Attribute " + key + " is not recognized by Info keyword.", this.node);
				}
			}
			System.Text.StringBuilder start = new System.Text.StringBuilder();
			start.Append("<").Append(this.GetHandlerName()).Append(" description=\"").Append(description);
			start.Append("\" keywords=\"").Append(keywords);
			start.Append("\" title=\"").Append(title);
			start.Append("\" treatas=\"").Append(treatas);
			start.Append("\" url=\"").Append(url);
			start.Append("\" properties=\"").Append(properties);
			start.Append("\" compileoptions=\"").Append(compileoptions);
			start.Append("\" connection=\"").Append(connection);
			start.Append("\" restrictuser=\"").Append(restrictuser);
			start.Append("\" restrictrole=\"").Append(restrictrole);
			start.Append(otherAttributes.ToString());
			start.Append("\" ");
			if (validate != -1)
			{
				start.Append("validate=\"").Append(validate == 1 ? "true" : "false").Append("\" ");
			}
			start.Append(">");
			this.info = new FeedInfo(this.GetHandlerName(), AttributeKeys.n(this.node.jvf == null ? "" : this.node.jvf.juv));
			string inner = this.node.D();
			this.info.u(new string[] { start.ToString(), inner != null && inner.Length > 0 ? inner : null, "</", this.GetHandlerName(), ">" });
		}

		public FeedInfo f()
		{
			return this.info;
		}

		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			context.C(this);
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				emitter.q("There is nothing to be done when Info Executes").b();
				return;
			}
			emitter.p(this.GetHandlerName());
		}
	}
}
