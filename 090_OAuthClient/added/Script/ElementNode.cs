namespace OAuthClient
{
	/// <summary>
	/// An element of a parsed script or document (ParseContext builds the tree): its names, its attributes
	/// (ScriptAttribute), its namespace declarations, its children and its text, where it stands in the source,
	/// and the keyword that ContextRegistry made of it (Q).
	/// </summary>
	internal sealed class ElementNode
	{
		private ElementNode parent;
		private readonly string namespaceUri;
		private readonly string rawName;
		private readonly string prefix;
		private readonly string localName;
		private readonly ItemList2 children = new ItemList2();

		/// <summary>The attributes (ScriptAttribute).</summary>
		internal ItemList2 jpm;
		/// <summary>The namespace declarations of the element.</summary>
		internal ItemList2 jpn;
		internal int IncludeDepth;
		internal int IncludeCount;
		/// <summary>The parser that read the element.</summary>
		internal ParseContext jps;
		/// <summary>The line of the element in the source.</summary>
		internal int A;
		/// <summary>The start and end offsets of the start tag in the parser's source text.</summary>
		internal int jpo;
		internal int jpp;
		/// <summary>The text of the element.</summary>
		internal TextBuilder2 n = new TextBuilder2();
		/// <summary>The keyword (or other object) made of the element.</summary>
		internal object Q;

		public ElementNode(ElementNode parent, string namespaceUri, string rawName, string prefix, string localName, ItemList2 attributes, ItemList2 namespaces, int includeDepth, int includeCount, ParseContext parser, int line)
		{
			this.parent = parent;
			this.namespaceUri = namespaceUri ?? "";
			this.rawName = rawName;
			this.prefix = prefix ?? "";
			this.localName = localName;
			this.jpm = attributes ?? new ItemList2();
			this.jpn = namespaces ?? new ItemList2();
			this.IncludeDepth = includeDepth;
			this.IncludeCount = includeCount;
			this.jps = parser;
			this.A = line;
		}

		/// <summary>The parent element, null for the root.</summary>
		public ElementNode H() { return this.parent; }

		/// <summary>Sets the parent (the root of an included script hung under the include element).</summary>
		public void H(ElementNode parent) { this.parent = parent; }

		/// <summary>The child elements, in document order.</summary>
		public ItemList2 E() { return this.children; }

		/// <summary>The number of child elements.</summary>
		public int l() { return this.children.Count; }

		/// <summary>The child element at a position.</summary>
		public ElementNode l(int index) { return (ElementNode)this.children[index]; }

		/// <summary>Appends a child element, and detaches one.</summary>
		public void x(ElementNode child) { this.children.Add(child); }

		public void j(ElementNode child) { this.children.Remove(child); }

		/// <summary>The local name ("case" of "api:case").</summary>
		public string c() { return this.localName; }

		/// <summary>The name as written ("api:case").</summary>
		public string r() { return this.rawName; }

		/// <summary>The prefix ("api" of "api:case"), empty without one.</summary>
		public string P() { return this.prefix; }

		/// <summary>The namespace URI of the element.</summary>
		public string j() { return this.namespaceUri; }
	}
}
