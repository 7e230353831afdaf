namespace DataAccess
{
	/// <summary>
	/// Turns RSS or Atom markup into script items (FileFeedSource feeds it a file by chunks, Y, and reads its error, Y() and
	/// i()): each item or entry element is flattened into the current output item and handed to the context, the other children
	/// of the channel or feed go into the meta item (the feed's header). It follows 087's FeedParser
	/// (087_SqlFunctions/src/SqlFunctions/FeedParser.cs; 090's twin in 090_OAuthClient/src/FDN2_melmetro_Util.cs) over
	/// ScriptParser, with 088's item calls: jt AddNamespace, AppendValue SetAttribute, SetValue ReplaceAttribute, XtL
	/// RemoveAttributes, the context's C() output, xF callback and meta item.
	/// </summary>
	internal sealed class FeedParser : IScriptWriter
	{
		private string rootName;
		private ExecutionContext context;
		private bool stopped;
		private string errorCode;
		private string errorMessage;
		private string itemName;
		private long itemCount;
		private ScriptParser parser;
		public string NamePrefix = "rss:";
		private int feedType = -1;
		private long maxItems = -1;

		internal FeedParser(ExecutionContext context)
		{
			this.context = context;
			this.parser = new ScriptParser(this, this);
			this.parser.a(true);
		}

		/// <summary>Parses a chunk of the feed (087's Parse); after the item limit, an error or a break the text is ignored.</summary>
		public void Y(string text)
		{
			try
			{
				if ((this.maxItems != -1 && this.itemCount >= this.maxItems) || this.errorCode != null || this.stopped)
				{
					return;
				}
				this.parser.U(text);
			}
			catch (ProviderException ex)
			{
				this.errorCode = "mirorel:parse";
				this.errorMessage = "Could not parse the incoming feed, error on line :" + this.parser.jus + " Error: " + ErrorFormatter.a(ex);
			}
		}

		/// <summary>The error code (087's GetErrorCode).</summary>
		public string Y()
		{
			return this.errorCode;
		}

		/// <summary>The error message (087's GetErrorMessage).</summary>
		public string i()
		{
			return this.errorMessage;
		}

		/// <summary>
		/// Flattens an element into the item: nested children named parent name plus "_" plus child name, attributes as name
		/// plus "@" plus attribute; a top-level name without prefix takes NamePrefix.
		/// </summary>
		private void AddElement(string prefix, DataItem item, ParseNode node)
		{
			try
			{
				bool addValue = true;
				bool addAttributes = true;
				string name;
				int colon = node.Y().IndexOf(':');
				if (prefix.Equals(""))
				{
					if (colon == -1)
					{
						name = this.NamePrefix + node.w();
					}
					else
					{
						name = node.Y();
						item.jt(name.Substring(0, colon), node.GetNamespaceUri());
					}
				}
				else
				{
					name = prefix + node.w();
				}
				string value = node.D();
				string childPrefix = name + "_";
				if (this.feedType == 2 && name.Equals("atom:content_properties"))
				{
					addValue = false;
					addAttributes = false;
					childPrefix = "";
				}
				DictionaryEnumerator attributes = node.X.C();
				while (attributes.XtN())
				{
					AttributeEntry attribute = (AttributeEntry)attributes.XtX();
					if (this.feedType == 2 && name.Equals("atom:content") && attribute.Y().Equals("type") && attribute.q().Equals("application/xml"))
					{
						addValue = false;
						addAttributes = false;
					}
					else if (this.feedType == 2 && StringSlicer.o(attribute.Y(), "null") && StringSlicer.o(attribute.q(), "true"))
					{
						addValue = false;
						addAttributes = false;
					}
				}
				attributes = node.X.C();
				while (addAttributes && attributes.XtN())
				{
					AttributeEntry attribute = (AttributeEntry)attributes.XtX();
					item.AppendValue(name + "@" + attribute.Y(), attribute.q());
				}
				DictionaryEnumerator children = node.l().C();
				while (children.XtN())
				{
					AddElement(childPrefix, item, (ParseNode)children.XtX());
				}
				if (addValue)
				{
					item.AppendValue(name, value);
				}
			}
			catch (ProviderException)
			{
			}
		}

		/// <summary>The end of an element (087's OnEndElement): an item or entry goes out, the feed's own elements to the header.</summary>
		public void AddColumn(string namespaceUri, string localName, string rawName, bool empty)
		{
			ParseNode node = this.parser.jug;
			DataItem item = this.context.C();
			string nodeName = node.w();
			string nodeNamespace = node.GetNamespaceUri();
			item.jt("atom", "http://www.w3.org/2005/Atom");
			if (nodeName.Equals(this.itemName))
			{
				if ((this.maxItems != -1 && this.itemCount >= this.maxItems) || this.errorCode != null || this.stopped)
				{
					return;
				}
				this.itemCount++;
				DictionaryEnumerator children = node.l().C();
				while (children.XtN())
				{
					AddElement("", item, (ParseNode)children.XtX());
				}
				try
				{
					this.context.xF(item);
				}
				catch (BreakException)
				{
					this.stopped = true;
				}
				catch (ProviderException ex)
				{
					this.errorCode = ex.GetErrorCode();
					this.errorMessage = ex.GetMessageText();
				}
				try
				{
					item.XtL("*");
				}
				catch (ProviderException)
				{
				}
			}
			else if (StringSlicer.o(nodeName, "ecode") && StringSlicer.o(nodeNamespace, "http://www.melmetro.com/ns?MirorelOps/v2/"))
			{
				this.errorCode = node.D();
			}
			else if (StringSlicer.o(nodeName, "emessage") && StringSlicer.o(nodeNamespace, "http://www.melmetro.com/ns?MirorelOps/v2/"))
			{
				this.errorMessage = node.D();
			}
			else if (node.x() != null && node.x().w().Equals(this.rootName))
			{
				DataItem data = this.context.D();
				if (node.Y().Equals("info"))
				{
					AddInfo(data, node);
				}
				else
				{
					AddElement("", data, node);
				}
			}
		}

		/// <summary>An info element of the feed: its attributes as info:operation@name, its inputs, outputs and attrs with their defaults.</summary>
		private void AddInfo(DataItem data, ParseNode node)
		{
			DictionaryEnumerator attributes = node.X.C();
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				data.SetValue("info:operation@" + attribute.Y(), attribute.q());
			}
			DictionaryEnumerator children = node.l().C();
			while (children.XtN())
			{
				ParseNode child = (ParseNode)children.XtX();
				if (child.w().Equals("input") || child.w().Equals("output") || child.w().Equals("attr"))
				{
					string prefix = "info:" + child.w();
					AddInfoAttribute("name", child.X, "", data, prefix);
					AddInfoAttribute("description", child.X, "", data, prefix);
					AddInfoAttribute("default", child.X, "", data, prefix);
					AddInfoAttribute("xs:type", child.X, "string", data, prefix);
					AddInfoAttribute("key", child.X, "false", data, prefix);
				}
			}
		}

		/// <summary>Adds prefix@name with the value of the named attribute, else the default (087's AddInfoAttribute).</summary>
		private static void AddInfoAttribute(string name, ObjectList attributes, string defaultValue, DataItem data, string prefix)
		{
			string value = defaultValue;
			DictionaryEnumerator entries = attributes.C();
			while (entries.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)entries.XtX();
				string attributeName = string.IsNullOrEmpty(attribute.GetPrefix()) ? attribute.Y() : attribute.GetPrefix() + ":" + attribute.Y();
				if (attributeName.Equals(name))
				{
					value = attribute.q();
					break;
				}
			}
			data.AppendValue(prefix + "@" + name, value);
		}

		/// <summary>The start of an element (087's OnStartElement): the first of channel, feed or entry fixes the feed's kind.</summary>
		public void AddIndex(string namespaceUri, string localName, string rawName, bool empty)
		{
			if (this.feedType != -1)
			{
				return;
			}
			if (localName.Equals("channel"))
			{
				this.feedType = 1;
				this.itemName = "item";
				this.rootName = "channel";
			}
			else if (localName.Equals("feed"))
			{
				this.feedType = 2;
				this.itemName = "entry";
				this.rootName = "feed";
				this.NamePrefix = "atom:";
			}
			else if (localName.Equals("entry"))
			{
				this.feedType = 2;
				this.itemName = "entry";
				this.rootName = "";
				this.NamePrefix = "atom:";
			}
		}

		public void AppendText(string text) { }

		public void AppendLine(string text) { }

		public void RemoveItem(string name) { }

		public void SetValueAt(int index, string value) { }

		public void SetValues(string name, string[] values) { }

		public void ClearBuffer(string name) { }

		public void FlushWrites(string name) { }

		public void CommitChanges(string name) { }

		public void RenameItem(string oldName, string newName) { }

		public void SetOwner(string name, string owner) { }
	}
}
