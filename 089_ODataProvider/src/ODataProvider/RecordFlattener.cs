/*
 * Turns a stream of nested path entries and field values into flat rows indexed by column. Callers
 * enter and exit paths, which builds a PathNode tree under a nameless root, and add field values
 * to the current node. Each new field path gets a column name, derived from the path and the
 * naming settings, plus an index in columnMap. When the last path is exited, the tree is
 * flattened: leaf rows are copied out, and each ancestor writes its own values into the rows its
 * descendants produced. Reset clears per-record state but keeps the column map when it is shared.
 */
using System;

namespace ODataProvider {
	internal partial class RecordFlattener {
		private bool trackHeaders;
		/// <summary>
		/// Set by SetColumnMap: a shared map survives Reset, lets new fields reuse names already in
		/// it, and makes MapPath lock pathColumns.
		/// </summary>
		private bool sharedColumnMap;
		private bool reuseColumns;
		private int namingDepth;
		private ArgumentList columnMap;
		private PathNode currentNode;
		private ItemList<ObjectList> rows;
		/// <summary>
		/// Field path to column index, so a field path seen again goes straight to its column
		/// without being named again.
		/// </summary>
		private KeyValueMap<string, int> pathColumns;
		/// <summary>
		/// Per element path, the column indexes of the fields added while that path was current;
		/// flattening reads these to know which cells a parent fills in.
		/// </summary>
		private KeyValueMap<string, ItemList<int>> pathColumnLists;
		private ItemList<int> currentColumns;
		private KeyValueMap<string, string> headerNames;
		private ArgumentList pendingPaths;
		internal bool hasPendingNulls;
		private int outputMode = OutputElements;
		private int duplicateMode = DuplicateAsList;
		private char columnSeparator = '.';
		private string valueSeparator = ",";
		private bool lowerCase = true;
		private int namingMode = NamingNone;
		private int rowLimit = 250000;
		/// <summary>
		/// Columns of the current node that received a null; while a column is listed, a later
		/// value for it is kept next to the null instead of simply taking its place.
		/// </summary>
		internal ItemList<int> nullColumns = new ItemList<int>();
		public RecordFlattener() {
			columnMap=new ArgumentList();currentNode=new PathNode();rows=new ItemList<ObjectList>();pathColumns=new KeyValueMap<string,int>();pathColumnLists=new KeyValueMap<string,ItemList<int>>();headerNames=new KeyValueMap<string,string>();pendingPaths=new ArgumentList();
		}
		public void SetOutputMode(int mode) {
			outputMode = mode;
		}
		public void SetDuplicateMode(int mode) {
			duplicateMode = mode;
		}
		public void SetColumnSeparator(char separator) {
			columnSeparator = separator;
		}
		public void SetValueSeparator(String separator) {
			valueSeparator = separator;
		}
		public void SetColumnMap(ArgumentList map) {
			columnMap = map;
			sharedColumnMap = true;
		}
		public String GetCurrentPath() {
			return currentNode.GetName();
		}
		public ArgumentList GetColumnMap() {
			return columnMap;
		}
		public KeyValueMap<String,String> GetHeaderNames() {
			return headerNames;
		}
		public bool HasRows() {
			return rows.y() > 0;
		}
		public ObjectList TakeRow() {
			ObjectList row = rows.C(0);
			rows.X(0);
			return row;
		}
		/// <summary>
		/// Only the root has no parent, so this is true while at least one path is entered.
		/// </summary>
		public bool HasCurrentNode() {
			return currentNode.GetParent() != null;
		}
		public void EnterPath(String path) {
			// A path already seen in this record reuses its column list, and if that path is
			// already current no new node is pushed.
			if (pathColumnLists.ContainsKey(path)) {
				this.currentColumns = pathColumnLists.N(path);
				if (currentNode.GetName().Equals(path)) {
					return;
				}
			}
			else {
				if (!HasCurrentNode() && this.currentColumns != null && this.currentColumns.y() > 0) {
					pathColumnLists.N("", this.currentColumns);
				}
				this.currentColumns = new ItemList<int>();
				pathColumnLists.N(path, this.currentColumns);
			}
			// Otherwise a child named by the path is pushed under the current node, so repeated
			// entries of one path become sibling nodes.
			PathNode node = new PathNode();
			node.SetName(path);
			node.SetParent(currentNode);
			currentNode.AddChild(node);
			currentNode = node;
		}
		public void ExitPath() {
			PopPath(currentNode.GetName(), false);
		}
		public void ForceExitPath() {
			PopPath(currentNode.GetName(), true);
		}
		/// <summary>
		/// The path argument is ignored, and the current node just moves up one level. At the root
		/// nothing happens unless force is set, and then the root is flattened anyway.
		/// </summary>
		public void PopPath(String path, bool force) {
			if (!HasCurrentNode()) {
				if (!force) {
					return;
				}
			}
			else {
				currentNode = currentNode.GetParent();
			}
			// When a null is pending, the columns of the path being left are removed from the pending
			// list; the flag clears only if that list is then empty.
			if (hasPendingNulls) {
				if (this.currentColumns != null) {
					foreach (int column in this.currentColumns) {
						nullColumns.Remove(column);
					}
				}
				if (nullColumns.y() == 0) {
					hasPendingNulls = false;
				}
			}
			// Reaching the root means the record is complete: the whole tree is turned into rows
			// and the current column list is dropped.
			if (!HasCurrentNode()) {
				FlushTree(currentNode);
				this.currentColumns = null;
				return;
			}
			this.currentColumns = pathColumnLists.N(currentNode.GetName());
		}
		public void AddField(String path, String value) {
			AddFieldWithPrefix(path, null, value);
		}
		public void AddFieldWithPrefix(String path, String columnName, String value) {
			AddFieldValue(path, null, columnName, value);
		}
		/// <summary>
		/// The first time a path is seen, it picks a column name and index; later calls take the
		/// index from pathColumns. Either way, the value then goes through StoreValue into the
		/// current node's row.
		/// </summary>
		public void AddFieldValue(String path, String prefix, String columnName, String value) {
			int index = -1;
			bool fullPath = false;
			int parentLevels = 0;
			if (!pathColumns.ContainsKey(path)) {
				if (StringUtil.Nm(columnName)) {
					fullPath = namingMode == NamingFullPath;
					parentLevels = namingMode == NamingParent ? 1 : 0;
					columnName = StringUtil.rd(GetColumnName(path));
				}
				if (!StringUtil.Nm(prefix)) {
					columnName = prefix + columnName;
				}
				if (lowerCase) {
					columnName = columnName.ToLower();
				}
				bool mapped = false;
				// With a reused or shared map, a name that already exists takes its existing
				// column instead of getting a numbered variant.
				if (reuseColumns || sharedColumnMap) {
					if (columnMap.ContainsKey(columnName)) {
						index = (int) columnMap.B(columnName);
						MapPath(path, index);
						mapped = true;
					}
				}
				if (!mapped) {
					String basePath = GetCurrentPath();
					String remaining, candidate;
					// Full-path naming with a naming depth skips namingDepth slash-separated
					// segments of the current path; e.g. depth 1 on /a/b/c starts at position 1,
					// finds the next slash at 2 and stops there, before b.
					if (fullPath && namingDepth > 0) {
						int levels = namingDepth;
						int position = 0;
						if (basePath.StartsWith("/")) {
							position = 1;
						}
						while (levels > 0) {
							int next = basePath.IndexOf('/', position + 1);
							levels--;
							if (next == -1) {
								position = basePath.Length;
								break;
							}
							position = next;
						}
						if (levels == 0) {
							basePath = StringUtil2.d(basePath, position);
						}
					}
					remaining = basePath;
					candidate = columnName;
					// Prefixes the name with part of the current path, normalized, one pass per
					// slash. It keeps going while parent levels remain, while full-path naming is
					// on, or while the candidate name is already taken. The non-short-circuit | is
					// harmless here because both operands are plain comparisons.
					while (remaining.IndexOf('/') > -1 && (parentLevels > 0 | fullPath || columnMap.ContainsKey(candidate))) {
						parentLevels--;
						int slash = remaining.LastIndexOf('/');
						remaining = StringUtil2.d(remaining, 0, slash);
						candidate = string.Concat(NormalizePath(StringUtil2.d(basePath, slash + 1), columnSeparator), columnSeparator.ToString(), columnName);
						if (lowerCase) {
							candidate = candidate.ToLower();
						}
					}
					// Full-path naming can leave a leading dot when the path begins with a slash;
					// that dot is dropped.
					if (fullPath && candidate.StartsWith(".")) {
						candidate = StringUtil2.d(candidate, 1);
					}
					columnName = candidate;
					// The index is chosen and the name registered under one lock on columnMap. If
					// the name is taken, numeric suffixes from 2 upward are tried until one is
					// free, e.g. name then name2.
					lock (columnMap) {
						index = columnMap.W();
						if (index > pathColumns.B() && columnMap.ContainsKey(candidate)) {
							index = (int) columnMap.B(candidate);
						}
						if (!TryRegisterColumn(columnName, index)) {
							int suffix = 2;
							for (;!TryRegisterColumn(string.Concat(columnName, suffix), index);suffix++) {
							}
							columnName = string.Concat(columnName, suffix);
						}
					}
					MapPath(path, index);
				}
				// Adding columns past 250000 throws ConnectorException.
				if (columnMap.W() > 250000) {
					throw new ConnectorException("OutputNode", "Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
				}
				if (this.currentColumns == null) {
					this.currentColumns = new ItemList<int>();
				}
				// Recording the index under the current path lets flattening copy this value into
				// the rows of descendant nodes.
				this.currentColumns.Add(index);
				if (this.trackHeaders) {
					headerNames.N(lowerCase ? columnName.ToLower() : columnName, path);
				}
			}
			else {
				index = pathColumns.N(path);
				// A known path under a shared map that is still in pendingPaths adds its index to
				// the current path's list. Removing the path from pendingPaths afterwards makes
				// this happen only once.
				if (sharedColumnMap && pendingPaths.ContainsKey(path)) {
					if (this.currentColumns == null) {
						this.currentColumns = new ItemList<int>();
					}
					if (this.currentColumns.y() > 0 && this.currentColumns.C(this.currentColumns.y() - 1) > index) {
						this.currentColumns.S(this.currentColumns.y() - 1, index);
					}
					else {
						this.currentColumns.Add(index);
					}
					pendingPaths.Remove(path);
				}
			}
			StoreValue(currentNode, index, columnMap.W(), value);
		}
		/// <summary>
		/// Returns true only when the key, lowercased if lowerCase is set, was not yet in
		/// columnMap; a name that already exists keeps its old index.
		/// </summary>
		bool TryRegisterColumn(String name, int index) {
			String key = lowerCase ? name.ToLower() : name;
			// Both callers hold the lock on columnMap.
			bool exists = columnMap.ContainsKey(key);
			if (!exists) {
				columnMap.S(key, index);
			}
			return !exists;
		}
		/// <summary>
		/// Locks pathColumns only when the map is shared.
		/// </summary>
		void MapPath(String path, int index) {
			if (sharedColumnMap) {
				lock (pathColumns) {
					pathColumns.N(path, index);
				}
			}
			else {
				pathColumns.N(path, index);
			}
		}
		public void ClearField(String path) {
			if (pathColumns.ContainsKey(path)) {
				int index = pathColumns.N(path);
				// The current node's row and the flattened rows may be narrower than the column
				// index, so each is cleared only when wide enough.
				if (currentNode.GetValues().W() > index) {
					currentNode.GetValues().g(null, index);
				}
				if (!HasCurrentNode()) {
					for (int i = 0; i < rows.y(); i++) {
						if (rows.C(i).W() > index) {
							rows.C(i).g(null, index);
						}
					}
				}
			}
		}
		/// <summary>
		/// Only the current node's row takes part in null tracking. At the root, the value also
		/// reaches every row already flattened, so fields added after the tree closed still appear
		/// in all of its rows.
		/// </summary>
		void StoreValue(PathNode node, int index, int width, String value) {
			StoreInRow(node.GetValues(), index, width, value, true);
			if (!HasCurrentNode()) {
				for (int i = 0; i < rows.y(); i++) {
					StoreInRow(rows.C(i), index, width, value, false);
				}
			}
		}
		/// <summary>
		/// Merges a value with what the column already holds. An empty column takes the value, and
		/// a second value turns it into a list of both, or in DuplicateJoined mode a string joined
		/// with valueSeparator. A column that already holds a list gets the value appended, even in
		/// joined mode.
		/// </summary>
		void StoreInRow(ObjectList row, int index, int width, String value, bool isCurrent) {
			if (width >= row.W()) {
				row.Capacity = width;
				row.S(width);
			}
			object existing = row.W(index);
			if (existing == null) {
				int pending = -1;
				if (isCurrent) {
					pending = hasPendingNulls ? nullColumns.IndexOf(index) : -1;
				}
				// A pending null counts as an earlier value: e.g. null then "x" give the list
				// [null, "x"], or "[null],x" in joined mode with a comma separator.
				if (pending >= 0) {
					if (duplicateMode == DuplicateJoined) {
						if (value == null) {
							value = "[null]";
						}
						row.g("[null]" + valueSeparator + value, index);
					}
					else {
						ObjectList list = new ObjectList(2);
						list.Add(null);
						list.Add(value);
						row.g(list, index);
					}
					if (isCurrent) {
						nullColumns.H(pending);
						if (nullColumns.y() == 0) {
							hasPendingNulls = false;
							return;
						}
					}
				}
				else {
					row.g(value, index);
					// A null stored in the current node makes the column pending, so a later value
					// for it is kept alongside the null.
					if (isCurrent && value == null) {
						nullColumns.Add(index);
						hasPendingNulls = true;
						return;
					}
				}
			}
			else {
				if (existing is ObjectList) {
					((ObjectList) existing).Add(value);
					return;
				}
				// In joined mode a null becomes the text [null], e.g. "a" then null give
				// "a,[null]" with a comma separator.
				if (duplicateMode == DuplicateJoined) {
					if (value == null) {
						value = "[null]";
					}
					row.g((string) existing + valueSeparator + value, index);
					return;
				}
				ObjectList values = new ObjectList(2);
				values.Add((string) existing);
				values.Add(value);
				row.g(values, index);
			}
		}
		void FlushTree(PathNode root) {
			FlattenNode(root, rows, null);
		}
		/// <summary>
		/// Works depth-first. A leaf adds its own values as one row, or, when siblingRows is given,
		/// one merged row per sibling row. An inner node flattens each child in turn and then
		/// writes its own values into every row that child produced. Each node is detached once it
		/// is done.
		/// </summary>
		void FlattenNode(PathNode node, ItemList<ObjectList> output, ItemList<ObjectList> siblingRows) {
			int childCount = node.GetChildren().y();
			if (childCount > 0) {
				// Grouped children are split into runs of equal names, and each run after the
				// first gets the previous run's rows as siblingRows. For example, two b rows
				// followed by a c leaf give two rows, each a b row merged with c's values. Only
				// the last run's rows reach the output, so earlier runs appear only through these
				// merges.
				if (node.IsGrouped()) {
					ItemList<ObjectList> groupRows = new ItemList<ObjectList>();
					String groupName = node.GetChildren().C(0).GetName();
					int groupCount;
					for (int i = 0; i < childCount; i++) {
						PathNode child = node.GetChildren().C(i);
						if (!groupName.Equals(child.GetName())) {
							siblingRows = groupRows;
							groupRows = new ItemList<ObjectList>();
							groupName = child.GetName();
						}
						int start = groupRows.y();
						FlattenNode(child, groupRows, siblingRows);
						for (int rowIndex = start; rowIndex < groupRows.y(); rowIndex++) {
							FillParentValues(groupRows.C(rowIndex), node.GetValues(), node.GetName());
						}
					}
					groupCount = groupRows.y();
					CheckRowLimit(output, groupCount);
					for (int rowIndex = 0; rowIndex < groupCount; rowIndex++) {
						output.Add(groupRows.C(rowIndex));
					}
					groupRows.Clear();
				}
				else {
					// Without grouping, every child's rows go straight to the output, and each
					// batch takes the parent's values.
					for (int i = 0; i < childCount; i++) {
						int start = output.y();
						FlattenNode(node.GetChildren().C(i), output, siblingRows);
						for (int rowIndex = start; rowIndex < output.y(); rowIndex++) {
							FillParentValues(output.C(rowIndex), node.GetValues(), node.GetName());
						}
					}
				}
			}
			else if (siblingRows != null) {
				int count = siblingRows.y();
				CheckRowLimit(output, count);
				for (int rowIndex = 0; rowIndex < count; rowIndex++) {
					output.Add(MergeRow(siblingRows.C(rowIndex), node.GetValues(), node.GetName()));
				}
			}
			else if (outputMode == OutputAttributes) {
				if (node.GetValues().W() > 0) {
					CheckRowLimit(output, 1);
					output.Add(node.GetValues());
				}
			}
			else {
				CheckRowLimit(output, 1);
				output.Add(node.GetValues());
			}
			node.Detach();
		}
		/// <summary>
		/// Copies a sibling row into a new row. The leaf's own listed columns then take the leaf's
		/// values, or null where the leaf's row is too short, so the leaf wins over the sibling for
		/// those columns.
		/// </summary>
		ObjectList MergeRow(ObjectList row, ObjectList parentValues, String path) {
			ObjectList merged = new ObjectList();
			merged.K(row);
			int parentWidth = parentValues.W();
			if (parentWidth > merged.W()) {
				merged.S(parentWidth);
			}
			ItemList<int> columns = pathColumnLists.N(path);
			if (columns != null) {
				int count = columns.y();
				if (count > 0 && columns.C(count - 1) >= merged.W()) {
					merged.S(columns.C(count - 1) + 1);
				}
				foreach (int column in columns) {
					if (column >= parentWidth) {
						merged.g(null, column);
					}
					else {
						merged.g(parentValues.W(column), column);
					}
				}
			}
			return merged;
		}
		/// <summary>
		/// Works like MergeRow but changes the given row in place, writing the parent's values into
		/// the columns listed for the parent's path.
		/// </summary>
		void FillParentValues(ObjectList row, ObjectList parentValues, String path) {
			int parentWidth = parentValues.W();
			if (parentWidth > row.W()) {
				row.S(parentWidth);
			}
			ItemList<int> columns = pathColumnLists.N(path);
			if (columns != null) {
				int count = columns.y();
				if (count > 0 && columns.C(count - 1) >= row.W()) {
					row.S(columns.C(count - 1) + 1);
				}
				foreach (int column in columns) {
					if (parentWidth <= column) {
						row.g(null, column);
					}
					else {
						row.g(parentValues.W(column), column);
					}
				}
			}
		}
		/// <summary>
		/// Counts the rows already in this output plus the batch about to be added; with the
		/// default 250000 and 249999 rows present, adding 1 passes and adding 2 throws.
		/// </summary>
		void CheckRowLimit(ItemList<ObjectList> output, int count) {
			if (output.y() + count > this.rowLimit) {
				throw new ConnectorException("OutputNode", "Over " + this.rowLimit + " flattened rows would be generated from a single element. Please choose a different DataModel or increase the FlattenRowLimit");
			}
		}
		public void Reset() {
			// A shared map and its path indexes survive, so later records keep the same columns;
			// the tree, the rows and all null tracking are reset.
			if (!sharedColumnMap) {
				columnMap = new ArgumentList();
				pathColumns.Clear();
			}
			rows.Clear();
			pathColumnLists.Clear();
			nullColumns.Clear();
			hasPendingNulls = false;
			if (this.currentColumns != null) {
				this.currentColumns.Clear();
			}
			currentNode.Detach();
			currentNode = new PathNode();
		}
		/// <summary>
		/// Chooses a branch from where the field path's last slash falls relative to the current
		/// path's. The same position means a field or attribute of the current element; a later
		/// position means a deeper field, unless the path ends in a slash. With no current path,
		/// the whole path is used. The result always goes through NormalizePath.
		/// </summary>
		public String GetColumnName(String path) {
			String name = "/";
			if (HasCurrentNode()) {
				int currentSlash = currentNode.GetName().LastIndexOf('/');
				int slash = path.LastIndexOf('/');
				if (currentSlash == slash) {
					if (outputMode == OutputAttributes) {
						if (slash == 0) {
							name = StringUtil2.d(path, 1);
						}
						else {
							int attributeStart = path.LastIndexOf('@') + 1;
							if (attributeStart> slash) {
								name = StringUtil2.d(path, attributeStart);
								return NormalizePath(name, columnSeparator);
							}
						}
					}
					else if (path.EndsWith("/*")) {
						name = StringUtil2.d(path, 0, slash);
						slash = name.LastIndexOf('/');
						name = StringUtil2.d(name, slash + 1);
					}
					else {
						name = StringUtil2.d(path, slash + 1);
					}
				}
				if (slash > currentSlash && slash != path.Length - 1) {
					name = StringUtil2.d(path, currentSlash + 1);
					if (outputMode != OutputAttributes || currentNode.GetName().Length > 1) {
						name = StringUtil2.d(name, name.IndexOf('/') + 1);
					}
				}
			}
			else {
				name = path;
			}
			if (outputMode == OutputAttributes && name.IndexOf('@')> 0) {
				name = StringUtil.Ty(name, "@", columnSeparator+"");
			}
			return NormalizePath(name, columnSeparator);
		}
		/// <summary>
		/// Turns a path into a column name: '/' and '[' become the separator, ']' is dropped, and a
		/// backslash directly before '/' or '\' is replaced by that character. With '.', a/b[1]
		/// gives a.b.1 and a\/b gives a/b. An escaping pair such as \\ does not escape a following
		/// slash, so \\/ gives \. instead.
		/// </summary>
		public static String NormalizePath(String path, char separator) {
			char[] buffer = new char[path.Length];
			int length = 0;
			bool escaped = false;
			for (int i = 0; i < path.Length; i++) {
				char ch = path[i];
				if (ch == '/' || ch == '\\') {
					if ((length == 0 || buffer[length - 1] != '\\') | escaped) {
						buffer[length] = ch == '\\' ? '\\' : separator;
						length++;
					}
					else {
						length--;
						buffer[length++] = ch;
						escaped = true;
						continue;
					}
				}
				else if (ch == '[') {
					buffer[length] = separator;
					length++;
				}
				else if (ch != ']') {
					buffer[length] = ch;
					length++;
				}
				escaped = false;
			}
			return new String(buffer, 0, length);
		}
		/// <summary>
		/// Codes compared against namingMode, duplicateMode and outputMode; the defaults are
		/// NamingNone, DuplicateAsList and OutputElements.
		/// </summary>
		protected internal static int NamingNone = 0;
		protected internal static int NamingParent = 1;
		protected internal static int NamingFullPath = 2;
		protected internal static int DuplicateAsList = 0;
		protected internal static int DuplicateJoined = 1;
		protected internal static int OutputElements = 0;
		protected internal static int OutputAttributes = 1;
	}
}
