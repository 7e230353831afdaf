namespace SqlFunctions {
  /// <summary>
  /// A runner for handling the CHECK CACHE statement.
  /// </summary>
  internal sealed class CheckCacheStatement : SqlStatementExecutor {
    /// <summary>
    /// Validates the statement.
    /// </summary>
    protected internal override void BeforePrepare() {
      base.BeforePrepare();
      // This operation needs the replicate flag rather than the cache flag.
      if (this.IsInitialized && !this.Connection.CL(CacheOperations.ReplicateFlag)) {
        throw ErrorFactory2.d("CheckCacheStatement", "The provider does not allow the \"{0}\" operation.", new object[]{
          "CACHECACHE"
        });
      }
    }
    /// <summary>
    /// Runs the query.
    /// </summary>
    /// <returns>
    /// the result set
    /// </returns>
    protected internal override EvdeFen.Sql.IResultSet ExecuteCore() {
      CacheChecker e = new CacheChecker(this.Connection);
      // The returned result set comes straight from the checker.
      return e.RunCheck(this.GetDataAccess(), this.Parser.GetCheckCache());
    }
  }
}
