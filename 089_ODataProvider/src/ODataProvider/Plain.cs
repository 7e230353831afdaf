using System;

namespace ODataProvider {
    /// <summary>Names compared as the driver compares them (K/AreEqual: equal ignoring case, null-safe; l: their order ignoring
    /// case, as ColumnMap's comparer sorts by it) and P/IsEmpty: no name.</summary>
    internal static class NameComparer {
        public static bool K(string a, string b) { return StringUtil.TL(a, b); }

        public static bool AreEqual(string a, string b) { return K(a, b); }

        public static int l(string a, string b) { return TextComparer.Compare(a, b); }

        public static bool P(string s) { return string.IsNullOrEmpty(s); }

        public static bool IsEmpty(string s) { return P(s); }
    }

    /// <summary>The planner's debug trace (written to the debug listeners only); the class is also the query executor (DebugLog.cs).</summary>
    internal partial class DebugLog {
        public static void d(string message) { System.Diagnostics.Debug.WriteLine(message); }

        /// <summary>Whether the debug trace is heard (aax, as EvdeFen.ADO.NET.OData.cs calls it Enabled): its lines go
        /// to the debugger's output, so only while one is attached.</summary>
        public static bool aax { get { return System.Diagnostics.Debugger.IsAttached; } }

        public static bool Enabled { get { return aax; } }

        /// <summary>The join executor's page-size trace asks aaz where the planner asks aax: one switch, the trace heard.</summary>
        public static bool aaz { get { return aax; } }

        /// <summary>A pushed query's start (its message) and end (its error, if it failed), as EvdeFen.ADO.NET.OData.cs brackets it.</summary>
        public static void Enter(string message) { if (aax) d(message); }

        public static void Leave(Exception error, EvdeFen.Sql.IResultSet result) { if (aax && error != null) d(error.Message); }

        public static void Write(string message) { d(message); }

        /// <summary>The parameters of a pushed query, after a label, one "name = value" each (no caller settles more).</summary>
        public static void WriteParameters(EvdeFen.Sql.QueryParameterCollection parameters, string label) {
            if (!aax || parameters == null) return;
            System.Text.StringBuilder text = new System.Text.StringBuilder(label);
            for (int i = 0; i < parameters.Count; i++) {
                text.Append(i == 0 ? "" : ", ").Append(parameters[i].GetName()).Append(" = ").Append(parameters[i].GetValueAsString());
            }
            d(text.ToString());
        }
    }

    /// <summary>A request the service refused because the entity changed or the credentials went stale (401), which the OAuth layer retries.</summary>
    internal class ConcurrencyException : TransientException {
        public ConcurrencyException(string message, Exception inner) : base("ConcurrencyException", message, inner) { }

        public ConcurrencyException(string code, string message) : base(code, message) { }
    }

    /// <summary>A value that a result does not hold (the bulk rows' readers read it as no value); no file of
    /// the first commit throws it, the readers only catch it.</summary>
    internal class ValueMissingException : ConnectorException {
        public ValueMissingException(string message) : base("", message) { }
    }

    /// <summary>An error that a retry may clear (the retrying executors of PagedResultSet.cs look for it
    /// among an error's causes); a concurrency failure is one.</summary>
    internal class TransientException : ConnectorException {
        public TransientException(string code, string message) : base(code, message) { }

        public TransientException(string code, string message, Exception inner) : base(code, message, inner) { }
    }
}
