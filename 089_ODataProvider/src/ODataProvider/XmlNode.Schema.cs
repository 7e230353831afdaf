using System.IO;
using System.Text;
using System.Xml;

namespace ODataProvider
{
	/// <summary>
	/// An element of the reader's DOM as SchemaConverter walks an XSD (088's EdiDocumentNode as SchemaImporter walks it).
	/// </summary>
	internal partial class XmlNode
	{
		private static XmlNode Of(DomNode found)
		{
			return found == null ? null : new XmlNode(found);
		}

		// 088's EdiDocumentNode.SelectChild: the node at a path of child names from this one.
		public XmlNode hk(string path)
		{
			return Of(node.W(new PathTokenizer(path, "/"), false));
		}

		// 088's EdiDocumentNode.FindByPath: the same, the steps given by a PathQuery.
		public XmlNode hp(PathQuery path)
		{
			DomNode found = node;
			while (found != null && path.C())
			{
				found = found.W(new PathTokenizer(path.d(), "/"), false);
			}
			return found == node ? null : Of(found);
		}

		// 088's EdiDocumentNode.GetFirstChild / GetNextSibling / GetLocalName.
		public XmlNode o()
		{
			return Of(node.FirstChild());
		}

		public XmlNode C()
		{
			return Of(node.NextSibling());
		}

		public string y()
		{
			return node.t();
		}

		// 088's EdiDocumentNode attributes: each an XmlAttributeInfo (A its name, u its value).
		public ObjectList2 dki
		{
			get
			{
				ObjectList2 list = new ObjectList2();
				for (int k = 0; node.Attributes != null && k < node.Attributes.W(); k++)
				{
					AttributeInfo attribute = (AttributeInfo)node.Attributes.W(k);
					list.Add(new XmlAttributeInfo(attribute.GetName(), "", attribute.GetPrefix(), attribute.GetValue()));
				}
				return list;
			}
		}
	}

	internal sealed partial class DomNode
	{
		// 088's EdiDocumentNode.GetFirstChild / GetNextSibling.
		public DomNode FirstChild()
		{
			return firstChild;
		}

		public DomNode NextSibling()
		{
			return nextSibling;
		}
	}

	internal partial class XmlDocumentReader
	{
		// 088's XmlTextParser.domCursor: the node mY selected.
		public XmlNode dld
		{
			get
			{
				DomNode cursor = Cursor();
				return cursor == null ? null : new XmlNode(cursor);
			}
		}

		// 088's XmlTextParser.SelectPath: selects the node of the path when there is one (mY), false otherwise.
		public bool mK(string path)
		{
			if (path == null || path.Length == 0 || path.Equals("."))
			{
				return false;
			}
			if (feed == null)
			{
				throw new ParseException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			if (!feed.HasXPathMatch(path))
			{
				return false;
			}
			mY(path);
			return true;
		}

		// 088's XmlTextParser.ParseStream: JK for a document read from a stream (the same events, then the DOM).
		public void JH(ByteSink source)
		{
			byte[] data = source.ReadToEnd();
			using (XmlReader reader = XmlReader.Create(new MemoryStream(data)))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						string ns = reader.NamespaceURI, local = reader.LocalName, name = reader.Name;
						bool empty = reader.IsEmptyElement;
						started.Clear();
						while (reader.MoveToNextAttribute()) started[reader.Name] = reader.Value;
						ra(ns, local, name, empty);
						if (empty) rO(ns, local, name, true);
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						rO(reader.NamespaceURI, reader.LocalName, reader.Name, false);
					}
					else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)
					{
						hT(reader.Value);
					}
				}
			}
			started.Clear();
			if (asDocument)
			{
				document = new XmlDocument();
				document.Load(new MemoryStream(data));
				current = document;
				Feed().ParseText(new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd());
			}
		}
	}
}
