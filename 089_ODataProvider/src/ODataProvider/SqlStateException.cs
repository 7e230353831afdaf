/*
 * Exception types that carry a numeric error code and a SQL state string alongside the message,
 * details and inner exception passed to ConnectorException. SqlStateException stores both values,
 * exposes them and writes them into serialization data. Each subclass fixes the code and most also
 * fix the state; QueryException takes the state from its caller.
 */
namespace ODataProvider
{
    [System.Serializable]
    internal class ConstraintViolationException : SqlStateException
    {
        public ConstraintViolationException(string message, string details) : base(2, "42506", message, details, null)
        {
        }

        public ConstraintViolationException(string message, string details, System.Exception inner) : base(2, "42506", message, details, inner)
        {
        }
    }

    [System.Serializable]
    internal class WhereClauseRequiredException : QueryException
    {
        /// <summary>
        /// The column names are joined by JoinNames and supplied as the argument for the {0}
        /// placeholder of the details text.
        /// </summary>
        public WhereClauseRequiredException(string message, string[] columns) : base("07007", message, ErrorFactory.m("The query requires {0} in the where clause.", new object[] { JoinNames(columns) }))
        {
        }

        /// <summary>
        /// Separates names with ", " and puts nothing before the first, so A and B give "A, B".
        /// </summary>
        private static string JoinNames(string[] names)
        {
            SqlStringBuilder builder = new SqlStringBuilder();
            for (int i = 0; i < names.Length; i++)
            {
                if (i != 0)
                {
                    builder.OGI(", ");
                }
                builder.OGI(names[i]);
            }
            return builder.ToString();
        }
    }

    [System.Serializable]
    internal class ConnectionException : SqlStateException
    {
        public ConnectionException(string message, string details) : base(1, "08001", message, details, null)
        {
        }
    }

    [System.Serializable]
    internal class QueryException : SqlStateException
    {
        public QueryException(string sqlState, string message, string details) : base(8, sqlState, message, details, null)
        {
        }
    }

    [System.Serializable]
    internal abstract class SqlStateException : ConnectorException
    {
        protected internal int errorCode;
        protected internal string sqlState;

        public SqlStateException(int errorCode, string sqlState, string message, string details, System.Exception inner) : base(message, details, inner)
        {
            this.errorCode = errorCode;
            this.sqlState = sqlState;
        }

        public int GetErrorCode()
        {
            return errorCode;
        }

        /// <summary>
        /// Returns the SQL state string, not the details text passed to the constructor.
        /// </summary>
        public string GetDetails()
        {
            return sqlState;
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // info is checked before any AddValue call, so a null argument raises
            // ArgumentNullException.
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }
            // The code and state are stored under these two keys before the base adds its own
            // data.
            info.AddValue("GetExceptionType", GetErrorCode());
            info.AddValue("GetSqlState", GetDetails());
            base.GetObjectData(info, context);
        }
    }
}
