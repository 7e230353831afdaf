using System;
using EvdeFen.Sql;

namespace ODataProvider
{
  /// <summary>
  /// Reads XML-formatted values as the rows of a cross apply.
  /// </summary>
  internal sealed class XmlPathReader : ColumnReaderBase2
  {
    private int flags;

    private XmlDocumentReader xmlReader;

    public XmlPathReader(
      IResultSet resultSet, int columnIndex,
      SqlCrossApply crossApply)
      : base(resultSet, columnIndex, crossApply)
    {
      flags = CrossApplyRewriter.GetFlagsArgument(crossApply);
    }

    private bool UsesDirectMatch()
    {
      return flags == 1 ||
        flags == 0;
    }

    private bool UsesPathMatch()
    {
      return flags == 2 ||
        flags == 0;
    }

    private string FindDirectValue(string name)
    {
      for (int i = 0; i < xmlReader.A(); i++)
      {
        // Returns f(i) of the first entry whose d(i) matches the name under StringUtil.Tw, or null
        // when none does.
        if (StringUtil.Tw(name, xmlReader.d(i)))
        {
          return xmlReader.f(i);
        }
      }
      return null;
    }

    protected internal override string GetDefaultPath(string path)
    {
      if (!StringUtil.Nm(path))
      {
        return path;
      }
      return "/*/*";
    }

    protected internal override void ResetReader(bool clear)
    {
      if (clear)
      {
        xmlReader = null;
      }
    }

    protected internal override bool HasValueAt(string path, int index)
    {
      return xmlReader != null &&
        xmlReader.m(FormatColumnName(path, index, true));
    }

    protected internal override string MapColumnName(string name)
    {
      if (!xmlReader.m(name))
      {
        return null;
      }
      return xmlReader.t();
    }

    protected internal override int GetColumnCount()
    {
      return xmlReader.Q();
    }

    protected internal override string ReadColumnName(int index)
    {
      return xmlReader.P(index);
    }

    protected internal override bool[] InitializeReader(
      string value, string path)
    {
      xmlReader = new XmlDocumentReader();
      xmlReader.N(true);
      xmlReader.C(value);
      xmlReader.u();
      // A path ending in ] selects one item, so hasMultipleItems is false for it; emitEmptyRow is
      // always false, so a document with no matching item gives no rows.
      bool indexedPath = path.Trim().EndsWith("]");
      return new bool[] { !indexedPath, false };
    }

    protected internal override string ResolveDuplicateName(string name)
    {
      if (xmlReader == null)
      {
        return null;
      }
      string text = null;
      if (UsesDirectMatch())
      {
        text = FindDirectValue(name);
      }
      if (StringUtil.Nm(text) && UsesPathMatch())
      {
        text = base.ResolveDuplicateName(name);
      }
      return text;
    }
  }
}
