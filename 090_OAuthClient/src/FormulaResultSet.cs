/*
 * Wraps another result set and adds columns computed by formulas, passing ordinary columns through
 * to the wrapped set. Prepare must run after the optional setters and before any read. It makes
 * sure a formula context and factory exist, builds per-column metadata (with a formula for each
 * formula or constant column not left to the server), then maps every other column to a position
 * in the wrapped set's metadata. Each cursor move clears the context's per-row state and is
 * forwarded to the wrapped set, while a separate counter tracks the row. Mapped columns are read
 * from the wrapped set, and formula columns are evaluated against it and converted when another
 * type is requested.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace OAuthClient
{
  internal sealed class FormulaResultSet : ResultSetBase2, IWrappedResultSet, IBinaryColumnSource
  {
    private SqlStatement statement;

    private SqlTable table;

    private SqlCollection<SqlColumn> columns;

    /// <summary>
    /// For each column, its position in the wrapped set, or -1 for a computed column or one no
    /// lookup matched.
    /// </summary>
    private ColumnSlot[] slots;

    /// <summary>
    /// Non-null only for columns computed here. BuildColumnSlots relies on this to skip the
    /// position lookup for them.
    /// </summary>
    private IFormula[] formulas;

    private FormulaContext context;

    private FormulaFactory formulaBuilder;

    private ColumnMapper2 columnResolver;

    /// <summary>
    /// When true, plain columns are matched to the wrapped set by alias instead of by column name.
    /// </summary>
    private bool useAliases;

    /// <summary>
    /// Counted apart from the wrapped set. It starts at -1 and changes only when a wrapped move
    /// succeeds.
    /// </summary>
    private int rowIndex;

    public FormulaResultSet(IDataSession session, SqlStatement statement, IResultSet inner)
      : base(session, inner)
    {
      this.statement = statement;
      if (this.statement != null)
      {
        this.table = this.statement.GetTable();
        this.columns = this.statement.GetColumns();
      }
      this.useAliases = false;
      this.rowIndex = -1;
    }

    public void SetFormulaBuilder(FormulaFactory builder)
    {
      this.formulaBuilder = builder;
    }

    public void SetColumnResolver(ColumnMapper2 resolver)
    {
      this.columnResolver = resolver;
    }

    public void SetFormulaContext(FormulaContext formulaContext)
    {
      this.context = formulaContext;
    }

    public void SetUseAliases(bool value)
    {
      this.useAliases = value;
    }

    /// <summary>
    /// BuildMetadata must come before BuildColumnSlots, which reads the formulas array it fills.
    /// The context is handed this result set before any formula is built.
    /// </summary>
    public void Prepare()
    {
      if (this.context == null)
      {
        this.context = new FormulaContext(base.Session, statement, _innerRS.GetMetadata());
      }
      this.context.SetResultSet(this);
      if (this.formulaBuilder == null)
      {
        this.formulaBuilder = new FormulaFactory();
      }
      BuildMetadata(this.columns);
      BuildColumnSlots();
    }

    public int GetRowIndex()
    {
      return this.rowIndex;
    }

    /// <summary>
    /// Per-row state in the context is cleared before every move attempt, even one that fails.
    /// Errors from the wrapped set come back as a MIRORELException.
    /// </summary>
    public override bool Previous()
    {
      if (this.IsClosed)
      {
        return false;
      }
      try
      {
        this.context.ClearRowState();
        if (this._innerRS.Previous())
        {
          this.rowIndex--;
          return true;
        }
        return false;
      }
      catch (Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
      }
    }

    public override bool Next()
    {
      if (this.IsClosed)
      {
        return false;
      }
      try
      {
        this.context.ClearRowState();
        if (this._innerRS.Next())
        {
          this.rowIndex++;
          return true;
        }
        return false;
      }
      catch (Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
      }
    }

    /// <summary>
    /// On success the counter takes the requested index as given, so it follows the wrapped set's
    /// numbering.
    /// </summary>
    public override bool Absolute(int index)
    {
      if (this.IsClosed)
      {
        return false;
      }
      try
      {
        this.context.ClearRowState();
        if (this._innerRS.Absolute(index))
        {
          this.rowIndex = index;
          return true;
        }
        return false;
      }
      catch (Exception ex)
      {
        throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
      }
    }

    /// <summary>
    /// Runs only once. It releases the metadata, converters, slots and context, then closes the
    /// base.
    /// </summary>
    public override void Close()
    {
      if (!this.IsClosed)
      {
        this.table = null;
        this.columns = null;
        base.ColumnInfos = null;
        this.Converters = null;
        this.slots = null;
        this.context.ClearRowState();
        this.context = null;
        this.rowIndex = -1;
        base.Close();
      }
    }

    public override object GetValue(int column)
    {
      return this.ReadValue(column, -99, -1);
    }

    public override object GetValue(int column, int dataType)
    {
      return this.ReadValue(column, dataType, -1);
    }

    /// <summary>
    /// Only a mapped column can stream, and only when the wrapped set is itself a binary source
    /// that allows streaming at that position.
    /// </summary>
    public bool CanStreamColumn(int column, int dataType)
    {
      if (this.slots != null && this.slots[column].InnerOrdinal > -1 && this._innerRS is IBinaryColumnSource && ((IBinaryColumnSource)this._innerRS).CanStreamColumn(this.slots[column].InnerOrdinal, dataType))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Translates the column to its wrapped position and delegates. The wrapped set must be an
    /// IBinaryColumnSource for the cast to succeed.
    /// </summary>
    public bool ReadBinary(int column, out byte[] buffer, out int offset, out int length, out System.Text.Encoding encoding)
    {
      return ((IBinaryColumnSource)this._innerRS).ReadBinary(this.slots[column].InnerOrdinal, out buffer, out offset, out length, out encoding);
    }

    /// <summary>
    /// A formula column is computed here unless its formula carries a server-side function. In that
    /// case it gets resolver metadata like a plain column and is read from the wrapped set. A
    /// constant column is computed only when the factory builds a formula for it. All other columns
    /// get metadata from the resolver.
    /// </summary>
    private void BuildMetadata(SqlCollection<SqlColumn> sqlColumns)
    {
      int count = (sqlColumns != null) ? sqlColumns.Size() : 0;
      base.ColumnInfos = new EvdeFen.Sql.ColumnInfo[count];
      formulas = new IFormula[count];
      for (int i = 0; i < count; i++)
      {
        SqlColumn sqlColumn = sqlColumns.Get(i);
        SqlTable columnTable = sqlColumn.GetTable();
        EvdeFen.Sql.ColumnInfo columnInfo = null;
        string tableAlias = (columnTable == null) ? null : columnTable.GetAlias();
        if (sqlColumn is SqlFormulaColumn)
        {
          IFormula formula = formulaBuilder.Build(sqlColumn);
          IFunction function = null;
          function = ((formula is FormulaWithFunction) ? ((FormulaWithFunction)formula).GetFunction(context) : null);
          if (function == null || !function.IsServerSideFunction())
          {
            columnInfo = CreateFormulaColumnInfo(i, tableAlias, sqlColumn, formula);
            formulas[i] = formula;
          }
        }
        else if (sqlColumn is SqlConstantColumn)
        {
          formulas[i] = formulaBuilder.Build(sqlColumn);
          if (formulas[i] != null)
          {
            columnInfo = CreateFormulaColumnInfo(i, tableAlias, sqlColumn, formulas[i]);
          }
        }
        if (columnInfo == null)
        {
          columnInfo = CreateColumnInfo(i, tableAlias, sqlColumn);
        }
        base.ColumnInfos[i] = columnInfo;
      }
    }

    private object ReadValue(int column, int dataType, int scale)
    {
      // With no wrapped set there is nothing to read, so null is returned.
      if (this._innerRS == null)
      {
        return null;
      }
      // A mapped column is fetched at its wrapped position. With -99 the type comes from this
      // column's metadata, so the wrapped set converts to the type reported here.
      int ordinal = this.slots[column].InnerOrdinal;
      if (ordinal > -1)
      {
        try
        {
          if (dataType == -99)
          {
            EvdeFen.Sql.ColumnInfo columnInfo = base.ColumnInfos[column];
            if (columnInfo != null)
            {
              return this._innerRS.GetValue(ordinal, columnInfo.GetDataType());
            }
            return this._innerRS.GetValue(ordinal);
          }
          return this._innerRS.GetValue(ordinal, dataType);
        }
        catch (Exception ex)
        {
          throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
        }
      }
      // A computed column is evaluated against the wrapped set. The value is returned as-is for
      // -99, or when the formula's result type already equals the requested type. Otherwise the
      // context's client converter converts it.
      IFormula formula = formulas[column];
      object value = null;
      try
      {
        value = formula.Evaluate(context, _innerRS);
      }
      catch (Exception ex)
      {
        if (Logger != null)
        {
          Logger.Log(0, LogCategory.SqlResultSet, ex);
        }
        throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
      }
      if (dataType == -99)
      {
        return value;
      }
      EvdeFen.Sql.ResultDataType resultDataType;
      try
      {
        resultDataType = formula.GetResultDataType(context);
      }
      catch (Exception ex)
      {
        if (Logger != null)
        {
          Logger.Log(0, LogCategory.SqlResultSet, ex);
        }
        throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
      }
      if (dataType == resultDataType.DataType)
      {
        return value;
      }
      try
      {
        return context.GetClientConverter().GetValueAsObject(value, dataType, scale, null);
      }
      catch (Exception ex)
      {
        if (IsNullOnError(dataType))
        {
          if (Logger != null)
          {
            Logger.Log(0, LogCategory.SqlResultSet, ex);
          }
          return null;
        }
        if (base.SuppressValues)
        {
          TextBuilder2 builder = new TextBuilder2();
          builder.Append("Error obtaining value for column '" + formula.GetFunction(context).GetName() + "'. ");
          builder.Append("Failed to convert  to datatype: '" + TimeConstants.GetTypeName(dataType) + "'. The original datatype of the column is: '" + TimeConstants.GetTypeName(resultDataType.DataType) + "'.");
          throw new MIRORELException("", builder.ToString());
        }
        throw;
      }
    }

    /// <summary>
    /// First builds a lookup from lower-cased names in the wrapped set's metadata to positions,
    /// using the alias if present and otherwise the column name. In a join the key is prefixed with
    /// the table alias, falling back to the statement table's alias. Each non-computed column is
    /// then looked up with a key built the same way. For example, a join with table alias 'C' and
    /// column 'Name' gives 'c.name'.
    /// </summary>
    private void BuildColumnSlots()
    {
      bool isJoin = statement != null && statement.IsJoinQuery();
      HeaderCollection ordinals = null;
      if (_innerRS != null)
      {
        try
        {
          EvdeFen.Sql.ColumnInfo[] metadata = _innerRS.GetMetadata();
          if (metadata != null && metadata.Length != 0)
          {
            ordinals = new HeaderCollection();
            int position = 0;
            for (int i = 0; i < metadata.Length; i++)
            {
              EvdeFen.Sql.ColumnInfo columnInfo = metadata[i];
              string name = ((columnInfo.GetColumnAlias() != null) ? columnInfo.GetColumnAlias() : columnInfo.GetColumnName()).ToLower();
              if (isJoin)
              {
                string tableAlias = columnInfo.GetTableAlias();
                string key;
                if (StringUtil2.IsNullOrEmpty(tableAlias))
                {
                  SqlTable sqlTable = table;
                  tableAlias = ((sqlTable != null) ? sqlTable.GetAlias() : null);
                }
                key = (StringUtil2.IsNullOrEmpty(tableAlias) ? name : (tableAlias.ToLower() + "." + name));
                // The first position wins for a repeated key, so a later column with the same name
                // cannot replace the mapping.
                if (!ordinals.ContainsKey((object)key))
                {
                  ordinals.Put(key, (object)position);
                }
              }
              else if (!ordinals.ContainsKey((object)name))
              {
                ordinals.Put(name, (object)position);
              }
              position++;
            }
          }
        }
        catch (Exception ex)
        {
          throw new MIRORELException("WrapperResultSet", ErrorText.GetMessage(ex), ex);
        }
      }
      SqlTable mainTable = table;
      int count = (columns == null) ? 0 : columns.Size();
      slots = new ColumnSlot[count];
      for (int i = 0; i < count; i++)
      {
        SqlColumn sqlColumn = columns.Get(i);
        string columnName = sqlColumn.GetColumnName();
        // A column computed here never reads from the wrapped set.
        if (formulas[i] != null)
        {
          slots[i] = new ColumnSlot(-1, columnName);
          continue;
        }
        object found = null;
        if (ordinals != null)
        {
          // Plain columns match by name, or by alias when useAliases is on, prefixed with their
          // own table's alias or the main table's in a join.
          if (sqlColumn is SqlGeneralColumn)
          {
            string key = useAliases ? sqlColumn.GetAlias() : sqlColumn.GetColumnName();
            if (isJoin)
            {
              SqlTable columnTable = sqlColumn.GetTable();
              if (columnTable == null)
              {
                columnTable = mainTable;
              }
              if (columnTable != null)
              {
                string alias = columnTable.GetAlias();
                if (!StringUtil2.IsNullOrEmpty(alias))
                {
                  key = alias.ToLower() + "." + key;
                }
              }
            }
            if (key != null)
            {
              found = ordinals.Get(key.ToLower());
            }
          }
          else if (sqlColumn is SqlFormulaColumn)
          {
            string key = sqlColumn.GetAlias();
            if (isJoin && mainTable != null)
            {
              string alias = mainTable.GetAlias();
              if (!StringUtil2.IsNullOrEmpty(alias))
              {
                key = alias.ToLower() + "." + key;
              }
            }
            found = ordinals.Get(key.ToLower());
          }
          else
          {
            // Other columns match by alias, or by the alias the resolver reports when they have
            // none.
            SqlTable columnTable = sqlColumn.GetTable();
            if (columnTable == null)
            {
              columnTable = mainTable;
            }
            string key = sqlColumn.GetAlias();
            if (key == null)
            {
              key = columnResolver.MapColumn(columnTable, sqlColumn).GetColumnAlias();
            }
            if (isJoin)
            {
              string alias = columnTable.GetAlias();
              if (!StringUtil2.IsNullOrEmpty(alias))
              {
                key = alias.ToLower() + "." + key;
              }
            }
            found = ordinals.Get(key.ToLower());
          }
        }
        int ordinal = -1;
        if (found != null)
        {
          ordinal = (int)found;
        }
        slots[i] = new ColumnSlot(ordinal, columnName);
      }
    }

    /// <summary>
    /// Type, size, precision and scale come from the formula's result type. The alias serves as
    /// both name and alias, and no table or table alias is recorded.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo CreateFormulaColumnInfo(int index, string tableAlias, SqlColumn column, IFormula formula)
    {
      EvdeFen.Sql.ResultDataType resultDataType = formula.GetResultDataType(context);
      return new MetaInfo(index, "", "", null, null, column.GetAlias(), column.GetAlias(), resultDataType.DataType, 0, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, false, false, false, true, true, false, false, null, null, null);
    }

    /// <summary>
    /// Tries the resolver without a table first, then with the statement's table. Plain columns
    /// keep their column name, and others use the alias as their name. In a join the column is
    /// always reported as nullable and never as a key or auto-increment; otherwise those flags come
    /// from the resolved info.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo CreateColumnInfo(int index, string tableAlias, SqlColumn column)
    {
      EvdeFen.Sql.ColumnInfo columnInfo = columnResolver.MapColumn(null, column);
      if (columnInfo == null)
      {
        columnInfo = columnResolver.MapColumn(table, column);
      }
      string columnName = (column is SqlGeneralColumn) ? column.GetColumnName() : column.GetAlias();
      string columnAlias = column.GetAlias();
      if (columnName == null && columnAlias == null)
      {
        columnName = columnInfo.GetColumnName();
        columnAlias = columnInfo.GetColumnAlias();
      }
      if (columnInfo != null)
      {
        if (statement.IsJoinQuery())
        {
          return new MetaInfo(index, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), tableAlias, columnName, columnAlias, columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), true, columnInfo.GetIsReadonly(), false, false, columnInfo.GetDescription(), columnInfo.GetReference(), InfoUtilities.CloneExtraInfo(columnInfo));
        }
        return new MetaInfo(index, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), tableAlias, columnName, columnAlias, columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), InfoUtilities.CloneExtraInfo(columnInfo));
      }
      return null;
    }

    /// <summary>
    /// Pairs a column's position in the wrapped set (-1 if none) with its name. Both are fixed at
    /// construction.
    /// </summary>
    private sealed class ColumnSlot
    {
      public readonly int InnerOrdinal;

      public readonly string ColumnName;

      public ColumnSlot(int innerOrdinal, string columnName)
      {
        InnerOrdinal = innerOrdinal;
        ColumnName = columnName;
      }
    }
  }
}
