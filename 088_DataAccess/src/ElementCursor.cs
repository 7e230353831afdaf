/*
 * Builds a single XML element tree one level at a time. AddChild hangs a new node under the
 * current one and makes it current, MoveUp returns to the parent, and ToString writes the subtree
 * at the current node. Names lose any namespace prefix first. The empty flag turns false when the
 * root is created and true again on MoveUp at the root or on Reset.
 */
using System;

namespace DataAccess
{
	internal sealed class ElementCursor
	{
		public ElementCursor()
		{
		}

		public ElementCursor(string name, bool escapeText)
		{
			this.name = name;
			this.escapeText = escapeText;
		}

		public string GetName()
		{
			return this.name;
		}

		public bool IsEmpty()
		{
			return this.empty;
		}

		public override string ToString()
		{
			TextBuffer buffer = new TextBuffer();
			this.current.WriteNode("", buffer, this.escapeText);
			return buffer.ToString();
		}

		public void Reset()
		{
			for (XmlElementNode node = this.current; node != null; node = node.GetParent())
			{
				node.Reset();
			}
			this.empty = true;
		}

		public void Release()
		{
			if (this.current != null)
			{
				this.current.Reset();
			}
			this.current = null;
		}

		public void AddChild(string name)
		{
			name = this.StripPrefix(name);
			// The first call creates the root, and later calls nest under current, so consecutive
			// calls without MoveUp form a chain one level deeper each time.
			if (this.current == null)
			{
				this.current = new XmlElementNode(name);
				this.empty = false;
				return;
			}
			XmlElementNode node = new XmlElementNode(name);
			node.SetParent(this.current);
			this.current.AddChild(node);
			this.current = node;
		}

		public void MoveUp()
		{
			if (this.current.GetParent() != null)
			{
				this.current = this.current.GetParent();
				return;
			}
			// At the root, current stays where it is and only the flag records that the tree was
			// closed.
			this.empty = true;
		}

		public void AddAttribute(string name, string value)
		{
			name = this.StripPrefix(name);
			if (this.current != null)
			{
				this.current.AddAttribute(name, value);
			}
		}

		public void ClearAttribute(string text)
		{
			if (this.current != null)
			{
				this.current.SetText(text);
			}
		}

		private string StripPrefix(string name)
		{
			// A name with no colon is returned unchanged.
			int position = name.IndexOf(':');
			if (position == -1)
			{
				return name;
			}
			return StringSlicer.T(name, position + 1);
		}

		private XmlElementNode current;

		private string name = "";

		private bool empty = true;

		private bool escapeText = true;
	}
}
