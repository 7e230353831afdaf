/*
 * Reads markup one character at a time through a numbered state machine in Step. It turns
 * character data, entities, tags, attributes, comments, declarations, doctypes and bracketed
 * sections into callbacks on an optional event sink. WriteString and ProcessChar feed the
 * characters, while FlushText decides when gathered text is reported and how. In xmlMode, element
 * names are resolved through a stack of per-element namespace scopes and NameTable, and end tags
 * are checked against the open elements. With buildTree, an element tree is built that SelectNode
 * and TrySelectNode walk by slash-separated paths, and ResetDocument clears the per-document state
 * between parses.
 */
using System;

namespace SqlFunctions
{
	/// @exclude 
	internal sealed partial class MarkupParser2 : MarkupReaderBase
	{
		/// <summary>
		/// Current state number of Step: 0 is character data, 8 whitespace after a tag, 1 and 2
		/// follow '&lt;', 3 to 7, 11 and 12 are attributes, 13, 29 and 18 are close tags, 14 to 17
		/// are entities, and 19 to 31 are comments, declarations, doctypes and bracketed sections.
		/// </summary>
		private int state;
		/// <summary>
		/// The character handled by the previous Step call; states test it to recognise
		/// two-character endings such as "/&gt;", "?&gt;", "]&gt;" and "--".
		/// </summary>
		private char lastChar;
		/// <summary>
		/// The character before lastChar, needed only to recognise the three-character ending
		/// "]]&gt;".
		/// </summary>
		private char previousChar;
		/// <summary>
		/// Gathers character data and whitespace until FlushText reports it; in state 24 it holds
		/// the body of a bracketed section instead.
		/// </summary>
		private TextBuilder textBuffer;
		/// <summary>
		/// Holds the entity name after '&amp;', including any '#', until the first character that
		/// is neither a name character nor '#'.
		/// </summary>
		private TextBuilder entityBuffer;
		/// <summary>
		/// Shared by the tag states: it holds the tag name, then each attribute name, then each
		/// attribute value, and also comment, declaration and doctype text.
		/// </summary>
		private TextBuilder nameBuffer;
		/// <summary>
		/// Replacement text of the last entity; OnEntityReference lets the sink replace it before
		/// it is used.
		/// </summary>
		private TextBuilder entityValue;
		/// <summary>
		/// While non-null, every input character is copied here, entities in text and in
		/// single-quoted values are kept as written, and a comment is reported at its closing
		/// '&gt;' instead of at "--".
		/// </summary>
		private TextBuilder captureBuffer;
		/// <summary>
		/// While non-null, receives every input character before it is parsed; GetCachedContent
		/// reads ranges from it.
		/// </summary>
		protected internal TextBuilder ContentCache;
		private string tagName;
		private string attributeName;
		/// <summary>
		/// Enables namespace resolution, the end-tag balance check and the errors for malformed
		/// close tags and for '&gt;' directly after '='; SetBuildTree(true) switches it on.
		/// </summary>
		private bool xmlMode;
		private bool buildTree;
		private bool htmlComments;
		/// <summary>
		/// Raw names of the elements opened in xmlMode, innermost last; EndElement requires the
		/// closing name to equal the last one.
		/// </summary>
		protected internal ObjectList OpenElements;
		/// <summary>
		/// One slot per open tag, pushed by BeginTag and popped by EndElement; a slot stays null
		/// until that tag declares a namespace.
		/// </summary>
		protected internal ObjectList NamespaceStack;
		/// <summary>
		/// Namespace declarations gathered for the next element; in tree mode StartElement hands
		/// the list to the new node and starts a fresh one.
		/// </summary>
		protected internal ObjectList NamespaceDecls;
		/// <summary>
		/// Attributes of the tag being parsed; StartElement replaces it with a new list, and
		/// TrySelectNode points it at the selected node's attributes.
		/// </summary>
		protected internal ObjectList CurrentAttributes;
		/// <summary>
		/// In tree mode, the innermost open element node; EndElement moves it back to its parent
		/// when there is one.
		/// </summary>
		protected internal ElementNode CurrentNode;
		/// <summary>
		/// Node chosen by the last successful TrySelectNode; relative paths in SelectNode start
		/// here.
		/// </summary>
		protected internal ElementNode SelectedNode;

		/// <summary>
		/// Set to the empty entry by ResetState and looked up again for the empty prefix after
		/// every end tag.
		/// </summary>
		private NamespaceEntry defaultNamespace;

		private bool inScript;
		private bool preserveWhitespace;
		private bool errorOnEmptyAttr;
		/// <summary>
		/// Count of characters processed; it is incremented before Step, so inside Step the current
		/// character's zero-based index is Position - 1.
		/// </summary>
		internal int Position = 0;
		/// <summary>
		/// Zero-based index of the '&lt;' that opened the current tag, stored on tree nodes and
		/// used by EndElement.
		/// </summary>
		private int tagStart;
		/// <summary>
		/// Receives all callbacks; null when the constructor's sink does not implement
		/// IMarkupEventSink.
		/// </summary>
		private IMarkupEventSink eventSink;

		/// <summary>
		/// Cache of resolved names, keyed by the raw name and, when the namespace URI is non-empty,
		/// also by raw name + ":" + URI.
		/// </summary>
		protected internal SynchronizedHashtable NameTable = new SynchronizedHashtable();

		/// <summary>
		/// When true, namespace declarations are also recorded in NamespaceDecls as well as in the
		/// scope stack.
		/// </summary>
		private bool trackNamespaceDecls = true;

		/// <summary>
		/// Entry with empty URI and prefix, restored as defaultNamespace on every reset.
		/// </summary>
		private NamespaceEntry emptyNamespace = new NamespaceEntry("", "");

		/// <summary>
		/// Path of the last successful TrySelectNode, replaced by node.u() when resolveXPathOnSet
		/// is set.
		/// </summary>
		private string selectedPath = "";
		private bool resolveXPathOnSet = true;
		/// <summary>
		/// Extra characters accepted by IsNameChar beyond the built-in ranges; IsNameStartChar does
		/// not consult them.
		/// </summary>
		private string extraNameChars = "";
		/// <summary>
		/// Extra characters treated as whitespace by IsXmlWhitespace.
		/// </summary>
		private string extraWhitespaceChars = "";

		// Bit 1: ignore bad attribute prefixes; bit 2: ignore bad element prefixes.
		private int prefixOptions = 3;
		/// <summary>
		/// When true, a newline in character data makes FlushText(3) report the line's text at once
		/// instead of waiting for the next tag.
		/// </summary>
		private bool flushOnNewline = true;

		internal int ExtraCounter;
		internal int ExtraIndex;

		// When set, a pending exception is checked after every character.
		private bool checkPendingException = true;

		/// <summary>
		/// Starts at 1 and is incremented for every '\n' in ProcessChar; tree nodes take its value
		/// when created.
		/// </summary>
		internal int LineNumber = 1;

		internal string StringDataLabel = "string-data";

		internal string PendingText = "";

		/// <summary>
		/// When non-empty, only tag names starting with one of these entries are parsed as tags;
		/// all others are kept as text.
		/// </summary>
		private TypedList<string> rawTextTags = new TypedList<string>();

		/// <summary>
		/// A sink that does not implement IMarkupEventSink is dropped, so every On* callback then
		/// does nothing.
		/// </summary>
		public MarkupParser2(object sink, object config) : base(config)
		{
			if (sink is IMarkupEventSink)
			{
				eventSink = (IMarkupEventSink) sink;
			}
			Init();
		}

