/*
 * Implements HEX, which returns upper-case hexadecimal text for a number, or for each character of
 * a string, and the text NULL for a null argument.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class HexFunction : SqlFunctionBase {
        public HexFunction()
            : base("HEX", 16, 1, 1) {
        } // HexFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string result = "";
            object value = args[0];
            if (IsNullArgument(value)) {
                result = "null";
            } else {
                if ((value is long || value is int) || (value is double || value is decimal)) {
                    // Numbers pass through a long, so a negative value prints in its 64-bit
                    // two's-complement form; for example, -1 becomes sixteen F characters.
                    result = Convert.ToString(SqlFunctionBase.converter.GetValueAsLong(value, 0L), 16);
                } else {
                    if (value is string) {
                        string text = SqlFunctionBase.converter.GetValueAsString(value, null);
                        for (int i = 0; i < text.Length; i++) {
                            // Each UTF-16 code is written without padding, so "AB" gives "4142",
                            // but a newline adds just "A".
                            int code = text[i];
                            result += string.Format("{0:X}", code);
                        }
                    } else {
                        throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[] {
                        }), new object[] {
                        });
                    }
                }
            }
            return result.ToUpper();
        } // Evaluate
    } // HexFunction
}
