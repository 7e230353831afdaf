using System.Collections.Generic;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// A frame of ScopeStack: builds one JSON value for a level of the stack (JsonXmlWriter's nested objects and arrays
	/// kept as text columns), tracking the node being written to. It follows its readable twin in 090, NodeFrame (with
	/// the node it builds, JsonStringValue there): a the frame's name, Y whether it is closed, f(key) opens an object,
	/// V(key) an array, D and T step back to the parent (at the root they close the frame), f(name, value) adds a pair,
	/// S closes the node, ToString the JSON text ("" for an empty object or array when empty ones are left out).
	/// </summary>
	internal sealed class ScopeFrame
	{
		private const int ObjectKind = 1;
		private const int ArrayKind = 2;
		private const int PairKind = 3;

		private sealed class Node
		{
			internal readonly int kind;
			internal readonly string value;
			internal readonly List<Node> children = new List<Node>();
			internal string key;
			internal Node parent;
			internal bool closed;

			internal Node(int kind, string key, string value)
			{
				this.kind = kind;
				this.key = key;
				this.value = value;
			}

			/// <summary>The node as JSON text; with escape a pair's value is written as a JSON string, otherwise as it stands.</summary>
			internal void Write(StringBuilder text, bool escape)
			{
				if (kind == PairKind)
				{
					text.Append(StringUtil.aC(key)).Append(':').Append(escape ? StringUtil.aC(value) : value);
					return;
				}
				bool isObject = kind != ArrayKind;
				text.Append(isObject ? '{' : '[');
				for (int i = 0; i < children.Count; i++)
				{
					if (i > 0)
						text.Append(',');
					if (isObject && children[i].kind != PairKind)
						text.Append(StringUtil.aC(children[i].key ?? "")).Append(':');
					children[i].Write(text, escape);
				}
				text.Append(isObject ? '}' : ']');
			}
		}

		private readonly string name;
		private readonly bool escapeValues;
		private readonly bool omitEmpty;
		private Node current;
		private bool closed = true;

		public ScopeFrame(string name, bool escapeValues, bool omitEmpty)
		{
			this.name = name;
			this.escapeValues = escapeValues;
			this.omitEmpty = omitEmpty;
		}

		public string a() { return name; }

		public bool Y() { return closed; }

		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			current.Write(text, escapeValues);
			string json = text.ToString();
			return omitEmpty && (json == "[]" || json == "{}") ? "" : json;
		}

		/// <summary>Closes the current node (a frame in which nothing was opened has none: NullReferenceException, as in 090).</summary>
		public void S() { current.closed = true; }

		public void f(string key) { Open(ObjectKind, key); }

		public void V(string key) { Open(ArrayKind, key); }

		public void D() { StepBack(); }

		public void T() { StepBack(); }

		public void f(string key, string value) { current.children.Add(new Node(PairKind, key, value)); }

		private void Open(int kind, string key)
		{
			Node node = new Node(kind, key, null);
			if (current != null)
			{
				node.parent = current;
				current.children.Add(node);
			}
			current = node;
			closed = false;
		}

		private void StepBack()
		{
			if (current.parent != null)
			{
				current = current.parent;
				return;
			}
			closed = true;
		}
	}
}
