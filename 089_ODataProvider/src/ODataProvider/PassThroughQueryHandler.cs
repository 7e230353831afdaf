/*
 * Runs a query as it stands. Binding is skipped, the data statement is marked pass-through,
 * execution goes straight to ExecuteDirectQuery, and the result set is returned unwrapped.
 */
using EvdeFen.Sql;
namespace ODataProvider {
internal sealed class PassThroughQueryHandler : DataQueryBase {

  protected internal override void BindAndResolve() {
  }

  protected internal override IDataStatement CreateDataStatement(IDataAccess dataAccess, SQLQuery query) {
    IDataStatement statement = base.CreateDataStatement(dataAccess, query);
    if (statement != null) {
      statement.SetQueryPassThrough(true);
    }
    return statement;
  }

  protected internal override IResultSet ExecuteStatement() {
    return ExecuteDirectQuery();
  }

  protected internal override IResultSet WrapResultSet(IResultSet resultSet) {
    return resultSet;
  }
}
}
