/*
 * Turns an XML stream into flattened row columns by buffering elements rather than writing them as
 * they arrive. StartElement and EndElement record each element below a result row in a PathTree: a
 * child node opens at the row's depth and control returns to its parent when that element closes.
 * FlushNodes later walks the tree. WriteNode pushes each row path, writes attributes and values
 * through ProcessElement, joins repeated elements into aggregate columns and optional indexed
 * columns, then recurses into child rows. An exception is stored in PendingException, after which
 * element events are ignored.
 */
using System;

namespace DataAccess {
internal class FlattenedXmlWriter : XmlStream {
	/// <summary>
	/// Caps indexed array columns for each path: indices 0 to 74 by default, a negative value
	/// removes the cap, and zero turns indexing off.
	/// </summary>
	protected internal int MaxArrayItems = 75;

	private int arrayDepthLimit = 0;

	protected internal bool ExpandNested = true;

	/// <summary>
	/// An unforced flush writes early only once the root node has at least this many child rows.
	/// </summary>
	protected internal int ChildCountThreshold = 50;

	protected internal bool TrackPaths = false;

	private bool joinWithNewLines = true;

	protected internal PathTree CurrentNode = new PathTree();

	/// <summary>
	/// Paths whose values were written as joined or whole-content text, returned by
	/// GetFlattenedPairs.
	/// </summary>
	private KeyValueMap<string, string> aggregatedPaths = new KeyValueMap<string, string>();

	private bool nullWhenSuppressed = true;

	/// <summary>
	/// When TrackPaths is on, maps each local-name path to its qualified-name path; returned by
	/// GetFlattenedAttributes.
	/// </summary>
	private KeyValueMap<string, string> qualifiedPaths = new KeyValueMap<string, string>();

	protected internal int ProcessedItems = 0;

	/// <summary>
	/// Steps back to the parent if a root-selector node is still open, then forces every buffered
	/// row out before clearing the tree and finishing in the base class.
	/// </summary>
	public override void EndDocument() {
		if (HasRootSelector && ResultWriter.HasParent() && CurrentNode.GetParent() != null) {
			CurrentNode = CurrentNode.GetParent();
		}
		FlushNodes(true);
		CurrentNode.Clear();
		base.EndDocument();
	}

	public override KeyValueMap<string, string> GetFlattened() {
		return ResultWriter.GetReverseNames();
	}

	public override KeyValueMap<string, string> GetFlattenedPairs() {
		return aggregatedPaths;
	}

	public override KeyValueMap<string, string> GetFlattenedAttributes() {
		return qualifiedPaths;
	}

	/// <summary>
	/// Selector maps are rejected here with a ProviderException.
	/// </summary>
	public override void SetSelectors(ColumnIndex selectors) {
		throw new ProviderException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
	}

