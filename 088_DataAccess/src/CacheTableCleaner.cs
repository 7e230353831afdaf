/*
 * Removes cached metadata tables through a session opened from the connection found in a
 * CacheContext. ClearCacheTables reads the requested cache type and, for each table it picks,
 * either drops the whole table with DeleteTable or deletes matching rows with DeleteRows. Both
 * helpers first ask TableExists and skip a table it reports missing. ClearCacheTables sets the
 * connection and logger fields, and the two helpers read them, so they depend on it having run
 * first. A failed drop or delete is logged and not thrown.
 */
using System;
using System.Data;
using System.Text;
using System.Linq;
using EvdeFen.Sql;

namespace DataAccess {
	internal sealed partial class CacheTableCleaner : CacheHandlerBase {
		private ProviderConnection connection;
		private ILogger logger;

		public string GetTypeName() {
			return null;
		}

		/// <summary>
		/// Only opening the session can throw out of this method; that failure is rethrown as a
		/// ProviderException carrying the original as its inner exception. A type that matches none
		/// of the branches deletes nothing.
		/// </summary>
		public void ClearCacheTables(CacheContext context) {
			string type = context.dN("CacheType");
			connection = (ProviderConnection) context.dH("connection");
			logger = connection.GetLogger();

			IDataAccess dataAccess;
			try {
				dataAccess = connection.CreateSession(false);
			} catch (Exception ex) {
				throw new ProviderException("", StringUtil.sw(ex), ex);
			}

			// An empty or missing type counts the same as ALL, so all four cache tables are
			// dropped.
			if (StringUtil.Iq("ALL", type) || StringUtil.IsNullOrEmpty(type)) {
				DeleteTable(dataAccess, "sys_tables");
				DeleteTable(dataAccess, "sys_sps");
				DeleteTable(dataAccess, "sys_tablecolumns");
				DeleteTable(dataAccess, "sys_spparams");
			} else if (StringUtil.Iq("TABLES", type)) {
				DeleteTable(dataAccess, "sys_tables");
			} else if (StringUtil.Iq("PROCEDURES", type)) {
				DeleteTable(dataAccess, "sys_sps");
			} else if (StringUtil.Iq("TABLECOLUMNS", type)) {
				// With a Name, only the rows for that table are removed; without one, the whole
				// column cache table is dropped.
				string tableName = context.dN("Name");
				if (StringUtil.IsNullOrEmpty(tableName)) {
					DeleteTable(dataAccess, "sys_tablecolumns");
				} else {
					DeleteRows(dataAccess, "sys_tablecolumns", "TableName", tableName);
				}
			} else if (StringUtil.Iq("PROCEDUREPARAMETERS", type)) {
				string procedureName = context.dN("Name");
				if (StringUtil.IsNullOrEmpty(procedureName)) {
					DeleteTable(dataAccess, "sys_spparams");
				} else {
					DeleteRows(dataAccess, "sys_spparams", "ProcedureName", procedureName);
				}
			}
		}

		/// <summary>
		/// A table counts as existing only if GetColumns returns at least one column. Any exception
		/// also gives false, so a failed lookup and a missing table both make the callers skip the
		/// table.
		/// </summary>
		private bool TableExists(IDataAccess dataAccess, string table) {
			try {
				ColumnInfo[] columns = dataAccess.GetColumns(null, null, table, null);
				return columns != null && columns.Length > 0;
			} catch (Exception) {
				return false;
			}
		}

		private void DeleteRows(IDataAccess dataAccess, string table, string condColumn, string condValue) {
			if (!TableExists(dataAccess, table)) return;

			IResultSet resultSet = null;
			IDataStatement statement = null;

			StringBuilder sb = new StringBuilder();
			try {
				QueryParameterCollection parameters = new QueryParameterCollection();
				sb.Append("DELETE FROM [").Append(table).Append("]");
				// If either the column or the value is empty, no WHERE clause is added and every
				// row in the table is deleted. The value is bound as parameter p1 instead of being
				// written into the text, while the table and column names go between brackets
				// exactly as given.
				if (!StringUtil.IsNullOrEmpty(condColumn) && !StringUtil.IsNullOrEmpty(condValue)) {
					sb.Append(" WHERE ").Append("[").Append(condColumn).Append("] = @p1");
					parameters.Add(new QueryParameter("p1", (int)DbType.String, condValue));
				}
				statement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sb.ToString()), 1));
				resultSet = dataAccess.ExecuteQuery(statement, parameters, 0);

				if (logger != null) {
					logger.Log(3, LogEntry2.MetaCache.WithChannel(connection.ii()), "Cleared the cache table '{0}'.", new Object[]{table});
				}
			} catch (Exception exc) {
				if (logger != null) {
					logger.Log(1, LogEntry2.MetaCache.WithChannel(connection.ii()), "Unable to delete rows from the cache table '{0}'. Query:'{1}', Error: '{2}'", new Object[]{table, sb.ToString(), StringUtil.sw(exc)});
				}
			} finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (Exception) {
					}
				}
				if (statement != null) {
					try {
						statement.Close();
					} catch (Exception) {
					}
				}
			}
		}

		private void DeleteTable(IDataAccess dataAccess, string table) {
			if (!TableExists(dataAccess, table)) return;

			IResultSet resultSet = null;
			IDataStatement statement = null;

			StringBuilder sb = new StringBuilder();
			try {
				QueryParameterCollection parameters = new QueryParameterCollection();
				// The drop runs with an empty parameter collection, and its success is logged at
				// level 3.
				sb.Append("DROP TABLE IF EXISTS [").Append(table).Append("]");
				statement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sb.ToString()), 1));
				resultSet = dataAccess.ExecuteQuery(statement, parameters, 0);

				if (logger != null) {
					logger.Log(3, LogEntry2.MetaCache.WithChannel(connection.ii()), "Dropped the cache table '{0}'.", new Object[]{table});
				}
			} catch (Exception exc) {
				if (logger != null) {
					logger.Log(1, LogEntry2.MetaCache.WithChannel(connection.ii()), "Unable to drop the cache table '{0}'. Query:'{1}', Error: '{2}'", new Object[]{table, sb.ToString(), StringUtil.sw(exc)});
				}
			} finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (Exception) {
					}
				}
				if (statement != null) {
					try {
						statement.Close();
					} catch (Exception) {
					}
				}
			}
		}
	}
}
