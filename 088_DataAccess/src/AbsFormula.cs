namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of a SQL formula.  In this particular case, the ABS function.
    /// </summary>
    internal sealed class AbsFormula : FormulaBase2 {
        private ResultDataType radt = null;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public AbsFormula(SqlFormulaColumn parent, ItemList2<IFormula> operands):base(parent, "ABS", operands) {
        }

        /// <summary>
        /// Evaluates this invocation of the Abs() function.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet columns) {
            // A null result from the base evaluation passes through as null without conversion.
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
            // The type comes from the first operand and is cached; no operands, or a null operand
            // type, throws.
            if (this.radt == null) {
                if (GetOperandCount() > 0) {
                    this.radt = Get(0).GetResultDataType(context);
                }
                if (this.radt == null) {
                    throw ErrorFactory.Create("Formula", "Invalid {0} expression.", "ABS");
                }
            }
            return this.radt;
        }
    }
}
