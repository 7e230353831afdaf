/*
 * Converts streaming parser callbacks into tabular output and provides the path and logging
 * utilities used alongside it. FlattenXmlStream collects each record into an XPathTreeBuilder tree
 * during StartElement and EndElement, then writes the tree through xmlWriter when flushed.
 * IndexedXmlStream instead writes values as they arrive, keyed by an XPathBuilder path that can
 * carry repeat indexes. JsonStreamWriter hands input characters to SourceCursor, pairs key and
 * value paths into columns in its element callbacks, and passes finished rows from ResultWriter to
 * EventPool or EventSink. XPathBuilder is the mark-based path buffer the stream classes share, and
 * LogChannel is a reference-counted registry of log targets whose entries are queued for a
 * background worker thread.
 */
using System;
using System.Text;
using System.Threading;

namespace SqlFunctions {
	// handle xml streams (flattened)
	internal class FlattenXmlStream : XmlStreamProcessor
	{

    	/// <summary>
    	/// -1 sets no cap on indexed repeats, and 0 turns indexed output off through
    	/// AllowsArrayItems. A positive N keeps indexes 0 to N-1: with 2, the third occurrence of a
    	/// path (counter 2) gets no indexed entry and appears only in the joined value.
    	/// </summary>
    	protected internal int MaxArrayItems = -1; // max #Recursive element occurrences
   		/// <summary>
   		/// Numbered MatchReplaced paths are written only while the recursion depth is below this
   		/// value. Each level of children is visited one deeper.
   		/// </summary>
   		private int maxNestingDepth = 0;

    	/// <summary>
    	/// Chooses between recursing into a matched node's children and writing the node's whole
    	/// text as one leaf under its path. In the second case the path is recorded in
    	/// collapsedPaths.
    	/// </summary>
    	protected internal bool IncludeChildren = false;
    	/// <summary>
    	/// In a non-forced FlushElements, the top builder's child records are written only once
    	/// their count reaches this value.
    	/// </summary>
    	protected internal int ChildCountThreshold;
    	/// <summary>
    	/// When set, StartElement records each element path together with the same path spelled
    	/// with the name arguments. The result is exposed through GetEntries.
    	/// </summary>
    	protected internal bool TrackPathMapping;
    	/// <summary>
    	/// When true, texts joined for one path are separated by CR LF.
    	/// </summary>
    	private bool separateWithNewLines;

		/// <summary>
		/// Builder for the record being collected. StartElement moves it down to a new child
		/// builder at record level, and EndElement moves it back to the parent.
		/// </summary>
		protected internal XPathTreeBuilder CurrentElement = new XPathTreeBuilder();
		
		/// <summary>
		/// Paths whose node was written as a single text value instead of being expanded or
		/// numbered; returned by GetAttributePairs.
		/// </summary>
		private TypedHashtable<String, String> collapsedPaths = new TypedHashtable<String, String>();
		
			/// <summary>
			/// When set and base.skipText is on, EndNode receives null instead of the textBuffer
			/// contents.
			/// </summary>
			private bool nullWhenSkipped = true;
			private TypedHashtable<String, String> pathMappings = new TypedHashtable<String, String>();
			/// <summary>
			/// Reset at the start of each flush and increased once for each written element that
			/// leaves xmlWriter with pending rows.
			/// </summary>
			protected internal int itemsWritten = 0;

		/// <summary>
		/// This is the final flush. If the walk ended inside the root-tag builder opened in
		/// StartElement, it first steps back to that builder's parent so the whole tree is flushed.
		/// Everything is then written regardless of ChildCountThreshold, the builder is cleared,
		/// and the base class finishes.
		/// </summary>
		public override void Flush2()
		{
			if (hasRootTag && xmlWriter.HasParentPath() && CurrentElement.GetParentBuilder() != null) {
				CurrentElement = CurrentElement.GetParentBuilder();
			}

			FlushElements(true);
			CurrentElement.ResetAll();
			base.Flush2();
		}

		public override TypedHashtable<String, String> GetPairs()
		{
			return xmlWriter.GetOriginalNames();
		}

		public override TypedHashtable<String, String> GetAttributePairs()
		{
			return collapsedPaths;
		}

		public override TypedHashtable<String, String> GetEntries()
		{
			return this.pathMappings;
		}

		/// <summary>
		/// Flattened output takes no explicit element map, so any call fails with
		/// ProviderException.
		/// </summary>
		public override void SetPaths(SynchronizedHashtable paths)
		{
			throw new ProviderException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
		}
	
		public override void StartElement(String uri, String name, String rawName, bool isEmpty)
		{
			// After a callback has stored an exception, later callbacks return at once and the
			// first failure is kept.
			if (PendingException != null)
				return;

			// On the first element of a document with a root tag, before any record path is
			// active, a "/" child builder is opened to hold it.
			if (hasRootTag && !xmlWriter.HasParentPath() && currentPath.GetLength() == 0)
				CurrentElement = CurrentElement.AddChildBuilder("/", "");

			String parentPath = null;
			String mappedParentPath = null;

			// The parent's mapping is read before base.StartElement changes currentPath, so each
			// entry extends its parent's mapping. If "/a" already maps to "/A", a child with
			// localName b and name B gets "/a/b" mapped to "/A/B". A parent with no entry maps to
			// itself.
			if (this.TrackPathMapping) {
				parentPath = currentPath.ToString();

				mappedParentPath = this.pathMappings.ContainsKey(parentPath) ? (String) this.pathMappings.Get(parentPath) : parentPath;
			}

			base.StartElement(uri, name, rawName, isEmpty);

			if (this.TrackPathMapping) {
				this.pathMappings.Put(parentPath + "/" + localName, mappedParentPath + "/" + name);
			}

			// Elements outside an active record path add nothing to the tree.
			if (!xmlWriter.HasParentPath())
				return;

			try {
				// When the current path length equals the record name length, the element starts a
				// new record with its own child builder. Deeper elements become nodes of the
				// current builder, but an empty element is added only when
				// StringUtil2.ge(pendingText) holds.
				if (currentPath.GetLength() == xmlWriter.CurrentName().Length)
					CurrentElement = CurrentElement.AddChildBuilder(currentPath.ToString(), localName);
				else if (!isEmpty || StringUtil2.ge(pendingText))
					CurrentElement.StartNode(currentPath.ToString(), localName);

				// With emitRepeats, each of the xmlParser.b() parser attributes is added to the
				// current builder as the pair xmlParser.k(index) and xmlParser.L(index).
				if (emitRepeats) {
					for (int count = xmlParser.b(), index = 0; index < count; index++)
						CurrentElement.AddValue(this.xmlParser.k(index), this.xmlParser.L(index));
				}
			} catch (Exception ex) {
				PendingException = ex;
			}
		}
	
		public override void EndElement(String uri, String name, String rawName, bool isEmpty)
		{
			if (PendingException != null)
				return;

				try {
					if (xmlWriter.HasParentPath()) {
						// A record-level element that collected text gets a node of its own, so
						// that text is not lost. A prefixed name contributes the part after its
						// colon.
						if (textBuffer.P() > 0 && currentPath.GetLength() == xmlWriter.CurrentName().Length) {
							CurrentElement.StartNode(currentPath.ToString(), name.IndexOf(':') > 0 ? (String) StringHelper.Y(name, name.IndexOf(':') + 1) : (String) name);
						}
	
						// Uses the same empty-element test as StartElement before closing the node
						// with its text.
						if (!isEmpty || StringUtil2.ge(pendingText))
							CurrentElement.EndNode(currentPath.ToString(), nullWhenSkipped && base.skipText ? null : textBuffer.ToString());
	
						// Leaving a record element returns CurrentElement to its parent, undoing
						// the AddChildBuilder from StartElement.
						if (currentPath.GetLength() == xmlWriter.CurrentName().Length)
							CurrentElement = CurrentElement.GetParentBuilder();
					}				
					// currentPath is read above before base.EndElement runs.
					base.EndElement(uri, name, rawName, isEmpty);
				} catch (Exception ex) {
					PendingException = ex;
				}
		}

