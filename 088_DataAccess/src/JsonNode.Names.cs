namespace DataAccess
{
	/// <summary>
	/// A JSON node under the names the DNS-over-HTTPS reader walks an answer with (the JSON answer of a resolver:
	/// an array of records, each an object with name, type, TTL and data): Lc the number of children, n the child at
	/// an index, i the child of that name (none when absent), Lt the node's value.
	/// </summary>
	partial class JsonNode
	{
		public int Lc() { return GetChildren() == null ? 0 : GetChildren().GetCount(); }
		public JsonNode n(int index) { return GetChildAt(index); }
		public JsonNode i(string name)
		{
			for (int index = 0; index < Lc(); index++)
			{
				JsonNode child = GetChildAt(index);
				if (child != null && string.Equals(child.GetNodeName(), name, System.StringComparison.Ordinal))
				{
					return child;
				}
			}
			return null;
		}
		public string Lt() { return GetNodeValue(); }
	}
}
