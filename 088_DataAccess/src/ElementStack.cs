/*
 * Keeps a stack of named ElementCursor objects, with top holding the index of the newest one (-1
 * when empty). Some operations act on the top cursor or on one cursor by index. Others send the
 * same call to every cursor from the bottom up, so one child, attribute, text or step up is
 * recorded in all open cursors at once.
 */
using System;

namespace DataAccess
{
	internal class ElementStack
	{
		public ElementStack()
		{
			this.elements = new ItemList<ElementCursor>();
			this.top = -1;
		}

		public bool IsEmpty()
		{
			return this.top < 0;
		}

		public int Count()
		{
			return this.top + 1;
		}

		public void Push(string name)
		{
			this.elements.Add(new ElementCursor(name, this.escapeText));
			this.top++;
		}

		public void Pop()
		{
			// The cursor is released before top moves down, so its current node is reset first.
			this.elements.S(this.top).Release();
			this.elements.a(this.top);
			this.top--;
		}

		public bool IsTopEmpty()
		{
			// Top is checked first, so an empty stack reports false instead of reading a slot.
			return this.top >= 0 && this.elements.S(this.top).IsEmpty();
		}

		public bool ContainsName(string text)
		{
			for (int i = 0; i <= this.top; i++)
			{
				// Matching is exact and stops at the first cursor, scanning from the bottom.
				if (this.elements.S(i).GetName().Equals(text))
				{
					return true;
				}
			}
			return false;
		}

		public string TopName()
		{
			return this.elements.S(this.top).GetName();
		}

		public string TopContent()
		{
			return this.elements.S(this.top).ToString();
		}

		public void SetNameAt(string name, int index)
		{
			this.elements.S(index).AddChild(name);
		}

		public void SetAllNames(string name)
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.elements.S(i).AddChild(name);
			}
		}

		/// <summary>
		/// Every cursor steps up one level; a cursor already at its root is only marked empty.
		/// </summary>
		public void ReleaseAll()
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.elements.S(i).MoveUp();
			}
		}

		public void SetAllAttributes(string name, string value)
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.elements.S(i).AddAttribute(name, value);
			}
		}

		public void SetAttributeAt(string name, string value, int index)
		{
			this.elements.S(index).AddAttribute(name, value);
		}

		/// <summary>
		/// Each cursor gets text through ClearAttribute, which sets it as the text of that cursor's
		/// current node.
		/// </summary>
		public void RemovePrefixFromAll(string text)
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.elements.S(i).ClearAttribute(text);
			}
		}

		private ItemList<ElementCursor> elements;

		private int top = -1;

		private bool escapeText = true;
	}
}
