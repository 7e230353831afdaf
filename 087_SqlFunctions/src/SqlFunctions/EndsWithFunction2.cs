/*
 * Tests for ENDSWITH whether the first string ends with the second, ignoring case, and returns the
 * integer 1 or 0.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    internal class EndsWithFunction2 : SqlFunctionBase {

        public EndsWithFunction2() : base("ENDSWITH", 11, 2, 2) { }
        public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, Object[] args) {

            ValidateArgCount(args);

            // A null on either side gives 0, not null.
            if(IsNullValue(args[0]) || IsNullValue(args[1])) {
                return 0;
            }

            // Both sides are upper-cased first, so "Report.TXT" and ".txt" give 1.
            String str2 = Converter.GetValueAsString(args[0], "").ToUpper();
            String substr = Converter.GetValueAsString(args[1], "").ToUpper();

            return str2.EndsWith(substr) ? 1 : 0;
        }
    }
}
