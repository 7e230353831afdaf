/*
 * Holds one node of a path tree: a name and value, text contents, parallel lists of attribute
 * names and values, a parent and children. PushElement switches the node into element mode. Later
 * content and attributes are then also written into the newest ElementCursor, and GetContentText
 * returns the XML of the first cursor. RepeatCount counts SetElementName calls since the last
 * push. In element mode the plain lists keep values only while that count is exactly 1. ResetNode
 * clears the node and its whole subtree so it can be reused.
 */
using System.Collections;

namespace DataAccess
{
	internal class PathNode2
	{
		public PathNode2(string name, string value) : this(name, value, null)
		{
		}

		public PathNode2(string name, string value, string content)
		{
			this.name = name;
			this.value = value;
			if (content != null)
			{
				this.contents.Add(content);
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public string GetValue()
		{
			return this.value;
		}

		public ItemList2<string> GetContents()
		{
			return this.contents;
		}

		public void AddContent(string content)
		{
			// In element mode the text becomes the cursor's current node text. With RepeatCount 1
			// it is also stored; with any other count the stored contents are emptied. For
			// example, after two SetElementName calls the list ends empty.
			if (this.cursorIndex >= 0)
			{
				this.cursors.S(this.cursorIndex).ClearAttribute(content);
				if (this.RepeatCount == 1)
				{
					this.contents.Add(content);
					return;
				}
				this.ClearContent();
				return;
			}
			else
			{
				this.contents.Add(content);
			}
		}

		public void ClearContent()
		{
			this.contents.Clear();
		}

		public string GetContentText()
		{
			if (this.cursorIndex < 0)
			{
				return this.contents.yG(0);
			}
			// Element mode reads cursor 0, the first one pushed, not the newest.
			return this.cursors.S(0).ToString();
		}

		public bool HasNames()
		{
			return this.names != null;
		}

		public ItemList2<string> GetNames()
		{
			return this.names;
		}

		public ItemList2<string> GetValues()
		{
			return this.values;
		}

		public void AddNameValue(string a, string value)
		{
			// Both lists are created together on first use, so HasNames turns true even when
			// element mode then stores nothing in them.
			if (this.names == null)
			{
				this.names = new ItemList2<string>();
			}
			if (this.values == null)
			{
				this.values = new ItemList2<string>();
			}
			if (this.cursorIndex >= 0)
			{
				this.cursors.S(this.cursorIndex).AddAttribute(a, value);
				if (this.RepeatCount == 1)
				{
					this.names.Add(a);
					this.values.Add(value);
					return;
				}
			}
			else
			{
				this.names.Add(a);
				this.values.Add(value);
			}
		}

		public void ClearNames()
		{
			if (this.names != null)
			{
				this.names.Clear();
			}
			if (this.values != null)
			{
				this.values.Clear();
			}
			// Nulling the lists makes HasNames false, and the next AddNameValue creates fresh
			// ones.
			this.names = null;
			this.values = null;
		}

		public PathNode2 GetParent()
		{
			return this.parent;
		}

		public void SetParent(PathNode2 sibling)
		{
			this.parent = sibling;
		}

		public bool HasChildren()
		{
			return this.children != null;
		}

		public ItemList<PathNode2> GetChildren()
		{
			return this.children;
		}

		public void AddChild(PathNode2 child)
		{
			if (this.children == null)
			{
				this.children = new ItemList<PathNode2>();
				// childNames is created together with children and serves only the name lookup in
				// HasChildNamed; this class never reads the stored 0.
				this.childNames = new KeyValueMap<string, int>();
			}
			this.children.Add(child);
			this.childNames.x(child.GetName(), 0);
		}

		public bool HasChildNamed(string childName)
		{
			return this.childNames != null && this.childNames.ContainsKey(childName);
		}

		public bool HasOpenElements()
		{
			return this.cursorIndex >= 0;
		}

		public void PushElement(string elementName, bool escapeText)
		{
			if (this.cursors == null)
			{
				this.cursors = new ItemList<ElementCursor>();
			}
			this.cursors.Add(new ElementCursor(elementName, escapeText));
			// cursorIndex starts at -1, so the first push makes it 0 and it then points at the
			// newest cursor.
			this.cursorIndex++;
			this.RepeatCount = 0;
		}

		public void SetElementName(string elementName)
		{
			this.cursors.S(this.cursorIndex).AddChild(elementName);
			// Each call descends one element in the newest cursor and raises RepeatCount, which
			// changes how AddContent and AddNameValue store values.
			this.RepeatCount++;
		}

		public void MoveElementUp()
		{
			this.cursors.S(this.cursorIndex).MoveUp();
		}

		public void ResetNode()
		{
			this.name = "";
			this.value = "";
			// Children are reset recursively; the child list object is kept while childNames is
			// dropped.
			this.contents.Clear();
			if (this.cursors != null)
			{
				this.cursors.Clear();
			}
			this.cursors = null;
			this.cursorIndex = -1;
			this.parent = null;
			if (this.children != null)
			{
				this.childNames.Clear();
				this.childNames = null;
				IEnumerator enumerator = this.children.GetEnumerator();
				{
					while (enumerator.MoveNext())
					{
						((PathNode2)enumerator.Current).ResetNode();
					}
					return;
				}
			}
		}

		private string name = "";

		private string value = "";

		private ItemList2<string> contents = new ItemList2<string>();

		private ItemList2<string> names;

		private ItemList2<string> values;

		private ItemList<ElementCursor> cursors;

		private int cursorIndex = -1;

		private PathNode2 parent;

		private ItemList<PathNode2> children;

		private KeyValueMap<string, int> childNames;

		internal int RepeatCount;
	}
}
