namespace SqlFunctions {
  /// <summary>
  /// A runner for handling the CACHE TABLE statement.
  /// </summary>
  internal class CacheTableStatement : SqlStatementExecutor {
    /// <summary>
    /// Validates the statement.
    /// </summary>
    protected internal override void BeforePrepare() {
      base.BeforePrepare();
      // The check runs only after initialization, and only when the connection does not allow
      // CACHE.
      if (this.IsInitialized && !this.Connection.CL(CacheOperations.CacheFlag)) {
        throw ErrorFactory2.d("CacheTableStatement", "The provider does not allow the \"{0}\" operation.", new object[]{
          "CACHE"
        });
      }
    }
    /// <summary>
    /// Initializes the statement.
    /// </summary>
    protected internal override void PrepareQuery() {
      if (this.Parameters == null) {
        this.Parameters = new EvdeFen.Sql.QueryParameterCollection();
      }
      // After the value modifier changes the parse tree, the statement is rebuilt as SQLite SQL
      // and parsed again.
      if (new ParameterizeValueModifier(this.Connection, this.Parameters).Modify(this.Parser)) {
        EvdeFen.Sql.SqlBuilder e = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
        this.Parser = EvdeFen.Sql.SqlParser.Parse(e.Build(this.Parser.GetStatement()));
      }
      // The table must be resolved before base.PrepareQuery runs.
      this.Table = this.ResolveStatementTable();
      base.PrepareQuery();
    }
    /// <summary>
    /// Runs the query.
    /// </summary>
    /// <returns>
    /// the result set
    /// </returns>
    protected internal override EvdeFen.Sql.IResultSet ExecuteCore() {
      EvdeFen.Sql.IDataAccess e = this.Connection.pK(false);
      // For an INSERT-based cache, the schema of an existing table is cached before the query
      // runs.
      if (this.Parser.GetInsert() != null) {
        this.CacheTableSchema(e, this.Table);
      }
      try {
        this.Statement = e.CreateStatement(new EvdeFen.Sql.SQLQuery(this.Parser, this.ParseMode, null, null));
        return e.ExecuteQuery(this.Statement, this.Parameters, this.ExecutionMode);
      } catch (System.Exception t) {
        // Both the query and the failure are logged before the error is rethrown as a dialect
        // error.
        this.Connection.l("Executed query: " + this.Parser.GetOriginal() + ". ", 0, "EXEC", "Orignl");
        this.Connection.l("Cache failed: " + StringUtil2.QA(t) + ".", 0, "META", "Cache ");
        throw DialectErrors.L(t);
      }
    }
    /// <summary>
    /// Caches the schema of the table with a CACHE SCHEMA ONLY statement when the check on the table succeeds.
    /// </summary>
    /// <param name="e">
    /// the data accessor
    /// </param>
    /// <param name="g">
    /// the table
    /// </param>
    private void CacheTableSchema(EvdeFen.Sql.IDataAccess e, EvdeFen.Sql.SqlTable g) {
      if (TableOperations2.TableExists(e, g)) {
        string t = "CACHE SCHEMA ONLY SELECT * FROM [" + g.GetName() + "]";
        EvdeFen.Sql.IResultSet w = null;
        SqlStatementExecutor z = new CommandBuilder().Cp(this.Connection, 1, t);
        try {
          // Close may be called twice: once here and once more in finally.
          w = z.ExecuteQuery2(null);
          w.Close();
        } finally {
           if (w != null) {
            w.Close();
          }
          if (z != null) {
            z.CloseStatement();
          }
        }
      }
    }
  }
}
