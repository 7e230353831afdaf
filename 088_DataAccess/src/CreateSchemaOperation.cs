/*
 * Builds a schema script for one table from live connection metadata and delivers it to a file, an
 * output stream or the filedata output, in that order of preference. Execute checks permissions
 * and calls WriteBody. WriteBody looks up table and column info with schema file generation
 * switched off on the connection, then writes the info element, api:set lines for connection
 * properties and one script block per named operation. Column lines are aligned in two steps.
 * BuildColumnAttributes records the widest text of every attribute in a shared sizes map, and
 * FormatColumnLine pads each attribute to that width plus a gap. Virtual members let subclasses
 * change metadata lookup, name formatting and the pieces written.
 */
using System;
using System.IO;

using EvdeFen.Sql;

namespace DataAccess
{
  internal class CreateSchemaOperation : CacheHandlerBase
  {
    protected internal ProviderConnection Connection;
    protected internal CacheContext Context;

    /// <summary>
    /// Set in WriteBody and then renamed after FileName. WriteInfo and WriteOperation read its
    /// table type.
    /// </summary>
    protected internal TableInfo Table;

    public string Describe()
    {
      return "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n</mirorel:info>";
    }
    public virtual void Execute(CacheContext context)
    {
      Context = context;
      Connection = (ProviderConnection)context.dH("connection");
      // The createschema permission is always required, and diskio only when output goes to a
      // named file.
      Connection.CheckPermissions("createschema", "CreateSchema");
      string text = context.dN("FileName");
      if (!StringUtil.IsNullOrEmpty(text))
      {
        Connection.CheckPermissions("diskio", "CreateSchema");
      }
      // A named file takes precedence over the stream. Without either, the script goes to
      // filedata, which Describe says is base64.
      StreamWrapper stream = (StreamWrapper)context.dH("stream:FileStream");
      TextBuffer buffer = new TextBuffer();
      WriteBody(buffer);
      string text2 = buffer.ToString();
      if (!StringUtil.IsNullOrEmpty(text))
      {
        // Appends .rsd unless StringUtil.CC finds the name already carries it.
        if (!StringUtil.CC(text, ".rsd", true))
        {
          text += ".rsd";
        }
        FileWriter.f(context, text2, text, 2, false);
      }
      else if (stream != null)
      {
        try
        {
          stream.Write(StringUtil.sM(text2));
        }
        catch (IOException ex)
        {
          // Write failures surface as a ProviderException with code "500". The stream is closed in
          // any case, and errors from closing are ignored.
          throw new ProviderException("500", StringUtil.sw(ex));
        }
        finally
        {
          try
          {
            stream.CloseStream();
          }
          catch (Exception)
          {
          }
        }
      }
      else
      {
        context.WA("filedata", StringUtil.Mw(text2));
      }
      context.WA("result", "success");
      context.Pu();
    }

    protected internal virtual void WriteBody(TextBuffer buffer)
    {
      // Catalog and schema fall back to null through StringUtil.II, while the table name is passed
      // as given.
      string catalog = StringUtil.II(Context.dN("CatalogName"), null);
      string schema = StringUtil.II(Context.dN("SchemaName"), null);
      string tableName = Context.dN("TableName");
      try
      {
        // The property is set to true only for the two metadata lookups and reset afterwards.
        // Failures to set it are swallowed so the lookups still run.
        Connection.SetConnectionProperty("_ignore_generateschemafiles", "true");
      }
      catch (Exception)
      {
      }
      Table = GetTableInfo(catalog, schema, tableName);
      // Renaming only changes the title written: the column lookup below still uses the original
      // tableName.
      Table = RenameTable(Table, Context.dN("FileName"));
      // Columns are listed under the same catalog, schema and table as the table info.
      ColumnInfo[] columns = GetColumnInfos(catalog, schema, tableName);
      try
      {
        Connection.SetConnectionProperty("_ignore_generateschemafiles", "false");
      }
      catch (Exception)
      {
      }
      buffer.Append("<api:script xmlns:api=\"http://scripting.example/ns?v1\" xmlns:xs=\"http://scripting.example/ns/rsbscript/2\" xmlns:other=\"http://scripting.example/ns?v1\">\r\n");
      WriteInfo(buffer, Table, columns);
      WriteAttributes(buffer);
      // Each operation yields a script only when its op input is non-empty, and views yield only
      // GET.
      WriteOperation(buffer, "GET", Context.dN("GetOp"), Table);
      WriteOperation(buffer, "POST", Context.dN("PostOp"), Table);
      WriteOperation(buffer, "MERGE", Context.dN("MergeOp"), Table);
      WriteOperation(buffer, "DELETE", Context.dN("DeleteOp"), Table);
      WriteOperation(buffer, "GETDELETED", Context.dN("GetDeletedOp"), Table);
      buffer.Append("</api:script>");
    }