		/// <summary>
		/// Each recognised option name either returns its current value as text when option.X()
		/// holds or stores a new value and returns ""; unmatched names go to base.ReadOption.
		/// </summary>
		protected internal override string ReadOption(IOptionReader option)
		{
			if (option.O("IgnoreBadAttributePrefixes"))
			{
				if (option.X())
				{
					return GetIgnoreBadAttributePrefixes().ToString() ?? "";
				}
				else
				{
					SetIgnoreBadAttributePrefixes(option.r());
				}
			}
			else if (option.O("IgnoreBadElementPrefixes"))
			{
				if (option.X())
				{
					return GetIgnoreBadElementPrefixes().ToString() ?? "";
				}
				else
				{
					SetIgnoreBadElementPrefixes(option.r());
				}
			}
			else if (option.O("CacheContent"))
			{
				if (option.X())
				{
					return HasCache().ToString() ?? "";
				}
				else
				{
					// Unlike EnableCache, this path always allocates a new 65536-capacity builder,
					// discarding any content already cached.
					EnableLargeCache(option.r());
				}
			}
			else if (option.O("HTMLComments"))
			{
				if (option.X())
				{
					return htmlComments.ToString() ?? "";
				}
				else
				{
					htmlComments = option.r();
				}
			}
			else if (option.O("ResolveXPathOnSet"))
			{
				if (option.X())
				{
					return resolveXPathOnSet.ToString() ?? "";
				}
				else
				{
					resolveXPathOnSet = option.r();
				}
			}
			else if (option.O("CustomNamespace"))
			{
				if (option.X())
				{
					return ""; // Write-only property.
				}
				else
				{
					// The value must contain a ':'; a value without one is ignored by
					// AddNamespaceDeclaration.
					AddNamespaceDeclaration(option.s());
				}
			}
			else if (option.O("PreserveWhitespace"))
			{
				if (option.X())
				{
					return preserveWhitespace.ToString() ?? "";
				}
				else
				{
					preserveWhitespace = option.r();
				}
			}
			else if (option.O("ErrorOnEmptyAttr"))
			{
				if (option.X())
				{
					return errorOnEmptyAttr.ToString() ?? "";
				}
				else
				{
					errorOnEmptyAttr = option.r();
				}
			}
			else if (option.O("HasXPath") && !option.X())
			{
				// HasXPath is handled here only when option.X() is false; otherwise it falls
				// through the remaining names to base.ReadOption.
				return SelectExists(option.s()).ToString() ?? "";
			}
			else if (option.O("CheckPendingException"))
			{
				if (option.X())
				{
					return checkPendingException.ToString() ?? "";
				}
				else
				{
					checkPendingException = option.r();
				}
			}
			else
			{
				return base.ReadOption(option);
			}
			return "";
		}

		/// <summary>
		/// Enabling again keeps an existing cache and its content; disabling drops it.
		/// </summary>
		public void EnableCache(bool enable)
		{
			if (enable && ContentCache == null)
			{
				ContentCache = new TextBuilder();
			}
			else if (!enable)
			{
				ContentCache = null;
			}
		}

		public void AddNamespaceDeclaration(string declaration)
		{

			// A declaration with no ':' adds nothing, because everything below depends on
			// separator being found.
			int separator = declaration.IndexOf(":");
			if (separator > -1)
			{
				string prefix = StringHelper.e(declaration, 0, separator);
				string uri = StringHelper.Y(declaration, separator + 1);
				NamespaceEntry entry = new NamespaceEntry(uri, prefix);
				if (trackNamespaceDecls)
				{
					NamespaceDecls.Add(entry);
				}
				// The branch depends on NameTable: in the first, cached names with this prefix and
				// an empty namespace URI take the new URI; in the second, the entry goes into the
				// innermost namespace scope, creating one if the stack is empty.
				if (DictionaryAccess.m(NameTable) > 0)
				{
					ItemEnumerator keys = StringUtil2.QI(NameTable);
					while (keys.HasMore())
					{
						string key = (string) keys.Read();
						ResolvedName name = (ResolvedName) DictionaryAccess.c(NameTable, key);
						if (name.Prefix.Equals(prefix) && name.NamespaceUri.Equals(""))
						{
							name.NamespaceUri = uri;
						}
					}
				}
				else
				{
					if (this.NamespaceStack.GetCount() == 0)
					{
						this.NamespaceStack.Add(null);
					}
					int last = this.NamespaceStack.GetCount() - 1;
					ObjectList scope= (ObjectList)this.NamespaceStack.Fetch(last);
					if (scope == null)
					{
						scope= new ObjectList();
						this.NamespaceStack.SetAt(scope,last);
					}
					scope.Add(entry);
				}
			}
		}

		public void SetIgnoreBadAttributePrefixes(bool ignore)
		{
			// Causes bad attribute prefixes to be omitted from attribute namespaces, 
			// which makes the invalid prefixed attribute act as invalid too!
			if (ignore)
			{
				// Bit 1 of prefixOptions; for example, the default 3 becomes 2 when this is turned
				// off, leaving bit 2 untouched.
				prefixOptions = prefixOptions | 1; // Ignore bad attribute prefixes
			}
			else
			{
				prefixOptions = prefixOptions & ~1; // strict behavior
			}
		}

		public bool GetIgnoreBadAttributePrefixes()
		{
			return ((prefixOptions & 1) != 0); // Ignore bad attribute prefixes
		}

		public void SetIgnoreBadElementPrefixes(bool ignore)
		{
			// Causes bad element prefixes to be omitted from element namespaces.
			if (ignore)
			{
				// Bit 2 of prefixOptions; for example, 1 | 2 gives 3, and 3 & ~2 gives 1.
				prefixOptions = prefixOptions | 2; // Ignore bad element prefixes
			}
			else
			{
				prefixOptions = prefixOptions & ~2; // strict behavior
			}
		}

		public bool GetIgnoreBadElementPrefixes()
		{
			return ((prefixOptions & 2) != 0); // Ignore bad element prefixes
		}
		public bool HasCapture()
		{
			return captureBuffer != null;
		}

		/// <summary>
		/// Buffers and lists are created before ResetState, which works on them and needs them to
		/// exist.
		/// </summary>
		private void Init()
		{
			textBuffer = new TextBuilder();
			entityBuffer = new TextBuilder(16);
			nameBuffer = new TextBuilder(16);
			entityValue = new TextBuilder(16);
			OpenElements = new ObjectList();
			this.NamespaceStack = new ObjectList();
			CurrentAttributes = new ObjectList();
			NamespaceDecls = new ObjectList();
			ResetState();
		}

		/// <summary>
		/// Clears all per-document parse state; options, NameTable, rawTextTags, LineNumber and the
		/// sink are kept.
		/// </summary>
		private void ResetState()
		{
			state = 0;
			lastChar = ' ';
			previousChar = ' ';
			inScript = false;
	
			textBuffer.n(0);
			entityBuffer.n(0);
			nameBuffer.n(0);
			entityValue.n(0);
			tagName = "";
			attributeName = "";
			Position = 0;
			tagStart = 0;
			this.OpenElements.Clear();
			this.NamespaceStack.Clear();
	
			CurrentNode = null;
			SelectedNode = null;
	
			CurrentAttributes.Clear();
			NamespaceDecls.Clear();
			defaultNamespace = this.emptyNamespace;

			if(ContentCache != null)
			{
				ContentCache.n(0);
			}
			if(captureBuffer != null)
			{
				captureBuffer.n(0);
			}
		}

		public void Reset()
		{
			ResetDocument();
		}

		public void EnableLargeCache(bool enable)
		{
			// Always allocates a new builder when enabling, so content cached so far is lost.
			ContentCache = enable?new TextBuilder(65536):null;
		}

