// XmlPathParser, the XML document that XmlPathEnumerator (DataAccess.CrossApply.cs, the CROSS APPLY reader of an XML column) walks by
// paths, held by no part of 088: following 089's twin XmlDocumentReader (089's added/Runtime/XmlDocumentReader.cs,
// written for 089's XmlPathReader, which calls it at the same places) under XmlPathEnumerator's names: f(true) reads the text
// as a document, V gives the text, C() ends it (it is then read; a malformed text throws). M(path) moves to a node when it
// exists: "/" starts at the document (its first step is the root element), a path without it is read from the current node;
// each step is an element name or "*", and "name[n]" is the n-th (from 1) element that the step matches; names are compared
// without case. i() is the current node's text, n() its number of child elements and w(i) the name of the i-th (from 0),
// f() its number of attributes, Y(i) the name of the i-th and g(i) its value.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DataAccess
{
	internal sealed class XmlPathParser
	{
		private readonly StringBuilder text = new StringBuilder();
		private bool asDocument;
		private XmlDocument document;
		private System.Xml.XmlNode current;

		public void f(bool dom) { asDocument = dom; }

		public void V(string xml) { text.Append(xml); }

		public void C()
		{
			if (!asDocument)
				return;
			XmlDocument read = new XmlDocument();
			read.LoadXml(text.ToString());
			document = read;
			current = document;
			text.Length = 0;
		}

		public bool M(string path)
		{
			if (document == null || path == null)
				return false;
			System.Xml.XmlNode node = path.StartsWith("/", StringComparison.Ordinal) ? document : current;
			foreach (string step in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				node = Step(node, step);
				if (node == null)
					return false;
			}
			current = node;
			return true;
		}

		private static System.Xml.XmlNode Step(System.Xml.XmlNode node, string step)
		{
			string name = step.Trim();
			int position = 1;
			int open = name.IndexOf('[');
			if (open > 0 && name.EndsWith("]", StringComparison.Ordinal))
			{
				if (!int.TryParse(name.Substring(open + 1, name.Length - open - 2), out position) || position < 1)
					return null;
				name = name.Substring(0, open);
			}
			foreach (System.Xml.XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;
				if (name != "*" && !string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase))
					continue;
				if (--position == 0)
					return child;
			}
			return null;
		}

		public string i() { return current == null ? null : current.InnerText; }

		private List<System.Xml.XmlNode> Elements()
		{
			List<System.Xml.XmlNode> elements = new List<System.Xml.XmlNode>();
			if (current != null)
			{
				foreach (System.Xml.XmlNode child in current.ChildNodes)
				{
					if (child.NodeType == XmlNodeType.Element)
						elements.Add(child);
				}
			}
			return elements;
		}

		public int n() { return Elements().Count; }

		public string w(int index) { return Elements()[index].Name; }

		public int f() { return current == null || current.Attributes == null ? 0 : current.Attributes.Count; }

		public string Y(int index) { return current.Attributes[index].Name; }

		public string g(int index) { return current.Attributes[index].Value; }
	}
}