    protected internal virtual void WriteOperation(TextBuffer buffer, string method, string op, TableInfo info)
    {
      // For a VIEW table type only GET is written, so views never get POST, MERGE, DELETE or
      // GETDELETED blocks.
      if (StringUtil.Iq(info.GetTableType(), "VIEW") && !StringUtil.Iq("GET", method))
      {
        return;
      }
      buffer.Append(FormatOperationScript(method, op));
    }

    protected internal virtual void WriteAttributes(TextBuffer buffer)
    {
      // Each rsdattr:* input is copied into the properties with its prefix stripped, so an input
      // rsdattr:Timeout sets Timeout. Every property is then written as an api:set line.
      ConnectionProperties2 properties = Context.Pe();
      foreach (string text in Context.PH().dj("rsdattr:*"))
      {
        properties.cH(StringSlicer.T(text, "rsdattr:".Length), Context.dN(text));
      }
      if (properties != null)
      {
        foreach (string item in properties.Ps())
        {
          string text2 = "NULL";
          try
          {
            // If reading the value throws a ProviderException, the literal "NULL" is written
            // instead.
            text2 = properties.dL(item);
          }
          catch (ProviderException)
          {
          }
          // Backslashes are doubled, so C:\a is written as C:\\a.
          text2 = EscapeBackslashes(text2);
          buffer.Append("  <api:set attr=\"").Append(StringUtil.Ca(item, false, true)).Append("\" value=\"")
              .Append(text2)
              .Append("\" />\r\n");
        }
      }
    }

