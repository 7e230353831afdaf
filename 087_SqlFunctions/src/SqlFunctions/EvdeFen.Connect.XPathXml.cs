using System;


namespace SqlFunctions {

	/// <summary>
	///   Encapsulates the logic for writing an XML document
	///   from a set of xpaths and their values.
	/// </summary>
	internal class XPathXmlBuilder
	{
		/// <summary>
		///   buffer that holds the generated xml text
		/// </summary>
		internal TextBuilder output = new TextBuilder();

		/// <summary>
		///   constructor
		/// </summary>
		public XPathXmlBuilder()
		{
			this.rootNodes = new ObjectList();
		}

		/// <summary>
		///   calls AddXPath with recurse = true.
		/// </summary>
		/// <param name="xpath"> the xpath to add.</param>
		/// <param name="value"> the value at the xpath.</param>
		public void AddXPathWithValue(string xpath, string value) 
		{
			this.AddXPath(xpath, value, true);
		}

		/// <summary>
		///   the method used to create the xml output based on an xpath
		/// </summary>
		/// <param name="xpath"> the xpath to add.</param>
		/// <param name="value"> the value at the xpath.</param>
		/// <param name="recurse"> passed on to the created nodes.</param>
		public void AddXPath(string xpath, string value, bool recurse)
		{
			try
			{
				// Empty segments are skipped below, so a leading '/' or a doubled '/' adds no
				// node.
				string[] nodes = StringUtil2.ou(xpath, false, '/');
			
				for(int i = 0; i < nodes.Length; i++)
				{
					string node = nodes[i];
					if(!node.Equals(""))
					{
						string name = this.GetNodeName(node);
						// A segment without '[' gets index 0. Indices are zero-based: "a[2]" means
						// the third element named a.
						int loc = 0;
						if(node.IndexOf('[') > -1)
						{
							loc = this.GetPredicateIndex(node);
						}
						string attr = this.GetAttributeName(node);

						// currentNode is null only at the start of each xpath, so the first
						// segment is matched against the root list.
						if(this.currentNode == null)
						{
							//Iterate through current collections of children
							int count = 0;
							for(int i0 = 0; i0 < this.rootNodes.GetCount(); i0++)
							{
								XmlElementNode current = (XmlElementNode) this.rootNodes.Fetch(i0);
								// In row mode, the first root whose first child is a Row becomes
								// current regardless of the segment name.
								if(this.rowMode && current.GetChildNodes().GetCount() > 0 && ((XmlElementNode)current.GetChild(0)).GetElementName().Equals("Row"))
								{
									this.currentNode = current;
									break;
								}
								else if(current.GetElementName().Equals(name))
								{
									//Find correct number of collections of this name
									if(loc == count)
									{
										this.currentNode = current;
										break;
									}
									else
									{
										count++;
									}
								}
							}
							// Empty roots are added until the requested index exists. For "a[2]"
							// with no roots, two empty a roots are added, and the node created
							// below becomes the third. Row mode never pads.
							while(! this.rowMode && count < loc)
							{
								this.rootNodes.Add(new XmlElementNode(name, "", "", null, recurse));
								count++;
							}
							if(this.currentNode == null)
							{
								this.currentNode = new XmlElementNode(name, value, attr, null, recurse);
								this.rootNodes.Add(this.currentNode);
							}
							else if(!StringUtil2.ge(attr))
							{
								this.currentNode.AddAttribute(attr, value);
							}
							//Specific for ADO.NET represenation with Rows
							else if(this.rowMode && loc > 0 &&
                                ((XmlElementNode)this.currentNode.GetChild(0)).GetElementName().Equals("Row"))
							{
								XmlElementNode newRowNode = new XmlElementNode("Row", value, attr, null, recurse);
								
								this.currentNode.AddChild(newRowNode);
								this.currentNode = newRowNode;
							}
						}
						else
						{
							//Iterate through the collections of children
							bool bFound = false;
							// This starts at -1 so it ends up as the zero-based index of the last
							// matching child. The loop stops once it reaches loc, so it never
							// exceeds loc.
							int nFoundnChildren = -1;
							int nIndex = -1;
							for(int nChildren = 0; nFoundnChildren < loc && nChildren < this.currentNode.GetChildNodes().GetCount(); nChildren++)
							{
								XmlElementNode nChild = (XmlElementNode) this.currentNode.GetChild(nChildren);

								if(nChild.GetElementName().Equals(name))
								{
									bFound = true;
									nFoundnChildren++;
									nIndex = nChildren;
								}
							}
							if(!bFound)
							{
								// In row mode, a Row segment with an index equal to the root count
								// folds the roots into the first root. Each root named like the
								// current node contributes its value as a Row, and the root list
								// is then cut to one.
								if(this.rowMode && this.rootNodes.GetCount() == loc && name.Equals("Row"))
								{
									for(int parent = 0; parent < this.rootNodes.GetCount(); parent++)
									{
										XmlElementNode parentNode = (XmlElementNode) this.rootNodes.Fetch(parent);
										if(parentNode.GetElementName().Equals(this.currentNode.GetElementName()))
										{
											XmlElementNode newParentNode = new XmlElementNode("Row", parentNode.GetValue());
											((XmlElementNode) this.rootNodes.Fetch(0)).AddChild(newParentNode);
											nFoundnChildren++;
										}
									}
									this.rootNodes.Resize(1);
								}
								// Padding stops at loc - 1 so that the node added next lands at
								// index loc. For example, with loc 2 and no match, two empty
								// children are added and the new child is the third.
								while(nFoundnChildren < loc - 1)
								{
									XmlElementNode childNode = new XmlElementNode(name, "", "", null, recurse);
									this.currentNode.AddChild(childNode);
									nFoundnChildren++;
								}
								// With an attribute segment, the value goes to the attribute and
								// the element text is empty. Otherwise the value is the text and
								// the attribute value is empty.
								XmlElementNode newChildNode = new XmlElementNode(name, StringUtil2.ge(attr) ? value : "", null, null, recurse);
								newChildNode.AddAttribute(attr, StringUtil2.ge(attr) ? "" : value);
								this.currentNode.AddChild(newChildNode);
								this.currentNode = newChildNode;
							}
							// we have the same number of nodes
							else if (nFoundnChildren == loc)
							{
								// we are at the end of the xpath
								if(i == nodes.Length - 1)
								{
									this.currentNode = (XmlElementNode) this.currentNode.GetChild(nIndex);
									if(!StringUtil2.ge(attr))
									{
										this.currentNode.AddAttribute(attr, value);
									}
									else
									{
										this.currentNode.SetValue(value);
									}
									// Only this path changes the compact setting of a node that
									// already exists.
									this.currentNode.SetCompact(recurse);
								}
								else
								{
									// we are just going through the nodes
									this.currentNode = (XmlElementNode) this.currentNode.GetChild(nIndex);
								}
							}
							// we have fewer nodes than we need
							else if (nFoundnChildren < loc)
							{
								//Specific for ADO.NET representation with Rows
								if(this.rowMode && name.Equals("Row"))
								{
									XmlElementNode childNode = new XmlElementNode(name, value, attr, null, recurse);
									this.currentNode.AddChild(childNode);
									// A Row created on the last segment does not become current.
									// Since currentNode is cleared after the loop, the effect is
									// the same either way.
									if(i != nodes.Length - 1)
									{
										this.currentNode = childNode;
									}
								}
								//Specific fo ADO.NET representation with Rows
								else if(this.rowMode && loc > 0 &&
									((XmlElementNode) this.currentNode.GetChild(0)).GetChildNodes().GetCount() > 0 &&
                                    ((XmlElementNode) this.currentNode.GetChild(0).GetChild(0)).GetElementName().Equals("Row"))
								{
									// This runs only when bFound is true, so nIndex points at the
									// last matching child before a new Row is appended under it.
									this.currentNode = (XmlElementNode) this.currentNode.GetChild(nIndex);
									XmlElementNode newRowNode = new XmlElementNode("Row", value, attr, null, recurse);

									this.currentNode.AddChild(newRowNode);
									this.currentNode = newRowNode;
								}
								else
								{
									// This uses the same padding as the not-found case, starting
									// from the count already present. With loc 3 and one match
									// (index 0), one empty child is added and the new child is the
									// fourth.
									while(nFoundnChildren < loc - 1)
									{
										XmlElementNode childNode = new XmlElementNode(name, "", "", null, recurse);
										this.currentNode.AddChild(childNode);
										nFoundnChildren++;
									}
									XmlElementNode newChildNode = new XmlElementNode(name, value, attr, null, recurse);
									this.currentNode.AddChild(newChildNode);
									this.currentNode = newChildNode;
								}
							}
							else
							{
								// This is reached only when the counted index is greater than loc,
								// and the error message names it as a skipped repeated element.
								throw new ProviderException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
						}
					}
				}
			}
			catch(ProviderException ex)
			{
				// Only ProviderException is converted into a LocalizedException; other exceptions
				// pass through unchanged.
				throw new LocalizedException("Error adding XPath: " + ex.Q());
			}
			finally
			{
				// Clearing the current node on every exit makes the next AddXPath start again from the roots.
				this.currentNode = null;
			}
		}

		/// <summary>
		///   allows the user to clear the states so that this class can be reused for 
		///    building another document
		/// </summary>
		public void Reset()
		{
			// Children are cleared before the root list itself is dropped.
			for(int x = 0; x < rootNodes.GetCount(); x++)
			{
				((XmlElementNode) rootNodes.Fetch(x)).ClearChildren();
			}
			rootNodes.Clear();
			this.currentNode = null;
			output.n(0);
		}

		/// <summary>
		///   determines the attribute for a given xpath. We only handle one
		///   attribute per node.
		/// </summary>
		/// <param name="xpath"> the xpath node.</param>
		/// <returns> value of the xpath attribute.</returns>
		private string GetAttributeName(string xpath)
		{
			// Only one attribute per segment is handled. Everything after the first '@' is taken
			// as the attribute name.
			int nAttr = xpath.IndexOf('@');
			if(nAttr == -1)
			{
				return "";
			}
			return StringHelper.Y(xpath, nAttr + 1);
		}

		/// <summary>
		///   determines the predicate for a given xpath. the predicate only takes
		///    indices.
		/// </summary>
		/// <param name="xpath"> the xpath node.</param>
		/// <returns> value of the xpath predicate.</returns>
		private int GetPredicateIndex(string xpath)
		{
			int nPredicate = xpath.IndexOf('[');
			int nEnd = xpath.IndexOf(']');
			// The index defaults to "0" when the segment does not contain both '[' and ']'.
			string nLoc = "0";
			if(nPredicate >= 0 && nEnd >= 0)
			{
				nLoc = StringHelper.e(xpath, nPredicate + 1, nEnd);
			}
			try
			{
				return StringUtil2.gU(nLoc);
			}
			catch(Exception)
			{
				// Any failure while reading the index, including text that is not a number, is
				// reported as an illegal xpath.
				throw new ProviderException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + xpath);
			}
		}

