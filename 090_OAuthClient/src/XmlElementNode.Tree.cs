// The path tree that XmlStreamFlatten buffers an XML answer in before it writes rows (following its readable twin,
// 088's PathTree and PathNode2 of FlattenedXmlWriter, under the short names XmlStreamFlatten calls): 090's first commit
// names the tree XmlElementNode and its element occurrences NodeInfo (088's element writer of the same name is
// added/XmlWriterNode.cs here). A repeated element's text is kept as an XML fragment through GroupTracker (090's
// counterpart of 088's ElementCursor).
namespace OAuthClient
{
	internal class XmlElementNode
	{
		/// <summary>A path seen once so far (Initial).</summary>
		public static readonly int ihg = 0;

		/// <summary>A path that has child elements (Existing).</summary>
		public static readonly int y = 1;

		/// <summary>A path seen more than once under its parent (Appended).</summary>
		public static readonly int ihh = 2;

		private XmlElementNode parent;
		private ItemQueue<XmlElementNode> trees;
		private ItemList<NodeInfo> nodes;
		private NodeInfo root;
		private NodeInfo current;
		private string currentPath = "";
		private VariableDictionary<string, int> pathIndexes = new VariableDictionary<string, int>();
		private readonly VariableDictionary<string, int> openIndexes = new VariableDictionary<string, int>();
		private readonly bool escapeTree = true;

		/// <summary>An empty tree, the top of the buffer.</summary>
		public XmlElementNode(bool escapeText) : this(escapeText, null)
		{
		}

		/// <summary>A tree that shares the path kinds of its parent tree.</summary>
		private XmlElementNode(bool escapeText, VariableDictionary<string, int> sharedIndexes)
		{
			this.escapeTree = escapeText;
			if (sharedIndexes != null)
			{
				this.pathIndexes = sharedIndexes;
			}
		}

		/// <summary>GetParent.</summary>
		public XmlElementNode S() { return this.parent; }

		/// <summary>HasChildren: whether child trees (rows) were added.</summary>
		public bool g() { return this.trees != null; }

		/// <summary>GetChildren: the child trees (rows).</summary>
		public ItemQueue<XmlElementNode> M() { return this.trees; }

		/// <summary>GetCurrentPath: the path of the row this tree holds.</summary>
		public string c() { return this.currentPath; }

		/// <summary>GetPathIndexes: the kind of each path (ihg, y, ihh), shared by the whole tree.</summary>
		public VariableDictionary<string, int> P() { return this.pathIndexes; }

		/// <summary>GetRootNode: the row element itself (its attributes).</summary>
		public NodeInfo x() { return this.root; }

		/// <summary>GetNodeCount: the element occurrences at the top of the row.</summary>
		public int H() { return this.nodes == null ? 0 : this.nodes.Count; }

		/// <summary>GetNodeAt.</summary>
		public NodeInfo M(int index) { return this.nodes[index]; }

		/// <summary>AddChild: a child tree (a row) for a path and its element name, which it returns.</summary>
		public XmlElementNode S(string path, string name)
		{
			XmlElementNode child = new XmlElementNode(this.escapeTree, this.pathIndexes);
			child.root = new NodeInfo(path, name);
			child.currentPath = path;
			child.parent = this;
			if (this.trees == null)
			{
				this.trees = new ItemQueue<XmlElementNode>();
			}
			this.trees.Add(child);
			return child;
		}

