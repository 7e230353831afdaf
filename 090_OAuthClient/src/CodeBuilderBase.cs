/*
 * Writes generated source text into a shared TextBuilder2 through chainable calls, and tracks
 * indent depth and numbered variable names. Indent, Outdent and WriteIndent share indentLevel.
 * EndStatement and WriteEscaped both call WriteIndent, so the text after them starts at the
 * current depth. DeclareVariable and ReleaseVariable keep a counter for each base name, and
 * ResolveName turns that counter into "ctx", "ctx1" and so on. The constructor declares "ctx"
 * first, so CurrentVariable works before any DeclareContext.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal abstract class CodeBuilderBase
	{
		private int indentLevel;

		public abstract string GetLanguageName();

		protected internal TextBuilder2 Builder;

		private VariableDictionary<string,int> variableCounters;

		public CodeBuilderBase()
		{
			Builder = new TextBuilder2();
			variableCounters = new VariableDictionary<string,int>();
			try
			{
				// The counter for "ctx" becomes 0, so the first context resolves to plain "ctx". A
				// MIRORELException thrown here is swallowed.
				DeclareVariable("ctx");
			}
			catch (MelmeTro.MIRORELException)
			{
			}
		}

		public override string ToString()
		{
			return Builder.ToString();
		}

		public CodeBuilderBase Indent()
		{
			// Also writes one indent unit at the current position, so a line that has already
			// started gets the deeper indent at once.
			indentLevel ++;
			this.Builder.nwd("  ");
			return this;
		}

		public CodeBuilderBase Outdent()
		{
			indentLevel --;
			if (indentLevel < 0)
			{
				indentLevel = 0;
			}
			// Text is removed only when StringHelper.g, read at t() minus the unit width, gives
			// back the unit; otherwise only the depth drops and the text stays.
			if (this.Builder.t() >= "  ".Length)
			{
				if ("  ".Equals(StringHelper.g(this.Builder, this.Builder.t() - "  ".Length)))
				{
					this.Builder.t(this.Builder.t() - "  ".Length);
				}
			}
			return this;
		}

		public CodeBuilderBase WriteIndent()
		{
			this.Builder.nwd(StringUtil2.Q);
			for (int level = indentLevel; level > 0; level --)
			{
				this.Builder.nwd("  ");
			}
			return this;
		}

		public CodeBuilderBase EndStatement()
		{
			return Write(";").WriteIndent();
		}

		public CodeBuilderBase Write(string text)
		{
			if (text != null)
			{
				this.Builder.nwd(text);
			}
			return this;
		}

		public CodeBuilderBase WriteComment(string text)
		{
			this.WriteEscaped(text, "//", "//", "");
			return this;
		}

		public CodeBuilderBase WriteSourceComment(ElementNode node)
		{
			return WriteComment(node.jps.l(node.jpo, node.jpp));
		}

		public CodeBuilderBase WriteFormat(string format, params string[] args)
		{
			this.Builder.nwd(StringUtil2.ut(format, args));
			return this;
		}

		public CodeBuilderBase WriteQuoted(string text)
		{
			// The continuation "  + \"" closes each line as its own literal: "a\nb" writes "a\n",
			// then the WriteIndent sequence, then  + "b".
			return this.WriteEscaped(text, "\"", "  + \"", "\"");
		}

		public CodeBuilderBase TruncateOutput(int count)
		{
			this.Builder.t(this.Builder.t() - count);
			return this;
		}

		public string ResolveName(string name)
		{
			if (StringUtil2.Tk(name) || !variableCounters.ContainsKey(name) || variableCounters.N(name) < 0)
			{
				throw new MelmeTro.MIRORELException("mirorel:compile", "Cannot find variable named: " + name + ".");
			}

			// Counter 0 resolves to the bare name, and a counter n above 0 appends n, so the third
			// "ctx" declaration resolves to "ctx2".
			int index = variableCounters.N(name);
			if (index > 0)
			{
				name = name + index;
			}
			return name;
		}

		public string DeclareVariable(string baseName)
		{
			if (StringUtil2.Tk(baseName))
			{
				throw new MelmeTro.MIRORELException("mirorel:compile", "The basename should not be empty.");
			}

			// A new base name starts at -1, so its first declaration stores 0; each further
			// declaration of the same base adds one.
			int index = - 1;
			if (variableCounters.ContainsKey(baseName))
			{
				index = variableCounters.N(baseName);
			}
			variableCounters.S(baseName, index + 1);
			return ResolveName(baseName);
		}

		public string ReleaseVariable(string baseName)
		{
			if (StringUtil2.Tk(baseName))
			{
				throw new MelmeTro.MIRORELException("mirorel:compile", "The basename should not be empty.");
			}

			// Returns the name in use before the counter drops: with "ctx1" current, release gives
			// "ctx1" and "ctx" is current again. Releasing the last one leaves -1, and ResolveName
			// then throws.
			string resolved = ResolveName(baseName);
			variableCounters.S(baseName, variableCounters.N(baseName) - 1);
			return resolved;
		}

		public string DeclareContext()
		{
			return DeclareVariable("ctx");
		}

		public string CurrentVariable()
		{
			return ResolveName("ctx");
		}

		public string ReleaseContext()
		{
			return ReleaseVariable("ctx");
		}

		public CodeBuilderBase WriteCurrentContext()
		{
			return Write(CurrentVariable());
		}

		protected internal CodeBuilderBase WriteEscaped(string text, string prefix, string continuation, string suffix)
		{
			if (text == null)
			{
				// Null writes the bare word null with no prefix or suffix, so a quoted null stays
				// a null literal.
				return Write("null");
			}
			Builder.nwd(prefix);
			int i=0;
			int len = text.Length;
			while (i < len)
			{
				char c = text[i];
				switch(c)
				{
				case '"':
					Builder.nwd('\\').nwd(c);
					break;
				case '\\':
					Builder.nwd('\\').nwd(c);
					break;
				case '\b':
					Builder.nwd("\\b");
					break;
				case '\f':
					Builder.nwd("\\f");
					break;
				case '\n':
					{
						// A newline is kept as an escaped "\n". The current piece is then closed
						// with suffix, an indented line begins, and continuation reopens the
						// piece.
						Builder.nwd("\\n").nwd(suffix);
						WriteIndent();
						Builder.nwd(continuation);
					}
					break;
				case '\r':
					Builder.nwd("\\r");
					break;
				case '\t':
					Builder.nwd("\\t");
					break;
				case (char)0x0B:
				default:
					Builder.nwd(c);
					break;
				}
				i ++;
			}
			Builder.nwd(suffix);
			return this;
		}

		protected internal static string ToIdentifier(string name)
		{
			name = StringUtil2.JE(name, ".", "_");
			name = StringUtil2.JE(name, ":", "_");
			name = StringUtil2.JE(name, "-", "_");
			return name;
		}

		public void ThrowNotSupported(string feature)
		{
			// For example, ThrowNotSupported("Loops") on a JspCodeBuilder throws "Loops is not
			// supported in JSP Code Builder.".
			throw new MelmeTro.MIRORELException("mirorel:compile", feature + " is not supported in " + GetLanguageName() + ".");
		}

		public static string GetPackageFromPath(string path)
		{
			return GetNamespaceFromPath(path, false);
		}

		/// <summary>
		/// The last segment is the file name and is left out. ".." removes the previous segment
		/// (the root prefix too) and "~" is skipped. "~/x/y.mirorel" gives "MelmeTro.x".
		/// </summary>
		public static string GetNamespaceFromPath(string path, bool lowerCase)
		{
			path = StringUtil2.JE(path, "/", "\\");
			string[] parts = StringUtil2.EY(path, true, "\\");
			ItemList2 segments = new ItemList2();
			if (lowerCase)
			{
				segments.Add("melmetro");
			}
			else
			{
				segments.Add("MelmeTro");
			}

			for (int i = 0;i < parts.Length - 1;i ++)
			{
				if (parts[i].Equals(".."))
				{
					if (segments.D() > 0)
					{
						segments.H(segments.D() - 1);
					}
				}
				else if (!parts[i].Equals("~"))
				{
					segments.Add(ToIdentifier(parts[i]));
				}
			}

			return StringUtil2.Lx(".", (string[])segments.ToArray(typeof(string)));
		}

		public static string GetClassName(string path)
		{
			path = StringUtil2.JE(path, "/", "\\");
			// Slashes are normalized first, so "a/b.mirorel" and "a\\b.mirorel" give the same class name
			// "b_mirorel".
			string[] parts = StringUtil2.EY(path, true, "\\");
			if (parts.Length == 0)
			{
				// Thrown with an empty error code, unlike the "mirorel:compile" errors above.
				throw new MelmeTro.MIRORELException("", "Cannot get class name from filename: " + path);
			}

			return ToIdentifier(parts[parts.Length - 1]);
		}
	}
}
