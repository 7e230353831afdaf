using System;
using EvdeFen.Sql;

namespace ODataProvider
{
   /// <summary>
   /// Function resolver for OData
   /// </summary>
   internal sealed class FunctionResolver : IFunctionResolver
   {

      // The key is the function name, the value is the function.
      private static FunctionMap<string, IFunction> builtInFunctions;
      // Server side functions added as built-in functions
      private static ItemList2<IFunction> addedServerFunctions;

      private KeyValueMap<string, IFunction> serverFunctions; // The functions that must be executed on the server side.

      private KeyValueMap<string, IFunction> userFunctions; // The functions added by users.
      private KeyValueMap<string, IFunction> registeredFunctions; // The functions registered through Register

      private SqlStatement statement; // The current query
      private IDataConnection2 connection;
      private IFunctionResolver sourceResolver;
      private string precedenceOption;
      private bool separateParamSupport;

      static FunctionResolver()
      {
            RegisterBuiltIns();
      }

      /// <summary>
      /// Constructor for a SQL Function Resolver.
      /// </summary>
      /// <param name="parent"></param>
      public FunctionResolver(IDataConnection2 parent): this(parent, (FunctionResolver)null)
      {
      }

      private bool useRegisteredFunctions = true;

      public FunctionResolver(IDataConnection2 parent, FunctionResolver src)
      {
         connection = parent;
         if (src != null)
         {
            registeredFunctions = src.registeredFunctions;
            userFunctions = src.userFunctions;
         }
      }

