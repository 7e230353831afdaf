// ChangeCaptureAccess's query log, after 087's RealDbDataAccessBase (GetProviderName, LogQuery, WriteLog), under the short
// names the cache data accesses call: v (LogQuery), MY (EnsureConnected) and Ou (QuoteIdentifier).
namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        /// <summary>The data access's name in its log lines; every cache data access gives its own.</summary>
        public abstract string GetProviderName();

        public void LogQuery(string message, int level) {
            if (DataConnection != null && DataConnection.GetLogger() != null) {
                DataConnection.GetLogger().Log(level, "[" + MI() + "|Q-Id]\t", "[RealDB:" + GetProviderName() + "] " + message, (string[])null);
            }
        }

        public void v(string message, int level) { LogQuery(message, level); }

        public void MY() { EnsureConnected(); }

        protected internal string Ou(string identifier) { return QuoteIdentifier(identifier); }
    }
}
