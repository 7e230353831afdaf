/*
 * Adds local SQL handling to a chain of IDataAccess links. Most members forward to the next link
 * when one is set and return a fallback value when it is not. ExecuteQuery does the real work.
 * Pass-through queries go straight to the next link. Union queries and table-less constant selects
 * are handled locally. Any other SELECT is rewritten on a clone, stored back into the statement,
 * run by the next link, and its result set is wrapped by ResultSetBuilder. The connection and the
 * alwaysPassThrough flag are set in the constructor and read by several methods.
 */
using System;
using SqlFunctions;
using EvdeFen.Sql;

namespace SqlFunctions {        
  internal class DataAccessWrapper : IDataAccess {

    /// <summary>
    /// The wrapped link that most members forward to. It may be null, and then the forwarding
    /// members return fallbacks instead: true for auto-commit, 0 for isolation level, empty arrays
    /// for most catalog lookups, and null for keys, statements and prepared results.
    /// </summary>
    protected internal IDataAccess next;
    protected internal IDataContext connection;
    /// <summary>
    /// Read once in the constructor. When true and next is set, ExecuteQuery sends command-type-1
    /// queries straight to next, and it never takes the local constant-query path.
    /// </summary>
    private Boolean alwaysPassThrough;

    public DataAccessWrapper(IDataConnection dataConnection, IDataAccess dataAccess) {
      // The same object is kept as IDataContext; the cast throws InvalidCastException if the given
      // connection does not implement that interface, so construction fails at once.
      this.connection = (IDataContext) dataConnection;
      this.next = dataAccess;
      this.alwaysPassThrough = this.connection.GetBoolOption("", false);
    }

    public Boolean GetAutoCommit() {
      if(this.next != null) {
        return this.next.GetAutoCommit();
      }
      return true;
    }

    public void SetAutoCommit(Boolean param1) {
      if(this.next != null) {
        this.next.SetAutoCommit(param1);
      }
    }

    public void BeginTransaction() {
      if(this.next != null) {
        this.next.BeginTransaction();
      }
    }

    public void CommitTransaction() {
      if(this.next != null) {
        this.next.CommitTransaction();
      }
    }

    public void RollbackTransaction() {
      if(this.next != null) {
        this.next.RollbackTransaction();
      }
    }

    public int GetIsolationLevel() {
      if(this.next != null) {
        return this.next.GetIsolationLevel();
      }
      return 0;
    }

    public void SetIsolationLevel(int param1) {
      if(this.next != null) {
        this.next.SetIsolationLevel(param1);
      }
    }

    /// <summary>
    /// Reset does nothing here and, unlike the forwarding members, is not passed on to next.
    /// </summary>
    public void Reset() {
    }

    public CatalogInfo[] GetCatalogs() {
      if(this.next != null) {
        return this.next.GetCatalogs();
      }
      return new CatalogInfo[0];
    }

    public SchemaInfo[] GetSchemas(String param1) {
      if(this.next != null) {
        return this.next.GetSchemas(param1);
      }
      return new SchemaInfo[0];
    }

    public TableInfo[] GetTables(String param1, String param2, String param3, String[] param4) {
      if(this.next != null) {
        return this.next.GetTables(param1, param2, param3, param4);
      }
      return new TableInfo[0];
    }

    public ColumnInfo[] GetColumns(String param1, String param2, String param3) {
      if(this.next != null) {
        return this.next.GetColumns(param1, param2, param3);
      }
      return new ColumnInfo[0];
    }

    /// <summary>
    /// Primary and foreign key lookups return null rather than an empty array when there is no next
    /// link, so callers must handle both null and arrays.
    /// </summary>
    public PrimaryKeyInfo[] GetPrimaryKeys(String param1, String param2, String param3) {
      if(this.next != null) {
        return this.next.GetPrimaryKeys(param1, param2, param3);
      }
      return null;
    }

    public ForeignKeyInfo[] GetForeignKeys(String param1, String param2, String param3, Int32 param4) {
      if(this.next != null) {
        return this.next.GetForeignKeys(param1, param2, param3, param4);
      }
      return null;
    }

    public IndexInfo[] GetIndexes(String param1, String param2, String param3) {
      if(this.next != null) {
        return this.next.GetIndexes(param1, param2, param3);
      }
      return new IndexInfo[0];
    }

    public SpInfo[] GetProcedures(String param1, String param2, String param3) {
      if(this.next != null) {
        return this.next.GetProcedures(param1, param2, param3);
      }
      return new SpInfo[0];
    }

    public SpParameterInfo[] GetProcedureParameters(String param1, String param2, String param3) {
      if(this.next != null) {
        return this.next.GetProcedureParameters(param1, param2, param3);
      }
      return new SpParameterInfo[0];
    }

    public IDataStatement CreateStatement(SQLQuery param1) {
      if(this.next != null) {
        return this.next.CreateStatement(param1);
      }
      return null;
    }

    public PreparedResult PrepareQuery(IDataStatement param1) {
      if(this.next != null) {
        return this.next.PrepareQuery(param1);
      }
      return null;
    }

