/*
 * Answers SELECT ... FROM LAST queries from rows held in the connection's QueryState rather than
 * from the data source. When SupportLastResultQuery is enabled, binding is skipped and execution
 * is delegated to a PassThroughQueryHandler. Otherwise BindAndResolve inspects the cached rows. If
 * a selected column is missing from the first row, it rewrites the query into a key-filtered
 * SELECT and sets useKeyFilter, so ExecuteStatement runs the normal query path. Otherwise
 * ExecuteStatement wraps the cached rows in a ListResultSet.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class LastResultQueryHandler : DataQueryBase {

  /// <summary>
  /// Set by BindAndResolve when the cached rows lack a requested column. It sends ExecuteStatement
  /// to the base query path.
  /// </summary>
  private bool useKeyFilter;

  protected internal override void BindAndResolve() {
    if (!ParentConnection.Vb(DbOptions.SupportLastResultQuery, false)) { 
      base.BindAndResolve();
      GetResolvedSources();
      ColumnSet columns = null;
      String tableName = (Table == null) ? null : Table.GetName();
      if(ResolvedSources != null && tableName != null) {
        // Sources are looked up by the lower-cased table name, so Orders is found under orders.
        String key = tableName.ToLower();
        if(ResolvedSources.ContainsKey(key)) {
          columns = ResolvedSources.N(key);
        }
      }
      SqlQueryStatement select = Parser.GetSelect();
      if (select != null && select.GetFromLast()) {
        ItemList2<DataRow2> rows = LoadLastResults();
        if (rows != null && rows.Ux() > 0) {
          DataRow2 firstRow = rows.VI(0);
          if (columns != null && Parser.GetSelect().GetColumns().Size() > 0) {
            foreach (SqlColumn column in Parser.GetSelect().GetColumns()) {
              // If Dq returns null for any selected column on the first cached row, the cache is
              // treated as incomplete. For example, selecting Total when the row holds only the
              // key.
              if (firstRow.Dq(column.GetColumnName()) == null) {
                useKeyFilter = true;
                break;
              }
            }
            if (useKeyFilter) {
              SqlParser filterParser = BuildKeyFilterQuery(tableName, columns, firstRow);
              SqlBuilder builder = SqlBuilder.CreateBuilder();
              // FROM LAST is cleared before rebuilding, so the replacement query, with the key
              // filter's WHERE criteria attached, reads the table itself.
              select.SetFromLast(false);
              builder.SetStatement(select);
              builder.SetCriteria(filterParser.GetSelect().GetCriteria());
              ReplaceParser(SqlParser.Parse(builder.Build()));
              return;
            }
          }
          else {
            throw new ConnectorException("", ErrorFactory.m("The table '{0}' was not found in the metadata database.", new Object[] { tableName }));
          }
        }
      }
    }
  }

  protected internal override IResultSet ExecuteStatement() {
    if (ParentConnection.Vb(DbOptions.SupportLastResultQuery, false)) {
      PassThroughQueryHandler handler = new PassThroughQueryHandler();
      handler.SetParser(Parser);
      handler.SetConnection(ParentConnection);
      handler.SetOptions(this.GetOptions2());
      handler.ResolveTable();
      return handler.ExecuteStatement();
    }
    if (useKeyFilter) {
      return base.ExecuteStatement();
    }
    ItemList2<DataRow2> rows;
    // Without a QueryState the result is an empty row list, not an error.
    if (ParentConnection.Mk() != null) {
      rows = LoadLastResults();
    }
    else {
      rows = new ItemList2<DataRow2>();
    }
    SqlParser parser = Parser;
    if(Parser.GetSelect() != null && Parser.GetSelect().IsAsteriskQuery()) {
      parser = AsteriskExpander.i(Parser, this);
    }
    ListResultSet result = new ListResultSet(ParentConnection, parser.GetStatement(), rows);
    result.Initialize(ResolvedSources);
    return result;
  }

  /// <summary>
  /// Returns the table-specific cache when a non-empty table name exists, otherwise the general
  /// results. Returns null when the connection has no QueryState.
  /// </summary>
  private ItemList2<DataRow2> LoadLastResults() {
    String tableName = (Table == null) ? null : Table.GetName();
    QueryState state = ParentConnection.Mk();
    if (state != null) {
      if (!(Table == null || StringUtil.Nm(tableName))) {
        return state.GetCachedResults(tableName);
      }
      return state.GetResults();
    }
    return null;
  }

  /// <summary>
  /// Builds SELECT * FROM [table] WHERE [col] = value AND ..., using only the columns where
  /// columns.B(i) is true and taking values from the given row. Type codes 2, 3, 7, 8, 10, 11, 12
  /// and 15 are written bare; all others are quoted. For example, Id (bare) = 5 and Name = O'Neil
  /// give [Id] = 5 AND [Name] = 'O''Neil'.
  /// </summary>
  private static SqlParser BuildKeyFilterQuery(String tableName, ColumnSet columns, DataRow2 row) {
    SqlStringBuilder sql = new SqlStringBuilder();
    sql.OGI("SELECT * FROM [").OGI(tableName).OGI("] WHERE ");
    bool first = true;
    for (int i = 0; i < columns.t(); i++) {
      if (columns.B(i)) {
        if (first == false) {
          sql.OGI(" AND ");
        }
        String columnName = columns.g(i);
        sql.OGI("[").OGI(columnName).OGI("] = ");
        bool quoted;
        switch (columns.f(i)) {
          case 2 :
          case 3 :
          case 7 :
          case 8 :
          case 10 :
          case 11 :
          case 12 :
          case 15 : {
              quoted = false;
              break;
            }
          default : {
              quoted = true;
              break;
            }
        }
        if (quoted == false) {
          sql.OGI(row.Dq(columnName));
        }
        else {
          sql.OGI("'").OGI(EscapeLiteral(row.Dq(columnName))).OGI("'");
        }
        first = false;
      }
    }
    return SqlParser.Parse(sql.ToString());
  }

  /// <summary>
  /// Doubles single quotes for a SQL string literal; null stays null.
  /// </summary>
  private static String EscapeLiteral(String value) {
    return (value == null) ? null : value.Replace("'", "''");
  }
}
}
