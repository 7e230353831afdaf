/*
 * Carries one statement's inputs to EngineContext.BuildCommand: the data statement, query,
 * parameters, behavior, a state object, a method kind and a header map. All are fixed at
 * construction and exposed through getters. BuildCommand turns GetMethodKind into an
 * @x-http-method header and binds GetHeaders as headers.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  internal class StatementRequest
  {
    private readonly EvdeFen.Sql.IDataStatement _dataStatement;
    private readonly EvdeFen.Sql.SQLQuery _sqlQuery;
    private readonly EvdeFen.Sql.QueryParameterCollection _parameters;
    private readonly int _behavior;
    private readonly Object _callback;
    private readonly int _stmtType;
    private readonly AuthMode _authMode;
    private readonly ColumnIndex _engineOptions;

    public StatementRequest(EvdeFen.Sql.IDataStatement dataStatement,
        EvdeFen.Sql.SQLQuery sqlQuery,
        EvdeFen.Sql.QueryParameterCollection parameters,
        int behavior,
        Object callback,
        int stmtType,
        AuthMode authMode,
        ColumnIndex engineOptions)
    {

      _dataStatement = dataStatement;
      _sqlQuery = sqlQuery;
      _parameters = parameters;
      _behavior = behavior;
      _callback = callback;
      _stmtType = stmtType;
      _authMode = authMode;
      _engineOptions = engineOptions;
    }

    /// <summary>
    /// The query string is kept as the state object returned by GetState, not as a SQLQuery. The
    /// type -1 matches no method case in BuildCommand, so only the given options become headers.
    /// </summary>
    public static StatementRequest CreateInfoStatement(String query, ColumnIndex engineOptions)
    {
      return new StatementRequest(null, null, null, 0, query, -1, default(AuthMode), engineOptions);
    }

    public EvdeFen.Sql.SQLQuery GetQuery()
    {
      return _sqlQuery;
    }

    public EvdeFen.Sql.IDataStatement GetStatement()
    {
      return _dataStatement;
    }

    public EvdeFen.Sql.QueryParameterCollection GetParameters()
    {
      return _parameters;
    }

    public int GetBehavior()
    {
      return _behavior;
    }

    public Object GetState()
    {
      return _callback;
    }

    public int GetMethodKind()
    {
      return _stmtType;
    }

    public ColumnIndex GetHeaders()
    {
      return _engineOptions;
    }
  }
}
