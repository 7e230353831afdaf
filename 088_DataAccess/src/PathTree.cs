/*
 * Builds a tree of PathNode2 records from paired BeginPath and EndPath calls, with SetValue
 * attaching name/value pairs in between. Repeated paths are turned into XML held by ElementCursor
 * objects. pathIndexes is shared by reference with every child tree created through AddChild. For
 * each path it records whether the path was seen once (Initial), has held children (Existing) or
 * repeats (Appended); openIndexes records the same state for this tree alone. Once a node is in
 * element mode, each new descendant, attribute and text is mirrored into the cursors of all its
 * ancestors, so an ancestor's XML grows to contain its subtree.
 */
using System;
using System.Collections;

namespace DataAccess
{
	internal partial class PathTree
	{
		private PathTree(bool escapeText, KeyValueMap<string, int> pathIndexes)
		{
			this.escapeText = escapeText;
			if (pathIndexes != null)
			{
				this.pathIndexes = pathIndexes;
			}
		}

		public PathTree GetParent()
		{
			return this.parent;
		}

		public void SetParent(PathTree parent)
		{
			this.parent = parent;
		}

		public bool HasChildren()
		{
			return this.children != null;
		}

		public PathTree AddChild(string name, string value)
		{
			// The child receives this tree's pathIndexes object itself, so states learned in one
			// tree apply in its parent and siblings.
			PathTree child = new PathTree(this.escapeText, this.pathIndexes);
			child.root = new PathNode2(name, value);
			child.SetCurrentPath(name);
			child.SetParent(this);
			if (this.children == null)
			{
				this.children = new ItemList<PathTree>();
			}
			this.children.Add(child);
			return child;
		}

		public ItemList<PathTree> GetChildren()
		{
			return this.children;
		}

		public string GetCurrentPath()
		{
			return this.currentPath;
		}

		public void SetCurrentPath(string path)
		{
			this.currentPath = path;
		}

		public KeyValueMap<string, int> GetPathIndexes()
		{
			return this.pathIndexes;
		}

