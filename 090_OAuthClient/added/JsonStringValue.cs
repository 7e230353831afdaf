using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>The kinds of a JSON node and value, under the names that callers use.</summary>
	internal static class JsonTypes
	{
		public const int Object = 1;
		public const int F = Object;
		public const int Array = 2;
		public const int r = Array;
		/// <summary>A name and a value inside an object.</summary>
		public const int Q = 3;
		public const int String = 4;
		public const int y = String;
		public const int Text = String;
		public const int Number = 5;
		public const int Boolean = 6;
		public const int Bool = Boolean;
		public const int Null = 7;
	}

	/// <summary>
	/// A node of a JSON text being built (NodeFrame): an object or array with its children, each under its key
	/// inside an object, or a name and value pair. c writes it as JSON text.
	/// </summary>
	internal sealed class JsonStringValue
	{
		private readonly int kind;
		private readonly string value;
		private readonly List<JsonStringValue> children = new List<JsonStringValue>();
		private string key;
		private JsonStringValue parent;
		private bool closed;

		public JsonStringValue(int kind)
		{
			this.kind = kind;
		}

		public JsonStringValue(int kind, string key, string value)
		{
			this.kind = kind;
			this.key = key;
			this.value = value;
		}

		/// <summary>The kind (JsonTypes).</summary>
		public int o() { return this.kind; }

		/// <summary>The parent node, and its setting.</summary>
		public JsonStringValue H() { return this.parent; }

		public void P(JsonStringValue node) { this.parent = node; }

		/// <summary>Adds a child node.</summary>
		public void x(JsonStringValue child) { this.children.Add(child); }

		/// <summary>The key of the node inside its parent object.</summary>
		public void E(string name) { this.key = name; }

		/// <summary>Closes the node: nothing more is added to it.</summary>
		public void r() { this.closed = true; }

		/// <summary>
		/// Writes the node as JSON text; with escape a pair's value is written as a JSON string, otherwise as it
		/// stands (already JSON). A non-empty indent puts each member on its own line after the indent.
		/// </summary>
		public void c(string indent, TextBuilder builder, bool escape)
		{
			if (this.kind == JsonTypes.Q)
			{
				builder.Append(StringUtil2.Ew(this.key) + ":" + (escape ? StringUtil2.Ew(this.value) : this.value));
				return;
			}
			bool isObject = this.kind != JsonTypes.Array;
			builder.Append(isObject ? "{" : "[");
			for (int i = 0; i < this.children.Count; i++)
			{
				JsonStringValue child = this.children[i];
				if (i > 0)
				{
					builder.Append(",");
				}
				if (indent.Length > 0)
				{
					builder.Append("\n" + indent);
				}
				if (isObject && child.kind != JsonTypes.Q)
				{
					builder.Append(StringUtil2.Ew(child.key ?? "") + ":");
				}
				child.c(indent, builder, escape);
			}
			builder.Append(isObject ? "}" : "]");
		}
	}

	/// <summary>The names under which callers read a TextBuilder's length, characters and text.</summary>
	internal partial class TextBuilder
	{
		public override string ToString() { return this.GetText(); }

		public int t() { return this.GetLength(); }

		public char D(int index) { return this.CharAt(index); }
	}
}
