namespace OAuthClient
{
	/// <summary>
	/// Flattens hierarchical data into rows of column values.
	/// </summary>
	internal partial class OutputFlattener
	{
		/*
		* A flag that tells whether to output colunm names/attribute names in lower
		*  case format. Defaults to true.
		*/
		private bool lowerCase = true;
		/*
		* A string that is used as divider when several values are joined into one
		* table cell
		*/
		private string valueSeparator = ",";
		/*
		* Specifies whether generated column names are recorded together with their
		* source names. Defaults to false.
		*/
		private bool recordHeaders;
		/* 
		* Node mode; the single value mode skips nodes without values
		*/
		private int nodeMode = ValueModeDefault;
		// default or single value handling of nodes
		protected internal static int ValueModeDefault = 0;
		protected internal static int ValueModeSingle = 1;
		// none, parent or full path naming of the columns
		protected internal static int FlattenNone = 0;
		protected internal static int FlattenParent = 1;
		protected internal static int FlattenFull = 2;
		/*
		* Specifies how repeated values in one table cell are combined
		*/
		private int concatMode = ArrayAsList;
		// list keeps the values as a list, joined concatenates them with the value separator
		protected internal static int ArrayAsList = 0;
		protected internal static int ArrayAsJoined = 1;
		/*
		* The delimiter used in the column names of tabular output
		*/
		private char pathSeparator = '.';
		/*
		* Determines how column names are derived from the path
		*/
		private int flattenMode = FlattenNone;
		/*
		* Number of leading path levels that are skipped in full flatten mode
		*/
		private int maxDepth;
		/*
		* Specifies the maximum flattened row limit so memory errors are avoided.
		*/
		private int flattenRowLimit = 250000;
		/*
		* Column indexes that were set to null and may still be filled
		*/
		internal ItemQueue<int> nullRows = new ItemQueue<int>();
		/*
		* Specifies whether to use custom column ordering or establish an order before processing results
		*/
		private bool fixedColumnOrder;
		/*
		* Maps column names to ordinals
		*/
		private HeaderCollection columnIndex;
		/*
		* Current path node
		*/
		private PathNode currentNode;
		/*
		* Holds the resolved rows
		*/
		private ItemQueue<ItemList2> pendingRows;
		/*
		* Flag to determine whether null columns need to be stripped - Default is false
		*/
		internal bool hasPendingNulls;
		/*
		* Specifies whether column names already in the column index are reused
		*/
		private bool preassignedColumns;
		/*
		* Maps source names to column ordinals for fast lookup
		*/
		private VariableDictionary<string, int> columnOrdinals;
		/*
		* A hash of paths with list of indexes that will be predetermined
		*/
		private VariableDictionary<string, ItemQueue<int>> pathIndexes;
		/* 
		* The list of indexes used at the current path
		*/
		private ItemQueue<int> currentIndexes;
		/*
		* Maps generated column names to their source names
		*/
		private VariableDictionary<string, string> headerNames;
		/*
		* Columns expected from a schema
		*/
		private HeaderCollection schemaColumns;
		/*
		* Constructs an OutputFlattener class
		*/
		public OutputFlattener()
		{
			columnIndex = new HeaderCollection();
			currentNode = new PathNode();
			pendingRows = new ItemQueue<ItemList2>();
			columnOrdinals = new VariableDictionary<string, int>();
			pathIndexes = new VariableDictionary<string, ItemQueue<int>>();
			headerNames = new VariableDictionary<string, string>();
			schemaColumns = new HeaderCollection();
		}
		/// <summary>
		/// A flag that tells how clever to be when creating columns.
		/// </summary>
		public void SetNodeMode(int c)
		{
			nodeMode = c;
		}

		/// <summary>
		/// A flag that tells how repeated values in one cell are combined
		/// </summary>
		public void SetConcatMode(int c)
		{
			concatMode = c;
		}

