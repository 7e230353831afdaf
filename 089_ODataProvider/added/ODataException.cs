// The OData driver's public exception, a DbException with the driver's ExceptionKind, and the
// mapper that turns the engine's errors into it, which ODataConnection and AdoConnection call
// (ExceptionMapper.H: a new error of a code, y: its message text, l/ConvertException: any
// exception as the driver's own).
using System.Data.Common;
using ODataProvider;

namespace System.Data.CData.OData {
    [Serializable]
    public class ODataException : DbException {
        internal int code;
        internal int kind;
        internal string sqlState;

        public ODataException(int code, string message) : this(code, 0, "", message, null) { }

        public ODataException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) { }

        /// <summary>The code leads the message ("[201] ..."); kind and SQL state are also put in Data.</summary>
        public ODataException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;
            this.Data["ErrorKind"] = kind;
            this.Data["SqlState"] = sqlState;
        }

        public override int ErrorCode { get { return code; } }

        public override string SqlState { get { return sqlState; } }

        public ExceptionKind Kind {
            get { return Enum.IsDefined(typeof(ExceptionKind), kind) ? (ExceptionKind)kind : ExceptionKind.OtherError; }
        }
    }
}

namespace ODataProvider {
    internal static class ExceptionMapper {
        /// <summary>The message text, with its arguments put in.</summary>
        public static string y(string message, object[] args) { return ErrorFactory.Format(message, args); }

        /// <summary>A new error of the driver with code and message.</summary>
        public static System.Data.CData.OData.ODataException H(int code, string message, object[] args) {
            return new System.Data.CData.OData.ODataException(code, y(message ?? "", args));
        }

        public static Exception ConvertException(Exception e) { return l(e); }

        /// <summary>
        /// The error as the driver's own: a DbException stays as it is; engine parse errors are SQL
        /// syntax errors, the driver's SQL-state errors keep their code and state, protocol errors
        /// their code, and connection errors are network errors.
        /// </summary>
        public static Exception l(Exception e) {
            if (e is DbException) return e;
            if (e is EvdeFen.Sql.SqlParseException)
                return new System.Data.CData.OData.ODataException(0, (int)System.Data.CData.OData.ExceptionKind.SqlSyntaxError, "", e.Message, e);
            if (e is SqlStateException s)
                return new System.Data.CData.OData.ODataException(s.GetErrorCode(), (int)(s is ConnectionException ? System.Data.CData.OData.ExceptionKind.NetworkError : System.Data.CData.OData.ExceptionKind.OtherError), s.GetDetails(), e.Message, e);
            if (e is ProtocolException p)
                return new System.Data.CData.OData.ODataException(p.m(), e.Message, e);
            return new System.Data.CData.OData.ODataException(0, e.Message, e);
        }
    }
}
