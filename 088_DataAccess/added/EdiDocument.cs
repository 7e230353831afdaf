using System.Collections;
using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// An attribute of a document node: its name, value, namespace URI and prefix. XmlTextParser makes its attributes
	/// with the local name, namespace URI, prefix and value, in that order (the XML declaration's with "" for both).
	/// </summary>
	internal sealed class HtmlAttribute
	{
		private readonly string name;
		private readonly string value;
		private string namespaceUri;
		private readonly string prefix;

		public HtmlAttribute(string name, string value) : this(name, "", "", value)
		{
		}

		public HtmlAttribute(string name, string namespaceUri, string prefix, string value)
		{
			this.name = name;
			this.value = value;
			this.namespaceUri = namespaceUri;
			this.prefix = prefix;
		}

		/// <summary>The name.</summary>
		public string C() { return name; }
		/// <summary>The namespace URI.</summary>
		public string a() { return namespaceUri; }
		/// <summary>The prefix.</summary>
		public string V() { return prefix; }
		/// <summary>The value.</summary>
		public string f() { return value; }
		/// <summary>Sets the namespace URI (when a declaration on the same tag binds the prefix).</summary>
		public void x(string uri) { namespaceUri = uri; }
	}

	/// <summary>
	/// An element of a document tree (the XML form of EDI schemas and documents): its name, attributes, text and
	/// child elements.
	/// </summary>
	internal sealed partial class EdiDocumentNode
	{
		private readonly string name;
		private readonly ArrayList attributes;
		private string text;
		private readonly List<EdiDocumentNode> children = new List<EdiDocumentNode>();
		private EdiDocumentNode parent;

		public EdiDocumentNode(string name, ArrayList attributes, string text)
		{
			this.name = name;
			this.attributes = attributes ?? new ArrayList();
			this.text = text ?? "";
		}

		public string GetName() { return name; }
		public string GetLocalName() { int i = name.IndexOf(':'); return i < 0 ? name : name.Substring(i + 1); }
		public string GetText() { return text; }
		public ArrayList Attributes { get { return attributes; } }
		public EdiDocumentNode GetParent() { return parent; }
		public int ChildCount() { return children.Count; }
		public EdiDocumentNode GetChild(int index) { return children[index]; }

		/// <summary>Adds a child element at the end (a null child is not added).</summary>
		public void AppendChild(EdiDocumentNode child)
		{
			if (child != null)
			{
				child.parent = this;
				children.Add(child);
			}
		}

		/// <summary>The value of the attribute of that name ("" when it has none).</summary>
		public string GetAttribute(string attributeName)
		{
			foreach (HtmlAttribute a in attributes)
			{
				if (a.C() == attributeName)
				{
					return a.f();
				}
			}
			return "";
		}

		/// <summary>The name.</summary>
		public string C() { return name; }
		/// <summary>The namespace prefix ("" when the name has none).</summary>
		public string w() { int i = name.IndexOf(':'); return i < 0 ? "" : name.Substring(0, i); }
		/// <summary>The text.</summary>
		public string z() { return text; }
	}

	/// <summary>Builds document elements and their attributes.</summary>
	internal static partial class ElementFactory
	{
		public static HtmlAttribute CreateAttribute(string name, string value) { return new HtmlAttribute(name, value ?? ""); }
		public static HtmlAttribute CreateAttribute(string name, int value) { return CreateAttribute(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static HtmlAttribute h(string name, string value) { return CreateAttribute(name, value); }
		public static HtmlAttribute E(string name, int value) { return CreateAttribute(name, value); }

		public static EdiDocumentNode CreateElement(string name, ArrayList attributes, string text) { return new EdiDocumentNode(name, attributes, text); }
		public static EdiDocumentNode J(string name, ArrayList attributes, string text) { return CreateElement(name, attributes, text); }
	}

	/// <summary>Text helpers of the EDI schemas.</summary>
	internal static partial class EdiHelper
	{
		public static bool IsNullOrEmpty(string s) { return string.IsNullOrEmpty(s); }
		public static bool Y(string s) { return IsNullOrEmpty(s); }
		public static bool IsEmpty(string s) { return IsNullOrEmpty(s); }
		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase); }
		public static bool equals(string a, string b) { return string.Equals(a, b, System.StringComparison.Ordinal); }

		/// <summary>The parts of the text between the separators (empty parts kept).</summary>
		public static string[] q(string text, char separator) { return text.Split(separator); }
	}

	/// <summary>The schema node of a segment (kind 3): its tag.</summary>
	internal partial class EdiSegmentDefinition : SchemaNode
	{
		private string tag = "";

		public EdiSegmentDefinition()
		{
			Reset(3);
		}

		public override string GetTag() { return tag; }
		public void SetTag(string value) { tag = value; }
	}
}
