using System.Collections;

namespace OAuthClient
{
	/// <summary>
	/// An element of the JSON tree that XPathTreeBuilder builds from paths (held by no part of 090; following its
	/// readable twin, 089's JsonElement, under XPathTreeBuilder's names): a name (q, E), a value (B, c), a kind (l, M:
	/// v a string, written quoted and escaped, 0; r raw, 1; 2 text; w empty, 3, the default; t an object, 4; P an array,
	/// 5) and children (N, u, S adds one, k drops them). Y writes it as JSON: the first element written into an empty
	/// builder has no key; an element named Row is an anonymous container (an array of its Row children, an object, or
	/// its contents merged into its parent); with the third argument each child stands on its own line, indented two
	/// spaces further. An element with children must have a name.
	/// </summary>
	internal sealed class JsonValueType
	{
		public static readonly int v = 0;
		public static readonly int r = 1;
		public static readonly int w = 3;
		public static readonly int t = 4;
		public static readonly int P = 5;

		private string name;
		private string value;
		private int kind;
		private readonly ItemList2 children;

		public JsonValueType(string name, string value) : this(name, value, w)
		{
		}

		public JsonValueType(string name, string value, int kind)
		{
			this.children = new ItemList2();
			this.E(name);
			this.value = value;
			this.M(kind);
		}

		public JsonValueType(string name, int kind, ItemList2 children)
		{
			if (StringUtil2.Tk(name) && children != null && children.Count > 0)
			{
				throw new MelmeTro.MIRORELException("JsonElement Error", "You must specify an element name.");
			}
			this.name = name ?? "";
			this.M(kind);
			this.children = children ?? new ItemList2();
		}

		public string q() { return name; }

		public void E(string newName)
		{
			if (children.Count > 0 && StringUtil2.Tk(newName))
			{
				throw new MelmeTro.MIRORELException("JsonElement Error", "You must specify an element name.");
			}
			name = newName ?? "";
		}

		public string B() { return value; }

		public void c(string newValue) { value = newValue; }

		public int l() { return kind; }

		public void M(int newKind)
		{
			if (newKind < 0 || newKind > 5)
			{
				throw new MelmeTro.MIRORELException("JsonElement Error", "Invalid JsonElement type.");
			}
			kind = newKind;
		}

		public ItemList2 N() { return children; }

		public JsonValueType u(int index) { return (JsonValueType)children[index]; }

		public void S(JsonValueType child) { children.Add(child); }

		public void k() { children.Clear(); }

		private string ValueText()
		{
			if (kind == v && !StringUtil2.Tk(value))
			{
				return StringUtil2.Ew(value);
			}
			if ((kind == v || kind == w) && "".Equals(value))
			{
				return "\"\"";
			}
			return value;
		}

		public void Y(string indent, TextBuilder2 builder, bool pretty)
		{
			bool hasChildren = children.Count > 0;
			string newLine = pretty ? "\r\n" : "";
			if (builder.t() > 0)
			{
				builder.nwd(newLine);
			}
			if (!hasChildren && StringUtil2.Tk(name))
			{
				builder.nwd(indent);
				builder.nwd(kind == v ? ValueText() : value);
				return;
			}
			bool rowArray = hasChildren && u(0).q().Equals("Row");
			if (name.Equals("Row"))
			{
				if (rowArray)
				{
					builder.nwd(indent).nwd("[");
				}
				else if (kind == t)
				{
					builder.nwd(indent).nwd("{");
				}
				else if (pretty)
				{
					indent = indent.Length >= 2 ? indent.Substring(2) : "";
					builder.t(builder.t() >= 2 ? builder.t() - 2 : 0);
				}
			}
			else
			{
				if (builder.t() > 0)
				{
					builder.nwd(indent).nwd("\"").nwd(name).nwd("\":");
					if (pretty)
					{
						builder.nwd(" ");
					}
				}
				if (kind == P && StringUtil2.Tk(value) || kind != t && rowArray)
				{
					builder.nwd("[");
				}
				else if ((kind == t && (StringUtil2.Tk(value) || value.IndexOf('{') != 0)) | hasChildren)
				{
					builder.nwd("{");
				}
			}
			if (!hasChildren)
			{
				if (value != null)
				{
					builder.nwd(ValueText());
				}
				if (kind == P && StringUtil2.Tk(value))
				{
					builder.nwd("]");
				}
				else if (kind == t && (StringUtil2.Tk(value) || value.LastIndexOf('}') != value.Length - 1))
				{
					builder.nwd("}");
				}
				return;
			}
			for (int i = 0; i < children.Count; i++)
			{
				if (i > 0)
				{
					builder.nwd(",");
				}
				u(i).Y(pretty ? indent + "  " : "", builder, pretty);
			}
			if (name.Equals("Row"))
			{
				if (rowArray)
				{
					builder.nwd(newLine).nwd(indent).nwd("]");
				}
				else if (kind == t)
				{
					builder.nwd(newLine).nwd(indent).nwd("}");
				}
			}
			else if (kind == P && StringUtil2.Tk(value) || kind != t && rowArray)
			{
				builder.nwd(newLine).nwd(indent).nwd("]");
			}
			else if (kind == t | hasChildren)
			{
				builder.nwd(newLine).nwd(indent).nwd("}");
			}
		}
	}
}
