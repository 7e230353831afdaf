/*
 * Builds an api:script schema document for one table from the connection's table and column
 * metadata, then delivers it as a file, to an output stream, or through the filedata output.
 * WriteScript fetches the table and its columns, then writes the info block, api:set lines from
 * rsdattr:* inputs, and one method block for each op name supplied. Column lines are aligned: the
 * widest rendered text of each attribute across all columns sets that attribute's width, so every
 * column is measured before any line is written. Table is stored on the instance in WriteScript
 * and read again in WriteInfo when column attributes are built.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.IO;
namespace OAuthClient {
internal class CreateSchemaOperation3 : MIRORELOperation {
    protected internal IConnection Connection;
    protected internal MIRORELContext Context;
    protected internal TableInfo Table;
    public string Info(){
        return "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n" +
               "  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n" +
               "  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n" +
               "  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n" +
               "  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n" +
               "  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n" +
               "  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n" +
               "  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n" +
               "  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n" +
               "  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n" +
               "  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n" +
               "  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n" +
               "</mirorel:info>";
    }

    /// <summary>
    /// A non-empty FileName takes precedence, then a FileStream object; filedata, encoded by
    /// StringUtil2.Ef, is used only when neither is given. The whole script is built in memory
    /// before any destination is touched.
    /// </summary>
    public virtual void Exec(MIRORELContext context) {
      Context = context;
      Connection = (IConnection)context.GetObject("connection");
      Connection.D("createschema", "CreateSchema");
      string fileName = context.GetInput("FileName");
      // The diskio call is made only when the output is going to a file.
      if (!StringUtil2.Tk(fileName)) {
        Connection.D("diskio", "CreateSchema");
      }
      BinaryValue stream = (BinaryValue)context.GetObject("stream:FileStream");
      TextBuilder2 builder = new TextBuilder2();
      WriteScript(builder);
      string script = builder.ToString();
      if (!StringUtil2.Tk(fileName)) {
        // Set schema file name, add extension if missing
        if (!StringUtil2.EA(fileName, ".rsd", true)) {
          fileName += ".rsd";
        }

        FileLoader.V(context, script, fileName, 2, false);
      } else {
        if (stream != null) {
          try {
            // The finally block closes the stream whether or not the write succeeded, and a
            // failure while closing is swallowed so it cannot replace the IOException raised by
            // the write.
            stream.nyO(StringUtil2.wk(script));
          } catch (IOException ex) {
            throw new MIRORELException("500", StringUtil2.wZ(ex));
          } finally {
            try {
              stream.nyK();
            } catch (Exception) {
            }
          }
        } else {
          context.SetOutput("filedata", StringUtil2.Ef(script));
        }
      }

      // result is set to success on each path that returns normally.
      context.SetOutput("result", "success");
      context.PushItem();
    }

    protected internal virtual void WriteScript(TextBuilder2 builder) {
      // CatalogName and SchemaName fall back to null through kq before they reach the metadata
      // lookups.
      string catalog = StringUtil2.kq(Context.GetInput("CatalogName"), null);
      string schema = StringUtil2.kq(Context.GetInput("SchemaName"), null);
      string tableName = Context.GetInput("TableName");
      try {
        // _ignore_generateschemafiles is set to true only around the table and column fetches and
        // set back to false afterwards; a failure while setting it either way is ignored.
        Connection.SetConnectionProperty("_ignore_generateschemafiles", "true");
      } catch (Exception) {
      }

      // grab the info
      Table = GetTable(catalog, schema, tableName);
      // When FileName is given, the table's name is replaced by one derived from the file name, so
      // the info title follows the file. The column lookup below still uses the TableName input.
      Table = WithFileName(Table, Context.GetInput("FileName"));
      ColumnInfo[] columns = GetColumns(catalog, schema, tableName);
      try {
        Connection.SetConnectionProperty("_ignore_generateschemafiles", "false");
      } catch (Exception) {
      }

      // The info block, the api:set lines and the method blocks are written in this order inside
      // one api:script root element.
      builder.nwd("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
      WriteInfo(builder, Table, columns);
      WriteSetAttributes(builder);
      WriteMethodScript(builder, "GET", Context.GetInput("GetOp"), Table);
      WriteMethodScript(builder, "POST", Context.GetInput("PostOp"), Table);
      WriteMethodScript(builder, "MERGE", Context.GetInput("MergeOp"), Table);
      WriteMethodScript(builder, "DELETE", Context.GetInput("DeleteOp"), Table);
      // A block appears only for ops whose input is non-empty, and a view gets at most the GET
      // block.
      WriteMethodScript(builder, "GETDELETED", Context.GetInput("GetDeletedOp"), Table);
      builder.nwd("</api:script>");
    }

    /// <summary>
    /// For a table type of VIEW, every method other than GET is skipped, so views get no POST,
    /// MERGE, DELETE or GETDELETED block.
    /// </summary>
    protected internal virtual void WriteMethodScript(TextBuilder2 builder, string method, string op, TableInfo table) {
      // create the metadata script for each op we're using
      if (StringUtil2.kC(table.GetTableType(), "VIEW") && !StringUtil2.kC("GET", method)) {
        // skip update operations on views
        return;
      }

      builder.nwd(BuildMethodScript(method, op));
    }

    protected internal virtual void WriteSetAttributes(TextBuilder2 builder) {
      MIRORELItem item = Context.CreateItem();
      // Each rsdattr:* input becomes an attribute without its prefix. For example,
      // rsdattr:pagesize with value 100 becomes an api:set line with attr pagesize and value 100.
      foreach (string inputName in Context.GetInputItem().ListAttrs("rsdattr:*")) {
        item.SetAttr(StringHelper.S(inputName, "rsdattr:".Length), Context.GetInput(inputName));
      }

      if (item != null) {
        foreach (string attrName in item.ListAttrs()) {
          string value = "NULL";
          // If reading an attribute throws MIRORELException, the literal text NULL is written as
          // its value.
          try {
            value = item.GetAttr(attrName);
          } catch (MIRORELException) {
          }

          // Backslashes in the value are doubled, and the attribute name passes through Eu, before
          // the api:set line is written.
          value = EscapeBackslashes(value);
          builder.nwd("  <api:set attr=\"").nwd(StringUtil2.Eu(attrName, false, true)).nwd("\" value=\"").nwd(value).nwd("\" />\r\n");
        }
      }
    }

    protected internal virtual void WriteInfo(TextBuilder2 builder, TableInfo table, ColumnInfo[] columns) {
      // simple output names
      bool simplify = StringUtil2.kd(Context.GetInput("SimplifyNames"), true);
      if (simplify) {
        simplify = StringUtil2.kd(Connection.GetConnectionProperty("UseSimpleNames"), true);
      }

      string catalog = FormatName(simplify, table.GetCatalogName(), true, false, false);
      string schema = FormatName(simplify, table.GetSchemaName(), false, true, false);
      string title = FormatName(simplify, table.GetTableName(), false, false, true);
      builder.nwd("  <api:info title=\"" + title + "\" ");
      // An empty catalog or schema name omits its attribute, because FormatName returns empty
      // names unchanged.
      if (!StringUtil2.Tk(catalog)) {
        builder.nwd("other:catalog=\"" + catalog + "\" ");
      }

      if (!StringUtil2.Tk(schema)) {
        builder.nwd("other:schema=\"" + schema + "\" ");
      }

      // The other:* table attributes are collected in a separate builder so that a space can
      // follow them before the fixed other:version value of 20 is added.
      TextBuilder2 extras = new TextBuilder2();
      WriteOtherAttributes(table, extras);
      if (extras.t() > 0) {
        extras.nwd(" ");
      }

      extras.nwd(" other:version=\"").nwd("20").nwd("\"");
      // The table remark passes through EE twice before it is placed in description.
      builder.nwd("description=\"" + StringUtil2.EE(StringUtil2.EE(table.GetRemark())) + "\"" + extras.ToString() + ">\r\n");
      VariableDictionary<string, int> widths = new VariableDictionary<string, int>();
      ItemList<VariableDictionary<string, string>> regularColumns = new ItemList<VariableDictionary<string, string>>();
      ItemList<VariableDictionary<string, string>> pseudoColumns = new ItemList<VariableDictionary<string, string>>();
      // Columns whose IsPseudoColumn extra info is true are written later as input lines after a
      // blank line. If that lookup throws, the column is treated as a regular one.
      foreach (ColumnInfo column in columns) {
        bool isPseudo = false;
        try {
          isPseudo = StringUtil2.kd(column.GetExtraInfo("IsPseudoColumn"), false);
        } catch (Exception) {
        }

        if (isPseudo) {
          pseudoColumns.Add(BuildColumnAttributes(widths, column, Table.GetTableType(), simplify));
        }
        else {
          regularColumns.Add(BuildColumnAttributes(widths, column, Table.GetTableType(), simplify));
        }
      }

      // This fixed attribute order applies to every line. Any other:* names found in widths are
      // appended after them in the order cj yields them.
      ItemList<string> names = new ItemList<string>();
      names.Add("name");
      names.Add("xs:type");
      names.Add("key");
      names.Add("isrequired");
      names.Add("columnsize");
      names.Add("precision");
      names.Add("scale");
      names.Add("readonly");
      names.Add("references");
      names.Add("description");
      names.Add("isnullable");
      foreach (string name in StringUtil2.cj<int>(widths)) {
        if (!names.Contains(name)) {
          names.Add(name);
        }
      }

      // Each attribute slot is padded to its widest text plus three spaces.
      int padding = 3;
      for (int index = 0; index < regularColumns.yC(); index++) {
        builder.nwd(BuildColumnLine(padding, widths, names, regularColumns.bf(index), false));
      }

      if (pseudoColumns.yC() > 0) {
        builder.nwd("\r\n");
        for (int index = 0; index < pseudoColumns.yC(); index++) {
          builder.nwd(BuildColumnLine(padding, widths, names, pseudoColumns.bf(index), true));
        }
      }

      builder.nwd("  </api:info>\r\n\r\n");
    }

    /// <summary>
    /// Clears the builder with t(0), then appends each extra info entry whose name starts with
    /// other: in any case, writing the name in lower case and the value through EE.
    /// </summary>
    protected internal static void WriteOtherAttributes(TableInfo table, TextBuilder2 builder) {
      builder.t(0);
      foreach (string name in StringUtil2.wE(table.ListExtraInfoNames())) {
        if (name.ToLower().StartsWith("other:")) {
          string value = table.GetExtraInfo(name);
          builder.nwd(" " + name.ToLower() + "=\"" + StringUtil2.EE(value) + "\"");
        }
      }
    }

    /// <summary>
    /// Records an attribute only when its value is non-empty or always is true. Backslashes are
    /// doubled before the width is measured, so each width matches the text that is later written.
    /// </summary>
    private static void AddAttribute(VariableDictionary<string, int> widths, VariableDictionary<string, string> attributes, string name, string value, bool always) {
      if (value.Length > 0 | always) {
        value = EscapeBackslashes(value);
        string text = name + "=\"" + value + "\"";
        UpdateWidth(widths, name, text);
        attributes.S(name, text);
      }
    }

    /// <summary>
    /// Keeps the longest name="value" text seen for each attribute across all columns. For example,
    /// name="Id" (9 characters) followed by name="CustomerName" (19) leaves a width of 19.
    /// </summary>
    private static void UpdateWidth(VariableDictionary<string, int> widths, string name, string text) {
      int width = 0;
      if (widths.ContainsKey(name)) {
        width = widths.N(name);
      }

      widths.S(name, Math.Max(text.Length, width));
    }

    /// <summary>
    /// Builds one column's attribute texts and widens the shared widths map as it goes. name,
    /// xs:type and description are always present, even when empty; the other fixed attributes
    /// appear only when they have a value. Each other:* extra info is added under its lower-cased
    /// name and is always included.
    /// </summary>
    protected internal static VariableDictionary<string, string> BuildColumnAttributes(VariableDictionary<string, int> widths, ColumnInfo column, string tableType, bool simplify) {
      VariableDictionary<string, string> attributes = new VariableDictionary<string, string>();
      string name = "name";
      // With simplify the column name goes through Ec; otherwise it goes through Eu, the same
      // choice FormatName makes for table names.
      string value = simplify ? StringUtil2.Ec(column.GetColumnName()) : StringUtil2.Eu(column.GetColumnName(), false, true);
      AddAttribute(widths, attributes, name, value, true);
      name = "xs:type";
      value = TimeConstants.nbR(column.GetDataType());
      AddAttribute(widths, attributes, name, value, true);
      name = "key";
      value = column.GetIsKey() ? "true" : "";
      AddAttribute(widths, attributes, name, value, false);
      name = "isrequired";
      value = StringUtil2.kq(column.GetExtraInfo("IsRequired"), "");
      AddAttribute(widths, attributes, name, value, false);
      // The three slots hold column size, precision and scale; empty slots are dropped by
      // AddAttribute.
      string[] sizes = GetSizeValues(column);
      name = "columnsize";
      value = sizes[0];
      AddAttribute(widths, attributes, name, value, false);
      name = "precision";
      value = sizes[1];
      AddAttribute(widths, attributes, name, value, false);
      name = "scale";
      value = sizes[2];
      AddAttribute(widths, attributes, name, value, false);
      name = "readonly";
      value = GetReadonlyValue(column, tableType);
      AddAttribute(widths, attributes, name, value, false);
      name = "references";
      value = StringUtil2.kq(column.GetReference(), "");
      AddAttribute(widths, attributes, name, value, false);
      name = "description";
      value = StringUtil2.EE(StringUtil2.kq(column.GetDescription(), ""));
      AddAttribute(widths, attributes, name, value, true);
      name = "isnullable";
      value = column.GetIsNullable() ? "true" : "";
      AddAttribute(widths, attributes, name, value, false);
      foreach (string extraName in column.ListExtraInfoNames()) {
        string lowerName = extraName.ToLower();
        if (lowerName.StartsWith("other:")) {
          string extraValue = column.GetExtraInfo(extraName);
          AddAttribute(widths, attributes, lowerName, StringUtil2.EE(StringUtil2.EE(extraValue)), true);
        }
      }

      return attributes;
    }

    /// <summary>
    /// Chooses which of size, precision and scale to fill based on the data type code. Column size
    /// is set for every code, and codes not listed here get all three values.
    /// </summary>
    private static string[] GetSizeValues(ColumnInfo column) {
      int dataType = column.GetDataType();
      string[] values = new[] {"", "", ""};
      switch (dataType) {
        case 2:
        case 8:
        case 10:
        case 11:
        case 12:
        case 15:
          values[0] = "" + column.GetColumnSize();
          values[1] = "" + column.GetPrecision();
          break;
        case 1:
        case 3:
        case 5:
        case 16:
          values[0] = "" + column.GetColumnSize();
          break;
        case 7:
        case 21:
          values[0] = "" + column.GetColumnSize();
          values[1] = "" + column.GetPrecision();
          values[2] = "" + column.GetScale();
          break;
        case 6:
        case 17:
          values[0] = "" + column.GetColumnSize();
          values[2] = "" + column.GetScale();
          break;
        default:
          values[0] = "" + column.GetColumnSize();
          values[1] = "" + column.GetPrecision();
          values[2] = "" + column.GetScale();
          break;
      }

      return values;
    }

    /// <summary>
    /// Views get an empty value, so they have no readonly attribute; every other table type gets
    /// true or false.
    /// </summary>
    private static string GetReadonlyValue(ColumnInfo column, string tableType) {
      string value = "";
      if (!StringUtil2.kC(tableType, "VIEW")) {
        value = column.GetIsReadonly() ? "true" : "false";
      }

      return value;
    }

    /// <summary>
    /// An empty name is returned unchanged; otherwise the name goes through Ec when simplifying and
    /// through Eu when not.
    /// </summary>
    protected internal virtual string FormatName(bool simplify, string name, bool isCatalog, bool isSchema, bool isTable) {
      return StringUtil2.Tk(name) ? name : (!simplify ? StringUtil2.Eu(name, false, true) : StringUtil2.Ec(name));
    }

    /// <summary>
    /// Doubles every backslash, so a value containing one backslash comes back with two in its
    /// place. Input for which Tk is true is returned unchanged.
    /// </summary>
    private static string EscapeBackslashes(string value) {
      if (StringUtil2.Tk(value)) {
        return value;
      } else {
        TextBuilder2 builder = new TextBuilder2();
        for (int index = 0; index < value.Length; index++) {
          char ch = value[index];
          if (ch == '\\') {
            builder.nwd('\\');
          }

          builder.nwd(ch);
        }

        return builder.ToString();
      }
    }

    /// <summary>
    /// Returns an api:script block that calls op and pushes its results, or an empty string when
    /// either method or op is empty.
    /// </summary>
    private static string BuildMethodScript(string method, string op) {
      string script = "";
      if (!StringUtil2.Tk(method) && !StringUtil2.Tk(op)) {
        script = "\r\n" + "  <api:script method=\"{0}\">\r\n" + "    <api:call op=\"{1}\">\r\n" + "      <api:push/>\r\n" + "    </api:call>\r\n"
            + "  </api:script>\r\n";

        script = string.Format(script, method, op);
      }

      return script;
    }

    /// <summary>
    /// Writes one aligned element: attr for a regular column and input for a pseudo column. Each
    /// present attribute is padded to its width plus padding, and an absent attribute with a
    /// positive width becomes blank space of the same size so that later attributes stay in line.
    /// For example, with width 19 and padding 3, name="Id" (9 characters) is followed by 13 spaces.
    /// </summary>
    protected internal static string BuildColumnLine(int padding, VariableDictionary<string, int> widths, ItemList<string> names, VariableDictionary<string, string> attributes, bool isInput) {
      TextBuilder2 line = new TextBuilder2(isInput ? "    <input  " : "    <attr   ");
      using (ItemEnumerator<string> enumerator = names.a()) {
        while (enumerator.MoveNext()) {
          string name = enumerator.Current;
          if (attributes.ContainsKey(name)) {
            string text = attributes.N(name);
            line.nwd(text).nwd(Spaces(widths.N(name) + padding - text.Length));
          } else if (widths.ContainsKey(name) && widths.N(name) > 0) {
            line.nwd(Spaces(widths.N(name) + padding));
          }
        }
      }

      line.nwd("/>\r\n");
      return line.ToString();
    }

    /// <summary>
    /// The count is not negative for the callers here, because each width is at least the length of
    /// the text it pads.
    /// </summary>
    private static string Spaces(int count) {
      return new string(new char[count]).Replace('\0', ' ');
    }

    /// <summary>
    /// A virtual hook for the column metadata; an override can supply the columns from another
    /// source.
    /// </summary>
    protected internal virtual ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {
      return ProviderUtilities.FetchColumns((IDataConnection)Connection, catalog, schema, tableName);
    }

    protected internal virtual TableInfo GetTable(string catalog, string schema, string tableName) {
      return ProviderUtilities.FetchTables((IDataConnection)Connection, catalog, schema, tableName, true, false);
    }

    /// <summary>
    /// Rebuilds the table metadata with a name derived from fileName through cw and keeps the other
    /// properties. When fileName is empty, or the rebuild throws, the original table is returned.
    /// </summary>
    public TableInfo WithFileName(TableInfo table, string fileName){
      if(StringUtil2.Tk(fileName)){
        return table;
      }
      try{
        string name=StringUtil2.cw(fileName);
        return TableInfo.CreateFrom(table, table.GetCatalogName(), table.GetSchemaName(), name, table.GetTableType(),
                                     table.GetProperties(), table.GetRemark(), table.GetIsHidden());
      } catch(Exception) {
        return table;
      }

    }

}
}
