/*
 * Runs the GetData procedure and the JSON query execution behind it, choosing a legacy or a
 * current path from BackwardsCompatibilityMode. Both paths look for a saved iterator in the
 * context's state store under "JSON-" plus the connection key. If one exists and the call is not
 * direct, they push the next page of rows and stop. Otherwise they set WorkItem attributes such as
 * pushrowsnext, repeatelement and table paths, and hand the work to a get operation, a stored
 * procedure run or a table query, with this object as the callback. FireItem then pushes each row,
 * and affectedRowsHandled controls when an @affectedrows value of 1 is added.
 */
using System;

using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient {
  /// <summary>
  /// Implements a procedure called GetData.
  /// </summary>
  internal class JsonGetOperation3 : JsonProviderBase, MIRORELOperation, MIRORELCallback
  {
    /// <summary>
    /// Starts false. The table-query branches set it to true for any statement except INSERT,
    /// UPDATE, UPSERT and DELETE, and FireItem sets it to true after handling the first item.
    /// </summary>
    bool affectedRowsHandled = false;

    public String Info()
    {
      return "";
    }

    /// <summary>
    /// Entry point; chooses the backwards-compatible or the current execution.
    /// </summary>
    public void Exec(MIRORELContext ctx)
    {
      Initialize(ctx);
      if (StringUtil2.kd(WorkItem.GetAttr("BackwardsCompatibilityMode"), false)) {
        ExecuteLegacy(ctx);
        return;
      }
      this.ExecuteSelect(ctx);
    }

    /// <summary>
    /// Backwards-compatible
    /// </summary>
    public void ExecuteLegacy(MIRORELContext ctx)
    {
      // The id ties a paged iterator to this connection, so a later call on the same connection
      // finds the saved state again.
      String iteratorId = "JSON-" + ProviderUtilities.GetConnectionKey(ctx, WorkItem);
      WorkItem.SetAttr("iteratorid", iteratorId);

      // isSelect is true only when a query exists and is neither SELECT, SELECTINTO nor a stored
      // procedure. It is the fallback value passed along with enablepaging.
      bool isSelect = Query != null &&
          Query.GetStatementType() != StatementType.SELECT &&
          Query.GetStatementType() != StatementType.SELECTINTO &&
          !Query.IsStoredProcedure();
      IsDirectCall = StringUtil2.kd(WorkItem.GetAttr("enablepaging"), isSelect);
      IteratorHolder state = (IteratorHolder)((StateStore2)ctx.GetObject("statestore")).nmz(iteratorId);

      // Resumes paging from the saved iterator, pushing rows with pagesize (fallback 1000). When
      // the iterator has no rows left, execution falls out of the method without starting a new
      // fetch.
      if (state != null && state.Iterator != null && !IsDirectCall) {
        this.Iterator = state.Iterator;
        if (this.Iterator.HasNext()) {
          this.PushRows(WorkItem, StringUtil2.kW(WorkItem.GetAttr("pagesize"), 1000));
          return;
        }
      } else {
        // Fresh run: these attributes prepare the callee. getallrepeatelementtags keeps any caller
        // value and otherwise uses FALSE.
        WorkItem.SetAttr("usevectoritems", "TRUE");
        WorkItem.SetAttr("getallrepeatelementtags", StringUtil2.kq(WorkItem.GetAttr("getallrepeatelementtags"), "FALSE"));
        if (IsDirectCall) {
          // Direct calls set pushrowsnext to FALSE, and calls meant for paging set it to TRUE.
          WorkItem.SetAttr("pushrowsnext", "FALSE");
        } else {
          WorkItem.SetAttr("pushrowsnext", "TRUE");
        }

        // indexxpathnodes, with true as its fallback, becomes the TRUE or FALSE value of
        // indexparentnodes.
        if (StringUtil2.kd(WorkItem.GetAttr("indexxpathnodes"), true)) {
          WorkItem.SetAttr("indexparentnodes", "TRUE");
        } else {
          WorkItem.SetAttr("indexparentnodes", "FALSE");
        }

        if (WorkItem.GetAttrCount("repeatelement") > 0) {
          ItemList<String> repeatElementVector = new ItemList<String>();

          int repeatElementCount = WorkItem.GetAttrCount("repeatelement");
          bool artificiallyAdjusted = false;
          for (int i = 0; i < repeatElementCount; i++) {
            // An entry containing ';' after its first character is replaced by the pieces
            // StringUtil2.EY returns for it, while other entries are kept whole. Example: two
            // entries where only the first yields two pieces give three values.
            if (StringUtil2.kq(WorkItem.GetAttr("repeatelement", i), "").IndexOf(';') > 0) {
              foreach (String repeatElement in StringUtil2.EY(WorkItem.GetAttr("repeatelement", i), true, ";")) {
                repeatElementVector.Add(repeatElement);
              }
              artificiallyAdjusted = true;
            } else {
              repeatElementVector.Add(WorkItem.GetAttr("repeatelement", i));
            }
          }

          // Once any entry has been expanded, all repeatelement values are cleared and rewritten
          // at indices 0 to n-1. Expanded and untouched entries keep their order. Without
          // expansion the attributes are left as they were.
          if (artificiallyAdjusted) {
            WorkItem.ClearAttrs("repeatelement");
            for (int i = 0; i < repeatElementVector.yC(); i++) {
              WorkItem.SetAttr("repeatelement", repeatElementVector.bf(i), i);
            }
          }
          repeatElementVector.Clear();
        } else if (!StringUtil2.Tk(WorkItem.GetAttr("jsonpath"))) {
          int count = 0;
          foreach (String path in StringUtil2.EY(WorkItem.GetAttr("jsonpath"), true, ";")) {
            WorkItem.SetAttr("repeatelement", path, count);
            count++;
          }
        }

        if (Query == null) {
          Context.Call(new JsonGetOperation(), WorkItem, this);
        } else if (Query.IsStoredProcedure()) {
          /* Call proc */
          this.RunDocumentQuery(Context, getResultSetColumns(), WorkItem, this);
        } else {
          SqlTable table = Query.GetStatement().GetTable();
          String tn = table.GetName();
          // A local-path URI is swapped for the target URI PathResolver gives for the table name.
          // An empty result keeps the original URI.
          if (PathResolver.IsLocalPath(WorkItem.GetAttr("uri"))) {
            String rest = PathResolver.GetTargetUri(Context, tn);
            if (!StringUtil2.Tk(rest)) {
              WorkItem.SetAttr("uri", rest);
            }
          }
          WorkItem.SetAttr("query:table", table.GetName());

          bool isCall =
              Query.GetStatementType() == StatementType.INSERT ||
              Query.GetStatementType() == StatementType.UPDATE ||
              Query.GetStatementType() == StatementType.UPSERT ||
              Query.GetStatementType() == StatementType.DELETE;
          // For write statements the flag stays false, so FireItem or the check after the run adds
          // @affectedrows. If the run fires no items, a single item with @affectedrows 1 is still
          // pushed.
          this.affectedRowsHandled = !isCall;
          ColumnInfo[] cols = ProviderUtilities.FetchColumns(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());
          this.RunDocumentQuery(Context, new JsonRowSource(cols), WorkItem, this);
          if (!this.affectedRowsHandled) {
            Context.SetOutput("@affectedrows", "1");
            Context.PushItem();
          }
        }
      }
    }

    /// <summary>
    /// Executes the GetData Procedure
    /// </summary>
    public void ExecuteSelect(MIRORELContext ctx)
    {
      String iteratorId = "JSON-" + ProviderUtilities.GetConnectionKey(ctx, WorkItem);
      WorkItem.SetAttr("iteratorid", iteratorId);

      bool isSelect = Query != null &&
          Query.GetStatementType() != StatementType.SELECT &&
          Query.GetStatementType() != StatementType.SELECTINTO &&
          !Query.IsStoredProcedure();
      IsDirectCall = StringUtil2.kd(WorkItem.GetAttr("enablepaging"), isSelect);
      // Follows the same iterator and direct-call rules as ExecuteLegacy. When the iterator has no
      // rows left, results saved under "getop" are written as error rows.
      StateStore2 stateStore = (StateStore2)ctx.GetObject("statestore");
      IteratorHolder state = (IteratorHolder)stateStore.nmz(iteratorId);
      if (state != null && state.Iterator != null && !IsDirectCall) {
        this.Iterator = state.Iterator;
        if (this.Iterator.HasNext()) {
          this.PushRows(WorkItem, StringUtil2.kW(WorkItem.GetAttr("pagesize"), 1000));
          return;
        }
        ReleaseGuard goLimitInputProcessor = (ReleaseGuard)stateStore.nmz("getop");
        if (goLimitInputProcessor != null && goLimitInputProcessor.Results != null) {
          WriteErrorRows(goLimitInputProcessor.Results);
          return;
        }
      } else {
        if (IsDirectCall) {
          WorkItem.SetAttr("pushrowsnext", "FALSE");
        } else {
          WorkItem.SetAttr("pushrowsnext", "TRUE");
        
          // Only in non-direct runs, and only when ResolveUris returns true, are errors pushed
          // into the result set.
          if (ResolveUris(Context, WorkItem)) {
            WorkItem.SetAttr("pusherrorsinresultset", "TRUE");
          }
        }

        if (Query == null) {
          JsonGetOperation2 p = new JsonGetOperation2();
          // The Uris list produced by ResolveUris is handed to the get operation before it runs.
          p.SetUris(Uris);
          Context.Call(p, WorkItem, this);
        } else if (Query.IsStoredProcedure()) {
          /* Call proc */
          if (WorkItem.GetAttrCount("repeatelement") == 0 && !StringUtil2.Tk(WorkItem.GetAttr("jsonpath"))) {
            int count = 0;
            foreach (String path in StringUtil2.EY(WorkItem.GetAttr("jsonpath"), true, ";")) {
              WorkItem.SetAttr("repeatelement", path, count);
              count++;
            }
          }
          this.RunSimpleQuery(Context, this.getResultSetColumns(), WorkItem, this);
        } else {
          /* Table call */
          SqlTable table = Query.GetStatement().GetTable();
          WorkItem.SetAttr("query:table", table.GetName());

          TableInfo ti = null;

          // A failed metadata lookup is tolerated and leaves ti null, except in JSONROWS format,
          // where the exception is rethrown wrapped in TimeParseException.
          try {
            ti = ProviderUtilities.GetContextTables(ctx, table.GetName(), true);
          } catch (Exception e) {
            if (StringUtil2.kq(WorkItem.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS")) {
              throw new TimeParseException(e);
            }
            ti = null;
          }

          String dataModel;
          bool vertical;
          // The procedure's datamodel attribute takes precedence over the connection's DataModel
          // property, and DOCUMENT is the final fallback. Only RELATIONAL, in any case, selects
          // the vertical branch.
          if (!StringUtil2.Tk(WorkItem.GetAttr("datamodel"))) {
            dataModel = StringUtil2.kq(WorkItem.GetAttr("datamodel"), "DOCUMENT");
            vertical = dataModel.ToUpper().Equals("RELATIONAL");
          } else {
            dataModel = StringUtil2.kq(this.Connection.GetConnectionProperty("DataModel"), "DOCUMENT");
            vertical = dataModel.ToUpper().Equals("RELATIONAL");
          }

          String jobId = JsonProviderBase.GetTableName2(WorkItem, null);

          // JSONROWS reads its four paths from the table metadata first.
          if (StringUtil2.kq(WorkItem.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS")) {
            WorkItem.SetAttr("columnspath", ti.GetExtraInfo("columnspath"));
            WorkItem.SetAttr("columnnamepath", ti.GetExtraInfo("columnnamepath"));
            WorkItem.SetAttr("rowspath", ti.GetExtraInfo("rowspath"));
            WorkItem.SetAttr("rowvaluepath", ti.GetExtraInfo("rowvaluepath"));

            if (StringUtil2.Tk(WorkItem.GetAttr("columnspath"))) {
              /* The paths may be given in the JSONPath with column:, columnname:, row: or rowvalue: prefixes. */
              String[] jsonPathList = StringUtil2.EY(WorkItem.GetAttr("jsonpath"), true, ";");
              if (jsonPathList != null) {
                // Each JSONPath piece is routed by prefix, and 7, 11, 4 and 9 are the lengths of
                // "column:", "columnname:", "row:" and "rowvalue:". An unprefixed piece becomes
                // rowspath, and a later piece overwrites an earlier one for the same path.
                // "columnname:" never matches "column:" because they differ at the seventh
                // character.
                foreach (String jsonPath in jsonPathList) {
                  if (jsonPath.StartsWith("column:")) {
                    WorkItem.SetAttr("columnspath", StringHelper.S(jsonPath, 7));
                  } else if (jsonPath.StartsWith("columnname:")) {
                    WorkItem.SetAttr("columnnamepath", StringHelper.S(jsonPath, 11));
                  } else if (jsonPath.StartsWith("row:")) {
                    WorkItem.SetAttr("rowspath", StringHelper.S(jsonPath, 4));
                  } else if (jsonPath.StartsWith("rowvalue:")) {
                    WorkItem.SetAttr("rowvaluepath", StringHelper.S(jsonPath, 9));
                  } else {
                    WorkItem.SetAttr("rowspath", jsonPath);
                  }
                }
              }
            }
          } else if (vertical) {
            /* Vertical scenario */
            String noPrefixTableName = "";
            String noPrefixTableNameStatement = "";
            String noSuffixTableName = "";
            String verticalPrefix = "";
            // Worked example for a.b.c: dot=3 and dot1=1, giving suffix c, prefix a, statement b.c
            // and verticalPrefix b. For a.c both dots equal 1, so verticalPrefix stays empty. A
            // name without a dot leaves all four strings empty.
            int dot = table.GetName().LastIndexOf('.');
            if (dot > 0) {
              noSuffixTableName = table.GetName().Substring(dot + 1);
              int dot1 = table.GetName().IndexOf('.');
              noPrefixTableName = table.GetName().Substring(0, dot1);
              noPrefixTableNameStatement = table.GetName().Substring(dot1 + 1);
              verticalPrefix = "";
              if (dot1 < dot) {
                verticalPrefix = table.GetName().Substring(dot1 + 1, dot - dot1 - 1);
              }
            }
            String jsonPath = null;
            String parentTableName = null;
            String parentTablePath = null;
            try {
              if (!StringUtil2.Tk(noSuffixTableName)) {
                ti = ProviderUtilities.GetContextTables(ctx, noSuffixTableName, false);
              }
              jsonPath = ti.GetExtraInfo("jsonpath");
              parentTableName = ti.GetExtraInfo("parenttablename");
              parentTablePath = ti.GetExtraInfo("parenttablepath");
              // When the stored JSONPath already ends with the suffix table name, the prefix is
              // cleared and the table is handled by the else branch below instead of the upline
              // lookup.
              if (jsonPath != null && !StringUtil2.Tk(noSuffixTableName) && jsonPath.EndsWith(noSuffixTableName)) {
                /* Otherwise we did a vertical push below the JSONPath: */
                noPrefixTableName = "";
                noPrefixTableNameStatement = "";
              }
            } catch (Exception) {}

            // With a prefix but no JSONPath yet, the prefix table's metadata is tried, then the
            // JSONPath attribute. If neither yields a path, the call fails.
            if (!StringUtil2.Tk(noPrefixTableName) && StringUtil2.Tk(jsonPath)) {
              /* Try to find the upline: */
              try {
                ti = ProviderUtilities.GetContextTables(ctx, noPrefixTableName, false);
                jsonPath = ti.GetExtraInfo("jsonpath");
              } catch (Exception) {}

              if (StringUtil2.Tk(jsonPath)) {
                jsonPath = WorkItem.GetAttr("jsonpath");
              }
              if (StringUtil2.Tk(jsonPath)) {
                throw new MIRORELException("JSONGet",
                    "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
              }
              String primaryKeyName = JsonProviderBase.ApplyVerticalTable(WorkItem, jsonPath, jobId, noPrefixTableName, noPrefixTableNameStatement, dataModel);
              // parenttablepath is the returned key name, followed by "." and the middle part when
              // one exists. Example: a.b.c gives key name plus ".b".
              WorkItem.SetAttr("parenttablepath", StringUtil2.Tk(verticalPrefix) ? primaryKeyName : primaryKeyName + "." + verticalPrefix);
            } else {
              /* Document/Table/etc.. has tableName like ```table1.table2``` */
              if (StringUtil2.Tk(jsonPath)) {
                jsonPath = WorkItem.GetAttr("jsonpath");
              }
              // Parent entries from metadata are set only when present, so existing WorkItem
              // values are otherwise kept.
              if (!StringUtil2.Tk(parentTableName)) {
                WorkItem.SetAttr("parenttablename", parentTableName);
              }
              if (!StringUtil2.Tk(parentTablePath)) {
                WorkItem.SetAttr("parenttablepath", parentTablePath);
              }
              JsonProviderBase.ApplyVerticalTable(WorkItem, jsonPath, jobId, noPrefixTableName, noPrefixTableNameStatement, dataModel);
            }
          } else {
            /* Document scenario */
            String noPrefixTableName = "";
            String noPrefixTableNameStatement = "";
            // Example: table a.b gives prefix a and statement b. A name without a dot, or one
            // starting with a dot, leaves both empty.
            int dot = table.GetName().IndexOf('.');
            if (dot > 0) {
              noPrefixTableName = table.GetName().Substring(0, dot);
              noPrefixTableNameStatement = table.GetName().Substring(dot + 1);
            }

            bool incomplete = false;
            String jsonPath = null;

            try {
              if (!StringUtil2.Tk(noPrefixTableName)) {
                ti = ProviderUtilities.GetContextTables(ctx, noPrefixTableName, false);
              }
              jsonPath = ti.GetExtraInfo("jsonpath");
              // incomplete becomes true only when the lookup and GetExtraInfo finished without
              // throwing, even if the returned path was empty.
              incomplete = true;
            } catch (Exception) {
            }

            if (StringUtil2.Tk(jsonPath)) {
              jsonPath = WorkItem.GetAttr("jsonpath");
            }

            if (!StringUtil2.Tk(noPrefixTableName)) {
              // A prefixed table fails with the first message when the metadata lookup threw and
              // no path was found, and with the second when the lookup succeeded but no path was
              // found.
              if (!incomplete && StringUtil2.Tk(jsonPath)) {
                throw new MIRORELException("JSONGet",
                    "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
              }
              if (StringUtil2.Tk(jsonPath)) {
                throw new MIRORELException("JSONGet",
                    "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
              }
            }
            JsonProviderBase.ApplyVerticalTable(WorkItem, jsonPath, jobId, noPrefixTableName, noPrefixTableNameStatement, dataModel);
          }

          ItemQueue<String> qualifiedColumnNames = new ItemQueue<String>();

          // Only SELECT statements collect column names that contain '.' after their first
          // character. The list is passed to RunMappedQuery.
          if (Query.GetStatementType() == StatementType.SELECT) {
            foreach (SqlColumn sqlColumn in ((SqlSelectStatement)Query.GetSelect()).GetColumns()) {
              if (sqlColumn.GetColumnName().IndexOf('.') > 0) {
                qualifiedColumnNames.Add(sqlColumn.GetColumnName());
              }
            }
          }

          bool isCall =
              Query.GetStatementType() == StatementType.INSERT ||
              Query.GetStatementType() == StatementType.UPDATE ||
              Query.GetStatementType() == StatementType.UPSERT ||
              Query.GetStatementType() == StatementType.DELETE;
          this.affectedRowsHandled = !isCall;
          ColumnInfo[] cols = ProviderUtilities.FetchColumns(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());
          // This object is the callback, so each row comes back through FireItem.
          this.RunMappedQuery(Context, qualifiedColumnNames, new JsonRowSource(cols), WorkItem, this);
          if (!this.affectedRowsHandled) {
            Context.SetOutput("@affectedrows", "1");
            Context.PushItem();
          }
        }
      }
    }

    /// <summary>
    /// Builds the result set columns of the called stored procedure.
    /// </summary>
    /// <returns>The output columns of the procedure.</returns>
    private JsonRowSource getResultSetColumns()
    {
      SqlTable sqlTable;
      ProcedureParameterList resultSet;

      // A MIRORELException is rethrown unchanged, and any other exception is wrapped in one, so
      // callers see a single exception type.
      try {
        sqlTable = Query.GetStoredProcedureName();
      } catch (MIRORELException) {
        throw;
      } catch (Exception exception) {
        throw new MIRORELException("JSON", StringUtil2.wZ(exception), exception);
      }

      if (sqlTable == null) {
        throw new MIRORELException("JSON", "Could not determine result columns for stored procedure");
      }

      resultSet = Connection.q(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
      int i = 0;
      // The index advances only on entries whose type code is 6. For any other entry, resultSet.q
      // is called with it and i stays put, so the loop ends only when every entry from i onward
      // has type 6.
      while (i < resultSet.D()) {
        if (resultSet.GetParamTypeAt(i) != 6) {
          resultSet.q(resultSet.GetParameterInfo(i));
        } else {
          i++;
        }
      }
      return new JsonRowSource(resultSet);
    }

    public void FireItem(MIRORELItem item)
    {
      // During direct calls the Mapper, when present, handles items it accepts with Mapper.c
      // before the push.
      if (IsDirectCall && Mapper != null && Mapper.E(item)) {
        Mapper.c(item);
      }
      // For the first item while the flag is false: an item lacking @affectedrows is preceded by
      // an extra pushed item with @affectedrows 1, and copy carries the item's attributes back
      // onto the output item afterwards. Later items skip this block.
      if (!affectedRowsHandled) {
        if (StringUtil2.Tk(item.GetAttr("@affectedrows"))) {
          MIRORELItem copy = this.Context.CreateItem();
          if (item.IsVectorItem()) {
            copy.UseVectorItem(true);
          }
          StringUtil2.Ji(item, copy, false);
          Context.SetOutput("@affectedrows", "1");
          Context.PushItem();
          StringUtil2.Ji(copy, Context.GetOutputItem(), false);
        }
        this.affectedRowsHandled = true;
      }
      // Every fired item is pushed, including the first one after the extra @affectedrows item.
      Context.PushItem();
    }
  }
}
