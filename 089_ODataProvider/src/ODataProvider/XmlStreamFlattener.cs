/*
 * Collects each record's elements into a PathTree and then walks that tree to emit flat path/value
 * pairs, leaving the base attribute and value hooks empty. StartElement opens a child tree when an
 * element starts at the store root's depth and otherwise records the element in the current tree.
 * EndElement closes the element with its text and returns to the parent at root depth. EmitItems
 * and Finish call FlushPending, which writes each child tree through WriteNode once the top node
 * has flushThreshold children, or at once when forced by Finish. With trackNamePaths, namePaths
 * maps each element path to one spelled with the raw names, and GetFlatItems returns it.
 */
namespace ODataProvider
{
	using System;
	using System.Runtime.CompilerServices;

	internal partial class XmlStreamFlattener : XmlStream
	{
		public override void Finish()
		{
			// With a root path set, Finish first climbs one level when a parent exists, so the
			// forced flush works from the parent.
			if (this.RootPathSet && this.Store.N() && this.pathTree.GetParent() != null)
			{
				this.pathTree = this.pathTree.GetParent();
			}
			// A forced flush writes whatever the tree holds regardless of flushThreshold, and
			// ResetAll then clears it.
			this.FlushPending(true);
			this.pathTree.ResetAll();
			base.Finish();
		}

		public override KeyValueMap<string, string> GetFlatPairs()
		{
			return this.Store.K();
		}

		public override KeyValueMap<string, string> GetFlatMap()
		{
			return this.flatMap;
		}

		public override KeyValueMap<string, string> GetFlatItems()
		{
			return this.namePaths;
		}

		public override void SetAttributeMap(ArgumentList map)
		{
			throw new ConnectorException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
		}

		public override void StartElement(string uri, string name, string qName, bool isEmpty)
		{
			if (this.ParseError != null)
			{
				return;
			}
			// With a root path set, a '/' node is created for the first element, before any store
			// path is active.
			if (this.RootPathSet && !this.Store.N() && this.PathBuilder.j() == 0)
			{
				this.pathTree = this.pathTree.CreateChild("/", "");
			}
			string path = null;
			string namePath = null;
			if (this.trackNamePaths)
			{
				path = this.PathBuilder.ToString();
				// Example: if 'a' is mapped to 'x:a', a child with raw name 'x:b' adds 'a/' +
				// ElementName mapped to 'x:a/x:b'; an unmapped parent path maps to itself.
				namePath = this.namePaths.ContainsKey(path) ? this.namePaths.N(path) : path;
			}
			base.StartElement(uri, name, qName, isEmpty);
			if (this.trackNamePaths)
			{
				this.namePaths.N(path + "/" + this.ElementName, namePath + "/" + name);
			}
			if (!this.Store.N())
			{
				return;
			}
			try
			{
				// An element at exactly the store root's length starts a new child tree for a
				// record; deeper elements are opened only when they are not empty or PendingText
				// is empty.
				if (this.PathBuilder.j() == this.Store.R().Length)
				{
					this.pathTree = this.pathTree.CreateChild(this.PathBuilder.ToString(), this.ElementName);
				}
				else if (!isEmpty || StringUtil.Nm(base.PendingText))
				{
					this.pathTree.OpenElement(this.PathBuilder.ToString(), this.ElementName);
				}
				if (this.CopyAttributes)
				{
					int count = this.XmlWriter.H();
					int i = 0;
					while (i < count)
					{
						this.pathTree.AddAttribute(this.XmlWriter.A(i), this.XmlWriter.o(i));
						i++;
					}
				}
			}
			catch (Exception ex)
			{
				this.ParseError = ex;
			}
		}

