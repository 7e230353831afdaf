/*
 * Streams XML into columns whose paths carry element positions, so a selector like "/a[1]/b" can
 * pick one occurrence. SetSelectors scans the selector keys once for index forms. StartElement
 * keeps PathState in step with the element path, inserting an index when a parent repeats, and
 * EndElement pops one segment. Element text goes through WriteNodeContent and attributes through
 * WriteChildren and WriteSelectedValue; each writes prefixed columns for matching selectors before
 * handing over to the base class. PathState and FirstIndexMap start null and must be assigned
 * before use.
 */
using System;

namespace DataAccess {
internal class IndexedXmlWriter : XmlStream {
	/// <summary>
	/// Set when any selector key has '[' after its first character.
	/// </summary>
	protected internal bool HasIndexedItems = false;

	protected internal bool TrackFirstIndex = false;

	/// <summary>
	/// Set when any selector key, without its attribute part, ends with ']'.
	/// </summary>
	protected internal bool HasTrailingIndex = false;

	protected internal PathBuilder PathState = null;

	protected internal TextBuffer ValueBuffer2 = null;

	/// <summary>
	/// Maps a selector with its "[0]" markers removed to the selector it came from.
	/// </summary>
	protected internal KeyValueMap<string, string> FirstIndexMap = null;

	protected internal string CurrentPath2 = "";

	private bool elementStarted = false;

	public override void SetSelectors(ColumnIndex selectors) {
		PrepareSelectors(selectors, false);
		if (HasValueKeys) {
			DictionaryEnumerator keys = PathValues.GetCursor();
			while (keys.MoveNext()) {
				string key = (string) keys.GetCurrent();
				string attribute = "";
				int at = key.IndexOf('@');
				if (at > 0) {
					attribute = StringSlicer.Substring(key, at);
					key = StringSlicer.Substring(key, 0, at);
				}
				if (!HasTrailingIndex && key.EndsWith("]")) {
					HasTrailingIndex = true;
				}
				if (key.IndexOf('[') > 0) {
					HasIndexedItems = true;
					// Keys whose "[0]" is not at the very end are mapped: "/a[0]/b@id" is stored
					// as "/a/b@id" pointing to "/a[0]/b@id", while "/a/b[0]" is not mapped.
					if (key.IndexOf("[0]") < key.Length - 3) {
						TrackFirstIndex = true;
						string plainKey = StringUtil.Replace(key, "[0]", "");
						// A trailing "[0]" is cut from the mapped target, so "/a[0]/b[0]" maps
						// "/a/b" to "/a[0]/b".
						if (key.EndsWith("[0]")) {
							key = StringSlicer.Substring(key, 0, key.Length - 3);
						}
						FirstIndexMap.Put(plainKey + attribute, key + attribute);
					}
				}
			}
		}
	}

	public override void StartElement(string uri, string qualifiedName, string localName, bool isEmpty) {
		if (PendingException != null) {
			return;
		}
		elementStarted = false;
		// The parent's path is saved before the base call appends this element.
		CurrentPath2 = CurrentPath.ToString();
		base.StartElement(uri, qualifiedName, localName, isEmpty);
		if (! ResultWriter.HasParent()) {
			return;
		}
		try {
			// Below the row path, an already-known parent with an index above 0 puts its index
			// before the name, e.g. "[1]/b"; otherwise a plain segment is added. At or above the
			// row path, PathState restarts from CurrentPath. Each branch pushes one segment, and
			// EndElement pops it.
			if (PathState.GetLength() > ResultWriter.CurrentPath().Length) {
				if (ElementPath.IndexAt(ElementPath.Count() - 2) > 0 && CurrentPath2.Length > ResultWriter.CurrentPath().Length && (PendingRoot != null || SeenPaths.ContainsKey(CurrentPath2))) {
					PathState.AppendText("[" + ElementPath.IndexAt(ElementPath.Count() - 2) + "]/" + CurrentName);
				}
				else {
					PathState.AppendSegment(CurrentName);
				}
			}
			else {
				PathState.Clear();
				PathState.AppendText(CurrentPath.ToString());
			}
			// Lets the WriteChildren call that follows write attributes for this element.
			elementStarted = true;
			WriteChildren();
		}
		catch (System.Exception ex) {
			PendingException = ex;
		}
	}

	public override void EndElement(string uri, string qualifiedName, string localName, bool isEmpty) {
		if (PendingException != null) {
			return;
		}
		try {
			base.EndElement(uri, qualifiedName, localName, isEmpty);
			// Removes the one segment StartElement pushed.
			PathState.EndSegment();
		}
		catch (System.Exception ex) {
			PendingException = ex;
		}
	}