		/// <summary>
		///   determines the name of a given xpath
		/// </summary>
		/// <param name="xpath"> the xpath node.</param>
		/// <returns> name of the xpath.</returns>
		private string GetNodeName(string xpath)
		{
			// '[' is checked before '@', so a segment that has both is named by the text before
			// '['.
			int nPredicate = xpath.IndexOf('[');
			if(nPredicate >= 0)
			{
				return StringHelper.e(xpath, 0, nPredicate);
			}
			else if(xpath.IndexOf('@') >= 0)
			{
				int nAttribute = xpath.IndexOf('@');
				return StringHelper.e(xpath, 0, nAttribute);
			}
			else
			{
				return xpath;
			}
		}

		/// <summary>
		///   toggle method to show whether we include the xml header in our 
		///    output
		/// </summary>
		/// <param name="value"> true to write the xml header.</param>
		public void SetWriteDeclaration(bool value) 
		{
			this.writeDeclaration = value;
		}

		/// <summary>
		///   toggle method to show whether we use the ADO.NET xml format with rows
		/// </summary>
		/// <param name="value"> true to use rows.</param>
		public void SetRowMode(bool value)
		{
			this.rowMode = value;
		}
		
		/// <summary>
		///   writes the nodes and builds the xml text
		/// </summary>
		/// <returns> the xml output</returns>
		public override string ToString()
		{
			// The output is rebuilt on every call, so repeated calls do not accumulate text.
			output.n(0);
			if(this.writeDeclaration)
			{
				output.oS("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			for(int i = 0; i < this.rootNodes.GetCount(); i++)
			{
				XmlElementNode node = (XmlElementNode) this.rootNodes.Fetch(i);
				node.WriteNode("", this.output);
			}
			return this.output.ToString();
		}
		/// <summary>
		/// The declaration is written unless SetWriteDeclaration(false) is called.
		/// </summary>
		private bool writeDeclaration = true;
		private bool rowMode;
		private ObjectList rootNodes;
		private XmlElementNode currentNode;
	}

	/// <summary>
	///   Parses a source xml document and captures the contents found at the
	///   registered paths.
	/// </summary>
	internal partial class XmlEventWriter : XmlParserBase
	{
		/// <summary>
		///   constructor
		/// </summary>
		public XmlEventWriter()
		{
		}

		/// <summary>
		///  Registers a path whose contents are captured
		/// </summary>
		/// <param name="path"> the path to capture.</param>
		public void AddSkipPath(string path)
		{	
			this.regionsOfInterest.Add(path);
		}

		/// <summary>
		///  Registers this handler with a parser and parses the document.
		/// </summary>
		/// <param name="xml"> the xml document.</param>
		/// <returns> true when no error was recorded</returns>
		public bool Parse(string xml)
		{
			this.parser = new XmlNavigator(this);
			this.parser.O(false);
			this.parser.Q(false);
			this.parser.tk("CacheContent=false");
			this.parser.tk("CheckPendingException=false");
			this.parser.tG(xml);
			return this.errorBuffer.P() == 0;
		}

		/// <summary>
		///  Called by the parser every time a start element is reached. Appends the
		///  element to the current path and starts capturing when the path is registered.
		///  <param name="ns"> the namespace</param>
		///  <param name="element"> the element name.</param>
		///  <param name="source"> the source.</param>
		///  <param name="canGetContents"> whether the contents can be read.</param>
		/// </summary>
		public virtual void OnStartElement(string ns, string element, string source, bool canGetContents)
		{
			element = this.StripPrefix(element);
			// The current path grows by "/" plus the name without its prefix for each start tag.
			// OnEndElement removes the same number of characters again.
			outputBuffer.oS("/");
			outputBuffer.oS(element);
			string currentTag = outputBuffer.ToString();
			foreach(string jumpTag in this.regionsOfInterest)
			{
				// Capturing starts as soon as any registered path matches, and the remaining paths
				// are not checked.
				if(StringHelper.n(jumpTag, currentTag))
				{
					this.isCapturing = true;
					return;
				}
			}
		}

		/// <summary>
		///  Called by the parser every time an end element is reached. Stores the captured
		///  contents for the current path and removes the element from the current path.
		///  <param name="ns"> the namespace</param>
		///  <param name="element"> the element name.</param>
		///  <param name="source"> the source.</param>
		///  <param name="canGetContents"> whether the contents can be read.</param>
		/// </summary>
		public virtual void OnEndElement(string ns, string element, string source, bool canGetContents)
		{
			// The prefix must be stripped here exactly as in OnStartElement, or the length removed
			// from the path would not match what was appended.
			element = this.StripPrefix(element);
			// Capturing ends at the first end tag after it started. When the captured element has
			// children, that is the first child's end tag.
			if(this.isCapturing)
			{
				try
				{
					string currentXpath = outputBuffer.ToString();
					if(this.capturedValues.ContainsKey(currentXpath))
					{
						// A path can be captured several times, so its values are stored in a list
						// in document order.
						this.capturedValues.Get(currentXpath).Add(captureBuffer.ToString());
					}
					else
					{
						TypedList<string> newValues = new TypedList<string>();
						newValues.Add(captureBuffer.ToString());
						capturedValues.Put(currentXpath, newValues);
					}
				}
				finally
				{
					// The flag and buffer are reset in finally, so a failure while storing still
					// leaves the writer ready for the next element.
					this.isCapturing = false;
					this.captureBuffer = new TextBuilder();
				}
			}
			// faster than creating new strings
			int n = outputBuffer.P() - (element.Length + 1);
			outputBuffer.O(n);
		}

		/// <summary>
		///  Called by the parser with the text value of the parsed element. 
		///  <param name="text"> the text.</param>
		/// </summary>
		public void OnCharacters(string text) 
		{
			if(this.isCapturing)
			{
				try
				{
					this.captureBuffer.oS(StringUtil2.oQ(text));
				}
				catch(Exception e)
				{
					// A failure here is recorded in errorBuffer instead of being thrown, and Parse
					// then returns false.
					this.errorBuffer.oS(StringUtil2.QA(e));
				}
			}
		}


		/// <summary>
		///  Called by the parser with a comment. 
		/// </summary>
		public void OnComment(string text)
		{
			
		}

		/// <summary>
		///  Called by the parser with the document type. 
		/// </summary>
		public void OnDocType(string text)
		{
		}

		/// <summary>
		///  Called by the parser with an entity reference. 
		/// </summary>
		public void OnEntityReference(int length, string text)
		{
		}

		/// <summary>
		///  Called by the parser with an attribute list. 
		/// </summary>
		public void OnAttributeList(string target, string[] args)
		{
		}

		/// <summary>
		///  Called by the parser with a EVDEFEN section. 
		/// </summary>
		public void OnEvdeFen(string text)
		{
		}

		/// <summary>
		///  Called by the parser with whitespace. 
		/// </summary>
		public void OnWhitespace(string text)
		{
		}

		/// <summary>
		///  Called by the parser with ignorable whitespace. 
		/// </summary>
		public void OnIgnorableWhitespace(string text)
		{
		}

		/// <summary>
		///  Called by the parser with an attribute of the parsed element. 
		///  <param name="name"> the attribute name.</param>
		///  <param name="value"> the attribute value.</param>
		/// </summary>
		public void OnAttribute(string name, string value)
		{
			if(this.isCapturing)
			{
				// While capturing, attribute values are appended to the same buffer as the text.
				this.captureBuffer.oS(value);
			}
		}

		/// <summary>
		///  Called by the parser with a processing instruction. 
		///  <param name="target"> the target.</param>
		///  <param name="data"> the data.</param>
		/// </summary>
		public void OnProcessingInstruction(string target, string data) 
		{
		}

		/// <summary>
		///   gets just the name, no namespace
		///   <param name="name"> the qualified name.</param>
		///   <returns> string</returns>
		/// </summary>
		protected internal string StripPrefix(string name)
		{
			// Only the part after the first ':' is kept. A name without a colon is returned
			// unchanged.
			int n = name.IndexOf(':');
			if(n > -1)
			{
				return StringHelper.Y(name, n + 1);
			}
			return name;
		}

		/// <summary>
		///  Used to check whether we are gathering contents at the 
		///  currently parsed element. 
		/// </summary>
		protected internal bool isCapturing;
		/// <summary>
		///  the parser
		/// </summary>
		protected internal XmlNavigator parser;
		/// <summary>
		///  the path of the current element
		/// </summary>
		protected internal TextBuilder outputBuffer = new TextBuilder();
		/// <summary>
		///  the contents captured at the current element
		/// </summary>
		protected internal TextBuilder captureBuffer = new TextBuilder();
		/// <summary>
		///  the errors raised while capturing
		/// </summary>
		protected internal TextBuilder errorBuffer = new TextBuilder();
		/// <summary>
		///  the paths whose contents are captured
		/// </summary>
		private TypedList<string> regionsOfInterest = new TypedList<string>();
		/// <summary>
		///  the captured contents for each path; a path can repeat, so each
		///  holds a list of values
		/// </summary>
		private TypedHashtable<string, TypedList<string>> capturedValues = new TypedHashtable<string, TypedList<string>>();
		/// <summary>
		///  the encoding used
		/// </summary>
		private string encoding = "utf-8";
	}

	/// <summary>
	///   Uses a stack to create an xml document with the xml path
	///   of a result set.
	/// </summary>
	internal class NodeStack
	{
		/// <summary>
		///  the stack of element scopes
		/// </summary>
		private TypedList<ElementScope> scopes;
		/// <summary>
		/// top is always the scope count minus one, so -1 means the stack is empty.
		/// </summary>
		private int top = -1;

		/// <summary>
		///   constructor
		/// </summary>
		public NodeStack()
		{
			this.scopes = new TypedList<ElementScope>();
			this.top = -1;
		}

		/// <summary>
		///   returns whether the stack is empty
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			return this.top < 0;
		}

		/// <summary>
		///   the number of entries on the stack
		/// </summary>
		/// <returns></returns>
		public int Size()
		{
			return this.top + 1;
		}

		/// <summary>
		///   Push method pushes the tag onto the stack.
		///   
		///   <param name="tag">the tag name</param>
		/// </summary>
		public void Push(string tag)
		{
			//tag name is the name of the name/value pair that is created
			//push the name/value pair onto the stack
			this.scopes.Add(new ElementScope(tag, this.allXPaths));
			this.top++;
		}

		/// <summary>
		/// closes the top scope and removes it from the stack
		/// </summary>
		public void Pop()
		{
			//have the top name/value pair remove the top one
			this.scopes.ItemAt(this.top).CloseNode();
			//remove the top name/value pair from the stack
			this.scopes.TakeAt(this.top);
			this.top--;
		}
		
		/// <summary>
		/// returns whether the top scope is empty
		/// </summary>
		/// <returns></returns>
		public bool IsCurrentEmpty()
		{
			if(this.top < 0)
			{
				// An empty stack reports false here, not true.
				return false;
			}
			bool isTrue = this.scopes.ItemAt(this.top).IsEmpty();
			return isTrue;
		}

		/// <summary>
		/// checks each scope of the stack for a given tag
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		public bool ContainsName(string tag)
		{
			// The loop runs to top inclusive, covering every scope from the bottom of the stack.
			for(int i = 0; i <= this.top; i++)
			{
				if(this.scopes.ItemAt(i).GetName().Equals(tag))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// returns the tag name of the top scope
		/// </summary>
		/// <returns></returns>
		public string CurrentName()
		{
			string tag = this.scopes.ItemAt(this.top).GetName();
			return tag;
		}

		/// <summary>
		/// returns the xml text of the top scope
		/// </summary>
		/// <returns></returns>
		public string CurrentElementText()
		{
			string currTag = this.scopes.ItemAt(this.top).ToString();
			return currTag;
		}

		/// <summary>
		/// adds a node to the scope at the given index
		/// </summary>
		/// <param name="value"></param>
		/// <param name="index"></param>
		public void AddTextAt(string value, int index)
		{
			this.scopes.ItemAt(index).AddNode(value);
		}

		/// <summary>
		///   adds a node to all the scopes in the current tree
		/// </summary>
		/// <param name="value"></param>
		public void AddTextToAll(string value)
		{
			for(int i = 0; i <= this.top; i++)
			{
				this.scopes.ItemAt(i).AddNode(value);
			}
		}

		/// <summary>
		///   leaves the tree so that the attributes of the tree node can be set
		/// </summary>
		public void ClearAllStates() 
		{
			// Each scope moves up one level. A scope already at its root is marked empty instead
			// of moving.
			for(int i = 0; i <= top; i++)
			{
				this.scopes.ItemAt(i).MoveUp();
			}
		}
		
		/// <summary>
		///   sets the attribute for all the scopes in the current tree
		///   
		///   <param name="name"></param>
		///   <param name="value"></param>
		/// </summary>
		public void AddAttributeToAll(string name, string value)
		{
			for(int i = 0; i <= this.top; i++)
			{
				this.scopes.ItemAt(i).AddAttribute(name, value);
			}
		}

		/// <summary>
		///   sets one specific attribute for a node of the current tree
		///   
		///   <param name="attributeName"></param>
		///   <param name="attributeValue"></param>
		///   <param name="index"></param>
		/// </summary>
		public void AddAttributeAt(string attributeName, string attributeValue, int index)
		{
			this.scopes.ItemAt(index).AddAttribute(attributeName, attributeValue);

		}

		/// <summary>
		///   sets the text data for the current tree
		///   
		///   <param name="innerText"></param>
		/// </summary>
		public void AppendToAll(string innerText)
		{
			for(int i = 0; i <= this.top; i++)
			{
				this.scopes.ItemAt(i).AddText(innerText);
			}

		}

		private bool allXPaths = true;
	}

	/// <summary>
	///  Holds one node tree of the stack.
	/// </summary>
	internal sealed class ElementScope
	{
		/// <summary>
		/// constructor
		/// </summary>
		public ElementScope()
		{
		}

		/// <summary>
		/// Constructor which sets the tag name and whether all xpaths are written.
		/// </summary>
		/// <param name="tag">A <c>String</c> the name of the root node of the tree</param>
		/// <param name="allXPaths">A <c>boolean</c> determines the if all xpaths are displayed</param>
		public ElementScope(string tag, bool allXPaths)
		{
			this.name = tag;
			this.allXPaths = allXPaths;
		}

		/// <summary>
		/// returns the tag name
		/// </summary>
		/// <returns> the tag name</returns>
		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// returns whether the scope is empty
		/// </summary>
		/// <returns> the empty flag</returns>
		public bool IsEmpty()
		{
			return this.empty;
		}

		/// <summary>
		/// Returns a <c>String</c> representation of the raw xml document
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			TextBuilder currTag = new TextBuilder();
			this.current.WriteNodeContent("", currTag, this.allXPaths);
			return currTag.ToString();
		}

		/// <summary>
		/// resets every node from the current one up to the root
		/// </summary>
		public void FinishNodes()
		{
			for(XmlElementNode node = this.current; node != null; node = node.GetParent())
			{
				node.Reset();
			}
			// This resets every node from the current one up to the root, then marks the scope
			// empty.
			this.empty = true;
		}

		/// <summary>
		/// Resets and drops the current node
		/// </summary>
		public void CloseNode()
		{
			if(this.current != null)
			{
				this.current.Reset();
			}
			this.current = null;
		}

		/// <summary>
		///  Adds a node with the given name below the current node and makes it current.
		/// </summary>
		/// <param name="tag">A <c>String</c> the name of the tag</param>
		public void AddNode(string tag)
		{
			if(this.current == null)
			{
				// The first node becomes the root and marks the scope as non-empty. Each later
				// node nests under the current one and becomes current itself.
				this.current = new XmlElementNode(tag);
				this.empty = false;
				return;
			}
			XmlElementNode newChildNode = new XmlElementNode(tag);
			newChildNode.SetParent(this.current);
			this.current.AddChild(newChildNode);
			this.current = newChildNode;
		}

		/// <summary>
		/// Moves to the parent of the current node
		/// </summary>
		public void MoveUp()
		{
			// At the root the current node stays in place and only the empty flag is set.
			if(this.current.GetParent() != null)
			{
				this.current = this.current.GetParent();
				return;
			}
			this.empty = true;
		}

		/// <summary>
		///  Adds an attribute to the current node.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void AddAttribute(string name, string value)
		{
			if(this.current != null)
			{
				this.current.AddAttribute(name, value);
			}
		}

		/// <summary>
		///  Sets the value of the current node.
		/// </summary>
		/// <param name="value"></param>
		public void AddText(string value)
		{
			if(this.current != null)
			{
				this.current.SetValue(value);
			}
		}

		/// <summary>
		/// the current node
		/// </summary>
		private XmlElementNode current;

		/// <summary>
		/// tag name
		/// </summary>
		private string name = "";
		/// <summary>
		/// empty flag
		/// </summary>
		private bool empty = true;
		/// <summary>
		/// write all xpaths
		/// </summary>
		private bool allXPaths = true;
	}

	/// <summary>
	///   Provides methods for deriving names from an xpath
	/// </summary>
	internal class PathHelper
	{
		/// <summary>
		///   <p>Returns the last part of the tag. This method just calls
		///   GetLocalNameWithSuffix without adding the child suffix</p>
		///   
		///   <param name="tag"> tag to refactor</param>
		///   <param name="attribute"> the text placed before the child suffix</param>
		///   <param name="preferChild"> if true we step back when the last part is the default</param>
		///   <returns> string</returns>
		/// </summary>
		public static string GetLocalName(string tag, string attribute, bool preferChild)
		{
			return PathHelper.GetLocalNameWithSuffix(tag, attribute, preferChild, false);
		}

		/// <summary>
		///   <p>Returns the last part of the tag, using the wildcard as the default value</p>
		///   
		///   <param name="tag"> tag to refactor</param>
		///   <param name="attribute"> the text placed before the child suffix</param>
		///   <param name="preferChild"> if true we step back when the last part is the default</param>
		///   <param name="addChild"> when true, we will add the "child" to the end part of tag </param>
		///   <returns> string</returns>
		/// </summary>
		public static string GetLocalNameWithSuffix(string tag, string attribute, bool preferChild, bool addChild)
		{
			return PathHelper.ResolveLocalName(tag, attribute, preferChild, addChild, PathHelper.Wildcard);
		}

		/// <summary>
		///   Returns the last part of the tag; when it equals the default value and
		///   preferChild is set, the part before it is used instead.
		///   
		///   <param name="tag"> tag to refactor</param>
		///   <param name="attribute"> the text placed before the child suffix</param>
		///   <param name="preferChild"> if true we step back when the last part is the default</param>
		///   <param name="addChild"> when true, we will add the "child" to the end part of tag </param>
		///   <param name="defaultName"> the default value of the last part</param>
		///   <returns> the resolved name</returns>
		/// </summary>
		public static string ResolveLocalName(string tag, string attribute, bool preferChild, bool addChild, string defaultName)
		{
			// get the last part
			int slash = tag.LastIndexOf('/');
			string name = StringHelper.Y(tag, slash + 1);

			// if the user prefers child tags and the current part is the DEFAULT
			// slide back
			if(preferChild && name.Equals(defaultName))
			{
				tag = StringHelper.e(tag, 0, slash);
				slash = tag.LastIndexOf('/');
				name = StringHelper.Y(tag, slash + 1);
				
				// add child
				if(addChild)
				{
					// The suffix is appended only after stepping back: the previous segment, then
					// the attribute text, then "child".
					name = name + attribute + "child";
				}
			}
			return name;
		}

		public static string Wildcard = "%";
	}

    /// <summary>
    /// Class providing the functionality to manipulate xpaths
    /// </summary>
    internal class XPathNode
    {
		/// <summary>
		/// Constructor which sets the node name of the
		/// xpath and the full xpath for the current tag.
		/// </summary>
		/// <param name="name">A <c>String</c> provides the name for the node</param>
		/// <param name="xpath">A <c>String</c> provides the full xpath for the current tag</param>
		public XPathNode(string name, string xpath) : this(name, xpath, (string) null)
		{
			
		}

		/// <summary>
		/// Constructor which sets the node name of the
		/// xpath, the full xpath for the current tag and a first value.
		/// </summary>
		/// <param name="name">A <c>String</c> provides the name for the node </param> 
		/// <param name="xpath">A <c>String</c> provides the full xpath for the current tag </param>
		/// <param name="value">A <c>String</c> the first value, if not null </param>
		public XPathNode(string name, string xpath, string value)
		{
			this.name = name;
			this.xpath = xpath;
			// A null value leaves the value list empty instead of adding a null entry.
			if(value != null)
			{
				this.values.Add(value);
			}
		}
		/// <summary>
		/// returns the node name 
		/// </summary>
		/// <returns> the node name </returns>
		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// returns the xpath 
		/// </summary>
		/// <returns> the xpath </returns>
		public string GetValue()
		{
			return this.xpath;
		}

		/// <summary>
		/// returns a list of values at the given xpath (it is in a list in case the tag repeats)
		/// </summary>
		/// <returns> a list containing the values at the given xpath</returns>
		public ItemList<string> GetTextValues()
		{
			return this.values;
		}

		/// <summary>
		/// Adds the value to the current xpath values 
		/// </summary>
		/// <param name="value"> the value to be added to the current xpath</param>
		public void AddText(string value)
		{
			if(this.scopeIndex >= 0)
			{
				//set the value on the topmost xpath tree
				this.scopes.ItemAt(this.scopeIndex).AddText(value);
				//if we only have one order specific xpath
				if(this.repeatCount == 1)
				{
					this.values.Add(value);
				}
				else
				{
					//a repeating tag, so we should get rid of other contents from previous rows
					this.ClearText();
				}
			}
			else
			{
				this.values.Add(value);
			}

		}

		/// <summary>
		/// Remove all the contents from the node. This will happen with non repeating tags
		/// under nodes that were repeating.
		/// </summary>
		public void ClearText()
		{
			this.values.Clear();
		}


		/// <summary>
		/// Returns the latest content value set for this node
		/// </summary>
		/// <returns> string</returns>
		public string GetText()
		{
			// Once a node has a tree, its text is read from the first tree, not from the flat
			// list.
			if(this.scopeIndex >= 0)
			{
				return this.scopes.ItemAt(0).ToString();
			}
			return this.values.hx(0);
		}

		/// <summary>
		/// Checks if there are Attributes associated with this node.
		/// </summary>
		/// <returns> boolean</returns>
		public bool HasNameValues()
		{
			return this.attributeNames != null;
		}

		/// <summary>
		/// Return the attributes associated with this node
		/// </summary>
		/// <returns> the attribute names</returns>
		public ItemList<string> GetNameValues()
		{
			return this.attributeNames;
		}

		/// <summary>
		/// Return the attributes' values associated with this node
		/// </summary>
		/// <returns> the attribute values</returns>
		public ItemList<string> GetValueList()
		{
			return this.attributeValues;
		}

		/// <summary>
		/// Adds an attribute and its value to the attribute and value list of this node
		/// </summary>
		/// <param name="attribute"> the name of the attribute</param>
		/// <param name="value"> the value of the attribute</param>
		public void AddNameValue(string attribute, string value)
		{
			if(this.attributeNames == null)
			{
				this.attributeNames = new ItemList<string>();
			}
			if(this.attributeValues == null)
			{
				this.attributeValues = new ItemList<string>();
			}
			if(this.scopeIndex >= 0)
			{
				this.scopes.ItemAt(this.scopeIndex).AddAttribute(attribute, value);
				//if we only have one order specific xpath
				if(this.repeatCount == 1)
				{
					this.attributeNames.Add(attribute);
					this.attributeValues.Add(value);
				}
			}
			else
			{
				this.attributeNames.Add(attribute);
				this.attributeValues.Add(value);
			}
		}

		/// <summary>
		/// Clears out the list of attributes and attribute values associated with this node
		/// </summary>
		public void ClearNameValues()
		{
			if(this.attributeNames != null)
			{
				this.attributeNames.Clear();
			}
			if(this.attributeValues != null)
			{
				this.attributeValues.Clear();
			}
			this.attributeNames = null;
			this.attributeValues = null;
		}

		/// <summary>
		/// Returns the parent of this node.
		/// </summary>
		/// <returns> the parent of this node.</returns>
		public XPathNode GetParent()
		{
			return this.parent;
		}

		/// <summary>
		/// Sets the parent of this node 
		/// </summary>
		/// <param name="parent"> the parent of this node</param>
		public void SetParent(XPathNode parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Check whether this node has any children in the tree 
		/// </summary>
		public bool HasChildren()
		{
			return this.children != null;
		}

		/// <summary>
		/// Returns the children under this node
		/// </summary>
		/// <returns> the children</returns>
		public TypedList<XPathNode> GetChildren()
		{
			return this.children;
		}

		/// <summary>
		/// Adds the node to the list of children of this node
		/// </summary>
		/// <param name="child"> the node to add as a child</param>
		public void AddChild(XPathNode child)
		{
			if(this.children == null)
			{
				this.children = new TypedList<XPathNode>();
				// Both collections are created together, so childNames is non-null whenever
				// children is.
				this.childNames = new TypedHashtable<string, int>();
			}
			//appending this as a child of myself 
			this.children.Add(child);
			//initialize a counter of occurrences of a child xpath within this xpath
			this.childNames.Put(child.GetName(), 0);
		}

		/// <summary>
		/// Checks whether the children contain a child with the sent in xpath
		/// </summary>
		/// <param name="xpath"> the xpath to check existance for in the children</param>
		public bool HasChildName(string xpath)
		{
			if(this.childNames == null)
			{
				return false;
			}
			return this.childNames.ContainsKey(xpath);
		}

		/// <summary>
		/// returns whether this node has been opened as a tree node.
		/// </summary>
		/// <returns> bool</returns>
		public bool IsIndexed()
		{
			return this.scopeIndex >= 0;
		}

		/// <summary>
		/// Adds an xpath tree to this node and makes it current
		/// </summary>
		/// <param name="elementName"></param>
		/// <param name="allXPaths"></param>
		public void Open(string elementName, bool allXPaths)
		{
			if(this.scopes == null)
			{
				this.scopes = new TypedList<ElementScope>();
			}
			this.scopes.Add(new ElementScope(elementName, allXPaths));
			// scopeIndex starts at -1, so the first Open makes it 0. Each Open also resets
			// repeatCount, so the next AddEntry sets it to 1.
			this.scopeIndex++;
			this.repeatCount = 0;
		}

		/// <summary>
		/// adds a node to the current xpath tree
		/// </summary>
		/// <param name="value"></param>
		public void AddEntry(string value)
		{
			this.scopes.ItemAt(this.scopeIndex).AddNode(value);
			//increment the counter of elements for this tree
			this.repeatCount++;
		}

		/// <summary>
		///  leaves the tree so that the attributes of the tree node can be set
		/// </summary>
		public void CloseEntry()
		{
			this.scopes.ItemAt(this.scopeIndex).MoveUp();
		}

		/// <summary>
		/// Clean method that is called to dereference the nodes from each other, this
		/// method is designed to facilitate garbage collection and flush out memory
		/// </summary>
		public void ResetNode()
		{
			this.name = "";
			this.xpath = "";
			this.values.Clear();
			if(this.scopes != null)
			{
				this.scopes.Clear();
			}
			this.scopes = null;
			//null out your parent
			this.parent = null;
			//if you have children invoke clean on them
			if(this.children != null)
			{
				// childNames is cleared before recursing; each child then clears its own data and
				// its parent link.
				this.childNames.Clear();
				this.childNames = null;
				foreach(XPathNode child in this.children)
				{
					child.ResetNode();
				}
			}
		}

		/// <summary>
		/// string containing the name of the xpath node
		/// </summary>
		private string name = "";

		/// <summary>
		/// the full xpath of the node
		/// </summary>
		private string xpath = "";

		/// <summary>
		/// string list of the values for the xpath
		/// </summary>
		private ItemList<string> values = new ItemList<string>();

		/// <summary>
		/// the xpath trees which hold the values
		/// </summary>
		private TypedList<ElementScope> scopes;

		/// <summary>
		/// the index of the current xpath tree
	    /// default to -1
		/// </summary>
		private int scopeIndex = -1;

		/// <summary>
		/// string list that list the attributes of the xpath
		/// </summary>
		private ItemList<string> attributeNames;

		/// <summary>
		/// string list that contains the values of the attributes of the xpath
		/// </summary>
		private ItemList<string> attributeValues;

		/// <summary>
		/// xpath node that conatins the parent xpath
		/// </summary>
		private XPathNode parent;

		/// <summary>
		/// list of children of the xpath
		/// </summary>
		private TypedList<XPathNode> children;

		/// <summary>
		/// dictionary of the names of the children of this xpath
		/// </summary>
		private TypedHashtable<string, int> childNames;

		/// <summary>
		/// the counter of the elements added for an xpath that has order specific search criteria
		/// </summary>
		internal int repeatCount;
    }

	/// <summary>
	/// Builds trees of xpath nodes, tracking which xpaths repeat so that their
	/// values are merged into the right node.
	/// </summary>
	internal partial class XPathTreeBuilder
	{
		/// <summary>
		/// Passing a dictionary makes the new builder share it by reference. Child builders created
		/// by AddChildBuilder therefore see and change the same per-xpath states as their parent,
		/// while nodeStates stays per builder.
		/// </summary>
		private XPathTreeBuilder(bool allXPaths, TypedHashtable<string, int> nameIndices)
		{
			this.allXPaths = allXPaths;
			if(nameIndices != null)
			{
				this.nameIndices = nameIndices;
			}
		}

		/// <summary>
		/// returns the parent of the current builder
		/// </summary>
		/// <returns> returns the parent of the current instance</returns>
		public XPathTreeBuilder GetParentBuilder()
		{
			return this.parentBuilder;
		}

		/// <summary>
		/// sets the parent of the builder 
		/// </summary>
		/// <param name="parent"> the parent of the current instance</param>
		public void SetParentBuilder(XPathTreeBuilder parent)
		{
			this.parentBuilder = parent;
		}

		/// <summary>
		/// returns whether we have children under this builder
		/// </summary>
		/// <returns> boolean</returns>
		public bool HasChildBuilders()
		{
			return this.childBuilders != null;
		}
		
		/// <summary>
		/// creates a child builder rooted at the given xpath and adds it to the children
		/// </summary>
		/// <returns> the new child builder</returns>
		public XPathTreeBuilder AddChildBuilder(string name, string xpath)
		{
			// The child shares this builder's allXPaths flag and its nameIndices dictionary.
			XPathTreeBuilder newChild = new XPathTreeBuilder(this.allXPaths, this.nameIndices);
			newChild.rootNode = new XPathNode(name, xpath);
			newChild.SetCurrentName(name);
			newChild.SetParentBuilder(this);
			if(this.childBuilders == null)
			{
				this.childBuilders = new TypedList<XPathTreeBuilder>(); 
			}
			this.childBuilders.Add(newChild);
			return newChild;
		}
		
		/// <summary>
		/// returns the children of the current builder
		/// </summary>
		/// <returns> the child builders</returns>
		public TypedList<XPathTreeBuilder> GetChildBuilders()
		{
			return this.childBuilders;
		}

		/// <summary>
		/// returns the moniker of the current builder
		/// </summary>
		/// <returns> String</returns>
		public string GetCurrentName()
		{
			return this.currentName;
		}

		/// <summary>
		/// sets the moniker of the current builder
		/// 
		/// <param name="name"> the moniker of the current instance</param>
		/// </summary>
		public void SetCurrentName(string name)
		{
			this.currentName = name;
		}

		/// <summary>
		/// returns a dictionary that contains state for each xpath in this tree telling
		/// whether the element has already been set in the current row
		/// </summary>
		/// <returns> returns a dictionary</returns>
		public TypedHashtable<string, int> GetNameIndices()
		{
			return this.nameIndices;
		}

		/// <summary>
		/// returns the number of top level nodes in this tree
		/// </summary>
		/// <returns> the number of nodes</returns>
		public int GetNodeCount()
		{
			if(this.nodes != null)
			{
				return this.nodes.GetCount();
			}
			return 0;
		}

		/// <summary>
		/// returns the root of the tree
		/// </summary>
		/// <returns> the root node</returns>
		public XPathNode GetRootNode()
		{
			return this.rootNode;
		}

		/// <summary>
		/// returns the list of top level nodes
		/// </summary>
		/// <returns> the nodes</returns>
		public TypedList<XPathNode> GetNodeList()
		{
			return this.nodes;
		}

		/// <summary>
		/// returns the top level node at a given index
		/// </summary>
		/// <returns> the node</returns>
		public XPathNode GetNodeAt(int index)
		{
			return this.nodes.ItemAt(index);
		}

		/// <summary>
		///   Called when a start tag is reached. Determines whether the xpath repeats,
		///   adds a new node for it below the current node and makes it current.
		///
		///   <param name="xpath"> the xpath of the element.</param>
		///   <param name="value"> the value for the element.</param>
		/// </summary>
		public void StartNode(string xpath, string value)
		{
			// Starts at -1 but is always overwritten below, either with the state shared across
			// builders or with MatchNone for an xpath seen for the first time.
			int nELLFLAG = -1;

			//set the defaults 
			if(this.nameIndices.ContainsKey(xpath))
			{
				nELLFLAG = this.nameIndices.Get(xpath);
			}
			else
			{
				nELLFLAG = XPathTreeBuilder.MatchNone;
				this.nameIndices.Put(xpath, XPathTreeBuilder.MatchNone);
			}
			// The constants are ordered (MatchNone 0 < MatchShifted 1 < MatchReplaced 2), so this
			// branch runs only when the xpath was already started in this builder and the shared
			// state has not moved past the local one. That means the element is repeating within
			// the current row.
			if(this.nodeStates.ContainsKey(xpath) && nELLFLAG <= this.nodeStates.Get(xpath))
			{
				if(this.nodeStates.Get(xpath) == XPathTreeBuilder.MatchNone)
				{
					// A second occurrence of an xpath that was still MatchNone turns the earlier
					// node into a tree node. The parent builder's list is also searched, because
					// that node may have been added there.
					if(this.PromoteNode(this.nodes, xpath))
					{
						//found it on the childlist of my parent
						XPathTreeBuilder grandpa = GetParentBuilder();
						if(grandpa != null)
						{
							this.PromoteNode(grandpa.GetNodeList(), xpath);
						}
						nELLFLAG = XPathTreeBuilder.MatchReplaced;
						this.nameIndices.Put(xpath, XPathTreeBuilder.MatchReplaced);
						this.nodeStates.Put(xpath, XPathTreeBuilder.MatchReplaced);
					}
				}
				else
				{
					// When an already shifted xpath starts again at top level, or under a node
					// that already holds it as a child, it becomes MatchReplaced. The new node
					// then gets its own tree further down.
					if(this.currentNode == null || this.currentNode.HasChildName(xpath))
					{
						nELLFLAG = XPathTreeBuilder.MatchReplaced;
						this.nameIndices.Put(xpath, XPathTreeBuilder.MatchReplaced);
						this.nodeStates.Put(xpath, XPathTreeBuilder.MatchReplaced);
					}
				}
			}
			else
			{
				// This is the first time the xpath is seen in this builder, so the local state
				// only copies the shared state.
				this.nodeStates.Put(xpath, nELLFLAG);
			}
			//the current node repeats when it was not matched before
			if(this.currentNode != null && 
				this.nodeStates.ContainsKey(this.currentNode.GetName()) &&
				this.nodeStates.Get(this.currentNode.GetName()) == XPathTreeBuilder.MatchNone)
			{
				// The current node gets a child while it is still MatchNone, so it is marked
				// MatchShifted both locally and in the shared dictionary.
				this.nameIndices.Put(this.currentNode.GetName(), XPathTreeBuilder.MatchShifted);
				this.nodeStates.Put(this.currentNode.GetName(), XPathTreeBuilder.MatchShifted);
			}

			// Nodes here are built as (xpath, value), so the node's name holds the xpath and
			// GetValue returns the element value, not an xpath.
			XPathNode newNode = new XPathNode(xpath, value);
			// A replaced xpath opens its tree immediately and records its value as the first
			// entry. After that, repeatCount is 1.
			if(nELLFLAG == XPathTreeBuilder.MatchReplaced)
			{
				newNode.Open(xpath, this.allXPaths);
				newNode.AddEntry(value);
			}

			if(this.currentNode == null)
			{
				if(this.nodes == null)
				{
					this.nodes = new TypedList<XPathNode>();
				}
				this.nodes.Add(newNode);
				this.currentNode = newNode;
				return;
			}
			//append to the current node
			this.currentNode.AddChild(newNode);
			//tell the new node it needs to set his parent to the current node
			newNode.SetParent(this.currentNode);
			// A node that gets its first child becomes a tree node here. Its own value is added as
			// the root entry so the child entries nest below it.
			if(!this.currentNode.IsIndexed())
			{
				//the current node is not a tree node, as a result it never had a call to add xpath
				//we need to merge the contents of a non tree node into itself
				this.currentNode.Open(this.currentNode.GetName(), this.allXPaths);
				this.currentNode.AddEntry(this.currentNode.GetValue());
				//if we have attributes, they are all of the form that must be upmerged, so we
				//do 2 things, we clear this node of the attributes and reset the attribute values to the
				//topmost value
				if(this.currentNode.HasNameValues())
				{
					//this node has attributes
					string[] attrs = (string[]) this.currentNode.GetNameValues().n().Clone();
					string[] attrVals = (string[]) this.currentNode.GetValueList().n().Clone();
					this.currentNode.ClearNameValues();
					for(int x = 0; x < attrs.Length; x++)
					{
						this.currentNode.AddNameValue(attrs[x], attrVals[x]);
					}
				}
			}
			// Each AddEntry increments repeatCount. Once it passes 1, later AddText and
			// AddNameValue calls on this node update only the tree, and AddText also clears the
			// flat value list.
			this.currentNode.AddEntry(value);
			// Every ancestor also receives the entry, so each tree up the chain holds the full
			// nested path down to the new element.
			for(XPathNode newParent = this.currentNode.GetParent(); newParent != null; newParent = newParent.GetParent())
			{
				newParent.AddEntry(value);
			}
			//set the new node to be the current one
			this.currentNode = newNode;
		}

		/// <summary>
		/// sets an attribute on the current node in this tree and on its parents.
		/// </summary>
		/// <param name="name"> String name of the attribute</param>
		/// <param name="value"> String value of the attribute</param>
		public void AddValue(string name, string value)
		{
			//if there is no current node, write it off the root
			if(this.currentNode == null)
			{
				// With no current node, the attribute goes to the root node. A builder created
				// without AddChildBuilder has no root, and the attribute is then dropped.
				if(this.rootNode != null)
				{
					this.rootNode.AddNameValue(name, value);
				}
				return;
			}
			this.currentNode.AddNameValue(name, value);
			for(XPathNode par = this.currentNode.GetParent(); par != null; par = par.GetParent())
			{
				par.AddNameValue(name, value);
			}
		}

		/// <summary>
		/// called to set the value for the node when we encounter the endTag
		/// </summary>
		/// <param name="name"> String name of the element</param>
		/// <param name="value"> String value of the element</param>
		public void EndNode(string name, string value)
		{
			//when you get an end tag
			//append to the parents
			//set the hierarchy
			if(this.currentNode == null)
			{
				// An end tag with no open node is ignored.
				return;
			}
			// The text goes to the current node first and then to each ancestor. CloseEntry moves
			// each ancestor's tree back up one level, which keeps its depth in step with the
			// element just closed.
			this.currentNode.AddText(value);
			for(XPathNode par = this.currentNode.GetParent(); par != null; par = par.GetParent())
			{
				par.AddText(value);
				par.CloseEntry();
			}
			//move the current node up
			this.currentNode = this.currentNode.GetParent();
		}

		/// <summary>
		/// cleans up all its members to be garbage collected
		/// </summary>
		public void ResetBuilder()
		{
			this.parentBuilder = null;
			// nameIndices is left intact because it may be shared with other builders; only
			// ResetAll clears it.
			this.nodeStates.Clear();
			this.currentNode = null;
			if(this.childBuilders != null)
			{
				foreach(XPathTreeBuilder child in this.childBuilders)
				{
					child.ResetBuilder();
				}
				this.childBuilders.Clear();
				this.childBuilders = null;
			}
			if(this.nodes != null)
			{
				foreach(XPathNode treenode in this.nodes)
				{
					treenode.ResetNode();
				}
				this.nodes.Clear();
				this.nodes = null;
			}
		}

		public void ResetAll()
		{
			this.ResetBuilder();
			// This clears the shared dictionary as well, which affects every builder that holds a
			// reference to it.
			this.nameIndices.Clear();
		}

		/// <summary>
		/// searches the list, and the children of nodes whose name starts the xpath, for a
		/// node with the given xpath and turns it into a tree node holding its contents.
		/// </summary>
		/// <param name="nodeList"> the nodes to search.</param>
		/// <param name="xpath"> the xpath to look for.</param>
		private bool PromoteNode(TypedList<XPathNode> nodeList, string xpath)
		{
			if(nodeList == null)
			{
				return false;
			}
			// The list is searched from its last entry, so the most recently added node wins. The
			// search descends only into the first node (from the end) whose name is a prefix of
			// the xpath. If that branch has no match, the result is false and earlier nodes are
			// not tried.
			for(int e = nodeList.GetCount() - 1; e >= 0; e--)
			{
				XPathNode newParent = nodeList.ItemAt(e);

				if(newParent.GetName().Equals(xpath))
				{
					// The text is read before Open, because GetText switches to reading the first
					// tree once the node has one.
					string newContents = newParent.GetText();
					newParent.Open(xpath, this.allXPaths);
					newParent.AddEntry(newParent.GetValue());
					newParent.AddText(newContents);
					//if we have attributes, they are all of the form that must be upmerged, so we
					//do 2 things, we clear this node of the attributes and reset the attribute values to the
					//topmost value
					if(newParent.HasNameValues())
					{
						//this node has attributes
						string[] attrs = (string[]) newParent.GetNameValues().n().Clone();
						string[] attrVals = (string[]) newParent.GetValueList().n().Clone();
						newParent.ClearNameValues();
						for(int x = 0; x < attrs.Length; x++)
						{
							newParent.AddNameValue(attrs[x], attrVals[x]);
						}
					}
					//move up in the tree of the node
					newParent.CloseEntry();
					return true;
				}
				else if(xpath.StartsWith(newParent.GetName()))
				{
					return this.PromoteNode(newParent.GetChildren(), xpath);
				}
			}
			return false;
		}

		/// <summary>
		/// passed to the xpath trees of the nodes
		/// </summary>
		private bool allXPaths = true;
		/// <summary>
		/// points to the current treenode we are parsing
		/// </summary>
		private XPathNode currentNode;

		/// <summary>
		/// the child builders
		/// </summary>
		private TypedList<XPathTreeBuilder> childBuilders;

		/// <summary>
		/// the moniker of the builder
		/// </summary>
		private string currentName = "";

        /// <summary>
        /// contains state for each xpath in this tree telling
        /// whether the element has already been set in the current row;
        /// shared with the child builders
        /// </summary>
        private TypedHashtable<string, int> nameIndices = new TypedHashtable<string, int>();

		/// <summary>
		/// contains the state of each xpath worked with in the current tree
		/// </summary>
		private TypedHashtable<string, int> nodeStates = new TypedHashtable<string, int>();

		/// <summary>
		/// These values are compared by order at the start of StartNode, so renumbering them would
		/// change which xpaths count as repeating.
		/// </summary>
		public static readonly int MatchNone = 0;
		public static readonly int MatchShifted = 1;
		public static readonly int MatchReplaced = 2;

		/// <summary>
		/// points to the root of the current tree
		/// </summary>
		private XPathNode rootNode;

		/// <summary>
		/// the top level nodes of the tree
		/// </summary>
		private TypedList<XPathNode> nodes;

		private XPathTreeBuilder parentBuilder;
	}
}
