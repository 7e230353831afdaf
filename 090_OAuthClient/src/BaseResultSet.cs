/*
 * Gives a cursor over the rows of a SQL statement's result, with two concrete row sources: an
 * in-memory list of items and a row reader. Initialize must run before any read. It creates a
 * column resolver if none was set, maps each statement column to a ColumnInfo (throwing for one it
 * cannot find), attaches column metadata and sets up converters. Next, Previous and Absolute move
 * RowIndex, which starts at -1. ReadValue then takes a column's text from the subclass through
 * ReadColumnText and converts it to the requested type, or returns an item attribute for extension
 * columns once SetItem has loaded their names. Binary columns of one stored kind are fetched
 * through an operation named by a session option, and cached per row.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.IO;
using System.Collections;

namespace OAuthClient
{
  /// <summary>
  /// Holds the shared cursor, metadata and conversion logic. Subclasses supply the row count, the
  /// text of a column in the current row, and the way a new row source is swapped in.
  /// </summary>
  internal abstract class BaseResultSet : ResultSetBase2
  {
    /// <summary>
    /// Its table and columns drive BuildMetadata. It may be null, in which case Table and Columns
    /// stay null and no columns are mapped.
    /// </summary>
    protected internal SqlStatement Statement;

    protected internal SqlTable Table;

    protected internal SqlCollection<SqlColumn> Columns;

    /// <summary>
    /// Attribute names for extension columns, indexed like Columns. The array is null until SetItem
    /// loads it. Entries for ordinary columns stay null, so ReadValue falls through to
    /// ReadColumnText for them.
    /// </summary>
    protected internal string[] ColumnNames;

    protected internal ColumnMapper2 Resolver;

    /// <summary>
    /// Zero-based current row. -1 means the cursor is before the first row, and ReadValue rejects
    /// reads there.
    /// </summary>
    protected internal int RowIndex;

    /// <summary>
    /// When true, ReaderResultSet leaves its row source open on Close and ResetSource.
    /// PagedResultSet.EnableCache sets it.
    /// </summary>
    protected internal bool KeepSource;

    /// <summary>
    /// Stays -1 until SetRowsAffected supplies a count.
    /// </summary>
    private int rowsAffected;

    private BinaryOperation binaryOperation;

    private BinaryValue binaryStream;

    /// <summary>
    /// The row whose binary values binaryCache holds. Moving to any other row makes the next binary
    /// read start a new cache.
    /// </summary>
    private int cachedRow;

    private int cachedColumn;

    /// <summary>
    /// One slot per column for cachedRow. A slot holds a byte array, DBNull.Value for a value
    /// fetched as null, or null when nothing has been fetched yet.
    /// </summary>
    private object[] binaryCache;

    private MIRORELItem currentItem;

    public abstract override int RowCount();

    internal abstract void ResetSource(object source);

    protected internal abstract string ReadColumnText(int column);

    /// <summary>
    /// No inner result set is handed to the base, because rows come from ReadColumnText. The cursor
    /// and binary-cache markers all start at -1.
    /// </summary>
    protected internal BaseResultSet(IDataSession session, SqlStatement statement)
      : base(session, null)
    {
      this.Statement = statement;
      if (statement != null)
      {
        this.Table = statement.GetTable();
        this.Columns = statement.GetColumns();
      }
      else
      {
        this.Table = null;
        this.Columns = null;
      }
      this.rowsAffected = -1;
      this.RowIndex = -1;
      this.cachedRow = -1;
      this.cachedColumn = -1;
      this.ColumnNames = null;
    }

    /// <summary>
    /// Must run before any read, because ReadValue indexes ColumnInfos. The resolver is created
    /// here only if SetColumnResolver did not already supply one, and BuildMetadata needs it.
    /// </summary>
    public virtual void Initialize(VariableDictionary<string, ColumnInfoCollection> schemas)
    {
      if (this.Resolver == null)
      {
        this.Resolver = new ColumnResolver(base.Session, this.Statement, schemas, base.Session.GetDbOptionFlag(DbOptions.FlexibleSchema, false));
      }
      this.BuildMetadata(this.Columns);
      this.InitConverters();
    }

    public void SetKeepSource(bool keepSource)
    {
      this.KeepSource = keepSource;
    }

    public void SetRowsAffected(int count)
    {
      this.rowsAffected = count;
    }

    public void SetColumnResolver(ColumnMapper2 resolver)
    {
      this.Resolver = resolver;
    }

    /// <summary>
    /// Column names are loaded only on the first call. Later calls just swap the item whose
    /// attributes back the extension columns. This needs the column metadata that Initialize
    /// attaches.
    /// </summary>
    public void SetItem(MIRORELItem item)
    {
      this.currentItem = item;
      if (this.ColumnNames == null)
      {
        this.LoadColumnNames();
      }
    }

    /// <summary>
    /// The base has no row state to snapshot. ItemResultSet overrides this so PagedResultSet can
    /// cache pages.
    /// </summary>
    public virtual object SaveState()
    {
      return null;
    }

    /// <summary>
    /// The argument is ignored here, and overrides apply it before calling this. It rewinds to
    /// before the first row and drops the binary cache, so the next Next lands on row 0 of the
    /// restored rows.
    /// </summary>
    public virtual void RestoreState(object state)
    {
      this.RowIndex = -1;
      this.binaryStream = null;
      this.cachedRow = -1;
      this.cachedColumn = -1;
      this.binaryCache = null;
    }

    /// <summary>
    /// Stops at row 0. From -1 or 0 it returns false without moving.
    /// </summary>
    public override bool Previous()
    {
      if (RowIndex > 0)
      {
        RowIndex--;
        return true;
      }
      return false;
    }

    /// <summary>
    /// With 3 rows, RowIndex goes -1, 0, 1, 2 on successive calls. The fourth call returns false
    /// and leaves RowIndex at 2. The position is logged at level 6 before the move.
    /// </summary>
    public override bool Next()
    {
      int count = RowCount();
      if (this.Logger != null)
      {
        this.Logger.Log(6, LogCategory.SqlResultSet, "QueryRS.Cursor: {0} of {1}", RowIndex + 1, count);
      }
      if (RowIndex < count - 1)
      {
        RowIndex++;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Accepts -1 (before the first row) up to count-1. Any other index throws rather than
    /// returning false.
    /// </summary>
    public override bool Absolute(int index)
    {
      int count = RowCount();
      if (index >= -1 && index < count)
      {
        RowIndex = index;
        return true;
      }
      throw new MIRORELException("QueryResultSet", ErrorFactory.FormatMessage("Index out of range: The index must be between 1 and {0}.", 0, count));
    }

    /// <summary>
    /// Drops the statement, metadata sources, item and resolver. ReleaseBinary also resets the
    /// binary cache before the base closes.
    /// </summary>
    public override void Close()
    {
      this.Statement = null;
      this.Table = null;
      this.Columns = null;
      this.rowsAffected = -1;
      this.RowIndex = -1;
      this.currentItem = null;
      this.Resolver = null;
      this.ReleaseBinary();
      base.Close();
    }

    /// <summary>
    /// -99 tells ReadValue to use the column's own data type. -1 lets it take the scale from
    /// metadata where one is needed.
    /// </summary>
    public override object GetValue(int column)
    {
      return this.ReadValue(column, -99, -1);
    }

    public override object GetValue(int column, int dataType)
    {
      return this.ReadValue(column, dataType, -1);
    }

    public override int GetRowsAffected()
    {
      return rowsAffected;
    }

    public override int GetRow()
    {
      return RowIndex;
    }

    /// <summary>
    /// Only columns whose metadata has an ExtensionType get a name, taken from their ColumnInfo.
    /// The metadata comes from BuildMetadata, so this fails if Initialize has not run.
    /// </summary>
    private void LoadColumnNames()
    {
      int count = this.Columns.Size();
      this.ColumnNames = new string[count];
      for (int index = 0; index < this.Columns.Size(); index++)
      {
        SqlColumnMeta meta = this.Columns.Get(index).GetMetadata();
        if (!StringUtil2.IsNullOrEmpty(meta.ExtensionType))
        {
          this.ColumnNames[index] = meta.GetInfo().GetColumnName();
        }
      }
    }

    /// <summary>
    /// Maps each column through the resolver to a ColumnInfo stored at the same position, and
    /// attaches a SqlColumnMeta to the column itself. A column that cannot be mapped throws, naming
    /// its alias if it has one. With null columns, ColumnInfos becomes an empty array.
    /// </summary>
    private void BuildMetadata(SqlCollection<SqlColumn> columns)
    {
      int count = (columns == null) ? 0 : columns.Size();
      this.ColumnInfos = new ColumnInfo[count];
      for (int index = 0; index < count; index++)
      {
        SqlColumn column = columns.Get(index);
        ColumnInfo info = this.Resolver.MapColumn(this.Table, column);
        if (info == null)
        {
          throw ErrorFactory.CreateException("", "The column '{0}' was not found.", new object[1]
          {
            (!column.HasAlias()) ? column.GetColumnName() : column.GetAlias()
          });
        }
        string tableName = info.GetTableName();
        string tableAlias;
        // With no table name, no alias is recorded either. Otherwise the alias comes from the
        // column's own table, then from the statement's table, and falls back to the table name
        // when neither table exists.
        if (StringUtil2.IsNullOrEmpty(tableName))
        {
          tableName = null;
          tableAlias = null;
        }
        else
        {
          SqlTable table = column.GetTable();
          if (table == null)
          {
            table = this.Statement.GetTable();
          }
          tableAlias = ((table != null) ? table.GetAlias() : tableName);
        }
        this.ColumnInfos[index] = MetaInfo.CreateFrom(index, tableName, tableAlias, info.GetColumnName(), column.GetAlias(), info);
        column.SetMetadata(this.CreateColumnMeta(column, this.ColumnInfos[index]));
      }
    }

    /// <summary>
    /// Works out OriginalName, the name ItemResultSet later uses to find the value in an item.
    /// Later steps override earlier ones: first the resolved column name, then the internal column
    /// name, then the lower-cased alias for any column that is not a SqlGeneralColumn, or for an
    /// aliased column when sources resolve aliases. For example, a computed column aliased 'Total'
    /// ends with 'total', and one without an alias ends with an empty name.
    /// </summary>
    private SqlColumnMeta CreateColumnMeta(SqlColumn column, ColumnInfo info)
    {
      SqlColumnMeta meta = new SqlColumnMeta(info);
      meta.OriginalName = meta.GetInfo().GetColumnName();
      string alias = column.GetAlias();
      if (StringUtil2.IsNullOrEmpty(meta.OriginalName))
      {
        meta.OriginalName = "";
      }
      // A missing alias becomes an empty string so that the ToLower call below has a value to work
      // on.
      if (StringUtil2.IsNullOrEmpty(alias))
      {
        alias = "";
      }
      alias = alias.ToLower();
      string extension = meta.GetInfo().GetExtraInfo("extension");
      if (!StringUtil2.IsNullOrEmpty(extension))
      {
        meta.ExtensionType = extension;
      }
      string tableName = meta.GetInfo().GetTableName();
      if (StringUtil2.IsNullOrEmpty(tableName) && this.Table != null)
      {
        tableName = this.Table.GetName();
      }
      // The internal name is used only when the option is on, a table name is known from the info
      // or the statement's table, that table is not a system table, and the info carries an
      // internal column name.
      if (base.Session != null && !StringUtil2.IsNullOrEmpty(tableName) && base.Session.GetDbOptionFlag(DbOptions.UseInternalName, false) && !TimeConstants.IsSystemTable(tableName))
      {
        string internalName = info.GetExtraInfo("internalcolumnname");
        if (!StringUtil2.IsNullOrEmpty(internalName))
        {
          meta.OriginalName = internalName;
        }
      }
      if (!(column is SqlGeneralColumn))
      {
        meta.OriginalName = alias;
      }
      if (base.Session.GetDbOptionFlag(DbOptions.SourceResolvesAliases, false) && this.Table != null && !TimeConstants.IsSystemTable(this.Table.GetName()) && column.HasAlias())
      {
        meta.OriginalName = alias;
      }
      return meta;
    }

    /// <summary>
    /// Steps: resolve the type from metadata when -99 is passed, take the scale from metadata for
    /// types 7, 8 and 15 when none was given, return the item attribute for an extension column,
    /// and otherwise fetch the text. That text goes to ReadBinaryValue in one binary case, and to
    /// the column's converter in all others.
    /// </summary>
    private object ReadValue(int column, int dataType, int scale)
    {
      // -1 means neither Next nor Absolute has placed the cursor on a row yet.
      if (RowIndex == -1)
      {
        throw new MIRORELException("CBaseResultSet", ErrorFactory.FormatMessage("You must iterate through the result set and check for the next row before reading from it.", Array.Empty<object>()));
      }
      ColumnInfo info = null;
      if (dataType == -99)
      {
        info = this.ColumnInfos[column];
        dataType = info.GetDataType();
      }
      if ((dataType == 7 || dataType == 8 || dataType == 15) && scale == -1)
      {
        if (info == null)
        {
          info = this.ColumnInfos[column];
        }
        scale = info.GetScale();
      }
      // An extension column skips text conversion and returns the raw attribute of the item set
      // through SetItem.
      if (this.ColumnNames != null)
      {
        string name = this.ColumnNames[column];
        if (!StringUtil2.IsNullOrEmpty(name))
        {
          return currentItem.GetAttr(name);
        }
      }
      string text = ReadColumnText(column);
      if (info == null)
      {
        info = ColumnInfos[column];
      }
      // The binary path is taken only when both the requested and the stored type are 1, the
      // binary subtype is 3, and a binary operation is configured. Otherwise the text goes through
      // the normal converter.
      if (dataType == 1 && info.GetDataType() == 1 && info.GetBinaryDataType() == 3)
      {
        BinaryOperation operation = this.GetBinaryOperation();
        if (operation != null)
        {
          return this.ReadBinaryValue(operation, info, column, text);
        }
      }
      try
      {
        return this.Converters[column].ConvertValue(text, dataType, scale);
      }
      catch (Exception ex)
      {
        // The message leaves out the raw text when SuppressValues is on, and the original
        // exception's message is added only when it is off. If IsNullOnError allows it for this
        // type, the error is logged at level 0 and null is returned. Otherwise it throws,
        // attaching the inner exception only when values are not suppressed.
        TextBuilder2 builder = new TextBuilder2();
        if (this.SuppressValues)
        {
          builder.Append("Error obtaining value for column '" + info.GetColumnName() + "'. ");
        }
        else
        {
          builder.Append("Error obtaining value '" + text + "' for column '" + info.GetColumnName() + "'. ");
        }
        builder.Append("Failed to convert  to datatype: '" + TimeConstants.GetTypeName(dataType) + "'. The original datatype of the column is: '" + TimeConstants.GetTypeName(info.GetDataType()) + "'.");
        if (!this.SuppressValues)
        {
          builder.Append(" Original Exception: " + StringUtil2.GetExceptionMessage(ex));
        }
        if (this.IsNullOnError(dataType))
        {
          if (this.Logger != null)
          {
            this.Logger.Log(0, LogCategory.SqlTransaction, builder.ToString());
          }
          return null;
        }
        if (this.SuppressValues)
        {
          throw new MIRORELException("", builder.ToString());
        }
        throw new MIRORELException("", builder.ToString(), ex);
      }
    }

    /// <summary>
    /// A missing cache, or one built for another row, is replaced by empty slots for every column.
    /// Otherwise a cached byte array or DBNull marker is returned at once. On a miss, the column
    /// text goes into the 'Value' attribute of a fresh item, and the operation runs only when the
    /// session is an IConnection. A returned stream is copied into a byte array in 1024-byte chunks
    /// and then closed.
    /// </summary>
    private object ReadBinaryValue(BinaryOperation operation, ColumnInfo info, int column, string text)
    {
      object value = null;
      if (this.binaryCache == null || this.cachedRow != GetRow())
      {
        this.binaryCache = new object[GetColumnCount()];
      }
      else
      {
        value = this.binaryCache[column];
        if (value is byte[])
        {
          return value;
        }
        if (value == System.DBNull.Value)
        {
          return null;
        }
      }
      MIRORELItem item = ItemFactory.CreateEmptyItem();
      item.SetAttr("Value", text);
      if (base.Session is IConnection)
      {
        value = operation.Execute((IConnection)base.Session, info, item);
      }
      this.cachedRow = GetRow();
      this.cachedColumn = column;
      if (value != null)
      {
        System.IO.MemoryStream output = new System.IO.MemoryStream();
        BinaryValue stream = (BinaryValue)value;
        byte[] buffer = new byte[1024];
        while (true)
        {
          int read = stream.Read(buffer, 0, 1024);
          if (read <= 0)
          {
            break;
          }
          output.Write(buffer, 0, read);
        }
        stream.Close();
        value = output.ToArray();
      }
      // DBNull.Value records a null that has already been fetched, so reading the same cell again
      // returns null without calling the operation.
      this.binaryCache[column] = ((value == null) ? System.DBNull.Value : value);
      return value;
    }

    /// <summary>
    /// Errors while closing the stream are swallowed so that Close can go on. The cache markers are
    /// reset whether or not a stream existed.
    /// </summary>
    private void ReleaseBinary()
    {
      if (this.binaryStream != null)
      {
        try
        {
          binaryStream.Close();
        }
        catch (Exception)
        {
        }
        finally
        {
          binaryStream = null;
        }
      }
      this.cachedRow = -1;
      this.cachedColumn = -1;
      this.binaryCache = null;
    }

    /// <summary>
    /// Created once and lazily from the Type stored in the BinaryDataOperation session option.
    /// While that option is unset this returns null, and the option is checked again on later
    /// reads.
    /// </summary>
    private BinaryOperation GetBinaryOperation()
    {
      if (this.binaryOperation == null)
      {
        object operationType = base.Session.GetDbOption(DbOptions.BinaryDataOperation);
        if (operationType != null)
        {
          this.binaryOperation = (BinaryOperation)Activator.CreateInstance((Type)operationType);
        }
      }
      return this.binaryOperation;
    }
  }
  /// <summary>
  /// Reads rows from an in-memory item list. BuildColumnMaps maps each column once, either to a
  /// position in a vector item's value list or to a key looked up in an item's record.
  /// </summary>
  internal sealed class ItemResultSet : BaseResultSet
  {
    /// <summary>
    /// An Ordinal of 0 or more indexes a vector item's values. -1 means read by Key instead, and -2
    /// does the same but marks an extension column.
    /// </summary>
    internal sealed class ColumnMap
    {
      public int Ordinal;

      public ColumnKey Key;
    }

    /// <summary>
    /// The snapshot that SaveState returns for page caching. It holds references to the list and
    /// the maps, not copies of them.
    /// </summary>
    internal sealed class ItemState
    {
      public ItemList<MIRORELItem> Items;

      public ColumnMap[] ColumnMaps;
    }

    private ColumnMap[] columnMaps;

    private ItemList<MIRORELItem> items;

    /// <summary>
    /// A value whose identity marks a null cell. ReadColumnText compares against it by reference,
    /// not by string equality.
    /// </summary>
    private object nullMarker;

    private bool prefixDisabled;

    private bool useTableAlias;

    private bool qualifyNames;

    /// <summary>
    /// Defaults: table prefixes allowed, the alias preferred over the table name, and no name
    /// qualification.
    /// </summary>
    public ItemResultSet(IDataSession session, SqlStatement statement, ItemList<MIRORELItem> items)
      : base(session, statement)
    {
      this.items = items;
      this.prefixDisabled = false;
      this.useTableAlias = true;
      this.qualifyNames = false;
    }

    /// <summary>
    /// The maps read the column metadata that base.Initialize attaches, so they are built after it.
    /// </summary>
    public override void Initialize(VariableDictionary<string, ColumnInfoCollection> schemas)
    {
      base.Initialize(schemas);
      this.BuildColumnMaps();
    }

    /// <summary>
    /// Takes the next page's item list and rebuilds the maps, because the key index comes from the
    /// first item of the list. It then rewinds to before the first row.
    /// </summary>
    internal override void ResetSource(object source)
    {
      this.items = (ItemList<MIRORELItem>)source;
      this.columnMaps = null;
      this.BuildColumnMaps();
      base.RestoreState(null);
    }

    public void SetNullMarker(object marker)
    {
      this.nullMarker = marker;
    }

    public void SetQualifyNames(bool qualify)
    {
      this.qualifyNames = qualify;
    }

    public void SetPrefixDisabled(bool disabled)
    {
      this.prefixDisabled = disabled;
    }

    public void SetUseTableAlias(bool useAlias)
    {
      this.useTableAlias = useAlias;
    }

    public override int RowCount()
    {
      if (this.items == null)
      {
        return 0;
      }
      return this.items.Size();
    }

    public override object SaveState()
    {
      ItemState state = new ItemState();
      state.ColumnMaps = this.columnMaps;
      state.Items = this.items;
      return state;
    }

    /// <summary>
    /// The argument must be an ItemState from SaveState. Maps and items are restored before the
    /// base rewinds the cursor.
    /// </summary>
    public override void RestoreState(object state)
    {
      ItemState itemState = (ItemState)state;
      this.columnMaps = itemState.ColumnMaps;
      this.items = itemState.Items;
      base.RestoreState(state);
    }

    public override bool Previous()
    {
      if (this.items == null)
      {
        return false;
      }
      return base.Previous();
    }

    /// <summary>
    /// With no item list there are no rows, so this returns false at once.
    /// </summary>
    public override bool Next()
    {
      if (this.items == null)
      {
        return false;
      }
      return base.Next();
    }

    /// <summary>
    /// Runs only once, so a repeated Close does not reach the base again.
    /// </summary>
    public override void Close()
    {
      if (!this.IsClosed)
      {
        this.columnMaps = null;
        this.items = null;
        base.Close();
      }
    }

    /// <summary>
    /// A vector item is read by position, and a value list too short for that position gives null.
    /// Any other item is read by key from its record, while a vector item with a negative ordinal
    /// gives null. Text identical to nullMarker is returned as null.
    /// </summary>
    protected internal override string ReadColumnText(int column)
    {
      ColumnMap map = this.columnMaps[column];
      int ordinal = map.Ordinal;
      string text = null;
      MIRORELItem item = this.items.Get(this.RowIndex);
      if (item == null)
      {
        return null;
      }
      if (ordinal > -1)
      {
        ArrayList values = ((ItemWrapper)item).GetValues();
        if (values.Count > ordinal)
        {
          text = (string)values[ordinal];
        }
      }
      else if (!item.IsVectorItem())
      {
        text = ((ItemWrapper)item).GetRecord().GetString(map.Key, true);
      }
      if (this.nullMarker != null && this.nullMarker == (object)text)
      {
        return null;
      }
      return text;
    }

    /// <summary>
    /// The first item decides the mode: if it is a vector item, its key index maps names to
    /// positions. Extension columns always read by key. With an index, the key is the lower-cased
    /// OriginalName, prefixed with the table alias (or the table name when useTableAlias is off)
    /// when qualifying is on and prefixes are not disabled. For example, alias 'O' and name 'Id'
    /// give 'o.id'. The unlowered OriginalName is tried next, and if neither matches the ordinal is
    /// -1.
    /// </summary>
    private void BuildColumnMaps()
    {
      Hashtable keyIndex = null;
      if (this.items != null && this.items.Size() > 0 && ((ItemWrapper)this.items.Get(0)).IsVectorItem())
      {
        keyIndex = ((ItemWrapper)this.items.Get(0)).GetKeyIndex();
      }
      if (this.Columns == null)
      {
        this.columnMaps = new ColumnMap[0];
        return;
      }
      this.columnMaps = new ColumnMap[this.Columns.Size()];
      for (int index = 0; index < this.Columns.Size(); index++)
      {
        ColumnMap map = new ColumnMap();
        SqlColumnMeta meta = this.Columns.Get(index).GetMetadata();
        if (!StringUtil2.IsNullOrEmpty(meta.ExtensionType))
        {
          map.Ordinal = -2;
          map.Key = ResourceHelper.GetItemName(meta.OriginalName);
        }
        else if (keyIndex != null && meta.OriginalName != null)
        {
          string key;
          if (!this.prefixDisabled && this.qualifyNames)
          {
            string tableName = this.useTableAlias ? meta.GetInfo().GetTableAlias() : meta.GetInfo().GetTableName();
            key = ((!StringUtil2.IsNullOrEmpty(tableName)) ? (tableName + "." + meta.OriginalName).ToLower() : meta.OriginalName.ToLower());
          }
          else
          {
            key = meta.OriginalName.ToLower();
          }
          object ordinal = null;
          if (keyIndex.ContainsKey(key))
          {
            ordinal = keyIndex[key];
          }
          else if (keyIndex.ContainsKey(meta.OriginalName))
          {
            ordinal = keyIndex[meta.OriginalName];
          }
          if (ordinal != null)
          {
            map.Ordinal = (int)ordinal;
          }
          else
          {
            map.Ordinal = -1;
          }
        }
        else
        {
          // Without a key index, the normalized and optionally table-qualified name is turned into
          // the record key. If that yields no key, it retries with the unquoted OriginalName,
          // which is also written back to the metadata.
          map.Ordinal = -1;
          string name;
          if (this.qualifyNames)
          {
            string tableName = meta.GetInfo().GetTableName();
            if (tableName == null && this.Table != null)
            {
              tableName = this.Table.GetName();
            }
            name = tableName + "." + meta.OriginalName;
          }
          else
          {
            name = meta.OriginalName;
          }
          if (name != null)
          {
            name = StringUtil2.Normalize(name, true);
            if (meta != null)
            {
              if ((map.Key = ResourceHelper.GetItemName(name)) == null)
              {
                meta.OriginalName = StringUtil2.Unquote(meta.OriginalName);
                map.Key = ResourceHelper.GetItemName(meta.OriginalName);
              }
            }
          }
        }
        this.columnMaps[index] = map;
      }
    }
  }
  /// <summary>
  /// Reads rows from a RowSource2, addressing each cell by the current row index and column
  /// position.
  /// </summary>
  internal sealed class ReaderResultSet : BaseResultSet
  {
    private RowSource2 source;

    public ReaderResultSet(IDataSession session, SqlStatement statement, RowSource2 source)
      : base(session, statement)
    {
      this.source = source;
    }

    public override void Initialize(VariableDictionary<string, ColumnInfoCollection> schemas)
    {
      base.Initialize(schemas);
    }

    /// <summary>
    /// The source is closed only when KeepSource is false, but the reference is dropped either way.
    /// </summary>
    public override void Close()
    {
      if (this.source != null && !this.KeepSource)
      {
        this.source.Close();
      }
      this.source = null;
      base.Close();
    }

    public override int RowCount()
    {
      if (this.source != null)
      {
        return this.source.GetRowCount();
      }
      return 0;
    }

    /// <summary>
    /// Returns null once the source has been dropped.
    /// </summary>
    protected internal override string ReadColumnText(int column)
    {
      if (this.source != null)
      {
        return this.source.GetText(this.RowIndex, column);
      }
      return null;
    }

    /// <summary>
    /// Closes the old source unless it is kept, then rewinds. Absolute(-1) always succeeds, because
    /// -1 is accepted whatever the new source's row count.
    /// </summary>
    internal override void ResetSource(object source)
    {
      if (this.source != null && !this.KeepSource)
      {
        this.source.Close();
      }
      this.source = (RowSource2)source;
      base.RestoreState(null);
      this.Absolute(-1);
    }
  }
}
