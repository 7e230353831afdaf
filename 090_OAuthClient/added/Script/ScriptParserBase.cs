namespace OAuthClient
{
	/// <summary>
	/// What a ParseContext tells its handler while it reads a document (FeedParser, MirorelScriptRunner). The
	/// parser's current element (ParseContext.d) is the element that a start or end tag names.
	/// </summary>
	internal interface ScriptParserBase
	{
		/// <summary>Text of the current element (entities decoded).</summary>
		void nyA(string text);
		/// <summary>The XML declaration, without its delimiters.</summary>
		void nys(string text);
		/// <summary>An end tag (namespace URI, local name, name as written, whether the tag was empty).</summary>
		void LQ(string namespaceUri, string localName, string rawName, bool empty);
		/// <summary>Whitespace between tags.</summary>
		void nyf(string text);
		/// <summary>A character reference that the parser does not turn into text (its code and its text).</summary>
		void Gs(int code, string name);
		/// <summary>A document type declaration: its name and its other words.</summary>
		void Gf(string name, string[] arguments);
		/// <summary>The text of a CDATA section.</summary>
		void nyG(string text);
		/// <summary>A comment, with its dashes ("-- text --").</summary>
		void nyh(string text);
		/// <summary>A processing instruction, without its delimiters ("target data").</summary>
		void nyX(string text);
		/// <summary>A processing instruction, as its target and its data.</summary>
		void GG(string target, string data);
		/// <summary>A start tag, once its element is the current one.</summary>
		void Ln(string namespaceUri, string localName, string rawName, bool empty);
		/// <summary>The end of the scope of a namespace declaration (prefix, URI).</summary>
		void Gh(string prefix, string namespaceUri);
	}
}
