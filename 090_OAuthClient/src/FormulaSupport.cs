using EvdeFen.Sql;

namespace OAuthClient
{
	internal partial class GlobMatcher
	{
		// 087's GlobMatcher.H: a LIKE pattern turned into a glob by StringUtil2.gc, whose backslash takes the next character as itself
		public static bool H(string text, string pattern)
		{
			if (text == null || pattern == null)
			{
				return false;
			}
			int t = 0, p = 0, star = -1, mark = 0;
			while (t < text.Length)
			{
				bool escaped = p + 1 < pattern.Length && pattern[p] == '\\';
				if (p < pattern.Length && (escaped ? pattern[p + 1] == text[t] : pattern[p] == '?' || pattern[p] == text[t]))
				{
					t++;
					p += escaped ? 2 : 1;
				}
				else if (p < pattern.Length && pattern[p] == '*')
				{
					star = p++;
					mark = t;
				}
				else if (star >= 0)
				{
					p = star + 1;
					t = ++mark;
				}
				else
				{
					return false;
				}
			}
			while (p < pattern.Length && pattern[p] == '*')
			{
				p++;
			}
			return p == pattern.Length;
		}
	}

	internal abstract partial class SqlFunctionBase
	{
		// 087's SqlFunctionBase.GetArgumentTypes: no fixed argument types unless a function says so
		public virtual int[] GetArgumentTypes()
		{
			return null;
		}
	}

	internal static class ExpressionFunction
	{
		// 087's ExpressionFunction.ParseOperator: the operation of an EXPR operator text
		public static SqlOperationType ParseOperator(string op)
		{
			switch (op)
			{
				case "||": return SqlOperationType.CONCAT;
				case "+": return SqlOperationType.PLUS;
				case "-": return SqlOperationType.MINUS;
				case "*": return SqlOperationType.MULTIPLY;
				case "/": return SqlOperationType.DIVIDE;
				case "%": return SqlOperationType.MODULUS;
				case "&": return SqlOperationType.BitwiseAND;
			}
			throw ErrorMessages.CreateException("Function", ErrorFactory2.q("Invalid expression syntax {0}.", new object[] { op }), new object[0]);
		}
	}

	// 087's FunctionContext: the context a formula's function is evaluated in, over the connection's converters
	internal sealed class FunctionContext : FunctionEvaluationContext
	{
		private readonly IDataSession connection;
		private readonly SqlFunctions.ItemList<IFormula> arguments;
		private readonly IValueComparer comparer;
		private readonly ValueConverter3 clientConverter;
		private readonly ValueConverter3 serverConverter;

		public FunctionContext(IDataSession connection, SqlFunctions.ItemList<IFormula> arguments)
		{
			this.connection = connection;
			this.arguments = arguments;
			this.clientConverter = new ValueConverter3(connection.GetTimeFormat());
			this.serverConverter = new ValueConverter3(connection.GetTimeFormatAlt());
			this.comparer = new ValueComparer(connection.GetTimeFormatAlt());
		}

		public override IDataConnection GetConnection() { return this.connection; }

		public override IValueComparer GetComparer() { return this.comparer; }

		public override IValueConverter GetConverter() { return this.serverConverter; }

		public override IValueConverter GetClientConverter() { return this.clientConverter; }
	}
}
