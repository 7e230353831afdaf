namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of the WHEN/THEN clause in a SQL CASE operator.
    /// </summary>
    internal sealed class WhenClause : FormulaBase {
        /// <summary>
        /// A singleton object used to indicate, in an internal method, that no value was successfully evaluated. Using null would be ambiguous as it is a valid return value.
        /// </summary>
        public static object NoMatchSentinel = new object();
        
        private readonly IFormula whenExpression;
        private readonly IFormula thenExpression;
        
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public WhenClause(IFormula whenExpression, IFormula thenExpression) {
            this.whenExpression = whenExpression;
            this.thenExpression = thenExpression;
        }
        
        /// <summary>
        /// The WHEN expression.
        /// </summary>
        public IFormula GetCondition() {
            return whenExpression;
        }
        
        /// <summary>
        /// The THEN expression.
        /// </summary>
        public IFormula GetResult() {
            return thenExpression;
        }

        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            // Only a true condition selects THEN; false, null and unconvertible values fall
            // through to NoMatchSentinel.
            object when = whenExpression.Evaluate(context, resultSet);
            if (when is bool && ((bool)when)) {
                // Optimized for boolean
                return thenExpression.Evaluate(context, resultSet);
            }
            // Non-bool values are converted, with false as the fallback, so a null condition never
            // matches.
            if (context.GetConverter().GetValueAsBoolean(when, false)) {
                return thenExpression.Evaluate(context, resultSet);
            }
            return NoMatchSentinel;
        }
        
        /// <summary>
        /// Gets the resulting data type.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            // The type comes only from THEN, since the WHEN result is never returned.
            return thenExpression.GetResultDataType(context);
        }

        /// <summary>
        /// Indicates whether or not calls to <see cref="Evaluate"/> always return the same data.
        /// </summary>
        /// <remarks>Constant results are cached internally for performance purposes.</remarks>
        public override bool ResultIsConstant() {
            // A clause missing either part is reported as non-constant rather than throwing.
            if (whenExpression == null || thenExpression == null) {
                return false;
            }
            if (whenExpression.ResultIsConstant() && thenExpression.ResultIsConstant()) {
                return true;
            }
            return false;
        }
    }
}