		/// <summary>
		/// Non-forced flush; FlushElements decides whether anything is written yet.
		/// </summary>
		protected internal override void EmitResults()
		{
			FlushElements(false);
		}
	
		/// <summary>
		/// Without force, writing waits until CurrentElement is the top builder (it has no parent)
		/// and holds at least ChildCountThreshold child builders. With a threshold of 50 and 49
		/// finished records, nothing is written yet. Children are written in order and the builder
		/// is reset afterwards.
		/// </summary>
		protected internal virtual void FlushElements(bool force)
		{
			if (force || CurrentElement.GetParentBuilder() == null && CurrentElement.HasChildBuilders() && CurrentElement.GetChildBuilders().GetCount() >= ChildCountThreshold) {
				itemsWritten = 0;
				if (CurrentElement.HasChildBuilders()) {
					TypedList<XPathTreeBuilder> children = CurrentElement.GetChildBuilders();

					for (int index = 0; index < children.GetCount(); index++)
						WriteElement(children.ItemAt(index));
				}
				CurrentElement.ResetBuilder();
			}
		}
	
		/// <summary>
		/// Writes one record in a fixed order: enter its path on xmlWriter, write the root
		/// attributes and every node, then the joined texts, then nested child builders
		/// recursively. Finally it pops the path and calls base.EmitResults. The three tables are
		/// created per record, so array counters restart at 0 for every record.
		/// </summary>
		protected internal virtual void WriteElement(XPathTreeBuilder element)
		{
			xmlWriter.EnterPath(element.GetCurrentName());

			TypedHashtable<String, int> nameIndices = element.GetNameIndices();
			TypedHashtable<String, int> arrayCounters = new TypedHashtable<String, int>();
			TypedHashtable<String, TextBuilder> joinedValues = new TypedHashtable<String, TextBuilder>();

			WriteAttributes(element.GetCurrentName(), element.GetRootNode());

			for (int index = 0; index < element.GetNodeCount(); index++)
				WriteNodeValue(element.GetNodeAt(index), nameIndices, arrayCounters, joinedValues, 0);

			// Joined texts are written only after the node loop, because MatchReplaced nodes keep
			// adding to them while that loop runs. Each path yields one leaf.
			if (joinedValues.GetCount() > 0) {
				ItemEnumerator keys = joinedValues.GetKeyReader();

				while (keys.lA()) {
					String key = keys.lV() as String;

					WriteLeaf(key, joinedValues.Get(key).ToString());
				}
			}

			if (element.HasChildBuilders()) {
				TypedList<XPathTreeBuilder> children = element.GetChildBuilders();
				for (int index = 0; index < children.GetCount(); index++)
					WriteElement(children.ItemAt(index));
			}

			// Counts this element as written only if it produced pending rows in xmlWriter.
			if (xmlWriter.HasPendingRows())
				itemsWritten++;

			// PopPath comes after all nested writes so that it balances the EnterPath at the top.
			xmlWriter.PopPath();
			base.EmitResults();
		}

		private void WriteNodeValue(XPathNode node, TypedHashtable<String, int> nameIndices, TypedHashtable<String, int> arrayCounters, TypedHashtable<String, TextBuilder> joinedValues, int depth)
		{
			this.WriteValue(node.GetName(), node, nameIndices, arrayCounters, joinedValues, depth);
		}
	
		/// <summary>
		/// Dispatches on the node name's entry in nameIndices. A name missing from the table
		/// becomes -1 before it is compared with the three XPathTreeBuilder match constants.
		/// </summary>
		protected internal virtual void WriteValue(String path, XPathNode node, TypedHashtable<String, int> nameIndices, TypedHashtable<String, int> arrayCounters, TypedHashtable<String, TextBuilder> joinedValues, int depth)
		{
			int match = nameIndices.ContainsKey(node.GetName()) ? nameIndices.Get(node.GetName()) : -1;

			if (match == XPathTreeBuilder.MatchNone) {
				// A node whose path length equals the current record name length is written as a
				// column, with its value as the name and its text as the value. Any other node is
				// written as a leaf. Its attributes follow in both cases.
				if (xmlWriter.HasParentPath() && xmlWriter.CurrentName().Length == path.Length)
					WriteAttribute(path, node.GetValue(), node.GetText());
				else
					WriteLeaf(path, node.GetText());
				WriteAttributes(path, node);

			} else if (match == XPathTreeBuilder.MatchShifted) {
				// With IncludeChildren, the node's attributes are written and each child is
				// visited under path plus "/" plus the child's value, at the same depth. Without
				// it, the node's text becomes a single collapsed leaf.
				if (IncludeChildren) {
					WriteAttributes(path, node);

					if (node.HasChildren()) {
						foreach (XPathNode child in node.GetChildren())
							this.WriteValue(path + "/" + child.GetValue(), child, nameIndices, arrayCounters, joinedValues, depth);
					}
				} else {							
					collapsedPaths.Put(path, "");
					WriteLeaf(path, node.GetText());
					return;
				}
			} else if (match == XPathTreeBuilder.MatchReplaced) {
				// Every occurrence adds its text to the joined value for the unnumbered path. It
				// also gets a numbered path when indexing is allowed and the depth permits.
				collapsedPaths.Put(path, "");

				if (!joinedValues.ContainsKey(path))
					joinedValues.Put(path, new TextBuilder());

				TextBuilder joined = joinedValues.Get(path);
				if (this.separateWithNewLines && joined.P() > 0) {
					joined.oS("\r\n");
				}

				joined.oS(node.GetText());
				if (AllowsArrayItems() && depth < this.maxNestingDepth) {
					// Counter trace for a path "/r/x" seen three times: 0, then 1, then 2, giving
					// "/r/x[0]" and "/r/x[1]". The third is skipped when MaxArrayItems is 2.
					int counter = 0;

					if (!arrayCounters.ContainsKey(path)) {
						arrayCounters.Put(path, counter);
					} else {
						counter = arrayCounters.Get(path) + 1;
						arrayCounters.Put(path, counter);
					}

					if (MaxArrayItems < 0 || counter < MaxArrayItems) {
						path = path + "[" + counter + "]";

						// A childless occurrence writes its first text value and its attributes
						// under the numbered path and stops.
						if (!node.HasChildren()) {
							WriteLeaf(path, node.GetTextValues().hx(0));
							WriteAttributes(path, node);
							return;
						} 
													
						// Without IncludeChildren, the numbered occurrence is written as one
						// collapsed text leaf.
						if (!IncludeChildren)
						{
							collapsedPaths.Put(path, "");
							WriteLeaf(path, node.GetText());
							return;
						}
						WriteAttributes(path, node);

						// Children go one level deeper, so maxNestingDepth limits how far numbered
						// paths nest.
						foreach (XPathNode child in node.GetChildren())
							this.WriteValue(path + "/" + child.GetValue(), child, nameIndices, arrayCounters, joinedValues, depth + 1);
					}
				}
			}
		}

		/// <summary>
		/// The base class's incremental write hooks do nothing here, because flattened output is
		/// produced from the tree in WriteElement.
		/// </summary>
		protected internal override void WriteRepeatAttributes()
		{
		}

		protected internal override void WriteNode(String text)
		{
		}

		protected internal override void WritePathValue(String path, String name, String value, bool isAttribute)
		{
		}

		protected internal virtual void OnNamespace(String prefix, String uri)
		{
		}

		/// <summary>
		/// All leaves and columns go through these two virtual methods, so subclasses can redirect
		/// the output.
		/// </summary>
		protected internal virtual void WriteLeaf(String path, String value)
		{
			xmlWriter.AddValue(path, value);
		}

		protected internal virtual void WriteAttribute(String path, String name, String value)
		{
			xmlWriter.AddColumnValue(path, name, value);
		}

