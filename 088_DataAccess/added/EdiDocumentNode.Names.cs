namespace DataAccess
{
	/// <summary>
	/// EdiDocumentNode under the names that the EDI, ebMS and schema readers call: the name (with its prefix) and the
	/// test of a name (the name or the local name), children, siblings and parent, the text, attributes, the offsets
	/// of the element in the parser's input (start of its start tag, end of its end tag), a child by name and the
	/// node reached by a relative path of names (the XPath steps of XmlTextParser.Paths.cs), its own path (g), and
	/// finalizeChildren, which releases the children once a fragment has been processed.
	/// </summary>
	internal sealed partial class EdiDocumentNode
	{
		public bool IsNamed(string elementName) { return elementName == name || elementName == GetLocalName(); }

		public string getName() { return GetName(); }

		public string getValue() { return z(); }

		public string getAttribute(string attributeName) { return GetAttribute(attributeName); }

		public int getChildCount() { return ChildCount(); }

		public EdiDocumentNode getChild(int index) { return GetChild(index); }

		public EdiDocumentNode getParentNode() { return parent; }

		public EdiDocumentNode GetFirstChild() { return children.Count > 0 ? children[0] : null; }

		public EdiDocumentNode getFirstChild() { return GetFirstChild(); }

		public EdiDocumentNode GetNextSibling()
		{
			if (parent == null)
			{
				return null;
			}
			int index = parent.children.IndexOf(this);
			return index + 1 < parent.children.Count ? parent.children[index + 1] : null;
		}

		public EdiDocumentNode getNextSibling() { return GetNextSibling(); }

		public int GetStartOffset() { return dqi; }

		public int GetEndOffset() { return i; }

		public int StartOffset { get { return dqi; } }

		public int EndOffset { get { return i; } }

		public EdiDocumentNode FindChild(string elementName)
		{
			foreach (EdiDocumentNode child in children)
			{
				if (child.IsNamed(elementName))
				{
					return child;
				}
			}
			return null;
		}

		public EdiDocumentNode SelectChild(string path) { return S(new TokenReader(path, "/"), false); }

		public EdiDocumentNode FindByPath(TokenReader path) { return S(path, false); }

		public string GetPath() { return g(); }

		public void finalizeChildren() { a(); }
	}
}