		public int GetNodeCount()
		{
			int result;
			if (this.nodes != null)
			{
				result = this.nodes.Y();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public PathNode2 GetRootNode()
		{
			return this.root;
		}

		public ItemList<PathNode2> GetNodes()
		{
			return this.nodes;
		}

		public PathNode2 GetNodeAt(int i)
		{
			return this.nodes.S(i);
		}

		public void BeginPath(string path, string value)
		{
			int index = -1;
			if (this.pathIndexes.ContainsKey(path))
			{
				index = this.pathIndexes.J(path);
			}
			else
			{
				index = PathTree.Initial;
				this.pathIndexes.x(path, PathTree.Initial);
			}
			// A path already opened in this tree, at a state no lower than the shared one, counts
			// as a repeat.
			if (this.openIndexes.ContainsKey(path) && index <= this.openIndexes.J(path))
			{
				// For example, at top level BeginPath("a"), EndPath, BeginPath("a") finds a open
				// as Initial. The first a node is promoted to element mode, both maps are marked
				// Appended, and the second a node is built in element mode too.
				if (this.openIndexes.J(path) == PathTree.Initial)
				{
					if (this.PromoteRepeated(this.nodes, path))
					{
						PathTree parentTree = this.GetParent();
						if (parentTree != null)
						{
							this.PromoteRepeated(parentTree.GetNodes(), path);
						}
						index = PathTree.Appended;
						this.pathIndexes.x(path, PathTree.Appended);
						this.openIndexes.x(path, PathTree.Appended);
					}
				}
				else if (this.current == null || this.current.HasChildNamed(path))
				{
					// A later repeat under a node that already has a child of this name is also
					// appended.
					index = PathTree.Appended;
					this.pathIndexes.x(path, PathTree.Appended);
					this.openIndexes.x(path, PathTree.Appended);
				}
			}
			else
			{
				// A path not yet open here, or one the shared map holds at a higher state, stores
				// that state as its open state.
				this.openIndexes.x(path, index);
			}
			// A node that gains a child while still Initial becomes Existing in both maps.
			if (this.current != null && this.openIndexes.ContainsKey(this.current.GetName()) && this.openIndexes.J(this.current.GetName()) == PathTree.Initial)
			{
				this.pathIndexes.x(this.current.GetName(), PathTree.Existing);
				this.openIndexes.x(this.current.GetName(), PathTree.Existing);
			}
			PathNode2 node = new PathNode2(path, value);
			// The cursor is named after the path, and its first element is named after the value.
			if (index == PathTree.Appended)
			{
				node.PushElement(path, this.escapeText);
				node.SetElementName(value);
			}
			if (this.current == null)
			{
				if (this.nodes == null)
				{
					this.nodes = new ItemList<PathNode2>();
				}
				this.nodes.Add(node);
				this.current = node;
				return;
			}
			this.current.AddChild(node);
			node.SetParent(this.current);
			// The first child switches current into element mode. Its stored pairs are removed and
			// added again so they also reach the new cursor.
			if (!this.current.HasOpenElements())
			{
				this.current.PushElement(this.current.GetName(), this.escapeText);
				this.current.SetElementName(this.current.GetValue());
				if (this.current.HasNames())
				{
					// Copies are taken because ClearNames drops the lists being read.
					string[] names = (string[])this.current.GetNames().T().Clone();
					string[] values = (string[])this.current.GetValues().T().Clone();
					this.current.ClearNames();
					for (int i = 0; i < names.Length; i++)
					{
						this.current.AddNameValue(names[i], values[i]);
					}
				}
			}
			this.current.SetElementName(value);
			// Every ancestor descends one level too, because each one was switched to element mode
			// when it got its first child here. EndPath undoes this with MoveElementUp, so Begin
			// and End calls must stay paired.
			for (PathNode2 ancestor = this.current.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
			{
				ancestor.SetElementName(value);
			}
			this.current = node;
		}

		public void SetValue(string name, string value)
		{
			// Before any BeginPath, pairs go to the tree's root node, which only trees made by
			// AddChild have.
			if (this.current == null)
			{
				if (this.root != null)
				{
					this.root.AddNameValue(name, value);
				}
				return;
			}
			this.current.AddNameValue(name, value);
			for (PathNode2 ancestor = this.current.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
			{
				ancestor.AddNameValue(name, value);
			}
		}

		public void EndPath(string path, string text)
		{
			if (this.current == null)
			{
				return;
			}
			// The ended node's cursor stays where it is; only ancestors step back up, balancing
			// the descent made in BeginPath.
			this.current.AddContent(text);
			for (PathNode2 ancestor = this.current.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
			{
				ancestor.AddContent(text);
				ancestor.MoveElementUp();
			}
			// At top level current becomes null, so the next BeginPath adds another top-level
			// node.
			this.current = this.current.GetParent();
		}

		public void ResetTree()
		{
			this.parent = null;
			// openIndexes is cleared but pathIndexes is kept, because other trees share it.
			this.openIndexes.Clear();
			this.current = null;
			if (this.children != null)
			{
				IEnumerator enumerator = this.children.GetEnumerator();
				{
					while (enumerator.MoveNext())
					{
						((PathTree)enumerator.Current).ResetTree();
					}
				}
				this.children.Clear();
				this.children = null;
			}
			if (this.nodes != null)
			{
				foreach (object item in this.nodes)
				{
					((PathNode2)item).ResetNode();
				}
				this.nodes.Clear();
				this.nodes = null;
			}
		}

		public void Clear()
		{
			this.ResetTree();
			// The shared map is cleared too, which affects every tree built from this one.
			this.pathIndexes.Clear();
		}

		private bool PromoteRepeated(ItemList<PathNode2> list, string path)
		{
			if (list == null)
			{
				return false;
			}
			// The scan runs from the newest node backward and takes the first one whose name
			// equals path.
			for (int i = list.Y() - 1; i >= 0; i--)
			{
				PathNode2 node = list.S(i);
				if (node.GetName().Equals(path))
				{
					// The content is read before PushElement, because afterwards GetContentText
					// would read the cursor.
					string text = node.GetContentText();
					node.PushElement(path, this.escapeText);
					node.SetElementName(node.GetValue());
					node.AddContent(text);
					if (node.HasNames())
					{
						string[] names = (string[])node.GetNames().T().Clone();
						string[] values = (string[])node.GetValues().T().Clone();
						node.ClearNames();
						for (int j = 0; j < names.Length; j++)
						{
							node.AddNameValue(names[j], values[j]);
						}
					}
					node.MoveElementUp();
					return true;
				}
				// A node whose name begins the path is searched recursively, and that result ends
				// the scan without trying older nodes.
				if (path.StartsWith(node.GetName()))
				{
					return this.PromoteRepeated(node.GetChildren(), path);
				}
			}
			return false;
		}

		private PathTree parent;

		private ItemList<PathTree> children;

		private ItemList<PathNode2> nodes;

		private PathNode2 root;

		private PathNode2 current;

		private string currentPath = "";

		private KeyValueMap<string, int> pathIndexes = new KeyValueMap<string, int>();

		private KeyValueMap<string, int> openIndexes = new KeyValueMap<string, int>();

		private bool escapeText = true;

		public static readonly int Initial = 0;

		public static readonly int Existing = 1;

		public static readonly int Appended = 2;
	}
}
