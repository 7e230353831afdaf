namespace SqlFunctions
{
	/// <summary>The names that the script keywords and the markup parser use for the members of ElementNode, one line each,
	/// and the offsets in the script text that the parser records on a node.</summary>
	internal sealed partial class ElementNode
	{
		/// <summary>Offset of the element's start tag, of its inner content's start and end, and of its end.</summary>
		internal int M;
		internal int ecx;
		internal int K;
		internal int ecw;

		internal object eda { get { return this.Tag; } set { this.Tag = value; } }
		internal ObjectList ecv { get { return this.Attributes; } }
		internal ObjectList R { get { return this.Namespaces; } }
		internal int p { get { return this.LineNumber; } }
		internal int Line { get { return this.LineNumber; } }
		internal TextBuilder S { get { return this.Text; } }
		internal MarkupParser2 edb { get { return this.Parser; } }

		public ElementNode a() { return this.GetParent(); }
		public ObjectList w() { return this.GetChildren(); }
		public string e() { return this.GetPrefix(); }
		public string Y() { return this.GetNamespaceUri(); }
		public void Y(ElementNode child) { this.AppendChild(child); }
		public int v() { return this.GetChildCount(); }
		public string u() { return this.GetPath(); }
		public string n() { return this.GetRawName(); }

		/// <summary>The name as written, with its prefix (the keyword factory checks its scheme, "mirorel:", and names it in its
		/// error; the feed parser splits it at the colon).</summary>
		public string T() { return this.GetRawName(); }
		public ElementNode GetChild(int index) { return this.GetChildAt(index); }
		public void AddChild(ElementNode child) { this.AppendChild(child); }

		/// <summary>A child that a keyword takes as one of its sections (else, catch, first, last): out of the node's
		/// children, or kept out of them when it is appended later.</summary>
		public void i(ElementNode child) { this.RemoveChild(child); }

		/// <summary>The element's text (a context node's value when its value attribute gives none).</summary>
		public string hT() { return this.GetText(); }
	}
}