		/// <summary>
		/// BeginPath: an element starts at a path. A path is Initial when first seen, Existing once it has children,
		/// Appended when it repeats under its parent; a repeated path keeps its occurrences as XML fragments.
		/// </summary>
		public void g(string path, string name)
		{
			int index;
			if (this.pathIndexes.ContainsKey(path))
			{
				index = this.pathIndexes.N(path);
			}
			else
			{
				index = ihg;
				this.pathIndexes.S(path, ihg);
			}
			if (this.openIndexes.ContainsKey(path) && index <= this.openIndexes.N(path))
			{
				// The second occurrence of an Initial path turns the earlier node (and the same-named node of the parent
				// tree) into a fragment before the path is marked Appended.
				if (this.openIndexes.N(path) == ihg)
				{
					if (this.PromoteRepeated(this.nodes, path))
					{
						XmlElementNode parentTree = this.S();
						if (parentTree != null)
						{
							this.PromoteRepeated(parentTree.nodes, path);
						}
						index = ihh;
						this.pathIndexes.S(path, ihh);
						this.openIndexes.S(path, ihh);
					}
				}
				else if (this.current == null || this.current.HasChildNamed(path))
				{
					index = ihh;
					this.pathIndexes.S(path, ihh);
					this.openIndexes.S(path, ihh);
				}
			}
			else
			{
				this.openIndexes.S(path, index);
			}
			// An open parent still marked Initial now has a child: it becomes Existing.
			if (this.current != null && this.openIndexes.ContainsKey(this.current.Y()) && this.openIndexes.N(this.current.Y()) == ihg)
			{
				this.pathIndexes.S(this.current.Y(), y);
				this.openIndexes.S(this.current.Y(), y);
			}
			NodeInfo node = new NodeInfo(path, name);
			if (index == ihh)
			{
				node.PushElement(path, this.escapeTree);
				node.SetElementName(name);
			}
			if (this.current == null)
			{
				if (this.nodes == null)
				{
					this.nodes = new ItemList<NodeInfo>();
				}
				this.nodes.Add(node);
				this.current = node;
				return;
			}
			this.current.AddChild(node);
			node.parent = this.current;
			// The parent writes a fragment from its first child on; its attributes so far are replayed into it.
			if (!this.current.HasOpenElements())
			{
				this.current.PushElement(this.current.Y(), this.escapeTree);
				this.current.SetElementName(this.current.l());
				this.current.ReplayAttributes();
			}
			this.current.SetElementName(name);
			// Every ancestor's fragment also gets the new element, so each level can give its whole subtree.
			for (NodeInfo ancestor = this.current.parent; ancestor != null; ancestor = ancestor.parent)
			{
				ancestor.SetElementName(name);
			}
			this.current = node;
		}

		/// <summary>SetValue: an attribute of the open element (of the row element when none is open).</summary>
		public void M(string name, string value)
		{
			if (this.current == null)
			{
				if (this.root != null)
				{
					this.root.AddNameValue(name, value);
				}
				return;
			}
			this.current.AddNameValue(name, value);
			for (NodeInfo ancestor = this.current.parent; ancestor != null; ancestor = ancestor.parent)
			{
				ancestor.AddNameValue(name, value);
			}
		}

		/// <summary>EndPath: the open element ends with its text; its ancestors' fragments step back up.</summary>
		public void c(string path, string text)
		{
			if (this.current == null)
			{
				return;
			}
			this.current.AddContent(text);
			for (NodeInfo ancestor = this.current.parent; ancestor != null; ancestor = ancestor.parent)
			{
				ancestor.AddContent(text);
				ancestor.MoveElementUp();
			}
			this.current = this.current.parent;
		}

		/// <summary>ResetTree: drops the rows and nodes written (the path kinds stay).</summary>
		public void j()
		{
			this.parent = null;
			this.openIndexes.Clear();
			this.current = null;
			if (this.trees != null)
			{
				foreach (XmlElementNode tree in this.trees)
				{
					tree.j();
				}
				this.trees = null;
			}
			this.nodes = null;
		}

		/// <summary>Clear: ResetTree, and the path kinds shared with every child tree.</summary>
		public void l()
		{
			this.j();
			this.pathIndexes.Clear();
		}

		/// <summary>
		/// From the last node back, the first node of the path (looked for inside a node whose path begins it) becomes a
		/// fragment, its text and attributes written into it.
		/// </summary>
		private bool PromoteRepeated(ItemList<NodeInfo> list, string path)
		{
			if (list == null)
			{
				return false;
			}
			for (int i = list.Count - 1; i >= 0; i--)
			{
				NodeInfo node = list[i];
				if (node.Y().Equals(path))
				{
					string text = node.B();
					node.PushElement(path, this.escapeTree);
					node.SetElementName(node.l());
					node.AddContent(text);
					node.ReplayAttributes();
					node.MoveElementUp();
					return true;
				}
				if (path.StartsWith(node.Y()))
				{
					return this.PromoteRepeated(node.i(), path);
				}
			}
			return false;
		}
	}

