namespace DataAccess {
    using System;
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of a literal value.
    /// </summary>
    internal sealed class StringLiteralFormula : FormulaBase {
        private readonly String str;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public StringLiteralFormula(String literal) {
            str = literal;
        }

        /// <summary>
        /// Returns the literal value.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet columns) {
            return str;
        }

        /// <summary>
        /// Gets the datatype instance for this string literal, type 16.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            // Constant strings report type 16, so callers that read DataType from the result
            // (such as ArithmeticFormula) can use a string literal operand.
            return MetadataFormulas.CreateResultDataType(context, 16);
        }

        /// <summary>
        /// Indicates whether or not calls to <see cref="Evaluate"/> always return the same data.
        /// </summary>
        /// <remarks>Constant results are cached internally for performance purposes.</remarks>
        public override bool ResultIsConstant() {
            // The literal never changes, so its value may be cached.
            return true;
        }
    }
}
