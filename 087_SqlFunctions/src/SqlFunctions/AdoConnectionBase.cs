/*
 * Answers ADO.NET-style schema requests and manages a pooled inner connection for a DbConnection
 * subclass. GetSchema2 checks the collection name and the restriction count against a static list
 * of collection definitions, then hands off to one builder per collection. Most builders turn
 * restrictions into LIKE filters on a sys_ system table and wrap the raw rows in a
 * WrapperResultSet shaped by a ColumnSpec array; data types, reserved words, metadata collections
 * and restrictions are instead built in memory by BuildResultSet. Open acquires innerConnection
 * from ConnectionPoolManager and Close releases it; GetTables, GetViews and an uncached
 * GetDataTypes use innerConnection without a null check, so they need Open first. Log messages and
 * transform events from the inner connection are passed on to the logSink and transformHandler
 * delegates.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using EvdeFen.Sql;
using System.Data.Common;
using System.Reflection;
using System.Collections.Generic;

namespace SqlFunctions {

  /// <summary>
  /// The IValueWriter and ITransformListener members near the end forward to logSink and
  /// transformHandler; Open hands this object to SetSessionState only when a transform handler is
  /// set.
  /// </summary>
  public abstract class AdoConnectionBase : DbConnection, IValueWriter, ITransformListener {

    /// <summary>
    /// Invoked by IValueWriter.WriteValue; Open also stores it in connectionOptions under
    /// "_logsinkevent" before acquiring from the pool.
    /// </summary>
    internal ConnectionEventHandler logSink;
    /// <summary>
    /// Only read by Open, which stores it in connectionOptions under "CustomizedLog".
    /// </summary>
    internal object customLog;
    /// <summary>
    /// Called through DynamicInvoke with (this, e) from OnTransform; when it is set, Open also
    /// registers this object through SetSessionState.
    /// </summary>
    internal Delegate transformHandler;
    /// <summary>
    /// Fetched lazily from DataConnection by GetMetadataProvider and kept for the life of the
    /// instance; Close does not reset it.
    /// </summary>
    private IParserFactory parserFactory;
    /// <summary>
    /// Built on demand by GetAlternativeConnection, only when BuildResultSet runs with no
    /// innerConnection; Close sets it back to null.
    /// </summary>
    private DefaultConnectionHolder alternativeConnection;
    /// <summary>
    /// Null until Open and set back to null by Close; LogMeta, BuildResultSet and GetReservedWords
    /// check for null, while several other members call it directly.
    /// </summary>
    internal DefaultConnectionHolder innerConnection;
    /// <summary>
    /// Static, so it is filled once by whichever instance first calls GetDataTypes, and every later
    /// instance reuses those rows.
    /// </summary>
    private static ObjectList dataTypeRows;
    /// <summary>
    /// Passed to the pool in Open and parsed into properties by GetAlternativeConnection.
    /// </summary>
    internal string connectionString;
    /// <summary>
    /// Created in the constructor and never cleared, so entries Put by an earlier Open remain for
    /// the next one.
    /// </summary>
    internal SynchronizedHashtable connectionOptions;
    /// <summary>
    /// Supplied by subclasses; after Open, ConnString is handed to innerConnection.v() when that
    /// returns non-null, and DataConnection is the target of every system-table statement and of
    /// the timeout and suppression settings.
    /// </summary>
    internal abstract DbConnectionStringBuilder ConnString { get; }
    internal abstract ProviderConnection2 DataConnection { get; }
    /// <summary>
    /// Static list of TableDefinition entries used to validate names and restriction counts and to
    /// answer the metadata-collection and restriction requests.
    /// </summary>
    private static ObjectList schemaCollections;
    /// <summary>
    /// True only when the static list was built while innerConnection was set; while it is false,
    /// GetSchemaCollectionDefinitions rebuilds the list on every call.
    /// </summary>
    private static bool schemaCollectionsFromConnection;

    /*
    I.  Delegates
    */

    public delegate void ConnectionEventHandler(object sender, ValueEventArgs e);
    public AdoConnectionBase() : base() {
      // Created here so Open can Put into it without a null check.
      this.connectionOptions = new SynchronizedHashtable();
    }
    /// <summary>
    /// The finalizer runs the same Dispose path and discards every exception, because an exception
    /// escaping a finalizer ends the process.
    /// </summary>
    ~AdoConnectionBase() {
      try {
        this.Dispose(true);
        return;
      } catch (Exception) {
        return;
      }
    }
    /// <summary>
    /// Holds values for connection properties other than Timeout and FlatProcedureResults, keyed by
    /// StringUtil2.gx of the property name; only GetSetConnectionProperty reads or writes it.
    /// </summary>
    private System.Collections.Hashtable propertyCache = new System.Collections.Hashtable();
    /*
    IV.  Methods
    */
    protected override sealed void Dispose(bool disposing) {
      // A failing Close is ignored so base disposal and SuppressFinalize still run.
      try {
        this.Close();
      } catch (Exception) {
      }
      base.Dispose(true);
      // Stops the finalizer from running Dispose a second time for this object.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Flattens the last result row into a name-to-string map. A name of the form "prefix:name"
    /// whose prefix is among the record's schema columns also gets its short name as a key, and a
    /// field with several values gets keys numbered from 1. Example: names "T:id" (one value "7")
    /// and "tags" (values "a", "b") with "T" in the schema give id=7, T:id=7, tags#1=a, tags#2=b.
    /// With no connection, no evaluator or no rows the map is empty.
    /// </summary>
    internal System.Collections.Hashtable GetLastRowValues() {
      System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
      ResultContext resultContext = ((this.innerConnection != null) ? this.innerConnection.GetEvaluator() : null);
      ItemList<DataRow2> rows = (resultContext == null) ? null : resultContext.GetResults();
      if (rows == null || rows.Count == 0)
      {
                return hashtable;
      }

      DataRow2 lastRow = rows[rows.Count - 1];
      // The cast requires the row to be a MirorelItemAdapter; its record's reader supplies the
      // prefixes that count as schema columns.
      ObjectList schemaColumns = ((MirorelItemAdapter)lastRow).GetRecord().CreateReader();

      // Full names of the row's fields; a short name equal to one of them is never added, so for
      // fields "T:id" and "id" the key "id" keeps the plain field's value.
      List <string> lastLevelList = new List<string>(lastRow.GetNames());

      foreach (string text in lastRow.GetNames())
            {
        // Only the first colon splits: "a:b:c" gives prefix "a" and short name "b:c"; a name with
        // no colon gets no short key.
        int num = text.IndexOf(":");
        string text2 = null;
        string text3 = null;
        if (num > -1) {
          text3 = text.Substring(0, num);
          text2 = text.Substring(num + 1);
          if (!schemaColumns.Contains(text3)) { //just retain the native key if not in the schema
            text2 = null;
          }
        }

        // A field with one value keeps its bare key; a field with several values gets one "#n" key
        // per value instead, starting at 1.
        for (int i = 0; i < lastRow.GetCount(text); i++) {
          if (lastRow.GetCount(text) == 1) {
            if (text2 != null && !lastLevelList.Contains(text2) && !hashtable.ContainsKey(text2))
            {
              // When two prefixed keys share a short name, such as "A:x" and "B:x" under valid
              // prefixes, only the first one seen keeps the short name.
              hashtable.Add(text2, lastRow.GetStringAt(text, i));              
            }
            hashtable.Add(text, lastRow.GetStringAt(text, i));
          }
          else {
            // Same first-wins rule as the single-value case, checked per numbered short key such
            // as "x#2".
            if (text2 != null && !lastLevelList.Contains(text2) && !hashtable.ContainsKey(text2 + "#" + (i + 1))) {
                            hashtable.Add(text2 + "#" + (i + 1), lastRow.GetStringAt(text, i));
            }
                        hashtable.Add(text + "#" + (i + 1), lastRow.GetStringAt(text, i));
          }
        }
      }
      return hashtable;
    }

    /// <summary>
    /// Entry point for schema requests. The collection name picks one builder; each builder reads
    /// restrictions positionally, and a null entry means no filter on that position.
    /// </summary>
    internal DataTable GetSchema2(string collectionName, string[] restrictions) {
      // Runs before the try block, so an unknown collection or too many restrictions raises the
      // ValidateRestrictions error as thrown, without going through ErrorFactory.s.
      this.ValidateRestrictions(collectionName, restrictions);
      EvdeFen.Sql.IResultSet resultSet = null;
      if (restrictions == null || restrictions.Length == 0) {
        // A null or empty array becomes one null entry, so builders can read restrictions[0]
        // without a bounds check and see no filter.
        restrictions = new string[1];
      }
      try {
        // Branches are tested in order against the SchemaCollections constants, and the first
        // StringUtil2.ch match picks the builder.
        if (StringUtil2.ch(collectionName, SchemaCollections.M)) {
          resultSet = this.GetColumns(restrictions);
        } else if (StringUtil2.ch(collectionName, SchemaCollections.a)) {
          resultSet = this.GetCatalogs(restrictions);
        } else if (StringUtil2.ch(collectionName, SchemaCollections.T)) {
          resultSet = this.GetUsers(restrictions);
        } else if (StringUtil2.ch(collectionName, SchemaCollections.y)) {
          resultSet = this.GetConnectionProperties(restrictions);
        }
                else
                {
                    if (StringUtil2.ch(collectionName, SchemaCollections.H))
                    {
                        // This table is built directly as a DataTable and skips the
                        // DataTypeSizing.i step used for every other collection.
                        return this.GetDataSourceInformation();
                    }
                    if (StringUtil2.ch(collectionName, SchemaCollections.O))
                    {
                        resultSet = this.GetDataTypes();
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.k))
                    {
                        resultSet = this.GetForeignKeys(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.W))
                    {
                        resultSet = this.GetIndexColumns(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.q))
                    {
                        resultSet = this.GetIndexes(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.N))
                    {
                        resultSet = this.GetMetadataCollections();
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.E))
                    {
                        resultSet = this.GetProcedureParameters(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.v))
                    {
                        resultSet = this.GetProcedures(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.L))
                    {
                        resultSet = this.GetReservedWords();
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.d))
                    {
                        resultSet = this.GetTables(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.b))
                    {
                        resultSet = this.GetViewColumns(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.I))
                    {
                        resultSet = this.GetViews(restrictions);
                    }
                    else if (StringUtil2.ch(collectionName, SchemaCollections.j))
                    {
                        resultSet = this.GetRestrictions();
                    }
        }
        // A collection that passes validation but matches no branch yields an empty DataTable
        // instead of an error.
        if (resultSet == null) {
          return new DataTable();
        }
        return DataTypeSizing.i(resultSet, collectionName);
      } catch (Exception ex) {
        // Every failure inside the builders, including the ArgumentException from GetCatalogs and
        // GetUsers, leaves here through ErrorFactory.s.
        throw ErrorFactory.s(ex);
      }
    }

    /// <summary>
    /// With fewer than three restrictions, only [0] is read as the table name; with three or four
    /// they are catalog, schema and table, and a fourth is the column name. Example: {"main", null,
    /// "orders"} filters catalog and table, and the null schema adds no filter.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetColumns(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetColumns(" + this.FormatRestrictions(restrictions) + ")", 5);
      string tableName = null;
      string catalogName = null;
      string schemaName = null;
      string columnName = null;
      if (restrictions.Length < 3) {
        tableName = restrictions[0];
      } else if (restrictions.Length == 3 || restrictions.Length == 4) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        tableName = restrictions[2];
      }
      if (restrictions.Length == 4) {
        columnName = restrictions[3];
      }
      // Index-aligned with the value array below; QuerySystemTable matches these names against
      // DataTypeSizing.h to find the system-table column each filter uses.
      string[] array = new string[]{"TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName"};
      string[] array2 = new string[]{catalogName, schemaName, tableName, columnName};
      return this.QuerySystemTable("sys_tablecolumns", array, array2, DataTypeSizing.h);
    }

    private EvdeFen.Sql.IResultSet GetTables(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetTables(" + this.FormatRestrictions(restrictions) + ")", 5);
      // innerConnection is used without a null check, so this collection needs an open connection.
      EvdeFen.Sql.ITableTypeExtension tableTypeExtension = this.innerConnection.GetTableTypeExtension();
      return this.QueryTables(restrictions, DataTypeSizing.R, tableTypeExtension);
    }

    /// <summary>
    /// Builds the filter as a condition tree. Name filters use LIKE; a fourth restriction of
    /// "TABLE" (exact case) or "BASE TABLE" (any case) adds every table type from the extension,
    /// "VIEW" adds the view types, and any other value adds no type filter. Type tests are ORed
    /// together and ANDed with the name tests. Example: {null, null, "ord%", "TABLE"} with table
    /// types {"TABLE", "SYSTEM TABLE"} gives TableName LIKE 'ord%' AND (TableType = 'TABLE' OR
    /// TableType = 'SYSTEM TABLE').
    /// </summary>
    private EvdeFen.Sql.IResultSet QueryTables(string[] restrictions, ColumnSpec[] columns, EvdeFen.Sql.ITableTypeExtension tableTypeExtension) {
      ItemList<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList<EvdeFen.Sql.SqlConditionNode>();
      if (restrictions != null && restrictions.Length != 0) {
        // Four-slot copy, so with one or two restrictions the unused slots read as null.
        string[] array = new string[4];
        restrictions.CopyTo(array, 0);
        if (restrictions.Length < 3) {
          if (array[0] != null) {
            conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("TableName", EvdeFen.Sql.ComparisonType.LIKE, array[0]));
          }
        }
        else {
          if (restrictions[0] != null) {
            conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("CatalogName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[0]));
          }
          if (restrictions[1] != null) {
            conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("SchemaName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[1]));
          }
          if (restrictions[2] != null) {
            conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("TableName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[2]));
          }
        }
      }
      string[] array2 = new string[0];
      // restrictions is read without a null check here; GetSchema2 always passes a non-empty
      // array.
      if (restrictions.Length > 3 && restrictions[3] != null) {
        if (string.Compare("TABLE", restrictions[3]) == 0 || string.Compare("BASE TABLE", restrictions[3], true) == 0) {
          array2 = tableTypeExtension.GetTableTypes();
        }
        else if (string.Compare("VIEW", restrictions[3]) == 0) {
          array2 = tableTypeExtension.GetViewTypes();
        }
      }
      ItemList<EvdeFen.Sql.SqlConditionNode> typeConditions = new ItemList<EvdeFen.Sql.SqlConditionNode>();
            for (int i = 0; i < array2.Length; i++)
            {
                typeConditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("TableType", EvdeFen.Sql.ComparisonType.EQUAL, array2[i]));
            }
            if (typeConditions.Count != 0)
            {
                conditions.Add(EvdeFen.Sql.SqlUtilities.JoinConditions(typeConditions, EvdeFen.Sql.SqlLogicalOperator.Or));
            }
            // Passed on as the criteria; QuerySystemTableWithCriteria attaches it only when it is
            // non-null.
            EvdeFen.Sql.SqlConditionNode search_condition = EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And);
      return this.QuerySystemTableWithCriteria("sys_tables", columns, search_condition);
    }

    /// <summary>
    /// Unlike QueryTables, this starts from the extension's view types, so a type filter is always
    /// applied unless that array is empty. A fourth restriction other than the exact text "VIEW"
    /// replaces the whole list with that single value. Example: {null, null, null, "MATERIALIZED"}
    /// filters on TableType = 'MATERIALIZED' alone.
    /// </summary>
    private EvdeFen.Sql.IResultSet QueryViews(string[] restrictions, EvdeFen.Sql.ITableTypeExtension tableTypeExtension) {
      ItemList<EvdeFen.Sql.SqlConditionNode> conditions = new ItemList<EvdeFen.Sql.SqlConditionNode>();
      string[] viewTypes = tableTypeExtension.GetViewTypes();
      if (restrictions.Length < 3) {
        // GetSchema2 guarantees at least one entry, so [0] is always present here.
        if (restrictions[0] != null) {
          conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("TableName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[0]));
        }
      }
      else if (restrictions.Length >= 3) {
        if (restrictions[0] != null) {
          conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("CatalogName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[0]));
        }
        if (restrictions[1] != null) {
          conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("SchemaName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[1]));
        }
        if (restrictions[2] != null) {
          conditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("TableName", EvdeFen.Sql.ComparisonType.LIKE, restrictions[2]));
        }
        if (restrictions.Length > 3 && restrictions[3] != null && string.Compare("VIEW", restrictions[3]) != 0) {
          viewTypes = new string[]{restrictions[3]};
        }
      }
      ItemList<EvdeFen.Sql.SqlConditionNode> typeConditions = new ItemList<EvdeFen.Sql.SqlConditionNode>();
      for (int i = 0; i < viewTypes.Length; i++) {
        typeConditions.Add(EvdeFen.Sql.SqlUtilities.CreateColumnCondition("TableType", EvdeFen.Sql.ComparisonType.EQUAL, viewTypes[i]));
      }
      if (typeConditions.Count != 0) {
        conditions.Add(EvdeFen.Sql.SqlUtilities.JoinConditions(typeConditions, EvdeFen.Sql.SqlLogicalOperator.Or));
      }
      EvdeFen.Sql.SqlConditionNode search_condition = EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, EvdeFen.Sql.SqlLogicalOperator.And);
      // Uses the DataTypeSizing.dfm column set on the same sys_tables source that QueryTables
      // reads.
      return this.QuerySystemTableWithCriteria("sys_tables", DataTypeSizing.dfm, search_condition);
    }

    private EvdeFen.Sql.IResultSet GetViews(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetViews(" + this.FormatRestrictions(restrictions) + ")", 5);
      // Needs an open connection for the same reason as GetTables.
      EvdeFen.Sql.ITableTypeExtension tableTypeExtension = this.innerConnection.GetTableTypeExtension();
      return this.QueryViews(restrictions, tableTypeExtension);
    }

    /// <summary>
    /// Fewer than three restrictions means [0] is the procedure name; three add catalog and schema
    /// in front; four add the procedure type.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetProcedures(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetProcedures(" + this.FormatRestrictions(restrictions) + ")", 5);
      string procedureName = null;
      string catalogName = null;
      string schemaName = null;
      string procedureType = null;
      if (restrictions.Length < 3) {
        procedureName = restrictions[0];
      } else if (restrictions.Length == 3) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        procedureName = restrictions[2];
      } else if (restrictions.Length == 4) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        procedureName = restrictions[2];
        procedureType = restrictions[3];
      }
      string[] array = new string[]{"CatalogName", "SchemaName", "ProcedureName", "ProcedureType"};
      string[] array2 = new string[]{catalogName, schemaName, procedureName, procedureType};
      return this.QuerySystemTable("sys_procedures", array, array2, DataTypeSizing.dfo);
    }

    private EvdeFen.Sql.IResultSet GetProcedureParameters(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetProcedureParameters(" + this.FormatRestrictions(restrictions) + ")", 5);
      string procedureName = null;
      string catalogName = null;
      string schemaName = null;
      string parameterName = null;
      if (restrictions.Length == 1) {
        procedureName = restrictions[0];
      } else if (restrictions.Length == 3) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        procedureName = restrictions[2];
      } else if (restrictions.Length == 4) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        procedureName = restrictions[2];
        parameterName = restrictions[3];
      }
      string[] array = new string[]{"CatalogName", "SchemaName", "ProcedureName", "ColumnName"};
      string[] array2 = new string[]{catalogName, schemaName, procedureName, parameterName};
      EvdeFen.Sql.IResultSet resultSet = this.QuerySystemTable("sys_procedureparameters", array, array2, DataTypeSizing.dfp);
      // A null result, or one without metadata, is returned as is, without the merging.
      if (resultSet == null) {
        return resultSet;
      }
      EvdeFen.Sql.ColumnInfo[] metadata = resultSet.GetMetadata();
      if (metadata == null) {
        return resultSet;
      }
      TypedList<ObjectList> rows = new TypedList<ObjectList>();
      if (resultSet != null) {
        EvdeFen.Sql.ColumnInfo[] metadata2 = resultSet.GetMetadata();
        int idx = this.FindColumnIndex(metadata2, "SPECIFIC_CATALOG");
        int idx2 = this.FindColumnIndex(metadata2, "SPECIFIC_SCHEMA");
        int idx3 = this.FindColumnIndex(metadata2, "PARAMETER_NAME");
        int idx4 = this.FindColumnIndex(metadata2, "SPECIFIC_NAME");
        int idx5 = this.FindColumnIndex(metadata2, "PARAMETER_MODE");
        // Catalog and schema columns are optional here; the name, procedure and mode columns must
        // all be found or the request fails.
        if (idx3 == -1 || idx4 == -1 || idx5 == -1) {
          throw ErrorFactory.X(500, null);
        }
        System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
        while (resultSet.Next()) {
          string specificCatalog = (string)resultSet.GetValue(idx, 16);
          string specificSchema = (string)resultSet.GetValue(idx2, 16);
          string paramName = ((string)resultSet.GetValue(idx3, 16)).ToUpperInvariant();
          string specificName = ((string)resultSet.GetValue(idx4, 16)).ToUpperInvariant();
          if (!StringUtil2.ch((string)resultSet.GetValue(idx5, 16), "RETURN")) {
            // The commas keep the parts apart so different splits of the same characters give
            // different keys.
            string key = specificCatalog + "," + specificSchema + "," + specificName + "," + paramName;
            if (hashtable.ContainsKey(key)) {
              string mode = (string)resultSet.GetValue(idx5, 16);
              ObjectList existingRow = (ObjectList)hashtable[key];
              string text = (string)existingRow.Fetch(idx5);
              // Any other repeat, such as IN twice, is dropped without changing the kept row.
              if (StringUtil2.ch(mode, "IN") && StringUtil2.ch(text, "OUT") || StringUtil2.ch(mode, "OUT") && StringUtil2.ch(text, "IN")) {
                existingRow.ReplaceAt(idx5, "INOUT");
              }
            }
            else {
              ObjectList row = new ObjectList();
              // The kept row copies every column by position, so it has the full width of the
              // original metadata; later duplicates only change its mode cell.
              for (int i = 0; i < metadata.Length; i++) {
                row.Add(resultSet.GetValue(i));
              }
              hashtable.Add(key, row);
              rows.Add(row);
            }
          }
        }
      }
      // The kept rows are rebuilt into a new result set with the original metadata, in the order
      // each key was first seen.
      return new ResultSetBuilder(this.innerConnection, null).ApplyProjection(resultSet.GetMetadata(), rows).GetResultSet();
    }

    private EvdeFen.Sql.IResultSet QuerySystemTable(string tableName, string[] columnNames, string[] values, ColumnSpec[] columns) {
      EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
      string text = "SELECT * FROM " + tableName + " ";
      string text2 = "SELECT " + this.BuildSelectList(columns) + " FROM " + tableName + " ";
      if (columnNames != null && values != null) {
        // Names and values must pair one to one, or the call fails before any SQL is run.
        if (values.Length != columnNames.Length) {
          throw ErrorFactory.X(500, ErrorFactory.X("Invalid parameters."));
        }
        bool flag = true;
        int[] array = this.MapColumnIndexes(columns, columnNames);
        for (int i = 0; i < columnNames.Length; i++) {
          if (!string.IsNullOrEmpty(values[i])) {
            string text3 = columnNames[i];
            // A name that matches a ColumnSpec is replaced by that spec's Alias, which is the raw
            // system-table column; an unmatched name is used verbatim.
            if (array[i] != -1) {
              text3 = columns[array[i]].Alias;
            }
            if (flag) {
              // The first filter opens the WHERE clause and every later one is joined with AND.
              text = string.Concat(new object[]{text, " WHERE ", text3, " LIKE @p", i});
              flag = false;
            }
            else {
              text = string.Concat(new object[]{text, " AND ", text3, " LIKE @p", i});
            }
            queryParameterCollection.Add(new EvdeFen.Sql.QueryParameter("p" + i, values[i]));
          }
        }
      }
      MetadataStatement statement = new MetadataStatement(false);
      statement.Initialize(this.DataConnection);
      statement.SetParser(EvdeFen.Sql.SqlParser.Parse(text));
      statement.SetCommandTimeout(1);
      statement.RefreshTable();
      statement.v(queryParameterCollection);
      int num = statement.GetFetchSize();
      if (!this.DataConnection.IsOpen() && (num & 2) > 0) {
        throw ErrorFactory.X(201, null);
      }
      // Parameters are bound just above, after the parser is set and the table refreshed, and
      // before execution.
      EvdeFen.Sql.IResultSet sourceResults = statement.ExecuteQuery2(statement.n());
      EvdeFen.Sql.SqlStatement sqlStatement = EvdeFen.Sql.SqlParser.Parse(text2).GetStatement();
      ProviderFormulaContext formulaContext = new ProviderFormulaContext(this.innerConnection, sqlStatement, sourceResults.GetMetadata());
      formulaContext.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
      // The wrapper projects sourceResults through the parsed second statement; its metadata comes
      // from the ColumnSpec array, and a formula builder is set only when some spec has a Formula.
      WrapperResultSet wrapper = new WrapperResultSet(this.innerConnection, sqlStatement, sourceResults);
      wrapper.SetFormulaBuilder(this.CreateFormulaBuilder(columns));
      wrapper.SetMetadataSource(new ColumnInfoResolver(columns));
      wrapper.SetFormulaContext(formulaContext);
      wrapper.SetUseAliases(false);
      wrapper.Prepare();
      return wrapper;
    }

    /// <summary>
    /// Same execution and wrapping as QuerySystemTable, but the filter arrives as a prepared
    /// condition tree on a SELECT * statement object instead of SQL text with parameters.
    /// </summary>
    private EvdeFen.Sql.IResultSet QuerySystemTableWithCriteria(string tableName, ColumnSpec[] columns, EvdeFen.Sql.SqlConditionNode criteria) {
      string str = "SELECT " + this.BuildSelectList(columns) + " FROM " + tableName + " ";

      EvdeFen.Sql.SqlSelectStatement sel = new EvdeFen.Sql.SqlSelectStatement(null);
      sel.SetTable(new SqlTable(tableName));
      EvdeFen.Sql.SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
      cols.Add(new EvdeFen.Sql.SqlWildcardColumn());
      sel.SetColumns(cols);
      // With no criteria the statement reads the whole table.
      if (criteria != null) {
        sel.SetCriteria(criteria);
      }

      MetadataStatement statement = new MetadataStatement(false);
      statement.Initialize(this.DataConnection);
      statement.SetParser(new SqlParser(null, sel, EvdeFen.Sql.StatementType.SELECT));
      statement.SetCommandTimeout(1);
      statement.RefreshTable();
      int num = statement.GetFetchSize();
      if (!this.DataConnection.IsOpen() && (num & 2) > 0) {
        throw ErrorFactory.X(201, null);
      }
      EvdeFen.Sql.IResultSet sourceResults = statement.ExecuteQuery2(statement.n());
      EvdeFen.Sql.SqlStatement sqlStatement = EvdeFen.Sql.SqlParser.Parse(str).GetStatement();
      ProviderFormulaContext formulaContext = new ProviderFormulaContext(this.innerConnection, sqlStatement, sourceResults.GetMetadata());
      formulaContext.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
      WrapperResultSet wrapper = new WrapperResultSet(this.innerConnection, sqlStatement, sourceResults);
      wrapper.SetFormulaBuilder(this.CreateFormulaBuilder(columns));
      wrapper.SetMetadataSource(new ColumnInfoResolver(columns));
      wrapper.SetFormulaContext(formulaContext);
      wrapper.SetUseAliases(false);
      wrapper.Prepare();
      return wrapper;
    }

    /// <summary>
    /// Returns the first column of the first row as text, or an empty string when there is no row
    /// or the value is null.
    /// </summary>
    private string ExecuteScalarString(string sql) {
      SqlStatementExecutor executor = this.CreateLogEntry(1, sql);
      EvdeFen.Sql.IResultSet resultSet = executor.ExecuteQuery2(executor.n());
      if (resultSet.Next()) {
        object value = resultSet.GetValue(0);
        if (value == null) {
          return "";
        }
        return value.ToString();
      }
      return "";
    }

    /// <summary>
    /// The allowed restriction count is the number of ColumnDefinition entries in the matching
    /// collection; for a four-column collection, five restrictions throw. A collection defined with
    /// no columns accepts only null or an empty array. The catalog and user collections fail as
    /// undefined whenever the shared list was built without relational access.
    /// </summary>
    private void ValidateRestrictions(string collectionName, string[] restrictions) {
      this.GetSchemaCollectionDefinitions();
      bool flag = false;
      int num = -1;
      foreach (TableDefinition current in AdoConnectionBase.schemaCollections) {
        if (StringUtil2.ch(current.Name, collectionName)) {
          flag = true;
          num = current.Columns.Length;
          break;
        }
      }
      if (!flag) {
        throw ErrorFactory.X(500, string.Format("The requested collection ({0}) is not defined.", collectionName));
      }
      if (restrictions != null && restrictions.Length > num) {
        throw ErrorFactory.X(500, string.Format("More restrictions were provided than the requested schema ('{0}') supports.", collectionName));
      }
    }

    /// <summary>
    /// Same restriction layout and source table as GetColumns, with the DataTypeSizing.N column
    /// set.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetViewColumns(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetViewColumns(" + this.FormatRestrictions(restrictions) + ")", 5);
      string tableName = null;
      string catalogName = null;
      string schemaName = null;
      string columnName = null;
      if (restrictions.Length < 3) {
        tableName = restrictions[0];
      } else if (restrictions.Length == 3 || restrictions.Length == 4) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        tableName = restrictions[2];
      }
      if (restrictions.Length == 4) {
        columnName = restrictions[3];
      }
      string[] array = new string[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "ColumnName" };
      string[] array2 = new string[]{catalogName, schemaName, tableName, columnName};
      return this.QuerySystemTable("sys_tablecolumns", array, array2, DataTypeSizing.N);
    }

    private EvdeFen.Sql.IResultSet GetCatalogs(string[] restrictions) {
      // Only a read access that implements IRelationalDataAccess can list catalogs; anything else
      // throws.
      EvdeFen.Sql.IRelationalDataAccess relationalDataAccess = this.DataConnection.GetReadAccess() as EvdeFen.Sql.IRelationalDataAccess;
      if (relationalDataAccess == null) {
        throw new ArgumentException("Invalid collection");
      }
      // [0] is the only filter; GetSchema2 makes sure the array is never empty.
      string vnameFilter = (restrictions.Length != 0) ? restrictions[0] : null;
      return relationalDataAccess.GetRelationalCatalogs(vnameFilter);
    }

    private EvdeFen.Sql.IResultSet GetUsers(string[] restrictions) {
      // Same requirement and single name filter as GetCatalogs.
      EvdeFen.Sql.IRelationalDataAccess relationalDataAccess = ((this.DataConnection.GetReadAccess() as EvdeFen.Sql.IRelationalDataAccess));
      if (relationalDataAccess == null) {
        throw new ArgumentException("Invalid collection");
      }
      string vnameFilter = (restrictions.Length != 0) ? restrictions[0] : null;
      return relationalDataAccess.GetRelationalUsers(vnameFilter);
    }

    /// <summary>
    /// Builds a one-row table of fixed data source settings. The quote characters come from two
    /// sys_sqlinfo queries run on each call, and the parameter marker format and the maximum
    /// parameter name length come from ConfigStore with built-in defaults (128 for the length).
    /// </summary>
    private DataTable GetDataSourceInformation() {
      this.LogMeta("ADOConnectionImpl.GetDataSourceInformation()", 5);

      DataTable dataTable = new DataTable(SchemaCollections.H);
      {
          dataTable.Columns.Add(DataSourceColumns.N, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.X, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.B, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.D, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.t, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.c, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.L, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.W, typeof(GroupByBehavior));
          dataTable.Columns.Add(DataSourceColumns.h, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.o, typeof(IdentifierCase));
          dataTable.Columns.Add(DataSourceColumns.y, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.E, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.V, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.J, typeof(int));
          dataTable.Columns.Add(DataSourceColumns.S, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.Q, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.P, typeof(IdentifierCase));
          dataTable.Columns.Add(DataSourceColumns.g, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.F, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.u, typeof(SupportedJoinOperators));
          dataTable.Columns.Add(DataSourceColumns.m, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.R, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.i, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.K, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.a, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.z, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.XN, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.XX, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.Xc, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.XL, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.XW, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.Xh, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.Xo, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.Xy, typeof(bool));
          dataTable.Columns.Add(DataSourceColumns.XE, typeof(string));
          dataTable.Columns.Add(DataSourceColumns.XV, typeof(string));
          DataRow dataRow = dataTable.NewRow();
          dataRow[DataSourceColumns.N] = "\\.";
          dataRow[DataSourceColumns.X] = this.DataSource;
          dataRow[DataSourceColumns.B] = "true";
          // Each of these two calls runs its own query through CreateLogEntry, so this collection
          // needs a working DataConnection.
          dataRow[DataSourceColumns.D] = this.GetQuoteOpenChar();
          dataRow[DataSourceColumns.t] = this.GetQuoteCloseChar();
          dataRow[DataSourceColumns.c] = this.ServerVersion;
          dataRow[DataSourceColumns.L] = this.ServerVersion;
          dataRow[DataSourceColumns.W] = "2";
          dataRow[DataSourceColumns.h] = "(^\\[\\p{Lo}\\p{Lu}\\p{Ll}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Nd}@$#_]*$)|(^\\[[^\\]\\0]|\\]\\]+\\]$)|(^\\\"[^\\\"\\0]|\\\"\\\"+\\\"$)";
          dataRow[DataSourceColumns.o] = "1";
          dataRow[DataSourceColumns.y] = "false";
          dataRow[DataSourceColumns.E] = ConfigStore.ConfigSource.GetConfigAsString(EvdeFen.Sql.DbOptions.ParameterMarkerFormat, "\u0040\u007b0\u007d");
          dataRow[DataSourceColumns.V] = "@[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
          dataRow[DataSourceColumns.J] = ConfigStore.ConfigSource.GetConfigAsInteger(EvdeFen.Sql.DbOptions.ParameterNameMaxLength, 128);
          dataRow[DataSourceColumns.S] = "^[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
          dataRow[DataSourceColumns.Q] = "(([^\\[]|\\]\\])*)";
          dataRow[DataSourceColumns.P] = "1";
          dataRow[DataSourceColumns.g] = ";";
          dataRow[DataSourceColumns.F] = "'(([^']|'')*)'";
          dataRow[DataSourceColumns.u] = SupportedJoinOperators.Inner | SupportedJoinOperators.LeftOuter | SupportedJoinOperators.RightOuter | SupportedJoinOperators.FullOuter;
          dataRow[DataSourceColumns.m] = true;
          dataRow[DataSourceColumns.R] = "\u0040";
          dataRow[DataSourceColumns.i] = true;
          dataRow[DataSourceColumns.K] = false;
          dataRow[DataSourceColumns.a] = true;
          dataRow[DataSourceColumns.z] = true;
          dataRow[DataSourceColumns.XN] = false;
          dataRow[DataSourceColumns.XX] = true;
          dataRow[DataSourceColumns.Xc] = true;
          dataRow[DataSourceColumns.XL] = "M";
          dataRow[DataSourceColumns.XW] = true;
          dataRow[DataSourceColumns.Xh] = false;
          dataRow[DataSourceColumns.Xo] = true;
          dataRow[DataSourceColumns.Xy] = true;
          dataRow[DataSourceColumns.XE] = this.DataSource;
          dataRow[DataSourceColumns.XV] = this.ServerVersion;


          // Exactly one row is added; the table has no other rows.
          dataTable.Rows.Add(dataRow);
        }
      return dataTable;
    }

    /// <summary>
    /// Built in memory from the shared collection definitions; BuildResultSet can fall back to the
    /// alternative connection, so this works before Open.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetMetadataCollections() {
      this.LogMeta("ADOConnectionImpl.GetMetadataCollection()", 5);
      return this.BuildResultSet(DataTypeSizing.dfr, this.BuildMetadataCollectionRows());
    }

    /// <summary>
    /// Also built in memory, with one row per restriction column of every defined collection.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetRestrictions() {
      this.LogMeta("ADOConnectionImpl.GetRestrictions()", 5);
      return this.BuildResultSet(DataTypeSizing.dfs, this.BuildRestrictionRows());
    }

    /// <summary>
    /// With fewer than three restrictions, [0] is the table name; otherwise only the first three
    /// entries are read, as catalog, schema and table.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetIndexes(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetIndexes(" + this.FormatRestrictions(restrictions) + ")", 5);
      string tableName = null;
      string catalogName = null;
      string schemaName = null;
      if (restrictions != null && restrictions.Length != 0) {
        string[] array = new string[restrictions.Length];
        restrictions.CopyTo(array, 0);
        if (restrictions.Length < 3) {
          tableName = array[0];
        }
        else {
          catalogName = restrictions[0];
          schemaName = restrictions[1];
          tableName = restrictions[2];
        }
      }
      string[] array2 = new string[]{"INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME"};
      string[] array3 = new string[]{catalogName, schemaName, tableName};
      // GetIndexColumns reads the same sys_indexes table with the same filters; only the
      // ColumnSpec set (DataTypeSizing.p here, M there) differs.
      return this.QuerySystemTable("sys_indexes", array2, array3, DataTypeSizing.p);
    }

    /// <summary>
    /// Same restriction handling as GetIndexes.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetIndexColumns(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetIndexColumns(" + this.FormatRestrictions(restrictions) + ")", 5);
      string tableName = null;
      string catalogName = null;
      string schemaName = null;
      if (restrictions != null && restrictions.Length != 0) {
        string[] array = new string[restrictions.Length];
        restrictions.CopyTo(array, 0);
        if (restrictions.Length < 3) {
          tableName = array[0];
        }
        else {
          catalogName = restrictions[0];
          schemaName = restrictions[1];
          tableName = restrictions[2];
        }
      }
      string[] array2 = new string[]{"INDEX_CATALOG", "INDEX_SCHEMA", "TABLE_NAME"};
      string[] array3 = new string[]{catalogName, schemaName, tableName};
      return this.QuerySystemTable("sys_indexes", array2, array3, DataTypeSizing.M);
    }

    /// <summary>
    /// With fewer than three restrictions, [0] is a constraint name, not a table name. Three give
    /// catalog, schema and table; four add the constraint name. The foreign key type filter is
    /// always present, so with {"main", null, "orders"} the query tests catalog, table and
    /// ForeignKeyType together.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetForeignKeys(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetForeignKeys(" + this.FormatRestrictions(restrictions) + ")", 5);
      string tableName = null;
      string catalogName = null;
      string schemaName = null;
      string constraintName = null;
      if (restrictions.Length < 3) {
        constraintName = restrictions[0];
      } else if (restrictions.Length == 3) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        tableName = restrictions[2];
      } else if (restrictions.Length == 4) {
        catalogName = restrictions[0];
        schemaName = restrictions[1];
        tableName = restrictions[2];
        constraintName = restrictions[3];
      }
      string[] array = new string[]{"TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "CONSTRAINT_NAME", "ForeignKeyType"};
      // This fixed value goes through the same LIKE test as the user-supplied ones.
      string[] array2 = new string[]{catalogName, schemaName, tableName, constraintName, "FOREIGNKEY_TYPE_IMPORT"};
      return this.QuerySystemTable("sys_foreignkeys", array, array2, DataTypeSizing.dfq);
    }

    /// <summary>
    /// Builds the rows once into the static cache; later calls, from any instance, reuse them. The
    /// type codes come from the connection's data type extension, or from DataTypeSizing.It() when
    /// there is none. Building the cache needs innerConnection, but a filled cache does not.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetDataTypes() {
      this.LogMeta("ADOConnectionImpl.GetDataTypes()", 5);
      if (AdoConnectionBase.dataTypeRows == null) {
        ObjectList rows = new ObjectList();
        EvdeFen.Sql.IDataTypeExtension dataTypeExtension = this.innerConnection.GetDataTypeExtension();
        int[] array;
        if (dataTypeExtension != null) {
          EvdeFen.Sql.DataTypeInfo[] supportedDataTypes = dataTypeExtension.GetSupportedDataTypes();
          array = new int[supportedDataTypes.Length];
          for (int i = 0; i < supportedDataTypes.Length; i++) {
            array[i] = supportedDataTypes[i].DataType;
          }
        }
        else {
          array = DataTypeSizing.It();
        }
        foreach (int dataType in array) {
          // One row per type code, in the order the codes were listed.
          rows.Add(this.BuildDataTypeRow(dataType));
        }
        AdoConnectionBase.dataTypeRows = rows;
      }
      return this.BuildResultSet(DataTypeSizing.F, AdoConnectionBase.dataTypeRows);
    }

    /// <summary>
    /// Splits the connection's comma-separated keyword string into one single-column row per word,
    /// dropping empty entries. Example: "SELECT,,FROM" gives two rows. With no inner connection the
    /// result is empty.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetReservedWords() {
      this.LogMeta("ADOConnectionImpl.GetReservedWords()", 5);
      if (this.innerConnection == null) {
        return this.BuildResultSet(DataTypeSizing.t, new ObjectList());
      }
      string[] array = this.innerConnection.GetSqlKeywords().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      ObjectList rows = new ObjectList();
      string[] array2 = array;
      for (int i = 0; i < array2.Length; i++) {
        string word = array2[i];
        ObjectList row = new ObjectList();
        row.Add(word);
        rows.Add(row);
      }
      return this.BuildResultSet(DataTypeSizing.t, rows);
    }

    /// <summary>
    /// [0] picks the platform, "ado" when absent; the value is bound as a parameter. A second
    /// restriction for which StringUtil2.cS returns true also includes non-visible properties;
    /// otherwise only visible ones are returned. The raw statement result is returned without a
    /// ColumnSpec wrapper.
    /// </summary>
    private EvdeFen.Sql.IResultSet GetConnectionProperties(string[] restrictions) {
      this.LogMeta("ADOConnectionImpl.GetConnectionProperties(" + this.FormatRestrictions(restrictions) + ")", 5);
      string text = (restrictions.Length >= 1) ? restrictions[0] : null;
      if (text == null) {
        text = "ado";
      }
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("SELECT * FROM ").Append("sys_connection_props");
      stringBuilder.Append(" WHERE platform = @platform ");
      if (restrictions.Length >= 2 && StringUtil2.cS(restrictions[1], false)) {
        stringBuilder.Append(" AND visible in (true, false) ");
      }
      else {
        stringBuilder.Append(" AND visible in (true) ");
      }
      string text2 = stringBuilder.ToString();
      EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
      parameters.Add(new EvdeFen.Sql.QueryParameter("platform", text));
      MetadataStatement statement = new MetadataStatement(false);
      statement.Initialize(this.DataConnection);
      statement.SetParser(SqlParser.Parse(text2));
      statement.SetCommandTimeout(1);
      statement.RefreshTable();
      return statement.ExecuteQuery2(parameters);
    }

    private string GetQuoteOpenChar() {
      return this.ExecuteScalarString("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
    }

    private string GetQuoteCloseChar() {
      return this.ExecuteScalarString("SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_CLOSE_CHAR'");
    }

    /// <summary>
    /// Builds a dummy SELECT over TABLE_EMPTY naming every ColumnSpec, plus one MetaInfo per
    /// column, then projects the given rows through it. Each item in values must be an ObjectList,
    /// or the cast throws.
    /// </summary>
    private EvdeFen.Sql.IResultSet BuildResultSet(ColumnSpec[] columns, ObjectList values) {
      try {
        EvdeFen.Sql.MetaInfo[] array = new EvdeFen.Sql.MetaInfo[columns.Length];
        string text = "SELECT ";
        for (int i = 0; i < columns.Length; i++) {
          if (i > 0) {
            text += ", ";
          }
          text += columns[i].Name;
          array[i] = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", columns[i].Name, columns[i].Name, columns[i].Scale, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }
        text += " FROM TABLE_EMPTY";
        SqlParser sqlParser = SqlParser.Parse(text);
        TypedList<ObjectList> rows = new TypedList<ObjectList>();
        foreach (object item in values) {
          rows.Add((ObjectList)item);
        }
        // Before Open, or after Close, the alternative connection stands in, so in-memory
        // collections still work.
        DefaultConnectionHolder connection = this.innerConnection;
        if (connection == null)
        {
            connection = GetAlternativeConnection();
        }
        return (
              new ResultSetBuilder(connection, null).ApplyProjection(array, rows).ApplyJoinOrder(this.CreateFormulaBuilder(columns), new ColumnInfoResolver(columns), sqlParser.GetStatement(), true).GetResultSet());
      } catch (Exception ex) {
        // Any failure while building, including a bad row cast, leaves through ErrorFactory.s.
        throw ErrorFactory.s(ex);
      }
    }

    private ObjectList ToObjectList(string[] values) {
      ObjectList list = new ObjectList();
      for (int i = 0; i < values.Length; i++) {
        list.Add(values[i]);
      }
      return list;
    }

    /// <summary>
    /// Joins one entry per ColumnSpec with commas. A spec with a Formula becomes "Comment() as
    /// Name", calling a function named by its Comment; any other spec becomes "Alias as Name".
    /// Example: Alias "TABLE_NAME", Name "TableName" gives "TABLE_NAME as TableName".
    /// </summary>
    private string BuildSelectList(ColumnSpec[] columns) {
      StringBuilder stringBuilder = new StringBuilder();
      ColumnSpec[] array = columns;
      for (int i = 0; i < array.Length; i++) {
        ColumnSpec column = array[i];
        if (stringBuilder.Length != 0) {
          stringBuilder.Append(",");
        }
        if (column.Formula != null) {
          stringBuilder.Append(column.Comment + "() as " + column.Name);
        }
        else {
          stringBuilder.Append(column.Alias + " as " + column.Name);
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// For each name, gives the index of the matching ColumnSpec, or -1. Every column is checked,
    /// so if several match, the last one wins.
    /// </summary>
    private int[] MapColumnIndexes(ColumnSpec[] columns, string[] names) {
      int[] array = new int[names.Length];
      for (int i = 0; i < names.Length; i++) {
        array[i] = -1;
        for (int j = 0; j < columns.Length; j++) {
          if (StringUtil2.ch(names[i], columns[j].Name)) {
            array[i] = j;
          }
        }
      }
      return array;
    }

    /// <summary>
    /// Builds text for log lines only: {"a", null} becomes 'a',null. The array must not be null.
    /// </summary>
    private string FormatRestrictions(string[] restrictions) {
      StringBuilder stringBuilder = new StringBuilder();
      string[] array = restrictions;
      for (int i = 0; i < array.Length; i++) {
        string str = array[i];
        if (stringBuilder.Length != 0) {
          stringBuilder.Append(",");
        }
        stringBuilder.Append((str == null) ? "null" : ("'" + str + "'"));
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Builds one positional row of 22 cells that BuildResultSet reads against DataTypeSizing.F.
    /// Flag cells from bool.ToString read "True" or "False", while the fixed cells read "TRUE".
    /// Example: for int the four computed flags are True, True, True, False and both quote cells
    /// are null; for string they are False, True, True, False with "'" as both quote cells.
    /// </summary>
    private ObjectList BuildDataTypeRow(int dataType) {
      Type type = DataTypeSizing.gh(dataType);
      ObjectList row = new ObjectList();
      row.Add(DataTypeSizing.gp(dataType));
      row.Add(dataType);
      row.Add(null);
      row.Add(null);
      row.Add(null);
      row.Add(type.ToString());
      row.Add(null);
      row.Add("TRUE");
      row.Add(null);
      row.Add(null);
      // These computed cells test the Type returned by DataTypeSizing.gh: not string, primitive or
      // string, not object, and one of the four unsigned types.
      row.Add(((type != typeof(string)).ToString()) ?? "");
      row.Add(null);
      row.Add(((type.GetTypeInfo().IsPrimitive || type == typeof(string)).ToString()) ?? "");
      row.Add(null);
      row.Add("TRUE");
      row.Add(((type != typeof(object)).ToString()) ?? "");
      row.Add(null);
      row.Add(((type == typeof(byte) || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)).ToString()) ?? "");
      // Only text, date-time, time-span and Guid values get literal quote cells.
      if (type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)) {
        row.Add("'");
        row.Add("'");
      } else {
        row.Add(null);
        row.Add(null);
      }
      row.Add(null);
      row.Add(null);
      return row;
    }

    /// <summary>
    /// Built once and shared by every instance. Catalogs and users are only added when the first
    /// caller with an open connection had relational access, and later instances see that same
    /// list. A list built before Open is rebuilt on later calls until one is made with a connection.
    /// </summary>
    private ObjectList GetSchemaCollectionDefinitions() {
      // The list is rebuilt while it is missing or was built without a connection; once one is
      // built with a connection, it is kept for every instance.
      if (AdoConnectionBase.schemaCollections == null || !AdoConnectionBase.schemaCollectionsFromConnection) {
        ObjectList definitions = new ObjectList();
        TableDefinition newItem = new TableDefinition(SchemaCollections.H, new ColumnDefinition[0]);
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.d, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("TableType", 3)
            }, 3);
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.O, new ColumnDefinition[0]);
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.L, new ColumnDefinition[0]);
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.y, new ColumnDefinition[] {
                new ColumnDefinition("Target", 0),
                new ColumnDefinition("IncludeInVisible", 1)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.M, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("Column", 3)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.I, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("TableType", 3)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.b, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("Column", 3)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.v, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Name", 2),
                new ColumnDefinition("RoutineType", 3)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.E, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Name", 2),
                new ColumnDefinition("ParameterName", 3)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.q, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("Name", 3)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.W, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("TableUniqueKey", 3),
                new ColumnDefinition("Name", 4)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.k, new ColumnDefinition[] {
                new ColumnDefinition("Catalog", 0),
                new ColumnDefinition("Schema", 1),
                new ColumnDefinition("Table", 2),
                new ColumnDefinition("TableForeignKey", 3),
                new ColumnDefinition("ColumnName", 4)
            });
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.N, new ColumnDefinition[0]);
        definitions.Add(newItem);
        newItem = new TableDefinition(SchemaCollections.j, new ColumnDefinition[0]);
        definitions.Add(newItem);
        // Without these two entries, ValidateRestrictions rejects the catalog and user collection
        // names, so GetCatalogs and GetUsers can only be reached on a relational source.
        if (this.innerConnection != null && this.innerConnection.GetReadAccess() is EvdeFen.Sql.IRelationalDataAccess) {
          newItem = new TableDefinition(SchemaCollections.a, new ColumnDefinition[] {
                        new ColumnDefinition("Name", 0)
                    });
          definitions.Add(newItem);
          newItem = new TableDefinition(SchemaCollections.T, new ColumnDefinition[] {
                        new ColumnDefinition("Name", 0)
                    });
          definitions.Add(newItem);
        }
        AdoConnectionBase.schemaCollections = definitions;
        // Set from this instance, so a list built before Open leaves the flag false and the next
        // call rebuilds it.
        AdoConnectionBase.schemaCollectionsFromConnection = this.innerConnection != null;
      }
      return AdoConnectionBase.schemaCollections;
    }

    /// <summary>
    /// One row per collection definition: its name, then its ColumnCount written as text twice.
    /// Example: a count of 4 gives {name, "4", "4"}.
    /// </summary>
    private ObjectList BuildMetadataCollectionRows() {
      this.GetSchemaCollectionDefinitions();
      ObjectList rows = new ObjectList();
      foreach (TableDefinition definition in AdoConnectionBase.schemaCollections) {
        rows.Add(this.ToObjectList(new string[] {
                    definition.Name,
                    definition.ColumnCount + "",
                    definition.ColumnCount + ""
                }));
      }
      return rows;
    }

    /// <summary>
    /// One row per restriction column: collection name, column name, Extra and TypeCode as text.
    /// Collections with no columns add no rows.
    /// </summary>
    private ObjectList BuildRestrictionRows() {
      this.GetSchemaCollectionDefinitions();
      ObjectList rows = new ObjectList();
      foreach (TableDefinition definition in AdoConnectionBase.schemaCollections) {
        foreach (ColumnDefinition column in definition.Columns) {
          rows.Add(this.ToObjectList(new string[] {
                        definition.Name,
                        column.Name,
                        column.Extra,
                        column.TypeCode + ""
                    }));
        }
      }
      return rows;
    }

    /// <summary>
    /// Returns a new FormulaProvider as soon as any column has a Formula, and null when none does;
    /// callers pass that null into the wrapper unchanged.
    /// </summary>
    private FormulaBuilder2 CreateFormulaBuilder(ColumnSpec[] columns) {
      FormulaProvider res = null;
      for (int i = 0; i < columns.Length; i++) {
        if (columns[i].Formula != null && res == null) {
          return new FormulaProvider();
        }
      }
      return res;
    }

    /// <summary>
    /// Returns the first index whose alias matches the name. When StringUtil2.ge holds for the
    /// alias, the column name is compared instead. It returns -1 for a null array or no match.
    /// </summary>
    private int FindColumnIndex(EvdeFen.Sql.ColumnInfo[] columns, string name) {
      if (columns == null) {
        return -1;
      }
      for (int i = 0; i < columns.Length; i++) {
        EvdeFen.Sql.ColumnInfo columnInfo = columns[i];
        if (StringUtil2.ge(columnInfo.GetColumnAlias())) {
          if (StringUtil2.ch(columnInfo.GetColumnName(), name)) {
            return i;
          }
        }
        else {
          if (StringUtil2.ch(columnInfo.GetColumnAlias(), name)) {
            return i;
          }
        }
      }
      return -1;
    }

    #region Internal members
    /// <summary>
    /// Forwards to logSink with the level and message; does nothing when no sink is set.
    /// </summary>
    void IValueWriter.WriteValue(string message, int level) {
      if (this.logSink != null) {
        this.logSink(this, new ValueEventArgs(level, message));
      }
    }

    /// <summary>
    /// DynamicInvoke accepts any delegate type taking (object, TransformEventArgs). A delegate with
    /// another signature fails only when the event fires, and an exception thrown by the handler
    /// arrives wrapped in TargetInvocationException.
    /// </summary>
    void ITransformListener.OnTransform(EvdeFen.Sql.TransformEventArgs e) {
              if (transformHandler != null)
              {
                transformHandler.DynamicInvoke(new object[]
                {
              this,
              e
                });
              }
            }
