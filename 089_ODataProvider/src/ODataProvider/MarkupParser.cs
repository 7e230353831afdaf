/*
 * Scans markup one character at a time with a hand-written state machine and reports what it finds
 * to a ParserEventSink: text, whitespace, entities, element starts and ends, namespace
 * declarations, comments, XML declarations, doctypes and bracketed sections. Characters enter
 * through ParseText or ProcessChar, which record and count them and pass them to HandleChar. The
 * current state then decides which buffer collects each character and when a Flush, BeginElement,
 * StartElement or EndElement step fires. In strict mode names are resolved against a stack of
 * namespace scopes. With tree building on, each started element becomes a DomNode that SelectNode
 * and SetCurrentXPath later navigate.
 */
using System;

namespace ODataProvider
{

internal sealed class MarkupParser : ParserBase
{
	/// <summary>
	/// obj is kept as the event sink only when it is a ParserEventSink; anything else leaves
	/// eventSink null, and every Notify method and ReportError then does nothing. Initialize has to
	/// run before parsing because ResetState and every state use the buffers and lists it creates.
	/// </summary>
	public MarkupParser(Object obj, Object logger) : base(logger)
	{
	if (obj is ParserEventSink)
	{
		eventSink = (ParserEventSink) obj;
	}
	Initialize();
	}


	/// <summary>
	/// Dispatches on the feature name tested with q.A(name). For each known name, when q.j() is
	/// true the current setting is returned as text, such as "True" from bool.ToString. Otherwise
	/// the value from q.A() or q.S() is applied and an empty string is returned. Names not listed
	/// here go to the base class.
	/// </summary>
	protected internal override string GetOrSetFeature(PropertyAccessor q)
	{
		if (q.A("IgnoreBadAttributePrefixes"))
		{
			if (q.j())
			{
				return IgnoreBadAttributePrefixes().ToString() + "";
			}
			SetIgnoreBadAttributePrefixes(q.A());
		}
		else if (q.A("IgnoreBadElementPrefixes"))
		{
			if (q.j())
			{
				return IgnoreBadElementPrefixes().ToString() + "";
			}
			SetIgnoreBadElementPrefixes(q.A());
		}
		else if (q.A("CacheContent"))
		{
			// CacheContent reports and switches rawBuffer, the copy of every processed character
			// that GetRawText reads from.
			if (q.j())
			{
				return HasRawBuffer().ToString() + "";
			}
			SetRawBuffering(q.A());
		}
		else if (q.A("HTMLComments"))
		{
			if (q.j())
			{
				return htmlComments.ToString() + "";
			}
			htmlComments = q.A();
		}
		else if (q.A("ResolveXPathOnSet"))
		{
			if (q.j())
			{
				return resolveXPathOnSet.ToString() + "";
			}
			resolveXPathOnSet = q.A();
		}
		else if (q.A("CustomNamespace"))
		{
			// CustomNamespace has no readable value, so reading it gives an empty string; setting
			// it adds a prefix:uri binding.
			if (q.j())
			{
				return "";
			}
			AddPrefixedNamespace(q.S());
		}
		else if (q.A("PreserveWhitespace"))
		{
			if (q.j())
			{
				return preserveWhitespace.ToString() + "";
			}
			preserveWhitespace = q.A();
		}
		else if (q.A("ErrorOnEmptyAttr"))
		{
			if (q.j())
			{
				return errorOnEmptyAttr.ToString() + "";
			}
			errorOnEmptyAttr = q.A();
		}
		else if (q.A("HasXPath") && !q.j())
		{
			// HasXPath answers only when q.j() is false; when q.j() is true the condition fails
			// and the name falls through to the base class.
			return HasXPathMatch(q.S()).ToString() + "";
		}
		else if (q.A("CheckPendingException"))
		{
			if (q.j())
			{
				return checkPendingException.ToString() + "";
			}
			checkPendingException = q.A();
		}
		else
		{
			return base.GetOrSetFeature(q);
		}
		return "";
	}

	/// <summary>
	/// Unlike SetRawBuffering, turning this on again keeps an existing raw buffer and its content;
	/// a new buffer is created only when none exists.
	/// </summary>
	public void EnableRawCapture(bool foo)
	{
		if (foo && rawBuffer == null)
		{
			rawBuffer = new SqlStringBuilder();
		}
		else if (!foo)
		{
			rawBuffer = null;
		}
	}

	/// <summary>
	/// Registers a binding written as prefix:uri and split at the first colon, so for "p:urn:x" i
	/// is 1 and the URI keeps its own colons. Input without a colon is ignored. When
	/// DictionaryHelper.Q(nameTable) is positive, cached names with this prefix are patched in
	/// place. Otherwise the binding goes into the last namespace scope.
	/// </summary>
	public void AddPrefixedNamespace(string who)
	{
		int i = who.IndexOf(":");
		if (i > -1)
		{
			string prefix = StringUtil2.d(who, 0, i);
			string uri = StringUtil2.d(who, i + 1);
			NamespaceBinding binding = new NamespaceBinding(uri, prefix);
			if (trackNamespaceDecls)
			{
				namespaceDecls.Add(binding);
			}
			if (DictionaryHelper.Q(nameTable) > 0)
			{
				KeyEnumerator keys = StringUtil.Cx(nameTable);
				while (keys.OUI())
				{
					var key = (string)keys.OUL();
					NameInfo h = (NameInfo) DictionaryHelper.Q(nameTable, key);
					// Only entries whose namespace is still empty are patched, so names already
					// bound to another URI keep it.
					if (h.prefix.Equals(prefix) && h.namespaceUri.Equals(""))
					{
						h.namespaceUri = uri;
					}
				}
			}
			else
			{
				// An empty scope stack gets a null slot first, so the binding has a home before
				// any element opens. FindNamespace then sees it from every deeper scope unless a
				// nearer scope declares the same prefix.
				if (namespaceScopes.W() == 0)
				{
					namespaceScopes.Add(null);
				}
				int stackTop = namespaceScopes.W() - 1;
				var list = (ObjectList) namespaceScopes.W(stackTop);
				if (list == null)
				{
					list = new ObjectList();
					namespaceScopes.g(list, stackTop);
				}
				list.Add(binding);
			}
		}
	}

	/// <summary>
	/// prefixFlags holds both ignore switches: bit 1 for attribute prefixes and bit 2 for element
	/// prefixes. With the default 3 both are on; SetIgnoreBadAttributePrefixes(false) leaves 3
	/// &amp; ~1 = 2.
	/// </summary>
	public void SetIgnoreBadAttributePrefixes(bool b)
	{
		prefixFlags = b ? prefixFlags | 1 : prefixFlags & ~1;
	}

	public bool IgnoreBadAttributePrefixes()
	{
		return (prefixFlags & 1) != 0;
	}

	public void SetIgnoreBadElementPrefixes(bool b)
	{
		prefixFlags = b ? prefixFlags | 2 : prefixFlags & ~2;
			}

			public bool IgnoreBadElementPrefixes()
			{
		return (prefixFlags & 2) != 0;
			}

