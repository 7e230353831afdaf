using System;
using System.Runtime.CompilerServices;

using EvdeFen.Sql;

namespace ODataProvider {
    // The numeric functions of FunctionRegistry (J to Y) that have no class in src/, on
    // the pattern of ACOS, EXP and ABS: null in, null out; NaN and the infinities give null; ABS's
    // rule for the kinds whose type they keep (int, long, float, double, decimal, else double).

    internal class LogFunction : SqlFunctionBase {
        public LogFunction() : base("LOG", 8, 1, 2) { }

        /// <summary>The natural logarithm, or LOG(x, base).</summary>
        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || (args.Length > 1 && IsNullArgument(args[1]))) {
                return null;
            }
            double value = converter.GetValueAsDouble(args[0], 0);
            if (value <= 0) {
                return null;
            }
            return ToFiniteOrNull(args.Length > 1 ? Math.Log(value, converter.GetValueAsDouble(args[1], Math.E)) : Math.Log(value));
        }
    }

    internal class Log10Function : SqlFunctionBase {
        public Log10Function() : base("LOG10", 8, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            double value = converter.GetValueAsDouble(args[0], 0);
            return value <= 0 ? null : ToFiniteOrNull(Math.Log10(value));
        }
    }

    internal class PiFunction : SqlFunctionBase {
        public PiFunction() : base("PI", 8, 0, 0) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return Math.PI;
        }
    }

    internal class PowerFunction : SqlFunctionBase {
        public PowerFunction() : base("POWER", 8, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            return ToFiniteOrNull(Math.Pow(converter.GetValueAsDouble(args[0], 0), converter.GetValueAsDouble(args[1], 0)));
        }
    }

    internal class RadiansFunction : SqlFunctionBase {
        public RadiansFunction() : base("RADIANS", 8, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : ToFiniteOrNull(converter.GetValueAsDouble(args[0], 0) * Math.PI / 180.0);
        }
    }

    /// <summary>A random number from 0 to 1; RAND(seed) gives the same number for the same seed.</summary>
    internal class RandFunction : SqlFunctionBase {
        public RandFunction() : base("RAND", 8, 0, 1) { }

        public override bool IsPreEvaluatable() {
            return false;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return args.Length > 0 && !IsNullArgument(args[0]) ? new Random(converter.GetValueAsInt(args[0], 0)).NextDouble() : Random.Shared.NextDouble();
        }
    }

    /// <summary>ROUND(x, length [, function]): rounded (away from zero) to length decimals, or cut there when function is not 0; a negative length works left of the point.</summary>
    internal class RoundFunction : SqlFunctionBase {
        public RoundFunction() : base("ROUND", -99, 1, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            int length = args.Length > 1 ? converter.GetValueAsInt(args[1], 0) : 0;
            bool cut = args.Length > 2 && converter.GetValueAsInt(args[2], 0) != 0;
            decimal value;
            try {
                value = converter.GetValueAsDecimal(args[0], 0);
            } catch (OverflowException) {
                double d = converter.GetValueAsDouble(args[0], 0);
                double scale = Math.Pow(10, length);
                return ToFiniteOrNull((cut ? Math.Truncate(d * scale) : Math.Round(d * scale, MidpointRounding.AwayFromZero)) / scale);
            }
            decimal factor = 1;
            for (int i = 0; i < Math.Abs(length) && i < 28; i++) {
                factor *= 10;
            }
            decimal scaled = length >= 0 ? value * factor : value / factor;
            scaled = cut ? decimal.Truncate(scaled) : decimal.Round(scaled, MidpointRounding.AwayFromZero);
            decimal result = length >= 0 ? scaled / factor : scaled * factor;
            return KeepType(args[0], result);
        }

        /// <summary>The result in the kind of the input, as ABS keeps it.</summary>
        internal static object KeepType(object input, decimal result) {
            if (input is int) return (int)result;
            if (input is long) return (long)result;
            if (input is decimal) return result;
            if (input is float) return (float)result;
            return (double)result;
        }
    }

    /// <summary>TRUNC(x [, decimals]): x cut (toward zero) to the decimals.</summary>
    internal class TruncFunction : SqlFunctionBase {
        public TruncFunction() : base("TRUNC", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            object[] round = { args[0], args.Length > 1 ? args[1] : 0, 1 };
            return new RoundFunction().Evaluate(context, round);
        }
    }

    internal class SignFunction : SqlFunctionBase {
        public SignFunction() : base("SIGN", -99, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            object value = args[0];
            if (value is int) return Math.Sign((int)value);
            if (value is long) return (long)Math.Sign((long)value);
            if (value is decimal) return (decimal)Math.Sign((decimal)value);
            double d = converter.GetValueAsDouble(value, 0);
            return double.IsNaN(d) ? null : (object)(double)Math.Sign(d);
        }
    }

    internal class SinFunction : SqlFunctionBase {
        public SinFunction() : base("SIN", 8, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : ToFiniteOrNull(Math.Sin(converter.GetValueAsDouble(args[0], 0)));
        }
    }

    internal class TanFunction : SqlFunctionBase {
        public TanFunction() : base("TAN", 8, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : ToFiniteOrNull(Math.Tan(converter.GetValueAsDouble(args[0], 0)));
        }
    }

    internal class SqrtFunction : SqlFunctionBase {
        public SqrtFunction() : base("SQRT", 8, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : ToFiniteOrNull(Math.Sqrt(converter.GetValueAsDouble(args[0], 0)));
        }
    }

    internal class SquareFunction : SqlFunctionBase {
        public SquareFunction() : base("SQUARE", 8, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            double value = converter.GetValueAsDouble(args[0], 0);
            return ToFiniteOrNull(value * value);
        }
    }

    /// <summary>The remainder of the first argument by the second, in the kind of the first; null for a division by 0.</summary>
    internal class ModFunction : SqlFunctionBase {
        public ModFunction() : base("MOD", -99, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            if ((args[0] is int || args[0] is long) && (args[1] is int || args[1] is long)) {
                long divisor = converter.GetValueAsLong(args[1], 0);
                if (divisor == 0) {
                    return null;
                }
                long r = converter.GetValueAsLong(args[0], 0) % divisor;
                return args[0] is int ? (object)(int)r : r;
            }
            double d = converter.GetValueAsDouble(args[1], 0);
            return d == 0 ? null : ToFiniteOrNull(converter.GetValueAsDouble(args[0], 0) % d);
        }
    }

    /// <summary>The value with the other sign, in its own kind.</summary>
    internal class NegateFunction : SqlFunctionBase {
        public NegateFunction() : base("NEGATE", -99, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            object value = args[0];
            if (value is int) return -(int)value;
            if (value is long) return -(long)value;
            if (value is decimal) return -(decimal)value;
            if (value is float) return -(float)value;
            return -converter.GetValueAsDouble(value, 0);
        }
    }

    /// <summary>The smallest of the arguments, null when one is null; as GREATEST.</summary>
    internal class LeastFunction : SqlFunctionBase {
        public LeastFunction() : base("LEAST", -99, 1, -1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            object least = args[0];
            if (args.Length == 1 || IsNullArgument(least)) {
                return IsNullArgument(least) ? null : least;
            }
            IValueComparer comparer = context.GetComparer();
            for (int i = 1; i < args.Length; i++) {
                if (IsNullArgument(args[i])) {
                    return null;
                }
                object comparison = comparer.Compare(args[i], least, ComparisonType.SMALLER);
                if (comparison != null && (bool)comparison) {
                    least = args[i];
                }
            }
            return least;
        }
    }

    /// <summary>
    /// _ROW_NUMBER_(): 1, 2, 3... over the rows of one evaluation (one context), counted per context.
    /// </summary>
    internal class RowNumberFunction : SqlFunctionBase {
        private static readonly ConditionalWeakTable<object, StrongBox<long>> counters = new ConditionalWeakTable<object, StrongBox<long>>();

        public RowNumberFunction() : base("_ROW_NUMBER_", 12, 0, 0) { }

        public override bool RequiresRowContext() {
            return true;
        }

        public override bool IsPreEvaluatable() {
            return false;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            StrongBox<long> counter = counters.GetValue(context ?? (object)counters, k => new StrongBox<long>());
            lock (counter) {
                return ++counter.Value;
            }
        }
    }
}
