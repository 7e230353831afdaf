/*
 * Parses XML text fed in chunks and turns repeated elements into result rows. WriteChars passes
 * characters to SourceReader, whose callbacks reach BeginElement, WriteCharacters and EndElement;
 * PathWriter tracks the current element path and TextBuffer holds its text. An element matching
 * ArrayItemPath opens a row in OutputQueue. Closing that element flushes any pending name/value
 * pair and emits finished rows into ResultPool or ResultSink. Inside a row, values under NamePath
 * and ItemPath are paired into one column, and paths listed in ValueMap become mapped columns. An
 * exception in a callback is kept in PendingException, and element and text events then return
 * early.
 */
using System;

namespace DataAccess {
internal partial class XmlStreamHandler : XmlStreamBase, ICharSink, IXmlHandler {
	protected internal string ArrayItemPath = "";

	protected internal string NamePath = "";

	protected internal string ItemPath = "";

	protected internal ColumnIndex ValueMap = null;

	protected internal bool UseBufferedWrites = false;

	protected internal ColumnFlattener OutputQueue = null;

	protected internal TextBuffer TextBuffer = new TextBuffer(1024);

	/// <summary>
	/// True when the current element was reported empty, so its value is written as null.
	/// </summary>
	protected internal bool HasNullValue = false;

	/// <summary>
	/// Opened when the first element below an item starts; while it is non-empty it receives each
	/// element name and attribute.
	/// </summary>
	private ElementStack elementStack = new ElementStack();

	protected internal PathBuilder PathWriter = null;

	protected internal string LocalName = "";

	protected internal bool HasValueMap = false;

	/// <summary>
	/// Each wildcard flag makes the matching path compare through StringUtil.WildcardMatch as well
	/// as by exact text.
	/// </summary>
	private bool wildcardArrayPath = false;

	private bool wildcardNamePath = false;

	private bool wildcardItemPath = false;

	protected internal ColumnIndex ItemPathCache = new ColumnIndex();

	/// <summary>
	/// These three fields hold a name/value pair waiting to be written; FlushPending writes it once
	/// both parts arrive, or on a forced flush.
	/// </summary>
	private string pendingName;

	private string pendingValue = null;

	private string pendingPath = null;

	/// <summary>
	/// -1 outside an item, 0 on the element matching ItemPath, and one more for each level below
	/// it.
	/// </summary>
	private int itemDepth = 0;

	protected internal string RootElementName;

	protected internal CacheContext ResultPool;

	protected internal ConnectionWrapper SourceReader;

	protected internal IRowRemover ResultSink = null;

	public void WriteChars(char[] buffer, int offset, int count) {
		ThrowPending();
		CheckMarkup();
		try {
			SourceReader.Parse(buffer, offset, count);
		}
		catch (System.Exception ex) {
			// Parser errors whose message contains "Invalid XML" become a 500 error saying JSON
			// was expected; any other error becomes a ProviderException with code 500.
			if (StringUtil.GetMessage(ex).Contains("Invalid XML")) {
				throw JsonErrorFactory.CreateError("500", "{0} Expected json, but could not parse the response.", new object[]{StringUtil.GetMessage(ex)});
			}
			throw new ProviderException("500", StringUtil.GetMessage(ex));
		}
	}

	public void ResetState() {
		OutputQueue.Reset();
		ThrowPending();
	}

	public virtual void SetValueMap(ColumnIndex map) {
		ValueMap = CopySelectors(map);
		// A null or empty map turns mapped columns off.
		HasValueMap = map != null && map.Size() > 0;
	}

	public virtual void WriteCharacters(string text) {
		if (PendingException != null) {
			return;
		}
		try {
			TextBuffer.Append(text);
		}
		catch (System.Exception ex) {
			PendingException = ex;
		}
	}

	public void WriteTextNode(string name, string value) {
		WriteCharacters(value);
	}

	/// <summary>
	/// Keeps the part after the first colon, so "x:item" gives "item"; with a leading colon or no
	/// colon the name stays whole.
	/// </summary>
	private void SetLocalName(string qualifiedName) {
		int colon = qualifiedName.IndexOf(':');
		if (colon > 0) {
			LocalName = StringSlicer.Substring(qualifiedName, colon + 1);
		}
		else {
			LocalName = qualifiedName;
		}
	}

