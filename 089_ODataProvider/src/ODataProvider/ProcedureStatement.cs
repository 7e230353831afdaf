/*
 * Prepares and runs stored procedure calls. BindAndResolve may rewrite SP or EXEC syntax into a
 * CALL statement and renames call arguments to metadata parameter names. EnsureParameters loads
 * parameter metadata lazily when any of the four parameter getters asks for it, and caches it in
 * shared fields alongside the procedure table, validation flag and procedure kind.
 * ExecuteStatement binds query parameters to metadata names, then either runs one of two built-in
 * procedures from a script resource or hands the statement to the data access layer with the
 * procedure table and metadata in its settings. In query-passthrough mode name resolution is
 * skipped and parameters come from the prepared query.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class ProcedureStatement : StatementBase {
        /// <summary>
        /// Every parameter row from metadata, narrowed to one overload by SelectOverload; null
        /// until EnsureParameters runs.
        /// </summary>
        protected internal StoredProcedureParameterCollection AllParameters;
        /// <summary>
        /// Subset of AllParameters whose parameter type is 1, 2 or 4, kept in metadata order.
        /// </summary>
        protected internal StoredProcedureParameterCollection OutputParameters;
        /// <summary>
        /// Parameters the statement actually supplies. When the parser has a non-EXEC argument
        /// list, entries are added pairwise with ParameterExpressions, so equal indexes belong
        /// together.
        /// </summary>
        protected internal StoredProcedureParameterCollection BoundParameters;
        protected internal ItemList2<SqlValueExpression> ParameterExpressions;
        /// <summary>
        /// Cached result of GetProcedureTable.
        /// </summary>
        private SqlTable procedureTable;
        private bool isValidated;
        /// <summary>
        /// -1 means not yet resolved, 1 a provider procedure, and 0 a name from LocalProcedures.
        /// </summary>
        private int procedureKind = -1;
        public ProcedureStatement() {
            isValidated = false;
        }
        /// <summary>
        /// Each getter below calls EnsureParameters only while its own field is null, so the first
        /// call loads every collection that EnsureParameters fills.
        /// </summary>
        public StoredProcedureParameterCollection GetParameters2() {
            if (AllParameters == null) {
                EnsureParameters();
            }
            return AllParameters;
        }
        public StoredProcedureParameterCollection GetOutputParameters() {
            if (OutputParameters == null) {
                EnsureParameters();
            }
            return OutputParameters;
        }
        public StoredProcedureParameterCollection GetOptions2() {
            if (BoundParameters == null) {
                EnsureParameters();
            }
            return BoundParameters;
        }
        public ItemList2<SqlValueExpression> CreateDefaultBuilder() {
            if (ParameterExpressions == null) {
                EnsureParameters();
            }
            return ParameterExpressions;
        }
        protected internal override IResultSet ExecuteStatement() {
            // Binding runs first so query parameters carry metadata names before either execution
            // path uses them.
            BindParameters();
            IResultSet result;
            if (GetProcedureKind() == 0) {
                result = ExecuteLocalProcedure();
            } else {
                IDataAccess dataAccess = GetDataAccess();
                KeyValueMap<string, object> settings;
                // The data statement is created once and reused, and is rebuilt only when it or
                // the prepared query is missing.
                if (Statement == null || base.PreparedQuery == null) {
                    SQLQuery query = new SQLQuery(Parser, base.GetOptions2(), (string)null, (string)null);
                    Statement = CreateDataStatement(dataAccess, query);
                    if ((object)Statement is TempTableLoader) {
                        ((TempTableLoader)(object)Statement).Attach(this);
                    }
                }
                // A settings map is created when absent so the two entries below can always be
                // added. They pass the procedure table and the metadata to the data access layer.
                settings = Statement.GetQuery().GetSettings();
                Statement.GetQuery().SetSettings(settings == null ? new KeyValueMap<string, object>() : settings);
                Statement.GetQuery().GetSettings().Put("SpName", (object)GetProcedureTable());
                Statement.GetQuery().GetSettings().Put("DataMetadata", (object)base.GetMetadata());
                result = dataAccess.ExecuteQuery(Statement, base.Parameters, GetAttemptCount());
                // A null result is reported as a missing procedure, naming it by the original
                // statement text.
                if (result == null) {
                    throw ErrorFactory.Create("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new object[]{Parser.GetOriginal()});
                }
            }
            // Checked only after a call returns a result. A failed cache reset is logged at level
            // 3 and does not stop the result from being returned.
            if (IsCreateSchemaProcedure()) {
                try {
                    this.ResetSchemaCache();
                } catch (System.Exception ex) {
                    ParentConnection.Log(3, LogModules.Query, "Resetting cache in CREATE SCHEMA procedure is failed. Error: " + StringUtil.GetMessage(ex), System.Array.Empty<object>());
                }
            }
            return result;
        }
        protected internal override void OnPreValidate() {
            base.OnPreValidate();
            // The feature check applies only once the statement is initialized. The read-only
            // check rejects EXECUTE unless the connection allows it in read-only mode; readonly
            // defaults to false.
            if (base.IsInitialized && !ParentConnection.SupportsFeature(ProviderFeature.StoredProcedures)) {
                throw ErrorFactory.Create("SpStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"EXECUTE"});
            }
            if (ParentConnection.GetBoolProperty("readonly", false) && !ParentConnection.AllowsExecuteWhenReadOnly()) {
                throw ErrorFactory.Create("ExecuteException", "The read-only data source supports only SELECT queries.", System.Array.Empty<object>());
            }
        }
        protected internal override void BindAndResolve() {
            // Passthrough statements are left exactly as written.
            if (IsQueryPassthrough()) {
                return;
            }
            SqlCallSPStatement callStatement = null;
            // Rewriting to CALL is opt-in per database option. SP statements take their arguments
            // from the query parameter names, and EXEC statements from their own argument list.
            // GetParameters2 here loads metadata while the old parser is still in place.
            if (ParentConnection.GetDbOptionBool(DbOptions.RebuildSPIntoCall, false) && Parser.GetStatementType() == StatementType.SP) {
                callStatement = BuildCallStatement(ParentConnection.GetDialect(), GetProcedureTable(), this.GetParameters2(), base.Parameters);
            } else if (ParentConnection.GetDbOptionBool(DbOptions.RebuildExecIntoCall, false) && Parser.GetStatementType() == StatementType.EXEC) {
                callStatement = BuildCallFromExec(ParentConnection.GetDialect(), GetProcedureTable(), this.GetParameters2(), (SqlExecStatement)Parser.GetExec());
            }
            if (callStatement != null) {
                // The new parser keeps the original text but carries the CALL statement. An
                // existing data statement is pointed at it so both use the same query.
                Parser = new SqlParser(Parser.GetOriginal(), (SqlStatement)callStatement, StatementType.CALL);
                if (Statement != null) {
                    Statement.GetQuery().SetQuery(Parser);
                }
            }
            ValidateProcedureExists();
            // For CALL statements, each argument found in ParameterExpressions is cloned with the
            // name of the bound parameter at the same index, prefixed with @ unless it already has
            // one. For example, bound name id gives @id, and @id stays @id. Arguments not in that
            // list stay unchanged.
            if ((object)Parser.GetStatement() is SqlCallSPStatement) {
                StoredProcedureParameterCollection bound = this.GetOptions2();
                ItemList2<SqlValueExpression> expressions = this.CreateDefaultBuilder();
                SqlCollection<SqlValueExpression> parameterList = Parser.GetStatement().GetParameterList();
                for (int i = 0; i < parameterList.Size(); i++) {
                    SqlValueExpression expression = parameterList.Get(i);
                    int index = expressions.IndexOf(expression);
                    if (index > -1) {
                        string name = bound.GetParameterNameAt(index);
                        if (name.StartsWith("@")) {
                            parameterList.Set(i, expression.Clone(name));
                        } else {
                            parameterList.Set(i, expression.Clone("@" + name));
                        }
                    }
                }
            }
        }
        public override int GetFetchCount() {
            // Built-in procedures produce an empty result, so their fetch count is 0.
            if (GetProcedureKind() == 0) {
                return 0;
            }
            return base.GetFetchCount();
        }
        protected internal void ValidateProcedureExists() {
            // Runs at most once per statement. The finally block marks it done even on an early
            // return or a throw, so later calls never repeat the lookup.
            if (isValidated) {
                return;
            }
            try {
                if (IsQueryPassthrough()) {
                    return;
                }
                // The database option decides whether to check. The
                // ValidateStoredProcedureParameters property, default false, supplies its default.
                if (ParentConnection.GetDbOptionBool(DbOptions.ValidateStoredProcedure, ParentConnection.GetBoolProperty("ValidateStoredProcedureParameters", false))) {
                    // Metadata that is already loaded and non-empty counts as proof that the
                    // procedure exists.
                    if (AllParameters != null && AllParameters.Size() > 0) {
                        return;
                    }
                    SqlTable table = GetProcedureTable();
                    StoredProcedureCollection procedures = null;
                    // A lookup that throws is treated like an empty result, so it ends in the
                    // does-not-exist error.
                    try {
                        procedures = ParentConnection.GetStoredProcedures(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
                    } catch (System.Exception) {
                    }
                    if (procedures == null || procedures.Size() == 0) {
                        throw ErrorFactory.Create("ExecuteException", "The procedure '{0}' does not exist.", new object[]{table.GetName()});
                    }
                }
            } finally {
                isValidated = true;
            }
        }
        protected internal virtual SqlTable GetProcedureTable() {
            // The first result, including the fallback table, is cached and returned unchanged
            // afterwards.
            if (procedureTable != null) {
                return procedureTable;
            }
            SqlTable table;
            // With a callable parse, the table comes from the statement. Otherwise the original
            // text is read either as an identifier list or as a table reference, and only catalog,
            // schema and name are kept.
            if (Parser.GetCallable() != null) {
                table = Parser.GetStatement().GetTable();
            } else {
                string original = Parser.GetOriginal();
                try {
                    if (ParentConnection.HasDbOption(DbOptions.UseStoredProcedureIdentifiers)) {
                        table = ExpressionChecker.ToTable(ExpressionChecker.ReadIdentifiers(new SqlTokenizer(original)));
                    } else {
                        SqlTable parsed = ExpressionChecker.ReadTable(new SqlTokenizer(original));
                        table = SqlTable.CreateBuilder(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName()).Build();
                    }
                } catch (System.Exception) {
                    // If parsing throws, the whole original text becomes a single unqualified
                    // name.
                    table = SqlTable.CreateBuilder(original).Build();
                }
            }
            return procedureTable = table;
        }
        protected internal virtual void BindParameters() {
            // Passthrough statements keep their parameters exactly as supplied.
            if (IsQueryPassthrough()) {
                return;
            }
            SqlStatement statement = Parser.GetStatement();
            if (base.Parameters != null) {
                bool validate = ParentConnection.GetBoolProperty("ValidateStoredProcedureParameters", false);
                for (int i = 0; i < base.Parameters.Size(); i++) {
                    QueryParameter parameter = base.Parameters.Get(i);
                    // A null entry fails, reporting its zero-based index.
                    if (parameter == null) {
                        throw ErrorFactory.Create("ExecuteException", "Unable to bind the parameter: {0}.", new object[]{i});
                    }
                    SpParameterInfo info;
                    string name = parameter.GetName();
                    // Names starting with ? are matched against bound parameters from their second
                    // character. Other names go through the argument expressions when a statement
                    // exists. A match renames the query parameter to the metadata parameter name.
                    if (name != null && name.StartsWith("?")) {
                        info = FindBoundParameter(name, 1);
                    } else if (statement != null) {
                        info = FindParameterForExpression(name, 0);
                    } else {
                        info = null;
                    }
                    if (info != null) {
                        parameter.SetName(info.GetParameterName());
                    }
                    // Validation cuts the name at any # and skips a leading @, then requires a
                    // match in AllParameters. For example, @id#2 is checked as id, and no match
                    // throws.
                    if (validate) {
                        name = parameter.GetName();
                        if (name != null) {
                            int hashIndex = name.IndexOf("#");
                            if (hashIndex > -1) {
                                name = name.Substring(0, hashIndex);
                            }
                            int offset = 0;
                            if (name.StartsWith("@")) {
                                offset = 1;
                            }
                            if (this.FindParameter(name, offset) == null) {
                                throw ErrorFactory.Create("ExecuteException", "The parameter '{0}' does not exist.", new object[]{name});
                            }
                        }
                    }
                }
                // Values are bound only when the parser holds a statement; nothing at all is bound
                // when Parameters is null.
                if (Parser.GetStatement() != null) {
                    BindParameterValues(Parser, base.Parameters, ParentConnection.GetTimeFormats());
                }
            }
        }
        /// <summary>
        /// Returns the first AllParameters entry whose name matches name read from offset, loading
        /// metadata if needed, or null when none matches.
        /// </summary>
        protected internal SpParameterInfo FindParameter(string name, int offset) {
            StoredProcedureParameterCollection parameters = this.GetParameters2();
            for (int i = 0; i < parameters.Size(); i++) {
                SpParameterInfo info = ((ColumnInfoList<SpParameterInfo>)parameters).GetItem(i);
                if (StringUtil.RegionMatches(info.GetParameterName(), 0, name, offset)) {
                    return info;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches expression parameter names from offset 1, then returns the bound parameter at
        /// the same index. This relies on BoundParameters and ParameterExpressions being filled
        /// pairwise. A match whose index lies beyond BoundParameters is skipped and the search
        /// continues.
        /// </summary>
        protected internal SpParameterInfo FindParameterForExpression(string name, int offset) {
            ItemList2<SqlValueExpression> expressions = this.CreateDefaultBuilder();
            for (int i = 0; i < expressions.Size(); i++) {
                if (StringUtil.RegionMatches(expressions.Get(i).GetParameterName(), 1, name, offset)) {
                    StoredProcedureParameterCollection bound = this.GetOptions2();
                    if (i < bound.Size()) {
                        return ((ColumnInfoList<SpParameterInfo>)bound).GetItem(i);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as FindParameter, but over BoundParameters, so only parameters the statement
        /// supplied can match.
        /// </summary>
        protected internal SpParameterInfo FindBoundParameter(string name, int offset) {
            StoredProcedureParameterCollection bound = this.GetOptions2();
            for (int i = 0; i < bound.Size(); i++) {
                SpParameterInfo info = ((ColumnInfoList<SpParameterInfo>)bound).GetItem(i);
                if (StringUtil.RegionMatches(info.GetParameterName(), 0, name, offset)) {
                    return info;
                }
            }
            return null;
        }
        /// <summary>
        /// Entries in the configured list may carry a ".mirorel" suffix. They are compared without it,
        /// ignoring case.
        /// </summary>
        private bool IsCreateSchemaProcedure() {
            // With the option unset, or with no procedure table or name, the result is false.
            string[] procedures = (string[])Session.GetDbOption(DbOptions.CreateSchemaProcedures);
            if (procedures != null) {
                SqlTable table = GetProcedureTable();
                if (table != null && table.GetName() != null) {
                    for (int i = 0; i < procedures.Length; i++) {
                        if (StringUtil.EqualsIgnoreCase(table.GetName(), StripScriptExtension(procedures[i]))) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private int GetProcedureKind() {
            // Resolved once: defaults to 1 and becomes 0 when the table name equals a
            // LocalProcedures entry, ignoring case. A null table stays 1.
            if (-1 == procedureKind) {
                procedureKind = 1;
                SqlTable table = GetProcedureTable();
                if (table != null) {
                    foreach (string name in LocalProcedures) {
                        if (StringUtil.EqualsIgnoreCase(name, table.GetName())) {
                            procedureKind = 0;
                        }
                    }
                }
            }
            return procedureKind;
        }
        /// <summary>
        /// Runs a built-in procedure from its ".mirorel" script resource. Parameter names are
        /// lowercased into the argument list, and an empty result set with no columns is returned.
        /// </summary>
        private IResultSet ExecuteLocalProcedure() {
            SqlTable table = GetProcedureTable();
            EntityProvider provider = new EntityProvider(ParentConnection, null);
            ResourceLocation location = provider.TryResolveLocation(table.GetName() + ".mirorel", EntityProvider.FlagScriptManager);
            // A missing script resource raises the does-not-exist error before any argument is
            // read.
            if (location == null) {
                throw ErrorFactory.Create("ExecuteException", "The procedure '{0}' does not exist.", new object[]{table.GetName()});
            }
            ArgumentList arguments = new ArgumentList();
            PendingChangeSet changes;
            IStreamContext context;
            if (base.Parameters != null) {
                for (int count = base.Parameters.Size(), i = 0; i < count; i++) {
                    QueryParameter parameter = base.Parameters.Get(i);
                    // A parameter value is stored as a string. A repeated name, after lowercasing,
                    // goes to the same key.
                    arguments.Set(parameter.GetName().ToLower(), parameter.GetValueAsString());
                }
            }
            // The script runs against a fresh change set, and its stream context is cached for the
            // resolved resource location.
            changes = new PendingChangeSet();
            context = provider.ExecuteStatement(StatementRequest.ForMetadata(table.GetName(), arguments), changes);
            provider.CacheResourceStream(context, location);
            return new ResultFactory(ParentConnection, null).Create(new ColumnInfo[0], new ItemList<ObjectList>()).ToResultSet();
        }
        protected internal virtual void EnsureParameters() {
            // Validation runs before loading so a missing procedure fails before metadata is read.
            // Loading happens only while AllParameters is null.
            ValidateProcedureExists();
            if (AllParameters == null) {
                int paramType;
                // Passthrough mode numbers prepared-query parameters from 1 into BoundParameters
                // and leaves the other three collections empty, without reading metadata.
                if (IsQueryPassthrough()) {
                    BoundParameters = new StoredProcedureParameterCollection();
                    int ordinal = 1;
                    foreach (PreparedParameterInfo prepared in base.GetPreparedQuery().GetParameters()) {
                        SpParameterInfo info = new SpParameterInfo(ordinal++, prepared.Name, "", "", "", prepared.Name, prepared.Mode, prepared.Type, prepared.Size, prepared.Precision, prepared.Scale, prepared.IsNullable, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null);
                        BoundParameters.AddParameter(info);
                    }
                    AllParameters = new StoredProcedureParameterCollection();
                    OutputParameters = new StoredProcedureParameterCollection();
                    ParameterExpressions = new ItemList2<SqlValueExpression>();
                    return;
                }
                // Metadata is narrowed to one overload, then rows of type 1, 2 or 4 are copied to
                // OutputParameters. Any failure is wrapped in a ConnectorException.
                try {
                    SqlTable table = GetProcedureTable();
                    string catalog = table.GetCatalog();
                    string schema = table.GetSchema();
                    string name = table.GetName();
                    AllParameters = new StoredProcedureParameterCollection(base.GetMetadata().GetProcedureParameterMetadata(catalog, schema, name));
                    AllParameters = SelectOverload(AllParameters);
                    OutputParameters = new StoredProcedureParameterCollection();
                    if (AllParameters != null) {
                        foreach (SpParameterInfo info in AllParameters.GetAllParameters()) {
                            if (info.GetParamType() == 1 || info.GetParamType() == 4 || info.GetParamType() == 2) {
                                OutputParameters.AddParameter(info);
                            }
                        }
                    }
                } catch (System.Exception ex) {
                    throw new ConnectorException("StoredProcedureStatement", ExceptionFormatter.Format(ex), ex);
                }
                {
                    // With a non-EXEC statement, supplied arguments are paired with parameters.
                    // Otherwise every OutputParameters entry counts as bound, with no expressions.
                    if (Parser != null && Parser.GetStatement() != null && Parser.GetStatementType() != StatementType.EXEC) {
                        int outputCount = OutputParameters.Size();
                        SqlCollection<SqlValueExpression> parameterList = Parser.GetStatement().GetParameterList();
                        BoundParameters = new StoredProcedureParameterCollection();
                        ParameterExpressions = new ItemList2<SqlValueExpression>(outputCount);
                        bool positional = false;
                        // Arguments are treated as positional when there are none or when any one
                        // of them is anonymous. A single anonymous argument makes the whole list
                        // positional.
                        if (parameterList.Count == 0) {
                            positional = true;
                        } else {
                            for (int i = 0; i < parameterList.Count; i++) {
                                if (parameterList.Get(i).IsAnonymousParameter()) {
                                    positional = true;
                                    break;
                                }
                            }
                        }
                        // Positional pairing: an i-th argument that is a parameter expression
                        // binds the i-th OutputParameters entry, and literals bind nothing.
                        // Missing trailing arguments are allowed only for parameters that are not
                        // required or have a default. For example, three parameters and two
                        // arguments fail only if the third is required without a default.
                        if (positional) {
                            for (int i = 0; i < outputCount; i++) {
                                if (i < parameterList.Size()) {
                                    SqlValueExpression expression = parameterList.Get(i);
                                    if (expression != null && expression.IsParameter()) {
                                        SpParameterInfo info = ((ColumnInfoList<SpParameterInfo>)OutputParameters).GetItem(i);
                                        BoundParameters.AddParameter(info);
                                        ParameterExpressions.Add(expression);
                                    }
                                } else {
                                    SpParameterInfo info = ((ColumnInfoList<SpParameterInfo>)OutputParameters).GetItem(i);
                                    if (info.GetIsRequired() && info.GetExtraInfo("default") == null) {
                                        throw ErrorFactory.Create("ExecuteException", "The number of parameters specified does not match the number of required parameters to execute this procedure.", System.Array.Empty<object>());
                                    }
                                }
                            }
                            return;
                        }
                        // Named pairing: each parameter argument must match an AllParameters name
                        // from its second character, or binding fails. Only matches of type 1, 2
                        // or 4 are kept, in argument order.
                        for (int i = 0; i < parameterList.Count; i++) {
                            SqlValueExpression expression = parameterList.Get(i);
                            if (expression != null && expression.IsParameter()) {
                                SpParameterInfo info = this.FindParameter(expression.GetParameterName(), 1);
                                if (info == null) {
                                    throw ErrorFactory.Create("ExecuteException", "Unable to bind the parameter: {0}.", new object[]{expression.GetParameterName()});
                                }
                                paramType = info.GetParamType();
                                if (paramType == 1 || paramType == 2 || paramType == 4) {
                                    BoundParameters.AddParameter(info);
                                    ParameterExpressions.Add(expression);
                                }
                            }
                        }
                        return;
                    }
                    BoundParameters = OutputParameters;
                    ParameterExpressions = new ItemList2<SqlValueExpression>();
                }
            }
        }
        private bool IsQueryPassthrough() {
            // Both the database option and the QueryPassthrough property must be true, and each
            // defaults to false.
            return ParentConnection.GetDbOptionBool(DbOptions.AllowQueryPassThroughForSP, false) && ParentConnection.GetBoolProperty("QueryPassthrough", false);
        }
        private StoredProcedureParameterCollection SelectOverload(StoredProcedureParameterCollection parameters) {
            // Groups consecutive metadata rows by specific name, ignoring case, into one list per
            // overload, leaving out rows of type 0, 5 or 6. With at most one group, the input is
            // returned unchanged, including those rows. Otherwise the first group whose size
            // equals the argument count wins: groups of sizes 1 and 2 with two arguments pick the
            // second. No size match throws.
            ItemList2<SpParameterInfo> all = parameters.GetItemList();
            ItemList2<ItemList2<SpParameterInfo>> overloads = new ItemList2<ItemList2<SpParameterInfo>>();
            ItemList2<SpParameterInfo> current = null;
            string specificName = null;
            SqlCollection<SqlValueExpression> arguments;
            for (int i = 0; i < all.Size(); i++) {
                SpParameterInfo info = all.Get(i);
                bool skip = info.GetParamType() == 0 || info.GetParamType() == 5 || info.GetParamType() == 6;
                // Rows of one overload must be adjacent, because a specific name that reappears
                // later starts a new group.
                if (i > 0 && StringUtil.EqualsIgnoreCase(specificName, info.GetSpecificName())) {
                    if (!skip) {
                        current.Add(info);
                    }
                } else {
                    specificName = info.GetSpecificName();
                    current = new ItemList2<SpParameterInfo>(all.Size());
                    if (!skip) {
                        current.Add(info);
                    }
                    overloads.Add(current);
                }
            }
            if (overloads.Size() <= 1) {
                return parameters;
            }
            arguments = Parser.GetStatement().GetParameterList();
            for (int i = 0; i < overloads.Size(); i++) {
                ItemList2<SpParameterInfo> overload = overloads.Get(i);
                if (arguments.Size() == overload.Size()) {
                    return new StoredProcedureParameterCollection(overload.CopyItems());
                }
            }
            throw ErrorFactory.Create("StoredProcedureStatement", "The number of parameters specified does not match the number of required parameters to execute this procedure.", System.Array.Empty<object>());
        }
        private static string StripScriptExtension(string name) {
            // Removes a trailing .mirorel, matched ignoring case, by cutting its 8 characters, so
            // sys_a.mirorel gives sys_a. Other names pass through unchanged.
            if (StringUtil.EndsWith(name, ".mirorel", true)) {
                return StringUtil2.Substring(name, 0, name.Length - 8);
            }
            return name;
        }
        public static SqlCallSPStatement BuildCallStatement(Dialect dialect, SqlTable table, StoredProcedureParameterCollection parameters, QueryParameterCollection queryParameters) {
            // Maps each non-null query parameter by lowercased name to a value expression naming
            // that parameter. BuildCallFromNamed then orders them by the procedure's parameter
            // list.
            KeyValueMap<string, SqlValueExpression> named = new KeyValueMap<string, SqlValueExpression>();
            if (queryParameters != null) {
                foreach (QueryParameter parameter in queryParameters) {
                    if (parameter != null) {
                        string name = parameter.GetName();
                        named.Put(name.ToLower(), new SqlValueExpression(name));
                    }
                }
            }
            return BuildCallFromNamed(dialect, table, parameters, named);
        }
        public static SqlCallSPStatement BuildCallFromExec(Dialect dialect, SqlTable table, StoredProcedureParameterCollection parameters, SqlExecStatement exec) {
            // The first argument decides the style: no arguments, or an unnamed first one, means
            // positional. In named style every argument needs a name, which is lowercased and
            // stripped of a leading @. A later unnamed argument throws.
            SqlCollection<SqlColumn> columns = exec.GetColumns();
            bool positional = false;
            if (columns.Size() == 0) {
                positional = true;
            } else {
                positional = StringUtil.IsNullOrEmpty(((SqlGeneralColumn)(object)columns.Get(0)).GetColumnName());
            }
            if (positional) {
                return BuildCallFromPositional(dialect, table, parameters, columns);
            }
            KeyValueMap<string, SqlValueExpression> named = new KeyValueMap<string, SqlValueExpression>();
            foreach (SqlColumn column in columns) {
                if (StringUtil.IsNullOrEmpty(column.GetColumnName())) {
                    throw ErrorFactory.Create("", "Error converting EXEC query to CALL syntax: {0}", new object[]{"Cannot mix named and positional EXEC parameters"});
                }
                string name = column.GetColumnName().ToLower();
                if (name.StartsWith("@")) {
                    name = StringUtil2.Substring(name, 1);
                }
                SqlValueExpression value = (SqlValueExpression)(object)column.GetValueExpr();
                named.Put(name, value);
            }
            return BuildCallFromNamed(dialect, table, parameters, named);
        }
        private static SqlCallSPStatement BuildCallFromNamed(Dialect dialect, SqlTable table, StoredProcedureParameterCollection parameters, KeyValueMap<string, SqlValueExpression> named) {
            // Emits one argument per parameter of type 1, 2 or 4, in metadata order. It uses the
            // value whose key equals the lowercased parameter name, or SQL NULL when none is
            // given. Keys matching no such parameter are dropped.
            SqlCallSPStatement call = new SqlCallSPStatement(dialect);
            call.SetTable(table);
            call.SetTableName(table.GetName());
            SqlCollection<SqlValueExpression> arguments = new SqlCollection<SqlValueExpression>();
            for (int i = 0; i < parameters.Size(); i++) {
                if (IsInputParameter(parameters.GetParameterAt(i))) {
                    string name = parameters.GetParameterNameAt(i).ToLower();
                    if (named.ContainsKey((object)name)) {
                        arguments.Add(named.Get(name));
                    } else {
                        arguments.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));
                    }
                }
            }
            call.SetParameterList(arguments);
            return call;
        }
        private static SqlCallSPStatement BuildCallFromPositional(Dialect dialect, SqlTable table, StoredProcedureParameterCollection parameters, SqlCollection<SqlColumn> columns) {
            // Counts parameters of type 1, 2 or 4 and takes that many leading arguments in order,
            // ignoring any extra. The rest is padded with SQL NULLs, so three such parameters and
            // one argument give that argument followed by two NULLs. A named argument within the
            // taken range throws.
            SqlCallSPStatement call = new SqlCallSPStatement(dialect);
            call.SetTable(table);
            call.SetTableName(table.GetName());
            int remaining = 0;
            SqlCollection<SqlValueExpression> arguments;
            for (int i = 0; i < parameters.Size(); i++) {
                if (IsInputParameter(parameters.GetParameterAt(i))) {
                    remaining++;
                }
            }
            arguments = new SqlCollection<SqlValueExpression>();
            foreach (SqlColumn column in columns) {
                if (remaining != 0) {
                    remaining--;
                    if (!StringUtil.IsNullOrEmpty(column.GetColumnName())) {
                        throw ErrorFactory.Create("", "Error converting EXEC query to CALL syntax: {0}", new object[]{"Cannot mix named and positional EXEC parameters"});
                    }
                    SqlValueExpression value = (SqlValueExpression)(object)column.GetValueExpr();
                    arguments.Add(value);
                }
            }
            for (; remaining > 0; remaining--) {
                arguments.Add(new SqlValueExpression(SqlValue.GetNullValueInstance()));
            }
            call.SetParameterList(arguments);
            return call;
        }
        private static bool IsInputParameter(SpParameterInfo info) {
            // The same type test that fills OutputParameters and keeps named bindings in
            // EnsureParameters.
            return info.GetParamType() == 1 || info.GetParamType() == 4 || info.GetParamType() == 2;
        }
        /// <summary>
        /// Names, compared ignoring case, that GetProcedureKind treats as built-in procedures run
        /// from script resources.
        /// </summary>
        private static string[] LocalProcedures = new string[]{"sys_installtriallicense", "sys_activatelicense"};
    }
}