	protected internal override void WriteChildren() {
		if (! ResultWriter.HasParent()) {
			base.WriteChildren();
			return;
		}
		if (! elementStarted) {
			return;
		}
		for (int count = Parser.GetAttributeCount(), i = 0; i < count; i++) {
			string path;
			// For a known repeated element below the row path, both the index and the attribute
			// are appended, so "/a/b" with index 2 and "id" gives "/a/b[2]@id"; two EndSegment
			// calls then restore the path.
			if (ElementPath.CurrentIndex() > 0 && CurrentPath.GetLength() > ResultWriter.CurrentPath().Length && SeenPaths.ContainsKey(CurrentPath.ToString())) {
				PathState.AppendIndex(ElementPath.CurrentIndex());
				PathState.AppendAttribute(Parser.GetAttributeName(i));
				path = PathState.ToString();
				PathState.EndSegment();
				PathState.EndSegment();
			}
			else {
				PathState.AppendAttribute(Parser.GetAttributeName(i));
				path = PathState.ToString();
				PathState.EndSegment();
			}
			base.RepeatSiblings(path, i);
			WriteSelectedValue(path, Parser.GetAttributeName(i), Parser.GetAttributeValue(i));
		}
	}

	protected internal override void WriteNodeValue(string value) {
		WriteNodeContent(value, false);
	}

	protected internal override void WriteNodeContent(string value, bool valueWritten) {
		string path = PathState.ToString();
		// A path selected in its "[0]" form is rewritten to that form before matching.
		if (TrackFirstIndex && FirstIndexMap.ContainsKey(path)) {
			path = FirstIndexMap.Get(path);
		}
		// With trailing-index selectors, the path plus the current index, e.g. "/a/b[3]", is
		// checked even when valueWritten is true.
		if (HasTrailingIndex) {
			string indexedPath = path + "[" + ElementPath.CurrentIndex() + "]";
			if (PathValues.ContainsKey(indexedPath)) {
				ResultWriter.AddPrefixedColumn(indexedPath, (string) PathValues.Get(indexedPath), SuppressValue ? null : ValueBuffer.ToString());
			}
		}
		if (valueWritten) {
			return;
		}
		// A selected path writes a prefixed column, and paths containing '[' are also passed to
		// the base class marked as already written.
		if (HasIndexedItems && PathValues.ContainsKey(path)) {
			ResultWriter.AddPrefixedColumn(path, (string) PathValues.Get(path), SuppressValue ? null : ValueBuffer.ToString());
			if (path.IndexOf('[') > 0) {
				base.WriteNodeContent(value, true);
			}
			return;
		}
		// Otherwise, inside a row, unselected paths become plain columns, while wildcard-root
		// paths and selected paths go to the base class.
		if (StoreValues && ResultWriter.HasParent()) {
			if (HasWildcardPaths && CurrentPath.HasRootSegment()) {
				base.WriteNodeContent(value, false);
				return;
			}
			if (! HasValueKeys || ! PathValues.ContainsKey(path)) {
				ResultWriter.AddColumn(path, SuppressValue ? null : ValueBuffer.ToString());
			}
			else {
				base.WriteNodeContent(value, false);
				return;
			}
		}
		base.WriteNodeContent(value, true);
	}

	protected internal override void WriteSelectedValue(string path, string name, string value) {
		if (TrackFirstIndex && FirstIndexMap.ContainsKey(path)) {
			path = FirstIndexMap.Get(path);
		}
		if (HasTrailingIndex) {
			// Inserts the index before the attribute, so "/a/b@id" at index 1 gives "/a/b[1]@id".
			string indexedPath = StringSlicer.Substring(path, 0, path.LastIndexOf('@')) + "[" + ElementPath.CurrentIndex() + "]@" + name;
			if (PathValues.ContainsKey(indexedPath)) {
				ResultWriter.AddPrefixedColumn(indexedPath, (string) PathValues.Get(indexedPath), value);
			}
		}
		if (HasIndexedItems && PathValues.ContainsKey(path)) {
			ResultWriter.AddPrefixedColumn(path, (string) PathValues.Get(path), value);
			if (path.IndexOf("[") > 0) {
				CurrentPath.AppendAttribute(name);
				string attributePath = CurrentPath.ToString();
				CurrentPath.EndSegment();
				base.WriteValueIfSelected(attributePath, name, value, true);
			}
			return;
		}
		if (StoreValues && ResultWriter.HasParent()) {
			ResultWriter.AddColumn(path, value);
			return;
		}
		if (HasValueKeys) {
			CurrentPath.AppendAttribute(name);
			string attributePath = CurrentPath.ToString();
			CurrentPath.EndSegment();
			base.WriteValueIfSelected(attributePath, name, value, true);
		}
	}
}
}
