/*
 * Builds a schema script for one JSON table as text, then delivers it to a file under the
 * connection's Location folder, to a stream object taken from the context, or as FileData output.
 * Exec picks the legacy or the document path from BackwardsCompatibilityMode. Both paths run
 * JsonSysTablesOperation2 with this object as callback, so FireItem adds a SchemaColumn for each
 * reported item and tracks, per attribute, the widest escaped value in columnWidths. The column
 * lines are then written padded to those widths, followed by attribute settings and fixed GET,
 * POST, MERGE and DELETE scripts, and the finished text is sent out once at the end. Exec's
 * finally block calls nyK on outputStream whenever one was assigned.
 */
using System;
using System.IO;

using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient {
  /// <summary>
  /// Implements a procedure called CreateSchema().
  /// </summary>
  internal class JsonSchemaCreator : JsonProviderBase, MIRORELOperation, MIRORELCallback
  {
    /* The column attributes to be injected into the generate schema. */
    private static String[] COLUMN_ATTRIBUTES = new String[] {
      "ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat", "other:pushElementName"
    };

    /* The columns collected for the schema. */
    private ItemQueue<SchemaColumn> columns = new ItemQueue<SchemaColumn>();
    /* String columns and their length (pre-computed for performance) */
    private VariableDictionary<String, int> columnWidths = new VariableDictionary<string,int>();

    /// <summary>
    /// Holds the whole schema text. emitColumns opens the api:script element and each create method
    /// closes it, and returnResult reads the text with ToString only after everything has been
    /// written.
    /// </summary>
    private TextBuilder2 output = new TextBuilder2(); /* The output generate schema */
    /// <summary>
    /// Stays null unless openDestination assigns it; returnResult treats null as the signal to hand
    /// the text back as FileData output instead.
    /// </summary>
    private BinaryValue outputStream; /* The StoreToFile output */

    /// <summary>
    /// Operation name written into every api:call of the generated GET, POST, MERGE and DELETE
    /// scripts. Being protected internal, it can be changed by a derived class or by code in the
    /// assembly before the scripts are emitted.
    /// </summary>
    protected internal String getOperationName = "jsonproviderGet";

    /// <summary>
    /// Entry point
    /// </summary>
    /// <param name="ctx">Procedure and web JSONConnection context</param> 
    public void Exec(MIRORELContext ctx)
    {
      Initialize(ctx);
      Connection.D(OperationKinds.CreateSchemaKeyword, "CreateSchema");
      // Every tracked attribute starts at width 0, so padAttribute writes nothing for an attribute
      // that no reported column carried a non-empty value for. FireItem only ever raises these
      // widths.
      foreach (String k in COLUMN_ATTRIBUTES) {
        columnWidths.S(k, 0);
      }

      try {
        // The false passed with BackwardsCompatibilityMode is the fallback for this flag, so the
        // document schema path runs unless the attribute selects legacy mode.
        if (StringUtil2.kd(WorkItem.GetAttr("BackwardsCompatibilityMode"), false)) {
          CreateLegacySchema(ctx);
          return;
        }
        CreateDocumentSchema(ctx);
      } finally {
        // The finally runs even when generation throws midway. An exception from nyK is discarded
        // so that it cannot replace the error that ended generation.
        if (outputStream != null) {
          try {
            outputStream.nyK();
          } catch (Exception) {}
        }
      }
    }

    /// <summary>
    /// Generates a schema for versions that do not support the DataModel.
    /// </summary>
    /// <param name="ctx">Procedure and web JSONConnection context</param> 
    public void CreateLegacySchema(MIRORELContext ctx)
    {
      // Passing false makes checkURI also demand a JSONPath, because the legacy script writes
      // RepeatElement from it further down.
      checkURI(WorkItem, false);

      String callMethod = StringUtil2.kq(WorkItem.GetAttr("Method"), "GET").ToUpper();
      String data = WorkItem.GetAttr("Data");
      String contentType = WorkItem.GetAttr("ContentType");
      String tableName = WorkItem.GetAttr("TableName");
      bool writeToFile = StringUtil2.kd(WorkItem.GetAttr("WriteToFile"), true);
      String folderLocation = Connection.gf();
      checkLocation(writeToFile, folderLocation);

      // The callee receives the table name under the attribute "table". Items it reports during
      // ctx.Call come back through FireItem, which fills columns before the check below.
      WorkItem.SetAttr("table", tableName);
      ctx.Call(new JsonSysTablesOperation2(), WorkItem, this);

      // An empty column list aborts before openDestination runs, so no file is created for a
      // failed schema.
      if (columns.H() == 0) {
        throw new MIRORELException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }
      // false keeps column names as given and writes valueFormat instead of key, references and
      // pushElementName.
      emitColumns(tableName, false);

      output.nwd("  <api:set attr=\"BackwardsCompatibilityMode\" value=\"").nwd(toStringLiteral(WorkItem.GetAttr("BackwardsCompatibilityMode"))).nwd("\" />\n");
      output.nwd("  <api:set attr=\"uri\" value=\"").nwd(exportURI(WorkItem.GetAttr("URI"))).nwd("\" />\n\n");
      output.nwd("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
      output.nwd("  <api:set attr=\"RepeatElement\" value=\"").nwd(toStringLiteral(WorkItem.GetAttr("JSONPath"))).nwd("\" />\n\n");
      
      emitBasicProcedures(callMethod, data, contentType);
      output.nwd("</api:script>");

      // The destination is opened only after the whole text has been built, and nothing is written
      // until returnResult.
      openDestination(tableName, writeToFile, folderLocation);

      returnResult(ctx, tableName);
    }

    /// <summary>
    /// Generates a schema based on the DataModel flag.
    /// </summary>
    /// <param name="ctx">Procedure and web JSONConnection context</param> 
    public void CreateDocumentSchema(MIRORELContext ctx)
    {
      // true lifts the JSONPath requirement. A missing JSONPath is taken from table metadata or
      // from the attribute further down, and may end up written empty.
      checkURI(WorkItem, true);

      String callMethod = StringUtil2.kq(WorkItem.GetAttr("Method"), "GET").ToUpper();
      String data = WorkItem.GetAttr("Data");
      String contentType = WorkItem.GetAttr("ContentType");
      String tableName = WorkItem.GetAttr("TableName");
      bool writeToFile = StringUtil2.kd(WorkItem.GetAttr("WriteToFile"), true);
      String folderLocation = Connection.gf();
      checkLocation(writeToFile, folderLocation);

      WorkItem.SetAttr("table", tableName);
      ctx.Call(new JsonSysTablesOperation2(), WorkItem, this);

      if (columns.H() == 0) {
        throw new MIRORELException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }

      // Attempt to use the JSONPath populated when the schema was generated
      String jsonPath = null;
      String parentTableName = null;
      String parentTablePath = null;
      // Table metadata is optional. An exception from the lookup, including one from a null
      // result, leaves all three values null. The output then falls back to the JSONPath attribute
      // and omits the parent entries.
      try {
        TableInfo ti = ProviderUtilities.GetContextTables(ctx, tableName, false);
        jsonPath = ti.GetExtraInfo("jsonpath");
        parentTableName = ti.GetExtraInfo("parenttablename");
        parentTablePath = ti.GetExtraInfo("parenttablepath");
      } catch (Exception) {}

      // Options on generate schema
      ItemList<String> generateSchemaOptions = new ItemList<String>();
      // The option list is upper-cased before it is broken at commas, so "omituri" and "OMITURI"
      // both satisfy the Contains check below. An absent attribute is first replaced by an empty
      // string.
      String[] tokens = StringUtil2.LN(StringUtil2.kq(WorkItem.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
      for (int i = 0; i < tokens.Length; i++) {
        generateSchemaOptions.Add(tokens[i]);
      }

      emitColumns(tableName, true);
      bool dataModelAttributesOmitted = false;
      // JSONFormat is written only when it differs from JSON, ignoring case. JSONROWS additionally
      // suppresses DataModel. Example: JSONFormat=jsonrows writes JSONFormat with the value as
      // given and no DataModel line, while an absent JSONFormat counts as JSON and writes only
      // DataModel.
      if (!StringUtil2.kq(WorkItem.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSON")) {
        output.nwd("  <api:set attr=\"JSONFormat\" value=\"").nwd(WorkItem.GetAttr("JSONFormat")).nwd("\" />\n");
        dataModelAttributesOmitted = WorkItem.GetAttr("JSONFormat").ToUpper().Equals("JSONROWS");
      }
      if (!dataModelAttributesOmitted) {
        output.nwd("  <api:set attr=\"DataModel\" value=\"").nwd(WorkItem.GetAttr("DataModel")).nwd("\" />\n");
      }
      if (!generateSchemaOptions.Contains("OMITURI")) {
        output.nwd("  <api:set attr=\"URI\" value=\"").nwd(exportURI(WorkItem.GetAttr("URI"))).nwd("\" />\n");
      }
      output.nwd("\n");

      // The JSONPath stored in table metadata takes precedence. The procedure's own JSONPath, or
      // an empty string, is used only when the metadata has none.
      if (StringUtil2.Tk(jsonPath)) {
        jsonPath = StringUtil2.kq(WorkItem.GetAttr("JSONPath"), "");
      }
      output.nwd("  <api:set attr=\"JSONPath\" value=\"").nwd(toStringLiteral(jsonPath)).nwd("\" />\n");
      // Parent table entries appear only when the metadata lookup supplied them.
      if (!StringUtil2.Tk(parentTableName)) {
        output.nwd("  <api:set attr=\"ParentTableName\" value=\"").nwd(toStringLiteral(parentTableName)).nwd("\" />\n");
      }
      if (!StringUtil2.Tk(parentTablePath)) {
        output.nwd("  <api:set attr=\"ParentTablePath\" value=\"").nwd(toStringLiteral(parentTablePath)).nwd("\" />\n");
      }
      output.nwd("\n");

      emitBasicProcedures(callMethod, data, contentType);
      output.nwd("</api:script>");

      openDestination(tableName, writeToFile, folderLocation);

      returnResult(ctx, tableName);
    }

    /// <summary>
    /// Emits that prefix of the generated schema.
    /// </summary>
    /// <param name="table">Table name</param> 
    /// <param name="createMode">Omits duplicate column prefixes for newer schemas.</param>
    private void emitColumns(String table, bool createMode) {
      /* Prefix */
      output.nwd("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
      output.nwd("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
      // The table name ends up inside an XML attribute value, so it goes through repEntities. The
      // api:info element opened here is closed at the end of this method, while api:script stays
      // open for the caller.
      output.nwd("  <api:info title=\"").nwd(repEntities(table)).nwd("\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
      output.nwd("    <!-- You can modify the name, type, and column size here. -->\n");

      /* Columns */
      foreach (SchemaColumn c in columns) {
        // Columns are written in the order FireItem received them.
        emitColumn(c, createMode);
      }

      output.nwd("  </api:info>\n\n");
    }

    /// <summary>
    /// Emits a single schema column definition.
    /// </summary>
    /// <param name="c">Column to emit</param>
    /// <param name="createMode">Omits duplicate column prefixes for newer schemas.</param>
    private void emitColumn(SchemaColumn c, bool createMode) {
      // In create mode the name is passed through StringUtil2.Eu with false and true before it is
      // written. Legacy mode writes it unchanged.
      String columnName = createMode ? StringUtil2.Eu(c.columnName, false, true) : c.columnName;
      output.nwd("    <attr").nwd(padAttribute("ColumnName", columnName, "name"));
      output.nwd(padAttribute("DataTypeName", c.dataTypeName, "xs:type"));
      // The true variant carries one more trailing space than the false one, so both take 17
      // characters and the attributes after them line up from row to row.
      if (c.isReadOnly) {
        output.nwd(" readonly=\"true\"  ");
      } else {
        output.nwd(" readonly=\"false\" ");
      }
      // Either branch emits 12 characters: ' key="true" ' is 12 long and the else branch writes 12
      // spaces, which keeps later columns aligned.
      if (createMode) {
        if (c.isKey) {
          output.nwd(" key=\"true\" ");
        } else {
          output.nwd("            ");
        }
      }
      // xPath is written in both modes. The attributes that follow differ between create mode and
      // legacy mode.
      output.nwd(padAttribute("other:xPath", c.xPath));
      if (createMode) {
        output.nwd(padAttribute("References", c.references, "references"));
        output.nwd(padAttribute("other:pushElementName", c.pushElementName));
      } else {
        output.nwd(padAttribute("other:valueFormat", c.valueFormat));
      }
      output.nwd(" />\n");
    }

    /// <summary>
    /// Emits the trailing procedures for the generated schema.
    /// </summary>
    /// <param name="method">HTTP method</param>
    /// <param name="data">HTTP data</param>
    /// <param name="contentType">HTTP content type</param>
    private void emitBasicProcedures(String method, String data, String contentType) {
      output.nwd("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
      output.nwd("  <api:script method=\"GET\">\n");
      // The method goes into an attribute value through toStringLiteral. A plain value such as GET
      // passes through unchanged.
      output.nwd("    <api:set attr=\"method\" value=\"").nwd(toStringLiteral(method)).nwd("\"/>\n");
      // contenttype and data appear only when request data exists. A content type given without
      // data is dropped.
      if (!StringUtil2.Tk(data)) {
        if (!StringUtil2.Tk(contentType)) {
          output.nwd("    <api:set attr=\"contenttype\" value=\"").nwd(toStringLiteral(contentType)).nwd("\"/>\n");
        }
        // data becomes element content of api:setc, so it passes only through StringUtil2.EE,
        // without the backslash and bracket replacements toStringLiteral makes for attribute
        // values.
        output.nwd("    <api:setc attr=\"data\">").nwd(StringUtil2.EE(data)).nwd("</api:setc>\n");
      }
      output.nwd("    <api:call op=\"").nwd(getOperationName).nwd("\">\n");
      output.nwd("      <api:push/>\n");
      output.nwd("    </api:call>\n");
      output.nwd("  </api:script>\n\n");
      output.nwd("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
      // The POST, MERGE and DELETE scripts each throw a 500 error before api:push, so the
      // generated schema supports reads only until it is edited. MERGE sends the PUT method.
      output.nwd("  <api:script method=\"POST\">\n");
      output.nwd("    <api:set attr=\"method\" value=\"POST\"/>\n");
      output.nwd("    <api:call op=\"").nwd(getOperationName).nwd("\">\n");
      output.nwd("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
      output.nwd("      <api:push/>\n");
      output.nwd("    </api:call>\n");
      output.nwd("  </api:script>\n\n");
      output.nwd("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
      output.nwd("  <api:script method=\"MERGE\">\n");
      output.nwd("    <api:set attr=\"method\" value=\"PUT\"/>\n");
      output.nwd("    <api:call op=\"").nwd(getOperationName).nwd("\">\n");
      output.nwd("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
      output.nwd("      <api:push/>\n");
      output.nwd("    </api:call>\n");
      output.nwd("  </api:script>\n\n");
      output.nwd("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
      output.nwd("  <api:script method=\"DELETE\">\n");
      output.nwd("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
      output.nwd("    <api:call op=\"").nwd(getOperationName).nwd("\">\n");
      output.nwd("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
      output.nwd("      <api:push/>\n");
      output.nwd("    </api:call>\n");
      output.nwd("  </api:script>\n\n");
    }

    /// <summary>
    /// Opens the destination stream for the generated schema.
    /// </summary>
    /// <param name="name">Table name; used for the file name.</param> 
    /// <param name="writeToFile">Whether the schema is written to a file.</param>
    /// <param name="folder">Destination folder</param>
    private void openDestination(String name, bool writeToFile, String folder) {
      // A FileName attribute overrides the default name, which is the table name passed through
      // StringUtil2.Eu with ".rsd" appended. The name is then combined with the folder through
      // StringUtil2.V.
      String fileName = StringUtil2.kq(WorkItem.GetAttr("FileName"), StringUtil2.Eu(name, false, true) + ".rsd");
      String filePath = StringUtil2.V(folder, fileName);
      if (writeToFile) {
        // Rejects a FileName that resolves outside Location, for example "..\other.rsd" or an
        // absolute path to another drive.
        if (!isInsideFolder(folder, filePath)) {
          throw new MIRORELException("JSONCreateSchema", "The file name must refer to a file inside the folder given by the Location connection property.");
        }
        outputStream = (BinaryValue)FileLoader.Y(Context, filePath, 2, false);
      } else {
        // When no file is written, the stream comes from the context object "stream:FileStream".
        // If that object is absent the cast yields null, and returnResult falls back to FileData
        // output.
        outputStream = (BinaryValue)Context.GetObject("stream:FileStream");
      }
    }

    /* Whether the path resolves to a location below the folder. */
    private static bool isInsideFolder(String folder, String path) {
      // GetFullPath normalizes "." and ".." segments on both paths before they are compared.
      String root = Path.GetFullPath(folder);
      // The trailing separator stops sibling folders from matching. Example: folder C:\schemas
      // becomes root C:\schemas\, so C:\schemas2\a.rsd fails the prefix test while
      // C:\schemas\a.rsd passes.
      if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
        root += Path.DirectorySeparatorChar;
      }
      String full = Path.GetFullPath(path);
      // The comparison ignores case. A path equal to the folder itself, without a file part, lacks
      // the trailing separator and is rejected.
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Writes the generated schema to its destination and marks the procedure as a success.
    /// </summary>
    /// <param name="ctx">Procedure and web json connection context</param> 
    /// <param name="name">Table name</param> 
    private void returnResult(MIRORELContext ctx, String name) {
      // outputStream is null when writeToFile was false and the context had no stream object. In
      // that case the text is returned through the FileData output after passing through
      // StringUtil2.Ef.
      if (outputStream == null) {
        String data = StringUtil2.Ef(output.ToString());
        ctx.SetOutput("FileData", data);
      } else {
        FileLoader.u(outputStream, output.ToString(), "utf-8");
      }
      ctx.SetOutput("result", "Success");
      // The pushed item names the schema after the table name with ".rsd", even when a FileName
      // attribute chose a different file.
      ctx.PushItem("Schema: " + name + ".rsd", "The schema was created.");
    }

    /* Uses XML-escaping rules to format the name string. */
    private String repEntities(String name) {
      if (StringUtil2.Tk(name)) {
        return name;
      }
      return StringUtil2.EE(name);
    }

    /// <summary>
    /// Prepares a query string parameter for use in a schema.
    /// </summary>
    private String toStringLiteral(String s) {
      // When StringUtil2.Tk(s) holds, s is returned as is, so a null value stays null for the
      // callers.
      if (StringUtil2.Tk(s)) {
        return s;
      }
      s = StringUtil2.EE(s); /* equivalent to xmlescape */
      // Backslashes are doubled before the brackets are escaped, so the backslashes added for
      // brackets are not doubled again. Example: a[0]\b becomes a\[0\]\\b.
      s = s.Replace("\\","\\\\").Replace("[","\\[").Replace("]","\\]");
      return s;
    }

    /// <summary>
    /// The two-argument form writes the tracking key itself as the XML attribute name, as for
    /// other:xPath and other:pushElementName.
    /// </summary>
    private String padAttribute(String name, String value) {
      return padAttribute(name, value, name);
    }

    private String padAttribute(String name, String value, String elementName) {
      // The width comes from the widest escaped value FireItem saw for this key, so every row pads
      // to the same column.
      int width = columnWidths.N(name);
      if (width == 0) {
        return "";
      }
      TextBuilder2 builder = new TextBuilder2(" ");
      value = repEntities(value);
      int start;
      // Worked example with width 10 for ColumnName: the value id writes name="id" (9 characters)
      // plus 8 spaces. An empty value writes 10 + 4 + 3 = 17 spaces, the same length, so a missing
      // attribute keeps the next column aligned.
      if (!StringUtil2.Tk(value)) {
        // This test only checks the key, and every caller passes a non-empty key, so the attribute
        // text is always written when a value is present.
        if (name.Length > 0) {
          builder.nwd(elementName).nwd("=\"").nwd(value).nwd("\"");
        }
        start = value.Length;
      } else {
        start = 0;
        width += elementName.Length + 3; /* ="" */
      }
      for (int i = start; i < width; i++) {
        builder.nwd(" ");
      }
      return builder.ToString();
    }

    /* The parameter is a separated list of items with a possible fully qualified path if is part
        of a collection.  Local paths have their backslashes turned into "/"; other items are
        encoded. */
    private String exportURI(String uri) {
      String[] split = StringUtil2.LN(uri, UriSeparator);
      TextBuilder2 sb = new TextBuilder2();
      for (int i = 0; i < split.Length; i++) {
        if (i > 0) {
          sb.nwd(",");
        }
        if (PathResolver.IsLocalPath(split[i])) {
          sb.nwd(split[i].Replace("\\","/"));
        } else if (split[i].StartsWith("file://")) {
          sb.nwd("file://").nwd(StringUtil2.j(split[i].Substring(7)));
        } else {
          sb.nwd(StringUtil2.j(split[i]));
        }
      }
      // The joined list still ends up in an attribute value, so it also receives toStringLiteral's
      // escaping.
      return this.toStringLiteral(sb.ToString());
    }

    /* Ensures a destination folder is given when the schema is written to a file. */
    private void checkLocation(bool writeToFile, String folder) {
      // A folder is required only when writing to a file. In that case Connection.D is also called
      // with DiskIoKeyword, in addition to the CreateSchemaKeyword call in Exec.
      if (writeToFile) {
        if (StringUtil2.Tk(folder)) {
          throw ErrorFactory.Y("JSON", StringUtil2.ui("The connection property '{0}' must be specified.", "Location"));
        }
        Connection.D(OperationKinds.DiskIoKeyword, "CreateSchema");
      }
    }

    public String Info()
    {
      return "";
    }

    /* REST API URL must be set. */
    private void checkURI(MIRORELItem item, bool jsonPathNoDefault) {
      String uri = item.GetAttr("uri");
      if (StringUtil2.Tk(uri)) {
        throw new MIRORELException("JSONConnection", "A URI must be specified using the connection property or procedure parameter.");
      }
      // A missing JSONPath fails only in legacy mode, where jsonPathNoDefault is false. The
      // document path accepts it.
      if (!jsonPathNoDefault && StringUtil2.Tk(item.GetAttr("jsonpath"))) {
        throw new MIRORELException("JSONConnection", "When BackwardsCompatibilityMode=true, JSONPath must be specified using the connection property or procedure parameter.");
      }
    }

    /// <summary>
    /// Processes a single column.
    /// </summary>
    /// <param name="item">Item that represents the column.</param> 
    public void FireItem(MIRORELItem item)
    {
      // Called for each item raised during the JsonSysTablesOperation2 call. Its strings take
      // whatever GetAttr returns, null included.
      SchemaColumn column = new SchemaColumn();
      column.columnName = item.GetAttr("ColumnName");
      column.dataTypeName = item.GetAttr("DataTypeName");
      // IsReadOnly and IsKey are passed with false as their fallback.
      column.isReadOnly = StringUtil2.kd(item.GetAttr("IsReadOnly"), false);
      column.isKey = StringUtil2.kd(item.GetAttr("IsKey"), false);
      column.xPath = item.GetAttr("other:xPath");
      column.valueFormat = item.GetAttr("other:valueFormat");
      column.references = item.GetAttr("References");
      column.pushElementName = item.GetAttr("other:pushElementName");
      // Widths are measured on the repEntities form, because that is the text padAttribute writes.
      // A null attribute leaves its width unchanged.
      foreach (String k in COLUMN_ATTRIBUTES) {
        String v = item.GetAttr(k);
        if (v != null) {
          int l = repEntities(v).Length;
          if (l > columnWidths.N(k)) {
            columnWidths.S(k, l);
          }
        }
      }

      columns.Add(column);
    }
  }
	
  /* An internal column row to represent the schema. */
  internal sealed class SchemaColumn {
    /// <summary>
    /// All fields start as false or as empty strings, but FireItem overwrites every string with the
    /// raw GetAttr result, which may be null.
    /// </summary>
    internal Boolean isReadOnly = false;
    internal Boolean isKey = false;
    internal String columnName = "";
    internal String dataTypeName = "";
    internal String xPath = "";
    internal String valueFormat = "";
    internal String references = "";
    internal String pushElementName = "";
  }

}
