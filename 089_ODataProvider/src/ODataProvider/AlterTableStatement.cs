/*
 * Executes an ALTER statement through the data access layer. Pre-validation rejects it when
 * ParentConnection.me(ProviderFeature.w) returns false. When the ResetSchemaCacheOnDDL option is
 * on, the schema cache is reset after execution.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class AlterTableStatement : StatementBase {

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    if (IsInitialized && !ParentConnection.me(ProviderFeature.w)) {
      throw ErrorFactory.N("AlterTableStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"ALTER"});
    }
  }

  protected internal override IResultSet ExecuteStatement() {
    SQLQuery query = new SQLQuery(Parser, Options);
    IDataAccess dataAccess = GetDataAccess();
    Statement = CreateDataStatement(dataAccess, query);
    IResultSet result = dataAccess.ExecuteQuery(Statement, Parameters, AttemptCount);
    // A failed cache reset is only logged, so the ALTER result is still returned.
    if (ParentConnection.Vb(DbOptions.ResetSchemaCacheOnDDL, false)) {
      try {
        this.ResetSchemaCache();
      }
      catch (Exception ex) {
        ParentConnection.D(3, LogModules.vS, "Resetting cache in ALTER TABLE statement is failed. Error: " + StringUtil.CJ(ex));
      }
    }
    return result;
  }
}
}
