/*
 * Executes local view statements directly through the data access layer. Pre-validation throws
 * when ParentConnection.me(ProviderFeature.X) returns false, naming the rejected operation from
 * the parsed statement.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class UpdateViewStatement : StatementBase {

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    if (IsInitialized) {
      if ((!this.ParentConnection.me(ProviderFeature.X)) ) {
        // Stays Unknown when the statement is none of the three view forms, for example a DROP
        // whose target type is not LOCAL VIEW.
        String operation = "Unknown";
        if (Parser.GetCreateView() != null) {
          operation = "CREATE LOCAL VIEW";
        }
        else if (Parser.GetAlterView() != null) {
          operation = "ALTER LOCAL VIEW";
        }
        else if (Parser.GetDrop() != null && StringUtil.TL(Parser.GetDrop().DropTargetType(), "LOCAL VIEW")) {
          operation = "DROP LOCAL VIEW";
        }
        throw ErrorFactory.N("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{operation});
      }
    }
  }

  protected internal override IResultSet ExecuteStatement() {
    SQLQuery query = new SQLQuery(Parser, Options);
    IDataAccess dataAccess = GetDataAccess();
    Statement = dataAccess.CreateStatement(query);
    return dataAccess.ExecuteQuery(Statement, Parameters, AttemptCount);
  }
}
}