    protected internal virtual void WriteInfo(TextBuffer buffer, TableInfo table, ColumnInfo[] columns)
    {
      // Simple names require both the SimplifyNames input and the connection's UseSimpleNames
      // setting, each defaulting to true.
      bool flag = StringUtil.Id(Context.dN("SimplifyNames"), true);
      if (flag)
      {
        flag = StringUtil.Id(Connection.GetConnectionProperty("UseSimpleNames"), true);
      }
      // The trailing flags tell FormatName which part is being formatted. The base version ignores
      // them, but overrides may use them.
      string text = FormatName(flag, table.GetCatalogName(), true, false, false);
      string text2 = FormatName(flag, table.GetSchemaName(), false, true, false);
      string text3 = FormatName(flag, table.GetTableName(), false, false, true);
      buffer.Append("  <api:info title=\"" + text3 + "\" ");
      if (!StringUtil.IsNullOrEmpty(text))
      {
        buffer.Append("other:catalog=\"" + text + "\" ");
      }
      if (!StringUtil.IsNullOrEmpty(text2))
      {
        buffer.Append("other:schema=\"" + text2 + "\" ");
      }
      // Holds the table's other: attributes and then the version. With no extras this yields `
      // other:version="20"`; with extras an extra space is inserted before the version.
      TextBuffer extraInfo = new TextBuffer();
      WriteTableExtraInfo(table, extraInfo);
      if (extraInfo.GetLength() > 0)
      {
        extraInfo.Append(" ");
      }
      extraInfo.Append(" other:version=\"").Append("20").Append("\"");
      // The remark passes through StringUtil.aL twice, as column other: values do later.
      buffer.Append("description=\"" + StringUtil.aL(StringUtil.aL(table.GetRemark())) + "\"" + extraInfo.ToString() + ">\r\n");
      KeyValueMap<string, int> sizes = new KeyValueMap<string, int>();
      ItemList2<KeyValueMap<string, string>> attrColumns = new ItemList2<KeyValueMap<string, string>>();
      ItemList2<KeyValueMap<string, string>> inputColumns = new ItemList2<KeyValueMap<string, string>>();
      ColumnInfo[] array = columns;
      // Columns whose IsPseudoColumn info is true become input lines; all others, including those
      // whose lookup throws, become attr lines. Both groups share one sizes map, so their widths
      // line up.
      foreach (ColumnInfo columnInfo in array)
      {
        bool flag2 = false;
        try
        {
          flag2 = StringUtil.Id(columnInfo.GetExtraInfo("IsPseudoColumn"), false);
        }
        catch (Exception)
        {
        }
        if (flag2)
        {
          inputColumns.Add(BuildColumnAttributes(sizes, columnInfo, Table.GetTableType(), flag));
        }
        else
        {
          attrColumns.Add(BuildColumnAttributes(sizes, columnInfo, Table.GetTableType(), flag));
        }
      }
      // Known attributes come in this fixed order. Any other: attributes found in sizes follow in
      // the order StringUtil.Hw returns them.
      ItemList2<string> order = new ItemList2<string>();
      order.Add("name");
      order.Add("xs:type");
      order.Add("key");
      order.Add("isrequired");
      order.Add("columnsize");
      order.Add("precision");
      order.Add("scale");
      order.Add("readonly");
      order.Add("references");
      order.Add("description");
      order.Add("isnullable");
      foreach (string item in StringUtil.Hw<int>(sizes))
      {
        if (!order.Contains(item))
        {
          order.Add(item);
        }
      }
      // Gap of blanks added after the widest value of each attribute.
      int num = 3;
      for (int j = 0; j < attrColumns.tG(); j++)
      {
        buffer.Append(FormatColumnLine(num, sizes, order, attrColumns.yG(j), false));
      }
      // Input lines come after the attr lines, separated by a blank line, and only when at least
      // one pseudo column exists.
      if (inputColumns.tG() > 0)
      {
        buffer.Append("\r\n");
        for (int k = 0; k < inputColumns.tG(); k++)
        {
          buffer.Append(FormatColumnLine(num, sizes, order, inputColumns.yG(k), true));
        }
      }
      buffer.Append("  </api:info>\r\n\r\n");
    }

    private static void WriteTableExtraInfo(TableInfo table, TextBuffer buffer)
    {
      // Clears the buffer first. Only names starting with "other:" (any case) are written,
      // lower-cased, with their values passed through StringUtil.aL.
      buffer.Truncate(0);
      string[] array = StringUtil.MC(table.ListExtraInfoNames());
      foreach (string text in array)
      {
        if (text.ToLower().StartsWith("other:"))
        {
          string extraInfo = table.GetExtraInfo(text);
          buffer.Append(" " + text.ToLower() + "=\"" + StringUtil.aL(extraInfo) + "\"");
        }
      }
    }

    private static void AddAttribute(KeyValueMap<string, int> sizes, KeyValueMap<string, string> values, string attr, string value,
      bool wrapText)
    {
      // Empty values are dropped unless wrapText is set, which is why name, xs:type and
      // description appear even when empty, for example `description=""`.
      if (value.Length > 0 || wrapText)
      {
        value = EscapeBackslashes(value);
        string value2 = attr + "=\"" + value + "\"";
        // The width recorded is that of the whole attr="value" text, not of the value alone.
        UpdateSize(sizes, attr, value2);
        values.x(attr, value2);
      }
    }

