namespace DataAccess {
	using System;
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of the NOT operator.
    /// </summary>
    internal sealed class NotFormula : FormulaBase {
        private readonly IFormula expression;
        
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public NotFormula(IFormula expression) {
            this.expression = expression;
        }
        
		/// <summary>
		/// Evaluates this instance.
		/// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            // Null maps to false, so NOT NULL yields true... rather, NOT applied to a null value
            // returns false, not true and not null.
            object value = this.expression.Evaluate(context, resultSet);
            if (value == null) {
                return false;
            }
            
			// Convert it into an bool before determining NOT
            return !context.GetConverter().GetValueAsBoolean(value, false);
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
            return this.expression.ResultIsConstant();
        }
    }
}