#endregion

#region ADO API implementation

    /// <summary>
    /// Created once per instance and reused until Close. Unless StringUtil2.ge holds for
    /// connectionString, every entry QueryRewriter.e produces from it is stored on the holder as a
    /// property.
    /// </summary>
    private DefaultConnectionHolder GetAlternativeConnection() {
      if (this.alternativeConnection == null) {
        this.alternativeConnection = new DefaultConnectionHolder("ADO Alternative");
        if (!StringUtil2.ge(this.connectionString)) {
          SynchronizedHashtable properties = QueryRewriter.e(this.connectionString);
          ItemEnumerator enumerator = properties.GetKeyReader();
          while (enumerator.lA()) {
            string text = (string)enumerator.lV();
            object value = properties.GetValue(text);
            this.alternativeConnection.StoreProperty(text, value);
          }
        }
      }
      return this.alternativeConnection;
    }

    #endregion
    /// <summary>
    /// Does nothing until Open sets innerConnection; every caller in this class passes level 5.
    /// </summary>
    private void LogMeta(string message, int level) {
      if (this.innerConnection != null) {
        this.innerConnection.WriteMetaLog(message, level);
      }
    }

    /* Establish a connection to the EvdeFen-Driver-based data source. */
    public override void Open() {
      //Load any connection string-specified config into the private property bag.
      if (this.innerConnection != null) {
        // This only runs when innerConnection is still set from an earlier Open; on a first Open
        // it is null, and only the delegates below are added.
        ItemEnumerator enumerator = this.innerConnection.Properties.f();
        while (enumerator.lA()) {
          string key = (string)enumerator.lV();
          this.connectionOptions.Put(key, this.innerConnection.Properties.T(key));
        }
      }

      if (this.logSink != null) {
        this.connectionOptions.Put("_logsinkevent", this.logSink);
      }
      if (this.customLog != null) {
        this.connectionOptions.Put("CustomizedLog", this.customLog);
      }

      // The holder returned by the pool becomes innerConnection, which every later schema call and
      // Close use.
      this.innerConnection = (DefaultConnectionHolder)ConnectionPoolManager.f().Acquire(ConnectionDefaults.elq, this.connectionString, this.connectionOptions);
      if (this.transformHandler != null) {
        // Done after acquiring, and only when a transform handler exists.
        this.innerConnection.SetSessionState(this);
      }
      if (this.innerConnection.v() != null) {
        this.innerConnection.v().f(this.ConnString);
      }
    }

    /* Close the current connection. */
    public override void Close() {
      // Dropping the alternative holder makes the next BuildResultSet without a connection rebuild
      // it from connectionString.
      if (this.alternativeConnection != null) {
        this.alternativeConnection = null;
      }
      if (this.innerConnection != null) {
        // Released to the pool before the reference is cleared; afterwards LogMeta does nothing
        // and BuildResultSet falls back to the alternative holder.
        ConnectionPoolManager.f().ReleaseConn(this.innerConnection);
        this.innerConnection = null;
      }
    }

    /// <summary>
    /// Commits pending changes on the inner connection. State must be Open; that error, and any
    /// error from the commit, leave through ErrorFactory.s.
    /// </summary>
    public virtual void ExecuteCommand() {
      try {
        if (this.State != ConnectionState.Open) {
          throw ErrorFactory.X(201, ErrorFactory.X("Cannot execute a command on a closed connection."));
        }
        this.innerConnection.CommitChanges();
      } catch (Exception exception) {
        throw ErrorFactory.s(exception);
      }
    }

    /// <summary>
    /// Rolls back pending changes on the inner connection, with the same Open requirement and error
    /// wrapping as ExecuteCommand.
    /// </summary>
    public virtual void ExecuteStatement() {
      try {
        if (this.State != ConnectionState.Open) {
          throw ErrorFactory.X(201, ErrorFactory.X("Cannot execute a command on a closed connection."));
        }
        this.innerConnection.RollbackChanges();
      } catch (Exception exception) {
        throw ErrorFactory.s(exception);
      }
    }

    /* Enforce that the connection string cannot be changed while the service instance is open. */
    internal void ValidateConnectionStringModifiable() {
      // Only an open inner connection blocks the change; after Close innerConnection is null, so
      // changes are allowed again.
      if (this.innerConnection != null && ((ProviderConnection2)this.innerConnection).IsOpen()) {
        throw ErrorFactory.X(200, ErrorFactory2.b("The connection string cannot be modified after the connection has been opened."));
      }
    }

    /* Test the connection with the current connection properties. */
    internal void TestConnection2() {
      // Fails unless the inner connection exists and reports itself open; only then is
      // VerifyConnection called.
      if (this.innerConnection == null || !((ProviderConnection2)this.innerConnection).IsOpen()) {
        throw ErrorFactory.X(201, ErrorFactory.X("A connection must be opened before it can be tested."));
      }
      ((ProviderConnection2)this.innerConnection).VerifyConnection();
    }

    /// <summary>
    /// Reads when the entry has no value and writes otherwise; a write always returns an empty
    /// string. Timeout reads and writes DataConnection's timeout, FlatProcedureResults maps to its
    /// suppression flag as "True" or "False", and any other name is stored in propertyCache.
    /// Example: writing Foo = 1 and then reading Foo returns "1"; reading a name never written
    /// returns "".
    /// </summary>
    internal string GetSetConnectionProperty(ConfigEntry entry) {
      if (entry.NameEquals("Timeout")) {
        if (entry.HasNoValue()) {
          return StringUtil2.gN(this.DataConnection.GetTimeoutSeconds());
        }
        this.DataConnection.SetConnectionProperty("Timeout", entry.GetRawValue());
      }
      else if (entry.NameEquals("FlatProcedureResults")) {
        if (entry.HasNoValue()) {
          if (!this.DataConnection.IsSuppressed()) {
            return "False".ToString();
          }
          return "True".ToString();
        }
        this.DataConnection.SetSuppressed(entry.GetBoolValue());
      }
      else {
        // Names are keyed by StringUtil2.gx, so two spellings that give the same gx result share
        // one entry.
        string key = StringUtil2.gx(entry.GetName());
        if (this.propertyCache.ContainsKey(key)) {
          if (entry.HasNoValue()) {
            return (string)this.propertyCache[key];
          }
          this.propertyCache[key] = entry.GetValue();
        }
        else if (!entry.HasNoValue()) {
          this.propertyCache.Add(key, entry.GetValue());
        }
      }
      return "";
    }

    /// <summary>
    /// Builds a statement executor through the cached parser factory on DataConnection;
    /// ExecuteScalarString passes kind 1.
    /// </summary>
    internal SqlStatementExecutor CreateLogEntry(int kind, string sql) {
      return this.GetMetadataProvider().CreateExpression(this.DataConnection, kind, sql);
    }

    internal IParserFactory GetMetadataProvider() {
      // Fetched once; later calls return the same factory even after Close and a new Open.
      if (this.parserFactory == null) {
        this.parserFactory = this.DataConnection.GetParserFactory();
      }
      return this.parserFactory;
    }

    internal ProviderConnection2 GetDataConnectionInternal() {
      return this.DataConnection;
    }

    /// <summary>
    /// Empty here; no member in this class calls it.
    /// </summary>
    internal virtual void Initialize() {
    }
  }
}
