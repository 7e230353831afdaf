/*
 * Runs the parsed query as it stands. It wraps the parser and options in an SQLQuery and creates
 * the data statement through CreateDataStatement, which applies the timeout and context values. It
 * keeps that statement in Statement and executes it with the current Parameters and AttemptCount.
 * The base telemetry hooks are overridden to do nothing.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  internal sealed class ParameterizedStatement : StatementBase
  {
    protected internal override void RecordExecutionStart()
    {
    }

    protected internal override IResultSet WrapResultSet(IResultSet resultSet) => resultSet;

    protected internal override IResultSet ExecuteStatement()
    {
      IDataAccess dataAccess = this.GetDataAccess();
      SQLQuery query = new SQLQuery(this.Parser, this.Options, (string) null, (string) null);
      this.Statement = this.CreateDataStatement(dataAccess, query);
      return (IResultSet) this.GetDataAccess().ExecuteQuery(this.Statement, this.Parameters, this.AttemptCount);
    }
  }
}
