/*
 * Shared base for result sets whose rows are read as raw strings by a subclass and converted here.
 * Initialize resolves each SqlColumn of the statement to a ColumnInfo through ColumnResolver and
 * attaches SqlColumnMeta to the column. Subclasses read that metadata when building their own
 * lookups, so Initialize must run first. The cursor runs from -1, before the first row, to
 * GetRowCount() - 1. GetValue goes through ReadValue, which serves extension columns from rowData,
 * some binary columns through an optional IJoinFactory with a per-row cache, and all others by
 * ReadRawValue plus a per-column converter.
 */
using System;
using System.IO;

using EvdeFen.Sql;

namespace ODataProvider {
  internal abstract class ResultSetBase2 : BatchResultSetBase {

    /// <summary>
    /// The sql statement used to produce this result set.
    /// </summary>
    protected internal SqlStatement Statement;
    /// <summary>
    /// The table that was used in the query.
    /// </summary>
    protected internal SqlTable Table;
    /// <summary>
    /// The columns that are included in this result set. These columns are obtained from the
    /// SqlStatement.
    /// </summary>
    protected internal SqlCollection<SqlColumn> Columns;

    /// <summary>
    /// The number of rows affected by the statement.
    /// </summary>
    private int rowsAffected;
    /// <summary>
    /// The current row index. -1 is a special value that indiicates that it is before the
    /// first row.
    /// </summary>
    protected internal int Cursor;
    /// <summary>
    /// Created in Initialize only if none was set through SetColumnResolver.
    /// </summary>
    protected internal IColumnResolver ColumnResolver;
    private IJoinFactory joinFactory;
    /// <summary>
    /// Read by subclasses' SetSource. When it is set, RowSourceResultSet leaves the replaced source
    /// unreset.
    /// </summary>
    protected internal bool KeepSource;
    private IRequestBody openStream;
    /// <summary>
    /// The row whose binary values are cached, or -1 when nothing is cached. binaryCache holds one
    /// entry per column for that row, with DBNull.Value marking a known null.
    /// </summary>
    private int binaryRow;
    private int binaryColumn;
    private object[] binaryCache;
    private DataRow2 rowData;
    /// <summary>
    /// Per-column extension names, with null entries for ordinary columns. They are built on the
    /// first SetRowData and checked by ReadValue before ReadRawValue.
    /// </summary>
    protected internal string[] ExtensionColumnNames;

    public abstract override int GetRowCount();
    internal abstract void SetSource(object source);
    protected internal abstract string ReadRawValue(int column);

    /// <summary>
    /// Passes null as the inner set to the base.
    /// </summary>
    protected internal ResultSetBase2(IDataConnection2 connection, SqlStatement statement) : base(connection, null) {
      Statement = statement;
      if (statement != null) {
        Table = statement.GetTable();
        Columns = statement.GetColumns();
      }
      else {
        Table = null;
        Columns = null;
      }
      rowsAffected = -1;
      Cursor = -1;
      binaryRow = -1;
      binaryColumn = -1;
      ExtensionColumnNames = null;
    }

    public virtual void Initialize(KeyValueMap<string, ColumnSet> columnSets) {
      if (ColumnResolver == null) {
        ColumnResolver = new DefaultColumnResolver(M, Statement, columnSets, M.GetBoolOption(DbOptions.FlexibleSchema, false));
      }
      // BuildColumns throws if any column cannot be resolved, which stops Initialize before
      // base.N() runs.
      BuildColumns(Columns);
      base.N();
    }

    public void SetKeepSource(bool keepSource) {
      KeepSource = keepSource;
    }

    public void SetRowsAffected(int count) {
      rowsAffected = count;
    }

    public void SetColumnResolver(IColumnResolver resolver) {
      ColumnResolver = resolver;
    }

    public void SetRowData(DataRow2 data) {
      rowData = data;
      // Extension names are built only once, from Columns, which must already be set. A later call
      // only swaps the row data.
      if (ExtensionColumnNames == null) {
        BuildExtensionColumns();
      }
    }

    public virtual object SaveState() {
      return null;
    }

    public virtual void RestoreState(object state) {
      Cursor = -1;
      openStream = null;
      binaryRow = -1;
      binaryColumn = -1;
      binaryCache = null;
    }

    public override bool Previous() {
      // Stops at row 0 and never moves the cursor back to -1.
      if (Cursor > 0) {
        Cursor--;
        return true;
      }
      return false;
    }

    public override bool Next() {
      int count = GetRowCount();
      if (A != null) {
        A.Log(6, LogModules.vv, "QueryRS.Cursor: {0} of {1}", Cursor + 1, count);
      }
      // Moves at most to count - 1. With 0 rows, Next returns false from -1.
      if (Cursor < count - 1) {
        Cursor++;
        return true;
      }
      return false;
    }

