/*
 * Turns a tree of nested path values into flat rows of numbered columns. Callers open nodes with
 * PushPath, add cell values with AddValue or its wrappers, and close nodes with LeaveNode or
 * CompleteNode. Closing back to the root runs Flatten over the PathNode tree: it merges each
 * parent's values into the rows its children produced and appends them to the pending rows that
 * HasRows and TakeRow read back. columnIndex maps column names to numbers, columnsByPath maps
 * value paths to numbers, and pathColumns records the columns each node path contributed. After
 * SetColumnIndex the index is shared: registrations lock on it, and Reset keeps the name and path
 * mappings.
 */
using System;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;

namespace DataAccess {
  internal class ColumnFlattener {
    private int nameMode = ModeElement;
    private bool reuseColumns = false;
    private bool lowerCase = true;
    private int arrayDepth;
    private int arrayMode = ArrayNone;
    private int nullMode = NullKeep;
    /// <summary>
    /// Cap on rows one root element may produce; CheckRowLimit throws once the output would pass
    /// it.
    /// </summary>
    private int rowLimit = 250000;
    private ColumnIndex columnIndex;
    private PathNode currentNode;
    /// <summary>
    /// Flattened rows waiting for the caller; filled when the tree is flattened at the root.
    /// </summary>
    private ItemList<ObjectList> rows;
    /// <summary>
    /// Caches the column chosen for each full value path, so a repeated path skips name building
    /// entirely.
    /// </summary>
    private KeyValueMap<string, int> columnsByPath;
    /// <summary>
    /// For each node path, the columns assigned while that node was open; MergeParent and
    /// CopyWithParent copy exactly these columns from a parent into its children's rows.
    /// </summary>
    private KeyValueMap<string, ItemList<int>> pathColumns;
    private ItemList<int> currentColumns;
    private KeyValueMap<string, string> reverseNames;
    /// <summary>
    /// Columns whose cell received a null at the open node; a later value for such a column is
    /// combined with the null instead of silently filling the cell.
    /// </summary>
    internal ItemList<int> NullColumns = new ItemList<int>();
    private char separator = '.';
    private string valueSeparator = ",";
    private bool recordReverseNames = false;
    /// <summary>
    /// Paths that AddValue checks when the index is shared; a path found here is attached to the
    /// open node's column list once and then removed.
    /// </summary>
    private ColumnIndex pendingColumns;
    /// <summary>
    /// Set only by SetColumnIndex; turns on locking and name reuse in AddValue and keeps the
    /// mappings across Reset.
    /// </summary>
    private bool sharedIndex = false;
    internal bool HasNullColumns = false;

    public ColumnFlattener() {
      columnIndex = new ColumnIndex();
      currentNode = new PathNode();
      rows = new ItemList<ObjectList>();
      columnsByPath = new KeyValueMap<string, int>();
      pathColumns = new KeyValueMap<string, ItemList<int>>();
      reverseNames = new KeyValueMap<string, string>();
      pendingColumns = new ColumnIndex();
    }

    public void SetSeparator(char value) {
      separator = value;
    }

    public void SetValueSeparator(string value) {
      valueSeparator = value;
    }

    /// <summary>
    /// Adopting an outside index marks it shared, so registrations lock on it and Reset no longer
    /// replaces it.
    /// </summary>
    public void SetColumnIndex(ColumnIndex index) {
      columnIndex = index;
      this.sharedIndex = true;
    }

    public string CurrentPath() {
      return currentNode.Name();
    }

    public ColumnIndex GetColumnIndex() {
      return columnIndex;
    }

    public KeyValueMap<string,string> GetReverseNames() {
      return reverseNames;
    }

    public bool HasRows() {
      return rows.Y() > 0;
    }

    public ObjectList TakeRow() {
      ObjectList result = rows.S(0);
      rows.T(0);
      return result;
    }

    public bool HasParent() {
      return currentNode.Parent() != null;
    }

