/*
 * Wraps an IConnectionHost and adds switching among several servers for one logical connection.
 * SetConnectionProperty keeps a Server or Port value in a local list when Cr, given the value and
 * ",", returns more than one entry, and then flags the connection as a cluster.
 * GetConnectionProperty then answers Server and Port from those lists at serverIndex.
 * ShouldFailover decides from an exception, or from the failure MarkDisconnected recorded, whether
 * to move serverIndex. TrySwitchServer moves it by probing the other indexes with TestConnection
 * on the access object it is given. Most other members forward straight to inner.
 */
using EvdeFen.Sql;
using System;
using System.Data.Common;

namespace DataAccess
{
    internal partial class ClusterDataConnection : IConnectionHost, IDataConnection, IErrorSink, ISwitchNotifier
    {
        private IConnectionHost inner;
        /// <summary>
        /// Position of the node in use; the same index is read from both servers and ports.
        /// </summary>
        private int serverIndex;
        /// <summary>
        /// Set once servers or ports has received more than one entry. While it is false,
        /// ShouldFailover always returns false and Server and Port come from inner.
        /// </summary>
        private bool isCluster;
        private ItemList2<string> ports;
        private ItemList2<string> servers;
        /// <summary>
        /// Set by MarkDisconnected and cleared after a successful switch. It lets a later error
        /// that has no contextual cause still lead to a switch.
        /// </summary>
        private Exception lastFailure;

        public bool ShouldFailover(Exception exc, IDataAccess dataAccess)
        {
            if (!isCluster) {
                return false;
            }
            Exception cause = exc;
            // Walks the InnerException chain from exc and stops at the first ContextualException.
            // It also stops at a ConnectionRefusedException, but only when the message of the
            // outermost exc, not of that link, contains "actively refused" after ToLower. If the
            // walk runs off the end of the chain, cause is null.
            while (cause != null && !(cause is ContextualException)) {
                if (cause is ConnectionRefusedException && exc.Message.ToLower().Contains("actively refused")) {
                    break;
                }
                cause = cause.InnerException;
            }
            if (cause != null) {
                return TrySwitchServer(exc, dataAccess);
            }
            // With no matching cause, a switch is still tried when MarkDisconnected left a
            // ContextualException. That failure is passed as the reason and is cleared only if the
            // switch succeeds.
            return lastFailure != null && lastFailure is ContextualException && TrySwitchServer(lastFailure, dataAccess);
        }

        public string GetCatalogName() 
        {
            return inner.GetCatalogName();
        }

        public string GetSchemaName() 
        {
            return inner.GetSchemaName();
        }

        public ItemList2<string> ListConnectionPropertyNames() 
        {
            return inner.ListConnectionPropertyNames();
        }

        public IDataAccess GetPrimaryAccess() 
        {
            return inner.GetPrimaryAccess();
        }

        public IDataAccess GetSecondaryAccess() 
        {
            return inner.GetSecondaryAccess();
        }

        public CacheSettings2 GetSessionState() 
        {
            return inner.GetSessionState();
        }

        public ISessionAccess CreateSession(bool z) 
        {
            return inner.CreateSession(z);
        }

        public IRowLocator GetStatementCache() 
        {
            return inner.GetStatementCache();
        }

        public string GetConnectionProperty(string name) 
        {
            // In a cluster, Server and Port report the entry at serverIndex, so callers see the
            // new node after a switch. When only one of the lists exists, the other property falls
            // through to inner.
            if (isCluster && servers != null && StringUtil.Iq(name, "Server")) {
                return (string) servers.yG(serverIndex);
            }
            else if (isCluster && ports != null && StringUtil.Iq(name, "Port")) {
                return (string) ports.yG(serverIndex);
            }
            return inner.GetConnectionProperty(name);
        }

        public Object GetOption(DbOptions dbOptions) 
        {
            return inner.GetOption(dbOptions);
        }

        public bool GetBoolSetting(string name, bool defaultValue) 
        {
            return inner.GetBoolSetting(name, defaultValue);
        }

