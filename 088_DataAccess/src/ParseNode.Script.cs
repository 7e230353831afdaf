namespace DataAccess
{
	/// <summary>
	/// An element of a parsed script (MirorelScriptRunner builds the tree through its ScriptParser; the keywords of
	/// ScriptElement, EnumerateNode, RssFeedProcessor, ElseNode, SetElement and Values.cs read it): its names, its
	/// attributes (X) and namespace declarations, its parent (x()) and children (l()), its text (jvb, D()), the
	/// parser that read it (jvf), its line (L: the keywords note it as the line being run), and the keyword made of it (jve). 090's twin is ElementNode
	/// (090_OAuthClient/added/Script), member for member: x() H(), x(child) x, a(child) j, l() E(), w() c(), Y() r(), X jpm, L A,
	/// jvf jps, jvb n, jve Q. RelationalDataAccess reads the same tree under plain names (GetChild, GetChildCount,
	/// Element, Attributes). src/ParseNode.cs, despite its name, holds the MIME part MimeBodyPart; this class has the name
	/// its script callers give it.
	/// </summary>
	internal sealed class ParseNode
	{
		private ParseNode parent;
		private readonly string namespaceUri;
		private readonly string rawName;
		private readonly string prefix;
		private readonly string localName;
		private readonly ObjectList children = new ObjectList();

		/// <summary>The attributes (AttributeEntry).</summary>
		internal ObjectList X;
		/// <summary>The namespace declarations of the element.</summary>
		internal ObjectList Namespaces;
		internal int IncludeDepth;
		internal int IncludeCount;
		/// <summary>The parser that read the element.</summary>
		internal ScriptParser jvf;
		/// <summary>The line of the element in the source.</summary>
		internal int L;
		/// <summary>Where the element's start tag begins and ends in the parser's source (ScriptParser sets them; CodeEmitter.g writes the tag).</summary>
		internal int TagStart;
		internal int TagEnd;
		/// <summary>The text of the element.</summary>
		internal TextBuffer jvb = new TextBuffer();
		/// <summary>The keyword (or other object) made of the element.</summary>
		internal object jve;

		public ParseNode(ParseNode parent, string namespaceUri, string rawName, string prefix, string localName, ObjectList attributes, ObjectList namespaces, int includeDepth, int includeCount, ScriptParser parser, int line)
		{
			this.parent = parent;
			this.namespaceUri = namespaceUri ?? "";
			this.rawName = rawName;
			this.prefix = prefix ?? "";
			this.localName = localName;
			this.X = attributes ?? new ObjectList();
			this.Namespaces = namespaces ?? new ObjectList();
			this.IncludeDepth = includeDepth;
			this.IncludeCount = includeCount;
			this.jvf = parser;
			this.L = line;
		}

		/// <summary>The parent element, null for the root.</summary>
		public ParseNode x() { return this.parent; }

		/// <summary>Appends a child element.</summary>
		public void x(ParseNode child) { this.children.Add(child); }

		/// <summary>Takes a child out of the children (first and last tags, an else, an exception handler: their keyword runs them).</summary>
		public void a(ParseNode child) { this.children.Remove(child); }

		/// <summary>The child elements, in document order.</summary>
		public ObjectList l() { return this.children; }

		/// <summary>The text of the element.</summary>
		public string D() { return this.jvb.ToString(); }

		/// <summary>The local name ("finally" of "mirorel:finally"), which a keyword's definition matches.</summary>
		public string w() { return this.localName; }

		/// <summary>The name as written ("mirorel:finally").</summary>
		public string Y() { return this.rawName; }

		/// <summary>The namespace URI of the element (ScriptParser tells its handler of it with each tag).</summary>
		public string GetNamespaceUri() { return this.namespaceUri; }

		/// <summary>The prefix ("mirorel" of "mirorel:finally"), empty without one.</summary>
		public string GetPrefix() { return this.prefix; }

		public int GetChildCount() { return this.children.Count; }

		public ParseNode GetChild(int index) { return (ParseNode)this.children[index]; }

		public object Element { get { return this.jve; } }

		public object[] Attributes { get { return this.X.ToArray(); } }
	}
}
