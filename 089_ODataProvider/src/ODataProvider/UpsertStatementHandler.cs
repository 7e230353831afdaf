/*
 * Configures the update command pipeline for UPSERT. Binding rebinds and adopts the source table
 * after rewrites, and pre-validation rejects UPSERT when ProviderFeature.c fails. The mode is
 * always 0, and the key-select, insert-from-temp and update SQL builders all return null.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class UpsertStatementHandler : UpdateCommand {

  protected internal override void BindAndResolve() {
    RebindIfNeeded();
    if (ApplyRewrites()) {
      Table = this.GetSourceTable();
    }
  }

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    if (this.IsInitialized && !ParentConnection.me(ProviderFeature.c)) {
      if ( this.Parser.GetUpsert() != null ) {
        throw ErrorFactory.N("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"UPSERT"});
      }
    }
  }

  /// <summary>
  /// Batching requires the statement's mD value to match BULK_UPSERT and BatchOperationMode not to
  /// match General. Unlike DELETE, General mode turns batching off here.
  /// </summary>
  protected internal override bool UsesBatchMode() {
    return StringUtil.TA(ParentConnection.mD(Parser.GetStatement()), "BULK_UPSERT") && !StringUtil.TL("General", ParentConnection.eQ(DbOptions.BatchOperationMode));
  }

  protected internal override int GetModeForStatement(IDataMetadata metadata, SqlStatement statement) {
    return 0;
  }

  /// <summary>
  /// True only when the UPSERT carries a SELECT; in that case GetSelectTable returns that SELECT's
  /// table.
  /// </summary>
  protected internal override bool IsInsertFromSelect() {
    return Parser != null && Parser.GetUpsert() != null && Parser.GetUpsert().GetSelect() != null;
  }

  protected internal override SqlTable GetSelectTable() {
    if (Parser != null && Parser.GetUpsert() != null && Parser.GetUpsert().GetSelect() != null) {
      return Parser.GetUpsert().GetSelect().GetTable();
    }
    return null;
  }

  protected internal override String BuildKeySelectSql(SqlCollection<SqlColumn> columns) {
    return null;
  }

  protected internal override String BuildInsertFromTemp(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos) {
    return null;
  }

  protected internal override String BuildUpdateSql(SqlCollection<SqlColumn> columns) {
    return null;
  }
}
}
