// ChangeCaptureAccess's members under the readable names DriverDataAccess (CDataODataAccess.cs) calls them by, where the
// other cache data accesses call the short ones at the same places: CheckConnection (MY), LogMessage(message, level)
// (v), LogInternal (y), VerbosityDetailed and VerbosityInformation (ano and ann: the getSchemas and getColumns traces),
// NaiveBooleanValue/NaiveIntValue (vm, W), GetWrappedName (bD), EnsureTempTableName (Z) and connection (the data connection);
// and those DatabricksDataAccess calls where 087's DatabricksDataAccess calls the readable ones: ScrubString
// (NormalizeIdentifier), BuildIdentifier (BuildTableName), ScrubSqlTable (TruncateTable), useParameters
// (MaxIdentifierLength), ExecuteUpdate (ExecuteNonQuery); the driver's ExecuteQuery forms, Wrap and S, and LogMinerSourceBase's
// status values anw/anv (see each).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        public static int VerbosityDetailed { get { return ano; } }
        public static int VerbosityInformation { get { return ann; } }

        protected internal IDataConnection connection { get { return DataConnection; } }

        public void CheckConnection() { EnsureConnected(); }

        public void LogMessage(string message, int level) { LogQuery(message, level); }

        public void LogInternal(int level, string message, params object[] args) { y(level, message, args); }

        public void LogInternal(int level, ILogModule module, string message) { y(level, module, message); }

        public void LogInternal(int level, ILogModule module, string message, object[] args) { LogFormat(level, module, message, args); }

        public static bool NaiveBooleanValue(object value, bool defaultValue) { return ToBoolean(value, defaultValue); }

        public static int NaiveIntValue(object value, int defaultValue) { return ToInt32(value, defaultValue); }

        protected internal string GetWrappedName(SqlTable table) { return bD(table); }

        protected internal string ScrubString(string identifier) { return Z(identifier); }

        protected internal string BuildIdentifier(SqlTable table) { return bD(table); }

        protected internal static SqlTable ScrubSqlTable(SqlTable table, int maxLength) { return vd(table, maxLength); }

        protected internal int useParameters { get { return maxIdentifierLength; } set { maxIdentifierLength = value; } }

        protected internal void ExecuteUpdate(SQLQuery query, QueryParameterCollection parameters, int behaviorType) { m(query, parameters, behaviorType); }

        protected internal string EnsureTempTableName(string identifier) { return Z(identifier); }

        /// <summary>DriverDataAccess's names for the metadata query (u) and a statement run for its effect (m), and Wrap, a quoted name (Ou).</summary>
        protected internal RowReader ExecuteQuery(string sql, QueryParameterCollection parameters) { return u(sql, parameters); }

        protected internal void ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behaviorType) { m(query, parameters, behaviorType); }

        public string Wrap(string identifier) { return Ou(identifier); }

        /// <summary>The data connection, as LogMinerSourceBase reads its logger (S()).</summary>
        public IDataConnection S() { return DataConnection; }

        /// <summary>The mining window's status (LogMinerSourceBase.GetScnStatus): anw, nothing to mine (no last SCN, or the start past it),
        /// else anv; the values of 088's twin LogMinerReaderBase (RealDbDataAccess.paramOutput 2 and paramInput 1).</summary>
        public static readonly int anw = 2;
        public static readonly int anv = 1;
    }
}
