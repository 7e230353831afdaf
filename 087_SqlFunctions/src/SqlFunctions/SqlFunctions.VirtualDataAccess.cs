/*
 * Keeps tables in memory for one data-access object and runs CREATE TABLE, INSERT, DELETE, DROP
 * and SELECT against them, while transaction, catalog and most metadata calls go to the next
 * data-access object in the chain when there is one. ExecuteQuery dispatches on whichever part of
 * the parsed statement is present. A SELECT snapshots the table's rows under the shared static
 * lock, filters them outside it against the WHERE tree, and returns them through VirtualResultSet.
 * An INSERT creates its table on demand, builds one value list indexed by column position and
 * appends it as a single source row. The nested registry resolves a table first by catalog, schema
 * and name, then by name alone.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Table data lives only in the registry field; ExecuteQuery and the row methods never pass
	/// statements or rows to the next layer.
	/// </summary>
	internal class VirtualDataAccess : IDataAccess, CacheAccess
	{
		/// <summary>
		/// A non-null connection that is not a ProviderConnection2 fails the cast here. The next
		/// layer may be null, and each forwarding method below then falls back to its own local
		/// result.
		/// </summary>
		public VirtualDataAccess(IDataConnection a, IDataAccess c)
		{
			this.connection = (ProviderConnection2)a;
			this.next = c;
			this.registry = new VirtualDataAccess.TableRegistry();
		}

		/// <summary>
		/// With no next layer this reports true. The registry has no transactions of its own, so
		/// begin, commit and rollback reach only the next layer and never undo registry changes.
		/// </summary>
		public bool GetAutoCommit()
		{
			return this.next == null || this.next.GetAutoCommit();
		}

		public void SetAutoCommit(bool a)
		{
			if (this.next != null)
			{
				this.next.SetAutoCommit(a);
			}
		}

		public void BeginTransaction()
		{
			if (this.next != null)
			{
				this.next.BeginTransaction();
			}
		}

		public void CommitTransaction()
		{
			if (this.next != null)
			{
				this.next.CommitTransaction();
			}
		}

		public void RollbackTransaction()
		{
			if (this.next != null)
			{
				this.next.RollbackTransaction();
			}
		}

		/// <summary>
		/// Returns 0 when there is no next layer to ask.
		/// </summary>
		public int GetIsolationLevel()
		{
			if (this.next != null)
			{
				return this.next.GetIsolationLevel();
			}
			return 0;
		}

		public void SetIsolationLevel(int a)
		{
			if (this.next != null)
			{
				this.next.SetIsolationLevel(a);
			}
		}

		/// <summary>
		/// Leaves the registry untouched; only FlushTables discards tables.
		/// </summary>
		public void Reset()
		{
		}

		public CatalogInfo[] GetCatalogs()
		{
			if (this.next != null)
			{
				return this.next.GetCatalogs();
			}
			return new CatalogInfo[0];
		}

		public SchemaInfo[] GetSchemas(string a)
		{
			if (this.next != null)
			{
				return this.next.GetSchemas(a);
			}
			return new SchemaInfo[0];
		}

		public TableInfo[] GetTables(string a, string c, string d, string[] e)
		{
			if (this.next != null)
			{
				return this.next.GetTables(a, c, d, e);
			}
			return new TableInfo[0];
		}

		/// <summary>
		/// Answered from the registry rather than forwarded, and never creates a table: an unknown
		/// table yields an empty array.
		/// </summary>
		public ColumnInfo[] GetColumns(string a, string c, string d)
		{
			ColumnMap2 table = this.LookupTable(new SqlTable(a, c, d), false);
			if (table == null)
			{
				return new ColumnInfo[0];
			}
			return table.ToColumnInfos();
		}

		/// <summary>
		/// Unlike the empty-array fallbacks elsewhere, primary and foreign key lookups return null
		/// without a next layer, so callers must check for null.
		/// </summary>
		public PrimaryKeyInfo[] GetPrimaryKeys(string a, string c, string d)
		{
			if (this.next != null)
			{
				return this.next.GetPrimaryKeys(a, c, d);
			}
			return null;
		}

		public ForeignKeyInfo[] GetForeignKeys(string a, string c, string d, int e)
		{
			if (this.next != null)
			{
				return this.next.GetForeignKeys(a, c, d, e);
			}
			return null;
		}

		public IndexInfo[] GetIndexes(string a, string c, string d)
		{
			if (this.next != null)
			{
				return this.next.GetIndexes(a, c, d);
			}
			return new IndexInfo[0];
		}

		public SpInfo[] GetProcedures(string a, string c, string d)
		{
			if (this.next != null)
			{
				return this.next.GetProcedures(a, c, d);
			}
			return new SpInfo[0];
		}

		public SpParameterInfo[] GetProcedureParameters(string a, string c, string d)
		{
			if (this.next != null)
			{
				return this.next.GetProcedureParameters(a, c, d);
			}
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// The next layer gets the first chance. A CachingStatement is built only when there is no
		/// next layer or it returns null.
		/// </summary>
		public IDataStatement CreateStatement(SQLQuery a)
		{
			IDataStatement statement = null;
			if (this.next != null)
			{
				statement = this.next.CreateStatement(a);
			}
			if (statement == null)
			{
				statement = new CachingStatement(this.connection, a);
			}
			return statement;
		}

		public PreparedResult PrepareQuery(IDataStatement a)
		{
			if (this.next != null)
			{
				return this.next.PrepareQuery(a);
			}
			return null;
		}

		/// <summary>
		/// Branches are tried in the order select, insert, create, drop, delete. Only INSERT sets
		/// rows_AFFECTED (ExecuteInsert returns 1), so CREATE, DROP, DELETE and statements of any
		/// other kind report 0 through the same update result.
		/// </summary>
		public IResultSet ExecuteQuery(IDataStatement a, QueryParameterCollection c, int d)
		{
			SqlParser x = a.GetQuery().GetQuery();
			int rows_AFFECTED = 0;
			if (x.GetSelect() != null)
			{
				return this.ExecuteSelect(x, c);
			}
			if (x.GetInsert() != null)
			{
				// ExecuteInsert takes no lock itself, yet it may create the table and append a
				// row, so the caller holds SyncRoot here. CREATE, DROP and DELETE lock inside
				// their own methods.
				lock (VirtualDataAccess.SyncRoot)
				{
					rows_AFFECTED = this.ExecuteInsert(x.GetInsert(), c);
				}
			}
			else if (x.GetCreateTable() != null)
			{
				this.CreateTable(x.GetCreateTable());
			}
			else if (x.GetDrop() != null)
			{
				this.DropTable(x.GetDrop());
			}
			else if (x.GetDelete() != null)
			{
				this.DeleteRows(x.GetDelete());
			}
			return this.CreateUpdateResult(rows_AFFECTED);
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
			return this.next;
		}

		public void CancelQuery(IDataStatement a)
		{
		}

		/// <summary>
		/// Discards every table together with its columns and rows. It does not take SyncRoot.
		/// </summary>
		public void FlushTables()
		{
			this.registry.Clear();
		}

		/// <summary>
		/// Unknown tables give an empty array and are not created.
		/// </summary>
		public DataRow2[] GetTableRows(SqlTable a)
		{
			ColumnMap2 table = this.LookupTable(a, false);
			if (table != null)
			{
				return table.GetSourceTables().n();
			}
			return new DataRow2[0];
		}

		/// <summary>
		/// Passes null table names, which WriteRows hands on to BuildLookup when the map has no
		/// lookup yet.
		/// </summary>
		public int AppendRows(ColumnMap2 a, SqlCollection<SqlColumn> c, ObjectList d, int e)
		{
			return this.WriteRows(a, c, null, d, e);
		}

		/// <summary>
		/// If the map has no lookup yet, BuildLookup registers the columns and table names and
		/// supplies it. With an existing lookup, the columns are added again only when g is 0. The
		/// value list becomes one row object appended as a source table, and the method returns 1
		/// however many values it holds.
		/// </summary>
		public int WriteRows(ColumnMap2 a, SqlCollection<SqlColumn> c, ItemList<string> d, ObjectList e, int g)
		{
			SynchronizedHashtable lookup = a.GetLookup();
			if (lookup == null)
			{
				lookup = this.BuildLookup(a, c, d);
			}
			else if (g == 0)
			{
				for (int size = c.Size(), i = 0; i < size; i++)
				{
					SqlColumn column = c.Get(i);
					a.AddSqlColumn(column);
				}
			}
			DataRow2 l = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, lookup, e, null)), true);
			a.AddSourceTable(l);
			return 1;
		}

		public ColumnMap2 FindTable(SqlTable a)
		{
			return this.LookupTable(a, false);
		}

		public ColumnMap2 GetTable(SqlTable a, bool c)
		{
			return this.LookupTable(a, c);
		}

		public bool RemoveTable(ColumnMap2 a)
		{
			return this.registry.Remove(a);
		}

		/// <summary>
		/// A table that is not registered is skipped without error. RemoveByTable drops at most one
		/// matching entry.
		/// </summary>
		public void DropTable(SqlDropStatement a)
		{
			SqlTable sqlTable = a.GetTable();
			lock (VirtualDataAccess.SyncRoot)
			{
				if (this.registry.Contains(sqlTable))
				{
					this.registry.RemoveByTable(sqlTable);
				}
			}
		}

		/// <summary>
		/// Empties the table by clearing all its source rows. Only the statement's table is read,
		/// and unknown tables are ignored.
		/// </summary>
		public void DeleteRows(SqlDeleteStatement a)
		{
			SqlTable sqlTable = a.GetTable();
			lock (VirtualDataAccess.SyncRoot)
			{
				if (this.registry.Contains(sqlTable))
				{
					ColumnMap2 table = this.registry.Find(sqlTable);
					if (table != null)
					{
						table.ClearSourceTables();
					}
				}
			}
		}

		/// <summary>
		/// Ordinals follow definition order, so columns (id, name) get positions 0 and 1.
		/// Nullability is passed as the string "true" or "false", and catalog and schema are passed
		/// as null.
		/// </summary>
		public void CreateTable(SqlCreateTableStatement a)
		{
			SqlTable sqlTable = a.GetTable();
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			int num = 0;

			foreach (SqlColumnDefinition definition in a.GetColumnDefinitions())
			{
				ColumnInfo column = SqlMetadataHelpers.CreateColumn(null, null, sqlTable.GetName(), definition.ColumnName, definition.ColumnSize, num++, definition.GetDataTypeAsMIRORELType(), definition.IsKey, false, definition.IsNullable ? "true" : "false", "", "", definition.Scale, false, "false", false);
				columns.Add(column);
			}
			// The existence check and the registration run under one lock, so an INSERT that
			// creates the table cannot slip in between them.
			lock (VirtualDataAccess.SyncRoot)
			{
				// An existing table throws only when IF NOT EXISTS was not given; otherwise
				// execution continues to registration.
				if (this.registry.Contains(sqlTable) && !a.GetCreateIfNotExists())
				{
					throw ErrorFactory2.d("ExecuteException", "The table [{0}] already exists.", new object[]
					{
						sqlTable.GetName()
					});
				}
				this.RegisterTable(new ColumnMap2(sqlTable, columns));
			}
		}

		/// <summary>
		/// The lock in C# is reentrant on one thread, so calling this from inside CreateTable's
		/// lock does not deadlock.
		/// </summary>
		private void RegisterTable(ColumnMap2 a)
		{
			lock (VirtualDataAccess.SyncRoot)
			{
				this.registry.Add(a);
			}
		}

		/// <summary>
		/// Only the lookup and the snapshot of rows and column infos run under the lock; filtering
		/// and result building run outside it. An unknown table leaves an empty row list and an
		/// empty column array.
		/// </summary>
		private IResultSet ExecuteSelect(SqlParser a, QueryParameterCollection c)
		{
			SqlQueryStatement select = a.GetSelect();
			string tableName = select.GetTableName();
			ItemList<DataRow2> rows = new ItemList<DataRow2>();
			ColumnInfo[] array = null;
			lock (VirtualDataAccess.SyncRoot)
			{
				ColumnMap2 table = this.LookupTable(select.GetTable(), false);
				if (table != null)
				{
					rows = table.GetSourceTables();
					array = table.ToColumnInfos();
				}
			}
			if (array == null)
			{
				array = new ColumnInfo[0];
			}
			// A missing WHERE clause reaches MatchesCriteria as null, which is neither a condition
			// nor a criterion, so every row is kept.
			rows = this.FilterRows(rows, select.GetCriteria(), c);
			TypedHashtable<string, ColumnInfoCollection> h = new TypedHashtable<string, ColumnInfoCollection>();
			// Column infos are keyed by the lowercased table name, so "Orders" is stored under
			// "orders". The same map feeds both AsteriskExpander.X and Initialize.
			h.Put(tableName.ToLower(), new ColumnInfoCollection(array));
			SqlParser parser = AsteriskExpander.X(a, h, null);
			QueryResultSet resultSet = new QueryResultSet(this.connection, parser.GetSelect(), rows);
			resultSet.SetNullValue(NullMarker.j);
			resultSet.Initialize(h);
			return new VirtualResultSet(resultSet);
		}

		/// <summary>
		/// Each named column is added to the map before the value list is sized, so the list has
		/// one slot per column the table now knows, and each value goes to the slot that FindIndex
		/// reports. Parameter markers consume the collection in order. In INSERT INTO t (a, b)
		/// VALUES (?, 5), column a takes entry 0 and b takes the literal's string "5". Too few
		/// entries, or a null entry, throws.
		/// </summary>
		private int ExecuteInsert(SqlInsertStatement a, QueryParameterCollection c)
		{
			ItemList<string> names = new ItemList<string>(a.GetColumns().Size());
			ColumnMap2 table = this.LookupTable(a.GetTable(), true);
			SqlCollection<SqlColumn> columns = a.GetColumns();
			int size = columns.Size();
			for (int i = 0; i < size; i++)
			{
				table.AddSqlColumn(columns.Get(i));
			}
			int num = 0;
			ObjectList values = new ObjectList(table.GetColumnCount());
			values.Resize(table.GetColumnCount());
			for (int j = 0; j < size; j++)
			{
				SqlColumn column = columns.Get(j);
				int index = table.FindIndex(column.GetColumnName());
				string text;
				if (((SqlValueExpression)column.GetValueExpr()).IsParameter())
				{
					if (num >= c.Size())
					{
						throw new ProviderException("EvdeFenStatement", ErrorFactory2.b("Unable to bind the parameter: {0}.", new object[]
						{
							((SqlValueExpression)column.GetValueExpr()).GetParameterName()
						}));
					}
					QueryParameter parameter = c.Get(num++);
					if (parameter == null)
					{
						throw new ProviderException("EvdeFenStatement", ErrorFactory2.b("Unable to bind the parameter: {0}.", new object[]
						{
							((SqlValueExpression)column.GetValueExpr()).GetParameterName()
						}));
					}
					text = SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, this.connection.GetTimeFormats(), CultureInfo.CurrentCulture);
				}
				else
				{
					SqlValue value = column.EvaluateValue();
					if (SqlValueType.NULL == value.GetValueType())
					{
						text = null;
					}
					else
					{
						text = value.GetValueAsString(null);
					}
				}
				// Missing values are stored as NullMarker.j, the same marker ExecuteSelect passes
				// to SetNullValue.
				values.ReplaceAt(index, (text == null) ? NullMarker.j : text);
			}
			this.AppendRows(table, a.GetColumns(), values, 0);
			return 1;
		}

		/// <summary>
		/// Returns the registered map if one is found. Otherwise it returns null, unless c is true,
		/// in which case it registers and returns a new map with no columns. It takes no lock
		/// itself; ExecuteSelect and the INSERT path call it under SyncRoot, while GetColumns,
		/// FindTable and GetTable do not.
		/// </summary>
		private ColumnMap2 LookupTable(SqlTable a, bool c)
		{
			ColumnMap2 container;
			if (this.registry.Contains(a))
			{
				container = this.registry.Find(a);
			}
			else
			{
				if (!c)
				{
					return null;
				}
				container = new ColumnMap2(a, null);
				this.registry.Add(container);
			}
			return container;
		}

		/// <summary>
		/// Builds the result through ResultSetBuilder, passing the affected-row count to
		/// ApplyLimit.
		/// </summary>
		private IResultSet CreateUpdateResult(int a)
		{
			return new ResultSetBuilder(this.connection, null).ApplyLimit(a).GetResultSet();
		}

		/// <summary>
		/// Returns a new list holding the kept rows in enumeration order; the input list is not
		/// modified.
		/// </summary>
		private ItemList<DataRow2> FilterRows(ItemList<DataRow2> a, SqlConditionNode c, QueryParameterCollection d)
		{
			ItemList<DataRow2> result = new ItemList<DataRow2>();
			using (ItemEnumerator2<DataRow2> enumerator = a.i())
			{
				while (enumerator.MoveNext())
				{
					DataRow2 row = enumerator.Current;
					if (this.MatchesCriteria(row, (SqlExpression)c, d))
					{
						result.Add(row);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Works recursively. AND and OR nodes combine their children with short-circuit
		/// evaluation, while a condition with any other operator, or an expression of any other
		/// type, returns true and filters nothing.
		/// </summary>
		private bool MatchesCriteria(DataRow2 a, SqlExpression c, QueryParameterCollection d)
		{
			if (c is SqlCondition)
			{
				if (((SqlCondition)c).GetLogicOp() == SqlLogicalOperator.And)
				{
					return this.MatchesCriteria(a, ((SqlCondition)c).GetLeft(), d) && this.MatchesCriteria(a, ((SqlCondition)c).GetRight(), d);
				}
				if (((SqlCondition)c).GetLogicOp() == SqlLogicalOperator.Or)
				{
					return this.MatchesCriteria(a, ((SqlCondition)c).GetLeft(), d) || this.MatchesCriteria(a, ((SqlCondition)c).GetRight(), d);
				}
			}
			else if (c is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)c;
				// Formula columns on either side are rejected with an exception instead of being
				// evaluated.
				if (criteria.GetLeft() is SqlFormulaColumn || criteria.GetRight() is SqlFormulaColumn)
				{
					throw ErrorFactory2.d("", "This query expression is not supported.", new object[0]);
				}
				string text;
				try
				{
					// A bound parameter found by QueryRewriter.Q under the resolved right name
					// takes precedence over the literal right operand. Any exception while getting
					// the value leaves text null.
					QueryParameter parameter = QueryRewriter.Q(d, criteria.GetResolvedRightName());
					if (parameter != null)
					{
						text = SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, this.connection.GetTimeFormats(), CultureInfo.CurrentCulture);
					}
					else
					{
						text = ((criteria.GetRight() == null) ? null : criteria.GetRight().Evaluate().GetValueAsString(null));
					}
				}
				catch (Exception)
				{
					text = null;
				}
				string text2 = StringUtil2.cR(criteria.GetResolvedLeftName(), true);
				string text3 = null;
				try
				{
					// A ProviderException while reading the row's value leaves text3 null, so an
					// unreadable column is treated like a null one.
					text3 = a.GetString(text2);
				}
				catch (ProviderException)
				{
				}
				// When no right value was obtained, a row matches only if its left value is also
				// null; otherwise both strings go to StringHelper.n.
				if (text == null)
				{
					return text3 == null;
				}
				return StringHelper.n(text, text3);
			}
			return true;
		}

		/// <summary>
		/// The column map's lookup is read only after every column and the table names have been
		/// registered on it.
		/// </summary>
		private SynchronizedHashtable BuildLookup(ColumnMap2 a, SqlCollection<SqlColumn> c, ItemList<string> d)
		{
			foreach (SqlColumn column in c)
			{
				a.AddSqlColumn(column);
			}
			a.SetTableNames(d);
			return a.GetLookup();
		}

		private ProviderConnection2 connection;

		private IDataAccess next;

		private VirtualDataAccess.TableRegistry registry;

		/// <summary>
		/// The lock is static, so statements serialize across all instances even though each
		/// instance has its own registry.
		/// </summary>
		private static readonly object SyncRoot = new object();

		/// <summary>
		/// Lookups make two passes: first TableMatches on catalog, schema and name, then
		/// StringUtil2.ch on the names alone. Contains and Find use the same passes, so Find
		/// returns non-null exactly when Contains is true for the same list contents.
		/// </summary>
		internal sealed class TableRegistry
		{
			public bool Contains(SqlTable a)
			{
				if (a == null)
				{
					return false;
				}
				using (ItemEnumerator2<ColumnMap2> enumerator = this.tables.i())
				{
					while (enumerator.MoveNext())
					{
						ColumnMap2 table = enumerator.Current;
						if (this.TableMatches(table.GetTable(), a))
						{
							return true;
						}
					}
				}
				using (ItemEnumerator2<ColumnMap2> enumerator = this.tables.i())
				{
					while (enumerator.MoveNext())
					{
						ColumnMap2 table = enumerator.Current;
						if (StringUtil2.ch(table.GetTable().GetName(), a.GetName()))
						{
							return true;
						}
					}
				}
				return false;
			}

			public ColumnMap2 Find(SqlTable a)
			{
				if (a == null)
				{
					return null;
				}
				using (ItemEnumerator2<ColumnMap2> enumerator = this.tables.i())
				{
					while (enumerator.MoveNext())
					{
						ColumnMap2 table = enumerator.Current;
						if (this.TableMatches(table.GetTable(), a))
						{
							return table;
						}
					}
				}
				using (ItemEnumerator2<ColumnMap2> enumerator = this.tables.i())
				{
					while (enumerator.MoveNext())
					{
						ColumnMap2 table = enumerator.Current;
						if (StringUtil2.ch(table.GetTable().GetName(), a.GetName()))
						{
							return table;
						}
					}
				}
				return null;
			}

			public void Add(ColumnMap2 a)
			{
				this.tables.Add(a);
			}

			public bool Remove(ColumnMap2 a)
			{
				return this.tables.Remove(a);
			}

			/// <summary>
			/// Removes at most one entry: the first index from the full-match pass or, failing
			/// that, the first from the name-only pass.
			/// </summary>
			public void RemoveByTable(SqlTable a)
			{
				if (a == null)
				{
					return;
				}
				int num = -1;
				for (int i = 0; i < this.tables.CM(); i++)
				{
					if (this.TableMatches(this.tables.hx(i).GetTable(), a))
					{
						num = i;
						break;
					}
				}
				if (num == -1)
				{
					for (int j = 0; j < this.tables.CM(); j++)
					{
						if (StringUtil2.ch(this.tables.hx(j).GetTable().GetName(), a.GetName()))
						{
							num = j;
							break;
						}
					}
				}
				if (num == -1)
				{
					return;
				}
				this.tables.RemoveAt(num);
			}

            public void Clear()
			{
				this.tables.Clear();
			}

			private bool TableMatches(SqlTable a, SqlTable c)
			{
				return StringUtil2.ch(a.GetCatalog(), c.GetCatalog()) && StringUtil2.ch(a.GetSchema(), c.GetSchema()) && StringUtil2.ch(a.GetName(), c.GetName());
			}

			/// <summary>
			/// Not synchronized here; protection depends on callers holding SyncRoot, which not
			/// every path does.
			/// </summary>
			private ItemList<ColumnMap2> tables = new ItemList<ColumnMap2>();
		}
	}

	/// <summary>
	/// Passes every call straight to the wrapped QueryResultSet. Only GetValue(int) adds a step: it
	/// reads the column's declared data type from the metadata and calls the two-argument overload,
	/// so an index outside the metadata array throws before the wrapped set is read.
	/// </summary>
	internal sealed class VirtualResultSet : IResultSet
	{
		public VirtualResultSet(QueryResultSet a)
		{
			this.resultSet = a;
		}

		public bool Previous()
		{
			return this.resultSet.Previous();
		}

		public bool Next()
		{
			return this.resultSet.Next();
		}

		public bool Absolute(int a)
		{
			return this.resultSet.Absolute(a);
		}

		public void Close()
		{
			this.resultSet.Close();
		}

		public ColumnInfo[] GetMetadata()
		{
			return this.resultSet.GetMetadata();
		}

		public object GetValue(int a)
		{
			ColumnInfo column = this.resultSet.GetMetadata()[a];
			return this.GetValue(a, column.GetDataType());
		}

		public object GetValue(int a, int b)
		{
			return this.resultSet.GetValue(a, b);
		}

		public int GetColumnCount()
		{
			return this.resultSet.GetColumnCount();
		}

		public int GetRowsAffected()
		{
			return this.resultSet.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher a)
		{
			this.resultSet.AddNextPageWatcher(a);
		}

		private QueryResultSet resultSet;
	}

	internal class DriverDefaults
	{
	}
}