    /// <summary>
    /// Steps run in a fixed order: pass-through check, union handling, constant-query shortcut,
    /// rewrite, execution by next, then asterisk expansion, subquery-column replacement and
    /// ResultSetBuilder wrapping. The early branches return before the rewrite, so their queries
    /// reach next unchanged or are answered locally.
    /// </summary>
    public IResultSet ExecuteQuery(IDataStatement param1, QueryParameterCollection param2, Int32 param3) {
      SQLQuery query = param1.GetQuery();
      // Pass-through applies only to command type 1 and needs next; with next null the query falls
      // through to the normal path below.
      if(query.GetCommandType() == 1) {
        if(this.alwaysPassThrough || param1.GetQueryPassThrough() || query.GetQuery().GetStatement() is SqlPassThroughStatement) {
          if(this.next != null) {
            return this.next.ExecuteQuery(param1, param2, param3);
          }
        }
      }
      SqlParser q = query.GetQuery();
      // Union queries are checked before the constant shortcut and the rewrite, so neither applies
      // to them.
      if(q.GetSelect() is SqlSelectUnionStatement) {
        return this.ExecuteUnionQuery(param1, param2, param3);
      }
      // The shortcut needs all four conditions: alwaysPassThrough off, SupportNoTableQuery off, a
      // SELECT present, and an empty table name. For example, a SELECT with no table on a source
      // without that option is answered by ExecuteConstantQuery and next is never called.
      if(!(this.alwaysPassThrough || this.connection.GetBoolOptionFor(DbOptions.SupportNoTableQuery, false) || q.GetSelect() == null || !q.GetSelect().GetTableName().Equals(""))) {
        return this.ExecuteConstantQuery(q);
      }
      SqlParser q2 = q;
      if(q.GetSelect() != null) {
        q2 = this.RewriteQuery(q);
        if(!FlagHelpers.HasOption2(param3)) {
          QueryRewriter.s(q2, param2, this.connection.GetTimeFormats());
        }
        // Storing q2 back into the statement makes next run the rewritten query, while q still
        // holds the original parse used below for columns and ordering.
        param1.GetQuery().SetQuery(q2);
      }

      // query the wrapped ResultSet
      IResultSet resultset = null;
      // With no next link, resultset stays null and is handed on as null to the expansion and to
      // ResultSetBuilder.
      if(this.next != null) {
        resultset = this.next.ExecuteQuery(param1, param2, param3);
      }

      // Any failure while post-processing closes the result set from next and ignores errors from
      // that close. It then rethrows the original exception with throw;, which keeps its stack
      // trace.
      try {
        SqlStatement sqlStatement = q.GetStatement();
        SqlTable table = null;
        if(sqlStatement != null) {
          table = sqlStatement.GetTable();
        }
        if(table == null) {
          table = new SqlTable("");
        }
        if(q.GetSelect() != null) {
          SqlParser hr = null;
          // Expansion runs when either the rewritten or the original SELECT is an asterisk query.
          // It always starts from the original q and the result set, and q is replaced only when
          // the returned parser is not equal to it.
          if(q2.GetSelect() != null && q2.GetSelect().IsAsteriskQuery() || q.GetSelect() != null && q.GetSelect().IsAsteriskQuery()) {
            hr = AsteriskExpander.d(q, resultset);
            if(!hr.Equals(q)) {
              q = hr;
            }
          }
          // Subquery columns are replaced in place by general columns that carry only their alias,
          // before ApplyOrder reads the statement; this changes whichever parser q refers to at
          // this point.
          if(q.GetStatement() is SqlQueryStatement) {
            SqlCollection<SqlColumn> coll = q.GetStatement().GetColumns();
            for(Int32 index = 0; index < coll.Size(); ++index) {
              SqlColumn column = coll.Get(index);
              if(column is SqlSubQueryColumn) {
                coll.Set(index, new SqlGeneralColumn(column.GetAlias()));
              }
            }
          }
          // ApplyOrder resolves aliases according to the connection's SourceResolvesAliases
          // option, whereas the union path always passes true.
          return new ResultSetBuilder(this.connection, resultset).ApplyOrder(new FormulaBuilder2(), q.GetStatement(), this.connection.GetBoolOptionFor(DbOptions.SourceResolvesAliases, false)).GetResultSet();
        }
        // Without a SELECT, the result set from next is returned as it came.
        return resultset;
      }
      catch(System.Exception) {
        if(resultset != null) {
          try {
            resultset.Close();
          }
          catch(System.Exception) {
          }
        }
        throw;
      }

    }

    public void TestConnection() {
      if(this.next != null) {
        this.next.TestConnection();
      }
    }

    public void Connect() {
      if(this.next != null) {
        this.next.Connect();
      }
    }

    public void Disconnect() {
      if(this.next != null) {
        this.next.Disconnect();
      }
    }

    public IDataAccess GetNext() {
      return this.next;
    }

    public void CancelQuery(IDataStatement param1) {
      if(this.next != null) {
        this.next.CancelQuery(param1);
      }
    }

