/*
 * Holds the state of one statement issued against a connection: its query, parameters, timeout,
 * threading and passthrough flags, an attached QueryExecutor session and a set of named context
 * variables. Each instance takes a numeric id, stored as a string, from a process-wide counter
 * shared by all statements. The passthrough flag starts from the connection's QueryPassthrough
 * property and can be overridden later.
 */
namespace DataAccess
{
  using System;
  using System.Threading;

  using EvdeFen.Sql;

    internal class DataStatement : EvdeFen.Sql.IDataStatement {
        /// <summary>
        /// Starts at -1 so the first Interlocked.Increment yields 0. It is shared by every
        /// instance.
        /// </summary>
        private static long counter = -1;
        private readonly string statementId;
        private int timeout = 0;
        private EvdeFen.Sql.IDataConnection connection = null;
        private EvdeFen.Sql.SQLQuery query = null;
        private EvdeFen.Sql.QueryParameterCollection parameters = null;
        private bool queryPassthrough = false;
        private bool disableThreading = false;
        private QueryExecutor session;
        private KeyValueMap<string, string> contextVariables;

        public DataStatement(EvdeFen.Sql.IDataConnection conn, EvdeFen.Sql.SQLQuery query) {
            this.connection = conn;
            this.query = query;
            // The id is the counter value as a decimal string, so the first statement created gets
            // "0".
            this.statementId = "" + DataStatement.NextId();
            try {
                // Any exception while reading or parsing the property leaves passthrough false.
                this.queryPassthrough = StringUtil.Id(this.connection.GetConnectionProperty("QueryPassthrough"), false);
            }
            catch(Exception) {
                this.queryPassthrough = false;
            }
        }

        /// <summary>
        /// Interlocked keeps ids distinct across threads below the limit. Any value at or above
        /// Int32.MaxValue is returned as 0.
        /// </summary>
        private static long NextId() {
            long id = Interlocked.Increment(ref DataStatement.counter);
            if(id >= Int32.MaxValue) {
                id = 0;
            }
            return id;
        }

        public EvdeFen.Sql.IDataConnection GetConnection() {
            return this.connection;
        }

        public string GetUserStatementId() {
            return this.statementId;
        }

        public virtual void Close() {
        }

        public void SetDisableThreading(bool val) {
            this.disableThreading = val;
        }

        public bool GetDisableThreading() {
            return this.disableThreading;
        }

        public EvdeFen.Sql.SQLQuery GetQuery() {
            return this.query;
        }

        public void SetQuery(EvdeFen.Sql.SQLQuery query) {
            this.query = query;
        }

        public EvdeFen.Sql.QueryParameterCollection GetQueryParameters() {
            return this.parameters;
        }

        public void SetQueryParameters(EvdeFen.Sql.QueryParameterCollection parms) {
            this.parameters = parms;
        }

        public int GetTimeout() {
            return this.timeout;
        }

        public void SetTimeout(int timeout) {
            this.timeout = timeout;
        }

        public bool GetQueryPassThrough() {
            return this.queryPassthrough;
        }

        public void SetQueryPassThrough(bool val) {
            this.queryPassthrough = val;
        }

        /// <summary>
        /// Returns the stored names in their lowercased form, and collects no names when no
        /// variable was ever set.
        /// </summary>
        public string[] GetContextVariableNames() {
            ItemList2<string> str = new ItemList2<string>();
            if(this.contextVariables != null) {
                DictionaryEnumerator enumerator = this.contextVariables.R();
                while(enumerator.XtN()) {
                    str.Add((string)enumerator.XtX());
                }
            }
            return str.T(typeof(string)) as string[];
        }

        public string GetContextVariableValue(string name) {
            // Names are lowercased on both set and get, so lookup ignores case. An unknown name,
            // or no variables at all, gives null.
            if(this.contextVariables != null && this.contextVariables.Contains(name.ToLower())) {
                return this.contextVariables.J(name.ToLower());
            }
            return null;
        }

        public void SetContextVariable(string name, string value) {
            // A null or empty name is ignored, and the map is created on the first set with a
            // usable name.
            if(!StringUtil.IsNullOrEmpty(name)) {
                if(this.contextVariables == null) {
                    this.contextVariables = new KeyValueMap<string, string>();
                }
                string key = name.ToLower();
                this.contextVariables.x(key, value);
            }
        }

        internal void SetSession(QueryExecutor pSTK) {
            this.session = pSTK;
        }

        internal QueryExecutor GetSession() {
            return this.session;
        }
    }
}
