using EvdeFen.Sql;


namespace ODataProvider
{
    /// <summary>
    /// Class that provides access to data stored in a specific data source.
    /// </summary>
    internal sealed partial class DelegatingDataAccess : OAuthManager, EvdeFen.Sql.IDataAccess
    {
        /// <summary>
        /// Depth of TestConnection retries on the current thread; a retry is made only at depth 0.
        /// </summary>
        [System.ThreadStatic]
        private static int TestRetryDepth;

        #region Implementation of interface IDataAccess

        /// <summary>
        /// Gets the current auto-commit state.
        /// </summary>
        /// <returns>True if auto-commit mode is on, false otherwise.</returns>
        public bool GetAutoCommit()
        {
            if (NextAccess != null)
            {
                return NextAccess.GetAutoCommit();
            }
            // Reads without a next layer throw "Feature is not supported", while setters and
            // transaction calls do nothing.
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Configures the auto-commit behavior.<para/>
        /// True - The data source is to commit each individual SQL statement as it completes.
        /// False - The driver will begin transactions and the transactions must terminated explicitly.<para/>
        /// </summary>
        /// <param name="useAutoCommit">A boolean that determines whether to put the driver in auto-commit mode.</param>
        public void SetAutoCommit(bool useAutoCommit)
        {
            if (NextAccess != null)
            {
                NextAccess.SetAutoCommit(useAutoCommit);
            }
        }

        /// <summary>
        /// Begins a new transaction.
        /// </summary>
        public void BeginTransaction()
        {
            if (NextAccess != null)
            {
                NextAccess.BeginTransaction();
            }
        }

        /// <summary>
        /// Commits the current batch.
        /// </summary>
        public void CommitTransaction()
        {
            if (NextAccess != null)
            {
                NextAccess.CommitTransaction();
            }
        }

        public void RollbackTransaction()
        {
            if (NextAccess != null)
            {
                NextAccess.RollbackTransaction();
            }
        }

        public EvdeFen.Sql.IDataAccess GetNext()
        {
            return NextAccess;
        }

        /// <summary>
        /// Reads the isolation level of the transaction currently being processed.
        /// </summary>
        /// <returns>Transaction Isolation Level attribute.<para/>
        /// Can have the following values:<para/>
        /// 0 - Isolation level cannot be specified.<para/>
        /// 1 - Dirty reads, non repeatable reads and phantom reads can occur.<para/>
        /// 2 - Dirty reads are prevented; non repeatable reads and phantom reads can occur.<para/>
        /// 3 - Dirty reads and non repeatable reads are prevented; phantom reads can occur.<para/>
        /// 4 - Dirty reads, non repeatable reads and phantom reads are prevented.
        /// </returns>
        public int GetIsolationLevel()
        {
            if (NextAccess != null)
            {
                return NextAccess.GetIsolationLevel();
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Specifies the isolation level for the transaction.<para/>
        /// 0 - Isolation level cannot be specified.<para/>
        /// 1 - Dirty reads, non repeatable reads and phantom reads can occur.<para/>
        /// 2 - Dirty reads are prevented; non repeatable reads and phantom reads can occur.<para/>
        /// 3 - Dirty reads and non repeatable reads are prevented; phantom reads can occur.<para/>
        /// 4 - Dirty reads, non repeatable reads and phantom reads are prevented.<para/>
        /// </summary>
        /// <param name="requestedLevel">The transaction level.</param>
        public void SetIsolationLevel(int requestedLevel)
        {
            if (NextAccess != null)
            {
                NextAccess.SetIsolationLevel(requestedLevel);
            }
        }

        /// <summary>
        /// Cancels the currently executing query on the specified database statement object if the Database supports cancellation. 
        /// </summary>
        /// <param name="stmt">Database Statement object associated with a running query</param>
        public void CancelQuery(EvdeFen.Sql.IDataStatement stmt)
        {
            if (NextAccess != null)
            {
                NextAccess.CancelQuery(stmt);
            }
        }

        /// <summary>
        /// Executes a command to reset a session to its default settings.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Gets any catalogs accessible using the current connection.
        /// </summary>
        /// <returns>A DataTable containing information about the available catalogs.</returns>
        public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            if (NextAccess != null)
            {
                return NextAccess.GetCatalogs();
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets any database schemas accessible using the current connection.
        /// </summary>
        /// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <returns>A DataTable with information about the available schemas.</returns>
        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetSchemas(catalog);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets any tables accessible using the current connection.
        /// </summary>
        /// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="tableName">The table name to use to filter tables to retrieve or NULL (or empty) for all.</param>
        /// <param name="tableType">The table type to use to filter tables to retrieve or NULL (or empty) for all types.</param>
        /// <returns>A DataTable with information about the available tables.</returns>
        public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schemaName, string tableName, string[] tableType)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetTables(catalog, schemaName, tableName, tableType);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets the columns of a table.
        /// </summary>
        /// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="tableName">The table name to use to filter tables to retrieve.</param>
        /// <param name="columnName">The column name to use to filter columns to retrieve or NULL (or empty) for all.</param>
        /// <returns>A DataTable with information about the available columns.</returns>
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schemaName, string tableName, string columnName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetColumns(catalog, schemaName, tableName, columnName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets the primary keys of a table.
        /// </summary>
        /// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="tableName">The table name to use to filter tables to retrieve.</param>
        /// <returns>A DataTable with information about the available primary keys.</returns>
        public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schemaName, string tableName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetPrimaryKeys(catalog, schemaName, tableName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets the foreign keys of a table.
        /// </summary>
        /// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="tableName">The table name to use to filter tables to retrieve.</param>
        /// <param name="type">The kind of foreign keys to retrieve.</param>
        /// <returns>A DataTable with information about the available foreign keys.</returns>
        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schemaName, string tableName, int type)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetForeignKeys(catalog, schemaName, tableName, type);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets the indexes of a table.
        /// </summary>
        /// <param name="catalog">The catalog name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="schemaName">The schema name to use to filter databases to retrieve or NULL (or empty) for all.</param>
        /// <param name="tableName">The table name to use to filter tables to retrieve.</param>
        /// <returns>A DataTable with information about the available indexes.</returns>
        public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schemaName, string tableName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetIndexes(catalog, schemaName, tableName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets any procedures accessible within the specific connection.
        /// </summary>
        /// <param name="catalog">A string containing the needed catalog or NULL (or empty) for any catalog.</param>
        /// <param name="schemaName">A string containing a database schema name to use to filter stored procedures to retrieve or NULL (or empty) for all.</param>
        /// <param name="procName">A string containing the Stored Procedure to retrieve or NULL (or empty) for all.</param>
        /// <returns>A DataTable object containing information about the available procedures.</returns>
        public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schemaName, string procName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetProcedures(catalog, schemaName, procName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Obtains information about any existing parameters within any given stored procedure, within the specific connection.
        /// </summary>
        /// <param name="catalog">The catalog the stored procedure resides in.</param>
        /// <param name="schemaName">The database schema the stored procedure resides in.</param>
        /// <param name="procName">The stored procedure or NULL or empty if there are none.</param>
        /// <returns>A DataTable object containing parameter information for the requested procedure.</returns>
        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schemaName, string procName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetProcedureParameters(catalog, schemaName, procName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Gets any Stored Functions accessible within the specific connection.
        /// </summary>
        /// <param name="catalog">A string containing the needed catalog or NULL (or empty) for any catalog.</param>
        /// <param name="schemaName">A string containing a database schema name to use to filter Stored Functions to retrieve or NULL (or empty) for all.</param>
        /// <param name="procName">A string containing the Stored Function to retrieve or NULL (or empty) for all.</param>
        /// <returns>A DataTable object containing information about the available Stored Functions.</returns>
        public EvdeFen.Sql.SpInfo[] GetFunctions(string catalog, string schemaName, string procName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetFunctions(catalog, schemaName, procName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Obtains information about any existing parameters within any given Function, within the specific connection.
        /// </summary>
        /// <param name="catalog">The catalog the stored function resides in.</param>
        /// <param name="schemaName">The database schema the stored function resides in.</param>
        /// <param name="procName">The stored function or NULL or empty if there are none.</param>
        /// <returns>A DataTable object containing parameter information for the requested Function.</returns>
        public EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters(string catalog, string schemaName, string procName)
        {
            if (NextAccess != null)
            {
                return NextAccess.GetFunctionParameters(catalog, schemaName, procName);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Creates a IDataStatement instance for this specific connection, used for Query execution.
        /// </summary>
        /// <param name="query">The Query from which to execute.</param>
        /// <returns>An ADataStatement instance.</returns>
        public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query)
        {
            if (NextAccess != null)
            {
                return NextAccess.CreateStatement(query);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Prepares any given Data Statement object and returns a PreparedResult object which holds metadata about the result-set.
        /// </summary>
        /// <param name="stmt">The Statement to prepare.</param>
        /// <returns>A PreparedResult which holds information about the query.</returns>
        public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement stmt)
        {
            if (NextAccess != null)
            {
                return NextAccess.PrepareQuery(stmt);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Executes any given statement and returns an IResultSet object which holds data about the result-set.
        /// </summary>
        /// <param name="stmt">The Statement to execute.</param>
        /// <param name="parameters">Any Parameters to use</param>
        /// <param name="maxRows">The maximum number of rows to return</param>
        /// <returns>A ADataReader which contains the query data.</returns>
        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int maxRows)
        {
            if (NextAccess != null)
            {
                return NextAccess.ExecuteQuery(stmt, parameters, maxRows);
            }
            throw new ConnectorException("", ErrorFactory.Format("Feature is not supported."));
        }

        /// <summary>
        /// Tests the connection and checks validity of the connection parameters specified.
        /// </summary>
        public void TestConnection()
        {
            // Unlike the other calls, TestConnection authenticates first and retries on error.
            this.AuthenticateWith(ConnectionStage.Query);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.TestConnection();
                }
            }
            catch (ConnectorException err)
            {
                // The retry covers a ConcurrencyException when the initiate mode is not 0. The
                // expiry span is set to one second to force a new token, and the retry is made
                // once, so a source that keeps failing gets the error.
                if (StringUtil.IsCausedBy(err, typeof(ConcurrencyException)) && this.GetInitiateMode() != 0 && TestRetryDepth == 0)
                {
                    // If you get a token error, update token and then resend post.
                    Connection.SetConnectionProperty("oauthexpiresin", "1");
                    TestRetryDepth++;
                    try
                    {
                        this.TestConnection();
                    }
                    finally
                    {
                        TestRetryDepth--;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Opens the database connection and performs user specified actions, depending on the connection property settings.
        /// </summary>
        public void Connect()
        {
            // Authentication runs before the next layer connects. There is no retry here.
            this.Authenticate();
            if (NextAccess != null)
            {
                NextAccess.Connect();
            }
        }

        /// <summary>
        /// Disconnects the driver from the data source, releasing any held resources.
        /// </summary>
        public void Disconnect()
        {
            if (NextAccess != null)
            {
                NextAccess.Disconnect();
            }
        }
        #endregion
    }
}
