/*
 * Implements an ADO.NET command that turns its text and parameters into a statement object from
 * the connection, runs it, and returns a ConnectDataReader or a row count. Every execute path
 * first calls VerifyConnectionPresentAndOpen, which creates, replaces or rebinds the statement and
 * may open the connection. DeriveParameters then converts the public ConnectParameter list into a
 * reused QueryParameterCollection for that statement. Stored-procedure output and return values
 * come back into the parameters through OnSPOutputResultFetched. Asynchronous variants run the
 * synchronous methods through delegates, and a lock-guarded flag allows one pending request per
 * command.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using EvdeFen.Sql;
using SqlFunctions;

namespace System.Data.CData.Connect {
    [Designer("System.Data.CData.Connect.ConnectCommandDesigner, System.Data.CData.Connect.Designer, Version=22.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class ConnectCommand : DbCommandBase, IDbCommand, IDisposable, ICloneable
    {

        /// <summary>
        /// Backs UpdatedRowSource; it is internal, so code in the assembly can read it without the
        /// property, and the copy constructor copies it.
        /// </summary>
        internal UpdateRowSource updatedRowSource;

        private ConnectConnection providercdataconnectConnection;
        private ConnectTransaction transaction;

        private ConnectParameterCollection parameters = new ConnectParameterCollection();
        /// <summary>
        /// Created lazily by Prepare or VerifyConnectionPresentAndOpen and replaced when
        /// CommandText no longer matches the text its parser was built from; it is null before that
        /// and after Close, which is why Cancel and the CommandTimeout setter check it.
        /// </summary>
        private SqlStatementExecutor _adoStatement;
        private bool _designTimeVisible = true;
        private String _commandText = "";
        /// <summary>
        /// Default timeout of 60; each statement receives it when created, and the CommandTimeout
        /// setter pushes changes to an existing one.
        /// </summary>
        private int _commandTimeout = 60;
        /// <summary>
        /// Holds the System.Data.CommandType value as an int; 1 is CommandType.Text, and statement
        /// creation receives this raw int.
        /// </summary>
        private int _commandType = 1;
        /// <summary>
        /// True between a BeginExecute call and its matching End call; it is read and written only
        /// under SyncObject, so two concurrent Begin calls cannot both see false.
        /// </summary>
        private bool _pendingAsyncRequest;
        private object SyncObject = new Object();
        /// <summary>
        /// Shared by all command instances; VerifyConnectionPresentAndOpen falls back to it, and to
        /// its parser factory, when the command's connection has no open internal connection.
        /// </summary>
        private static DefaultConnectionHolder DEFAULT_CONNECTION = new DefaultConnectionHolder(ConnectionDefaults.Default);

        /// <summary>
        /// Kept in fields so the End method can call EndInvoke on the same delegate that
        /// BeginInvoke ran; the pending flag stops a second Begin from overwriting it first.
        /// </summary>
        private NonQueryEventHandler _nonQueryEvent;
        private ReaderQueryEventHandler _readerQueryEvent;
        /// <summary>
        /// Reused on every execution: DeriveParameters resizes it and overwrites its QueryParameter
        /// entries in place, so its contents reflect only the latest call.
        /// </summary>
        private QueryParameterCollection _parameterCache = new QueryParameterCollection();
        /// <summary>
        /// Grows by one entry for each distinct text passed to GetSqlParser; Close drops it.
        /// </summary>
        private Dictionary<string, SqlParser> _sqlParsers = new Dictionary<string, SqlParser>(StringComparer.Ordinal);

        public ConnectCommand() : this(null, null) {
        }
        public ConnectCommand(string commandText) : this(commandText, (ConnectConnection)null) {
        }
        /// <summary>
        /// Copies the settings and the transaction and shares the same connection; each parameter
        /// is added as the result of its own Clone call rather than as the same instance.
        /// </summary>
        public ConnectCommand(ConnectCommand cmd) : this(cmd.CommandText, cmd.Connection)
        {
            CommandTimeout = cmd.CommandTimeout;
            CommandType = cmd.CommandType;
            DesignTimeVisible = cmd.DesignTimeVisible;
            Transaction = cmd.Transaction;
            UpdatedRowSource = cmd.UpdatedRowSource;
            foreach (ConnectParameter sp in cmd.Parameters)
                Parameters.Add(sp.Clone());
        }
        public ConnectCommand(string commandText, ConnectConnection connection) : this(commandText, connection, null) {
        }
        public ConnectCommand(string commandText, ConnectConnection connection, ConnectTransaction transaction)
        {
            Connection = connection;
            CommandText = commandText;
            Transaction = transaction;
        }

        public override string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                _commandText = value;
            }
        }

        protected override DbConnection DbConnection
        {
            get
            {
                return this.providercdataconnectConnection;
            }
            set
            {
                this.providercdataconnectConnection = (ConnectConnection)value;
            }
        }

        public ConnectConnection Connection
        {
            get
            {
                return this.providercdataconnectConnection;
            }
            set
            {
                this.providercdataconnectConnection = value;
            }
        }

        public override int CommandTimeout
        {
            get
            {
                return _commandTimeout;
            }
            set
            {
                _commandTimeout = value;
                // A statement created later gets the timeout at creation, so only an existing one
                // needs the update here.
                if (_adoStatement != null)
                    _adoStatement.SetQueryTimeout(_commandTimeout);
            }
        }

        public override System.Data.CommandType CommandType
        {
            get
            {
                // The stored int is cast back, so any int assigned through the setter round-trips
                // unchanged, even one that is not a named enum member.
                return (System.Data.CommandType)_commandType;
            }
            set
            {
                _commandType = (int)value;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                return Parameters;
            }
        }

        public ConnectParameterCollection Parameters
        {
            get
            {
                return parameters;
            }
        }

        [DefaultValue(true)]
        [DesignOnly(true)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool DesignTimeVisible
        {
            get
            {
                return _designTimeVisible;
            }
            set
            {
                _designTimeVisible = value;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                return Transaction;
            }
            set
            {
                // The cast throws InvalidCastException for a DbTransaction of another type; null
                // passes through.
                Transaction = (ConnectTransaction)value;
            }
        }

        public ConnectTransaction Transaction
        {
            get
            {
                return this.transaction;
            }
            set
            {
                this.transaction = (ConnectTransaction)value;
            }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                return updatedRowSource;
            }
            set
            {
                this.updatedRowSource = value;
            }
        }


        public override void Cancel()
        {
            // Does nothing until a statement exists, because cancellation is handed to the
            // statement.
            if (_adoStatement != null)
                _adoStatement.Cancel();
        }

        protected override DbParameter CreateDbParameter()
        {
            return new ConnectParameter();
        }
        public ConnectParameter CreateParameter()
        {
            return new ConnectParameter();
        }

        public override int ExecuteNonQuery()
        {
            return ExecuteNonQuery(CommandBehavior.Default);
        }

        public override Object ExecuteScalar()
        {
            // Goes through ExecuteReader with SingleRow, which also closes any reader this command
            // still has open, and returns column 0 of the first row. With no rows it returns null
            // rather than DBNull.Value, and the using block disposes the reader before returning.
            VerifyConnectionPresentAndOpen();
            using (DbDataReader r = ExecuteReader(CommandBehavior.SingleRow)) {
                if (r.Read())
                    return r.GetValue(0);
                return null;
            }
        }
      
        public IAsyncResult BeginExecuteNonQuery() {
            return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
        }

        public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, Object state) {
            return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
        }

        /// <summary>
        /// The flag is cleared before EndInvoke, so it is reset even when EndInvoke rethrows an
        /// exception raised by the executed method.
        /// </summary>
        public int EndExecuteNonQuery(IAsyncResult asyncResult) {
            lock (SyncObject) {
                _pendingAsyncRequest = false;
            }
            return _nonQueryEvent.EndInvoke(asyncResult);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
            return ExecuteDataReader(behavior);
        }
        /// <summary>
        /// Steps: ensure the statement and connection, set the execution mode from the behavior
        /// flags, choose an alias, execute with the derived parameters, then wrap and configure the
        /// reader. The reader gets a handler that fills output parameters and, only when
        /// CloseConnection was requested, a close handler.
        /// </summary>
        private ConnectDataReader ExecuteDataReader(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            try {
                ConnectDataReader reader = null;
                // Null unless CommandBehavior.CloseConnection is set; subscribing null to Closed
                // adds nothing, so readers without that flag leave the connection open when
                // closed.
                EventHandler eventHandler = ((behavior & CommandBehavior.CloseConnection) == CommandBehavior.CloseConnection) ? new EventHandler(this.OnDataReaderClosed) : null;

                _adoStatement.SetExecutionMode(QueryRewriter.ToExecutionMode(behavior)); // set ConnectDataReaderBehavior
                String alias;
                // When the statement resolves no table, DataTypeSizing.DefaultAlias names the
                // reader; otherwise the table's alias does.
                if (_adoStatement.ResolveStatementTable() == null) {
                    alias = DataTypeSizing.DefaultAlias;
                } else {
                    alias = _adoStatement.ResolveStatementTable().GetAlias();
                }
                reader = new ConnectDataReader(_adoStatement.ExecuteQuery2(DeriveParameters()), alias, QueryRewriter.ToExecutionMode(behavior));
                // If the statement reports cancellation after executing, the reader is put into
                // state 1 before it is returned.
                if (_adoStatement.CheckCancelled()) {
                    reader.SetState(1);
                }
                reader.SetOutputHandler(OnSPOutputResultFetched);
                reader.Closed += eventHandler;
                reader.SetDataTypeExtension(Connection.GetDataConnectionInternal().GetDataTypeExtension());
                reader.Initialize();
                return reader;
            }
            catch (Exception e) {
                // A failure whose inner exception is already a DbException is rethrown as caught;
                // any other failure is wrapped in a code 500 error that carries the original
                // message and exception.
                if (e.InnerException is DbException) {
                    throw;
                }
                throw ErrorFactory.Create(500, ErrorFactory2.Format("Could not execute the specified command: {0}", new object[] { e.Message }), e);
            }
        }
        /// <summary>
        /// Executes and returns the rows affected, read from the first result before any further
        /// results are visited; returns 0 when execution yields no result set. Errors are handled
        /// as in ExecuteDataReader.
        /// </summary>
        private int ExecuteNonQuery(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            IResultSet resultSet = null;
            try {
                _adoStatement.SetExecutionMode(QueryRewriter.ToExecutionMode(behavior));
                resultSet = _adoStatement.ExecuteQuery2(DeriveParameters());
                if (resultSet != null) {
                    int rows = resultSet.GetRowsAffected();
                    if (resultSet is IMultipleResultSet) {
                        IMultipleResultSet resultSet2 = (IMultipleResultSet)resultSet;
                        // The do-while examines the current result before advancing, so the first
                        // result is always checked and each later one is visited until NextResult
                        // returns false; each stored-procedure result updates the output
                        // parameters.
                        do {
                            // fetch out parameter results
                            if (resultSet2.IsSPResult()) {
                                OnSPOutputResultFetched(resultSet2, new EventArgs());
                            }
                        } while (resultSet2.NextResult());
                    }
                    else if (resultSet is ISPResultSet) {
                        // fetch out parameter results
                        OnSPOutputResultFetched(resultSet, new EventArgs());
                    }
                    return rows;
                }
                return 0;
            }
            catch (Exception e) {
                if (e.InnerException is DbException) {
                    throw;
                }
                throw ErrorFactory.Create(500, ErrorFactory2.Format("Could not execute the specified command: {0}", new object[] { e.Message }), e);
            }
            finally {
                // Runs on success and on failure: the result set is always closed, and the
                // statement is closed as well when GetQuery3 returns null.
                if (resultSet != null) {
                    resultSet.Close();
                }
                if (_adoStatement.GetQuery3() == null) {
                    _adoStatement.CloseStatement();
                }
            }
        }
        private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, Object state) {
            lock (SyncObject) {
                // The check and the set happen inside one lock, so of two racing Begin calls only
                // one proceeds and the other throws code 500.
                if (_pendingAsyncRequest) {
                    throw ErrorFactory.CreateError(500, ErrorFactory2.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
                }
                _pendingAsyncRequest = true;
            }
            // Binds to the private ExecuteNonQuery(CommandBehavior) overload, the only one that
            // matches the delegate's signature.
            _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
            return _nonQueryEvent.BeginInvoke(behavior, callback, state);
        }

        public new ConnectDataReader ExecuteReader()
        {
            // Closes the reader this command last returned if it is still open, before a new one
            // is stored in Reader; the base call's result is cast to ConnectDataReader, the type
            // ExecuteDbDataReader here returns.
            if (Reader != null && !Reader.IsClosed)
                Reader.Close();
            Reader = (base.ExecuteReader());
            return (ConnectDataReader)Reader;
        }

        public new ConnectDataReader ExecuteReader(CommandBehavior behavior)
        {
            if (Reader != null && !Reader.IsClosed)
                Reader.Close();
            Reader = (base.ExecuteReader(behavior));
            return (ConnectDataReader)Reader;
        }

        public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
            return BeginExecuteReader(null, null, behavior);
        }
        public IAsyncResult BeginExecuteReader() {
            return BeginExecuteReader(null, null, CommandBehavior.Default);
        }

        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
            return BeginExecuteReader(callback, state, CommandBehavior.Default);
        }

        /// <summary>
        /// Shares the pending flag with BeginExecuteNonQuery, so a pending reader request also
        /// blocks a non-query request, and the reverse.
        /// </summary>
        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
            lock (SyncObject) {
                if (_pendingAsyncRequest) {
                    throw ErrorFactory.CreateError(500, ErrorFactory2.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
                }
                _pendingAsyncRequest = true;
            }
            // Method-group conversion picks ExecuteReader(CommandBehavior), the overload matching
            // the delegate, which closes any earlier reader first.
            _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
            return _readerQueryEvent.BeginInvoke(behavior, callback, state);
        }

        public ConnectDataReader EndExecuteReader(IAsyncResult asyncResult) {
            lock (SyncObject) {
                _pendingAsyncRequest = false;
            }
            return _readerQueryEvent.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Does nothing unless the connection is set and open. Otherwise it creates the statement
        /// through CreateLogEntry, or replaces it when CommandText changed, applies the timeout,
        /// then calls PrepareStatement on the current statement. A null CommandText keeps an
        /// existing statement.
        /// </summary>
        public override void Prepare()
        {
            if (Connection == null || Connection.State != ConnectionState.Open) {
                return;
            }
            if (_adoStatement == null) {
                _adoStatement = providercdataconnectConnection.CreateLogEntry(_commandType, _commandText);
                _adoStatement.SetQueryTimeout(_commandTimeout);
            }
            else if (_commandText != null && !_commandText.Equals(_adoStatement.GetParser().GetOriginal())) {
                _adoStatement.CloseStatement();
                _adoStatement = providercdataconnectConnection.CreateLogEntry(_commandType, _commandText);
                _adoStatement.SetQueryTimeout(_commandTimeout);
            }

            _adoStatement.PrepareStatement();
        }
        public void BuildParameters()
        {
        }

        /// <summary>
        /// Walks the chain that starts at GetReadAccess and follows GetNext, collecting warnings
        /// from each link that implements IWarningsSupport. It returns an empty list when there is
        /// no internal connection or no warnings; Connection itself must be set.
        /// </summary>
        public List<SQLWarning> GetWarnings()
        {
            List<SQLWarning> list = new List<SQLWarning>();
            ProviderConnection2 compiler = Connection.GetDataConnectionInternal();
            if (compiler != null) {
                for (IDataAccess dataAccess = compiler.GetReadAccess(); dataAccess != null; dataAccess = dataAccess.GetNext()) {
                    if (dataAccess is IWarningsSupport) {
                        List<SQLWarning> warnings = ((IWarningsSupport)dataAccess).GetWarnings();
                        if (warnings != null) {
                            list.AddRange(warnings);
                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Visits the same chain as GetWarnings and clears each link that supports warnings.
        /// </summary>
        public void ClearWarnings() {
            ProviderConnection2 compiler = Connection.GetDataConnectionInternal();
            if (compiler != null) {
                for (IDataAccess dataAccess = compiler.GetReadAccess(); dataAccess != null; dataAccess = dataAccess.GetNext()) {
                    if (dataAccess is IWarningsSupport) {
                        ((IWarningsSupport)dataAccess).ClearWarnings();
                    }
                }
            }
        }

        /// <summary>
        /// Parsed statements are cached by exact text, so two texts that differ only in case
        /// get separate parsers.
        /// </summary>
        internal override SqlParser GetSqlParser(String commandText) {
            string key = commandText;
            SqlParser parser;
            // On a miss the text is parsed once and stored; if SqlParser.Parse throws, nothing is
            // cached, and the dictionary rejects a null text with ArgumentNullException.
            if (this._sqlParsers.TryGetValue(key, out parser)) {
                return parser;
            }
            this._sqlParsers.Add(key, SqlParser.Parse(commandText));
            return this._sqlParsers[key];
        }

        /// <summary>
        /// Rebuilds Parameters from metadata: stored procedures use the ProcedureParameters schema
        /// and text commands use the parameters found in the parsed statement. Other command types
        /// leave Parameters untouched. The empty-text check sits outside the try, so it is thrown
        /// unwrapped, while every later failure goes through ErrorFactory.Wrap.
        /// </summary>
        internal void FillDeriveParameters() {
            string commandText = CommandText;
            if (String.IsNullOrEmpty(commandText))
                throw ErrorFactory.CreateError(500, ErrorFactory2.Format("{0} property has not been initialized", new object[] { "CommandText" }));
            try {
                switch (_commandType) {
                    case (int)CommandType.StoredProcedure:
                        parameters.Clear();
                        DataTable parameterTable = Connection.GetSchema(SchemaCollections.ProcedureParameters, new string[] { commandText });
                        foreach (DataRow row in parameterTable.Rows) {
                            String pName = row["PARAMETER_NAME"] as String;
                            DbType dbType = QueryRewriter.DbTypeFromType(row["PROVIDER_TYPE"] as Type);
                            ConnectParameter p = new ConnectParameter(pName, dbType);

                            // Only OUT and INOUT, compared ignoring case, change the direction; a
                            // null mode, IN or any other value stays Input.
                            String pMode = row["PARAMETER_MODE"] as String;
                            ParameterDirection pDirection = ParameterDirection.Input;
                            if (pMode != null) {
                                StringComparison sc = StringComparison.InvariantCultureIgnoreCase;
                                if (pMode.Equals("OUT", sc)) {
                                    pDirection = ParameterDirection.Output;
                                }
                                else if (pMode.Equals("INOUT", sc)) {
                                    pDirection = ParameterDirection.InputOutput;
                                }
                            }

                            p.Direction = pDirection;
                            parameters.Add(p);
                        }
                        break;

                    case (int)CommandType.Text:
                        // Prepare does nothing without an open connection; in that case only a
                        // statement created earlier can supply parameters, otherwise the list
                        // stays empty after Clear.
                        Prepare(); // Need to init statement

                        parameters.Clear();
                        if (_adoStatement != null && _adoStatement.GetParser() != null && _adoStatement.GetParser().GetStatement() != null) {
                            SqlStatement cdataConnectStatement = _adoStatement.GetParser().GetStatement();
                            IList<QueryParameter> collectedParams = new List<QueryParameter>();
                            SqlUtilities.CollectParameters(cdataConnectStatement, collectedParams);
                            foreach (QueryParameter p in collectedParams) {
                                // If the same name is collected more than once, only its first
                                // occurrence is added, with that occurrence's original value and
                                // type.
                                if (!parameters.Contains(p.GetName())) {
                                    ConnectParameter deriveParam = new ConnectParameter(p.GetName(), p.GetOriginalValue(), QueryRewriter.DbTypeFromCode(p.GetDataType()));
                                    parameters.Add(deriveParam);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception e) {
                throw ErrorFactory.Wrap(e);
            }
        }
        /// <summary>
        /// Translates the public parameters into the cached QueryParameterCollection that the
        /// statement executes with. It drops ReturnValue parameters, maps directions, converts date
        /// and time values and chooses a type code. Entries at each position are reused, not
        /// reallocated.
        /// </summary>
        internal override QueryParameterCollection DeriveParameters() {
            QueryParameterCollection dbParams = _parameterCache;

            ConnectParameterCollection csParams = Parameters;
            // Reordering applies only to stored-procedure statements whose first parameter name
            // starts with '?', and only that first name is checked. The map holds, for each
            // procedure parameter, the index of the first user parameter that RegionMatches
            // accepts from offset 1 of the user name, or -1. Example: the map [1, -1, 0] yields
            // Parameters[1] then Parameters[0]; the unmatched slot and any unmatched user
            // parameters are dropped.
            if (_adoStatement is StoredProcedureStatement && Parameters.Count > 0 && StringUtil2.StartsWith(Parameters[0].GetParameterName(), "?", false)) {
                ProcedureParameterCollection adoModule = ((StoredProcedureStatement)_adoStatement).GetParser();
                int count = adoModule.GetItems().GetCount();
                int[] stmtToParamIndexMap = new int[count];
                for (int i1 = 0; i1 < count; i1++) {
                    SpParameterInfo spParameterInfo = ((ComparableList<SpParameterInfo>)adoModule).GetItem(i1);
                    stmtToParamIndexMap[i1] = -1;
                    for (int i2 = 0; i2 < Parameters.Count; i2++) {
                        if (StringUtil2.RegionMatches(Parameters[i2].GetParameterName(), 1, spParameterInfo.GetParameterName(), 0)) {
                            stmtToParamIndexMap[i1] = i2;
                            break;
                        }
                    }
                }
                csParams = new ConnectParameterCollection();
                for (int i = 0; i < count; i++) {
                    if (stmtToParamIndexMap[i] >= 0) {
                        csParams.Add(Parameters[stmtToParamIndexMap[i]]);
                    }
                }
            }

            // The size starts at the parameter count and shrinks by one for each ReturnValue
            // parameter; with three parameters, one of them ReturnValue, it ends at 2 and slots 0
            // and 1 are filled.
            dbParams.SetSize(csParams.Count);
            int queryParamsCount = 0;

            string dateTimeFormat = getDatetimeFormat();

            foreach (ConnectParameter csParam in csParams) {
                if (csParam.Direction == ParameterDirection.ReturnValue) { // exclude return value
                    dbParams.SetSize(dbParams.Count - 1);
                    continue;
                }

                // Direction codes are Input 0, Output 1 and InputOutput 2; ReturnValue parameters
                // never reach this switch.
                int dbParamDirection = 1;
                switch (csParam.Direction) {
                    case ParameterDirection.Input: dbParamDirection = 0; break;
                    case ParameterDirection.Output: dbParamDirection = 1; break;
                    case ParameterDirection.InputOutput: dbParamDirection = 2; break;
                }

                object paramValue = csParam.Value;
                // DateTime values follow the ConvertDateTimeToGmt setting: when it is on, non-UTC
                // values go to UTC; when it is off, UTC values go to local time. ToUniversalTime
                // treats Unspecified as local, so with the setting on an Unspecified 10:00 shifts
                // by the machine's offset. With the setting off, Local and Unspecified values pass
                // unchanged, and without a connection no conversion happens.
                if (csParam.Value is DateTime) {
                    DateTime d = ((DateTime)csParam.Value);
                    if (Connection != null) {
                        bool isGmt = Connection.GetDataConnectionInternal().Settings.ConvertDateTimeToGmt;
                        if (isGmt && d.Kind != DateTimeKind.Utc) {
                            d = d.ToUniversalTime();
                        }
                        else if (!isGmt && d.Kind == DateTimeKind.Utc) {
                            d = d.ToLocalTime();
                        }
                    }
                    paramValue = new DateValue(d);
                }
                else if (csParam.Value is TimeSpan) {
                    // A TimeSpan becomes the SqlMetadataHelpers.UnixEpochTicks instant plus its
                    // ticks and is tagged 2; for example, a 90-minute span gives that base instant
                    // plus 1:30.
                    paramValue = new DateValue(new DateTime(((TimeSpan)csParam.Value).Ticks + SqlMetadataHelpers.UnixEpochTicks));
                    ((DateValue)paramValue).SetTag(2);
                }
                else if (csParam.Value == DBNull.Value) {
                    // DBNull.Value becomes a plain null, so the type logic below treats it as
                    // having no value.
                    paramValue = null;
                }

                // An explicit DbType of DateTime, Date or Time overrides the tag set above with 0,
                // 1 or 2; any other DbType keeps it, so a TimeSpan stays at 2.
                if (paramValue is DateValue) {
                    if (DbType.DateTime == csParam.DbType)
                        ((DateValue)paramValue).SetTag(0);
                    else if (DbType.Date == csParam.DbType)
                        ((DateValue)paramValue).SetTag(1);
                    else if (DbType.Time == csParam.DbType)
                        ((DateValue)paramValue).SetTag(2);
                }

                // 13 is used only when the value is null and no DbType was set explicitly;
                // DbType.Object with a non-null value means the type is inferred from the value's
                // runtime type.
                int type = 13;
                if (paramValue != null) {
                    type = (int)(csParam.DbType == DbType.Object ? QueryRewriter.DbTypeFromType(paramValue.GetType()) : csParam.DbType);
                }
                else if(csParam.IsDbTypeSet()) {
                    type = (int)csParam.DbType;
                }

                // Existing entries are updated in place, so the same QueryParameter objects serve
                // every execution; a new object is created only for an empty slot. DataStream
                // values also carry the parameter's Size.
                QueryParameter p = dbParams.Get(queryParamsCount);
                if (p == null) {
                    if (paramValue is DataStream) {
                        p = new QueryParameter(csParam.GetQueryName(), type, dbParamDirection, (DataStream)paramValue, csParam.Size);
                    } else {
                        p = new QueryParameter(csParam.GetQueryName(), type, dbParamDirection, paramValue);
                    }
                    dbParams.Set(queryParamsCount, p);
                }
                else {
                    p = dbParams.Get(queryParamsCount);
                    p.SetName(csParam.GetQueryName());
                    p.SetDataType(type);
                    p.SetDirection(dbParamDirection);
                    if (paramValue is DataStream) {
                        p.SetValue((DataStream)paramValue, csParam.Size);
                    } else {
                        p.SetValue(paramValue);
                    }
                }

                // When configured, the connection's source datetime format is attached to every
                // parameter.
                if (dateTimeFormat != null) {
                    p.SetDatetimeFormat(dateTimeFormat);
                }
                queryParamsCount++;
            }
            return dbParams;
        }
        /// <summary>
        /// Explicit ICloneable implementation through the copy constructor; the clone shares the
        /// connection and the transaction.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return new ConnectCommand(this);
        }

        /// <summary>
        /// Under a lock on the instance, the statement is closed with any exception discarded. Then
        /// the statement, parser cache, parameters and parameter cache are set to null before the
        /// base cleanup. Afterwards Parameters returns null, and the output handler skips its loop.
        /// </summary>
        protected override void Close()
        {
            lock (this) {
                if (_adoStatement != null) {
                    try {
                        _adoStatement.CloseStatement();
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

        /****************
         * Common internal methods
         */
        private void VerifyConnectionPresentAndOpen()
        {
            // Every execute path depends on this check; it throws error 240 when no connection is
            // set.
            if (Connection == null) {
                throw ErrorFactory.FromCode(240);
            }

            IParserFactory cond;
            ProviderConnection2 comp;
            // Uses the live internal connection and the connection's metadata provider when that
            // connection is open; otherwise the shared DEFAULT_CONNECTION and its parser factory
            // build the statement.
            if (Connection.GetDataConnectionInternal() != null && Connection.GetDataConnectionInternal().IsOpen()) {
                comp = Connection.GetDataConnectionInternal();
                cond = Connection.GetMetadataProvider();
            } else {
                comp = DEFAULT_CONNECTION;
                cond = comp.GetParserFactory();
            }
            // Same lifecycle as Prepare: create the statement when absent and recreate it when the
            // text changed. If the text matches but the statement is bound to another connection
            // object, compared by reference, Initialize rebinds it.
            if (_adoStatement == null) {
                _adoStatement = cond.CreateExpression(comp, _commandType, _commandText);
                _adoStatement.SetQueryTimeout(_commandTimeout);
            }
            else if (_commandText != null && !_commandText.Equals(_adoStatement.GetParser().GetOriginal())) {
                _adoStatement.CloseStatement();
                _adoStatement = cond.CreateExpression(comp, _commandType, _commandText);
                _adoStatement.SetQueryTimeout(_commandTimeout);
            } else if ((object)_adoStatement.GetConnection() != (object)comp) {
                _adoStatement.Initialize(comp);
            }

            // The value from GetFetchSize is tested as bit flags: when the connection is not open,
            // bit 2 chooses Open over Initialize, and bit 4 calls GetLastRowValues. A value of 6
            // triggers both.
            int dsaFlags = _adoStatement.GetFetchSize();

            if (!comp.IsOpen()) {
                if ((dsaFlags & 2) > 0) {
                    Connection.Open();
                }
                else {
                    Connection.Initialize();
                }
                // After opening, the statement is rebound to the now-live internal connection and
                // its parser, timeout and table are refreshed, because it may have been built
                // against DEFAULT_CONNECTION.
                _adoStatement.Initialize(Connection.GetDataConnectionInternal());
                _adoStatement.SetParser(_adoStatement.GetParser());
                _adoStatement.SetCommandTimeout(_adoStatement.GetCommandTimeout());
                _adoStatement.RefreshTable();
            }
            if ((dsaFlags & 4) > 0) {
                Connection.GetLastRowValues();
            }
        }
        /// <summary>
        /// Subscribed only for CommandBehavior.CloseConnection; closing the reader closes the
        /// statement and then the connection.
        /// </summary>
        private void OnDataReaderClosed(object sender, EventArgs e) {
            if (_adoStatement != null) {
                _adoStatement.CloseStatement();
            }
            if (Connection != null) {
                Connection.Close();
            }
        }

        /// <summary>
        /// Copies output, input-output and return values from a stored-procedure result into the
        /// matching parameters by query name and DbType. A value that is itself a result set is
        /// wrapped in an initialized ConnectDataReader named after the parameter. Exceptions are
        /// swallowed per parameter, so one failed lookup leaves that parameter unchanged while the
        /// rest still update.
        /// </summary>
        private void OnSPOutputResultFetched(object sender, EventArgs e) {
            ISPResultSet resultSet = (ISPResultSet)sender;
            if (parameters != null) {
                foreach (ConnectParameter param in parameters) {
                    try {
                        if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput) {
                            param.Value = resultSet.GetOutputValue(param.GetQueryName(), (int)param.DbType);
                        }
                        if (param.Direction == ParameterDirection.ReturnValue) {
                            param.Value = resultSet.GetReturnValue((int)param.DbType);
                        }

                        if (param.Value is IResultSet) {
                            ConnectDataReader dataReader = new ConnectDataReader((IResultSet)param.Value, param.GetQueryName(), QueryRewriter.ToExecutionMode(CommandBehavior.Default));
                            dataReader.Initialize();
                            param.Value = dataReader;
                        }
                    }
                    catch (Exception) {
                        // do nothing
                    }
                }
            }
        }

        private delegate int NonQueryEventHandler(CommandBehavior behavior);
        private delegate ConnectDataReader ReaderQueryEventHandler(CommandBehavior behavior);

        /// <summary>
        /// Returns null when there is no connection or when the option yields its null default;
        /// DeriveParameters then skips setting a format.
        /// </summary>
        private string getDatetimeFormat()
        {
            if (Connection == null)
                return null;
            return Connection.GetDataConnectionInternal().GetStringOption(DbOptions.SourceDatetimeStringFormat, null);
        }

    }
}
