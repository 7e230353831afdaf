// The aggregates DebugLog registers on its connection when it is
// made, like 087's ExecModel.RegisterFunctions and its eleven functions over CountMarker (NumericAggregateFunction for
// AVG, STDEV, STDEVP, VAR, VARP and MEDIAN; SumFunction2, MaxFunction2, MinFunction2, CountFunction, CountBigFunction),
// which no 089 file holds: declarations of server-side, row-dependent aggregates of one argument, whose value the source
// gives (Evaluate gives none); the argument's column gives the result's metadata under the function's name (AVG and the
// statistics: decimal stays decimal, anything else is a double; SUM widens 2 to 11 and 10 or 11 to 12). 089's
// FunctionResolver looks its own built-in functions up first, so these answer for the names it does not hold.
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class DebugLog {
        private void RegisterFunctions() {
            if (connection == null) {
                return;
            }
            foreach (string name in new string[] { "AVG", "STDEV", "STDEVP", "VAR", "VARP", "MEDIAN" }) {
                connection.RegisterFunction(new EngineAggregate(name, -99, EngineAggregate.Numeric));
            }
            connection.RegisterFunction(new EngineAggregate("SUM", -99, EngineAggregate.Sum));
            connection.RegisterFunction(new EngineAggregate("MAX", -99, EngineAggregate.Column));
            connection.RegisterFunction(new EngineAggregate("MIN", -99, EngineAggregate.Column));
            connection.RegisterFunction(new EngineAggregate("COUNT", 11, EngineAggregate.Column));
            connection.RegisterFunction(new EngineAggregate("COUNT_BIG", 12, EngineAggregate.Column));
        }
    }

    internal sealed class EngineAggregate : SqlFunctionBase {
        public const int Column = 0;
        public const int Numeric = 1;
        public const int Sum = 2;
        private readonly int typeRule;

        public EngineAggregate(string name, int dataType, int typeRule) : base(name, dataType, 1, 1) {
            this.typeRule = typeRule;
        }

        public override bool RequiresRowContext() { return true; }

        public override bool IsServerSideFunction() { return true; }

        public override bool IsAggregateFunction() { return true; }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) { return null; }

        /// <summary>One argument: a column's metadata under the function's name, else the argument's value (SQL NULL for none).</summary>
        public override IFunctionArg Prepare(IFunctionArg[] args) {
            if (args.Length != 1) {
                throw new System.Exception("Wrong list of parameters in the aggregate function " + GetName());
            }
            ColumnInfo column = args[0].GetDynamicBinding();
            if (column != null) {
                int dataType = column.GetDataType();
                if (typeRule == Numeric && dataType != 7) {
                    dataType = 8;
                } else if (typeRule == Sum) {
                    dataType = dataType == 2 ? 11 : dataType == 10 || dataType == 11 ? 12 : dataType;
                }
                return new FunctionBinding(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            }
            return new FunctionBinding(null, args[0].GetStaticBinding() ?? SqlValue.GetNullValueInstance());
        }
    }
}
