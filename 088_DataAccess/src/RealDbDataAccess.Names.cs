namespace DataAccess
{
  /// <summary>
  /// RealDbDataAccess's log line under the short name that the back-ends call (message, level), one line; and
  /// the level of their "Success buildColumnInfo" lines, infoLogLevel, as api (src/RealDbDataAccess.Api.cs).
  /// </summary>
  internal abstract partial class RealDbDataAccess
  {
    protected internal void n(string message, int level) => Log(message, level);
    // MySqlDataAccess's and SqliteProvider's name of the same log lines (a message and its level; a level, module and format).
    protected internal void LogMessage(string message, int level) => Log(message, level);
    protected internal void LogMessage(int level, EvdeFen.Sql.ILogModule module, string format, params object[] args) => WriteLog(level, module, format, args);
    public static int infoLogLevel => verboseLogLevel;
    // The back-ends' short names of its connection and log lines: app is the data connection (they read its
    // "providername" and "Verbosity" properties as this class reads dataConnection's; MockDataAccess sets its shared instance's), i a log line with its module
    // (WriteLog's shape; the sibling back-ends call the same lines through LogWithModule/LogMessage), l a
    // formatted line (LogFormat's shape). o runs a statement whose result is not needed, as 087's twin
    // ExecuteNonQuery(query, parameters, behavior) at the same calls: the statement and its result are closed.
    protected internal EvdeFen.Sql.IDataConnection app { get { return dataConnection; } set { dataConnection = value; } }
    protected internal void i(int level, EvdeFen.Sql.ILogModule module, string format, params object[] args) => WriteLog(level, module, format, args);
    protected internal void l(int level, string format, params object[] args) => LogFormat(level, format, args);
    // The back-ends' Log of a level, a format and its arguments (LogFormat's shape; Log(message, level) is the other form).
    public void Log(int level, string format, params object[] args) => LogFormat(level, format, args);
    // Oracle's and Synapse's names: WriteLog of a message and its level (Log's shape), ExecuteQuery without a
    // behaviour (the other calls of the back-ends pass 0).
    public void WriteLog(string message, int level) => Log(message, level);
    public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters) => ExecuteQuery(statement, parameters, 0);
    protected internal void o(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior)
    {
      EvdeFen.Sql.IDataStatement statement = null;
      EvdeFen.Sql.IResultSet result = null;
      try
      {
        statement = CreateStatement(query);
        result = ExecuteQuery(statement, parameters, behavior);
      }
      finally
      {
        if (result != null)
        {
          result.Close();
        }
        if (statement != null)
        {
          statement.Close();
        }
      }
    }
  }
}
