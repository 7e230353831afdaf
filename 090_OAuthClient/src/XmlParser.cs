// 087's XmlTextParser (SqlFunctions/Epsilon.cs) and XmlEventHandler (added/CoreInterfaces.cs) as SqlScriptReader (XosS.cs,
// 087's SyncScriptParser) calls them, over System.Xml's reader: the text fed is read and each node told to the handler,
// the attributes of the element being started read by index or name, the line and position of the node being told.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace OAuthClient
{
	// 087's XmlEventHandler, the events SqlScriptReader takes (087 yq, yI, qF, qB, qN).
	internal interface SaxEventHandler
	{
		void OnStartElement(string namespaceUri, string elementName, string rawName, bool isEmpty);
		void OnEndElement(string namespaceUri, string elementName, string rawName, bool isEmpty);
		void OnText(string value);
		void OnWhitespace(string value);
		void OnComment(string comment);
	}

	// 087's XmlTextParser.
	internal class XmlParser
	{
		private readonly SaxEventHandler handler;
		private readonly List<string[]> attributes = new List<string[]>();
		private int position;

		// 087's lineNumber: the line of the node being told.
		internal int jxu = 1;

		public XmlParser(SaxEventHandler handler, object owner)
		{
			this.handler = handler;
		}

		// 087's ResetParser.
		public void a()
		{
			attributes.Clear();
			jxu = 1;
			position = 0;
		}

		// 087's ApplyConfigString: this parser keeps no content cache, so CacheContent (its caller's one setting) changes nothing.
		public string N(string setting) => "";

		// 087's WriteString: the text read as XML, its nodes told (its sync blocks may stand side by side, as a fragment).
		public void B(string text)
		{
			XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, ConformanceLevel = ConformanceLevel.Fragment };
			using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
			{
				IXmlLineInfo line = (IXmlLineInfo)reader;
				while (reader.Read())
				{
					jxu = line.LineNumber;
					position = line.LinePosition;
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							string uri = reader.NamespaceURI, local = reader.LocalName, name = reader.Name;
							bool empty = reader.IsEmptyElement;
							attributes.Clear();
							for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
							{
								if (reader.Prefix != "xmlns" && reader.Name != "xmlns") attributes.Add(new[] { reader.LocalName, reader.Value });
							}
							handler.OnStartElement(uri, local, name, empty);
							if (empty) handler.OnEndElement(uri, local, name, true);
							break;
						case XmlNodeType.EndElement:
							handler.OnEndElement(reader.NamespaceURI, reader.LocalName, reader.Name, false);
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
							handler.OnText(reader.Value);
							break;
						case XmlNodeType.Whitespace:
						case XmlNodeType.SignificantWhitespace:
							handler.OnWhitespace(reader.Value);
							break;
						case XmlNodeType.Comment:
							handler.OnComment(reader.Value);
							break;
					}
				}
			}
		}

		// 087's GetAttributeCount, GetAttributeName (the local name) and GetAttributeValue.
		public int j() => attributes.Count;
		public string N(int index) => attributes[index][0];
		public string u(int index) => attributes[index][1];

		// 087's GetAttributeValueByName: the first attribute of that local name, else "".
		public string D(string name)
		{
			string[] found = attributes.Find(a => a[0] == name);
			return found == null ? "" : found[1];
		}

		// 087's GetCharsetMode (its charPosition): the position in its line of the node being told.
		public int q() => position;
	}
}
