/*
 * Layers a SQL select list over an inner result set. Each output column is either copied from an
 * inner column by position or computed by an IFormula against the inner row. Prepare must run
 * before any read. It creates the POP row state if none was set, builds per-column ColumnInfo and
 * formulas in BuildColumns, and then matches each remaining column to an inner position in
 * BuildMappings, which depends on the formulas array already being filled. Cursor moves clear the
 * row state and are then forwarded to the inner set, while rowIndex tracks the position for
 * GetOrdinal.
 */
using System;
using System.Text;

using EvdeFen.Sql;

namespace ODataProvider {
  internal sealed class WrapperResultSet : BatchResultSetBase, IOrdinalProvider, IDecoder {

    /// <summary>
    /// The table that was used in the query.
    /// </summary>
    private SqlTable table;
    /// <summary>
    /// The columns that are included in this result set. These columns are obtained from the
    /// SqlStatement.
    /// </summary>
    private SqlCollection<SqlColumn> columns;
    /// <summary>
    /// One entry per select-list column. An entry is non-null where the column is computed, which
    /// makes BuildMappings give that column source index -1.
    /// </summary>
    private IFormula[] formulas;
    private POP rowState;
    private FormulaFactory formulaFactory;

    /// <summary>
    /// Same length and order as columns. SourceIndex -1 means the column is computed or no inner
    /// column matched.
    /// </summary>
    private ColumnMapping[] mappings;

    private IColumnResolver columnResolver;
    /// <summary>
    /// When set, SqlGeneralColumns are matched to inner columns by alias instead of by column name.
    /// </summary>
    private bool useAliases;

    /// <summary>
    /// The sql statement used to produce this result set.
    /// </summary>
    private SqlStatement statement;
    /// <summary>
    /// Follows the inner cursor: -1 before the first row, and changed only when the inner move
    /// succeeds.
    /// </summary>
    private int rowIndex;

    private sealed class ColumnMapping {

      public readonly int SourceIndex;
      public readonly string ColumnName;

      public ColumnMapping(int sourceIndex, string columnName) {
        SourceIndex = sourceIndex;
        ColumnName = columnName;
      }

    }

    public WrapperResultSet(IDataConnection2 connection, SqlStatement statement, IResultSet inner) : base(connection, inner) {
      this.statement = statement;
      if (this.statement != null) {
        table = this.statement.GetTable();
        columns = this.statement.GetColumns();
      }
      useAliases = false;
      rowIndex = -1;
    }

    public void SetFormulaFactory(FormulaFactory factory) {
      formulaFactory = factory;
    }

    public void SetColumnResolver(IColumnResolver resolver) {
      columnResolver = resolver;
    }

    public void SetRowState(POP state) {
      rowState = state;
    }

    public void SetUseAliases(bool value) {
      useAliases = value;
    }

    public void Prepare() {
      if (rowState == null) {
        // The row state is built from the inner set's metadata, so the inner set must already
        // expose its columns.
        rowState = new POP(M, statement, _innerRS.GetMetadata());
      }
      rowState.AttachStatementContext(this);
      if (formulaFactory == null) {
        formulaFactory = new FormulaFactory();
      }
      BuildColumns(columns);
      BuildMappings();
    }

    public int GetOrdinal() {
      return rowIndex;
    }

    public override bool Previous() {
      if (U) {
        return false;
      }
      try {
        // Per-row formula state is cleared before every move, including moves that fail.
        rowState.ClearRowState();
        if (_innerRS.Previous()) {
          rowIndex--;
          return true;
        }
        return false;
      }
      catch (Exception ex) {
        throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
      }
    }

    public override bool Next() {
      if (U) {
        return false;
      }
      try {
        rowState.ClearRowState();
        if (_innerRS.Next()) {
          rowIndex++;
          return true;
        }
        return false;
      }
      catch (Exception ex) {
        throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
      }
    }

    public override bool Absolute(int row) {
      if (U) {
        return false;
      }
      try {
        rowState.ClearRowState();
        if (_innerRS.Absolute(row)) {
          // Absolute sets rowIndex straight to the requested row, -1 included.
          rowIndex = row;
          return true;
        }
        return false;
      }
      catch (Exception ex) {
        throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
      }
    }

    public override void Close() {
      if (!U) {
        table = null;
        columns = null;
        K = null;
        p = null;
        mappings = null;
        // Requires rowState, which Prepare creates.
        rowState.ClearRowState();
        rowState = null;
        rowIndex = -1;
        base.Close();
      }
    }

    public override object GetValue(int column) {
      return ReadValue(column, -99, -1);
    }

    public override object GetValue(int column, int dataType) {
      return ReadValue(column, dataType, -1);
    }

    public bool CanDecode(int column, int kind) {
      // Decoding is offered only for mapped columns whose inner set implements IDecoder and can
      // decode the mapped index. Computed columns never qualify.
      if (mappings != null && mappings[column].SourceIndex > -1 && _innerRS is IDecoder && ((IDecoder)_innerRS).CanDecode(mappings[column].SourceIndex, kind)) {
        return true;
      }
      return false;
    }

