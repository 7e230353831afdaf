// What src/FeedConfigReader.cs (the XML reader of TermStoreOperation) reads of StreamClient and no part holds, over the
// element that StreamClient's cursor selects (CursorSelect). Its "Attribute" readers by index are the selected element's
// child elements (as GetAttributeCount counts them; ExpandStep and SelectNodes match AttributeName to a path step), its
// "Node" readers the selected element's attributes (GetHeaderCount/Name/Value/Data), its "Current" readers the element.
using System.Collections.Generic;
using System.Xml;

namespace OAuthClient
{
	internal partial class StreamClient
	{
		private List<XmlElement> ChildElements()
		{
			List<XmlElement> children = new List<XmlElement>();
			if (this.selected != null)
			{
				foreach (XmlNode child in this.selected.ChildNodes)
				{
					if (child is XmlElement)
					{
						children.Add((XmlElement)child);
					}
				}
			}
			return children;
		}

		/// <summary>A child element's qualified name (AttributeName: a path step matches it, its prefix cut when custom).</summary>
		public string GetAttributeName(int index) { return this.ChildElements()[index].Name; }

		/// <summary>A child element's namespace URI (AttributePrefix: compared with the custom namespace base and its prefix).</summary>
		public string GetAttributeValue(int index) { return this.ChildElements()[index].NamespaceURI; }

		/// <summary>A child element's prefix (AttributeValue: the one a custom namespace is made for when it has no URI).</summary>
		public string GetAttributeType(int index) { return this.ChildElements()[index].Prefix; }

		/// <summary>A child element's text (AttributeUri, read by no caller: of a child, only its text is left unread).</summary>
		public string GetAttributeFlag(int index) { return this.ChildElements()[index].InnerText; }

		/// <summary>A child element's local name (AttributeLocalName).</summary>
		public string GetRecordName(int index) { return this.ChildElements()[index].LocalName; }

		/// <summary>An attribute's namespace URI (NodeType, read by no caller: of an attribute, only its URI is left unread).</summary>
		public string GetHeaderType(int index)
		{
			foreach (XmlAttribute attribute in this.selected.Attributes)
			{
				if (attribute.LocalName == this.GetHeaderName(index) && attribute.Prefix == this.GetHeaderValue(index))
				{
					return attribute.NamespaceURI;
				}
			}
			return "";
		}

		/// <summary>An attribute's value (NodeValue, as NodeText gives it).</summary>
		public string GetRecordValue(int index) { return this.GetHeaderData(index); }

		/// <summary>The selected element's prefix (CurrentPrefix).</summary>
		public string GetSubject() { return this.selected == null ? "" : this.selected.Prefix; }

		/// <summary>The selected element's namespace URI (CurrentValue, read by no caller: CurrentUri is the path, GetSender).</summary>
		public string GetBody() { return this.selected == null ? "" : this.selected.NamespaceURI; }

		/// <summary>The selected element's local name (CurrentLocalName).</summary>
		public string GetLabel() { return this.selected == null ? "" : this.selected.LocalName; }

		/// <summary>The depth of the selected element, the document being 0 (CurrentDepth).</summary>
		public int GetRecordCount()
		{
			int depth = 0;
			for (XmlNode node = this.selected; node != null && node is XmlElement; node = node.ParentNode)
			{
				depth++;
			}
			return depth;
		}
	}
}
