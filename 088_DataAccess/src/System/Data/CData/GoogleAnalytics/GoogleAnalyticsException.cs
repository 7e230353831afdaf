/*
 * A database exception carrying a numeric code, an error kind and an SQL state, with the message
 * prefixed by "[code] ".
 */
namespace System.Data.CData.GoogleAnalytics
{
    using System;
    using System.Data.Common;
    using System.Runtime.Serialization;
	using System.Security.Permissions;

    [Serializable]
    public class GoogleAnalyticsException : DbException
    {
        internal int           code;
        internal int           kind;
        internal String        sqlState;
		
        /// <summary>
        /// Both short forms use kind 0 and an empty SQL state.
        /// </summary>
        public GoogleAnalyticsException (int code, string message) : this(code, 0, "", message, null) { }
        public GoogleAnalyticsException (int code, string message, Exception innerException) : this(code, 0, "", message, innerException) { }
        public GoogleAnalyticsException (int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;
            // Kind and SQL state are also put in Data so generic exception handlers can read them.
            this.Data["ErrorKind"] = kind;
            this.Data["SqlState"] = sqlState;
        }

        public String SqlState {
            get { return sqlState; }
        }
    
    
        /// <summary>
        /// Kind values not defined in ExceptionKind are reported as OtherError.
        /// </summary>
        public ExceptionKind Kind {
            get {
                return Enum.IsDefined(typeof(ExceptionKind),kind) ? (ExceptionKind)kind : ExceptionKind.OtherError;
    		}
        }
		
		/// <summary>
		/// Only the code is read back here; kind and SQL state are not restored by this
		/// constructor.
		/// </summary>
		protected GoogleAnalyticsException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
            code = (int)info.GetValue("code", typeof(int));		
		}
		
		[SecurityPermission (SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {			
			info.AddValue("code", code);
			base.GetObjectData(info, context);
		}
	}
}
