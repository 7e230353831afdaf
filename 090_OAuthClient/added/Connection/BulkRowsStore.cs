using System.Collections.Generic;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The in-memory tables of a connection's bulk operations (the default access of BulkRowsManager and the
	/// connection's Uf): each table is a ColumnSet kept by its full name, made on request (H with create), found
	/// (LookupTable), read as items (H), dropped (g) and all dropped when the store closes (P). As an access it lists
	/// its tables and their columns; it runs no SQL of its own: its tables are written and read through their
	/// ColumnSets, and the next access of the chain, if any, takes the rest.
	/// </summary>
	internal sealed partial class BulkRowsStore : IDataAccess, ITableLookup
	{
		private readonly IConnection connection;
		private readonly IDataAccess next;
		private readonly Dictionary<string, ColumnSet> tables = new Dictionary<string, ColumnSet>(System.StringComparer.OrdinalIgnoreCase);
		private bool autoCommit = true;
		private int isolationLevel;

		public BulkRowsStore(IConnection connection, IDataAccess next)
		{
			this.connection = connection;
			this.next = next;
		}

		public ColumnSet LookupTable(SqlTable table)
		{
			ColumnSet columnSet;
			lock (this.tables)
			{
				return this.tables.TryGetValue(table.GetFullName(), out columnSet) ? columnSet : null;
			}
		}

		/// <summary>The table, made empty when create is set and it does not exist yet (null otherwise).</summary>
		public ColumnSet H(SqlTable table, bool create)
		{
			lock (this.tables)
			{
				ColumnSet columnSet = this.LookupTable(table);
				if (columnSet == null && create)
				{
					columnSet = new ColumnSet(table, null);
					this.tables[table.GetFullName()] = columnSet;
				}
				return columnSet;
			}
		}

		/// <summary>The rows of a table as items; an unknown table has none.</summary>
		public MIRORELItem[] H(SqlTable table)
		{
			ColumnSet columnSet = this.LookupTable(table);
			if (columnSet == null)
			{
				return new MIRORELItem[0];
			}
			return columnSet.GetItems().ToArray();
		}

		/// <summary>Drops a table.</summary>
		public void g(ColumnSet columnSet)
		{
			lock (this.tables)
			{
				this.tables.Remove(columnSet.GetTable().GetFullName());
			}
		}

		/// <summary>Closes the store: every table is dropped.</summary>
		public void P()
		{
			lock (this.tables)
			{
				this.tables.Clear();
			}
		}

		public IDataAccess GetNext() { return this.next; }

		public int GetIsolationLevel() { return this.isolationLevel; }

		public bool GetAutoCommit() { return this.autoCommit; }

		public CatalogInfo[] GetCatalogs() { return new CatalogInfo[0]; }

		public SchemaInfo[] GetSchemas(string catalog) { return new SchemaInfo[0]; }

		/// <summary>The tables held whose name matches the given one (all of them without a name).</summary>
		public TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			List<TableInfo> found = new List<TableInfo>();
			lock (this.tables)
			{
				foreach (ColumnSet columnSet in this.tables.Values)
				{
					SqlTable held = columnSet.GetTable();
					if (table == null || string.Equals(held.GetName(), table, System.StringComparison.OrdinalIgnoreCase))
					{
						found.Add(new TableInfo(held.GetCatalog(), held.GetSchema(), held.GetName(), "TABLE", null, null, false, null));
					}
				}
			}
			return found.ToArray();
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			ColumnSet columnSet = this.LookupTable(SqlTable.CreateBuilder(catalog, schema, table).Build());
			return columnSet == null ? new ColumnInfo[0] : columnSet.GetColumns();
		}

		public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) { return new PrimaryKeyInfo[0]; }

		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) { return new ForeignKeyInfo[0]; }

		public IndexInfo[] GetIndexes(string catalog, string schema, string table) { return new IndexInfo[0]; }

		public SpInfo[] GetProcedures(string catalog, string schema, string procedure) { return new SpInfo[0]; }

		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) { return new SpParameterInfo[0]; }

		public IDataStatement CreateStatement(SQLQuery query) { return new DataStatement(this.connection as IDataConnection, query); }

		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			if (this.next != null)
			{
				return this.next.PrepareQuery(statement);
			}
			throw new MIRORELException("BulkRows", "The in-memory tables run no SQL statement.");
		}

		/// <summary>The in-memory tables run no SQL: the statement goes to the next access of the chain, and without one it is refused.</summary>
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			if (this.next != null)
			{
				return this.next.ExecuteQuery(statement, parameters, behavior);
			}
			throw new MIRORELException("BulkRows", "The in-memory tables run no SQL statement.");
		}

		public void TestConnection() { }

		public void Connect() { }

		public void Disconnect() { }

		/// <summary>Nothing is kept per operation beyond the tables, which stay until the store closes.</summary>
		public void Reset() { }

		public void SetAutoCommit(bool commitOption) { this.autoCommit = commitOption; }

		public void BeginTransaction() { }

		public void CommitTransaction() { }

		public void RollbackTransaction() { }

		public void SetIsolationLevel(int level) { this.isolationLevel = level; }

		public void CancelQuery(IDataStatement statement) { }
	}
}