      public void Initialize()
      {
            sourceResolver = (IFunctionResolver)connection.GetTypeValue(typeof(IFunctionResolver));
            precedenceOption = connection.GetStringOption(DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
            separateParamSupport = connection.GetBoolOption(DbOptions.SupportServerFuncWithSeparateParams, false);
      }

      public static void RegisterBuiltIns()
      {
         builtInFunctions = FunctionRegistry.GetFunctions();

         builtInFunctions.Put("CASE", new CaseFunction());
         builtInFunctions.Put("CAST", new CastFunction());
         builtInFunctions.Put("ISNULL", new IsNullFunction());
         builtInFunctions.Put("SCOPE_IDENTITY", new ScopeIdentityFunction());
         builtInFunctions.Put("SYSTEM_VARIABLE", new RowCountFunction());
      }

      /// <summary>
      /// Creates an auxiliary instance of the function resolver to be used while executing
      /// a query. It resolves the functions having the columns and properties of the query as
      /// a context.
      /// </summary>
      /// <param name="stmt">Statement to be executed </param>
      public FunctionResolver CreateForStatement(EvdeFen.Sql.SqlStatement stmt)
      {
         FunctionResolver fr = new FunctionResolver(connection);
         fr.Initialize();
         fr.userFunctions = userFunctions;
         fr.registeredFunctions = registeredFunctions;
         fr.useRegisteredFunctions = this.useRegisteredFunctions;
         fr.statement = stmt;
         return fr;
      }

      public static void AddBuiltIn(EvdeFen.Sql.IFunction f)
      {
         string op = (f == null ? null : f.GetName());
         if (StringUtil.IsNullOrEmpty(op)) return;
         string upper_op = op.ToUpper();

         if (f.IsServerSideFunction())
         {
            if (addedServerFunctions == null)
               addedServerFunctions = new ItemList2<IFunction>();

            addedServerFunctions.Add(f);
         }
         else
         {
            builtInFunctions.Put(upper_op, f);
         }
      }

      /// <summary>
      /// Adds a function. All functions registered using this method will have the highest 
      /// precedence order, even greater than the regular functions. Use it to customize
      /// standard functions.
      /// </summary>
      /// <param name="f">User function</param>
      public void AddUserFunction(EvdeFen.Sql.IFunction f)
      {
         string op = (f == null ? null : f.GetName());
         if (StringUtil.IsNullOrEmpty(op)) return;
         string upper_op = op.ToUpper();

         if (userFunctions == null) userFunctions = new KeyValueMap<string, EvdeFen.Sql.IFunction>();
         userFunctions.Put(upper_op, f);
      }

      /// <summary>
      /// Sets whether the functions registered through Register are searched.
      /// </summary>
      /// <param name="userFunc">True if registered functions should be searched</param>
      public void SetRegistrationAllowed(bool userFunc)
      {
         useRegisteredFunctions = userFunc;
      }

      /// <summary>
      /// Function resolution. The params resolutionType, property and columns are filters to 
      /// search for a function, if none is found, the function returned is null.
      /// </summary>
      /// <param name="opName">The function name</param>
      /// <param name="resolutionType">0- No filter,
      /// 1- Filter for functions that execute on the client</param>
      /// <returns>The function or null if not found.</returns>
      public EvdeFen.Sql.IFunction Lookup(string opName, int resolutionType, string resolutionMethodPrecedence)
      {
         if (resolutionMethodPrecedence == null)
            resolutionMethodPrecedence = precedenceOption;
         IFunction f = null; // the resolved function
         if (sourceResolver != null)
         {
            try
            {
               f = sourceResolver.Lookup(opName, resolutionType, resolutionMethodPrecedence);
               if (f != null)
                  return f;
            }
            catch (Exception)
            { }
         }

         // The server side functions
         KeyValueMap<string, IFunction> server_functions = GetServerFunctions();

         string upper_op = opName.ToUpper();

         // When columns is specified, the fucntions to be resolved are only client-side functions.
         if ((resolutionType == 1))
         {
            if (builtInFunctions.ContainsKey(upper_op))
               return builtInFunctions.Get(upper_op);
         }
         else if (resolutionType == 2)
         {
            // This resolutionType is used for executing the function because after being evaluated as function to execute, then search it
            // within the returning results.
            if (server_functions.ContainsKey(upper_op))
            {
               return server_functions.Get(upper_op);
            }
            else if (StringUtil.EqualsIgnoreCase("FullFunction", resolutionMethodPrecedence))
            {
               return CreateDefaultFunction(opName);
            }
            else if (StringUtil.EqualsIgnoreCase("UnregisteredFunction", resolutionMethodPrecedence))
            {
               if (!builtInFunctions.ContainsKey(upper_op))
                  return CreateDefaultFunction(opName);
            }
         }
         else if (resolutionType == 0) // No filter, search functions within all the functions registered.
         {
            if (StringUtil.EqualsIgnoreCase("WithoutPrecedence", resolutionMethodPrecedence))
            {
               if (builtInFunctions.ContainsKey(upper_op))
                  return builtInFunctions.Get(upper_op);
               else if (server_functions.ContainsKey(upper_op))
                  return server_functions.Get(upper_op);
            }
            else if (StringUtil.EqualsIgnoreCase("Disable", resolutionMethodPrecedence))
            {
               if (builtInFunctions.ContainsKey(upper_op))
                  return builtInFunctions.Get(upper_op);
            }
            else
            {
               if (server_functions.ContainsKey(upper_op))
                  return server_functions.Get(upper_op);
               if (builtInFunctions.ContainsKey(upper_op))
                  return builtInFunctions.Get(upper_op);
            }
         }

         // User defined functions and original functions
         if (userFunctions != null && userFunctions.ContainsKey(upper_op))
            f = userFunctions.Get(upper_op);

         if ((f == null) && (useRegisteredFunctions == true) && (registeredFunctions != null) && (registeredFunctions.ContainsKey(upper_op)))
            f = registeredFunctions.Get(upper_op);

         if (f != null)
         {
            if ((resolutionType == 1) && f.IsServerSideFunction())
               return null;

            if (resolutionType == 2)
            {
               f.IsServerSideFunction();
               return f;
            }
         }
         return f;
      }

      public IFunction ResolveFunction(SqlFormulaColumn column)
      {
         if(sourceResolver != null)
         {
            IFunction f = sourceResolver.ResolveFunction(column);
            if (f != null)
               return f;
         }
         return ResolveColumnFunction(this, connection.GetQueryEvaluation(), statement, column, precedenceOption);
      }

      public void Register(EvdeFen.Sql.IFunction function)
      {
         string opName = function == null ? null : function.GetName();

         if (StringUtil.IsNullOrEmpty(opName)) return;

         string upper_inName = opName.ToUpper();

         if ((Lookup(opName, 0, this.precedenceOption) != null))
            throw new ConnectorException("Functions", ErrorFactory.Format("The function '{0}' already exists.", opName));

         if (registeredFunctions == null)
            registeredFunctions = new KeyValueMap<string, EvdeFen.Sql.IFunction>();

         registeredFunctions.Put(upper_inName, function);
      }

      public KeyValueMap<string, EvdeFen.Sql.IFunction> GetServerFunctions()
      {
         if (serverFunctions == null)
         {
            serverFunctions = new KeyValueMap<string, EvdeFen.Sql.IFunction>();

            // functions configured to execute on the server
            string[] aggrFn = connection.GetStringOptions(EvdeFen.Sql.DbOptions.ServerSideFunctions, null);
            for (int n = 0; ((aggrFn != null) && (n < aggrFn.Length)); n++)
            {
               string name = aggrFn[n].ToUpper();
               if (!serverFunctions.ContainsKey(name))
                  serverFunctions.Put(name, CreateDefaultFunction(name));
            }

            if (addedServerFunctions != null)
            {
               for (int n = 0; n < addedServerFunctions.GetCount(); n++)
               {
                  EvdeFen.Sql.IFunction f = addedServerFunctions.GetItem(n);
                  if (f != null)
                  {
                     string key = f.GetName();
                     if (!StringUtil.IsNullOrEmpty(key))
                     {
                        serverFunctions.Put(key.ToUpper(), f);
                     }
                  }
               }
            }
         }
         return serverFunctions;
      }

      public bool HasSeparateParamSupport()
      {
            return separateParamSupport;
      }

      public static IFunction ResolveColumnFunction(FunctionResolver p, IQueryEvaluation evaluation, SqlStatement stmt, SqlFormulaColumn column, string presedenceOption)
      {
         string name = column.GetColumnName();

         // In some cases, select statements do not show a table with a name "no table",
         // When a select has only formula columns, the table is null
         //
         // Even though the server supports no table queries, this is not the case when a select does not have a table.
         // For example:
         // SELECT b.alphafunc, b.i_double from db.tableb b where b.i_integer = 1 => There's a table name
         // SELECT CAST('1' AS INT) => There's no table name.
         // Even though the service does not support no table queries, it was ehtered '#nothing' as a table name, in those cases,
         // the function should translate to local function, becasue OData server does not support no table queries.
         bool supports_no_tquery = AppConfig.Instance.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false);
         bool no_table = (stmt == null || (stmt.GetTable() == null || SqlUtilities.IsNoTable(stmt.GetTable().GetName())));
         IFunction function = null;

         if ((presedenceOption != null) && StringUtil2.EqualsIgnoreCase(presedenceOption, "Disable"))
         {
            // Disable - Do not check in the resolved functions. For example when server supports SoH.UDF functions and the 
            //           customer wants to force functions to execute locally.
            function = ResolveLocalFunction(p, name, no_table);
         }
         else if ((presedenceOption != null) && (StringUtil2.EqualsIgnoreCase(presedenceOption, "FullFunction")) && (!no_table || supports_no_tquery))
         {
            // The functions are local (overriding, nested).
            try
            {
               function = p.Lookup(name, 2, null);
            }
            catch (Exception e)
            { }

            // If the function is not found as a host side function, resolve as if it was a server function. For example in aggregate functions, None of the
            // provider registered functions are present. If no server function precedence is coming as true, the query will be translated to execute each function
            // locally, including aggregate functions (SUM, MIN, MAX, AVG), causing error.
            if (function == null)
               function = CreateDefaultFunction(name);
         }
         else
         {
            if (CanExecuteOnServer(p, evaluation, stmt, column))
               function = p.Lookup(name, 2, null);
            else
               function = p.Lookup(name, 1, null);

            if ((function == null) && (presedenceOption != null) && (StringUtil2.EqualsIgnoreCase(presedenceOption, "UnregisteredFunction")) && (!no_table || supports_no_tquery))
               function = new GenericFunction(name.ToUpper(), -99, 0, 1000);

         }
         return function;
      }