		/*
		* A flag that tells whether to output colunm names/attribute names in lower
		*  case format. Defaults to true.
		*/
		public void SetLowerCase(bool c)
		{
			this.lowerCase = c;
		}

		/// <summary>
		/// A flag that tells how column names are derived from the path: none, parent or full
		/// </summary>
		public void SetFlattenMode(string c)
		{
			if (StringUtil2.kC(c, "none"))
			{
				this.flattenMode = FlattenNone;
				return;
			}
			if (StringUtil2.kC(c, "parent"))
			{
				this.flattenMode = FlattenParent;
				return;
			}
			if (StringUtil2.kC(c, "full"))
			{
				this.flattenMode = FlattenFull;
				return;
			}
		}

		/// <summary>
		/// Sets the number of leading path levels that are skipped
		/// in full flatten mode. 
		/// </summary>
		public void SetMaxDepth(int c)
		{
			if (c < 0)
			{
				return;
			}
			maxDepth = c;
		}

		/// <summary>
		/// A flag to specify the delimiter used in column names
		/// </summary>
		public void SetPathSeparator(char c)
		{
			this.pathSeparator = c;
		}

		/*
		* A string that specifies a divider if several values are joined into one
		* table cell
		*/
		public void SetValueSeparator(string c)
		{
			valueSeparator = c;
		}

		/*
		* A flag that specifes whether or not generated column names are recorded.
		*/
		public void SetRecordHeaders(bool c)
		{
			recordHeaders = c;
		}

		/*
		* The maximum number of rows that are to be resolved from a flattening
		*/
		public void SetFlattenRowLimit(int c)
		{
			if (c <= 0)
			{
				return;
			}
			flattenRowLimit = c;
		}

		/*
		* Uses the given column index and fixes the column ordering
		*/
		public void UseColumnIndex(HeaderCollection c)
		{
			columnIndex = c;
			fixedColumnOrder = true;
		}

		public string CurrentPath()
		{
			return currentNode.GetName();
		}

		/// <returns>the column index
		///</returns>
		public HeaderCollection GetColumnIndex()
		{
			return columnIndex;
		}

		/// <returns>the recorded header names
		///</returns>
		public VariableDictionary<string,string> GetHeaderNames()
		{
			return headerNames;
		}

		/// <returns> Whether there are more rows</returns>
		public bool HasPendingRows()
		{
			return pendingRows.H() > 0;
		}

		/// <returns> The next row</returns>
		public ItemList2 DequeueRow()
		{
			ItemList2 c = pendingRows.P(0);
			pendingRows.x(0);

			return c;
		}

		public ItemList2 GetCurrentRow()
		{
			if (currentNode != null && StringUtil2.Tk(currentNode.GetName()))
			{
				return currentNode.GetValues();
			}

			return new ItemList2();
		}

		/// <returns> True if the current node has a parent</returns>
		public bool HasParent()
		{
			return currentNode.GetParent() != null;
		}

		/// <summary>
		/// Moves the output node to the specified element, starting another row
		/// </summary>
		/// <param name="v">the path of the new element</param>
		public void EnterPath(string v)
		{
			PathNode sNode;
			if(pathIndexes.ContainsKey(v))
			{    // don't create new iterators
				currentIndexes = pathIndexes.N(v);

				// this should be the same one that we just came from - XPHOR-1954
				if(currentNode.GetName().Equals(v))
				{
					return; // already mirroring here
				}
			}
			else
			{
				// A new path reached while at the root with indexes still present saves those
				// indexes under the empty key before fresh ones are started.
				if(!HasParent() && currentIndexes != null && currentIndexes.H() > 0)
				{
					// remove the filter list now that we are outside the loop
					pathIndexes.S("", currentIndexes);
				}

				currentIndexes = new ItemQueue<int>();
				pathIndexes.S(v, currentIndexes);
			}


			sNode = new PathNode();
			sNode.SetName(v);

			sNode.SetParent(currentNode);

			// attach the new node to its parent
			currentNode.AddChild(sNode);

			currentNode = sNode;
		}

