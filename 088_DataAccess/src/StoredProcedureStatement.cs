/*
 * Runs a stored procedure given in the parsed query. The procedure name is resolved from the
 * parsed statement or from the original text and cached. The procedure's parameter metadata is
 * loaded lazily into four related collections. The query can be rewritten as a CALL statement, and
 * query parameters are matched to procedure parameters by name or by position. ExecuteResult
 * always binds first and then executes, either through the data access layer or, for the names in
 * LocalProcedureNames, through a script engine that resolves a ".mirorel" object. Passthrough mode
 * skips the name lookups, checks and binding. The static helpers build CALL statements and fill
 * any settable parameter that has no value with NULL.
 */
using System;
using System.Linq;

namespace DataAccess
{
    internal class StoredProcedureStatement : QueryExecutor
    {
        /// <summary>
        /// Every parameter from the procedure metadata, in metadata order. Null means nothing has
        /// been loaded yet, and the lazy getters react to that by calling LoadParameters.
        /// </summary>
        protected internal ProcedureParameterCollection AllParameters;
        /// <summary>
        /// The part of AllParameters that can take a value: IN, INOUT and VARIADIC parameters.
        /// </summary>
        protected internal ProcedureParameterCollection InputParameters;
        /// <summary>
        /// The procedure parameters actually paired with parameters in the parsed statement. Item i
        /// matches entry i of ParameterExpressions, and the Find methods and RefreshTable rely on
        /// that alignment.
        /// </summary>
        protected internal ProcedureParameterCollection BoundParameters;
        /// <summary>
        /// The statement's parameter expressions, kept parallel to BoundParameters.
        /// </summary>
        protected internal ItemList2<EvdeFen.Sql.SqlValueExpression> ParameterExpressions;
        /// <summary>
        /// Cache for GetProcedureTable; once it is set, name resolution is not repeated.
        /// </summary>
        private EvdeFen.Sql.SqlTable procedureTable;
        /// <summary>
        /// Set in a finally block, so the existence check runs at most once per instance even when
        /// it throws.
        /// </summary>
        private bool procedureChecked;
        /// <summary>
        /// -1 means not yet computed, 0 selects the local script path, and 1 selects normal
        /// execution through the data access layer.
        /// </summary>
        private int executionMode;

        public StoredProcedureStatement() : base()
        {
            executionMode = -1;
            procedureChecked = false;
        }

        public ProcedureParameterCollection GetAllParameters()
        {
            // Get procedure parameters
            if (AllParameters == null)
            {
                // LoadParameters does nothing once AllParameters is set. The other getters can
                // therefore return null when a loader filled AllParameters but not their own
                // collection.
                LoadParameters();
            }
            return AllParameters;
        }

        public ProcedureParameterCollection GetInputParameters()
        {
            if (InputParameters == null)
            {
                LoadParameters();
            }
            return InputParameters;
        }

        public  ProcedureParameterCollection GetBoundParameters()
        {
            if (BoundParameters == null)
            {
                LoadParameters();
            }
            return BoundParameters;
        }

        public  ItemList2<EvdeFen.Sql.SqlValueExpression> GetParameterExpressions()
        {
            if (ParameterExpressions == null)
            {
                LoadParameters();
            }
            return ParameterExpressions;
        }
        

        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            // Binding runs before either execution path, so parameter names are already corrected
            // or checked when the query is sent.
            BindParameters2();
            EvdeFen.Sql.IResultSet irs;
            // Mode 0 is chosen when the procedure name matches LocalProcedureNames; see
            // GetExecutionMode.
            if (GetExecutionMode() == 0)
            {
                irs = ExecuteScriptProcedure();
            }
            else
            {
                EvdeFen.Sql.IDataAccess da = GetDataAccess();
                // An existing statement is reused only when both it and the prepared result exist;
                // otherwise a new one is built from the current parser with the maximum row count.
                if (Statement == null || PreparedResult == null)
                {
                    EvdeFen.Sql.SQLQuery q = new EvdeFen.Sql.SQLQuery(Parser, GetMaxRows(), null, null);
                    Statement = CreateStatementWithContext(da, q);
                    if (Statement is DataStatement)
                        ((DataStatement)Statement).SetSession(this);
                }
                SqlFunctions.TypedHashtable<string, Object> originalSettings = Statement.GetQuery().GetSettings();
                // A query with no settings map gets an empty one, so the two Put calls below
                // always have a map to write into.
                Statement.GetQuery().SetSettings(originalSettings == null ? new SqlFunctions.TypedHashtable<string, Object>() : originalSettings);
                // The data access layer receives the resolved procedure table and the metadata
                // object through the query settings, under the keys "SpName" and "DataMetadata".
                Statement.GetQuery().GetSettings().Put("SpName", GetProcedureTable());
                Statement.GetQuery().GetSettings().Put("DataMetadata", GetMetadata());
                // A null result set is treated as a missing procedure and reported with the
                // original query text.
                irs = da.ExecuteQuery(Statement, iva, GetTimeout());
                if (irs == null)
                {
                    throw ErrorFactory.Y("ExecuteException", "The \"{0}\" Stored Procedure is not found.",
                        new object[] { Parser.GetOriginal() });
                }
            }
            // For procedures listed in the CreateSchemaProcedures option, the schema cache is
            // reset afterwards. A failure there is only logged, so the result set is still
            // returned.
            if (IsCreateSchemaProcedure())
            {
                try
                {
                    ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    Connection.Z(3, LogEntry2.MetaCache, "Resetting cache in CREATE SCHEMA procedure is failed. Error: " + StringUtil.sw(ex));
                }
            }
            return irs;
        }

