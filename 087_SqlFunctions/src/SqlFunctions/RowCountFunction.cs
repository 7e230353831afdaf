/*
 * Evaluates the @@ROWCOUNT system variable by reading the result index from the evaluator of the
 * context's connection.
 */
namespace SqlFunctions {

#nullable disable

    using EvdeFen.Sql;

    internal sealed class RowCountFunction : SqlFunctionBase {

        public RowCountFunction() : base("SYSTEM_VARIABLE", 11, 1, 1) {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args){
            if (args != null && args.Length != 0){
                IDataContext connection;
                ResultContext results = null;
                if (context != null){
                    connection = (IDataContext)context.GetConnection();
                    if (connection != null){
                        results = connection.GetEvaluator();
                    }
                }
                // The name match ignores case. The result is null for any other name, an empty or
                // null argument array, or a missing context, connection or evaluator.
                if (StringHelper.EqualsIgnoreCase((string)args[0], "@@ROWCOUNT")){
                    int rowCount = results != null ? results.GetResultIndex() : -1;
                    // A negative index is reported as null instead of as a count.
                    if (rowCount <= -1){
                        return null;
                    }
                    return rowCount;
                }
            }
            return null;
        }
    }
}
