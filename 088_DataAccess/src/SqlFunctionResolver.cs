/*
 * Maps SQL function names in parsed statements to IFunction objects and decides whether a function
 * is evaluated locally or executed on the server. Functions come from static built-ins, a static
 * list of global server-side functions, a per-instance server map built lazily from the
 * ServerSideFunctions option and that list, local and registered maps shared with the parent or
 * statement resolvers, and an optional parent resolver from the host that is asked first. Lookup's
 * mode selects the tables: 1 for built-ins, 2 for server functions, 0 for both, in an order set by
 * the resolution mode. ResolveColumnFunction picks the mode from the resolution setting and from
 * CanPushDown, which checks the query evaluation's unsupported elements and recurses into nested
 * formulas.
 */
namespace DataAccess
{
using EvdeFen.Sql;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

/// <summary>
/// Static tables are shared by every resolver in the process, so AddGlobalFunction affects all of
/// them. serverFunctionLookup, however, is built once per instance, and a resolver that has already
/// built it does not see server functions added later.
/// </summary>
internal sealed class SqlFunctionResolver : IFunctionResolver
{
    /// <summary>
    /// Builtin functions.
    /// </summary>
    private static GroupedDictionary<string, IFunction> BUILTIN_FUNCTIONS;
    /// <summary>
    /// Global user defined functions.
    /// </summary>
    private static ItemList2<IFunction> SERVER_SIDE_FUNCTIONS;
    /// <summary>
    /// Mapping function by name: server side function
    /// </summary>
    private KeyValueMap<string, IFunction> serverFunctionLookup;
    /// <summary>
    /// Mapping function by name: local user defined function
    /// </summary>
    private KeyValueMap<string, IFunction> localFunctions;
    /// <summary>
    /// Mapping function by name: registered function
    /// </summary>
    private KeyValueMap<string, IFunction> registeredFunctions;
    /// <summary>
    /// statement
    /// </summary>
    private SqlStatement statement;
    /// <summary>
    /// Supplies options, the parent resolver and the query evaluation; option-based fields stay
    /// unset until InitializeOptions runs.
    /// </summary>
    private IConnectionHost host;
    /// <summary>
    /// Parent resolver.
    /// </summary>
    private IFunctionResolver parentResolver;
    /// <summary>
    /// function resolution option
    /// </summary>
    private string resolutionMode;
    /// <summary>
    /// Read from SupportServerFuncWithSeparateParams, default false. While false,
    /// HasUnsupportedReference requires every table-bound column parameter of a function to come
    /// from tables with one alias.
    /// </summary>
    private bool supportsSeparateParams;
    /// <summary>
    /// True by default; when false Lookup skips registeredFunctions, although Register still adds
    /// to that map.
    /// </summary>
    private bool useRegisteredFunctions;

    /// <summary>
    /// Runs once when the type is initialized, so the built-in table exists before any instance or
    /// static method uses it.
    /// </summary>
    static SqlFunctionResolver()
    {
        RegisterBuiltIns();
    }

    public SqlFunctionResolver(IConnectionHost host) : this(host, null)
    {
    }

    /// <summary>
    /// With a parent, the child shares the parent's registered and local map objects, so functions
    /// added to an existing map are visible to both. A map that is still null in the parent is
    /// created separately by whichever resolver first adds to it. Options, the flag and the
    /// statement are not copied here.
    /// </summary>
    public SqlFunctionResolver(IConnectionHost host, SqlFunctionResolver parent)
    {
        this.useRegisteredFunctions = true;
        this.host = host;
        if (parent != null)
        {
            this.registeredFunctions = parent.registeredFunctions;
            this.localFunctions = parent.localFunctions;
        }
    }