		/// <summary>
		/// Writes each attribute as a leaf at path + "@" + name, pairing names and values by index
		/// between GetNameValues and GetValueList. Nothing is written without emitRepeats.
		/// </summary>
		protected internal void WriteAttributes(String path, XPathNode node)
		{
			if (!emitRepeats || !node.HasNameValues())
				return;

			for (int count = node.GetNameValues().CM(), index = 0; index < count; index++)
				WriteLeaf(path + "@" + node.GetNameValues().hx(index), node.GetValueList().hx(index));
		}

		private bool AllowsArrayItems()
		{
			return this.MaxArrayItems != 0;
		}

	} // class stream flat


	// handle xml aggregate streams
	internal class IndexedXmlStream : XmlStreamProcessor
	{

		/// <summary>
		/// SetPaths sets these flags from the mapped attribute paths. HasIndexes means a '['
		/// appears after position 0, HasTrailingIndex means an element part ends in ']', and
		/// HasFirstIndex means at least one "[0]" alias was stored.
		/// </summary>
		protected internal bool HasIndexes = false;
		protected internal bool HasFirstIndex;
		protected internal bool HasTrailingIndex;

		/// <summary>
		/// Current element path including repeat indexes, kept alongside currentPath. EndElement's
		/// TruncateToMark undoes the append made in StartElement.
		/// </summary>
		protected internal XPathBuilder PathBuilder = new XPathBuilder(vx);
		protected internal TextBuilder ValueBuffer = new TextBuilder();
		/// <summary>
		/// Maps keys built from mapped paths through StringUtil2.oT with "[0]" to the mapped form,
		/// each carrying its attribute part. WriteValue and WriteAttributeValue consult it first.
		/// </summary>
		protected internal TypedHashtable<String, String> IndexAliases = new TypedHashtable<String, String>();
		/// <summary>
		/// Parent path, captured before base.StartElement advances currentPath.
		/// </summary>
		protected internal String CurrentPath = null;

		/// <summary>
		/// Lets WriteRepeatAttributes act only after StartElement has finished building PathBuilder
		/// for this element. An exception midway leaves it false.
		/// </summary>
		private bool elementStarted;

		/// <summary>
		/// After BuildPathMap, the attribute-mapped paths are scanned to set the index flags and
		/// aliases.
		/// </summary>
		public override void SetPaths(SynchronizedHashtable paths)
		{
			BuildPathMap(paths, false);
			
			if (this.hasAttributeMappings) {
				ItemEnumerator keys = pathMap.GetKeyReader();
				while (keys.lA()) {
					String path = keys.lV() as String;
					String attribute = "";

					// A '@' after position 0 splits off the attribute part, which is carried into
					// both the alias key and its value.
					int at = path.IndexOf('@');
					if (at > 0) {
						attribute = (String) StringHelper.Y(path, at);
						path = (String) StringHelper.e(path, 0, at);
					}
					if (!HasTrailingIndex && path.EndsWith("]")) {
						HasTrailingIndex = true;
					}
					if (path.IndexOf('[') > 0) {
						HasIndexes = true;

						// Trace: "/a[0]/b" gives IndexOf 2, below 7 - 3 = 4, so an alias is
						// stored. "/a/b[0]" gives 4, not below 4, so none is stored. A path with
						// '[' but no "[0]", such as "/a[1]/b", gives -1 and also passes.
						if (path.IndexOf("[0]") < path.Length - 3) {
							HasFirstIndex = true;

							String normalized = StringUtil2.oT(path, "[0]", ""); // pseudo-normalized key
							if (path.EndsWith("[0]")) {
								path = (String) StringHelper.e(path, 0, path.Length - 3);
							}

							IndexAliases.Put(normalized + attribute, path + attribute);
						}
					}
				}
			}
		}

		public override void StartElement(String uri, String name, String rawName, bool isEmpty)
		{
			if (PendingException != null)
				return;

			elementStarted = false;
			CurrentPath = currentPath.ToString();

			base.StartElement(uri, name, rawName, isEmpty);
			
			if (!xmlWriter.HasParentPath())
				return;

			try {
				// Inside a record (PathBuilder longer than the record name), the element is
				// appended. The parent's repeat index is inserted first when
				// repeatStack.BV(repeatStack.e() - 2) is positive and the parent had pending text
				// or an earlier write. With that value at 2, this appends "[2]/name". At or above
				// record level, PathBuilder is rebuilt from currentPath.
				if (PathBuilder.GetLength() > xmlWriter.CurrentName().Length) {
					if (repeatStack.BV(repeatStack.e() - 2) > 0 && CurrentPath.Length > xmlWriter.CurrentName().Length) {
						if (pendingText != null || writtenPaths.ContainsKey(CurrentPath)) {
							PathBuilder.AppendText("[" + repeatStack.BV(repeatStack.e() - 2) + "]" + "/" + localName);
						} else {
							PathBuilder.AppendElement(localName);
						}
					} else {
						PathBuilder.AppendElement(localName);
					}
				} else {
					PathBuilder.Reset();
					PathBuilder.AppendText(currentPath.ToString());
				}

				elementStarted = true;
				this.WriteRepeatAttributes();

			} catch (Exception ex) {
				PendingException = ex;
			}
		}

		public override void EndElement(String uri, String name, String rawName, bool isEmpty)
		{
			if (PendingException != null)
				return;

			try {
				base.EndElement(uri, name, rawName, isEmpty);			
				// Removes what StartElement appended for this element.
				PathBuilder.TruncateToMark();

			} catch (Exception ex) {
				PendingException = ex;
			}
		}

		/// <summary>
		/// Outside a record the base class writes attributes. Inside one, each parser attribute
		/// gets a full path from PathBuilder, and the appended parts are truncated straight after
		/// so the element's path is unchanged.
		/// </summary>
		protected internal override void WriteRepeatAttributes()
		{
			if (!xmlWriter.HasParentPath()) {
				base.WriteRepeatAttributes();
				return;
			}

			if (!elementStarted)
				return;

			for (int count = xmlParser.b(), index = 0; index < count; index++) {
				String path;

				// When the element's path was already written under repeats, the index and the
				// attribute are both appended, so two truncations follow.
				if (repeatStack.Y() > 0 && currentPath.GetLength() > xmlWriter.CurrentName().Length && writtenPaths.ContainsKey(currentPath.ToString())) {
					PathBuilder.AppendIndex(repeatStack.Y());
					PathBuilder.AppendAttribute(xmlParser.k(index));
					path = PathBuilder.ToString();
					PathBuilder.TruncateToMark();
					PathBuilder.TruncateToMark();
				} else {
					PathBuilder.AppendAttribute(xmlParser.k(index));
					path = PathBuilder.ToString();
					PathBuilder.TruncateToMark();
				}

				base.ExpandWildcardRepeats(path, index);
				WriteAttributeValue(path, xmlParser.k(index), xmlParser.L(index));
			}	
		}

		protected internal override void WriteNode(String text)
		{
			WriteValue(text, false);
		}
	
