/*
 * Passes each node in Nodes, cast to JsonNode4, to P with a shared TextBuilder and PrettyPrint,
 * then returns that text, or an empty string when it is exactly "[]" or "{}".
 */
using System;

namespace SqlFunctions
{
	internal class JsonDocumentBuilder
	{
		private ObjectList Nodes;
		protected internal bool PrettyPrint = true;

		public JsonDocumentBuilder()
		{
			Nodes = new ObjectList();
		}

		public override string ToString()
		{
			TextBuilder sb = new TextBuilder();
			for (int i = 0; i < Nodes.GetCount(); i++)
			{
				((JsonNode4)Nodes.Fetch(i)).P("", sb, PrettyPrint);
			}

			// avoid rendering blank elements as top level empty set.
			if (sb.ToString().Equals("[]") || sb.ToString().Equals("{}"))
			{
				return "";
			}
			return sb.ToString();
		}
	}
}