    public bool TryDecode(int column, out byte[] buffer, out int offset, out int length, out Encoding encoding) {
      // The column index is mapped to its position in the inner set, so CanDecode should be
      // checked first.
      return ((IDecoder)_innerRS).TryDecode(mappings[column].SourceIndex, out buffer, out offset, out length, out encoding);
    }

    private void BuildColumns(SqlCollection<SqlColumn> sqlColumns) {
      int count = (sqlColumns == null ? 0 : sqlColumns.Size());
      K = new ColumnInfo[count];
      formulas = new IFormula[count];
      for (int i = 0; i < count; ++i) {
        SqlColumn column = sqlColumns.Get(i);
        SqlTable columnTable = column.GetTable();
        ColumnInfo info = null;
        string tableAlias = (columnTable == null ? null : columnTable.GetAlias());
        // A formula column gets formula metadata and a stored formula only when the formula has no
        // function or its function is not server-side. Otherwise formulas[i] stays null, and the
        // column is looked up in the inner set like a plain column.
        if (column is SqlFormulaColumn) {
          IFormula formula = formulaFactory.Build(column);
          IFunction function = null;
          if (formula is FormulaWithFunction) {
            function = ((FormulaWithFunction)formula).GetFunction(rowState);
          }
          if (function == null || !function.IsServerSideFunction()) {
            info = CreateFormulaColumnInfo(i, tableAlias, column, formula);
            formulas[i] = formula;
          }
        }
        else if (column is SqlConstantColumn) {
          // A constant column is computed only when the factory builds a formula for it.
          formulas[i] = formulaFactory.Build(column);
          if (formulas[i] != null) {
            info = CreateFormulaColumnInfo(i, tableAlias, column, formulas[i]);
          }
        }
        // Every column not computed here falls back to resolver-based metadata.
        if (info == null) {
          info = CreateColumnInfo(i, tableAlias, column);
        }
        K[i] = info;
      }
    }

    private object ReadValue(int column, int dataType, int scale) {
      // With no inner set, every read returns null.
      if (_innerRS == null) {
        return null;
      }
      int sourceIndex = mappings[column].SourceIndex;
      object value;
      if (sourceIndex > -1) {
        try {
          // For -99, the inner value is requested in this column's own data type when metadata
          // exists, and in the inner default otherwise.
          if (dataType == -99) {
            ColumnInfo info = K[column];
            if (info != null) {
              value = _innerRS.GetValue(sourceIndex, info.GetDataType());
            }
            else {
              value = _innerRS.GetValue(sourceIndex);
            }
          }
          else {
            value = _innerRS.GetValue(sourceIndex, dataType);
          }
        }
        catch (Exception ex) {
          throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
        }
      }
      else {
        IFormula formula = formulas[column];
        try {
          value = formula.Evaluate(rowState, _innerRS);
        }
        catch (Exception ex) {
          if (A != null) {
            A.Log(0, LogModules.vv, ex);
          }
          throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
        }
        // Formula values are returned as computed unless the caller asks for a type other than the
        // formula's result type. In that case the row state's client converter changes the value.
        if (dataType == -99) {
          return value;
        }
        ResultDataType resultType;
        try {
          resultType = formula.GetResultDataType(rowState);
        }
        catch (Exception ex) {
          if (A != null) {
            A.Log(0, LogModules.vv, ex);
          }
          throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
        }
        if (dataType == resultType.DataType) {
          return value;
        }
        try {
          return rowState.GetClientConverter().GetValueAsObject(value, dataType, scale, null);
        }
        catch (Exception ex) {
          // When v(dataType) holds, a conversion failure is logged and null is returned. With jek
          // set, a short message naming the formula's function is thrown. Otherwise the original
          // exception is rethrown unchanged.
          if (v(dataType)) {
            if (A != null) {
              A.Log(0, LogModules.vv, ex);
            }
            return null;
          }
          if (jek) {
            SqlStringBuilder message = new SqlStringBuilder();
            message.OGI("Error obtaining value for column '" + formula.GetFunction(rowState).GetName() + "'. ");
            message.OGI("Failed to convert  to datatype: '" + EdmTypeMapper.N(dataType) + "'. The original datatype of the column is: '" + EdmTypeMapper.N(resultType.DataType) + "'.");
            throw new ConnectorException("", message.ToString());
          }
          throw;
        }
      }
      return value;
    }

