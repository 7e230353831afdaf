/*
 * Executes a DROP TABLE statement through the data access layer, after pre-validation throws when
 * ParentConnection.me(ProviderFeature.w) returns false.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class DropTableStatement : StatementBase {

  protected internal override IResultSet ExecuteStatement() {
    SQLQuery query = new SQLQuery(Parser, Options);
    IDataAccess dataAccess = GetDataAccess();
    Statement = CreateDataStatement(dataAccess, query);
    IResultSet result = dataAccess.ExecuteQuery(Statement, Parameters, AttemptCount);
    // With ResetSchemaCacheOnDDL enabled, the schema cache is reset after the drop. An exception
    // is only logged, so the caller still gets the drop result.
    if (ParentConnection.Vb(DbOptions.ResetSchemaCacheOnDDL, false)) {
      try {
        this.ResetSchemaCache();
      }
      catch (Exception ex) {
        ParentConnection.D(3, LogModules.vS, "Resetting cache in DROP TABLE statement is failed. Error: " + StringUtil.CJ(ex));
      }
    }
    return result;
  }

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    if (IsInitialized && !ParentConnection.me(ProviderFeature.w)) {
      throw ErrorFactory.N("DropTableStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"DROP"});
    }
  }
}
}