		/// <summary>
		/// Tells us we've moved up one node, parent node or element,
		/// setting the appropriate element values in the row data
		/// </summary>
		public void ExitPath()
		{
			LeavePath(currentNode.GetName(), false);
		}

		/// <summary>
		/// Tells us we've moved up one node, parent node or element,
		/// setting the appropriate element values in the row data
		/// </summary>
		public void ExitPathWithRow()
		{
			LeavePath(currentNode.GetName(), true);
		}

		/// <summary>
		/// Tells us we've moved up one node, parent node or element,
		/// setting the appropriate element values in the row data
		/// </summary>
		/// <param name="d">whether to resolve the rows at the top level</param>
		public void LeavePath(string c, bool d)
		{
			// At the top level nothing happens unless d requests the rows be resolved; otherwise
			// the node moves up to its parent first.
			if (!this.HasParent())
			{
				if (!d)
				{
					return;
				}
			}
			else
			{
				currentNode = currentNode.GetParent();
			}


			// remove null columns
			if (hasPendingNulls)
			{
				// Leaving a path drops its columns from the pending nulls. The H(int) overload is
				// used here, unlike the count-returning H() below, and that is what clears the
				// flag once the list is empty.
				foreach(int j in currentIndexes)
				{
					nullRows.H(j);
				}

				if (nullRows.H() == 0)
				{
					hasPendingNulls = false;
				}
			}

			// if we're at the end of the row
			if (!this.HasParent())
			{
				// Reaching the root finishes a record: the whole tree is turned into pending rows
				// and then cleared.
				ResolveRows(currentNode);

				// clear out currentIndexes for the next row.
				currentIndexes = null;
			}
			else
			{
				// set currentIndexes to the current favored nodes for the next column
				currentIndexes = pathIndexes.N(currentNode.GetName());
			}
		}

		/// <summary>
		/// Inserts Value considered an element into current node
		/// </summary>
		/// <param name="c">
		///    The name identifying the value
		/// </param>
		/// <param name="d">
		///    The element value
		/// </param>
		public void AddValue(string c, string d)
		{

			AddNamedValue(c, (string) null, d);
		}

		/// <summary>
		/// Inserts Value into current node
		/// </summary>
		/// <param name="c">The name identifying the value </param>
		/// <param name="d">The column name </param>
		/// <param name="e">The value </param>
		///    
		public void AddNamedValue(string c, string d, string e)
		{
			AddValueAt(c, (string) null, d, e);
		}

