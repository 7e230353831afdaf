/*
 * The statement methods fit together by type: CreateStatement turns an SQLQuery into an
 * IDataStatement, and PrepareQuery and ExecuteQuery both take that statement. ExecuteQuery also
 * takes a parameter collection and an integer behavior, and returns an IResultSet. CancelQuery
 * takes the same statement object. Catalog, schema, table, column, key, index and procedure
 * lookups return arrays of info objects. Auto-commit, isolation level and explicit begin, commit
 * and rollback cover transactions, and GetNext returns another IDataAccess.
 */
namespace EvdeFen.Sql
{
	/// <summary>
	/// Low level access to a data source: metadata, statements, queries and transactions.
	/// </summary>
	public partial interface IDataAccess
	{
		IDataAccess GetNext();
		int GetIsolationLevel();
		bool GetAutoCommit();
		CatalogInfo[] GetCatalogs();
		SchemaInfo[] GetSchemas(string catalog);
		TableInfo[] GetTables(string catalog, string schema, string table, string[] types);
		ColumnInfo[] GetColumns(string catalog, string schema, string table);
		PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
		ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);
		IndexInfo[] GetIndexes(string catalog, string schema, string table);
		SpInfo[] GetProcedures(string catalog, string schema, string procedure);
		SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
		IDataStatement CreateStatement(SQLQuery query);
		PreparedResult PrepareQuery(IDataStatement statement);
		IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection commandParameters, int behavior);
		void TestConnection();
		void Connect();
		void Disconnect();
		void Reset();
		void SetAutoCommit(bool commitOption);
		void BeginTransaction();
		void CommitTransaction();
		void RollbackTransaction();
		void SetIsolationLevel(int level);
		void CancelQuery(IDataStatement statement);
	}
}
