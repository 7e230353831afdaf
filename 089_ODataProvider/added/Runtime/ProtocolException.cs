// The error of the driver's protocol components (HTTP, FTP, SSH, AMQP, PGP, zip, ...):
// a numeric code and a message, optionally wrapping the exception that caused it.
// m()/GetCode()/getErrorCode() read the code, l()/GetDescription()/getMessage() the message; the
// static K/Describe give the message of any exception and X its code (-1 when it carries none).
using System;

namespace ODataProvider {
    internal class ProtocolException : Exception {
        private readonly int code;

        public ProtocolException(string message) : this(-1, message) { }

        public ProtocolException(int code, string message) : base(message) { this.code = code; }

        public ProtocolException(Exception inner) : base(K(inner), inner) { this.code = X(inner); }

        public ProtocolException(Exception inner, int code, string message) : base(message, inner) { this.code = code; }

        public int m() { return code; }
        public int GetCode() { return code; }
        public int getErrorCode() { return code; }

        public string l() { return Message; }
        public string GetDescription() { return Message; }
        public string getMessage() { return Message; }

        public static string K(Exception e) {
            if (e == null) return "";
            return string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
        }

        public static string Describe(Exception e) { return K(e); }

        public static int X(Exception e) {
            return e is ProtocolException p ? p.code : -1;
        }
    }
}
