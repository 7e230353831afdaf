// FormulaWithFunction, the formula that calls a SQL function over its argument formulas (the base of MOD,
// CASE, ABS and POWER in ODataProvider.Formulas.cs, and what WrapperResultSet asks a formula's function of),
// whose readable twin is 087's FunctionFormula: the formula column H, the argument
// count N() and the argument N(i); the function the context resolves for the column, evaluated over the
// arguments' values in the connection's function context (ConnectionEvaluationContext), or read from the
// result when the source runs it; its result type is the function's (or, for an aggregate of no fixed type,
// its first typed argument's) with the sizes of a column of that type (TypeNameResolver.A).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class FormulaWithFunction : FormulaBase {
        protected internal readonly SqlFormulaColumn H;
        private readonly string functionName;
        private readonly ItemList2<IFormula> parameters;
        private readonly object[] arguments;
        private IFunction resolvedFunction;
        private ResultDataType cachedType;
        private FunctionEvaluationContext functionContext;

        protected FormulaWithFunction(SqlFormulaColumn column, string functionName, ItemList2<IFormula> parameters) {
            H = column;
            this.functionName = functionName;
            this.parameters = parameters;
            arguments = new object[parameters == null ? 0 : parameters.Count];
        }

        protected internal int N() {
            return parameters == null ? 0 : parameters.Count;
        }

        protected internal IFormula N(int index) {
            return parameters[index];
        }

        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            IFunction function = GetFunction(context);
            if (function.IsServerSideFunction()) {
                ColumnInfo metadata = context.GetMetadata(H);
                if (metadata == null) {
                    throw ErrorFactory.N("Formula", "Unable to find the '{0}' column in the ResultSet.", H.GetAlias());
                }
                return resultSet.GetValue(metadata.GetOrdinal());
            }
            for (int i = 0; i < arguments.Length; i++) {
                IFormula argument = parameters[i];
                arguments[i] = argument == null ? null : argument.Evaluate(context, resultSet);
            }
            if (functionContext == null) {
                functionContext = new ConnectionEvaluationContext((IDataConnection2)context.GetConnection(), parameters);
            }
            return function.Evaluate(functionContext, arguments);
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (cachedType == null) {
                IFunction function = GetFunction(context);
                int returnType = function.GetReturnDataType();
                if (returnType == -99 && function.IsServerSideFunction()) {
                    ColumnInfo metadata = context.GetMetadata(H);
                    if (metadata != null) {
                        cachedType = new ResultDataType(metadata.GetDataType(), metadata.GetColumnSize(), metadata.GetPrecision(), metadata.GetScale());
                    }
                }
                if (cachedType == null && returnType == -99 && function.IsAggregateFunction()) {
                    for (int i = 0; i < N(); i++) {
                        ResultDataType argumentType = N(i).GetResultDataType(context);
                        if (argumentType.DataType != -99) {
                            cachedType = argumentType;
                            break;
                        }
                    }
                }
                if (cachedType == null) {
                    int[] sizes = TypeNameResolver.A(returnType, null, null);
                    cachedType = new ResultDataType(returnType, sizes[0], sizes[1], sizes[2]);
                }
            }
            return cachedType;
        }

        public override IFunction GetFunction(FormulaEvaluationContext context) {
            if (resolvedFunction == null) {
                resolvedFunction = context.GetFunction(H);
                if (resolvedFunction == null) {
                    throw ErrorFactory.N("Formula", "The function '{0}' is not supported.", functionName);
                }
            }
            return resolvedFunction;
        }

        public override bool ResultIsConstant() {
            if (resolvedFunction == null) {
                if (parameters != null) {
                    foreach (IFormula parameter in parameters) {
                        if (parameter == null || !parameter.ResultIsConstant()) {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }
    }
}