        protected internal override void BeforePrepare()
        {
            // The base checks run first. Two more rejections follow: one controlled by ivg
            // together with Connection.Sd and OperationNames.ReplicateFlag, and one applied when
            // the "readonly" setting read through Connection.Nd is true and Connection.@is() is
            // false.
            base.BeforePrepare();

            if (ivg && !Connection.Sd(OperationNames.ReplicateFlag))
            {
                throw ErrorFactory.Y("SpStatement",
                    "The provider does not allow the \"{0}\" operation.",
                    new object[] { "EXECUTE" });
            }
            else if (Connection.Nd("readonly", false) && !Connection.@is())
            {
                throw ErrorFactory.Y("ExecuteException",
                   "The read-only data source supports only SELECT queries.",
                       new object[] { });
            }
        }

        /**
         * Get sp informations
         */
        protected internal override void RefreshTable()
        {
            // Passthrough leaves the query as written: no rewrite, no existence check and no
            // renaming of parameters.
            if (IsPassthrough())
            {
                return;
            }

            // build CALL statement from SP.
            EvdeFen.Sql.SqlCallSPStatement rebuiltQuery = null;
            // With RebuildSPIntoCall on, an SP-type query is rebuilt from the names of the bound
            // query parameters, and an EXEC-type query from the EXEC clause's columns. Any other
            // statement type is left as it is.
            if (Connection.yN(EvdeFen.Sql.DbOptions.RebuildSPIntoCall, false))
            {
                if (Parser.GetStatementType() == EvdeFen.Sql.StatementType.SP)
                    rebuiltQuery = BuildCallFromQueryParameters(Connection.b(), GetProcedureTable(), GetAllParameters(), iva);
                else if (Parser.GetStatementType() == EvdeFen.Sql.StatementType.EXEC)
                    rebuiltQuery = BuildCallFromExec(Connection.b(), GetProcedureTable(), GetAllParameters(), (EvdeFen.Sql.SqlExecStatement)Parser.GetExec());
            }

            if (rebuiltQuery != null)
            { // wrap
                // build a new query with the rebuilt sp statement
                Parser = new EvdeFen.Sql.SqlParser(Parser.GetOriginal(),
                        rebuiltQuery, EvdeFen.Sql.StatementType.CALL);

                // update the query in the query in the statement, if it exists yet,
                // to ensure that if anything references that query instead of just
                // this query, the query is consistent with the query in this statement
                if (Statement != null)
                    Statement.GetQuery().SetQuery(Parser);
            }

            // The existence check runs after any rewrite, but the procedure table was already
            // resolved and cached by that point.
            EnsureProcedureExists();

            // Each CALL argument found in ParameterExpressions is swapped for a clone named after
            // the procedure parameter at the same position in BoundParameters. For example, a
            // bound name "id" becomes "@id", and "@id" stays as it is.
            if (Parser.GetStatement() is EvdeFen.Sql.SqlCallSPStatement)
            {
                ProcedureParameterCollection od = this.GetBoundParameters();
                ItemList2<EvdeFen.Sql.SqlValueExpression> spv =
                    this.GetParameterExpressions();
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> callParams =
                    Parser.GetStatement().GetParameterList();
                for (int i = 0; i < callParams.Size(); i++)
                {
                    EvdeFen.Sql.SqlValueExpression param = callParams.Get(i);
                    // IndexOf matches the exact expressions cached by LoadParameters; arguments
                    // not found in that list keep their names.
                    int index = spv.IndexOf(param);
                    if (index > -1)
                    {
                        string paramName = od.GetParameterNameAt(index);
                        if (paramName.StartsWith("@"))
                        {
                            callParams.Set(i, param.Clone(paramName));
                        }
                        else
                        {
                            callParams.Set(i, param.Clone("@" + paramName));
                        }
                    }
                }
            }
        }

