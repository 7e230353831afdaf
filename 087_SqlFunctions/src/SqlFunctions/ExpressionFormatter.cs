/*
 * Evaluates the mathematical expression in the first argument and hands the remaining arguments to
 * the parser as parameters. Both Evaluate entry points forward to EvaluateExpression, and the
 * attribute values are not used. Syntax errors are reported with a caret under the failing
 * position.
 */
using System;
using System.Xml.Schema;

namespace SqlFunctions
{
	class ExpressionFormatter : TableLoader
	{
		string TableLoader.Evaluate(string[] values, string[] parameters) { return EvaluateExpression(values, parameters); }

		#region Member Functions (3)
		public string DescribeExpression()
		{
			return "<mirorel:info title='[rss:attr | expr(expression[, param1][, param2]...)]' desc='Evaluates the mathematical expression.'>"
				+ "<ns prefix=String         name=http://formatters.example/formatters/string />"
				+ "<input name='expression' desc='The expression.'/>"
				+ "<output desc='The value of the expression.'/>"
				+ "</mirorel:info>";
		}
		public string Evaluate(string[] values, string[] args) { return EvaluateExpression(values, args); }
		public  string EvaluateExpression(string[] values, string[] args)
		{
			if (args.Length < 1)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set one parameter.");
			}
			string expression = args[0];
			if (StringUtil2.IsNullOrEmpty(expression))
			{
				// A null or empty expression is returned unchanged without calling the parser.
				return expression;
			}
			try
			{
				// The array has one slot for each argument after the expression, and is empty when
				// the expression is the only argument.
				string[] parameters = new string[args.Length - 1];
				if (args.Length > 1)
				{
					SystemHelpers.CopyArray(args, 1, parameters, 0, args.Length - 1);
				}
				return ExpressionParser.Create(expression, 1).Evaluate(parameters);
			}
			catch (ExpressionException ex)
			{
				string message = "Invalid expression syntax.";
				// The position is treated as 1-based: position 5 yields four spaces and then "^",
				// so the caret sits under the fifth character of the expression printed on the
				// line above. A position of 0 or less gives only the plain message. Other
				// exception types from evaluation are not caught here.
				if (ex.GetPosition() > 0)
				{
					message += StringUtil2.NewLine + expression + StringUtil2.NewLine;
					for (int i = 0; i < ex.GetPosition() - 1; i++)
					{
						message += " ";
					}
					message += "^";
				}
				throw new LocalizedException(message);
			}
		}
		#endregion
	}
}
