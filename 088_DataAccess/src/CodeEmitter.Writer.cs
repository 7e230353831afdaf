using System.Text;

namespace DataAccess
{
	/// <summary>
	/// The code writer of the script compiler (IQueryHandler.HandleCommand), as its callers use it: the keywords of
	/// ScriptElement, EnumerateNode, RssFeedProcessor, SetElement2, SelectElement, ElseNode, TryElement and ThrowElement write
	/// their generated call line for line as 090's keywords do through CodeBuilderBase (090_OAuthClient/src), so the short
	/// names are that writer's: E Write (E() EndStatement), b WriteIndent (b(n) TruncateOutput), p Indent (p(name)
	/// ThrowNotSupported), x Outdent, q WriteComment, g WriteSourceComment (g() CurrentVariable), h WriteCurrentContext,
	/// T WriteFormat, J WriteQuoted, a ResolveName, i DeclareVariable, V ReleaseVariable, Y DeclareContext, C ReleaseContext.
	/// </summary>
	internal partial class CodeEmitter
	{
		private int indentLevel;

		protected internal StringBuilder Builder = new StringBuilder();

		/// <summary>0 the bare name, n the name followed by n, -1 released.</summary>
		private Dictionary<string, int> variableCounters = new Dictionary<string, int>();

		public CodeEmitter()
		{
			// "ctx" is taken at 0, so the first context declared is "ctx1".
			i("ctx");
		}

		public virtual string GetLanguageName()
		{
			return "";
		}

		public override string ToString()
		{
			return Builder.ToString();
		}

		public CodeEmitter p()
		{
			indentLevel++;
			Builder.Append("  ");
			return this;
		}

		/// <summary>Drops a trailing indent unit when the text ends with one.</summary>
		public CodeEmitter x()
		{
			if (indentLevel > 0)
			{
				indentLevel--;
			}
			if (Builder.Length >= 2 && Builder[Builder.Length - 1] == ' ' && Builder[Builder.Length - 2] == ' ')
			{
				Builder.Length -= 2;
			}
			return this;
		}

		public CodeEmitter b()
		{
			Builder.Append(System.Environment.NewLine);
			for (int level = indentLevel; level > 0; level--)
			{
				Builder.Append("  ");
			}
			return this;
		}

		public CodeEmitter b(int count)
		{
			Builder.Length -= count;
			return this;
		}

		public CodeEmitter E(string text)
		{
			if (text != null)
			{
				Builder.Append(text);
			}
			return this;
		}

		public CodeEmitter E()
		{
			return E(";").b();
		}

		public CodeEmitter q(string text)
		{
			return WriteEscaped(text, "//", "//", "");
		}

		public CodeEmitter T(string format, params string[] args)
		{
			Builder.Append(string.Format(format, args));
			return this;
		}

		/// <summary>The name under which a variable is in use: name, or name followed by its number.</summary>
		public string a(string name)
		{
			int index;
			if (string.IsNullOrEmpty(name) || !variableCounters.TryGetValue(name, out index) || index < 0)
			{
				throw new MelmeTro.MIRORELException("mirorel:compile", "Cannot find variable named: " + name + ".");
			}
			return index > 0 ? name + index : name;
		}

		public string i(string baseName)
		{
			if (string.IsNullOrEmpty(baseName))
			{
				throw new MelmeTro.MIRORELException("mirorel:compile", "The basename should not be empty.");
			}
			int index;
			if (!variableCounters.TryGetValue(baseName, out index))
			{
				index = -1;
			}
			variableCounters[baseName] = index + 1;
			return a(baseName);
		}

		/// <summary>Gives back the name in use before its number drops, so i and V of a pair give the same name.</summary>
		public string V(string baseName)
		{
			if (string.IsNullOrEmpty(baseName))
			{
				throw new MelmeTro.MIRORELException("mirorel:compile", "The basename should not be empty.");
			}
			string resolved = a(baseName);
			variableCounters[baseName]--;
			return resolved;
		}

		public string Y()
		{
			return i("ctx");
		}

		public string g()
		{
			return a("ctx");
		}

		public string C()
		{
			return V("ctx");
		}

		public CodeEmitter h()
		{
			return E(g());
		}

		public void p(string feature)
		{
			throw new MelmeTro.MIRORELException("mirorel:compile", feature + " is not supported in " + GetLanguageName() + ".");
		}

		/// <summary>A text as a quoted literal; a text of several lines as quoted lines joined by "+".</summary>
		public CodeEmitter J(string text)
		{
			return WriteEscaped(text, "\"", "  + \"", "\"");
		}

		/// <summary>Quotes, backslashes and control characters escaped; each line break closes the text and goes on at the next line.</summary>
		protected internal CodeEmitter WriteEscaped(string text, string prefix, string continuation, string suffix)
		{
			if (text == null)
			{
				return E("null");
			}
			Builder.Append(prefix);
			foreach (char c in text)
			{
				switch (c)
				{
				case '"':
				case '\\':
					Builder.Append('\\').Append(c);
					break;
				case '\b':
					Builder.Append("\\b");
					break;
				case '\f':
					Builder.Append("\\f");
					break;
				case '\n':
					Builder.Append("\\n").Append(suffix);
					b();
					Builder.Append(continuation);
					break;
				case '\r':
					Builder.Append("\\r");
					break;
				case '\t':
					Builder.Append("\\t");
					break;
				default:
					Builder.Append(c);
					break;
				}
			}
			Builder.Append(suffix);
			return this;
		}
	}

	/// <summary>
	/// The script compiler's own writer (090's DefaultCodeBuilder): a keyword's constructor call (a) and a variable
	/// declared with it (Y).
	/// </summary>
	internal sealed class CodeEmitter2 : CodeEmitter
	{
		public string Y(string typeName, params object[] args)
		{
			string variable = i(typeName.ToLowerInvariant());
			Builder.Append(typeName).Append(' ').Append(variable).Append(" = ");
			a(typeName, args);
			return variable;
		}

		/// <summary>Texts and format strings are quoted, flags lower case, null as null; "this" and "super" take no "new".</summary>
		public CodeEmitter a(string typeName, params object[] args)
		{
			if (typeName != "this" && typeName != "super")
			{
				Builder.Append("new ");
			}
			Builder.Append(typeName).Append('(');
			for (int index = 0; args != null && index < args.Length; index++)
			{
				if (index > 0)
				{
					Builder.Append(", ");
				}
				object arg = args[index];
				if (arg == null)
				{
					Builder.Append("null");
				}
				else if (arg is string || arg is FormatString)
				{
					string text = arg.ToString();
					if (text == "getFileBeingParsed()" || text == "getWorkingDirectory()")
					{
						E(text);
					}
					else
					{
						J(text);
					}
				}
				else if (arg is bool)
				{
					E(arg.ToString().ToLowerInvariant());
				}
				else
				{
					Builder.Append(arg);
				}
			}
			Builder.Append(')');
			return this;
		}

		public override string GetLanguageName()
		{
			return "Default Code Builder";
		}
	}

	/// <summary>The writer of a script compiled to C# (ScriptElement.WriteCSharp).</summary>
	internal sealed class CSharpCodeEmitter : CodeEmitter
	{
		public override string GetLanguageName()
		{
			return "C#";
		}
	}

	/// <summary>The writer of a script compiled to Java (ScriptElement.WriteJava).</summary>
	internal sealed class JavaCodeEmitter : CodeEmitter
	{
		public override string GetLanguageName()
		{
			return "Java";
		}
	}
}
