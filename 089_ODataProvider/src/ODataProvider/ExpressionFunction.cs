/*
 * Implements the EXPR SQL function. It evaluates either a binary operation, given as operator text
 * plus two operands, or a single expression string parsed at run time. Evaluate picks the mode by
 * argument count, turns operands into SqlValue objects, and converts the outcome to the result
 * type recorded in the evaluation context. Prepare works out the result type code ahead of
 * evaluation from whatever static or dynamic bindings the arguments carry. It uses the same
 * ParseOperator as Evaluate, so both accept the same operator set.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class ExpressionFunction : SqlFunctionBase {
        /// <summary>
        /// Reported by IsServerSideFunction. The parameterless constructor sets it to false.
        /// </summary>
        private bool serverSide;

        public ExpressionFunction()
            : this(false) {
        } // ExpressionFunction

        public ExpressionFunction(bool serverSide)
            : base("EXPR", -99, 1, 3) {
            this.serverSide = serverSide;
        } // ExpressionFunction

        public override bool IsServerSideFunction() {
            return this.serverSide;
        } // IsServerSideFunction

        /// <summary>
        /// Maps operator text to its SqlOperationType by exact, case-sensitive match, so " + " with
        /// spaces, or "**", is rejected. Unknown text throws a ConnectorException whose message is
        /// already formatted with the operator, which is why the outer call gets an empty argument
        /// array.
        /// </summary>
        public static SqlOperationType ParseOperator(string op) {
            if (op.Equals("||")) {
                return SqlOperationType.CONCAT;
            }
            if (op.Equals("+")) {
                return SqlOperationType.PLUS;
            }
            if (op.Equals("-")) {
                return SqlOperationType.MINUS;
            }
            if (op.Equals("*")) {
                return SqlOperationType.MULTIPLY;
            }
            if (op.Equals("/")) {
                return SqlOperationType.DIVIDE;
            }
            if (op.Equals("%")) {
                return SqlOperationType.MODULUS;
            }
            if (op.Equals("&")) {
                return SqlOperationType.BitwiseAND;
            }
            throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid expression syntax {0}.", new object[] {
                op
            }), new object[] {
            });
        } // ParseOperator

        public override bool RequiresRowContext() {
            return true;
        } // RequiresRowContext

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            this.ValidateArguments(args);
            object result = null;
            if (args.Length == 3) {
                // A null operator becomes the empty string, which ParseOperator rejects.
                SqlOperationType operation = ParseOperator((args[0] != null) ? ("" + args[0]) : "");
                SqlValue left;
                // Null operands become explicit NULL SqlValues instead of going through the
                // converter, leaving null handling to SqlOperationExpression.Evaluate. A NULL
                // outcome is returned as C# null.
                if (IsNullArgument(args[1])) {
                    left = new SqlValue(SqlValueType.NULL, null);
                } else {
                    left = SqlUtilities.GetSqlValueFromObject(args[1]);
                }
                SqlValue right;
                if (IsNullArgument(args[2])) {
                    right = new SqlValue(SqlValueType.NULL, null);
                } else {
                    right = SqlUtilities.GetSqlValueFromObject(args[2]);
                }
                SqlValue value = SqlOperationExpression.Evaluate(operation, left, right);
                if (value.GetValueType() == SqlValueType.NULL) {
                    result = null;
                } else {
                    result = value.GetOriginalValue();
                }
            } else {
                // Any argument count other than three lands here, and only args[0] is used. A
                // non-empty string is parsed and evaluated with no row, while an empty string or a
                // non-string value passes through unchanged.
                if (args[0] is string) {
                    string expression = (string) args[0];
                    if (StringUtil.IsNullOrEmpty(expression)) {
                        result = expression;
                    } else {
                        try {
                            result = ExpressionParser.Parse(expression).Evaluate(null);
                        } catch (ExpressionSyntaxException ex) {
                            string message = "";
                            // Builds a caret line under the failing character: position p gives p
                            // - 1 spaces and then ^. For "1 + * 2" at position 5, that is four
                            // spaces, which puts the caret under the asterisk. A position of 0 or
                            // less adds no caret, so the message gets an empty detail.
                            if (ex.GetPosition() > 0) {
                                message = message + StringUtil.NewLine + expression + StringUtil.NewLine;
                                for (int i = 0; i < ex.GetPosition() - 1; i++) {
                                    message += " ";
                                }
                                message += "^";
                            }
                            throw ErrorMessages.CreateException("Function", ErrorMessages.Format("Invalid expression syntax {0}.", new object[] {
                                message
                            }), new object[] {
                            });
                        }
                    }
                } else {
                    result = args[0];
                }
            }
            // When the context names a result data type, the raw result is converted to that type
            // with its scale. Otherwise the value goes back as computed.
            ResultDataType resultType = context.GetFunctionResultDataType();
            if (resultType != null) {
                return SqlFunctionBase.converter.GetValueAsObject(result, resultType.DataType, resultType.Scale, null);
            }
            return result;
        } // Evaluate

        /// <summary>
        /// CONCAT gives type code 16. PLUS gives 16 if either operand has type 16 in its static
        /// binding, or else in the left and then the right dynamic binding, and 8 otherwise. Every
        /// other operator gives 8. A single argument with a dynamic binding passes its own type on,
        /// and anything else keeps -99.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args) {
            int dataType = -99;
            if (args.Length == 3 && args[0].GetStaticBinding() != null) {
                SqlOperationType operation;
                try {
                    // Operator errors are rewrapped as a ConnectorException with an empty
                    // category, carrying the original message.
                    operation = ParseOperator(args[0].GetStaticBinding().GetValueAsString(null));
                } catch (Exception ex) {
                    throw new ConnectorException("", StringUtil.GetMessage(ex));
                }
                if (operation == SqlOperationType.CONCAT) {
                    dataType = 16;
                } else {
                    if (operation == SqlOperationType.PLUS) {
                        if ((args[1].GetStaticBinding() != null && (args[1].GetStaticBinding().GetDataType() == 16)) || (args[2].GetStaticBinding() != null && (args[2].GetStaticBinding().GetDataType() == 16))) {
                            dataType = 16;
                        } else {
                            if (args[1].GetDynamicBinding() != null && (args[1].GetDynamicBinding().GetDataType() == 16)) {
                                dataType = 16;
                            } else {
                                if (args[2].GetDynamicBinding() != null && (args[2].GetDynamicBinding().GetDataType() == 16)) {
                                    dataType = 16;
                                } else {
                                    dataType = 8;
                                }
                            }
                        }
                    } else {
                        dataType = 8;
                    }
                }
            } else {
                if (args.Length == 1 && args[0].GetDynamicBinding() != null) {
                    dataType = args[0].GetDynamicBinding().GetDataType();
                }
            }
            return new FunctionBinding(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        } // Prepare
    } // ExpressionFunction
}
