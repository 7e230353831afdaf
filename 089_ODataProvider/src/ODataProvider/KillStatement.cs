/*
 * Takes the query id from the parsed kill clause and passes it to CacheKeyStore.d unless
 * StringUtil.Nm holds for it, then returns a ResultFactory result. The base telemetry hooks are
 * overridden as no-ops.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  internal sealed class KillStatement : StatementBase
  {
    protected internal override void RecordExecutionStart()
    {
    }

    protected internal override IResultSet WrapResultSet(IResultSet resultSet) => resultSet;

    protected internal override IResultSet ExecuteStatement()
    {
      string queryId = this.Parser.GetKill().GetQueryId();
      if (!StringUtil.Nm(queryId))
        CacheKeyStore.d(queryId, false);
      return new ResultFactory(this.ParentConnection, (IAsyncExecutionHandler) null).H(0).W();
    }
  }
}
