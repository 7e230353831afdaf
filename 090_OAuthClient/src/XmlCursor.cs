// What the XML DOM operations' files name (XmlHandles.cs, DOMSearch.cs, and the XPath walker XPathHelper of
// src/OAuthClient.ListViewsAndXPath.cs).
using System.IO;
using System.Text;
using System.Xml;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The cursor of a document that XPathHelper walks (XmlDocumentReader, XPathReader, JsonSource).</summary>
	internal partial interface IXPathSource
	{
		bool Contains(string path);

		void SetTitle(string path);

		/// <summary>The name of the element selected.</summary>
		string GetTitle();

		/// <summary>The path selected.</summary>
		string GetSender();

		/// <summary>The text of the element selected.</summary>
		string GetHint();

		/// <summary>An attribute of the element selected (null when it has none of the name).</summary>
		string GetAttribute(string name);
	}

	/// <summary>
	/// The document side of the XML handles: Remove reads the document of a local file (XmlHandles and DOMSearch open a
	/// reader on a URI with it), Reset puts the cursor back on the document; GetTitle the selected element's name
	/// (qualified, as XPathHelper compares a step's name), GetAttribute one of its attributes by name, CursorContains
	/// whether a path (resolved as CursorSelect resolves it) names an element.
	/// </summary>
	internal partial class StreamClient
	{
		internal bool CursorContains(string path)
		{
			string resolved = this.ResolveCursorPath(path);
			return resolved == "/" ? this.whole != null : this.Contains(resolved);
		}

		public void Remove(string uri)
		{
			this.Append(File.ReadAllText(uri));
		}

		public void Reset()
		{
			this.CursorSelect("/");
		}

		public string GetTitle() { return this.selected == null ? "" : this.selected.Name; }

		public string GetAttribute(string name)
		{
			if (this.selected == null)
			{
				return null;
			}
			foreach (XmlAttribute attribute in this.selected.Attributes)
			{
				if (attribute.Name == name || attribute.LocalName == name)
				{
					return attribute.Value;
				}
			}
			return null;
		}
	}

	internal sealed partial class XmlDocumentReader
	{
		bool IXPathSource.Contains(string path) { return this.CursorContains(path); }

		void IXPathSource.SetTitle(string path) { this.CursorSelect(path); }
	}

	/// <summary>DOMSearch's reader as the IXPathSource of its handles, as XmlDocumentReader is.</summary>
	internal partial class XPathReader
	{
		public string GetOverride(string path) { return this.ResolveNamespace(path); }

		public bool MatchesPath(string uri) { return this.MatchesFile(uri); }

		public string dC() { return this.GetSender(); }

		public void OU(string path) { this.CursorSelect(path); }

		bool IXPathSource.Contains(string path) { return this.CursorContains(path); }

		void IXPathSource.SetTitle(string path) { this.CursorSelect(path); }

		/// <summary>
		/// Whether the reader tells more than its element events (XMLGetOps' XPathStreamHandler turns it off after each
		/// match); kept as the reader's setting, like StreamClient's SetBlocking: this reader tells nothing else.
		/// </summary>
		public void SetVerbose(bool value) { this.verbose = value; }

		private bool verbose;
	}

	/// <summary>The JSON document as the same cursor, under FormattedFileParser's names; a JSON node has no attributes.</summary>
	internal sealed partial class JsonSource
	{
		public bool Contains(string path) { return this.OT(path); }

		public void SetTitle(string path) { this.OU(path); }

		public string GetTitle() { return this.dX(); }

		public string GetSender() { return this.dC(); }

		public string GetHint() { return this.dp(); }

		public string GetAttribute(string name) { return null; }
	}

	/// <summary>
	/// The XML writer of the writer handles (XmlWriterHandle, DOMSearch's XmlWriterHandler), with the node kinds that
	/// WriteNodeOperation's types name: SetPair an element's start (ELEMENT without a value), Insert an element with its
	/// text (ELEMENT with a value), AppendTriple an attribute (ATTRIBUTE), Close an element's end (ENDELEMENT), WriteText
	/// text (STRING), Set a CDATA section (EVDEFEN), AppendText a comment (COMMENT), Discard raw text (RAW); SetInput
	/// takes the stream written, Flush writes what is pending (the handles are flushed when closed).
	/// </summary>
	internal partial class TextSession
	{
		private XmlWriter writer;

		public void SetInput(Stream output)
		{
			this.writer = XmlWriter.Create(output, new XmlWriterSettings { Encoding = new UTF8Encoding(false), ConformanceLevel = ConformanceLevel.Fragment, CloseOutput = true });
		}

		public void SetPair(string name, string ns) { this.writer.WriteStartElement(name, ns); }

		public void Insert(string name, string ns, string value) { this.writer.WriteElementString(name, ns, value); }

		public void AppendTriple(string name, string ns, string value) { this.writer.WriteAttributeString(name, ns, value); }

		public void Close() { this.writer.WriteEndElement(); }

		public void WriteText(string text) { this.writer.WriteString(text); }

		public void Set(string text) { this.writer.WriteCData(text); }

		public void AppendText(string text) { this.writer.WriteComment(text); }

		public void Discard(string text) { this.writer.WriteRaw(text); }

		public void Flush() { this.writer.Flush(); }

		/// <summary>WriteNodeOperation's name of Flush (its comment: the writer of a call given no handle is flushed at its end).</summary>
		public void V() { this.Flush(); }
	}

	/// <summary>XPathHelper's path builder: steps or characters appended one after the other, the text built, its length (set back to 0 for the next step).</summary>
	internal sealed partial class HeaderWriter
	{
		private readonly StringBuilder text = new StringBuilder();

		public HeaderWriter Append(string value)
		{
			this.text.Append(value);
			return this;
		}

		public HeaderWriter Append(char value)
		{
			this.text.Append(value);
			return this;
		}

		public string GetText() { return this.text.ToString(); }

		public int GetLength() { return this.text.Length; }

		public void SetLength(int length) { this.text.Length = length; }
	}

	public static partial class StringUtil2
	{
		/// <summary>
		/// The stream a writer handle writes to: the file of the path, made or replaced (the flag, true at both callers,
		/// is told by no caller or twin and changes nothing).
		/// </summary>
		public static Stream E(MIRORELContext context, string path, bool flag)
		{
			return File.Create(Path.GetFullPath(path));
		}
	}

	/// <summary>
	/// The reader's own notices of the elements it reads (the StreamClient that is its own host): OnSegment the start of an
	/// element, OnTransfer its end, with its local name, namespace and name as written; they do nothing here, the search
	/// handlers (XMLGetOps' XPathStreamHandler) override them. Text and the document's end are not told.
	/// </summary>
	partial class XPathReader : IParserHost
	{
		public virtual void OnSegment(string localName, string namespaceUri, string name, bool isEmpty)
		{
		}

		public virtual void OnTransfer(string localName, string namespaceUri, string name, bool isEmpty)
		{
		}

		void IParserHost.OnStartElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.OnSegment(elementName, namespaceUri, qualifiedName, isEmpty); }

		void IParserHost.OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.OnTransfer(elementName, namespaceUri, qualifiedName, isEmpty); }

		void IParserHost.OnCharacters(string text) { }

		void IParserHost.OnEndDocument(string text) { }
	}
}
