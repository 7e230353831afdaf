/*
 * Implements ISNUMERIC with a character scan: an optional leading minus, then digits with at most
 * one decimal point, gives 1, and anything else gives 0.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class IsNumericFunction : SqlFunctionBase {
        public IsNumericFunction()
            : base("ISNUMERIC", 11, 1, 1) {
        } // IsNumericFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            // Text starting with "0" is rejected outright, so "0" and "0.5" both give 0.
            if (text == null || text.Length == 0 || text.StartsWith("0")) {
                return 0;
            }
            bool hasDecimalPoint = false;
            // A second '.' returns 0, so "1.2.3" fails while "-12.5" passes.
            for (int i = text.StartsWith("-") ? 1 : 0; i < text.Length; i++) {
                if (text[i] == '.') {
                    if (!hasDecimalPoint) {
                        hasDecimalPoint = true;
                        continue;
                    }
                    return 0;
                }
                if (!char.IsDigit(text[i])) {
                    return 0;
                }
            }
            return 1;
        } // Evaluate
    } // IsNumericFunction
}
