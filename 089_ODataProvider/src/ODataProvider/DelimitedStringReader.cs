/*
 * Cross-apply source that turns the delimited text in one column of the current inner row into
 * rows. On first use after a reload it reads the value and feeds it, through a CsvWriter, into a
 * DelimitedRowCursor, where the first record supplies column names and each later record becomes a
 * row. IsPrimaryKey then steps through the rows and ResolveColumnName looks a value up by column
 * name in the current row.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Reads delimited text values as the rows of a cross apply.
  /// </summary>
  internal sealed class DelimitedStringReader : ISqlColumnBuilder
  {
    private IResultSet resultSet;

    private int columnIndex;

    private SqlCrossApply crossApply;

    private bool loaded;

    private DelimitedStringReader.DelimitedRowCursor cursor;

    public DelimitedStringReader(
      IResultSet resultSet, int columnIndex,
      SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      this.crossApply = crossApply;
    }

    /// <summary>
    /// true forces a new read of the column on the next IsPrimaryKey; either way the cursor goes
    /// back before its first row.
    /// </summary>
    public void SetNullable(bool reload)
    {
      if (reload)
      {
        loaded = false;
      }
      if (cursor != null)
      {
        cursor.ResetPosition();
      }
    }

    public bool IsIdentity()
    {
      return cursor != null && cursor.MovePreviousRow();
    }

    public bool IsPrimaryKey()
    {
      if (!loaded)
      {
        Load();
      }
      return cursor != null && cursor.MoveNextRow();
    }

    public string ResolveColumnName(string name)
    {
      if (cursor != null)
      {
        return cursor.GetColumnValue(name);
      }
      return null;
    }

    public SqlColumnDefinition BuildColumnDefinition(
      SqlColumn column)
    {
      return crossApply.GetColumnDef(column);
    }

    public bool IsCrossApplyDefinition(SqlCrossApply other)
    {
      return (object)crossApply == (object)other;
    }

    private string GetDelimiter()
    {
      // The path argument of the cross apply serves as the delimiter; a comma is used when
      // StringUtil.Nm(text) holds.
      string text = CrossApplyRewriter.GetPathArgument(crossApply);
      if (StringUtil.Nm(text))
      {
        return ",";
      }
      return text;
    }

    private void Load()
    {
      loaded = true;
      string value = (string)resultSet.GetValue(columnIndex);
      cursor = new DelimitedStringReader.DelimitedRowCursor();
      // No CsvWriter runs when StringUtil.Nm(value) holds, so the cursor stays empty and the inner
      // row yields no rows.
      if (!StringUtil.Nm(value))
      {
        CsvWriter writer = new CsvWriter(cursor, GetDelimiter(), true);
        writer.S(value);
        writer.Ds();
      }
    }

    private sealed class DelimitedRowCursor : IAliasResolver
    {
      /// <summary>
      /// False until the first ClearAliases call; values arriving before it are treated as header
      /// names.
      /// </summary>
      private bool headerRead;

      private ArgumentList columnIndexes;

      private ItemList<ItemList<string>> rows;

      private ItemList<string> currentRow;

      /// <summary>
      /// -1 means before the first row; MoveNextRow advances first and then checks against the
      /// count.
      /// </summary>
      private int position;

      public DelimitedRowCursor()
      {
        headerRead = false;
        columnIndexes = new ArgumentList();
        rows = new ItemList<ItemList<string>>();
        position = -1;
      }

      public int RowCount()
      {
        return rows.y();
      }

      public bool MoveNextRow()
      {
        position++;
        return position < this.RowCount();
      }

      public bool MovePreviousRow()
      {
        position--;
        return position >= 0;
      }

      public void ResetPosition()
      {
        position = -1;
      }

      public string GetColumnValue(string name)
      {
        if (position < 0 || position >= this.RowCount())
        {
          return null;
        }
        ItemList<string> row = (ItemList<string>)rows.C(position);
        // Names go through StringUtil.NU both when the header is stored and on lookup, so a header
        // and a requested name match after the same change.
        name = StringUtil.NU(name);
        if (columnIndexes.ContainsKey((object)name))
        {
          int index = (int)columnIndexes.B(name);
          // A row shorter than the header gives null for its missing fields.
          if (index >= 0 && index < row.y())
          {
            return (string)row.C(index);
          }
        }
        return null;
      }

      public void ResolveAlias(string value)
      {
        if (!headerRead)
        {
          columnIndexes.S(
            StringUtil.NU(value),
            (object)columnIndexes.W());
          return;
        }
        if (currentRow == null)
        {
          currentRow = new ItemList<string>();
        }
        currentRow.Add(value);
      }

      public void ClearAliases()
      {
        headerRead = true;
        // Records with no values are dropped, so blank records do not become rows.
        if (currentRow != null && currentRow.y() > 0)
        {
          rows.Add(currentRow);
        }
        currentRow = null;
      }
    }
  }

}
