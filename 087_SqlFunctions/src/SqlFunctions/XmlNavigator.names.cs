using System.Collections.Generic;
using System.Xml;

namespace SqlFunctions
{
	/// <summary>
	/// The rest of the XML reader's document accessors that XmlNavigator2 (SqlFunctions.XmlStreamsAndLogChannel.cs) reads, by their place in its list:
	/// it lists them in the order of 088's readable twin ConnectionWrapper (src/DataAccess.Wrappers.cs) and its groups, alphabetical
	/// within each, and its names here fit that order (k, G, L; P, f, ta; Q, Y, w, c): an attribute's name (k),
	/// namespace URI (s), prefix (G) and value (L); a child element's name (f), namespace URI (z), prefix (tO) and text (ta);
	/// the current element's name (Q), namespace URI (d), parent's name (m), path (Y), prefix (w), markup (X) and text (c);
	/// the namespaces in scope at the current element (k() their number, a the prefix and v the URI of the i-th, innermost
	/// first; 088's GetItemCount/GetItemName/GetItemValue).
	/// </summary>
	internal partial class XmlNavigator
	{
		public string s(int index) { return Attributes(this.current)[index].NamespaceURI; }

		public string z(int index) { return Elements(this.current)[index].NamespaceURI; }

		public string tO(int index) { return Elements(this.current)[index].Prefix; }

		public string d() { return this.current is XmlElement ? this.current.NamespaceURI : ""; }

		public string m() { return this.current is XmlElement && this.current.ParentNode is XmlElement ? this.current.ParentNode.LocalName : ""; }

		public string X() { return this.GetSubTree(); }

		public int k() { return this.Namespaces().Count; }

		public string a(int index) { return this.Namespaces()[index].Key; }

		public string v(int index) { return this.Namespaces()[index].Value; }

		/// <summary>The namespace declarations (xmlns, xmlns:p) from the current element out to the root, a prefix once.</summary>
		private List<KeyValuePair<string, string>> Namespaces()
		{
			List<KeyValuePair<string, string>> found = new List<KeyValuePair<string, string>>();
			HashSet<string> seen = new HashSet<string>();
			for (System.Xml.XmlNode node = this.current; node is XmlElement; node = node.ParentNode)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					string prefix = attribute.Prefix == "xmlns" ? attribute.LocalName : attribute.Name == "xmlns" ? "" : null;
					if (prefix != null && seen.Add(prefix))
					{
						found.Add(new KeyValuePair<string, string>(prefix, attribute.Value));
					}
				}
			}
			return found;
		}
	}
}
