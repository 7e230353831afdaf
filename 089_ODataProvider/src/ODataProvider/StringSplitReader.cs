/*
 * Cross-apply source that splits the string in one column of the current inner row into one row
 * per piece. On the first IsPrimaryKey after a reload, the value and separator are passed to
 * StringUtil.NU and a StringArrayCursor steps through the resulting array; ResolveColumnName
 * returns the current piece whatever name is asked for.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Splits a string value into the rows of a cross apply.
  /// </summary>
  internal sealed class StringSplitReader : ISqlColumnBuilder
  {
    private IResultSet resultSet;

    private int columnIndex;

    private SqlCrossApply crossApply;

    private bool loaded;

    private StringSplitReader.StringArrayCursor cursor;

    public StringSplitReader(
      IResultSet resultSet, int columnIndex,
      SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      this.crossApply = crossApply;
    }

    public void SetNullable(bool reload)
    {
      // true forces the column to be split again on the next IsPrimaryKey; in both cases the
      // cursor goes back before its first piece.
      if (reload)
      {
        loaded = false;
      }
      if (cursor != null)
      {
        cursor.Reset();
      }
    }

    public bool IsIdentity()
    {
      return cursor != null && cursor.MovePrevious();
    }

    public bool IsPrimaryKey()
    {
      if (!loaded)
      {
        Load();
      }
      return cursor != null && cursor.MoveNext();
    }

    public string ResolveColumnName(string name)
    {
      if (cursor != null)
      {
        return cursor.GetCurrentValue(name);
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

    private string GetSeparator()
    {
      // The path argument of the cross apply serves as the separator, with a comma when
      // StringUtil.Nm(separator) holds.
      string separator = CrossApplyRewriter.GetPathArgument(crossApply);
      if (!StringUtil.Nm(separator))
      {
        return separator;
      }
      return ",";
    }

    private void Load()
    {
      loaded = true;
      string[] values = StringUtil.NU((string)resultSet.GetValue(columnIndex),
        GetSeparator());
      cursor = new StringSplitReader.StringArrayCursor(values);
    }

    private sealed class StringArrayCursor
    {
      private string[] values;

      private int position;

      public StringArrayCursor(string[] values)
      {
        // A null array is replaced by one null entry, so the inner row still gives one row whose
        // value is null.
        this.values = values == null ?
          new string[]
          {
            null
          } : values;
        position = -1;
      }

      public int Count()
      {
        return values.Length;
      }

      public bool MoveNext()
      {
        position++;
        return position < Count();
      }

      public bool MovePrevious()
      {
        position--;
        return position >= 0;
      }

      public void Reset()
      {
        position = -1;
      }

      public string GetCurrentValue(string name)
      {
        // Before the first MoveNext or past the end, the value is null.
        if (position < 0 || position >= Count())
        {
          return null;
        }
        return values[position];
      }
    }
  }
}