	private void WriteAttributeValues() {
		bool hasElements = ! elementStack.IsEmpty();
		for (int count = SourceReader.GetAttributeCount(), i = 0; i < count; i++) {
			string name = SourceReader.GetAttributeName(i);
			string value = SourceReader.GetAttributeValue(i);
			if (hasElements) {
				elementStack.SetAllAttributes(name, value);
			}
			PathWriter.AppendAttribute(name);
			WriteNamedValue(PathWriter.ToString(), value);
			PathWriter.EndSegment();
		}
	}

	public virtual void BeginElement(string uri, string qualifiedName, string localName, bool isEmpty) {
		if (PendingException != null) {
			return;
		}
		// Text from the previous element is cleared so only this element's characters are
		// collected.
		TextBuffer.Truncate(0);
		HasNullValue = isEmpty;
		try {
			SetLocalName(qualifiedName);
			PathWriter.AppendSegment(LocalName);
			string path = PathWriter.ToString();
			if (OutputQueue.HasParent()) {
				// Inside a row, reaching ItemPath resets itemDepth to 0 and remembers the local
				// name; deeper elements raise the depth only while it is not negative.
				if (wildcardItemPath && StringUtil.WildcardMatch(ItemPath, path, true) || PathBuilder.SameText(path, ItemPath)) {
					RootElementName = LocalName;
					itemDepth = 0;
				}
				else if (itemDepth >= 0) {
					itemDepth++;
				}
				// The first element below an item starts the stack and gets the item's name set on
				// it.
				if (elementStack.IsEmpty() && itemDepth > 0) {
					elementStack.Push(path);
					elementStack.SetAllNames(RootElementName);
				}
			}
			else {
				bool matched;
				
				// Outside a row, a wildcard ArrayItemPath is resolved first. A match emits the
				// rows finished so far before the new row path is pushed.
				if (wildcardArrayPath) {
					path = ResolveArrayPath(path);
					matched = PathBuilder.SameText(path, ArrayItemPath);
				}
				else {
					matched = PathBuilder.SameText(path, ArrayItemPath);
				}
				if (matched) {
					EmitRows();
					OutputQueue.PushPath(path);
					itemDepth = -1;
				}
			}
			if (! elementStack.IsEmpty()) {
				elementStack.SetAllNames(qualifiedName);
			}
			if (UseBufferedWrites) {
				WriteAttributeValues();
			}
		}
		catch (System.Exception ex) {
			PendingException = ex;
		}
	}

	public void EndElement(string uri, string qualifiedName, string localName, bool isEmpty) {
		if (PendingException != null) {
			return;
		}
		try {
			string stackValue = null;
			// Collected nested content is processed here; when IsTopEmpty reports true, TopContent
			// becomes this element's value and the top entry is popped.
			if (! elementStack.IsEmpty()) {
				elementStack.RemovePrefixFromAll(TextBuffer.ToString());
				elementStack.ReleaseAll();
				if (elementStack.IsTopEmpty()) {
					stackValue = elementStack.TopContent();
					elementStack.Pop();
				}
			}
			string path = PathWriter.ToString();
			SetLocalName(qualifiedName);
			if (stackValue != null) {
				WriteNamedValue(path, stackValue);
			}
			else if (HasNullValue) {
				WriteNamedValue(path, null);
			}
			else {
				WriteNamedValue(path, TextBuffer.ToString());
			}
			// Closing the row element, matched by exact path or, with a wildcard, by equal segment
			// count, forces out the pending pair, closes the row and emits it.
			if (OutputQueue.HasParent()) {
				bool wildcardMatch = wildcardArrayPath && PathBuilder.HasSameSegmentCount(OutputQueue.CurrentPath(), ResolveArrayPath(path), false);
				bool exactMatch = PathBuilder.SameText(OutputQueue.CurrentPath(), path);
				if (wildcardMatch | exactMatch) {
					FlushPending(true);
					OutputQueue.LeaveNode();
					EmitRows();
					itemDepth = -1;
				}
				else if (itemDepth >= 0) {
					itemDepth--;
				}
			}
			// Per-element state is cleared, and the segment added in BeginElement is removed.
			HasNullValue = false;
			TextBuffer.Truncate(0);
			PathWriter.EndSegment();
		}
		catch (System.Exception ex) {
			PendingException = ex;
		}
	}

