/*
 * Turns each row of an inner result set into zero or more output rows, one for each combination of
 * items that the chained cross-apply sources yield for that row. Next fetches an inner row,
 * restarts every source, then advances the sources through pendingSources and activeSources,
 * skipping inner rows whose sources yield nothing. A column reader whose MoveNextColumn is true
 * reads the inner row itself; any other returns text from its source's current item, which is then
 * converted to the column's type. The set moves forward only.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Represents a related source result that extracts columns.
  /// </summary>
  internal sealed class CrossApplyResultSet : BatchResultSetBase
  {
    private IResultSet innerResultSet;

    private IColumnReader[] columnReaders;

    private ISqlColumnBuilder[] sources;

    /// <summary>
    /// True when the current inner row has no combinations left, so the next call to Next must
    /// fetch a new inner row first.
    /// </summary>
    private bool needsNextRow;

    private ItemStack<ISqlColumnBuilder> pendingSources;

    private ItemStack<ISqlColumnBuilder> activeSources;

    private int rowIndex;
    private bool convertDateTimeToGmt;

    public CrossApplyResultSet(
      IResultSet resultSet, IDataConnection2 connection,
      IColumnReader[] columnReaders, ISqlColumnBuilder[] sources)
      : base(connection, null)
    {
      innerResultSet = resultSet;
      this.columnReaders = columnReaders;
      this.sources = sources;
      needsNextRow = true;
      pendingSources = new ItemStack<ISqlColumnBuilder>();
      activeSources = new ItemStack<ISqlColumnBuilder>();
      rowIndex = -1;
      K = BuildColumnInfos();
      base.N();
      // Read once from the connection's convertdatetimetogmt property, false when unset, and
      // passed to every text conversion in ReadValue.
      convertDateTimeToGmt = connection.GetBoolProperty("convertdatetimetogmt",
        false);
    }

    public override bool Previous()
    {
      return false;
    }

    public override bool Next()
    {
      if (needsNextRow && !FetchNextRow())
      {
        return false;
      }
      // Try the next combination for the current inner row; when none is left, fetch inner rows
      // until one whose sources yield a combination, or until the inner set ends.
      bool hasRow = this.AdvanceSources();
      needsNextRow = !hasRow;
      if (needsNextRow)
      {
        hasRow = FetchNextRow();
        while (hasRow && !this.AdvanceSources())
        {
          hasRow = FetchNextRow();
        }
      }
      if (hasRow)
      {
        rowIndex++;
      }
      return hasRow;
    }

    public override bool Absolute(int row)
    {
      return false;
    }

    public override void Close()
    {
      if (!U)
      {
        innerResultSet.Close();
        base.Close();
      }
    }

    public override int GetRow()
    {
      return rowIndex;
    }

    public override int GetRowsAffected()
    {
      return innerResultSet.GetRowsAffected();
    }

    public override void AddNextPageWatcher(INextPageWatcher watcher)
    {
      innerResultSet.AddNextPageWatcher(watcher);
    }

    public override object GetValue(int column)
    {
      return GetValue(column, -99);
    }

    public override object GetValue(int column, int type)
    {
      return ReadValue(column, type);
    }

    private object ReadValue(int column, int type)
    {
      if (column < 0 || column >= columnReaders.Length)
      {
        return null;
      }
      int dataType;
      // -99 means no type was requested: 16 is used unless K supplies the column's own data type
      // below.
      if (type == -99)
      {
        dataType = 16;
      }
      else
      {
        dataType = type;
      }
      int scale = 0;
      if (column > -1 && K != null)
      {
        ColumnInfo info = K[column];
        if (type == -99)
        {
          dataType = info.GetDataType();
        }
        // Only data types 7, 8 and 15 pass the column's scale to the conversion; all others use 0.
        if (dataType == 7 || dataType == 8 || dataType == 15)
        {
          scale = info.GetScale();
        }
      }
      IColumnReader reader = columnReaders[column];
      if (reader.MoveNextColumn())
      {
        return reader.ReadColumnValue(innerResultSet, dataType);
      }
      string text = reader.ReadColumnName(innerResultSet);
      if (dataType == -99)
      {
        dataType = K[column].GetDataType();
      }
      // A failed conversion is logged and turned into null only when v(dataType) holds; for other
      // types the exception reaches the caller.
      try
      {
        return p[column].T.C(text, dataType, scale, convertDateTimeToGmt);
      }
      catch (Exception ex)
      {
        if (v(dataType))
        {
          if (M != null)
          {
            ILogger logger = M.GetLogger();
            if (logger != null)
            {
              logger.Log(0,
                LogModules.U,
                ExceptionFormatter.N(ex));
            }
          }
          return null;
        }
        throw;
      }
    }

    private ColumnInfo[] BuildColumnInfos()
    {
      ColumnInfo[] infos = new ColumnInfo[columnReaders.Length];
      int i;
      for (i = 0; i < infos.Length; i++)
      {
        infos[i] = columnReaders[i].GetCurrentColumn();
      }
      return infos;
    }

    /// <summary>
    /// Takes sources from activeSources in the order W gives them: a source with another item goes
    /// back to activeSources and ends the search; an exhausted one is restarted with
    /// SetNullable(false) and moved to pendingSources to begin again. Returns false when every
    /// active source is exhausted.
    /// </summary>
    private bool AdvanceActiveSources()
    {
      while (!activeSources.B())
      {
        ISqlColumnBuilder source = activeSources.W();
        if (source.IsPrimaryKey())
        {
          activeSources.H(source);
          return true;
        }
        source.SetNullable(false);
        pendingSources.H(source);
      }
      return false;
    }

    /// <summary>
    /// Moves each source in pendingSources onto its first item; if one has none, it is restarted,
    /// put back, and an active source is advanced instead, which repeats the search. Returns true
    /// once every source sits on an item.
    /// </summary>
    private bool AdvanceSources()
    {
      if (pendingSources.B() && !AdvanceActiveSources())
      {
        return false;
      }
      while (pendingSources.i() > 0)
      {
        ISqlColumnBuilder source = pendingSources.W();
        if (!source.IsPrimaryKey())
        {
          source.SetNullable(false);
          pendingSources.H(source);
          return AdvanceActiveSources();
        }
        activeSources.H(source);
      }
      return true;
    }

    /// <summary>
    /// Moves the inner set forward, then tells every source to reload (SetNullable(true)) and hands
    /// it to pendingSources in reverse array order, ready for AdvanceSources.
    /// </summary>
    private bool FetchNextRow()
    {
      needsNextRow = false;
      bool hasRow = innerResultSet.Next();
      pendingSources.g();
      activeSources.g();
      int i;
      for (i = sources.Length - 1; i >= 0; i--)
      {
        sources[i].SetNullable(true);
        pendingSources.H(sources[i]);
      }
      return hasRow;
    }
  }
}