      /// <summary>
      /// In order to verify if a function should execute on client or server side, it must creaate a trace of the functions and columns nested.
      /// </summary>
      /// <param name="pr">The function resolver</param>
      /// <param name="evaluation">The query evaluation that reports the unsupported elements</param>
      /// <param name="stmt">The statement the column belongs to</param>
      /// <param name="column">The function column whose parameters are checked</param>
      /// <returns>True if function's parameters host side functions and registered columns.</returns>
      private static bool CanExecuteOnServer(FunctionResolver pr, IQueryEvaluation evaluation, SqlStatement stmt, SqlFormulaColumn column)
      {
         // Check for the user registered functions first. Note: User functions wont be checked for SoH just by the fact it is registered.
         // SoH applies to SmartMapped functions that have the same name than the server functions, any other function will execute locally.
         string name = column.GetColumnName();
         IFunction ff = pr.Lookup(name, 0, null);

         // If a function is user registered, it must be checked here; if it is a user registered SoH function, it must be evaluated if it is aggregate in nature.
         if (ff != null)
         {
            if (!ff.IsServerSideFunction())
               return false;
            else if (ff.IsAggregateFunction())
               return true;
         }

         ItemList2<object> unsupported_elements = null;

         if (stmt != null)
            unsupported_elements = evaluation.CanExecute(new SQLQuery(new SqlParser(stmt), 1)).GetUnsupportedElements();

            // Unsupported element means that that this parameter should execute on the client. If the parameter
            // is a column, function cannot execute on host side. A column registered in another function means that
            // that function should execute on the host side, for example x = SELECT aggrersive(MAX(i_integer)).,
            // then MAX should execute on host side.
         if ((unsupported_elements != null && unsupported_elements.Contains(column))
            || FunctionResolver.HasClientSideColumns(pr, column, unsupported_elements, pr.HasSeparateParamSupport(), stmt))
         {
            // not on host side (unsupported elements contains column references, so a parameter with column references
            // must not execute within this function, for example SELECT UDFSumTest(i_integer) FROM A, the column reference inside
            // the SELECT lead the resulting function to execute on the client side.

            return false;
         }

         // for the parameters in the first dimension that are function call, resolve recursively
         foreach (SqlExpression param in column.GetParameters())
         {
            // Check param if it is a function params
            if (param is SqlFormulaColumn &&
               !CanExecuteOnServer(pr, evaluation, stmt, (SqlFormulaColumn)param))
               return false;
         }

         return true;
      }

