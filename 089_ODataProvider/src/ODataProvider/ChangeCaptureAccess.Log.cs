// ChangeCaptureAccess's query log, like 087's RealDbDataAccessBase (GetProviderName, LogQuery, LogMessage, WriteLog), under
// the short names the cache data accesses call: v (LogQuery), y (LogMessage; with a log module, the line written under it,
// where 087's twin writes WriteLog with the same prefix), MY (EnsureConnected) and Ou (QuoteIdentifier); OracleDatabaseMetadata's
// readable names Log (LogQuery; with the level first, as SqlServerDataAccess calls it, LogMessage), LogFormat (LogMessage, or
// the line under a log module) and EnsureOpen (EnsureConnected).
namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        /// <summary>The data access's name in its log lines and errors; the subclasses give it as GetProviderName (Redshift, Vertica,
        /// Oracle) or GetDataAccessName (the driver, MySQL, SQL Server, SQL Anywhere), each maps to the other's default: a data
        /// access that names itself neither way is the generic one, named after 087's GenericMetaDataProvider (the connection's
        /// "providername", else SQLStandardDriver).</summary>
        public virtual string GetProviderName() { return GetDataAccessName(); }

        public virtual string GetDataAccessName() {
            string providerName = GetConnectionProperty("providername");
            return string.IsNullOrEmpty(providerName) ? "SQLStandardDriver" : providerName;
        }

        public void LogQuery(string message, int level) {
            if (DataConnection != null && DataConnection.GetLogger() != null) {
                DataConnection.GetLogger().Log(level, "[" + MI() + "|Q-Id]\t", "[RealDB:" + GetProviderName() + "] " + message, (string[])null);
            }
        }

        public void v(string message, int level) { LogQuery(message, level); }

        /// <summary>A line with its arguments put in by the logger (087's LogMessage; the arguments as texts).</summary>
        public void y(int level, string message, params object[] args) {
            if (DataConnection != null && DataConnection.GetLogger() != null) {
                string[] texts = args == null ? null : System.Array.ConvertAll(args, a => a == null ? null : a.ToString());
                DataConnection.GetLogger().Log(level, "[" + MI() + "|Q-Id]\t", "[RealDB:" + GetProviderName() + "] " + message, texts);
            }
        }

        public void y(int level, EvdeFen.Sql.ILogModule module, string message) {
            if (DataConnection != null && DataConnection.GetLogger() != null) {
                DataConnection.GetLogger().Log(level, module, message);
            }
        }

        public void MY() { EnsureConnected(); }

        public void Log(string message, int level) { LogQuery(message, level); }

        public void Log(int level, string message, params object[] args) { y(level, message, args); }

        public void LogFormat(int level, string message, params object[] args) { y(level, message, args); }

        public void LogFormat(int level, EvdeFen.Sql.ILogModule module, string message, params object[] args) {
            if (DataConnection != null && DataConnection.GetLogger() != null) {
                DataConnection.GetLogger().Log(level, module, message, args);
            }
        }

        public void EnsureOpen() { EnsureConnected(); }

        protected internal string Ou(string identifier) { return QuoteIdentifier(identifier); }
    }
}
