/*
 * Keeps tables in memory and runs parsed SQL against them: SELECT, INSERT, CREATE TABLE, DROP and
 * DELETE statements arrive through ExecuteQuery, which acts on whichever of these the parser
 * holds. Tables are ColumnMap entries in a TableStore and are matched first by catalog, schema and
 * name, then by name alone, all compared with StringUtil.Iq. Transaction, catalog, schema, table,
 * key, index and procedure calls go to the next IDataAccess in the chain when there is one and
 * otherwise return defaults. GetColumns and row access are served from the in-memory tables.
 * Several operations lock one static object, so that lock is shared by every instance.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
	partial class PseudoTableMetadataAccess : IDataAccess, ITableRouter
	{
		/// <summary>
		/// Holds table entries in insertion order. Each lookup first tries an exact catalog, schema
		/// and name match over all entries. Only then does it make a second pass that compares
		/// names alone, so a qualified match wins over an earlier name-only match.
		/// </summary>
		internal sealed class TableStore
		{
			public bool Contains(SqlTable table)
			{
				if (table == null)
				{
					return false;
				}
				foreach (ColumnMap item in items)
				{
					if (SameTable(item.GetTable(), table))
					{
						return true;
					}
				}
				// This second pass compares names only, so a table asked for under one schema
				// still matches an entry stored under another schema if the names agree.
				foreach (ColumnMap item in items)
				{
					if (StringUtil.Iq(item.GetTable().GetName(), table.GetName()))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Uses the same two-pass order as Contains and returns the first entry that matches. A
			/// null or unmatched table gives null.
			/// </summary>
			public ColumnMap Find(SqlTable table)
			{
				if (table == null)
				{
					return null;
				}
				foreach (ColumnMap item in items)
				{
					if (SameTable(item.GetTable(), table))
					{
						return item;
					}
				}
				foreach (ColumnMap item in items)
				{
					if (StringUtil.Iq(item.GetTable().GetName(), table.GetName()))
					{
						return item;
					}
				}
				return null;
			}

			public void Add(ColumnMap tab)
			{
				items.Add(tab);
			}

			public bool Remove(ColumnMap tab)
			{
				return items.Remove(tab);
			}

			/// <summary>
			/// Removes at most one entry: the first exact match, or, when there is none, the first
			/// name-only match. A null or unmatched table leaves the store unchanged.
			/// </summary>
			public void RemoveTable(SqlTable table)
			{
				if (table == null)
				{
					return;
				}
				int i = -1;
				for (int j = 0; j < items.GetCount(); j++)
				{
					if (SameTable(items.GetAt(j).GetTable(), table))
					{
						i = j;
						break;
					}
				}
				if (i == -1)
				{
					for (int k = 0; k < items.GetCount(); k++)
					{
						if (StringUtil.Iq(items.GetAt(k).GetTable().GetName(), table.GetName()))
						{
							i = k;
							break;
						}
					}
				}
				if (i == -1)
				{
					return;
				}
				items.RemoveAt(i);
			}

			public void Clear()
			{
				items.Clear();
			}

			/// <summary>
			/// All three parts must agree under StringUtil.Iq for two tables to count as the same.
			/// </summary>
			private bool SameTable(SqlTable first, SqlTable second)
			{
				if (!StringUtil.Iq(first.GetCatalog(), second.GetCatalog()))
				{
					return false;
				}
				if (!StringUtil.Iq(first.GetSchema(), second.GetSchema()))
				{
					return false;
				}
				if (!StringUtil.Iq(first.GetName(), second.GetName()))
				{
					return false;
				}
				return true;
			}
			/// <summary>
			/// Add appends without checking, so the list can hold more than one entry for the same
			/// table.
			/// </summary>
			private ItemList2<ColumnMap> items = new ItemList2<ColumnMap>();
		}
		/// <summary>
		/// Cast from the IDataConnection given to the constructor; a connection of any other type
		/// makes the constructor throw InvalidCastException.
		/// </summary>
		private ProviderConnection connection;
		/// <summary>
		/// May be null, in which case every delegated call falls back to a local default.
		/// </summary>
		private IDataAccess next;
		private TableStore tables;
		public PseudoTableMetadataAccess(IDataConnection con, IDataAccess next)
		{
			connection = (ProviderConnection)con;
			this.next = next;
			tables = new TableStore();
		}
		/// <summary>
		/// With no next layer, auto-commit reports true and the transaction and isolation calls do
		/// nothing.
		/// </summary>
		public bool GetAutoCommit()
		{
			if (next == null)
			{
				return true;
			}
			return next.GetAutoCommit();
		}
		public void SetAutoCommit(bool autoCmt)
		{
			if (next != null)
			{
				next.SetAutoCommit(autoCmt);
			}
		}
		public void BeginTransaction()
		{
			if (next != null)
			{
				next.BeginTransaction();
			}
		}
		public void CommitTransaction()
		{
			if (next != null)
			{
				next.CommitTransaction();
			}
		}
		public void RollbackTransaction()
		{
			if (next != null)
			{
				next.RollbackTransaction();
			}
		}
		public int GetIsolationLevel()
		{
			if (next != null)
			{
				return next.GetIsolationLevel();
			}
			return 0;
		}
		public void SetIsolationLevel(int isolation)
		{
			if (next != null)
			{
				next.SetIsolationLevel(isolation);
			}
		}
		/// <summary>
		/// Does not touch the stored tables; ClearTables is what empties them.
		/// </summary>
		public void Reset()
		{
		}
		public CatalogInfo[] GetCatalogs()
		{
			if (next != null)
			{
				return next.GetCatalogs();
			}
			return new CatalogInfo[0];
		}
		public SchemaInfo[] GetSchemas(string catalog)
		{
			if (next != null)
			{
				return next.GetSchemas(catalog);
			}
			return new SchemaInfo[0];
		}
		public TableInfo[] GetTables(string catalog, string schemaFilter, string tableFilter, string[] types)
		{
			if (next != null)
			{
				return next.GetTables(catalog, schemaFilter, tableFilter, types);
			}
			return new TableInfo[0];
		}
		/// <summary>
		/// Answers from the in-memory tables instead of the next layer. The three filters are used
		/// as exact catalog, schema and table values, and an unknown table yields an empty array
		/// without being created.
		/// </summary>
		public ColumnInfo[] GetColumns(string catalog, string schemaFilter, string tableFilter, string columnFilter)
		{
			SqlTable table = new SqlTable(catalog, schemaFilter, tableFilter);
			ColumnMap tableInfo = FindOrCreateTable(table, false);
			if (tableInfo == null)
			{
				return new ColumnInfo[0];
			}
			return tableInfo.GetColumns();
		}
		public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schemaFilter, string tableFilter)
		{
			if (next != null)
			{
				return next.GetPrimaryKeys(catalog, schemaFilter, tableFilter);
			}
			// Unlike most metadata calls here, primary and foreign keys come back as null, not an
			// empty array, when there is no next layer.
			return null;
		}
		public ForeignKeyInfo[] GetForeignKeys(string pkCatalog, string pkSchemaFilter, string pkTableFilter, int direction)
		{
			if (next != null)
			{
				return next.GetForeignKeys(pkCatalog, pkSchemaFilter, pkTableFilter, direction);
			}
			return null;
		}
		public IndexInfo[] GetIndexes(string catalog, string schemaFilter, string tableFilter)
		{
			if (next != null)
			{
				return next.GetIndexes(catalog, schemaFilter, tableFilter);
			}
			return new IndexInfo[0];
		}
		public SpInfo[] GetProcedures(string catalog, string schemaFilter, string procedureFilter)
		{
			if (next != null)
			{
				return next.GetProcedures(catalog, schemaFilter, procedureFilter);
			}
			return new SpInfo[0];
		}
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schemaFilter, string procedureFilter)
		{
			if (next != null)
			{
				return next.GetProcedureParameters(catalog, schemaFilter, procedureFilter);
			}
			return new SpParameterInfo[0];
		}
		/// <summary>
		/// Prefers a statement from the next layer and builds a DataStatement on this layer's
		/// connection when there is no next layer or it returns null.
		/// </summary>
		public IDataStatement CreateStatement(SQLQuery query)
		{
			IDataStatement stmt = null;
			if (next != null)
			{
				stmt = next.CreateStatement(query);
			}
			if (stmt == null)
			{
				stmt = new DataStatement(connection, query);
			}
			return stmt;
		}
		public PreparedResult PrepareQuery(IDataStatement stmt)
		{
			if (next != null)
			{
				return next.PrepareQuery(stmt);
			}
			return null;
		}
		/// <summary>
		/// A SELECT returns its rows. Every other statement returns an update result whose count is
		/// 1 for an INSERT and 0 otherwise, and a statement of none of the handled kinds changes
		/// nothing.
		/// </summary>
		public IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parms, int type)
		{
			SqlParser sqlParser = stmt.GetQuery().GetQuery();
			if (sqlParser.GetSelect() != null)
			{
				return ExecuteSelect(sqlParser, parms);
			}
			int i = 0;
			if (sqlParser.GetInsert() != null)
			{
				i = ExecuteInsert(sqlParser.GetInsert(), parms);
			}
			else if (sqlParser.GetCreateTable() != null)
			{
				CreateTable(sqlParser.GetCreateTable());
			}
			else if (sqlParser.GetDrop() != null)
			{
				this.DropTable(sqlParser.GetDrop());
			}
			else if (sqlParser.GetDelete() != null)
			{
				DeleteRows(sqlParser.GetDelete());
			}
			return this.CreateUpdateResult(i);
		}
		public void TestConnection()
		{
		}
		public void Connect()
		{
		}
		public void Disconnect()
		{
		}
		public IDataAccess GetNext()
		{
			return next;
		}
		public void CancelQuery(IDataStatement stmt)
		{
		}
		public void ClearTables()
		{
			tables.Clear();
		}
		/// <summary>
		/// Copies the stored rows of an existing table into a new array; an unknown table gives an
		/// empty array and is not created.
		/// </summary>
		public ConnectionProperties2[] GetTableRows(SqlTable table)
		{
			ColumnMap tabInfo = FindOrCreateTable(table, false);
			if (tabInfo != null)
			{
				return tabInfo.GetRows().ToArray();
			}
			return new ConnectionProperties2[0];
		}
		/// <summary>
		/// Stores one row with no primary-key aliases; StoreRows does the work.
		/// </summary>
		public int PopulateRows(ColumnMap tab, SqlCollection<SqlColumn> columns, ObjectList values, int flag)
		{
			return this.StoreRows(tab, columns, (ItemList2<string>)null, values, flag);
		}
		/// <summary>
		/// The first row stored for a table builds the table's name index from the given columns
		/// and aliases. Later rows with flag 0 offer the columns to AddSqlColumn again, while any
		/// other flag keeps the existing columns. The values list is wrapped in a MirorelItem tied
		/// to that index, and the returned count is always 1.
		/// </summary>
		public int StoreRows(ColumnMap tab, SqlCollection<SqlColumn> columns, ItemList2<string> primaryKeys, ObjectList values, int flag)
		{
			ColumnIndex des = tab.GetNameIndex();
			if (des == null)
			{
				des = BuildNameIndex(tab, columns, primaryKeys);
			}
			else if (flag == 0)
			{
				int size = columns.Size();
				for (int i = 0; i < size; i++)
				{
					SqlColumn col = columns.Get(i);
					tab.AddSqlColumn(col);
				}
			}
			ConnectionProperties2 row = new MirorelItemView(new DataItem("", new MirorelItem(false, des, values, null)), true);
			tab.AddRow(row);
			return 1;
		}
		/// <summary>
		/// Routing never creates a table; GetTable creates one only when asked to.
		/// </summary>
		public ColumnMap RouteTable(SqlTable table)
		{
			return FindOrCreateTable(table, false);
		}
		public ColumnMap GetTable(SqlTable table, bool create)
		{
			return FindOrCreateTable(table, create);
		}
		public bool RemoveTable(ColumnMap tab)
		{
			return tables.Remove(tab);
		}
		/// <summary>
		/// Dropping an unknown table does nothing. A known one loses a single entry, chosen in
		/// TableStore's exact-then-name order.
		/// </summary>
		public void DropTable(SqlDropStatement stmt)
		{
			SqlTable table = stmt.GetTable();
			lock (syncRoot)
			{
				if (tables.Contains(table))
				{
					tables.RemoveTable(table);
				}
			}
		}
		/// <summary>
		/// Clears every row of the matched table, using only the statement's table; an unknown
		/// table is left alone.
		/// </summary>
		public void DeleteRows(SqlDeleteStatement stmt)
		{
			SqlTable table = stmt.GetTable();
			lock (syncRoot)
			{
				if (tables.Contains(table))
				{
					ColumnMap tab = tables.Find(table);
					if (tab != null)
					{
						tab.ClearRows();
					}
				}
			}
		}
		/// <summary>
		/// A table that is already known raises the error from ErrorFactory.Y unless the statement
		/// says IF NOT EXISTS.
		/// </summary>
		public void CreateTable(SqlCreateTableStatement stmt)
		{
			SqlTable table = stmt.GetTable();
			if (tables.Contains(table) && (!stmt.GetCreateIfNotExists()))
			{
				throw ErrorFactory.Y("ExecuteException", "The table [{0}] already exists.", new object[1]
				{
					table.GetName()
				});
			}
			ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
			int i = 0;
			// Each definition becomes a ColumnInfo whose position is its order in the statement,
			// counted from 0. Nullability is passed as the string "true" or "false".
			foreach (SqlColumnDefinition coldef in stmt.GetColumnDefinitions())
			{
				string size = coldef.ColumnSize;
				string scale = coldef.Scale;
				string dataType = coldef.GetDataTypeAsMIRORELType();
				string isNullable = "false";
				if (coldef.IsNullable)
				{
					isNullable = "true";
				}
				ColumnInfo col = TypeNames.F(null, null, table.GetName(), coldef.ColumnName, size, i, dataType, coldef.IsKey, false, isNullable, "", "", scale, false, "false", false);
				columns.Add(col);
				i++;
			}
			AddTable(new ColumnMap(table, columns));
		}
		private void AddTable(ColumnMap tab)
		{
			lock (syncRoot)
			{
				tables.Add(tab);
			}
		}
		/// <summary>
		/// Looks the table up under the lock and then filters and builds the result from the row
		/// list fetched there. An unknown table produces zero columns and no rows. The column map
		/// is keyed by the lower-cased table name and feeds both wildcard expansion and the
		/// ListResultSet.
		/// </summary>
		private IResultSet ExecuteSelect(SqlParser query, QueryParameterCollection parms)
		{
			SqlQueryStatement sel = query.GetSelect();
			string name = sel.GetTableName();
			ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
			ColumnInfo[] cols = null;
			KeyValueMap<string, ColumnInfoCollection> tableMap = new KeyValueMap<string, ColumnInfoCollection>();
			lock (syncRoot)
			{
				ColumnMap tabInfo = FindOrCreateTable(sel.GetTable(), false);
				if (tabInfo != null)
				{
					rows = tabInfo.GetRows();
					cols = tabInfo.GetColumns();
				}
			}
			if (cols == null)
			{
				cols = new ColumnInfo[0];
			}
			// FilterRows builds a new list, so filtering leaves the stored rows untouched.
			rows = this.FilterRows(rows, sel.GetCriteria(), parms);
			tableMap.Put(name.ToLower(), new ColumnInfoCollection(cols));
			SqlParser parser = WildcardExpander.ExpandStatement(query, tableMap, null);
			ListResultSet executor = new ListResultSet(connection, parser.GetSelect(), rows);
			// The same marker ExecuteInsert stores for null values.
			executor.SetNullMarker(ExplicitNullMarker.O);
			executor.Initialize(tableMap);
			return new QueryResultSet(executor);
		}
		/// <summary>
		/// Creates the table on its first insert and adds the statement's columns to it. It then
		/// sizes a value list to the table's column count and fills each listed column at its
		/// IndexOf position. Parameters are used in order, one per parameter-valued column.
		/// Example: INSERT INTO t (a, b) VALUES (?, 5) with one parameter holding 7 puts the string
		/// form of 7 under a and "5" under b.
		/// </summary>
		private int ExecuteInsert(SqlInsertStatement insert, QueryParameterCollection parms)
		{
			ColumnMap tab = FindOrCreateTable(insert.GetTable(), true);
			SqlCollection<SqlColumn> columns = insert.GetColumns();
			int count = columns.Size();
			for (int i = 0; i < count; i++)
			{
				tab.AddSqlColumn(columns.Get(i));
			}
			int paramIndex = 0;
			ObjectList values = new ObjectList(tab.GetCount());
			values.Resize(tab.GetCount());
			for (int i2 = 0; i2 < count; i2++)
			{
				SqlColumn col = columns.Get(i2);
				int index = tab.IndexOf(col.GetColumnName());
				int psize = parms == null ? 0 : parms.Size();
				string vstr;
				if (((SqlValueExpression)col.GetValueExpr()).IsParameter())
				{
					// More parameter-valued columns than supplied parameters raises a
					// ProviderException, and so does a null parameter at the check below.
					if (paramIndex >= psize)
					{
						throw new ProviderException("EvdeFenStatement", ErrorFactory.a("Unable to bind the parameter: {0}.", new object[1]
						{
							((SqlValueExpression)col.GetValueExpr()).GetParameterName()
						}));
					}
					QueryParameter par = parms.Get(paramIndex++);
					if (par == null)
					{
						throw new ProviderException("EvdeFenStatement", ErrorFactory.a("Unable to bind the parameter: {0}.", new object[1]
						{
							((SqlValueExpression)col.GetValueExpr()).GetParameterName()
						}));
					}
					vstr = SqlValue.GetValueAsString(par.GetOriginalValue(), null, connection.GetTimeFormats(), System.Globalization.CultureInfo.CurrentCulture);
				}
				else
				{
					SqlValue val = col.EvaluateValue();
					if (SqlValueType.NULL == val.GetValueType())
					{
						vstr = null;
					}
					else
					{
						vstr = val.GetValueAsString(null);
					}
				}
				// Null values are stored as ExplicitNullMarker.O, never as null.
				values.SetAt(index, (vstr == null) ? (ExplicitNullMarker.O) : vstr);
			}
			// Passes flag 0, so for a table that already has an index, StoreRows offers the
			// insert's columns to AddSqlColumn a second time.
			PopulateRows(tab, insert.GetColumns(), values, 0);
			return 1;
		}
		/// <summary>
		/// Returns the existing entry, or a new ColumnMap with no column list when create is true,
		/// or null otherwise. It takes no lock itself.
		/// </summary>
		private ColumnMap FindOrCreateTable(SqlTable table, bool create)
		{
			ColumnMap tabInfo;
			if (tables.Contains(table))
			{
				tabInfo = tables.Find(table);
			}
			else
			{
				if (!create)
				{
					return null;
				}
				tabInfo = new ColumnMap(table, null);
				tables.Add(tabInfo);
			}
			return tabInfo;
		}
		private IResultSet CreateUpdateResult(int rowsAffected)
		{
			// The affected-row count is passed through SetPageSize on a builder given no
			// statement.
			return new ResultSetBuilder(connection, null).SetPageSize(rowsAffected).GetResultSet();
		}
		/// <summary>
		/// Keeps the rows for which Matches is true, in their original order. Null criteria keep
		/// every row, because Matches returns true for anything it does not recognise.
		/// </summary>
		private ItemList2<ConnectionProperties2> FilterRows(ItemList2<ConnectionProperties2> rows, SqlConditionNode criteria, QueryParameterCollection parms)
		{
			ItemList2<ConnectionProperties2> result = new ItemList2<ConnectionProperties2>();
			using (ItemEnumerator<ConnectionProperties2> enumerator = rows.GetCursor())
			{
				while (enumerator.MoveNext())
				{
					ConnectionProperties2 row = enumerator.Current;
					if (this.Matches(row, criteria, parms))
					{
						result.Add(row);
					}
				}
				return result;
			}
		}
		/// <summary>
		/// AND and OR recurse on both sides with short-circuiting. Any other operator or expression
		/// kind counts as a match. Each criteria compares its left column with its right value for
		/// equality. The right value comes from the parameter named by the resolved right name, or
		/// else from evaluating the right expression; any exception while getting it turns the
		/// value into null.
		/// </summary>
		private bool Matches(ConnectionProperties2 row, SqlExpression expr, QueryParameterCollection parms)
		{
			if (expr is SqlCondition)
			{
				if (((SqlCondition)expr).GetLogicOp() == SqlLogicalOperator.And)
				{
					return this.Matches(row, ((SqlCondition)expr).GetLeft(), parms) && this.Matches(row, ((SqlCondition)expr).GetRight(), parms);
				}
				if (((SqlCondition)expr).GetLogicOp() == SqlLogicalOperator.Or)
				{
					return this.Matches(row, ((SqlCondition)expr).GetLeft(), parms) || this.Matches(row, ((SqlCondition)expr).GetRight(), parms);
				}
			}
			else if (expr is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expr;
				if (criteria.GetLeft() is SqlFormulaColumn || criteria.GetRight() is SqlFormulaColumn)
				{
					throw ErrorFactory.Y("", "This query expression is not supported.", new object[0]);
				}
				string val;
				try
				{
					QueryParameter param = ProviderHelpers.FindParameterByName(parms, criteria.GetResolvedRightName());
					if (param != null)
					{
						val = SqlValue.GetValueAsString(param.GetOriginalValue(), null, connection.GetTimeFormats(), System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						val = ((criteria.GetRight() != null) ? criteria.GetRight().Evaluate().GetValueAsString(null) : null);
					}
				}
				catch (Exception)
				{
					val = null;
				}
				// A ProviderException while reading the cell leaves it null. A null right value
				// matches only a null cell; otherwise the two strings go to
				// StringSlicer.EqualsIgnoreCase.
				string columnName = StringUtil.Ih(criteria.GetResolvedLeftName(), true);
				string col = null;
				try
				{
					col = row.GetValue(columnName);
				}
				catch (ProviderException)
				{
				}
				if (val == null)
				{
					return col == null;
				}
				return StringSlicer.EqualsIgnoreCase(val, col);
			}
			return true;
		}
		/// <summary>
		/// Adds every column, attaches the aliases (null when reached through PopulateRows) and
		/// returns the name index the table then holds.
		/// </summary>
		private ColumnIndex BuildNameIndex(ColumnMap tab, SqlCollection<SqlColumn> columns, ItemList2<string> aliases)
		{
			foreach (SqlColumn col in columns)
			{
				tab.AddSqlColumn(col);
			}
			tab.SetAliases(aliases);
			return tab.GetNameIndex();
		}
		/// <summary>
		/// Static, so DropTable, DeleteRows, AddTable and ExecuteSelect serialize on one lock
		/// across every instance.
		/// </summary>
		private static Object syncRoot = new Object();
	}
	/// <summary>
	/// Forwards each call to the wrapped ListResultSet. The one-argument GetValue first looks up
	/// the column's data type in the metadata.
	/// </summary>
	sealed class QueryResultSet : IResultSet
	{
		public QueryResultSet(ListResultSet exec)
		{
			this.resultSet = exec;
		}
		public bool Previous()
		{
			return this.resultSet.Previous();
		}
		public bool Next()
		{
			return this.resultSet.Next();
		}
		public bool Absolute(int r)
		{
			return this.resultSet.Absolute(r);
		}
		public void Close()
		{
			this.resultSet.Close();
		}
		public ColumnInfo[] GetMetadata()
		{
			return this.resultSet.GetMetadata();
		}
		public object GetValue(int i)
		{
			// An index outside the metadata array throws IndexOutOfRangeException.
			ColumnInfo column = this.resultSet.GetMetadata()[i];
			return GetValue(i, column.GetDataType());
		}
		public object GetValue(int v1, int v2)
		{
			return this.resultSet.GetValue(v1, v2);
		}
		public int GetColumnCount()
		{
			return this.resultSet.GetColumnCount();
		}
		public int GetRowsAffected()
		{
			return this.resultSet.GetRowsAffected();
		}
		public void AddNextPageWatcher(INextPageWatcher next)
		{
			this.resultSet.AddNextPageWatcher(next);
		}
		private ListResultSet resultSet;
	}
}
