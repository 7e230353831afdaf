using System;

using EvdeFen.Sql;

namespace ODataProvider {
    // The functions that FunctionResolver makes and FunctionRegistry does not hold (in
    // the pattern of the functions of 087/088 that the engine shares): the aggregates,
    // which the engine folds before it calls them, so each gives back the value it is handed (AVG as a
    // double); the functions passed on to the service; CASE, CAST and ISNULL. serverSide marks a
    // function that the service evaluates.

    internal abstract class ResolverFunctionBase : SqlFunctionBase {
        private readonly bool serverSide;
        private readonly bool aggregate;

        protected ResolverFunctionBase(string name, int type, int minArgs, int maxArgs, bool serverSide, bool aggregate) : base(name, type, minArgs, maxArgs) {
            this.serverSide = serverSide;
            this.aggregate = aggregate;
        }

        public override bool IsServerSideFunction() { return serverSide; }

        public override bool IsAggregateFunction() { return aggregate; }

        public override bool IsPreEvaluatable() { return !aggregate && !serverSide; }
    }

    /// <summary>A function that the service evaluates (an aggregate, or one the driver does not know): only an aggregate's folded value is given back here.</summary>
    internal class GenericFunction : ResolverFunctionBase {
        public GenericFunction(string name, int type, int minArgs, int maxArgs) : this(name, type, minArgs, maxArgs, false) { }

        public GenericFunction(string name, int type, int minArgs, int maxArgs, bool aggregate) : base(name, type, minArgs, maxArgs, true, aggregate) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            if (IsAggregateFunction()) {
                return args != null && args.Length > 0 ? args[0] : null;
            }
            throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The function {0} is evaluated by the service, not by the driver.", GetName()));
        }
    }

    internal partial class AggregateFunction : ResolverFunctionBase {
        protected AggregateFunction(string name, int type, bool serverSide) : base(name, type, 0, 1, serverSide, true) { }

        /// <summary>F, the name of the count aggregate (SqlQueryRewriter's pivot counts when its value column is named so, where
        /// 087's QueryPlanner compares with CountMarker.S, its CountName).</summary>
        public static readonly string F = "COUNT";

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            return args != null && args.Length > 0 ? args[0] : null;
        }
    }

    internal sealed class SumFunction : AggregateFunction { public SumFunction(bool serverSide) : base("SUM", -99, serverSide) { } }

    internal sealed class MinFunction : AggregateFunction { public MinFunction(bool serverSide) : base("MIN", -99, serverSide) { } }

    internal sealed class MaxFunction : AggregateFunction { public MaxFunction(bool serverSide) : base("MAX", -99, serverSide) { } }

    internal sealed class CountFunction : AggregateFunction { public CountFunction(bool serverSide) : base("COUNT", 11, serverSide) { } }

    internal sealed class BigCountFunction : AggregateFunction { public BigCountFunction(bool serverSide) : base("COUNT_BIG", 12, serverSide) { } }

    internal sealed class StringAggFunction : AggregateFunction { public StringAggFunction(bool serverSide) : base("STRING_AGG", 16, serverSide) { } }

    internal sealed class AverageFunction : AggregateFunction {
        public AverageFunction(bool serverSide) : base("AVG", -99, serverSide) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            return args != null && args.Length > 0 ? converter.GetValueAsDouble(args[0], 0d) : (object)0;
        }
    }

    /// <summary>ISNULL(value, replacement): the replacement when the value is null.</summary>
    internal sealed class IsNullFunction : ResolverFunctionBase {
        public IsNullFunction() : this(false) { }

        public IsNullFunction(bool serverSide) : base("ISNULL", -99, 2, 2, serverSide, false) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? args[1] : args[0];
        }
    }

    /// <summary>
    /// CASE reference WHEN value THEN result ... [ELSE default] END as its arguments (reference, then
    /// pairs, then the default when the count is even); a null reference makes each WHEN a condition.
    /// </summary>
    internal sealed class CaseFunction : ResolverFunctionBase {
        public CaseFunction() : this(false) { }

        public CaseFunction(bool serverSide) : base("CASE", -99, 1, 255, serverSide, false) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            bool hasDefault = args.Length % 2 == 0;
            int last = hasDefault ? args.Length - 2 : args.Length - 1;
            for (int i = 1; i <= last; i += 2) {
                bool hit = IsNullArgument(args[0])
                    ? converter.GetValueAsBoolean(args[i], false)
                    : SqlValue.Compare(SqlValue.FromObject(args[0]), SqlValue.FromObject(args[i])) == 0;
                if (hit) {
                    return args[i + 1];
                }
            }
            return hasDefault ? args[args.Length - 1] : null;
        }
    }

    /// <summary>CAST(value AS type [, scale]): the value as the type that the name reads as (EdmTypeMapper), decimals rounded to the scale.</summary>
    internal sealed class CastFunction : ResolverFunctionBase {
        public CastFunction() : this(false) { }

        public CastFunction(bool serverSide) : base("CAST", -99, 2, 255, serverSide, false) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0])) {
                return null;
            }
            int type = EdmTypeMapper.m(converter.GetValueAsString(args[1], ""));
            int scale = args.Length > 2 ? converter.GetValueAsInt(args[2], 0) : 0;
            try {
                return converter.GetValueAsObject(args[0], type, scale, null);
            } catch (Exception e) when (e is FormatException || e is OverflowException) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Conversion failed when converting the value {0} to {1}.", converter.GetValueAsString(args[0], ""), converter.GetValueAsString(args[1], "")));
            }
        }
    }
}