			/// <summary>
			/// While this is true, entities in text and single-quoted values are copied through
			/// unresolved, and comments are sent at '&gt;' instead of at "--".
			/// </summary>
			public bool IsCapturing()
			{
		return captureBuffer != null;
			}

	/// <summary>
	/// Creates the working buffers and lists once. ResetState then reuses them, so it depends on
	/// this having run first.
	/// </summary>
	private void Initialize()
	{
	textBuffer = new SqlStringBuilder();
	entityBuffer = new SqlStringBuilder(16);
	tokenBuffer = new SqlStringBuilder(16);
	entityValue = new SqlStringBuilder(16);
	elementNames = new ObjectList();
	namespaceScopes = new ObjectList();
	attributes = new ObjectList();
	namespaceDecls = new ObjectList();
	ResetState();
	}

	/// <summary>
	/// Clears per-document state but leaves settings, nameTable and prefixFilters alone, so
	/// resolved names are reused across documents. lastChar and previousChar start as spaces so
	/// that no lookback for '/', '&lt;', '?' or ']' matches at the first character. A raw or
	/// capture buffer that is switched off (null) stays off.
	/// </summary>
	private void ResetState()
	{
	this.state = 0;
	lastChar = ' ';
	previousChar = ' ';
	inScript = false;
	textBuffer.C(0);
	entityBuffer.C(0);
	tokenBuffer.C(0);
	entityValue.C(0);
	elementName = "";
	attributeName = "";
	charPosition = 0;
	tagStart = 0;
	elementNames.Clear();
	namespaceScopes.Clear();
	domRoot = null;
	currentNode = null;
	attributes.Clear();
	namespaceDecls.Clear();
	defaultNamespace = emptyNamespace;
	if (rawBuffer != null)
	{
		rawBuffer.C(0);
	}
	if (captureBuffer != null)
	{
		captureBuffer.C(0);
	}
	}

	public void Reset()
	{
	ResetInternal();
	}

	/// <summary>
	/// Turning this on always replaces the raw buffer and discards what was recorded so far;
	/// EnableRawCapture is the variant that keeps it.
	/// </summary>
	public void SetRawBuffering(bool b)
	{
	rawBuffer = b ? new SqlStringBuilder(65536) : null;
	}

	public bool HasRawBuffer()
	{
	return rawBuffer != null;
	}


	internal void AddAttributeInfo(string name, string ns, string defns, string value)
	{
	attributes.Add(new AttributeInfo(name, ns, defns, value));
	}

	public int NamespaceDeclarationCount()
	{
	return namespaceDecls.W();
	}

	/// <summary>
	/// Building a tree forces strict mode on. Turning tree building off again leaves strict as it
	/// was.
	/// </summary>
	public void SetBuildTree(bool b)
	{
	this.buildTree = b;
	if (b)
	{
		strict = true;
	}
	}

	/// <summary>
	/// Feeds the characters in order. Parser state carries across calls, so a document may arrive
	/// in several pieces.
	/// </summary>
	public void ParseText(string text)
	{
	for (int len = text.Length, i = 0; i < len; i++)
	{
		ProcessChar(text[i]);
	}
	}

	/// <summary>
	/// FlushText(0) runs before ResetState so that text still buffered from the last document
	/// reaches the sink as a text event instead of being lost.
	/// </summary>
	public void ResetInternal()
	{
	FlushText(0);
	ResetState();
	currentXPath = "";
	C(null);
	}

	public string GetRawText(int a, int b)
	{
	return TextUtil.K(rawBuffer, a, b);
	}

	/// <summary>
	/// Both content getters return an empty string until SetCurrentXPath has chosen a node.
	/// </summary>
	public string GetCurrentContent()
	{
		if (currentNode == null)
		{
			return "";
		}
	return currentNode.g();
	}

	public string GetCurrentBuffer()
	{
		if (currentNode == null)
		{
			return "";
		}
	return currentNode.jro.ToString();
	}

	/// <summary>
	/// A null, empty or "." path counts as no match, and so does a document parsed without tree
	/// building (domRoot null). Otherwise the path is resolved without changing the current node.
	/// </summary>
	public bool HasXPathMatch(string xpath)
	{
		if (xpath == null || xpath.Equals("") || xpath.Equals("."))
		{
			return false;
		}
		if (domRoot == null)
		{
			return false;
		}
		return SelectNode(xpath) != null;
	}

	/// <summary>
	/// A leading '/' makes the path absolute: navigation starts from domRoot and the '/' is
	/// stripped before the path is split on '/'. Relative paths start at currentNode, or at domRoot
	/// when no node is current. When pTok.i() is false or the start node is null, the start node
	/// itself is returned.
	/// </summary>
	public DomNode SelectNode(string xpath)
	{
		bool abs = false;
		if (xpath.StartsWith("/"))
		{
			abs = true;
			xpath = StringUtil2.d(xpath, 1);
		}
		DomNode node = null;
		if (abs || currentNode == null)
		{
			node = domRoot;
		}
		else
		{
			node = currentNode;
		}

		PathTokenizer pTok = new PathTokenizer(xpath, "/");

		if (pTok.i() && node != null)
		{
		node = node.W(pTok, abs);
		}
		return node;
	}

	/// <summary>
	/// Validation goes through SetCurrentXPath, so a valid path also becomes the current node, and
	/// an invalid one throws. A null, empty or "." path is accepted and changes nothing.
	/// </summary>
	public void ValidateXPath(string xpath)
	{
		if (xpath == null || xpath.Equals("") || xpath.Equals("."))
		{
			return;
		}
		if (!SetCurrentXPath(xpath))
		{
				throw new ParseException(207, "Invalid XPath.");
		}
	}

	/// <summary>
	/// Throws when no tree was built. On a match, the parser's attributes and namespaceDecls lists
	/// are replaced by the node's own lists, so later reads see that element's values. With
	/// resolveXPathOnSet on, which is the default, the path stored is the one node.f() returns, not
	/// the caller's text.
	/// </summary>
	public bool SetCurrentXPath(string xpath)
	{
		if (xpath == null || xpath.Equals("") || xpath.Equals("."))
		{
			return false;
		}
		if (domRoot == null)
		{
				throw new ParseException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
		}
		DomNode node = SelectNode(xpath);
		if (node != null)
		{
			currentNode = node;
			attributes = currentNode.jrl;
			namespaceDecls = currentNode.jrk;
			if (resolveXPathOnSet)
			{
				xpath = node.f();
			}
			currentXPath = xpath;
		}
		return node != null;
	}

	/// <summary>
	/// Once any filter is added, only tags whose names start with one of the filters are treated as
	/// markup; all other tags are put back into the text as written.
	/// </summary>
	public void AddPrefixFilter(string xpath)
	{
	prefixFilters.Add(xpath);
	}

	/// <summary>
	/// extraWhitespaceChars lets callers make more characters count as whitespace. It is empty by
	/// default.
	/// </summary>
	protected internal bool IsXmlWhitespace(char c)
	{
	return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == 12 || (!(extraWhitespaceChars.IndexOf(c) == -1));
	}