		/// <summary>
		/// Inserts Value into current node
		/// </summary>
		/// <param name="c">The name identifying the value </param>
		/// <param name="d">The namespace </param>
		/// <param name="e">The column name </param>
		/// <param name="j">The value </param>
		public void AddValueAt(string c, string d, string e, string j)
		{
			int l = -1;
			bool n = false;
			int r = 0;

			if (!columnOrdinals.ContainsKey(c)) // header approach
			{
				if(StringUtil2.Tk(e))
				{
					n = this.flattenMode == FlattenFull;
					r = this.flattenMode == FlattenParent?1:0;

					//make sure namespaces have dots in them instead of a '/'
					e = StringUtil2.EI(ResolveColumnName(c));
				}

				// set hash key ... and header key for "e"
				// make sure keys don't collide with already
				// used columns

				if (!StringUtil2.Tk(d))
				{
					e = d + e;
				}

				if (lowerCase)
				{
					e = e.ToLower();
				}

				// we may have been assigned the ordinal based 
				// on a previously defined column key. If so, update
				// the header and don't bother incrementing
				bool assigned = false;
				if (preassignedColumns || fixedColumnOrder)
				{
					if (columnIndex.ContainsKey(e))
					{
						l = (int) columnIndex.k(e);
						SetColumnOrdinal(c, l);
						assigned = true;
					}
				}

				if (!assigned)
				{
					string dit = CurrentPath();
					if(n && maxDepth > 0)
					{
						// Skips maxDepth leading '/' segments. With "/a/b/c" and maxDepth 2 the
						// loop stops at the '/' before "c", leaving "/c". If the path runs out
						// first, iterate only reaches 0 when that last step consumed the final
						// count; otherwise the path stays whole.
						uint iterate = (uint)maxDepth;
						// start parsing at th beginning
						int dex = 0;
						if(dit.StartsWith("/"))
						{
							dex = 1;
						}
						do
						{
							int idx = dit.IndexOf('/', dex+1);
							if(idx == -1)
							{
								dex = dit.Length;
								iterate--;
								break;
							}
							dex = idx;
							iterate--;
						}
						while(iterate > 0);

						if(iterate == 0)
						{
							dit = StringHelper.S(dit, dex);
						}
					}

					string newdit = dit;
					string newe = e;
					// Walks up one path segment each pass: parent mode takes exactly one step
					// through r, full mode walks to the top, and otherwise it only walks up while
					// the name still collides with an existing column.
					while(newdit.IndexOf('/') > -1
						&& (r > 0 
							| n || columnIndex.ContainsKey(newe) // absolute path, we may need to back up
							))
					{
						r--;
						int dex = newdit.LastIndexOf('/');
						newdit = StringHelper.S(newdit, 0, dex);
						// XDR-111 remove inadvertant dots as with multiple append calls
						newe = NormalizePath(StringHelper.S(dit, dex+1), this.pathSeparator) + this.pathSeparator + e;
						if(lowerCase)
						{
							newe = newe.ToLower();
						}
					}
					// A leading '/' on the path normalizes to a leading '.', which is dropped so
					// full path names do not start with a separator.
					if(n && newe.StartsWith("."))
					{
						newe = StringHelper.S(newe, 1);
					}
					e = newe; // set the old value to the new

					// first, try and set a column next to its parent
					l = columnIndex.c();

					// e might overwrite something we already have!
					// starting at length of order guarentees that we haven't
					// already used one of these
					if (l > columnOrdinals.V() && columnIndex.ContainsKey(newe))
					{
						l = (int) columnIndex.k(newe);
					}

					// On a name clash a counter starting at 2 is appended ("id", "id2", "id3",
					// ...) until the name is free; the ordinal l stays unchanged.
					if (!AddColumnName(e, l))
					{
						uint collide = 2;
						// check for collisions, and put new column at end if so
						while (!AddColumnName(e + collide, l))
						{
							collide++;
						}
						e += collide;
					}
					SetColumnOrdinal(c, l);
				}

				// BUGXACT-889 - this is safe to prevent an OOM condition.  Note that the OOM condition can occur
				// because of having to link up all these tables in Excel and the rest.  Since Excel only has 200k columns
				// it's not a concern.  queryDataAsRows won't have this problem but Excel queries can both hit the OOM
				// and the 200k column limit.
				if (columnIndex.c() > 250000)
				{
					throw new MelmeTro.MIRORELException("OutputNode", "Too many columns have been identified.  Please ensure your path is set correctly based on the file structure.");
				}

				if (currentIndexes == null)
				{
					currentIndexes = new ItemQueue<int>();
				}
				currentIndexes.Add(l);

				if (recordHeaders)
				{
					headerNames.S(lowerCase ? e.ToLower() : e, c);
				}
			}
			else
			{
				// get ordinal from hash
				l = columnOrdinals.N(c);

				// customer's request - feeding a schema to excel planner
				if (fixedColumnOrder && schemaColumns.ContainsKey(c))//-V3146
				{
					if (currentIndexes == null)
					{
						currentIndexes = new ItemQueue<int>();
					}
					// Keeps currentIndexes ascending for schema columns: a smaller ordinal
					// replaces the last entry instead of being appended.
					if (currentIndexes.H() > 0 && currentIndexes.P(currentIndexes.H() -1) > l)
					{
						// maintain sorted order, move the row to the end
						// BUGXACT-833: need to retain the ordering
						currentIndexes.j(currentIndexes.H() - 1, l);

					}
					else
					{ // it's already in the correct position
						currentIndexes.Add(l);
					}
					// this column is no longer in the schemaurl
					schemaColumns.Remove(c);
				}
			}

			// Passing the column count as the row length lets SetRowValue grow the row to cover
			// every known column.
			StoreValue(currentNode, l, columnIndex.c(), j);//-V3146
		}

