namespace SqlFunctions
{
	/// <summary>
	/// The JSON text of a node and its subtree (i(indent, builder, pretty)), as the JSON functions, the JSON writer and the
	/// JSON reader's ToString give it; after JsonNode4.WriteTo, the twin of the other node tree: a node's key is written
	/// when the builder already holds text and the node has a name (JsonNode3.EmptyName writes an empty key), an object
	/// writes its children between braces, an array between brackets, separated by commas; a value node writes its value
	/// through WriteValue. Pretty output starts each node after the first on a new line, its children two spaces further in.
	/// </summary>
	abstract partial class JsonNodeKind<TNode>
	{
		public void i(string indent, TextBuilder builder, bool pretty)
		{
			string newLine = pretty ? "\r\n" : "";
			bool nested = builder.P() > 0;
			if (nested)
			{
				builder.oS(newLine);
			}
			builder.oS(indent);
			if (nested && !StringUtil2.ge(this.name))
			{
				builder.oS("\"");
				if (!this.name.Equals(JsonNode3.EmptyName))
				{
					StringUtil2.oo(this.name, false, builder);
				}
				builder.oS("\":");
				if (pretty)
				{
					builder.oS(" ");
				}
			}
			if (this.nodeType != NodeObject && this.nodeType != NodeArray)
			{
				this.WriteValue(builder);
				return;
			}
			bool isObject = this.nodeType == NodeObject;
			builder.oS(isObject ? "{" : "[");
			for (int j = 0; j < this.children.GetCount(); j++)
			{
				if (j > 0)
				{
					builder.oS(",");
				}
				((JsonNodeKind<TNode>)(object)this.children.ItemAt(j)).i(pretty ? indent + "  " : "", builder, pretty);
			}
			if (this.children.GetCount() > 0)
			{
				builder.oS(newLine).oS(pretty ? indent : "");
			}
			builder.oS(isObject ? "}" : "]");
		}
	}
}
