/*
 * Implements ISALPHANUMERIC, which returns 1 when every character passes char.IsLetterOrDigit and
 * 0 otherwise, with null or empty text giving 0. For example, "ab12" gives 1, while "ab-12" gives
 * 0.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class IsAlphanumericFunction : SqlFunctionBase {
        public IsAlphanumericFunction()
            : base("ISALPHANUMERIC", 11, 1, 1) {
        } // IsAlphanumericFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            if (text == null || text.Length == 0) {
                return 0;
            }
            for (int i = 0; i < text.Length; i++) {
                if (!char.IsLetterOrDigit(text[i])) {
                    return 0;
                }
            }
            return 1;
        } // Evaluate
    } // IsAlphanumericFunction
}