	public void OnIndexedEvent(int index, string text) {
	}

	public void OnListEvent(string name, string[] values) {
	}

	public void OnCommentText(string text) {
	}

	public void OnDocumentTypeName(string text) {
	}

	public void OnEntityName(string text) {
	}

	public void OnEvdeFenText(string text) {
	}

	public void OnWhitespace(string text) {
	}

	public void OnNamespaceDeclaration(string prefix, string uri) {
	}

	/// <summary>
	/// Writes only when a name is pending and either a value is pending or force is set, naming the
	/// column pendingPath plus "/" plus the name. For example, name "color" read at "/r/row/k" and
	/// value "red" give column "/r/row/k/color" named "color" with value "red".
	/// </summary>
	protected internal void FlushPending(bool force) {
		bool ready = pendingValue != null | force;
		if (pendingName != null & ready) {
			OutputQueue.AddPrefixedColumn(pendingPath + "/" + pendingName, pendingName, pendingValue);
			pendingName = null;
			pendingValue = null;
		}
	}

	protected internal virtual void WriteCurrentValue() {
		WriteNamedValue(PathWriter.ToString(), HasNullValue ? null : TextBuffer.ToString());
	}

	/// <summary>
	/// Mapped paths are checked first. Otherwise, inside a row and outside nested content, a name
	/// forces out any earlier pair, even one without a value, and a value first writes an earlier
	/// complete pair. The new part waits until its partner and the next name or the row's end
	/// arrive.
	/// </summary>
	protected internal virtual void WriteNamedValue(string path, string value) {
		if (HasValueMap && ValueMap.ContainsKey(path)) {
			OutputQueue.AddPrefixedColumn(path, (string) ValueMap.Get(path), value);
		}
		else if (OutputQueue.HasParent() && (elementStack.IsEmpty() || elementStack.IsTopEmpty())) {
			bool isName = wildcardNamePath && StringUtil.WildcardMatch(NamePath, path, true) || PathBuilder.SameText(path, NamePath);
			bool isItem = wildcardItemPath && StringUtil.WildcardMatch(ItemPath, path, true) || PathBuilder.SameText(path, ItemPath);
			if (isName) {
				FlushPending(true);
				pendingName = value;
				pendingPath = wildcardItemPath ? ItemPath : path;
			}
			else if (isItem) {
				FlushPending(false);
				pendingValue = value;
			}
		}
	}

	/// <summary>
	/// Moves every finished row out of OutputQueue into a new ResultPool row marked inserted, then
	/// adds it to the pool, or passes the pool to ResultSink when one is set.
	/// </summary>
	private void EmitRows() {
		while (OutputQueue.HasRows()) {
			ConnectionProperties2 row = ResultPool.NewRow();
			row.SetInserted(true);
			row.SetValues(OutputQueue.TakeRow());
			row.SetColumnIndex(OutputQueue.GetColumnIndex());
			if (ResultSink == null) {
				ResultPool.AddRow();
			}
			else {
				ResultSink.RemoveRow(ResultPool);
			}
		}
	}

	/// <summary>
	/// Matching paths are cached as ArrayItemPath; a pattern ending in the wildcard also needs the
	/// same segment count. A non-match returns "", which differs from any non-empty ArrayItemPath,
	/// and is not cached.
	/// </summary>
	private string ResolveArrayPath(string path) {
		if (ItemPathCache.ContainsKey(path)) {
			return (string) ItemPathCache.Get(path);
		}
		if (StringUtil.WildcardMatch(ArrayItemPath, path, true)) {
			if (!ArrayItemPath.EndsWith(XmlStreamBase.WildcardChar) || PathBuilder.HasSameSegmentCount(path, ArrayItemPath, false)) {
				ItemPathCache.Put(path, ArrayItemPath);
				return ArrayItemPath;
			}
		}
		return "";
	}

	public void WriteChars(char[] chars) {
		WriteChars(chars, 0, chars.Length);
	}

	public void WriteCharRange(char[] chars, int offset, int count) {
		WriteChars(chars, offset, count);
	}

	public void FlushChars() {
	}

	/// <summary>
	/// Closing resets OutputQueue and then calls ThrowPending.
	/// </summary>
	public void CloseChars() {
		ResetState();
	}
}
}