    /// <summary>
    /// Opens a child node for path under the open node. A path seen before picks up the column list
    /// recorded for it; a new path gets a fresh list stored under that path.
    /// </summary>
    public void PushPath(string path) {
      if (pathColumns.ContainsKey(path)) {
        currentColumns = pathColumns.J(path);

        // Pushing the path of the node that is already open adds no second node.
        if (currentNode.Name().Equals(path))
          return;
      }
      else {
        // Columns gathered while only the root was open are kept under the empty path, which is
        // the root node's name, so MergeParent can still find them.
        if (!HasParent() && currentColumns != null && currentColumns.Y() > 0) {
          pathColumns.x("", currentColumns);
        }

        currentColumns = new ItemList<int>();

        pathColumns.x(path, currentColumns);
      }

      PathNode newNext = new PathNode();
      newNext.SetName(path);
      newNext.SetParent(currentNode);
      // AddChild may mark the open node as an array when this child's name differs from the
      // previous child's.
      currentNode.AddChild(newNext);

      currentNode = newNext;
    }

    /// <summary>
    /// complete the current tag
    /// </summary>
    public void LeaveNode() {
      LeaveNodeWith(currentNode.Name(), false);
    }

    /// <summary>
    /// complete the current tag
    /// </summary>
    public void CompleteNode() {
      // Unlike LeaveNode, this flattens even when only the root is open, so values added directly
      // at the root still produce rows.
      LeaveNodeWith(currentNode.Name(), true);
    }

    /// <summary>
    /// Closes the open node and moves to its parent. With only the root open it does nothing unless
    /// force is true.
    /// </summary>
    public void LeaveNodeWith(string path, bool force) {
      if (!HasParent()) {
        if (!force) {
          return;
        }
      }
      else {
        currentNode = currentNode.Parent();
      }

      // Null tracking is revisited for each column of the node being closed, and the flag is
      // dropped when no tracked columns remain.
      if (HasNullColumns == true) {
        foreach (int ind in currentColumns) {
          NullColumns.V(ind);
        }

        if (NullColumns.Y() == 0) {
          HasNullColumns = false;
        }
      }

      // Returning to the root flattens the whole tree into rows and drops the column list;
      // otherwise the parent's recorded list becomes current again.
      if (!HasParent()) {
        FlattenRoot(currentNode);
        currentColumns = null;
      }
      else {
        currentColumns = pathColumns.J(currentNode.Name());
      }
    }

    public void AddColumn(string path, string value) {
      AddPrefixedColumn(path, null, value);
    }

    /// <summary>
    /// A null or empty columnName makes AddValue build the name from the path instead.
    /// </summary>
    public void AddPrefixedColumn(string path, string columnName, string value) {
      AddValue(path, null, columnName, value);
    }