	/// <summary>
	/// On top of the start characters, this adds '-', '.', digits and the decimal ranges of XML's
	/// NameChar additions, plus anything in extraNameChars.
	/// </summary>
	protected internal bool IsNameChar(char c)
	{
	if (IsNameStartChar(c) || c == '-' || c == '.' || c >= '0' && c <= '9' || c == 183 || c >= 768 && c <= 879 || c >= 8255 && c <= 8256 || (!(extraNameChars.IndexOf(c) == -1)))
	{
		return true;
	}
	return false;
	}

	/// <summary>
	/// ':' is accepted, so a qualified name such as a:b is scanned as a single token. The decimal
	/// ranges are the Basic Multilingual Plane part of XML's NameStartChar, and surrogate halves
	/// are rejected.
	/// </summary>
	protected internal bool IsNameStartChar(char c)
	{
	if (c == ':' || c >= 'A' && c <= 'Z' || c == '_' || c >= 'a' && c <= 'z' || c >= 192 && c <= 214 || c >= 216 && c <= 246 || c >= 248 && c <= 767 || c >= 880 && c <= 893 || c >= 895 && c <= 8191 || c >= 8204 && c <= 8205 || c >= 8304 && c <= 8591 || c >= 11264 && c <= 12271 || c >= 12289 && c <= 55295 || c >= 63744 && c <= 64975 || c >= 65008 && c <= 65533)
	{
		return true;
	}
	return false;
	}

	/// <summary>
	/// Returns true when prefixFilters is null or y() is not positive. Otherwise the buffered tag
	/// name has to start with one of the filter strings.
	/// </summary>
	private bool MatchesPrefixFilter(SqlStringBuilder qeq)
	{
	if (prefixFilters != null && prefixFilters.y() > 0)
	{
		string s = qeq.ToString();
		foreach (string prefix in prefixFilters)
		{
			if (s.StartsWith(prefix))
			{
				return true;
			}
		}
		return false;
	}
	return true;
	}

	private void AppendChar(char c)
	{
	textBuffer.OGI(c);
	}

	private void AppendText(string tagName)
	{
	textBuffer.OGI(tagName);
	}

	/// <summary>
	/// type chooses how buffered text leaves: 0 sends it all as text, 1 sends it all as whitespace,
	/// 2 splits off trailing whitespace, and 3 splits the same way but keeps the trailing
	/// whitespace buffered. An empty buffer sends nothing. When a tree is built, text also goes to
	/// domRoot.jro.
	/// </summary>
	private void FlushText(int type)
	{
	if (textBuffer.W() == 0)
	{
		return;
	}
	string data;
	int index;
	switch (type)
	{
	case 0:
	{
		data = textBuffer.ToString();
		NotifyText(data);
		if (buildTree && domRoot != null)
		{
			domRoot.jro.OGI(data);
		}
	}
	break;
	case 1:
	{
		NotifyWhitespace(textBuffer.ToString());
	}
	break;
	// Used when '<' arrives. For "abc  \n" the backward scan stops after 'c' at index 3, so "abc"
	// is sent as text and "  \n" as whitespace. With preserveWhitespace the whole buffer is sent
	// as text.
	case 2:
	{
		index = textBuffer.W();
		while (index > 0)
		{
			index--;
			if (!IsXmlWhitespace(TextUtil.S(textBuffer, index)))
			{
				index++;
				break;
			}
		}
		if (preserveWhitespace)
		{
			index = textBuffer.W();
		}
		if (index > 0)
		{
			data = TextUtil.K(textBuffer, 0, index);
			NotifyText(data);
			if (buildTree && domRoot != null)
			{
				domRoot.jro.OGI(data);
			}
		}
		if (index < textBuffer.W())
		{
			NotifyWhitespace(TextUtil.u(textBuffer, index));
		}
	}
	break;
	// Used at a newline when flushOnNewline is on. For "ab \n", "ab" is sent and " \n" stays in a
	// new buffer, so whitespace that turns out to precede a tag can still be reported as
	// whitespace. This case returns early and skips the final clear.
	case 3:
	{
		index = textBuffer.W();
		while (index > 0)
		{
			index--;
			if (!IsXmlWhitespace(TextUtil.S(textBuffer, index)))
			{
				index++;
				break;
			}
		}
		if (index > 0)
		{
			data = TextUtil.K(textBuffer, 0, index);
			NotifyText(data);
			if (buildTree && domRoot != null)
			{
				domRoot.jro.OGI(data);
			}
		}
		textBuffer = new SqlStringBuilder(TextUtil.u(textBuffer, index));
		return;
	}
	}
	textBuffer.C(0);
	}

	/// <summary>
	/// Called when a character that cannot continue the name ends an entity. Only with tree
	/// building are the five predefined names and numeric references expanded: "#x" forms go
	/// through TextUtil.f and decimal forms through Convert.ToInt32. A bad number is swallowed.
	/// Like an unknown name, it is then rebuilt as written, such as "&amp;foo;", with ';' kept only
	/// when it was the terminator.
	/// </summary>
	private void ResolveEntity(char endChar)
	{
	// Pending text is flushed first so the sink receives it before the entity event.
	FlushText(0);
	entityValue.C(0);
	string macro = entityBuffer.ToString();

	if (buildTree)
	{
		if (macro.Equals("lt"))
		{
			entityValue.OGI("<");
		}
		else if (macro.Equals("gt"))
		{
			entityValue.OGI(">");
		}
		else if (macro.Equals("amp"))
		{
			entityValue.OGI("&");
		}
		else if (macro.Equals("apos"))
		{
			entityValue.OGI("'");
		}
		else if (macro.Equals("quot"))
		{
			entityValue.OGI("\"");
		}
		else if (macro.StartsWith("#"))
		{
			try
			{
				char uc;
				if (macro.StartsWith("#x"))
				{
					uc = (char) TextUtil.f(TextUtil.K(macro, 2));
				}
				else
				{
					uc = (char) System.Convert.ToInt32(TextUtil.K(macro, 1));
				}
				entityValue.OGI(uc);
			}
			catch (Exception)
			{
			}
		}
	}
		if (entityValue.W() == 0)
	{
		entityValue.OGI('&');
		entityValue.OGI(macro);
		if (endChar == ';')
		{
			entityValue.OGI(endChar);
		}
	}
	NotifyEntity(macro, entityValue);
	entityBuffer.C(0);
	}

	/// <summary>
	/// Runs when the start tag's name ends. The element's namespace scope is pushed here, before
	/// its attributes are read, so its xmlns attributes land in its own scope. In strict mode the
	/// name goes to elementNames, which EndElement checks the closing name against.
	/// </summary>
	private void BeginElement()
	{
	FlushText(0);
	elementName = tokenBuffer.ToString();
	tokenBuffer.C(0);
	attributeName = "";
	PushNamespaceScope();
	if (strict)
	{
		elementNames.u(elementName);
	}
	}

	private void EndAttributeName()
	{
	attributeName = tokenBuffer.ToString();
	tokenBuffer.C(0);
	}

