using System;

namespace DataAccess
{
	/// <summary>
	/// The error of the protocol components (EDI, SSH, SFTP, AS2, crypto): a numeric code with a
	/// message. n() is the code and q() the message; the static helpers read both from any exception.
	/// </summary>
	[Serializable]
	internal partial class EdiException : Exception
	{
		private int code;

		public EdiException(string message) : base(message) { }

		public EdiException(int code, string message) : base(message) { this.code = code; }

		public EdiException(Exception inner) : base(inner == null ? "" : inner.Message, inner)
		{
			EdiException edi = inner as EdiException;
			if (edi != null) this.code = edi.code;
		}

		public EdiException(Exception inner, int code, string message) : base(message, inner) { this.code = code; }

		public int n() { return code; }
		public int GetCode() { return code; }
		public string q() { return Message; }

		/// <summary>The code of an exception: its own for an EdiException, else 0.</summary>
		public static int E(Exception ex) { EdiException edi = ex as EdiException; return edi == null ? 0 : edi.code; }
		public static string J(Exception ex) { return ex == null ? "" : ex.Message; }
		public static string FormatMessage(Exception ex) { return J(ex); }
		public static string GetMessage(Exception ex) { return J(ex); }
		/// <summary>Message with the code in front, as "[code] message" when there is a code.</summary>
		public static string Describe(Exception ex) { int c = E(ex); return c == 0 ? J(ex) : "[" + c + "] " + J(ex); }
	}
}
