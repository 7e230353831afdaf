/*
 * Answers queries that only need result metadata. When RowHelper.OOr(AttemptCount) is true and
 * SupportSchemaOnlyQuery is off, nothing is executed: an empty ListResultSet is returned, built on
 * a SELECT of the table's key columns when the table has any. Otherwise the query runs directly
 * through the data access layer with the handler's own options and attempt count.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class SchemaOnlyQueryHandler : PagedStatement {

  protected internal override void BindAndResolve() {
    RebindIfNeeded();
    this.PreEvaluate();
  }

  protected internal override IResultSet ExecuteStatement() {
    if (RowHelper.OOr(AttemptCount) && !ParentConnection.Vb(DbOptions.SupportSchemaOnlyQuery, false)) { 
      SqlParser parser = Parser;
      SqlTable sourceTable = this.GetSourceTable();
      KeyValueMap<String, ColumnSet> sources = new KeyValueMap<String, ColumnSet>();
      // With no table name or no key columns, the original parser is kept and the sources map
      // stays empty.
      if(sourceTable != null && sourceTable.GetName() != null) {
        FieldFlags flags = new FieldFlags();
        flags.IsEditable = false;
        flags.IsSearchable = false;
        flags.IsVisibleInList = false;
        flags.IsNullable = false;
        ColumnInfo[] columns = ParentConnection.E(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), flags);
        SqlCollection<SqlColumn> keyColumns = new SqlCollection<SqlColumn>();
        for(int i=0; i<columns.Length; i++) {
          if(columns[i].GetIsKey()) {
            keyColumns.Add(new SqlGeneralColumn(columns[i].GetColumnName()));
          }
        }
        if(keyColumns.Size() > 0) {
          SqlSelectStatement select = new SqlSelectStatement(null);
          select.SetColumns(keyColumns);
          select.SetTable(Table);
          parser = new SqlParser(select);
          // Sources are keyed by the lower-cased table name, for example Orders under orders.
          sources.N((sourceTable.GetName()).ToLower(), new ColumnSet(columns));
        }
      }
      ListResultSet result = new ListResultSet(ParentConnection, parser.GetStatement(), new ItemList2<DataRow2>());
      result.Initialize(sources);
      return result;
    }
    return ExecuteDirectQuery();
  }

  /// <summary>
  /// Overridden with an empty body, so this handler performs no normalization step.
  /// </summary>
  public override void NormalizeParser(SqlParser parser) {
  }

  protected internal override IResultSet ExecuteDirectQuery() {
    IDataAccess dataAccess = GetDataAccess();
    SQLQuery query = new SQLQuery(Parser, this.GetOptions2());
    int attempts = GetAttemptCount();
    Statement = dataAccess.CreateStatement(query);
    return dataAccess.ExecuteQuery(Statement, Parameters, attempts);
  }
}
}