	/// <summary>
	/// In strict mode, an attribute whose name starts with "xmlns" is a declaration, not an
	/// attribute. The text after its first colon is the prefix (empty for plain xmlns), the value
	/// is the URI, and the binding joins the current element's scope. Other attributes go through
	/// ResolveAttributeName. If that throws a ParseException, the raw name is used without a
	/// namespace.
	/// </summary>
	private void EndAttribute()
	{
	if (strict && attributeName.StartsWith("xmlns"))
	{
		string prefix = "";
		int prefixIndex = attributeName.IndexOf(':');
		if (prefixIndex > 0)
		{
				prefix = StringUtil2.d(attributeName, prefixIndex + 1);
		}
		string val = tokenBuffer.ToString();
		NamespaceBinding binding = new NamespaceBinding(val, prefix);
		if (prefix.Equals("xmlns"))
		{
			defaultNamespace = binding;
		}
		if (trackNamespaceDecls)
		{
			namespaceDecls.Add(binding);
		}
		AddNamespaceToScope(binding);
		NotifyNamespaceDecl(prefix, val);
	}
	else
	{
		NameInfo name = null;
				try
				{
					 name = ResolveAttributeName(attributeName);
			}
		catch (ParseException)
			{
						name = new NameInfo(attributeName);
				}
		AddAttributeInfo(name.localName, name.namespaceUri, name.prefix, tokenBuffer.ToString());
	}
	attributeName = "";
	tokenBuffer.C(0);
	}

	/// <summary>
	/// EndElement reads the closing name from tokenBuffer, so the element name is placed there
	/// first. The start and end events are then sent back to back with the empty flag set.
	/// </summary>
	private void CloseEmptyElement()
	{
	tokenBuffer.C(0);
	tokenBuffer.OGI(elementName);
	StartElement(emptyTag);
	EndElement(emptyTag);
	}

	/// <summary>
	/// Entering an element whose name matches "SCRIPT" under StringUtil2.f sets inScript, which
	/// turns a '&lt;' followed by a non-name character into text. With a tree, a new DomNode built
	/// from the previous domRoot and the element's data becomes domRoot. It gets a fresh attributes
	/// list so that the node keeps the list it was given.
	/// </summary>
	private void StartElement(bool empty)
	{
	NameInfo noAtts = null;
	if (strict)
	{
			noAtts = ResolveElementName(elementName);
		}
		else
	{
			noAtts = new NameInfo(elementName);
		}
		if (elementName.Length == 6 && StringUtil2.f(elementName, "SCRIPT"))
	{
		inScript = true;
	}
	NotifyElementStart(noAtts.namespaceUri, noAtts.localName, elementName, empty);
	if (buildTree)
	{
		domRoot = new DomNode(domRoot, noAtts, attributes, namespaceDecls, tagStart, charPosition, this, lineNumber);
	}
	attributes = new ObjectList();
	elementName = "";
	}

	/// <summary>
	/// Pending text is flushed before the end event. In strict mode, a closing name that does not
	/// match elementNames throws ParseException 201. After that, every namespace declared on the
	/// element is reported through NotifyEndElement, the element's scope is popped, and the default
	/// namespace is looked up again for the enclosing scope.
	/// </summary>
	private void EndElement(bool empty)
	{
	FlushText(0);
	string newEl = tokenBuffer.ToString();
	NameInfo x = null;
		if (strict)
	{
		x = ResolveElementName(newEl);
	}
	else
	{
		x = new NameInfo(newEl);
	}
	if (inScript && StringUtil2.f(newEl, "SCRIPT"))
	{
		inScript = false;
	}
	NotifyElementEnd(x.namespaceUri, x.localName, newEl, empty);
	if (buildTree && domRoot != null)
	{
		domRoot.jrp = charPosition;
		if (empty)
		{
			domRoot.k = domRoot.n;
		}
		else
		{
			domRoot.k = tagStart;
		}
		if (domRoot.S() != null)
		{
			domRoot.S().P(domRoot);
			domRoot = domRoot.S();
		}
	}
	if (strict)
	{
		if (elementNames.y() || !newEl.Equals(elementNames.i()))
		{
			throw new ParseException(201, "Unbalanced element tag: " + newEl);
		}
		elementNames.S(elementNames.W() - 1);
		NamespaceDeclarationCount();
		ObjectList scope = (ObjectList) namespaceScopes.W(namespaceScopes.W() - 1);
		if (scope != null)
		{
			for (int i = 0; i < scope.W(); i++)
			{
				NamespaceBinding binding = (NamespaceBinding) scope.W(i);
				NotifyEndElement(binding.N());
			}
		}
	}
	PopNamespaceScope();
	defaultNamespace = FindNamespace("");
	tokenBuffer.C(0);
	}

	private void FlushComment()
	{
	FlushText(0);
	NotifyComment(tokenBuffer.ToString());
	tokenBuffer.C(0);
	}

	/// <summary>
	/// Only the text after the first space is scanned. For version="1.0" encoding='UTF-8', each
	/// xmlDeclPattern match yields a name (group 1) and a value (group 3). These pairs stand in
	/// attributes only for the NotifyXmlDecl call and are cleared afterwards.
	/// </summary>
	private void FlushXmlDeclaration()
	{
	FlushText(0);
	string tmp = tokenBuffer.ToString();
	int ix = tmp.IndexOf(' ');
	if (ix > -1)
	{
		string str = StringUtil2.d(tmp, ix + 1);
				RegexMatcher mr = xmlDeclPattern.R(str);
		if (mr.g())
		{
			do
			{
				string name = mr.S(1);
				string value = mr.S(3);
				attributes.Add(new AttributeInfo(name, "", "", value));
			} while (mr.v());
		}
	}
	NotifyXmlDecl(tmp);
	attributes.Clear();
	tokenBuffer.C(0);
	}

	private void FlushDoctype()
	{
	FlushText(0);
	NotifyDoctype(tokenBuffer.ToString());
	tokenBuffer.C(0);
	}

	/// <summary>
	/// The keyword in tokenBuffer, such as CDATA, goes to the sink together with the body in
	/// textBuffer. Using textBuffer here works because it was flushed when '!' began the
	/// declaration.
	/// </summary>
	private void FlushSection()
	{
	NotifyProcessingInstruction(tokenBuffer.ToString().Trim(), textBuffer.ToString());
	if (buildTree && tokenBuffer.ToString().Equals("EVDEFEN") && domRoot != null)
	{
		domRoot.jro.OGI(textBuffer);
	}
	tokenBuffer.C(0);
	textBuffer.C(0);
	}

	/// <summary>
	/// A cached NameInfo is reused only while its namespace still equals the one its prefix
	/// resolves to now. Otherwise an entry keyed by name and URI is fetched or created, so the same
	/// qname can carry different URIs in different scopes. An unprefixed name looks up the empty
	/// prefix. When no default namespace is in scope, it raises error 202 unless
	/// IgnoreBadElementPrefixes is on.
	/// </summary>
	private NameInfo ResolveElementName(string qname)
	{
	NameInfo x = LookupName(qname);
	if (x != null)
	{
		string defNS = GetElementNamespace(x.prefix);
		if (defNS != x.namespaceUri)
		{
					x = GetOrAddName(qname, x.prefix, x.localName, defNS);
		}
	}
	else
	{
		int i = qname.IndexOf(':');
		string name = StringUtil2.d(qname, i + 1);
		string prefix = "";
		if (i > 0)
		{
			prefix = StringUtil2.d(qname, 0, i);
		}
		string defNS = GetElementNamespace(prefix);
				x = GetOrAddName(qname, prefix, name, defNS);
	}
	return x;
	}

