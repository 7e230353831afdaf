/*
 * Exception that carries a code and a details string in addition to the message. Unless details
 * are passed in explicitly, they are built as the code, or an empty string when the code is null,
 * then " -- ", then the message. Both extra fields go through serialization under keys named after
 * their getters.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace MelmeTro {

	[Serializable]
	public class MIRORELException : Exception {

		private string code;
		private string details;

		public MIRORELException(string code, string msg) : base(msg) {
			this.code = code;
			// Example: code "mirorel:StrFormat" with message "Bad value" gives details
			// "mirorel:StrFormat -- Bad value".
			details = (code == null ? "" : code) + " -- " + msg; // NOPMD
		}

		public MIRORELException(string code, string msg, Exception cause) : base(msg, cause) {
			this.code = code;
			details = (code == null ? "" : code) + " -- " + msg; // NOPMD
		}

		public MIRORELException(string code, string msg, string details) : base(msg) {
			this.code = code;
			this.details = details;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		protected MIRORELException(SerializationInfo info, StreamingContext context) : base(info, context) {
			// These keys must match the ones written in GetObjectData, because GetString throws
			// when a key is absent.
			details = info.GetString("GetDetails");
			code = info.GetString("GetCode");
		}

		public string GetMessage() {
			return Message;
		}

		public string GetDetails() {
			return details;
		}

		public void SetDetails(string details) {
			this.details = details;
		}

		public string GetCode() {
			return (code);
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			} else {
				info.AddValue("GetDetails", GetDetails());
				info.AddValue("GetCode", GetCode());
				// Base data is added after the two custom values, so the message and inner
				// exception are serialized too.
				base.GetObjectData(info, context);
			}
		}
	}
}