    /// <summary>
    /// CreateForStatement calls this; a resolver built directly has no parent resolver or
    /// resolution mode until it is called.
    /// </summary>
    public void InitializeOptions()
    {
        // The host may return null, in which case Lookup, ResolveFunction and IsServerSideFunction
        // rely on this resolver's own tables.
        this.parentResolver = (IFunctionResolver) this.host.CreateInstance(typeof(IFunctionResolver));
        // Defaults to "WithoutPrecedence", which in mode 0 checks built-ins before server
        // functions.
        this.resolutionMode = this.host.GetStringOption(DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
        this.supportsSeparateParams = this.host.GetBoolOption(DbOptions.SupportServerFuncWithSeparateParams, false);
    }

    /// <summary>
    /// Reassigns the table from FunctionRegistryFactory.U and adds five names in upper case,
    /// matching the upper-cased keys Lookup tests with ContainsKey; SYSTEM_VARIABLE is backed by
    /// RowCountFunction.
    /// </summary>
    public static void RegisterBuiltIns()
    {
        BUILTIN_FUNCTIONS = FunctionRegistryFactory.U();
        BUILTIN_FUNCTIONS.XB("CASE", new CaseFunction());
        BUILTIN_FUNCTIONS.XB("CAST", new CastFunction());
        BUILTIN_FUNCTIONS.XB("ISNULL", new IsNullFunction());
        BUILTIN_FUNCTIONS.XB("SCOPE_IDENTITY", new ScopeIdentityFunction());
        BUILTIN_FUNCTIONS.XB("SYSTEM_VARIABLE", new RowCountFunction());
    }

    /// <summary>
    /// The new resolver reads options afresh, getting its own parent instance, shares the local and
    /// registered maps, copies the flag and binds the statement used by ResolveFunction.
    /// serverFunctionLookup is not copied, so it is rebuilt lazily for each statement resolver.
    /// </summary>
    public SqlFunctionResolver CreateForStatement(SqlStatement statement)
    {
        SqlFunctionResolver resolver = new SqlFunctionResolver(this.host);
        resolver.InitializeOptions();
        resolver.localFunctions = this.localFunctions;
        resolver.registeredFunctions = this.registeredFunctions;
        resolver.useRegisteredFunctions = this.useRegisteredFunctions;
        resolver.statement = statement;
        return resolver;
    }

    /// <summary>
    /// A null function or an empty name is ignored. Server-side functions go to the static list
    /// that GetServerFunctions merges into each instance's map; all others go into the shared
    /// built-in table under the upper-cased name.
    /// </summary>
    public static void AddGlobalFunction(IFunction function)
    {
        string name = (function == null) ? null : function.GetName();
        if (StringUtil.IsNullOrEmpty(name))
        {
            return;
        }
        string key = name.ToUpper();
        if (function.IsServerSideFunction())
        {
            // The static list is created the first time a server-side function is added.
            if (SqlFunctionResolver.SERVER_SIDE_FUNCTIONS == null)
            {
                SqlFunctionResolver.SERVER_SIDE_FUNCTIONS = new ItemList2<IFunction>();
            }
            SqlFunctionResolver.SERVER_SIDE_FUNCTIONS.Add(function);
        }
        else
        {
            SqlFunctionResolver.BUILTIN_FUNCTIONS.XB(key, function);
        }
    }

    /// <summary>
    /// Null functions and empty names are ignored; the key is upper-cased so that Lookup finds the
    /// function whatever case the query uses.
    /// </summary>
    public void AddLocalFunction(IFunction function)
    {
        string name = (function == null) ? null : function.GetName();
        if (StringUtil.IsNullOrEmpty(name))
        {
            return;
        }
        string key = name.ToUpper();
        // A map created here belongs only to this instance unless resolvers are made from it
        // afterwards.
        if (this.localFunctions == null)
        {
            this.localFunctions = new KeyValueMap<string, IFunction>();
        }
        this.localFunctions.x(key, function);
    }

    /// <summary>
    /// Sets whether functions added through Register are looked up. </summary>
    /// <param name="enabled"> </param>
    public void SetUseRegisteredFunctions(bool enabled)
    {
        this.useRegisteredFunctions = enabled;
    }

    /// <summary>
    /// If the function is found and it is native (implemented by connector) then it will return null
    /// so that the query can be constructed without this function.
    /// </summary>
    /// <param name="name"> </param>
    public IFunction Lookup(string name, int mode, string resolution)
    {
        // A null resolution falls back to the configured mode; Register passes that mode
        // explicitly.
        if (resolution == null)
        {
            resolution = this.resolutionMode;
        }
        IFunction function = null;
        // The parent is asked first, and an exception from it is treated the same as not found.
        if (parentResolver != null)
        {
            try
            {
                function = parentResolver.Lookup(name, mode, resolution);
                if (function != null)
                {
                    return function;
                }
            }
            catch (Exception ex)
            {
            }
        }
        KeyValueMap<string, IFunction> serverFunctions = this.GetServerFunctions();
        // The name must not be null, because it is upper-cased here before any table is checked.
        string key = name.ToUpper();
        // Mode 1 looks only at built-ins, mode 2 at server functions with a possible fallback, and
        // mode 0 at both; any other mode value goes straight to the local and registered maps
        // below.
        if (mode == 1)
        {
            if (SqlFunctionResolver.BUILTIN_FUNCTIONS.ContainsKey(key))
            {
                return SqlFunctionResolver.BUILTIN_FUNCTIONS.yj(key);
            }
        }
        else if (mode == 2)
        {
            if (serverFunctions.ContainsKey(key))
            {
                return serverFunctions.J(key);
            }
            // With "FullFunction", any name not in the server map still gets a fallback object, so
            // mode 2 never returns null in that mode.
            if (StringUtil.Iq("FullFunction", resolution))
            {
                return CreateFallbackFunction(name);
            }
            // With "UnregisteredFunction", only names absent from the built-ins get a fallback;
            // "CAST", for example, goes on to the local and registered checks.
            if (StringUtil.Iq("UnregisteredFunction", resolution) && !SqlFunctionResolver.BUILTIN_FUNCTIONS.ContainsKey(key))
            {
                return CreateFallbackFunction(name);
            }
        }
        else if (mode == 0)
        {
            // "WithoutPrecedence" checks built-ins before server functions, "Disable" checks
            // built-ins only, and any other value, "FullFunction" included, checks server
            // functions first.
            if (StringUtil.Iq("WithoutPrecedence", resolution))
            {
                if (SqlFunctionResolver.BUILTIN_FUNCTIONS.ContainsKey(key))
                {
                    return SqlFunctionResolver.BUILTIN_FUNCTIONS.yj(key);
                }

                if (serverFunctions.ContainsKey(key))
                {
                    return serverFunctions.J(key);
                }
            }
            else if (StringUtil.Iq("Disable", resolution))
            {
                if (SqlFunctionResolver.BUILTIN_FUNCTIONS.ContainsKey(key))
                {
                    return SqlFunctionResolver.BUILTIN_FUNCTIONS.yj(key);
                }
            }
            else
            {
                if (serverFunctions.ContainsKey(key))
                {
                    return serverFunctions.J(key);
                }

                if (SqlFunctionResolver.BUILTIN_FUNCTIONS.ContainsKey(key))
                {
                    return SqlFunctionResolver.BUILTIN_FUNCTIONS.yj(key);
                }
            }
        }

        // Anything not yet returned is looked up in the local map first, then in the registered
        // map, so a local function hides a registered one with the same name.
        if (this.localFunctions != null && this.localFunctions.ContainsKey(key))
        {
            function = this.localFunctions.J(key);
        }
        if (function == null && this.useRegisteredFunctions && this.registeredFunctions != null && this.registeredFunctions.ContainsKey(key))
        {
            function = this.registeredFunctions.J(key);
        }
        // Mode 1 hides a server-side local or registered function by returning null; every other
        // case returns what was found, which may be null.
        if (function != null)
        {
            if (mode == 1)
            {
                if (function.IsServerSideFunction())
                {
                    return null;
                }
            }
            else if (mode == 2)
            {
                if (function.IsServerSideFunction())
                {
                    return function;
                }
            }
        }
        return function;
    }

    /// <summary>
    /// Asks the parent first; otherwise it resolves with the host's query evaluation, the bound
    /// statement and the configured mode.
    /// </summary>
    public IFunction ResolveFunction(SqlFormulaColumn column)
    {
        if (parentResolver != null)
        {
            IFunction resolved = this.parentResolver.ResolveFunction(column);
            if (resolved != null)
            {
                return resolved;
            }
        }

        // For a resolver not made by CreateForStatement, statement is null, which
        // ResolveColumnFunction treats as a query without a table.
        return SqlFunctionResolver.ResolveColumnFunction(this, this.host.GetQueryEvaluation(), this.statement, column, this.resolutionMode);
    }

    /// <summary>
    /// Registers a function.
    /// </summary>
    /// <param name="function"> </param>
    /// <exception cref="ProviderException"> if the function name is duplicate </exception>
    public void Register(IFunction function)
    {
        // Null functions and empty names are ignored without error.
        string name = (function == null) ? null : function.GetName();
        if (StringUtil.IsNullOrEmpty(name))
        {
            return;
        }
        string key = name.ToUpper();
        // The duplicate check uses mode 0 with the configured mode, so what counts as taken
        // depends on it. With "Disable", a name listed only in ServerSideFunctions can still be
        // registered, because that branch skips server functions. The original name is passed and
        // Lookup upper-cases it.
        if (this.Lookup(name, 0, this.resolutionMode) != null)
        {
            throw new ProviderException("Functions", ErrorFactory.a("The function '{0}' already exists.", new object[] { name }));
        }
        // A map created here is not shared with a parent whose map was null.
        if (this.registeredFunctions == null)
        {
            this.registeredFunctions = new KeyValueMap<string, IFunction>();
        }
        this.registeredFunctions.x(key, function);
    }

    /// <returns> server side functions by upper-case name </returns>
    public KeyValueMap<string, IFunction> GetServerFunctions()
    {
        // Built on the first call and reused afterwards, so later option changes or global
        // additions are not picked up by this instance.
        if (this.serverFunctionLookup == null)
        {
            this.serverFunctionLookup = new KeyValueMap<string, IFunction>();
            // Each configured name gets a placeholder from CreateFallbackFunction, which receives
            // the upper-cased key; when the list repeats a name in any case, the first occurrence
            // is kept.
            string[] names = this.host.GetListOption(DbOptions.ServerSideFunctions, null);
            if (names != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    string key = names[i].ToUpper();
                    if (!this.serverFunctionLookup.ContainsKey(key))
                    {
                        this.serverFunctionLookup.x(key, SqlFunctionResolver.CreateFallbackFunction(key));
                    }
                }
            }
            // Global server-side functions are added after the option entries, without the
            // duplicate check used for option names.
            if (SqlFunctionResolver.SERVER_SIDE_FUNCTIONS != null)
            {
                for (int i = 0; i < SqlFunctionResolver.SERVER_SIDE_FUNCTIONS.tG(); i++)
                {
                    IFunction serverFunction = SqlFunctionResolver.SERVER_SIDE_FUNCTIONS.yG(i);
                    if (serverFunction != null)
                    {
                        string name = serverFunction.GetName();
                        if (!StringUtil.IsNullOrEmpty(name))
                        {
                            this.serverFunctionLookup.x(name.ToUpper(), serverFunction);
                        }
                    }
                }
            }
        }
        return this.serverFunctionLookup;
    }