      private static bool HasClientSideColumns(IFunctionResolver function_resolver, SqlFormulaColumn column, ItemList2<object> unsupported_elements, bool aggr_srv_fn_with_no_table, SqlStatement stmt)
      {
         // if there are column references in the first dimension of the parameter, this will resolve to CLIENT_SIDE_FUNCTION.
         // The following is exception:
         // there is a regiestered column and only one column is refered in the first dimension

         string table_alias = null;
         SqlCollection<SqlExpression> parameters = column.GetParameters();
         for (int j = 0; j < parameters.Size(); j++)
         {
            SqlExpression param_e = parameters.Get(j);
            if (param_e is SqlGeneralColumn)
            {
               SqlGeneralColumn param_col = (SqlGeneralColumn)param_e;
               SqlTable t = param_col.GetTable();
               if (t != null)
               {
                  SqlStatement q = t.GetQuery();
                  if (!aggr_srv_fn_with_no_table)
                  {
                     if (null != table_alias)
                     {
                        if (!StringUtil.EqualsIgnoreCase(table_alias, t.GetAlias()))
                        {
                           return true;
                        }
                     }
                     else
                        table_alias = t.GetAlias();
                  }
               }

               param_e = ResolveNestedAlias(param_col, stmt);
               if (param_e is SqlFormulaColumn)
               {
                  IFunction father = function_resolver.Lookup(((SqlFormulaColumn)param_e).GetColumnName(), 0, null);
                  if (father != null && father.IsAggregateFunction())
                     return true;
               }
            }
         }
         return false;
      }

      private static SqlExpression ResolveNestedAlias(SqlGeneralColumn gc, SqlStatement statement)
      {
         // Resolve nested aliases and return the real column not the alias, so in this way the function 
         // is executed locally when finding the full query evaluation.

         if (!(statement is SqlSelectStatement))
            return gc;

         if(gc.GetTable() == null || StringUtil.IsNullOrEmpty(gc.GetTable().GetAlias()))
         {
            return gc;
         }


         string this_table_alias = gc.GetTable().GetAlias();
         SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();
         for (int i = 0; i < tables.Size(); i++)
         {
            SqlTable table = tables.Get(i);
            if (table.IsNestedQueryTable() && StringUtil.EqualsIgnoreCase(table.GetAlias(), this_table_alias))
            {
               SqlQueryStatement stmt = table.GetQuery();
               SqlColumn column = FindColumnByAlias(gc.GetAlias(), stmt.GetColumns());
               if (column != null)
                  return column;
            }
         }

         SqlCollection<SqlJoin> join = ((SqlSelectStatement)statement).GetJoins();
         for (int h = 0; h < join.Size(); h++)
         {
            SqlJoin join_e = join.Get(h);
            if (join_e.GetTable().IsNestedQueryTable() && StringUtil.EqualsIgnoreCase(join_e.GetTable().GetAlias(), this_table_alias))
            {
               SqlQueryStatement stmt = join_e.GetTable().GetQuery();
               SqlColumn column = FindColumnByAlias(gc.GetAlias(), stmt.GetColumns());
               if (column != null)
                  return column;
            }
         }

         return gc;
      }

      private static SqlColumn FindColumnByAlias(string alias, SqlCollection<SqlColumn> columns)
      {
         if (StringUtil.IsNullOrEmpty(alias) || columns == null || columns.Size() == 0)
            return null;

         for (int i = 0; i < columns.Size(); i++)
         {
            if (StringUtil.EqualsIgnoreCase(alias, columns.Get(i).GetAlias()))
               return columns.Get(i);
         }
         return null;
      }

      /// <summary>
      /// Checks whether the function of the column executes on the server side.
      /// </summary>
      /// <param name="table">The table the column belongs to</param>
      /// <param name="column">The function column</param>
      /// <returns>True if the function executes on the server side.</returns>
      public bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn column)
      {
         // User functions
         if ((sourceResolver != null) && (sourceResolver.IsServerSideFunction(table, column)))
            return true;

         try
         {
            IFunction function = ResolveFunction(column);
            return (function != null && function.IsServerSideFunction());
         }
         catch (Exception e)
         {
            return false;
         }
      }

