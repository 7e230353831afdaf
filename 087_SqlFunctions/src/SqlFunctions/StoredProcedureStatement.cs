/*
 * Runs stored-procedure calls. BeforePrepare enforces the execute permission and read-only
 * settings, and PrepareQuery checks that the procedure exists and renames call arguments to the
 * '@'-prefixed names of the parameters bound to them. ExecuteCore checks and binds parameter
 * values, then sends the statement through the data access layer. LoadParameters lazily fills
 * three fields: the full parameter list, the subset bound to call arguments, and those arguments
 * in the same order, which the lookup helpers pair by index. Two built-in procedure names are
 * served from a schema file instead of the data source.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using EvdeFen.Core;

namespace SqlFunctions
{
  internal class StoredProcedureStatement : SqlStatementExecutor
  {
    /// <summary>
    /// Every parameter the connection reports for the procedure.
    /// </summary>
    protected internal ProcedureParameterCollection ProcedureParameters = null;
    /// <summary>
    /// Parameters matched to the call's arguments. Entry i belongs to BoundArguments entry i.
    /// </summary>
    protected internal ProcedureParameterCollection ResultParameters = null;
    protected internal ItemList<EvdeFen.Sql.SqlValueExpression> BoundArguments;
    private bool _validationComplete = false;
    /// <summary>
    /// -1 means not yet checked, 0 means the procedure is in s_noneditable, and 1 means it is not.
    /// Computed once by IsNonEditableTable.
    /// </summary>
    private int _isNonEditableTable = -1;

    public StoredProcedureStatement()
    {
      _validationComplete = false;
    }

    /// <summary>
    /// Hides the base GetParser and returns the procedure's parameter list, loading it on first
    /// use.
    /// </summary>
    public new ProcedureParameterCollection GetParser()
    {
      if (ProcedureParameters == null)
      {
        this.LoadParameters();
      }
      return ProcedureParameters;
    }

    public ProcedureParameterCollection GetResultParameters()
    {
      if (this.ResultParameters == null)
      {
        this.LoadParameters();
      }
      return this.ResultParameters;
    }

    /// <summary>
    /// Hides the base member. Code that needs the base execution mode, such as ExecuteCore, must
    /// call base.GetExecutionMode() explicitly.
    /// </summary>
    public new ItemList<EvdeFen.Sql.SqlValueExpression> GetExecutionMode()
    {
      if (BoundArguments == null)
      {
        this.LoadParameters();
      }
      return BoundArguments;
    }
    
    // execute
    protected internal override EvdeFen.Sql.IResultSet ExecuteCore()
    {
      // parameter validation
      this.ValidateParameters();

      // The built-in names in s_noneditable are answered from a schema file, not the data source.
      if (this.IsNonEditableTable() == 0)
      {
        return this.ResultForNonEditableTable();
      }

      EvdeFen.Sql.IDataAccess da = this.GetDataAccess();
      EvdeFen.Sql.IResultSet rset;
      // An already prepared statement is reused; otherwise a new one is created with the command
      // timeout.
      if (Statement != null && PreparedHandle != null)
      {
        rset = da.ExecuteQuery(Statement, Parameters, base.GetExecutionMode());
      }
      else
      {
        EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, GetCommandTimeout(), null, null);
        Statement = this.CreateStatementWithTimeout(da, query);

        // Caching statements are given a reference back to this executor.
        if (Statement is CachingStatement)
        {
          ((CachingStatement)Statement).SetEngineStatement(this);
        }
        rset = da.ExecuteQuery(Statement, Parameters, base.GetExecutionMode());
      }
      // A null result set is reported as a missing procedure, named by the original text.
      if(rset == null) {
          throw ErrorFactory2.d("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new Object[] { Parser.GetOriginal() });
      }
      return rset;
    }

    protected internal override void BeforePrepare()
    {
      base.BeforePrepare();
      // The permission check runs only once the executor is initialized. The read-only check runs
      // every time, and passthrough connections are exempt from it.
      if (this.IsInitialized)
      {
        if (!Connection.HasPermission(CacheOperations.ExecuteFlag))
        {
          throw ErrorFactory2.d("SpStatement", "The provider does not allow the \"{0}\" operation.",
          new Object[] { "EXECUTE" });
        }
      }

      if (Connection.GetBoolOption("readonly", false))
      {
        if (!Connection.IsPassthroughEnabled())
          throw ErrorFactory2.d("ExecuteException", "The read-only data source supports only SELECT queries.");
      }
    }

    protected internal override void PrepareQuery()
    {
      ValidateProcedureExists();
      // Only CALL statements are rewritten. Each argument found in BoundArguments is replaced by a
      // clone named after the parameter at the same index, with '@' added when missing: "id" gives
      // "@id", and "@id" stays as it is.
      if (this.Parser.GetStatement() is EvdeFen.Sql.SqlCallSPStatement)
      {
        ProcedureParameterCollection sps = GetResultParameters();
        ItemList<EvdeFen.Sql.SqlValueExpression> se = GetExecutionMode();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> coll = Parser.GetStatement().GetParameterList();
        for (int i = 0; i < coll.Size(); i++)
        {
          EvdeFen.Sql.SqlValueExpression sv = coll.Get(i);
          int index = se.IndexOf(sv);
          if (index > -1)
          {
            string name = sps.GetParameterNameAt(index);
            if (name.StartsWith("@"))
            {
              coll.Set(i, sv.Clone(name));
            }
            else
            {
              coll.Set(i, sv.Clone("@" + name));
            }
          }
        }
      }
    }

    public override int GetFetchSize()
    {
      // The built-in procedures use a fetch size of 0.
      if (0 == this.IsNonEditableTable())
      {
        return 0;
      }
      return base.GetFetchSize();
    }

    protected internal void ValidateProcedureExists()
    {
      // Runs at most once per executor. The flag is set in the finally block, so even a failed
      // check is not repeated.
      if (_validationComplete)
      {
        return;
      }
      
      try
      {
        // The existence check happens only with the ValidateStoredProcedureParameters option, and
        // an already loaded ProcedureParameters skips the catalog query.
        if (Connection.GetBoolOption("ValidateStoredProcedureParameters",false)) {
          if (ProcedureParameters != null && ((ComparableList<EvdeFen.Sql.SpParameterInfo>)ProcedureParameters).a() > 0) {
            return;
          }
          EvdeFen.Sql.SqlTable table = this.GetProcedureTable();
          ProcedureInfoCollection sps = null;
          // A failing catalog query is swallowed and treated as no procedure found.
          try {
            sps = Connection.QueryProcedures(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
          } catch (System.Exception) {
          }
          if (sps == null || sps.a() == 0) {
            throw ErrorFactory2.d("ExecuteException", "The procedure '{0}' does not exist.", new Object[] { table.GetName() });
          }
        }
      } finally {
        _validationComplete = true;
      }
    }

    protected internal virtual EvdeFen.Sql.SqlTable GetProcedureTable()
    {
      // With a callable, the statement's table is used. Otherwise the name is parsed from the
      // original text, and if parsing throws, the whole text becomes the name.
      if (Parser.GetCallable() != null) {
        return this.Parser.GetStatement().GetTable();
      }

      SqlTable table;
      try
      {
        table = AliasHelper.Y(new SqlTokenizer(Parser.GetOriginal()));
      }
      catch (System.Exception)
      {
        table = new SqlTable(Parser.GetOriginal());
      }

      // Only catalog, schema and name are carried into the returned table.
      return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName());
    }

    protected internal virtual void ValidateParameters()
    {
      EvdeFen.Sql.SqlStatement stmt = Parser.GetStatement();

      // parameter index check
      if (Parameters != null)
      {
        bool bOption = Connection.GetBoolOption("ValidateStoredProcedureParameters", false);
        for (int i = 0; i < Parameters.Size(); i++)
        {
          EvdeFen.Sql.QueryParameter qp = Parameters.Get(i);
          // A gap in the parameter list fails with its index.
          if (qp == null)
          {
            throw ErrorFactory2.d("ExecuteException", "Unable to bind the parameter: {0}.",
              new Object[] { i });
          }
          
          EvdeFen.Sql.SpParameterInfo sp;
          string name = qp.GetName();
          // Names starting with '?' are resolved against ResultParameters, passing offset 1.
          // Others go through the call arguments when a statement exists. A match renames the
          // query parameter to the procedure's own parameter name.
          if (name != null && name.StartsWith("?"))
          {
            sp = FindOutputParameter(name, 1);
          }
          else if (stmt != null)
          {
            sp = FindInputParameter(name, 0);
          }
          else
          {
            sp = null;
          }

          if (sp != null)
          {
            qp.SetName(sp.GetParameterName());
          }

          if (bOption)
          {
            name = qp.GetName();
            if (name != null)
            {
              // Anything from '#' on is dropped, and a leading '@' moves the offset to 1, so
              // "@id#2" is checked as "@id" from offset 1. A name the procedure lacks fails.
              int index = name.IndexOf("#");
              if (index > -1)
              {
                name = name.Substring(0, index);
              }

              int offset = 0;
              if (name.StartsWith("@"))
              {
                offset = 1;
              }

              if (FindParameter(name, offset) == null)
              {
                throw ErrorFactory2.d("ExecuteException", "The parameter '{0}' does not exist.", new Object[] { name });
              }
            }
          }
        }

        // Values are bound only when there is a parsed statement.
        if (this.Parser.GetStatement() != null)
        {
          BindParameterValues(this.Parser, Parameters, Connection.GetTimeFormats());
        }
      }
    }


    // search the parameter name without a prefix.
    protected internal SpParameterInfo FindParameter(string name, int offset)
    {
      // Searches the full procedure list, not just the bound subset.
      ProcedureParameterCollection sps = GetParser();

      for (int i = 0; i < ((ComparableList<EvdeFen.Sql.SpParameterInfo>)sps).a(); i++)
      {
        EvdeFen.Sql.SpParameterInfo sp = ((ComparableList<EvdeFen.Sql.SpParameterInfo>)sps).Y(i);
        if (StringUtil2.e(sp.GetParameterName(), 0, name, offset))
        {
          return sp;
        }
      }
      return null;
    }

    protected internal SpParameterInfo FindInputParameter(string name, int offset)
    {
      ItemList<EvdeFen.Sql.SqlValueExpression> coll = GetExecutionMode();

      // Argument names are compared from their second character. The matching index picks the
      // ResultParameters entry at the same position, and an index past its end gives null.
      for (int i = 0; i < coll.CM(); i++)
      {
        if (StringUtil2.e(coll.hx(i).GetParameterName(), 1, name, offset))
        {
          ProcedureParameterCollection sps = GetResultParameters();
          if (i < ((ComparableList<EvdeFen.Sql.SpParameterInfo>)sps).a()
            )
          {
            return ((ComparableList<EvdeFen.Sql.SpParameterInfo>)sps).Y(i);
          }
        }
      }

      return null;
    }

    protected internal SpParameterInfo FindOutputParameter(string name, int offset)
    {
      // Unlike FindParameter, this searches only the parameters bound to call arguments.
      ProcedureParameterCollection sps = GetResultParameters();

      for (int i = 0; i < ((ComparableList<EvdeFen.Sql.SpParameterInfo>)sps).a(); i++)
      {
        EvdeFen.Sql.SpParameterInfo sp = ((ComparableList<EvdeFen.Sql.SpParameterInfo>)sps).Y(i);
        if (StringUtil2.e(sp.GetParameterName(), 0, name, offset))
        {
          return sp;
        }
      }

      return null;
    }

    
    private int IsNonEditableTable()
    {
      if (-1 == _isNonEditableTable)
      {
        _isNonEditableTable = 1;
        EvdeFen.Sql.SqlTable table = this.GetProcedureTable();
        if (table != null)
        {
          // A match with either built-in name sets 0, and the loop does not stop early.
          foreach (string name in s_noneditable)
          {
            if (StringUtil2.ch(name, table.GetName()))
            {
              _isNonEditableTable = 0;
            }
          }
        }
      }
      return _isNonEditableTable;
    }

    private EvdeFen.Sql.IResultSet ResultForNonEditableTable()
    {
      EvdeFen.Sql.SqlTable table = this.GetProcedureTable();
      MetadataCacheManager info = new MetadataCacheManager(Connection, null);
      // The result schema is resolved from a file named after the procedure with ".mirorel" appended.
      // For example, "sys_activatelicense" resolves "sys_activatelicense.mirorel".
      SchemaLocation mirorel = info.ResolveFile(table.GetName() + ".mirorel", MetadataCacheManager.EngineFlag);
      if (mirorel == null)
      {
        throw ErrorFactory2.d("ExecuteException", "The procedure '{0}' does not exist.", new Object[] {table.GetName()}
          );
      }

      // create parameters
      SynchronizedHashtable parms = new SynchronizedHashtable();
      // Parameter values are stored under lower-cased names for the schema-file request.
      if (Parameters != null)
      {
        for (int i = Parameters.Size(), j = 0; j < i; j++)
        {
          EvdeFen.Sql.QueryParameter qp = Parameters.Get(j);
          parms.Put(qp.GetName().ToLower(), qp.GetValueAsString());
        }
      }

      // create stmt
      StatementCollector stmt = new StatementCollector();
      ConnectionProperties request = info.BuildRequest(RequestOptions.CreateForName(table.GetName(), parms), stmt);

      // create rset
      info.ExecuteFileLoad(request, mirorel);
      // The load runs for its effects. The caller gets a result set built from an empty column
      // array and an empty row list.
      return new ResultSetBuilder(Connection, null).ApplyProjection(new EvdeFen.Sql.ColumnInfo[0], new TypedList<ObjectList>()
        ).GetResultSet();
    }

    #region internal method
    protected internal virtual void LoadParameters()
    {
      ValidateProcedureExists();
      // Only the first call fetches; later calls find ProcedureParameters set and change nothing.
      if (ProcedureParameters == null)
      {
        SqlTable table = this.GetProcedureTable();
        try
        {
          String cata = table.GetCatalog();
          String schm = table.GetSchema();
          String name = table.GetName();

          ProcedureParameters = Connection.GetProcedureParameterListNoDirection(cata, schm, name);
        }
        catch (System.Exception ex)
        {
          // Any metadata failure is rethrown as a ProviderException that keeps the original as its
          // inner exception.
          throw new ProviderException("StoredProcedureStatement", ProviderException2.GetExceptionMessage(ex), ex);
        }

        // Statements that are not EXEC build the bound subset. An EXEC statement, or no statement,
        // binds the full list with no arguments.
        if ((this.Parser != null)
          && (this.Parser.GetStatement() != null)
          && this.Parser.GetStatementType() != EvdeFen.Sql.StatementType.EXEC
          )
        {
          int length = ((ComparableList<EvdeFen.Sql.SpParameterInfo>)ProcedureParameters).a();
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> clause
            = this.Parser.GetStatement().GetParameterList();
          this.ResultParameters = new ProcedureParameterCollection();
          BoundArguments = new ItemList<EvdeFen.Sql.SqlValueExpression>(length);
          
          // Positional binding is used when the call has no arguments or any anonymous one;
          // otherwise arguments are bound by name.
          bool parameterNeeded = false;
          if(clause.Count == 0) {
            parameterNeeded = true;
          }
          else {
              for (int i = 0; i < clause.Count; i++) {
                  if (clause.Get(i).IsAnonymousParameter()) {
                      parameterNeeded = true;
                      break;
                  }
              }
          }
          
          if (parameterNeeded)
          {
            // Argument i pairs with procedure parameter i, and parameters of other directions are
            // left out of both lists. For a procedure (a INPUT, b OUTPUT, c INPUT with default)
            // called with two parameter arguments, a is bound, b is skipped, and c passes without
            // an argument because it has a default.
            for (int i = 0; i < length; i++)
            {
              if (i < clause.Size())
              {
                EvdeFen.Sql.SqlValueExpression svExpr = clause.Get(i);
                if ((svExpr != null) && svExpr.IsParameter())
                {
                  EvdeFen.Sql.SpParameterInfo parameter = ((ComparableList<EvdeFen.Sql.SpParameterInfo>)ProcedureParameters).Y(i);

                  switch (parameter.GetParamType())
                  {
                    case EvdeFen.Sql.Procedures.DIRECTION.INPUT:
                    case EvdeFen.Sql.Procedures.DIRECTION.INPUTOUTPUT:
                    case EvdeFen.Sql.Procedures.DIRECTION.RETURN:
                      {
                        this.ResultParameters.Q(parameter);
                        BoundArguments.Add(svExpr);
                        break;
                      }
                  }
                }
              }
              else
              {
                EvdeFen.Sql.SpParameterInfo para = ((ComparableList<EvdeFen.Sql.SpParameterInfo>)ProcedureParameters).Y(i);
                // A parameter beyond the given arguments fails only when it is required and has no
                // "default" extra info.
                if (para.GetIsRequired() && (para.GetExtraInfo("default") == null))
                  throw ErrorFactory2.d("ExecuteException", "The number of parameters specified does not match the number of required parameters to execute this procedure.");
              }
            }

            return;
          }

          // Named binding: each argument's name, from its second character, must match a procedure
          // parameter. The bound entries follow argument order.
          for (int i = 0; i < clause.Count; i++)
          {
            EvdeFen.Sql.SqlValueExpression svExpr = clause.Get(i);
            if ((svExpr != null) && svExpr.IsParameter())
            {
              EvdeFen.Sql.SpParameterInfo parameter = this.FindParameter(svExpr.GetParameterName(), 1);

              if (parameter == null)
              {
                throw ErrorFactory2.d("ExecuteException", "Unable to bind the parameter: {0}.",
                                  new Object[] { svExpr.GetParameterName() });
              }

              switch (parameter.GetParamType())
              {
                case EvdeFen.Sql.Procedures.DIRECTION.INPUT:
                case EvdeFen.Sql.Procedures.DIRECTION.INPUTOUTPUT:
                case EvdeFen.Sql.Procedures.DIRECTION.RETURN:
                  {
                    this.ResultParameters.Q(parameter);
                    BoundArguments.Add(svExpr);
                    break;
                  }
              }
            }
          }
        }
        else
        {
          ResultParameters = ProcedureParameters;
          BoundArguments = new ItemList<EvdeFen.Sql.SqlValueExpression>();
        }
      }
    }

    /// <summary>
    /// Procedure names that IsNonEditableTable treats as served from a schema file.
    /// </summary>
    static string[] s_noneditable = new string[] { "sys_installtriallicense", "sys_activatelicense" };

    #endregion // internal method
  } // class

  /// <summary>
  /// Variant for EXEC statements. The procedure comes from the EXEC clause, and parameter values
  /// are bound without being checked against the procedure. LoadParameters fills only the full list
  /// and leaves ResultParameters and BoundArguments unset.
  /// </summary>
  internal sealed class ExecStoredProcedureStatement : StoredProcedureStatement
  {
    protected internal override EvdeFen.Sql.SqlTable GetProcedureTable()
    {
      return this.Parser.GetExec().GetTable();
    }

    protected internal override void ValidateParameters()
    {
      BindParameterValues(this.Parser, Parameters, Connection.GetTimeFormats());
    }

    #region internal method

    protected internal override void LoadParameters()
    {
      ValidateProcedureExists();
      if (ProcedureParameters == null)
      {
        SqlTable table = this.GetProcedureTable();
        try
        {
          String cata = table.GetCatalog();
          String schm = table.GetSchema();
          String name = table.GetName();

          ProcedureParameters = Connection.GetProcedureParameterListNoDirection(cata, schm, name);
        }
        catch (System.Exception ex)
        {
          throw new ProviderException("StoredProcedureStatement", ProviderException2.GetExceptionMessage(ex), ex);
        }
      }
    }

    #endregion // internal method

  } // class

  internal class DefaultHelper
  {
  }
}