        public int GetIntSetting(string name, int defaultValue) 
        {
            return inner.GetIntSetting(name, defaultValue);
        }

        public string GetStringOption(DbOptions dbOptions, string defaultValue) 
        {
            return inner.GetStringOption(dbOptions, defaultValue);
        }

        public bool GetBoolOption(DbOptions dbOptions, bool defaultValue) 
        {
            return inner.GetBoolOption(dbOptions, defaultValue);
        }

        public int GetIntOption(DbOptions dbOptions, int defaultValue) 
        {
            return inner.GetIntOption(dbOptions, defaultValue);
        }

        public bool IsFeatureEnabled(string name) 
        {
            return inner.IsFeatureEnabled(name);
        }

        public string GetDateFormat() 
        {
            return inner.GetDateFormat();
        }

        public string[] GetListOption(DbOptions dbOptions, string[] defaultValue) 
        {
            return inner.GetListOption(dbOptions, defaultValue);
        }

        public SourceDataTimeFormats GetTimeFormats() 
        {
            return inner.GetTimeFormats();
        }

        public CoreTypeConverter GetLogSink() 
        {
            return inner.GetLogSink();
        }

        public CoreTypeConverter GetTraceSink() 
        {
            return inner.GetTraceSink();
        }

        public void SetConnectionProperty(string name, string value) 
        {
            // A value that Cr returns as several entries is kept here and not forwarded to inner,
            // so inner keeps whatever it had before. A value that comes back as a single entry
            // goes to inner unchanged. Each multi-entry call replaces the earlier list.
            if (StringUtil.Iq(name, "Server")) {
                string[] serverNames = StringUtil.Cr(value, true, ",");
                if (serverNames.Length > 1) {
                    this.servers = new ItemList2<string>();
                    for (int i = 0; i < serverNames.Length; i++) {
                        this.servers.Add(serverNames[i]);
                    }
                    if (!this.isCluster && this.servers.tG() > 0) {
                        this.isCluster = true;
                    }
                    return;
                }
            } else if (StringUtil.Iq(name, "Port")) {
                string[] portValues = StringUtil.Cr(value, true, ",");
                if (portValues.Length > 1) {
                    this.ports = new ItemList2<string>();
                    for (int i = 0; i < portValues.Length; i++) {
                        this.ports.Add(portValues[i]);
                    }
                    if (!this.isCluster && this.ports.tG() > 0) {
                        this.isCluster = true;
                    }
                    return;
                }
            }
            inner.SetConnectionProperty(name, value);
        }

        public CatalogInfo[] GetCatalogs() 
        {
            return inner.GetCatalogs();
        }

        public SchemaInfo[] GetSchemas(string catalog) 
        {
            return inner.GetSchemas(catalog);
        }

        public TableInfo[] GetTables(string catalog, string schema, string tableName) 
        {
            return inner.GetTables(catalog, schema, tableName);
        }

        public TableInfo[] GetViews(string catalog, string schema, string viewName) 
        {
            return inner.GetViews(catalog, schema, viewName);
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName) 
        {
            return inner.GetColumns(catalog, schema, tableName);
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedureName) 
        {
            return inner.GetProcedures(catalog, schema, procedureName);
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) 
        {
            return inner.GetProcedureParameters(catalog, schema, procedureName);
        }

        public Object GetDbOption(DbOptions dbOptions)
        {
            return inner.GetDbOption(dbOptions);
        }

        public FormulaEvaluationContext GetFormulaContext()
        {
            return inner.GetFormulaContext();
        }

        public NormalizationOption GetNormalization()
        {
            return inner.GetNormalization();
        }

        public IFormulaBuilder GetFormulaBuilder()
        {
            return inner.GetFormulaBuilder();
        }

        public void RegisterFunction(IFunction function)
        {
            inner.RegisterFunction(function);
        }

        public IFunctionResolver GetFunctionResolver(SqlStatement sqlStatement)
        {
            return inner.GetFunctionResolver(sqlStatement);
        }

