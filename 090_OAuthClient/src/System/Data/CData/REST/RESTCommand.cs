/*
 * Runs ADO.NET commands against the REST provider by turning the command's text, type, timeout and
 * parameters into a statement object taken from the connection, and returns readers, row counts or
 * scalars. Every execution path first calls VerifyConnectionPresentAndOpen, which builds or reuses
 * the cached _adoStatement and rebuilds it when CommandText no longer matches. DeriveParameters
 * then converts the RESTParameter list into a reused QueryParameterCollection, normalizing dates,
 * times and DBNull along the way. Stored-procedure output and return values are copied back into
 * the parameters by OnSPOutputResultFetched. The Begin/End pairs share one _pendingAsyncRequest
 * flag guarded by SyncObject, and Close releases the statement and nulls the cached collections.
 */
using System.Collections.Generic;
using System;
namespace System.Data.CData.REST
{
    [System.ComponentModel.DesignerAttribute("System.Data.CData.REST.RESTCommandDesigner, System.Data.CData.REST.Designer, Version=24.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class RESTCommand : OAuthClient.CDataCommandBase, System.Data.IDbCommand, System.IDisposable, System.ICloneable {
        /// <summary>
        /// User-visible parameter list: DeriveParameters reads it on each execution,
        /// OnSPOutputResultFetched writes output values back into it, FillDeriveParameters replaces
        /// its contents, and Close sets it to null.
        /// </summary>
        private RESTParameterCollection parameters = new RESTParameterCollection();
        internal System.Data.UpdateRowSource updatedRowSource;
        /// <summary>
        /// Shared by every instance; VerifyConnectionPresentAndOpen falls back to it and its
        /// factory whenever the command's connection has no B() or that B() reports false from H().
        /// </summary>
        private static OAuthClient.PooledConnection DEFAULT_CONNECTION = new OAuthClient.PooledConnection(OAuthClient.ProviderInfo.editionName);
        private RESTConnection providerrestConnection;
        private RESTTransaction transaction;
        private int _commandTimeout;
        /// <summary>
        /// Cached statement, created lazily by Prepare or VerifyConnectionPresentAndOpen and
        /// rebuilt when CommandText differs from the text it was built from; Close calls nQU on it
        /// and sets it to null.
        /// </summary>
        private OAuthClient.AdoStatement _adoStatement;
        /// <summary>
        /// True from a Begin call until the matching End call; read and written only while holding
        /// SyncObject.
        /// </summary>
        private bool _pendingAsyncRequest;
        private RESTCommand.NonQueryEventHandler _nonQueryEvent;
        private RESTCommand.ReaderQueryEventHandler _readerQueryEvent;
        /// <summary>
        /// Keyed by the exact command text and filled by GetSqlParser; Close sets it to null.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, global::EvdeFen.Sql.SqlParser> _sqlParsers;
        public RESTCommand() : this(null, null) {
        }

        public RESTCommand(string commandText) : this(commandText, null) {
        }

        /// <summary>
        /// Adds a Clone() of each source parameter rather than the same objects, while the
        /// connection and transaction references are shared with the source; the cached statement
        /// is not copied.
        /// </summary>
        public RESTCommand(RESTCommand cmd) : this(cmd.CommandText, cmd.Connection) {
            this.CommandTimeout = cmd.CommandTimeout;
            this.CommandType = cmd.CommandType;
            this.DesignTimeVisible = cmd.DesignTimeVisible;
            this.Transaction = cmd.Transaction;
            this.UpdatedRowSource = cmd.UpdatedRowSource;

            foreach (RESTParameter p in cmd.Parameters) {
                Parameters.Add((RESTParameter)p.Clone());
            }
        }

        public RESTCommand(string commandText, RESTConnection connection) : this(commandText, connection, null) {
        }
        private bool _designTimeVisible = true;
        private string _commandText = "";
        private int _commandType = (int)System.Data.CommandType.Text;
        private object SyncObject = new object();
        /// <summary>
        /// Reused across executions: DeriveParameters resizes it and overwrites its entries in
        /// place, so every call returns this same object.
        /// </summary>
        private global::EvdeFen.Sql.QueryParameterCollection _parameterCache = new global::EvdeFen.Sql.QueryParameterCollection();
        /// <summary>
        /// Keys are lowercased by SetContextVariable; the dictionary is passed to the statement
        /// through x() before each preparation or execution.
        /// </summary>
        private OAuthClient.VariableDictionary<string, string> _contextVariables = new OAuthClient.VariableDictionary<string, string>();
        public RESTCommand(string commandText, RESTConnection connection, RESTTransaction transaction) {
            // Parsers are cached per command text with ordinal keys, so texts differing only in
            // letter case are parsed separately.
            _sqlParsers = new System.Collections.Generic.Dictionary<string, global::EvdeFen.Sql.SqlParser>(StringComparer.Ordinal);
            Connection = connection;
            CommandText = commandText;
            Transaction = transaction;
        }
        public override string CommandText {
            get {
                return _commandText;
            }
            set {
                _commandText = value;
            }
        }
        protected override System.Data.Common.DbConnection DbConnection {
            get {
                return providerrestConnection;
            }
            set {
                providerrestConnection = (RESTConnection)value;
            }
        }
        public RESTConnection Connection {
            get {
                return providerrestConnection;
            }
            set {
                providerrestConnection = value;
            }
        }
        /// <summary>
        /// The timeout is stored for statements built later and, when a statement already exists,
        /// is also passed to it through t() immediately.
        /// </summary>
        public override int CommandTimeout {
            get {
                return _commandTimeout;
            }
            set {
                _commandTimeout = value;
                if (_adoStatement != null) {
                    _adoStatement.t(_commandTimeout);
                }
            }
        }
        public override System.Data.CommandType CommandType {
            get {
                return (System.Data.CommandType)_commandType;
            }
            set {
                _commandType = (int)value;
            }
        }
        protected override System.Data.Common.DbParameterCollection DbParameterCollection {
            get {
                return Parameters;
            }
        }
        public RESTParameterCollection Parameters {
            get {
                return parameters;
            }
        }
        [System.ComponentModel.DefaultValueAttribute(true)][System.ComponentModel.DesignOnlyAttribute(true)][System.ComponentModel.BrowsableAttribute(false)][System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]public override bool DesignTimeVisible {
            get {
                return _designTimeVisible;
            }
            set {
                _designTimeVisible = value;
            }
        }
        protected override System.Data.Common.DbTransaction DbTransaction {
            get {
                return Transaction;
            }
            set {
                Transaction = (RESTTransaction)value;
            }
        }
        public RESTTransaction Transaction {
            get {
                return transaction;
            }
            set {
                transaction = value;
            }
        }
        public override System.Data.UpdateRowSource UpdatedRowSource {
            get {
                return updatedRowSource;
            }
            set {
                updatedRowSource = value;
            }
        }
        /// <summary>
        /// Has no effect until a statement exists, that is, before the first Prepare or execution.
        /// </summary>
        public override void Cancel() {
            if (_adoStatement != null) {
                _adoStatement.nQf();
            }
        }
        protected override System.Data.Common.DbParameter CreateDbParameter() {
            return new RESTParameter();
        }
        public RESTParameter CreateParameter() {
            return new RESTParameter();
        }
        public override int ExecuteNonQuery() {
            return ExecuteNonQuery(System.Data.CommandBehavior.Default);
        }
        /// <summary>
        /// Reads with SingleRow and returns column 0 of the first row, or null when no row comes
        /// back; the reader is disposed on both paths.
        /// </summary>
        public override object ExecuteScalar() {
            VerifyConnectionPresentAndOpen();
            System.Data.Common.DbDataReader reader = ExecuteReader(System.Data.CommandBehavior.SingleRow);
            using (reader) {
                if (reader.Read()) {
                    return reader.GetValue(0);
                }
            }
            return null;
        }
        public System.IAsyncResult BeginExecuteNonQuery() {
            return BeginExecuteNonQuery(System.Data.CommandBehavior.Default, null, null);
        }
        public System.IAsyncResult BeginExecuteNonQuery(System.AsyncCallback callback, object state) {
            return BeginExecuteNonQuery(System.Data.CommandBehavior.Default, callback, state);
        }
        /// <summary>
        /// The flag is cleared before EndInvoke, so a new Begin call is allowed even when EndInvoke
        /// rethrows the exception raised during execution.
        /// </summary>
        public int EndExecuteNonQuery(System.IAsyncResult asyncResult) {
            lock (SyncObject) {
                _pendingAsyncRequest = false;
            }
            return _nonQueryEvent.EndInvoke(asyncResult);
        }
        /// <summary>
        /// Lowercasing makes names that differ only by letter case map to the same key; a null name
        /// throws at ToLower.
        /// </summary>
        public void SetContextVariable(string variableName, string variableValue) {
            _contextVariables.Add(variableName.ToLower(), variableValue);
        }
        protected override System.Data.Common.DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior) {
            return ExecuteDataReader(behavior);
        }
        /// <summary>
        /// Builds the reader from the statement's result, computed with the values produced by
        /// DeriveParameters, and names it after the statement's alias, or after the schema table
        /// name when F() is null. An exception whose inner exception is a DbException is rethrown
        /// unchanged; any other is wrapped as a status-500 error that includes the original
        /// message.
        /// </summary>
        private RESTDataReader ExecuteDataReader(System.Data.CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();

            try {
                RESTDataReader reader = null;
                EventHandler closedHandler = null;
                // Only with CommandBehavior.CloseConnection does closing the reader run
                // OnDataReaderClosed; otherwise closedHandler stays null.
                if ((behavior & System.Data.CommandBehavior.CloseConnection) != 0) {
                    closedHandler = new EventHandler(OnDataReaderClosed);
                }
                _adoStatement.r(OAuthClient.ProviderUtilities.BehaviorToInt(behavior));

                string alias;
                if (_adoStatement.F() == null) {
                    alias = OAuthClient.SchemaBuilder.SchemaTableName;
                } else {
                    alias = _adoStatement.F().GetAlias();
                }

                reader = new RESTDataReader(_adoStatement.nnK(DeriveParameters()), alias, OAuthClient.ProviderUtilities.BehaviorToInt(behavior));

                if (_adoStatement.V()) {
                    reader.u(1);
                }

                // OnSPOutputResultFetched is handed to the reader so output and return values can
                // be copied back into Parameters.
                reader.H(new EventHandler(OnSPOutputResultFetched));
                reader.Closed += closedHandler;
                reader.t(Connection.B().gb());
                reader.j();

                return reader;
            } catch (Exception e) {
                if (e.InnerException is System.Data.Common.DbException) {
                    throw;
                }

                throw OAuthClient.RestErrorMessages.BuildRestException(500, OAuthClient.ErrorFactory.c("Could not execute the specified command: {0}", new object[] {e.Message}), e);
            }
        }
        /// <summary>
        /// Reads the rows-affected count before walking the results and returns it, or 0 when no
        /// result set comes back. In a multiple result set, each result flagged by IsSPResult
        /// pushes its outputs into the parameters; a single ISPResultSet does so once.
        /// </summary>
        private int ExecuteNonQuery(System.Data.CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            global::EvdeFen.Sql.IResultSet rs = null;
            try {
                _adoStatement.r(OAuthClient.ProviderUtilities.BehaviorToInt(behavior));
                rs = _adoStatement.nnK(DeriveParameters());
                if (rs != null) {
                    int count = rs.GetRowsAffected();
                    if (rs is global::EvdeFen.Sql.IMultipleResultSet) {
                        global::EvdeFen.Sql.IMultipleResultSet mrs = (global::EvdeFen.Sql.IMultipleResultSet)rs;
                        // The current result is checked before NextResult is called, so a set
                        // holding one result is still inspected.
                        do {
                            if (mrs.IsSPResult()) {
                                OnSPOutputResultFetched(mrs, new EventArgs());
                            }
                        } while (mrs.NextResult());
                    } else if (rs is global::EvdeFen.Sql.ISPResultSet) {
                        OnSPOutputResultFetched(rs, new EventArgs());
                    }
                    return count;
                }
                return 0;
            } catch (Exception e) {
                if (e.InnerException is System.Data.Common.DbException) {
                    throw;
                }

                throw OAuthClient.RestErrorMessages.BuildRestException(500, OAuthClient.ErrorFactory.c("Could not execute the specified command: {0}", new object[] {e.Message}), e);
            } finally {
                if (rs != null) {
                    rs.Close();
                }
                if (_adoStatement.B() == null) {
                    _adoStatement.nQU();
                }
            }
        }
        /// <summary>
        /// The check and the set happen inside one lock, so two concurrent Begin calls cannot both
        /// pass; the same flag also blocks BeginExecuteReader.
        /// </summary>
        private System.IAsyncResult BeginExecuteNonQuery(System.Data.CommandBehavior behavior, System.AsyncCallback callback, object state) {
            lock (SyncObject) {
                if (_pendingAsyncRequest) {
                    throw OAuthClient.RestErrorMessages.CreateRestExceptionWithMessage(500, OAuthClient.ErrorFactory.c("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] {""}));
                }
                _pendingAsyncRequest = true;
            }
            // Kept in a field because EndExecuteNonQuery has to call EndInvoke on this same
            // delegate instance.
            _nonQueryEvent = new RESTCommand.NonQueryEventHandler(ExecuteNonQuery);
            return _nonQueryEvent.BeginInvoke(behavior, callback, state);
        }
        /// <summary>
        /// The result is stored in n before it is returned, so a later call through these overloads
        /// first closes the reader from the previous call if it is still open.
        /// </summary>
        public new RESTDataReader ExecuteReader() {
            if (n != null && !n.IsClosed) {
                n.Close();
            }
            n = base.ExecuteReader();
            return (RESTDataReader)n;
        }
        public new RESTDataReader ExecuteReader(System.Data.CommandBehavior behavior) {
            if (n != null && !n.IsClosed) {
                n.Close();
            }
            n = base.ExecuteReader(behavior);
            return (RESTDataReader)n;
        }
        public System.IAsyncResult BeginExecuteReader(System.Data.CommandBehavior behavior) {
            return BeginExecuteReader(null, null, behavior);
        }
        public System.IAsyncResult BeginExecuteReader() {
            return BeginExecuteReader(null, null, System.Data.CommandBehavior.Default);
        }
        public System.IAsyncResult BeginExecuteReader(System.AsyncCallback callback, object state) {
            return BeginExecuteReader(callback, state, System.Data.CommandBehavior.Default);
        }
        /// <summary>
        /// Shares _pendingAsyncRequest with BeginExecuteNonQuery, so a pending reader call blocks a
        /// non-query call and the reverse; the caller must call EndExecuteReader to clear it.
        /// </summary>
        public System.IAsyncResult BeginExecuteReader(System.AsyncCallback callback, object state, System.Data.CommandBehavior behavior) {
            lock (SyncObject) {
                if (_pendingAsyncRequest) {
                    throw OAuthClient.RestErrorMessages.CreateRestExceptionWithMessage(500, OAuthClient.ErrorFactory.c("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] {""}));
                }
                _pendingAsyncRequest = true;
            }
            // ExecuteReader(behavior) runs on the delegate's worker, so it also closes a
            // still-open reader from an earlier call.
            _readerQueryEvent = new RESTCommand.ReaderQueryEventHandler(ExecuteReader);
            return _readerQueryEvent.BeginInvoke(behavior, callback, state);
        }
        public RESTDataReader EndExecuteReader(System.IAsyncResult asyncResult) {
            lock (SyncObject) {
                _pendingAsyncRequest = false;
            }
            return _readerQueryEvent.EndInvoke(asyncResult);
        }
        /// <summary>
        /// Returns silently without an open connection. Otherwise it builds the statement through
        /// the connection's l(), or rebuilds it when CommandText differs from the statement's
        /// original text, then passes the timeout and context variables and calls nQs.
        /// </summary>
        public override void Prepare() {
            if (this.Connection == null || this.Connection.State != ConnectionState.Open) {
                return;
            }
            if (_adoStatement == null) {
                _adoStatement = providerrestConnection.l(_commandType, _commandText);
                _adoStatement.t(_commandTimeout);
            } else {
                // A null CommandText keeps the existing statement instead of rebuilding it.
                if (_commandText != null && !_commandText.Equals(_adoStatement.j().GetOriginal())) {
                    _adoStatement.nQU();
                    _adoStatement = providerrestConnection.l(_commandType, _commandText);
                    _adoStatement.t(_commandTimeout);
                }
            }

            _adoStatement.x(_contextVariables);
            _adoStatement.nQs();
        }
        public void BuildParameters() {
        }
        /// <summary>
        /// Walks the chain of data-access objects from Uf() through GetNext and concatenates the
        /// warnings of each one that implements IWarningsSupport. Returns an empty list when B() is
        /// null; Connection itself must be set, because Connection.B() is called without a check.
        /// </summary>
        public System.Collections.Generic.List<global::EvdeFen.Sql.SQLWarning> GetWarnings() {
            System.Collections.Generic.List<global::EvdeFen.Sql.SQLWarning> warnings = new System.Collections.Generic.List<global::EvdeFen.Sql.SQLWarning>();
            OAuthClient.IConnection adoDataAccess = Connection.B();
            if (adoDataAccess != null) {
                for (global::EvdeFen.Sql.IDataAccess da = adoDataAccess.Uf(); da != null; da = da.GetNext()) {
                    if (da is global::EvdeFen.Sql.IWarningsSupport) {
                        System.Collections.Generic.List<global::EvdeFen.Sql.SQLWarning> w = ((global::EvdeFen.Sql.IWarningsSupport)da).GetWarnings();
                        if (w != null) {
                            warnings.AddRange(w);
                        }
                    }
                }
            }
            return warnings;
        }
        /// <summary>
        /// Walks the same chain as GetWarnings and clears the warnings on each supporting object.
        /// </summary>
        public void ClearWarnings() {
            OAuthClient.IConnection adoDataAccess = Connection.B();
            if (adoDataAccess != null) {
                for (global::EvdeFen.Sql.IDataAccess da = adoDataAccess.Uf(); da != null; da = da.GetNext()) {
                    if (da is global::EvdeFen.Sql.IWarningsSupport) {
                        ((global::EvdeFen.Sql.IWarningsSupport)da).ClearWarnings();
                    }
                }
            }
        }
        /// <summary>
        /// A missing text is parsed once and stored; later calls with exactly the same text
        /// return the cached parser.
        /// </summary>
        internal override global::EvdeFen.Sql.SqlParser GetSqlParser(string commandText) {
            string key = commandText;
            global::EvdeFen.Sql.SqlParser sqlParser;
            if (_sqlParsers.TryGetValue(key, out sqlParser)) {
                return sqlParser;
            }
            // Parse runs before Add, so when it throws nothing is cached and the next call parses
            // again.
            _sqlParsers.Add(key, global::EvdeFen.Sql.SqlParser.Parse(commandText));
            return _sqlParsers[key];
        }
        internal override OAuthClient.AdoStatement GetCDataStatement() {
            return _adoStatement;
        }
        internal override System.Collections.Hashtable GetContextVariables() {
            return _contextVariables;
        }
        /// <summary>
        /// Replaces Parameters with discovered definitions: for StoredProcedure from the
        /// ProcedureParameters schema collection, and for Text from the parameters collected out of
        /// the prepared statement. Other command types leave Parameters untouched. An empty
        /// CommandText throws before anything changes, and any failure inside is passed through
        /// WrapException.
        /// </summary>
        internal void FillDeriveParameters() {
            string commandText = CommandText;
            if (string.IsNullOrEmpty(commandText)) {
                throw OAuthClient.RestErrorMessages.CreateRestExceptionWithMessage(500, OAuthClient.ErrorFactory.c("{0} property has not been initialized", new object[] {"CommandText"}));
            }

            try {
                if (_commandType == (int)System.Data.CommandType.StoredProcedure) {
                    parameters.Clear();
                    // Each schema row becomes one parameter. A PARAMETER_MODE of OUT or INOUT,
                    // compared ignoring case, gives Output or InputOutput; a missing or different
                    // mode leaves Input, so a row with mode "inout" yields InputOutput.
                    foreach (System.Data.DataRow r in Connection.GetSchema(OAuthClient.SchemaCollectionNames.ProcedureParameters, new string[] {commandText}).Rows) {
                        string parameterName = r["PARAMETER_NAME"] as string;
                        DbType parameterDbType = OAuthClient.ProviderUtilities.ToDbType(r["PROVIDER_TYPE"] as Type);
                        RESTParameter p = new RESTParameter(parameterName, parameterDbType);
                        string parameterMode = r["PARAMETER_MODE"] as string;
                        ParameterDirection pd = ParameterDirection.Input;
                        if (parameterMode != null) {
                            StringComparison invariantCultureIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
                            if (parameterMode.Equals("OUT", invariantCultureIgnoreCase)) {
                                pd = ParameterDirection.Output;
                            } else if (parameterMode.Equals("INOUT", invariantCultureIgnoreCase)) {
                                pd = ParameterDirection.InputOutput;
                            }
                        }
                        p.Direction = pd;
                        parameters.Add(p);
                    }
                } else if (_commandType == (int)System.Data.CommandType.Text) {
                    // Prepare does nothing without an open connection; if no statement was built
                    // earlier, Parameters then stays empty after Clear.
                    Prepare();
                    parameters.Clear();
                    if (_adoStatement != null && _adoStatement.j() != null && _adoStatement.j().GetStatement() != null) {
                        global::EvdeFen.Sql.SqlStatement statement = _adoStatement.j().GetStatement();
                        System.Collections.Generic.List<global::EvdeFen.Sql.QueryParameter> qp = new System.Collections.Generic.List<global::EvdeFen.Sql.QueryParameter>();
                        global::EvdeFen.Sql.SqlUtilities.CollectParameters(statement, qp);
                        foreach (global::EvdeFen.Sql.QueryParameter p in qp) {
                            // A name that appears several times in the text produces one
                            // parameter, carrying the value and type of its first occurrence.
                            if (!parameters.Contains(p.GetName())) {
                                RESTParameter param = new RESTParameter(p.GetName(), p.GetOriginalValue(), OAuthClient.ProviderUtilities.ToDbTypeFromCode(p.GetDataType()));
                                parameters.Add(param);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                throw OAuthClient.RestErrorMessages.WrapException(ex);
            }
        }
        /// <summary>
        /// Converts Parameters into the cached collection the statement executes with: one entry
        /// per non-ReturnValue parameter, in order. The same collection object is returned and
        /// overwritten on each call.
        /// </summary>
        internal override global::EvdeFen.Sql.QueryParameterCollection DeriveParameters() {
            global::EvdeFen.Sql.QueryParameterCollection parameterCache = _parameterCache;
            RESTParameterCollection effectiveParameters = this.Parameters;
            // For a ProcedureStatement whose first parameter's j() passes StringUtil2.Ef against
            // "?", the parameters are reordered to the procedure's declared list. map[i] holds the
            // index of the first user parameter that passes StringUtil2.S against declared name i,
            // or -1. With declared (a, b, c) and user parameters matching c then a, map is {1, -1,
            // 0} and the order becomes a, c; unmatched parameters are left out.
            if (_adoStatement is OAuthClient.ProcedureStatement && this.Parameters.Count > 0 && OAuthClient.StringUtil2.Ef(this.Parameters[0].j(), "?", false)) {
                OAuthClient.ProcedureParameterList sp = ((OAuthClient.ProcedureStatement) _adoStatement).q();
                int spParams = sp.o().yC();
                int[] map = new int[spParams];
                for (int i = 0; i < spParams; i++) {
                    global::EvdeFen.Sql.SpParameterInfo spParam = ((OAuthClient.IndexedList<global::EvdeFen.Sql.SpParameterInfo>)sp).S(i);
                    map[i] = -1;
                    for (int j = 0; j < Parameters.Count; j++) {
                        if (OAuthClient.StringUtil2.S(Parameters[j].j(), 1, spParam.GetParameterName(), 0)) {
                            map[i] = j;
                            break;
                        }
                    }
                }

                RESTParameterCollection newParameters = new RESTParameterCollection();
                for (int i = 0; i < spParams; i++) {
                    if (map[i] >= 0) {
                        newParameters.Add(Parameters[map[i]]);
                    }
                }
                effectiveParameters = newParameters;
            }

            // Sized for every effective parameter, then shrunk by one for each ReturnValue
            // skipped, so the final size equals the number of entries written: three parameters
            // including one ReturnValue give size 3, then 2, filling positions 0 and 1.
            parameterCache.SetSize(effectiveParameters.Count);
            int queryParameterPos = 0;
            foreach (RESTParameter parameter in effectiveParameters) {
                if (parameter.Direction == ParameterDirection.ReturnValue) {
                    parameterCache.SetSize(parameterCache.Count - 1);
                    continue;
                }
                // Direction codes are Input 0, Output 1 and InputOutput 2; ReturnValue never
                // reaches this switch.
                int parameterDirection = 1;
                switch (parameter.Direction) {
                case ParameterDirection.Input:
                    parameterDirection = 0;
                    break;
                case ParameterDirection.Output:
                    parameterDirection = 1;
                    break;
                case ParameterDirection.InputOutput:
                    parameterDirection = 2;
                    break;
                }

                object postData = parameter.Value;
                // The DateTime is shifted to UTC or to local time to match ips.irh before it is
                // wrapped in DateParser. ToUniversalTime treats a DateTime whose Kind is
                // Unspecified as local.
                if (parameter.Value is DateTime) {
                    DateTime dateTimeData = (DateTime)parameter.Value;
                    if (this.Connection != null) {
                        bool usetUtc = this.Connection.B().ips.irh;
                        if (usetUtc && dateTimeData.Kind != DateTimeKind.Utc) {
                            dateTimeData = dateTimeData.ToUniversalTime();
                        } else if (!usetUtc && dateTimeData.Kind == DateTimeKind.Utc) {
                            dateTimeData = dateTimeData.ToLocalTime();
                        }
                    }
                    postData = new OAuthClient.DateParser(dateTimeData);
                } else if (parameter.Value is TimeSpan) {
                    // With UseMIRORELTime, the TimeSpan becomes a TimeValue. Ticks %
                    // TicksPerSecond gives the sub-second part in 100-ns units, and multiplying by
                    // 100 gives nanoseconds, so 1.5 s gives 5,000,000 ticks and 500,000,000 ns.
                    // Whole days are not part of Hours and are dropped.
                    if (GetUseMIRORELTime()) {
                        TimeSpan timeSpanData = (TimeSpan)parameter.Value;
                        postData = OAuthClient.TimeValue.FromHourMinuteSecondNanos(timeSpanData.Hours, timeSpanData.Minutes, timeSpanData.Seconds, (int)(timeSpanData.Ticks % (long)TimeSpan.TicksPerSecond) * 100);
                    } else {
                        // Otherwise the span's ticks are added to TimeConstants.h to form a
                        // DateTime, which is then wrapped in a DateParser.
                        postData = new OAuthClient.DateParser(new DateTime(((TimeSpan)parameter.Value).Ticks + OAuthClient.TimeConstants.h));
                        ((OAuthClient.DateParser)postData).LS(2);
                    }
                } else if (parameter.Value == DBNull.Value) {
                    // DBNull becomes null, so the type below falls back to the declared DbType or
                    // to Object.
                    postData = null;
                }

                // An explicit DbType of DateTime, Date or Time calls LS with 0, 1 or 2, which
                // overrides the LS(2) set above for TimeSpan values; other DbTypes keep what was
                // set above.
                if (postData is OAuthClient.DateParser) {
                    if (DbType.DateTime == parameter.DbType) {
                        ((OAuthClient.DateParser)postData).LS(0);
                    } else if (DbType.Date == parameter.DbType) {
                        ((OAuthClient.DateParser)postData).LS(1);
                    } else if (DbType.Time == parameter.DbType) {
                        ((OAuthClient.DateParser)postData).LS(2);
                    }
                }

                // A non-null value uses the declared DbType unless that is Object, in which case
                // the type is inferred from the value's runtime type. A null value stays Object
                // unless hy() is true, in which case it uses the declared DbType.
                int parameterType = (int)DbType.Object;
                if (postData != null) {
                    parameterType = (int)(parameter.DbType == DbType.Object ? OAuthClient.ProviderUtilities.ToDbType(postData.GetType()) : parameter.DbType);
                } else if (parameter.hy()) {
                    parameterType = (int)parameter.DbType;
                }

                // An empty cache slot gets a new QueryParameter and an existing one is updated in
                // place; BinaryValue data also carries parameter.Size.
                global::EvdeFen.Sql.QueryParameter param = parameterCache.Get(queryParameterPos);
                if (param == null) {
                    if (postData is BinaryValue) {
                        param = new global::EvdeFen.Sql.QueryParameter(parameter.hh(), parameterType, parameterDirection, (BinaryValue)postData, parameter.Size);
                    } else {
                        param = new global::EvdeFen.Sql.QueryParameter(parameter.hh(), parameterType, parameterDirection, postData);
                    }

                    parameterCache.Set(queryParameterPos, param);
                } else {
                    param = parameterCache.Get(queryParameterPos);
                    param.SetName(parameter.hh());
                    param.SetDataType(parameterType);
                    param.SetDirection(parameterDirection);
                    if (postData is BinaryValue) {
                        param.SetValue((BinaryValue)postData, parameter.Size);
                    } else {
                        param.SetValue(postData);
                    }
                }

                // Connection and its B() must both be non-null here for every parameter, although
                // the DateTime branch checks Connection for null.
                param.SetSourceDateTimeFormats(Connection.B().TL());
                queryParameterPos++;
            }
            return parameterCache;
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone has its own parameter clones but no
        /// statement, and builds its own statement on first execution.
        /// </summary>
        object System.ICloneable.Clone() {
            return new RESTCommand(this);
        }
        /// <summary>
        /// Exceptions from nQU are ignored, so the fields are still cleared and base.Close still
        /// runs; afterwards Parameters returns null.
        /// </summary>
        protected override void Close() {
            lock (this) {
                if (_adoStatement != null) {
                    try {
                        _adoStatement.nQU();
                    } catch {
                    }

                    _adoStatement = null;
                }
                _sqlParsers = null;
                parameters = null;
                _parameterCache = null;
            }
            base.Close();
        }
        /// <summary>
        /// Makes sure a statement matching the current type and text exists before execution, and
        /// throws when Connection is null. When B() is null or H() is false, DEFAULT_CONNECTION and
        /// its factory build the statement. The bits of nQG's result then decide what follows: if
        /// H() is still false, bit 2 picks Open over Initialize and the statement is rebound to the
        /// connection's B(), and bit 4 calls ValidateLicense. For example, 6 opens the connection
        /// and then validates, while 4 only validates.
        /// </summary>
        private void VerifyConnectionPresentAndOpen() {
            if (this.Connection == null) {
                throw OAuthClient.RestErrorMessages.CreateRestException(240);
            }

            OAuthClient.IConnection da;
            OAuthClient.StatementFactory factory;
            da = Connection.B();
            if (da == null || !da.H()) {
                da = DEFAULT_CONNECTION;
                factory = da.UX();
            } else
                factory = Connection.D();

            if (_adoStatement == null) {
                _adoStatement = factory.Tm(da, _commandType, _commandText);
                _adoStatement.t(_commandTimeout);
            } else {
                if (_commandText != null && !_commandText.Equals(_adoStatement.j().GetOriginal())) {
                    _adoStatement.nQU();
                    _adoStatement = factory.Tm(da, _commandType, _commandText);
                    _adoStatement.t(_commandTimeout);
                } else if (_adoStatement.P() != da) {
                    _adoStatement.F(da);
                }
            }

            _adoStatement.x(_contextVariables);
            int ret = _adoStatement.nQG();
            if (!da.H()) {
                if ((ret & 2) > 0) {
                    Connection.Open();
                } else {
                    Connection.Initialize();
                }

                _adoStatement.F(Connection.B());
                _adoStatement.nnU(_adoStatement.j());
                _adoStatement.D(_adoStatement.N());
                _adoStatement.nQA();
            }
            if ((ret & 4) > 0) {
                Connection.ValidateLicense();
            }
        }
        /// <summary>
        /// Attached only to readers opened with CloseConnection; it calls nQU on the statement and
        /// closes the connection, each only when present.
        /// </summary>
        private void OnDataReaderClosed(object sender, EventArgs e) {
            if (_adoStatement != null) {
                _adoStatement.nQU();
            }
            if (Connection != null) {
                Connection.Close();
            }
        }
        /// <summary>
        /// sender must be an ISPResultSet or the cast throws. Output and InputOutput parameters
        /// take their values by hh() name, and ReturnValue takes the return value. A value that is
        /// itself a result set is wrapped in a new RESTDataReader named after the parameter. An
        /// exception for one parameter is swallowed so the others are still filled.
        /// </summary>
        private void OnSPOutputResultFetched(object sender, EventArgs e) {
            global::EvdeFen.Sql.ISPResultSet rs = (global::EvdeFen.Sql.ISPResultSet)sender;
            // parameters is null after Close, so a callback that arrives late changes nothing.
            if (parameters != null) {
                foreach (RESTParameter p in parameters) {
                    try {
                        if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput) {
                            p.Value = rs.GetOutputValue(p.hh(), (int)p.DbType);
                        }

                        if (p.Direction == ParameterDirection.ReturnValue) {
                            p.Value = rs.GetReturnValue((int)p.DbType);
                        }

                        if (p.Value is global::EvdeFen.Sql.IResultSet) {
                            RESTDataReader reader = new RESTDataReader((global::EvdeFen.Sql.IResultSet)p.Value, p.hh(), OAuthClient.ProviderUtilities.BehaviorToInt(System.Data.CommandBehavior.Default));
                            reader.j();
                            p.Value = reader;
                        }
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Returns false without a connection; otherwise returns the UseMIRORELTime option read
        /// from Connection.B() with false as the default.
        /// </summary>
        private bool GetUseMIRORELTime() {
            if (Connection == null) {
                return false;
            }
            return Connection.B().bJ(global::EvdeFen.Sql.DbOptions.UseMIRORELTime, false);
        }
        /// <summary>
        /// The signatures match ExecuteNonQuery(behavior) and ExecuteReader(behavior), so those
        /// methods can run through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate int NonQueryEventHandler(System.Data.CommandBehavior behavior);
        private delegate RESTDataReader ReaderQueryEventHandler(System.Data.CommandBehavior behavior);
    }
}
