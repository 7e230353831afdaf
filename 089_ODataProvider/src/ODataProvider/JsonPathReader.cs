/*
 * Cross-apply source for JSON text: it supplies ColumnReaderBase2 with a JsonParser built over the
 * column value and positioned at the root path, which is $ when none is given.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Reads JSON-formatted values as the rows of a cross apply.
  /// </summary>
  internal sealed class JsonPathReader : ColumnReaderBase2
  {
    private JsonParser jsonParser;

    private bool isArray;

    public JsonPathReader(
      IResultSet resultSet, int columnIndex,
      SqlCrossApply crossApply)
      : base(resultSet, columnIndex, crossApply)
    {
    }

    private string StripQuotes(string value)
    {
      if (value == null || value.Length == 0)
      {
        return value;
      }
      return StringUtil2.d(value, 1, value.Length - 1);
    }

    protected internal override string GetDefaultPath(string path)
    {
      if (!StringUtil.Nm(path))
      {
        return path;
      }
      return "$";
    }

    protected internal override void ResetReader(bool clear)
    {
      if (clear)
      {
        jsonParser = null;
      }
    }

    protected internal override bool HasValueAt(string path, int index)
    {
      // The base class counts items from 1, so index - 1 is used: item 1 of an array path p is
      // checked as p[0], while a non-array path is checked without an index.
      return jsonParser != null && jsonParser.j(FormatColumnName(path,
        index - 1, isArray));
    }

    protected internal override string ResolveDuplicateName(string name)
    {
      if (jsonParser != null)
      {
        return base.ResolveDuplicateName(name);
      }
      return null;
    }

    protected internal override string MapColumnName(string name)
    {
      // An unknown name gives null, except ##value (matched by StringUtil.TL) when the parser's
      // N() is 0.
      if (!jsonParser.j(name))
      {
        if (jsonParser.N() > 0)
        {
          return null;
        }
        if (!StringUtil.TL("##value", name))
        {
          return null;
        }
      }
      string text2 = null;
      int tokenType = jsonParser.d();
      // Token kind 2 is passed through StripQuotes, kinds 3 and 4 are returned as read, and any
      // other kind gives null.
      if (tokenType == 2)
      {
        text2 = StripQuotes(jsonParser.A());
      }
      else if (tokenType == 3 || tokenType == 4)
      {
        text2 = jsonParser.A();
      }
      return text2;
    }

    protected internal override int GetColumnCount()
    {
      return jsonParser.N();
    }

    protected internal override string ReadColumnName(int index)
    {
      return jsonParser.y(index);
    }

    protected internal override bool[] InitializeReader(
      string value, string path)
    {
      jsonParser = new JsonParser();
      jsonParser.X(true);
      jsonParser.d(value);
      jsonParser.H();
      jsonParser.S(path);
      // The two flags returned become hasMultipleItems and emitEmptyRow in the base class.
      isArray = jsonParser.d() == 1;
      return new bool[] {
          isArray,
          jsonParser.N() == 0
        };
    }
  }
}
