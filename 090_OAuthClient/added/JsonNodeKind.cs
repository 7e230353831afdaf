using System;

namespace OAuthClient
{
	/// <summary>
	/// A node of a JSON element tree (like 087's JsonNodeKind and 089's JsonNodeBase): its node kind (value, object,
	/// array), name, value, value kind (raw, string, number, boolean, null), children and parent, under the names the
	/// writers and readers of this driver call. Node kinds: iag value, iah object, b array; value kinds: iai raw,
	/// F string, iaj number, A a number written with a local decimal mark, m boolean, iak null.
	/// </summary>
	internal abstract class JsonNodeKind<TNode> where TNode : JsonNodeKind<TNode>
	{
		public static readonly int iag = 100;
		public static readonly int iah = 101;
		public static readonly int b = 102;
		private static readonly int NodeLimit = 103;
		public static readonly int iai = 0;
		public static readonly int F = 1;
		public static readonly int iaj = 2;
		public static readonly int m = 3;
		public static readonly int iak = 4;
		public static readonly int A = 5;
		private static readonly int ValueMax = 6;

		private int nodeType;
		private string name;
		private string value;
		private int valueType;
		private ItemList2<TNode> children;
		private TNode parent;
		protected internal char quoteChar = '"';

		protected JsonNodeKind(int nodeType, string name, string value, int valueType, ItemList2<TNode> source)
		{
			this.t(nodeType);
			this.SetName(name);
			this.k(value);
			this.c(valueType);
			this.children = new ItemList2<TNode>();
			if (source != null)
			{
				// A given child list is deep-copied, so the new node shares no children with the source.
				foreach (TNode child in source)
				{
					this.children.Add(this.Clone(child));
				}
			}
		}

		public abstract TNode Clone(TNode source);

		/// <summary>The children.</summary>
		public ItemList2<TNode> N() { return this.children; }

		/// <summary>The child at a position.</summary>
		public TNode Y(int index) { return this.children[index]; }

		/// <summary>Adds a child.</summary>
		public void x(TNode child) { this.children.Add(child); }

		/// <summary>Removes the children.</summary>
		public void r() { this.children.Clear(); }

		/// <summary>The parent, and its setting.</summary>
		public TNode H() { return this.parent; }

		public void P(TNode node) { this.parent = node; }

		/// <summary>The name.</summary>
		public string P() { return this.name; }

		private void SetName(string newName) { this.name = StringUtil2.Tk(newName) ? "" : newName; }

		/// <summary>The node kind, and its setting (a value, object or array kind).</summary>
		public int o() { return this.nodeType; }

		public void t(int type)
		{
			if (!(type >= iag && type < NodeLimit))
			{
				throw new MelmeTro.MIRORELException("JsonElement Error", "Invalid JsonElement node type.");
			}
			this.nodeType = type;
		}

		/// <summary>The value, and its setting.</summary>
		public string V() { return this.value; }

		public void k(string newValue) { this.value = newValue; }

		/// <summary>The value kind, and its setting.</summary>
		public int i() { return this.valueType; }

		public void c(int type)
		{
			if (!(type >= iai && type < ValueMax))
			{
				throw new MelmeTro.MIRORELException("JsonElement Error", "Invalid JsonElement value type.");
			}
			this.valueType = type;
		}

		/// <summary>The quote that wraps string values.</summary>
		public void W(char quote) { this.quoteChar = quote; }

		/// <summary>
		/// Writes the value: null for a null value or kind, a non-empty string quoted and escaped, an empty string in a
		/// string or value node as two quotes, a boolean in lower case, anything else as it stands.
		/// </summary>
		protected void WriteValue(TextBuilder2 builder)
		{
			if (this.valueType == iak || this.value == null)
			{
				builder.Append("null");
			}
			else if (this.valueType == F && this.value.Length > 0)
			{
				string quoted = StringUtil2.Ew(this.value);
				builder.Append(this.quoteChar).Append(quoted.Substring(1, quoted.Length - 2)).Append(this.quoteChar);
			}
			else if ((this.valueType == F || this.nodeType == iag) && this.value.Length == 0)
			{
				builder.Append(this.quoteChar).Append(this.quoteChar);
			}
			else if (this.valueType == m)
			{
				builder.Append(this.value.ToLower());
			}
			else
			{
				builder.Append(this.value);
			}
		}
	}

