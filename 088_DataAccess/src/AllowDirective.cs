namespace DataAccess
{
	/// <summary>
	/// The restrict keyword (mirorel:restrict; ScriptElement keeps those of its top as its directives, ElseNode takes it as a
	/// parent): a script or a block only for the users, roles or tokens named. It follows 087's RestrictKeyword
	/// (087_SqlFunctions/src/SqlFunctions/flush_keywords.cs), over the web host as 088's IDocumentContext gives it (ReadBody the
	/// user, GetCursor the response, OpenSection the request, as ScriptElement.Run reads them). 087's role test, its request
	/// headers and tokens and its auth operations (RequestHost's operation names, OperationContext) have no counterpart in 088,
	/// so a user outside the list, or a request with no host (ContextProvider.CurrentContext() gives none), is refused.
	/// </summary>
	internal sealed class AllowDirective : IQueryHandler, IVisitor
	{
		internal static ElementDefinition Definition = new ElementDefinition("restrict", "mirorel:restrict", "api:restrict", "arc:restrict", System.Array.Empty<string>());

		private string name;
		private ParseNode node;
		private IQueryHandler elseBlock;
		private FormatString roles;
		private FormatString users;
		private FormatString authTokens;
		private FormatString authScheme;
		private FormatString methods;
		private string scriptPath;
		private string errorMessage = "";
		private string errorCode = "";

		/// <summary>087's NestingLevel: 1 for a block with children, 0 for a script's restriction (ScriptElement.TryAddDirective).</summary>
		public int kan;

		/// <summary>087's IsPublic: false for visibility="local" (ScriptElement.Run refuses a direct request then).</summary>
		public bool kam = true;

		/// <summary>087's RestrictKeyword(ElementNode): users, roles, authtoken, visibility, authscheme, method.</summary>
		public AllowDirective(ParseNode node)
		{
			this.node = node;
			this.name = Definition.Y(node);
			this.scriptPath = node.jvf.juv;
			ObjectList children = node.l();
			if (children != null && children.f() > 0)
			{
				this.kan = 1;
			}
			if (this.kan == 0)
			{
				ScriptExecutor.b(node.x());
				if (!(node.x().jve is ScriptElement))
				{
					throw new FormatterError(this.GetHandlerName(), this.GetHandlerName() + " can only appear at the top of the script.", node);
				}
			}
			DictionaryEnumerator attributes = node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attrName = attribute.Y();
				string attrValue = attribute.q();
				if (attrName.ToLower().StartsWith("user"))
				{
					this.users = new FormatString(attrValue, node);
				}
				else if (StringSlicer.o(attrName, "role"))
				{
					this.roles = new FormatString(attrValue, node);
				}
				else if (StringSlicer.o(attrName, "authtoken"))
				{
					this.authTokens = new FormatString(attrValue, node);
				}
				else if (StringSlicer.o(attrName, "visibility"))
				{
					this.kam = !StringSlicer.o(attrValue, "local");
				}
				else if (StringSlicer.o(attrName, "authscheme"))
				{
					this.authScheme = new FormatString(attrValue, node);
				}
				else if (StringSlicer.o(attrName, "method"))
				{
					this.methods = new FormatString(attrValue, node);
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Unknown attribute " + attrName + ".", node);
				}
			}
		}

		/// <summary>087's RestrictKeyword(users, roles, path): the restriction of a script's info (restrictuser, restrictrole).</summary>
		public AllowDirective(string users, string roles, string path)
		{
			if (!AttributeKeys.o(users))
			{
				this.users = new FormatString(users, null);
			}
			if (!AttributeKeys.o(roles))
			{
				this.roles = new FormatString(roles, null);
			}
			this.scriptPath = path;
		}

		/// <summary>087's Execute: a block runs its children when the user is allowed, else its else branch.</summary>
		public void HandleQuery(ExecutionContext context)
		{
			if (this.kan == 1)
			{
				if (this.R(context))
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
					return;
				}
				if (this.elseBlock != null)
				{
					this.elseBlock.HandleQuery(context);
				}
			}
		}

		/// <summary>
		/// 087's IsAuthorized (ScriptElement.Run asks each directive): the request's method (the current item's "", as ScriptElement.Run reads it) among the listed ones, then the host's
		/// user among the users; a refused block of a script asks the host's client to authenticate (401 without a user, else 403).
		/// </summary>
		public bool R(ExecutionContext context)
		{
			IDocumentContext host = ContextProvider.CurrentContext();
			string method = context.D().U("");
			string allowedMethods = (this.methods == null) ? null : this.methods.Render(context);
			if (allowedMethods != null)
			{
				bool matched = false;
				string[] list = SplitNames(allowedMethods);
				for (int i = 0; list != null && i < list.Length; i++)
				{
					if ("*".Equals(list[i]) || string.Equals(method, list[i], System.StringComparison.OrdinalIgnoreCase))
					{
						matched = true;
					}
				}
				if (!matched)
				{
					return false;
				}
			}
			bool authorized = false;
			string allowedUsers = (this.users == null) ? null : this.users.Render(context);
			string user = (host == null) ? null : host.ReadBody();
			if (allowedUsers != null && !AttributeKeys.o(user))
			{
				string[] list = SplitNames(allowedUsers);
				for (int i = 0; list != null && i < list.Length; i++)
				{
					if (string.Equals(user, list[i], System.StringComparison.OrdinalIgnoreCase))
					{
						authorized = true;
					}
				}
			}
			if (this.kan != 1 && !authorized && host != null)
			{
				if (AttributeKeys.o(user))
				{
					host.GetCursor().y(401, "Unauthorized.");
				}
				else
				{
					host.GetCursor().y(403, "Forbidden.");
				}
			}
			return authorized;
		}

		/// <summary>087's GetAuthResult: the message of the last refusal (ScriptElement.Run adds it to its error).</summary>
		public string Y()
		{
			return this.errorMessage;
		}

		/// <summary>087's GetAuthMessage: the code of the last refusal.</summary>
		public string i()
		{
			return this.errorCode;
		}

		/// <summary>087's AddChildScript: an else that follows is taken out of the children as the else branch.</summary>
		public void Visit(ParseNode child)
		{
			if (child.jve is ElseNode)
			{
				this.node.a(child);
				this.elseBlock = (ElseNode)child.jve;
			}
		}

		/// <summary>087's SplitNames: names split at commas, semicolons, tabs and line breaks, trimmed, none for a blank list.</summary>
		private static string[] SplitNames(string names)
		{
			if (AttributeKeys.o(names))
			{
				return null;
			}
			string[] parts = names.Split(new char[] { ',', ';', '\t', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = parts[i].Trim();
			}
			return parts;
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		/// <summary>087's GenerateCode: only a block compiles here; a script's restriction compiles through w.</summary>
		public void HandleCommand(CodeEmitter emitter)
		{
			if (this.kan == 0)
			{
				throw new ProviderException(ElementDefinition.D(this.GetHandlerName(), "compile"), "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
			}
			if (emitter is CodeEmitter2)
			{
				CodeEmitter2 writer = (CodeEmitter2)emitter;
				if (this.node != null)
				{
					writer.g(this.node).b();
				}
				writer.E("if (");
				writer.a("MIRORELRestrictKeyWord", this.GetHandlerName(), this.kan, this.users, this.roles, this.authTokens, this.kam, this.authScheme, this.methods, "getFileBeingParsed()").E(".isAuthorized(");
				writer.h().E(")) {").b().p();
				DictionaryEnumerator children = this.node.l().C();
				while (children.XtN())
				{
					IQueryHandler child = (IQueryHandler)((ParseNode)children.XtX()).jve;
					if (child != null)
					{
						child.HandleCommand(emitter);
					}
				}
				if (this.elseBlock != null)
				{
					writer.x().E("} else {").b().p();
					this.elseBlock.HandleCommand(emitter);
				}
				writer.x().E("}").b();
				return;
			}
			emitter.p(this.GetHandlerName());
		}

		/// <summary>087's CompileInline (ScriptElement's WriteDirectives): a script's restriction declared as a variable, its name given back.</summary>
		public string w(CodeEmitter emitter)
		{
			if (this.kan == 1)
			{
				throw new ProviderException(ElementDefinition.D(this.GetHandlerName(), "compile"), "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
			}
			if (emitter is CodeEmitter2)
			{
				CodeEmitter2 writer = (CodeEmitter2)emitter;
				if (this.node != null)
				{
					writer.g(this.node).b();
				}
				string variable = writer.Y("MIRORELRestrictKeyWord", this.GetHandlerName(), this.kan, this.users, this.roles, this.authTokens, this.kam, this.authScheme, this.methods, "getFileBeingParsed()");
				writer.E();
				return variable;
			}
			emitter.p(this.GetHandlerName());
			return null;
		}

		/// <summary>087's SetScriptPath (ScriptElement.Rename).</summary>
		public void a(string path)
		{
			this.scriptPath = path;
		}
	}
}
