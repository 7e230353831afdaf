// It follows 088's ElementCursor and ElementStack (src/ElementCursor.cs, src/ElementStack.cs, DataAccess), the fragment
// builders of its XmlStreamAggregate; 090's XmlStreamAggregate calls them GroupTracker and NodeBuffer under short names
// (the calls line up one for one with 088's: l IsEmpty/Reset, r ContainsName/IsTopEmpty, M Push/Count, ...).
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// One XML fragment built as the reader goes (088's ElementCursor): j opens a child element under the current one (the
	/// first is the root; a namespace prefix is dropped), c adds an attribute to it, t sets its text, D moves up to its
	/// parent (up from the root the fragment is done, empty, and still written from the root). ToString writes the
	/// fragment from the current element, so a whole fragment once D has walked back to the root. l (Reset) and u (Release)
	/// drop the elements; 088 clears them in place, which no caller reads after, since both callers discard the tracker.
	/// </summary>
	internal sealed class GroupTracker
	{
		private readonly string name = "";
		private readonly bool pretty = true;
		private readonly List<XmlWriterNode> path = new List<XmlWriterNode>();
		private bool empty = true;

		public GroupTracker(string name, bool pretty)
		{
			this.name = name;
			this.pretty = pretty;
		}

		private XmlWriterNode Current { get { return this.path.Count == 0 ? null : this.path[this.path.Count - 1]; } }

		/// <summary>The path the fragment was opened for (GetName).</summary>
		public string V() { return this.name; }

		/// <summary>True when no root is open or the root was closed (IsEmpty).</summary>
		public bool IsEmpty() { return this.empty; }

		public override string ToString()
		{
			TextBuilder2 buffer = new TextBuilder2();
			XmlWriterNode current = this.Current;
			if (current != null)
			{
				// 088 passes its text-escaping flag as WriteNode's third argument, which is the line-break flag.
				current.WriteNode("", buffer, this.pretty);
			}
			return buffer.ToString();
		}

		/// <summary>Reset: the fragment is dropped and empty.</summary>
		public void l()
		{
			this.path.Clear();
			this.empty = true;
		}

		/// <summary>Release: the fragment is dropped.</summary>
		public void u()
		{
			this.path.Clear();
		}

		/// <summary>AddChild: a child element under the current one, which it becomes.</summary>
		public void j(string elementName)
		{
			XmlWriterNode node = new XmlWriterNode(StripPrefix(elementName), null);
			XmlWriterNode current = this.Current;
			if (current == null)
			{
				this.empty = false;
			}
			else
			{
				current.AddChild(node);
			}
			this.path.Add(node);
		}

		/// <summary>MoveUp: the parent becomes current; from the root, the fragment is done.</summary>
		public void D()
		{
			if (this.path.Count > 1)
			{
				this.path.RemoveAt(this.path.Count - 1);
				return;
			}
			this.empty = true;
		}

		/// <summary>AddAttribute on the current element.</summary>
		public void c(string attributeName, string value)
		{
			XmlWriterNode current = this.Current;
			if (current != null)
			{
				current.AddAttribute(StripPrefix(attributeName), value);
			}
		}

		/// <summary>The current element's text (088's ClearAttribute, which sets it).</summary>
		public void t(string text)
		{
			XmlWriterNode current = this.Current;
			if (current != null)
			{
				current.SetText(text);
			}
		}

		private static string StripPrefix(string elementName)
		{
			int position = elementName.IndexOf(':');
			return position == -1 ? elementName : elementName.Substring(position + 1);
		}
	}

	/// <summary>
	/// The fragments open for the enclosing filtered elements (088's ElementStack): each element's name, attributes and text
	/// go to every open fragment, so each enclosing element builds its own copy of the nested content; the innermost
	/// fragments that are done are taken from the top (r(), V, N) and popped (H).
	/// </summary>
	internal sealed class NodeBuffer
	{
		private readonly List<GroupTracker> fragments = new List<GroupTracker>();
		private bool pretty = true;

		/// <summary>The flag given to the fragments opened after it (XmlStreamAggregate's repeat grouping).</summary>
		public void t(bool value) { this.pretty = value; }

		/// <summary>IsEmpty.</summary>
		public bool l() { return this.fragments.Count == 0; }

		/// <summary>Count.</summary>
		public int M() { return this.fragments.Count; }

		/// <summary>Push: a fragment for the path.</summary>
		public void M(string path) { this.fragments.Add(new GroupTracker(path, this.pretty)); }

		/// <summary>Pop: the top fragment is released and removed.</summary>
		public void H()
		{
			this.fragments[this.fragments.Count - 1].u();
			this.fragments.RemoveAt(this.fragments.Count - 1);
		}

		/// <summary>IsTopEmpty: the top fragment is done.</summary>
		public bool r() { return this.fragments.Count > 0 && this.fragments[this.fragments.Count - 1].IsEmpty(); }

		/// <summary>ContainsName: a fragment is open for the path.</summary>
		public bool r(string path)
		{
			foreach (GroupTracker fragment in this.fragments)
			{
				if (fragment.V().Equals(path))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>TopName.</summary>
		public string V() { return this.fragments[this.fragments.Count - 1].V(); }

		/// <summary>TopContent.</summary>
		public string N() { return this.fragments[this.fragments.Count - 1].ToString(); }

		/// <summary>SetNameAt: a child element in the fragment at the index.</summary>
		public void E(string elementName, int index) { this.fragments[index].j(elementName); }

		/// <summary>SetAttributeAt: an attribute in the fragment at the index.</summary>
		public void x(string attributeName, string value, int index) { this.fragments[index].c(attributeName, value); }

		/// <summary>SetAllNames: a child element in every open fragment.</summary>
		public void S(string elementName)
		{
			foreach (GroupTracker fragment in this.fragments)
			{
				fragment.j(elementName);
			}
		}

		/// <summary>SetAllAttributes: an attribute in every open fragment.</summary>
		public void j(string attributeName, string value)
		{
			foreach (GroupTracker fragment in this.fragments)
			{
				fragment.c(attributeName, value);
			}
		}

		/// <summary>The text of the current element of every open fragment (088's RemovePrefixFromAll, which sets it).</summary>
		public void a(string text)
		{
			foreach (GroupTracker fragment in this.fragments)
			{
				fragment.t(text);
			}
		}

		/// <summary>ReleaseAll (088's name): every open fragment moves up to its parent.</summary>
		public void c()
		{
			foreach (GroupTracker fragment in this.fragments)
			{
				fragment.D();
			}
		}
	}
}
