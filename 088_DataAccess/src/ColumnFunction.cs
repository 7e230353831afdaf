/*
 * Wraps an optional named function for one column and applies it to a literal expression. The
 * constructor resolves the function once. It does this by building a one-argument formula for the
 * name and asking the connection's formula context for its function. Apply then handles the
 * expression in one of three ways: it folds UPPER and LOWER into a new literal, it rewrites any
 * other server-side function as a formula column around the expression, or it evaluates a
 * client-side function on the expression's text. Apply uses the function without a null check, so
 * it needs an instance built with a non-empty function name.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
    ///
    /// The class to wrap and handle server side functions.
    ///
    internal sealed class ColumnFunction
    {
        ///
        /// Returns the column index.
        ///
        /// The column index.
        public int GetColumnIndex() { return columnIndex; }
        private int columnIndex;

        /// 
        /// Returns some functions as another function.
        /// 
        public SqlExpression Apply(SqlExpression expression)
        {
            // The expression is evaluated to text up front, so every branch except the formula
            // rewrite works on that string rather than on the expression.
            String text = expression.Evaluate().GetValueAsString("");
            Object result;
            if (function.IsServerSideFunction())
            {
                // UPPER and LOWER are computed here instead of being sent on, and a null text
                // stays null.
                if (SqlNames.NamesEqual(function.GetName(), "UPPER"))
                {
                    result = (text == null) ? (Object)null : text.ToUpper();
                }
                else if (SqlNames.NamesEqual(function.GetName(), "LOWER"))
                {
                    result = (text == null) ? (Object)null : text.ToLower();
                }
                else
                {
                    // Any other server-side function is not evaluated here: for a function named X
                    // and input 'a', the result is a formula column named X whose only argument is
                    // the original 'a' expression.
                    SqlCollection<SqlExpression> formulaArguments = new SqlCollection<SqlExpression>();
                    formulaArguments.Add(expression);
                    return new SqlFormulaColumn(function.GetName(), formulaArguments);
                }
            }
            else
            {
                // The text becomes the only argument, matching the single placeholder argument
                // used when the function was resolved.
                arguments[0] = text;
                result = function.Evaluate(evaluationContext, arguments);
            }
            // Only a string result becomes a new string literal, so a null or non-string result
            // hands back the original expression unchanged.
            return (result is String) ? new SqlValueExpression(new SqlValue(SqlValueType.STRING, (String)result)) : expression;
        }
        private IFunction function;
        private FunctionEvaluationContext evaluationContext;
        private Object[] arguments = new Object[1];
        private TextBuffer buffer;

        /// 
        /// Returns true if it has a server side function.
        /// 
        public bool HasFunction() { return function != null; }

        /// 
        /// Returns the server side function name.
        /// 
        public String GetFunctionName() { return (function == null) ? "" : function.GetName(); }

        ///
        /// Constructor.
        ///
        ///
        ///
        ///
        public ColumnFunction(int columnIndex, String functionName, IDataConnection connection)
        {
            // A null or empty name leaves function null, so HasFunction returns false and
            // GetFunctionName returns "".
            function = SqlNames.IsNullOrEmpty(functionName) ? (IFunction)null : CreateFunction(connection, functionName);
            this.columnIndex = columnIndex;
            if (function != null)
            {
                // The connection must also implement IConnectionHost; otherwise this cast throws
                // InvalidCastException.
                evaluationContext = new FormulaEvaluatingColumn.DelegatingFunctionContext(((IConnectionHost)connection).GetFormulaContext());
                arguments = new Object[1];
                buffer = new TextBuffer();
            }
        }

        /// <summary>
        /// Builds a formula column named functionName with one placeholder string argument,
        /// compiles it with FormulaBuilder.Default, and takes its function from the connection's
        /// formula context.
        /// </summary>
        private IFunction CreateFunction(IDataConnection connection, String functionName)
        {
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlValueExpression(SqlValueType.STRING, "any"));
            SqlFormulaColumn column = new SqlFormulaColumn(functionName, parameters);
            IFormula formula = FormulaBuilder.Default.Build(column);
            FormulaEvaluationContext context = ((IConnectionHost)connection).GetFormulaContext();
            return formula.GetFunction(context);
        }
    }
}