	/// <summary>
	/// With the ignore flag set (the default), the error is passed to d() and the element gets an
	/// empty namespace; otherwise the error ends parsing.
	/// </summary>
	private string GetElementNamespace(string prefix)
	{
	NamespaceBinding binding = FindNamespace(prefix);
	if (binding == null)
	{
		ParseException error = new ParseException(202, "Unknown element prefix (can't find namespace).");
			if (!IgnoreBadElementPrefixes())
		{
			throw error;
		}
		d(error);
		return "";
	}
	return binding.N();
	}

	/// <summary>
	/// Unlike elements, unprefixed attributes never take the default namespace: a null or empty
	/// prefix gives "" without a lookup.
	/// </summary>
	private string GetAttributeNamespace(string prefix)
	{
	if (prefix == null || prefix.Length == 0)
	{
		return "";
	}
	NamespaceBinding binding = FindNamespace(prefix);
	if (binding == null)
	{
		ParseException error = new ParseException(203, "Unknown attribute prefix (can't find namespace).");
		if (!IgnoreBadAttributePrefixes())
		{
			throw error;
		}
		d(error);
		return "";
	}
	return binding.N();
	}

	private NameInfo LookupName(string q)
	{
	return (NameInfo) DictionaryHelper.Q(nameTable, q);
	}

	/// <summary>
	/// Entries are keyed by q alone when ns is empty, and otherwise by q + ":" + ns, so q "a:b"
	/// with ns "urn:x" gives "a:b:urn:x". A new entry that has a namespace is also stored under
	/// plain q, which is the key LookupName reads.
	/// </summary>
	internal NameInfo GetOrAddName(string q, string prefix, string name, string ns)
	{
	string key = q;
	if (ns != null && ns.Length > 0)
	{
		key = key + ":" + ns;
	}
	NameInfo val = (NameInfo) DictionaryHelper.Q(nameTable, key);
	if (val == null)
	{
		val = new NameInfo(prefix, name, ns, q);
		DictionaryHelper.B(nameTable, key, val);
		if (ns != null && ns.Length > 0)
		{
			DictionaryHelper.B(nameTable, q, val);
		}
	}
	return val;
	}

	/// <summary>
	/// Guarded so that an end tag with no open scope, which can happen outside strict mode, does
	/// nothing.
	/// </summary>
	private void PopNamespaceScope()
	{
	if (namespaceScopes.W() > 0)
	{
		namespaceScopes.S(namespaceScopes.W() - 1);
	}
	}

	private void PushNamespaceScope()
	{
	namespaceScopes.Add(null);
	}

	/// <summary>
	/// Scope slots start as null and get a list only at their first declaration, so elements
	/// without declarations need no list.
	/// </summary>
	private void AddNamespaceToScope(NamespaceBinding att)
	{
	int stackTop = namespaceScopes.W() - 1;
	var list = (ObjectList) namespaceScopes.W(stackTop);
	if (list == null)
	{
		list = new ObjectList();
		namespaceScopes.g(list, stackTop);
	}

	list.Add(att);
	}

	/// <summary>
	/// Walks from the innermost scope outward, and within each scope in declaration order, so the
	/// nearest declaration of a prefix wins. A null prefix is compared as "" against binding.C().
	/// </summary>
	private NamespaceBinding FindNamespace(string prefix)
	{
		prefix = prefix == null ? "" : prefix;
	// walk the scopes backwards
	for (int i = namespaceScopes.W() - 1; i >= 0; i--)
	{
		var list = (ObjectList) namespaceScopes.W(i);
		if (list != null)
		{
			for (int j = 0; j < list.W(); j++)
			{
				NamespaceBinding binding = (NamespaceBinding) list.W(j);
				if (prefix.Equals(binding.C()))
				{
					return binding;
				}
			}
		}
	}
	return null;
	}

	/// <summary>
	/// The xml prefix is bound to its fixed W3C namespace without a scope lookup. Other prefixes go
	/// through GetAttributeNamespace, which may throw ParseException 203.
	/// </summary>
	private NameInfo ResolveAttributeName(string q)
	{
	NameInfo att = LookupName(q);
	if (att != null)
	{
		string attNS = GetAttributeNamespace(att.prefix);
		if (attNS != att.namespaceUri)
		{
					att = GetOrAddName(q, att.prefix, att.localName, attNS);
		}
	}
	else
	{
		string name = q;
		string ns = "";
		string prefix = "";
		int i = q.IndexOf(':');
		if (i > 0)
		{
				prefix = StringUtil2.d(q, 0, i);
					if (prefix.Equals("xml"))
			{
				ns = "http://www.w3.org/XML/1998/namespace";
			}
			name = StringUtil2.d(q, i + 1);
		}
		if (ns.Length == 0)
		{
				ns = GetAttributeNamespace(prefix);
		}
		att = GetOrAddName(q, prefix, name, ns);
	}
	return att;
	}

	/// <summary>
	/// Each character is added to the raw and capture buffers before it is handled, including
	/// characters the state machine later drops. lineNumber counts only '\n'. charPosition is
	/// incremented before HandleChar, so inside the handlers it is the 1-based position of c.
	/// </summary>
	protected internal void ProcessChar(char c)
	{
	if (rawBuffer != null)
	{
		rawBuffer.OGI(c);
	}
	if (captureBuffer != null)
	{
		captureBuffer.OGI(c);
	}
	if (c == '\n')
	{
		lineNumber++;
	}
	charPosition++;
	HandleChar(c);
	}

	/// <summary>
	/// '&amp;' starts an entity and '&lt;' starts a tag. tagStart becomes charPosition - 1, the
	/// zero-based index of the '&lt;' (2 for "ab&lt;"). A newline is buffered first; then, with
	/// flushOnNewline on (the default), the text up to it is sent while its trailing whitespace
	/// stays buffered.
	/// </summary>
	private void HandleTextChar(char c)
	{
		switch (c)
		{
		case '&':
			entityBuffer.C(0);
			this.state = TextEntity;
			break;
		case '<':
		{
			tagStart = charPosition - 1;
			FlushText(2);
			tokenBuffer.C(0);
			this.state = TagOpen;
		}
			break;
		case '\n':
		{
			AppendChar(c);
			if (!flushOnNewline)
			{
				break;
			}
			FlushText(3);
		}
			break;
		default:
			AppendChar(c);
			break;
		}
	}

