/*
 * Maps SQL function names to IFunction implementations, deciding whether a function comes from the
 * source, runs on the server or is computed locally. A static builtin table is filled when the
 * type is first used, and RegisterGlobalFunction can extend it for every resolver. Each instance
 * needs Initialize to obtain its source resolver and mode. Lookup then checks the source, the
 * builtin and server maps by scope and mode, and finally the local and registered maps, which
 * child resolvers and scopes share by reference. ResolveFormulaFunction picks the lookup scope for
 * a formula column by testing whether it and its nested formulas can run on the server.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal sealed class FunctionResolver : IFunctionResolver
    {
        /// <summary>
        /// Shared by all instances; filled by RegisterBuiltins from FunctionRegistry and extended
        /// by RegisterGlobalFunction.
        /// </summary>
        private static FunctionTable<string, IFunction> builtinFunctions;
        /// <summary>
        /// Server-side functions registered globally; each instance copies them into its server map
        /// only when that map is first built.
        /// </summary>
        private static ItemList<IFunction> globalServerFunctions;
        /// <summary>
        /// Built lazily on the first GetServerFunctions call and kept for the life of this
        /// instance.
        /// </summary>
        private TypedHashtable<string, IFunction> serverFunctions;
        private TypedHashtable<string, IFunction> localFunctions;
        private TypedHashtable<string, IFunction> registeredFunctions;
        private SqlStatement statement;
        private IDataContext context;
        private IFunctionResolver sourceResolver;
        /// <summary>
        /// Read in Initialize with WithoutPrecedence as default, and used by Lookup whenever a
        /// caller passes a null mode.
        /// </summary>
        private string resolveMode;
        private bool supportSeparateParams;

        static FunctionResolver()
        {
            RegisterBuiltins();
        }

        public FunctionResolver(IDataContext context) : this(context, (FunctionResolver)null)
        {
        }

        /// <summary>
        /// A child shares the parent's registered and local maps by reference, so entries added to
        /// an existing map are seen by both; a map the parent creates later is not picked up.
        /// </summary>
        public FunctionResolver(IDataContext context, FunctionResolver parent)
        {
            this.context = context;
            if (parent != null)
            {
                registeredFunctions = parent.registeredFunctions;
                this.localFunctions = parent.localFunctions;
            }
        }

        /// <summary>
        /// Until this runs, sourceResolver and the resolve mode stay null and Lookup skips the
        /// source resolver.
        /// </summary>
        public void Initialize()
        {
            sourceResolver = (IFunctionResolver)context.CreateInstance(typeof(IFunctionResolver));
            this.resolveMode = context.GetStringOption(DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
            this.supportSeparateParams = context.GetBoolOptionFor(DbOptions.SupportServerFuncWithSeparateParams, false);
        }

        /// <summary>
        /// Adds the provider's own CASE, CAST, ISNULL, SCOPE_IDENTITY and SYSTEM_VARIABLE handlers
        /// on top of the table obtained from FunctionRegistry.
        /// </summary>
        public static void RegisterBuiltins()
        {
            builtinFunctions = FunctionRegistry.GetFunctions();
            builtinFunctions.Jy("CASE", new CaseFunction());
            builtinFunctions.Jy("CAST", new CastFunction());
            builtinFunctions.Jy("ISNULL", new IsNullFunction2());
            builtinFunctions.Jy("SCOPE_IDENTITY", new ScopeIdentityFunction());
            builtinFunctions.Jy("SYSTEM_VARIABLE", new RowCountFunction());
        }

        /// <summary>
        /// The scope gets its own source resolver and server map, shares this resolver's local and
        /// registered maps and inherit setting, and is bound to the given statement for formula
        /// resolution.
        /// </summary>
        public FunctionResolver CreateScope(SqlStatement scopeStatement)
        {
            FunctionResolver scope = new FunctionResolver(context);
            scope.Initialize();
            scope.localFunctions = this.localFunctions;
            scope.registeredFunctions = registeredFunctions;
            scope.inheritRegistered = inheritRegistered;
            scope.statement = scopeStatement;
            return scope;
        }

        /// <summary>
        /// Server-side functions go to the global server list, where names are not de-duplicated;
        /// all others are passed to the shared builtin table under the upper-cased name. A function
        /// whose name StringUtil2.ge rejects is ignored.
        /// </summary>
        public static void RegisterGlobalFunction(IFunction function)
        {
            string name = function == null ? null : function.GetName();
            if (StringUtil2.ge(name))
            {
                return;
            }
            string key = name.ToUpper();
            if (function.IsServerSideFunction())
            {
                if (globalServerFunctions == null)
                {
                    globalServerFunctions = new ItemList<IFunction>();
                }
                globalServerFunctions.Add(function);
                return;
            }
            builtinFunctions.Jy(key, function);
        }

        /// <summary>
        /// Local functions are keyed by upper-cased name and are consulted by Lookup only after the
        /// builtin and server maps.
        /// </summary>
        public void RegisterLocalFunction(IFunction function)
        {
            string name = function == null ? null : function.GetName();
            if (StringUtil2.ge(name))
            {
                return;
            }
            string key = name.ToUpper();
            if (this.localFunctions == null)
            {
                this.localFunctions = new TypedHashtable<string, IFunction>();
            }
            this.localFunctions.Put(key, function);
        }

        /// <summary>
        /// When false, Lookup skips registeredFunctions, though local functions are still found.
        /// </summary>
        private bool inheritRegistered = true;

        public void SetInheritRegistered(bool value)
        {
            inheritRegistered = value;
        }

        /// <summary>
        /// Order: the source resolver first, with its failures ignored; then the scope-specific
        /// maps; then local functions; then registered ones. A hit from the source resolver is
        /// returned as-is whatever the scope.
        /// </summary>
        public IFunction Lookup(string name, int scope, string mode)
        {
            if (mode == null)
            {
                mode = this.resolveMode;
            }
            IFunction function = null;
            if (sourceResolver != null)
            {
                try
                {
                    function = sourceResolver.Lookup(name, scope, mode);
                    if (function != null)
                    {
                        return function;
                    }
                }
                catch (Exception)
                {
                }
            }
            TypedHashtable<string, IFunction> serverFunctionMap = this.GetServerFunctions();
            string key = name.ToUpper();
            // Scope 1 consults only the builtin table at this stage.
            if (scope == 1)
            {
                if (builtinFunctions.ContainsKey(key))
                {
                    return builtinFunctions.hM(key);
                }
            }
            else if (scope == 2)
            {
                if (serverFunctionMap.ContainsKey(key))
                {
                    return serverFunctionMap.Get(key);
                }
                // In FullFunction mode any name missing from the server map gets a new
                // placeholder; in UnregisteredFunction mode only names also absent from the
                // builtin table do. For example, an unknown name myfunc in either mode yields
                // CreateBuiltinFunction("myfunc").
                if (StringUtil2.ch("FullFunction", mode))
                {
                    return CreateBuiltinFunction(name);
                }
                if (StringUtil2.ch("UnregisteredFunction", mode) && !builtinFunctions.ContainsKey(key))
                {
                    return CreateBuiltinFunction(name);
                }
            }
            else if (scope == 0)
            {
                // The mode sets precedence for scope 0: WithoutPrecedence tries builtins before
                // server functions, Disable tries builtins only, and any other mode tries server
                // functions first.
                if (StringUtil2.ch("WithoutPrecedence", mode))
                {
                    if (builtinFunctions.ContainsKey(key))
                    {
                        return builtinFunctions.hM(key);
                    }
                    if (serverFunctionMap.ContainsKey(key))
                    {
                        return serverFunctionMap.Get(key);
                    }
                }
                else if (StringUtil2.ch("Disable", mode))
                {
                    if (builtinFunctions.ContainsKey(key))
                    {
                        return builtinFunctions.hM(key);
                    }
                }
                else
                {
                    if (serverFunctionMap.ContainsKey(key))
                    {
                        return serverFunctionMap.Get(key);
                    }
                    if (builtinFunctions.ContainsKey(key))
                    {
                        return builtinFunctions.hM(key);
                    }
                }
            }
            if (this.localFunctions != null && this.localFunctions.ContainsKey(key))
            {
                function = this.localFunctions.Get(key);
            }
            if (function == null && inheritRegistered && registeredFunctions != null && registeredFunctions.ContainsKey(key))
            {
                function = registeredFunctions.Get(key);
            }
            // A local or registered function that is server-side is refused for scope 1 by
            // returning null; other scopes receive it unchanged.
            if (function != null)
            {
                if (scope == 1 && function.IsServerSideFunction())
                {
                    return null;
                }
                if (scope == 2)
                {
                    function.IsServerSideFunction();
                    return function;
                }
            }
            return function;
        }

        public IFunction ResolveFunction(SqlFormulaColumn column)
        {
            if (sourceResolver != null)
            {
                IFunction function = sourceResolver.ResolveFunction(column);
                if (function != null)
                {
                    return function;
                }
            }
            // Falls back to the static resolution with this resolver's statement and mode and the
            // context's query evaluation.
            return ResolveFormulaFunction(this, context.GetQueryEvaluation(), this.statement, column, this.resolveMode);
        }

        public void Register(IFunction function)
        {
            string name = function == null ? null : function.GetName();
            if (StringUtil2.ge(name))
            {
                return;
            }
            string key = name.ToUpper();
            // Duplicates are detected with a scope 0 Lookup under the current mode, so a name
            // already known to the source resolver, to the maps that mode consults, or to the
            // local and registered maps is rejected; the maps compare names in upper case.
            if (Lookup(name, 0, this.resolveMode) != null)
            {
                throw new ProviderException("Functions", ErrorFactory2.b("The function '{0}' already exists.", new object[]{name}));
            }
            if (registeredFunctions == null)
            {
                // Created on first registration; a scope or child built before this point keeps
                // its null reference and never sees the new map.
                registeredFunctions = new TypedHashtable<string, IFunction>();
            }
            registeredFunctions.Put(key, function);
        }

        public TypedHashtable<string, IFunction> GetServerFunctions()
        {
            // Configured names map to placeholder functions, a repeated name keeping its first
            // entry; global server functions are put in afterwards without that check, and globals
            // registered after this build are not seen by this instance.
            if (serverFunctions == null)
            {
                serverFunctions = new TypedHashtable<string, IFunction>();
                string[] names = context.GetStringArrayOption(DbOptions.ServerSideFunctions, null);
                for (int index = 0; names != null && index < names.Length; index++)
                {
                    string key = names[index].ToUpper();
                    if (!serverFunctions.ContainsKey(key))
                    {
                        serverFunctions.Put(key, CreateBuiltinFunction(key));
                    }
                }
                if (globalServerFunctions != null)
                {
                    for (int index = 0; index < globalServerFunctions.CM(); index++)
                    {
                        IFunction function = globalServerFunctions.hx(index);
                        if (function != null)
                        {
                            string name = function.GetName();
                            if (!StringUtil2.ge(name))
                            {
                                serverFunctions.Put(name.ToUpper(), function);
                            }
                        }
                    }
                }
            }
            return serverFunctions;
        }

        public bool SupportsSeparateParams()
        {
            return this.supportSeparateParams;
        }

        public static IFunction ResolveFormulaFunction(FunctionResolver resolver, IQueryEvaluation evaluation, SqlStatement statement, SqlFormulaColumn column, string mode)
        {
            string name = column.GetColumnName();
            bool supportNoTable = ConfigHost.b.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false);
            // A statement counts as table-less when it is missing, has no table, or its table name
            // is one that SqlUtilities.IsNoTable recognises.
            bool noTable = statement == null || (statement.GetTable() == null || SqlUtilities.IsNoTable(statement.GetTable().GetName()));
            IFunction function = null;
            if (mode != null && StringHelper.n(mode, "Disable"))
            {
                function = CreateDisabledFunction(resolver, name, noTable);
            }
            else if (mode != null && StringHelper.n(mode, "FullFunction") && !noTable | supportNoTable)
            {
                try
                {
                    // Lookup failures are swallowed so an unresolved name still falls back to a
                    // placeholder from CreateBuiltinFunction.
                    function = resolver.Lookup(name, 2, null);
                }
                catch (Exception)
                {
                }
                if (function == null)
                {
                    function = CreateBuiltinFunction(name);
                }
            }
            else
            {
                // The server map is searched only when the column and all its nested formulas can
                // run on the server; otherwise the lookup is limited to builtins.
                if (CanRunOnServer(resolver, evaluation, statement, column))
                {
                    function = resolver.Lookup(name, 2, null);
                }
                else
                {
                    function = resolver.Lookup(name, 1, null);
                }
                // Because | binds tighter than &&, the table test reads (!noTable |
                // supportNoTable), as in the FullFunction branch: in UnregisteredFunction mode an
                // unresolved name becomes an upper-cased DummyFunction only when the statement has
                // a table or table-less queries are supported.
                if (function == null && mode != null && StringHelper.n(mode, "UnregisteredFunction") && !noTable | supportNoTable)
                {
                    function = new DummyFunction(name.ToUpper(), -99, 0, 1000);
                }
            }
            return function;
        }

        /// <summary>
        /// A known non-server function is refused at once and a known server-side aggregate is
        /// accepted at once. Anything else, an unknown name included, passes only if neither the
        /// column nor its table references are among the statement's unsupported elements and every
        /// nested formula parameter passes the same test.
        /// </summary>
        private static bool CanRunOnServer(FunctionResolver resolver, IQueryEvaluation evaluation, SqlStatement statement, SqlFormulaColumn column)
        {
            string name = column.GetColumnName();
            IFunction function = resolver.Lookup(name, 0, null);
            if (function != null)
            {
                if (!function.IsServerSideFunction())
                {
                    return false;
                }
                if (function.IsAggregateFunction())
                {
                    return true;
                }
            }
            ItemList<object> unsupported = null;
            if (statement != null)
            {
                // CanExecute runs on a fresh query built from the whole statement, so each
                // recursive call repeats this evaluation.
                unsupported = evaluation.CanExecute(new SQLQuery(new SqlParser(statement), 1)).GetUnsupportedElements();
            }
            if (unsupported != null && unsupported.Contains(column) || HasUnsupportedReference(resolver, column, unsupported, resolver.SupportsSeparateParams()))
            {
                return false;
            }
            foreach (SqlExpression parameter in column.GetParameters())
            {
                if (parameter is SqlFormulaColumn && !CanRunOnServer(resolver, evaluation, statement, (SqlFormulaColumn)parameter))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the column's references cannot go to the server as one call. Without
        /// separate-parameter support all column parameters must share one table alias, so f(a.x,
        /// b.y) returns true at b.y. It also returns true when a parameter's table alias matches an
        /// unsupported join's table, or its subquery text equals an unsupported element's text.
        /// </summary>
        private static bool HasUnsupportedReference(IFunctionResolver resolver, SqlFormulaColumn column, ItemList<object> unsupported, bool separateParams)
        {
            string alias = null;
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            for (int index = 0; index < parameters.Size(); index++)
            {
                SqlExpression parameter = parameters.Get(index);
                if (parameter is SqlGeneralColumn)
                {
                    SqlTable table = ((SqlGeneralColumn)parameter).GetTable();
                    SqlQueryStatement query = null;
                    if (table != null)
                    {
                        query = table.GetQuery();
                        if (!separateParams)
                        {
                            if (alias != null)
                            {
                                if (!StringUtil2.ch(alias, table.GetAlias()))
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                alias = table.GetAlias();
                            }
                        }
                    }
                    if (unsupported != null)
                    {
                        for (int item = 0; item < unsupported.CM(); item++)
                        {
                            if (unsupported.hx(item) is SqlJoin)
                            {
                                SqlJoin join = (SqlJoin)unsupported.hx(item);
                                if (table != null && StringUtil2.ch(table.GetAlias(), join.GetTable().GetAlias()))
                                {
                                    return true;
                                }
                            }
                            else if (query != null && query.ToString().Equals(unsupported.hx(item).ToString()))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The source resolver can only add a positive answer; otherwise the resolved function
        /// decides, and any exception during resolution counts as not server-side.
        /// </summary>
        public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn column)
        {
            if (sourceResolver != null && sourceResolver.IsServerSideFunction(table, column))
            {
                return true;
            }
            try
            {
                IFunction function = ResolveFunction(column);
                return function != null && function.IsServerSideFunction();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Used in Disable mode: the listed names get concrete implementations, with the aggregates
        /// told through their constructor whether a table is present; any other name falls back to
        /// a scope 1 Lookup.
        /// </summary>
        private static IFunction CreateDisabledFunction(IFunctionResolver resolver, string name, bool noTable)
        {
            if (StringHelper.n(name, "CAST"))
            {
                return new CastFunction();
            }
            if (StringHelper.n(name, "CASE"))
            {
                return new CaseFunction();
            }
            if (StringHelper.n(name, "ISNULL"))
            {
                return new IsNullFunction2();
            }
            if (StringHelper.n(name, "COUNT"))
            {
                return new CountAggregateFunction(!noTable);
            }
            if (StringHelper.n(name, "BIG_COUNT"))
            {
                return new CountBigAggregateFunction(!noTable);
            }
            if (StringHelper.n(name, "SUM"))
            {
                return new SumFunction(!noTable);
            }
            if (StringHelper.n(name, "AVG"))
            {
                return new AverageFunction(!noTable);
            }
            if (StringHelper.n(name, "MIN"))
            {
                return new MinFunction(!noTable);
            }
            if (StringHelper.n(name, "MAX"))
            {
                return new MaxFunction(!noTable);
            }
            return resolver.Lookup(name, 1, null);
        }

        /// <summary>
        /// Known aggregates and special forms get fixed placeholders or flagged instances; any
        /// other name becomes a DummyFunction that borrows the builtin's return type when one is
        /// registered and differs from -99.
        /// </summary>
        public static IFunction CreateBuiltinFunction(string name)
        {
            IFunction function;
            if (StringHelper.n(name, "SUM"))
            {
                function = new DummyFunction("SUM", -99, 1, 1, true);
            }
            else if (StringHelper.n(name, "AVG"))
            {
                function = new DummyFunction("AVG", -99, 1, 1, true);
            }
            else if (StringHelper.n(name, "MIN"))
            {
                function = new DummyFunction("MIN", -99, 1, 1, true);
            }
            else if (StringHelper.n(name, "MAX"))
            {
                function = new DummyFunction("MAX", -99, 1, 1, true);
            }
            else if (StringHelper.n(name, "COUNT"))
            {
                function = new DummyFunction("COUNT", 11, 0, 1, true);
            }
            else if (StringHelper.n(name, "COUNT_BIG"))
            {
                function = new DummyFunction("COUNT_BIG", 12, 1, 1, true);
            }
            else if (StringHelper.n(name, "COUNT_DISTINCT"))
            {
                function = new DummyFunction("COUNT_DISTINCT", 11, 1, 1, true);
            }
            else if (StringHelper.n(name, "CASE"))
            {
                function = new CaseFunction(true);
            }
            else if (StringHelper.n(name, "CAST"))
            {
                function = new CastFunction(true);
            }
            else if (StringHelper.n(name, "EXPR"))
            {
                function = new ExpressionFunction(true);
            }
            else if (StringHelper.n(name, "ISNULL"))
            {
                function = new IsNullFunction2(true);
            }
            else
            {
                int returnType = -99;
                // The builtin table is searched with the name exactly as given; GetServerFunctions
                // passes upper-cased names, while the other callers pass the name unchanged.
                if (builtinFunctions.ContainsKey(name))
                {
                    IFunction builtin = builtinFunctions.hM(name);
                    if (builtin != null && builtin.GetReturnDataType() != -99)
                    {
                        returnType = builtin.GetReturnDataType();
                    }
                }
                function = new DummyFunction(name, returnType, 0, 255);
            }
            return function;
        }
    }
}
