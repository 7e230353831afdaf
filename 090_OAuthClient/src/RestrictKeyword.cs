/*
 * Enforces access rules declared by a restrict keyword in a script. The constructors turn the
 * element's attributes (users, roles, auth tokens, methods, auth scheme, visibility) into value
 * expressions. IsAuthorized checks them against the current request: first the HTTP method, then
 * the user name, roles and token. If those checks fail, it asks the configured authorization and
 * login feeds. An element with children becomes a block (Mode 1) whose children run only when
 * access is granted, with an optional else block otherwise. A childless element (Mode 0) must sit
 * at the script's top level and answers a denial with an authentication challenge. WriteCode and
 * CompileToExpression emit code that rebuilds the keyword and calls its authorization check.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class RestrictKeyword : KeywordBase, IExecutable
	{
		internal static KeywordInfo Descriptor = new KeywordInfo("restrict", "mirorel:restrict", "api:restrict", "arc:restrict", System.Array.Empty<string>());
		private string keywordName;
		/// <summary>
		/// 0 means a top-level directive with no children; 1 means a block that guards its
		/// children. The node constructor sets it, and Authorize, IsAuthorized and both code
		/// writers branch on it.
		/// </summary>
		public int Mode = 0;
		/// <summary>
		/// Only AddChildBlock sets this. Authorize and WriteBlock use it when access is denied.
		/// </summary>
		private KeywordBase elseBlock = null;
		private ElementNode element = null;
		private ValueExpression roles = null;
		private ValueExpression users = null;
		private ValueExpression authTokens = null;
		/// <summary>
		/// Set from the visibility attribute: the value "local" clears it. It is only passed on to
		/// the generated constructor call.
		/// </summary>
		public bool Visible = true;
		private ValueExpression authScheme = null;
		private ValueExpression methods = null;
		private string scriptPath;
		/// <summary>
		/// This and errorCode are overwritten by every feed result that is read, so they hold the
		/// values from the last feed that answered.
		/// </summary>
		private string errorMessage = "";
		private string errorCode = "";
		/// <summary>
		/// Parses the element: it picks the mode from the children, checks placement, then reads
		/// each attribute. A repeated attribute replaces the earlier expression.
		/// </summary>
		public RestrictKeyword(ElementNode node)
		{
			this.element = node;
			keywordName = Descriptor.r(node);
			this.scriptPath = this.element.jps.K;
			this.elseBlock = null;
			ItemList2 children = this.element.E();
			// Any child under the element switches the keyword to block mode.
			if (((children != null) && (children.D() > 0)))
			{
				Mode = 1;
			}
			if ((Mode == 0))
			{
				ContextRegistry.E(node.H());
				// A directive without children is only accepted when its parent's keyword is the
				// root directive; anywhere else parsing fails.
				if (!(node.H().Q is RootDirective))
				{
					throw new ScriptException(GetKeywordName(), (GetKeywordName() + " can only appear at the top of the script."), node);
				}
			}
			int attributeCount = 0;
			AttributeEnumerator attributes = node.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				// Matches by lowered prefix, so both "user" and "users" set the user list. Every
				// other attribute goes through StringHelper.i.
				if (name.ToLower().StartsWith("user"))
				{
					this.users = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(name, "role"))
				{
					this.roles = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(name, "authtoken"))
				{
					this.authTokens = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(name, "visibility"))
				{
					this.Visible = !StringHelper.i(value, "local");
				}
				else if (StringHelper.i(name, "authscheme"))
				{
					this.authScheme = new ValueExpression(value, this.element);
				}
				else if (StringHelper.i(name, "method"))
				{
					this.methods = new ValueExpression(value, this.element);
				}
				else
				{
					// An unrecognised attribute aborts parsing, so a misspelt name is reported at
					// parse time.
					throw new ScriptException(GetKeywordName(), ("Unknown attribute " + name + "."), node);
				}
				attributeCount++;
			}
		}
		/// <summary>
		/// Builds a directive without an element: Mode stays 0 and there is no else block. Null or
		/// empty names leave that expression null, so IsAuthorized skips the check.
		/// </summary>
		public RestrictKeyword(string userNames, string roleNames, string path)
		{
			if (!ResourceHelper.IsNullOrEmpty(userNames))
			{
				this.users = new ValueExpression(userNames, (ElementNode)null);
			}
			if (!ResourceHelper.IsNullOrEmpty(roleNames))
			{
				this.roles = new ValueExpression(roleNames, (ElementNode)null);
			}
			this.scriptPath = path;
		}
		/// <summary>
		/// Runs only in block mode. On success it calls Authorize on each child's keyword, skipping
		/// children without one. On failure it delegates to the else block, if any. In Mode 0 it
		/// does nothing.
		/// </summary>
		public void Authorize(ExecutionContext2 context)
		{
			if ((Mode == 1))
			{
				if (IsAuthorized(context))
				{
					AttributeEnumerator children = this.element.E().j();
					while (children.nwb())
					{
						KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
						if ((child != null))
						{
							child.Authorize(context);
						}
					}
					return;
				}
				if ((this.elseBlock != null))
				{
					this.elseBlock.Authorize(context);
				}
			}
		}
		/// <summary>
		/// Returns whether the request may proceed. Checks run in order: method, user list, roles,
		/// token, the authorization feed for the web-server user, a login feed, then the
		/// authorization feed again. Each later step runs only while access is still denied.
		/// </summary>
		public bool IsAuthorized(ExecutionContext2 context)
		{
			EngineConfig config = ContextProvider.S();
			// With no engine config, the method comes from the context instead, and all header,
			// role and challenge handling below is skipped.
			string method = ((config == null) ? context.j().B("") : config.d().K());
			string allowedMethods = ((this.methods == null) ? null : this.methods.B(context));
			if ((allowedMethods != null))
			{
				bool methodAllowed = false;
				// Methods can be separated by commas, semicolons or whitespace. The scan stops at
				// the first entry that matches "*" or the request method.
				string[] methodList = StringUtil2.r(allowedMethods, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);
				if (((methodList != null) && (methodList.Length > 0)))
				{
					int index = 0;
					while ((index < methodList.Length))
					{
						methodAllowed = ((StringUtil2.kC("*", methodList[index])) || (StringUtil2.ky(method, methodList[index])));
						if ((methodAllowed))
						{
							break;
						}
						index++;
					}
				}
				// A methods attribute that yields no entries also leaves methodAllowed false, so
				// the request is refused before any identity check.
				if ((!(methodAllowed)))
				{
					return false;
				}
			}
			bool authorized = false;
			string allowedUsers = ((this.users == null) ? null : this.users.B(context));
			string allowedRoles = ((this.roles == null) ? null : this.roles.B(context));
			string[] roleList = SplitNames(allowedRoles);
			string[] tokenList = ((this.authTokens == null) ? null : StringUtil2.r(this.authTokens.B(context), true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true));
			string user = null;
			string authToken = null;
			bool tokenFromUrl = false;
			// Token sources are tried in a fixed order: three header keys, then a value named "@"
			// plus the token key, then an "@" path segment. tokenFromUrl records whether the token
			// came from the URL rather than a header.
			if ((config != null))
			{
				user = config.t();
				authToken = config.d().m(ServiceKeys.EvdefenAuthTokenHeader);
				if (authToken == null)
				{
					authToken = config.d().m(ServiceKeys.MelmetroAuthTokenHeader);
				}
				if (authToken == null)
				{
					authToken = config.d().m(ServiceKeys.ArcesbAuthTokenHeader);
				}
				if (authToken == null)
				{
					authToken = config.d().w("@" + ServiceKeys.AuthToken);
					// This uses a position greater than zero, so a match at index 0 is not counted
					// as coming from the URL.
					tokenFromUrl = (config.d().r().IndexOf("@" + ServiceKeys.AuthToken) > 0);
				}
				if (authToken == null)
				{
					authToken = FindAtSegment(config);
					if (authToken != null)
					{
						tokenFromUrl = true;
					}
				}
			}
			// Last resort for the token is a value held on the context.
			if (authToken == null)
			{
				authToken = context.jrm.G;
			}
			// user is only ever set from config at this point, so with no config the user and role
			// checks are both skipped.
			if (((allowedUsers != null) && (!ResourceHelper.IsNullOrEmpty(user))))
			{
				authorized = StringUtil2.kz(user, SplitNames(allowedUsers));
			}
			if (((roleList != null) && (!(authorized)) && (!ResourceHelper.IsNullOrEmpty(user))))
			{
				int roleIndex = 0;
				while ((roleIndex < roleList.Length))
				{
					if (config.w(roleList[roleIndex]))
					{
						authorized = true;
						break;
					}
					roleIndex++;
				}
			}
			if (((tokenList != null) && (!(authorized)) && (!ResourceHelper.IsNullOrEmpty(authToken))))
			{
				int tokenIndex = 0;
				while ((tokenIndex < tokenList.Length))
				{
					// Tokens are compared with exact, case-sensitive string equality.
					if (authToken.Equals(tokenList[tokenIndex]))
					{
						authorized = true;
						break;
					}
					tokenIndex++;
				}
			}
			// Fallback path: the feeds run in a copy of the context whose o value is cleared. They
			// receive the script path with the base path part removed by its length, when the base
			// path occurs in it and is shorter.
			if ((!(authorized)))
			{
				ExecutionContext2 feedContext = context.D(context.q(), context.O, context.jru);
				feedContext.jrm = FeatureFlags.N(context.jrm);
				feedContext.jrm.o = null;
				ScriptContext scriptContext = new ScriptContext(feedContext);
				string script = ResourceHelper.NormalizeSlashes(this.scriptPath);
				string basePath = ResourceHelper.NormalizeSlashes(context.jrm.B);
				if (((script.IndexOf(basePath) != -1) && (basePath.Length < script.Length)))
				{
					script = StringHelper.S(script, basePath.Length);
				}
				// The first authorization query needs both the feed and a user name, and marks the
				// caller as the web-server user. Roles are sent empty, and the allowed lists are
				// sent for the feed to decide.
				if (((!(StringUtil2.Tk(FeedUrls.jrz))) && (!(StringUtil2.Tk(user)))))
				{
					MIRORELItem request = scriptContext.CreateItem();
					request.SetAttr(ServiceKeys.UserName, user);
					request.SetAttr(ServiceKeys.Roles, "");
					if ((config != null))
					{
						request.SetAttr(ServiceKeys.Method, method);
						request.SetAttr(ServiceKeys.IpAddress, config.d().X());
					}
					else
					{
						request.SetAttr(ServiceKeys.Method, method);
					}
					request.SetAttr(ServiceKeys.Script, script);
					request.SetAttr(ServiceKeys.AuthToken, authToken);
					request.SetAttr(ServiceKeys.AllowedUsers, allowedUsers);
					request.SetAttr(ServiceKeys.AllowedRoles, allowedRoles);
					request.SetAttr(ServiceKeys.IsWebServerUser, "true");
					MIRORELItem[] results = scriptContext.GetFeed(FeedUrls.jrz, request, scriptContext.GetMetaItem());
					if (((results != null) && (results.Length > 0)))
					{
						MIRORELItem result = results[0];
						string allow = result.GetAttr(ServiceKeys.Allow);
						this.errorMessage = result.GetAttr(ServiceKeys.ErrorMessage);
						this.errorCode = result.GetAttr(ServiceKeys.ErrorCode);
						if (((allow != null) && (StringHelper.i(allow, "true"))))
						{
							authorized = true;
						}
					}
					// Clearing the user here means the login step uses credentials from the
					// Authorization header instead of the web-server identity.
					if (!(authorized))
					{
						user = null;
					}
				}
				// Parses the Authorization header. For Basic, the decoded credentials are split at
				// the first colon into user and password; with no colon, the whole decoded text is
				// the user and the password stays empty. For Bearer, the user becomes "SSO" and
				// the token is the password. Any other scheme keeps the current user and records
				// only the scheme name.
				if (!(authorized))
				{
					string password = "";
					string loginUser = user;
					string authMethod = "";
					if ((config != null))
					{
						string authorization = context.q("").GetValue("Authorization");
						if (((authorization != null) && (authorization.Length > 0)))
						{
							string[] parts = StringHelper.H(authorization, " ");
							if ((parts.Length > 1))
							{
								authMethod = parts[0];
								string credentials = parts[1];
								if ((authMethod.ToLower().Equals("basic")))
								{
									loginUser = ResourceHelper.GetEncodedText(credentials);
									int separator = loginUser.IndexOf(':');
									if ((separator >= 0))
									{
										password = StringHelper.S(loginUser, (separator + 1));
										loginUser = StringHelper.S(loginUser, 0, separator);
									}
								}
								else if ((authMethod.ToLower().Equals("bearer")))
								{
									loginUser = "SSO";
									password = credentials;
								}
							}
						}
					}
					if ((!(StringUtil2.Tk(FeedUrls.jry))))
					{
						// Login is attempted only with a user name or a token to present.
						if (((!(ResourceHelper.IsNullOrEmpty(loginUser))) || (!(ResourceHelper.IsNullOrEmpty(authToken)))))
						{
							MIRORELItem loginRequest = scriptContext.CreateItem();
							loginRequest.SetAttr(ServiceKeys.UserName, loginUser);
							loginRequest.SetAttr(ServiceKeys.Password, password);
							loginRequest.SetAttr(ServiceKeys.AuthMethod, authMethod);
							loginRequest.SetAttr(ServiceKeys.AuthToken, authToken);
							loginRequest.SetAttr(ServiceKeys.AuthTokenFromUrl, (tokenFromUrl.ToString() ?? ""));
							MIRORELItem[] loginResults = scriptContext.GetFeed(FeedUrls.jry, loginRequest, scriptContext.GetMetaItem());
							if (((loginResults != null) && (loginResults.Length > 0)))
							{
								MIRORELItem loginResult = loginResults[0];
								string allow = loginResult.GetAttr(ServiceKeys.Allow);
								this.errorMessage = loginResult.GetAttr(ServiceKeys.ErrorMessage);
								this.errorCode = loginResult.GetAttr(ServiceKeys.ErrorCode);
								if (((allow != null) && (StringHelper.i(allow, "true"))))
								{
									// After a successful login the user is re-read from config. It
									// is replaced by the name in the login result when it is empty
									// or does not match that name.
									if ((config != null))
									{
										user = config.t();
									}
									if ((ResourceHelper.IsNullOrEmpty(user)))
									{
										user = loginResult.GetAttr(ServiceKeys.UserName);
									}
									else if ((!(ResourceHelper.MatchesPattern(user, loginResult.GetAttr(ServiceKeys.UserName)))))
									{
										user = loginResult.GetAttr(ServiceKeys.UserName);
									}
								}
							}
						}
					}
					// Second authorization query with the possibly updated user, marked as not the
					// web-server user. Unlike the first query, it sends no token.
					if ((!(StringUtil2.Tk(FeedUrls.jrz))))
					{
						if (((!(ResourceHelper.IsNullOrEmpty(user))) || (!(ResourceHelper.IsNullOrEmpty(authToken)))))
						{
							MIRORELItem accessRequest = scriptContext.CreateItem();
							accessRequest.SetAttr(ServiceKeys.UserName, user);
							accessRequest.SetAttr(ServiceKeys.Roles, "");
							if ((config != null))
							{
								accessRequest.SetAttr(ServiceKeys.Method, method);
								accessRequest.SetAttr(ServiceKeys.IpAddress, config.d().X());
							}
							else
							{
								accessRequest.SetAttr(ServiceKeys.Method, method);
							}
							accessRequest.SetAttr(ServiceKeys.Script, script);
							accessRequest.SetAttr(ServiceKeys.AllowedUsers, allowedUsers);
							accessRequest.SetAttr(ServiceKeys.AllowedRoles, allowedRoles);
							accessRequest.SetAttr(ServiceKeys.IsWebServerUser, "false");
							MIRORELItem[] accessResults = scriptContext.GetFeed(FeedUrls.jrz, accessRequest, scriptContext.GetMetaItem());
							if (((accessResults != null) && (accessResults.Length > 0)))
							{
								MIRORELItem accessResult = accessResults[0];
								string allow = accessResult.GetAttr(ServiceKeys.Allow);
								this.errorMessage = accessResult.GetAttr(ServiceKeys.ErrorMessage);
								this.errorCode = accessResult.GetAttr(ServiceKeys.ErrorCode);
								if (((allow != null) && (StringHelper.i(allow, "true"))))
								{
									authorized = true;
								}
							}
						}
					}
				}
			}
			// A granted user name is stored on the session object found under "_mirorel".
			if (((authorized) && (!(ResourceHelper.IsNullOrEmpty(user)))))
			{
				((SessionState)context.r.k("_mirorel")).y = user;
			}
			// Only a top-level directive that is denied with config present sends a challenge. The
			// scheme defaults to Basic, and each match overwrites the header, so an unmatched
			// scheme sets none. Status is 401 with no known user and 403 otherwise; for example,
			// scheme "NTLM" with no user sends an NTLM challenge and 401.
			if (((!((Mode == 1))) && (!(authorized)) && ((config != null))))
			{
				Item headers = context.q("");
				string scheme = ((this.authScheme == null) ? "Basic" : this.authScheme.B(context));
				if ((StringUtil2.ky(scheme, "Basic")))
				{
					headers.SetAttribute("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
				}
				if ((StringUtil2.ky(scheme, "NTLM")))
				{
					headers.SetAttribute("WWW-Authenticate", "NTLM");
				}
				if ((StringUtil2.ky(scheme, "Negotiate")))
				{
					headers.SetAttribute("WWW-Authenticate", "Negotiate");
				}
				if ((StringUtil2.ky(scheme, "Digest")))
				{
					headers.SetAttribute("WWW-Authenticate", "Digest");
				}
				Item response = context.q("_response");
				if ((ResourceHelper.IsNullOrEmpty(user)))
				{
					response.SetAttribute("statuscode", "401");
					response.SetAttribute("statusdescription", "Unauthorized.");
					config.r().x(401, "Unauthorized.");
				}
				else
				{
					response.SetAttribute("statuscode", "403");
					response.SetAttribute("statusdescription", "Forbidden.");
					config.r().x(403, "Forbidden.");
				}
			}
			return authorized;
		}
		/// <summary>
		/// Returns the error message from the last feed result read, or the empty initial value if
		/// none was read.
		/// </summary>
		public string GetUrl()
		{
			return this.errorMessage;
		}
		/// <summary>
		/// Returns the error code from the last feed result read.
		/// </summary>
		public string GetMessage()
		{
			return this.errorCode;
		}
		/// <summary>
		/// Only else keywords are attached, both to the element and as the else block. Other nodes
		/// are ignored.
		/// </summary>
		public void AddChildBlock(ElementNode node)
		{
			if ((node.Q is ElseKeyword))
			{
				this.element.j(node);
				this.elseBlock = (ElseKeyword)node.Q;
			}
		}
		/// <summary>
		/// Finds a token written as a path segment. It takes the path after the base path and
		/// returns the text after the "@" of the first segment that starts with "@" and has more
		/// characters. It returns null when there is no config or no such segment.
		/// </summary>
		public static string FindAtSegment(EngineConfig config)
		{
			if ((config == null))
			{
				return null;
			}
			string result = null;
			string fullPath = config.d().a();
			string basePath = config.d().J();
			string remainder = StringHelper.S(fullPath, basePath.Length);
			if ((remainder.Length > 1))
			{
				string[] segments = StringHelper.H(remainder, "/");
				foreach (string segment in segments)
				{
					if ((segment.StartsWith("@") && (segment.Length > 1)))
					{
						result = StringHelper.S(segment, 1);
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Splits a name list on commas, semicolons, tabs and newlines; spaces are kept, unlike for
		/// methods and tokens. Without a backslash it returns the plain split. With one, plain and
		/// escaped entries are interleaved; the array is sized for both lists, so slots beyond the
		/// shorter list stay null.
		/// </summary>
		private static string[] SplitNames(string names)
		{
			if ((StringUtil2.Tk(names)))
			{
				return null;
			}
			string[] plain = StringUtil2.r(names, true, new char[] { ',', ';', '\t', '\n' }, true, true);
			if ((names.IndexOf('\\') < 0))
			{
				return plain;
			}
			string[] escaped = StringUtil2.F(names, true, new char[] { ',', ';', '\t', '\n' }, true, true, true);
			string[] combined = new string[(plain.Length + escaped.Length)];
			int index = 0;
			while (((index < plain.Length) & (index < escaped.Length)))
			{
				combined[(index * 2)] = plain[index];
				combined[((index * 2) + 1)] = escaped[index];
				index++;
			}
			return combined;
		}
		public string GetKeywordName()
		{
			return this.keywordName;
		}
		/// <summary>
		/// Block mode only; a top-level directive is written by the root keyword instead. Builders
		/// other than DefaultCodeBuilder are rejected.
		/// </summary>
		public void WriteCode(CodeBuilderBase builder)
		{
			if ((Mode == 0))
			{
				throw new MIRORELException(KeywordInfo.W(GetKeywordName(), "compile"), "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
			}
			if ((builder is DefaultCodeBuilder))
			{
				WriteBlock((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowNotSupported(GetKeywordName());
			}
		}
		private void WriteBlock(DefaultCodeBuilder builder)
		{
			if ((this.element != null))
			{
				builder.WriteSourceComment(this.element).WriteIndent();
			}
			builder.Write("if (");
			// The generated code rebuilds the keyword from its stored expressions and mode, passes
			// the current file as path, and runs the children only when isAuthorized succeeds.
			builder.WriteConstructorCall("MIRORELRestrictKeyWord", new object[]{GetKeywordName(), Mode, this.users, this.roles, this.authTokens, this.Visible, this.authScheme, this.methods, "getFileBeingParsed()"}).Write(".isAuthorized(");
			builder.WriteCurrentContext().Write(")) {").WriteIndent().Indent();
			AttributeEnumerator children = this.element.E().j();
			while (children.nwb())
			{
				KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
				if ((child != null))
				{
					child.WriteCode(builder);
				}
			}
			// The else block is emitted as the else branch of the same if, so it runs exactly when
			// the check fails.
			if ((this.elseBlock != null))
			{
				builder.Outdent().Write("} else {").WriteIndent().Indent();
				this.elseBlock.WriteCode(builder);
			}
			builder.Outdent().Write("}").WriteIndent();
		}
		/// <summary>
		/// Top-level mode only. It declares a variable holding a rebuilt keyword and returns that
		/// variable's name for the caller to use.
		/// </summary>
		public string CompileToExpression(CodeBuilderBase builder)
		{
			if ((Mode == 1))
			{
				throw new MIRORELException(KeywordInfo.W(GetKeywordName(), "compile"), "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
			}
			if ((builder is DefaultCodeBuilder))
			{
				return WriteExpression((DefaultCodeBuilder)builder);
			}
			builder.ThrowNotSupported(GetKeywordName());
			return null;
		}
		private string WriteExpression(DefaultCodeBuilder builder)
		{
			if ((this.element != null))
			{
				builder.WriteSourceComment(this.element).WriteIndent();
			}
			string variable = builder.DeclareNew("MIRORELRestrictKeyWord", new object[]{GetKeywordName(), Mode, this.users, this.roles, this.authTokens, this.Visible, this.authScheme, this.methods, "getFileBeingParsed()"});
			builder.EndStatement();
			return variable;
		}
		/// <summary>
		/// Replaces the path sent as the script attribute in feed requests.
		/// </summary>
		public void SetBasePath(string path)
		{
			this.scriptPath = path;
		}
	}
}
