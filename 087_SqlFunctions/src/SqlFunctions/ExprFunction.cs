/*
 * Implements EXPR. The first argument is the expression text, which is compiled once into an
 * ExpressionParser and cached for this function instance. The remaining arguments are passed to
 * the parser on each call. A parse failure, or an ExpressionException during evaluation, is
 * rethrown as ProviderException.
 */
using System;
namespace SqlFunctions
{
	internal class ExprFunction : FunctionBase, TableLoader
	{
		/// <summary>
		/// Keyed by the exact expression text. Entries are only ever added, and a failed parse
		/// leaves no entry, so that expression is parsed again on the next call.
		/// </summary>
		private TypedHashtable<string, ExpressionParser> parserCache = new TypedHashtable<string, ExpressionParser>();

		public ExprFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException("EXPR", "You must set one parameter.");
			}
			string expression = args[0];
			ExpressionParser parser = null;
			if (!this.parserCache.ContainsKey(expression))
			{
				try
				{
					parser = ExpressionParser.j(expression);
					this.parserCache.Put(expression, parser);
				}
				catch (Exception exception)
				{
					throw new ProviderException("EXPR", StringUtil2.QA(exception));
				}
			}
			else
			{
				parser = this.parserCache.Get(expression);
			}
			// Drops the expression itself. With three arguments, parameters holds args[1] and
			// args[2]; with one argument, it is empty.
			string[] parameters = new string[args.Length - 1];
			Array.Copy(args, 1, parameters, 0, args.Length - 1);
			try
			{
				return parser.P(parameters);
			}
			catch (ExpressionException expressionException)
			{
				throw new ProviderException("EXPR", StringUtil2.QA(expressionException));
			}
		}
	}
}