    public override bool Absolute(int row) {
      int count = GetRowCount();
      // Accepts -1 through count - 1 and throws for anything else.
      if (row >= -1 && row < count) {
        Cursor = row;
        return true;
      }
      throw new ConnectorException("QueryResultSet", ErrorFactory.m("Index out of range: The index must be between 1 and {0}.", 0, count));
    }

    public override void Close() {
      Statement = null;
      Table = null;
      Columns = null;
      rowsAffected = -1;
      Cursor = -1;
      rowData = null;
      ColumnResolver = null;
      ReleaseBinaryState();
      base.Close();
    }

    public override object GetValue(int column) {
      // -99 tells ReadValue to use the column's own data type, and -1 tells it to take the scale
      // from metadata.
      return ReadValue(column, -99, -1);
    }

    public override object GetValue(int column, int dataType) {
      return ReadValue(column, dataType, -1);
    }

    public override int GetRowsAffected() {
      return rowsAffected;
    }

    public override int GetRow() {
      return Cursor;
    }

    private void BuildExtensionColumns() {
      int count = Columns.Size();
      ExtensionColumnNames = new string[count];
      for (int i = 0; i < Columns.Size(); ++i) {
        SqlColumnMeta meta = Columns.Get(i).GetMetadata();
        if (!StringUtil.Nm(meta.ExtensionType)) {
          ExtensionColumnNames[i] = meta.GetInfo().GetColumnName();
        }
      }
    }

    private void BuildColumns(SqlCollection<SqlColumn> columns) {
      int count = (columns == null ? 0 : columns.Size());
      K = new ColumnInfo[count];
      for (int i = 0; i < count; ++i) {
        SqlColumn column = columns.Get(i);
        ColumnInfo info = ColumnResolver.rq(Table, column);
        if (info == null) {
          throw ErrorFactory.N("", "The column '{0}' was not found.", column.HasAlias() ? column.GetAlias() : column.GetColumnName());
        }
        string tableName = info.GetTableName();
        string tableAlias;
        // When StringUtil.Nm holds for the resolved table name, both table name and alias are
        // cleared. Otherwise the alias comes from the column's table, then from the statement's
        // table, and finally falls back to the table name itself.
        if (StringUtil.Nm(tableName)) {
          tableName = null;
          tableAlias = null;
        }
        else {
          SqlTable table = column.GetTable();
          if (table == null) {
            table = Statement.GetTable();
          }
          tableAlias = table == null ? tableName : table.GetAlias();
        }
        K[i] = MetaInfo.CreateFrom(i, tableName, tableAlias, info.GetColumnName(), column.GetAlias(), info);
        // The new ColumnInfo is also stored on the SqlColumn as its metadata. ListResultSet's slot
        // building and BuildExtensionColumns read it from there.
        column.SetMetadata(CreateColumnMeta(column, K[i]));
      }
    }

    /// <summary>
    /// Chooses the name used to find the column in raw rows, with later steps overriding earlier
    /// ones. It starts from the resolved column name. That name is replaced by internalcolumnname
    /// when UseInternalName is on and EdmTypeMapper.wS is false for the table. It is then replaced
    /// by the lowercased alias for any column that is not a SqlGeneralColumn, or for an aliased
    /// column when SourceResolvesAliases is on.
    /// </summary>
    private SqlColumnMeta CreateColumnMeta(SqlColumn column, ColumnInfo info) {
      SqlColumnMeta meta = new SqlColumnMeta(info);
      meta.OriginalName = meta.GetInfo().GetColumnName();
      string alias = column.GetAlias();
      if (StringUtil.Nm(meta.OriginalName)) {
        meta.OriginalName = "";
      }
      if (StringUtil.Nm(alias)) {
        alias = "";
      }
      alias = alias.ToLower();
      string extension = meta.GetInfo().GetExtraInfo("extension");
      if (!StringUtil.Nm(extension)) {
        meta.ExtensionType = extension;
      }
      string tableName = meta.GetInfo().GetTableName();
      if (StringUtil.Nm(tableName) && Table != null) {
        tableName = Table.GetName();
      }
      if (M != null && !StringUtil.Nm(tableName) && M.GetBoolOption(DbOptions.UseInternalName, false) && !EdmTypeMapper.wS(tableName)) {
        string internalName = info.GetExtraInfo("internalcolumnname");
        if (!StringUtil.Nm(internalName)) {
          meta.OriginalName = internalName;
        }
      }
      if (!(column is SqlGeneralColumn)) {
        meta.OriginalName = alias;
      }
      if (M.GetBoolOption(DbOptions.SourceResolvesAliases, false) && Table != null && !EdmTypeMapper.wS(Table.GetName()) && column.HasAlias()) {
        meta.OriginalName = alias;
      }
      return meta;
    }

