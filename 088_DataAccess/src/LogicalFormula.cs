namespace DataAccess {
    using EvdeFen.Sql;
    
    /// <summary>
    /// Defines an implementation of the AND or OR logical operators.
    /// </summary>
    internal sealed class LogicalFormula : FormulaBase {
        private readonly IFormula leftExpression;
        private readonly SqlLogicalOperator logicalOperation;
        private readonly IFormula rightExpression;
    
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public LogicalFormula(IFormula leftExpression, SqlLogicalOperator logicalOperation, IFormula rightExpression) {
            this.leftExpression = leftExpression;
            this.logicalOperation = logicalOperation;
            this.rightExpression = rightExpression;
        }
        
		/// <summary>
		/// Evaluates this and instance.
		/// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            // Both sides are always evaluated; only the boolean combination short-circuits.
            object left = this.leftExpression.Evaluate(context, resultSet);
            
            object right = this.rightExpression.Evaluate(context, resultSet);
            
            // Values that cannot be converted to bool count as false, so null AND x is false, and
            // null OR x equals x.
            if (logicalOperation == SqlLogicalOperator.And) {
                return context.GetConverter().GetValueAsBoolean(left, false) && context.GetConverter().GetValueAsBoolean(right, false);
            }
            return context.GetConverter().GetValueAsBoolean(left, false) || context.GetConverter().GetValueAsBoolean(right, false);
        }

		/// <summary>
		/// Gets the resulting data type.
		/// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            return ResultDataType.BOOLEAN;
        }

		/// <summary>
		/// Indicates whether or not calls to <see cref="Evaluate"/> always return the same data.
		/// </summary>
		/// <remarks>Constant results are cached internally for performance purposes.</remarks>
        public override bool ResultIsConstant() {
            return this.leftExpression.ResultIsConstant() && this.rightExpression.ResultIsConstant();
        }
    }
}