	public override void StartElement(string uri, string qualifiedName, string localName, bool isEmpty) {
		if (PendingException != null) {
			return;
		}
		// With a root selector, no row open and an empty current path, a "/" node is added and
		// becomes current.
		if (HasRootSelector && ! ResultWriter.HasParent() && CurrentPath.GetLength() == 0) {
			CurrentNode = CurrentNode.AddChild("/", "");
		}
		string parentPath = null;
		string qualifiedParent = null;
		// The parent's qualified path is read before the base call changes CurrentPath. For
		// example, parent "/a" stored as "/x:a" and element "x:b" yield the key "/a/" plus
		// CurrentName, mapped to "/x:a/x:b".
		if (TrackPaths) {
			parentPath = CurrentPath.ToString();
			qualifiedParent = qualifiedPaths.ContainsKey(parentPath) ? qualifiedPaths.Get(parentPath) : parentPath;
		}
		base.StartElement(uri, qualifiedName, localName, isEmpty);
		if (TrackPaths) {
			qualifiedPaths.Put(parentPath + "/" + CurrentName, qualifiedParent + "/" + qualifiedName);
		}
		if (! ResultWriter.HasParent()) {
			return;
		}
		try {
			// An element exactly at the row path's length opens a new child node. Deeper elements
			// are added as paths in the current node, except empty elements while a pending root
			// is set.
			if (CurrentPath.GetLength() == ResultWriter.CurrentPath().Length) {
				CurrentNode = CurrentNode.AddChild(CurrentPath.ToString(), CurrentName);
			}
			else if (! isEmpty || StringUtil.IsNullOrEmpty(PendingRoot)) {
				CurrentNode.BeginPath(CurrentPath.ToString(), CurrentName);
			}
			// Attributes are stored on the current node only when RepeatEnabled is set.
			if (RepeatEnabled) {
				for (int count = Parser.GetAttributeCount(), i = 0; i < count; i++) {
					CurrentNode.SetValue(Parser.GetAttributeName(i), Parser.GetAttributeValue(i));
				}
			}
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
			if (ResultWriter.HasParent()) {
				// Text gathered at row level is recorded under the local part of the name, so
				// "x:item" gives "item".
				if (ValueBuffer.GetLength() > 0 && CurrentPath.GetLength() == ResultWriter.CurrentPath().Length) {
					CurrentNode.BeginPath(CurrentPath.ToString(), qualifiedName.IndexOf(':') > 0 ? StringSlicer.Substring(qualifiedName, qualifiedName.IndexOf(':') + 1) : qualifiedName);
				}
				if (! isEmpty || StringUtil.IsNullOrEmpty(PendingRoot)) {
					// A suppressed value is stored as null because nullWhenSuppressed is true.
					CurrentNode.EndPath(CurrentPath.ToString(), nullWhenSuppressed && SuppressValue ? null : ValueBuffer.ToString());
				}
				// Leaving a row-level element returns to the parent node, undoing the AddChild
				// made in StartElement.
				if (CurrentPath.GetLength() == ResultWriter.CurrentPath().Length) {
					CurrentNode = CurrentNode.GetParent();
				}
			}
			base.EndElement(uri, qualifiedName, localName, isEmpty);
		}
		catch (System.Exception ex) {
			PendingException = ex;
		}
	}

	protected internal override void FlushOutput() {
		FlushNodes(false);
	}

	/// <summary>
	/// An unforced flush needs the current node to be the root with at least ChildCountThreshold
	/// children; ResetTree then drops what was written.
	/// </summary>
	protected internal virtual void FlushNodes(bool force) {
		if (force || (CurrentNode.GetParent() == null && CurrentNode.HasChildren() && CurrentNode.GetChildren().Size() >= ChildCountThreshold)) {
			ProcessedItems = 0;
			if (CurrentNode.HasChildren()) {
				ItemList<PathTree> children = CurrentNode.GetChildren();
				for (int i = 0; i < children.Size(); i++) {
					WriteNode(children.GetAt(i));
				}
			}
			CurrentNode.ResetTree();
		}
	}

	/// <summary>
	/// Writes one row. Aggregates are written after all node values, so each joined column appears
	/// once per row and holds every occurrence. Child trees are written recursively before
	/// LeaveNode closes this row, and ProcessedItems counts only rows for which the writer reports
	/// data.
	/// </summary>
	protected internal virtual void WriteNode(PathTree node) {
		ResultWriter.PushPath(node.GetCurrentPath());
		KeyValueMap<string, int> pathIndexes = node.GetPathIndexes();
		KeyValueMap<string, int> arrayCounters = new KeyValueMap<string, int>();
		KeyValueMap<string, TextBuffer> aggregates = new KeyValueMap<string, TextBuffer>();
		WriteAttributes(node.GetCurrentPath(), node.GetRootNode());
		for (int i = 0; i < node.GetNodeCount(); i++) {
			ProcessChild(node.GetNodeAt(i), pathIndexes, arrayCounters, aggregates, 0);
		}
		if (aggregates.Size() > 0) {
			DictionaryEnumerator keys = aggregates.GetCursor();
			while (keys.MoveNext()) {
				string key = (string) keys.GetCurrent();
				WriteValue(key, aggregates.Get(key).ToString());
			}
		}
		if (node.HasChildren()) {
			ItemList<PathTree> children = node.GetChildren();
			for (int i = 0; i < children.Size(); i++) {
				WriteNode(children.GetAt(i));
			}
		}
		if (ResultWriter.HasRows()) {
			ProcessedItems++;
		}
		ResultWriter.LeaveNode();
		base.FlushOutput();
	}

	private void ProcessChild(PathNode2 node, KeyValueMap<string, int> pathIndexes, KeyValueMap<string, int> arrayCounters, KeyValueMap<string, TextBuffer> aggregates, int depth) {
		ProcessElement(node.GetName(), node, pathIndexes, arrayCounters, aggregates, depth);
	}

