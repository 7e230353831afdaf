/*
 * Specialises the update command pipeline for DELETE. It uses the DeleteOptimizationBehavior
 * option and builds either a plain DELETE FROM or a DELETE driven by a SELECT from a #Temp table.
 * It also decides batching and key columns. The base UpdateCommand calls these overrides. Key
 * columns are resolved through the session's IMetadataProvider and cached.
 */
using System;
using EvdeFen.Sql;

#pragma warning disable 219

namespace ODataProvider {
internal sealed class DeleteStatementHandler : UpdateCommand {

  private SqlCollection<SqlColumn> keyColumns;

  public DeleteStatementHandler() {
    this.Options3 = DbOptions.DeleteOptimizationBehavior;
  }

  protected internal override void OnPreValidate() {
    base.OnPreValidate();
    // The rejection applies only when the parsed statement really is a DELETE, so other statements
    // routed here pass even without ProviderFeature.m.
    if (this.IsInitialized && !this.ParentConnection.me(ProviderFeature.m)) { 
      if ( this.Parser.GetDelete() != null ) {
        throw ErrorFactory.N("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"DELETE"});
      }
    }
  }

  protected internal override int GetModeForStatement(IDataMetadata metadata, SqlStatement statement) {
    // A DELETE with no WHERE criteria gets mode 0 when SupportDeleteAll is enabled; otherwise the
    // base class picks the mode.
    if (Parser.GetStatement().GetCriteria() == null && ParentConnection.Vb(DbOptions.SupportDeleteAll, false)) {
      return 0;
    }
    return base.GetModeForStatement(metadata, statement);
  }

  /// <summary>
  /// True for a DELETE that carries a SELECT, which is the form BuildInsertFromTemp produces.
  /// </summary>
  protected internal override bool IsInsertFromSelect() {
    return Parser != null && Parser.GetDelete() != null && Parser.GetDelete().GetSelect() != null;
  }

  protected internal override SqlTable GetSelectTable() {
    if (Parser != null && Parser.GetDelete() != null && Parser.GetDelete().GetSelect() != null) {
      return Parser.GetDelete().GetSelect().GetTable();
    }
    return null;
  }

  /// <summary>
  /// Builds a DELETE on the target table whose SELECT reads &lt;table&gt;#Temp in the same catalog
  /// and schema. Each select column uses the alias when present, else the column name. For example,
  /// table Orders reads from Orders#Temp.
  /// </summary>
  protected internal override string BuildInsertFromTemp(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos) {
    SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
    foreach (ColumnInfo info in columnInfos) {
      selectColumns.Add(new SqlGeneralColumn(((!StringUtil.Nm(info.GetColumnAlias())) ? info.GetColumnAlias() : info.GetColumnName())));
    }
    SqlSelectStatement select = new SqlSelectStatement(null);
    String tempName = Table.GetName() + "#Temp";
    select.SetTable(SqlTable.CreateBuilder(Table.GetCatalog(), Table.GetSchema(), tempName).Build());
    select.SetColumns(selectColumns);
    SqlDeleteStatement delete = new SqlDeleteStatement(null);
    delete.SetTable(Table);
    delete.SetSelect(select);
    SqlBuilder builder = SqlBuilder.CreateBuilder();
    builder.SetStatement(delete);
    return builder.Build();
  }

  /// <summary>
  /// Only the table name follows DELETE FROM; no WHERE clause is added here.
  /// </summary>
  protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns) {
    String tableName = SqlBuilder.CreateBuilder().BuildTable(Table);
    SqlStringBuilder sql = new SqlStringBuilder();
    sql.OGI("DELETE FROM ").OGI(tableName);
    return sql.ToString();
  }

  /// <summary>
  /// Batching is on when BatchOperationMode matches General, or when the statement's mD value
  /// matches BULK_DELETE through StringUtil.TA.
  /// </summary>
  protected internal override bool UsesBatchMode() {
    return StringUtil.TL("General", ParentConnection.eQ(DbOptions.BatchOperationMode)) || StringUtil.TA(ParentConnection.mD(Parser.GetStatement()), "BULK_DELETE");
  }

  protected internal override int GetCachedLimit() {
    return this.BatchLimit;
  }

  /// <summary>
  /// Resolved on first call and cached. If the provider returns null, the field stays null and the
  /// next call resolves again.
  /// </summary>
  protected internal override SqlCollection<SqlColumn> GetKeyColumns() {
    if ( this.keyColumns == null ) {
        IMetadataProvider provider = (IMetadataProvider) this.Session.FU(typeof(IMetadataProvider));
        this.keyColumns = provider.GetColumnCollection(this.GetMetadata(), this);
    }
    return this.keyColumns;
  }
}
}