    private static void UpdateSize(KeyValueMap<string, int> sizes, string attr, string value)
    {
      // Keeps the largest width seen per attribute. For example, name="id" (9 chars) and then
      // name="price" (12) leaves 12.
      int num = 0;
      if (sizes.ContainsKey(attr))
      {
        num = sizes.J(attr);
      }
      sizes.x(attr, Math.Max(value.Length, num));
    }

    private static KeyValueMap<string, string> BuildColumnAttributes(KeyValueMap<string, int> sizes, ColumnInfo column, string tableType, bool simplify)
    {
      KeyValueMap<string, string> values = new KeyValueMap<string, string>();
      string text = "name";
      // Simple names go through StringUtil.aO; otherwise the name goes through StringUtil.Ca, the
      // same two paths FormatName uses.
      string text2 = (simplify ? StringUtil.aO(column.GetColumnName()) : StringUtil.Ca(column.GetColumnName(), false, true));
      AddAttribute(sizes, values, text, text2, true);
      text = "xs:type";
      text2 = TypeNames.f(column.GetDataType());
      AddAttribute(sizes, values, text, text2, true);
      text = "key";
      text2 = (column.GetIsKey() ? "true" : "");
      AddAttribute(sizes, values, text, text2, false);
      text = "isrequired";
      text2 = StringUtil.II(column.GetExtraInfo("IsRequired"), "");
      AddAttribute(sizes, values, text, text2, false);
      // Returns columnsize, precision and scale as strings. Entries left empty are dropped by
      // AddAttribute.
      string[] array = GetSizeInfo(column);
      text = "columnsize";
      text2 = array[0];
      AddAttribute(sizes, values, text, text2, false);
      text = "precision";
      text2 = array[1];
      AddAttribute(sizes, values, text, text2, false);
      text = "scale";
      text2 = array[2];
      AddAttribute(sizes, values, text, text2, false);
      text = "readonly";
      text2 = GetReadonly(column, tableType);
      AddAttribute(sizes, values, text, text2, false);
      text = "references";
      text2 = StringUtil.II(column.GetReference(), "");
      AddAttribute(sizes, values, text, text2, false);
      text = "description";
      text2 = StringUtil.aL(StringUtil.II(column.GetDescription(), ""));
      AddAttribute(sizes, values, text, text2, true);
      text = "isnullable";
      text2 = (column.GetIsNullable() ? "true" : "");
      AddAttribute(sizes, values, text, text2, false);
      string[] array2 = column.ListExtraInfoNames();
      foreach (string text3 in array2)
      {
        string text4 = text3.ToLower();
        if (text4.StartsWith("other:"))
        {
          string extraInfo = column.GetExtraInfo(text3);
          AddAttribute(sizes, values, text4, StringUtil.aL(StringUtil.aL(extraInfo)), true);
        }
      }
      return values;
    }

    private static string[] GetSizeInfo(ColumnInfo column)
    {
      int dataType = column.GetDataType();
      string[] array = new string[3] { "", "", "" };
      // The data type code decides which of size, precision and scale are filled. For example,
      // code 1 fills only columnsize, and codes outside the listed cases fill all three.
      switch (dataType)
      {
        case 2:
        case 8:
        case 10:
        case 11:
        case 12:
        case 15:
          array[0] = column.GetColumnSize() + "";
          array[1] = column.GetPrecision() + "";
          break;
        case 1:
        case 3:
        case 5:
        case 16:
          array[0] = column.GetColumnSize() + "";
          break;
        case 7:
        case 21:
          array[0] = column.GetColumnSize() + "";
          array[1] = column.GetPrecision() + "";
          array[2] = column.GetScale() + "";
          break;
        case 6:
        case 17:
          array[0] = column.GetColumnSize() + "";
          array[2] = column.GetScale() + "";
          break;
        default:
          array[0] = column.GetColumnSize() + "";
          array[1] = column.GetPrecision() + "";
          array[2] = column.GetScale() + "";
          break;
      }
      return array;
    }

