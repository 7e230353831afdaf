/*
 * Wraps an IDataAccess so that a failed call can move to another cluster server and run once more.
 * Most operations follow one pattern: when a ClusterDataConnection is present, the call goes to
 * inner, and if it throws, connection.ShouldFailover is asked. ShouldFailover may probe other
 * servers through inner.TestConnection and change the server in use. When it returns true, inner
 * is disconnected, connected again and the call repeated once, and any error from that retry
 * reaches the caller; when it returns false, the original error is rethrown. Without a connection,
 * every call goes straight to inner.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;

namespace DataAccess
{
    internal partial class FailoverDataAccess : IDataAccess, IRelationalDataAccess, IRefresher
    {
        /// <summary>
        /// The wrapped access object. It is also the object ShouldFailover probes when it looks for
        /// a new server.
        /// </summary>
        private IDataAccess inner;
        private ClusterDataConnection connection;
        /// <summary>
        /// When set, Refresh releases it unless a switch to another server is made.
        /// </summary>
        private IDisposable2 disposable;

        /// <summary>
        /// Reports the connection as lost by passing a new ContextualException to ShouldFailover,
        /// which in a cluster makes it search for another server. disposable is released only when
        /// no switch happens, and a release error is logged at level 2 and not thrown. With
        /// disposable null, nothing happens.
        /// </summary>
        public void Refresh() {
            if (this.disposable != null) {
                ContextualException e = new ContextualException("ClusterConnection", "Connection disconnected, reason: fireUnavailable");
                if (!this.connection.ShouldFailover(e, this.inner)) {
                    try {
                        this.disposable.Release();
                    } catch (Exception th) {
                        if (this.connection.GetLogger() != null) {
                            this.connection.GetLogger().Log(2, "[ClusterDataContext]", "Failed to disconnect the DataConnection, error: " + StringUtil.sw(th));
                        }
                    }
                }
            }
        }

        public IDataAccess GetNext()
        {
            return this.inner;
        }

        /// <summary>
        /// Returns null when inner does not implement IRelationalDataAccess, both on the first try
        /// and after a failover. The type test sits inside the try, so it runs again after the
        /// reconnect.
        /// </summary>
        public IResultSet GetRelationalCatalogs(string table)
        {
            if (connection != null) {
                try {
                    if ((this.inner is IRelationalDataAccess)) {
                        return ((IRelationalDataAccess) this.inner).GetRelationalCatalogs(table);
                    }
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        if ((this.inner is IRelationalDataAccess)) {
                            return ((IRelationalDataAccess) this.inner).GetRelationalCatalogs(table);
                        }
                    } else {
                        throw;
                    }
                }
            } else if ((this.inner is IRelationalDataAccess)) {
                return ((IRelationalDataAccess) this.inner).GetRelationalCatalogs(table);
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern and the same null result as GetRelationalCatalogs.
        /// </summary>
        public IResultSet GetRelationalUsers(string table)
        {
            if (connection != null) {
                try {
                    if ((this.inner is IRelationalDataAccess)) {
                        return ((IRelationalDataAccess) this.inner).GetRelationalUsers(table);
                    }
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        if ((this.inner is IRelationalDataAccess)) {
                            return ((IRelationalDataAccess) this.inner).GetRelationalUsers(table);
                        }
                    } else {
                        throw;
                    }
                }
            } else if ((this.inner is IRelationalDataAccess)) {
                return ((IRelationalDataAccess) this.inner).GetRelationalUsers(table);
            }
            return null;
        }

        /// <summary>
        /// Has no failover handling: errors go straight to the caller, and a non-relational inner
        /// is ignored.
        /// </summary>
        public void ChangeCatalog(string catalog)
        {
            if ((this.inner is IRelationalDataAccess)) {
                ((IRelationalDataAccess) this.inner).ChangeCatalog(catalog);
            }
        }

        /// <summary>
        /// After a failover, the returned level is read from the reconnected inner.
        /// </summary>
        public int GetIsolationLevel()
        {
            if (connection != null) {
                try {
                    return this.inner.GetIsolationLevel();
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetIsolationLevel();
                    }
                    throw;
                }
            } else {
                return this.inner.GetIsolationLevel();
            }
        }

        /// <summary>
        /// After a failover, the value comes from the reconnected inner, not from the session that
        /// failed.
        /// </summary>
        public bool GetAutoCommit()
        {
            if (connection != null) {
                try {
                    return this.inner.GetAutoCommit();
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetAutoCommit();
                    }
                    throw;
                }
            } else {
                return this.inner.GetAutoCommit();
            }
        }

        public CatalogInfo[] GetCatalogs()
        {
            if (connection != null) {
                try {
                    return this.inner.GetCatalogs();
                } catch (Exception currException) {
                    if (this.connection.ShouldFailover(currException, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetCatalogs();
                    }
                    throw;
                }
            } else {
                return this.inner.GetCatalogs();
            }
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            if (connection != null) {
                try {
                    return this.inner.GetSchemas(catalog);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetSchemas(catalog);
                    }
                    throw;
                }
            } else {
                return this.inner.GetSchemas(catalog);
            }
        }

        /// <summary>
        /// The same four arguments, types included, are passed unchanged to the retry.
        /// </summary>
        public TableInfo[] GetTables(string catalog, string schemaPattern, string tableNamePattern, string[] types)
        {
            if (connection != null) {
                try {
                    return this.inner.GetTables(catalog, schemaPattern, tableNamePattern, types);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetTables(catalog, schemaPattern, tableNamePattern, types);
                    }
                    throw;
                }
            } else {
                return this.inner.GetTables(catalog, schemaPattern, tableNamePattern, types);
            }
        }

        public ColumnInfo[] GetColumns(string catalog, string schemaPattern, string tableNamePattern, string columnName)
        {
            if (connection != null) {
                try {
                    return this.inner.GetColumns(catalog, schemaPattern, tableNamePattern, columnName);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetColumns(catalog, schemaPattern, tableNamePattern, columnName);
                    }
                    throw;
                }
            } else {
                return this.inner.GetColumns(catalog, schemaPattern, tableNamePattern, columnName);
            }
        }

        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schemaPattern, string tableNamePattern)
        {
            if (connection != null) {
                try {
                    return this.inner.GetPrimaryKeys(catalog, schemaPattern, tableNamePattern);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetPrimaryKeys(catalog, schemaPattern, tableNamePattern);
                    }
                    throw;
                }
            } else {
                return this.inner.GetPrimaryKeys(catalog, schemaPattern, tableNamePattern);
            }
        }

        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schemaPattern, string tableNamePattern, int keyType)
        {
            if (connection != null) {
                try {
                    return this.inner.GetForeignKeys(catalog, schemaPattern, tableNamePattern, keyType);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetForeignKeys(catalog, schemaPattern, tableNamePattern, keyType);
                    }
                    throw;
                }
            } else {
                return this.inner.GetForeignKeys(catalog, schemaPattern, tableNamePattern, keyType);
            }
        }

        public IndexInfo[] GetIndexes(string schemaPattern, string cursorName, string tableName)
        {
            if (connection != null) {
                try {
                    return this.inner.GetIndexes(schemaPattern, cursorName, tableName);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetIndexes(schemaPattern, cursorName, tableName);
                    }
                    throw;
                }
            } else {
                return this.inner.GetIndexes(schemaPattern, cursorName, tableName);
            }
        }

        public SpInfo[] GetProcedures(string catalog, string schemaPattern, string procedureName)
        {
            if (connection != null) {
                try {
                    return this.inner.GetProcedures(catalog, schemaPattern, procedureName);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetProcedures(catalog, schemaPattern, procedureName);
                    }
                    throw;
                }
            } else {
                return this.inner.GetProcedures(catalog, schemaPattern, procedureName);
            }
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schemaPattern, string procedureNamePattern)
        {
            if (connection != null) {
                try {
                    return this.inner.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
                    }
                    throw;
                }
            } else {
                return this.inner.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
            }
        }

        /// <summary>
        /// This checks the inner object, not the connection, and returns null when the inner object
        /// is missing. If the connection is null, a failure here goes straight to the caller.
        /// </summary>
        public IDataStatement CreateStatement(SQLQuery sqlQuery)
        {
            if (this.inner != null) {
                try {
                    return this.inner.CreateStatement(sqlQuery);
                } catch (Exception exc) {
                    if (this.connection != null && this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        return this.inner.CreateStatement(sqlQuery);
                    }
                    throw;
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// After the reconnect, dataStatement is closed and a new statement for its query is built
        /// through this.CreateStatement, which has its own failover handling. The prepare is then
        /// repeated on that new statement.
        /// </summary>
        public PreparedResult PrepareQuery(IDataStatement dataStatement)
        {
            if (connection != null) {
                try {
                    return this.inner.PrepareQuery(dataStatement);
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        dataStatement.Close();
                        dataStatement = CreateStatement(dataStatement.GetQuery());
                        return this.inner.PrepareQuery(dataStatement);
                    }
                    throw;
                }
            } else {
                return this.inner.PrepareQuery(dataStatement);
            }
        }

        /// <summary>
        /// Replaces the statement the same way as PrepareQuery; the parameter collection and i2 go
        /// to the retry unchanged.
        /// </summary>
        public IResultSet ExecuteQuery(IDataStatement dataStatement, QueryParameterCollection queryParameterCollection, int i2)
        {
            if (connection != null) {
                try {
                    return this.inner.ExecuteQuery(dataStatement, queryParameterCollection, i2);
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        dataStatement.Close();
                        dataStatement = CreateStatement(dataStatement.GetQuery());
                        return this.inner.ExecuteQuery(dataStatement, queryParameterCollection, i2);
                    }
                    throw;
                }
            } else {
                return this.inner.ExecuteQuery(dataStatement, queryParameterCollection, i2);
            }
        }

        /// <summary>
        /// After a switch, inner is disconnected and tested again without an explicit Connect.
        /// Whatever inner.TestConnection does from a disconnected state decides the outcome.
        /// </summary>
        public void TestConnection()
        {
            if (connection != null) {
                try {
                    this.inner.TestConnection();
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.TestConnection();
                    } else {
                        throw;
                    }
                }
            } else {
                this.inner.TestConnection();
            }
        }

        /// <summary>
        /// If the first connect fails and ShouldFailover returns true, inner is disconnected before
        /// the second connect. An error from that second connect reaches the caller.
        /// </summary>
        public void Connect()
        {
            if (connection != null) {
                try {
                    this.inner.Connect();
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                    } else {
                        throw;
                    }
                }
            } else {
                this.inner.Connect();
            }
        }

        /// <summary>
        /// Disconnect is never retried and does nothing when inner is null.
        /// </summary>
        public void Disconnect()
        {
            if (this.inner != null) {
                this.inner.Disconnect();
            }
        }

        /// <summary>
        /// Without a cluster connection, Reset passes straight through.
        /// </summary>
        public void Reset()
        {
            if (connection != null) {
                try {
                    if (this.inner != null) {
                        this.inner.Reset();
                    }
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        // The retry calls Reset after reconnecting.
                        this.inner.Connect();
                        this.inner.Reset();
                    } else {
                        throw;
                    }
                }
            } else if (this.inner != null) {
                this.inner.Reset();
            }
        }

        public void SetAutoCommit(bool b)
        {
            if (connection != null) {
                try {
                    this.inner.SetAutoCommit(b);
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        this.inner.SetAutoCommit(b);
                    } else {
                        throw;
                    }
                }
            } else {
                this.inner.SetAutoCommit(b);
            }
        }

        /// <summary>
        /// A begin is repeated once after a failover, unlike the commit below.
        /// </summary>
        public void BeginTransaction()
        {
            if (connection != null) {
                try {
                    this.inner.BeginTransaction();
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        this.inner.BeginTransaction();
                    } else {
                        throw;
                    }
                }
            } else {
                this.inner.BeginTransaction();
            }
        }

        public void CommitTransaction()
        {
            if (connection != null) {
                try {
                    // A commit is not retried on another server: a fresh session holds none of the
                    // work from before the failover, so the error goes to the caller.
                    this.inner.CommitTransaction();
                } catch (Exception e) {
                    // When a switch is made, inner is reconnected before the original error is
                    // rethrown.
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                    }
                    throw;
                }
            } else {
                this.inner.CommitTransaction();
            }
        }

        /// <summary>
        /// Unlike the commit, a rollback is repeated once on the reconnected inner.
        /// </summary>
        public void RollbackTransaction()
        {
            if (connection != null) {
                try {
                    this.inner.RollbackTransaction();
                } catch (Exception e) {
                    if (this.connection.ShouldFailover(e, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        this.inner.RollbackTransaction();
                    } else {
                        throw;
                    }
                }
            } else {
                this.inner.RollbackTransaction();
            }
        }

        public void SetIsolationLevel(int i2)
        {
            if (connection != null) {
                try {
                    this.inner.SetIsolationLevel(i2);
                } catch (Exception exc) {
                    if (this.connection.ShouldFailover(exc, this.inner)) {
                        this.inner.Disconnect();
                        this.inner.Connect();
                        this.inner.SetIsolationLevel(i2);
                    } else {
                        throw;
                    }
                }
            } else {
                this.inner.SetIsolationLevel(i2);
            }
        }

        /// <summary>
        /// The retry cancels through the same dataStatement that was passed in; unlike
        /// ExecuteQuery, it is not recreated.
        /// </summary>
        public void CancelQuery(IDataStatement dataStatement)
        {
            if (connection != null) {
                try {
                    this.inner.CancelQuery(dataStatement);
                } catch (Exception e) {
                    if (!this.connection.ShouldFailover(e, this.inner)) {
                        throw;
                    }
                    this.inner.Disconnect();
                    this.inner.Connect();
                    this.inner.CancelQuery(dataStatement);
                }
            } else {
                this.inner.CancelQuery(dataStatement);
            }
        }
    }
}
