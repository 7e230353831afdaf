/*
 * Scalar SQL functions (ABS, ACOS, ASCII, ASIN, ATAN, ATAN2/ATN2, CEILING). Each is a
 * SqlFunctionBase subclass that registers its name and argument limits through the base
 * constructor and overrides Evaluate. Evaluate runs ValidateArguments, returns null when a
 * required argument is null, converts the input through the shared SqlFunctionBase.converter and
 * applies System.Math. The trigonometric results go through ToFiniteOrNull before they are
 * returned. ATAN2 owns an ATN2 instance and hands every call to it, so both names share one
 * implementation.
 */
using System;

namespace ODataProvider
{
    internal class AbsFunction : SqlFunctionBase
    {
        public AbsFunction() : base("ABS", -99, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            object value = args[0];
            // Known numeric types use the matching Math.Abs overload, so the result keeps the
            // input's type. For example, int -5 comes back as int 5 and decimal -2.5 as decimal
            // 2.5.
            if (value is int)
            {
                return System.Math.Abs((int)value);
            }
            if (value is double)
            {
                return System.Math.Abs((double)value);
            }
            if (value is decimal)
            {
                return System.Math.Abs((decimal)value);
            }
            if (value is long)
            {
                return System.Math.Abs((long)value);
            }
            if (value is float)
            {
                return System.Math.Abs((float)value);
            }
            // Any other type is converted to double through the converter, so for those inputs the
            // result is a double rather than the input's own type.
            return System.Math.Abs(SqlFunctionBase.converter.GetValueAsDouble(args[0], 0));
        }
    }

    internal class AcosFunction : SqlFunctionBase
    {
        public AcosFunction() : base("ACOS", 8, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            // ACOS reads its argument as a float, so the input has float precision even though
            // Math.Acos works in double.
            float value = SqlFunctionBase.converter.GetValueAsFloat(args[0], -2);
            // Inputs outside [-1, 1] return SQL null instead of reaching Math.Acos, so ACOS(1.5)
            // gives null.
            if (-1f > value || value > 1f)
            {
                return null;
            }
            return ToFiniteOrNull(System.Math.Acos((double)value));
        }
    }

    internal class AsciiFunction : SqlFunctionBase
    {
        public AsciiFunction() : base("ASCII", 11, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            string text = SqlFunctionBase.converter.GetValueAsString(args[0], "\0");
            int code;
            // Only the first UTF-16 code unit is returned: "Abc" gives 65, and a string of length
            // zero gives 0.
            if (text.Length <= 0)
            {
                code = 0;
            }
            else
            {
                code = (int)text[0];
            }
            return code;
        }
    }

    internal class AsinFunction : SqlFunctionBase
    {
        public AsinFunction() : base("ASIN", 8, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            // Unlike ACOS, there is no explicit domain check here. Math.Asin yields NaN for values
            // beyond [-1, 1], and that result is handed to ToFiniteOrNull.
            double value = SqlFunctionBase.converter.GetValueAsDouble(args[0], 0.0);
            return ToFiniteOrNull(System.Math.Asin(value));
        }
    }

    internal class AtanFunction : SqlFunctionBase
    {
        public AtanFunction() : base("ATAN", 8, 1, 1)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            double value = SqlFunctionBase.converter.GetValueAsDouble(args[0], 0);
            return ToFiniteOrNull(System.Math.Atan(value));
        }
    }

    internal class Atan2Function : SqlFunctionBase
    {
        /// <summary>
        /// Delegate that gives ATAN2 the exact behaviour of ATN2, argument checks included.
        /// </summary>
        private Atn2Function atn2;

        public Atan2Function() : base("ATAN2", 8, 2, 2)
        {
            atn2 = new Atn2Function();
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            return atn2.Evaluate(context, args);
        }
    }

    internal class Atn2Function : SqlFunctionBase
    {
        public Atn2Function() : base("ATN2", 8, 2, 2)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1]))
            {
                return null;
            }
            // The first argument is y and the second is x, matching Math.Atan2(y, x), so ATN2(1,
            // 0) returns π/2.
            double y = SqlFunctionBase.converter.GetValueAsDouble(args[0], 0.0);
            double x = SqlFunctionBase.converter.GetValueAsDouble(args[1], 0.0);
            return ToFiniteOrNull(System.Math.Atan2(y, x));
        }
    }

    internal class CeilingFunction : SqlFunctionBase
    {
        public CeilingFunction() : base("CEILING", 11, 1, 255)
        {
        }

        public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsNullArgument(args[0]))
            {
                return null;
            }
            // Rounds up in double, then converts to int through the converter: 2.1 becomes 3 and
            // -2.5 becomes -2. Only the first argument is read.
            double value = SqlFunctionBase.converter.GetValueAsDouble(args[0], 0);
            return SqlFunctionBase.converter.GetValueAsInt((object)System.Math.Ceiling(value), 0);
        }
    }
}
