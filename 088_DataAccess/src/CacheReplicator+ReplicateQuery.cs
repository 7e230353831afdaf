/*
 * Carries one replication page query: the parsed statement, the window bounds it covers, any
 * caller parameters, and the results written back after it runs (last record time, affected rows,
 * error text).
 */
using EvdeFen.Sql;
namespace DataAccess
{
    internal sealed partial class CacheReplicator
    {
        internal sealed class ReplicateQuery
        {
            public readonly SqlParser Parser;
            public readonly DateTimeValue StartValue;
            public readonly DateTimeValue EndValue;
            public DateTimeValue LastModified;
            public int AffectedRows;
            public string ErrorMessage;
            public QueryParameterCollection Parameters;

            public ReplicateQuery(SqlParser parser, DateTimeValue startValue, DateTimeValue endValue, QueryParameterCollection parameters)
            {
                Parser = parser;
                StartValue = startValue;
                EndValue = endValue;
                LastModified = null;
                AffectedRows = 0;
                ErrorMessage = null;
                Parameters = parameters;
            }

            public QueryParameterCollection BuildParameters()
            {
                QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
                if (Parameters != null)
                {
                    foreach (QueryParameter item in Parameters)
                    {
                        queryParameterCollection.Add(item);
                    }
                }
                if (StartValue != null)
                {
                    queryParameterCollection.Add(new QueryParameter("replparam1", 6, StartValue));
                    if (EndValue != null)
                    {
                        queryParameterCollection.Add(new QueryParameter("replparam2", 6, EndValue));
                    }
                }
                return queryParameterCollection;
            }
        }
    }
}