	/// <summary>
	/// Returns false when c was passed back to HandleChar because the '&lt;' turned out to be text,
	/// either inside a script or because the prefix filters rejected the name. The caller must then
	/// return at once so lastChar is not updated a second time. '/' opens an end tag only directly
	/// after '&lt;'.
	/// </summary>
	private bool HandleTagNameChar(char c)
	{
		if (IsNameChar(c))
		{
			tokenBuffer.OGI(c);
		}
		else if (c == '!')
		{
			tokenBuffer.C(0);
			FlushText(0);
			this.state = Declaration;
		}
		else if (c == '?')
		{
			tokenBuffer.C(0);
			FlushText(0);
			this.state = XmlDeclaration;
		}
		else if (c == '/' && lastChar == '<')
		{
			this.state = EndTagName;
		}
		else if (inScript)
		{
			AppendChar('<');
			AppendText(tokenBuffer.ToString());
			this.state = Text;
			HandleChar(c);
			return false;
		}
		else if (!MatchesPrefixFilter(tokenBuffer))
		{
			AppendChar('<');
			AppendText(tokenBuffer.ToString());
			this.state = Text;
			HandleChar(c);
			return false;
		}
		else
		{
				BeginElement();
			if (c == '>')
			{
				if (lastChar == '/')
				{
					CloseEmptyElement();
				}
				else
				{
					StartElement(notEmpty);
				}
				this.state = AfterTag;
			}
			else
			{
				this.state = InTag;
			}
		}
		return true;
	}