    private void BuildMappings() {
      // Inner positions are keyed by the lowercased alias, or by the name when there is no alias.
      // In joins each key gets a prefix of the lowercased table alias, which falls back to the
      // main table's alias. For example, inner column Name from table alias C gets key c.name.
      // When two inner columns share a key, the first one wins.
      bool isJoin = statement != null && statement.IsJoinQuery();
      ArgumentList positions = null;
      if (_innerRS != null) {
        try {
          ColumnInfo[] metadata = _innerRS.GetMetadata();
          if (metadata != null && metadata.Length != 0) {
            positions = new ArgumentList();
            int position = 0;
            foreach (ColumnInfo info in metadata) {
              string name = info.GetColumnAlias() != null ? info.GetColumnAlias().ToLower() : info.GetColumnName().ToLower();
              if (isJoin) {
                string tableAlias = info.GetTableAlias();
                if (StringUtil.Nm(tableAlias)) {
                  SqlTable mainTable = table;
                  tableAlias = (mainTable != null ? mainTable.GetAlias() : null);
                }
                string key;
                if (StringUtil.Nm(tableAlias)) {
                  key = name;
                }
                else {
                  key = tableAlias.ToLower() + "." + name;
                }
                if (!positions.ContainsKey(key)) {
                  positions.S(key, position);
                }
              }
              else if (!positions.ContainsKey(name)) {
                positions.S(name, position);
              }
              position++;
            }
          }
        }
        catch (Exception ex) {
          throw new ConnectorException("WrapperResultSet", ExceptionFormatter.N(ex), ex);
        }
      }
      // A SqlGeneralColumn is looked up by name, or by alias when useAliases is set. A formula
      // column uses its alias. Any other column uses its alias, or the resolver's column alias
      // when it has none. In joins a table-alias prefix is added first, all keys are lowercased,
      // and a miss leaves -1.
      SqlTable defaultTable = table;
      int count = (columns == null ? 0 : columns.Size());
      mappings = new ColumnMapping[count];
      for (int i = 0; i < count; ++i) {
        SqlColumn column = columns.Get(i);
        string columnName = column.GetColumnName();
        // Computed columns skip the position lookup entirely.
        if (formulas[i] != null) {
          mappings[i] = new ColumnMapping(-1, columnName);
        }
        else {
          object position = null;
          if (positions != null) {
            if (column is SqlGeneralColumn) {
              string key = (useAliases ? column.GetAlias() : column.GetColumnName());
              if (isJoin) {
                SqlTable columnTable = column.GetTable();
                if (columnTable == null) {
                  columnTable = defaultTable;
                }
                if (columnTable != null) {
                  string tableAlias = columnTable.GetAlias();
                  if (!StringUtil.Nm(tableAlias)) {
                    key = tableAlias.ToLower() + "." + key;
                  }
                }
              }
              if (key != null) {
                position = positions.B(key.ToLower());
              }
            }
            else if (column is SqlFormulaColumn) {
              string key = column.GetAlias();
              if (isJoin && defaultTable != null) {
                string tableAlias = defaultTable.GetAlias();
                if (!StringUtil.Nm(tableAlias)) {
                  key = tableAlias.ToLower() + "." + key;
                }
              }
              position = positions.B(key.ToLower());
            }
            else {
              SqlTable columnTable = column.GetTable();
              if (columnTable == null) {
                columnTable = defaultTable;
              }
              string key = column.GetAlias();
              if (key == null) {
                key = columnResolver.rq(columnTable, column).GetColumnAlias();
              }
              if (isJoin) {
                string tableAlias = columnTable.GetAlias();
                if (!StringUtil.Nm(tableAlias)) {
                  key = tableAlias.ToLower() + "." + key;
                }
              }
              position = positions.B(key.ToLower());
            }
          }
          int sourceIndex = -1;
          if (position != null) {
            sourceIndex = (int)position;
          }
          mappings[i] = new ColumnMapping(sourceIndex, columnName);
        }
      }
    }

    private ColumnInfo CreateFormulaColumnInfo(int index, string tableAlias, SqlColumn column, IFormula formula) {
      ResultDataType resultType = formula.GetResultDataType(rowState);
      // Type, size, precision and scale come from the formula's result type, and the column alias
      // serves as both name and alias.
      return new MetaInfo(index, "", "", null, null, column.GetAlias(), column.GetAlias(), resultType.DataType, 0, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
    }

    private ColumnInfo CreateColumnInfo(int index, string tableAlias, SqlColumn column) {
      // Resolves with no table first, then against the statement's table.
      ColumnInfo info = columnResolver.rq(null, column);
      if (info == null) {
        info = columnResolver.rq(table, column);
      }
      // A SqlGeneralColumn is named by its column name and any other column by its alias. When
      // both name and alias are null, the resolved name and alias are used instead.
      string name = (column is SqlGeneralColumn ? column.GetColumnName() : column.GetAlias());
      string alias = column.GetAlias();
      if (name == null && alias == null) {
        name = info.GetColumnName();
        alias = info.GetColumnAlias();
      }
      if (info != null) {
        // For join queries the nullable flag is set true and the key and auto-increment flags
        // false. Otherwise all three are copied from the resolved info.
        if (statement.IsJoinQuery()) {
          return new MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, name, alias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), true, info.GetIsReadonly(), false, false, info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
        }
        return new MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, name, alias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
      }
      return null;
    }

  }

}