	/// <summary>The JSON element of this driver's writers (JsonPathWriter, JsonExtractFormatter), like 089's JsonNode.</summary>
	internal class EmptyMarker : JsonNodeKind<EmptyMarker>
	{
		/// <summary>The name that marks a key empty on purpose; it is written as "".</summary>
		public static string Value = "~empty~";

		/// <summary>The same marker under the name JsonItemParser reads it by.</summary>
		public static string Q { get { return Value; } }

		public EmptyMarker(int kind) : this(kind, null, null, iai) { }

		public EmptyMarker(int kind, string name) : this(kind, name, null, iai) { }

		public EmptyMarker(int kind, string name, string value) : this(kind, name, value, iai) { }

		public EmptyMarker(int kind, string name, string value, int valueKind) : this(kind, name, value, valueKind, null) { }

		public EmptyMarker(int kind, string name, string value, int valueKind, ItemList2<EmptyMarker> children) : base(kind, name, value, valueKind, children) { }

		/// <summary>A deep copy; the parent link is not copied.</summary>
		public override EmptyMarker Clone(EmptyMarker source)
		{
			EmptyMarker copy = new EmptyMarker(source.o(), source.P(), source.V(), source.i());
			foreach (EmptyMarker child in source.N())
			{
				copy.x(this.Clone(child));
			}
			return copy;
		}

		/// <summary>
		/// Writes the node and its subtree as JSON (089's JsonNode.WriteJson). An empty builder marks the root, written
		/// without a key; objects and arrays that are unnamed or inside an array are written without a key; pretty puts
		/// each member on its own line, indented.
		/// </summary>
		public void c(string indent, TextBuilder2 builder, bool pretty)
		{
			string newLine = pretty ? "\r\n" : "";
			if (builder.t() > 0)
			{
				builder.Append(newLine);
			}
			if (this.o() == iag && StringUtil2.Tk(this.P()))
			{
				builder.Append(indent);
				this.WriteValue(builder);
				return;
			}
			if (builder.t() > 0)
			{
				if ((this.o() == iah || this.o() == b) && (this.P().Length == 0 || (this.H() != null && this.H().o() == b)))
				{
					builder.Append(indent);
				}
				else
				{
					builder.Append(indent).Append(this.quoteChar);
					if (!Value.Equals(this.P()))
					{
						builder.Append(this.P());
					}
					builder.Append(this.quoteChar).Append(":");
					if (pretty)
					{
						builder.Append(" ");
					}
				}
			}
			if (this.o() == b)
			{
				builder.Append("[");
			}
			else if (this.o() == iah)
			{
				builder.Append("{");
			}
			if (this.N().Count == 0)
			{
				if (this.o() == iag || this.V() != null)
				{
					this.WriteValue(builder);
				}
				if (this.o() == b && StringUtil2.Tk(this.V()))
				{
					builder.Append("]");
				}
				else if (this.o() == iah && (StringUtil2.Tk(this.V()) || !this.V().EndsWith("}")))
				{
					builder.Append("}");
				}
				return;
			}
			string childIndent = pretty ? indent + "  " : "";
			for (int i = 0; i < this.N().Count; i++)
			{
				if (i > 0)
				{
					builder.Append(",");
				}
				this.Y(i).c(childIndent, builder, pretty);
			}
			builder.Append(newLine).Append(indent).Append(this.o() == b ? "]" : "}");
		}
	}
}
