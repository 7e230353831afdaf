/*
 * Implements INDEXOF, which returns the zero-based position of a substring from an optional start,
 * ignoring case under the current culture, or -1 when the substring is absent.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class IndexOfFunction : SqlFunctionBase {
        public IndexOfFunction()
            : base("INDEXOF", 11, 2, 3) {
        } // IndexOfFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            string search = SqlFunctionBase.converter.GetValueAsString(args[1], null);
            int start = 0;
            if (args.Length > 2) {
                start = StringUtil.ParseInt(SqlFunctionBase.converter.GetValueAsString(args[2], null), 0);
                // The start is clamped to the range 0 to length - 1, so start 10 on "Hello"
                // becomes 4. An empty text clamps to 0.
                start = Math.Min(start, text.Length - 1);
                start = Math.Max(start, 0);
            }
            return FindIndex(text, search, start);
        } // Evaluate

        /// <summary>
        /// Null text or a null search gives -1. An empty search returns start, as String.IndexOf
        /// does.
        /// </summary>
        internal static int FindIndex(string text, string search, int start) {
            if (text == null || search == null) {
                return -1;
            }
            return text.IndexOf(search, start, StringComparison.CurrentCultureIgnoreCase);
        } // FindIndex
    } // IndexOfFunction
}
