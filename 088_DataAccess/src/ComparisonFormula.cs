/*
 * Evaluates a comparison in a parsed formula and returns a boxed bool. The first constructor
 * builds a binary comparison whose operator is passed to the context's comparer. The second
 * constructor holds an operand list for IN and NOT_IN, which Evaluate expands itself into EQUAL
 * comparisons. In both cases the left value is evaluated once per call.
 */
namespace DataAccess {
    using System;
    using EvdeFen.Sql;


    /// <summary>
    /// Defines an implementation of a logical expression.
    /// </summary>
    internal sealed class ComparisonFormula : FormulaBase {
        private readonly IFormula expressionOne;
        private readonly IFormula expressionTwo;
        /// <summary>
        /// Set only by the list constructor, where expressionTwo is null. For the binary form this
        /// field is null instead.
        /// </summary>
        private readonly ItemList2<IFormula> operands;
        private readonly ComparisonType comparisonType;

        /// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public ComparisonFormula(IFormula expressionOne, ComparisonType comparisonType, IFormula expressionTwo) {
            this.expressionOne = expressionOne;
            this.comparisonType = comparisonType;
            this.expressionTwo = expressionTwo;
            this.operands = null;
        }
        
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
        public ComparisonFormula(IFormula expressionOne, ComparisonType comparisonType, ItemList2<IFormula> operands) {
            this.expressionOne = expressionOne;
            this.comparisonType = comparisonType;
            this.expressionTwo = null;
            this.operands = operands;
        }
        
        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            object leftValue = this.expressionOne.Evaluate(context, resultSet);

            int i;
            if (comparisonType == ComparisonType.IN) {
                // Operands are evaluated one at a time and the loop stops at the first equal one,
                // so later operands are never evaluated. An empty list gives false for IN.
                for (i = 0; i < this.operands.Count(); i++) {
                    if (context.GetComparer().Compare(leftValue, this.operands.Get(i).Evaluate(context, resultSet), ComparisonType.EQUAL)) {
                        return true;
                    }
                }
                return false;
            }
            // NOT_IN mirrors IN: any equal operand gives false, and an empty list gives true.
            if (comparisonType == ComparisonType.NOT_IN) {
                for (i = 0; i < this.operands.Count(); i++) {
                    if (context.GetComparer().Compare(leftValue, this.operands.Get(i).Evaluate(context, resultSet), ComparisonType.EQUAL)) {
                        return false;
                    }
                }
                return true;
            }

            object rightValue = this.expressionTwo.Evaluate(context, resultSet);

            // Every other operator, including CONTAINS, LIKE, IS and IS_NOT, goes to the comparer
            // with the right value evaluated here.
            return context.GetComparer().Compare(leftValue, rightValue, comparisonType);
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
            // Constant only when the left side, the right side if present and every list operand
            // are constant.
            if (!this.expressionOne.ResultIsConstant()) {
                return false;
            }
            if (this.expressionTwo != null && !this.expressionTwo.ResultIsConstant()) {
                return false;
            }
            if (this.operands != null) {
                for (int i = 0; i < this.operands.Count(); i++) {
                    if (!this.operands.Get(i).ResultIsConstant()) {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
