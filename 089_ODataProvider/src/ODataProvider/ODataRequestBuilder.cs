/*
 * Turns parsed SQL statements and result rows into OData request payloads, and maps the responses
 * back to SQL columns. Initialize must run first: it binds the session, the Payload row and the
 * connection, and reads formats and flags from connection properties. Most other methods read
 * these fields. Write paths gather property entries, link text, url, id and etag into the shared
 * Payload. ExecuteRequest sends it, and FinishRecord copies the returned row's prefixed keys back
 * to column names. Key predicates, bind links and inline entries are built as JSON or Atom text,
 * and the OData version is resolved from overrides, connection properties, detected headers or
 * metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ODataProvider
{
  /// <summary>
  /// Holds per-statement state: Initialize fills the fields below and the builders read them. One
  /// instance therefore serves one session and payload. The scratch fields valueBuilder, readBuffer
  /// and encodeBuilder, and ResultWriter, are reused across calls, so calls on one instance must
  /// not overlap.
  /// </summary>
  internal class ODataRequestBuilder
  {
    protected internal IStreamContext Session;
    /// <summary>
    /// The request row that the builders write into through Lc. Initialize takes it from
    /// context.pI(). The format setters also write to it, so they need Initialize to have run
    /// first.
    /// </summary>
    protected internal DataRow2 Payload;
    protected internal bool BindOnInsert;
    /// <summary>
    /// When set, entities are addressed by the row's "id" value instead of a key predicate, and
    /// links use that id. BuildODataBind throws in this mode.
    /// </summary>
    protected internal bool UseIdUrl;
    protected internal bool EnableLinks;
    /// <summary>
    /// Lets a ParentReference column travel as an entity instead of a property. BuildEntityPayload
    /// then filters inline rows by that entity's value.
    /// </summary>
    protected internal bool IncludeReferenceColumn;
    protected internal bool ExcludeType;
    protected internal ODataConnection2 Connection;
    protected internal string ServerTimeZone;
    protected internal bool BindOnNavigations;
    protected internal bool OnlyBindOnNavigations;
    /// <summary>
    /// When set, the parts of a composite key are sorted in ordinal order before they are joined,
    /// so the parts "B=2","A=1" are written as "A=1,B=2".
    /// </summary>
    protected internal bool SortKeyValues;
    protected internal bool UseCsrfToken;
    protected internal bool EnableUuidDataType;
    /// <summary>
    /// Opened on the first WriteResultRows call and kept for later calls, so AddColumns runs on it
    /// only once.
    /// </summary>
    protected internal ResultForwarder ResultWriter;
    /// <summary>
    /// Lets an empty string count as a usable key value in IsKeyValueUsable.
    /// </summary>
    protected internal bool AllowEmptyKeyUpdate;
    /// <summary>
    /// ExecuteUpdate sets this in batch mode from ODataFormatter.HasOpenTypeColumns. When it is
    /// true, AddColumnValues also sends statement columns that the table metadata lacks.
    /// </summary>
    protected internal bool IncludeAllColumns;
    /// <summary>
    /// Default formats for date and time key literals, also copied to the payload. Connection
    /// properties can replace them in Initialize.
    /// </summary>
    private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
    private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
    private string dateFormat = "yyyy-MM-dd";
    /// <summary>
    /// Service root. Initialize reads it from the Url property only while StringUtil.Nm holds for
    /// it, so a value a subclass set earlier wins.
    /// </summary>
    protected internal string Url = "";
    protected internal bool UseEtags = true;
    /// <summary>
    /// Column name that marks a nested row's parent reference. GetOrderedEntities,
    /// BuildEntityPayload and ApplyBoundValues compare against it.
    /// </summary>
    protected internal string ParentReferenceKey = "ParentReference";
    /// <summary>
    /// These overrides take precedence over connection properties in ResolveODataVersion,
    /// GetDataFormat, SetFormatHeader and GetContentType.
    /// </summary>
    protected internal string OdataVersionOverride = "";
    protected internal string DataFormatOverride = "";
    protected internal bool IncludeSelect = true;
    /// <summary>
    /// When cleared, a navigation value is sent by setting the referenced table's key column
    /// instead of as a bind link.
    /// </summary>
    protected internal bool SupportsBinds = true;
    protected internal bool EnableAtomicBatch = true;
    public static readonly int DefaultVersion = 3;
    /// <summary>
    /// Prefixes stripped from response keys to get the bare property name. "d_results_" comes
    /// before "d_", so the longer prefix is tried first: "d_results_Name" becomes "Name", not
    /// "results_Name".
    /// </summary>
    private static string[] PropertyPrefixes = new string[] { "d_results_", "d_", "content_properties_", "properties_" };
    /// <summary>
    /// Interning pool used by EncodeText.
    /// </summary>
    protected internal SubstringPool TextEncoder = new SubstringPool();
    private string timeFormat = "HH:mm:ss";
    protected internal bool SupportsGetOnPkFilter = true;
    /// <summary>
    /// Scratch builder and 1024-byte buffer that GetColumnValueText reuses for streamed values. The
    /// builder is reset after each value.
    /// </summary>
    private SqlStringBuilder valueBuilder = new SqlStringBuilder();
    private byte[] readBuffer = new byte[1024];
    /// <summary>
    /// Scratch builder reused by each EncodeText call.
    /// </summary>
    private SqlStringBuilder encodeBuilder = new SqlStringBuilder();

    /// <summary>
    /// Prepares the instance for one statement and must run before any builder. It binds session,
    /// payload and connection, maps connection properties, applies format and flag overrides, and
    /// normalizes the service Url. For write statements it may fetch a CSRF token. For UPDATE with
    /// BindOnNavigations it adds null bind entries for cleared single-valued navigation properties.
    /// </summary>
    protected internal virtual void Initialize(IStreamContext context)
    {
      Session = context;
      // Payload must be set before the format setters below, because each setter writes to it.
      Payload = context.pI();
      Connection = (ODataConnection2)context.DV("connection");
      ConnectionPropertyMapper.MapConnectionProperties(context, Payload, Connection);
      StringUtil.Tw(Payload, ErrorPathTable.ErrorMessagePaths, ErrorPathTable.ErrorCodePaths);
      StringUtil.NI(context.pe(), Payload, false);
      // A configured HTTPTestFile forces ordinal sorting of composite keys. This line can only
      // raise SortKeyValues, never clear it.
      if (!SortKeyValues && !StringUtil.Nm(Connection.GetConnectionProperty("HTTPTestFile")))
      {
        SortKeyValues = true;
      }
      // Each format property replaces its default when StringUtil.Nm is false for it, and the
      // setter also writes it to the payload.
      if (!StringUtil.Nm(Connection.GetConnectionProperty("DateTimeFormat")))
      {
        SetDateTimeFormat(Connection.GetConnectionProperty("DateTimeFormat"));
      }
      if (!StringUtil.Nm(Connection.GetConnectionProperty("DateFormat")))
      {
        SetDateFormat(Connection.GetConnectionProperty("DateFormat"));
      }
      if (!StringUtil.Nm(Connection.GetConnectionProperty("DateTimeOffsetFormat")))
      {
        SetDateTimeOffsetFormat(Connection.GetConnectionProperty("DateTimeOffsetFormat"));
      }
      if (!StringUtil.Nm(Connection.GetConnectionProperty("ServerTimeZone")))
      {
        SetServerTimeZone(Connection.GetConnectionProperty("ServerTimeZone"));
      }
      // These two flags are only raised from the connection. A value that is already true stays
      // true whatever the property says.
      if (!BindOnNavigations)
      {
        BindOnNavigations = Connection.GetBoolProperty("BindOnNavigations", false);
      }
      if (!OnlyBindOnNavigations)
      {
        OnlyBindOnNavigations = Connection.GetBoolProperty("OnlyBindOnNavigations", false);
      }
      // Unlike the flags above, these pass the current field as the default, so the property can
      // turn them either way.
      SupportsBinds = Connection.GetBoolProperty("SupportsBinds", SupportsBinds);
      AllowEmptyKeyUpdate = Connection.GetBoolProperty("AllowEmptyKeyUpdate", AllowEmptyKeyUpdate);
      // All three formats are written again here, so the defaults reach the payload even when no
      // override property was given.
      Payload.Lc("datetimeoffsetformat", dateTimeOffsetFormat);
      Payload.Lc("datetimeformat", dateTimeFormat);
      Payload.Lc("dateformat", dateFormat);
      EvdeFen.Sql.SqlParser parser;

      // Url normalization: a trailing $metadata segment is cut off; otherwise a missing trailing
      // slash is added. For example, "svc/$metadata" and "svc/$metadata/" both become "svc/", and
      // "svc" becomes "svc/". A value already ending in "/" is kept as is.
      if (StringUtil.Nm(Url))
      {
        Url = Connection.GetConnectionProperty("Url");
        if (Url != null )
        {
          if(Url.EndsWith("$metadata") || Url.EndsWith("$metadata/"))
          {
            String uri = Url;
            Url = uri.Substring(0, uri.IndexOf("$metadata")) ;
          } else if (Url != null && Url.LastIndexOf("/") != Url.Length - 1)
          {
            Url = Url + "/";
          }
        }
      }
      SupportsGetOnPkFilter = Connection.GetBoolProperty("SupportsGetOnPKFilter", true);
      UseIdUrl = Connection.GetBoolProperty("useidurl", UseIdUrl);
      UseEtags = Connection.GetBoolProperty("useetags", UseEtags);
      IncludeReferenceColumn = Connection.GetBoolProperty("IncludeReferenceColumn", IncludeReferenceColumn);
      // ExcludeSelect is stored inverted, so IncludeSelect is true unless that property reads as
      // true.
      IncludeSelect = !Connection.GetBoolProperty("ExcludeSelect", false);
      UseCsrfToken = Connection.GetBoolProperty("UseCSRFToken", UseCsrfToken);
      // Unlike its neighbours, this flag is read from the payload rather than the connection, with
      // true as the default argument to StringUtil.Tx.
      EnableAtomicBatch = StringUtil.Tx(Payload.Dq("EnableAtomicBatchOperations"), true);
      EnableUuidDataType = Connection.GetBoolProperty("EnableUUIDDataType", false);
      parser = (EvdeFen.Sql.SqlParser)context.DV("query");
      // UPDATE, INSERT, UPSERT and DELETE statements and stored procedures get a CSRF token before
      // any request is built; other statements do not.
      if (UseCsrfToken && parser != null)
      {
        parser.GetStatementType();
        if (parser.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE || parser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT || parser.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT || parser.GetStatementType() == EvdeFen.Sql.StatementType.DELETE || parser.IsStoredProcedure())
        {
          this.EnsureCsrfToken();
        }
      }
      // For UPDATE, a column set to null or to the text "null" gets special handling when its
      // metadata names a navigation property that is not a collection. It is sent as
      // "<navproperty>@odata.bind" with value "null" and the internal data type.
      if (parser != null && parser.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
      {
        ColumnSet tableColumns = HashUtil.Q(context, Connection.GetCatalogName(), GetSchemaForTable(Connection, Payload, parser.GetStatement().GetTable()), parser.GetStatement().GetTableName());
        foreach (EvdeFen.Sql.SqlColumn column in parser.GetStatement().GetColumns())
        {
          // When IsBatchEnabled is true, a lookup or metadata error for one column is ignored, so
          // the remaining columns are still processed. Otherwise the exception is rethrown
          // unchanged.
          try
          {
            EvdeFen.Sql.ColumnInfo info = tableColumns.u(column.GetColumnName());
            string value = (column.IsValueNull() ? null : HashUtil.eR(parser.GetStatement().GetColumns(), column.GetColumnName()));
            if (BindOnNavigations)
            {
              if (StringUtil.Nm(value) || StringUtil.TL(value, "null"))
              {
                if (!StringUtil.Nm(info.GetExtraInfo("other:navproperty")) && !StringUtil.Tx(info.GetExtraInfo("other:iscollection"), false))
                {
                  Payload.Lc("propertyname#", info.GetExtraInfo("other:navproperty") + "@odata.bind");
                  Payload.Lc("propertyvalue#", value == null ? "null" : value);
                  Payload.Lc("propertyisnull#", "" + (value == null));
                  Payload.Lc("propertytype#", info.GetExtraInfo("other:internaldatatype"));
                }
              }
            }
          }
          catch (Exception)
          {
            if (!this.IsBatchEnabled())
            {
              throw;
            }
          }
        }
      }
    }
    public string GetDateTimeFormat()
    {
      return dateTimeFormat;
    }
    public string GetDateFormat()
    {
      return dateFormat;
    }
    public string GetTimeFormat()
    {
      return timeFormat;
    }
    public string GetDateTimeOffsetFormat()
    {
      return dateTimeOffsetFormat;
    }
    /// <summary>
    /// Each setter stores the value and writes it to the payload under a fixed key, keeping the
    /// field and the payload in step. All of them need Payload, which Initialize sets.
    /// </summary>
    public void SetDateTimeOffsetFormat(string format)
    {
      dateTimeOffsetFormat = format;
      Payload.Lc("datetimeoffsetformat", format);
    }
    public void SetDateTimeFormat(string format)
    {
      dateTimeFormat = format;
      Payload.Lc("datetimeformat", format);
    }
    public void SetDateFormat(string format)
    {
      dateFormat = format;
      Payload.Lc("dateformat", format);
    }
    /// <summary>
    /// The zone goes to the payload as "convertToTimezone". ConvertToServerTime and the key literal
    /// formatting also use it.
    /// </summary>
    public void SetServerTimeZone(string timeZone)
    {
      ServerTimeZone = timeZone;
      Payload.Lc("convertToTimezone", timeZone);
    }

    /// <summary>
    /// Appends value to the comma list unless seen already holds it, and records it in seen. With
    /// seen null, no duplicate check is made and every value is appended.
    /// </summary>
    public static void AppendUnique(string value, SqlStringBuilder builder, ItemList2<string> seen)
    {
      if (seen == null || !seen.Contains(value))
      {
        if (seen != null)
        {
          seen.Add(value);
        }
        if (builder.W() > 0)
        {
          builder.OGI(",");
        }
        builder.OGI(value);
      }
    }
    /// <summary>
    /// Writes the resolved version text under "odataversion". ExecuteUpdate later also writes the
    /// numeric form under the same key.
    /// </summary>
    protected internal void SetODataVersionHeader(DataRow2 row)
    {
      row.Lc("odataversion", this.GetODataVersion() + "");
    }
    /// <summary>
    /// Picks the data format in this order: DataFormatOverride; then the connection's DataFormat
    /// unless StringUtil.TL matches it to "AUTO"; then the table's other:ContentType, which may
    /// itself be null.
    /// </summary>
    protected internal string GetDataFormat(EvdeFen.Sql.TableInfo table, EvdeFen.Sql.IDataConnection connection)
    {
      string format = null;
      if (!StringUtil.Nm(DataFormatOverride))
      {
        format = DataFormatOverride;
      }
      else if (!StringUtil.Nm(connection.GetConnectionProperty("DataFormat")) && !StringUtil.TL(connection.GetConnectionProperty("DataFormat"), "AUTO"))
      {
        format = connection.GetConnectionProperty("DataFormat");
      }
      else
      {
        format = table.GetExtraInfo("other:ContentType");
      }
      return format;
    }
    /// <summary>
    /// Unlike GetDataFormat, this ignores the connection's DataFormat property, and it writes
    /// nothing when neither the override nor the table content type is present.
    /// </summary>
    protected internal void SetFormatHeader(DataRow2 row, EvdeFen.Sql.TableInfo table)
    {
      if (!StringUtil.Nm(DataFormatOverride))
      {
        row.Lc("format", DataFormatOverride);
        return;
      }
      if (!StringUtil.Nm(table.GetExtraInfo("other:ContentType")))
      {
        row.Lc("format", table.GetExtraInfo("other:ContentType"));
      }
    }
    protected internal string GetODataVersion()
    {
      return ResolveODataVersion(OdataVersionOverride, (EvdeFen.Sql.IDataConnection)Connection);
    }
    /// <summary>
    /// Resolves the version text in this order: the override; the connection's ODataVersion unless
    /// it is AUTO in any case; a version detected earlier from response headers; the version
    /// MetadataParser reads from HTTPTestFile; the one it reads from Url; and finally the first
    /// table or view whose other:odataversion is set. Once HTTPTestFile is set, Url is never tried,
    /// even when the file gives no version. "3.0" stays when no step yields a value.
    /// </summary>
    public static string ResolveODataVersion(string versionOverride, EvdeFen.Sql.IDataConnection connection)
    {
      string version = "3.0";
      if (!StringUtil.Nm(versionOverride))
      {
        version = versionOverride;
      }
      else if (!StringUtil.Nm(connection.GetConnectionProperty("ODataVersion")) && !connection.GetConnectionProperty("ODataVersion").ToUpper().Equals("AUTO"))
      {
        version = connection.GetConnectionProperty("ODataVersion");
      }
      else if(!StringUtil.Nm(connection.GetConnectionProperty("_DetectedODataVersion")))
      {
        version = connection.GetConnectionProperty("_DetectedODataVersion");

      } else if (!StringUtil.Nm(connection.GetConnectionProperty("HTTPTestFile")))
      {
        if (!StringUtil.Nm(MetadataParser.GetVersion(connection.GetConnectionProperty("HTTPTestFile"))))
        {
          version = MetadataParser.GetVersion(connection.GetConnectionProperty("HTTPTestFile"));
        }
      }
      else if (!StringUtil.Nm(connection.GetConnectionProperty("Url")))
      {
        if (!StringUtil.Nm(MetadataParser.GetVersion(connection.GetConnectionProperty("Url"))))
        {
          version = MetadataParser.GetVersion(connection.GetConnectionProperty("Url"));
        }
        else
        {
          // If listing tables or views fails, the failure is reported through ObsoleteExecute and
          // the version stays "3.0", since the loop had not set it.
          try
          {
            TableInfoList tables = new TableInfoList();
            tables.K(connection.GetTables(null, null, null));
            tables.K(connection.GetViews(null, null, null));
            for (int i = 0; i < tables.t(); i++)
            {
              string tableVersion = tables.IM(i, "other:odataversion");
              if (!StringUtil.Nm(tableVersion))
              {
                version = tableVersion;
                break;
              }
            }
          }
          catch (Exception)
          {
            ((ODataConnection2)connection).ObsoleteExecute("Unable to detect odata version from tables metadata.", 3, "PROVIDER", "CORE");
          }
        }
      }
      return version;
    }
    /// <summary>
    /// Builds a key predicate for one column and an explicit value by wrapping the column in a
    /// one-entry map. Row is null here, so BuildKeyPredicate takes the value argument as the key
    /// value.
    /// </summary>
    protected internal string BuildSingleKey(ColumnMetadata column, string tableName, double version, string value)
    {
      KeyValueMap<string, ColumnMetadata> columns = new KeyValueMap<string, ColumnMetadata>();
      columns.N(column.ColumnName, column);
      return this.BuildEntityKey(columns, tableName, version, false, (DataRow2)null, value);
    }
    /// <summary>
    /// Looks up the table by name, using row (or Payload when row is null) for the schema property,
    /// then hands off to BuildKeyPredicate.
    /// </summary>
    protected internal string BuildEntityKey(KeyValueMap<string, ColumnMetadata> columns, string tableName, double version, bool forceKeys, DataRow2 row, string value)
    {
      EvdeFen.Sql.TableInfo table = GetTableInfo((ODataConnection2)null, Session, row == null ? Payload : row, "", tableName, true);
      return BuildKeyPredicate(columns, table, version, forceKeys, row, value);
    }
    /// <summary>
    /// Returns "&lt;TableHref&gt;(&lt;key&gt;)" text, the row's id, or "". Sources in order: the
    /// row's id when UseIdUrl is on and forceKeys is off; the given column map; or, when the map is
    /// null, the table's key metadata read against the row. A single key is written bare; several
    /// are written as name=value pairs. In the map and row branches, no usable key value gives "",
    /// not "TableHref()".
    /// </summary>
    protected internal virtual string BuildKeyPredicate(KeyValueMap<string, ColumnMetadata> columns, EvdeFen.Sql.TableInfo table, double version, bool forceKeys, DataRow2 row, string value)
    {
      SqlStringBuilder key = new SqlStringBuilder();
      int keyCount = 0;
      string tableHref = table.GetExtraInfo("other:TableHref");
      // The id branch writes the row's id as is, without the table href or parentheses.
      if (UseIdUrl && !forceKeys && row != null)
      {
        key.OGI(row.Dq("id"));
      } else if(columns != null)
      {
        // The first pass counts key columns, so the second pass knows whether to write name=value
        // pairs.
        KeyEnumerator names = columns.v();
        while (names.OUI())
        {
          if (columns.N((string)names.OUL()).IsKey)
          {
            keyCount++;
          }
        }
        names = columns.v();
        string[] sortedParts = null;
        // Sorted mode collects parts in an array sized to the key count and writes them after the
        // loop. Slots for skipped keys, and the unused slot of a single key, stay null and are
        // dropped when written.
        if (SortKeyValues)
        {
          sortedParts = new string[keyCount];
        }
        int partIndex = 0;
        while (names.OUI())
        {
          ColumnMetadata column = columns.N((string)names.OUL());
          if (column.IsKey)
          {
            // Prefers the internal (service) name and type, and falls back to the SQL column name
            // and to FormatInteger of the SQL data type.
            string keyName = column.InternalColumnName;
            if (StringUtil.Nm(keyName))
            {
              keyName = column.ColumnName;
            }
            string keyType = column.InternalDataType;
            if (StringUtil.Nm(keyType))
            {
              keyType = FormatInteger(column.DataType);
            }
            string keyValue = "";
            // The row is read under the internal name first, and under the column name when that
            // gives null. With no row, the explicit value argument is used.
            if (row != null)
            {
              if (!StringUtil.Nm(column.InternalColumnName))
              {
                keyValue = row.Dq(column.InternalColumnName);
              }
              if (keyValue == null)
              {
                keyValue = row.Dq(column.ColumnName);
              }
            }
            else
            {
              keyValue = value;
            }
            // A skipped key adds no part, but keyCount still includes it. A composite key with
            // only one usable value is therefore still written as name=value.
            if (IsKeyValueUsable(column, keyValue))
            {
              keyValue = ODataFormatter.FormatLiteralWithFormats(keyType, keyValue, version, "", false, dateFormat, dateTimeFormat, dateTimeOffsetFormat, ServerTimeZone, true);
              if (key.W() == 0)
              {
                key.OGI(tableHref + "(");
              }
              // Example with SortKeyValues, TableHref "Orders", and names that StringUtil.Nw
              // leaves unchanged: keys B then A with formatted values 2 and 1 give the parts
              // "B=2","A=1". After the ordinal sort the result is "Orders(A=1,B=2)". With a single
              // key of formatted value 5 the result is "Orders(5)".
              if (keyCount > 1)
              {
                if (!SortKeyValues)
                {
                  key.OGI(((partIndex > 0) ? "," : "") + StringUtil.Nw(keyName) + "=" + keyValue);
                  partIndex++;
                }
                else
                {
                  sortedParts[partIndex++] = StringUtil.Nw(keyName) + "=" + keyValue;
                }
              }
              else
              {
                key.OGI(keyValue);
              }
            }
          }
        }
        if (SortKeyValues)
        {
          // StringComparer.Ordinal compares by character code, so "Id=1" sorts before "id=1" and
          // the order does not depend on the thread culture.
          Array.Sort(sortedParts, StringComparer.Ordinal);
          for (int i = 0; i < sortedParts.Length; i++)
          {
            if (sortedParts[i] != null)
            {
              key.OGI(((i > 0) ? "," : "") + sortedParts[i]);
            }
          }
        }
        if (key.W() > 0)
        {
          key.OGI(")");
        }
      }
      else if(row != null)
      {
        // Row branch: the keys come from table metadata flagged other:internalkey. Counting stops
        // at 2 because only "one or more than one" affects the output.
        EvdeFen.Sql.ColumnInfo[] tableColumns = HashUtil.A(Session, table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
        for (int i = 0; i < tableColumns.Length; i++)
        {
          if (StringUtil.Tx(tableColumns[i].GetExtraInfo("other:internalkey"), false))
          {
            keyCount++;
          }
          if (keyCount > 1)
          {
            break;
          }
        }
        for (int i = 0; i < tableColumns.Length; i++)
        {
          EvdeFen.Sql.ColumnInfo info = tableColumns[i];
          bool isKey = StringUtil.Tx(info.GetExtraInfo("other:internalkey"), false);
          string keyName = info.GetExtraInfo("other:internalcolumnname");
          if (StringUtil.Nm(keyName))
          {
            keyName = info.GetColumnName();
          }
          string keyType = info.GetExtraInfo("other:internaldatatype");
          if (StringUtil.Nm(keyType))
          {
            keyType = FormatInteger(info.GetDataType());
          }
          string keyValue = row.Dq(keyName);
          // A missing Edm.String key is sent as an empty key value. A missing key of any other
          // type is left out.
          if (isKey && keyValue == null && keyType.Equals("Edm.String"))
          {
            keyValue = "";
          }
          if (isKey && keyValue != null)
          {
            keyValue = ODataFormatter.FormatLiteralWithFormats(keyType, keyValue, version, "", false, dateFormat, dateTimeFormat, dateTimeOffsetFormat, ServerTimeZone, true);
            if (key.W() == 0)
            {
              key.OGI(tableHref + "(");
            }
            else
            {
              key.OGI(",");
            }
            if (keyCount > 1)
            {
              key.OGI(StringUtil.Nw(keyName) + "=" + keyValue);
            }
            else
            {
              key.OGI(keyValue);
            }
          }
        }
        if (key.W() > 0)
        {
          key.OGI(")");
        }
      }
      return key.ToString();
    }
    /// <summary>
    /// Builds the key path for an UPDATE or DELETE target from the values the WHERE condition gives
    /// for key columns, in the same "&lt;TableHref&gt;(&lt;key&gt;)" form as BuildKeyPredicate. For
    /// a navigation table, the parent entity set's href is used and only columns carrying
    /// other:parententityset count as keys. A null condition gives "".
    /// </summary>
    protected internal virtual string BuildFilterCondition(EvdeFen.Sql.SqlConditionNode condition, EvdeFen.Sql.TableInfo table, double version)
    {
      if (condition == null)
      {
        return "";
      }
      SqlStringBuilder result = new SqlStringBuilder();
      int keyCount = 0;
      string tableHref = table.GetExtraInfo("other:TableHref");
      string parentName = null;
      string tableKind = table.GetExtraInfo("other:TableKind");
      // The parent name comes from other:TableParentName, or else from the segment before the last
      // slash of the href. For example, "Svc/Customers/Orders" gives "Svc/Customers", then
      // "Customers".
      if (StringUtil.TL(tableKind, "navigation_set") || StringUtil.TL(tableKind, "navigation_single"))
      {
        if (!StringUtil.Nm(table.GetExtraInfo("other:TableParentName")))
        {
          parentName = table.GetExtraInfo("other:TableParentName");
        }
        else
        {
          parentName = tableHref.Substring(0, tableHref.LastIndexOf('/'));
          parentName = parentName.Substring(parentName.LastIndexOf('/') + 1);
        }
      }
      // Columns are read from the navigation table before table is replaced by the parent, so the
      // key values still come from the child's column names.
      EvdeFen.Sql.ColumnInfo[] columns = HashUtil.A(Session, table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
      if (!StringUtil.Nm(parentName))
      {
        table = GetTableInfo(Connection, Session, Payload, table.GetSchemaName(), parentName, true);
        tableHref = table.GetExtraInfo("other:TableHref");
      }
      for (int i = 0; i < columns.Length; i++)
      {
        EvdeFen.Sql.ColumnInfo column = columns[i];
        bool isKey = StringUtil.Tx(column.GetExtraInfo("other:internalkey"), false);
        if (isKey && !StringUtil.Nm(parentName))
        {
          isKey = !StringUtil.Nm(column.GetExtraInfo("other:parententityset"));
        }
        if (isKey)
        {
          keyCount++;
        }
        if (keyCount > 1)
        {
          break;
        }
      }
      for (int i = 0; i < columns.Length; i++)
      {
        EvdeFen.Sql.ColumnInfo column = columns[i];
        bool isKey = StringUtil.Tx(column.GetExtraInfo("other:internalkey"), false);
        if (isKey && !StringUtil.Nm(parentName))
        {
          isKey = !StringUtil.Nm(column.GetExtraInfo("other:parententityset"));
        }
        if (isKey)
        {
          string keyName = column.GetExtraInfo("other:internalcolumnname");
          if (StringUtil.Nm(keyName))
          {
            keyName = column.GetColumnName();
          }
          string keyType = column.GetExtraInfo("other:internaldatatype");
          if (StringUtil.Nm(keyType))
          {
            keyType = FormatInteger(column.GetDataType());
          }
          // The value comes from HashUtil.Z on the condition. A null Edm.String value becomes an
          // empty key; any other null key is left out of the path.
          string keyValue = HashUtil.Z((EvdeFen.Sql.SqlExpression)condition, column.GetColumnName());
          if (keyValue == null && keyType.Equals("Edm.String"))
          {
            keyValue = "";
          }
          else if (keyValue != null)
          {
            // Columns flagged UpdateDateTime with type Edm.Date are reformatted with dateFormat
            // through DateTimeParts, not by the general literal formatter.
            if (StringUtil.Tx(column.GetExtraInfo("UpdateDateTime"), false) && keyType.Equals("Edm.Date"))
            {
              keyValue = DateTimeParts.d(keyValue, false).A(dateFormat, false);
            }
            else
            {
              keyValue = ODataFormatter.FormatLiteralWithFormats(keyType, keyValue, version, "", false, dateFormat, dateTimeFormat, dateTimeOffsetFormat, ServerTimeZone, true);
            }
            if (result.W() == 0)
            {
              result.OGI(tableHref).OGI("(");
            }
            else
            {
              result.OGI(",");
            }
            if (keyCount > 1)
            {
              result.OGI(StringUtil.Nw(keyName) + "=" + keyValue);
            }
            else
            {
              result.OGI(keyValue);
            }
          }
        }
      }
      if (result.W() > 0)
      {
        result.OGI(")");
      }
      return result.ToString();
    }
    /// <summary>
    /// Copies key values out of a returned id URL into the session row; ExecuteUpdate calls this
    /// when UseIdUrl is off. Only ids that start with "http" in any case and contain '(' are read.
    /// ODataFormatter.SplitTypeArguments splits the id into parts: a lone part without '=' is a
    /// single key value, otherwise each "name=value" part is matched to a column. Values are parsed
    /// back with the column's internal data type.
    /// </summary>
    private void ApplyKeyValuesFromId(DataRow2 row, IStreamContext context, string id, ColumnSet columns)
    {
      if (!StringUtil.Nm(id) && id.ToLower().StartsWith("http") && id.IndexOf('(') > -1)
      {
        string[] parts = ODataFormatter.SplitTypeArguments(id);
        // Single-key form: the value goes to the first column for which columns.B(i) holds and
        // that has an internal data type, and the method returns. If no column qualifies, nothing
        // is written.
        if (parts.Length == 1 && parts[0].IndexOf('=') == -1)
        {
          for (int i = 0; i < columns.t(); i++)
          {
            if (columns.B(i))
            {
              string dataType = columns.IM(i, "other:internaldatatype");
              if (!StringUtil.Nm(dataType))
              {
                string enumNamespace = GetEnumNamespace(dataType, columns.S(i));
                string value = ODataFormatter.ParseLiteral(dataType, parts[0], this.GetODataVersionNumber(), enumNamespace);
                context.hz(columns.g(i), value);
                return;
              }
            }
          }
          return;
        }
        foreach (string part in parts)
        {
          if (part.IndexOf('=') > -1)
          {
            string name = part.Substring(0, part.IndexOf('='));
            string value = part.Substring(part.IndexOf('=') + 1, part.Length - (part.IndexOf('=') + 1));
            EvdeFen.Sql.ColumnInfo column = null;
            // A part name that is not a column name matches the first column whose internal name
            // starts with it. For example, "Id" matches the internal name "IdCode".
            if (columns.y(name))
            {
              column = columns.u(name);
            }
            else
            {
              for (int i = 0; i < columns.t(); i++)
              {
                string internalName = columns.IM(i, "other:internalcolumnname");
                if (!StringUtil.Nm(internalName) && internalName.IndexOf(name) == 0)
                {
                  column = columns.S(i);
                  break;
                }
              }
            }
            if (column != null && !StringUtil.Nm(column.GetExtraInfo("other:internaldatatype")))
            {
              string dataType = column.GetExtraInfo("other:internaldatatype");
              string enumNamespace = GetEnumNamespace(dataType, column);
              value = ODataFormatter.ParseLiteral(dataType, value, this.GetODataVersionNumber(), enumNamespace);
              context.hz(column.GetColumnName(), value);
            }
          }
        }
      }
    }
    /// <summary>
    /// Returns the text before ".Edm." for enumeration columns, else "". For "Sales.Edm.Int32"
    /// flagged other:isenumeration it returns "Sales". For plain "Edm.Int32" the index is 0, not
    /// above 0, so it returns "".
    /// </summary>
    private string GetEnumNamespace(string dataType, EvdeFen.Sql.ColumnInfo column)
    {
      string enumNamespace = "";
      if (dataType.IndexOf(".Edm.") > 0 && StringUtil.Tx(column.GetExtraInfo("other:isenumeration"), false))
      {
        enumNamespace = dataType.Substring(0, dataType.IndexOf(".Edm."));
      }
      return enumNamespace;
    }
    /// <summary>
    /// Writes one response row into the session's current row and commits it with Session.pY. With
    /// mapProperties, values stored under service prefixes are first copied to their SQL column
    /// names through columnMap, then other prefixed keys are copied to their bare names. Date
    /// columns are then converted to the server zone. extraValues are added only while rowIndex is
    /// within maxRows.
    /// </summary>
    protected internal virtual void FinishRecord(DataRow2 row, bool mapProperties, KeyValueMap<string, string> columnMap, string navigationName, string entitySet, int rowIndex, bool hasMore, int maxRows, KeyValueMap<string, string> extraValues, ItemList2<string> dateColumns)
    {
      // When row.px() holds, the session row is primed from this row's pp() and pk() values.
      if (row.px())
      {
        Session.ph().DI(true);
        Session.ph().Dn(row.pp());
        Session.ph().DY(row.pk());
      }
      string prefix = (!StringUtil.Nm(navigationName)) ? navigationName.ToLower() : "";
      if (mapProperties)
      {
        if (row.px())
        {
          ArgumentList values = (ArgumentList)row.pk();
          KeyEnumerator keys = columnMap.v();
          while (keys.OUI())
          {
            string key = (string)keys.OUL();
            // For each mapped name, the first source found wins, in this order:
            // content_properties_, properties_, d_results_, value_, then the bare key. A target
            // that is already present is never overwritten. Example: with the mapping "unitprice"
            // to "price" and a key "properties_unitprice", "price" gets that value.
            if (values.ContainsKey("content_properties_" + key) && !values.ContainsKey(columnMap.N(key)))
            {
              values.S(columnMap.N(key), values.B("content_properties_" + key));
            }
            else if (values.ContainsKey("properties_" + key) && !values.ContainsKey(columnMap.N(key)))
            {
              values.S(columnMap.N(key), values.B("properties_" + key));
            }
            else if (values.ContainsKey("d_results_" + key) && !values.ContainsKey(columnMap.N(key)))
            {
              values.S(columnMap.N(key), values.B("d_results_" + key));
            }
            else if (values.ContainsKey("value_" + key) && !values.ContainsKey(columnMap.N(key)))
            {
              values.S(columnMap.N(key), values.B("value_" + key));
            }
            else if (values.ContainsKey(key) && !values.ContainsKey(columnMap.N(key)))
            {
              values.S(columnMap.N(key), values.B(key));
            }
          }
          // Navigation rows strip the lower-cased navigation name prefixes and the inline Atom
          // prefixes. The first prefix that matches wins.
          string[] navigationPrefixes = new string[] { prefix + "_results_", prefix + "_", "link_inline_feed_entry_content_properties_", "link_inline_entry_content_properties_", "link_inline_feed_entry_content_properties_", "link_inline_entry_content_properties_", "link_inline_feed_entry_properties_", "link_inline_entry_properties_", "link_inline_feed_entry_properties_", "link_inline_entry_properties_" };
          foreach (string name in row.ps())
          {
            if (!StringUtil.Nm(navigationName))
            {
              foreach (string navigationPrefix in navigationPrefixes)
              {
                if (name.StartsWith(navigationPrefix))
                {
                  values.S(name.Substring(navigationPrefix.Length), values.B(name));
                  break;
                }
              }
            }
            else if (!UseIdUrl || (!(name.Equals("content_properties_id") || name.Equals("properties_id") || name.Equals("d_results_id") || name.Equals("value_id"))))
            {
              foreach (string propertyPrefix in PropertyPrefixes)
              {
                if (StringUtil.TN(name, propertyPrefix, true))
                {
                  string propertyName = name.Substring(propertyPrefix.Length);
                  if (!columnMap.ContainsValue(propertyName))
                  {
                    values.S(propertyName, values.B(name));
                    break;
                  }
                }
              }
            }
          }
        }
      }
      this.ConvertDateColumns(Session.ph(), dateColumns, prefix, navigationName);
      // A maxRows of zero or less means extraValues are added for every row.
      if (rowIndex <= maxRows || maxRows <= 0)
      {
        KeyEnumerator extraKeys = extraValues.v();
        while (extraKeys.OUI())
        {
          string extraKey = (string)extraKeys.OUL();
          Session.hz(extraKey, extraValues.N(extraKey));
        }
      }
      Session.pY();
    }
    /// <summary>
    /// Finds each date column under its bare or prefixed name, copies a prefixed value to the bare
    /// name, and rewrites non-empty values in the server time zone. Names found under no key are
    /// removed from the caller's dateColumns list, so later rows skip them. i is then stepped back
    /// so the element that moves into slot i is not skipped.
    /// </summary>
    private void ConvertDateColumns(DataRow2 row, ItemList2<string> dateColumns, string prefix, string navigationName)
    {
      if (dateColumns.Ux() == 0)
      {
        return;
      }
      string[] navigationPrefixes = null;
      if (!StringUtil.Nm(prefix))
      {
        navigationPrefixes = new string[] { prefix + "_results_", prefix + "_", "link_inline_feed_entry_content_properties_", "link_inline_entry_content_properties_", "link_inline_feed_entry_content_properties_", "link_inline_entry_content_properties_", "link_inline_feed_entry_properties_", "link_inline_entry_properties_", "link_inline_feed_entry_properties_", "link_inline_entry_properties_" };
      }
      for (int i = 0; i < dateColumns.Ux(); i++)
      {
        string name = dateColumns.VI(i);
        string resolvedName = name;
        ArgumentList values = (ArgumentList)row.pk();
        if (!values.ContainsKey(name))
        {
          if (!StringUtil.Nm(navigationName))
          {
            foreach (string navigationPrefix in navigationPrefixes)
            {
              if (row.pk().ContainsKey(navigationPrefix + name))
              {
                values.S(name, values.B(navigationPrefix + name));
                resolvedName = name;
                break;
              }
            }
          }
          else
          {
            foreach (string propertyPrefix in PropertyPrefixes)
            {
              if (row.pk().ContainsKey(propertyPrefix + name))
              {
                values.S(name, values.B(propertyPrefix + name));
                resolvedName = name;
                break;
              }
            }
          }
        }
        if (row.pk().ContainsKey(resolvedName))
        {
          string value = row.Dq(resolvedName);
          if (!StringUtil.Nm(value))
          {
            string converted = ConvertToServerTime(value);
            row.Lc(resolvedName, converted);
          }
        }
        else
        {
          dateColumns.RemoveAt(i);
          i--;
        }
      }
    }
    /// <summary>
    /// Converts a date text to the server zone and returns it as "yyyy-MM-dd'T'HH:mm:ss.fffzzz".
    /// When DateTimeParts.TJ throws, the zone's base UTC offset is applied by hand. An offset of +2
    /// hours (7,200,000 ms) is subtracted from the parsed milliseconds; for an offset of -5 hours,
    /// 18,000,000 ms is added.
    /// </summary>
    private string ConvertToServerTime(string value)
    {
      DateTimeParts parsed;
      try
      {
        parsed = DateTimeParts.TJ(value, ServerTimeZone);
      }
      catch (Exception)
      {
        int offset = 0;
        TimeSpan utcOffset = DateTimeParts.SD(ServerTimeZone).BaseUtcOffset;
        offset = Convert.ToInt32(utcOffset.TotalMilliseconds);
        long millis = DateTimeParts.N(value, true).WF();
        millis = ((offset > 1) ? (millis - Math.Abs(offset)) : (millis + Math.Abs(offset)));
        parsed = DateTimeParts.H(millis, true);
        return parsed.Oae("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
      }
      return parsed.Oae("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
    }
    /// <summary>
    /// Builds a next-page query from response header entries whose responseheader:value matches an
    /// odata:header_name of the request. Each match that has a value adds
    /// "&lt;responseheader:name&gt;=&lt;value&gt;". A match without a value empties the query and
    /// ends the inner search. An empty query gives "".
    /// </summary>
    protected internal static string BuildNextLink(DataRow2 request, DataRow2 response)
    {
      SqlStringBuilder query = new SqlStringBuilder();
      string nameKey = "responseheader:name";
      string valueKey = "responseheader:value";
      string headerNameKey = "odata:header_name";
      string headerValueKey = "odata:header_value";
      string link = "";
      for (int i = 0; i < response.Dc(nameKey); i++)
      {
        string headerName = response.Lq(valueKey, i);
        for (int j = 0; j < request.Dc(headerNameKey); j++)
        {
          if (StringUtil.TL(headerName, request.Lq(headerNameKey, j)))
          {
            string headerValue = request.Lq(headerValueKey, j);
            if (!StringUtil.Nm(headerValue))
            {
              query.OGI((query.W() > 0) ? "&" : "");
              query.OGI(response.Lq(nameKey, i));
              query.OGI("=");
              query.OGI(StringUtil.Nw(headerValue));
            }
            else
            {
              query.C(0);
              break;
            }
          }
        }
      }
      // The query is joined to the request's fullurl, cut at the first response header name when
      // the url contains it. For example, "svc/Orders?skip=5" with the name "skip" and query
      // "skip=10" gives "svc/Orders?skip=10", and "svc/Orders?$top=5" gives
      // "svc/Orders?$top=5&skip=10".
      if (query.W() > 0)
      {
        link = request.Dq("fullurl");
        if (link.Contains(response.Lq(nameKey, 0)))
        {
          link = link.Substring(0, link.IndexOf(response.Lq(nameKey, 0)));
        }
        if (!link.EndsWith("?") && !link.EndsWith("&"))
        {
          link += ((!link.Contains("?")) ? "?" : "&");
        }
        link += query.ToString();
      }
      return link;
    }
    /// <summary>
    /// Maps an SQL type code to its Edm type name. It is the fallback wherever a column has no
    /// other:internaldatatype.
    /// </summary>
    public static string FormatInteger(int dataType)
    {
      return EdmTypeMapper2.GetEdmTypeName(dataType);
    }
    public static string FormatNumber(int dataType)
    {
      return EdmTypeMapper2.GetSimpleTypeName(dataType);
    }
    /// <summary>
    /// Takes the body format rule stored in the session under "odatabodyformat", or builds a new
    /// one by version: 3.0 and below get IntegerRangeRule, later versions NumericRangeRule, each
    /// with SetNullable and SetKey true. The date formats and server zone are pushed into the rule
    /// only when StringUtil.Nm holds for its schema name.
    /// </summary>
    private EdmTypeRule GetBodyFormat(double version)
    {
      EdmTypeRule format = (EdmTypeRule)Session.DV("odatabodyformat");
      if (format == null)
      {
        if (version <= 3.0)
        {
          format = new IntegerRangeRule();
        }
        else
        {
          format = new NumericRangeRule();
        }
        format.SetNullable(true);
        format.SetKey(true);
      }
      if (StringUtil.Nm(format.GetSchemaName()))
      {
        format.SetNames(dateFormat, dateTimeFormat, timeFormat, dateTimeOffsetFormat, ServerTimeZone);
      }
      return format;
    }
    protected internal string BuildJsonEntity(KeyValueMap<string, ColumnMetadata> columns, double version, string schemaNamespace, string entityName, string id, string etag, string indent)
    {
      return BuildJsonPayload(columns, version, schemaNamespace, entityName, id, etag, indent, false);
    }
    /// <summary>
    /// Navigation columns are first turned into link text, and GetOrderedEntities removes them from
    /// columns. The remaining columns and the links then go to ODataFormatter.
    /// </summary>
    protected internal string BuildJsonPayload(KeyValueMap<string, ColumnMetadata> columns, double version, string schemaNamespace, string entityName, string id, string etag, string indent, bool sortEntities)
    {
      string links = this.BuildEntityPayload(this.GetOrderedEntities(columns, sortEntities), "json", "  ", indent);
      return ODataFormatter.BuildJsonEntryCore(id, links, etag, schemaNamespace, entityName, columns, version, this.GetBodyFormat(version), ExcludeType, indent, sortEntities);
    }
    protected internal string BuildAtomEntity(KeyValueMap<string, ColumnMetadata> columns, double version, string schemaNamespace, string entityName, string id, string etag, string indent)
    {
      return this.BuildAtomPayload(columns, version, schemaNamespace, entityName, id, etag, indent, false);
    }
    /// <summary>
    /// Links use GetEntities, which never sorts, while sortEntities is still passed to the
    /// formatter.
    /// </summary>
    protected internal string BuildAtomPayload(KeyValueMap<string, ColumnMetadata> columns, double version, string schemaNamespace, string entityName, string id, string etag, string indent, bool sortEntities)
    {
      string links = this.BuildEntityPayload(this.GetEntities(columns), "application/atom+xml", "  ", indent);
      return ODataFormatter.BuildXmlEntryCore(id, links, etag, schemaNamespace, entityName, columns, version, this.GetBodyFormat(version), indent, sortEntities);
    }
    /// <summary>
    /// Same as BuildAtomPayload, except that the rule's key flag is set from keyFlag before
    /// formatting.
    /// </summary>
    protected internal string BuildAtomFeedPayload(KeyValueMap<string, ColumnMetadata> columns, double version, string schemaNamespace, string entityName, string id, string etag, string indent, bool sortEntities, bool keyFlag)
    {
      string links = this.BuildEntityPayload(this.GetEntities(columns), "application/atom+xml", "  ", indent);
      EdmTypeRule format = this.GetBodyFormat(version);
      format.SetKey(keyFlag);
      return ODataFormatter.BuildXmlEntryCore(id, links, etag, schemaNamespace, entityName, columns, version, format, indent, sortEntities);
    }
    protected internal ItemList<ColumnMetadata> GetEntities(KeyValueMap<string, ColumnMetadata> columns)
    {
      return this.GetOrderedEntities(columns, false);
    }
    /// <summary>
    /// Splits link-bearing columns out of the map, changing it in place. A navigation column, or a
    /// column naming a navigation entity set, becomes an entity when StringUtil.Nm is false for its
    /// Qualifier (the value). Navigation columns are then removed from the map. Entity-set columns
    /// are removed only with OnlyBindOnNavigations; otherwise they go out both as a property and as
    /// a link. A ParentReference column is moved out when IncludeReferenceColumn is on.
    /// </summary>
    protected internal ItemList<ColumnMetadata> GetOrderedEntities(KeyValueMap<string, ColumnMetadata> columns, bool sorted)
    {
      KeyEnumerator names = columns.v();
      ItemList<ColumnMetadata> entities = new ItemList<ColumnMetadata>();
      if (sorted)
      {
        string[] sortedNames = new string[columns.B()];
        int count = 0;
        while (names.OUI())
        {
          sortedNames[count++] = (string)names.OUL();
        }
        sortedNames = StringUtil.GA(sortedNames);
        for (int i = 0; i < sortedNames.Length; i++)
        {
          string name = sortedNames[i];
          ColumnMetadata column = columns.N(name);
          if (column.IsNavigation || !StringUtil.Nm(column.NavigationEntitySet))
          {
            if (!StringUtil.Nm(column.Qualifier))
            {
              entities.Add(column);
              if (column.IsNavigation)
              {
                columns.C(name);
              }
              else if (OnlyBindOnNavigations)
              {
                columns.C(name);
              }
            }
          }
          if (StringUtil2.f(name, ParentReferenceKey) && IncludeReferenceColumn)
          {
            entities.Add(column);
            columns.C(name);
          }
        }
      }
      else
      {
        while (names.OUI())
        {
          string name = (string)names.OUL();
          ColumnMetadata column = columns.N(name);
          if (column.IsNavigation || !StringUtil.Nm(column.NavigationEntitySet))
          {
            if (!StringUtil.Nm(column.Qualifier))
            {
              entities.Add(column);
              if (column.IsNavigation)
              {
                columns.C(name);
              }
              else if (OnlyBindOnNavigations)
              {
                columns.C(name);
              }
            }
          }
          if (StringUtil2.f(name, ParentReferenceKey) && IncludeReferenceColumn)
          {
            entities.Add(column);
            columns.C(name);
          }
        }
      }
      return entities;
    }
    /// <summary>
    /// Collects the statement's navigation columns whose evaluated value is not empty. Each becomes
    /// a ColumnMetadata with NavigationProperty set and the value in Qualifier, ready for
    /// BuildEntityPayload.
    /// </summary>
    protected internal ItemList<ColumnMetadata> GetUpdatedEntities(ColumnSet tableColumns, EvdeFen.Sql.SqlParser parser)
    {
      ItemList<ColumnMetadata> entities = new ItemList<ColumnMetadata>();
      foreach (EvdeFen.Sql.SqlColumn column in parser.GetStatement().GetColumns())
      {
        if (tableColumns.y(column.GetColumnName()))
        {
          EvdeFen.Sql.ColumnInfo info = tableColumns.u(column.GetColumnName());
          if (StringUtil.Tx(info.GetExtraInfo("other:isnavigation"), false) || !StringUtil.Nm(info.GetExtraInfo("other:navigationentityset")))
          {
            if (!StringUtil.Nm(column.GetValueExpr().Evaluate().GetValueAsString("", Connection.GetSecondaryAccess().C())))
            {
              ColumnMetadata entity = new ColumnMetadata(info);
              entity.NavigationProperty = info.GetExtraInfo("other:navproperty");
              entity.Qualifier = (column.IsValueNull() ? null : column.GetValueExpr().Evaluate().GetValueAsString("", Connection.GetSecondaryAccess().C()));
              entities.Add(entity);
            }
          }
        }
      }
      return entities;
    }
    /// <summary>
    /// Turns entity columns into link or inline-entry text. Each entity's Qualifier decides where
    /// its rows come from. Inline content (containing "#temp" after the first character, or
    /// starting with '&lt;', '[' or '{') is loaded by ContentRowLoader. With UseIdUrl, a row
    /// carries the id. With SupportsBinds, the column joins a grouped bind. Otherwise the reference
    /// table's key column gets the value. Grouped binds are written after all entities.
    /// </summary>
    protected internal string BuildEntityPayload(ItemList<ColumnMetadata> entities, string contentType, string indent, string outerIndent)
    {
      SqlStringBuilder result = new SqlStringBuilder();
      KeyValueMap<string, NavigationBinding> bindings = new KeyValueMap<string, NavigationBinding>();
      ColumnMetadata parentReference = null;
      // The ParentReference entity is taken out of the list first so it is not rendered as a link;
      // its Qualifier later filters the rows.
      if (IncludeReferenceColumn)
      {
        for (int i = 0; i < entities.y(); i++)
        {
          if (StringUtil.TL(entities.E(i).ColumnName, ParentReferenceKey))
          {
            parentReference = entities.E(i);
            entities.X(i);
            break;
          }
        }
      }
      for (int index = 0; index < entities.y(); index++)
      {
        ColumnMetadata entity = entities.E(index);
        // One null slot: if no branch fills it, the rows[0] != null check below skips the entity.
        DataRow2[] rows = new DataRow2[1];
        if (entity.Qualifier != null && (entity.Qualifier.ToLower().IndexOf("#temp") > 0 || entity.Qualifier.IndexOf('<') == 0 || entity.Qualifier.IndexOf('[') == 0 || entity.Qualifier.IndexOf('{') == 0))
        {
          try
          {
            rows = ContentRowLoader.LoadRows(Connection.GetConnectionSettings(), entity.Qualifier, entity.ColumnName, entity.InternalColumnName, true, true);
          }
          catch (Exception ex)
          {
            // Any loading failure is rethrown as HttpRequestException, with the same message and
            // the original exception as its inner exception.
            throw new HttpRequestException(ex.Message, ex);
          }
        }
        else if (UseIdUrl)
        {
          DataRow2 row = Session.pI();
          rows[0] = row;
          // A qualifier that is not already an absolute http or https URL becomes a key predicate
          // for the entity's table. For example, 5 becomes "Customers(5)" when TableHref is
          // "Customers".
          if (entity.Qualifier != null && entity.Qualifier.ToLower().IndexOf("http://") != 0 && entity.Qualifier.ToLower().IndexOf("https://") != 0)
          {
            entity.Qualifier = this.BuildSingleKey(entity, entity.TableName, this.GetODataVersionNumber(), entity.Qualifier);
          }
          row.Lc("id", entity.Qualifier);
        }
        else if (!StringUtil.Nm(entity.Qualifier))
        {
          if (SupportsBinds)
          {
            this.AddNavigationBinding(entity, bindings);
          }
          else
          {
            string referenceTable = entity.NavigationReferenceTable;
            if (StringUtil.Nm(referenceTable))
            {
              referenceTable = entity.NavigationEntitySet;
            }
            if (!StringUtil.Nm(referenceTable))
            {
              // Without binds, the value is set on the first reference-table column for which
              // keyColumns.B(i) holds.
              ColumnSet keyColumns = HashUtil.W((EvdeFen.Sql.IDataConnection)Connection, referenceTable);
              for (int i = 0; i < keyColumns.t(); i++)
              {
                if (keyColumns.B(i))
                {
                  rows[0] = Session.pI();
                  rows[0].Lc(keyColumns.g(i), entity.Qualifier);
                  break;
                }
              }
            }
          }
        }
        // Keeps only the rows whose ParentReference value StringUtil.TL matches to the parent's
        // Qualifier. When no row matches, the array is empty and nothing is written.
        if (parentReference != null)
        {
          ItemList2<DataRow2> matching = new ItemList2<DataRow2>();
          for (int i = 0; i < rows.Length; i++)
          {
            if (rows[i] != null && StringUtil.TL(rows[i].Dq(ParentReferenceKey), parentReference.Qualifier))
            {
              matching.Add(rows[i]);
            }
          }
          rows = new DataRow2[matching.Ux()];
          for (int i = 0; i < matching.Ux(); i++)
          {
            rows[i] = matching.VI(i);
          }
        }
        if (rows.Length > 0 && rows[0] != null)
        {
          this.AppendEntityPayloads(entity, contentType, rows, indent, outerIndent, result);
        }
      }
      this.AppendNavigationBindings(result, bindings, contentType, indent, outerIndent);
      return result.ToString();
    }
    /// <summary>
    /// Groups a column under its navigation property so that the columns of a composite key share
    /// one bind. Entity sets, properties and collection flags are comma lists read in step, and the
    /// loop stops at the shortest list. A column with a NavigationProperty is bound only when
    /// BindOnNavigations is set; a column without one uses its internal name as the property.
    /// </summary>
    private void AddNavigationBinding(ColumnMetadata column, KeyValueMap<string, NavigationBinding> bindings)
    {
      string[] entitySets = StringUtil.TP(column.NavigationEntitySet, true, ',');
      string[] properties = StringUtil.TP(column.NavigationProperty, true, ',');
      // Collection flags default to a single "false", so only the first entity set is bound when
      // no flag list is given.
      string[] collections = (!StringUtil.Nm(column.IsNavigationCollection)) ? StringUtil.TP(column.IsNavigationCollection, true, ',') : new string[] { "false" };
      if (properties != null && !BindOnNavigations)
      {
        return;
      }
      if (properties == null)
      {
        properties = new string[] { column.InternalColumnName };
      }
      // For a navigation column that points at a reference table, the bound item becomes that
      // table's first key column, carrying the same value. The bind is then written with the
      // target's key name and type.
      if (entitySets.Length != 0 && column.IsNavigation && !StringUtil.Nm(column.NavigationReferenceTable))
      {
        EvdeFen.Sql.ColumnInfo[] referenceColumns = HashUtil.o((EvdeFen.Sql.IDataConnection)Connection, column.NavigationReferenceTable);
        foreach (EvdeFen.Sql.ColumnInfo referenceColumn in referenceColumns)
        {
          if (referenceColumn.GetIsKey())
          {
            column = new ColumnMetadata(referenceColumn) { Qualifier = column.Qualifier };
            break;
          }
        }
      }
      for (int i = 0; i < entitySets.Length; i++)
      {
        if (i >= properties.Length || i >= collections.Length)
        {
          break;
        }
        // A repeated property adds its column to the existing binding instead of starting a new
        // one.
        if (bindings.ContainsKey(properties[i]))
        {
          bindings.N(properties[i]).Items.Add(column);
        }
        else
        {
          NavigationBinding binding = new NavigationBinding(entitySets[i], properties[i], StringUtil.Tx(collections[i], false));
          binding.Items.Add(column);
          bindings.N(properties[i], binding);
        }
      }
    }
    /// <summary>
    /// Writes each grouped binding after building its bind row. JSON pieces are separated by
    /// ",\r\n", and Atom pieces end with "\r\n".
    /// </summary>
    private void AppendNavigationBindings(SqlStringBuilder result, KeyValueMap<string, NavigationBinding> bindings, string contentType, string indent, string outerIndent)
    {
      KeyEnumerator keys = bindings.v();
      while (keys.OUI())
      {
        string key = (string)keys.OUL();
        NavigationBinding binding = bindings.N(key);
        DataRow2[] rows = BuildBindingRecords(binding.ColumnName, binding.Items, this.GetODataVersionNumber());
        string link = this.BuildNavigationLink(binding.ColumnName, Session, rows, binding.NavProperty, binding.IsCollection, contentType, indent, outerIndent);
        if (result.W() > 0 && contentType.ToLower().Contains("json"))
        {
          result.OGI(",\r\n");
        }
        result.OGI(link + (contentType.ToLower().Contains("xml") ? "\r\n" : ""));
      }
    }
    protected internal virtual DataRow2[] BuildBindingRecords(string entitySet, ItemList2<ColumnMetadata> columns, double version)
    {
      return BuildODataBind("", entitySet, columns, version);
    }
    /// <summary>
    /// Builds one row whose odata_bind value is "&lt;basePath&gt;/&lt;entitySet&gt;(&lt;key&gt;)".
    /// It runs only with UseIdUrl off and an entity set given, and throws otherwise. Columns whose
    /// value is empty or the text "null" are skipped. Example, with names that StringUtil.Nw leaves
    /// unchanged: entity set Orders, columns Id=1 and Line=2, and basePath "" give
    /// "/Orders(Id=1,Line=2)".
    /// </summary>
    protected internal virtual DataRow2[] BuildODataBind(string basePath, string entitySet, ItemList2<ColumnMetadata> columns, double version)
    {
      if (!UseIdUrl && !StringUtil.Nm(entitySet))
      {
        SqlStringBuilder bind = new SqlStringBuilder();
        DataRow2[] rows = new DataRow2[1];
        rows[0] = Session.pI();
        bool first = true;
        int count = 0;
        using (ItemEnumerator<ColumnMetadata> items = columns.A())
        {
          while (items.MoveNext())
          {
            ColumnMetadata column = items.get_Current();
            if (!StringUtil.Nm(column.Qualifier) && !StringUtil.TL(column.Qualifier, "null"))
            {
              // A qualifier that already starts with '/' is used as a path, so no entity-set
              // prefix or closing parenthesis is added for it.
              if (!column.Qualifier.StartsWith("/") & first)
              {
                bind.OGI(basePath + "/" + StringUtil.Nw(entitySet) + "(");
              }
              bind.OGI((!first) ? "," : "").OGI(((columns.Ux() > 1) ? (StringUtil.Nw(column.InternalColumnName) + "=") : "") + ODataFormatter.FormatLiteral(column.InternalDataType, column.Qualifier, version, "", false));
              first = false;
              count++;
              // The parenthesis closes when count reaches the number of columns in the list.
              if (!column.Qualifier.StartsWith("/") && count == columns.Ux())
              {
                bind.OGI(")");
              }
            }
          }
        }
        rows[0].Lc("odata_bind", bind.ToString());
        return rows;
      }
      throw LocalizedMessages.CreateError("InsertUpdate", "UseIdUrl must be set to true in order to link to an existing record on insert or update.", new object[0]);
    }
    /// <summary>
    /// Builds the value map for a request body from one source row. Each bound column is copied
    /// from its template, with the source value as Qualifier. Dotted names of complex types are
    /// nested under a parent entry, enumeration types lose their ".Edm." suffix, and collections
    /// are kept whole. The map is keyed by internal name.
    /// </summary>
    protected internal virtual void ApplyBoundValues(KeyValueMap<string, ColumnMetadata> values, RowSource source, KeyValueMap<string, ColumnMetadata> columns, ColumnBinding binding)
    {
      for (int i = 0; i < binding.ColumnNames.Length; i++)
      {
        string value = source.GetStringValue(binding.ColumnOrdinals[i]);
        // With IncludeReferenceColumn, the ParentReference value is also stored as a plain entry,
        // so that GetOrderedEntities and BuildEntityPayload can find it.
        if (StringUtil.TL(binding.LowerColumnNames[i], ParentReferenceKey) && IncludeReferenceColumn)
        {
          ColumnMetadata reference = new ColumnMetadata();
          reference.ColumnName = ParentReferenceKey;
          reference.Qualifier = value;
          values.N(binding.LowerColumnNames[i], reference);
        }
        if (columns.ContainsKey(binding.LowerColumnNames[i]))
        {
          ColumnMetadata template = columns.N(binding.LowerColumnNames[i]);
          ColumnMetadata column = new ColumnMetadata();
          template.CopyTo(column);
          column.Qualifier = value;
          string dataType = column.InternalDataType;
          string name = column.InternalColumnName;
          // Throws error 500 naming the column and "UPDATE/INSERT" when three things hold: the
          // template is flagged IsNullableColumn, StringUtil.Tx of other:truenullable with default
          // true is false, and StringUtil.Nm holds for the value.
          if (template.IsNullableColumn && !StringUtil.Tx(template.ExtraInfo.N("other:truenullable"), true) && StringUtil.Nm(column.Qualifier))
          {
            throw LocalizedMessages.CreateError("500", "The column '{0}' can not be null or empty for the '{1}' operation!", new object[] { template.ColumnName, "UPDATE/INSERT" });
          }
          if (column.IsCollection)
          {
            values.N(column.InternalColumnName, column);
          }
          else if (dataType.IndexOf("Edm.") != 0 && name.IndexOf(".") > 0)
          {
            string typePrefix = dataType.Substring(0, dataType.IndexOf("Edm."));
            ColumnMetadata parent = new ColumnMetadata();
            parent.ColumnsByName = new KeyValueMap<string, ColumnMetadata>();
            parent.InternalColumnName = column.InternalColumnName;
            if (name.StartsWith(typePrefix))
            {
              string rest = name.Substring(typePrefix.Length);
              column.InternalColumnName = rest.Substring(rest.IndexOf(".") + 1);
              parent.InternalColumnName = rest.Substring(0, rest.IndexOf("."));
            }
            else
            {
              column.InternalColumnName = name.Substring(name.IndexOf(".") + 1);
              parent.InternalColumnName = name.Substring(0, name.IndexOf("."));
            }
            if (values.ContainsKey(parent.InternalColumnName))
            {
              parent = values.N(parent.InternalColumnName);
              parent.ColumnsByName.N(column.InternalColumnName, column);
            }
            else
            {
              parent.InternalDataType = dataType.Substring(0, dataType.IndexOf("Edm.") - 1);
              parent.ColumnsByName.N(column.InternalColumnName, column);
              values.N(parent.InternalColumnName, parent);
            }
          }
          else if (dataType.IndexOf("Edm.") > 0)
          {
            column.InternalColumnName = name;
            column.InternalDataType = dataType.Substring(0, dataType.IndexOf(".Edm."));
            values.N(column.InternalColumnName, column);
          }
          else
          {
            values.N(column.InternalColumnName, column);
          }
        }
      }
    }
    /// <summary>
    /// Same mapping as ApplyBoundValues, but values come from a result row under each given name,
    /// and columns are looked up by the lower-cased name. There is no ParentReference entry and no
    /// empty-value check.
    /// </summary>
    protected internal void ApplyLookupValues(KeyValueMap<string, ColumnMetadata> values, DataRow2 row, KeyValueMap<string, ColumnMetadata> columns, string[] names)
    {
      for (int i = 0; i < names.Length; i++)
      {
        string columnName = names[i];
        string value = row.Lq(columnName, 0);
        if (columns.ContainsKey(columnName.ToLower()))
        {
          ColumnMetadata template = columns.N(columnName.ToLower());
          ColumnMetadata column = new ColumnMetadata();
          template.CopyTo(column);
          column.Qualifier = value;
          string dataType = column.InternalDataType;
          string name = column.InternalColumnName;
          if (column.IsCollection)
          {
            values.N(column.InternalColumnName, column);
          }
          else if (dataType.IndexOf("Edm.") != 0 && name.IndexOf(".") > 0)
          {
            string typePrefix = dataType.Substring(0, dataType.IndexOf("Edm."));
            ColumnMetadata parent = new ColumnMetadata();
            parent.ColumnsByName = new KeyValueMap<string, ColumnMetadata>();
            parent.InternalColumnName = column.InternalColumnName;
            if (name.StartsWith(typePrefix))
            {
              string rest = name.Substring(typePrefix.Length);
              column.InternalColumnName = rest.Substring(rest.IndexOf(".") + 1);
              parent.InternalColumnName = rest.Substring(0, rest.IndexOf("."));
            }
            else
            {
              column.InternalColumnName = name.Substring(name.IndexOf(".") + 1);
              parent.InternalColumnName = name.Substring(0, name.IndexOf("."));
            }
            if (values.ContainsKey(parent.InternalColumnName))
            {
              parent = values.N(parent.InternalColumnName);
              parent.ColumnsByName.N(column.InternalColumnName, column);
            }
            else
            {
              parent.InternalDataType = dataType.Substring(0, dataType.IndexOf("Edm.") - 1);
              parent.ColumnsByName.N(column.InternalColumnName, column);
              values.N(parent.InternalColumnName, parent);
            }
          }
          else if (dataType.IndexOf("Edm.") > 0)
          {
            column.InternalColumnName = name;
            column.InternalDataType = dataType.Substring(0, dataType.IndexOf(".Edm."));
            values.N(column.InternalColumnName, column);
          }
          else
          {
            values.N(column.InternalColumnName, column);
          }
        }
      }
    }
    /// <summary>
    /// Loads the column metadata of an entity set for building inline entries. The schema namespace
    /// and entity name come from the first column. Columns whose internal name starts with
    /// "EvdeFen." are skipped, and so are columns with no internal name. The map is keyed by the
    /// lower-cased column name.
    /// </summary>
    protected internal virtual void LoadColumnMetadata(string tableName, IStreamContext context, KeyValueMap<string, ColumnMetadata> columns, KeyValueMap<string, string> keys, StringPair entity)
    {

      EvdeFen.Sql.TableInfo table = GetTableInfo(Connection, Session, Payload, "", tableName, true);
      EvdeFen.Sql.ColumnInfo[] infos = HashUtil.A(Session, table.GetCatalogName(), table.GetSchemaName(), tableName);
      // An empty column array makes infos[0] throw before anything is loaded.
      entity.Key = infos[0].GetExtraInfo("other:schemanamespace");
      entity.Value = infos[0].GetExtraInfo("other:entityname");
      foreach (EvdeFen.Sql.ColumnInfo info in infos)
      {
        ColumnMetadata column = new ColumnMetadata(info);
        if (column.InternalColumnName != null && !column.InternalColumnName.StartsWith("EvdeFen."))
        {
          // The keys map pairs each internal name with its SQL column name and is handed on to the
          // entry builders.
          if (column.IsKey)
          {
            keys.N(column.InternalColumnName, column.ColumnName);
          }
          columns.N(column.ColumnName.ToLower(), column);
        }
      }
    }
    /// <summary>
    /// Writes one link or inline block per navigation property the column names. Comma lists of
    /// entity sets, properties and collection flags are paired by position, and writing stops at
    /// the shortest list. A navigation column without a property list uses its internal name, and
    /// collection flags default to "false".
    /// </summary>
    protected internal void AppendEntityPayloads(ColumnMetadata column, string contentType, DataRow2[] rows, string indent, string outerIndent, SqlStringBuilder result)
    {
      string[] entitySets = StringUtil.TP(column.NavigationEntitySet, true, ',');
      string[] properties = StringUtil.TP(column.NavigationProperty, true, ',');
      if (properties == null && column.IsNavigation)
      {
        properties = new string[] { column.InternalColumnName };
      }
      string[] collections = (!StringUtil.Nm(column.IsNavigationCollection)) ? StringUtil.TP(column.IsNavigationCollection, true, ',') : new string[] { "false" };
      for (int i = 0; i < entitySets.Length; i++)
      {
        if (i >= properties.Length || i >= collections.Length)
        {
          break;
        }
        string link = this.BuildNavigationLink(entitySets[i], Session, rows, properties[i], StringUtil.Tx(collections[i], false), contentType, indent, outerIndent);
        if (result.W() > 0 && contentType.ToLower().Contains("json"))
        {
          result.OGI(",\r\n");
        }
        result.OGI(link + (contentType.ToLower().Contains("xml") ? "\r\n" : ""));
      }
    }
    private string BuildNavigationLink(string entitySet, IStreamContext context, DataRow2[] rows, string navProperty, bool isCollection, string contentType, string indent, string outerIndent)
    {
      double version = this.GetODataVersionNumber();
      SqlStringBuilder result = new SqlStringBuilder();
      StringPair entity = new StringPair();
      KeyValueMap<string, ColumnMetadata> columns = new KeyValueMap<string, ColumnMetadata>();
      KeyValueMap<string, string> keys = new KeyValueMap<string, string>();
      bool loaded = false;
      ItemList<string> links = new ItemList<string>();
      string ns = "http://docs.oasis-open.org/odata/ns";
      // Versions below 4.0 use the older data services namespace in the Atom rel values.
      if (version < 4.0)
      {
        ns = "http://schemas.microsoft.com/ado/2007/08/dataservices";
      }
      bool hasInline;
      for (int i = 0; i < rows.Length; i++)
      {
        if (SupportsBinds && UseIdUrl && !StringUtil.Nm(rows[i].Lq("id", 0)))
        {
          links.Add(rows[i].Lq("id", 0));
        }
        else if (SupportsBinds && !UseIdUrl && !StringUtil.Nm(rows[i].Lq("odata_bind", 0)))
        {
          links.Add(rows[i].Lq("odata_bind", 0));
        }
        else if (SupportsBinds && !UseIdUrl && this.HasAllKeys(entitySet, rows[i]))
        {
          string key = this.BuildEntityKey((KeyValueMap<string, ColumnMetadata>)null, entitySet, this.GetODataVersionNumber(), false, rows[i], "");
          links.Add(key);
        }
        else
        {
          if (!loaded)
          {
            LoadColumnMetadata(entitySet, context, columns, keys, entity);
          }
          loaded = true;
          string[] names = rows[i].ps();
          // Atom entries are indented six spaces more than the link, JSON entries two.
          string entry = this.BuildEntryPayload(rows[i], contentType, version, entity, columns, keys, names, "", contentType.Equals("application/atom+xml") ? (indent + "      ") : (indent + "  "));
          if (result.W() > 0 && !StringUtil.Nm(entry))
          {
            if (contentType.ToLower().Contains("json"))
            {
              result.OGI(",\r\n");
            }
            else
            {
              result.OGI("\r\n");
            }
          }
          result.OGI(entry);
        }
      }
      hasInline = false;
      if (!StringUtil.Nm(result.ToString()))
      {
        hasInline = true;
        if (contentType.Equals("application/atom+xml"))
        {
          // The wrapper is inserted at position 0 after all inline entries are built. The entries
          // therefore end up inside it, whatever their count.
          result.nz(0, indent + "<link rel=\"" + ns + "/related/" + navProperty + "\" type=\"application/atom+xml;type=" + (isCollection ? "feed" : "entry") + "\" title=\"" + navProperty + "\">\r\n" + indent + "  <m:inline>\r\n" + indent + "    <feed>\r\n");
          result.OGI("\r\n" + indent + "    </feed>\r\n" + indent + "  </m:inline>\r\n" + indent + "</link>");
        }
        else
        {
          result.nz(0, indent + "\"" + navProperty + "\": " + (isCollection ? "[" : "") + "\r\n");
          result.OGI(isCollection ? ("\r\n" + indent + "]") : "");
        }
      }
      for (int i = 0; i < links.y(); i++)
      {
        if (contentType.Equals("application/atom+xml"))
        {
          if ((i == 0 & hasInline) || i > 0)
          {
            result.OGI("\r\n");
          }
          result.OGI(indent + "<link rel=\"" + ns + "/related/" + navProperty + "\" type=\"application/atom+xml;type=entry\" href=\"" + links.E(i) + "\" title=\"" + navProperty + "\"/>");
        }
        else if (StringUtil.Nm(links.E(i)))
        {
          // An empty link in JSON is written as "<navProperty>@odata.bind": null.
          result.OGI(indent + "\"" + navProperty + "@odata.bind\": null");
        }
        else
        {
          if (i == 0)
          {
            if (hasInline)
            {
              result.OGI(",\r\n");
            }
            result.OGI(indent + "\"" + navProperty + "@odata.bind\": " + (isCollection ? "[\r\n" : ""));
          }
          else
          {
            result.OGI(",\r\n");
          }
          result.OGI(indent + "  \"" + links.E(i) + "\"");
          if ((i == links.y() - 1) & isCollection)
          {
            result.OGI("\r\n  ]");
          }
        }
      }
      return result.ToString();
    }
    /// <summary>
    /// True only when row.Dc gives 1 for every key column of the table and below 1 for every other
    /// column. A row holding any non-key value is therefore rendered inline rather than as a link.
    /// </summary>
    protected internal virtual bool HasAllKeys(string tableName, DataRow2 row)
    {
      bool allKeys = true;
      EvdeFen.Sql.TableInfo table = GetTableInfo(Connection, Session, Payload, "", tableName, true);
      EvdeFen.Sql.ColumnInfo[] columns = HashUtil.o((EvdeFen.Sql.IDataConnection)Connection, table.GetCatalogName(), table.GetSchemaName(), tableName);
      foreach (EvdeFen.Sql.ColumnInfo column in columns)
      {
        if (column.GetIsKey() && row.Dc(column.GetColumnName()) != 1)
        {
          allKeys = false;
          break;
        }
        if (!column.GetIsKey() && row.Dc(column.GetColumnName()) >= 1)
        {
          allKeys = false;
          break;
        }
      }
      return allKeys;
    }
    protected internal string BuildEntryPayload(DataRow2 row, string contentType, double version, StringPair entity, KeyValueMap<string, ColumnMetadata> columns, KeyValueMap<string, string> keys, string[] names, string etag, string indent)
    {
      return BuildEntryBody(row, contentType, version, entity, columns, keys, names, "", etag, indent);
    }
    /// <summary>
    /// Atom is chosen only for the exact text "application/atom+xml"; any other content type gives
    /// JSON.
    /// </summary>
    protected internal string BuildEntryBody(DataRow2 row, string contentType, double version, StringPair entity, KeyValueMap<string, ColumnMetadata> columns, KeyValueMap<string, string> keys, string[] names, string id, string etag, string indent)
    {
      string body = "";
      KeyValueMap<string, ColumnMetadata> values = new KeyValueMap<string, ColumnMetadata>();
      this.ApplyLookupValues(values, row, columns, names);
      if (contentType.Equals("application/atom+xml"))
      {
        body = this.BuildAtomEntity(values, version, entity.Key, entity.Value, id, etag, indent);
      }
      else
      {
        body = this.BuildJsonEntity(values, version, entity.Key, entity.Value, id, etag, indent);
      }
      return body;
    }
    /// <summary>
    /// Request-body counterpart of BuildEntryBody: values come from a bound source row, and
    /// sortEntities and keyFlag are passed on to the payload builders.
    /// </summary>
    protected internal string BuildRequestBody(RowSource source, string contentType, double version, StringPair entity, KeyValueMap<string, ColumnMetadata> columns, KeyValueMap<string, string> keys, ColumnBinding binding, string id, string etag, string indent, bool sortEntities, bool keyFlag)
    {
      string body = "";
      KeyValueMap<string, ColumnMetadata> values = new KeyValueMap<string, ColumnMetadata>();
      this.ApplyBoundValues(values, source, columns, binding);
      if (contentType.Equals("application/atom+xml"))
      {
        body = BuildAtomFeedPayload(values, version, entity.Key, entity.Value, id, etag, indent, sortEntities, keyFlag);
      }
      else
      {
        body = BuildJsonPayload(values, version, entity.Key, entity.Value, id, etag, indent, sortEntities);
      }
      return body;
    }
    /// <summary>
    /// Parses the resolved version text with StringUtil.P, with 3.0 as the second argument and the
    /// invariant culture, so "4.01" reads the same under every thread culture.
    /// </summary>
    protected internal double GetODataVersionNumber()
    {
      return StringUtil.P(this.GetODataVersion(), 3.0, System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Content type for a table. An override decides by whether it contains "xml" in any case.
    /// Without one, JSON is chosen when the table's content type or the connection's DataFormat
    /// matches "JSON" through StringUtil2.f; otherwise Atom is used.
    /// </summary>
    protected internal string GetContentType(EvdeFen.Sql.IExtraInfo info)
    {
      string contentType = "application/atom+xml";
      if (!StringUtil.Nm(DataFormatOverride))
      {
        contentType = DataFormatOverride;
        if (contentType.ToLower().IndexOf("xml") > -1)
        {
          contentType = "application/atom+xml";
        }
        else
        {
          contentType = "application/json";
        }
      }
      else
      {
        string tableFormat = info.GetExtraInfo("other:ContentType");
        string connectionFormat = Connection.GetConnectionProperty("DataFormat");
        if ((!StringUtil.Nm(tableFormat) && StringUtil2.f(tableFormat, "JSON")) || (!StringUtil.Nm(connectionFormat) && StringUtil2.f(connectionFormat, "JSON")))
        {
          contentType = "application/json";
        }
      }
      return contentType;
    }
    protected internal void ExecuteUpdate(IStreamContext context, KeyValueMap<string, EvdeFen.Sql.ColumnInfo> columns, CommandBase command, string entitySet, string url, string id, string operation, EvdeFen.Sql.SqlConditionNode condition)
    {
      EvdeFen.Sql.SqlParser parser = (EvdeFen.Sql.SqlParser)context.DV("query");
      EvdeFen.Sql.TableInfo table = GetTableInfo(Connection, context, Payload, parser.GetStatement().GetTable().GetSchema(), parser.GetStatement().GetTableName(), true);
      ColumnSet tableColumns = HashUtil.E((EvdeFen.Sql.IDataConnection)Connection, table.GetCatalogName(), table.GetSchemaName(), parser.GetStatement().GetTableName());
      if (this.IsBatchEnabled())
      {
        IncludeAllColumns = ODataFormatter.HasOpenTypeColumns(Connection, table, parser.GetStatement().GetTable(), tableColumns);
      }
      Payload.Lc("entityname", tableColumns.IM(0, "other:entityname"));
      Payload.Lc("schemanamespace", tableColumns.IM(0, "other:schemanamespace"));
      Payload.Lc("parentType", "Singleton");
      AddColumnValues(parser, tableColumns, table, operation, columns);
      string tableHref = table.GetExtraInfo("other:TableHref");
      string entitySetName = "";
      // Without an explicit url, a TableHref starting with "http" is split at its last slash. For
      // example, "<root>/Orders/" first loses the trailing slash, then gives the url "<root>" and
      // the entity set "Orders".
      if (!StringUtil.Nm(url))
      {
        Payload.Lc("url", url);
      }
      else if (!StringUtil.Nm(tableHref) && tableHref.StartsWith("http"))
      {
        if (tableHref.EndsWith("/"))
        {
          tableHref = tableHref.Substring(0, tableHref.Length - 1);
        }
        Payload.Lc("url", tableHref.Substring(0, tableHref.LastIndexOf("/")));
        entitySetName = tableHref.Substring(tableHref.LastIndexOf("/") + 1);
      }
      if (StringUtil.Nm(entitySetName))
      {
        entitySetName = ((!StringUtil.Nm(entitySet)) ? entitySet : table.GetTableName());
      }
      Payload.Lc("entityset", entitySetName);
      // An empty id argument means the key path is built from the condition instead.
      Payload.Lc("id", (!id.Equals("")) ? id : this.BuildFilterCondition(condition, table, this.GetODataVersionNumber()));
      if (UseEtags)
      {
        // The etag is what HashUtil.Z gives for "etag" on the condition, passed through the
        // overridable FormatEtag.
        string etag = HashUtil.Z((EvdeFen.Sql.SqlExpression)condition, "etag");
        if (!StringUtil.Nm(etag))
        {
          Payload.Lc("etag", FormatEtag(etag));
        }
      }
      this.SetODataVersionHeader(Payload);
      this.SetFormatHeader(Payload, table);
      Payload.Lc("excludetype", ExcludeType.ToString() + "");
      Payload.Lc("useidurl", UseIdUrl.ToString() + "");
      Payload.Lc("odataversion", "" + this.GetODataVersionNumber());
      DataRow2[] results = ExecuteRequest(command);
      if (results.Length != 0)
      {
        string newId = "";
        Session.hz("@affectedrows", "1");
        Session.pY();
        // With UseIdUrl and no id in the response, a key path is built from the returned row's key
        // metadata (forceKeys true). It reaches the row as "id" through extraValues.
        if (UseIdUrl && StringUtil.Nm(results[0].Dq("id")))
        {
          newId = BuildKeyPredicate((KeyValueMap<string, ColumnMetadata>)null, table, this.GetODataVersionNumber(), true, results[0], "");
        }
        else if (!UseIdUrl && !StringUtil.Nm(results[0].Dq("id")))
        {
          this.ApplyKeyValuesFromId(results[0], context, results[0].Dq("id"), tableColumns);
        }
        KeyValueMap<string, string> extraValues = new KeyValueMap<string, string>();
        if (UseIdUrl && !StringUtil.Nm(newId))
        {
          extraValues.N("id", newId);
        }
        this.FinishRecord(results[0], true, new KeyValueMap<string, string>(), "", "", 1, false, 0, extraValues, new ItemList2<string>());
      }
    }
    /// <summary>
    /// Adds a property entry for each statement column the table knows. An empty value is refused
    /// for columns not marked truenullable. With IncludeAllColumns, unknown columns are added too.
    /// The navigation links built from the same statement are then written to the payload under
    /// "link".
    /// </summary>
    public virtual void AddColumnValues(EvdeFen.Sql.SqlParser parser, ColumnSet tableColumns, EvdeFen.Sql.TableInfo table, string operation, KeyValueMap<string, EvdeFen.Sql.ColumnInfo> columns)
    {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> statementColumns = parser.GetStatement().GetColumns();
      foreach (EvdeFen.Sql.SqlColumn column in statementColumns)
      {
        if (tableColumns.y(column.GetColumnName()))
        {
          EvdeFen.Sql.ColumnInfo info = tableColumns.u(column.GetColumnName());
          string value = this.GetColumnValueText(column, column.GetValueExpr().Evaluate());
          if (StringUtil.Nm(value) && !StringUtil.Tx(info.GetExtraInfo("other:truenullable"), true))
          {
            throw LocalizedMessages.CreateError("500", "The column '{0}' can not be null or empty for the '{1}' operation!", new object[] { info.GetColumnName(), operation.ToUpper() });
          }
          this.AddPropertyValue(info, value, table, operation, columns);
        }
        else if (IncludeAllColumns)
        {
          string value = this.GetColumnValueText(column, column.GetValueExpr().Evaluate());
          this.AddPropertyValue(new EvdeFen.Sql.ColumnInfo(column.GetColumnName(), column.GetAlias()), value, table, operation, columns);
        }
      }
      string links = this.BuildEntityPayload(GetUpdatedEntities(tableColumns, parser), GetContentType((EvdeFen.Sql.IExtraInfo)table), "  ", operation);
      Payload.Lc("link", links);
    }
    /// <summary>
    /// Turns a column's value into request text. QEi streams are read in 1024-byte chunks until
    /// reader.d returns -1; IRequestBody values go through StringUtil.Id; other values use
    /// GetValueAsString. A null column value gives null. Streamed values share readBuffer and
    /// valueBuilder with other calls on this instance.
    /// </summary>
    protected internal string GetColumnValueText(EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.SqlValue value)
    {
      string text = null;
      if (value.GetOriginalValue() is QEi)
      {
        QEi reader = (QEi)value.GetOriginalValue();
        int read = 0;
        while ((read = reader.d(readBuffer, 0, 1024)) != -1)
        {
          valueBuilder.OGI(StringUtil.IC(StringUtil.NJ(readBuffer, 0, read)));
        }
        text = valueBuilder.ToString();
        valueBuilder.C(0);
      }
      else if (value.GetOriginalValue() is IRequestBody)
      {
        text = StringUtil.Id(((IRequestBody)value.GetOriginalValue()).W());
      }
      else
      {
        text = ((!column.IsValueNull()) ? value.GetValueAsString("", Connection.GetSecondaryAccess().C()) : null);
      }
      return text;
    }
    /// <summary>
    /// Adds one "propertyname#" entry to the payload. Internal "EvdeFen." columns are skipped. An
    /// unmapped "id" is skipped when UseIdUrl is set, and an unmapped "etag" is skipped when
    /// UseEtags is set, because those travel in the URL and headers. Navigation columns are left to
    /// the link output.
    /// </summary>
    protected internal void AddPropertyValue(EvdeFen.Sql.ColumnInfo column, string value, EvdeFen.Sql.TableInfo table, string operation, KeyValueMap<string, EvdeFen.Sql.ColumnInfo> columns)
    {
      // Example: a collection column of type Edm.String is sent with the type
      // "#Collection(Edm.String)".
      string dataType = column.GetExtraInfo("other:internaldatatype");
      if (StringUtil.Nm(dataType))
      {
        dataType = FormatInteger(column.GetDataType());
      }
      string propertyName = column.GetExtraInfo("other:internalcolumnname");
      if (StringUtil.Tx(column.GetExtraInfo("other:iscollection"), false))
      {
        dataType = "#Collection(" + dataType + ")";
      }
      string columnName = column.GetColumnName();
      if (!StringUtil.Nm(propertyName) && propertyName.StartsWith("EvdeFen."))
      {
        return;
      }
      if (StringUtil.Nm(propertyName))
      {
        propertyName = columnName;
        if (propertyName.ToLower().Equals("id") && UseIdUrl)
        {
          return;
        }
        if (propertyName.ToLower().Equals("etag") && UseEtags)
        {
          return;
        }
      }
      // With OnlyBindOnNavigations, columns that name a navigation entity set are also left out of
      // the properties.
      if (!StringUtil.Tx(column.GetExtraInfo("other:isnavigation"), false) && (!OnlyBindOnNavigations || StringUtil.Nm(column.GetExtraInfo("other:navigationentityset"))))
      {
        Payload.Lc("propertyname#", propertyName);
        Payload.Lc("propertyvalue#", (value == null) ? "null" : value);
        Payload.Lc("propertyisnull#", "" + (value == null));
        Payload.Lc("propertytype#", dataType);
      }
    }
    /// <summary>
    /// Builds a map from response property names to lower-cased SQL column names, for FinishRecord.
    /// Dots and slashes in internal names become underscores, so "Address.City" on the column
    /// "AddressCity" maps "address_city" to "addresscity". Internal EvdeFen. columns, navigation
    /// columns, and names that StringUtil.TL matches to the column name are skipped. With UseEtags,
    /// three etag source names map to "etag".
    /// </summary>
    public virtual KeyValueMap<string, string> BuildColumnMap(EvdeFen.Sql.ColumnInfo[] columns, bool includeEtags, bool includeExisting)
    {
      ColumnSet columnSet = new ColumnSet(columns);
      KeyValueMap<string, string> map = new KeyValueMap<string, string>();
      if (UseEtags)
      {
        map.N("_@etag", "etag");
        map.N("entry:entry_etag", "etag");
        map.N("odata.etag", "etag");
      }
      foreach (EvdeFen.Sql.ColumnInfo column in columns)
      {
        string internalName = column.GetExtraInfo("other:internalcolumnname");
        if (!StringUtil.Nm(internalName) && internalName.IndexOf("EvdeFen.") != 0 && !StringUtil.Tx(column.GetExtraInfo("other:isnavigation"), false))
        {
          internalName = internalName.Replace(".", "_");
          internalName = internalName.Replace("/", "_");
          if (!StringUtil.TL(internalName, column.GetColumnName()))
          {
            internalName = internalName.ToLower();
            // An internal name of exactly "etag" is dropped when UseEtags is on and includeEtags
            // is off, because the fixed etag entries above already cover it.
            if (includeEtags || !UseEtags || internalName.IndexOf("etag") != 0 || (internalName.Length != 4 && !StringUtil.Cr(internalName.Substring(4))))
            {
              // With includeEtags set and includeExisting off, internal names that columnSet.y
              // finds as column names are skipped.
              if (!includeEtags || includeExisting || !columnSet.y(internalName))
              {
                map.N(internalName.ToLower(), column.GetColumnName().ToLower());
              }
            }
          }
        }
      }
      return map;
    }
    /// <summary>
    /// A column counts as a navigation column here only by having other:parententityset.
    /// </summary>
    public static bool IsNavigationColumn(EvdeFen.Sql.ColumnInfo column)
    {
      if (!StringUtil.Nm(column.GetExtraInfo("other:parententityset")))
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Falls back from the nested property to the internal name, then to the column name. A null
    /// column gives "".
    /// </summary>
    public static string GetPropertyName(EvdeFen.Sql.ColumnInfo column)
    {
      string name = "";
      if (column != null)
      {
        name = column.GetExtraInfo("other:nestedproperty");
        if (StringUtil.Nm(name))
        {
          name = column.GetExtraInfo("other:internalcolumnname");
        }
        if (StringUtil.Nm(name))
        {
          name = column.GetColumnName();
        }
      }
      return name;
    }
    /// <summary>
    /// Reuses the shared encodeBuilder, calls H(128, W()) on it when W() is above 127, and returns
    /// what TextEncoder.Intern gives for it.
    /// </summary>
    protected internal string EncodeText(string text)
    {
      encodeBuilder.C(0);
      encodeBuilder.OGI(text);
      if (encodeBuilder.W() > 127)
      {
        encodeBuilder.H(128, encodeBuilder.W());
      }
      return TextEncoder.Intern(encodeBuilder);
    }
    /// <summary>
    /// Decides whether a query on a navigation table must expand from its parent. A parent key
    /// missing from the WHERE clause requires expand. When SupportsExpand is false, those keys are
    /// collected instead and a WhereClauseRequiredException names them all. Without a missing key,
    /// a wildcard select or a selected non-key parent column also requires expand, unless
    /// IncludeNavigationparentColumns is false.
    /// </summary>
    public static bool RequiresExpand(EvdeFen.Sql.ColumnInfo[] columns, EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.SqlQueryStatement statement, bool skip)
    {
      if (skip)
      {
        return false;
      }
      bool supportsExpand = StringUtil.Tx(connection.GetConnectionProperty("SupportsExpand"), true);
      bool requiresExpand = false;
      ItemList2<string> missingKeys = new ItemList2<string>();
      foreach (EvdeFen.Sql.ColumnInfo column in columns)
      {
        if (!StringUtil.Nm(column.GetExtraInfo("other:parententityset")) && column.GetIsKey())
        {
          ColumnMetadata metadata = new ColumnMetadata(column);
          metadata.IsKey = true;
          if (StringUtil.Nm(HashUtil.Z((EvdeFen.Sql.SqlExpression)statement.GetCriteria(), metadata.ColumnName)))
          {
            if (!supportsExpand && !skip)
            {
              missingKeys.Add(metadata.ColumnName);
              continue;
            }
            requiresExpand = true;
            break;
          }
        }
      }
      if (missingKeys.Ux() > 0)
      {
        throw new WhereClauseRequiredException("ODataQuery", StringUtil.Gf(missingKeys));
      }
      bool includeParentColumns = StringUtil.Tx(connection.GetConnectionProperty("IncludeNavigationparentColumns"), true);
      if (!requiresExpand && supportsExpand && includeParentColumns)
      {
        ColumnSet columnSet = new ColumnSet(columns);
        foreach (EvdeFen.Sql.SqlColumn k in statement.GetColumns())
        {
          if (k is EvdeFen.Sql.SqlWildcardColumn)
          {
            requiresExpand = true;
            break;
          }
          if (k is EvdeFen.Sql.SqlGeneralColumn && columnSet.y(k.GetColumnName()))
          {
            EvdeFen.Sql.ColumnInfo info = columnSet.u(k.GetColumnName());
            if (!StringUtil.Nm(info.GetExtraInfo("other:parententityset")) && !info.GetIsKey())
            {
              requiresExpand = true;
              break;
            }
          }
        }
      }
      return requiresExpand;
    }
    /// <summary>
    /// Finds an entity type by full name, also trying the alias and namespace forms of the name.
    /// Example: schema alias "NS", namespace "Sales.Model" and name "NS.Customer" give the key
    /// "Sales.Model.Customer". The first schema with a match wins.
    /// </summary>
    protected internal static SchemaNode2 FindNavigationProperty(ItemList<SchemaInfo2> schemas, string name)
    {
      SchemaNode2 result = null;
      foreach (SchemaInfo2 schema in schemas)
      {
        if (schema.EntityTypes.ContainsKey(name))
        {
          result = schema.EntityTypes.N(name);
        }
        else if (name.IndexOf(schema.Alias + ".") > -1)
        {
          string shortName = name.Substring(schema.Alias.Length + 1);
          if (schema.EntityTypes.ContainsKey(schema.Namespace + "." + shortName))
          {
            result = schema.EntityTypes.N(schema.Namespace + "." + shortName);
          }
        }
        else if (name.IndexOf(schema.Namespace + ".") > -1)
        {
          string shortName = name.Substring(schema.Namespace.Length + 1);
          if (schema.EntityTypes.ContainsKey(schema.Alias + "." + shortName))
          {
            result = schema.EntityTypes.N(schema.Alias + "." + shortName);
          }
        }
        if (result != null)
        {
          break;
        }
      }
      return result;
    }
    /// <summary>
    /// Same lookup as FindNavigationProperty, over complex types.
    /// </summary>
    protected internal static StructuralType FindNavigationBinding(ItemList<SchemaInfo2> schemas, string name)
    {
      StructuralType result = null;
      foreach (SchemaInfo2 schema in schemas)
      {
        if (schema.ComplexTypes.ContainsKey(name))
        {
          result = schema.ComplexTypes.N(name);
        }
        else if (name.IndexOf(schema.Alias + ".") > -1)
        {
          string shortName = name.Substring(schema.Alias.Length + 1);
          if (schema.ComplexTypes.ContainsKey(schema.Namespace + "." + shortName))
          {
            result = schema.ComplexTypes.N(schema.Namespace + "." + shortName);
          }
        }
        else if (name.IndexOf(schema.Namespace + ".") > -1)
        {
          string shortName = name.Substring(schema.Namespace.Length + 1);
          if (schema.ComplexTypes.ContainsKey(schema.Alias + "." + shortName))
          {
            result = schema.ComplexTypes.N(schema.Alias + "." + shortName);
          }
        }
        if (result != null)
        {
          break;
        }
      }
      return result;
    }
    /// <summary>
    /// Same lookup, over entity sets.
    /// </summary>
    protected internal static SchemaEntryComparer FindNavigationEntity(ItemList<SchemaInfo2> schemas, string name)
    {
      SchemaEntryComparer result = null;
      foreach (SchemaInfo2 schema in schemas)
      {
        if (schema.EntitySets.ContainsKey(name))
        {
          result = schema.EntitySets.N(name);
        }
        else if (name.IndexOf(schema.Alias + ".") > -1)
        {
          string shortName = name.Substring(schema.Alias.Length + 1);
          if (schema.EntitySets.ContainsKey(schema.Namespace + "." + shortName))
          {
            result = schema.EntitySets.N(schema.Namespace + "." + shortName);
          }
        }
        else if (name.IndexOf(schema.Namespace + ".") > -1)
        {
          string shortName = name.Substring(schema.Namespace.Length + 1);
          if (schema.EntitySets.ContainsKey(schema.Alias + "." + shortName))
          {
            result = schema.EntitySets.N(schema.Alias + "." + shortName);
          }
        }
        if (result != null)
        {
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Overridable key prefix, empty by default. GetKeyPrefixFor ignores its source here and
    /// returns it.
    /// </summary>
    protected internal virtual string GetKeyPrefix()
    {
      return "";
    }

    protected internal virtual string GetKeyPrefixFor(RowSource source)
    {
      return GetKeyPrefix();
    }

    /// <summary>
    /// Copies the X-CSRF-Token header value, a "cookies" header and the service version into
    /// connection properties, each only while that property is still empty. The version keeps the
    /// text before any ';', so "4.0;x" is stored as "4.0". ResolveODataVersion then picks it up as
    /// _DetectedODataVersion.
    /// </summary>
    protected internal static void UpdateCsrfHeaders(bool useCsrfToken, ODataConnection2 connection, DataRow2 response)
    {
      if (useCsrfToken && StringUtil.Nm(connection.GetConnectionProperty("_sapcsrftoken")) || StringUtil.Nm(connection.GetConnectionProperty("_DetectedODataVersion")))
      {
        if (response.Dc("odata:header_name") > 0)
        {
          for (int count = response.Dc("odata:header_name"), i = 0; i < count; i++)
          {
            string headerName = response.Lq("odata:header_name", i);
            if (StringUtil.Nm(connection.GetConnectionProperty("_sapcsrftoken")) && !StringUtil.Nm(headerName) && StringUtil.TL(headerName, "X-CSRF-Token"))
            {
              connection.SetConnectionProperty("_sapcsrftoken", response.Lq("odata:header_value", i));
            }
            else if (StringUtil.Nm(connection.GetConnectionProperty("_sapcookie")) && !StringUtil.Nm(headerName) && StringUtil.TL(headerName, "cookies"))
            {
              connection.SetConnectionProperty("_sapcookie", response.Lq("odata:header_value", i));
            }
            else if (StringUtil.Nm(connection.GetConnectionProperty("_DetectedODataVersion")) && !StringUtil.Nm(headerName) && StringUtil.TL(headerName, "OData-Version"))
            {
              string version = response.Lq("odata:header_value", i);
              if (version.IndexOf(';') > -1)
              {
                version = version.Substring(0, version.IndexOf(';'));
              }
              connection.SetConnectionProperty("_DetectedODataVersion", version);
            }
            else if (StringUtil.Nm(connection.GetConnectionProperty("_DetectedODataVersion")) && !StringUtil.Nm(headerName) && StringUtil.TL(headerName, "DataServiceVersion"))
            {
              string version = response.Lq("odata:header_value", i);
              if (version.IndexOf(';') > -1)
              {
                version = version.Substring(0, version.IndexOf(';'));
              }
              connection.SetConnectionProperty("_DetectedODataVersion", version);
            }
          }
        }
      }
    }
    /// <summary>
    /// Resolves table metadata, taking a null connection from the context. A schema argument or a
    /// configured schema name selects the qualified lookup, with StringUtil.Tf choosing between the
    /// two; otherwise the lookup is by table name only.
    /// </summary>
    protected internal static EvdeFen.Sql.TableInfo GetTableInfo(ODataConnection2 connection, IStreamContext context, DataRow2 row, string schema, string tableName, bool strict)
    {
      if (connection == null)
      {
        connection = (ODataConnection2)context.DV("connection");
      }
      string schemaName = GetSchemaName(connection, row);
      if (!StringUtil.Nm(schema) || !StringUtil.Nm(schemaName))
      {
        return HashUtil.K((EvdeFen.Sql.IDataConnection)connection, connection.GetCatalogName(), StringUtil.Tf(schema, schemaName), tableName, strict, false);
      }
      return HashUtil.K((EvdeFen.Sql.IDataConnection)connection, tableName, strict);
    }
    /// <summary>
    /// When the connection names a schema property, the schema is read from that connection
    /// property, or from the row when StringUtil.Nm holds for it. Otherwise the connection's own
    /// schema name is used. A null connection gives "".
    /// </summary>
    protected internal static string GetSchemaName(ODataConnection2 connection, DataRow2 row)
    {
      if (connection == null)
      {
        return "";
      }
      string schemaProperty = connection.GetStringOption(EvdeFen.Sql.DbOptions.SchemaProperty, null);
      string schema;
      if (!StringUtil.Nm(schemaProperty))
      {
        schema = connection.GetConnectionProperty(schemaProperty);
        if (StringUtil.Nm(schema) && row != null)
        {
          schema = row.Dq(schemaProperty);
        }
      }
      else
      {
        schema = connection.GetSchemaName();
      }
      return schema;
    }
    /// <summary>
    /// Falls back to the statement table's own schema when StringUtil.Nm holds for the configured
    /// one.
    /// </summary>
    protected internal static string GetSchemaForTable(ODataConnection2 connection, DataRow2 row, EvdeFen.Sql.SqlTable table)
    {
      string schema = GetSchemaName(connection, row);
      if (StringUtil.Nm(schema) && table != null)
      {
        return table.GetSchema();
      }
      return schema;
    }
    /// <summary>
    /// Makes sure the payload carries a CSRF token and cookie. While the session holds
    /// "EnsuringCSRF", nested calls return at once, and finally clears the marker even when the
    /// fetch throws. When the token or cookie is still unknown, the first X-CSRF-Token header entry
    /// is blanked and a CsrfTokenFetchOperation runs on the payload. Any known token is then added
    /// as a header, and any cookie is applied.
    /// </summary>
    protected internal virtual void EnsureCsrfToken()
    {
      if (Session.DV("EnsuringCSRF") != null)
      {
        return;
      }
      Session.LU("EnsuringCSRF", "true");
      try
      {
        if (StringUtil.Nm(Connection.GetConnectionProperty("_sapcsrftoken")) || StringUtil.Nm(Connection.GetConnectionProperty("_sapcookie")))
        {
          for (int i = 0; i < Payload.Dc("header:name"); i++)
          {
            if (Payload.Lq("header:name", i).Equals("X-CSRF-Token"))
            {
              Payload.Mw("header:name", null, i);
              Payload.Mw("header:value", null, i);
              break;
            }
          }
          Session.LV(new CsrfTokenFetchOperation(), Payload);
        }
        if (!StringUtil.Nm(Connection.GetConnectionProperty("_sapcsrftoken")))
        {
          Payload.Le("header:name", "X-CSRF-Token");
          Payload.Le("header:value", Connection.GetConnectionProperty("_sapcsrftoken"));
        }
        if (!StringUtil.Nm(Connection.GetConnectionProperty("_sapcookie")))
        {
          HashUtil.u(Connection.GetConnectionProperty("_sapcookie"), Payload);
        }
      }
      finally
      {
        Session.LU("EnsuringCSRF", null);
      }
    }
    /// <summary>
    /// Runs the command once. A ConnectorException whose text contains "403 Forbidden" while
    /// UseCsrfToken is on clears the stored token, fetches a new one and retries once. A second
    /// failure, and any other error, propagates.
    /// </summary>
    protected internal void ExecuteWithCsrfRetry(CommandBase command, IOperationListener listener)
    {
      try
      {
        Session.ML(command, Payload, listener);
      }
      catch (ConnectorException ex)
      {
        if (UseCsrfToken && StringUtil.CJ(ex).Contains("403 Forbidden"))
        {
          Connection.SetConnectionProperty("_sapcsrftoken", "");
          this.EnsureCsrfToken();
          Session.ML(command, Payload, listener);
          return;
        }
        throw;
      }
    }
    /// <summary>
    /// Same single retry as ExecuteWithCsrfRetry, but returns the response rows.
    /// </summary>
    protected internal DataRow2[] ExecuteRequest(CommandBase command)
    {
      try
      {
        return Session.LV(command, Payload);
      } catch (ConnectorException ex)
      {
        if (UseCsrfToken && StringUtil.CJ(ex).Contains("403 Forbidden"))
        {
          Connection.SetConnectionProperty("_sapcsrftoken", "");
          this.EnsureCsrfToken();
          return Session.LV(command, Payload);
        }
        throw;
      }
    }
    /// <summary>
    /// Uses the table's TableHref when set, prefixing baseUrl unless the href is already absolute
    /// http or https; otherwise baseUrl plus the table name. For example, base "svc/" with href
    /// "Orders" gives "svc/Orders".
    /// </summary>
    protected internal static string BuildResourcePath(string baseUrl, string tableName, IStreamContext context, bool strict)
    {
      string path = baseUrl + tableName;
      EvdeFen.Sql.TableInfo table = HashUtil.N(context, tableName, strict);
      if (!StringUtil.Nm(table.GetExtraInfo("other:TableHref")))
      {
        path = table.GetExtraInfo("other:TableHref");
        if (!path.ToLower().StartsWith("http://") && !path.ToLower().StartsWith("https://"))
        {
          path = baseUrl + path;
        }
      }
      return path;
    }
    /// <summary>
    /// Hook for subclasses; this version returns the etag unchanged.
    /// </summary>
    protected internal virtual string FormatEtag(string etag)
    {
      return etag;
    }

    /// <summary>
    /// Runs an ODataResultReader over the request through context.LO and returns the result set it
    /// gathered.
    /// </summary>
    public static ContentItem ReadResponse(IStreamContext context, DataRow2 request)
    {
      ODataResultReader reader = new ODataResultReader();
      context.LO(reader, request);
      return reader.GetResultSet();
    }
    /// <summary>
    /// Copies only the key columns of the bound source row, under their lower-cased names, into a
    /// new message row.
    /// </summary>
    protected internal static DataRow2 BuildKeyMessage(IStreamContext context, RowSource source, ColumnBinding binding)
    {
      DataRow2 message = context.pI();
      message.DI(true);
      for (int i = 0; i < binding.ColumnInfos.Length; i++)
      {
        if (binding.ColumnInfos[i] != null && binding.ColumnInfos[i].GetIsKey())
        {
          message.Lc(binding.LowerColumnNames[i], source.GetStringValue(binding.ColumnOrdinals[i]));
        }
      }
      return message;
    }
    /// <summary>
    /// Internal "EvdeFen." columns are never key values. A null is refused for non-nullable
    /// columns. An empty string is refused unless AllowEmptyKeyUpdate is set.
    /// </summary>
    private bool IsKeyValueUsable(ColumnMetadata column, string value)
    {
      if (column.InternalColumnName.StartsWith("EvdeFen."))
      {
        return false;
      }
      if (value == null && !column.IsNullableColumn)
      {
        return false;
      }
      if (value != null && value.Equals("") && !AllowEmptyKeyUpdate)
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Batch mode is whatever ODataFormatter.IsFlexibleSchema says for the connection. It relaxes
    /// per-column errors in Initialize and enables open-type columns in ExecuteUpdate.
    /// </summary>
    public virtual bool IsBatchEnabled()
    {
      return ODataFormatter.IsFlexibleSchema(Connection);
    }
    /// <summary>
    /// Writes result rows to the shared ResultWriter. The columns are a single "Id" column when
    /// idOnly is set, else one text column per columnMap value. Each record starts with five status
    /// fields: StringUtil.Nb of the success flag, null, the error message, null, and "1" or "0".
    /// The column values follow, taken from values by row index when given, else from the row.
    /// </summary>
    protected internal virtual void WriteResultRows(IStreamContext context, BulkRowsManager manager, KeyValueMap<string, string> columnMap, DataRow2[] rows, bool idOnly, ObjectList values)
    {
      EvdeFen.Sql.ColumnInfo[] columns = null;
      if (idOnly)
      {
        columns = new EvdeFen.Sql.ColumnInfo[1];
        columns[0] = new EvdeFen.Sql.ColumnInfo("Id", 16, 2000);
      }
      else
      {
        columns = new EvdeFen.Sql.ColumnInfo[columnMap.B()];
        KeyEnumerator keys = columnMap.v();
        int index = 0;
        while (keys.OUI())
        {
          string key = (string)keys.OUL();
          columns[index] = new EvdeFen.Sql.ColumnInfo(columnMap.N(key), 16, 255);
          index++;
        }
      }
      if (ResultWriter == null)
      {
        ResultWriter = manager.OpenResultsReader();
        ResultWriter.AddColumns(columns);
      }
      ItemList2<EvdeFen.Sql.ColumnInfo> resultColumns = manager.GetResultColumns();
      foreach (EvdeFen.Sql.ColumnInfo column in columns)
      {
        resultColumns.Add(column);
      }
      int columnCount = resultColumns.Ux();
      for (int i = 0; i < rows.Length; i++)
      {
        DataRow2 row = rows[i];
        ObjectList record = new ObjectList(columnCount);
        string error = row.Dq("error_message");
        bool success = StringUtil.Nm(error);
        record.Add(StringUtil.Nb(success));
        record.Add(null);
        record.Add(error);
        record.Add(null);
        record.Add(success ? "1" : "0");
        foreach (EvdeFen.Sql.ColumnInfo column in columns)
        {
          if (values != null)
          {
            ArgumentList rowValues = (ArgumentList)values.W(i);
            if (rowValues.ContainsKey(column.GetColumnName()))
            {
              record.Add(rowValues.B(column.GetColumnName()));
            }
          }
          else
          {
            string value = row.Dq(column.GetColumnName());
            // When the only mapped column has no value, the row's "@id_" value is used instead.
            if (StringUtil.Nm(value) && columnMap.B() == 1)
            {
              value = row.Dq("@id_");
            }
            record.Add(value);
          }
        }
        try
        {
          ResultWriter.AddQuery(record);
        }
        catch (Exception ex)
        {
          // A writer failure is wrapped in a ConnectorException carrying ExceptionFormatter.N of
          // the error.
          throw new ConnectorException("", ExceptionFormatter.N(ex), ex);
        }
      }
    }

    /// <summary>
    /// One navigation property's bind: the target entity set, the property name, whether it is a
    /// collection, and the key columns collected for it by AddNavigationBinding.
    /// </summary>
    private sealed class NavigationBinding
    {
      public bool IsCollection;
      public string ColumnName = "";
      public string NavProperty = "";
      public ItemList2<ColumnMetadata> Items = new ItemList2<ColumnMetadata>();

      public NavigationBinding(string columnName, string navProperty, bool isCollection)
      {
        ColumnName = columnName;
        NavProperty = navProperty;
        IsCollection = isCollection;
      }
    }
  }
}
