// What src/XmlName.cs (XmlStreamWriter, an XML writer component, and ScopeStack) calls and no part of 090 holds, written
// from its calls (no sibling driver holds a readable twin of this writer): the component base SessionBase over ConfigBase
// with its character set j, the open elements (ElementStack of ElementNode2), the namespace declarations (AttributeNode),
// the XML name characters (XmlChars) and the file stream it writes to (DataStreamWrapper).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace OAuthClient
{
	internal partial class ConfigBase
	{
		// the component's character set (XmlStreamWriter writes its text in it and names it in the declaration)
		internal ComponentCharset j = new ComponentCharset("utf-8");
	}

	// the character set of a component: its name and a text's bytes in it
	internal sealed partial class ComponentCharset
	{
		private readonly string name;
		private readonly Encoding encoding;

		public ComponentCharset(string charset) { name = charset; encoding = EncodingConverter.k(charset); }

		// the name as given (XmlStreamWriter's encoding="...")
		public string D() { return name; }

		// the bytes of a text
		public byte[] V(string text) { return encoding.GetBytes(text); }
	}

	internal partial class SessionBase : ConfigBase
	{
		// made with its settings (XmlStreamWriter(listener, settings))
		public SessionBase(object settings) : base(settings) { }

		// the component's character set (XmlStreamWriter sets "utf-8" at its making)
		public void B(string charset) { j = new ComponentCharset(charset); }

		// a setting asked or set: the base handles none (XmlStreamWriter's override ends with it)
		protected internal virtual string GetOption(SettingReader option) { return ""; }

		// the error event, which does nothing in the base (XmlStreamWriter tells its listener)
		public virtual void OnError(int code, string message) { }
	}

	// XmlStreamWriter's listener: its error event
	internal interface ErrorListener
	{
		void bs(int code, string message);
	}

	// the open elements, the innermost on top (F(0))
	internal sealed partial class ElementStack
	{
		private readonly List<object> items = new List<object>();

		// clear
		public void Y() { items.Clear(); }

		// the count
		public int i() { return items.Count; }

		// whether none is open
		public bool B() { return items.Count == 0; }

		// push
		public void r(object item) { items.Add(item); }

		// pop (WriteEndElement after its end tag)
		public object x() { object top = l(); items.RemoveAt(items.Count - 1); return top; }

		// the top
		public object l() { return items[items.Count - 1]; }

		// the i-th from the top
		public object F(int index) { return items[items.Count - 1 - index]; }
	}

	// an open element of XmlStreamWriter: its name, whether it has content (m), its namespace declarations (H)
	internal sealed partial class ElementNode2
	{
		internal string e;
		private readonly string localName;
		private readonly string namespaceUri;
		internal bool m;
		internal readonly ArrayList H = new ArrayList();

		public ElementNode2(string prefix, string localName, string namespaceUri) { e = prefix; this.localName = localName; this.namespaceUri = namespaceUri; }

		// the qualified name of the end tag
		public string S() { return e.Length > 0 ? e + ":" + localName : localName; }

		// declares a prefix's namespace on the element
		public AttributeNode wy(string prefix, string uri) { AttributeNode declaration = new AttributeNode(prefix, uri); H.Add(declaration); return declaration; }

		// the element's declaration of a prefix, null when none
		public AttributeNode r(string prefix)
		{
			foreach (AttributeNode declaration in H)
			{
				if (declaration.g().Equals(prefix ?? "")) return declaration;
			}
			return null;
		}
	}

	// a namespace declaration: its prefix (g), its namespace (S) and whether it is written (M)
	internal sealed partial class AttributeNode
	{
		private readonly string prefix;
		private readonly string uri;
		private bool written;

		public AttributeNode(string prefix, string uri) { this.prefix = prefix ?? ""; this.uri = uri ?? ""; }

		public string g() { return prefix; }

		public string S() { return uri; }

		public bool M() { return written; }

		public AttributeNode P(bool value) { written = value; return this; }

		// whether it maps to the namespace
		public bool a(string namespaceUri) { return uri.Equals(namespaceUri ?? ""); }
	}

	internal partial class XmlChars
	{
		// a character that may start an XML name (no colon: XmlStreamWriter splits the prefix first)
		public static bool H(char c) { return System.Xml.XmlConvert.IsStartNCNameChar(c); }

		// a character that may follow in an XML name
		public static bool g(char c) { return System.Xml.XmlConvert.IsNCNameChar(c); }
	}

	// DataStream.ms (a range written) and An (closed) are declared in src/CipherSupport.cs

	// a stream written through another (XmlStreamWriter's output file)
	internal sealed class DataStreamWrapper : DataStream
	{
		private readonly DataStream inner;

		public DataStreamWrapper(DataStream inner) { this.inner = inner; }

		public override int ReadNextByte() { return inner.ReadNextByte(); }

		public override int ReadBuffer(byte[] data) { return inner.ReadBuffer(data); }

		public override int ReadBlock(byte[] data, int offset, int count) { return inner.ReadBlock(data, offset, count); }

		public override void WriteAll(byte[] data) { inner.WriteAll(data); }

		public override void AppendBytes(byte[] data, int offset, int count) { inner.AppendBytes(data, offset, count); }

		public override void Close() { inner.Close(); }
	}
}
