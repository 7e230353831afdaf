// What src/MarkupParser.cs (the XMLParser component on ChannelBase; HttpClientCore, out, makes it) calls and no part of 087
// holds, like its twin 088's XmlTextParser (the same calls at the same places, in 088's build). ParseHandler is
// IMarkupEventSink (the twelve events in the same order), PatternMatcher AttributeRegex and BlobWriter TextBuilder.
global using PatternMatcher = SqlFunctions.AttributeRegex;
global using ParseHandler = SqlFunctions.IMarkupEventSink;
global using BlobWriter = SqlFunctions.TextBuilder;

using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed partial class MarkupParser
	{
		private string charset = "utf-8";
		private Exception pendingError;

		// 088's EmptyBytes.a (XmlTextParser's base): the component's charset by name
		public void b(string encodingName) { charset = encodingName; }

		// 088's EmptyBytes.vQ: keeps an error of the parse (null forgets it); on the parser, as ConnectionHost keeps its own
		public void f(Exception error) { pendingError = error; }

		// 088's EmptyBytes.J: throws the kept error once
		public void T()
		{
			Exception error = pendingError;
			if (error != null)
			{
				pendingError = null;
				throw error;
			}
		}

		/// <summary>
		/// The parser's DOM node, 088's EdiDocumentNode as XmlTextParser builds it (its own type here, since 087's ElementNode
		/// is the script engine's node): made with its parent, the resolved tag, the attribute and namespace lists of its start
		/// tag (x, bsq) and the offsets of its start tag (t) and content (Y); at the end tag the parser sets the end of the
		/// element (J) and of its content (bsr); j is its text.
		/// </summary>
		internal sealed class ElementNode
		{
			private readonly ElementNode parent;
			private readonly string name, namespaceUri, prefix;
			private readonly List<ElementNode> children = new List<ElementNode>();
			public PathSegmentList x;
			public PathSegmentList bsq;
			public int t;
			public int Y;
			public int J;
			public int bsr;
			public string j = "";

			// 088's EdiDocumentNode(parent, ElementName, attributes, namespaces, start, content): RouteEntry's Source, Prefix
			// and Tag are ElementName's qualified name, URI and prefix (the same constructor positions)
			public ElementNode(ElementNode parent, RouteEntry tag, PathSegmentList attributes, PathSegmentList namespaces, int start, int content)
			{
				this.parent = parent;
				this.name = tag.Source ?? "";
				this.namespaceUri = tag.Prefix ?? "";
				this.prefix = tag.Tag ?? "";
				this.x = attributes;
				this.bsq = namespaces;
				this.t = start;
				this.Y = content;
			}

			// 088's EdiDocumentNode.b: the parent
			public ElementNode k() { return parent; }

			// 088's EdiDocumentNode.h: adds a child
			public void n(ElementNode child) { children.Add(child); }

			// 088's EdiDocumentNode.C: the name
			public string L() { return name; }

			// 088's EdiDocumentNode.x: the namespace URI
			public string O() { return namespaceUri; }

			// 088's EdiDocumentNode.w: the prefix
			public string T() { return prefix; }

			// 088's EdiDocumentNode.l: the depth (1 for the root)
			public int w() { return parent == null ? 1 : parent.w() + 1; }

			// 088's EdiDocumentNode.z / vn: the text
			public string u() { return j; }
			public void m(string text) { j = text ?? ""; }

			// 088's EdiDocumentNode.S(): the child elements
			public PathSegmentList c()
			{
				PathSegmentList list = new PathSegmentList();
				foreach (ElementNode child in children) list.Add(child);
				return list;
			}

			// 088's EdiDocumentNode.g: the node's path ("/a[1]/b[2]"), which finds it again
			public string X()
			{
				if (parent == null) return "/" + name + "[1]";
				int position = 0;
				foreach (ElementNode sibling in parent.children)
				{
					if (sibling.name == name) position++;
					if (sibling == this) break;
				}
				return parent.X() + "/" + name + "[" + position + "]";
			}

			// 088's EdiDocumentNode.S(steps, absolute): the node a path of steps reaches ("name", "[n]", "name[n]", ".", "..",
			// "*"); an absolute path's first step names this node, the root
			public ElementNode a(PathTokenizer steps, bool absolute)
			{
				ElementNode node = this;
				bool first = absolute;
				while (node != null && steps.T())
				{
					string step = steps.NextToken();
					node = first ? (node.Matches(step, 1) ? node : null) : node.Step(step);
					first = false;
				}
				return node;
			}

			private ElementNode Step(string step)
			{
				if (step == ".") return this;
				if (step == "..") return parent;
				int count = 0;
				foreach (ElementNode child in children)
				{
					if (child.Matches(step, ++count)) return child;
				}
				int open = step.IndexOf('[');
				if (open <= 0) return null;
				string stepName = step.Substring(0, open);
				int wanted = Index(step.Substring(open));
				count = 0;
				foreach (ElementNode child in children)
				{
					if (child.MatchesName(stepName) && ++count == wanted) return child;
				}
				return null;
			}

			private bool Matches(string step, int position)
			{
				if (step.StartsWith("[", StringComparison.Ordinal)) return Index(step) == position;
				int open = step.IndexOf('[');
				if (open > 0) return parent == null && MatchesName(step.Substring(0, open)) && Index(step.Substring(open)) == 1;
				return MatchesName(step);
			}

			private bool MatchesName(string stepName)
			{
				int colon = name.IndexOf(':');
				string local = colon < 0 ? name : name.Substring(colon + 1);
				if (stepName == "*" || stepName == name || stepName == local) return true;
				int stepColon = stepName.IndexOf(':');
				return stepColon >= 0 && stepName.Substring(stepColon + 1) == local && (colon < 0 || stepName == name);
			}

			private static int Index(string bracket)
			{
				int value;
				if (bracket.Length > 2 && bracket[bracket.Length - 1] == ']' && int.TryParse(bracket.Substring(1, bracket.Length - 2), out value)) return value;
				return -1;
			}
		}
	}

	// 088's HtmlAttribute: an attribute as the parser makes it (name, namespace URI, prefix, value)
	internal sealed class AttributeNode
	{
		private readonly string name, prefix, value;
		private string namespaceUri;

		public AttributeNode(string name, string namespaceUri, string prefix, string value)
		{
			this.name = name;
			this.namespaceUri = namespaceUri;
			this.prefix = prefix;
			this.value = value;
		}

		// 088's HtmlAttribute.C / V / f: the name, the prefix and the value
		public string n() { return name; }
		public string s() { return prefix; }
		public string P() { return value; }

		// 088's HtmlAttribute.a / x: the namespace URI, set when a declaration on the same tag binds the prefix
		public string a() { return namespaceUri; }
		public void j(string uri) { namespaceUri = uri; }
	}

	internal partial interface IMarkupEventSink
	{
		// 088's XmlTextParser handler events, in MarkupParser2's order
		void KE(string text) { this.Characters(text); }
		void KV(string uri) { this.NamespaceEnd(uri); }
		void KA(string text) { this.TextNode(text); }
		void hZ(string name, string[] value) { this.EntityReference(name, value); }
		void KZ(string text) { this.XmlDeclaration(text); }
		void DR(string text) { this.Comment(text); }
		void DJ(string text) { this.DocType(text); }
		void hK(int code, string message) { this.Error(code, message); }
	}

	internal sealed partial class AttributeRegex
	{
		// 088's XmlTextParser attribute pattern's Match
		public PatternMatch P(string text) { return this.Match(text); }
	}

	internal sealed partial class PatternMatch
	{
		// HasMatch, a group's text, the next match (as lW/j/lo)
		public bool P() { return this.HasMatch(); }
		public string P(int group) { return this.Group(group); }
		public bool w() { return this.NextMatch(); }
	}

	internal sealed partial class PathSegmentList
	{
		// the parser's open-element stack and attribute list: push, empty, last, cut to a size, item at
		public void T(object item) { Add(item); }
		public bool e() { return items.Count == 0; }
		public object v() { return items[items.Count - 1]; }
		public void d(int count) { j(count); }
		public object k(int index) { return s(index); }
	}

	internal sealed partial class NamespaceEntry
	{
		// 088's NamespaceBinding.x: the URI (the end of a namespace is told by it; a resolved prefix gives it)
		public string X() { return GetUri(); }
	}

	internal static class MarkupTextNames
	{
		// the entity buffer's setLength and append of a character
		public static void T(this TextBuilder builder, int length) { builder.n(length); }
		public static void NJ(this TextBuilder builder, char c) { builder.Append(c); }
	}

	internal static partial class ByteUtility
	{
		// a "&#x..;" entity's hexadecimal code
		public static int vu(string hex) { return int.Parse(hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture); }
	}
}