	protected internal virtual void ProcessElement(string path, PathNode2 node, KeyValueMap<string, int> pathIndexes, KeyValueMap<string, int> arrayCounters, KeyValueMap<string, TextBuffer> aggregates, int depth) {
		// The node's state is looked up in pathIndexes by its name, and is -1 when the name is
		// absent.
		int state = pathIndexes.ContainsKey(node.GetName()) ? pathIndexes.Get(node.GetName()) : - 1;
		// Initial state writes one value; at the row path's length it is written with the node
		// value as its key.
		if (state == PathTree.Initial) {
			if (ResultWriter.HasParent() && ResultWriter.CurrentPath().Length == path.Length) {
				WriteKeyedValue(path, node.GetValue(), node.GetContentText());
			}
			else {
				WriteValue(path, node.GetContentText());
			}
			WriteAttributes(path, node);
			return;
		}
		// Existing state either recurses into children with extended paths, or records the path as
		// aggregated and writes the whole content text.
		if (state == PathTree.Existing) {
			if (this.ExpandNested) {
				WriteAttributes(path, node);
				if (node.HasChildren()) {
					foreach (PathNode2 child in node.GetChildren()) {
						ProcessElement(path + "/" + child.GetValue(), child, pathIndexes, arrayCounters, aggregates, depth);
					}
				}
			}
			else {
				aggregatedPaths.Put(path, "");
				WriteValue(path, node.GetContentText());
				return;
			}
		}
		else if (state == PathTree.Appended) {
			aggregatedPaths.Put(path, "");
			if (! aggregates.ContainsKey(path)) {
				aggregates.Put(path, new TextBuffer());
			}
			TextBuffer aggregate = aggregates.Get(path);
			if (joinWithNewLines && aggregate.GetLength() > 0) {
				aggregate.Append("\r\n");
			}
			aggregate.Append(node.GetContentText());
			// Indexed columns are also written, but only while depth is below arrayDepthLimit. The
			// first occurrence of a path gets index 0 and each later one adds 1, so the third
			// "/r/v" becomes "/r/v[2]". Indices at or above a non-negative MaxArrayItems are
			// skipped.
			if (IsArrayExpansionEnabled() && depth < arrayDepthLimit) {
				int index = 0;
				if (! arrayCounters.ContainsKey(path)) {
					arrayCounters.Put(path, index);
				}
				else {
					index = arrayCounters.Get(path) + 1;
					arrayCounters.Put(path, index);
				}
				if (this.MaxArrayItems < 0 || index < this.MaxArrayItems) {
					path = path + "[" + index + "]";
					if (! node.HasChildren()) {
						// A leaf node writes only its first content item.
						WriteValue(path, node.GetContents().GetAt(0));
						WriteAttributes(path, node);
						return;
					}
					if (! this.ExpandNested) {
						aggregatedPaths.Put(path, "");
						WriteValue(path, node.GetContentText());
						return;
					}
					WriteAttributes(path, node);
					foreach (PathNode2 child in node.GetChildren()) {
						ProcessElement(path + "/" + child.GetValue(), child, pathIndexes, arrayCounters, aggregates, depth + 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// The base class's per-element writers do nothing here, so columns come only from the tree
	/// flush.
	/// </summary>
	protected internal override void WriteChildren() {
	}

	protected internal override void WriteNodeValue(string value) {
	}

	protected internal override void WriteValueIfSelected(string path, string name, string value, bool isAttribute) {
	}

	protected internal virtual void OnNameWritten(string path, string name) {
	}

	protected internal virtual void WriteValue(string path, string value) {
		ResultWriter.AddColumn(path, value);
	}

	protected internal virtual void WriteKeyedValue(string path, string key, string value) {
		ResultWriter.AddPrefixedColumn(path, key, value);
	}

	/// <summary>
	/// Attribute columns are named as the path plus "@" plus the attribute name, e.g. "/r/v@id";
	/// nothing is written unless RepeatEnabled is set.
	/// </summary>
	protected internal void WriteAttributes(string path, PathNode2 node) {
		if (!RepeatEnabled || !node.HasNames()) {
			return;
		}
		for (int count = node.GetNames().Size(), i = 0; i < count; i++) {
			WriteValue(path + "@" + node.GetNames().GetAt(i), node.GetValues().GetAt(i));
		}
	}

	private bool IsArrayExpansionEnabled() {
		return MaxArrayItems != 0;
	}
}
}