		public override void EndElement(string uri, string name, string qName, bool isEmpty)
		{
			if (this.ParseError != null)
			{
				return;
			}
			try
			{
				if (this.Store.N())
				{
					if (this.ValueBuffer.W() > 0 && this.PathBuilder.j() == this.Store.R().Length)
					{
						this.pathTree.OpenElement(this.PathBuilder.ToString(), name.IndexOf(':') > 0 ? StringUtil2.d(name, name.IndexOf(':') + 1) : name);
					}
					if (!isEmpty || StringUtil.Nm(base.PendingText))
					{
						// With a root path set, an empty element closes with null instead of the
						// buffer text.
						this.pathTree.CloseElement(this.PathBuilder.ToString(), this.RootPathSet && this.IsEmptyElement ? null : this.ValueBuffer.ToString());
					}
					if (this.PathBuilder.j() == this.Store.R().Length)
					{
						// Leaving the root depth returns to the parent, so the next record becomes
						// a sibling child.
						this.pathTree = this.pathTree.GetParent();
					}
				}
				base.EndElement(uri, name, qName, isEmpty);
			}
			catch (Exception ex)
			{
				this.ParseError = ex;
			}
		}

		protected internal override void EmitItems()
		{
			this.FlushPending(false);
		}

		protected internal virtual void FlushPending(bool force)
		{
			// Unforced flushes happen only at the top of the tree once its children reach
			// flushThreshold; with a threshold of 100, the first 99 children stay buffered.
			if (force || (this.pathTree.GetParent() == null && this.pathTree.HasChildren() && this.pathTree.GetChildren().y() >= this.flushThreshold))
			{
				this.emittedCount = 0;
				if (this.pathTree.HasChildren())
				{
					ItemList<PathTree> children = this.pathTree.GetChildren();
					int i = 0;
					while (i < children.y())
					{
						this.WriteNode(children.C(i));
						i++;
					}
				}
				this.pathTree.Reset();
			}
		}

		protected internal virtual void WriteNode(PathTree node)
		{
			// Writes the node's attributes, then each entry through WriteTypedNode with shared
			// kind, counter and text maps, then the joined texts, then child trees recursively;
			// base.EmitItems runs at the end of each node, and emittedCount rises when Store.H()
			// holds.
			this.Store.K(node.GetName());
			KeyValueMap<string, int> kinds = node.GetDepthMap();
			KeyValueMap<string, int> counters = new KeyValueMap<string, int>();
			KeyValueMap<string, SqlStringBuilder> texts = new KeyValueMap<string, SqlStringBuilder>();
			this.WriteAttributes(node.GetName(), node.GetRoot());
			int i = 0;
			while (i < node.GetNodeCount())
			{
				this.WriteNodeEntry(node.GetNode(i), kinds, counters, texts, 0);
				i++;
			}
			// Texts for Assigned paths are emitted only after every entry is walked, so repeats of
			// one path come out as a single joined value.
			if (texts.B() > 0)
			{
				KeyEnumerator keys = texts.v();
				while (keys.OUI())
				{
					string key = (string)keys.OUL();
					this.EmitPair(key, texts.N(key).ToString());
				}
			}
			if (node.HasChildren())
			{
				ItemList<PathTree> children = node.GetChildren();
				int j = 0;
				while (j < children.y())
				{
					this.WriteNode(children.C(j));
					j++;
				}
			}
			if (this.Store.H())
			{
				this.emittedCount++;
			}
			this.Store.f();
			base.EmitItems();
		}

		private void WriteNodeEntry(ElementNode node, KeyValueMap<string, int> kinds, KeyValueMap<string, int> counters, KeyValueMap<string, SqlStringBuilder> texts, int depth)
		{
			this.WriteTypedNode(node.GetName(), node, kinds, counters, texts, depth);
		}