    private static string GetReadonly(ColumnInfo column, string tableType)
    {
      string text = "";
      // Views get an empty value, so no readonly attribute is written. Other table types always
      // get "true" or "false".
      if (!StringUtil.Iq(tableType, "VIEW"))
      {
        text = (column.GetIsReadonly() ? "true" : "false");
      }
      return text;
    }

    protected internal virtual string FormatName(bool specialWordCheck, string name, bool underscoreToLowerCamel, bool useSimpleNamesOnly, bool isForTable)
    {
      // Null or empty names are returned unchanged. Otherwise the first flag alone picks between
      // StringUtil.Ca and StringUtil.aO.
      if (StringUtil.IsNullOrEmpty(name))
      {
        return name;
      }
      if (!specialWordCheck)
      {
        return StringUtil.Ca(name, false, true);
      }
      return StringUtil.aO(name);
    }

    private static string EscapeBackslashes(string text)
    {
      if (StringUtil.IsNullOrEmpty(text))
      {
        return text;
      }
      TextBuffer buffer = new TextBuffer();
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        if (c == '\\')
        {
          buffer.Append('\\');
        }
        buffer.Append(c);
      }
      return buffer.ToString();
    }

    private static string FormatOperationScript(string method, string op)
    {
      string text = "";
      // Both method and op must be non-empty, otherwise nothing is written for that method.
      if (!StringUtil.IsNullOrEmpty(method) && !StringUtil.IsNullOrEmpty(op))
      {
        text = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
        text = string.Format(text, method, op);
      }
      return text;
    }

    private static string FormatColumnLine(int offset, KeyValueMap<string, int> sizes, ItemList2<string> order, KeyValueMap<string, string> values, bool input)
    {
      // Both prefixes are 12 characters long, so input and attr lines stay aligned. Each present
      // attribute is padded to its recorded width plus the offset. For example, a widest name of
      // 12, a value name="id" of 9 and an offset of 3 give 6 spaces.
      TextBuffer buffer = new TextBuffer(input ? "    <input  " : "    <attr   ");
      using (ItemEnumerator<string> enumerator = order.i())
      {
        while (enumerator.MoveNext())
        {
          string key = enumerator.Current;
          if (values.ContainsKey(key))
          {
            string text = values.J(key);
            buffer.Append(text).Append(Spaces(sizes.J(key) + offset - text.Length));
          }
          else if (sizes.ContainsKey(key) && sizes.J(key) > 0)
          {
            buffer.Append(Spaces(sizes.J(key) + offset));
          }
        }
      }
      buffer.Append("/>\r\n");
      return buffer.ToString();
    }

    private static string Spaces(int length)
    {
      // Builds a run of length blanks by filling a char array and replacing its null chars.
      return new string(new char[length]).Replace('\0', ' ');
    }

    protected internal virtual ColumnInfo[] GetColumnInfos(string catalog, string schema, string table)
    {
      // Columns are listed through ProviderHelpers on the current connection. Subclasses may
      // override this lookup.
      return ProviderHelpers.ListColumns((IDataConnection)Connection, catalog, schema, table);
    }

    protected internal virtual TableInfo GetTableInfo(string catalog, string schema, string tableName)
    {
      return ProviderHelpers.ListTableInfo((IDataConnection)Connection, catalog, schema, tableName, true, false);
    }
    public TableInfo RenameTable(TableInfo table, string fileName)
    {
      if (StringUtil.IsNullOrEmpty(fileName))
      {
        return table;
      }
      try
      {
        // StringUtil.Hi turns the file name into the table name. The rest of the table info is
        // carried over, and any failure keeps the original table.
        string tableName = StringUtil.Hi(fileName);
        return TableInfo.CreateFrom(table, table.GetCatalogName(), table.GetSchemaName(), tableName, table.GetTableType(), table.GetProperties(), table.GetRemark(), table.GetIsHidden());
      }
      catch (Exception)
      {
        return table;
      }
    }
  }
}
