using System;
using System.IO;
using System.Text;

namespace DataAccess
{
	/// <summary>StringTokenizer under the name that XmlTextParser and EdiDocumentNode read a path with.</summary>
	internal sealed partial class TokenReader : StringTokenizer
	{
		public TokenReader(string text, string delimiters) : base(text, delimiters)
		{
		}
	}

	/// <summary>A buffered input stream over another stream (the callers read files through it).</summary>
	internal sealed class BufferedWriter : DataStream
	{
		public BufferedWriter(DataStream source) : base(new BufferedStream((Stream)source))
		{
		}
	}

	internal static partial class DictionaryUtil
	{
		/// <summary>A text reader of the stream's bytes in the named encoding (its callers pass a charset name).</summary>
		public static TextReader i(DataStream stream, string encoding)
		{
			return new StreamReader((Stream)stream, encoding == null ? Encoding.UTF8 : Encoding.GetEncoding(encoding));
		}
	}

	/// <summary>Loads a whole document into an XmlTextParser: the file or stream is parsed to its end.</summary>
	internal sealed class XmlLoader
	{
		public void Y(XmlTextParser parser, string file)
		{
			parser.ParseFile(file);
			parser.Finish();
		}

		/// <summary>The stream is closed afterwards when close is true.</summary>
		public void Y(XmlTextParser parser, DataStream stream, bool close)
		{
			try
			{
				parser.ParseStream(stream);
				parser.Finish();
			}
			finally
			{
				if (close)
				{
					stream.Close();
				}
			}
		}
	}

	/// <summary>
	/// The XPath steps of XmlTextParser's DOM. A path is a list of steps separated by "/": a name (matched against the
	/// element's name or its local name, "*" for any), "[n]" (the n-th child element, from 1), "name[n]" (the n-th
	/// child of that name), "." (the node itself) and ".." (its parent). An absolute path starts at the root element,
	/// so its first step names the root itself ("/Envelope/Body", "/[1]"); a relative one names children of the
	/// cursor. g() is the node's path in that form ("/Envelope[1]/Body[1]"), which finds the node again.
	/// The parser releases processed elements: q(child) drops a child, a() drops all of them.
	/// </summary>
	internal sealed partial class EdiDocumentNode
	{
		public EdiDocumentNode S(TokenReader steps, bool absolute)
		{
			EdiDocumentNode node = this;
			bool first = absolute;
			while (node != null && steps.f())
			{
				string step = steps.w();
				node = first ? (node.Matches(step, 1) ? node : null) : node.Step(step);
				first = false;
			}
			return node;
		}

		/// <summary>The child elements.</summary>
		public ObjectList3 S()
		{
			return new ObjectList3(children);
		}

		public string g()
		{
			if (parent == null)
			{
				return "/" + name + "[1]";
			}
			int position = 0;
			foreach (EdiDocumentNode sibling in parent.children)
			{
				if (sibling.name == name)
				{
					position++;
				}
				if (sibling == this)
				{
					break;
				}
			}
			return parent.g() + "/" + name + "[" + position + "]";
		}

		public void q(EdiDocumentNode child)
		{
			if (children.Remove(child))
			{
				child.parent = null;
			}
		}

		public void a()
		{
			foreach (EdiDocumentNode child in children)
			{
				child.parent = null;
			}
			children.Clear();
		}

		private EdiDocumentNode Step(string step)
		{
			if (step == ".")
			{
				return this;
			}
			if (step == "..")
			{
				return parent;
			}
			int count = 0;
			foreach (EdiDocumentNode child in children)
			{
				if (child.Matches(step, ++count))
				{
					return child;
				}
			}
			if (step.IndexOf('[') <= 0)
			{
				return null;
			}
			// name[n]: the n-th child of that name.
			int open = step.IndexOf('[');
			string stepName = step.Substring(0, open);
			int wanted = Index(step.Substring(open));
			count = 0;
			foreach (EdiDocumentNode child in children)
			{
				if (child.MatchesName(stepName) && ++count == wanted)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>Whether this node, the position-th child (or the root), is what the step names.</summary>
		private bool Matches(string step, int position)
		{
			if (step.StartsWith("[", StringComparison.Ordinal))
			{
				return Index(step) == position;
			}
			int open = step.IndexOf('[');
			if (open > 0)
			{
				return parent == null && MatchesName(step.Substring(0, open)) && Index(step.Substring(open)) == 1;
			}
			return MatchesName(step);
		}

		private bool MatchesName(string stepName)
		{
			if (stepName == "*" || stepName == name || stepName == GetLocalName())
			{
				return true;
			}
			int colon = stepName.IndexOf(':');
			return colon >= 0 && stepName.Substring(colon + 1) == GetLocalName() && (name.IndexOf(':') < 0 || stepName == name);
		}

		private static int Index(string bracket)
		{
			int value;
			if (bracket.Length > 2 && bracket[bracket.Length - 1] == ']' && int.TryParse(bracket.Substring(1, bracket.Length - 2), out value))
			{
				return value;
			}
			return -1;
		}
	}
}