    public bool SupportsSeparateParams()
    {
        return this.supportsSeparateParams;
    }

    /// <summary>
    /// Chooses among three paths based on the resolution value: Disable, FullFunction, or a
    /// push-down decision that also covers UnregisteredFunction.
    /// </summary>
    public static IFunction ResolveColumnFunction(SqlFunctionResolver resolver, IQueryEvaluation evaluation, SqlStatement statement, SqlFormulaColumn column, string resolution)
    {
        string name = column.GetColumnName();
        // AppConfig.l supplies SupportNoTableQuery, default false; when it is true, FullFunction
        // and UnregisteredFunction apply even to queries without a table.
        bool supportsNoTableQuery = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false);
        // A missing statement, a missing table or a table name for which SqlUtilities.IsNoTable
        // holds all count as no table.
        bool noTable = (statement == null || statement.GetTable() == null || SqlUtilities.IsNoTable(statement.GetTable().GetName()));

        IFunction function = null;

        // When the o check against "Disable" holds, the fixed local implementations in
        // ResolveWithoutSource are used.
        if (resolution != null && StringSlicer.o(resolution, "Disable"))
        {
            function = ResolveWithoutSource(resolver, name, noTable);
        }
        else if (resolution != null && StringSlicer.o(resolution, "FullFunction") && (!noTable || supportsNoTableQuery))
        {
            // Lookup errors are ignored here and the fallback is used instead; since
            // CreateFallbackFunction always builds a new object, this branch never returns null.
            try
            {
                function = resolver.Lookup(name, 2, null);
            }
            catch (Exception ex)
            {
            }
            if (function == null)
            {
                function = CreateFallbackFunction(name);
            }
        }
        else
        {
            // A column that can be pushed down is looked up among server functions (mode 2),
            // otherwise among built-ins (mode 1). The null resolution makes Lookup use the
            // resolver's own mode, not the resolution argument.
            if (SqlFunctionResolver.CanPushDown(resolver, evaluation, statement, column))
            {
                function = resolver.Lookup(name, 2, null);
            }
            else
            {
                function = resolver.Lookup(name, 1, null);
            }
            // When nothing is found, "UnregisteredFunction" builds a ServerFunction directly with
            // the upper-cased name, not through CreateFallbackFunction.
            if (function == null && resolution != null && StringSlicer.o(resolution, "UnregisteredFunction") && (!noTable || supportsNoTableQuery))
            {
                function = new ServerFunction(name.ToUpper(), -99, 0, 1000);
            }
        }
        return function;
    }