        public IQueryEvaluation GetQueryEvaluation()
        {
            return inner.GetQueryEvaluation();
        }

        public ResultSetState GetEventHub() 
        {
            return inner.GetEventHub();
        }

        public Object CreateInstance(Type type) 
        {
            return inner.CreateInstance(type);
        }

        [Obsolete]
        public void LogLegacy(string str, int i, string str2, string str3) 
        {
            inner.LogLegacy(str, i, str2, str3);
        }

        public void LogEvent(int i, LogEntry2 entry, string str, params Object[] objArr) 
        {
            inner.LogEvent(i, entry, str, objArr);
        }

        public void Reconnect() {}

        public void SetCredentials(string str, string str2, string str3) {}

        public KeyValueMap<string, ColumnInfoCollection> PrepareStatement(SqlStatement sqlStatement)
        {
            return inner.PrepareStatement(sqlStatement);
        }

        public ConnectionSettings4 GetTransactionState() 
        {
            return inner.GetTransactionState();
        }

        public uint GetConnectionId()
        {
            return 0;
        }

        public ProviderConnection GetPool() 
        {
            return inner.GetPool();
        }

        public void Disconnect2() {}

        public BulkRowsTable GetDiagnostics() 
        {
            return null;
        }

        public ItemList2<string> GetWarnings(string str) 
        {
            return inner.GetWarnings(str);
        }

        public ILogger GetLogger() 
        {
            return inner.GetLogger();
        }

        public void WB(int i, string str) {}

        public void HQ(string str, int i, string str2) {}

        public void WK(byte[] bArr, bool z) {}

        /// <summary>
        /// The arguments are ignored. This only records a ContextualException for ShouldFailover to
        /// use on its next call.
        /// </summary>
        public void MarkDisconnected(int i, string str)
        {
            lastFailure = new ContextualException("ClusterConnection", "Connection disconnected.");
        }

        public void WH(int i, string str) {}

        public void PQ() {}

        public void Nm(byte[] bArr, string str, string str2, string str3, bool[] zArr) {}

        public void PL(string str) {}

        /// <summary>
        /// Candidates are tried in order after the current index, wrapping around, until one passes
        /// TestConnection on dataAccess or the walk returns to the start. Example: with serverIndex
        /// 1 and count 3, indexes 2 and then 0 are tried, and the loop stops when counter reaches
        /// 4, because 4 % 3 equals 1. The starting index is never probed. ShouldFailover calls this
        /// only when isCluster is set, so servers or ports is not null.
        /// </summary>
        private bool TrySwitchServer(Exception exc, IDataAccess dataAccess)
        {
            bool switched = false;
            int index = serverIndex;
            int counter = index + 1;
            int count = servers != null ? servers.tG() : ports.tG();
            while (counter % count != index % count) {
                // serverIndex is set before each probe, so GetConnectionProperty already reports
                // the candidate while TestConnection runs.
                this.serverIndex = counter % count;
                ++counter;
                try {
                    // A failed probe is swallowed and the next index is tried.
                    dataAccess.TestConnection();
                    switched = true;
                    break;
                } catch (Exception) { }
            }

            // On success, the new server and port are logged at level 2 with the triggering
            // exception as the cause and lastFailure is cleared. Each value comes from its list,
            // or from inner when that list is absent.
            if (switched) {
                string server = servers != null ? (string) servers.yG(serverIndex) : inner.GetConnectionProperty("Server");
                string port = ports != null ? (string) ports.yG(serverIndex) : inner.GetConnectionProperty("Port");
                var logger = this.inner.GetLogger();
                if (logger != null)
                    logger.Log(2, LogEntry2.InfoConnect.WithPayload("Cluster"), "Switch to Server [{0}:{1}], caused by [{2}]", new object[]{server, port, StringUtil.sw(exc)});
                this.lastFailure = null;
            }
            return switched;
        }

        public void ReportMessage(string str, int i) {}

        public void LogException(Exception exc, int i) {}

    }
}
