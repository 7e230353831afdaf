/*
 * Ends a chain of data accesses: GetNext returns null, so a walker over the chain stops here.
 * Every metadata query answers with a new empty array, while statement creation, preparation and
 * query execution return null. All connection, transaction and setting calls do nothing, so the
 * isolation level and auto-commit reported stay 0 and false whatever was set.
 */
using System;
using EvdeFen.Sql;
using System.Collections.Concurrent;

namespace SqlFunctions
{
    /// <summary>
    /// This data access is always the last element in handler chain designed to request real data provider.
    /// </summary>
    internal sealed class EmptyDataAccess : EvdeFen.Sql.IDataAccess
    {
        /// <summary>
        /// This instance is the last element in a chain. This method only returns a 'null'
        /// reference because there is no more elements to process here.
        /// </summary>
        /// <returns>
        /// null reference.
        /// </returns>
        public EvdeFen.Sql.IDataAccess GetNext()
        {
            return null;
        }

        public int GetIsolationLevel()
        {
            return 0;
        }

        public bool GetAutoCommit()
        {
            return false;
        }

        public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            // A fresh zero-length array per call lets callers loop over catalogs without a null
            // check; the other metadata getters below follow the same rule.
            return new EvdeFen.Sql.CatalogInfo[0];
        }

        public EvdeFen.Sql.SchemaInfo[] GetSchemas(String catalog)
        {
            return new EvdeFen.Sql.SchemaInfo[0];
        }

        public EvdeFen.Sql.TableInfo[] GetTables(String catalog, String schema, String table, String[] types)
        {
            return new EvdeFen.Sql.TableInfo[0];
        }

        public EvdeFen.Sql.ColumnInfo[] GetColumns(String catalog, String schema, String table)
        {
            return new EvdeFen.Sql.ColumnInfo[0];
        }

        public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table)
        {
            return new EvdeFen.Sql.PrimaryKeyInfo[0];
        }

        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int key)
        {
            return new EvdeFen.Sql.ForeignKeyInfo[0];
        }

        public EvdeFen.Sql.IndexInfo[] GetIndexes(String catalog, String schema, String table)
        {
            return new EvdeFen.Sql.IndexInfo[0];
        }

        public EvdeFen.Sql.SpInfo[] GetProcedures(String catalog, String schema, String procedure)
        {
            return new EvdeFen.Sql.SpInfo[0];
        }

        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure)
        {
            return new EvdeFen.Sql.SpParameterInfo[0];
        }

        public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query)
        {
            // Null rather than a statement; PrepareQuery and ExecuteQuery here also answer null,
            // so a caller feeding one into the next gets null at each step.
            return null;
        }

        public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement stmt)
        {
            return null;
        }

        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int behavior)
        {
            // Returns null, not an empty result set; callers must test for null before reading
            // rows.
            return null;
        }

        /// <summary>
        /// Connection calls succeed without doing anything, so a connection test against this
        /// access never throws.
        /// </summary>
        public void TestConnection()
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The flag is discarded; GetAutoCommit keeps returning false.
        /// </summary>
        public void SetAutoCommit(bool autocommit)
        {
        }

        public void BeginTransaction()
        {
        }

        public void CommitTransaction()
        {
        }

        public void RollbackTransaction()
        {
        }

        /// <summary>
        /// The level is discarded; GetIsolationLevel keeps returning 0.
        /// </summary>
        public void SetIsolationLevel(int level)
        {
        }

        public void CancelQuery(EvdeFen.Sql.IDataStatement stmt)
        {
        }
    }
}
