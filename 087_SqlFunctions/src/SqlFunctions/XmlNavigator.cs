using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace SqlFunctions
{
	/// <summary>
	/// The XML reader of the driver's parsers, token exchanges and tests, its document part, with the names that
	/// OfflineTestReplayer's CompareXml settles: its settings (tk "Name=Value"), the input read into a tree (tG), the
	/// navigation by XPath (tv: "/" the document, "/[1]" its root element, "/name" the first child of that name, "/[n]" the
	/// n-th child element counted from 1, "name[n]" the n-th of that name, ".." the parent; Y the current path), and the
	/// current element's name (Q), prefix (w), number of child elements (P), own text (c), attributes without the namespace declarations (b their
	/// number, k the local name, G the prefix and L the value of the i-th from 0) and child elements (f the name and ta the text of the
	/// i-th). The events that an owner given to the constructor receives while a text is read: XmlNavigator.Owners.cs.
	/// </summary>
	internal partial class XmlNavigator
	{
		private readonly object owner;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		private XmlDocument document;
		private System.Xml.XmlNode current;
		private string currentPath = "/";

		public XmlNavigator()
		{
		}

		public XmlNavigator(object owner)
		{
			this.owner = owner;
		}

		/// <summary>"Name=Value" sets a setting and gives ""; "Name" alone gives its value ("" when unset).</summary>
		public string tk(string setting)
		{
			int equals = setting.IndexOf('=');
			if (equals < 0)
			{
				string value;
				return this.settings.TryGetValue(setting.Trim(), out value) ? value : "";
			}
			this.settings[setting.Substring(0, equals).Trim()] = setting.Substring(equals + 1).Trim();
			return "";
		}

		/// <summary>Reads a text into the tree; the document is the current node. A text that is no XML is refused.</summary>
		public void tG(string text)
		{
			if (this.owner is XmlParserBase)
			{
				char[] chars = text.ToCharArray();
				this.b(chars, 0, chars.Length);
				this.L();
			}
			XmlDocument parsed = new XmlDocument();
			try
			{
				parsed.LoadXml(text);
			}
			catch (XmlException e)
			{
				throw new CngException(e);
			}
			this.document = parsed;
			this.current = parsed;
			this.currentPath = "/";
		}

		/// <summary>Moves to the element of the path; a path that reaches none is refused.</summary>
		public void tv(string path)
		{
			System.Xml.XmlNode node = this.document == null ? null : Resolve(this.document, path);
			if (node == null)
			{
				throw new CngException("The path " + path + " does not exist in the document.");
			}
			this.current = node;
			this.currentPath = path;
		}

		public string Y() { return this.currentPath; }

		private static System.Xml.XmlNode Resolve(XmlDocument document, string path)
		{
			System.Xml.XmlNode node = document;
			foreach (string part in path.Split('/'))
			{
				string step = part.Trim();
				if (step.Length == 0)
				{
					continue;
				}
				node = step == ".." ? node.ParentNode : Step(node, step);
				if (node == null)
				{
					return null;
				}
			}
			return node;
		}

		private static System.Xml.XmlNode Step(System.Xml.XmlNode node, string step)
		{
			string name = step;
			int index = 1;
			int bracket = step.IndexOf('[');
			if (bracket >= 0)
			{
				if (!step.EndsWith("]") || !int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), out index))
				{
					return null;
				}
				name = step.Substring(0, bracket);
			}
			foreach (System.Xml.XmlNode child in Elements(node))
			{
				if ((name.Length == 0 || child.Name == name || child.LocalName == name) && --index == 0)
				{
					return child;
				}
			}
			return null;
		}

		private static List<System.Xml.XmlNode> Elements(System.Xml.XmlNode node)
		{
			List<System.Xml.XmlNode> elements = new List<System.Xml.XmlNode>();
			foreach (System.Xml.XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					elements.Add(child);
				}
			}
			return elements;
		}

		/// <summary>The text directly inside a node (its text and CDATA children).</summary>
		private static string OwnText(System.Xml.XmlNode node)
		{
			StringBuilder text = new StringBuilder();
			foreach (System.Xml.XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA || child.NodeType == XmlNodeType.SignificantWhitespace)
				{
					text.Append(child.Value);
				}
			}
			return text.ToString();
		}

		public string Q() { return this.current is XmlElement ? this.current.LocalName : ""; }

		public string w() { return this.current is XmlElement ? this.current.Prefix : ""; }

		public int P() { return Elements(this.current).Count; }

		public string c() { return OwnText(this.current); }

		/// <summary>The attributes of a node, without its namespace declarations (xmlns, xmlns:p).</summary>
		private static List<XmlAttribute> Attributes(System.Xml.XmlNode node)
		{
			List<XmlAttribute> attributes = new List<XmlAttribute>();
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					if (attribute.Prefix != "xmlns" && attribute.Name != "xmlns")
					{
						attributes.Add(attribute);
					}
				}
			}
			return attributes;
		}

		public int b() { return this.telling ? this.StreamedAttributeCount() : Attributes(this.current).Count; }

		public string k(int index) { return this.telling ? this.StreamedAttribute(index).GetLocalName() : Attributes(this.current)[index].LocalName; }

		public string G(int index) { return this.telling ? this.StreamedAttribute(index).GetPrefix() : Attributes(this.current)[index].Prefix; }

		public string L(int index) { return this.telling ? this.StreamedAttribute(index).GetValue() : Attributes(this.current)[index].Value; }

		public string f(int index) { return Elements(this.current)[index].LocalName; }

		public string ta(int index) { return OwnText(Elements(this.current)[index]); }
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// The names that NavigatorBase (the HTTP response reader) and ResponseParser give the XML reader: the input set (SetInput)
	/// and read (Parse), forgotten with the settings (Reset), the current path read and set (GetXPath, SetXPath), a path tried
	/// (TrySetXPath: moves there when it exists) or tested without moving (Matches, ts), the current element's name as written
	/// (GetElement), its own text (GetText), its number of child elements (GetChildCount), its markup (GetSubTree) and an
	/// attribute's value by name (tQ: "" when it has none). The reader always keeps its tree: SetBuildDom only records the wish.
	/// </summary>
	internal partial class XmlNavigator : System.IDisposable
	{
		private string input;
		private bool buildDom = true;

		public void SetInput(string text) { this.input = text; }

		public void Parse() { this.tG(this.input ?? ""); }

		public void SetBuildDom(bool build) { this.buildDom = build; }

		public string GetSubTree() { return this.current == null ? "" : this.current.OuterXml; }

		public void Dispose()
		{
			this.document = null;
			this.current = null;
		}
	}
}