	/// <summary>
	/// Dispatches c on the current state. Several branches switch state and call HandleChar(c)
	/// again, so the new state handles the same character. Most of those paths then return, so the
	/// lastChar update at the end runs once for c.
	/// </summary>
	private void HandleChar(char c)
	{
	switch (state)
	{
	// Whitespace right after a tag is held back, and the next other character decides how it is
	// reported. Before '<' it is always sent as whitespace. Before anything else it is sent as
	// whitespace only when preserveWhitespace is off, and otherwise stays as text.
	case AfterTag:
	{
		if (IsXmlWhitespace(c))
		{
			AppendChar(c);
			break;
		}
		if (c == '<' || !preserveWhitespace)
		{
			FlushText(1);
		}
		this.state = Text;
		HandleTextChar(c);
	}
	break;
	case Text:
		HandleTextChar(c);
		break;
	case TagOpen:
	{
		// charPosition has moved one past the '<', so subtracting 2 points at it again. A '<' not
		// followed by a name start, '/', '?' or '!', as in "a < b", is put back as text.
		tagStart = charPosition - 2;
		if (!IsNameStartChar(c) && c != '/' && c != '?' && c != '!')
		{
			AppendChar('<');
			this.state = Text;
			HandleChar(c);
			return;
		}
		this.state = TagName;
		if (!HandleTagNameChar(c))
		{
			return;
		}
	}
	break;
	case TagName:
		if (!HandleTagNameChar(c))
		{
			return;
		}
		break;
	case EndTagName:
	{
		// lastChar is '/' only for the first character after "</", so "</ " or "</1" becomes text.
		if (lastChar == '/' && !IsNameStartChar(c))
		{
			AppendText("</");
			this.state = Text;
			HandleChar(c);
		}
		else if (IsNameChar(c))
		{
			tokenBuffer.OGI(c);
		}
		else
		{
			this.state = EndTagAfterName;
			HandleChar(c);
		}
	}
	break;
	case EndTagAfterName:
	{
		if (IsXmlWhitespace(c))
		{
			break;
		}
		// Closing tags that the prefix filters reject go back into the text as written.
		if (!MatchesPrefixFilter(tokenBuffer))
		{
			AppendText("</");
			AppendText(tokenBuffer.ToString());
			this.state = Text;
			HandleChar(c);
			return;
		}
			EndElement(notEmpty);
		// Any character other than '>' after the end tag name, as in "</a b>", leads to
		// EndTagTail. That state throws in strict mode and otherwise skips everything up to '>'.
		this.state = c == '>' ? AfterTag : EndTagTail;
	}
	break;
	case EndTagTail:
	{
		if (strict)
		{
			throw new ParseException(204, "Invalid XML markup.");
		}
		if (c == '>')
		{
			this.state = Text;
		}
	}
	break;
	case InTag:
	{
		// '/' is skipped here. When '>' follows, lastChar is '/' and the element is closed as
		// empty.
		if (IsXmlWhitespace(c) || c == '/')
		{
			break;
		}
		if (c == '>')
		{
			if (lastChar == '/')
			{
				CloseEmptyElement();
			}
			else
			{
				StartElement(notEmpty);
			}
			this.state = AfterTag;
		}
		else
		{
			tokenBuffer.OGI(c);
			this.state = AttributeName;
		}
	}
	break;
	case AttributeName:
	{
		// Whitespace, '>', '=' or '/' ends the name. For '>' or '/', the attribute is completed at
		// once with an empty value, as in "<input checked>". Whitespace waits in
		// AfterAttributeName to see whether '=' follows.
		if (IsXmlWhitespace(c) || c == '>' || c == '=' || c == '/')
		{
			EndAttributeName();
			if (IsXmlWhitespace(c))
			{
				this.state = AfterAttributeName;
			}
			else
			{
				if (c != '=')
				{
						EndAttribute();
				}
				if (c == '>')
				{
					if (lastChar == '/')
					{
						CloseEmptyElement();
					}
					else
					{
						StartElement(notEmpty);
					}
					this.state = AfterTag;
				}
				else
				{
					this.state = (c == '=') ? AfterEquals : InTag;
				}
			}
		}
		else
		{
			tokenBuffer.OGI(c);
		}
	}
	break;
	case AfterAttributeName:
	{
		if (IsXmlWhitespace(c))
		{
			break;
			}
		if (c == '=')
		{
			this.state = AfterEquals;
		}
		else if (c == '>')
		{
					EndAttribute();
			if (lastChar == '/')
			{
				CloseEmptyElement();
			}
			else
			{
				StartElement(notEmpty);
			}
			this.state = AfterTag;
		}
		else if (c == '/')
		{
			// The '/' of " />" ends the tag; InTag closes the empty element at '>'.
					EndAttribute();
			this.state = InTag;
		}
		else
		{
					// Any other character after the whitespace means the previous attribute had no
					// value: it is completed empty, and c starts the next name.
					EndAttribute();
			tokenBuffer.OGI(c);
			this.state = AttributeName;
		}
	}
	break;
	case AfterEquals:
	{
		if (IsXmlWhitespace(c))
		{
			break;
		}
		switch (c)
		{
		// '>' right after '=' is invalid. Strict mode throws; otherwise the attribute gets an
		// empty value.
		case '>':
			if (strict)
			{
				throw new ParseException(204, "Invalid XML markup.");
			}
				EndAttribute();
			if (lastChar == '/')
			{
				CloseEmptyElement();
			}
			else
			{
				StartElement(notEmpty);
			}
			this.state = AfterTag;
			break;
		case '\'':
			this.state = SingleQuotedValue;
			break;
		case '&':
			entityBuffer.C(0);
			this.state = UnquotedEntity;
			break;
		case '"':
			this.state = DoubleQuotedValue;
			break;
		default:
			tokenBuffer.OGI(c);
			this.state = UnquotedValue;
			break;
		}
	}
	break;
	case UnquotedValue:
	{
		if (c == '&')
		{
			entityBuffer.C(0);
			this.state = UnquotedEntity;
		}
		else if (IsXmlWhitespace(c) || c == '>')
		{
			// In "<a b=c/>" the '/' was collected as part of the value. It is trimmed, so the
			// value is "c" and the tag closes as empty.
			if (c == '>' && lastChar == '/')
			{
				tokenBuffer.C(tokenBuffer.W() - 1);
			}
					EndAttribute();
			if (c == '>')
			{
				if (lastChar == '/')
				{
					CloseEmptyElement();
				}
				else
				{
					StartElement(notEmpty);
				}
				this.state = AfterTag;
			}
			else
			{
				this.state = InTag;
			}
		}
		else
		{
			tokenBuffer.OGI(c);
		}
	}
	break;
	case SingleQuotedValue:
	{
		switch (c)
		{
		case '&':
			entityBuffer.C(0);
			this.state = SingleQuotedEntity;
			break;
		case '\'':
					EndAttribute();
			this.state = InTag;
			break;
		default:
			tokenBuffer.OGI(c);
			break;
		}
	}
	break;
	case DoubleQuotedValue:
	{
		switch (c)
		{
		case '&':
			entityBuffer.C(0);
			this.state = DoubleQuotedEntity;
			break;
		case '"':
					EndAttribute();
			this.state = InTag;
			break;
		default:
			tokenBuffer.OGI(c);
			break;
		}
	}
	break;
	// Entity names grow from name characters and '#'. The first other character ends the entity:
	// its resolved value joins the text, or, while capturing, the name and terminator are copied
	// unresolved. A terminator other than ';' is then handled again as text, so "&amp " resolves
	// and keeps the space.
	case TextEntity:
	{
		if (IsNameChar(c) || c == '#')
		{
			entityBuffer.OGI(c);
			break;
		}
		if (!IsCapturing())
		{
			ResolveEntity(c);
			AppendText(entityValue.ToString());
		}
		else
		{
			AppendText(entityBuffer.ToString());
			AppendChar(c);
			entityBuffer.C(0);
		}
		this.state = Text;
		if (c != ';')
		{
			HandleChar(c);
			return;
		}
	}
	break;
	// Unquoted and double-quoted values always resolve entities, even while capturing; only the
	// text and single-quoted paths copy them through.
	case UnquotedEntity:
	{
		if (IsNameChar(c) || c == '#')
		{
			entityBuffer.OGI(c);
			break;
		}
		ResolveEntity(c);
		tokenBuffer.OGI(entityValue.ToString());
		this.state = UnquotedValue;
		if (c != ';')
		{
			HandleChar(c);
			return;
		}
	}
	break;
	case SingleQuotedEntity:
	{
		if (IsNameChar(c) || c == '#')
		{
			entityBuffer.OGI(c);
			break;
		}
		if (!IsCapturing())
		{
			ResolveEntity(c);
			tokenBuffer.OGI(entityValue.ToString());
		}
		else
		{
			tokenBuffer.OGI("&");
			tokenBuffer.OGI(entityBuffer.ToString());
			tokenBuffer.OGI(c);
			entityBuffer.C(0);
		}
		this.state = SingleQuotedValue;
		if (c != ';')
		{
			HandleChar(c);
			return;
		}
	}
	break;
	case DoubleQuotedEntity:
	{
		if (IsNameChar(c) || c == '#')
		{
			entityBuffer.OGI(c);
			break;
		}
		ResolveEntity(c);
		tokenBuffer.OGI(entityValue.ToString());
		this.state = DoubleQuotedValue;
		if (c != ';')
		{
			HandleChar(c);
			return;
		}
	}
	break;
	// The '?' before '>' was collected and is trimmed, so <?xml version="1.0"?> leaves xml
	// version="1.0" in tokenBuffer.
	case XmlDeclaration:
	{
		if (c == '>' && lastChar == '?')
		{
			if (tokenBuffer.W() > 0)
			{
				tokenBuffer.C(tokenBuffer.W() - 1);
			}
			FlushXmlDeclaration();
			this.state = AfterTag;
		}
		else
		{
			tokenBuffer.OGI(c);
		}
	}
	break;
	// Reached after "<!-". A second '-' opens a comment; any other character turns it into a
	// doctype-like declaration that starts with "-" and c.
	case CommentStart:
	{
		if (c == '-')
		{
			tokenBuffer.C(0);
			this.state = CommentBody;
		}
		else
		{
			this.state = Doctype;
			tokenBuffer.OGI(c);
		}
	}
	break;
	case CommentBody:
	{
		if (c == '-')
		{
			this.state = CommentDash;
		}
		else
		{
			tokenBuffer.OGI(c);
		}
	}
	break;
	// A single '-' inside a comment is put back together with the character after it, and "--"
	// ends the body. Without capture the comment is sent here; while capturing it is sent at '>'.
	case CommentDash:
	{
		if (c == '-')
		{
			if (!IsCapturing())
			{
				FlushComment();
			}
			this.state = CommentEnd;
		}
		else
		{
			tokenBuffer.OGI(lastChar);
			tokenBuffer.OGI(c);
			this.state = CommentBody;
		}
	}
	break;
	// After "--", only '>' is allowed, and anything else throws ParseException 204. With
	// htmlComments, whitespace is skipped and another '-' goes back to CommentStart, so a
	// following '-' begins a fresh comment body.
	case CommentEnd:
	{
		if (htmlComments)
		{
			if (c == '-')
			{
				this.state = CommentStart;
				break;
			}
			if (char.IsWhiteSpace(c))
			{
				break;
			}
		}
		if (c != '>')
		{
			throw new ParseException(204, "Invalid XML: extra characters in comment declaration.");
		}
		if (IsCapturing())
		{
			FlushComment();
		}
		this.state = AfterTag;
	}
	break;
	// Collects the keyword of a "<![" section up to '['. A "]>" seen before any '[' ends the
	// section with an empty body.
	case SectionKeyword:
	{
		if (c == '[')
		{
			this.state = SectionContent;
		}
		else if (c == '>' && lastChar == ']')
		{
			tokenBuffer.C(tokenBuffer.W() - 1);
			FlushSection();
			this.state = Text;
		}
		else
		{
			tokenBuffer.OGI(c);
		}
	}
	break;
	case SectionContent:
	{
		// The body ends at "]]>". Both ']' were already appended to textBuffer and are removed
		// before flushing, so "<![CDATA[ab]]>" gives the sink "CDATA" and "ab".
		if (c == '>' && lastChar == ']' && previousChar == ']')
		{
			textBuffer.C(textBuffer.W() - 2);
			FlushSection();
			this.state = Text;
		}
		else
		{
			textBuffer.OGI(c);
		}
	}
	break;
	// Follows "<!": '[' starts a section, '-' a possible comment, '>' an empty declaration that is
	// dropped, and anything else a doctype.
	case Declaration:
	{
		if (c == '[')
		{
			this.state = SectionKeyword;
		}
		else if (c == '-')
		{
			tokenBuffer.OGI(c);
			this.state = CommentStart;
		}
		else if (c == '>')
		{
			this.state = AfterTag;
		}
		else
		{
			this.state = Doctype;
			tokenBuffer.OGI(c);
		}
	}
	break;
	// Quoted strings and a bracketed internal subset have their own states so that a '>' inside
	// them does not end the declaration. Every character, delimiters included, is kept for
	// NotifyDoctype.
	case Doctype:
	{
		if (c == '>')
		{
			this.state = AfterTag;
			FlushDoctype();
			break;
		}
		if (c == '[')
		{
			this.state = DoctypeSubset;
		}
		else if (c == '"')
		{
			this.state = DoctypeDoubleQuote;
		}
		else if (c == '\'')
		{
			this.state = DoctypeSingleQuote;
		}
		tokenBuffer.OGI(c);
	}
	break;
	case DoctypeSubset:
	{
		if (c == ']')
		{
			this.state = Doctype;
		}
		tokenBuffer.OGI(c);
	}
	break;
	case DoctypeSingleQuote:
	{
		if (c == '\'')
		{
			this.state = Doctype;
		}
		tokenBuffer.OGI(c);
	}
	break;
	case DoctypeDoubleQuote:
	{
		if (c == '"')
		{
			this.state = Doctype;
		}
		tokenBuffer.OGI(c);
	}
	break;
	}
	// Updated only here, after the state has handled c, so lookbacks such as lastChar == '/' see
	// the character before c. With checkPendingException on, base.H() runs after every character.
	previousChar = lastChar;
	lastChar = c;
	if (checkPendingException)
	{
		base.H();
	}
	}