		protected internal virtual void WriteTypedNode(string path, ElementNode node, KeyValueMap<string, int> kinds, KeyValueMap<string, int> counters, KeyValueMap<string, SqlStringBuilder> texts, int depth)
		{
			// The kind comes from the node's depth map, and a name missing from it gets -1.
			int kind = kinds.ContainsKey(node.GetName()) ? kinds.N(node.GetName()) : -1;
			if (kind == PathTree.Unset)
			{
				// For a single value, a path as long as the store's root path goes through
				// EmitPairWithTags with the node value as column; other paths are emitted plainly.
				if (this.Store.N() && this.Store.R().Length == path.Length)
				{
					this.EmitPairWithTags(path, node.GetValue(), node.GetText());
				}
				else
				{
					this.EmitPair(path, node.GetText());
				}
				this.WriteAttributes(path, node);
				return;
			}
			if (kind == PathTree.Shadowed)
			{
				// For Shadowed nodes, expandNested walks the children with each child's value
				// appended to the path; otherwise the whole text is emitted and the path is marked
				// in flatMap.
				if (this.expandNested)
				{
					this.WriteAttributes(path, node);
					if (node.HasChildren())
					{
						foreach (ElementNode child in node.GetChildren())
						{
							this.WriteTypedNode(path + "/" + child.GetValue(), child, kinds, counters, texts, depth);
						}
					}
				}
				else
				{
					this.flatMap.N(path, "");
					this.EmitPair(path, node.GetText());
					return;
				}
			}
			else if (kind == PathTree.Assigned)
			{
				this.flatMap.N(path, "");
				if (!texts.ContainsKey(path))
				{
					texts.N(path, new SqlStringBuilder());
				}
				SqlStringBuilder text = texts.N(path);
				// Assigned texts are joined with CRLF when separateLines is set, so three items
				// give 'x1\r\nx2\r\nx3'.
				if (this.separateLines && text.W() > 0)
				{
					text.OGI("\r\n");
				}
				text.OGI(node.GetText());
				// With an array limit and depth below maxDepth, counters give the first item index
				// 0 and each repeat the next number; with arrayLimit 2, 'p[0]' and 'p[1]' are
				// emitted and a third item only joins the combined text.
				if (this.HasArrayLimit() && depth < this.maxDepth)
				{
					int index = 0;
					if (!counters.ContainsKey(path))
					{
						counters.N(path, index);
					}
					else
					{
						index = counters.N(path) + 1;
						counters.N(path, index);
					}
					if (this.arrayLimit < 0 || index < this.arrayLimit)
					{
						path = path + "[" + index + "]";
						if (!node.HasChildren())
						{
							// Leaf items emit their first text item; items with children emit
							// their whole text unless expandNested is set, in which case the
							// children recurse one level deeper.
							this.EmitPair(path, node.GetTextItems().VI(0));
							this.WriteAttributes(path, node);
						}
						else
						{
							if (!this.expandNested)
							{
								this.flatMap.N(path, "");
								this.EmitPair(path, node.GetText());
								return;
							}
							this.WriteAttributes(path, node);
							foreach (ElementNode child in node.GetChildren())
							{
								this.WriteTypedNode(path + "/" + child.GetValue(), child, kinds, counters, texts, depth + 1);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Left empty so the base class writes no attributes, values or element output of its own;
		/// output here comes from the PathTree walk.
		/// </summary>
		protected internal override void WriteAttributes()
		{
		}

		protected internal override void SaveElementValue(string value)
		{
		}

		protected internal override void WriteValue(string path, string name, string value, bool isAttribute)
		{
		}

		protected internal virtual void EmitRaw(string path, string value)
		{
		}

		protected internal virtual void EmitPair(string path, string value)
		{
			this.Store.Q(path, value);
		}

		protected internal virtual void EmitPairWithTags(string path, string column, string value)
		{
			this.Store.l(path, column, value);
		}

		protected internal void WriteAttributes(string path, ElementNode node)
		{
			if (!this.CopyAttributes || !node.HasAttributes())
			{
				return;
			}
			int count = node.GetAttributeNames().Ux();
			int i = 0;
			while (i < count)
			{
				// Attributes come out as path + '@' + name, such as 'row/item@id'.
				this.EmitPair(path + "@" + node.GetAttributeNames().VI(i), node.GetAttributeValues().VI(i));
				i++;
			}
		}

		private bool HasArrayLimit()
		{
			// Zero disables indexing; FlushPending's walk treats a negative limit as unlimited.
			return this.arrayLimit != 0;
		}
	}
}