		public bool HasCache()
		{
			return ContentCache != null;
		}

		internal void AddAttribute(string localName,string namespaceUri,string prefix,string value)
		{
			CurrentAttributes.Add(new ConfigAttribute(localName,namespaceUri,prefix,value));
		}

		public int GetNamespaceDeclarationCount()
		{
			return NamespaceDecls.GetCount();
		}

		public void SetBuildTree(bool enable)
		{
			// Enabling the tree also forces xmlMode on; disabling it leaves xmlMode as it was.
			buildTree = enable;
			if(enable)
			{
				xmlMode = true;
			}
		}

		public void WriteString(string text)
		{
			// Characters are fed in order, so an exception from the parser leaves the state after
			// the last character handled.
			for(int length= text.Length,index=0;index < length;index++) ProcessChar(text[index]);
		}

		public void ResetDocument()
		{
			// Pending text is reported as ordinary characters before the state is cleared, so the
			// sink still receives the trailing text of the document.
			FlushText(0);
			ResetState();
			selectedPath = "";
			i(null);
		}

		public string GetCachedContent(int start, int end)
		{
			return ByteCodec.j(ContentCache,start,end);
		}

		public string GetSelectedInnerText()
		{
			// With no selection, the result is an empty string, not null.
			if(SelectedNode == null)
			{
				return "";
			}
			return SelectedNode.T();
		}

		public string GetSelectedRawValue()
		{
			if(SelectedNode == null)
			{
				return "";
			}
			return SelectedNode.S.ToString();
		}

		public bool SelectExists(string path)
		{
			// Null, empty and "." never match, and no tree means no match; unlike TrySelectNode
			// this neither throws nor changes the selection.
			if(path == null || path.Equals("") || path.Equals("."))
			{
				return false;
			}
			if(CurrentNode == null)
			{
				return false;
			}

			return SelectNode(path) != null;
		}

		public ElementNode SelectNode(string path)
		{
			// A leading '/' makes the path absolute, so it starts from CurrentNode; a relative
			// path starts from SelectedNode when one is set. When no step token is found, the
			// start node itself is returned.
			bool absolute = false;
			if(path.StartsWith("/"))
			{
				absolute = true;
				path = StringHelper.Y(path,1);
			}
			ElementNode node = null;
			if(absolute || SelectedNode == null)
			{
				node = CurrentNode;
			}
			else
			{
				node = SelectedNode;
			}
			DelimitedTokenizer steps = new DelimitedTokenizer(path,"/");
			if(steps.HasNextToken() && node != null)
			{
				node = node.j(steps,absolute);
			}
			return node;
		}

		public void ValidateXPath(string path)
		{
			// Null, empty and "." are accepted without checking; any other path must be
			// selectable, and a successful check also changes the selection.
			if(path == null || path.Equals("") || path.Equals("."))
			{
				return;
			}
			if(!TrySelectNode(path))
			{
				throw new ExceptionFormatter(207,"Invalid XPath.");
			}
		}

		public bool TrySelectNode(string path)
		{
			if(path == null || path.Equals("") || path.Equals("."))
			{
				return false;
			}
			// Without a tree this throws error 210, unlike SelectExists, which returns false.
			if(CurrentNode == null)
			{
				throw new ExceptionFormatter(210,"DOM tree unavailable (set BuildDOM to true and reparse).");
			}
	
			ElementNode node = SelectNode(path);
			if(node != null)
			{
				// On success the attribute and namespace lists switch to the selected node's own
				// lists, so later reads see that element; on failure nothing changes.
				SelectedNode = node;
				CurrentAttributes = SelectedNode.ecv;
				NamespaceDecls = SelectedNode.R;
				if(resolveXPathOnSet)
				{
					path = node.u();
				}
				selectedPath = path;
			}
			return node != null;
		}

		public void AddRawTextTag(string tag)
		{
			// Entries are matched as prefixes of tag names, so "x" accepts both "x" and "xml".
			rawTextTags.Add(tag);
		}