      private static IFunction ResolveLocalFunction(IFunctionResolver p, string name, bool no_table)
      {
         if (StringUtil2.EqualsIgnoreCase(name, "CAST"))
            return new CastFunction();
         else if (StringUtil2.EqualsIgnoreCase(name, "CASE"))
            return new CaseFunction();
         else if (StringUtil2.EqualsIgnoreCase(name, "ISNULL"))
            return new IsNullFunction();
         else if (StringUtil2.EqualsIgnoreCase(name, "COUNT"))
            return new CountFunction(no_table ? false : true);
         else if (StringUtil2.EqualsIgnoreCase(name, "BIG_COUNT"))
            return new BigCountFunction(no_table ? false : true);
         else if (StringUtil2.EqualsIgnoreCase(name, "SUM"))
            return new SumFunction(no_table ? false : true);
         else if (StringUtil2.EqualsIgnoreCase(name, "AVG"))
            return new AverageFunction(no_table ? false : true);
         else if (StringUtil2.EqualsIgnoreCase(name, "MIN"))
            return new MinFunction(no_table ? false : true);
         else if (StringUtil2.EqualsIgnoreCase(name, "MAX"))
            return new MaxFunction(no_table ? false : true);
         else if (StringUtil2.EqualsIgnoreCase(name, "STRING_AGG"))
            return new StringAggFunction(no_table ? false : true);
         return p.Lookup(name, 1, null);
      }

