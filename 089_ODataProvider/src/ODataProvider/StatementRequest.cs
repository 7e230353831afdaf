/*
 * Bundles what ExecuteStatement needs for one request: statement, parsed query, parameters,
 * behavior, query id, HTTP method code, connection stage and optional headers. The fields are
 * readonly, set once in the constructor and read through getters.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Holds data used in  execution.
    /// </summary>
    class StatementRequest
    {
        /*
         * Request Values 
         */
        private readonly IDataStatement statement;
        private readonly SQLQuery query;
        private readonly QueryParameterCollection parameters;
        private readonly int behavior;
        private readonly object queryId;
        /// <summary>
        /// Method code read by ExecuteStatement: 0 to 4 map to GET, POST, MERGE, DELETE and
        /// GETDELETED, and any other value adds no header.
        /// </summary>
        private readonly int httpMethod;

        private readonly ConnectionStage stage;

        /// <summary>
        /// May be null; ExecuteStatement then uses an empty list.
        /// </summary>
        private readonly ArgumentList headers;

        // Base constructor
        public StatementRequest(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int behavior, object queryId, int method, ConnectionStage stage, ArgumentList optHeaders)
        {
            this.statement = statement;
            this.query = query;
            this.parameters = parameters;
            this.behavior = behavior;
            this.queryId = queryId;
            httpMethod = method;
            this.stage = stage;
            headers = optHeaders;
        }

        /// <summary>
        /// Request carrying only headers: the statement argument is stored as the query id, the
        /// method is -1 so no method header is set, and behavior and stage are 0.
        /// </summary>
        public static StatementRequest ForMetadata(string statement, ArgumentList optHeaders)
        {
            return new StatementRequest(null, null, null, 0, statement, -1, 0, optHeaders);
        }

        public SQLQuery GetQuery()
        {
            return query;
        }

        public IDataStatement GetStatement()
        {
            return statement;
        }

        public QueryParameterCollection GetParameters()
        {
            return parameters;
        }

        public int GetBehavior()
        {
            return behavior;
        }

        public object GetQueryId()
        {
            return queryId;
        }

        public int GetHttpMethod()
        {
            return httpMethod;
        }

        public ArgumentList GetHeaders()
        {
            return headers;
        }
    }
}
