namespace DataAccess
{
	/// <summary>
	/// EdiDocumentNode as a node of the DOM that XmlTextParser builds: made with its parent, its resolved name, the
	/// attribute and namespace lists of its start tag (L, dqg) and the offsets of its start tag (dqi) and content
	/// (dqj) in the input; at its end tag the parser sets the end of its content (dqk) and of the element (i).
	/// b() is the parent, h() adds a child, vl() appends text and vn() sets it, x() is the namespace URI and l()
	/// the depth (1 for the root).
	/// </summary>
	internal sealed partial class EdiDocumentNode
	{
		private readonly string namespaceUri = "";
		public ObjectList3 L;
		public ObjectList3 dqg;
		public int dqi;
		public int i;
		public int dqj;
		public int dqk;

		public EdiDocumentNode(EdiDocumentNode parentNode, ElementName elementName, ObjectList3 attributeList, ObjectList3 namespaceList, int startOffset, int contentOffset)
		{
			this.name = elementName.V;
			this.namespaceUri = elementName.K ?? "";
			this.attributes = attributeList ?? new ObjectList3();
			this.text = "";
			this.parent = parentNode;
			this.L = attributeList;
			this.dqg = namespaceList;
			this.dqi = startOffset;
			this.dqj = contentOffset;
		}

		public EdiDocumentNode b() { return parent; }

		public void h(EdiDocumentNode child) { AppendChild(child); }

		public void vl(string value) { text += value; }

		public void vn(string value) { text = value ?? ""; }

		public string x() { return namespaceUri; }

		public int l() { return parent == null ? 1 : parent.l() + 1; }
	}
}
