// PSj, the operation that TypeResolver registers for
// MELMETRO.COREOPS.CLEARMETADATACACHE, whose readable twin, at the same place of 087 and 088, is CacheTableCleaner
// (088's src/CacheTableCleaner.cs), under this driver's names: the connection's cache data access (GetTransaction, as
// QueryCommandBase opens it), the input's CacheType and Name (pp), the metadata cache's log module (vc, as
// CachedMetadataProxy logs the MetaCache).
using System;
using System.Data;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>Clears the cached metadata tables: ALL (or none given) the tables, procedures, columns and parameters;
    /// TABLES, PROCEDURES; TABLECOLUMNS and PROCEDUREPARAMETERS the rows of one Name, or the whole table without one. A
    /// table that is not there is skipped and a failed drop or delete only logged; another CacheType does nothing.</summary>
    internal sealed class PSj : CommandBase {
        private ODataConnection2 connection;

        public void Execute(IStreamContext context) {
            string type = context.pp("CacheType");
            connection = (ODataConnection2)context.DV("connection");
            IDataAccess dataAccess;
            try {
                dataAccess = connection.GetTransaction(false);
            } catch (Exception ex) {
                throw new ConnectorException("", StringUtil.CJ(ex), ex);
            }
            if (StringUtil.TL("ALL", type) || StringUtil.Nm(type)) {
                DeleteTable(dataAccess, "sys_tables");
                DeleteTable(dataAccess, "sys_sps");
                DeleteTable(dataAccess, "sys_tablecolumns");
                DeleteTable(dataAccess, "sys_spparams");
            } else if (StringUtil.TL("TABLES", type)) {
                DeleteTable(dataAccess, "sys_tables");
            } else if (StringUtil.TL("PROCEDURES", type)) {
                DeleteTable(dataAccess, "sys_sps");
            } else if (StringUtil.TL("TABLECOLUMNS", type)) {
                string tableName = context.pp("Name");
                if (StringUtil.Nm(tableName)) {
                    DeleteTable(dataAccess, "sys_tablecolumns");
                } else {
                    DeleteRows(dataAccess, "sys_tablecolumns", "TableName", tableName);
                }
            } else if (StringUtil.TL("PROCEDUREPARAMETERS", type)) {
                string procedureName = context.pp("Name");
                if (StringUtil.Nm(procedureName)) {
                    DeleteTable(dataAccess, "sys_spparams");
                } else {
                    DeleteRows(dataAccess, "sys_spparams", "ProcedureName", procedureName);
                }
            }
        }

        private void DeleteRows(IDataAccess dataAccess, string table, string condColumn, string condValue) {
            if (!SqlTableHelper2.TableExists(dataAccess, new SqlTable(table))) return;
            StringBuilder sb = new StringBuilder();
            QueryParameterCollection parameters = new QueryParameterCollection();
            sb.Append("DELETE FROM [").Append(table).Append("]");
            if (!StringUtil.Nm(condColumn) && !StringUtil.Nm(condValue)) {
                sb.Append(" WHERE ").Append("[").Append(condColumn).Append("] = @p1");
                parameters.Add(new QueryParameter("p1", (int)DbType.String, condValue));
            }
            Run(dataAccess, sb.ToString(), parameters, table, "Cleared the cache table '{0}'.", "Unable to delete rows from the cache table '{0}'. Query:'{1}', Error: '{2}'");
        }

        private void DeleteTable(IDataAccess dataAccess, string table) {
            if (!SqlTableHelper2.TableExists(dataAccess, new SqlTable(table))) return;
            // IF EXISTS covers a table that goes between the check and the drop.
            Run(dataAccess, "DROP TABLE IF EXISTS [" + table + "]", new QueryParameterCollection(), table, "Dropped the cache table '{0}'.", "Unable to drop the cache table '{0}'. Query:'{1}', Error: '{2}'");
        }

        private void Run(IDataAccess dataAccess, string sql, QueryParameterCollection parameters, string table, string done, string failed) {
            IResultSet resultSet = null;
            IDataStatement statement = null;
            try {
                statement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                resultSet = dataAccess.ExecuteQuery(statement, parameters, 0);
                connection.ExecuteWithArgs(3, LogModules.vc, done, table);
            } catch (Exception exc) {
                connection.ExecuteWithArgs(1, LogModules.vc, failed, table, sql, StringUtil.CJ(exc));
            } finally {
                if (resultSet != null) {
                    try { resultSet.Close(); } catch (Exception) { }
                }
                if (statement != null) {
                    try { statement.Close(); } catch (Exception) { }
                }
            }
        }
    }
}
