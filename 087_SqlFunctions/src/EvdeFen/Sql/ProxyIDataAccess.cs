/*
 * Pass-through base for a chain of data access objects: each virtual method forwards to the next
 * IDataAccess in the chain. A subclass overrides only the calls it wants to change and leaves the
 * rest flowing through. With no next link, the methods return defaults instead of failing: void
 * calls do nothing, auto-commit reads as true and isolation level as 0. Most metadata lookups
 * return empty arrays, while primary keys, foreign keys, statements, prepared results and result
 * sets come back as null.
 */
using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Implements the IDataAccess Object with its default base functionality.
	/// </summary>
	public abstract partial class ProxyIDataAccess : IDataAccess, ISupportClose
	{
		/// <summary>
		/// May be null; every forwarding method checks it before calling through.
		/// </summary>
		protected IDataAccess _next;
		
		/// <summary>
		/// Protected so subclasses can use it; none of the methods in this class read it.
		/// </summary>
		protected IDataConnection _connObj;

		public ProxyIDataAccess(IDataConnection connection, IDataAccess next)
		{
			_connObj = connection;
			_next = next;
		}

		public virtual bool GetAutoCommit()
		{
			// With no next link the short-circuit makes this true without any call.
			return _next == null || _next.GetAutoCommit();
		}

		public virtual void SetAutoCommit(bool commitOption)
		{
			if (_next != null)
				_next.SetAutoCommit(commitOption);
		}

		public virtual void BeginTransaction()
		{
			if (_next != null)
				_next.BeginTransaction();
		}

		public virtual void  CommitTransaction()
		{
			if (_next != null)
				_next.CommitTransaction();
		}

		public virtual void  RollbackTransaction()
		{
			if (_next != null)
				_next.RollbackTransaction();
		}

		public virtual int  GetIsolationLevel()
		{
			if (_next != null)
				return _next.GetIsolationLevel();
			return 0;
		}

		public virtual void  SetIsolationLevel(int level)
		{
			if (_next != null)
				_next.SetIsolationLevel(level);
		}

		/// <summary>
		/// Unlike the other calls this does not forward, so a Reset reaches the next link only if a
		/// subclass passes it on.
		/// </summary>
		public virtual void  Reset()
		{
		}

		public virtual CatalogInfo[] GetCatalogs()
		{
			if (_next != null)
				return _next.GetCatalogs();
			return new CatalogInfo[0];
		}

		public virtual SchemaInfo[] GetSchemas(string catalog)
		{
			if (_next != null)
				return _next.GetSchemas(catalog);
			return new SchemaInfo[0];
		}

		public virtual TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			if (_next != null)
				return _next.GetTables(catalog, schema, table, types);
			return new TableInfo[0];
		}

		public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			if (_next != null)
				return _next.GetColumns(catalog, schema, table);
			return new ColumnInfo[0];
		}

		public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			if (_next != null)
				return _next.GetIndexes(catalog, schema, table);
			return new IndexInfo[0];
		}

		public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			if (_next != null)
				return _next.GetPrimaryKeys(catalog, schema, table);
			// Returns null rather than an empty array, unlike the catalog, table and column
			// lookups above, so callers must check for null.
			return null;
		}

		public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			if (_next != null)
				return _next.GetForeignKeys(catalog, schema, table, keyType);
			return null;
		}

		public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			if (_next != null)
				return _next.GetProcedures(catalog, schema, procedure);
			return new SpInfo[0];
		}

		public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			if (_next != null)
				return _next.GetProcedureParameters(catalog, schema, procedure);
			return new SpParameterInfo[0];
		}

		public virtual IDataStatement CreateStatement(SQLQuery query)
		{
			if (_next != null)
				return _next.CreateStatement(query);
			return null;
		}

		public virtual PreparedResult PrepareQuery(IDataStatement statement)
		{
			if (_next != null)
				return _next.PrepareQuery(statement);
			return null;
		}

		public virtual IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection commandParameters, int behavior)
		{
			if (_next != null)
				return _next.ExecuteQuery(statement, commandParameters, behavior);
			return null;
		}

		public virtual void  TestConnection()
		{
			if (_next != null)
				_next.TestConnection();
		}

		public virtual void  Connect()
		{
			if (_next != null)
				_next.Connect();
		}

		public virtual void  Disconnect()
		{
			if (_next != null)
				_next.Disconnect();
		}

		public virtual IDataAccess GetNext()
		{
			return _next;
		}

		public virtual void  CancelQuery(IDataStatement statement)
		{
			if (_next != null)
				_next.CancelQuery(statement);
		}

		// This is part of the simple cascade dispose support  
		public virtual void Close()
		{
			// Close cascades only to a next link that implements ISupportClose. The is test is
			// false for null, so a missing next link, or one that does not support closing, is
			// skipped.
			if (_next is ISupportClose)
				((ISupportClose) _next).Close();
		}

    }
}