      /// <summary>
      /// Within a table-valued function statement, the functions are resolved being the columns functions and some 
      /// registered and supported. This method resolved those known functions to execute in the client during full
      /// query evaluation.
      /// </summary>
      /// <param name="function_name">Function in a table-valued statement</param>
      /// <returns>A new object function to execute the functions that need translation.</returns>
      public static IFunction CreateDefaultFunction(string function_name)
      {
         IFunction res_function;
         if (StringUtil2.EqualsIgnoreCase(function_name, "SUM"))
            res_function = new GenericFunction("SUM", -99, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "AVG"))
            res_function = new GenericFunction("AVG", -99, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "MIN"))
            res_function = new GenericFunction("MIN", -99, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "MAX"))
            res_function = new GenericFunction("MAX", -99, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "COUNT"))
            res_function = new GenericFunction("COUNT", 11, 0, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "COUNT_BIG"))
            res_function = new GenericFunction("COUNT_BIG", 12, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "COUNT_DISTINCT"))
            res_function = new GenericFunction("COUNT_DISTINCT", 11, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "STRING_AGG"))
            res_function = new GenericFunction("STRING_AGG", 16, 1, 1, true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "CASE"))
            res_function = new CaseFunction(true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "CAST"))
            res_function = new CastFunction(true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "EXPR"))
            res_function = new ExpressionFunction(true);
         else if (StringUtil2.EqualsIgnoreCase(function_name, "ISNULL"))
            res_function = new IsNullFunction(true);
         else
         {
            int type = -99;
            if (builtInFunctions.ContainsKey(function_name))
            {
               IFunction f = builtInFunctions.Get(function_name);
               if (f != null && f.GetReturnDataType() != -99)
                  type = f.GetReturnDataType();
            }
            res_function = new GenericFunction(function_name, type, 0, 255);
         }
         return res_function;
      }
   }

   // Handles all the Batch Operations for OData.
   internal partial class BatchManager : IBatchOperationMgr
   {
      private ODataConnection2 _sqlEngine;
      private IBatchOperationMgr dataAccessBatchManager;
      private KeyValueMap<string, string> validatedStatements;
      private bool disableAutoCommit;
      private ILogger logger;
      internal int batchGeneration = 1;  // Batch sequence number, when batch executed
      private int logVerbosity;
      private KeyValueMap<StatementType, ItemList2<BatchEntry>> batchEntries = new KeyValueMap<StatementType, ItemList2<BatchEntry>>();

      public BatchManager(ODataConnection2 sqlEngine)
      {
         _sqlEngine = sqlEngine;
         validatedStatements = new KeyValueMap<string, string>();

         try
         {
            dataAccessBatchManager = FindBatchManager(sqlEngine); // Batch operation manager from the data access layer
         }
         catch (System.Exception e) { }

         disableAutoCommit = _sqlEngine.GetBoolProperty("DisableAutoCommitInBatch", _sqlEngine.GetBoolOption(DbOptions.DisableAutoCommitInBatch, true));
         logVerbosity = _sqlEngine.GetLogVerbosity();
         this.logger = _sqlEngine.GetLogger();

         if (this.logger != null && logVerbosity >= 2)
         {
            batchEntries = new KeyValueMap<StatementType, ItemList2<BatchEntry>>();
         }
      }

      private void AddBatchEntry(SqlParser stmt)
      {
         int batchId = dataAccessBatchManager.GetBatchCount() - 1;
         StatementType ws = stmt.GetStatementType();
         SqlTable tb = stmt.GetStatement() == null ? null : (stmt.GetStatement().GetTable());

         if (!batchEntries.ContainsKey(ws))
            batchEntries.Put(ws, new ItemList2<BatchEntry>());

         batchEntries.Get(ws).Add(new BatchEntry(batchId, tb));
      }

      public void AddBatch(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.SqlParser sqlStmt)
      {
         if (dataAccessBatchManager != null)
         {
            ValidateStatement(sqlStmt);

            if (this.logger != null && logVerbosity >= 4)
            {
               SqlStringBuilder sb = new SqlStringBuilder();
               sb.Append("Executing general addbatch operation.");
               sb.Append(" Query:");
               string query = sqlStmt.GetStatement() == null ? sqlStmt.GetOriginal() : sqlStmt.GetStatement().ToString();
               sb.Append(query);
               sb.Append(".");
               _sqlEngine.WriteNamedCount(sb.ToString(), 4);
            }

            dataAccessBatchManager.AddBatch(stmt, sqlStmt);

            if ((this.logger != null) && (logVerbosity >= 2))
            {
               this.AddBatchEntry(sqlStmt);
            }
         }
      }

      public void AddBatch(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.SqlParser sqlStmt, QueryParameterCollection parms)
      {
         if (dataAccessBatchManager != null)
         {
            ValidateStatement(sqlStmt);

            if (this.logger != null && logVerbosity >= 4)
            {
               SqlStringBuilder sb = new SqlStringBuilder();
               sb.Append("Executing general addbatch operation.");
               sb.Append(" Query:");
               string query = sqlStmt.GetStatement() == null ? sqlStmt.GetOriginal() : sqlStmt.GetStatement().ToString();
               sb.Append(query);
               sb.Append(".");
               _sqlEngine.WriteNamedCount(sb.ToString(), 4);
            }

            dataAccessBatchManager.AddBatch(stmt, sqlStmt, parms);

            if (this.logger != null)
            {
               if (logVerbosity >= 4)
               {
                  SqlStringBuilder sb = new SqlStringBuilder();
                  sb.Append("Inserted data. Parameters:");
                  for (int n = 0; n < parms.Size(); n++)
                  {
                     if (n != 0)
                        sb.Append(",");

                     object value = parms.Get(n).GetOriginalValue();
                     if (value == null)
                        sb.Append("[null]");
                     else if (value == ProviderBase2.SyncRoot)
                        sb.Append("EXPLICIT_NULL");
                     else
                        sb.Append(value);
                  }
                  sb.Append(".");
                  _sqlEngine.WriteNamedCount(sb.ToString(), 4);
               }
               if (logVerbosity >= 2)
               {
                  this.AddBatchEntry(sqlStmt);
               }
            }
         }
      }

      public void ClearBatch()
      {
         validatedStatements.Clear();

         if (dataAccessBatchManager != null)
            dataAccessBatchManager.ClearBatch();

         if (batchEntries != null)
            batchEntries.Clear();
      }

      public int[] ExecuteBatch()
      {
         bool transaction_started = false;
         try
         {
            if (disableAutoCommit && IsAutoCommit()) // true if auto commit must be disabled in batch and it is currently enabled.
            {
               transaction_started = SetAutoCommit(false);
            }
         }
         catch (Exception e)
         {
            _sqlEngine.ExecuteWithArgs(2, LogModules.Execution, e.Message);
         }

         try
         {
            int[] ret_val = new int[0];
            if (dataAccessBatchManager != null)
            {
               ret_val = dataAccessBatchManager.ExecuteBatch();
               if (transaction_started)
                  _sqlEngine.CommitTransaction();
            }

            if (this.logger != null && logVerbosity >= 2)
            {
               LogBatchSummary();
            }
            return ret_val;
         }
         catch (Exception e)
         {
            if (transaction_started)
               _sqlEngine.RollbackTransaction();
            throw new ConnectorException("Batch", ExceptionFormatter.GetMessage(e), e);
         }
         finally
         {
            if (batchEntries != null)
               batchEntries.Clear();
            batchGeneration++;

            if (transaction_started)
               SetAutoCommit(true);
         }

      }

      private void LogBatchSummary()
      {
         KeyEnumerator n = StringUtil.GetKeyEnumerator<StatementType, ItemList2<BatchEntry>>(batchEntries);
         while (n.MoveNext())
         {
            StatementType ws = (StatementType)n.GetCurrent();
            ItemList2<BatchEntry> table_info_line = batchEntries.Get(ws);

            bool[] identified_tables = new bool[table_info_line.GetCount()];
            int line_count = 0;
            int affected_rows = 0;

            int error_count = 0;
            string op = ws.ToString();

            for (int i = 0; i < table_info_line.GetCount(); i++)
            {
               if (identified_tables[i])
                  continue;

               BatchEntry table_info_item = table_info_line.GetItem(i);
               string table_fullname = (table_info_item.Table == null ? "UNKNOWN TABLE" : table_info_item.Table.GetFullName());

               for (int j = i; j < table_info_line.GetCount(); j++)
               {
                  if (identified_tables[j])
                     continue;
                  BatchEntry table_info_item_sec = table_info_line.GetItem(j);
                  string table_fullname_sec = (table_info_item_sec.Table == null ? "UNKNOWN TABLE" : table_info_item_sec.Table.GetFullName());
                  if (table_fullname_sec.Equals(table_fullname))
                  {
                     identified_tables[j] = true;
                     line_count++;
                     affected_rows += GetBatchAffectedRows(table_info_item_sec.BatchIndex);
                     if (GetBatchError(table_info_item_sec.BatchIndex) != null)
                     {
                        _sqlEngine.WriteNamedCount("Executing batch failed. Error: " + StringUtil.GetErrorMessage(GetBatchError(table_info_item_sec.BatchIndex)), 1);
                        error_count++;
                     }
                  }
               }

               string data = LogMessages.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.",
                      op, table_fullname, line_count, affected_rows, error_count);
               _sqlEngine.ExecuteWithArgs(2, LogModules.Execution, data);
            }
         }
      }

      public int GetBatchAffectedRows(int batchLine)
      {
         if (dataAccessBatchManager != null)
            return dataAccessBatchManager.GetBatchAffectedRows(batchLine);
         return 0;
      }

      // Returns the exception that was thrown for a given batch operation, or null if no exception
      // was thrown.
      public Exception GetBatchError(int batchLine)
      {
         if (dataAccessBatchManager != null)
            return dataAccessBatchManager.GetBatchError(batchLine);
         return null;
      }

      // Gets the number of elements in the batch
      public int GetBatchCount()
      {
         if (dataAccessBatchManager != null)
            return dataAccessBatchManager.GetBatchCount();
         return 0;
      }

      public void SetContextVariable(string varName, string varValue)
      {
         if (dataAccessBatchManager != null)
            dataAccessBatchManager.SetContextVariable(varName, varValue);
      }

      // Retrieve the Batch Operation Manager from the Data Access Layer
      private static EvdeFen.Sql.IBatchOperationMgr FindBatchManager(ODataConnection2 sqlEngine)
      {
         for (EvdeFen.Sql.IDataAccess myDataAccess = sqlEngine.GetDataAccess(); (myDataAccess != null); myDataAccess = myDataAccess.GetNext())
         {
            if (myDataAccess is EvdeFen.Sql.IBatchOperationMgr)
               return (EvdeFen.Sql.IBatchOperationMgr)myDataAccess;
         }
         return null;
      }

      private bool IsAutoCommit()
      {
         return _sqlEngine.GetAutoCommit();
      }

      // Sets the auto commit mode of the connection.
      private bool SetAutoCommit(bool ident)
      {
         _sqlEngine.SetAutoCommit(ident);
         return true;
      }

      // Used when engine cannot handle the batch operations
      private void ValidateStatement(EvdeFen.Sql.SqlParser sqlStmt)
      {
         if (sqlStmt != null && sqlStmt.GetOriginal() != null)
         {
            if (validatedStatements.ContainsKey(sqlStmt.GetOriginal()))
               return;

            BatchWriteValidator.ValidateBatchCommand(sqlStmt, _sqlEngine);
            validatedStatements.Put(sqlStmt.GetOriginal(), "true");
         }
      }

   }

   /// <summary>
   /// Identifies the table line the batch operation and batch id the operation belongs so it is possible to identify 
   /// the error and faulted operation.
   /// </summary>
   internal sealed class BatchEntry
   {
      public readonly SqlTable Table;
         public readonly int BatchIndex;

      internal BatchEntry(int batch_id, SqlTable table)
      {
         this.BatchIndex = batch_id;
         this.Table = table;

      }
   }

   /// <summary>
   /// Type information ConnectionHandler specific to Odata
   /// </summary>
   internal class DataTypeProvider : EvdeFen.Sql.IDataTypeExtension, EvdeFen.Sql.ISupportConnection
   {
      private EvdeFen.Sql.IDataConnection _connection;
      private string platform;

      public void SetConnection(EvdeFen.Sql.IDataConnection conn)
      {
         _connection = conn;
      }

      public EvdeFen.Sql.IDataConnection GetConnection()
      {
         return _connection;
      }

      public  virtual void SetPlatform(string platform)
      {
            this.platform = platform;
      }
      public virtual EvdeFen.Sql.DataTypeInfo[] GetSupportedDataTypes()
      {
         if (StringUtil.EqualsIgnoreCase("odbc", platform))
            return null;

         return new EvdeFen.Sql.DataTypeInfo[]
         {
            new EvdeFen.Sql.DataTypeInfo("tinyint", 2, 3, null, null, null, 1, false, 2, false, false, false, "tinyint", 0, 0, null, 10),
            new EvdeFen.Sql.DataTypeInfo("smallint", 10, 5, null, null, null, 1, false, 2, false, false, false, "smallint", 0, 0, null, 10),
            new EvdeFen.Sql.DataTypeInfo("int", 11, 10, null, null, null, 1, false, 2, false, false, false, "int", 0, 0, null, 10),
            new EvdeFen.Sql.DataTypeInfo("bigint", 12, 19, null, null, null, 1, false, 2, false, false, false, "bigint", 0, 0, null, 10),
            new EvdeFen.Sql.DataTypeInfo("float", 15, 7, null, null, null, 1, false, 2, false, false, false, "float", null, null, null, 2),
            new EvdeFen.Sql.DataTypeInfo("double", 8, 15, null, null, null, 1, false, 2, false, false, false, "double", null, null, null, 10),
            new EvdeFen.Sql.DataTypeInfo("numeric", 21, 38, null, null, null, 1, false, 2, false, false, false, "numeric", 0, 38, null, 10),
            new EvdeFen.Sql.DataTypeInfo("decimal", 7, 38, null, null, null, 1, false, 2, false, false, false, "decimal", 0, 38, null, 10),
            new EvdeFen.Sql.DataTypeInfo("bit", 3, 1, null, null, null, 1, false, 2, null, false, null, "bit", 0, 0, null, null),
            new EvdeFen.Sql.DataTypeInfo("date", 5, 10, "'", "'", null, 1, false, 3, null, false, null, "date", null, 0, 1, null),
            new EvdeFen.Sql.DataTypeInfo("datetime", 6, 27, "'", "'", null, 1, false, 3, null, false, null, "datetime", 0, 7, 3, null),
            new EvdeFen.Sql.DataTypeInfo("time", 17, 16, "'", "'", null, 1, false, 3, null, false, null, "time", 0, 7, 0, null),
            new EvdeFen.Sql.DataTypeInfo("varchar", 16, 2000, "'", "'", null, 1, false, 3, null, false, null, "varchar", null, null, null, null),
            new EvdeFen.Sql.DataTypeInfo("char", 23, 2000, "'", "'", null, 1, false, 3, null, false, null, "char", null, null, null, null),
            new EvdeFen.Sql.DataTypeInfo("binary", 1, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null),
            new EvdeFen.Sql.DataTypeInfo("uuid", 9, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null)
         };
      }

      public virtual string GetDataTypeName(EvdeFen.Sql.ColumnInfo columnInfo)
      {
         return null;
      }

      public virtual bool CanConvertTo(EvdeFen.Sql.ColumnInfo columnInfo, int type)
      {
         return false;
      }

      public virtual Object ConvertTo(Object value, EvdeFen.Sql.ColumnInfo columnInfo, int type)
      {
         return null;
      }
   }

   /// <summary>
   /// Get the list of primary key columns for an entity in the provider
   /// and creates a list of primary key SqlColumns if those are not already defined on the table.
   /// </summary>
   internal class KeyColumnProvider : IMetadataProvider
   {
      public virtual EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetColumnCollection(EvdeFen.Sql.IDataMetadata metadata, StatementBase info)
      {
         EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keys = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
         EvdeFen.Sql.ColumnInfo[] infos = info.GetColumnInfo(metadata);
         foreach (EvdeFen.Sql.ColumnInfo column in infos)
         {
            string columnName = column.GetColumnName();
            if (column.GetIsKey())
               keys.Add(new EvdeFen.Sql.SqlGeneralColumn(columnName, columnName));
         }
         return keys;
      }
   }

   /// <summary>
   /// Dialect OData Service 
   /// </summary>
   internal class CustomDialect : EvdeFen.Sql.Dialect
   {
      public override string GetCustomCompareOp(EvdeFen.Sql.SqlTokenizer tokenizer)
      {
            string[] ops = AppConfig.Instance.GetConfigAsStringArray(DbOptions.SQLDialectCustomCompareOp);
            if (ops != null)
            {
                EvdeFen.Sql.SqlToken t1 = tokenizer.LookaheadToken2();
                foreach (string op in ops)
                {
                    if (t1.Equals(op))
                        return op;
                }
            }

            return null;
      }
   }

   /// <summary>
   /// Abstract class to access the implemented Function Resolver.
   /// </summary>
   internal abstract class FunctionResolverBase : EvdeFen.Sql.IFunctionResolver, EvdeFen.Sql.ISupportConnection
   {
      protected internal EvdeFen.Sql.IDataConnection dataConnection;

      public abstract EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn column);
      public abstract EvdeFen.Sql.IFunction Lookup(string opName, int resolutionType, string resolutionMethodPrecedence);
      public abstract void Register(EvdeFen.Sql.IFunction function);
      public abstract bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn column);

      public void SetConnection(EvdeFen.Sql.IDataConnection conn)
      {
         this.dataConnection = conn;
      }

      public EvdeFen.Sql.IDataConnection GetConnection()
      {
         return this.dataConnection;
      }
   }
}
