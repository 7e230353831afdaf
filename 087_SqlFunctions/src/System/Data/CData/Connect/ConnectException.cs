/*
 * Defines the provider's DbException, which carries a numeric code, an error kind and a SQL state.
 * The message is prefixed with the code in brackets, and the kind and state are also stored in the
 * exception's Data dictionary.
 */
using System;
using System.Data;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace System.Data.CData.Connect {
    [Serializable]
    public class ConnectException : System.Data.Common.DbException
    {
        internal int code;
        internal int kind;
        internal string sqlState;

        /// <summary>
        /// The shorter constructors pass kind 0 and an empty SQL state.
        /// </summary>
        public ConnectException(int code, string message)
            : this(code, 0, "", message, null) {
        }
        public ConnectException(int code, string message, Exception innerException)
            : this(code, 0, "", message, innerException) {
        }

        public ConnectException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
            
			this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;
            Data["ErrorKind"] = kind;
            Data["SqlState"] = sqlState;
        }

        public string SqlState
        {
            get { return this.sqlState; }
        }

        public ExceptionKind Kind
        {
            get
            {
                // Any kind not defined in ExceptionKind maps to OtherError.
                if (Enum.IsDefined(typeof(ExceptionKind), this.kind))
                    return (ExceptionKind)this.kind;

                return ExceptionKind.OtherError;
            }
        }

        /// <summary>
        /// Reads back the code field, the one value that GetObjectData adds to the serialization
        /// info.
        /// </summary>
        protected ConnectException(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt) {
            code = (int)info.GetValue("code", typeof(int));
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("code", code);
            base.GetObjectData(info, context);
        }
    }
}