    /// <summary>
    /// Works on a clone, so param1 is never modified. It returns the normalized clone if any
    /// modifier reported a change, and otherwise the very same param1 instance. It needs a parser
    /// with a SELECT, because the having-alias modifier reads the select columns when it is built;
    /// ExecuteQuery checks this before calling.
    /// </summary>
    public SqlParser RewriteQuery(SqlParser param1) {
      // create a copy of the original query
      SqlParser copy = (SqlParser) param1.Clone();

      // create a context
      IFunctionResolver param0 = connection.GetFunctionResolver(copy.GetStatement());

      // create the modifier for the given query
      HavingAliasModifier t = new HavingAliasModifier(copy.GetSelect().GetColumns());
      ColumnAliasModifier ex = new ColumnAliasModifier(copy, connection.GetBoolOptionFor(DbOptions.SourceResolvesAliases, false));
      ServerFunctionModifier k = new ServerFunctionModifier(param0, copy);
      EmptyColumnModifier d = new EmptyColumnModifier(copy, connection.GetBoolOptionFor(DbOptions.SourceResolvesConstantColumns, false), connection);

      // Only the Modify and Normalize calls are inside the try, so exceptions from building the
      // resolver and the modifiers above propagate unwrapped.
      try {
        // modify the query
        Boolean flag = t.Modify(copy);
        Boolean flag2 = ex.Modify(copy);
        Boolean flag3 = k.Modify(copy);
        Boolean flag4 = d.Modify(copy);
        // Each Modify result is stored before this check, so all four modifiers run in order even
        // after an earlier one reports a change. FixUniqueAlias normalization then runs once, and
        // only when something changed.
        if(flag || flag2 || flag3 || flag4) {
          NormalizationOptionBuilder nob = new NormalizationOptionBuilder();
          nob.Config(NormalizationOptions.FixUniqueAlias, true);
          copy.Normalize(nob.Build(), null);
          return copy;
        }
        return param1;
      }
      catch(System.Exception exception) {
        // Failures are wrapped in a ProviderException under the FuncAliasContext key, keeping the
        // original as the inner exception.
        throw new ProviderException("FuncAliasContext", StringUtil2.QA(exception), exception);
      }
    }

    /// <summary>
    /// Answers a SELECT without a table locally. Every column must be constant or the table-name
    /// error is thrown. The result is a prepared WrapperResultSet over the statement, built on an
    /// empty base result set with no columns, with aliases turned off and metadata taken from that
    /// empty base. It returns null when the parser, its statement or its column list is null.
    /// </summary>
    public IResultSet ExecuteConstantQuery(SqlParser param1) {
      if(param1 != null && param1.GetStatement() != null && param1.GetStatement().GetColumns() != null) {
        foreach(SqlColumn col in param1.GetStatement().GetColumns()) {
          if(!SqlUtilities.IsConstantColumn(col)) {
            throw ErrorFactory2.d("Core", ErrorFactory2.b("The table name is not specified."));
          }
        }
        IResultSet resultSet = new ResultSetBuilder(this.connection, null).ApplySingleProjection(new ColumnInfo[0], new ObjectList()).GetResultSet();
        ProviderFormulaContext yqf = new ProviderFormulaContext(this.connection, null, new ColumnInfo[0]);
        yqf.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
        WrapperResultSet hsk = new WrapperResultSet(this.connection, param1.GetStatement(), resultSet);
        hsk.SetMetadataSource(new AliasColumnResolver(resultSet.GetMetadata()));
        hsk.SetFormulaContext(yqf);
        hsk.SetUseAliases(false);
        hsk.Prepare();
        return hsk;
      }
      return null;
    }

    /// <summary>
    /// Sends the union statement to next without any rewrite. It then builds a synthetic SELECT
    /// whose columns copy each result column's catalog, schema, table alias, name and alias,
    /// together with a SqlColumnMeta made from the column info. ApplyOrder is applied to that
    /// statement with alias resolution forced to true.
    /// </summary>
    private IResultSet ExecuteUnionQuery(IDataStatement param1, QueryParameterCollection parameters, Int32 queryType) {

      // query the wrapped ResultSet
      IResultSet resultset = null;
      SqlParser parser = param1.GetQuery().GetQuery();

      if(this.next != null) {
        resultset = this.next.ExecuteQuery(param1, parameters, queryType);
      }

      SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
      foreach(ColumnInfo info in resultset.GetMetadata()) {
        SqlColumn col = new SqlGeneralColumn(new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableAlias()), info.GetColumnName(), info.GetColumnAlias());
        col.SetMetadata(new SqlColumnMeta(info));
        cols.Add(col);
      }
      SqlStatement st = new SqlSelectStatement((Dialect) null);
      st.SetColumns(cols);
      SqlTable table;
      {
        // Only the name and alias of the union's table are carried over; a union statement with no
        // table gets a table named DUMMY.
        SqlTable t = parser.GetStatement().GetTable();
        table = null;
        if(t == null) {
          table = new SqlTable("DUMMY");
        }
        else {
          table = new SqlTable(t.GetName(), t.GetAlias());
        }
      }
      st.SetTable(table);
      return new ResultSetBuilder(this.connection, resultset).ApplyOrder(new FormulaBuilder2(), st, true).GetResultSet();
    }
  }
}