    /// <summary>
    /// check if the query function can be executed for source. If the aggregate function is nested,
    /// it can't be executed for source.
    /// </summary>
    private static bool CanPushDown(SqlFunctionResolver resolver, IQueryEvaluation evaluation, SqlStatement statement, SqlFormulaColumn column)
    {
        // A function known through mode 0 that is not server-side blocks push-down at once. A
        // known server-side aggregate allows it at once, without checking its parameters.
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

        // Without a statement the unsupported list stays null, and only the reference check and
        // the recursion below decide.
        ItemList2<object> result = null;
        if (statement != null)
        {
            // The statement is wrapped in a new parser and query on every call, including each
            // recursive call for nested formulas.
            result = evaluation.CanExecute(new SQLQuery(new SqlParser(statement), 1)).GetUnsupportedElements();
        }

        // && binds tighter than ||: the column fails if it is itself listed as unsupported, or if
        // HasUnsupportedReference finds a conflict even when there is no list.
        if (result != null && result.Contains(column) || SqlFunctionResolver.HasUnsupportedReference(resolver, column, result, resolver.SupportsSeparateParams(), SqlFunctionResolver.IsUsedInSelectList(column, statement)))
        {
            return false;
        }
        else
        {
            // Nested formula parameters are checked recursively; with F(G(x)), if G is a local
            // function then F is not pushed down either.
            foreach (SqlExpression parameter in column.GetParameters())
            {
                if (parameter is SqlFormulaColumn 
                        && !SqlFunctionResolver.CanPushDown(resolver, evaluation, statement, (SqlFormulaColumn) (object) parameter))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Only query statements are searched. The result is true when a select-list formula has the
    /// column's alias, or has it on a formula nested inside, which includes the column itself when
    /// it is selected.
    /// </summary>
    private static bool IsUsedInSelectList(SqlFormulaColumn column, SqlStatement statement)
    {
        if (statement is SqlQueryStatement)
        {
            SqlCollection<SqlColumn> columns = ((SqlQueryStatement) statement).GetColumns();

            for (int i = 0; i < columns.Size(); i++)
            {
                SqlColumn selected = columns.Get(i);
                if (selected is SqlFormulaColumn 
                    && SqlFunctionResolver.ReferencesAlias(column, (SqlFormulaColumn)(object)selected))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Compares aliases with StringUtil.Iq, first on other and then depth-first through the formula
    /// columns among its parameters.
    /// </summary>
    private static bool ReferencesAlias(SqlFormulaColumn column, SqlFormulaColumn other)
    {
        if (StringUtil.Iq(column.GetAlias(), other.GetAlias()))
        {
            return true;
        }
        SqlCollection<SqlExpression> parameters = other.GetParameters();
        for (int i = 0; i < parameters.Size(); i++)
        {
            SqlExpression parameter = parameters.Get(i);
            if (parameter is SqlFormulaColumn 
                    && SqlFunctionResolver.ReferencesAlias(column, (SqlFormulaColumn) (object) parameter))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only plain column parameters are examined; literals and nested formulas are skipped here.
    /// </summary>
    private static bool HasUnsupportedReference(IFunctionResolver resolver, SqlFormulaColumn column, ItemList2<object> result, bool separateParams, bool usedInSelectList)
    {
        // Remembers the alias of the first table-bound parameter, so that later parameters can be
        // compared with it.
        string alias = null;
        SqlCollection<SqlExpression> parameters = column.GetParameters();
        for (int i = 0; i < parameters.Size(); i++)
        {
            SqlExpression parameter = parameters.Get(i);
            if (parameter is SqlGeneralColumn)
            {
                SqlTable table = ((SqlGeneralColumn) parameter).GetTable();
                SqlQueryStatement query = null;
                if (table != null)
                {
                    query = table.GetQuery();
                    // While separate parameters are not supported, F(a.x, b.y) returns true
                    // because the aliases a and b differ.
                    if (!separateParams)
                    {
                        if (alias != null)
                        {
                            if (!StringUtil.Iq(alias, table.GetAlias()))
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
                // Only for functions used in the select list: a parameter conflicts when its table
                // alias matches the table of an unsupported join, or when its table's query text
                // equals the text of an unsupported element.
                if (usedInSelectList && result != null)
                {
                    for (int j = 0; j < result.tG(); j++)
                    {
                        if (result.yG(j) is SqlJoin)
                        {
                            SqlJoin join = (SqlJoin) result.yG(j);
                            // A column without a table cannot match a join's table alias.
                            if (table != null && StringUtil.Iq(table.GetAlias(), join.GetTable().GetAlias()))
                            {
                                return true;
                            }
                        }
                        else if (query != null 
                                    && query.ToString().Equals(result.yG(j).ToString()))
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
    /// Check if the specified function is implemented on server side
    /// </summary>
    /// <param name="table"> </param>
    /// <param name="column"> </param>
    /// <returns> </returns>
    public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn column)
    {
        // A yes from the parent decides at once. Otherwise ResolveFunction, which asks the parent
        // again, decides, and any exception counts as false. The table argument reaches only the
        // parent.
        if (parentResolver != null && parentResolver.IsServerSideFunction(table, column))
        {
            return true;
        }
        else
        {
            try
            {
                IFunction function = this.ResolveFunction(column);

                if (function != null && function.IsServerSideFunction())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

            }
        }
        return false;
    }

    /// <summary>
    /// Used for the Disable setting: a fixed set of names gets new local implementations, and
    /// anything else falls to a mode 1 lookup of built-ins and local or registered functions.
    /// </summary>
    private static IFunction ResolveWithoutSource(IFunctionResolver resolver, string name, bool noTable)
    {
        if (StringSlicer.o(name, "CAST"))
        {
            return new CastFunction();
        }
        if (StringSlicer.o(name, "CASE"))
        {
            return new CaseFunction();
        }
        if (StringSlicer.o(name, "ISNULL"))
        {
            return new IsNullFunction();
        }
        // Here the name checked is "COUNT_BIG", the same string CreateFallbackFunction checks.
        if (StringSlicer.o(name, "COUNT"))
        {
            // The aggregate classes receive true when the statement has a real table, and false
            // for a query without one.
            return new CountFunction(!noTable);
        }
        if (StringSlicer.o(name, "COUNT_BIG"))
        {
            return new CountBigFunction(!noTable);
        }
        if (StringSlicer.o(name, "SUM"))
        {
            return new SumFunction(!noTable);
        }
        if (StringSlicer.o(name, "AVG"))
        {
            return new AverageFunction(!noTable);
        }
        if (StringSlicer.o(name, "MIN"))
        {
            return new MinFunction(!noTable);
        }
        if (StringSlicer.o(name, "MAX"))
        {
            return new MaxFunction(!noTable);
        }
        if (StringSlicer.o(name, "STRING_AGG"))
        {
            return new StringAggFunction(!noTable);
        }
        // May return null when no built-in, local or registered function matches, or when the
        // match is server-side.
        return resolver.Lookup(name, 1, null);
    }

    /// <summary>
    /// Every branch builds a new object, so the result is never null. Aggregate names get a
    /// ServerFunction with an extra true argument, and CASE, CAST, EXPR and ISNULL get their
    /// classes built with true, unlike the parameterless instances in RegisterBuiltIns and
    /// ResolveWithoutSource.
    /// </summary>
    public static IFunction CreateFallbackFunction(string name)
    {
        IFunction function;
        if (StringSlicer.o(name, "SUM"))
        {
            function = new ServerFunction("SUM", -99, 1, 1, true);
        }
        else if (StringSlicer.o(name, "AVG"))
        {
            function = new ServerFunction("AVG", -99, 1, 1, true);
        }
        else if (StringSlicer.o(name, "MIN"))
        {
            function = new ServerFunction("MIN", -99, 1, 1, true);
        }
        else if (StringSlicer.o(name, "MAX"))
        {
            function = new ServerFunction("MAX", -99, 1, 1, true);
        }
        else if (StringSlicer.o(name, "COUNT"))
        {
            function = new ServerFunction("COUNT", 11, 0, 1, true);
        }
        else if (StringSlicer.o(name, "COUNT_BIG"))
        {
            function = new ServerFunction("COUNT_BIG", 12, 1, 1, true);
        }
        else if (StringSlicer.o(name, "COUNT_DISTINCT"))
        {
            function = new ServerFunction("COUNT_DISTINCT", 11, 1, 1, true);
        }
        else if (StringSlicer.o(name, "STRING_AGG"))
        {
            function = new ServerFunction("STRING_AGG", 16, 1, 1, true);
        }
        else if (StringSlicer.o(name, "CASE"))
        {
            function = new CaseFunction(true);
        }
        else if (StringSlicer.o(name, "CAST"))
        {
            function = new CastFunction(true);
        }
        else if (StringSlicer.o(name, "EXPR"))
        {
            function = new ExprFunction(true);
        }
        else if (StringSlicer.o(name, "ISNULL"))
        {
            function = new IsNullFunction(true);
        }
        else
        {
            int returnType = -99;
            // The name is used as given, so a built-in is found only when its case matches the
            // upper-case keys used in RegisterBuiltIns and AddGlobalFunction. GetServerFunctions
            // passes upper-cased names, while Lookup passes the name as written.
            if (SqlFunctionResolver.BUILTIN_FUNCTIONS.ContainsKey(name))
            {
                IFunction builtin = SqlFunctionResolver.BUILTIN_FUNCTIONS.yj(name);
                if (builtin != null)
                {
                    if (builtin.GetReturnDataType() != -99)
                    {
                        returnType = builtin.GetReturnDataType();
                    }
                }
            }
            // Example: for "ABS" with no built-in entry, the result is ServerFunction("ABS", -99,
            // 0, 255); a built-in with a return type other than -99 lends its type instead.
            function = new ServerFunction(name, returnType, 0, 255);
        }
        return function;
    }
}
}
