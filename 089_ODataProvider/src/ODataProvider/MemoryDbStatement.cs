/*
 * Runs statements against the connection's in-memory tables instead of the remote source.
 * PrepareStatement runs validation, pre-binding and binding in order, then stores a
 * TempTableLoader in Statement. BindAndResolve rebuilds the table name, creates LastResultInfo
 * when needed and, for INSERT, prepares the target TempTableStore and per-column ValueConverters.
 * ExecuteStatement then dispatches by statement type: INSERT appends rows from VALUES or a SELECT,
 * CREATE, DELETE and DROP go to InMemoryDataAccess, and anything else runs as a query there.
 * tempTable and converters are set during binding and read during execution.
 */
using System;
using System.Data;
using System.Globalization;
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class MemoryDbStatement : StatementBase {

  /// <summary>
  /// Target table for INSERT, set only in BindAndResolve. While it is null, both insert methods add
  /// nothing yet still return the H(1) result.
  /// </summary>
  private TempTableStore tempTable;

  /// <summary>
  /// Holds one slot per INSERT column, indexed like the column list. A slot stays null unless its
  /// value is a string literal whose target column has one of the listed data types.
  /// </summary>
  private ValueConverter[] converters;

  /// <summary>
  /// Returns null and leaves the TempTableLoader in Statement.
  /// </summary>
  public override IDataStatement PrepareStatement() {
    OnPreValidate();
    OnPreBind();
    BindAndResolve();
    Statement = new TempTableLoader(ParentConnection, new SQLQuery(Parser, 1));
    return null;
  }

  protected internal override void BindAndResolve() {
    if (Parser.GetStatement() != null) {
      String tableName = Parser.GetStatement().GetTableName();
      if (tableName != null) {
        tableName = EdmTypeMapper.Z(tableName);
        // The table is rebuilt with the name returned by EdmTypeMapper.Z, keeping the original
        // catalog and schema.
        Table = SqlTable.CreateBuilder(Table.GetCatalog(), Table.GetSchema(), tableName).Build();
        if (StringUtil.TL("LastResultInfo", tableName)) {
          BulkRowsManager manager = ParentConnection.JG();
          // LastResultInfo is created only when the BulkRowsManager does not already have it, so
          // repeated statements do not recreate it.
          if (!manager.TableExistsByName("LastResultInfo")) {
            manager.CreateResultsTable();
          }
        }
        SqlParser parser = (SqlParser) (Parser.Clone());
        parser.GetStatement().SetTable(Table);
        Parser = parser;
        if (Parser.GetInsert() != null) {
          ColumnSet targetColumns = GetTargetColumns();
          SqlCollection<SqlColumn> columns = Parser.GetInsert().GetColumns();
          int count = columns.Size();
          converters = new ValueConverter[count];
          tempTable = ParentConnection.Mw().f().GetOrCreateTable(Table, true);
          for (int i = 0; i < count; i++) {
            SqlColumn column = columns.Get(i);
            tempTable.v(column);
            // Converters are prepared only for non-parameter values whose literal is a string and
            // whose column is found in the target metadata. Type codes 5, 6, 7, 8 and 15 get a
            // converter built with the column's scale; other types keep the raw text.
            if (!column.IsValueParameter()) { 
              if (column.EvaluateValue().GetOriginalValue() is String && targetColumns != null && targetColumns.y(column.GetColumnName())) {
                ColumnInfo info = targetColumns.u(column.GetColumnName());
                int dataType = info.GetDataType();
                switch (dataType) {
                  case 7 :
                  case 8 :
                  case 15 :
                  case 6 :
                  case 5 : {
                      int scale = info.GetScale();
                      converters[i] = new ValueConverter(ParentConnection.JF(), ParentConnection.Jb(), dataType, scale);
                      break;
                    }
                }
              }
            }
          }
        }
      }
    }
  }

  protected internal override IResultSet ExecuteStatement() {
    InMemoryDataAccess dataAccess = ParentConnection.Mw().f();
    SqlStatement statement = Parser.GetStatement();
    if (statement is SqlInsertStatement) {
      // INSERT with a SELECT is checked before plain INSERT. Statements other than INSERT, CREATE
      // TABLE, DELETE and DROP fall through to a generic in-memory query.
      if (((SqlInsertStatement) statement).GetSelect() != null) {
        return InsertFromSelect((SqlInsertStatement) statement, tempTable);
      }
      return InsertValues((SqlInsertStatement) statement, tempTable);
    }
    else if (statement is SqlCreateTableStatement) {
      dataAccess.CreateTable((SqlCreateTableStatement) statement);
      return (new ResultFactory(ParentConnection, null)).H(0).W();
    }
    else if (statement is SqlDeleteStatement) {
      dataAccess.ClearTableRows((SqlDeleteStatement) statement);
      return (new ResultFactory(ParentConnection, null)).H(0).W();
    }
    else if (statement is SqlDropStatement) {
      dataAccess.DropTable((SqlDropStatement) statement);
      return (new ResultFactory(ParentConnection, null)).H(0).W();
    }
    Statement = dataAccess.CreateStatement(new SQLQuery(Parser, Options));
    return dataAccess.ExecuteQuery(Statement, base.Parameters, AttemptCount);
  }

  /// <summary>
  /// Builds one row and places each value at the position table.R returns for its column name, so
  /// INSERT column order need not match table order. Parameters are consumed left to right: in
  /// VALUES (?, 'x', ?) the first ? takes parameter 0 and the second takes parameter 1. A missing
  /// or null parameter throws. A null value is stored as ProviderBase2.SyncRoot.
  /// </summary>
  private IResultSet InsertValues(SqlInsertStatement insert, TempTableStore table) {
    if (tempTable != null) {
      SqlCollection<SqlColumn> columns = insert.GetColumns();
      int position;
      int parameterIndex = 0;
      ObjectList row = new ObjectList(table.H());
      row.S(table.H());
      for (int i = 0; i < columns.Size(); i++) {
        SqlColumn column = columns.Get(i);
        position = table.R(column.GetColumnName());
        String value = null;
        if (column.IsValueParameter()) {
          if (parameterIndex >= base.Parameters.Size()) {
            throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", new Object[] { ((SqlValueExpression)column.GetValueExpr()).GetParameterName() }));
          }
          QueryParameter parameter = base.Parameters.Get(parameterIndex++);
          if (parameter == null) {
            throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", new Object[] { ((SqlValueExpression)column.GetValueExpr()).GetParameterName() }));
          }
          value = SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, ParentConnection.JJ(), CultureInfo.CurrentCulture);
        }
        else {
          value = GetColumnValue(column, i);
        }
        row.K(position, (value == null) ? ProviderBase2.SyncRoot : value);
      }
      table.d(row);
    }
    return (new ResultFactory(ParentConnection, null)).H(1).W();
  }

  /// <summary>
  /// Runs the inner SELECT through a QueryRunner and copies each row into the table by position,
  /// reading values with GetValue(i, 16) cast to String. The result set is closed even when a row
  /// throws.
  /// </summary>
  private IResultSet InsertFromSelect(SqlInsertStatement insert, TempTableStore table) {
    if (tempTable != null) {
      SqlQueryStatement select = insert.GetSelect();
      IResultSet results = new QueryRunner().IO(ParentConnection, new SqlParser(select)).ExecuteQuery2(base.Parameters);
      try {
      while (results.Next()) {
        // Columns are expanded inside the loop, so the count check runs for every row, and not at
        // all when the SELECT returns no rows.
        SqlCollection<SqlColumn> columns = ExpandColumns(select);
        if (columns.Size() != table.H()) {
          throw ErrorFactory.N("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table");
        }
        ObjectList row = new ObjectList(table.H());
        row.S(table.H());
        for (int i = 0; i < columns.Size(); i++) {
          String value = (String)results.GetValue(i, 16);
          row.K(i, value);
        }
        table.d(row);
      }
      }
      finally {
        results.Close();
      }
    }
    return (new ResultFactory(ParentConnection, null)).H(1).W();
  }

  /// <summary>
  /// Looks up the table's columns with the searchable flag set. Any exception is passed to
  /// ParentConnection.D and null is returned, so BindAndResolve sets up no converters.
  /// </summary>
  private ColumnSet GetTargetColumns() {
    String tableName = Table.GetName();
    tableName = (tableName != null) ? EdmTypeMapper.Z(tableName) : tableName;
    FieldFlags flags = new FieldFlags();
    flags.IsSearchable = true;
    flags.IsEditable = false;
    flags.IsVisibleInList = false;
    try {
      return new ColumnSet(ParentConnection.E(Table.GetCatalog(), Table.GetSchema(), tableName, flags));
    }
    catch (Exception ex) {
      ParentConnection.D(1, LogModules.vS, StringUtil.CJ(ex));
    }
    return null;
  }

  /// <summary>
  /// SQL NULL becomes null. A string literal with a converter at the same index goes through that
  /// converter, and anything else uses GetValueAsString(null). The index must match the converters
  /// array built in BindAndResolve.
  /// </summary>
  private String GetColumnValue(SqlColumn column, int index) {
    SqlValue value = column.EvaluateValue();
    Object original = value.GetOriginalValue();
    if (value.GetValueType() == SqlValueType.NULL) {
      return null;
    }
    if (original is String && converters[index] != null) {
      return converters[index].ConvertValue((String)original);
    }
    return value.GetValueAsString(null);
  }

  /// <summary>
  /// Replaces each wildcard with column names and keeps other columns as they are. When the query's
  /// table is a temp table the names come from tempTable.N(); otherwise they come from the
  /// connection's metadata. For example, SELECT *, X over a three-column table yields four columns.
  /// </summary>
  private SqlCollection<SqlColumn> ExpandColumns(SqlQueryStatement query) {
    SqlCollection<SqlColumn> expanded = new SqlCollection<SqlColumn>();
    SqlCollection<SqlColumn> columns = query.GetColumns();
    for (int i = 0; i < columns.Size(); i++) {
      SqlColumn column = columns.Get(i);
      if (column is SqlWildcardColumn) {
        ColumnInfo[] infos;
        if (SqlUtilities.IsTempTable(query.GetTableName())) {
          infos = tempTable.N();
        }
        else {
          SqlTable source = query.GetTable();
          infos = ParentConnection.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
        }
        foreach (ColumnInfo info in infos) {
          expanded.Add(new SqlGeneralColumn(info.GetColumnName()));
        }
      }
      else {
        expanded.Add(column);
      }
    }
    return expanded;
  }
}

/// <summary>
/// Re-formats a string literal: it passes the value through inputConverter.C with the stored type
/// and scale, then turns the result back into text with outputConverter.NG. Both converters receive
/// Nr(true) in the constructor.
/// </summary>
internal sealed class ValueConverter {

  private ConverterEngine outputConverter;

  private ConverterEngine inputConverter;

  private int dataType;

  private int scale;

  public ValueConverter(ConverterEngine output, ConverterEngine input, int type, int valueScale) {
    outputConverter = output;
    outputConverter.Nr(true);
    inputConverter = input;
    inputConverter.Nr(true);
    dataType = type;
    scale = valueScale;
  }

  public String ConvertValue(String value) {
    Object converted = inputConverter.C(value, dataType, scale);
    return outputConverter.NG(converted);
  }
}
}
