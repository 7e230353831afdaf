/*
 * Wraps an inner data statement for a rewritten query. Connection, timeout, pass-through and
 * context variables go to the inner statement, while the query, parameters, scope, table,
 * per-table LIMIT clauses and named result readers are kept here. Parameters not given to the
 * constructor are worked out from the query and the statement chain. Table clauses come from the
 * first ExecutionRequest in the chain that has them. Variable lookups try this statement first and
 * then the inner one, so a chain of wrappers behaves like nested scopes.
 */
using System;
using EvdeFen.Sql;
using ODataProvider;
namespace ODataProvider {
    internal sealed partial class WrappedDataStatement : ExecutionRequest, EvdeFen.Sql.IDataStatement, EvdeFen.Sql.ISubStatementSupport {
        private EvdeFen.Sql.IDataStatement inner;
        private EvdeFen.Sql.SQLQuery query;
        private EvdeFen.Sql.SqlTable table;
        private ConditionVisitor scope;
        private KeyValueMap<string, IResultReader> variables;
        private EvdeFen.Sql.QueryParameterCollection parameters;
        private KeyValueMap<object, KeyValueMap<string, object>> tableClauses;

        public WrappedDataStatement(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery sqlQuery, EvdeFen.Sql.QueryParameterCollection queryParameters, ConditionVisitor visitor) {
            inner = statement;
            query = sqlQuery;
            scope = visitor;
            // A null parameter collection makes the constructor resolve one from the inner chain
            // and the query's parameter list.
            parameters = queryParameters == null ? ResolveParameters(statement, sqlQuery) : queryParameters;
            tableClauses = FindTableClauses(statement);
        }

        private static KeyValueMap<object, KeyValueMap<string, object>> FindTableClauses(EvdeFen.Sql.IDataStatement statement) {
            // The given statement is checked first, then each inner statement while they are
            // ExecutionRequests. The result is null when none of them has clauses.
            for (; statement is ExecutionRequest; statement = ((ExecutionRequest) statement).GetInnerStatement()) {
                KeyValueMap<object, KeyValueMap<string, object>> clauses = ((ExecutionRequest) statement).GetTableClauses();
                if (clauses != null) {
                    return clauses;
                }
            }
            return null;
        }

        private static EvdeFen.Sql.QueryParameterCollection ResolveParameters(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery sqlQuery) {
            // The empty loop stops at the last ExecutionRequest whose inner statement is not one,
            // or at the statement itself when it is not an ExecutionRequest. That statement's
            // parameters are the outer ones.
            for (; statement is ExecutionRequest && ((ExecutionRequest) statement).GetInnerStatement() is ExecutionRequest; statement = ((ExecutionRequest) statement).GetInnerStatement()) {
            }
            EvdeFen.Sql.QueryParameterCollection outerParameters = statement.GetQueryParameters();
            EvdeFen.Sql.SqlStatement sqlStatement = sqlQuery.GetQuery().GetStatement();
            // A query without parameters simply reuses the outer parameters.
            if (sqlStatement.GetParameterList() == null || sqlStatement.GetParameterList().Size() == 0) {
                return outerParameters;
            }
            EvdeFen.Sql.QueryParameterCollection result = new EvdeFen.Sql.QueryParameterCollection();
            foreach (EvdeFen.Sql.SqlValueExpression parameterExpression in sqlStatement.GetParameterList()) {
                object value = parameterExpression.GetParameterValue();
                int dataType = parameterExpression.GetParameterDataType();
                EvdeFen.Sql.QueryParameter parameter;
                // A parameter with no value of its own takes the value and type of the first outer
                // parameter whose name matches under NameComparer.K. Names starting with "@" first
                // go through StringUtil2.d(name, 1). For example, a null-valued "@id" with an
                // outer "@id" of 5 gets 5 and that parameter's type. Without a match, the value
                // stays null.
                if (value == null) {
                    foreach (EvdeFen.Sql.QueryParameter candidate in outerParameters) {
                        string candidateName = candidate.GetName();
                        if (candidateName.StartsWith("@")) {
                            candidateName = StringUtil2.d(candidateName, 1);
                        }
                        string parameterName = parameterExpression.GetParameterName();
                        if (parameterName.StartsWith("@")) {
                            parameterName = StringUtil2.d(parameterName, 1);
                        }
                        if (NameComparer.K(candidateName, parameterName)) {
                            value = candidate.GetOriginalValue();
                            dataType = candidate.GetDataType();
                            break;
                        }
                    }
                }
                // Each new parameter keeps the expression's own name, and parameters are added in
                // query order.
                parameter = new EvdeFen.Sql.QueryParameter(parameterExpression.GetParameterName(), dataType, value);
                result.Add(parameter);
            }
            return result;
        }

