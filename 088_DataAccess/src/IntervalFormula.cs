namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of an interval expression.
    /// </summary>
    internal sealed class IntervalFormula : FormulaBase {
        /// <summary>
        /// Stored only; this class adds no evaluation or typing of its own.
        /// </summary>
        private readonly SqlIntervalExpression expression;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public IntervalFormula(SqlIntervalExpression expr) {
            expression = expr;
        }
        
		/// <summary>
		/// Indicates whether or not calls to <see cref="Evaluate"/> always return the same data.
		/// </summary>
		/// <remarks>Constant results are cached internally for performance purposes.</remarks>
		public override bool ResultIsConstant() {
			// Always non-constant, so interval results are never cached.
			return false;
		}
    }
}