    /// <summary>
    /// Stores value in the column for path, creating the column the first time the path is seen. A
    /// new name comes from columnName or BuildColumnName, then gets the prefix and lower-casing.
    /// With reuse allowed, a name already indexed is reused; otherwise it is qualified with
    /// ancestor segments until unique, or as arrayMode requires, and suffixed with a number if
    /// still taken.
    /// </summary>
    public void AddValue(string path, string prefix, string columnName, string value) {
      int column = - 1;
      bool allArrays = false;
      int arrayLevels = 0;

      if (!columnsByPath.ContainsKey(path)) {
        if (StringUtil.IsNullOrEmpty(columnName)) {
          // arrayMode applies only to names built from the path: ArrayAll qualifies with every
          // ancestor segment, ArrayFirst forces one level.
          allArrays = (arrayMode == ArrayAll);
          arrayLevels = (arrayMode == ArrayFirst) ? 1 : 0;
          columnName = StringUtil.aZ(BuildColumnName(path));
        }

        if (!StringUtil.IsNullOrEmpty(prefix)) {
          columnName = prefix + columnName;
        }

        if (lowerCase) {
          columnName = columnName.ToLower();
        }

        // With reuse or a shared index, a name already in columnIndex maps this path onto that
        // name's existing column.
        if ((reuseColumns || sharedIndex) && columnIndex.ContainsKey(columnName)) {
          column = (int)columnIndex.T(columnName);

          MapPath(path, column);
        }
        else {
          string currentPath = CurrentPath();

          // Under ArrayAll the first arrayDepth segments are skipped before qualifying. For
          // "/a/b/c" with depth 1, cut starts at 1 and ends at 2, the slash before b. For "/a"
          // with depth 2, no second slash exists, remaining stays 1, and the path is left whole.
          if (allArrays && arrayDepth > 0) {
            int remaining = arrayDepth;
            int cut = 0;

            if (currentPath.StartsWith("/")) {
              cut = 1;
            }

            while (remaining > 0) {
              int next = currentPath.IndexOf('/', cut + 1);

              if (next == - 1) {
                cut = currentPath.Length;

                remaining --;

                break;
              }

              cut = next;

              remaining --;
            }

            if (remaining == 0) {
              currentPath = StringSlicer.T(currentPath, cut);
            }
          }

          string parentPath = currentPath;
          string candidate = columnName;
          // Each pass moves one segment up and rebuilds the candidate from the current path after
          // that slash plus the original name. Passes continue while forced levels remain or
          // ArrayAll is on, otherwise only while the candidate collides.
          while (parentPath.IndexOf('/') > -1 && ((arrayLevels > 0) | allArrays || columnIndex.ContainsKey(candidate))) {
            arrayLevels--;
            int lastSlash = parentPath.LastIndexOf('/');

            parentPath = StringSlicer.T(parentPath, 0, lastSlash);

            candidate = SanitizeName(StringSlicer.T(currentPath, lastSlash + 1), separator) + (separator + columnName);

            if (lowerCase) {
              candidate = candidate.ToLower();
            }
          }

          if (allArrays && candidate.StartsWith(".")) {
            candidate = StringSlicer.T(candidate, 1);
          }

          columnName = candidate;

          // The new number is chosen under the index lock, so threads sharing the index don't hand
          // one number to two names.
          lock (columnIndex) {
            column = columnIndex.b();

            // When the index is ahead of this flattener's path map and already holds the
            // candidate, the column stored for that name is used.
            if (column > columnsByPath.f()) {
              if (columnIndex.ContainsKey(candidate)) {
                column = (int)columnIndex.T(candidate);
              }
            }

            // A taken name is retried with suffixes starting at 2: if "name" exists, "name2" is
            // tried, then "name3", and the name keeps the suffix that registered.
            if (!TryRegisterColumn(columnName, column)) {
              int suffix = 2;

              while (!TryRegisterColumn(columnName + suffix, column)) {
                suffix ++;
              }

              columnName = columnName + suffix;
            }
          }

          MapPath(path, column);
        }

        // This fixed cap of 250000 columns is separate from rowLimit.
        if (columnIndex.b() > 250000) {
          throw new ProviderException("OutputNode", "Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
        }

        if (currentColumns == null) {
          currentColumns = new ItemList<int>();
        }

        // Recording the column under the open node lets MergeParent later copy it into descendant
        // rows.
        currentColumns.Add(column);

        if (recordReverseNames) {
          reverseNames.x(lowerCase ? columnName.ToLower() : columnName, path);
        }
      }
      else {
        // A known path uses its cached column. With a shared index, a path still pending is
        // attached to the open node here, replacing the list's last entry when that entry is the
        // higher column number.
        column = columnsByPath.J(path);

        if (sharedIndex && pendingColumns.ContainsKey(path)) {
          if (currentColumns == null)
            currentColumns = new ItemList<int>();

          if (currentColumns.Y() > 0 && currentColumns.S(currentColumns.Y() - 1) > column)
            currentColumns.b(currentColumns.Y() - 1, column);
          else
            currentColumns.Add(column);

          pendingColumns.Remove(path);
        }
      }

      this.StoreValue(currentNode, column, columnIndex.b(), value);
    }

    /// <summary>
    /// Registers name, lower-cased when lowerCase is set, under column unless it is already
    /// present, and returns false on a clash so AddValue tries a suffixed name. When shared, the
    /// check and insert run under one lock so two threads cannot both claim a name.
    /// </summary>
    private bool TryRegisterColumn(string name, int column) {
      string key = (lowerCase) ? name.ToLower() : name;

      bool containsKey;

      if (sharedIndex) {
        lock (columnIndex) {
          containsKey = columnIndex.ContainsKey(key);

          if (!containsKey)
            columnIndex.Y(key, column);
        }
      }
      else {
        containsKey = columnIndex.ContainsKey(key);

        if (!containsKey)
          columnIndex.Y(key, column);
      }

      return !containsKey;
    }

    /// <summary>
    /// Locks the path map only when the index is shared.
    /// </summary>
    private void MapPath(string path, int column) {
      if (sharedIndex) {
        lock (columnsByPath) {
          columnsByPath.x(path, column);
        }
      }
      else {
        columnsByPath.x(path, column);
      }
    }

    /// <summary>
    /// Empties the cell for a known path in the open node's values and, at the root, in each
    /// pending row; unknown paths and cells beyond a row's width are left alone.
    /// </summary>
    public void NullifyColumn(string path) {
      if (columnsByPath.ContainsKey(path)) {
        int column = columnsByPath.J(path);

        if (currentNode.Values().f() > column) {
          currentNode.Values().w(null, column);
        }

        if (!HasParent()) {
          for (int i = 0; i < rows.Y(); i ++) {
            if (rows.S(i).f() > column) {
              rows.S(i).w(null, column);
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes into the node's own values with null tracking and, at the root, into every pending
    /// row without tracking, so a value seen at the root after rows were flattened still reaches
    /// those rows.
    /// </summary>
    private void StoreValue(PathNode node, int column, int width, string value) {
      SetCell(node.Values(), column, width, value, true);

      if (!HasParent()) {
        for (int i = 0; i < rows.Y(); i ++) {
          SetCell(rows.S(i), column, width, value, false);
        }
      }
    }

    /// <summary>
    /// Widens row to width first. An empty cell takes value directly unless the column is tracked
    /// as holding a null, in which case the null and value are combined. A filled cell collects
    /// repeats: under NullAsText they are joined as text with valueSeparator, else into a two-item
    /// list. With ",", "a" then "b" gives "a,b" or the list [a, b].
    /// </summary>
    private void SetCell(ObjectList row, int column, int width, string value, bool track) {
      if (width >= row.f()) {
        row.Capacity = width;

        row.D(width);
      }

      object existing = row.f(column);

      // A null cell is either never written or written as null; NullColumns tells the two apart
      // for the tracked row.
      if (existing == null) {
        int nullIndex = - 1;

        if (track) {
          nullIndex = (HasNullColumns) ? NullColumns.IndexOf(column) : - 1;
        }

        if (nullIndex >= 0) {
          if (nullMode == NullAsText) {
            if (value == null) {
              value = "[null]";
            }

            // Under NullAsText a null value is spelled "[null]", so a null then "x" gives
            // "[null],x" with the default separator.
            row.w("[null]" + valueSeparator + value, column);
          }
          else {
            ObjectList pair = new ObjectList(2);

            pair.Add(null);

            pair.Add(value);

            row.w(pair, column);
          }

          if (track) {
            NullColumns.a(nullIndex);

            if (NullColumns.Y() == 0) {
              HasNullColumns = false;
            }
          }
        }
        else {
          row.w(value, column);

          // A null written to an empty cell is remembered, so the next value for this column
          // combines with it instead of replacing it.
          if (track && value == null) {
            NullColumns.Add(column);

            HasNullColumns = true;
          }
        }
      }
      else {
        // Once a cell holds a list, later values are appended to it whatever nullMode is.
        if (existing is ObjectList) {
          ((ObjectList)existing).Add(value);
        }
        else {
          if (nullMode == NullAsText) {
            if (value == null) {
              value = "[null]";
            }

            row.w((string)existing + valueSeparator + value, column);
          }
          else {
            ObjectList pair2 = new ObjectList(2);

            pair2.Add((string)existing);

            pair2.Add(value);

            row.w(pair2, column);
          }
        }
      }
    }

    private void FlattenRoot(PathNode node) {
      Flatten(node, rows, null);
    }

    /// <summary>
    /// Appends the subtree's rows to output depth first. For array nodes, consecutive children with
    /// the same name form a group; when the name changes the finished group becomes previous, and
    /// only the last group reaches output. A leaf with previous set yields one copy of each
    /// previous row overlaid with its own columns, so b, b, c under one parent gives two rows, each
    /// carrying c. The node's own columns are then merged into every row a child produced.
    /// </summary>
    private void Flatten(PathNode node, ItemList<ObjectList> output, ItemList<ObjectList> previous) {
      int childCount = node.Children().Y();

      if (childCount > 0) {
        if (node.IsArray()) {
          ItemList<ObjectList> group = new ItemList<ObjectList>();

          string groupName = node.Children().S(0).Name();

          for (int i = 0; i < childCount; i ++) {
            PathNode child = node.Children().S(i);

            if (!groupName.Equals(child.Name())) {
              previous = group;
              group = new ItemList<ObjectList>();
              groupName = child.Name();
            }

            int start = group.Y();

            Flatten(child, group, previous);

            for (int index = start; index < group.Y(); index ++) {
              MergeParent(group.S(index), node.Values(), node.Name());
            }
          }

          int groupCount = group.Y();
          CheckRowLimit(output, groupCount);

          for (int k = 0; k < groupCount; k ++) {
            output.Add(group.S(k));
          }

          group.Clear();
        }
        else {
          for (int l = 0; l < childCount; l ++) {
            int start2 = output.Y();

            Flatten(node.Children().S(l), output, previous);

            for (int index2 = start2; index2 < output.Y(); index2 ++) {
              MergeParent(output.S(index2), node.Values(), node.Name());
            }
          }
        }
      }
      else if (previous != null) {
        int previousCount = previous.Y();

        CheckRowLimit(output, previousCount);

        for (int p = 0; p < previousCount; p ++) {
          output.Add(CopyWithParent(previous.S(p), node.Values(), node.Name()));
        }
      }
      else if (nameMode == ModeAttribute) {
        if (node.Values().f() > 0) {
          CheckRowLimit(output, 1);

          output.Add(node.Values());
        }
      }
      else {
        CheckRowLimit(output, 1);

        output.Add(node.Values());
      }

      // Only parent and child links are dropped; the values list stays intact because it may
      // already be a row in output.
      node.Clear();
    }

    /// <summary>
    /// Works like MergeParent but writes the parent's columns into a new list created here, so the
    /// rows in previous are not written to.
    /// </summary>
    private ObjectList CopyWithParent(ObjectList source, ObjectList parentValues, string parentPath) {
      ObjectList copy = new ObjectList();

      copy.b(source);

      int parentWidth = parentValues.f();

      if (parentWidth > copy.f()) {
        copy.D(parentWidth);
      }

      ItemList<int> columns = pathColumns.J(parentPath);

      if (columns != null) {
        int count = columns.Y();

        if (count > 0 && columns.S(count - 1) >= copy.f()) {
          copy.D(columns.S(count - 1) + 1);
        }

        foreach (int column in columns) {
          if (column < parentWidth) {
            copy.w(parentValues.f(column), column);

            continue;
          }

          copy.w(null, column);
        }
      }

      return copy;
    }

    /// <summary>
    /// Writes the parent node's values into row in place for exactly the columns pathColumns lists
    /// for parentPath, so the child's own values in other columns survive; listed columns the
    /// parent's values don't reach become null.
    /// </summary>
    private void MergeParent(ObjectList row, ObjectList parentValues, string parentPath) {
      int parentWidth = parentValues.f();

      if (parentWidth > row.f()) {
        row.D(parentWidth);
      }

      ItemList<int> columns = pathColumns.J(parentPath);

      if (columns != null) {
        int count = columns.Y();

        if (count > 0 && columns.S(count - 1) >= row.f()) {
          row.D(columns.S(count - 1) + 1);
        }

        foreach (int column in columns) {
          if (parentWidth > column) {
            row.w(parentValues.f(column), column);

            continue;
          }

          row.w(null, column);
        }
      }
    }

    /// <summary>
    /// Throws before rows are appended: with a limit of 250000, 249999 existing rows plus 2 throws,
    /// plus 1 does not.
    /// </summary>
    private void CheckRowLimit(ItemList<ObjectList> output, int added) {
      if (output.Y() + added > rowLimit) {
        throw new ProviderException("OutputNode", "Over " + rowLimit + " flattened rows would be generated from a single element. Please choose a different DataModel or increase the FlattenRowLimit");
      }
    }

    /// <summary>
    /// Prepares for the next root element by dropping pending rows, per-path column lists and the
    /// node tree. Column numbering and path mappings survive only when the index is shared, so
    /// flatteners over one index keep the same columns.
    /// </summary>
    public void Reset() {
      if (!sharedIndex) {
        columnIndex = new ColumnIndex();
        columnsByPath.Clear();
      }

      rows.Clear();

      pathColumns.Clear();

      if (currentColumns != null)
        currentColumns.Clear();

      currentNode.Clear();
      currentNode = new PathNode();
    }

    public string BuildColumnName(string path) {
      string name = "/";

      if (HasParent()) {
        int currentSlash = currentNode.Name().LastIndexOf('/');
        int lastSlash = path.LastIndexOf('/');

        if (currentSlash == lastSlash) {
          if (nameMode == ModeAttribute) {
            if (lastSlash == 0) {
              name = StringSlicer.T(path, 1);
            }
            else {
              int attributeStart = path.LastIndexOf('@') + 1;

              if (attributeStart > lastSlash) {
                name = StringSlicer.T(path, attributeStart);

                return SanitizeName(name, separator);
              }
            }
          }
          else if (path.EndsWith("/*")) {
            name = StringSlicer.T(path, 0, lastSlash);

            lastSlash = name.LastIndexOf('/');

            name = StringSlicer.T(name, lastSlash + 1);
          }
          else {
            name = StringSlicer.T(path, lastSlash + 1);
          }
        }

        if (lastSlash > currentSlash && lastSlash != path.Length - 1) {
          name = StringSlicer.T(path, currentSlash + 1);

          if (nameMode != ModeAttribute || currentNode.Name().Length > 1) {
            name = StringSlicer.T(name, name.IndexOf('/') + 1);
          }
        }
      }
      else {
        name = path;
      }

      // In attribute mode any '@' left past the first character becomes the separator before
      // sanitizing.
      if (nameMode == ModeAttribute && name.IndexOf('@') > 0) {
        name = StringUtil.CH(name, "@", separator + "");
      }

      return SanitizeName(name, separator);
    }

    /// <summary>
    /// Replaces '/' and '[' with replacement and drops ']'. A backslash right before '/' or '\\'
    /// escapes it: the backslash is removed, the next character kept, and escapes don't chain. With
    /// '.', "a/b[0]" becomes "a.b.0", and a, backslash, slash, b becomes "a/b". The buffer never
    /// needs more than name's length.
    /// </summary>
    public static string SanitizeName(string name, char replacement) {
      char[] buffer = new char[name.Length];

      int length = 0;

      bool escaped = false;

      for (int i = 0; i < name.Length; i ++) {
        char c = name[i];

        if (c == '/' || c == '\\') {
          if (length == 0 || !(buffer[length - 1] == '\\') || escaped) {
            buffer[length] = ((c == '\\') ? '\\' : replacement);

            length ++;
          }
          else {
            length --;

            buffer[length] = c;

            length ++;

            escaped = true;

            continue;
          }
        }
        else if (c == '[') {
          buffer[length] = replacement;

          length ++;
        }
        else if (c != ']') {
          buffer[length] = c;

          length ++;
        }

        escaped = false;
      }

      return new string(buffer, 0, length);
    }

    /// <summary>
    /// Mode codes compared against arrayMode, nullMode and nameMode.
    /// </summary>
    protected internal static int ArrayNone = 0;

    protected internal static int ArrayFirst = 1;

    protected internal static int ArrayAll = 2;

    protected internal static int NullKeep = 0;

    protected internal static int NullAsText = 1;

    protected internal static int ModeElement = 0;

    protected internal static int ModeAttribute = 1;
  }
}