        public override int GetDefaultTimeout()
        {
            if (GetExecutionMode() == 0)
            { // don't execute; it is a database setting change
                // Mode 0 runs on the local script path instead of sending a query, so no timeout
                // is applied there.
                return 0;
            }
            return base.GetDefaultTimeout();
        }

        protected internal void EnsureProcedureExists()
        {
            // A second call returns at once, even when the first call threw. A failed check is
            // therefore not repeated on the same instance.
            if (procedureChecked)
            {
                return;
            }
            try
            {

                if (IsPassthrough())
                {
                    return;
                }
                // The check runs only when the ValidateStoredProcedure option is on. The default
                // for that option comes from the connection's "ValidateStoredProcedureParameters"
                // setting.
                if (Connection.yN(EvdeFen.Sql.DbOptions.ValidateStoredProcedure, Connection.Nd("ValidateStoredProcedureParameters", false)))
                {
                    // Parameter metadata that is already loaded and not empty is taken as proof
                    // that the procedure exists, so no lookup is made.
                    if (AllParameters != null && AllParameters.GetCount() > 0)
                    {
                        return;
                    }

                    EvdeFen.Sql.SqlTable spn = GetProcedureTable();

                    // the procedures lookup can return a collection of stored procedures
                    ProcedureInfoCollection procs = null;
                    try
                    {
                        // Errors from the lookup are swallowed. procs then stays null, and the
                        // user sees the "does not exist" error instead of the lookup error.
                        procs = Connection.n(spn.GetCatalog(), spn.GetSchema(),
                                spn.GetName(), true);
                    }
                    catch (Exception e) { }

                    // Both a null result and an empty GetCount() array count as a missing
                    // procedure.
                    if (procs == null || procs.GetCount().Length == 0)
                    {
                        throw ErrorFactory.Y("ExecuteException", "The procedure '{0}' does not exist.",
                                new object[] { spn.GetName() });
                    }
                    return;
                }
            }
            finally
            {
                procedureChecked = true;
            }
        }

        protected internal virtual EvdeFen.Sql.SqlTable GetProcedureTable()
        {
            if (procedureTable != null)
            {
                return procedureTable;
            }

            EvdeFen.Sql.SqlTable table;
            // A parsed callable statement supplies the table directly. Otherwise the original text
            // is tokenized, and the UseStoredProcedureIdentifiers option selects which
            // TableNameParser route is used.
            if (Parser.GetCallable() != null)
            {
                table = Parser.GetStatement().GetTable();
            }
            else
            {
                try
                {
                    if (Connection.Sx(EvdeFen.Sql.DbOptions.UseStoredProcedureIdentifiers))
                    {
                        table = TableNameParser.x(TableNameParser.E(new EvdeFen.Sql.SqlTokenizer(Parser.GetOriginal())));
                    }
                    else
                    {
                        EvdeFen.Sql.SqlTable tempTable = TableNameParser.V(new EvdeFen.Sql.SqlTokenizer(Parser.GetOriginal()));
                        // Only catalog, schema and name are copied into a new SqlTable, so any
                        // other data on the parsed table is dropped.
                        table = new EvdeFen.Sql.SqlTable(tempTable.GetCatalog(), tempTable.GetSchema(), tempTable.GetName());
                    }
                }
                catch (Exception e)
                {
                    // If name parsing fails, the whole original query text becomes the procedure
                    // name. Later lookups then search for that text.
                    table = new EvdeFen.Sql.SqlTable(Parser.GetOriginal());
                }
            }
            return (procedureTable = table);
        }

