/*
 * Executes a DROP SCHEMA statement through the data access layer, after pre-validation throws when
 * ParentConnection.me(ProviderFeature.w) returns false.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class DropSchemaStatement : StatementBase {

  protected internal override IResultSet ExecuteStatement() {
    IDataAccess dataAccess = GetDataAccess();
    SQLQuery query = new SQLQuery(Parser, Options);
    Statement = CreateDataStatement(dataAccess, query);
    IResultSet result = GetDataAccess().ExecuteQuery(Statement, Parameters, AttemptCount);
    // With ResetSchemaCacheOnDDL enabled, the schema cache is reset after the drop. A failure is
    // logged and swallowed, so the drop result is still returned.
    if (ParentConnection.Vb(DbOptions.ResetSchemaCacheOnDDL, false)) {
      try {
        this.ResetSchemaCache();
      }
      catch (Exception ex) {
        ParentConnection.D(3, LogModules.vS, "Resetting cache in DROP SCHEMA statement is failed. Error: " + StringUtil.CJ(ex));
      }
    }
    return result;
  }

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    if (IsInitialized && !ParentConnection.me(ProviderFeature.w)) {
      throw ErrorFactory.N("DropSchemaStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"DROP SCHEMA"});
    }
  }
}
}
