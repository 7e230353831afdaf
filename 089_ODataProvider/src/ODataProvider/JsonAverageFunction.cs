/*
 * Implements JSON_AVG, which averages the numeric values that JsonCollectionFactory.ExtractValues
 * pulls from the text forms of the arguments.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class JsonAverageFunction : SqlFunctionBase {
        public JsonAverageFunction()
            : base("JSON_AVG", 8, 1, 2) {
        } // JsonAverageFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string[] values = new string[args.Length];
            for (int i = 0; i < args.Length; i++) {
                object arg = args[i];
                values[i] = SqlFunctionBase.converter.GetValueAsString(arg, null);
            }
            ObjectList items = JsonCollectionFactory.ExtractValues(values);
            double sum = 0;
            int count = 0;
            // Null items are skipped and left out of the count, so the items "1", null and "5"
            // average to 3. Every other item must be a string.
            foreach (object item in items) {
                if (item != null) {
                    count++;
                    string text = (string) item;
                    try {
                        sum += StringUtil.ParseDouble(text, 0);
                    } catch (Exception) {
                        // A parse failure is rethrown naming the offending text.
                        throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value {0} is not a numeric.", new object[] {
                            text
                        }), new object[] {
                        });
                    }
                }
            }
            // With no non-null items, the average is null instead of a division by zero.
            if (count == 0) {
                return null;
            }
            return sum / (double) count;
        } // Evaluate
    } // JsonAverageFunction
}