	/// <summary>
	/// One element occurrence of the path tree (088's PathNode2): its path Y, element name l, texts r, attributes E/M,
	/// child occurrences i; once repeated, its content is written into XML fragments as well (B gives the fragment).
	/// </summary>
	internal sealed class NodeInfo
	{
		private readonly string name;
		private readonly string value;
		private readonly ItemList<string> contents = new ItemList<string>();
		private ItemList<string> names;
		private ItemList<string> values;
		private ItemList<GroupTracker> cursors;
		private int cursorIndex = -1;
		private int repeatCount;
		private ItemList<NodeInfo> children;
		private VariableDictionary<string, int> childNames;
		internal NodeInfo parent;

		public NodeInfo(string path, string name)
		{
			this.name = path;
			this.value = name;
		}

		/// <summary>The attributes so far written again into the fragment that was just opened.</summary>
		internal void ReplayAttributes()
		{
			if (this.q())
			{
				string[] names = this.E().ToArray();
				string[] values = this.M().ToArray();
				this.ClearNames();
				for (int i = 0; i < names.Length; i++)
				{
					this.AddNameValue(names[i], values[i]);
				}
			}
		}

		/// <summary>GetName: the element's path.</summary>
		public string Y() { return this.name; }

		/// <summary>GetValue: the element's name.</summary>
		public string l() { return this.value; }

		/// <summary>GetContents: the texts kept.</summary>
		public ItemList<string> r() { return this.contents; }

		/// <summary>GetContentText: the first text, or once repeated the first fragment.</summary>
		public string B()
		{
			if (this.cursorIndex < 0)
			{
				return this.contents.Count > 0 ? this.contents[0] : null;
			}
			return this.cursors[0].ToString();
		}

		/// <summary>HasNames: whether it has attributes.</summary>
		public bool q() { return this.names != null; }

		/// <summary>GetNames: the attribute names.</summary>
		public ItemList<string> E() { return this.names; }

		/// <summary>GetValues: the attribute values.</summary>
		public ItemList<string> M() { return this.values; }

		/// <summary>HasChildren.</summary>
		public bool j() { return this.children != null; }

		/// <summary>GetChildren.</summary>
		public ItemList<NodeInfo> i() { return this.children; }

		internal void AddContent(string content)
		{
			// Once a fragment is open the text goes into it; the plain list keeps it only while one element name was
			// written since the fragment began.
			if (this.cursorIndex >= 0)
			{
				this.cursors[this.cursorIndex].t(content);
				if (this.repeatCount == 1)
				{
					this.contents.Add(content);
					return;
				}
				this.contents.Clear();
				return;
			}
			this.contents.Add(content);
		}

		internal void AddNameValue(string attributeName, string attributeValue)
		{
			if (this.names == null)
			{
				this.names = new ItemList<string>();
			}
			if (this.values == null)
			{
				this.values = new ItemList<string>();
			}
			if (this.cursorIndex >= 0)
			{
				this.cursors[this.cursorIndex].c(attributeName, attributeValue);
				if (this.repeatCount == 1)
				{
					this.names.Add(attributeName);
					this.values.Add(attributeValue);
				}
				return;
			}
			this.names.Add(attributeName);
			this.values.Add(attributeValue);
		}

		internal void ClearNames()
		{
			this.names = null;
			this.values = null;
		}

		internal void AddChild(NodeInfo child)
		{
			if (this.children == null)
			{
				this.children = new ItemList<NodeInfo>();
				this.childNames = new VariableDictionary<string, int>();
			}
			this.children.Add(child);
			this.childNames.S(child.Y(), 0);
		}

		internal bool HasChildNamed(string path) { return this.childNames != null && this.childNames.ContainsKey(path); }

		internal bool HasOpenElements() { return this.cursorIndex >= 0; }

		internal void PushElement(string elementName, bool escapeText)
		{
			if (this.cursors == null)
			{
				this.cursors = new ItemList<GroupTracker>();
			}
			this.cursors.Add(new GroupTracker(elementName, escapeText));
			this.cursorIndex++;
			this.repeatCount = 0;
		}

		internal void SetElementName(string elementName)
		{
			this.cursors[this.cursorIndex].j(elementName);
			this.repeatCount++;
		}

		internal void MoveElementUp() { this.cursors[this.cursorIndex].D(); }
	}
}
