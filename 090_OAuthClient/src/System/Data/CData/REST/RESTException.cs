using System.Data.Common;
using System.Runtime.Serialization;

namespace System.Data.CData.REST
{
	/// <summary>
	/// The exception that is thrown when a REST error occurs.
	/// </summary>
	[Serializable]
	public class RESTException : DbException
	{
		/// <summary>
		/// Only code is written by GetObjectData and read back when deserialized; kind and sqlState
		/// come back as their defaults.
		/// </summary>
		internal int code;
		internal int kind;
		internal string sqlState;

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTException"/> class.
		/// </summary>
		/// <param name="code">The error code for this exception.</param>
		/// <param name="message">A message that describes the current exception.</param>
		public RESTException(int code, string message)
			: this(code, 0, "", message, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTException"/> class.
		/// </summary>
		/// <param name="code">The error code for this exception.</param>
		/// <param name="message">A message that describes the current exception.</param>
		/// <param name="innerException">An exception that is the cause of the current exception.</param>
		public RESTException(int code, string message, Exception innerException)
			: this(code, 0, "", message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTException"/> class.
		/// </summary>
		/// <param name="code">The error code for this exception.</param>
		/// <param name="kind">The error kind for this exception.</param>
		/// <param name="sqlState">The sqlState for this exception.</param>
		/// <param name="message">A message that describes the current exception.</param>
		/// <param name="innerException">An exception that is the cause of the current exception.</param>
		public RESTException(int code, int kind, string sqlState, string message, Exception innerException)
			: base("[" + code + "] " + message, innerException)
		{
			// The same values are copied into Data so callers holding a plain DbException can read
			// ErrorKind and SqlState.
			this.code = code;
			this.kind = kind;
			this.sqlState = sqlState;
			this.Data["ErrorKind"] = kind;
			this.Data["SqlState"] = sqlState;
		}

		/// <summary>
		/// SqlState.
		/// </summary>
		public string SqlState
		{
			get { return sqlState; }
		}

		/// <summary>
		/// ErrorKind.
		/// </summary>
		public ExceptionKind Kind 
		{
			get
			{
				// An unrecognised kind number maps to OtherError instead of producing an enum
				// value with no name.
				if(Enum.IsDefined(typeof(ExceptionKind),kind))
					return (ExceptionKind)kind;
				else
					return  ExceptionKind.OtherError;
			}
		}

		/// <summary>
		/// For internal use only.
		/// Initializes a new instance of REST class.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="ctxt">A Streaming context.</param>
		protected RESTException(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			// Must read the same "code" key that GetObjectData writes, or deserialization throws.
			this.code = (int) info.GetValue("code", typeof(int));
		}

		/// <summary>
		/// For internal use only.
		/// Retrieves the serialization info for the REST class.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">A Streaming context.</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
		Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("code", this.code);
			// The base call stores the message and inner exception; code is added first so both
			// travel together.
			base.GetObjectData(info, context);
		}
	}
}
