namespace SqlFunctions
{
	/// <summary>
	/// The owner of an XmlNavigator that reads a text as it is fed (XmlStreamProcessor, XmlMappingHandler, JsonStreamWriter,
	/// XmlEventWriter): the text of an element, and its start and end (namespace URI, local name, name as written, empty
	/// element), as 087's XmlTextParser tells them (XmlEventHandler qF, yq, yI). Its other notices (comments, whitespace,
	/// entities, processing instructions, doctype, namespace declarations) reach no owner, as their owners do nothing with them.
	/// </summary>
	internal partial interface XmlParserBase
	{
		void AppendText(string text);

		void StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty);

		void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty);
	}

	/// <summary>
	/// The streaming side of XmlNavigator, like 088's readable twin ConnectionWrapper (src/DataAccess.Wrappers.cs: the XML component
	/// over XmlTextParser that hands the parser's events to its handler; 088's XmlStream calls it at the same places as
	/// XmlStreamProcessor): O(SetEnabledA: SetBuildDom) and Q(SetEnabledB: SetTrackElements) record the callers' wishes
	/// (the text is read as it comes; XmlTextParser keeps no tree here), b the characters fed (FeedChars), L() the end of the
	/// input (Finish: the text still held is told and the parser starts again). The settings given with tk reach the
	/// parser when it is made, at the first characters (those it does not know stay with the reader); while an element's start is told, b, k, G and L(i) read its attributes; tG tells an owner the events of the text it reads.
	/// </summary>
	internal partial class XmlNavigator : XmlEventHandler
	{
		private XmlTextParser events;
		private bool trackElements;

		public void O(bool buildDom) { this.SetBuildDom(buildDom); }

		public void Q(bool track) { this.trackElements = track; }

		public void b(char[] buffer, int offset, int count)
		{
			if (this.events == null)
			{
				this.events = new XmlTextParser(this, this.owner ?? this);
				foreach (System.Collections.Generic.KeyValuePair<string, string> setting in this.settings)
				{
					try
					{
						((ProviderCore)this.events).ApplyConfigString(setting.Key + "=" + setting.Value);
					}
					catch (ProviderException2)
					{
						// a setting of the reader that the parser does not know (StringProcessingOptions, ...) stays with the reader
					}
				}
			}
			this.telling = true;
			try
			{
				this.events.WriteChars(new string(buffer, offset, count));
			}
			finally
			{
				this.telling = false;
			}
		}

		public void L()
		{
			if (this.events != null)
			{
				this.events.ResetParser();
			}
		}

		private bool telling;

		private int StreamedAttributeCount() { return this.events.GetAttributeCount(); }

		private QualifiedAttribute StreamedAttribute(int index) { return (QualifiedAttribute)this.events.attributeList.GetAt(index); }

		private XmlParserBase Owner { get { return this.owner as XmlParserBase; } }

		void XmlEventHandler.qF(string text) { if (this.Owner != null) this.Owner.AppendText(text); }
		void XmlEventHandler.yq(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { if (this.Owner != null) this.Owner.StartElement(namespaceUri, localName, qualifiedName, isEmpty); }
		void XmlEventHandler.yI(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { if (this.Owner != null) this.Owner.EndElement(namespaceUri, localName, qualifiedName, isEmpty); }
		void XmlEventHandler.xK(string prefix, string uri) { }
		void XmlEventHandler.qU(string uri) { }
		void XmlEventHandler.qB(string text) { }
		void XmlEventHandler.xM(string entityName, string[] text) { }
		void XmlEventHandler.qI(string declaration) { }
		void XmlEventHandler.qN(string comment) { }
		void XmlEventHandler.xx(string name, string data) { }
		void XmlEventHandler.qg(string docType) { }
		void XmlEventHandler.xp(int code, string message) { }
	}

	/// <summary>XmlParserBase's notices under JsonStreamWriter's own names (OnElementStart/OnElementEnd), one line each.</summary>
	internal partial class JsonStreamWriter
	{
		void XmlParserBase.StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { this.OnElementStart(namespaceUri, localName, qualifiedName, isEmpty); }
		void XmlParserBase.EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { this.OnElementEnd(namespaceUri, localName, qualifiedName, isEmpty); }
	}

	/// <summary>XmlParserBase's notices under XmlEventWriter's own names (OnCharacters, OnStartElement, OnEndElement), one line each.</summary>
	internal partial class XmlEventWriter
	{
		void XmlParserBase.AppendText(string text) { this.OnCharacters(text); }
		void XmlParserBase.StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { this.OnStartElement(namespaceUri, localName, qualifiedName, isEmpty); }
		void XmlParserBase.EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { this.OnEndElement(namespaceUri, localName, qualifiedName, isEmpty); }
	}
}