		/// <summary>
		/// Resolves the column in order: the IndexAliases form first, then a trailing-index
		/// variant, then the exact mapped path. Unmapped values go to xmlWriter.AddValue or the
		/// base class.
		/// </summary>
		protected internal override void WriteValue(String text, bool indexOnly)
		{
			String path = PathBuilder.ToString();
			
			if (HasFirstIndex && IndexAliases.ContainsKey(path))
				path = (String) IndexAliases.Get(path);
			
			// The value also goes to path + "[n]" when that indexed path is mapped, where n is
			// repeatStack.Y(). For "/r/x" with n = 1, "/r/x[1]" is checked.
			if (HasTrailingIndex) {
				String indexedPath = path + "[" + repeatStack.Y() + "]";
				if (pathMap.ContainsKey(indexedPath)) {
					xmlWriter.AddColumnValue(indexedPath, (String) pathMap.GetValue(indexedPath), skipText ? null : textBuffer.ToString());
				}
			}

			// With indexOnly, only the trailing-index column above is written.
			if (indexOnly)
				return;

			// A mapped indexed path is written as its column, and paths containing '[' are also
			// passed to the base with indexOnly set.
			if (HasIndexes && pathMap.ContainsKey(path)) {
				xmlWriter.AddColumnValue(path, (String) pathMap.GetValue(path), skipText ? null : textBuffer.ToString());

				if (path.IndexOf('[') > 0) {
					base.WriteValue(text, true);
				}

			} else if (storeValues && xmlWriter.HasParentPath()) {
				if (hasWildcardPaths && currentPath.HasWildcard()) {
					base.WriteValue(text, false);
				} else if (!hasAttributeMappings || !pathMap.ContainsKey(path)) {
					xmlWriter.AddValue(path, skipText ? null : textBuffer.ToString());
					base.WriteValue(text, true);
				} else {
					base.WriteValue(text, false);
				}
			} else {
				base.WriteValue(text, true);
			}
		}

		/// <summary>
		/// Follows the same resolution order as WriteValue. The indexed form is built from path up
		/// to its last '@', then the repeat index, then '@' and the attribute name.
		/// </summary>
		protected internal override void WriteAttributeValue(String path, String name, String value)
		{
			if (HasFirstIndex && IndexAliases.ContainsKey(path))
				path = (String) IndexAliases.Get(path);

			if (HasTrailingIndex) {
				String indexedPath = (String) StringHelper.e(path, 0, path.LastIndexOf('@')) + "[" + repeatStack.Y() + "]@" + name;
				
				if (pathMap.ContainsKey(indexedPath))
					xmlWriter.AddColumnValue(indexedPath, (String) pathMap.GetValue(indexedPath), value);
			}

			if (HasIndexes && pathMap.ContainsKey(path)) {
				xmlWriter.AddColumnValue(path, (String) pathMap.GetValue(path), value);

				if (path.IndexOf("[") > 0) {
					// currentPath carries the attribute only long enough to read the full
					// attribute path, then it is truncated back before the base write.
					currentPath.AppendAttribute(name);

					String attributePath = currentPath.ToString();
					currentPath.TruncateToMark();
					
					base.WritePathValue(attributePath, name, value, true);
				}

			} else if (storeValues && xmlWriter.HasParentPath()) {
				xmlWriter.AddValue(path, value);

			} else if (hasAttributeMappings) {
				currentPath.AppendAttribute(name);

				String attributePath = currentPath.ToString();
				currentPath.TruncateToMark();

				base.WritePathValue(attributePath, name, value, true);
			}
		}

	} // class stream aggregates



	// handle json streams
	internal partial class JsonStreamWriter : XmlStreamCore, ITextWriter, XmlParserBase
	{

		/// <summary>
		/// Element path whose start opens a result row. If it ends with XmlStreamCore.WildcardChar,
		/// it is matched through ResolveRootPath.
		/// </summary>
		protected internal String RootPath;
		/// <summary>
		/// Path whose value becomes the pending key, which later names a column.
		/// </summary>
		protected internal String MatchPath;
		/// <summary>
		/// Path whose value is paired with the last key. Reaching it also restarts depthFromMatch
		/// at 0.
		/// </summary>
		protected internal String AltMatchPath;
		/// <summary>
		/// Explicit path-to-column mappings. A path found here is written directly and skips
		/// key/value pairing.
		/// </summary>
		protected internal SynchronizedHashtable ValueOverrides;
		protected internal bool ReplayValues;
		protected internal OutputNodeBuilder ResultWriter;
		/// <summary>
		/// Text of the current element, cleared at each start and end.
		/// </summary>
		protected internal TextBuilder TextBuffer = new TextBuilder();

		/// <summary>
		/// Set for empty elements so that their value is emitted as null.
		/// </summary>
		protected internal bool SuppressValues;

		/// <summary>
		/// Collects nested names and text below a matched value element. Its accumulated text
		/// replaces the element's own text when the value is emitted.
		/// </summary>
		private NodeStack nodeStack = new NodeStack();

		protected internal XPathBuilder pathBuilder = new XPathBuilder(vx);
		protected internal String LocalName;
		protected internal bool HasValueOverrides = false;
		private bool hasWildcardRoot;

		private bool matchPathHasWildcard;
		private bool altPathHasWildcard;

		protected internal SynchronizedHashtable NamespaceCache = new SynchronizedHashtable();

		/// <summary>
		/// A key waiting for its value; FlushPendingValue writes both under pendingParentPath.
		/// </summary>
		private String pendingKey;
		private String pendingValue;
		private String pendingParentPath;
		/// <summary>
		/// Holds -1 outside a match and 0 at the AltMatchPath element, rising by one per nested
		/// start and falling by one per end.
		/// </summary>
		private int depthFromMatch;

		/// <summary>
		/// Local name of the last element that matched AltMatchPath; it seeds every nodeStack
		/// entry.
		/// </summary>
		protected internal string matchedPath;

		protected internal ConnectionProperties EventPool = null;

		protected internal XmlNavigator SourceCursor;
		protected internal IPacketSink EventSink;

		/// <summary>
		/// Pending errors and XML validity are checked before the chunk reaches SourceCursor. A
		/// failure whose StringUtil2.QA text contains "Invalid XML" is reported as a response that
		/// could not be parsed as JSON. Any other failure becomes a ProviderException with code
		/// "500".
		/// </summary>
		public void WriteChars(char[] buffer, int offset, int count)
		{
			base.ThrowIfError();
			base.ValidateXml();

			try {
				this.SourceCursor.b(buffer, offset, count);

			} catch (Exception ex) {
				if (StringUtil2.QA(ex).Contains("Invalid XML"))
					throw ErrorMessageProvider.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.QA(ex) });

