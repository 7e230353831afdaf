namespace DataAccess
{
	/// <summary>
	/// ConnectionWrapper (the XML reader component over XmlTextParser) under the names that RequestValidator and
	/// NavigatorWrapper call, one line each over its own members: a setting as "Name=value" (SetConfig), a whole text
	/// parsed (LoadXml), the selected element's name, prefix, local name, namespace, value and text, its path, its
	/// child elements (count, name, value, path) and the value of its i-th attribute.
	/// </summary>
	internal partial class ConnectionWrapper
	{
		public string SetConfig(string setting) { return QueryValue(setting); }

		public void LoadXml(string text) { Input(text); Finish(); }

		public string GetTagName() { return GetDomName(); }

		public string GetName() { return GetDomName(); }

		public string GetPrefix() { EdiDocumentNode node = parser.GetDomCursor(); return node == null ? "" : node.w(); }

		public string GetLocalName() { return GetDomLocalName(); }

		public string GetNamespace() { return GetDomNamespace(); }

		public string GetValue() { return GetDomValue(); }

		public string GetText() { return GetDomText(); }

		public string GetPath() { return GetLastXPath(); }

		public int GetChildCount() { return GetSelectedNodeCount(); }

		public string GetChildName(int index) { return GetNodeName(index); }

		public string GetChildValue(int index) { return GetNodeValue(index); }

		public string GetChildPath(int index) { return ((EdiDocumentNode)parser.GetSelectedNodes()[index]).g(); }

		public string GetAttributeValue(int index) { return GetAttributeText(index); }
	}
}
