namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of a SQL formula.  In this case, the POWER function.
    /// </summary>
    internal sealed class PowerFormula : FormulaBase2 {
        private ResultDataType dt = null;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public PowerFormula(SqlFormulaColumn parent, ItemList2<IFormula> operands):base(parent, "POWER", operands) {
        }

        /// <summary>
        /// Evaluates this call of the Power() function.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet columns) {
            // A null result from the base evaluation passes through as null.
            object value = base.Evaluate(context, columns);
            if (value == null) {
                return null;
			}
            
            ResultDataType dt = GetResultDataType(context);
            return context.GetConverter().GetValueAsObject(value, dt.DataType, dt.Scale, null);
        }

        /// <summary>
        /// Retrieves the data type for this formula.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            // The result type follows the first (base) operand, not the exponent. It is cached
            // after the first call.
            if (this.dt == null) {
                if (GetOperandCount() > 0) {
                    this.dt = Get(0).GetResultDataType(context);
                }
                if (this.dt == null) {
                    throw ErrorFactory.Create("Formula", "Invalid {0} expression.", "POWER");
                }
            }
            return this.dt;
        }
    }
}