	public void NotifyText(string data)
	{
	if (eventSink != null)
	{
		eventSink.OUG(data);
	}
	}

	public void NotifyNamespaceDecl(string key, string value)
	{
	if (eventSink != null)
	{
		eventSink.Yp(key, value);
	}
	}

	public void NotifyEndElement(string value)
	{
	if (eventSink != null)
	{
		eventSink.OUF(value);
	}
	}

	public void NotifyWhitespace(string data)
	{
	if (eventSink != null)
	{
		eventSink.OUM(data);
	}
	}

	/// <summary>
	/// The sink gets the value in a one-element array and may replace it. Whatever it leaves in the
	/// array becomes the entity value that the caller then adds to text or to the attribute value.
	/// </summary>
	public void NotifyEntity(string macro, SqlStringBuilder macroVal)
	{
	if (eventSink != null)
	{
		string[] val = new string[]{macroVal.ToString()};
		eventSink.Yx(macro, val);
		macroVal.C(0);
		macroVal.OGI(val[0]);
	}
	}

	public void NotifyElementStart(string qname, string ns, string name, bool empty)
	{
	if (eventSink != null)
	{
		eventSink.bx(qname, ns, name, empty);
	}
	}

	public void NotifyElementEnd(string qname, string ns, string name, bool empty)
	{
	if (eventSink != null)
	{
		eventSink.bs(qname, ns, name, empty);
	}
	}

	public void NotifyXmlDecl(string inst)
	{
	if (eventSink != null)
	{
		eventSink.OUq(inst);
	}
	}

	public void NotifyComment(string decl)
	{
	if (eventSink != null)
	{
		eventSink.OUb(decl);
	}
	}

	public void NotifyProcessingInstruction(string qname, string val)
	{
	if (eventSink != null)
	{
		eventSink.Yk(qname, val);
	}
	}

	public void NotifyDoctype(string content)
	{
	if (eventSink != null)
	{
		eventSink.OUJ(content);
	}
	}

	public override void ReportError(int a, string text)
	{
	if (eventSink != null)
	{
		eventSink.Ys(a, text);
	}
	}

	/// <summary>
	/// State codes for HandleChar. Only their distinctness matters.
	/// </summary>
	private const int Text = 0;

	private const int TagName = 1;

	private const int TagOpen = 2;

	private const int InTag = 3;

	private const int AttributeName = 4;

	private const int AfterAttributeName = 5;

	private const int AfterEquals = 6;

	private const int UnquotedValue = 7;

	private const int AfterTag = 8;

	private const int SingleQuotedValue = 11;

	private const int DoubleQuotedValue = 12;

	private const int EndTagName = 13;

	private const int TextEntity = 14;

	private const int UnquotedEntity = 15;

	private const int SingleQuotedEntity = 16;

	private const int DoubleQuotedEntity = 17;

	private const int EndTagTail = 18;

	private const int CommentStart = 19;

	private const int CommentBody = 20;

	private const int XmlDeclaration = 21;

	private const int Declaration = 22;

	private const int Doctype = 23;

	private const int SectionContent = 24;

	private const int SectionKeyword = 25;

	private const int DoctypeSingleQuote = 26;

	private const int DoctypeDoubleQuote = 27;

	private const int DoctypeSubset = 28;

	private const int EndTagAfterName = 29;

	private const int CommentDash = 30;

	private const int CommentEnd = 31;

	private int state;

	private char lastChar;

	private char previousChar;

	private SqlStringBuilder textBuffer;

	private SqlStringBuilder entityBuffer;

	private SqlStringBuilder tokenBuffer;

	private SqlStringBuilder entityValue;

	/// <summary>
	/// When non-null, receives a copy of every character and switches entities and comments to
	/// their capturing paths.
	/// </summary>
	private SqlStringBuilder captureBuffer;

	protected internal SqlStringBuilder rawBuffer;

	private string elementName;

	private string attributeName;

	/// <summary>
	/// Named values for the empty flag passed to StartElement and EndElement.
	/// </summary>
	private static bool emptyTag = true;

	private static bool notEmpty = false;

	private bool strict;

	private bool buildTree;

	private bool htmlComments;

	protected internal ObjectList elementNames;

	protected internal ObjectList namespaceScopes;

	protected internal ObjectList namespaceDecls;

	protected internal ObjectList attributes;

	protected internal DomNode domRoot;

	protected internal DomNode currentNode;

	private NamespaceBinding defaultNamespace;

	/// <summary>
	/// Group 1 is the pseudo-attribute name, group 2 an optional quote and group 3 the value. The
	/// lookbehinds take the text up to the matching closing quote, while unquoted values take word
	/// characters only.
	/// </summary>
	private static RegexWrapper xmlDeclPattern = new RegexWrapper("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");

	private bool inScript;

	private bool preserveWhitespace;

	private bool errorOnEmptyAttr;

	/// <summary>
	/// 1-based count of the characters processed so far; see ProcessChar.
	/// </summary>
	internal int charPosition;

	private int tagStart;

	private ParserEventSink eventSink;

	internal int bytePosition;

	internal int errorCount;

	private NamespaceBinding emptyNamespace = new NamespaceBinding("", "");

	/// <summary>
	/// Cache of resolved names shared by elements and attributes. ResetState does not clear it, so
	/// it survives across documents.
	/// </summary>
	protected internal ArgumentList nameTable = new ArgumentList();

	private bool trackNamespaceDecls = true;

	private string currentXPath = "";

	private bool resolveXPathOnSet = true;

	private string extraNameChars = "";

	private string extraWhitespaceChars = "";

	private int prefixFlags = 3;

	private bool flushOnNewline = true;

	private bool checkPendingException = true;

	internal int lineNumber = 1;

	internal string placeholderText = "string-data";

	internal string lastMessage = "";

	/// <summary>
	/// Checked by MatchesPrefixFilter; empty by default, so every tag is accepted.
	/// </summary>
	private ItemList<string> prefixFilters = new ItemList<string>();

}

}