        protected internal virtual void BindParameters2()
        {
            // In passthrough mode nothing is renamed, checked or bound here.
            if (IsPassthrough())
            {
                return;
            }

            EvdeFen.Sql.SqlStatement sqlStmt = Parser.GetStatement();
            // With no query parameters, the method binds nothing at all, not even the statement's
            // values.
            if (iva != null)
            {
                bool xz = Connection.Nd("ValidateStoredProcedureParameters", false);
                for (int i = 0; i < iva.Size(); ++i)
                {
                    EvdeFen.Sql.QueryParameter qp = iva.Get(i);
                    if (qp == null)
                    {
                        // A null entry stops execution, and the error reports its position in iva.
                        throw ErrorFactory.Y("ExecuteException",
                               "Unable to bind the parameter: {0}.", new object[] { i });
                    }
                    EvdeFen.Sql.SpParameterInfo spi = null;
                    // the caller may pass parameters anonymously
                    // (no parameter name, only '?'), in order to
                    // support parameter names that don't match the metadata
                    // in that case, correct the names now
                    string name = qp.GetName();
                    // Names starting with "?" are matched against BoundParameters with offset 1.
                    // Other names are matched against the statement's expression names, and only
                    // when a parsed statement exists.
                    if (name != null && name.StartsWith("?"))
                    {
                        spi = FindInputParameter(name, 1);
                    }
                    else if (sqlStmt != null)
                    {
                        spi = FindParameterByExpressionName(name, 0);

                    }

                    if (spi != null)
                    {
                        // A match renames the query parameter to the procedure's own parameter
                        // name, so later binding and validation see the metadata name.
                        qp.SetName(spi.GetParameterName());
                    }

                    // Validation is controlled by the connection's
                    // "ValidateStoredProcedureParameters" setting, read through Connection.Nd with
                    // a default of false.
                    if (xz)
                    {
                        name = qp.GetName();
                        if (name != null)
                        {
                            // Everything from "#" onward is cut off before the lookup. For
                            // example, "@qty#2" becomes "@qty" and is searched with offset 1
                            // because of the leading "@". A name with no "@" is searched with
                            // offset 0.
                            int at = name.IndexOf("#");
                            if (at > -1)
                            {
                                name = name.Substring(0, at);
                            }
                            int atPos = 0;
                            if (name.StartsWith("@"))
                            {
                                atPos = 1;
                            }
                            EvdeFen.Sql.SpParameterInfo supportParam = FindParameterByName(name, atPos);
                            if (supportParam == null)
                            {
                                throw ErrorFactory.Y("ExecuteException",
                                        "The parameter '{0}' does not exist.", new object[] { name });
                            }
                        }
                    }
                }
                if (Parser.GetStatement() != null)
                {
                    // Values are bound only when the parser has a parsed statement; the checks
                    // above run either way.
                    this.BindValues(Parser, iva, Connection.rB());
                }
            }
        }

        protected internal EvdeFen.Sql.SpParameterInfo FindParameterByName(string name, int off)
        {
            // A linear search over every metadata parameter, including output ones; the first
            // match is returned and null means no match. StringUtil.C is given offset 0 on the
            // metadata name and the caller's offset on the given name.
            ProcedureParameterCollection procParams = GetAllParameters();
            for (int i = 0; i < procParams.GetCount(); ++i)
            {
                EvdeFen.Sql.SpParameterInfo spi = procParams.GetItem(i);
                if (StringUtil.C(spi.GetParameterName(), 0, name, off))
                {
                    return spi;
                }
            }
            return null;
        }

        protected internal EvdeFen.Sql.SpParameterInfo FindParameterByExpressionName(string name, int off)
        {
            // The expression names are compared with offset 1. A match returns the BoundParameters
            // item at the same position, relying on the two lists being parallel. If that position
            // is past the end of BoundParameters, the search moves on to later expressions.
            ItemList2<EvdeFen.Sql.SqlValueExpression> targetParams =
                    GetParameterExpressions();
            for (int i = 0; i < targetParams.tG(); ++i)
            {
                if (StringUtil.C(targetParams.yG(i).GetParameterName(), 1, name, off))
                {
                    ProcedureParameterCollection procParams = GetBoundParameters();
                    if (i < procParams.GetCount())
                    {
                        return procParams.GetItem(i);
                    }
                }
            }

            return null;
        }

        protected internal EvdeFen.Sql.SpParameterInfo FindInputParameter(string name, int off)
        {
            // Despite its name, this searches BoundParameters, not InputParameters, so input
            // parameters with no pairing expression are never found.
            ProcedureParameterCollection procParams = GetBoundParameters();
            for (int i = 0; i < procParams.GetCount(); ++i)
            {
                EvdeFen.Sql.SpParameterInfo spi = procParams.GetItem(i);
                if (StringUtil.C(spi.GetParameterName(), 0, name, off))
                {
                    return spi;
                }
            }
            return null;
        }

