/*
 * Contract for the low-level access layer behind a connection: it reads metadata for catalogs,
 * schemas, tables, columns, keys, indexes, procedures and functions. It turns an SQLQuery into a
 * statement that can be prepared and executed into an IResultSet. It also controls the session's
 * connection, auto-commit, transactions and isolation level.
 */
namespace EvdeFen.Sql
{
    public interface IDataAccess
    {
        IDataAccess GetNext();
        int GetIsolationLevel();
        bool GetAutoCommit();
        CatalogInfo[] GetCatalogs();
        SchemaInfo[] GetSchemas(string catalog);
        TableInfo[] GetTables(string catalog, string schema, string table, string[] types);
        ColumnInfo[] GetColumns(string catalog, string schema, string table, string column);
        PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
        ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);
        IndexInfo[] GetIndexes(string catalog, string schema, string table);
        SpInfo[] GetProcedures(string catalog, string schema, string procedure);
        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
		SpInfo[] GetFunctions(string catalog, string schema, string function);
		SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function);
        /// <summary>
        /// PrepareQuery and ExecuteQuery both take the IDataStatement this returns, so the
        /// statement is created first.
        /// </summary>
        IDataStatement CreateStatement(SQLQuery query);
        PreparedResult PrepareQuery(IDataStatement statement);
        /// <summary>
        /// Parameters and the integer behavior flag are supplied per execution, not stored on the
        /// statement.
        /// </summary>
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
        /// <summary>
        /// Takes the statement whose running query is to be cancelled.
        /// </summary>
        void CancelQuery(IDataStatement statement);
    }
}