        public KeyValueMap<object, KeyValueMap<string, object>> GetTableClauses() {
            return tableClauses;
        }

        /// <summary>
        /// A null target or limit is ignored. A later call for the same table replaces that table's
        /// earlier LIMIT.
        /// </summary>
        public void SetLimit(EvdeFen.Sql.SqlTable target, EvdeFen.Sql.SqlExpression limit) {
            if (target == null || limit == null) {
                return;
            }
            if (tableClauses == null) {
                tableClauses = new KeyValueMap<object, KeyValueMap<string, object>>();
            }
            KeyValueMap<string, object> clauses;
            if (tableClauses.ContainsKey(target)) {
                clauses = tableClauses.N((object) target);
            } else {
                clauses = new KeyValueMap<string, object>();
                tableClauses.N((object) target, clauses);
            }
            clauses.N("LIMIT", limit);
        }

        /// <summary>
        /// Returns null when there is no clause map, no entry for the table, or no LIMIT in that
        /// entry.
        /// </summary>
        public EvdeFen.Sql.SqlExpression GetLimit(EvdeFen.Sql.SqlTable target) {
            if (tableClauses == null || !tableClauses.ContainsKey(target)) {
                return null;
            }
            KeyValueMap<string, object> clauses = tableClauses.N((object) target);
            if (!clauses.ContainsKey("LIMIT")) {
                return null;
            }
            return (EvdeFen.Sql.SqlExpression) clauses.N("LIMIT");
        }

        public EvdeFen.Sql.IDataStatement GetInnerStatement() {
            return inner;
        }

        public EvdeFen.Sql.IDataConnection GetConnection() {
            return inner.GetConnection();
        }

        public string GetUserStatementId() {
            return inner.GetUserStatementId();
        }

        public EvdeFen.Sql.SQLQuery GetQuery() {
            return query;
        }

        public void SetQuery(EvdeFen.Sql.SQLQuery value) {
            query = value;
        }

        public EvdeFen.Sql.QueryParameterCollection GetQueryParameters() {
            return parameters;
        }

        public void SetQueryParameters(EvdeFen.Sql.QueryParameterCollection value) {
        }

        public void Close() {
        }

        public int GetTimeout() {
            return inner.GetTimeout();
        }

        public void SetTimeout(int timeout) {
            inner.SetTimeout(timeout);
        }

        public bool GetQueryPassThrough() {
            return inner.GetQueryPassThrough();
        }

        public void SetQueryPassThrough(bool passThrough) {
            inner.SetQueryPassThrough(passThrough);
        }

        /// <summary>
        /// Returns the same inner statement as GetInnerStatement.
        /// </summary>
        public EvdeFen.Sql.IDataStatement GetOriginalStatement() {
            return inner;
        }

        public void SetScope(ConditionVisitor visitor) {
            scope = visitor;
        }

        public ConditionVisitor GetScope() {
            return scope;
        }

        public bool HasScope() {
            return scope != null;
        }

        public void SetTable(EvdeFen.Sql.SqlTable value) {
            table = value;
        }

        public EvdeFen.Sql.SqlTable GetTable() {
            return table;
        }

        public void SetVariable(string name, IResultReader reader) {
            if (variables == null) {
                variables = new KeyValueMap<string, IResultReader>();
            }
            // Names are lowercased, so lookups ignore case; the name must not be null.
            variables.N(name.ToLower(), reader);
        }

        private IResultReader GetParentVariable(string name) {
            if (!(inner is ExecutionRequest)) {
                return null;
            }
            return ((ExecutionRequest) inner).GetVariable(name);
        }

        /// <summary>
        /// Falls back to the inner statement when there is no local map or no local entry. The name
        /// is lowercased only when a local map exists.
        /// </summary>
        public IResultReader GetVariable(string name) {
            if (variables == null) {
                return GetParentVariable(name);
            }
            name = name.ToLower();
            if (!variables.ContainsKey(name)) {
                return GetParentVariable(name);
            }
            return variables.N(name);
        }

        /// <summary>
        /// Context variables live only on the inner statement; this wrapper keeps none of them.
        /// </summary>
        public string[] GetContextVariableNames() {
            return inner.GetContextVariableNames();
        }

        public string GetContextVariableValue(string name) {
            return inner.GetContextVariableValue(name);
        }

        public void SetContextVariable(string name, string value) {
            inner.SetContextVariable(name, value);
        }
    }
}
