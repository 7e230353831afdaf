/*
 * Tests whether the first string ends with the second, ignoring case under the current culture,
 * and returns 1 or 0. A null on either side gives 0, not null.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider
{
    class EndsWithFunction : SqlFunctionBase
    {

        public EndsWithFunction()
            : base("ENDSWITH", 11, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {

            ValidateArguments(args);

            if (IsNullArgument(args[0]) || IsNullArgument(args[1]))
                return 0;

            String main = converter.GetValueAsString(args[0], "");
            String val = converter.GetValueAsString(args[1], "");

            return main.EndsWith(val, StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
        }
    }

}