    private object ReadValue(int column, int dataType, int scale) {
      // Reading before the first Next, or after a reset, throws.
      if (Cursor == -1) {
        throw new ConnectorException("CBaseResultSet", ErrorFactory.m("You must iterate through the result set and check for the next row before reading from it.", Array.Empty<object>()));
      }
      ColumnInfo info = null;
      if (dataType == -99) {
        info = K[column];
        dataType = info.GetDataType();
      }
      // For data types 7, 8 and 15, a scale of -1 is replaced by the scale in the column's
      // metadata.
      if (dataType == 7 || dataType == 8 || dataType == 15) {
        if (scale == -1) {
          if (info == null) {
            info = K[column];
          }
          scale = info.GetScale();
        }
      }
      // Extension columns are answered from rowData by name and skip conversion entirely.
      if (ExtensionColumnNames != null) {
        string extensionName = ExtensionColumnNames[column];
        if (!StringUtil.Nm(extensionName)) {
          return rowData.Dq(extensionName);
        }
      }
      string raw = ReadRawValue(column);
      if (info == null) {
        info = K[column];
      }
      // The join path runs only when the requested type and the column type are both 1, the binary
      // type is 3, and a join factory is configured. Otherwise the raw string is converted as
      // usual.
      if (dataType == 1 && info.GetDataType() == 1 && info.GetBinaryDataType() == 3) {
        IJoinFactory factory = GetJoinFactory();
        if (factory != null) {
          return ReadBinaryValue(factory, info, column, raw);
        }
      }
      try {
        // When p[column] fails, the message leaves out the raw value and the inner exception if
        // jek is set. When v(dataType) holds, the message is logged and null is returned instead
        // of throwing.
        return p[column].JG(raw, dataType, scale);
      }
      catch (Exception ex) {
        SqlStringBuilder message = new SqlStringBuilder();
        if (jek) {
          message.OGI("Error obtaining value for column '" + info.GetColumnName() + "'. ");
        }
        else {
          message.OGI("Error obtaining value '" + raw + "' for column '" + info.GetColumnName() + "'. ");
        }
        message.OGI("Failed to convert  to datatype: '" + EdmTypeMapper.N(dataType) + "'. The original datatype of the column is: '" + EdmTypeMapper.N(info.GetDataType()) + "'.");
        if (!jek) {
          message.OGI(" Original Exception: " + StringUtil.CJ(ex));
        }
        if (v(dataType)) {
          if (A != null) {
            A.Log(0, LogModules.vA, message.ToString());
          }
          return null;
        }
        if (jek) {
          throw new ConnectorException("", message.ToString());
        }
        throw new ConnectorException("", message.ToString(), ex);
      }
    }

    private object ReadBinaryValue(IJoinFactory factory, ColumnInfo info, int column, string raw) {
      object value = null;
      // The cache is per row, so moving to another row discards it. A cached byte[] or
      // DBNull.Value answers repeat reads without calling the factory again.
      if (binaryCache == null || binaryRow != GetRow()) {
        binaryCache = new object[GetColumnCount()];
      }
      else {
        value = binaryCache[column];
        if (value is byte[]) {
          return value;
        }
        if (value == DBNull.Value) {
          return null;
        }
      }
      DataRow2 source = DefaultSourceFactory.CreateDefaultSource();
      source.Lc("Value", raw);
      // Only an ODataConnection2 connection gets a join. Otherwise value stays null, and a null is
      // cached for the column.
      if (M is ODataConnection2) {
        value = factory.CreateJoin((ODataConnection2)M, info, source);
      }
      binaryRow = GetRow();
      binaryColumn = column;
      if (value != null) {
        MemoryStream buffer = new MemoryStream();
        IRequestBody body = (IRequestBody)value;
        byte[] chunk = new byte[1024];
        // The whole body is copied in 1024-byte chunks until d returns 0 or less, and body.OUV()
        // is called afterwards.
        while (true) {
          int read = body.d(chunk, 0, 1024);
          if (read <= 0) {
            break;
          }
          buffer.Write(chunk, 0, read);
        }
        body.OUV();
        value = buffer.ToArray();
      }
      binaryCache[column] = (value == null ? DBNull.Value : value);
      return value;
    }

    private void ReleaseBinaryState() {
      if (openStream != null) {
        try {
          openStream.OUV();
        }
        catch (Exception) {
        }
        finally {
          openStream = null;
        }
      }
      binaryRow = -1;
      binaryColumn = -1;
      binaryCache = null;
    }

    private IJoinFactory GetJoinFactory() {
      if (joinFactory == null) {
        // The BinaryDataOperation option holds a Type, which is instantiated through its
        // parameterless constructor. A null option leaves joinFactory null, so the option is read
        // again on each call.
        object factoryType = M.GetDbOption(DbOptions.BinaryDataOperation);
        if (factoryType != null) {
          joinFactory = (IJoinFactory)Activator.CreateInstance((Type)factoryType);
        }
      }
      return joinFactory;
    }

  }

}