        /// <summary>
        /// The configured names may end in ".mirorel"; that extension is removed before comparing them
        /// with the procedure name.
        /// </summary>
        private bool IsCreateSchemaProcedure()
        {
            // A missing option yields false. The first configured name that matches through
            // StringUtil.Iq returns true.
            string[] schemaProcs =
                    (string[])Host.GetDbOption(EvdeFen.Sql.DbOptions.CreateSchemaProcedures);
            if (schemaProcs != null)
            {
                EvdeFen.Sql.SqlTable spTable = GetProcedureTable();
                if (spTable != null && spTable.GetName() != null)
                {
                    for (int i = 0; i < schemaProcs.Length; i++)
                    {
                        if (StringUtil.Iq(spTable.GetName(), StripScriptExtension(schemaProcs[i])))
                            return true;
                    }
                }
            }

            return false;
        }

        private int GetExecutionMode()
        {
            // Computed once and cached. Any later changes to the procedure table or to
            // LocalProcedureNames are not picked up.
            if (-1 == executionMode)
            { // initialize
                executionMode = 1; // assume 1

                EvdeFen.Sql.SqlTable stp = GetProcedureTable();
                if (stp != null)
                {
                    foreach (string procname in LocalProcedureNames)
                    {
                        // The loop does not stop at the first match, but any match sets the same
                        // value 0, so the result is the same.
                        if (StringUtil.Iq(procname, stp.GetName()))
                        {
                            executionMode = 0;
                        }
                    }
                }
            }
            return executionMode;
        }

        ////////////////////////////////////////////
        // MIROREL only

        /*
         * Using Mirorel files
         */ 
        private EvdeFen.Sql.IResultSet ExecuteScriptProcedure()
        {
            // The procedure is executed by resolving "<name>.mirorel" through an EngineContext
            // with FlagSchema; if that object does not resolve, the procedure is reported as
            // missing.
            EvdeFen.Sql.SqlTable tbl = GetProcedureTable();
            EngineContext rr = new EngineContext(Connection, null);
            ObjectLocation ri = rr.TryResolveObject(tbl.GetName() + ".mirorel", EngineContext.FlagSchema);
            if (ri == null) throw ErrorFactory.Y("ExecuteException",
                "The procedure '{0}' does not exist.", new object[] { tbl.GetName() });
            ColumnIndex spParams = new ColumnIndex();
            if (iva != null)
            {
                for (int i = iva.Size(), j = 0; j < i; ++j)
                {
                    EvdeFen.Sql.QueryParameter qp = iva.Get(j);
                    // Names are lowercased, so parameters that differ only in case produce the
                    // same key. Values are passed as strings, whatever their type.
                    spParams.Y(qp.GetName().ToLower(), qp.GetValueAsString());
                }
            }
            ItemCollector q = new ItemCollector();
            // An info statement is built from the procedure name and the parameters, and its
            // result is stored against the resolved object location.
            CacheContext pta = rr.BuildCommand(StatementRequest.CreateInfoStatement(tbl.GetName(), spParams), q);
            rr.StoreEntry(pta, ri);

            // The result set is built from an empty column array and an empty row list, so this
            // path returns no columns and no rows.
            return (new ResultSetBuilder(Connection, null)).ApplyColumnFilter(new EvdeFen.Sql.ColumnInfo[0], new ItemList<ObjectList>()).GetResultSet();
        }