				throw new ProviderException("500", StringUtil2.QA(ex));
			}
		}

		/// <summary>
		/// Resets ResultWriter before the base error check; Finish goes through here.
		/// </summary>
		public void ThrowIfError()
		{
			ResultWriter.Reset();
			base.ThrowIfError();
		}

		/// <summary>
		/// ValueOverrides receives CopyWithLowerCase(overrides). HasValueOverrides is false for
		/// null or empty input, which lets EmitValue skip the lookup.
		/// </summary>
		public virtual void SetValueOverrides(SynchronizedHashtable overrides)
		{
			ValueOverrides = CopyWithLowerCase(overrides);
			this.HasValueOverrides = overrides != null && overrides.GetCount() > 0;
		}

		public virtual void AppendText(String text)
		{
			if (PendingException != null) {
				return;
			}

			try {
				TextBuffer.oS(text);

			} catch (Exception ex) {
				PendingException = ex;
			}
		}

		public void AppendValue(String name, String value)
		{
			AppendText(value);
		}

		/// <summary>
		/// A colon after position 0 marks a prefix, and LocalName takes the part after it.
		/// Otherwise the full name is used.
		/// </summary>
		private void SetLocalName(String name)
		{
			int colon = name.IndexOf(':');
			if (colon > 0) {
				LocalName = StringHelper.Y(name, colon + 1) as String;
			} else {
				LocalName = name;
			}
		}

		/// <summary>
		/// Each source attribute is emitted at path@name through EmitValue. While a nested value is
		/// being collected, it is also added to every open nodeStack entry.
		/// </summary>
		private void EmitAttributes()
		{
			bool trackNodes = !nodeStack.IsEmpty();

			for (int count = SourceCursor.b(), index = 0; index < count; index++) {
				String name = SourceCursor.k(index);
				String value = SourceCursor.L(index);

				if (trackNodes)
					nodeStack.AddAttributeToAll(name, value);

				pathBuilder.AppendAttribute(name);
				EmitValue(pathBuilder.ToString(), value);
				pathBuilder.TruncateToMark();
			}
		}
		
		/// <summary>
		/// Inside a row, reaching AltMatchPath (exactly or by wildcard) restarts depthFromMatch at
		/// 0. The first element below it, for example ".../value/b" at depth 1, opens nodeStack
		/// collection. Outside a row, reaching RootPath first sends earlier rows on, then opens the
		/// row path with depthFromMatch at -1.
		/// </summary>
		public virtual void OnElementStart(String uri, String name, String rawName, bool isEmpty)
		{
			if (PendingException != null) {
				return;
			}

			// Clears text left over from the previous element.
			TextBuffer.n(0);
			SuppressValues = isEmpty;

			try {
				SetLocalName(name);
				pathBuilder.AppendElement(LocalName);
				String path = pathBuilder.ToString();

				if (ResultWriter.HasParentPath()) {
					if (this.altPathHasWildcard && StringUtil2.os(AltMatchPath, path, true) || XPathBuilder.IsSamePath(path, AltMatchPath)) {
						matchedPath = LocalName;
						depthFromMatch = 0;
					} else if (depthFromMatch >= 0) {
						depthFromMatch++;
					}
					
					if (nodeStack.IsEmpty() && depthFromMatch > 0) {
						nodeStack.Push(path);
						nodeStack.AddTextToAll(matchedPath);
					}
				} else {
					bool isRoot;

					if (this.hasWildcardRoot) {
						path = ResolveRootPath(path);
						isRoot = XPathBuilder.IsSamePath(path, RootPath);
					} else {
						isRoot = XPathBuilder.IsSamePath(path, RootPath);
					}

					if (isRoot) {
						EmitRows();
						ResultWriter.EnterPath(path);
						depthFromMatch = -1;
					}
				}

				if (!nodeStack.IsEmpty())
					nodeStack.AddTextToAll(name);
				
				if (ReplayValues)
					EmitAttributes();
					
			} catch (Exception ex) {
				PendingException = ex;
			}
		}

		/// <summary>
		/// First emits the element's value: collected nested text if any, null for an empty
		/// element, otherwise its own text. Then, if the path closes the open row (exactly, or as a
		/// wildcard root at the same depth), it writes the pending pair, pops the row path and
		/// sends finished rows on.
		/// </summary>
		public void OnElementEnd(String uri, String name, String rawName, bool isEmpty)
		{
			if (PendingException != null) {
				return;
			}

			try {
				String nodeText = null;

				if (!nodeStack.IsEmpty()) {
					nodeStack.AppendToAll(TextBuffer.ToString());
					nodeStack.ClearAllStates();

					if (nodeStack.IsCurrentEmpty()) {
						nodeText = nodeStack.CurrentElementText();
						nodeStack.Pop();
					}
				}

				String path = pathBuilder.ToString();
				SetLocalName(name);

				if (nodeText != null) {
					EmitValue(path, nodeText);
				} else if (SuppressValues) {
					EmitValue(path, null);
				} else {
					EmitValue(path, TextBuffer.ToString());
				}

				if (ResultWriter.HasParentPath()) {
					bool wildcardMatch = this.hasWildcardRoot && XPathBuilder.HasSameDepth(ResultWriter.CurrentName(), ResolveRootPath(path), false);
					bool exactMatch = XPathBuilder.IsSamePath(ResultWriter.CurrentName(), path);

					if (wildcardMatch | exactMatch) {
						FlushPendingValue(true);
						ResultWriter.PopPath();
						EmitRows();

						depthFromMatch = -1;
					} else if (depthFromMatch >= 0) {
						depthFromMatch--;
					}
				}

				// Resets per-element state and removes this element from pathBuilder, balancing
				// AppendElement in OnElementStart.
				this.SuppressValues = false;
				TextBuffer.n(0);
				pathBuilder.TruncateToMark();

			} catch (Exception ex) {
				PendingException = ex;
			}
		}

		/// <summary>
		/// These parser events carry nothing for this output.
		/// </summary>
		public void OnEntityReference(int kind, String text)
		{
		}

		public void OnDeclaration(String name, String[] values)
		{
		}

		public void OnComment(String text)
		{
		}

		public void OnEvdeFen(String text)
		{
		}

		public void OnWhitespace(String text)
		{
		}

		public void OnPreamble(String text)
		{
		}

		public void OnXmlDeclaration(String text)
		{
		}

		public void OnAttributeValue(String name, String value)
		{
		}
		
		/// <summary>
		/// Writes the pending key once it has a value, or unconditionally when forced (possibly
		/// with a null value), and then clears the pair. Key "id" with value "7" under "/r/item"
		/// becomes column "/r/item/id", named "id", with value "7".
		/// </summary>
		protected internal void FlushPendingValue(bool force)
		{
			bool flush = pendingValue != null | force;

			if (pendingKey != null & flush) {
				ResultWriter.AddColumnValue(pendingParentPath + "/" + pendingKey, pendingKey, pendingValue);

				pendingKey = null;
				pendingValue = null;
			}
		}

		protected internal virtual void EmitCurrentValue()
		{		
			EmitValue(pathBuilder.ToString(), SuppressValues ? null : TextBuffer.ToString());
		}

		/// <summary>
		/// Overrides take precedence. Otherwise, inside a row and with no nested collection open, a
		/// MatchPath value flushes any earlier key and becomes the new pending key. An AltMatchPath
		/// value writes any complete earlier pair and is then stored as the value. Values at other
		/// paths are not written.
		/// </summary>
		protected internal virtual void EmitValue(String path, String value)
		{
			if (this.HasValueOverrides && ValueOverrides.ContainsKey(path)) {
				ResultWriter.AddColumnValue(path, (String) ValueOverrides.GetValue(path), value);

			} else if (ResultWriter.HasParentPath()) {
				if (nodeStack.IsEmpty() || nodeStack.IsCurrentEmpty()) {
					bool isKey = this.matchPathHasWildcard && StringUtil2.os(MatchPath, path, true) || XPathBuilder.IsSamePath(path, MatchPath);
					bool isValue = this.altPathHasWildcard && StringUtil2.os(AltMatchPath, path, true) || XPathBuilder.IsSamePath(path, AltMatchPath);

					if (isKey) {
						FlushPendingValue(true);
						pendingKey = value;
						// With a wildcard value path, the column is placed under AltMatchPath
						// itself; otherwise it goes under the key element's own path.
						pendingParentPath = this.altPathHasWildcard ? AltMatchPath : path;
					}
					else if (isValue) {
						FlushPendingValue(false);
						pendingValue = value;
					}
				}
			}
		}

		/// <summary>
		/// Drains ResultWriter's pending rows one at a time into EventPool's row, marked dirty,
		/// with values and column map. Without EventSink, EventPool.BW() is called; otherwise the
		/// pool is sent to EventSink.
		/// </summary>
		private void EmitRows()
		{
			while (ResultWriter.HasPendingRows()) {
				DataRow2 row = EventPool.Bg();

				row.SetDirty(true);

				row.SetValues(ResultWriter.DequeueRow());
				row.SetAttributes(ResultWriter.GetColumnMap());

				if (EventSink == null) {
					EventPool.BW();
				} else {
					EventSink.Send(EventPool);
				}
			}
		}

		/// <summary>
		/// A concrete path resolves to RootPath when StringUtil2.os accepts it and, for a RootPath
		/// ending in the wildcard, only when both paths have the same depth. Hits are cached in
		/// NamespaceCache, while misses return an empty string and are not cached.
		/// </summary>
		private String ResolveRootPath(String path)
		{
			if (this.NamespaceCache.ContainsKey(path)) {
				return (String) this.NamespaceCache.GetValue(path);
			}

			if (StringUtil2.os(RootPath, path, true)) {
				if (!RootPath.EndsWith(XmlStreamCore.WildcardChar) || XPathBuilder.HasSameDepth(path, RootPath, false)) {
					this.NamespaceCache.Put(path, RootPath);
					return RootPath;
				}
			}

			return "";
		}

		/// <summary>
		/// Both buffer overloads route to WriteChars.
		/// </summary>
		public void WriteBuffer(char[] buffer)
		{
			WriteChars(buffer, 0, buffer.Length);
		}

		public void WriteCharRange(char[] buffer, int offset, int count)
		{
			WriteChars(buffer, offset, count);
		}

		public void Flush()
		{
		}

		public void Finish()
		{
			ThrowIfError();
		}

	} // class stream json


	/// <summary>
	/// Every member casts Cursor to XmlNavigator and forwards the call. A null Cursor fails with
	/// NullReferenceException, and one of another type fails with InvalidCastException.
	/// </summary>
	internal class XmlNavigator2
	{
		protected internal Object Cursor = null;
		private String namespaceUri = "http://www.w3.org/XML/melmetro/namespace/";

		protected internal XmlNavigator2()
		{
		}

		public virtual int Count()
		{
			return ((XmlNavigator) Cursor).b();
		}

		public virtual String GetName(int index)
		{
			return ((XmlNavigator) Cursor).k(index);
		}

		public virtual String GetPrefix(int index)
		{
			return ((XmlNavigator) Cursor).s(index);
		}

		public virtual String GetText(int index)
		{
			return ((XmlNavigator) Cursor).G(index);
		}

		public virtual String GetValueAt(int index)
		{
			return ((XmlNavigator) Cursor).L(index);
		}

		public virtual int Length()
		{
			return ((XmlNavigator) Cursor).P();
		}

		public virtual String GetNodeName(int index)
		{
			return ((XmlNavigator) Cursor).f(index);
		}

		public virtual String GetAttributeAt(int index)
		{
			return ((XmlNavigator) Cursor).z(index);
		}

		public virtual String GetNodeType(int index)
		{
			return ((XmlNavigator) Cursor).tO(index);
		}

		public virtual String GetNodeValue(int index)
		{
			return ((XmlNavigator) Cursor).ta(index);
		}

		public virtual String GetCurrentName()
		{
			return ((XmlNavigator) Cursor).Q();
		}

		public virtual String GetCurrentPath()
		{
			return ((XmlNavigator) Cursor).d();
		}

		public virtual String GetCurrentValue()
		{
			return ((XmlNavigator) Cursor).m();
		}

		public virtual String GetCurrentDepth()
		{
			return ((XmlNavigator) Cursor).Y();
		}

		public virtual void SetXPath(String xpath)
		{
			((XmlNavigator) Cursor).tv(xpath);
		}

		public virtual bool HasXPath(String xpath)
		{
			// Sends a "HasXPath=" request string through tk and converts the reply with
			// StringUtil2.cS, passing false.
			return StringUtil2.cS(((XmlNavigator) Cursor).tk("HasXPath=" + xpath), false);
		}

		public virtual String GetRawText()
		{
			return ((XmlNavigator) Cursor).w();
		}

		public virtual String GetRawValue()
		{
			return ((XmlNavigator) Cursor).X();
		}

		public virtual String GetDocumentName()
		{
			return ((XmlNavigator) Cursor).c();
		}

		public virtual String GetAttributeNameAt(int index)
		{
			return ((XmlNavigator) Cursor).a(index);
		}

		public virtual int GetNodeDepth()
		{
			return ((XmlNavigator) Cursor).k();
		}

		public virtual String GetAttributeValueAt(int index)
		{
			return ((XmlNavigator) Cursor).v(index);
		}

		public static String PathSeparator = "/";

	}


	/// <summary>
	/// Every append and PushMark first passes buffer.P() to marks.f, and TruncateToMark hands
	/// marks.f() to buffer.n. Callers therefore truncate once per append, as in
	/// IndexedXmlStream.WriteRepeatAttributes, which appends twice and truncates twice. ToString
	/// goes through the shared StringPool2.
	/// </summary>
	internal class XPathBuilder
	{
		private StringPool2 stringPool;
		/// <summary>
		/// When on, element names are escaped on append, and backslash escapes are honored when
		/// SetPath and HasIndex scan.
		/// </summary>
		private bool escaping;

		private TextBuilder buffer = new TextBuilder(1024);
		private IntStack3 marks = new IntStack3(); // separator positions

		public XPathBuilder(StringPool2 pool)
		{
			this.stringPool = pool;
		}

		public void SetEscaping(bool enabled)
		{
			this.escaping = enabled;
		}

		public TextBuilder GetPathBuffer()
		{
			return this.buffer;
		}

		public void AppendElement(String name)
		{
			marks.f(this.buffer.P());
			this.buffer.oS("/").oS(XPathBuilder.EscapePath(name, this.escaping));
		}

		public void AppendIndex(int index)
		{
			marks.f(this.buffer.P());
			this.buffer.oS("[").oS(index).oS("]");
		}

		public void AppendAttribute(String name)
		{
			marks.f(this.buffer.P());
			this.buffer.oS("@").oS(name);
		}

		public void AppendText(String text)
		{
			marks.f(this.buffer.P());
			this.buffer.oS(text);
		}

		public void PushMark()
		{
			marks.f(this.buffer.P());
		}

		public void TruncateToMark()
		{
			// Guarded by marks.P(); when that holds, the buffer is left untouched.
			if (marks.P())
				return;

			this.buffer.n(marks.f());
		}

		public void Reset()
		{
			marks.O();
			this.buffer.n(0);
		}

		public int GetLength()
		{
			return this.buffer.P();
		}

		public int GetMarkCount()
		{
			return marks.d();
		}

		public override String ToString()
		{
			return stringPool.Intern(buffer);
		}

		/// <summary>
		/// Replaces the content and records a mark at each unescaped '/' index. With escaping, the
		/// character after a backslash is skipped, so /a\/b records a mark at 0 only.
		/// </summary>
		public void SetPath(String path)
		{
			Reset();
			this.buffer.oS(path);

			bool escapeNext = false;
			for (int index = 0; index < path.Length; index++) {
				char c = path[index];

				if (escapeNext) {
					escapeNext = false;
				} else if (this.escaping && c == '\\') {
					escapeNext = true;
				} else if (c == '/') {
					marks.f(index);
				}
			}
		}

		/// <summary>
		/// Returns true at the first '[' that is not escaped; with escaping on, a \[ pair is
		/// skipped.
		/// </summary>
		public bool HasIndex()
		{
			bool escapeNext = false;
			for (int index = 0; index < buffer.P(); index++) {
				char c = buffer.L(index);

				if (escapeNext) {
					escapeNext = false;
				} else if (this.escaping && c == '\\') {
					escapeNext = true;
				} else if (c == '[') {
					return true;
				}
			}
			return false;
		}

		public bool EqualsPath(String path)
		{
			return XPathBuilder.BufferEquals(this.buffer, path);
		}

		public bool HasWildcard()
		{
			return (this.buffer.m(JsonStreamBase.WildcardReplacement) > 0);
		}

		// shared utilities
		public static String EscapePath(String path, bool escape)
		{
			if (!escape)
				return path;

			TextBuilder escaped = null;
			bool changed = false;

			for (int index = 0; index < path.Length; index++) {
				char c = path[index];

				switch (c) {
					case '/':
					case '[':
					case '\\':
						if (!changed) {
							changed = true;
							escaped = new TextBuilder();
							escaped.oS(StringHelper.e(path, 0, index));
						}

						escaped.oS("\\").oS(c); // escape
						break;
					default:
						if (changed)
							escaped.oS(c);
						break;
				}
			}

			if (!changed) {
				return path;
			}

			return escaped.ToString();
		}

		/// <summary>
		/// Returns the parent path plus "/" and the wildcard replacement, giving a wildcard sibling
		/// path. For "/a/b" that is "/a/" plus the wildcard. In escaped mode, a '/' directly after
		/// a backslash is skipped, and with no usable '/' the parent is empty.
		/// </summary>
		public static String GetParentPath(String path, bool escaped)
		{
			String parent;

			if (!escaped) {
				parent = (String) StringHelper.e(path, 0, path.LastIndexOf("/"));

			} else {
				int separator = -1;

				for (int index = path.Length - 1; index >= 0; index--) {
					bool isEscaped = index > 0 && path[index - 1] == '\\';
					if (path[index] == '/' && !isEscaped) {
						separator = index;
						break;
					}
				}
				if (separator == -1) {
					parent = "";
				} else {
					parent = (String) StringHelper.e(path, 0, separator);
				}
			}

			return parent + "/" + JsonStreamBase.WildcardReplacement;
		}

		public static String ReplaceLastSegment(String path, String segment, bool escape)
		{
			return (String) StringHelper.e(path, 0, path.Length - 1) + XPathBuilder.EscapePath(segment, escape);
		}

		/// <summary>
		/// In escaped mode, with three or more characters, the last two must be '/' and the
		/// wildcard's first character, and the character before them must not be a backslash. "/"
		/// plus the wildcard alone is too short for that test, so it is accepted separately.
		/// </summary>
		public static bool IsWildcardPath(String path, bool escaped)
		{
			if (!escaped)
				return path.EndsWith("/" + JsonStreamBase.WildcardReplacement);

			if (path.Equals("/" + JsonStreamBase.WildcardReplacement)) // special case
				return true;

			int length = path.Length;
			if (length < 3)
				return false;

			return path[length - 3] != '\\' && path[length - 2] == '/' && path[length - 1] == JsonStreamBase.WildcardReplacement[0];
		}

		/// <summary>
		/// Exact ordinal comparison that requires equal length and then scans from the last
		/// character backwards.
		/// </summary>
		public static bool IsSamePath(String first, String second)
		{
			if (first.Length != second.Length) {
				return false;
			}

			for (int index = first.Length - 1; index >= 0; index--) {
				if (first[index] != second[index]) {
					return false;
				}
			}

			return true;
		}

		public static bool BufferEquals(TextBuilder buffer, String text)
		{
			if (buffer.P() != text.Length) {
				return false;
			}
		
			for (int index = buffer.P() - 1; index >= 0; index--) {
				if (buffer.L(index) != text[index]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Counts the '/' characters in each path, starting from -1 and skipping escaped ones in
		/// escaped mode, then compares the counts. "/a/b" and "/x/y" both count 1.
		/// </summary>
		public static bool HasSameDepth(String first, String second, bool escaped)
		{
			int firstDepth = -1;
			int secondDepth = -1;
			bool escapeNext = false;

			for (int index = 0; index < first.Length; index++) {
				char c = first[index];

				if (escapeNext) {
					escapeNext = false;
				} else if (escaped && c == '\\') {
					escapeNext = true;
				} else if (c == '/') {
					firstDepth++;
				}
			}

			for (int index = 0; index < second.Length; index++) {
				char c = second[index];

				if (escapeNext) {
					escapeNext = false;
				} else if (escaped && c == '\\') {
					escapeNext = true;
				} else if (c == '/') {
					secondDepth++;
				}
			}

			return firstDepth == secondDepth;
		}

	}


	// util for handling eol
	internal class LineEndings
	{
		/// <summary>
		/// Environment.NewLine: CR LF on Windows and LF on Unix-like systems.
		/// </summary>
		public static String NewLine = Environment.NewLine;

	}


	internal class AsciiEncodingHolder
	{

		private static readonly Encoding ascii = Encoding.ASCII;

	}


	internal class StateHolderV
	{

	}


	internal class StateHolderA
	{

	}


	internal class StateHolderZ
	{

	}


	internal class LogSinkBase
	{

	}


	// util for handling key-value pair logging
	internal class KeyValueFormat
	{

		private String separator = "=";
		private String terminator = "";

		internal KeyValueFormat()
		{
		}

	} // class key value writer


	// a wrapper for the log processing class
	internal partial class LogChannel
	{
		/// <summary>
		/// Sink kinds are picked by GetSinkType from the target text. GetSinkType itself never
		/// returns SinkTypeUnstamped, which only suppresses timestamps in WriteEntry and WriteRaw.
		/// </summary>
		private const int SinkTypeFile = 1;
		private const int SinkTypeStdout = 2;
		private const int SinkTypeEvent = 3;
		private const int SinkTypeUnstamped = 4;
		private const int SinkTypeCustom = 5;

		/// <summary>
		/// Once entries holds this many items, further messages only increase droppedCount.
		/// </summary>
		private const int MaxQueuedEntries = 25000;

		/// <summary>
		/// Queue handed to the dispatcher when it is created. It is also the lock and PulseAll
		/// monitor shared between producers and the worker.
		/// </summary>
		private ObjectList entries;
		private String name;
		private String target;
		private String filter;

		/// <summary>
		/// Highest level any acquirer requested. Messages above it are skipped unless their level
		/// is -1.
		/// </summary>
		private int logLevel; // log level
		/// <summary>
		/// Number of Acquire calls not yet matched by Release. At zero, Release stops the
		/// dispatcher and unregisters the channel.
		/// </summary>
		private int refCount; // wrapper reference count
		private long droppedCount;
		private long maxFileSize;
		private int maxFileCount;

		private LogDispatcher dispatcher;
		/// <summary>
		/// Thread running dispatcher.O. EnsureWorker starts a new one whenever it is missing or has
		/// ended.
		/// </summary>
		private Thread worker;

		private IValueWriter eventSink;
		private CustomLogHandler customHandler;

		private String header;

		private int sinkType;
		private String sinkPath;


		private LogChannel(String key, String target, int sinkType)
		{
			entries = new ObjectList();
			name = key;
			this.target = target;

			filter = "";

			logLevel = 0;
			maxFileSize = 0;
			refCount = 0;

			dispatcher = null;
			worker = null;

			this.sinkType = sinkType;
		}
		public void SetSinkPath(String path)
		{
			sinkPath = path;
		}

		public void SetEventSink(IValueWriter sink)
		{
			eventSink = sink;
		}

		public void SetCustomHandler(CustomLogHandler handler)
		{
			customHandler = handler;
		}

		public String GetName()
		{
			return name;
		}

		public void SetHeader(String text)
		{
			header = text;
		}

		public void SetFilter(String categories)
		{
			filter = categories;
		}

		/// <summary>
		/// Channels are shared per resolved target under an upper-cased key, so targets differing
		/// only in case share one channel. A repeat Acquire adds a reference and keeps the larger
		/// level (2 then 4 leaves 4). Size and file-count limits come only from the first acquirer.
		/// A null or empty resolved target returns null.
		/// </summary>
		public static LogChannel Acquire(String target, int level, String maxSize, int fileCount)
		{
			lock (channels) {
				LogChannel channel = null;

				int type = GetSinkType(target);
				String resolved = ResolveTarget(target, type);

				if (resolved != null && resolved.Length > 0) {
					String key = resolved.ToUpper();

					if (channels.ContainsKey(key)) {
						channel = (LogChannel) channels.GetValue(key);
						channel.refCount++;

						if (level > channel.logLevel) {
							channel.logLevel = level;
						}
					} else {
						channel = new LogChannel(key, resolved, type);
						channel.logLevel = level;
						channel.maxFileSize = StringUtil2.s(maxSize);
						channel.maxFileCount = fileCount;
						channel.refCount = 1;

						channels.Put(key, channel);
					}
				}

				return channel;
			}
		}

		/// <summary>
		/// Only file targets are normalized through FileEntry.GetPath; other kinds keep their text
		/// unchanged.
		/// </summary>
		private static String ResolveTarget(String target, int type)
		{
			String path = target;

			if (path != null && type == SinkTypeFile) {
				FileEntry file = new FileEntry(path);
				path = file.GetPath();
			}

			return path;
		}

		/// <summary>
		/// Unlike Acquire, an unknown target yields a new channel that is not registered, holds no
		/// reference and has level 0.
		/// </summary>
		public static LogChannel Find(String target)
		{
			lock (channels) {
				LogChannel channel = null;

				int type = GetSinkType(target);
				String resolved = ResolveTarget(target, type);

				if (resolved != null && resolved.Length > 0) {
					String key = resolved.ToUpper();

					if (channels.ContainsKey(key)) {
						channel = (LogChannel) channels.GetValue(key);
					} else {
						channel = new LogChannel(key, resolved, type);
					}
				}

				return channel;
			}
		}

		/// <summary>
		/// Expects the upper-cased key as stored by Acquire. When the last reference is released,
		/// the dispatcher is stopped and the worker awaited before removal, all while holding the
		/// registry lock.
		/// </summary>
		public static void Release(String key)
		{
			lock (channels) {
				if (!StringUtil2.ge(key) && channels.ContainsKey(key)) {
					LogChannel channel = (LogChannel) channels.GetValue(key);
					channel.refCount--;

					if (channel != null && channel.refCount == 0) {
						channel.StopDispatcher();
						channel.WaitForWorker();

						if (channels.ContainsKey(key))
							channels.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// Loops on worker.IsAlive until the thread has ended.
		/// </summary>
		public void WaitForWorker()
		{
			if (worker != null)
				do {} while (worker.IsAlive);
		}

		public void LogMessage(int level, String message, String category, String source)
		{
			WriteEntry(level, message, null, category, source, true);
		}

		public void LogEvent(int level, String message)
		{
			WriteRaw(level, message, null, true);
		}

		public void LogFormatted(int level, String message, String[] args, String category, String source)
		{
			WriteEntry(level, message, args, category, source, true);
		} 

		public void LogWithArgs(int level, String message, String[] args)
		{
			WriteRaw(level, message, args, true);
		}
		
		public void WriteEntry(int level, String message, String[] args, String category, String source, bool addTimestamp)
		{
			// A non-empty filter is split on ';' through StringUtil2.Sc, and the category must
			// pass StringUtil2.cY against that list.
			if (!StringUtil2.ge(filter) && !StringUtil2.cY(StringUtil2.Sc(filter, ';'), category))
				return;

			if (StringUtil2.ge(target) || message == null)
				return;

			// Level -1 bypasses this check. With logLevel 2, level 3 is skipped and level 1 is
			// kept.
			if (level != -1 && level > logLevel)
				return;

			String text = message;

			if (args != null && args.Length != 0) {
				text = StringUtil2.QG(message, args);
			}

			TextBuilder line = new TextBuilder();

			if (!StringUtil2.ge(header))
				line.oS(header);

			// The timestamp is left out when an event sink receives the line or the sink is
			// unstamped. Leading CR, LF and tab characters are passed to the line before the
			// timestamp, so "\nDone" gives the break, timestamp, tab, level, tab, then "Done".
			if (addTimestamp && eventSink == null && sinkType != SinkTypeUnstamped) {
				String timestamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");

				int index = 0;

				index = 0;
				for (; index < text.Length; index++) {
					char c = text[index];

					if (c != '\r' && c != '\n' && c != '\t') {
						break;
					}

					line.oS(c);
				}

				line.oS(timestamp).oS("\t").oS(level).oS("\t").oS((String) StringHelper.Y(text, index));
			} else {
				line.oS(text);
			}
			
			// The event sink receives every line that passes the checks above, even when the queue
			// is full.
			if (eventSink != null)
				eventSink.WriteValue(line.ToString(), level);

			// droppedCount is reset before the notice is logged, so the nested LogEvent call does
			// not report the same count again. After 3 dropped messages, the next accepted one is
			// preceded by "Dropped 3 messages ...".
			if (sinkType != SinkTypeEvent) {
				if (entries.GetCount() >= MaxQueuedEntries) {
					droppedCount++;
					return;
				}

				if (droppedCount > 0) {
					String notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
					droppedCount = 0;

					LogEvent(level, notice);
				}

				Enqueue(level, line.ToString());
			}
		}

		/// <summary>
		/// Follows the same steps as WriteEntry without the category filter; LogEvent and
		/// LogWithArgs use it.
		/// </summary>
		public void WriteRaw(int level, String message, String[] args, bool addTimestamp)
		{
			if (StringUtil2.ge(target) || message == null) {
				return;
			}

			if (level != -1 && level > logLevel) {
				return;
			}

			String text = message;

			if (args != null && args.Length != 0) {
				text = StringUtil2.QG(message, args);
			}

			TextBuilder line = new TextBuilder();

			if (!StringUtil2.ge(header))
				line.oS(header);

			if (addTimestamp && eventSink == null && sinkType != SinkTypeUnstamped) {
				String timestamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");

				int index = 0;

				index = 0;
				for (; index < text.Length; index++) {
					char c = text[index];

					if (c != '\r' && c != '\n' && c != '\t') {
						break;
					}

					line.oS(c);
				}

				line.oS(timestamp).oS("\t").oS(level).oS("\t").oS((String) StringHelper.Y(text, index));
			} else {
				line.oS(text);
			}
			
			if (eventSink != null) {
				eventSink.WriteValue(line.ToString(), level);
			}

			if (sinkType != SinkTypeEvent) {
				if (entries.GetCount() >= MaxQueuedEntries) {
					droppedCount++;
					return;
				}

				if (droppedCount > 0) {
					String notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
					droppedCount = 0;

					LogEvent(level, notice);
				}

				Enqueue(level, line.ToString());
			}
		}

		private void StopDispatcher()
		{
			// Calls dispatcher.L under the entries lock, which is the same lock Enqueue holds.
			if (dispatcher != null)
				lock (entries) {
					dispatcher.L();
				}
		}

		/// <summary>
		/// Adding the entry, ensuring the worker and PulseAll all happen under the entries lock.
		/// Monitor.PulseAll throws SynchronizationLockException unless the caller owns the monitor.
		/// </summary>
		private void Enqueue(int level, String message)
		{
			lock (entries) {
				entries.Add(new LogEntry(level, message));

				EnsureWorker();
				Signal(entries);
			}
		}

		/// <summary>
		/// The dispatcher kind is fixed on first use: stdout and custom targets get their own
		/// dispatchers, and every other kind gets the file dispatcher with its size and count
		/// limits. A worker that has ended is replaced by a new thread on the next message.
		/// </summary>
		private void EnsureWorker()
		{
			if (dispatcher == null) {
				if (sinkType == SinkTypeStdout) {
					dispatcher = new ConsoleLogDispatcher(sinkPath, target, entries);
				} else if (sinkType == SinkTypeCustom) {
					dispatcher = new CustomLogDispatcher(sinkPath, target, entries, customHandler);
				} else {
					dispatcher = new FileLogDispatcher(sinkPath, target, maxFileSize, maxFileCount, entries);
				}
			}

			if (worker == null || !worker.IsAlive) {
				worker = new Thread(new ThreadStart(dispatcher.O));
				worker.Start();
			}
		}

		public static int GetSinkType(String target)
		{
			if (StringUtil2.w(target, "SINKEVENT://", true)) {
				return SinkTypeEvent;
			}

			if (StringUtil2.w(target, "STDOUT://", true)) {
				return SinkTypeStdout;
			}

			if (StringUtil2.w(target, "CUSTOM://", true)) {
				return SinkTypeCustom;
			}

			return SinkTypeFile;
		}

		private static void Signal(Object monitor)
		{
			Monitor.PulseAll(monitor);
		}

		/// <summary>
		/// Registry keyed by upper-cased target, shared by every LogChannel in the process. It is
		/// also the lock object for Acquire, Find and Release.
		/// </summary>
		private static SynchronizedHashtable channels = new SynchronizedHashtable();

	} // class wrapper


	// simple value type for log messages
	internal struct LogEntry
	{
		public LogEntry(int level, String message)
		{
			this.level = level;
			this.message = message;
		}

		public int GetLevel()
		{
			return level;
		}

		public String GetMessage()
		{
			return message;
		}

		/// <summary>
		/// Only the constructor assigns these fields, so an entry does not change after creation.
		/// </summary>
		private String message;
		private int level;


	} // class log message holder
}