		/// <summary>
		/// add to header Map, also add to reverse Map
		/// </summary>
		private bool AddColumnName(string c, int d)
		{
			string e = lowerCase ? c.ToLower() : c;
			bool j;

			// Synchronize necessary if maintaining column ordering
			// But it doesn't seem to break things if we don't fix the
			// column ordering
			if (fixedColumnOrder)
			{
				lock(columnIndex)
				{
					j = columnIndex.ContainsKey(e);
					if(!j)
					{
						columnIndex.t(e, d);
					}
				}
			}
			else
			{
				j = columnIndex.ContainsKey(e);
				if(!j)
				{
					columnIndex.t(e, d);
				}
			}

			return !j;
		}

		/// <summary>
		/// add to header hashMap for easy lookup
		/// </summary>
		private void SetColumnOrdinal(string c, int d)
		{
			if (fixedColumnOrder)
			{
				lock(columnOrdinals)
				{
					columnOrdinals.S(c, d);
				}
			}
			else
			{
				columnOrdinals.S(c, d);
			}
		}

		/// <summary>
		/// sets the values of the column with the given key to null in the current row and in the resolved rows
		/// </summary>
		/// <param name="c">the key to unbind</param>
		public void RemoveColumnValues(string c)
		{
			// remove the data from the resolve node
			if (columnOrdinals.ContainsKey(c))
			{
				// A value is nulled only where the row already reaches that ordinal; shorter rows
				// have no cell there.
				int d = columnOrdinals.N(c);

				// default data first
				if (currentNode.GetValues().D() > d) // data doesn't exist unless value is > this.
				{
					currentNode.GetValues().i(null, d);
				}

				//resolved data
				if (!this.HasParent())
				{
					for (int e = 0; e < pendingRows.H(); e++)
					{
						if (pendingRows.P(e).D() > d)
						{
							pendingRows.P(e).i(null, d);
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts data into the current node and the resolved rows
		/// </summary>
		private void StoreValue(PathNode c, int d, int e, string j)
		{
			SetRowValue(c.GetValues(), d, e, j, true);

			//and after we've written the data, store it internally
			// bind the data, too
			if (!this.HasParent())
			{
				for (int l = 0; l < pendingRows.H(); l++)
				{
					SetRowValue(pendingRows.P(l), d, e, j, false);
				}
			}
		}

		/// <summary>
		/// Adds data to a row
		/// </summary>
		private void SetRowValue(ItemList2 c, int d, int e, string j, bool l)
		{

			// Rows grow to the full column count before writing, so an ordinal never points past
			// the end of the row.
			if (e >= c.D())
			{ // XDR-107, always resize
				c.Capacity = e;
				c.H(e);
			}

			// make sure that the element isn't null before we put something in there
			object n = c.q(d);
			// Only an empty cell is written directly; a filled cell turns into several values (a
			// list or a joined string), so repeated elements in one row never overwrite each
			// other.
			if (n == null) // we can freely overwrite
			{
				int r = -1;
				if (l)
				{
					// Only the live node row (l true) checks nullRows; resolved rows never turn a
					// pending null into a pair.
					if (hasPendingNulls)
					{
						r = nullRows.IndexOf(d);
					}
					else
					{
						r = -1;
					}
				}
				// index of the value we're supposed to set - the ugly one
				if (r >= 0)
				{  // if the current value is in our filtered columns
					if (concatMode == ArrayAsJoined)
					{
						if (j == null)
						{
							j = "[null]";
						}
						c.i("[null]" + valueSeparator + j, d);
					}
					else
					{
						ItemList2 vv = new ItemList2(2);
						vv.Add(null);
						vv.Add(j);
						c.i(vv, d);
					}
					if (l)
					{
						nullRows.B(r);

						// one more check to make sure that we don't have to do it every time
						if(nullRows.H() == 0)
						{
							hasPendingNulls = false;
						}
					}
				}
				else
				{
					c.i(j, (int) d);
					// Explicit nulls on the live row are remembered so a later value for that
					// column is added after the null.
					if(l && j == null)
					{  // remember null sets for later
						nullRows.Add(d);
						hasPendingNulls = true;
					}
				}
			}
			else if (n is ItemList2)
			{ // collection of values
				((ItemList2) n).Add(j);
			}
			else
			{ // collection of one
				// A second value for a single value cell: joined mode gives "a,b" with the default
				// separator, list mode gives [a, b].
				if (concatMode == ArrayAsJoined)
				{
					if (j == null)
					{
						j = "[null]";
					}
					c.i((string) n + valueSeparator + j, d);
				}
				else
				{
					ItemList2 vv = new ItemList2(2);
					vv.Add((string) n);
					vv.Add(j);
					c.i(vv, d);
				}
			}
		}

		/// <summary>
		/// Moves up recursively until we reach the top.
		/// </summary>
		private void ResolveRows(PathNode c)
		{
			CollectRows(c, pendingRows, null);
		}

		/// <summary>
		/// Moves up recursively until we reach the top, setting attributes along the way
		/// </summary>
		/// <param name="c"> The PathNode we're currently at </param>
		/// <param name="d"> Aggregated rows from all PathNodes above </param>
		/// <param name="e"> Rows of the previous group of siblings </param>
		private void CollectRows(PathNode c, ItemQueue<ItemList2> d, ItemQueue<ItemList2> e)
		{

			// Children with one repeated name each become their own row and take the parent's
			// values. Mixed names are grouped instead, and each name group is crossed with the
			// rows of the group before it.
			int j = c.GetChildren().H();
			if(j > 0)
			{
				if (!c.IsGroupingChildren())
				{
					for(int l = 0; l < j; l++)
					{
						PathNode r = c.GetChildren().P(l);
						int n = d.H();
						CollectRows(r, d, e);

						// copy down the null values at this level for retainint the ordering of 
						// the columns with JSON and a predefined schema
						// BUGXACT-523
						for(int z = n; z < d.H(); z++)
						{
							// Only rows added by this child get the parent's values, at the column
							// indexes recorded for the parent path.
							FillParentValues(d.P(z), c.GetValues(), c.GetName());
						}
					}
				}
				else
				{ // aggregated
					int r;
					ItemQueue<ItemList2> aa = new ItemQueue<ItemList2>();
					string ab = c.GetChildren().P(0).GetName(); // first child
					for (int z = 0; z < j; z++)
					{
						PathNode l = c.GetChildren().P(z);

						// watch for heterogeneity!
						if (!ab.Equals(l.GetName()))
						{
							// start a new queue and reset the id 
							e = aa;
							aa = new ItemQueue<ItemList2>();
							ab = l.GetName();
						}
						// what's in the queue now...?
						int af = aa.H();
						CollectRows(l, aa, e);
						// XDR-107, self-descendents break the code and cause column misalignment, push down the null values
						for(int n = af; n < aa.H(); n++)
						{
							FillParentValues(aa.P(n), c.GetValues(), c.GetName());
						}
					}

					r = aa.H();
					// The limit is checked before rows are added, so a failing element adds
					// nothing further to d.
					CheckRowLimit(d, r);
					for (int z = 0; z < r; z++)
					{
						d.Add(aa.P(z));
					}

					aa.Clear(); // return memory
				}
			}
			else if(e != null) // there are remaining attributes
			{
				// A leaf inside a later group forms one row per earlier row, crossing the sibling
				// groups: 2 earlier rows with 3 leaves give 6 rows.
				int l = e.H();
				CheckRowLimit(d, l);
				for(int n = 0; n < l; n++)
				{
					d.Add(CreateChildRow(e.P(n), c.GetValues(), c.GetName()));
				}
			}
			else if(nodeMode == ValueModeSingle)
			{
				// XDR-107, don't include a node with no children
				if(c.GetValues().D() > 0)
				{
					CheckRowLimit(d, 1);
					d.Add(c.GetValues());
				}
			}
			else
			{
				// this'll be the deepest node
				CheckRowLimit(d, 1);
				d.Add(c.GetValues());
			}

			// Each node is cleared after it has been processed, so the tree can only be resolved
			// once.
			c.Reset();
		}

		/// <summary>
		/// creates a row to help maintain columnar data XDR-107
		/// </summary>
		private ItemList2 CreateChildRow(ItemList2 c, ItemList2 d, string e)
		{
			// create it at least the length of the parent
			ItemList2 j = new ItemList2();
			// Copies the earlier sibling row, so the shared sibling row itself is never changed.
			j.S(c);

			int l = d.D();
			if (l > j.D())
			{
				j.H(l);
			}

			ItemQueue<int> n = pathIndexes.N(e);
			if (n != null)
			{
				int r = n.H();
				// Grows the row so the largest recorded index fits; this relies on the recorded
				// indexes being in ascending order.
				if (r > 0 && n.P(r - 1) >= j.D())
				{
					j.H(n.P(r - 1) + 1);
				}

				foreach (int aa in n)
				{
					// set null or value
					if (aa >= l)
					{
						j.i(null, aa);
					}
					else
					{
						j.i(d.q(aa), aa);
					}
				}
			}

			return j;
		}

		/// <summary>
		/// XDR-107 - put null values underneath a column that only has hierarchy list indexes in it
		/// </summary>
		private void FillParentValues(ItemList2 c, ItemList2 d, string e)
		{
			// create it at least the length of the parent
			int j = d.D();
			if (j > c.D())
			{
				c.H(j);
			}

			ItemQueue<int> l = pathIndexes.N(e);
			if (l != null)
			{
				int n = l.H();
				if (n > 0 && l.P(n-1) >= c.D())
				{
					c.H(l.P(n - 1) + 1);
				}

				foreach (int r in l)
				{
					// set null or value
					if(j <= r)
					{
						c.i(null, r);
					}
					else
					{
						c.i(d.q(r), r);
					}
				}
			}
		}

		private void CheckRowLimit(ItemQueue<ItemList2> c, int d)
		{
			// The limit counts rows already in the target queue plus the new ones, so it bounds
			// the total per resolution, not each batch.
			if(c.H() + d > flattenRowLimit)
			{
				throw new MelmeTro.MIRORELException("OutputNode", "Over " + flattenRowLimit + " flattened rows would be generated from a single element. Please choose a different DataModel or increase the FlattenRowLimit");
			}
		}

		public void Reset()
		{
			if (!fixedColumnOrder)
			{
				// A fixed column index outlives Reset so later records keep the same column order;
				// otherwise the columns start over.
				columnIndex = new HeaderCollection();
				columnOrdinals.Clear();
			}

			pendingRows.Clear(); // forget about any leftover unresolved rows, whatever

			pathIndexes.Clear(); // forget about schematic data

			nullRows.Clear();
			hasPendingNulls = false;

			if (currentIndexes != null)
			{
				currentIndexes.Clear();
			}

			currentNode.Reset();

			// Resetting the old root only drops its links; a new root gives the next record an
			// empty name and row.
			currentNode = new PathNode();
		}

		/// <summary>
		/// This method will treat
		/// the header strings as txpath 
		/// and try to strip off relative path to the table element
		/// This way we end up with headers that for the most part represents a column rather
		/// than a tx path
		/// </summary>
		public string ResolveColumnName(string c)
		{
			string d = "/";
			// can't check if it's empty! that means we're in the first relation of two.
			if (this.HasParent())
			{ // we're not at top (possible relation)
				// Compares the last '/' of the current row node with the last '/' of the value
				// path; equal positions mean the value sits at the same depth as the row node's
				// own last segment, so it is treated as a sibling.
				int parentPos = currentNode.GetName().LastIndexOf('/');
				int colPos = c.LastIndexOf('/');
				if (parentPos == colPos) // we're a sibling, possibly special
				{
					// check for special sibling fields.  These include "_attribute" and "content".  
					//These aren't counted against the path of the current cell
					if(nodeMode == ValueModeSingle)
					{ // Simple Content Model , XDR-103
						if(colPos == 0) // sibling at the root
						{
							d = StringHelper.S(c, 1);
						}
						else
						{
							// LastIndexOf returns -1 when there is no '@', so contentPos becomes 0
							// and can never exceed colPos; only an '@' after the last '/' takes
							// the attribute branch.
							int contentPos = c.LastIndexOf('@') + 1;
							if (contentPos > colPos) // it's an attribute of our parent
							{
								d = StringHelper.S(c, contentPos);
								return NormalizePath(d, this.pathSeparator);
							}
						}
					}
					else if (c.EndsWith("/*"))
					{
						d = StringHelper.S(c, 0, colPos);
						colPos = d.LastIndexOf('/');
						d = StringHelper.S(d, colPos + 1);
					}
					else
					{
						d = StringHelper.S(c, colPos + 1);
					}
				}
				else if(colPos > parentPos && colPos != c.Length - 1)
				{ // it's in the scope of the new parent and it's not "simple content", "_base" or "*"
					d = StringHelper.S(c, parentPos+1);
					if(nodeMode != ValueModeSingle || currentNode.GetName().Length > 1) // this path is on the row node and not "/" - in the Simple Content Model
					{
						// Drops the first remaining segment as well, unless in single value mode
						// at the root row "/", where that segment is kept.
						d = StringHelper.S(d, d.IndexOf('/') + 1);
					}
				}
			}
			else // use the whole id
			{
				d = c;
			}

			// Special code for simple content
			// On *Simple Content Model* we can have the special case where
			// the special char we are using could be part of the header
			if(nodeMode == ValueModeSingle && d.IndexOf('@') > 0)
			{
				// In single value mode an '@' inside the name is replaced by the path separator,
				// so "a@id" becomes "a.id" with the default '.'.
				d = StringUtil2.JE(d, "@", ""+pathSeparator);
			}
			return NormalizePath(d, this.pathSeparator);
		}
		
		public static string NormalizePath(string c, char d)
		{
			char[] valchar = new char[c.Length];
			int i = 0;
			bool after_escape = false;
			for (int j = 0; j < c.Length; j++)
			{
				char curchar = c[j];
				// for all of these special characters go ahead and replace them with deliminator
				// unless the previous character was a backslash
				if (curchar == '/' || curchar == '\\')
				{
					// A '/' or '\' becomes the separator unless the previous output character is a
					// backslash; after_escape stops a third slash from pairing with an already
					// consumed escape.
					if ((i == 0 || valchar[i - 1] != '\\') || after_escape)
					{
						valchar[i] = (curchar == '\\') ? '\\' : d;
						++i;
					}
					else
					{
						// this is an escaped '\\'
						i--;
						valchar[i] = curchar;
						++i;
						after_escape = true;
						continue;
					}
				}
				else if (curchar == '[')
				{
					// '[' turns into the separator and ']' is dropped, so "item[0]" becomes
					// "item.0" with the default '.'.
					valchar[i] = d;
					++i;
				}
				else if (curchar != ']')
				{
					valchar[i] = curchar;
					++i;
				}

				after_escape = false;
			}

			// The output is never longer than the input, since every input character adds at most
			// one output character.
			return new string(valchar,0,i);
		}
	}
}
