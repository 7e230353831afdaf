/*
 * Formatter that evaluates the expression in its first parameter. Any further parameters are
 * passed in order as the expression's arguments, and the attribute values are ignored. Syntax
 * errors become a TimeParseException that shows the expression with a caret under the reported
 * position.
 */
namespace DataAccess{
using System;

	internal class MathExpression:IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | expr(expression[, param1][, param2]...)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></mirorel:info>";
		}

		public string Evaluate(string[] val, string[] pars) 
		{
			if ( pars.Length < 1) {
				throw new ProviderException(StringUtil.iH(this), "You must set one parameter.");
			}
		
			var expr = pars[0];

			// A null or empty expression is returned as is, without parsing.
			if ( StringUtil.IsNullOrEmpty(expr) ) {
				return expr;
			}

			try{
				// Parameters after the expression are shifted down by one: pars {"a+b","1","2"}
				// yields parameters {"1","2"}. A lone expression yields an empty array.
				var parameters = new string[pars.Length-1];
				if ( pars.Length>1 ) {
					Array.Copy(pars, 1, parameters, 0,pars.Length-1);
				}

				var exp = Expression.ParseWithFlags(expr, 1);
				return exp.EvaluateToString(parameters);
			}
			catch (ExpressionException ex) {
				var message = "Invalid expression syntax.";
				// The expression is placed between StringUtil.ioe separators and followed by
				// position-1 spaces and a caret. Position 3 gives two spaces, so the caret sits
				// under the third character. Position 0 or less gives only the generic message.
				if ( ex.GetPosition() > 0 ) {
					message += StringUtil.ioe + expr + StringUtil.ioe;
					for ( var i=0; i < ex.GetPosition()-1; i++ ) {
						message += " ";
					}
					message += "^";
				}

				throw new TimeParseException(message);
			} 
		}
	}
}
