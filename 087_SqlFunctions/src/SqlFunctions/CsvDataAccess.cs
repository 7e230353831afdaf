/*
 * Serves SQL statements against one delimited text file, or passes calls to a next IDataAccess
 * when one is given. Connect must run first, since it picks the file name and delimiter. Without
 * next, metadata reads the first line as column names; ExecuteQuery writes a header for CREATE
 * TABLE, appends a line per prepared INSERT, reads the whole file for SELECT and removes it for
 * DROP. Writes go through one lazily opened writer under a lock shared by every instance.
 */
using EvdeFen.Sql;
using System;
using System.IO;
using System.Text;

namespace SqlFunctions {
  internal class CsvDataAccess : IDataAccess {
    /// <summary>
    /// Static, so file work is serialized across all instances; Write calls OpenWriter while
    /// holding it, which works because C# locks are re-entrant for the same thread.
    /// </summary>
    private static object syncRoot = new object();

    private static byte[] Utf8Bom = new byte[] { 239, 187, 191 };

    private IDataContext context;

    private IDataAccess next;

    /// <summary>
    /// Opened on the first Write and kept until CloseWriter, so a header and many inserted rows
    /// share one stream.
    /// </summary>
    private TextWriter writer;

    /// <summary>
    /// Set by PrepareQuery only when there is no next; once set, ExecuteQuery parses this
    /// statement's query instead of the one passed in.
    /// </summary>
    private IDataStatement preparedStatement;

    private string delimiter;

    private string fileName;

    private bool outputBom;

    private TypedHashtable<string, ColumnMap2> columnMaps = new TypedHashtable<string, ColumnMap2>();

    public CsvDataAccess(IDataContext context, IDataAccess next) {
      this.context = context;
      this.next = next;
    }

    /// <summary>
    /// Without a next layer auto-commit reads as on, isolation as 0, and the other transaction
    /// calls do nothing.
    /// </summary>
    public bool GetAutoCommit() {
      if (next == null) {
        return true;
      }

      return next.GetAutoCommit();
    }

    public void SetAutoCommit(bool autoCommit) {
      if (next != null) {
        next.SetAutoCommit(autoCommit);
      }
    }

    public void BeginTransaction() {
      if (next != null) {
        next.BeginTransaction();
      }
    }

    public void CommitTransaction() {
      if (next != null) {
        next.CommitTransaction();
      }
    }

    public void RollbackTransaction() {
      if (next != null) {
        next.RollbackTransaction();
      }
    }

    public int GetIsolationLevel() {
      if (next != null) {
        return next.GetIsolationLevel();
      }
      return 0;
    }

    public void SetIsolationLevel(int level) {
      if (next != null) {
        next.SetIsolationLevel(level);
      }
    }

    public void Reset() {
    }

    public CatalogInfo[] GetCatalogs() {
      if (next != null) {
        return next.GetCatalogs();
      }
      return new CatalogInfo[0];
    }

    public SchemaInfo[] GetSchemas(string catalog) {
      if (next != null) {
        return next.GetSchemas(catalog);
      }
      return new SchemaInfo[0];
    }

    public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
      if (next != null) {
        return next.GetTables(catalog, schema, table, types);
      }
      return new TableInfo[0];
    }

    /// <summary>
    /// Without next, each header part becomes a column named by it, with type code 16 and size 255;
    /// the catalog, schema and table arguments are not used. An error from closing the reader is
    /// dropped.
    /// </summary>
    public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      if (next != null) {
        return next.GetColumns(catalog, schema, table);
      }
      TextReader textReader = new StreamReader((DataStream)SecureFile.OpenRead(ProtectionContext.Disabled, fileName, 2));
      MetaInfo[] array;
      try {
        string[] headers = StringUtil2.SG(textReader.ReadLine(), delimiter);
        array = new MetaInfo[headers.Length];
        for (int i = 0; i < headers.Length; i++) {
          array[i] = new MetaInfo(i, null, null, null, null, headers[i], headers[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
        }
      }
      finally {
        try {
          if (textReader != null) {
            textReader.Close();
          }
        }
        catch (Exception) {
        }
      }
      return array;
    }

    public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      if (next != null) {
        return next.GetPrimaryKeys(catalog, schema, table);
      }
      return new PrimaryKeyInfo[0];
    }