		protected internal bool IsXmlWhitespace(char ch)
		{
			// Accepts space, tab, LF, CR and form feed (12), plus any character in
			// extraWhitespaceChars.
			return (ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r' || ch == 12 || !(extraWhitespaceChars.IndexOf(ch) == -1));
		}

		protected internal bool IsNameChar(char ch)
		{
			// Name characters are all name-start characters plus '-', '.', digits and the listed
			// ranges; only when all of these fail is extraNameChars consulted.
			if ((!this.IsNameStartChar(ch)) && ch != '-' && ch != '.' 

				// Name char tests;
				&& !((ch >= '0' && ch <= '9') ||
				ch == 183 || // middle dot
				(ch >= 768 && ch <=879) || // combining diacritics
				(ch >= 8255 && ch <= 8256) // unicode name chars (underscore removed because it is an NStart char)
				?
				true
				:
				false
				)
				// End name char tests.


			)
			{
				return(!(extraNameChars.IndexOf(ch) == -1));
			}
			return true;
		}

		protected internal bool IsNameStartChar(char ch)
		{	
			// Accepts ':', ASCII letters, '_' and the listed ranges; for example 'é' (233) falls
			// in 216 to 246 and is accepted.
			if ((ch != ':') && (ch < 'A' || ch > 'Z') && (ch!='_') && (ch < 'a' || ch > 'z') 

				// Name start char tests
				&& !(((ch >= 192 && ch <= 214) ||
				(ch >= 216 && ch <= 246) ||
				(ch >= 248 && ch <= 767) ||
				(ch >= 880 && ch <= 893) ||
				(ch >= 895 && ch <= 8191) ||
				(ch >= 8204 && ch <= 8205) ||
				(ch >= 8304 && ch <= 8591) ||
				(ch >= 11264 && ch <= 12271) ||
				(ch >= 12289 && ch <= 55295) ||
				(ch >= 63744 && ch <= 64975) ||
				(ch >= 65008 && ch <= 65533) //exclude 0xFFFE, 0xFFFF
				?
				true
				:
				false)
				)
				// End name start char tests.
				

			)
			{
				return false;
			}		

			return true;
		}

		private bool IsAcceptedTag(TextBuilder name)
		{
			// With no entries every name is accepted; otherwise the name must start with one
			// entry, so with {"x"} both "xml" and "x1" pass but "div" does not.
			if(rawTextTags != null && rawTextTags.GetCount() > 0)
			{
				string text= name.ToString();
				foreach(string tag in rawTextTags)
				{
					if(text.StartsWith(tag))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}

		private void AppendText(char ch)
		{
			textBuffer.oS(ch);
		}

		private void AppendText(string text)
		{
			textBuffer.oS(text);
		}

		private void FlushText(int mode)
		{
			// An empty buffer raises no event in any mode.
			if (textBuffer.P() == 0)
			{
				return;
			}

			string text;
			int end;
			switch(mode)
			{
				// Mode 0 reports the whole buffer as characters and, in tree mode, also passes it
				// to CurrentNode.S.
				case 0: // Regular data;
				text = textBuffer.ToString();
				OnCharacters(text);
				if((buildTree) && (CurrentNode != null) )
				{
					CurrentNode.S.oS(text);
				}
				break;
				// Mode 1 reports the whole buffer as a text node; Step uses it for whitespace
				// between tags.
				case 1: // Whitespace block;
				OnTextNode(textBuffer.ToString());
				break;
				case 2: // Trailing whitespace reported separately;
				// Mode 2, used just before a tag, walks end back over trailing whitespace; text up
				// to end becomes characters and the rest a text node, unless preserveWhitespace
				// keeps everything as characters.
				end = textBuffer.P();
				while (end > 0)
				{
					if (!IsXmlWhitespace(ByteCodec.c(textBuffer,end-1)))
						break;
					end--;
				}
				if (preserveWhitespace)
				{
					end = textBuffer.P();
				}
				if (end > 0)
				{
					text = ByteCodec.j(textBuffer,0,end);
					OnCharacters(text);
					if((buildTree) && (CurrentNode != null) )
					{
						CurrentNode.S.oS(text);
					}
				}
				if (end < textBuffer.P())
				{
					OnTextNode(ByteCodec.u(textBuffer,end));
				}
				break;
				case 3: // Trailing whitespace kept for the next flush
				// Mode 3, used at newlines, reports text up to end and keeps the trailing
				// whitespace in a new buffer, returning early so that whitespace can join the next
				// flush.
				end = textBuffer.P();
				while (end > 0)
				{
					if (!IsXmlWhitespace(ByteCodec.c(textBuffer,end-1)))
						break;
					end--;
				}
				if (end > 0)
				{
					text = ByteCodec.j(textBuffer,0,end);
					OnCharacters(text);
					if((buildTree) && (CurrentNode != null) )
					{
						CurrentNode.S.oS(text);
					}
				}
				textBuffer = new TextBuilder(
					ByteCodec.u(textBuffer,end) // remaining whitespace
					);
				return;

			}
			textBuffer.n(0);
		}

		private void ResolveEntity(char terminator)
		{
			// Pending text is flushed first so the entity's event comes after the text that
			// preceded it.
			FlushText(0);
			entityValue.n(0);
			string name = entityBuffer.ToString();
	
			if(name.Length > 0)
			{
				// Only the five predefined names and references starting with '#' are resolved;
				// "#x41" takes the hex branch and "#65" the decimal branch.
				if (name.Equals("lt")) entityValue.oS("<");
				else if (name.Equals("gt")) entityValue.oS(">");
				else if (name.Equals("amp")) entityValue.oS("&");
				else if (name.Equals("apos")) entityValue.oS("'");
				else if (name.Equals("quot")) entityValue.oS("\"");
				else if (name.StartsWith("#"))
				{
					try
					{
						char value;
						if(name.StartsWith("#x"))
						{
							value=(char)ByteCodec.P(ByteCodec.b(name,2));
						}
						else
						{
							value=(char)System.Int32.Parse(ByteCodec.b(name,1));
						}
						entityValue.oS(value);
					}
					catch(System.Exception)
					{
					}
				}
			}
			// An entity that did not resolve is echoed back as written, with its ';' only if one
			// ended it. Only the five predefined entities and character references are
			// considered at all, and a character reference that fails to parse is echoed the same
			// way.
			if(entityValue.P() == 0)
			{
				entityValue.oS('&');
				entityValue.oS(name);
				if(terminator == ';')
				{
					entityValue.oS(terminator);
				}
			}
			// The sink may replace entityValue here, and callers then use the replaced text.
			OnEntityReference(name,entityValue);
			entityBuffer.n(0);
		}

		private void BeginTag()
		{
			// Called once the tag name is complete; the new namespace scope is pushed before any
			// attribute is parsed, so xmlns attributes of this tag land in its own scope.
			FlushText(0);
			tagName = nameBuffer.ToString();
			nameBuffer.n(0);
			attributeName = "";
			PushNamespaceScope();
			if(xmlMode)
			{
				this.OpenElements.Append(this.tagName);
			}
		}

		private void EndAttributeName()
		{
			// The name leaves nameBuffer so the same buffer can collect the attribute's value.
			attributeName = nameBuffer.ToString();
			nameBuffer.n(0);
		}

		private void EndAttribute()
		{
			// In xmlMode any attribute name starting with "xmlns" is a declaration: "xmlns" keeps
			// the empty prefix, and a ':' at an index above 0 takes the prefix from StringHelper.Y
			// after it.
			if((xmlMode) && (attributeName.StartsWith("xmlns")))
			{
				string prefix = "";
				int separator = attributeName.IndexOf(':');
				if(separator > 0)
				{
					prefix = StringHelper.Y(attributeName,separator + 1);
				}
				string uri = nameBuffer.ToString();
				NamespaceEntry entry = new NamespaceEntry(uri,prefix);
				if(prefix.Equals("xmlns"))
				{
					defaultNamespace = entry;
				}
				if(trackNamespaceDecls)
				{
					NamespaceDecls.Add(entry);
				}
				// The declaration goes into the scope pushed by BeginTag, so it already applies
				// when StartElement resolves this same element's name.
				AddScopedNamespace(entry);
				OnNamespaceDeclaration(prefix,uri);
			}
			else
			{
				ResolvedName name=null;
				// A prefix error is turned into a name with empty prefix and namespace, so a bad
				// attribute prefix never stops the parse here, even in strict mode.
				try
				{
				name = ResolveAttributeName(attributeName);
				}
				catch(ExceptionFormatter)
				{
					name = new ResolvedName(attributeName);
				}
				AddAttribute(name.LocalName,name.NamespaceUri,name.Prefix,nameBuffer.ToString());
			}
			attributeName = "";
			nameBuffer.n(0);
		}

		private void CloseEmptyTag()
		{
			// EndElement reads the closing name from nameBuffer, and StartElement clears tagName,
			// so the name is copied first and the two calls must run in this order.
			nameBuffer.n(0);
			nameBuffer.oS(tagName);
			StartElement(emptyTag);
			EndElement(emptyTag);
		}

		private void StartElement(bool isEmpty)
		{
			ResolvedName name=null;
			// Outside xmlMode names are not split or resolved, so "a:b" stays one local name with
			// no namespace.
			if((xmlMode))
			{
				name = ResolveElementName(tagName);
			}
			else
			{
				name = new ResolvedName(tagName);
			}
	
			// A six-character name matching "SCRIPT" by StringHelper.n sets inScript, after which
			// a '<' followed by a name is kept as text until the matching close tag.
			if((tagName.Length == 6) && StringHelper.n(tagName,"SCRIPT"))
			{
				inScript=true;
			}
	
			OnStartTag(name.NamespaceUri,name.LocalName,tagName,isEmpty);
			if(buildTree)
			{
				// The new node receives the current attribute and declaration lists, so both are
				// replaced with fresh lists instead of being reused for the next tag.
				CurrentNode = new ElementNode(CurrentNode,name,CurrentAttributes,NamespaceDecls,tagStart,Position,this,LineNumber);
				NamespaceDecls = new ObjectList();
			}
	
			CurrentAttributes = new ObjectList();
			tagName = "";
		}

		private void EndElement(bool isEmpty)
		{
			FlushText(0);
			// The closing name is the one gathered in nameBuffer by the close-tag states or copied
			// there by CloseEmptyTag.
			string rawName = nameBuffer.ToString();
	
			ResolvedName name =null;
			if((xmlMode))
			{
				name = ResolveElementName(rawName);
			}
			else
			{
				name = new ResolvedName(rawName);
			}
	
			if((inScript) && StringHelper.n(rawName,"SCRIPT"))
			{
				inScript=false;
			}
	
			OnEndTag(name.NamespaceUri,name.LocalName,rawName,isEmpty);
			// In tree mode the node takes end offsets; if CurrentNode.a() is non-null, the node is
			// passed to it, and it becomes CurrentNode.
			if((buildTree) && (CurrentNode != null))
			{
				CurrentNode.ecw = Position;
				if(isEmpty)
				{
					CurrentNode.K = CurrentNode.ecx;
				}
				else
				{
					CurrentNode.K = tagStart;
				}
				if(CurrentNode.a() != null)
				{
					CurrentNode.a().Y(CurrentNode);
					CurrentNode = CurrentNode.a();
				}			
			}
			// A mismatch throws error 201; on success the name is removed and OnNamespaceEnd is
			// raised for each declaration in the scope being closed.
			if(xmlMode)
			{
				if(OpenElements.IsEmpty() || !rawName.Equals(this.OpenElements.PeekLast()))
				{
					throw new ExceptionFormatter(201,"Unbalanced element tag: " + rawName);
				}
				this.OpenElements.Resize(this.OpenElements.GetCount() - 1);
				ObjectList scope = (ObjectList)this.NamespaceStack.Fetch(this.NamespaceStack.GetCount() - 1);
				if(scope != null)
				{
					for(int index= 0; index < scope.GetCount(); index++)
					{
						NamespaceEntry entry= (NamespaceEntry)scope.Fetch(index);
						OnNamespaceEnd(entry.G());
					}
				}
			}
			// The scope is popped in both modes, matching the push in BeginTag, and the default
			// namespace is looked up again for the enclosing element.
			PopNamespaceScope();
			defaultNamespace = FindNamespace("");
			nameBuffer.n(0);
		}

		private void EndComment()
		{
			FlushText(0);
			OnComment(nameBuffer.ToString());
			nameBuffer.n(0);
		}

		private void EndDeclaration()
		{
			FlushText(0);
			// For "<?xml version="1.0"?>" the text is "xml version="1.0""; everything after the
			// first space is scanned for name=value pairs.
			string declaration = nameBuffer.ToString();
	
			int space = declaration.IndexOf(' ');
			if(space > -1)
			{
				string attributes = StringHelper.Y(declaration,space + 1);
				PatternMatch match = attributePattern.T(attributes);
				if(match.lW())
				{
					do
					{
						string key = match.j(1);
						string value = match.j(3);
						// The pairs exist in CurrentAttributes only while OnXmlDeclaration runs
						// and are cleared right after it.
						CurrentAttributes.Add(new ConfigAttribute(key,"","",value));
					}
					while(match.lo());
				}
			}
			OnXmlDeclaration(declaration);
			CurrentAttributes.Clear();
			nameBuffer.n(0);
		}

		private void EndDocType()
		{
			FlushText(0);
			OnDocType(nameBuffer.ToString());
			nameBuffer.n(0);
		}

		private void EndEvdeFen()
		{
			// The name gathered before '[' is reported trimmed with the body; only a name exactly
			// equal to "EVDEFEN" also adds the body to the tree node.
			OnDeclaration(nameBuffer.ToString().Trim(),textBuffer.ToString());
			if ((buildTree) && (nameBuffer.ToString().Equals("EVDEFEN")) && (CurrentNode != null) )
			{

				CurrentNode.S.oS(textBuffer);
			}
			nameBuffer.n(0);
			textBuffer.n(0);
		}

		private ResolvedName ResolveElementName(string rawName)
		{
			// A cached entry is reused only while its prefix still maps to the same URI; otherwise
			// the name is interned again under the new URI.
			ResolvedName name = LookupName(rawName);
			if(name != null)
			{
				string namespaceUri = this.ElementNamespace(name.Prefix);
				if(namespaceUri != name.NamespaceUri)
				{
					name = InternName(rawName,name.Prefix,name.LocalName,namespaceUri);
				}
			}
			else
			{
				string text = rawName;
				// A prefix exists only when ':' is at an index above 0, and ElementNamespace may
				// throw error 202 for an unknown prefix.
				int separator = text.IndexOf(':');
				string localName = StringHelper.Y(text,separator + 1);
				string prefix = "";
				if(separator > 0)
				{
					prefix = StringHelper.e(text,0,separator);
				}
				string uri = this.ElementNamespace(prefix);
				name = InternName(rawName,prefix,localName,uri);
			}
			return name;
		}

		private string ElementNamespace(string prefix)
		{
			NamespaceEntry entry = FindNamespace(prefix);
			if(entry == null)
			{
				// An unprefixed element with no default namespace declared resolves to the empty
				// URI and raises no error.
				if(string.IsNullOrEmpty(prefix))
				{
					return "";
				}
				ExceptionFormatter error=new ExceptionFormatter(202,"Unknown element prefix (can't find namespace).");
				// GetIgnoreBadElementPrefixes() is true if configured to ignore element prefixes;
				if(!GetIgnoreBadElementPrefixes())
				{
					throw error;
				}
				else
				{
					c(error);
					return ""; // for consistency as we are ignoring the "unknown element prefix", we should omit namespace usage.
				}
			}
			return entry.G();
		}

		private string AttributeNamespace(string prefix)
		{
			// Unprefixed attributes never take a namespace, not even a declared default one.
			if(prefix != null && prefix.Length > 0 )
			{
				// The "xml" prefix is bound to its fixed URI without looking at declarations.
				if(prefix.Equals("xml"))
				{
					return "http://www.w3.org/XML/1998/namespace";
				}
				NamespaceEntry entry = FindNamespace(prefix);
				if(entry == null)
				{
					ExceptionFormatter error=new ExceptionFormatter(203,"Unknown attribute prefix (can't find namespace).");
					// GetIgnoreBadAttributePrefixes() is true if configured to ignore attribute prefixes;
					if(!GetIgnoreBadAttributePrefixes())
					{
						throw error;
					}
					else
					{
						c(error);
						return ""; // for consistency as we are ignoring the "unknown attribute prefix", we should omit namespace usage.
					}
				}
				return entry.G();
			}
			else
			{
				return "";
			}
		}

		private ResolvedName LookupName(string rawName)
		{
			// Looks up by raw name only, so the entry found may carry a URI from an earlier scope;
			// both callers check it again.
			return (ResolvedName)DictionaryAccess.c(NameTable,rawName);
		}
		/// 
		///  <summary> Returns the shared entry for a raw name resolved into the given namespace. </summary>
		///  <param name="rawName">		The name as written. </param>
		///  <param name="prefix">		The prefix of the name. </param>
		///  <param name="localName">		The name without its prefix. </param>
		///  <param name="namespaceUri">		The namespace the name resolves to.
		/// 
		///  </param>

		internal ResolvedName InternName(string rawName,string prefix,string localName,string namespaceUri)
		{
			// The key includes the URI when one is present, so "a:b" in "urn:x" is stored as
			// "a:b:urn:x" and the same raw name in another namespace gets its own entry.
			string key = rawName;
			if(namespaceUri != null && namespaceUri.Length > 0)
			{
				key = key + ":" + namespaceUri;
			}
			ResolvedName name = (ResolvedName)DictionaryAccess.c(NameTable,key);
			if(name == null)
			{
				name = new ResolvedName(prefix,localName,namespaceUri,rawName);
				DictionaryAccess.T(NameTable,key,name);
				// The entry is also stored under the bare raw name, so the next LookupName finds
				// the most recent resolution.
				if(namespaceUri != null && namespaceUri.Length > 0)
				{
					DictionaryAccess.T(NameTable,rawName,name);
				}
			}
			return name;
		}

		private void PopNamespaceScope()
		{
			// Guarded so that popping an empty stack does nothing.
			if(this.NamespaceStack.GetCount() > 0)
			{
				this.NamespaceStack.Resize(this.NamespaceStack.GetCount() - 1);
			}
		}

		private void PushNamespaceScope()
		{
			// A null slot is pushed, and AddScopedNamespace creates the list only when the element
			// declares a namespace.
			this.NamespaceStack.Add(null);
		}

		private void AddScopedNamespace(NamespaceEntry entry)
		{
			// Expects the scope pushed by BeginTag, which is in place whenever EndAttribute runs.
			int last = this.NamespaceStack.GetCount() - 1;
			ObjectList scope= (ObjectList)this.NamespaceStack.Fetch(last);
			if(scope == null)
			{
				scope= new ObjectList();
				this.NamespaceStack.SetAt(scope,last);
			}
			scope.Add(entry);
		}

		private NamespaceEntry FindNamespace(string prefix)
		{
			prefix = prefix == null?"":prefix;
			// Searches from the innermost scope outward, so an inner declaration hides an outer
			// one with the same prefix; within a scope the first match wins.
			for(int level= this.NamespaceStack.GetCount() - 1;level >= 0;level--)
			{
				ObjectList scope= (ObjectList)this.NamespaceStack.Fetch(level);
				if(scope != null)
				{
					for(int index= 0;index < scope.GetCount();index++)
					{
						NamespaceEntry entry= (NamespaceEntry)scope.Fetch(index);
	
						if(prefix.Equals(entry.c()))
						{
							return entry;
						}
					}
				}
			}
			return null;
		}

		private ResolvedName ResolveAttributeName(string rawName)
		{
			ResolvedName name = LookupName(rawName);
			if(name != null)
			{
				string namespaceUri = this.AttributeNamespace(name.Prefix);
				if (namespaceUri != name.NamespaceUri)
				{
					name = InternName(rawName,name.Prefix,name.LocalName,namespaceUri);
				}
			}
			else
			{
				string localName = rawName;
				string uri = "";
				string prefix = "";
				int separator = rawName.IndexOf(':');
				if(separator > 0)
				{
					prefix = StringHelper.e(rawName,0,separator);
					if(prefix.Equals("xml"))
					{
						uri = "http://www.w3.org/XML/1998/namespace";
					}
					localName = StringHelper.Y(rawName,separator + 1);
				}
				// AttributeNamespace returns the same fixed URI for "xml", so the earlier
				// assignment is replaced by an equal value.
				uri = this.AttributeNamespace(prefix);
				name = InternName(rawName,prefix,localName,uri);
			}
			return name;
		}

		protected internal void ProcessChar(char ch)
		{
			// The cache and capture copies are made before parsing, so they include the character
			// even if Step then throws.
			if (ContentCache != null)
			{		
				ContentCache.oS(ch);
			}
			if (captureBuffer != null)
			{
				captureBuffer.oS(ch);
			}
			// LineNumber and Position are updated before Step, so callbacks and nodes created for
			// this character see the new values.
			if (ch == '\n')
			{
				LineNumber++;
			}
			Position++;
			Step(ch);
		}
		private void Step(char ch)
		{
			// State 8 ends at the first non-whitespace character; with preserveWhitespace on, the
			// whitespace stays in textBuffer to be reported with the following text unless that
			// character is '<'.
			if (state == 8 && !IsXmlWhitespace(ch))
			{
				// Text after a tag begins: report the gathered whitespace first.
				if (ch == '<' || !preserveWhitespace)
				{
					FlushText(1);
				}
				state = 0;
			}
			switch (state) {
				case 8: // Between tags: gather whitespace;
				AppendText(ch);
				break;
				case 0: // Initial CHARACTER DATA state;
				if (ch == '&')
				{
					entityBuffer.n(0);
					state = 14;
				}
				else if (ch == '<')
				{
					// FlushText(2) runs before the tag, so whitespace at the end of the text
					// before a tag is reported as a separate text node.
					tagStart = Position - 1; // remember Start (zero-based) column;
					FlushText(2);
					nameBuffer.n(0);
					state = 2;
				}
				else if (ch == '\n')
				{
					// With flushOnNewline, each line of text is reported as it ends, keeping its
					// trailing whitespace for the next flush.
					AppendText(ch);
					if (flushOnNewline)
					{
						FlushText(3);
					}
				}
				else
				{ // Normal state;
					AppendText(ch);
				}
				break;
				case 14: // Entity within character data;
				// Name characters and '#' extend the entity, so for "&lt;" the buffer holds "lt"
				// when ';' arrives.
				if (IsNameChar(ch) || (ch == '#'))
				{
					entityBuffer.oS(ch);
				}
				else
				{
					// While capturing, entities in text are kept verbatim, '&' included, and not
					// resolved or reported.
					if (!HasCapture())
					{
						// ResolveEntity flushes the text before the entity, and its replacement
						// starts the new text, so "a&lt;b" reports "a" first and "<b" later.
						ResolveEntity(ch);
						AppendText(entityValue.ToString());
					}
					else
					{
						AppendText('&');
						AppendText(entityBuffer.ToString());
						if (ch == ';')
						{
							AppendText(ch);
						}
						entityBuffer.n(0);
					}
					state=0;
					// The character that ended the entity is not part of it unless it is ';'. It
					// is fed again in the restored state, so "&amp<" still opens a tag.
					if (ch != ';')
					{
						Step(ch); // RECursive;
						return;
					}
				}
				break;
				case 15: // Entity within an unquoted attribute value
				
				// Entities in unquoted values are always resolved, even while capturing, and
				// parsing returns to state 7.
				if (IsNameChar(ch) || (ch == '#'))
				{
					entityBuffer.oS(ch);
				}
				else
				{
					ResolveEntity(ch);
					nameBuffer.oS(entityValue.ToString());
					state = 7;
					if (ch != ';')
					{
						Step(ch);
						return;
					}
				}
				break;
				case 16: // Entity within a single-quoted attribute value
				if (IsNameChar(ch) || (ch == '#'))
				{
					entityBuffer.oS(ch);
				}
				else 
				{
					// Only this single-quoted state keeps entities verbatim while capturing; the
					// unquoted and double-quoted states always resolve them.
					if (!HasCapture())
					{
						ResolveEntity(ch);
						nameBuffer.oS(entityValue.ToString());
					}
					else
					{
						// Save verbatim.
						nameBuffer.oS("&");
						nameBuffer.oS(entityBuffer.ToString());
						if (ch == ';')
						{
							nameBuffer.oS(ch);
						}
						entityBuffer.n(0);
					}
					state = 11;
					if (ch != ';')
					{
						Step(ch);
						return;
					}
				}
				break;
				case 17: // Entity within a double-quoted attribute value
				if (IsNameChar(ch) || (ch == '#'))
				{
					entityBuffer.oS(ch);
				}
				else
				{
					ResolveEntity(ch);
					nameBuffer.oS(entityValue.ToString());
					state = 12;
					if (ch != ';')
					{
						Step(ch);
						return;
					}
				}
				break;
				case 21: // Within Possible Declaration tag;
				// A declaration ends only at "?>"; a lone '>' or '?' stays part of its text.
				if (ch == '>' && lastChar == '?')
				{ // Declaration/User-defined Tag ends;
					if(nameBuffer.P() > 0)
					nameBuffer.n(nameBuffer.P() - 1);
					EndDeclaration();
					state=8;
				}
				else
				{ // Else add to tag name;
					nameBuffer.oS(ch);
				}
				break;
				case 19: // WITHIN pot. comment tag!!
				// Reached after "<!-": a second '-' starts the comment body, while any other
				// character turns the markup into a doctype-like declaration.
				if (ch == '-')
				{ // use name pointer ONLY
					nameBuffer.n(0);
					state = 20;
				}
				else
				{ // Not a tag (its an entity or DTD);
					state = 23;
					nameBuffer.oS(ch);
				}
				break;
				case 20: // WITHIN comment tag!! look for '-'
				if (ch == '-')
				{
					state = 30;
				}
				else
				{
					nameBuffer.oS(ch);
				}
				break;
				case 30: // WITHIN comment ending tag!! look for END!!!!
				// A second '-' ends the comment text; a single '-' followed by something else puts
				// both characters back, so "a-b" stays in the comment.
				if (ch == '-')
				{
					if(!HasCapture())
					{
						EndComment();
					}

					state = 31;
				}
				else
				{
					nameBuffer.oS(lastChar);
					nameBuffer.oS(ch);
					state = 20;
				}
				break;
				case 31: // After comment text [-- <text ---] comment block;
				// After "--" only '>' is allowed (error 204); with htmlComments a further '-' goes
				// to state 19 and whitespace is skipped.
				if (htmlComments && ch == '-')
				{
					state = 19;
					break;
				}
				if (htmlComments && char.IsWhiteSpace(ch))
				{
					// allow white space within comment
					break;
				}
				if (ch != '>')
				{
					throw new ExceptionFormatter(204, "Invalid XML: extra characters in comment declaration.");
				}
				
				if(HasCapture())
				{
					EndComment();
				}
				state = 8;
				break;
				case 25: // Within EVDEFEN;
				// After "<![" the section name runs up to the next '['; for "<![EVDEFEN[body]]>"
				// the name is "EVDEFEN" and state 24 gathers "body".
				if (ch == '[')
				{		
					state = 24;
				}
				else if (ch == '>' && lastChar == ']')
				{
					nameBuffer.n(nameBuffer.P() - 1);
					EndEvdeFen();
					state=0;
				}
				else
				{
					nameBuffer.oS(ch);	
				}
				break;
				case 24: // Within EVDEFEN;
				// The body goes into textBuffer, which was flushed when "<!" was seen, so it holds
				// only the section text; the section ends at "]]>" and returns to state 0.
				if (ch == '>' && lastChar == ']' && previousChar == ']')
				{
					textBuffer.n(textBuffer.P() - 2); // chop ]] off the end.
			
					EndEvdeFen(); // Set output STREAM;
					state=0;
				}
				else
				{
					textBuffer.oS(ch);	
				}
				break;
				case 22: // Within Possible EVDEFEN/Comment Tag;
				// Reached after "<!": '[' opens a bracketed section, '-' a possible comment, '>'
				// ends an empty declaration, and anything else starts a doctype.
				if (ch == '[')
				{ // EVDEFEN Start;
					state=25;
				}
				else if (ch == '-')
				{ // COMMENT Start;
					nameBuffer.oS(ch);
					state = 19;
				}
				else if (ch == '>')
				{ // Its an error (or tag fragment);
					state=8;
				}
				else
				{ // Else, Its some completely differnt type of declaration;
					state = 23;
					nameBuffer.oS(ch);
				}
				break;
				case 23: // Within DTD Tag
				// The doctype ends at '>' only in this state; '[', '"' and '\'' enter states in
				// which a '>' is kept as text until the matching closer.
				if (ch == '>')
				{
					state = 8;
					EndDocType();
				}
				else
				{
					if (ch == '[')
					{
						state = 28;
					}
					else if (ch == '"')
					{
						state = 27;
					}
					else if (ch == '\'')
					{
						state = 26;
					}
					nameBuffer.oS(ch);
				}
				break;
				case 28: // Within dtd block
				if (ch == ']')
				{
					state = 23;
				}
				nameBuffer.oS(ch);
				break;
				case 26: // Within dtd string-data
				if (ch == '\'')
				{
					state = 23;
				}
				nameBuffer.oS(ch);
				break;
				case 27: // Within dtd string-param
				if (ch == '"')
				{
					state = 23;
				}
				nameBuffer.oS(ch);
				break;
				case 2: // After '<' (2nd char in the stream);
				// For "ab<c", the '<' is at index 2 and Position is 4 while 'c' is handled, so
				// tagStart becomes 2.
				tagStart = Position - 2;
				// A character that cannot start a tag, as in "a < b", makes the '<' literal text,
				// and the character is fed again in state 0.
				if ( ! (IsNameStartChar(ch)   || ch == '/' || ch == '?' || ch == '!') )
				{
					AppendText('<');
					state = 0;
					Step(ch);
					return;
				}
				else
				{
					state = 1;
					if (IsNameChar(ch))
					{
						nameBuffer.oS(ch);
					}
					else if (ch == '!')
					{
						nameBuffer.n(0);
						FlushText(0);
						state=22;
					}
					else if (ch == '?')
					{
						nameBuffer.n(0);
						FlushText(0);
						state=21;
					}
					else if (ch == '/' && lastChar== '<')
					{
						state=13;
					}
					else if (inScript)
					{ // Only retain start of CODE parse;
						AppendText('<');
						AppendText(nameBuffer.ToString());
						state = 0;
						Step(ch);
						return;
					}
					else if (!IsAcceptedTag(nameBuffer))
					{
						AppendText('<');
						AppendText(nameBuffer.ToString());
						state = 0;
						Step(ch);
						return;
					}
					else
					{
						BeginTag();
						if (ch == '>')
						{
							if(lastChar == '/')
								CloseEmptyTag();
							else
								StartElement(openTag);

							state=8;
						}
						else
						{
							state = 3;
						}
					}
				}
				break;
				case 1: // After '<' start parsing stream (first char NOT '!,/,?);
				// The name grows until the first other character; for "<br/>" the '/' ends it in
				// state 1, and the '>' in state 3 then sees lastChar '/' and closes an empty tag.
				if (IsNameChar(ch))
				{
					nameBuffer.oS(ch);
				}
				else if (ch == '!')
				{
					nameBuffer.n(0);
					FlushText(0);
					state=22;
				}
				else if (ch == '?')
				{
					nameBuffer.n(0);
					FlushText(0);
					state=21;
				}
				else if (ch == '/' && lastChar == '<')
				{
					state=13;
				}
				else if (inScript)
				{ // Only retain start of CODE parse;
					AppendText('<');
					AppendText(nameBuffer.ToString());
					state = 0;
					Step(ch);
					return;
				}
				else if (!IsAcceptedTag(nameBuffer))
				{
					AppendText('<');
					AppendText(nameBuffer.ToString());
					state = 0;
					Step(ch);
					return;
				}
				else
				{
					BeginTag();
					if (ch == '>')
					{
						if(lastChar == '/')
							CloseEmptyTag();
						else
							StartElement(openTag);
						state=8;
					}
					else
					{
						state = 3;
					}
				}
				break;
				case 3: // Within a tag, before an attribute name;
				// '/' is skipped so that a following '>' sees it in lastChar and closes the tag as
				// empty.
				if ((IsXmlWhitespace(ch)))
				{
					// skip;
				}
				else if (ch == '/')
				{
					; // null
				}
				else if (ch == '>')
				{
					if(lastChar == '/')
					{
						CloseEmptyTag();
					}
					else
					{
						StartElement(openTag);
					}
					state=8;
				}
				else
				{
					nameBuffer.oS(ch);
					state = 4;
				}
				break;
				case 4: // Within an attribute name;
				// The name ends at whitespace, '>', '=' or '/'; without '=', EndAttribute records
				// it at once with no value, as in "<input disabled>".
				if ((IsXmlWhitespace(ch)) || ch == '>' || ch == '=' || ch == '/')
				{
					EndAttributeName();
					if ((IsXmlWhitespace(ch)))
					{
						state = 5;
					}
					else
					{
						if (ch != '=')
						{
							EndAttribute();
						}
						if (ch == '>')
						{
							if(lastChar == '/')
							{
								CloseEmptyTag();
							}
							else
							{
								StartElement(openTag);
							}
							state=8;
						}
						else
						{
							state = (ch == '=' ? 6 : 3);
						}
					}
				}
				else
				{
					nameBuffer.oS(ch);
				}
				break;
				// Any character other than whitespace, '=' or '>' means the previous attribute had
				// no value and starts the next name.
				case 5: // After param name ARBITRARY Whitespace (should be '='); (AFTER attr-name);
				if ((IsXmlWhitespace(ch)))
				{
					//nothing;
				}
				else if (ch == '=')
				{
					state=6;
				}
				else if (ch == '>')
				{
					EndAttribute();
					if(lastChar=='/')
					{
						CloseEmptyTag();
					}
					else
					{
						StartElement(openTag);
					}
					state=8;
				}
				else
				{ // assume its the next attribute;
					EndAttribute();
					nameBuffer.oS(ch);
					state=4;
				}
				break;
				case 6: // After param name and EQUALS operator!! (expecting \' or \" to begin param-value);
				// '>' directly after '=' is error 204 in xmlMode; in HTML the attribute is
				// recorded with an empty value.
				if ((IsXmlWhitespace(ch)))
				{
					//nothing;
				}
				else if (ch == '>')
				{
					
						if (xmlMode)
						{
							throw new ExceptionFormatter(204,"Invalid XML markup.");
						}	
				
					EndAttribute();
					if(lastChar=='/')
					{
							CloseEmptyTag();
					}
					else
					{
							StartElement(openTag);
					}
					state=8;
				}
				else if (ch == '\'')
				{
					state = 11;
				}
				else if (ch == '"')
				{
					state = 12;
				}
				else if (ch == '&')
				{
					entityBuffer.n(0);
					state = 15;
				}
				else
				{ // Must be data (missing begin-quote);
					nameBuffer.oS(ch);
					state=7;
				}
				break;
				case 7: // We are 1st char in ATTR_VAL, that doesn't start with a single or double-quote;
				// An unquoted value ends at whitespace or '>'; for "<a x=1/>" the '/' reaches the
				// value and is cut off when '>' follows it.
				if (ch == '&')
				{
					entityBuffer.n(0);
					state = 15;
				}
				else if ((IsXmlWhitespace(ch)) || ch == '>')
				{
					if (ch == '>' && lastChar == '/')
					{
						nameBuffer.n(nameBuffer.P() - 1);
					}
					EndAttribute();
					if(ch == '>')
					{
						if(lastChar=='/')
						{
							CloseEmptyTag();
						}
						else
						{
							StartElement(openTag);
						}
						state=8;
					}
					else
					{
						state = 3;
					}
				}
				else
				{
					nameBuffer.oS(ch);
				}
				break;
				case 11: // 3a: Parse value (END at single-quote)
				// A single-quoted value ends only at '\'', so '>' and whitespace inside it are
				// data.
				if (ch == '&')
				{
					entityBuffer.n(0);
					state = 16;
				}
				else if (ch == '\'')
				{
					EndAttribute();
		
					state=3;
				}
				else
				{
					nameBuffer.oS(ch);
				}
				break;
				case 12: // 3b: Initial, double-quote-begin;
				if (ch == '&')
				{
					entityBuffer.n(0);
					state = 17;
				}
				else if (ch == '"')
				{
					EndAttribute();
					state=3;
				}
				else
				{
					nameBuffer.oS(ch);
				}
				break;

				case 13: // "</" text start, is this a Close Tag or not...;
				// lastChar is '/' only for the first character after "</"; if it cannot start a
				// name, "</" becomes text and the character is fed again.
				if ((lastChar == '/')
				 && !(IsNameStartChar(ch)))
				{
					AppendText("</");
					state = 0;
					Step(ch);
				}
				else if (IsNameChar(ch))
				{
					nameBuffer.oS(ch);
				}
				else
				{
					state = 29;
					Step(ch);
				}
				break;
				case 29: // "</tag" <it must possibly be a close tag, nonetheless..>;
				// For "</a >" the space is skipped and '>' ends the element with state 8; any
				// other character ends it and moves to state 18.
				if ((IsXmlWhitespace(ch)))
				{
				  // null
				}
				else if (!IsAcceptedTag(nameBuffer))
				{
					 AppendText("</");
					 AppendText(nameBuffer.ToString());
					 state = 0;
					Step(ch);
					return;
				}
				else
				{
					EndElement(openTag);
					state = (ch == '>' ? 8 : 18);
				}
				break;
				case 18: // </tag-name <whitespace>....;
				// In xmlMode any further character in a close tag is error 204; in HTML the rest
				// is ignored up to '>', which returns to state 0.
				if (xmlMode)
				{
					throw new ExceptionFormatter(204, "Invalid XML markup.");
				}
				else
				{ // Otherwise, html close tag is done;
					if (ch == '>')
					{ // Maybe not <strict mode..>;
						state = 0;
					}
				}
				break;
			}
			// Updated after the state has handled ch, so each state sees in lastChar the character
			// before the current one.
			previousChar = lastChar;
			lastChar = ch;
			if(checkPendingException)
			{
				X();
			}
		}
		/// <summary>
		/// Each On* method forwards to the sink and does nothing when there is none.
		/// </summary>
		public void OnCharacters(string text)
		{
			if (eventSink != null)
			{
				eventSink.Characters(text);
			}
		}
		public void OnNamespaceDeclaration(string prefix,string uri)
		{
			if (eventSink != null)
			{
				eventSink.NamespaceDeclaration(prefix,uri);
			}
		}
		public void OnNamespaceEnd(string uri)
		{
			if (eventSink != null)
			{
				eventSink.NamespaceEnd(uri);
			}
		}
		public void OnTextNode(string text)
		{
			if (eventSink != null)
			{
				eventSink.TextNode(text);
			}
		}
		public void OnEntityReference(string name,TextBuilder value)
		{
			if (eventSink != null)
			{
				// The value goes in a one-element array so the sink can replace it; result[0] is
				// then written back into the builder.
				string [] result = new string[1]{value.ToString()};
				eventSink.xW(name,result);
				value.n(0);
				value.oS(result[0]);
			}
		}
		public void OnStartTag(string namespaceUri,string localName,string rawName,bool isEmpty)
		{
			if (eventSink != null)
			{
				eventSink.yE(namespaceUri,localName,rawName,isEmpty);
			}
		}
		public void OnEndTag(string namespaceUri,string localName,string rawName,bool isEmpty)
		{
			if (eventSink != null)
			{
				eventSink.yl(namespaceUri,localName,rawName,isEmpty);
			}
		}
		public void OnXmlDeclaration(string text)
		{
			if (eventSink != null)
			{
				eventSink.XmlDeclaration(text);
			}
		}
		public void OnComment(string text)
		{
			if (eventSink != null)
			{
				eventSink.Comment(text);
			}
		}
		public void OnDeclaration(string name,string text)
		{
			if (eventSink != null)
			{
				eventSink.xo(name,text);
			}
		}
		public void OnDocType(string text)
		{
			if (eventSink != null)
			{
				eventSink.DocType(text);
			}
		}
		public override void OnError(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.xq(code,message);
			}
		}
	
		private static bool emptyTag = true;
		private static bool openTag = false;

		/// <summary>
		/// Group 1 is the name, group 3 the value: a quoted value runs to the matching quote, and
		/// an unquoted one takes word characters, so version="1.0" gives "version" and "1.0", and
		/// standalone=yes gives "yes".
		/// </summary>
		private static AttributeRegex attributePattern = new AttributeRegex("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
	}

}
