/*
 * Base for executors that get a provider connection at construction, then a query and a parameter
 * collection through setters, and return an IResultSet from Execute.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>Abstract base for table-valued function executors.</summary>
    internal abstract class ExecStatementBase
    {
        /// <summary>
        /// All three fields are plain references. The query and parameters stay null until their
        /// setters run.
        /// </summary>
        protected internal ProviderConnection connection;
        protected internal QueryParameterCollection parameters;
        protected internal SQLQuery query;

        public ExecStatementBase(ProviderConnection conn)
        {
            connection = conn;
        }

        public abstract IResultSet Execute(int options);

        public void SetParameters(QueryParameterCollection value)
        {
            parameters = value;
        }

        public void SetQuery(SQLQuery value)
        {
            query = value;
        }
    }
}
