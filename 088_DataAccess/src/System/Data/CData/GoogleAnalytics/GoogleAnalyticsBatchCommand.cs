/*
 * Collects rows of parameter values for one parsed statement and runs them as batches over an open
 * connection. The constructor checks the connection, builds the statement and reads the batch
 * size. SetParameterValue fills the current row in the statement's parameter order, and AddBatch
 * stores that row and starts an empty one. ExectueBatch then feeds the stored rows to a batch
 * operation manager one group at a time and joins the per-row results. OnExecuted clears the
 * stored rows and the parameter map afterwards, so the next row rebuilds the map from the
 * statement.
 */
namespace System.Data.CData.GoogleAnalytics 
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using global::EvdeFen.Sql;
    using global::DataAccess;
    using System.IO;

    public class GoogleAnalyticsBatchCommand : IDisposable
    {
        private GoogleAnalyticsCommand _command;
        private GoogleAnalyticsConnection _providergoogleanalyticsConnection;
        private GoogleAnalyticsTransaction transaction;
        private QueryParameterCollection _parameterCollection = new QueryParameterCollection();
        private IBatchOperationMgr _batchOperationMgr;
        private QueryExecutor _adoStatement;
        private Hashtable _paramMap;
        /// <summary>
        /// -1 means no timeout was set; the statement's own timeout is only overridden for other
        /// values.
        /// </summary>
        private int _commandTimeout = -1;
        private BatchGroups _batchGroups;
        /// <summary>
        /// Zero, the default when no BatchSize setting exists, means no limit: every row goes into
        /// a single group.
        /// </summary>
        private int _batchSize;
        private KeyValueMap<string,string> _contextVariables = new KeyValueMap<string,string>();

        /// <summary>
        /// The open-connection check comes first because InitializeStatement needs the provider
        /// connection. The batch size is read only when the source does not choose it itself.
        /// </summary>
        public GoogleAnalyticsBatchCommand(GoogleAnalyticsCommand command) {
            this._command = command;
            this._providergoogleanalyticsConnection = command.Connection;
            VerifyConnectionPresentAndOpen();
            InitializeStatement();
            ProviderConnection config = this._providergoogleanalyticsConnection.GetProviderConnection();
            if (!config.GetBoolOption(DbOptions.SourceResolvesBatchSize, false)) {
                _batchSize = config.GetIntSetting("BatchSize", 0);
            }
        }

        ~GoogleAnalyticsBatchCommand() {
            try {
                Dispose(true);
            } catch {
                // Finalizers should not throw exceptions.
            }
        }

        public int CommandTimeout {
            get {
                return _commandTimeout;
            }
            // The new value goes straight to an existing statement, and InitializeStatement also
            // applies it when the statement is replaced.
            set {
                _commandTimeout = value;
                if (_adoStatement != null) {
                    _adoStatement.SetTimeoutValue(_commandTimeout);
                }
            }
        }

        public void SetContextVariable(string variableName, string variableValue) {
            // Names are lowercased before storing; InitializeStatement passes these variables to
            // the statement each time it runs.
            _contextVariables.Add(variableName.ToLower(), variableValue);
        }

        protected DbTransaction DbTransaction {
            get {
                return Transaction;
            }
            set {
                Transaction = (GoogleAnalyticsTransaction) value;
            }
        }

        public GoogleAnalyticsTransaction Transaction {
            get {
                return transaction;
            }
            set {
                transaction = value;
            }
        }

        public void SetParameterValue(String paramName, Object paramValue, DbType paramType)
        {
            InitializeParamMap();
            int s_paramType = (int) paramType;
            // DbType.Object is resolved from the value's runtime type; a null value keeps Object.
            if (paramType == DbType.Object && paramValue != null) {
                s_paramType = (int) ProviderHelpers.ToDbType(paramValue.GetType());
            }
            // The DateTime branch only shifts between UTC and local time; the Kind flag decides
            // whether a shift is needed.
            if (paramValue is DateTime) {
                DateTime dt = (DateTime) paramValue;
                if(_providergoogleanalyticsConnection != null) {
                    bool isLocalTime = _providergoogleanalyticsConnection.GetProviderConnection().metadataSettings.convertDateTimeToGmt;
                    // Values are shifted toward the time zone the connection expects: to UTC when
                    // ConvertDateTimeToGmt is set, otherwise from UTC to local time.
                    if(isLocalTime && dt.Kind != DateTimeKind.Utc)
                        dt = dt.ToUniversalTime();
                    else if(!isLocalTime && dt.Kind == DateTimeKind.Utc)
                        dt = dt.ToLocalTime(); 
                }
                paramValue = new DateTimeValue(dt);
            } else if(paramValue is TimeSpan) {
                // A TimeSpan becomes a DateTime by adding its ticks to a zone-based base value,
                // marked as a time value with type 2.
                paramValue = new DateTimeValue(new DateTime(((TimeSpan)paramValue).Ticks + TypeNames.MinDateTimeOffsetBasedOnTimeZone));
                ((DateTimeValue)paramValue).SetType(2);
            } else if (paramValue is byte[]) {
                // Byte arrays and streams are both wrapped, so the statement sees one stream type.
                paramValue = new StreamWrapper(new MemoryStream((byte[])paramValue));
            } else if (paramValue is Stream) {
                paramValue = new StreamWrapper((Stream)paramValue);
            } else if(paramValue is DBNull) {
                // DBNull is passed on as a plain null.
                paramValue = null;
            }
            // An explicit DateTime, Date or Time DbType overrides the type set above; a TimeSpan
            // passed with DbType.DateTime ends up as type 0.
            if (paramValue is DateTimeValue) {
                if ((DbType.DateTime == paramType)) {
                    ((DateTimeValue)paramValue).SetType(0);
                } else if (DbType.Date == paramType) {
                    ((DateTimeValue)paramValue).SetType(1);
                } else if (DbType.Time == paramType)  {
                    ((DateTimeValue)paramValue).SetType(2);
                }
            }
            // The parameter keeps the name as given, while lookup uses it without a leading '@',
            // so "@id" and "id" fill the same slot.
            var parameter = new QueryParameter(paramName, s_paramType, paramValue);
            if (!StringUtil.IsNullOrEmpty(paramName)) {
               paramName = ((paramName[0] != '@') ? paramName : paramName.Substring(1));
            }
            // Names found in the statement go to their position, padded with nulls if the row is
            // too short; unknown or empty names are appended after the mapped slots.
            if (_paramMap.Contains(paramName)) {
                int index = (int) _paramMap[paramName];
                while (_parameterCollection.Size() <= index) {
                    _parameterCollection.Add(null);
                }
                _parameterCollection.Set(index, parameter);
            } else {
                _parameterCollection.Add(parameter);
            }
        }

        /// <summary>
        /// Stores the current row in the last group, or in a new group once the last one holds
        /// batchSize rows.
        /// </summary>
        public void AddBatch()
        {
            if (_batchGroups == null) {
                _batchGroups = new BatchGroups(_batchSize);
            }
            try {
                _batchGroups.AddParameters(_parameterCollection);
            } finally {
                // The finally block starts a fresh row even if storing failed. When there is a
                // map, the row is pre-filled with one null per mapped name so SetParameterValue
                // can place values by index.
                if (_paramMap != null && _paramMap.Count != 0) {
                    int size = _paramMap.Count;
                    _parameterCollection = new QueryParameterCollection(size);
                    for (int i = 0; i < size; i++) {
                        _parameterCollection.Add(null);
                    }
                } else {
                    _parameterCollection = new QueryParameterCollection();
                }
            }
        }

        /// <summary>
        /// Runs every stored row and returns one result per row in the order added. Example with
        /// batchSize 2 and 5 rows: groups of 2, 2 and 1 are copied to offsets 0, 2 and 4 of a
        /// 5-element array.
        /// </summary>
        public int[] ExectueBatch()
        {
            VerifyConnectionPresentAndOpen();
            InitializeBatch();
            int[] res = new int[_batchGroups.GetTotalCount()];
            Exception batchError = null;
            try {
                int offset = 0;
                bool firstRun = true;
                LinkedList<BatchGroup> groups = _batchGroups.GetBatchGroups();
                while (groups.Count > 0) {
                    // Each group's list is emptied as its rows move into the manager, so a group
                    // is consumed once.
                    LinkedList<QueryParameterCollection> collections = groups.First.Value.GetParameterCollections();
                    int collectionsCount = collections.Count;
                    while (collections.Count > 0) {
                        _batchOperationMgr.AddBatch(_adoStatement.Statement, _adoStatement.GetParser(), collections.First.Value);
                        collections.RemoveFirst();
                    }
                    groups.RemoveFirst();
                    // Configure gets true only for the first group; OnExecuted sets it back to
                    // true for the next run.
                    if (_batchOperationMgr is BatchControl) {
                        ((BatchControl)_batchOperationMgr).Configure(firstRun);
                    }
                    int[] batchOperationResult = _batchOperationMgr.ExecuteBatch();
                    // Errors for single rows do not stop the loop; the last one found is kept and
                    // thrown after all groups have run.
                    for (int i = 0; i < batchOperationResult.Length; i++) {
                        Exception ex = _batchOperationMgr.GetBatchError(i);
                        if (ex != null) {
                            batchError = ex;
                        }
                    }
                    _batchOperationMgr.ClearBatch();
                    Array.Copy(batchOperationResult, 0, res, offset, batchOperationResult.Length);
                    // The offset moves by the group's row count, not by the length of the result
                    // array.
                    offset += collectionsCount;
                    firstRun = false;
                }
                
            } catch (Exception e) {
                // Exceptions whose inner exception is a DbException are rethrown as they are; any
                // others are wrapped with code 500.
                if (e.InnerException is DbException) {
                    throw;
                } else {
                    throw ExceptionFactory.ConvertException(500, ErrorFactory.Format("Execute batch command failed.", new object[] { e.Message }), e);
                }
            } finally {
                // Cleanup runs on success and failure alike, so stored rows and the parameter map
                // never carry over to the next run.
                OnExecuted();
            }
            if(batchError != null)
            {
                // Thrown only after every group and the cleanup have run; results already computed
                // are not returned.
                throw ExceptionFactory.ConvertException(500, ErrorFactory.Format("Execute batch command failed.", new object[] { batchError.Message }), batchError);
            }
            return res;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Errors from Close are ignored here so that disposing, including from the finalizer, does
        /// not throw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try {
                Close();
            } catch {}
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the statement and drops stored and current rows; the batch operation manager is
        /// left as it is.
        /// </summary>
        public void Close()
        {
            if (_adoStatement != null) {
                _adoStatement.Close();
            }
            if (_batchGroups != null) {
                _batchGroups.Clear();
            }
            if (_parameterCollection != null) {
                _parameterCollection.Clear();
            }
        }

        /// <summary>
        /// Code 240 is thrown when the connection or its provider connection is missing, and 201
        /// when it is not open.
        /// </summary>
        private void VerifyConnectionPresentAndOpen() {
		    if (this._providergoogleanalyticsConnection == null || this._providergoogleanalyticsConnection.GetProviderConnection() == null) {
		        throw ExceptionFactory.FromCode(240);
		    }
		    if (!this._providergoogleanalyticsConnection.GetProviderConnection().IsOpen()) {
		        throw ExceptionFactory.FromCode(201);
		    }
		}

		/// <summary>
		/// Creates the statement on first use, replaces it when the command text no longer matches
		/// the parsed original, or reattaches it when the provider connection has changed. Context
		/// variables are applied in every case.
		/// </summary>
		private void InitializeStatement() {
		    IRowLocator factory = this._providergoogleanalyticsConnection.GetFactory();
		    ProviderConnection config = this._providergoogleanalyticsConnection.GetProviderConnection();
		    String cmdText = _command.CommandText;
		    if (this._adoStatement == null) {
		        this._adoStatement = factory.LocateRow(config, 1, cmdText);
		        if (_commandTimeout != -1) {
		            this._adoStatement.SetTimeoutValue(_commandTimeout);
		        }
		    } else if (cmdText != null && (!cmdText.Equals(this._adoStatement.GetParser().GetOriginal()))) {
		        this._adoStatement.Close();
		        this._adoStatement = factory.LocateRow(config, 1, cmdText);
		        if (_commandTimeout != -1) {
		            this._adoStatement.SetTimeoutValue(_commandTimeout);
		        }
		    } else if (this._adoStatement.GetConnection() != config) {
		        this._adoStatement.Attach(config);
		    }
		    _adoStatement.SetContextVariables(_contextVariables);
		}

        private void InitializeBatch()
        {
            if (_batchOperationMgr == null) {
                // The manager is built once from the parsed statement and reused on later runs.
                _batchOperationMgr = _providergoogleanalyticsConnection.GetProviderConnection().CreateBatchOperation(_adoStatement.GetParser().GetStatement());
            }
            // When the value returned by GetDefaultTimeout has bit value 4 set, the connection's
            // license is checked before each run.
            if ((this._adoStatement.GetDefaultTimeout() & 4) > 0) {
                _providergoogleanalyticsConnection.ValidateLicense();
            }
        }

        /// <summary>
        /// Builds the name-to-position map once per run, since OnExecuted sets it back to null.
        /// Creating the map also refreshes the statement and resets the current row to one null per
        /// mapped name.
        /// </summary>
        private void InitializeParamMap()
        {
            if (_paramMap == null) {
                _paramMap = new Hashtable();
                InitializeStatement();
                if (_adoStatement.GetParser() != null && _adoStatement.GetParser().GetStatement() != null) {
                    SqlCollection<SqlValueExpression> paramList = _adoStatement.GetParser().GetStatement().GetParameterList();
                    // The index counts unnamed parameters too, so positions stay aligned with the
                    // statement's list when those are skipped. Hashtable.Add throws
                    // ArgumentException if a name occurs twice.
                    for (int i = 0; i < paramList.Count; i++) {
                        String paramName = paramList.Get(i).GetParameterName();
                        if (!StringUtil.IsNullOrEmpty(paramName)) {
                          _paramMap.Add((paramName[0] != '@') ? paramName : paramName.Substring(1), i);
                        }                        
                    }
                }
                if (_paramMap != null) {
                    int size = _paramMap.Count;
                    _parameterCollection = new QueryParameterCollection(size);
                    for (int i = 0; i < size; i++) {
                        _parameterCollection.Add(null);
                    }
                }
            }
        }

        /// <summary>
        /// Called from ExectueBatch's finally block; it resets the manager, the stored groups and
        /// the parameter map.
        /// </summary>
        private void OnExecuted() {
            if(_batchOperationMgr != null) {
                _batchOperationMgr.ClearBatch();
            }
            if (_batchOperationMgr is BatchControl) {
                ((BatchControl)_batchOperationMgr).Configure(true);
            }
            if (_batchGroups != null) {
                _batchGroups.Clear();
            }
            _paramMap = null;
        }

        /// <summary>
        /// Ordered groups of rows; only the last group accepts new rows, and a new group starts
        /// once it is full.
        /// </summary>
        private class BatchGroups
        {
            private int batchSize;
            private LinkedList<BatchGroup> batchGroups = new LinkedList<BatchGroup>();

            public BatchGroups(int val)
            {
                batchSize = val;
            }

            public LinkedList<BatchGroup> GetBatchGroups()
            {
                return batchGroups;
            }

            public void AddParameters(QueryParameterCollection parameterCollection)
            {
                BatchGroup BatchGroup;
                if (batchGroups.Count == 0) {
                    BatchGroup = new BatchGroup();
                    BatchGroup.AddParameters(parameterCollection);
                    batchGroups.AddLast(BatchGroup);
                } else {
                    BatchGroup = batchGroups.Last.Value;
                    if (batchSize > 0 && BatchGroup.GetCount() >= batchSize) {
                        BatchGroup = new BatchGroup();
                        BatchGroup.AddParameters(parameterCollection);
                        batchGroups.AddLast(BatchGroup);
                    } else {
                        BatchGroup.AddParameters(parameterCollection);
                    }
                }
            }

            /// <summary>
            /// Relies on every group but the last holding exactly batchSize rows. Example with
            /// batchSize 3 and groups of 3, 3 and 2: 3 * 2 + 2 = 8. With batchSize 0 only one group
            /// exists, so the single-group branch is used.
            /// </summary>
            public int GetTotalCount()
            {
                if (batchGroups.Count <= 0) {
                    return 0;
                } else if (batchGroups.Count == 1) {
                    return batchGroups.Last.Value.GetCount(); 
                } else {
                    return batchSize * (batchGroups.Count - 1) + batchGroups.Last.Value.GetCount();
                }
            }

            public void Clear()
            {
                if (batchGroups != null) {
                    batchGroups.Clear();
                }
            }
        }

        /// <summary>
        /// A queue of parameter rows that ExectueBatch drains from the front.
        /// </summary>
        private class BatchGroup
        {
            private LinkedList<QueryParameterCollection> parameterCollections = new LinkedList<QueryParameterCollection>();

            public LinkedList<QueryParameterCollection> GetParameterCollections()
            {
                return parameterCollections;
            }

            public void AddParameters(QueryParameterCollection parameterCollection)
            {
                parameterCollections.AddLast(parameterCollection);
            }

            public int GetCount()
            {
                return parameterCollections.Count;
            }
        }
    }
}