        protected internal virtual void LoadParameters()
        {
            // The existence check runs before loading. A check that already passed or failed is
            // not repeated, because procedureChecked is set.
            EnsureProcedureExists();
            if (AllParameters == null)
            {
                if (IsPassthrough())
                {
                    // Passthrough builds BoundParameters only from the prepared result's
                    // parameters, numbered from 1, with empty strings for the catalog, schema and
                    // table fields. The other three collections are set to empty, so the lazy
                    // getters do not try to load again.
                    BoundParameters = new ProcedureParameterCollection();
                    // get any info you can about the query parameters
                    int index = 1;
                    foreach (EvdeFen.Sql.PreparedParameterInfo param in GetPreparedResult().GetParameters())
                    {
                        EvdeFen.Sql.SpParameterInfo newInfo = new EvdeFen.Sql.SpParameterInfo(index++,
                                param.Name, "", "", "", param.Name, param.Mode, param.Type,
                                param.Size, param.Precision, param.Scale, param.IsNullable, false, null, null, null);
                        BoundParameters.Append(newInfo);
                    }
                    AllParameters = new ProcedureParameterCollection();
                    InputParameters = new ProcedureParameterCollection();
                    ParameterExpressions = new ItemList2<EvdeFen.Sql.SqlValueExpression>();
                }
                else
                {
                    try
                    {
                        EvdeFen.Sql.SqlTable sp = GetProcedureTable();
                        string catalog = sp.GetCatalog();
                        string schema = sp.GetSchema();
                        string name = sp.GetName();
                        // The lookup uses the resolved procedure table's catalog, schema and name,
                        // so the result depends on how GetProcedureTable parsed the query.
                        AllParameters = new ProcedureParameterCollection(GetMetadata()
                                .GetProcedureParameterMetadata(catalog, schema, name));

                        // filter out any parameters that cannot be set
                        InputParameters = new ProcedureParameterCollection();
                        if (AllParameters != null)
                        {
                            foreach (EvdeFen.Sql.SpParameterInfo param in AllParameters.GetParameters())
                            {
                                if (param.GetParamType() == EvdeFen.Sql.ParameterType.IN ||
                                        param.GetParamType() == EvdeFen.Sql.ParameterType.INOUT ||
                                        param.GetParamType() == EvdeFen.Sql.ParameterType.VARIADIC)
                                {
                                    InputParameters.Append(param);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new ProviderException("StoredProcedureStatement", ExceptionMessages.J(e), e);
                    }

                    {
                        // cache the parameters being used in the query
                        if (Parser != null && Parser.GetStatement() != null &&
                                Parser.GetStatementType() != EvdeFen.Sql.StatementType.EXEC)
                        {
                            int jeeSize = InputParameters.GetCount();
                            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> sqlParams =
                                Parser.GetStatement().GetParameterList();
                            BoundParameters = new ProcedureParameterCollection();
                            ParameterExpressions = new ItemList2<EvdeFen.Sql.SqlValueExpression>(jeeSize);
                            // empty parameters or no parameter index
                            bool appendEmptyParams = false;
                            // Pairing is by position when the statement has no parameters or when
                            // any parameter is anonymous; otherwise it is by name.
                            if (sqlParams.Count == 0)
                            {
                                appendEmptyParams = true;
                            }
                            else
                            {
                                for (int i = 0; i < sqlParams.Count; i++)
                                {
                                    if (sqlParams.Get(i).IsAnonymousParameter())
                                    {
                                        appendEmptyParams = true;
                                        break;
                                    }
                                }
                            }
                            if (appendEmptyParams)
                            {
                                for (int i = 0; i < jeeSize; i++)
                                {
                                    // Position i pairs the i-th statement argument with the i-th
                                    // input parameter. A literal at that position is skipped, so
                                    // BoundParameters can end up shorter than InputParameters and
                                    // no longer line up with it by index.
                                    if (i < sqlParams.Size())
                                    {
                                        EvdeFen.Sql.SqlValueExpression sep = sqlParams.Get(i);
                                        if (sep != null && sep.IsParameter())
                                        {
                                            EvdeFen.Sql.SpParameterInfo spi = InputParameters.GetItem(i);
                                            BoundParameters.Append(spi);
                                            ParameterExpressions.Add(sep);
                                        }
                                    }
                                    else
                                    {
                                        // Input parameters beyond the supplied arguments must be
                                        // optional or have a "default" extra-info entry. For
                                        // example, with three input parameters and two "?"
                                        // arguments, the third must not be required or must carry
                                        // a default.
                                        EvdeFen.Sql.SpParameterInfo spi = InputParameters.GetItem(i);
                                        // check if an enforce parameter is REQUIRED, but that the query didn't provide it
                                        if (spi.GetIsRequired() && spi.GetExtraInfo("default") == null)
                                        {
                                            throw ErrorFactory.Y("ExecuteException",
                                                    "The number of parameters specified does not match the number of required parameters to execute this procedure.");
                                        }
                                    }
                                }

                                return;
                            }
                            // having parameter names, search by name and preserve the order (the 'stp_foo(#q, #r)' case)
                            for (int i = 0; i < sqlParams.Count; i++)
                            {
                                EvdeFen.Sql.SqlValueExpression sep = sqlParams.Get(i);
                                if (sep != null && sep.IsParameter())
                                {
                                    // The name is looked up among all parameters with offset 1. An
                                    // unknown name is an error, while a match of any type other
                                    // than IN, VARIADIC or INOUT is skipped without an error.
                                    EvdeFen.Sql.SpParameterInfo spi = FindParameterByName(sep.GetParameterName(), 1);
                                    if (spi == null)
                                    {
                                        throw ErrorFactory.Y("ExecuteException",
                                                "Unable to bind the parameter: {0}.", new object[] { sep.GetParameterName() });
                                    }
                                    switch (spi.GetParamType())
                                    {
                                        case EvdeFen.Sql.ParameterType.IN:
                                        case EvdeFen.Sql.ParameterType.VARIADIC:
                                        case EvdeFen.Sql.ParameterType.INOUT:
                                            BoundParameters.Append(spi);
                                            ParameterExpressions.Add(sep);
                                            break;
                                    }
                                }
                            }
                            return;
                        }
                        else
                        {
                            // fallback to the parameter cache
                            BoundParameters = InputParameters;
                            ParameterExpressions = new ItemList2<EvdeFen.Sql.SqlValueExpression>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both options must be true. Either one alone does not switch on passthrough.
        /// </summary>
        private bool IsPassthrough()
        {
            // issue an execute against the source without interfering
            return Connection.yN(EvdeFen.Sql.DbOptions.AllowQueryPassThroughForSP, false) &&
                    Connection.Nd("QueryPassthrough", false);
        }

        private static string StripScriptExtension(string procedureName)
        {
            if (StringUtil.CC(procedureName, ".mirorel", true))
            {
                // Removes the last eight characters, which are the ".mirorel" suffix.
                return StringSlicer.T(procedureName, 0, procedureName.Length - 8);
            }
            // A name that fails the StringUtil.CC check is returned unchanged.
            return procedureName;
        }


        /// <summary>
        /// Utility for take stmt params and input params for sp and convert to query, using input params equal to input params from sp
        /// </summary>
        /// <param name="dialect"></param>
        /// <param name="procedureTable"></param>
        /// <param name="parameters"></param>
        /// <param name="queryParameters"></param>
        public static EvdeFen.Sql.SqlCallSPStatement BuildCallFromQueryParameters(EvdeFen.Sql.Dialect dialect, EvdeFen.Sql.SqlTable procedureTable, ProcedureParameterCollection parameters, EvdeFen.Sql.QueryParameterCollection queryParameters)
        {
            // Each non-null query parameter contributes its lowercased name together with a value
            // expression built from its unchanged name. BuildCallStatement then looks up
            // lowercased metadata names, so "CustId" and "CUSTID" match.
            KeyValueMap<string, EvdeFen.Sql.SqlValueExpression> qpcMap = new KeyValueMap<string, EvdeFen.Sql.SqlValueExpression>();
            if (queryParameters != null)
            {
                foreach (EvdeFen.Sql.QueryParameter qp in queryParameters)
                {
                    if (qp != null)
                    {
                        string qpname = qp.GetName();
                        qpcMap.x(qpname.ToLower(), new EvdeFen.Sql.SqlValueExpression(qpname));
                    }
                }
            }
            return BuildCallStatement(dialect, procedureTable, parameters, qpcMap);
        }

        /// <summary>
        /// Utility for take stmt params and input params for sp and convert to query, using input params equal to input params from sp
        /// </summary>
        /// <param name="dialect"></param>
        /// <param name="procedureTable"></param>
        /// <param name="parameters"></param>
        /// <param name="execStatement"></param>
        public static EvdeFen.Sql.SqlCallSPStatement BuildCallFromExec(EvdeFen.Sql.Dialect dialect, EvdeFen.Sql.SqlTable procedureTable, ProcedureParameterCollection parameters, EvdeFen.Sql.SqlExecStatement execStatement)
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> qpcMap = execStatement.GetColumns();
            bool positionQuery = false;
            // An EXEC with no arguments, or whose first argument has no name, is handled by
            // position. Otherwise every argument must be named, and an unnamed one is an error.
            if (qpcMap.Size() == 0)
            {
                positionQuery = true;
            }
            else
            {
                positionQuery = StringUtil.IsNullOrEmpty(qpcMap.Get(0).GetColumnName());
            }
            if (positionQuery)
            {
                return BuildPositionalCallStatement(dialect, procedureTable, parameters, qpcMap);
            }
            else
            {
                KeyValueMap<string, EvdeFen.Sql.SqlValueExpression> qpcMapMap =
                        new KeyValueMap<string, EvdeFen.Sql.SqlValueExpression>();
                foreach (EvdeFen.Sql.SqlColumn c in qpcMap)
                {
                    if (StringUtil.IsNullOrEmpty(c.GetColumnName()))
                    {
                        throw ErrorFactory.Y("EvdeFen.Sql.MessageManager",
                            "Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
                    }
                    // Names are lowercased before they are used as keys, so matching against
                    // metadata names does not depend on case.
                    string lowercase = c.GetColumnName().ToLower();
                    if (lowercase.StartsWith("@"))
                    {
                        lowercase = StringSlicer.T(lowercase, 1);
                    }
                    // value must be a SqlValueExpression instance
                    EvdeFen.Sql.SqlValueExpression val = (EvdeFen.Sql.SqlValueExpression)c.GetValueExpr();
                    qpcMapMap.x(lowercase, val);
                }
                return BuildCallStatement(dialect, procedureTable, parameters, qpcMapMap);
            }
        }

        /**
         * Utility for take stmt params and input params for sp and convert to
         * query, using input params equal to input params from sp
         */
        private static EvdeFen.Sql.SqlCallSPStatement BuildCallStatement(EvdeFen.Sql.Dialect dialect, EvdeFen.Sql.SqlTable procedureTable, ProcedureParameterCollection parameters, KeyValueMap<string, EvdeFen.Sql.SqlValueExpression> qpcMap)
        {
            // The result has one argument per settable metadata parameter, in metadata order,
            // whatever order the query used. For example, for parameters (a IN, b OUT, c IN) and a
            // map holding only c, the result is (NULL, c's expression) and b is left out. Names in
            // the map that no parameter uses are dropped without an error.
            EvdeFen.Sql.SqlCallSPStatement s = new EvdeFen.Sql.SqlCallSPStatement(dialect);
            s.SetTable(procedureTable);
            s.SetTableName(procedureTable.GetName());
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> tspp = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression>();
            for (int i = 0, j = parameters.GetCount(); i < j; ++i)
            {
                if (IsSettableParameter(parameters.GetParameter(i)))
                {
                    string si = parameters.GetParameterNameAt(i).ToLower();
                    if (qpcMap.ContainsKey(si))
                    {
                        tspp.Add(qpcMap.J(si));
                    }
                    else
                    {
                        // pad with NULL until carry
                        tspp.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance()));
                    }
                }
            }
            s.SetParameterList(tspp);
            return s;
        }

        /**
        * Utility for take stmt params and input params for sp and convert to
        * query, using input params equal to input params from sp
        */
        private static EvdeFen.Sql.SqlCallSPStatement BuildPositionalCallStatement(EvdeFen.Sql.Dialect dialect, EvdeFen.Sql.SqlTable procedureTable, ProcedureParameterCollection parameters, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> qpcMap)
        {
            // positionCounter first counts the settable parameters. Then the EXEC arguments fill
            // those slots in order, and any arguments beyond that count are ignored.
            EvdeFen.Sql.SqlCallSPStatement s = new EvdeFen.Sql.SqlCallSPStatement(dialect);
            s.SetTable(procedureTable);
            s.SetTableName(procedureTable.GetName());
            int positionCounter = 0;
            for (int i = 0, j = parameters.GetCount(); i < j; ++i)
            {
                if (IsSettableParameter(parameters.GetParameter(i)))
                {
                    positionCounter++;
                }
            }

            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> tspp =
                    new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression>();
            foreach (EvdeFen.Sql.SqlColumn qp in qpcMap)
            {
                if (positionCounter != 0)
                {
                    positionCounter -= 1;
                    // Only the arguments that fill a slot are checked for a name, so a named
                    // argument past the last slot raises no error.
                    if (!StringUtil.IsNullOrEmpty(qp.GetColumnName()))
                    {
                        throw ErrorFactory.Y("EvdeFen.Sql.MessageManager",
                            "Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
                    }
                    // value must be a SqlValueExpression instance
                    EvdeFen.Sql.SqlValueExpression val = (EvdeFen.Sql.SqlValueExpression)qp.GetValueExpr();
                    tspp.Add(val);
                }
            }
            // pad remaining with NULL
            while (positionCounter > 0)
            {
                tspp.Add(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance()));
                positionCounter -= 1;
            }
            s.SetParameterList(tspp);
            return s;
        }

        private static bool IsSettableParameter(EvdeFen.Sql.SpParameterInfo param)
        {
            // The same three parameter types are kept by the input-parameter filters in
            // LoadParameters.
            return param.GetParamType() == EvdeFen.Sql.ParameterType.IN
                    || param.GetParamType() == EvdeFen.Sql.ParameterType.INOUT
                    || param.GetParamType() == EvdeFen.Sql.ParameterType.VARIADIC;
        }

        /// <summary>
        /// Compared through StringUtil.Iq with the procedure name in GetExecutionMode; a match
        /// selects the local script execution path.
        /// </summary>
        private static readonly string[] LocalProcedureNames =
                new string[] { "sys_installtriallicense", "sys_activatelicense" };
    }
}
