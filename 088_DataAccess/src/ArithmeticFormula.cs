/*
 * Evaluates a binary arithmetic node of a parsed formula. Evaluate computes both operand values;
 * for anything other than PLUS it asks GetResultDataType for the combined type code. That code
 * selects one of three private helpers for long, double or decimal arithmetic, and some codes cast
 * the long or double result to a narrower type. The combined type is derived once from the two
 * operand types through TypePrecedence and kept in rs, so later rows reuse it. A null from either
 * operand makes the whole result null.
 */
namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// Defines an implementation of arithmetic expressions.
    /// </summary>
    internal sealed class ArithmeticFormula : FormulaBase {
        /// <summary>
        /// Left and right operands are evaluated in this order, and the right one is skipped when
        /// the left one yields null.
        /// </summary>
        private readonly IFormula expression1;
        private readonly IFormula expression2;
        private readonly SqlOperationType operationType;

        /// <summary>
        /// Cached combined result type. It stays null until the first GetResultDataType call, so
        /// the operand types are read only once.
        /// </summary>
        private ResultDataType rs;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public ArithmeticFormula(IFormula expression1, SqlOperationType operationType, IFormula expression2) {
            this.expression1 = expression1;
            this.operationType = operationType;
            this.expression2 = expression2;
        }

        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            object v1 = this.expression1.Evaluate(context, resultSet);
            if (v1 == null) {
                return null;
            }
            object v2 = this.expression2.Evaluate(context, resultSet);
            if (v2 == null) {
                return null;
			}

            var converter = context.GetConverter();
            // PLUS concatenates the converter's string forms of both values, whatever their types.
            // The numeric branches below handle MINUS, MULTIPLY, DIVIDE and MODULUS.
            if (operationType == SqlOperationType.PLUS) {
                return converter.GetValueAsString(v1, "") + converter.GetValueAsString(v2, "");
                }

            ResultDataType returnType = GetResultDataType(context);

            if (SqlOperationType.PLUS == operationType && 16 == returnType.DataType) {
                    return converter.GetValueAsString(v1, "") + converter.GetValueAsString(v2, "");
                }

            // The combined code chooses the arithmetic. Codes 12, 11, 10 and 2 use long arithmetic
            // and return long, int, short and byte. Codes 8 and 15 use double and float. Codes 7
            // and 21 use decimal. Any other code, including 16, throws.
            switch (returnType.DataType) {
                case 12:
                    return EvaluateIntegral(context, v1, v2, operationType);
                case 11:
                    return (int) EvaluateIntegral(context, v1, v2, operationType);
                case 10:
                    return (short) EvaluateIntegral(context, v1, v2, operationType);
                case 2:
                    return (byte) EvaluateIntegral(context, v1, v2, operationType);
                case 8:
                    return EvaluateDouble(context, v1, v2, operationType);
                case 15:
                    return (float) EvaluateDouble(context, v1, v2, operationType);
                case 7:
				case 21:
                    return EvaluateDecimal(context, v1, v2, operationType);
                default:
                    throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.");
            }
        }

        /// <summary>
        /// Gets the <see cref="EvdeFen.Sql.ResultDataType"/> representing the data
        /// type of this formula in the table/query.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            // Starts from the left operand's type and switches to the right operand's type when
            // TypePrecedence ranks the right code first. For example, with left 11 and right 8,
            // the Precedence scan meets 8 before 11, so IsWiderType returns true, the right type
            // is kept, and Evaluate takes the double path.
            if (this.rs == null) {
                this.rs = expression1.GetResultDataType(context);
                ResultDataType rs2 = expression2.GetResultDataType(context);

                if (TypePrecedence.IsWiderType(this.rs.DataType, rs2.DataType)) {
                    this.rs = rs2;
                }
            }
            return this.rs;
        }

        /// <summary>
        /// Indicates whether or not calls to <see cref="Evaluate"/> always return the same data.
        /// </summary>
        /// <remarks>Constant results are cached internally for performance purposes.</remarks>
        public override bool ResultIsConstant() {
            // Constant only when both operands are constant; a single per-row operand makes the
            // whole expression vary per row.
            return this.expression1.ResultIsConstant() && this.expression2.ResultIsConstant();
        }

        /// <summary>
        /// Converts both values to long through the context converter and applies the operator.
        /// Division truncates toward zero, so 7 / 2 gives 3. A zero divisor for / or % throws
        /// DivideByZeroException, as long arithmetic in C# does.
        /// </summary>
        private long EvaluateIntegral(FormulaEvaluationContext context, object v1, object v2, SqlOperationType operationType) {
            var converter = context.GetConverter();
            var longValue = converter.GetValueAsLong(v1, 0);
            var longValue2 = converter.GetValueAsLong(v2, 0);
            if (SqlOperationType.PLUS == operationType) {
                return longValue2 + longValue;
            }
            if (SqlOperationType.MINUS == operationType) {
                return longValue - longValue2;
            }
            if (SqlOperationType.MODULUS == operationType) {
                return longValue % longValue2;
            }
            if (SqlOperationType.MULTIPLY == operationType) {
                return longValue * longValue2;
            }
            if (SqlOperationType.DIVIDE == operationType) {
                return longValue / longValue2;
            }
            throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.");
        }

        /// <summary>
        /// Same dispatch in double arithmetic. Division by zero does not throw but gives infinity
        /// or NaN, and % keeps the sign of the left value, so -7 % 2 gives -1.
        /// </summary>
        private double EvaluateDouble(FormulaEvaluationContext context, object v1, object v2, SqlOperationType operationType) {
            var converter = context.GetConverter();
            var doubleValue = converter.GetValueAsDouble(v1, 0);
            var doubleValue2 = converter.GetValueAsDouble(v2, 0);
            if (SqlOperationType.PLUS == operationType) {
                return doubleValue2 + doubleValue;
            }
            if (SqlOperationType.MINUS == operationType) {
                return doubleValue - doubleValue2;
            }
            if (SqlOperationType.MODULUS == operationType) {
                return doubleValue % doubleValue2;
            }
            if (SqlOperationType.MULTIPLY == operationType) {
                return doubleValue * doubleValue2;
            }
            if (SqlOperationType.DIVIDE == operationType) {
                return doubleValue / doubleValue2;
            }
            throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.");
        }

        /// <summary>
        /// Decimal variant. Unlike the double path, a zero divisor for / or % throws
        /// DivideByZeroException. In all three helpers, an operator outside the five listed throws
        /// the formula error.
        /// </summary>
        private decimal EvaluateDecimal(FormulaEvaluationContext context, object v1, object v2, SqlOperationType operationType) {
            var converter = context.GetConverter();
            var decimalValue = converter.GetValueAsDecimal(v1, default(decimal));
            var decimalValue2 = converter.GetValueAsDecimal(v2, default(decimal));
            if (SqlOperationType.PLUS == operationType) {
                return decimalValue + decimalValue2;
            }
            if (SqlOperationType.MINUS == operationType) {
                return decimalValue - decimalValue2;
            }
            if (SqlOperationType.MULTIPLY == operationType) {
                return decimalValue * decimalValue2;
            }
            if (SqlOperationType.DIVIDE == operationType) {
                return decimalValue / decimalValue2;
            }
            if (SqlOperationType.MODULUS == operationType) {
                return decimalValue % decimalValue2;
            }
            throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.");
        }
    }
}