    public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
      if (next != null) {
        return next.GetForeignKeys(catalog, schema, table, kind);
      }
      return new ForeignKeyInfo[0];
    }

    public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      if (next != null) {
        return next.GetIndexes(catalog, schema, table);
      }
      return new IndexInfo[0];
    }

    public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      if (next != null) {
        return next.GetProcedures(catalog, schema, procedure);
      }
      return new SpInfo[0];
    }

    public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      if (next != null) {
        return next.GetProcedureParameters(catalog, schema, procedure);
      }
      return new SpParameterInfo[0];
    }

    /// <summary>
    /// A CachingStatement is made when there is no next or the next layer returns no statement.
    /// </summary>
    public IDataStatement CreateStatement(SQLQuery query) {
      IDataStatement iDataStatement = null;
      if (next != null) {
        iDataStatement = next.CreateStatement(query);
      }
      if (iDataStatement == null) {
        iDataStatement = new CachingStatement(context, query);
      }
      return iDataStatement;
    }

    public PreparedResult PrepareQuery(IDataStatement statement) {
      if (next != null) {
        return next.PrepareQuery(statement);
      }
      preparedStatement = statement;
      return null;
    }

    public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows) {
      SQLQuery query = statement.GetQuery();
      // A prepared statement takes priority over the one passed in; ExecuteQuery never forwards to
      // next.
      SqlParser sqlParser = ((preparedStatement == null) ? query.GetQuery() : preparedStatement.GetQuery().GetQuery());
      if (sqlParser.GetCreateTable() != null) {
        CreateTable(sqlParser.GetCreateTable());
      }
      else if (sqlParser.GetInsert() != null) {
        // Row values come only from parameters, so an INSERT that was not prepared writes nothing.
        if (preparedStatement != null) {
          InsertRow(parameters);
        }
      }
      else {
        // A SELECT returns the file's rows unless StringUtil2.ch accepts its table name against
        // sys_sqlinfo; that case, CREATE TABLE, INSERT, DROP and every other statement end with
        // the ResultSetBuilder result below.
        if (sqlParser.GetSelect() != null && !StringUtil2.ch(sqlParser.GetSelect().GetTableName(), "sys_sqlinfo")) {
          return ReadAll();
        }
        if (sqlParser.GetDrop() != null) {
          DeleteFile(fileName);
        }
      }
      return new ResultSetBuilder(context, null).ApplyLimit(1).GetResultSet();
    }

    public void TestConnection() {
    }

    /// <summary>
    /// Each source is tried only while StringUtil2.ge holds for the current name, so a name already
    /// set survives a reconnect.
    /// </summary>
    public void Connect() {
      if (StringUtil2.ge(fileName)) {
        fileName = context.GetConnectionProperty("filename");
      }
      if (StringUtil2.ge(fileName)) {
        fileName = context.GetConnectionProperty("_connection");
      }
      // The byte order mark is written unless OutputBom is set to false.
      outputBom = context.GetBoolOption("OutputBom", true);
      // Falls back to a comma when ge holds for the property; the words tab, semicolon and comma
      // become their characters, any other value is used as given.
      string text = context.GetConnectionProperty("delimiter");
      if (StringUtil2.ge(text)) {
        text = ",";
      }
      if (StringHelper.n(text, "tab")) {
        text = "\t";
      }
      if (StringHelper.n(text, "semicolon")) {
        text = ";";
      }
      if (StringHelper.n(text, "comma")) {
        text = ",";
      }
      delimiter = text;
    }

    public void Disconnect() {
      CloseWriter();
    }

    public IDataAccess GetNext() {
      return next;
    }

    public void CancelQuery(IDataStatement statement) {
    }

    private void CreateTable(SqlCreateTableStatement statement) {
      // A table whose file exists is not created again; that is an error unless the statement
      // carries the if-not-exists flag.
      if (StringUtil2.e(fileName)) {
        if (!statement.GetCreateIfNotExists()) {
          throw new ProviderException("csv", "Table already exists");
        }
      }
      else {
        // Only the column names are written; types are ignored. The header is not flushed and may
        // stay buffered until a flushing write or CloseWriter.
        SqlCollection<SqlColumnDefinition> columnDefinitions = statement.GetColumnDefinitions();
        ObjectList names = new ObjectList();
        for (int i = 0; i < columnDefinitions.Size(); i++) {
          SqlColumnDefinition sqlColumnDefinition = columnDefinitions.Get(i);
          names.Add(sqlColumnDefinition.ColumnName);
        }
        string text = StringUtil2.oH(new ObjectList { names }, delimiter, false);
        Write(text, false);
      }
    }

    /// <summary>
    /// Each parameter's original value becomes one field, in parameter order, and the line is
    /// flushed at once; the returned 1 is not used by ExecuteQuery.
    /// </summary>
    private int InsertRow(QueryParameterCollection parameters) {
      ObjectList row = new ObjectList();
      for (int i = 0; i < parameters.Size(); i++) {
        row.Add(parameters.Get(i).GetOriginalValue());
      }
      string text = StringUtil2.oH(new ObjectList { row }, delimiter, false);
      Write(text, true);
      return 1;
    }

    /// <summary>
    /// ReadLine has already consumed the header, so the parser sees only data lines, fed in
    /// 4096-character chunks.
    /// </summary>
    private IResultSet ReadAll() {
      TextReader textReader = new StreamReader((DataStream)SecureFile.OpenRead(ProtectionContext.Disabled, fileName, 2));
      MetaInfo[] array;
      TypedList<ObjectList> rows;
      try {
        string[] headers = StringUtil2.SG(textReader.ReadLine(), delimiter);
        array = new MetaInfo[headers.Length];
        for (int i = 0; i < headers.Length; i++) {
          array[i] = new MetaInfo(i, null, null, null, null, headers[i], headers[i], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
        }
        RowBuilder rowBuilder = new RowBuilder();
        CsvParser parser = new CsvParser(rowBuilder, delimiter, false, "\r\n");
        char[] buffer = new char[4096];
        int num;
        while ((num = textReader.Read(buffer, 0, 4096)) > 0) {
          parser.CJ(buffer, 0, num);
        }
        // Rows are taken after gB, so a last line the parser still holds is included.
        parser.gB();
        // RowBuilder creates its list on the first finished row, so when none finished, GetRows
        // gives null to ApplyProjection.
        rows = rowBuilder.GetRows();
      }
      finally {
        try {
          if (textReader != null) {
            textReader.Close();
          }
        }
        catch (Exception) {
        }
      }
      return new ResultSetBuilder(context, null).ApplyProjection(array, rows).GetResultSet();
    }

    private void DeleteFile(string path) {
      lock (syncRoot) {
        if (StringUtil2.e(path)) {
          StringUtil2.gg(path);
        }
      }
    }

    /// <summary>
    /// Does nothing if a writer exists. Encoding.UTF8 carries a byte order mark preamble that
    /// StreamWriter writes at the start of the stream; UTF8Encoding(false) carries none.
    /// </summary>
    private void OpenWriter(string path, bool withBom) {
      lock (syncRoot) {
        if (writer == null) {
          StringUtil2.e(path);
          DataStream stream = (DataStream)SecureFile.OpenFileForWrite(ProtectionContext.Disabled, path, 2, true);
          Encoding encoding;
          if (withBom) {
            encoding = Encoding.UTF8;
          }
          else {
            encoding = new UTF8Encoding(false);
          }
          writer = new StreamWriter(stream, encoding);
        }
      }
    }

    private void Write(string text, bool flush) {
      lock (syncRoot) {
        if (writer == null) {
          OpenWriter(fileName, outputBom);
        }
        if (text != null) {
          writer.Write(text);
          if (flush) {
            writer.Flush();
          }
        }
      }
    }

    /// <summary>
    /// The field is cleared either way, so the next Write opens a new writer.
    /// </summary>
    private void CloseWriter() {
      lock (syncRoot) {
        if (writer != null) {
          writer.Close();
        }
        writer = null;
      }
    }
  }
}
